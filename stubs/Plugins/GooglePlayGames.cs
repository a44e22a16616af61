// Stands in for the Google Play Games plugin (PlayGamesPlatform, PlayGamesClientConfiguration, CommonStatusCodes): nobody is signed in.
using System;

namespace GooglePlayGames.BasicApi
{
    public enum CommonStatusCodes
    {
        SuccessCached = -1,
        Success = 0,
        SignInRequired = 4,
    }

    public struct PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration();
            }
        }
    }
}

namespace GooglePlayGames
{
    using GooglePlayGames.BasicApi;

    public class PlayGamesLocalUser
    {
        public string id { get; internal set; } = string.Empty;

        public string userName { get; internal set; } = string.Empty;

        public bool authenticated { get; internal set; }
    }

    /// <summary>
    /// Authenticate answers false at once (no account on this machine) unless a test has named one
    /// with SetTestUser; auth codes and tokens exist only for a signed-in user.
    /// </summary>
    public class PlayGamesPlatform
    {
        static PlayGamesPlatform s_Instance;
        static string s_TestId, s_TestName, s_TestAuthCode;

        readonly PlayGamesLocalUser m_LocalUser = new PlayGamesLocalUser();

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (s_Instance == null)
                    s_Instance = new PlayGamesPlatform();
                return s_Instance;
            }
        }

        /// <summary>For tests only: the account Authenticate signs in as (null id: none).</summary>
        public static void SetTestUser(string id, string userName, string authCode)
        {
            s_TestId = id;
            s_TestName = userName;
            s_TestAuthCode = authCode;
        }

        /// <summary>Starts a fresh, signed-out platform (the settings change nothing here).</summary>
        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            s_Instance = new PlayGamesPlatform();
        }

        public static PlayGamesPlatform Activate()
        {
            return Instance;
        }

        public PlayGamesLocalUser localUser { get { return m_LocalUser; } }

        public void Authenticate(Action<bool> callback)
        {
            if (s_TestId != null)
            {
                m_LocalUser.id = s_TestId;
                m_LocalUser.userName = s_TestName ?? string.Empty;
                m_LocalUser.authenticated = true;
            }
            if (callback != null)
                callback(m_LocalUser.authenticated);
        }

        public void SignOut()
        {
            m_LocalUser.id = string.Empty;
            m_LocalUser.userName = string.Empty;
            m_LocalUser.authenticated = false;
        }

        public string GetAccessToken()
        {
            return string.Empty;
        }

        public void GetServerAuthCode(Action<CommonStatusCodes, string> callback)
        {
            if (m_LocalUser.authenticated && !string.IsNullOrEmpty(s_TestAuthCode))
                callback(CommonStatusCodes.Success, s_TestAuthCode);
            else
                callback(CommonStatusCodes.SignInRequired, string.Empty);
        }
    }
}
