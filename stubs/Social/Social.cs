// Stand-in of the Unity engine: Social (forwards to the active social platform; each report is logged).
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        private static ISocialPlatform s_Active;

        // Without an activated platform, Unity's default one: no service, so sign-in and reports fail.
        public static ISocialPlatform Active
        {
            get { return s_Active ?? (s_Active = new NoSocialPlatform()); }
            set { s_Active = value; }
        }

        public static ILocalUser localUser => Active.localUser;

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Debug.Log("Social.ReportScore: " + score + " to " + board);
            Active.ReportScore(score, board, callback);
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Debug.Log("Social.ReportProgress: " + achievementID + " " + progress);
            Active.ReportProgress(achievementID, progress, callback);
        }

        /// <summary>
        /// Unity's Social has no such call; here it drops the active platform, so the next read of
        /// Active makes a fresh default that fails every sign-in and report.
        /// </summary>
        internal static void Reset()
        {
            s_Active = null;
        }

        private class NoSocialPlatform : ISocialPlatform, ILocalUser
        {
            public ILocalUser localUser => this;
            public string userName => "";
            public string id => "0";
            public bool authenticated => false;
            public void Authenticate(Action<bool> callback) => callback?.Invoke(false);
            public void ReportScore(long score, string board, Action<bool> callback) => callback?.Invoke(false);
            public void ReportProgress(string achievementID, double progress, Action<bool> callback) => callback?.Invoke(false);
        }
    }
}
