// Stand-in of Google Play Games (plugin for Unity): client configuration and response codes.
namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration
    {
        private readonly bool m_RequestServerAuthCode;

        private PlayGamesClientConfiguration(Builder builder)
        {
            m_RequestServerAuthCode = builder.ServerAuthCodeRequested;
        }

        public bool IsRequestingAuthCode => m_RequestServerAuthCode;

        public class Builder
        {
            internal bool ServerAuthCodeRequested;

            /// <summary>
            /// This stub ignores forceRefresh and keeps only the request flag, unlike the plugin,
            /// which stores forceRefresh in the configuration.
            /// </summary>
            public Builder RequestServerAuthCode(bool forceRefresh)
            {
                ServerAuthCodeRequested = true;
                return this;
            }

            public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration(this);
        }
    }

    // Success codes are above zero, errors below.
    public enum ResponseStatus
    {
        Success = 1,
        SuccessWithStale = 2,
        LicenseCheckFailed = -1,
        InternalError = -2,
        NotAuthorized = -3,
        VersionUpdateRequired = -4,
        Timeout = -5,
    }
}
