/*
 * Holds one mutable set of user settings. These are login credentials, two filter strings and a
 * phone format string, a flag for keeping only entries that have a phone, and three min/max
 * integer ranges for intervals between list, next-page and detail steps. Each property reads and
 * writes its own backing field with no checks, so a negative value, or a Max below its Min, is
 * stored exactly as given.
 */
namespace Obsalin
{
    public class AppSettings
    {
        private string phoneFormat;

        private string filterPhoneInitial;

        private string username;

        private string password;

        private bool isSaveOnlyHasPhone;

        private int intervalListMin;

        private int intervalListMax;

        private int intervalNextPageMin;

        private int intervalNextPageMax;

        private int intervalDetailMin;

        private int intervalDetailMax;

        private string filterUrls;

        public string PhoneFormat
        {
            get => this.phoneFormat;
            set => this.phoneFormat = value;
        }

        public string FilterPhoneInitial
        {
            get => this.filterPhoneInitial;
            set => this.filterPhoneInitial = value;
        }

        public string Username
        {
            get => this.username;
            set => this.username = value;
        }

        public string Password
        {
            get => this.password;
            set => this.password = value;
        }

        public bool IsSaveOnlyHasPhone
        {
            get => this.isSaveOnlyHasPhone;
            set => this.isSaveOnlyHasPhone = value;
        }

        public int IntervalListMin
        {
            get => this.intervalListMin;
            set => this.intervalListMin = value;
        }

        public int IntervalListMax
        {
            get => this.intervalListMax;
            set => this.intervalListMax = value;
        }

        public int IntervalNextPageMin
        {
            get => this.intervalNextPageMin;
            set => this.intervalNextPageMin = value;
        }

        public int IntervalNextPageMax
        {
            get => this.intervalNextPageMax;
            set => this.intervalNextPageMax = value;
        }

        public int IntervalDetailMin
        {
            get => this.intervalDetailMin;
            set => this.intervalDetailMin = value;
        }

        public int IntervalDetailMax
        {
            get => this.intervalDetailMax;
            set => this.intervalDetailMax = value;
        }

        public string FilterUrls
        {
            get => this.filterUrls;
            set => this.filterUrls = value;
        }

        /// <summary>
        /// Sets the defaults: empty credentials, the flag off, and every interval range set to 1
        /// through 5. PhoneFormat, FilterPhoneInitial and FilterUrls take whatever Module1.SERT
        /// returns for the string and integer passed to it.
        /// </summary>
        public AppSettings()
        {
            this.Username = "";
            this.Password = "";
            this.PhoneFormat = Module1.SERT("", 1725907971);
            this.FilterPhoneInitial = Module1.SERT("\u0E6B", 225971806);
            this.IsSaveOnlyHasPhone = false;
            // All three pairs start with Min 1 and Max 5, so Min is at most Max here. Later
            // assignments through the setters do not keep that order.
            this.IntervalListMin = 1;
            this.IntervalListMax = 5;
            this.IntervalNextPageMin = 1;
            this.IntervalNextPageMax = 5;
            this.IntervalDetailMin = 1;
            this.IntervalDetailMax = 5;
            this.FilterUrls = Module1.SERT("", 1784756061);
        }
    }
}
