/*
 * Options handed to a browser wrapper. Only the numeric fields have defaults (limits of 30000 and
 * 10000, a 1280 × 800 window); the booleans start false and the strings start null.
 */
namespace Obsalin
{
    public class ObsalinBrowserConfig
    {
        public string SessionFolder { get; set; }
        public string OpeningUrl { get; set; }
        public bool IsDefaultImageDetection { get; set; }
        public bool AutoInitBrowser { get; set; }
        public bool AutoInitDriver { get; set; }
        public bool AutoOpenDevTools { get; set; }
        public bool IsAllowImages { get; set; }
        public bool DeleteFolderBeforeStart { get; set; }
        public bool IsDebug { get; set; }
        public string AdditionalArgs { get; set; }
        public int TimeOut { get; set; } = 30000;
        public int DefaultTimeout { get; set; } = 10000;
        public int WindowWidth { get; set; } = 1280;
        public int WindowHeight { get; set; } = 800;
    }
}
