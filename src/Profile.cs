/*
 * Pulls a user name out of a profile link and finds a profile link in page HTML. The file also
 * declares small data classes for a plugin setting, an API reply wrapper and a list.
 */
using System;
using System.Linq;
using AngleSharp.Html.Parser;

namespace Obsalin
{
    public class Profile
    {
        public const string ProfilePath = "/profile/";

        public string GetUsername(string link)
        {
            if (string.IsNullOrEmpty(link))
                return "";
            // Query and fragment are cut off and any trailing slash removed before the last
            // segment is taken, so "/profile/abc/?p=1" gives "abc". A link with no '/' comes back
            // whole.
            string path = link.Split('?', '#')[0].TrimEnd('/');
            return path.Substring(path.LastIndexOf('/') + 1);
        }

        public string GetProfileUrl(string html)
        {
            if (string.IsNullOrEmpty(html))
                return "";
            var doc = new HtmlParser().ParseDocument(html);
            // Takes the first anchor whose href contains ProfilePath in any letter case; if there
            // is none, an empty string is returned.
            var link = doc.QuerySelectorAll("a[href]")
                .FirstOrDefault(a => a.GetAttribute("href").IndexOf(ProfilePath, StringComparison.OrdinalIgnoreCase) >= 0);
            return link?.GetAttribute("href") ?? "";
        }
    }

    public class Pluginsetting
    {
        public string Kd { get; set; }
    }

    public class RsApi<T>
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public T Data { get; set; }
    }

    public class List
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int FolderId { get; set; }
    }
}
