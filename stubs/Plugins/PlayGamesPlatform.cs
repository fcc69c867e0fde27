// Stand-in of Google Play Games (plugin for Unity): the platform signs in an offline local player and
// counts and logs events.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Events;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        private static PlayGamesPlatform s_Instance;
        private static PlayGamesClientConfiguration s_Configuration;

        private readonly PlayGamesLocalUser m_LocalUser;
        private readonly EventsClient m_Events = new EventsClient();

        private PlayGamesPlatform()
        {
            m_LocalUser = new PlayGamesLocalUser(this);
        }

        public static PlayGamesPlatform Instance => s_Instance ?? (s_Instance = new PlayGamesPlatform());

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            s_Configuration = configuration;
        }

        // Makes this platform Social.Active.
        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser => m_LocalUser;

        public IEventsClient Events => m_Events;

        internal bool Authenticated { get; private set; }

        // The player signs in offline: the callback comes on a later frame, as the service answers.
        internal void Authenticate(Action<bool> callback)
        {
            PlayGamesHelperObject.RunOnGameThread(() =>
            {
                Authenticated = true;
                Debug.Log("PlayGamesPlatform: signed in " + m_LocalUser.userName + " (offline)");
                callback?.Invoke(true);
            });
        }

        // The offline sign-in hands out a local code when the configuration requested one.
        public string GetServerAuthCode() =>
            Authenticated && s_Configuration.IsRequestingAuthCode ? "offline-server-auth-code" : null;

        /// <summary>
        /// The score and board are ignored: the callback only hears whether the player is signed
        /// in, while the plugin submits the score to the service.
        /// </summary>
        public void ReportScore(long score, string board, Action<bool> callback)
        {
            callback?.Invoke(Authenticated);
        }

        /// <summary>
        /// Likewise the progress goes nowhere; only the sign-in state reaches the callback.
        /// </summary>
        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            callback?.Invoke(Authenticated);
        }

        internal static void Reset()
        {
            s_Instance = null;
            s_Configuration = default;
            PlayGamesHelperObject.Reset();
        }

        private class EventsClient : IEventsClient
        {
            private readonly Dictionary<string, ulong> m_Counts = new Dictionary<string, ulong>();

            public void IncrementEvent(string eventId, uint stepsToIncrement)
            {
                m_Counts.TryGetValue(eventId, out ulong count);
                m_Counts[eventId] = count + stepsToIncrement;
                Debug.Log("PlayGamesPlatform.Events.IncrementEvent: " + eventId + " +" + stepsToIncrement + " = " + m_Counts[eventId]);
            }
        }
    }

    public class PlayGamesUserProfile : IUserProfile
    {
        private readonly string m_DisplayName;
        private readonly string m_PlayerId;
        private readonly string m_AvatarUrl;

        protected internal PlayGamesUserProfile(string displayName, string playerId, string avatarUrl)
        {
            m_DisplayName = displayName;
            m_PlayerId = playerId;
            m_AvatarUrl = avatarUrl;
        }

        public string userName => m_DisplayName;
        public string id => m_PlayerId;
        public string AvatarURL => m_AvatarUrl;
    }

    public class PlayGamesLocalUser : PlayGamesUserProfile, ILocalUser
    {
        private readonly PlayGamesPlatform m_Platform;

        internal PlayGamesLocalUser(PlayGamesPlatform platform)
            : base("Local Player", "local-player", "")
        {
            m_Platform = platform;
        }

        public void Authenticate(Action<bool> callback) => m_Platform.Authenticate(callback);

        public bool authenticated => m_Platform.Authenticated;
    }

    // Runs plugin callbacks on the game's frame, from a hidden object kept across scenes.
    internal class PlayGamesHelperObject : MonoBehaviour
    {
        private static PlayGamesHelperObject s_Instance;
        private static readonly List<Action> s_Queue = new List<Action>();

        internal static void RunOnGameThread(Action action)
        {
            if (s_Instance == null)
            {
                GameObject go = new GameObject("PlayGamesHelperObject");
                DontDestroyOnLoad(go);
                s_Instance = go.AddComponent<PlayGamesHelperObject>();
            }
            s_Queue.Add(action);
        }

        private void Update()
        {
            Action[] actions = s_Queue.ToArray();
            s_Queue.Clear();
            foreach (Action action in actions) action();
        }

        internal static void Reset()
        {
            s_Instance = null;
            s_Queue.Clear();
        }
    }
}

namespace GooglePlayGames.BasicApi.Events
{
    public interface IEventsClient
    {
        void IncrementEvent(string eventId, uint stepsToIncrement);
    }
}

// The scripts import this namespace without using its types; an empty namespace would not reach them.
namespace GooglePlayGames.BasicApi.Nearby
{
    public interface INearbyConnectionClient
    {
    }
}
