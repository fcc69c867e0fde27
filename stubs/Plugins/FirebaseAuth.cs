// Stand-in of Firebase (Firebase.Auth): signs any credential in as the offline local player.
using System.Threading.Tasks;

namespace Firebase.Auth
{
    public class Credential
    {
    }

    public class FirebaseUser
    {
        internal FirebaseUser(string displayName, string userId)
        {
            DisplayName = displayName;
            UserId = userId;
        }

        public string DisplayName { get; }
        public string UserId { get; }
    }

    public class FirebaseAuth
    {
        private static FirebaseAuth s_Default;

        public static FirebaseAuth DefaultInstance => s_Default ?? (s_Default = new FirebaseAuth());

        public FirebaseUser CurrentUser { get; private set; }

        /// <summary>
        /// The task is already complete on return, unlike Firebase, whose sign-in finishes only
        /// after the service answers.
        /// </summary>
        public Task<FirebaseUser> SignInWithCredentialAsync(Credential credential)
        {
            CurrentUser = new FirebaseUser("Local Player", "local-player");
            return Task.FromResult(CurrentUser);
        }

        internal static void Reset()
        {
            s_Default = null;
        }
    }
}
