/*
 * Wraps a WebView2 control for scraping. The constructor builds the control and, when the config
 * asks, starts InitBrowser, which prepares the profile folder, creates the core, opens the first
 * page and may attach a DevTools DOM driver. Page reads go through Find, which waits synchronously
 * on the document query, so they return nothing until the core exists. Navigations whose address
 * contains a filter text set by InitFilterUrl are cancelled and reported through ResponseFiltered.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;
using Newtonsoft.Json.Linq;
using WebView2.DevTools.Dom;
using HtmlElement = WebView2.DevTools.Dom.HtmlElement;
using WebView2Control = Microsoft.Web.WebView2.WinForms.WebView2;

namespace Obsalin
{
    public class AxBrowser
    {
        /// <summary>
        /// Substrings that cancel a navigation, with spaces and asterisks trimmed; this stays empty
        /// until InitFilterUrl runs, so nothing is blocked before then.
        /// </summary>
        string[] filters = new string[0];
        CoreWebView2WebResourceContext filterContext;

        public AxBrowser(ObsalinBrowserConfig config)
        {
            Cfg = config;
            WebView = new WebView2Control { Dock = DockStyle.Fill };
            WebView.NavigationStarting += OnNavigationStarting;
            // Not awaited: the constructor returns at once and the events signal progress, and any
            // exception stays in the discarded task.
            if (Cfg.AutoInitBrowser)
                _ = InitBrowser();
        }

        public event Action BrowserInitiated;
        public event Action BrowserReady;
        public event Action DriverInitiated;
        public event EventHandler<ObsalinEventArgs> ResponseFiltered;

        public ObsalinBrowserConfig Cfg { get; }
        public WebView2Control WebView { get; }
        public WebView2DevToolsContext Driver { get; private set; }
        public bool BlockEvents { get; set; }
        public string ComponentName { get; set; } = "WebView2";

        public async Task<bool> InitBrowser()
        {
            if (!string.IsNullOrEmpty(Cfg.SessionFolder))
            {
                // With DeleteFolderBeforeStart set, the profile folder is wiped first, so cookies
                // and cache from earlier runs are gone.
                if (Cfg.DeleteFolderBeforeStart && Directory.Exists(Cfg.SessionFolder))
                    Directory.Delete(Cfg.SessionFolder, true);
                Directory.CreateDirectory(Cfg.SessionFolder);
            }
            await WebView.EnsureCoreWebView2Async(Cfg.SessionFolder);
            BrowserInitiated?.Invoke();
            // NavigateToAsync only sets Source, so BrowserReady fires before the opening page has
            // finished loading.
            await NavigateToAsync(Cfg.OpeningUrl);
            BrowserReady?.Invoke();
            if (Cfg.AutoInitDriver)
                await InitDriver("");
            return true;
        }

        /// <summary>
        /// The argument is not read; each call binds a new driver to the current control and
        /// replaces any earlier one.
        /// </summary>
        public Task<bool> InitDriver(string arg)
        {
            Driver = new WebView2DevToolsContext(WebView);
            DriverInitiated?.Invoke();
            return Task.FromResult(true);
        }

        public void DisposeBrowser()
        {
            Driver?.DisposeAsync();
            Driver = null;
            WebView.Dispose();
        }

        public Task TriggerCleanupAsync()
        {
            // Before the core exists there is nothing to clear, so an already completed task is
            // returned.
            return WebView.CoreWebView2?.ClearBrowsingDataAsync() ?? Task.CompletedTask;
        }

        public void InitFilterUrl(string[] urls, CoreWebView2WebResourceContext context)
        {
            // Example: " *ads* " becomes "ads"; entries that are empty after trimming are dropped,
            // so they can't match every address.
            filters = (urls ?? new string[0]).Select(u => u.Trim().Trim('*')).Where(u => u.Length > 0).ToArray();
            filterContext = context;
        }

        void OnNavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e)
        {
            // Only navigation events reach here, so only the All and Document contexts turn
            // filtering on; matching is a case-sensitive substring test.
            if ((filterContext == CoreWebView2WebResourceContext.All || filterContext == CoreWebView2WebResourceContext.Document) && filters.Any(f => e.Uri.Contains(f)))
            {
                e.Cancel = true;
                ResponseFiltered?.Invoke(this, new ObsalinEventArgs(e.Uri));
            }
        }

        public Task NavigateToAsync(string url)
        {
            // An absolute address is tried first; an empty or unparsable address leaves the page
            // as it is. The task is already complete before loading starts.
            if (!string.IsNullOrEmpty(url) && (Uri.TryCreate(url, UriKind.Absolute, out var uri) || Uri.TryCreate(url, UriKind.Relative, out uri)))
                WebView.Source = uri;
            return Task.CompletedTask;
        }

        public Task NavigateAndWaitAsync(string url, int timeout)
        {
            return NavigateToAsync(url);
        }

        public void ClickElementByXpath(string xpath)
        {
            // While BlockEvents is set the click is skipped. Otherwise the XPath lookup is waited
            // on synchronously, and only the first match is clicked, without waiting for the click
            // to finish.
            if (!BlockEvents)
                WebView.CoreWebView2?.DocumentNode.XPathAsync(xpath).Result.FirstOrDefault()?.ClickAsync();
        }

        public async Task<string> ExecuteScriptAsync(string script)
        {
            var json = WebView.CoreWebView2 == null ? "null" : await WebView.CoreWebView2.ExecuteScriptAsync(script);
            // A scalar result is unwrapped, so the JSON string "abc" gives abc and JSON null gives
            // null; objects and arrays come back as JSON text.
            return JToken.Parse(json) is JValue value ? value.Value?.ToString() : json;
        }

        public string WaitSelector(string selectorOrText, int timeout)
        {
            var found = Find(selectorOrText).FirstOrDefault();
            // Returns the first match's inner text. With no match it returns the input itself, or
            // an empty string when the input is null.
            return found != null ? found.InnerTextAsync().Result : selectorOrText ?? "";
        }

        public async Task<string> GetElementPropertyAsync(string selector, string property)
        {
            var found = Find(selector).FirstOrDefault();
            if (found == null)
                return "";
            // textContent and innerText both map to inner text and outerHTML maps to the markup;
            // any other name is read as an attribute, and a missing attribute gives an empty
            // string.
            if (property == "textContent" || property == "innerText")
                return await found.InnerTextAsync();
            if (property == "outerHTML")
                return await found.GetOuterHtmlAsync();
            return found.GetAttribute(property) ?? "";
        }

        public Task<int> DoesElementExistAsync(string selector)
        {
            return Task.FromResult(Find(selector).Count);
        }

        public Task<string> GetOuterHtmlBySelectorAsync(string selector)
        {
            return Find(selector).FirstOrDefault()?.GetOuterHtmlAsync() ?? Task.FromResult("");
        }

        public void KeyBoardHoldKeyPress(Keys key, int times)
        {
        }

        public void KeyBoardKeyPress(string keys)
        {
        }

        public void MoveMouseToPositionWithSteps(int x, int y, int steps)
        {
        }

        /// <summary>
        /// Blocks on the asynchronous query; with no core yet it gives an empty list rather than
        /// null.
        /// </summary>
        List<HtmlElement> Find(string selector)
        {
            return WebView.CoreWebView2?.DocumentNode.QuerySelectorAllAsync(selector).Result ?? new List<HtmlElement>();
        }
    }
}
