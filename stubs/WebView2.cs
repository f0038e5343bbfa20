// Stand-in for Microsoft.Web.WebView2 (needs the Windows WebView2 runtime, can't run here) and WebView2.DevTools.Dom (not served): loads pages of this machine (file://, loopback http) and answers DOM calls from AngleSharp; scripts run on AngleSharp.Js.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using AngleSharp;
using AngleSharp.Dom;
using AngleSharp.Js;
using AngleSharp.Html.Parser;
using Microsoft.Web.WebView2.Core;

namespace Microsoft.Web.WebView2.WinForms
{
    public class WebView2 : Control
    {
        readonly TextBox view = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill };
        Uri source;

        public WebView2()
        {
            Controls.Add(view);
            Document = new HtmlParser().ParseDocument("");
        }

        public event EventHandler<CoreWebView2NavigationStartingEventArgs> NavigationStarting;
        public CoreWebView2 CoreWebView2 { get; private set; }
        public Image Image { get; set; }
        internal IDocument Document { get; private set; }

        public Uri Source
        {
            get => source;
            set => Load(value);
        }

        public Task EnsureCoreWebView2Async(string userDataFolder)
        {
            CoreWebView2 = CoreWebView2 ?? new CoreWebView2(this, userDataFolder);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Stop does nothing in this stub, unlike WebView2, where it halts a navigation in
        /// progress.
        /// </summary>
        public void Stop()
        {
        }

        /// <summary>
        /// WebView2 navigates to any address asynchronously; this stub loads during the Source
        /// setter and reads only files and loopback http or https pages. Any other address, or a
        /// read that fails, gives an empty document and shows the error message as the text.
        /// </summary>
        void Load(Uri uri)
        {
            if (uri == null || (!uri.IsAbsoluteUri && source == null))
                return;
            if (!uri.IsAbsoluteUri)
                uri = new Uri(source, uri);
            var e = new CoreWebView2NavigationStartingEventArgs(uri.AbsoluteUri);
            NavigationStarting?.Invoke(this, e);
            if (e.Cancel)
                return;
            string html, error = null;
            try
            {
                if (uri.IsFile)
                    html = File.ReadAllText(uri.LocalPath);
                else if ((uri.Scheme == "http" || uri.Scheme == "https") && uri.IsLoopback)
                    html = new WebClient { Encoding = Encoding.UTF8 }.DownloadString(uri);
                else
                    throw new InvalidOperationException("only pages of this machine are loaded");
            }
            catch (Exception ex)
            {
                html = "";
                error = ex.Message;
            }
            source = uri;
            Document = BrowsingContext.New(Configuration.Default.WithJs()).OpenAsync(r => r.Content(html).Address(uri)).Result;
            CoreWebView2?.Keep(uri, html);
            var text = error ?? Document.Body?.TextContent ?? "";
            view.Text = uri.AbsoluteUri + "\r\n" + Regex.Replace(text, "\r?\n", "\r\n");
        }
    }
}

namespace Microsoft.Web.WebView2.Core
{
    public enum CoreWebView2WebResourceContext
    {
        All,
        Document,
        Stylesheet,
        Image,
        Script,
        Fetch
    }

    public class CoreWebView2NavigationStartingEventArgs : EventArgs
    {
        public CoreWebView2NavigationStartingEventArgs(string uri)
        {
            Uri = uri;
        }

        public string Uri { get; }
        public bool Cancel { get; set; }
    }

    public class CoreWebView2
    {
        readonly WinForms.WebView2 owner;

        public CoreWebView2(WinForms.WebView2 owner, string userDataFolder)
        {
            this.owner = owner;
            UserDataFolder = userDataFolder;
        }

        public string UserDataFolder { get; }
        public string Source => owner.Source?.AbsoluteUri ?? "about:blank";
        public global::WebView2.DevTools.Dom.HtmlElement DocumentNode => new global::WebView2.DevTools.Dom.HtmlElement(owner.Document.DocumentElement, owner);
        string CacheFolder => string.IsNullOrEmpty(UserDataFolder) ? null : Path.Combine(UserDataFolder, "Cache");

