/*
 * Wraps one user record and exposes it through data, which stays null until a caller assigns it.
 */
namespace Obsalin
{
    public class OlxUser
    {
        private OlxUserData userData;

        public OlxUserData data
        {
            get => this.userData;
            set => this.userData = value;
        }

        public OlxUser()
        {
        }
    }
}
