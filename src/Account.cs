/*
 * Holds an account's Id, Code and CountryCode, and the fixed layout under the user's local
 * application data folder where the session folders and the SQLite file live.
 */
using System;
using System.IO;

namespace Obsalin
{
    public class Account
    {
        public string Id { get; set; }
        public string Code { get; set; }
        public string CountryCode { get; set; }
    }

    public static class App
    {
        public static string PathRoot { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Obsalin");

        public static string PathSessions => Path.Combine(PathRoot, "Sessions") + Path.DirectorySeparatorChar;

        public static string PathDatabase => Path.Combine(PathRoot, "obsalin.db");
    }
}
