/*
 * Holds the fields of one user record under lowercase, underscore-separated public names such as
 * has_phone and is_phone_visible. Each name is a plain get/set over a differently named private
 * field. Code that maps values by property name therefore depends on these public names and not on
 * the fields.
 */
namespace Obsalin
{
    public class OlxUserData
    {
        private string aboutText;

        private bool isAnonymous;

        private bool hasPhone;

        private int userId;

        private OlxUserImages[] userImages;

        private bool isBanned;

        private bool isBusiness;

        private bool isPhoneVisible;

        private string language;

        private object userLocations;

        private string userName;

        private bool nameProvided;

        private string phoneNumber;

        private OlxShowroomAddress showroomAddress;

        private string verificationStatus;

        public string about
        {
            get => this.aboutText;
            set => this.aboutText = value;
        }

        public bool anonymous
        {
            get => this.isAnonymous;
            set => this.isAnonymous = value;
        }

        public bool has_phone
        {
            get => this.hasPhone;
            set => this.hasPhone = value;
        }

        public int id
        {
            get => this.userId;
            set => this.userId = value;
        }

        /// <summary>
        /// Nothing here creates the array, so it stays null until assigned.
        /// </summary>
        public OlxUserImages[] images
        {
            get => this.userImages;
            set => this.userImages = value;
        }

        public bool is_banned
        {
            get => this.isBanned;
            set => this.isBanned = value;
        }

        public bool is_business
        {
            get => this.isBusiness;
            set => this.isBusiness = value;
        }

        public bool is_phone_visible
        {
            get => this.isPhoneVisible;
            set => this.isPhoneVisible = value;
        }

        public string lang
        {
            get => this.language;
            set => this.language = value;
        }

        /// <summary>
        /// Typed as object, so any value is accepted, and a caller must check its actual type
        /// before use.
        /// </summary>
        public object locations
        {
            get => this.userLocations;
            set => this.userLocations = value;
        }

        public string name
        {
            get => this.userName;
            set => this.userName = value;
        }

        public bool name_provided
        {
            get => this.nameProvided;
            set => this.nameProvided = value;
        }

        /// <summary>
        /// phone is stored apart from has_phone and is_phone_visible, and nothing here keeps them
        /// consistent. For example, has_phone can be true while phone is null.
        /// </summary>
        public string phone
        {
            get => this.phoneNumber;
            set => this.phoneNumber = value;
        }

        /// <summary>
        /// Stays null unless assigned, so callers must check it before reading its members.
        /// </summary>
        public OlxShowroomAddress showroom_address
        {
            get => this.showroomAddress;
            set => this.showroomAddress = value;
        }

        public string verification_status
        {
            get => this.verificationStatus;
            set => this.verificationStatus = value;
        }

        /// <summary>
        /// Leaves every field at its default: null references, false flags and an id of 0.
        /// </summary>
        public OlxUserData()
        {
        }
    }
}
