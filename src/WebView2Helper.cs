/*
 * Clears a WebView2's browsing data and returns the address it was showing beforehand.
 */
using System.Threading.Tasks;

namespace Obsalin
{
    public static class WebView2Helper
    {
        public static async Task<string> ClearCache(Microsoft.Web.WebView2.WinForms.WebView2 webView)
        {
            var url = webView.Source?.AbsoluteUri ?? "";
            // Before the core is initialised CoreWebView2 is null and nothing is cleared, but the
            // address is still returned; a null Source gives an empty string.
            if (webView.CoreWebView2 != null)
                await webView.CoreWebView2.ClearBrowsingDataAsync();
            return url;
        }
    }
}
