// Stand-in of the Unity engine: clears the static state of the social platform, physics and plugin
// stand-ins (called by EngineHost.Reset).
using Firebase.Auth;
using GooglePlayGames;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        internal static void ResetPlugins()
        {
            Social.Reset();
            Physics2D.Reset();
            PlayGamesPlatform.Reset();
            FirebaseAuth.Reset();
        }
    }
}
