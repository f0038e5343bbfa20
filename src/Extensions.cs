/*
 * Small string helpers for finding elements by text with XPath, reading a JSON field, cutting a
 * suffix and writing JSON.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Obsalin
{
    public static class Extensions
    {
        public static string ToXpath(this string text)
        {
            return "//*[text()=\"" + text + "\"]";
        }

        public static string JsonNodeField(this string json, string field)
        {
            try
            {
                // Invalid JSON, a non-object or a missing field gives an empty string.
                return JObject.Parse(json)[field]?.ToString() ?? "";
            }
            catch (JsonException)
            {
                return "";
            }
        }

        public static string SplitLast(this string text, string separator)
        {
            var index = text.LastIndexOf(separator);
            // Example: "a/b/c" with "/" gives "c"; when the separator is absent, the whole text
            // comes back.
            return index < 0 ? text : text.Substring(index + separator.Length);
        }

        public static string ToJson(this object value)
        {
            return JsonConvert.SerializeObject(value);
        }
    }
}
