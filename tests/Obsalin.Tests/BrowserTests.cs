/*
 * Tests AxBrowser against pages written to disk. Open writes page.html and a sibling blocked.html
 * into a fresh temp folder. It builds the browser through Ui.Run with its session folder inside
 * that folder and page.html as the opening address, then waits for InitBrowser. Each test then
 * calls the browser inside Ui.Run and checks what it returns or where it ends up.
 */
using System;
using System.IO;
using Xunit;

namespace Obsalin.Tests
{
    // AxBrowser's own rules that the jobs rest on.
    public class BrowserTests
    {
        /// <summary>
        /// Each call uses its own Guid-named folder, so tests never share a session folder or page
        /// files. blocked.html lies beside page.html, so the relative link blocked.html resolves to
        /// that file.
        /// </summary>
        static AxBrowser Open(string html)
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "obsalin-browser-" + Guid.NewGuid().ToString("N"))).FullName;
            File.WriteAllText(Path.Combine(folder, "page.html"), html);
            File.WriteAllText(Path.Combine(folder, "blocked.html"), "<p>blocked</p>");
            var browser = Ui.Run(() => new AxBrowser(new ObsalinBrowserConfig { SessionFolder = Path.Combine(folder, "session"), OpeningUrl = new Uri(Path.Combine(folder, "page.html")).AbsoluteUri }));
            Ui.Run(() => browser.InitBrowser().Wait());
            return browser;
        }

        [Fact]
        public void FilteredAddressesAreNotLoaded()
        {
            var browser = Open("<a href='blocked.html'>next</a>");
            string filtered = null;
            browser.ResponseFiltered += (s, e) => filtered = e.Url;
            // The address is taken before the click, so the first assertion can show that the
            // click left Source unchanged.
            var opened = browser.WebView.Source;
            Ui.Run(() =>
            {
                // The filter is installed before the click. The test expects the link to
                // blocked.html to stay unloaded and to be reported through ResponseFiltered. It
                // checks the reported Url with EndsWith because that Url is the full file address.
                browser.InitFilterUrl(["blocked.html"], Microsoft.Web.WebView2.Core.CoreWebView2WebResourceContext.All);
                browser.ClickElementByXpath("//a");
            });
            Assert.Equal(opened, browser.WebView.Source);
            Assert.EndsWith("blocked.html", filtered);
        }

        // The page hands hidden texts and "" on as selectors: no match, and no exception it doesn't catch.
        [Fact]
        public void ASelectorThatMatchesNothingAnswersNoMatch()
        {
            var browser = Open("<div id='a'>x</div>");
            Ui.Run(() =>
            {
                Assert.Equal(0, browser.DoesElementExistAsync("").Result);
                Assert.Equal(1, browser.DoesElementExistAsync("div#a").Result);
                Assert.Equal("", browser.GetOuterHtmlBySelectorAsync("䒯").Result);
                Assert.Equal("", browser.GetElementPropertyAsync("䡬䡯䡡䡬䡩䡥䡴", "倸倮値倨").Result);
                Assert.Empty(browser.WebView.CoreWebView2.DocumentNode.QuerySelectorAllAsync(null).Result);
                // With a 100 ms wait, an element that is already present is expected to give its
                // text, "x".
                Assert.Equal("x", browser.WaitSelector("div#a", 100));
            });
        }
    }
}
