// Stands in for the Facebook SDK (FB, FBResult, Facebook.HttpMethod): no account is signed in, so logins come back not signed in and Graph calls fail.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook
{
    public enum HttpMethod
    {
        GET,
        POST,
        DELETE,
    }

    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate(FBResult result);
}

/// <summary>What a call answers: the reply text, and an error text when it failed.</summary>
public class FBResult
{
    public FBResult(string text, string error)
    {
        Text = text;
        Error = error;
    }

    public string Text { get; private set; }

    public string Error { get; private set; }

    /// <summary>A picture reply; calls here never answer with one.</summary>
    public Texture2D Texture { get { return null; } }
}

/// <summary>A named group of friend IDs offered in the request dialog.</summary>
public class FBAppRequestsFilterGroup
{
    public string Name;
    public List<string> Ids;

    public FBAppRequestsFilterGroup(string name, List<string> ids)
    {
        Name = name;
        Ids = ids;
    }
}

/// <summary>
/// Callbacks are answered at once. Login signs nobody in (the player "cancels"), unless a test has
/// named an account with SetTestUser. Graph calls and app requests need the network and fail.
/// </summary>
public static class FB
{
    const string NotSignedIn = "{\"error\":{\"message\":\"not signed in\"}}";
    const string Unreachable = "{\"error\":{\"message\":\"the Graph API cannot be reached\"}}";

    static string s_TestUserId;
    static string s_UserId;

    public static bool IsInitialized { get; private set; }

    public static bool IsLoggedIn { get { return s_UserId != null; } }

    public static string UserId { get { return s_UserId ?? string.Empty; } }

    /// <summary>For tests only: the account the next Login signs in as (null: none).</summary>
    public static void SetTestUser(string userId)
    {
        s_TestUserId = userId;
    }

    public static void Init(Facebook.InitDelegate onInitComplete, Facebook.HideUnityDelegate onHideUnity, string authResponse = null)
    {
        IsInitialized = true;
        if (onInitComplete != null)
            onInitComplete();
    }

    public static void ActivateApp()
    {
    }

    public static void Login(string scope, Facebook.FacebookDelegate callback)
    {
        s_UserId = s_TestUserId;
        string text = IsLoggedIn
            ? "{\"is_logged_in\":true,\"user_id\":\"" + s_UserId + "\"}"
            : "{\"is_logged_in\":false}";
        if (callback != null)
            callback(new FBResult(text, null));
    }

    public static void Logout()
    {
        s_UserId = null;
    }

    public static void API(string query, Facebook.HttpMethod method, Facebook.FacebookDelegate callback, WWWForm formData)
    {
        Answer(callback);
    }

    public static void API(string query, Facebook.HttpMethod method, Facebook.FacebookDelegate callback, Dictionary<string, string> formData)
    {
        Answer(callback);
    }

    public static void AppRequest(string message, string[] to, List<object> filters, string[] excludeIds, int? maxRecipients,
        string data, string title, Facebook.FacebookDelegate callback)
    {
        Answer(callback);
    }

    static void Answer(Facebook.FacebookDelegate callback)
    {
        if (callback == null)
            return;
        if (IsLoggedIn)
            callback(new FBResult(Unreachable, "the Graph API cannot be reached"));
        else
            callback(new FBResult(NotSignedIn, "not signed in"));
    }
}
