/*
 * Wraps Google Play Games sign-in. Init builds a default client configuration and makes Play Games
 * the active platform. SignIn authenticates and reports through OnPlayGamesLogin.
 * GetPlayGamesAuthCode fetches a server auth code for OnPlayGamesAuthCode. The properties read the
 * token and local user straight from PlayGamesPlatform.Instance, so they reflect whatever the
 * platform currently holds and assume Init has run.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using System;
using UnityEngine;

public class PlayGamesMediator : CDaemon<PlayGamesMediator>
{
    public PlayGamesMediator.PlayGamesLogin OnPlayGamesLogin;
    public PlayGamesMediator.PlayGamesAuthCode OnPlayGamesAuthCode;

    public string AssetToken
    {
        get
        {
            return PlayGamesPlatform.Instance.GetAccessToken();
        }
    }

    public string PlayerID
    {
        get
        {
            return PlayGamesPlatform.Instance.localUser.id;
        }
    }

    public string PlayerName
    {
        get
        {
            return PlayGamesPlatform.Instance.localUser.userName;
        }
    }

    public bool IsLogin
    {
        get
        {
            return PlayGamesPlatform.Instance.localUser.authenticated;
        }
    }

    public void GetPlayGamesAuthCode()
    {
        // When the user is not authenticated nothing is requested, and OnPlayGamesAuthCode is
        // never called.
        if (PlayGamesPlatform.Instance.localUser.authenticated)
        {
            PlayGamesPlatform.Instance.GetServerAuthCode((CommonStatusCodes status, string code) =>
            {
                // The status and code are logged only in debug builds.
                if (Debug.isDebugBuild)
                {
                    Debug.Log("AuthCode:" + status.ToString());
                    Debug.Log("AuthCode:" + code);
                }

                if (this.OnPlayGamesAuthCode != null)
                {
                    // Success and SuccessCached both count as success. Any other status gives
                    // false with an empty code.
                    if (status == CommonStatusCodes.Success || status == CommonStatusCodes.SuccessCached)
                    {
                        this.OnPlayGamesAuthCode(true, code);
                    }
                    else
                    {
                        this.OnPlayGamesAuthCode(false, string.Empty);
                    }
                }
            });
        }
    }

    public void Init()
    {
        PlayGamesClientConfiguration configuration = new PlayGamesClientConfiguration.Builder().Build();
        PlayGamesPlatform.InitializeInstance(configuration);
        PlayGamesPlatform.Activate();
    }

    public void SignIn()
    {
        if (!PlayGamesPlatform.Instance.localUser.authenticated)
        {
            // Skipped when already signed in, in which case neither SignInCallback nor
            // OnPlayGamesLogin runs.
            PlayGamesPlatform.Instance.Authenticate(new Action<bool>(this.SignInCallback));
        }
    }

    public void SignInCallback(bool success)
    {
        if (success)
        {
            UnityEngine.Debug.Log("(Lollygagger) Signed in!id : " + PlayGamesPlatform.Instance.localUser.id + "name = " + PlayGamesPlatform.Instance.localUser.userName);
        }
        else
        {
            UnityEngine.Debug.Log("(Lollygagger) Sign-in failed...");
        }

        // Listeners hear about failure as well as success.
        if (this.OnPlayGamesLogin != null)
        {
            this.OnPlayGamesLogin(success);
        }
    }

    public void SignOut()
    {
        if (PlayGamesPlatform.Instance.localUser.authenticated)
        {
            PlayGamesPlatform.Instance.SignOut();
        }
    }

    public delegate void PlayGamesAuthCode(bool success, string code);

    public delegate void PlayGamesLogin(bool success);
}