        public void Navigate(string uri)
        {
            owner.Source = new Uri(uri);
        }

        public Task<string> ExecuteScriptAsync(string script)
        {
            // WebView2 returns the script result JSON-encoded, so 42 comes back as 42. This stub
            // quotes every non-null result as a string, so 42 comes back as "42", and it escapes
            // only backslashes and double quotes.
            var result = owner.Document.ExecuteScript(script)?.ToString();
            return Task.FromResult(result == null ? "null" : "\"" + result.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"");
        }

        public Task ClearBrowsingDataAsync()
        {
            if (CacheFolder != null && Directory.Exists(CacheFolder))
                Directory.Delete(CacheFolder, true);
            return Task.CompletedTask;
        }

        internal void Keep(Uri uri, string html)
        {
            if (CacheFolder == null)
                return;
            Directory.CreateDirectory(CacheFolder);
            File.WriteAllText(Path.Combine(CacheFolder, uri.AbsoluteUri.GetHashCode().ToString("x8") + ".html"), html);
        }
    }
}

namespace Microsoft.Web.WebView2.DevToolsProtocolExtension
{
    public class DevToolsProtocolHelper
    {
        public PageDomain Page { get; } = new PageDomain();
        public NetworkDomain Network { get; } = new NetworkDomain();
        public BrowserDomain Browser { get; } = new BrowserDomain();
    }

    public class PageDomain
    {
        public Task EnableAsync() => Task.CompletedTask;
        public void InvokeDomainsEnable() { }
    }

    public class NetworkDomain
    {
        public void EnableAndGetResponseRequestId() { }
    }

    public class BrowserDomain
    {
        public void WindowStateMinimized() { }
    }
}

namespace WebView2.DevTools.Dom
{
    using Microsoft.Web.WebView2.DevToolsProtocolExtension;

    public class HtmlElement
    {
        readonly IElement el;
        readonly Microsoft.Web.WebView2.WinForms.WebView2 owner;

        public HtmlElement(IElement el, Microsoft.Web.WebView2.WinForms.WebView2 owner)
        {
            this.el = el;
            this.owner = owner;
        }

        public string TextContent => el.TextContent;
        public HtmlElement QuerySelector(string selector) => Select(el, selector).Select(Wrap).FirstOrDefault();
        public Task<HtmlElement> QuerySelectorAsync(string selector) => Task.FromResult(QuerySelector(selector));
        public Task<List<HtmlElement>> QuerySelectorAllAsync(string selector) => Task.FromResult(Select(el, selector).Select(Wrap).ToList());
        public string GetAttribute(string name) => el.GetAttribute(name);
        public Task<string> GetAttributeAsync(string name) => Task.FromResult(el.GetAttribute(name));
        /// <summary>
        /// A browser's innerText follows rendering and leaves out hidden text; this stub returns
        /// the trimmed TextContent, which includes hidden text and script bodies.
        /// </summary>
        public Task<string> InnerTextAsync() => Task.FromResult(el.TextContent.Trim());
        public Task<string> GetInnerTextAsync() => InnerTextAsync();
        public Task<string> GetOuterHtmlAsync() => Task.FromResult(el.OuterHtml);
        public Task<HtmlElement[]> XPathAsync(string xpath) => Task.FromResult(XPath(el, xpath).Select(Wrap).ToArray());

        /// <summary>
        /// In this stub a click only follows the href of the nearest enclosing link, resolved
        /// against the current Source. Unlike a click in WebView2, no click event is fired and no
        /// script runs.
        /// </summary>
        public Task ClickAsync()
        {
            var href = el.Closest("a[href]")?.GetAttribute("href");
            if (href != null && owner.Source != null && Uri.TryCreate(owner.Source, href, out var uri))
                owner.Source = uri;
            return Task.CompletedTask;
        }

        HtmlElement Wrap(IElement e) => new HtmlElement(e, owner);

