/*
 * Small static helpers: an MD5 hex digest, a comma-list parser and a network check.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;

namespace Google_get.ClassGlobal
{
    public static class Helpers
    {
        public static string GetMD5(string text)
        {
            // Null is hashed as an empty string; the result is always 32 lowercase hex characters.
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? "")).Select(b => b.ToString("x2")));
        }

        public static List<string> CsvStringToList(string csv)
        {
            // Entries are trimmed and blank ones dropped, so " a, ,b " gives [a, b] and null gives
            // an empty list.
            return (csv ?? "").Split(',').Select(x => x.Trim()).Where(x => x.Length > 0).ToList();
        }
    }

    public static class MyCode
    {
        // Whether the run can go on to the next page: the machine has a network.
        public static bool CheckProses()
        {
            // True when any network interface is up, which does not prove a given site can be
            // reached.
            return NetworkInterface.GetIsNetworkAvailable();
        }
    }
}