        /// <summary>
        /// A blank or invalid selector gives no elements in this stub, where a browser's
        /// querySelectorAll throws a syntax error.
        /// </summary>
        internal static IElement[] Select(IParentNode node, string selector)
        {
            try
            {
                return string.IsNullOrWhiteSpace(selector) ? new IElement[0] : node.QuerySelectorAll(selector).ToArray();
            }
            catch
            {
                return new IElement[0];
            }
        }

        // The XPath forms the page uses: steps "/" and "//" from "." or the document, a name or "*",
        // predicates [@a='v'], [@a], [text()='v'], [contains(@a|text()|.,'v')]; anything else matches nothing.
        static IEnumerable<IElement> XPath(IElement context, string xpath)
        {
            var steps = Regex.Match(xpath ?? "", @"^\.?((//?)([\w*-]+)((\[(?:[^\]'""]|'[^']*'|""[^""]*"")*\])*))+$");
            if (!steps.Success)
                return new IElement[0];
            var nodes = new List<INode> { xpath.StartsWith(".") ? context : (INode)context.Owner };
            for (int i = 0; i < steps.Groups[1].Captures.Count; i++)
            {
                var name = steps.Groups[3].Captures[i].Value;
                var found = steps.Groups[2].Captures[i].Value == "//"
                    ? nodes.SelectMany(n => n.Descendants<IElement>())
                    : nodes.SelectMany(n => n.ChildNodes.OfType<IElement>());
                found = found.Where(e => name == "*" || e.LocalName.Equals(name, StringComparison.OrdinalIgnoreCase));
                foreach (Match p in Regex.Matches(steps.Groups[4].Captures[i].Value, @"\[((?:[^\]'""]|'[^']*'|""[^""]*"")*)\]"))
                    found = found.Where(Predicate(p.Groups[1].Value.Trim())).ToList();
                nodes = found.Distinct().Cast<INode>().ToList();
            }
            return nodes.Cast<IElement>();
        }

        static Func<IElement, bool> Predicate(string p)
        {
            var m = Regex.Match(p, @"^(contains\(\s*)?(@[\w-]+|text\(\)|\.)\s*(=|,)\s*(?:'([^']*)'|""([^""]*)"")\s*(\))?$");
            if (m.Success && m.Groups[1].Success == (m.Groups[3].Value == ",") && m.Groups[1].Success == m.Groups[6].Success)
            {
                var value = m.Groups[4].Success ? m.Groups[4].Value : m.Groups[5].Value;
                Func<string, bool> test = s => s != null && (m.Groups[1].Success ? s.Contains(value) : s == value);
                var what = m.Groups[2].Value;
                if (what == ".")
                    return e => test(e.TextContent);
                if (what == "text()")
                    return e => e.ChildNodes.OfType<IText>().Any(t => test(t.Data));
                return e => test(e.GetAttribute(what.Substring(1)));
            }
            if (Regex.IsMatch(p, @"^@[\w-]+$"))
                return e => e.HasAttribute(p.Substring(1));
            return e => false;
        }
    }

    public class DevToolsPage
    {
        public Task SetBoundsAsync(object bounds) => Task.CompletedTask;
    }

    public class WebView2DevToolsContext
    {
        readonly Microsoft.Web.WebView2.WinForms.WebView2 owner;

        public WebView2DevToolsContext(Microsoft.Web.WebView2.WinForms.WebView2 owner)
        {
            this.owner = owner;
        }

        public DevToolsPage Page { get; } = new DevToolsPage();
        public DevToolsProtocolHelper RequestDomains { get; } = new DevToolsProtocolHelper();

        public async Task<HtmlElement[]> WaitElementsSafe(string selector, bool visible, int timeout)
        {
            var end = DateTime.Now.AddMilliseconds(timeout);
            while (true)
            {
                var found = HtmlElement.Select(owner.Document, selector);
                if (found.Length > 0 || DateTime.Now >= end || owner.IsDisposed)
                    return found.Select(e => new HtmlElement(e, owner)).ToArray();
                await Task.Delay(100);
            }
        }

        public Task DisposeAsync() => Task.CompletedTask;
    }
}
