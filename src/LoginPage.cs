/*
 * Drives the sign-in screen of a Unity game: it picks a login route, authenticates against a web
 * service, loads the player and the account's data, and then enters the main scene. Show chooses a
 * route from UpdatePage.SpecificLogin, the app type or the saved login kind, and mostly starts it
 * through ProceedLogin, which rebuilds the staged task lists before the login function runs.
 * Successful sign-ins end in OnLoggedIn, which either opens server selection (portal mode,
 * continued by SelectGameServer and LoginGameServer) or queries the player directly. OnPlayerEnter
 * then sends the player to character creation or to ToLoginGame, which runs the data-loading task
 * stages tracked by OnTaskDone. Shared state includes the static server list and portal account
 * id, the loading-box tag list and several PlayerPrefs keys; the define on this line keeps calls
 * to methods marked Conditional("UNITY_IPHONE") in this file.
 */
#define UNITY_IPHONE

using System;
using System.Collections;
using System.Collections.Generic;

public class LoginPage : UIPageManager.UIPage
{
    /// <summary>
    /// Overrides the "PortalLogin" app flag when set; null lets portalLogin fall back to the flag.
    /// </summary>
    public static bool? forcePortalLogin;
    
    /// <summary>
    /// Root object of the page, created once under the top page's panel in Show and destroyed in
    /// Hide.
    /// </summary>
    UnityEngine.GameObject panel;
    /// <summary>
    /// Child of panel that holds the page widgets; while it is non-null Show returns early, so
    /// CleanUp clears it.
    /// </summary>
    UnityEngine.GameObject contents;
    UnityEngine.GameObject loadingLocal;
    /// <summary>
    /// Message box created by AskLoginKind_CN; AuthByGame and OnLoggedIn destroy its game object if
    /// it is still set.
    /// </summary>
    UIMessageBox weiboLoginBox;
    
    UILabel loadingLabel;

    /// <summary>
    /// Starts at 960x640, but CalculateWebViewRect replaces it with the screen size in Awake.
    /// </summary>
    UnityEngine.Vector2 webViewSize = new UnityEngine.Vector2(960.0f, 640.0f);
    /// <summary>
    /// Rectangle passed to WebViewObject.OpenWebView; filled in CalculateWebViewRect.
    /// </summary>
    UnityEngine.Rect webViewRect;
    UnityEngine.GameObject  webViewBG;
    WebViewObject webView;
    /// <summary>
    /// Platforms that open the auth page in an embedded web view; on any other platform
    /// pelvoNoAuthByCode calls OpenUrl_Browser instead.
    /// </summary>
    ArrayList mobilePlatforms;

    /// <summary>
    /// Base of the auth page URL; pelvoNoAuthByCode appends pelvoNo.Redirect_Uri to it when the
    /// server reply has no "authURL".
    /// </summary>
    string urlLogin;
    /// <summary>
    /// Fallback relogin endpoint, used by pelvoNoAuthByKey when the URL reply lacks a "url" entry.
    /// </summary>
    string urlRelogin;
    
    public LoginPage()
    {
        var platforms = new System.Collections.ArrayList();
        platforms.Add(UnityEngine.RuntimePlatform.IPhonePlayer);
        platforms.Add(UnityEngine.RuntimePlatform.Android);
        
        mobilePlatforms = platforms;

        urlLogin = "https://oauth.portal.example/login_webpage.html?client_id=YOUR_CLIENT_ID&response_type=code&redirect_uri=";
        urlRelogin = "https://oauth.portal.example/login_relogin_json.html";
    }

    bool NewCharacter;
    /// <summary>
    /// Filled by DeserializeServerList and keyed by server_id; static, so all instances share it,
    /// and OnPlayerEnter and SelectGameServer read it.
    /// </summary>
    public static System.Collections.Generic.Dictionary<int, ServerInfo> serverList = new System.Collections.Generic.Dictionary<int, ServerInfo>();
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it refers only to the live page.
    /// </summary>
    public static LoginPage Instance { get; private set; }

    /// <summary>
    /// Accepts an already parsed CJsonValue, a JSON string or any other object CJsonValue can wrap,
    /// then rebuilds serverList from its list entries. The list is cleared first, so it holds only
    /// this call's entries; a repeated server_id keeps the last entry read.
    /// </summary>
    public static void DeserializeServerList(object json)
    {
        CJsonValue json2;
        if (json is CJsonValue) json2 = json as CJsonValue;
        else if (json is string) json2 = new CJsonValue(json as string);
        else json2 = new CJsonValue(json);
        serverList.Clear();

        foreach (var entry in json2.GetList())
        {
            var map = entry as Dictionary<string, object>;
            // Each entry is parsed on its own: a missing key, a value that does not convert, or an
            // entry that is not a dictionary throws, is logged and skipped, while the other
            // entries are still read.
            try
            {
                var sid = Convert.ToInt32(map["server_id"]);
                // A null "option" value becomes an empty string; the key itself must still be
                // present, since the dictionary indexer throws on a missing key.
                serverList[sid] = new ServerInfo(
                    sid,
                    Convert.ToInt32(map["group"]),
                    map["name"].ToString(),
                    map["url"].ToString(),
                    (ServerInfo.Status)Convert.ToInt32(map["status"]),
                    (map["option"] != null) ? map["option"].ToString() : string.Empty);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError(e);
            }
        }
    }

    /// <summary>
    /// Account id from the last successful auth reply; reset to 0 at the start of each auth request
    /// and used for the per-account "_ServerID" PlayerPrefs key and by LoginGameServer.
    /// </summary>
    public static int portalAccountId { get; private set; }

    /// <summary>
    /// Decides the flow after sign-in: in portal mode the player picks a server on ServerEnterPage,
    /// otherwise the player is queried at once.
    /// </summary>
    public static bool portalLogin
    {
        get
        {
            return (forcePortalLogin != null)
                ? forcePortalLogin.Value
                : Game.GameApp.Instance.Flags.Contains("PortalLogin");
        }
    }

    /// <summary>
    /// Portal mode sends the login requests to the portal service, otherwise to the game server.
    /// </summary>
    public static WebService.CWebService.Option webServiceOption { get { return (LoginPage.portalLogin) ? WebService.CWebService.Option.Portal : WebService.CWebService.Option.GameServer; } }
    
    public override string Name
    {
        get
        {
            return "LoginPage";
        }
    }

    public override UIPanel PagePanel
    {
        get
        {
            return panel.GetComponent<UIPanel>();
        }
    }

    /// <summary>
    /// Login kind stored in PlayerPrefs as the enum name under "DorreNixLoginKind"; reads as
    /// Undefined when nothing was saved.
    /// </summary>
    LoginKind UserLoginKind
    {
        get
        {
            return (LoginKind)Enum.Parse(typeof(LoginKind), UnityEngine.PlayerPrefs.GetString("DorreNixLoginKind", LoginKind.Undefined.ToString()));
        }

        set
        {
            UnityEngine.PlayerPrefs.SetString("DorreNixLoginKind", value.ToString());
        }
    }

    void Awake()
    {
        Instance = this;
        // Must run before any OpenUrl_WebView call, which opens the web view with webViewRect.
        CalculateWebViewRect();
    }

    /// <summary>
    /// Sizes the web view to the full screen and centres it; since the size equals the screen, both
    /// offsets are zero (for a 1280x720 screen, (1280 - 1280) / 2 = 0). Calls are kept only where
    /// UNITY_IPHONE or UNITY_ANDROID is defined.
    /// </summary>
    [System.Diagnostics.Conditional("UNITY_IPHONE"), System.Diagnostics.Conditional("UNITY_ANDROID")]
    void CalculateWebViewRect()
    {
        webViewSize = new UnityEngine.Vector2(UnityEngine.Screen.width, UnityEngine.Screen.height);
        webViewRect = new UnityEngine.Rect((UnityEngine.Screen.width - webViewSize.x) / 2.0f, (UnityEngine.Screen.height - webViewSize.y) / 2.0f, webViewSize.x, webViewSize.y);
    }

    // Use this for initialization
    void Start()
    {
        // Error replies go to the request callbacks while this page loads data; OnTaskDone and
        // OnDestroy switch this back off.
        Game.GameApp.Instance.MsgHandler.HandleErrorByCallback = true;
    }

    void OnDestroy()
    {
        // The app or its message handler may already be gone when the page is destroyed, hence the
        // null checks.
        if (Game.GameApp.Instance != null && Game.GameApp.Instance.MsgHandler != null)
        {
            Game.GameApp.Instance.MsgHandler.HandleErrorByCallback = false;
        }

        MRelease.ClearAllObjectPoint(this);

        Instance = null;
    }
    
    /// <summary>
    /// Returns at once while contents exists, so a second Show without Hide builds nothing and
    /// starts no second login.
    /// </summary>
    public override void Show(UIPageManager.UIPage topPage)
    {
        if (contents != null)
        {
            return;
        }
        
        // The panel survives FakeHiding, which destroys only contents, and is rebuilt only after
        // Hide has nulled it.
        if (panel == null)
        {
            panel = NGUITools.AddChild(topPage.PagePanel.gameObject);
            panel.name = "LoginPagePanel";
            panel.AddComponent<UIPanel>();
        }
        
        contents = NGUITools.AddChild(panel);
        contents.name = "LoginPagePanelContents";
        contents.transform.localPosition = UnityEngine.Vector3.zero;

        SetupUIWidget();
        
        // A login kind chosen on UpdatePage takes priority. Otherwise the kind is picked by app
        // type, and for DorreNix by the kind saved from the last sign-in.
        switch(UpdatePage.Instance.SpecificLogin)
        {
        case LoginKind.Normal:
            ProceedLogin(NormalLogin);
            break;
        case LoginKind.Guest:
            ProceedLogin(GuestLogin);
            break;
        case LoginKind.FB:
            ProceedLogin(FBLogin);
            break;
        case LoginKind.PelvoNoSDK:
            ProceedLogin(PelvoNoSDKLogin);
            break;
        // Weibo goes through AskLoginKind_CN, which reuses a saved Guest or Weibo kind or else
        // asks the player.
        case LoginKind.Weibo:
            AskLoginKind_CN();
            break;
        case LoginKind.GooglePlayGames:
            ProceedLogin(GooglePlayGamesLogin);
            break;
        case LoginKind.GameCenter:
            ProceedLogin(GameCenterLogin);
            break;
        case LoginKind.OneSDK:
            ProceedLogin(OneSDKLogin);
            break;
        default:
            if (Game.GameApp.Instance.IsOnNet)
            {
                switch (this.UserLoginKind)
                {
                case LoginKind.Guest:
                    ProceedLogin(GuestLogin);
                    break;
                case LoginKind.FB:
                    ProceedLogin(FBLogin);
                    break;
                default:
                    // Undefined (nothing saved yet) or any other saved kind shows the choice
                    // between FB and guest login.
                    AskLoginKind();
                    break;
                }
            }
            else if (Game.GameApp.Instance.IsUnityGame)
            {
                ProceedLogin(UCLogin);
            }
            else if (Game.GameApp.Instance.CheckFlag("DevLogin"))
            {
                ProceedLogin(NormalLogin);
            }
            else if(Game.GameApp.Instance.IsHERO)
            {
                ProceedLogin(QuickSDKLogin);
            }
            else
            {
                // Fallback route for builds that match none of the app types or flags above.
                ProceedLogin(pelvoNoLogin);
            }
            break;
        }
    }
    
    public override void Hide()
    {
        DestroyWebView();
        
        if (panel != null)
        {
            // DestroyImmediate removes the panel within this frame; CleanUp then clears the
            // references so the next Show builds a fresh panel.
            UnityEngine.Object.DestroyImmediate(panel);
        }

        CleanUp();
    }
    
    public override void Initialize(UIPageManager manager)
    {
    }
    
    void CleanUp()
    {
        panel = null;
        contents = null;
        
        webViewBG = null;
    }

    /// <summary>
    /// Removes the web view and the page widgets but keeps panel, unlike Hide.
    /// </summary>
    void FakeHiding()
    {
        DestroyWebView();
        
        UnityEngine.Object.Destroy(contents);
    }
    
    // Common UI Utilities
    
    void SetupUIWidget()
    {
        {
            // Adds an empty holder anchored to the bottom-left corner of the contents.
            UnityEngine.GameObject go = NGUITools.AddChild(contents);
            go.name = "BottomLeft";
            UIAnchor ua = go.AddComponent<UIAnchor>();
            ua.side = UIAnchor.Side.BottomLeft;
            ua.relativeOffset = new UnityEngine.Vector2(0.08f, 0.05f);
        }
    }

    void ShowLoadingText(bool show)
    {
    }

    /// <summary>
    /// Coroutine that cycles the reconnecting text with 0 to 3 trailing dots every 0.3 seconds:
    /// count 1 gives one dot, 3 gives three, 4 gives none again. It loops until stopped and needs
    /// loadingLabel to be set.
    /// </summary>
    IEnumerator StartLoadingLabel()
    {
        string text = CommonData.Instance.TranslatedLocalString((int)UpdatePage.StringKind.Reconnecting);
        string dots = "....";
        int count = 0;
        
        while (true)
        {
            loadingLabel.text = text;
            if (count % 4 > 0)
            {
                loadingLabel.text += dots.Substring(0, count%4);
            }
            ++count;
            
            yield return new UnityEngine.WaitForSeconds(0.3f);
        }
    }

    /// <summary>
    /// Rebuilds the task stages with SetupTasks before running loginFunction, so ToLoginGame later
    /// finds fresh task lists whose states are all Undefined.
    /// </summary>
    void ProceedLogin(System.Action loginFunction)
    {
        SetupTasks();

        ShowLoadingText(!portalLogin);

        loginFunction();
    }
    
    /// <summary>
    /// Clears cookies, then either trades the stored pelvoNo.Key for a code or goes straight to
    /// pelvoNoAuthByCode with an empty code.
    /// </summary>
    void pelvoNoLogin()
    {
        // clear cookie first
        CWebCommon.ClearCookies();
        
        if (!string.IsNullOrEmpty(pelvoNo.Key))
        {
            // pelvoNoAuthByCode runs with the returned code whatever ok is; after a failed request
            // that code is empty.
            pelvoNoAuthByKey(pelvoNo.Key, (ok, code, msg) => 
            {
                Debug.Log(string.Format("pelvoNoRelogin:{0}, {1}", ok, msg));
                pelvoNoAuthByCode(code);
            });
        }
        else
        {
            pelvoNoAuthByCode(string.Empty);
        }
    }

    /// <summary>
    /// Two-step relogin: the game service first returns the relogin URL and its parameters, then a
    /// GET to that URL with "key" added yields valid, code and msg for callback.
    /// </summary>
    void pelvoNoAuthByKey(string key, Action<bool, string, string> callback)
    {
        UpdatePage.Instance.ShowLoadingBox("login/pelvoNoUrl");
        WebService.CWebService.Request("login/pelvoNoUrl", string.Empty, new { }, (result) =>
        {
            UpdatePage.Instance.RemoveLoadingBox("login/pelvoNoUrl");
            if (!result.IsError)
            {
                if (CheckVersion(result))
                {
                    var values = result.jsonValue.GetMap();
                    // Without a "url" entry the fixed urlRelogin is used; the entry is removed so
                    // that only the remaining values, plus the key, go out as request parameters.
                    var url = (values.ContainsKey("url")) ? values["url"] as string : urlRelogin;
                    values.Remove("url");
                    values.Add("key", key);
                    
                    UpdatePage.Instance.ShowLoadingBox("login/relogin");
                    WebProtocol.CHttp.Request(typeof(WebProtocol.CHttpImp_WWW), url, values, "GET", "isbr", true, (resp) =>
                    {
                        UpdatePage.Instance.RemoveLoadingBox("login/relogin");
                        var rslt = new WebService.CWebServiceResult(resp);
                        var valid = false;
                        var code = string.Empty;
                        var msg = string.Empty;
                        // On a transport error valid stays false and code and msg stay empty.
                        if (!rslt.IsError)
                        {
                            valid = rslt.jsonValue.Get<bool>("valid");
                            code = rslt.jsonValue.Get<string>("code", string.Empty);
                            msg = rslt.jsonValue.Get<string>("msg", string.Empty);
                        }
                        callback(valid, code, msg);
                    });
                }
                else
                {
                    // A version mismatch shows the update dialog, and callback is not called.
                    UpdateVersion();
                }
            }
            else
            {
                // The URL request failed, so callback gets ok false and an empty code.
                callback(false, string.Empty, "failed to get url");
            }
        }, webServiceOption);
    }

    /// <summary>
    /// Sends the code as the password of a PelvoNoSDK login to "login/login". A true "result"
    /// completes sign-in; otherwise the auth page is opened, and the code it yields comes back here
    /// through the web view callback or the clipboard.
    /// </summary>
    void pelvoNoAuthByCode(string code)
    {
        if (string.IsNullOrEmpty(pelvoNo.Password))
        {
            // A random password is created once and stored on pelvoNo. It is sent with the auth
            // URL, not with this request.
            pelvoNo.Password = System.Guid.NewGuid().ToString("N");
        }
        
        // Cleared before the request so a failed attempt keeps no account id from an earlier
        // sign-in.
        portalAccountId = 0;

        // step 2: verify username/password and code that were provided by front-end
        {
            UpdatePage.Instance.ShowLoadingBox("login/login");
            WebService.CWebService.Request("login/login", string.Empty, new
            {
                kind = (int)LoginKind.PelvoNoSDK,
                username = pelvoNo.Username,
                password = code,
                extra = Game.GameApp.Instance.GetMachineID(),
                platform = Game.GameApp.Instance.Platform.ToString(),
            }, (result) =>
            {
                UpdatePage.Instance.RemoveLoadingBox("login/login");
                if (result.IsError)
                {
                    // Retry repeats the same route: the SDK route when it was chosen on
                    // UpdatePage, otherwise the full pelvoNoLogin with its key step.
                    if (UpdatePage.Instance.SpecificLogin == LoginKind.PelvoNoSDK)
                    {
                        UpdatePage.Instance.ShowLoginFailMsgBox(
                            () => { PelvoNoSDKLogin(); },
                            () => { BackStartPage(); }
                        );
                    }
                    else
                    {
                        UpdatePage.Instance.ShowLoginFailMsgBox(
                            () => { pelvoNoLogin(); },
                            () => { BackStartPage(); }
                        );
                    }
                }
                else if (!CheckVersion(result))
                {
                    UpdateVersion();
                }
                else if (IsFreezed(result))
                {
                    HandleFreezedUser();
                }
                else
                {
                    // A successful reply stores the account id, server list, invite code and
                    // server time before OnLoggedIn, whose later steps read portalAccountId and
                    // serverList.
                    if (result.jsonValue.Get<bool>("result"))
                    {
                        var platform_uid = result.jsonValue.Get<string>("platform_uid");
                        var pelvono_key = result.jsonValue.Get<string>("pelvono_key");

                        // account_id is read both as an int for portalAccountId and as a string
                        // for SelfData.AccountID.
                        portalAccountId = result.jsonValue.Get<int>("account_id");
                        DeserializeServerList(result.jsonValue.Get("server_list"));

                        string serverNow = result.jsonValue.Get<string>("now");

                        Game.GameApp.Instance.SelfData.AccountID = result.jsonValue.Get<string>("account_id");
                        Game.GameApp.Instance.SelfData.MyInviteCode = result.jsonValue.Get<string>("MyInviteCode");
                        UnityEngine.Debug.Log("MyInviteCode:" + Game.GameApp.Instance.SelfData.MyInviteCode);
                        Game.GameApp.Instance.SelfData.PortalAccount = Game.GameApp.Instance.SelfData.AccountID;
                        UnityEngine.Debug.Log("PortalAccount:" + Game.GameApp.Instance.SelfData.PortalAccount);

                        SetupServerTime(serverNow);

                        Game.PlayerData.LoginType = "PelvoNo";

                        OnLoggedIn();
                    }
                    else
                    {
                        if (UpdatePage.Instance.SpecificLogin == LoginKind.PelvoNoSDK)
                        {
                            PelvoNoSDKLogin();
                        }
                        else
                        {
                            // With no "authURL" in the reply the URL becomes urlLogin followed by
                            // pelvoNo.Redirect_Uri; below, "&" and the query built from username,
                            // password and state are appended.
                            string authURL = result.jsonValue.Get<string>("authURL", urlLogin + pelvoNo.Redirect_Uri);

                            Dictionary<string, object> values = new Dictionary<string, object>();
                            values["username"] = pelvoNo.Username;
                            values["password"] = pelvoNo.Password;

                            // The state value marks whether the auth page runs in the embedded web
                            // view ("mobile") or an external browser ("editor").
                            if (mobilePlatforms.Contains(UnityEngine.Application.platform))
                            {
                                values["state"] = "mobile";
                                authURL = authURL + "&" + CWebCommon.BuildQueryString(values);
                                OpenUrl_WebView(authURL);
                            }
                            else
                            {
                                values["state"] = "editor";
                                authURL = authURL + "&" + CWebCommon.BuildQueryString(values);
                                // OpenUrl_Browser is Conditional on UNITY_EDITOR, so where that
                                // symbol is not defined this call is removed at compile time.
                                OpenUrl_Browser(authURL);
                            }
                        }
                    }
                }
            }, webServiceOption);
        }
    }


    // call when running within Unity
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    void OpenUrl_Browser(string authURL)
    {
        // Shows the instruction dialog before opening the browser; the player copies the code
        // there, and the dialog button reads it from the clipboard.
        string warning = "請登入iSGame，複製Code到剪貼簿後，按下\"登入\"進入遊戲";
        UpdatePage.Instance.ShowDialog("提示", warning, "登入", () =>
            {
                UnityEngine.TextEditor tEditor = new UnityEngine.TextEditor();
                // A TextEditor paste reads the system clipboard; its text is sent as the code.
                tEditor.Paste();
                pelvoNoAuthByCode(tEditor.content.text);
            });
        UnityEngine.Application.OpenURL(authURL);
    }

    // call when running on Android/iOS
    [System.Diagnostics.Conditional("UNITY_IPHONE"), System.Diagnostics.Conditional("UNITY_ANDROID")]
    void OpenUrl_WebView(string authURL)
    {
        // Only one web view is kept at a time; any earlier one is destroyed first.
        DestroyWebView();

        // When offline, the retry button calls this method again with the same URL instead of
        // opening the page.
        if (!CWebCommon.IsConnectedToInternet)
        {
            UpdatePage.Instance.ShowLoginFailMsgBox(() =>
            {
                OpenUrl_WebView(authURL);
            }, () =>
            {
                BackStartPage();
            });

            return;
        }

        // The web view reports the code through this callback; the code is sent on and the view is
        // destroyed afterwards.
        webView = WebViewObject.OpenWebView(
            webViewRect,
            authURL,
            (code) =>
            {
                pelvoNoAuthByCode(code);
                DestroyWebView();
            });
        // Starts hidden; WE_LoadSucceed sets the visibility for each loaded page.
        webView.SetVisibility(false);
        webView.EnableCloseButton(false);
        webView.eventHandler += (ev, arg) =>
        {
            switch (ev)
            {
            case WebViewObject.webEvent.WE_LoadStarted:
                // A load that starts on this host is sent back to authURL, keeping the view on the
                // auth page.
                if (new Uri(arg).Host == "www.portal.example")
                {
                    webView.LoadURL(authURL);
                }
                break;
            case WebViewObject.webEvent.WE_LoadSucceed:
                // The view is shown only for pages whose host differs from the redirect_uri host
                // inside authURL; pages on the redirect host stay hidden.
                var pageShown = new Uri(arg).Host != new Uri(CWebCommon.GetUrlQueryValue(authURL, "redirect_uri")).Host;
                webView.SetVisibility(pageShown);
                webView.EnableCloseButton(false);
                break;
            case WebViewObject.webEvent.WE_LoadFailed:
                // On a load failure, retry destroys the view and restarts the route chosen on
                // UpdatePage, or pelvoNoLogin by default.
                UpdatePage.Instance.ShowLoginFailMsgBox(() =>
                {
                    DestroyWebView();
                    
                    if (UpdatePage.Instance.SpecificLogin == LoginKind.Normal)
                    {
                        ProceedLogin(NormalLogin);
                    }
                    else if (UpdatePage.Instance.SpecificLogin == LoginKind.Guest)
                    {
                        ProceedLogin(GuestLogin);
                    }
                    else if (UpdatePage.Instance.SpecificLogin == LoginKind.PelvoNoSDK)
                    {
                        ProceedLogin(PelvoNoSDKLogin);
                    }
                    else
                    {
                        ProceedLogin(pelvoNoLogin);
                    }
                }, () =>
                {
                    BackStartPage();
                });
                break;
            case WebViewObject.webEvent.WE_BackPressed:
                BackStartPage();
                break;
            default:
                break;
            }
        };
    }

    /// <summary>
    /// Android only: adds an Escape key listener to the web view object that calls callback on a
    /// "click" event.
    /// </summary>
    [System.Diagnostics.Conditional("UNITY_ANDROID")]
    void EscapeWebViewTo(Action callback)
    {
        var keyListener = webView.gameObject.AddComponent<UIKeyListener>();
        keyListener.keyCode = UnityEngine.KeyCode.Escape;
        keyListener.callback = (ev) =>
        {
            if (ev == "click")
            {
                callback();
            }
        };
    }

    /// <summary>
    /// Each reference is checked and nulled, so a second call does nothing.
    /// </summary>
    void DestroyWebView()
    {
        if (webView != null)
        {
            UnityEngine.Object.Destroy(webView.gameObject);
            webView = null;
        }
        if (webViewBG != null)
        {
            UnityEngine.Object.Destroy(webViewBG);
            webViewBG = null;
        }
    }

    void TweenWebView(bool fadeIn)
    {
    }

    /// <summary>
    /// Reads development credentials from PlayerPrefs; when none were stored both are empty
    /// strings. Retry calls this method again directly.
    /// </summary>
    void NormalLogin()
    {
        // clear cookie first
        CWebCommon.ClearCookies();

        string username = UnityEngine.PlayerPrefs.GetString("Username_Dev");
        string password = UnityEngine.PlayerPrefs.GetString("Password_Dev");

        AuthByGame(username, password, string.Empty, LoginKind.Normal, (ok, msg) => 
        {
            if (ok)
            {
                OnLoggedIn();
            }
            else
            {
                UpdatePage.Instance.ShowLoginFailMsgBox(
                    () => { NormalLogin(); },
                    () => { BackStartPage(); }
                );
            }
        });
    }

    /// <summary>
    /// A guest account uses a random 32-digit hex username created on first use and kept in
    /// PlayerPrefs, so later guest logins reuse the same account.
    /// </summary>
    void GuestLogin()
    {
        // clear cookie first
        CWebCommon.ClearCookies();

        string username = UnityEngine.PlayerPrefs.GetString("Username_Guest");
        if (string.IsNullOrEmpty(username))
        {
            username = System.Guid.NewGuid().ToString("N");
            UnityEngine.PlayerPrefs.SetString("Username_Guest", username);
        }
        string password = UnityEngine.PlayerPrefs.GetString("Password_Guest", string.Empty);

        AuthByGame(username, password, string.Empty, LoginKind.Guest, (ok, msg) => 
        {
            if (ok)
            {
                // The Guest kind is saved only when no kind was saved yet, and only in IsOnNet or
                // WeiboLogin builds; Show and AskLoginKind_CN read it to skip the choice next
                // time.
                if (Game.GameApp.Instance.IsOnNet && UserLoginKind == LoginKind.Undefined)
                {
                    UserLoginKind = LoginKind.Guest;
                }
                else if (GameSettings.WeiboLogin && UserLoginKind == LoginKind.Undefined)
                {
                    UserLoginKind = LoginKind.Guest;
                }

                OnLoggedIn();
            }
            else
            {
                UpdatePage.Instance.ShowLoginFailMsgBox(
                    () => { GuestLogin(); },
                    () => { BackStartPage(); }
                );
            }
        });
    }

    /// <summary>
    /// Shared login request for the normal, guest, UC and Google Play Games routes. callback runs
    /// after a transport error or a parsed reply; on a version mismatch or a frozen account it is
    /// not called, and the update or freeze dialog takes over.
    /// </summary>
    void AuthByGame(string username, string password, string userData, LoginKind kind, Action<bool, string> callback)
    {
        //call when weiboLogin
        if (weiboLoginBox != null) UnityEngine.Object.Destroy(weiboLoginBox.gameObject);

        portalAccountId = 0;

        UpdatePage.Instance.ShowLoadingBox("login/login");
        // The kind is sent as its int value; userData goes out as extra and the machine id as
        // platform.
        WebService.CWebService.Request("login/login", string.Empty, new
        {
            kind = (int)kind,
            username = username,
            password = password,
            extra = userData,
            platform = Game.GameApp.Instance.GetMachineID(),
        }, (result) =>
        {
            UpdatePage.Instance.RemoveLoadingBox("login/login");
            if (result.IsError)
            {
                UnityEngine.Debug.LogError("AuthByGame Error: " + result.Error);
                callback(false, result.Error);
            }
            else if (!CheckVersion(result))
            {
                UpdateVersion();
            }
            else if (IsFreezed(result))
            {
                HandleFreezedUser();
            }
            else
            {
                // A missing "result" counts as failure and a missing "msg" as empty.
                var ok = result.jsonValue.Get<bool>("result", false);
                var msg = result.jsonValue.Get<string>("msg", string.Empty);
                if (ok)
                {
                    // Same account setup as pelvoNoAuthByCode plus bind_id1; LoginType "Auth"
                    // marks this route.
                    portalAccountId = result.jsonValue.Get<int>("account_id");
                    DeserializeServerList(result.jsonValue.Get("server_list"));

                    string serverNow = result.jsonValue.Get<string>("now");
                    Game.GameApp.Instance.SelfData.AccountID = result.jsonValue.Get<string>("account_id");
                    Game.GameApp.Instance.SelfData.MyInviteCode = result.jsonValue.Get<string>("MyInviteCode");
                    Game.GameApp.Instance.SelfData.Bind_id1 = result.jsonValue.Get<string>("bind_id1");
                    UnityEngine.Debug.Log("MyInviteCode:" + Game.GameApp.Instance.SelfData.MyInviteCode);
                    Game.GameApp.Instance.SelfData.PortalAccount = Game.GameApp.Instance.SelfData.AccountID;
                    UnityEngine.Debug.Log("PortalAccount:" + Game.GameApp.Instance.SelfData.PortalAccount);

                    SetupServerTime(serverNow);

                    Game.PlayerData.LoginType = "Auth";
                }
                else
                {
                    UnityEngine.Debug.LogError("AuthByGame Error: " + msg);
                }
                callback(ok, msg);
            }
        }, webServiceOption);
    }

    /// <summary>
    /// If parsing fails, the error is logged and time keeps its default value, which is still
    /// passed to ServerTime.Initialize.
    /// </summary>
    void SetupServerTime(string time_string)
    {
        DateTimeOffset time;
        if (!DateTimeOffset.TryParse(time_string, out time))
        {
            UnityEngine.Debug.LogError("Failed to parse server time!!!! " + time_string);
        }
        ServerTime.Initialize(time);
        UnityEngine.Debug.Log("Server Now : " + ServerTime.Now.ToString());
        UnityEngine.Debug.Log("Client Now : " + ClientTime.Now.ToString());
    }

    /// <summary>
    /// The first button goes to FB login; the guest button opens a confirmation where OK goes to
    /// guest login and cancel goes back to FB login.
    /// </summary>
    void AskLoginKind()
    {
        string title = CommonData.Instance.TranslatedString(5002201);
        string message = CommonData.Instance.TranslatedString(5002202);
        string guestString = CommonData.Instance.TranslatedString(5002203);
        
        SelectLoginDialog.Show(contents, title, message, () =>
        {
            ProceedLogin(FBLogin);
        }, guestString, () =>
        {
            string needFacebook = CommonData.Instance.TranslatedString(5000031);
            string warning = CommonData.Instance.TranslatedString(5002205);

            string ok = CommonData.Instance.TranslatedString(5002203);
            string cancel = CommonData.Instance.TranslatedString(5002204);
            var box = UpdatePage.Instance.ShowDialog(needFacebook, warning, ok, () =>
            {
                ProceedLogin(GuestLogin);
            },
            cancel, () =>
            {
                ProceedLogin(FBLogin);
            }, UIWidget.Pivot.TopLeft);
            // Moves the dialog's text label to y = 71 after the dialog is built with a top-left
            // pivot.
            var localPostion = box.infomationLabel.transform.localPosition;
            localPostion.y = 71.0f;
            box.infomationLabel.transform.localPosition = localPostion;
        });
    }

    /// <summary>
    /// A saved Guest or Weibo kind skips the dialog; otherwise a prefab message box is loaded from
    /// Resources and shown under the page panel.
    /// </summary>
    void AskLoginKind_CN()
    {
        UnityEngine.Debug.Log(this.UserLoginKind);
        if (this.UserLoginKind == LoginKind.Guest)
        {
            ProceedLogin(GuestLogin);
        }
        else if (this.UserLoginKind == LoginKind.Weibo)
        {
            ProceedLogin(WeiboLogin);
        }
        else
        {
            UIMessageBoxInfo messageBoxInfo = new UIMessageBoxInfo();
            messageBoxInfo.chechInfo = string.Empty;
            messageBoxInfo.warningInfo = string.Empty;
            messageBoxInfo.title = CommonData.Instance.TranslatedString(5002201);
            messageBoxInfo.okString = CommonData.Instance.TranslatedString(5001336);
            messageBoxInfo.cancelBtnstring = CommonData.Instance.TranslatedString(5001064);

            UnityEngine.GameObject obj = UnityEngine.Resources.Load("UILocal/Prefabs/WeiboLogin") as UnityEngine.GameObject;
            UnityEngine.GameObject box = NGUITools.AddChild(PagePanel.gameObject, obj);
            box.transform.localPosition = new UnityEngine.Vector3(0,-22,-45);
            // Kept so that AuthByGame or OnLoggedIn can destroy the box after sign-in.
            weiboLoginBox = box.GetComponent<UIMessageBox>();
            weiboLoginBox.ShowDoubleBtnMesageBox(messageBoxInfo, () =>
            {
                ProceedLogin(WeiboLogin);
            },
            () =>
            {
                ProceedLogin(GuestLogin);
            }, null);
        }
    }

    void FBLogin()
    {
    }

    void _FBLogin(string userId, string accessToken)
    {
    }
    
    /// <summary>
    /// Starts the UC mediator login and sets its success and failure handlers to _UCLogin and
    /// _UCLoginFail.
    /// </summary>
    void UCLogin()
    {
        CDaemon<UCMediator>.Instance.Login();
        CDaemon<UCMediator>.Instance.OnUCLoginSucceed = _UCLogin;
        CDaemon<UCMediator>.Instance.OnUCLoginFail = _UCLoginFail;
    }

    /// <summary>
    /// An empty sid restarts UCLogin; otherwise the mediator's mode is sent as the username and the
    /// sid as the password.
    /// </summary>
    void _UCLogin(string sSid)
    {
        if (!string.IsNullOrEmpty(sSid))
        {
            UnityEngine.Debug.Log("UC Sid received");
            CWebCommon.ClearCookies();

            AuthByGame(CDaemon<UCMediator>.Instance.mode, sSid, string.Empty, LoginKind.UC, (ok, msg) =>
            {
                if (ok)
                {
                    // Saves the UC kind only when nothing was saved before.
                    if (Game.GameApp.Instance.IsUnityGame && UserLoginKind == LoginKind.Undefined)
                    {
                        UserLoginKind = LoginKind.UC;
                    }

                    OnLoggedIn();
                }
                else
                {
                    UpdatePage.Instance.ShowLoginFailMsgBox(() => { UCLogin(); }, () => { BackStartPage(); });
                }
            });
        }   
        else
        {
            UCLogin();
        }
    }

    void _UCLoginFail(string errorMsg)
    {
        // An empty message returns to the start page with no dialog; any other message is shown
        // first.
        if (string.Empty == errorMsg) BackStartPage();
        else
        {
            string title = CommonData.Instance.TranslatedString(5000031); //错误
            string sure = CommonData.Instance.TranslatedString(5002113); // 了解
            UpdatePage.Instance.ShowDialog(title, errorMsg, sure, () => { BackStartPage(); });
        } 
        
    }

    /// <summary>
    /// Page-local loading box, separate from UpdatePage's; the Google Play Games route uses it.
    /// </summary>
    UILoadingBox uiLoadingBox;
    /// <summary>
    /// Tags of calls still waiting; the box closes once the list is empty.
    /// </summary>
    List<string> scriptCallStake;
    /// <summary>
    /// Adds one tag per call and creates the box only if none exists; each call needs a matching
    /// RemoveLoadingBox with the same tag.
    /// </summary>
    public void ShowLoadingBox(string scriptCalled)
    {
        if (scriptCallStake == null)
        {
            scriptCallStake = new List<string>();
        }

        if (uiLoadingBox == null)
        {
            uiLoadingBox = UILoadingBox.Show(PagePanel.gameObject, new UnityEngine.Vector3(0.0f, 0.0f, -1.0f), 0.5f);
        }

        scriptCallStake.Add(scriptCalled);
    }

    /// <summary>
    /// List.Remove drops one matching tag, so duplicates need as many removals: Show("A"),
    /// Show("A"), Remove("A") leaves one tag and the box stays. With no list or an empty one the
    /// box is dismissed.
    /// </summary>
    public void RemoveLoadingBox(string scriptCalled)
    {
        if (scriptCallStake != null)
        {
            scriptCallStake.Remove(scriptCalled);
        }

        if (scriptCallStake == null || scriptCallStake.Count == 0)
        {
            if (uiLoadingBox != null)
            {
                uiLoadingBox.LeaveFunction(null);
            }
        }
    }

    /// <summary>
    /// Signs in first if needed, then asks for an auth code that arrives in OnPlayGamesAuthCode. A
    /// failed sign-in calls this method again at once; the tag is removed before each new Show, so
    /// shows and removals stay paired.
    /// </summary>
    void GooglePlayGamesLogin()
    {
        if (!CDaemon<PlayGamesMediator>.Instance.IsLogin)
        {
            ShowLoadingBox("GooglePlayGamesLogin");
            CDaemon<PlayGamesMediator>.Instance.OnPlayGamesLogin = (bool success) =>
            {
                RemoveLoadingBox("GooglePlayGamesLogin");
                if (success)
                {
                    ShowLoadingBox("GooglePlayGamesLogin");
                    CDaemon<PlayGamesMediator>.Instance.OnPlayGamesAuthCode = OnPlayGamesAuthCode;
                    CDaemon<PlayGamesMediator>.Instance.GetPlayGamesAuthCode();
                }
                else
                {
                    UnityEngine.Debug.LogError("play games login fail...,try again!");
                    GooglePlayGamesLogin();
                }
            };
            CDaemon<PlayGamesMediator>.Instance.SignIn();
        }
        else
        {
            ShowLoadingBox("GooglePlayGamesLogin");
            CDaemon<PlayGamesMediator>.Instance.OnPlayGamesAuthCode = OnPlayGamesAuthCode;
            CDaemon<PlayGamesMediator>.Instance.GetPlayGamesAuthCode();
        }
    }

    /// <summary>
    /// An empty token restarts GooglePlayGamesLogin; otherwise the token goes to AuthByGame as the
    /// password with an empty username.
    /// </summary>
    void _GooglePlayGamesLogin(string token)
    {
        if (!string.IsNullOrEmpty(token))
        {
            UnityEngine.Debug.Log("token received");
            CWebCommon.ClearCookies();

            AuthByGame(string.Empty, token, string.Empty, LoginKind.GooglePlayGames, (ok, msg) =>
            {
                if (ok)
                {
                    if (Game.GameApp.Instance.IsUnityGame && UserLoginKind == LoginKind.Undefined)
                    {
                        UserLoginKind = LoginKind.GooglePlayGames;
                    }

                    OnLoggedIn();
                }
                else
                {
                    UpdatePage.Instance.ShowLoginFailMsgBox(() => { GooglePlayGamesLogin(); }, () => { BackStartPage(); });
                }
            });
        }
        else
        {
            GooglePlayGamesLogin();
        }
    }

    /// <summary>
    /// Polls the mediator's token up to 5 times, waiting 1 second after each empty read. Example: a
    /// token that appears on the third read costs two waits, then _GooglePlayGamesLogin runs and
    /// the loop ends. After 5 empty reads the mediator signs out and the retry dialog is shown.
    /// </summary>
    IEnumerator GetGooglePlayGamesToken()
    {
        int i = 0;
        string token = string.Empty;
        while (i < 5 && (token == string.Empty || string.IsNullOrEmpty(token)))
        {
            token = CDaemon<PlayGamesMediator>.Instance.AssetToken;
            if (token == string.Empty || string.IsNullOrEmpty(token))
            {
                UnityEngine.Debug.LogError("token is null");
                yield return new UnityEngine.WaitForSeconds(1.0f);
            }
            else
            {
                UnityEngine.Debug.LogError("Get Token");
                _GooglePlayGamesLogin(token);
            }
            ++i;
        }

        if (token == string.Empty || string.IsNullOrEmpty(token))
        {
            CDaemon<PlayGamesMediator>.Instance.SignOut();
            UpdatePage.Instance.ShowLoginFailMsgBox(() => { GooglePlayGamesLogin(); }, () => { BackStartPage(); });
        }
    }

    void OnPlayGamesAuthCode(bool success, string code)
    {
        // On failure the tag is removed and the retry dialog is shown.
        RemoveLoadingBox("GooglePlayGamesLogin");
        // A received code is handled like a token and goes through _GooglePlayGamesLogin.
        if (success)
            _GooglePlayGamesLogin(code);
        else
            UpdatePage.Instance.ShowLoginFailMsgBox(() => { GooglePlayGamesLogin(); }, () => { BackStartPage(); });
    }

    void GameCenterLogin()
    {
    }

    void StartGenerateGameCenterVerificationData(bool isSuccess)
    {
    }

    void OnGenerateVerificationData(bool isSuccess)
    {
    }
    
    /// <summary>
    /// Handler for the GetPlayer reply registered in QueryPlayerData. It clears two per-account tip
    /// keys, then sends a new player to character creation and an existing one into the game,
    /// possibly after a wait screen.
    /// </summary>
    void OnPlayerEnter(WebMsg msg)
    {
        // 刪玩家的Key
        UnityEngine.PlayerPrefs.DeleteKey(Game.PlayerData.Instance.AccountID + "_SkipGTip");
        UnityEngine.PlayerPrefs.DeleteKey(Game.PlayerData.Instance.AccountID + "_SkipETip");

        UnityEngine.Debug.Log("Player Enter");

        Game.GetPlayerMsg getPlayerMsg = msg as Game.GetPlayerMsg;

        // A failed reply offers a retry through OnLoggedIn, which sends the player query again or,
        // in portal mode, reopens server selection.
        if (getPlayerMsg.ErrorCode != ErrorCode.None)
        {
            UpdatePage.Instance.ShowLoginFailMsgBox(() => { OnLoggedIn(); }, () => { BackStartPage(); });
        }
        else
        {
            // The server ID is stored per portal account under "<accountId>_ServerID". When it is
            // missing, the default -1 is used. An ID with no entry in the server list gives no
            // wait time.
            int selectedServerID = UnityEngine.PlayerPrefs.GetInt(string.Format("{0}_ServerID", portalAccountId), -1);
            ServerInfo selectedServer;
            int waitSeconds = serverList.TryGetValue(selectedServerID, out selectedServer) ? selectedServer.waitSeconds : 0;
            // The wait screen appears only when the server has a positive wait and differs from
            // ActivityData.WaitServerId. Example: a 30-second wait on server 5 with WaitServerId 5
            // skips the wait and continues directly.
            if (0 < waitSeconds && Game.GameApp.Instance.ActivityData.WaitServerId != selectedServerID)
            {
                // A new player continues to character creation once the wait is over; the other
                // button opens ServerEnterPage.
                if (!getPlayerMsg.m_Exists)
                {
                    this.ShowLoadingText(false);
                    UILoginWait loginwaitui = UILoginWait.ShowLoaginWait(this.panel, waitSeconds, selectedServerID, () =>
                    {
                        // 进入创角流程
                        this.ShowLoadingText(true);
                        ToNewCreate();
                    },
                        () =>
                        {
                            this.ShowLoadingText(true);
                            UpdatePage.Instance.PageManager.PushPage("ServerEnterPage");
                        });
                }
                else
                {
                    UILoginWait loginwaitui =  UILoginWait.ShowLoaginWait(this.panel, waitSeconds, selectedServerID, () =>
                        {
                            this.ShowLoadingText(true);
                            // 进入游戏
                            ToLoginGame();
                        },
                        () =>
                        {
                            UpdatePage.Instance.PageManager.PushPage("ServerEnterPage");
                        });
                }
                // The wait screen's callbacks carry the flow on from here.
                return;
            }
            else
            {
                if (!getPlayerMsg.m_Exists)
                {
                    // 进入创角流程
                    ToNewCreate();
                }
                else
                {
                    // 进入游戏
                    ToLoginGame();
                }
            }
        }
    }

    /// <summary>
    /// Unless the SkipTraining flag is set, the tutorial step and the stored training battle index
    /// are reset before the name input page opens.
    /// </summary>
    void ToNewCreate()
    {
        if (!Game.GameApp.Instance.CheckFlag("SkipTraining"))
        {
            CourseManager.Step = CourseManager.StartStep;
            UnityEngine.PlayerPrefs.DeleteKey(Game.GameApp.Instance.SelfData.AccountID + "TrainingBattleIndex");
        }
        var playerNameUi = UpdatePage.Instance.PageManager.PushPage("UIPlayerNameInput") as UIPlayerNameInput;
        playerNameUi.OnConfirm = () =>
        {
            UpdatePage.Instance.PlayerName = playerNameUi.selectedName;
        };

        NewCharacter = true;
    }

    /// <summary>
    /// Copies the saved server (0 when none) and the portal account into SelfData, reports the role
    /// to the UC mediator in IsUnityGame builds, then starts stage 0. SetupTasks must have run
    /// before, as ProceedLogin ensures.
    /// </summary>
    void ToLoginGame()
    {
        Game.GameApp.Instance.SelfData.ServerID = UnityEngine.PlayerPrefs.GetInt(string.Format("{0}_ServerID", portalAccountId), 0);
        Game.GameApp.Instance.SelfData.PortalAccountID = portalAccountId;

        if (Game.GameApp.Instance.IsUnityGame)
        {
            JSONObject json = new JSONObject();
            json.AddField("roldId", Game.GameApp.Instance.SelfData.AccountID.ToString());
            json.AddField("roleName", Game.GameApp.Instance.SelfData.Name);
            json.AddField("roleLevel", Game.GameApp.Instance.SelfData.Level.ToString());
            json.AddField("zoneId", 1);
            json.AddField("zoneName", string.Empty);

            UnityEngine.Debug.Log(string.Format("UC Login roldId:{0}, roleName:{1}, roleLevel:{2}", Game.GameApp.Instance.SelfData.AccountID, Game.GameApp.Instance.SelfData.Name, Game.GameApp.Instance.SelfData.Level));
            CDaemon<UCMediator>.Instance.SubmitExtendData("loginGameRole", json.ToString());
        }

        WorkTaskList(0);
    }
    
    void BackStartPage()
    {
        // Pops pages down to the start page, leaving this login attempt.
        UpdatePage.Instance.PageManager.PopPagesTo((int)UpdatePage.UIPageOrder.StartPage);
    }

    /// <summary>
    /// Ordered task stages, each a map from request method name to Task; a stage starts only after
    /// the previous one has fully succeeded.
    /// </summary>
    List<Dictionary<string, Task>> taskWorkList;
    Dictionary<string, Task> taskMap;
    Dictionary<string, Task> LoadDBDataTaskMap;
    Dictionary<string, Task> loadActivityTaskMap;

    /// <summary>
    /// Built once and kept in a static field, so the delegates stay bound to the MsgHandler that
    /// existed on first access.
    /// </summary>
    static List<Action<Action<WebMsg>>> taskList;
    public static List<Action<Action<WebMsg>>> TaskList
    {
        get
        {
            if (taskList == null)
            {
                MessageHandler h = Game.GameApp.Instance.MsgHandler;
                // All of these requests form stage 0 and are sent together by WorkTaskList(0), so
                // their order here does not order the replies.
                taskList = new List<Action<Action<WebMsg>>>()
                {
                    h.GetCardAlbum,
                    h.GetCardGroup,
                    h.GetLevelRecord,
                    h.GetInstance,
                    h.GetNewbieGachaRecord,
                    h.GetContactList,
                    h.GetPersonalInbox,
                    h.GetActivityReward,
                    h.GetGameBulletins,
                    h.GetStoreEvents,
                    h.GetStoreEventRecords,
                    h.GetPrepaidEvents,
                    h.GetPrepaidEventRecords,
                    h.GetSettings,
                    h.GetPayoff,
                    h.GetRouletteTime,
                    h.GetSpecialTimeBoss,
                    h.GetOpenVersion,
                    h.get_giftevent_data,
                };
            }
            return taskList;
        }
    }

    void SetupTasks()
    {
        taskWorkList = new List<Dictionary<string, Task>>();

        taskMap = new Dictionary<string, Task>();
        TaskList.ForEach((task) =>
        {
            // Keyed by method name, which is also Task.TaskName; GetTaskListIndex uses it to find
            // a task's stage.
            taskMap[task.Method.Name] = new Task(task, OnTaskDone);
        });
        loadActivityTaskMap = new Dictionary<string, Task>();
        var loadActivityList = new List<Action<Action<WebMsg>>>() { Game.GameApp.Instance.MsgHandler.GetAvaliableActivities};
        loadActivityList.ForEach((task) =>
        {
            loadActivityTaskMap[task.Method.Name] = new Task(task, OnTaskDone);
        });

        // Stage 0 holds the TaskList requests; stage 1, the activity list, is loaded after stage 0
        // succeeds.
        taskWorkList.Add(taskMap);
        taskWorkList.Add(loadActivityTaskMap);
    }

    /// <summary>
    /// Starts every task of one stage at once; an empty list or an out-of-range index does nothing.
    /// Each reply is reported to OnTaskDone.
    /// </summary>
    void WorkTaskList(int Index)
    {
        if (taskWorkList.Count<=0 || Index <0 || Index >= taskWorkList.Count)
        {
            return;
        }
        foreach (var item in taskWorkList[Index].Values)
        {
            item.Work();
        }
    }

    /// <summary>
    /// Starts only the stage 0 tasks in taskMap.
    /// </summary>
    void WorkAllTasks()
    {
        foreach (var item in taskMap.Values)
        {
            item.Work();
        }
    }

    /// <summary>
    /// Returns one stage's tasks to Undefined so CheckTaskList waits for them again.
    /// </summary>
    void ResetTasks(int TaskListIndex)
    {
        foreach (var item in this.taskWorkList[TaskListIndex].Values)
        {
            item.Status = Task.StatusKind.Undefined;
        }
    }

    void ResetAllTasks()
    {
        for (int i = 0; i < this.taskWorkList.Count; i++)
        {
            foreach (var item in this.taskWorkList[i].Values)
            {
                item.Status = Task.StatusKind.Undefined;
            }
        }       
    }

    /// <summary>
    /// Returns true only when no task in the stage is still Undefined, and error then tells whether
    /// any failed. The loop stops at the first Undefined task, so error is complete only when the
    /// result is true.
    /// </summary>
    bool CheckTaskList(int Index, ref bool error)
    {
        error = false;
        bool done = true;
        foreach (var item in taskWorkList[Index].Values)
        {
            if (item.Status == Task.StatusKind.Undefined)
            {
                done = false;
                break;
            }

            if (item.Status == Task.StatusKind.Failed)
            {
                error = true;
            }
        }
        return done;
    }

    /// <summary>
    /// Same check as CheckTaskList, run over taskMap (stage 0).
    /// </summary>
    bool CheckAllTasks(ref bool error)
    {
        error = false;
        bool done = true;
        foreach (var item in taskMap.Values)
        {
            if (item.Status == Task.StatusKind.Undefined)
            {
                done = false;
                break;
            }

            if (item.Status == Task.StatusKind.Failed)
            {
                error = true;
            }
        }
        return done;
    }

    /// <summary>
    /// Finds the stage by task name; -1 when no stage holds it.
    /// </summary>
    int GetTaskListIndex(Task task)
    {
        for (int i = 0; i < this.taskWorkList.Count; i++ )
        {
            if (taskWorkList[i].ContainsKey(task.TaskName))
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Called for each finished request; nothing more happens until every task in its stage has
    /// reported. A failure in the stage resets all task states and game data and offers a retry
    /// through OnLoggedIn; a clean stage starts the next one, and a clean last stage finishes
    /// login.
    /// </summary>
    void OnTaskDone(Task task, WebMsg msg)
    {
        // Any ErrorCode other than None counts as a failure.
        task.Status = msg.ErrorCode != ErrorCode.None ? Task.StatusKind.Failed : Task.StatusKind.Succeeded;

        bool error = false;
        int TaskListIndex = GetTaskListIndex(task);

        // if all tasks are done and error is detected
        // retry

        if (!CheckTaskList(TaskListIndex, ref error))
        {
            return;
        }

        if (error)
        {
            // All stages are reset, not only this one, because a retry starts again from stage 0.
            ResetAllTasks();
            Game.GameApp.Instance.ResetData();
            UpdatePage.Instance.ShowLoginFailMsgBox(() => { OnLoggedIn(); }, () => { BackStartPage(); });
            return;
        }
        else if (TaskListIndex < taskWorkList.Count - 1 && TaskListIndex!=-1)
        {
            WorkTaskList(TaskListIndex + 1);
            return;
        }

        // From here on all stages have succeeded; taskMap is dropped and error replies return to
        // the default handling.
        taskMap.Clear();
        taskMap = null;

        Game.GameApp.Instance.MsgHandler.HandleErrorByCallback = false;
        //司祭狂歡節，每日登入更新
        DayPassPage.ResetCurrentDay();

        // Bulletin flags come from the counts of Common and Pop bulletins loaded by the tasks; any
        // non-zero count also marks the bulletins dirty.
        bool showBulletin =
            Game.GameApp.Instance.ActivityData.GetKindOfGameBulletins(Bulletin.Kind.Common, true).Count > 0;
        bool showPopBulletin =
            Game.GameApp.Instance.ActivityData.GetKindOfGameBulletins(Bulletin.Kind.Pop, true).Count > 0 ||
            Game.GameApp.Instance.ActivityData.GetKindOfBulletins(Bulletin.Kind.Pop, true).Count > 0;

        Game.GameApp.Instance.ActivityData.BulletinsDirty = showBulletin || showPopBulletin;
        Game.GameApp.Instance.ShowPopBulletin = showPopBulletin;
        Game.GameApp.Instance.ShowBulletin = showBulletin;

        CDaemon<PelvoNoLiteMediator>.Instance.Init();
        CDaemon<PelvoNoLiteMediator>.Instance.AFLogin();
        CDaemon<FacebookMediator>.Instance.CallFBInit();

        // Enters the main scene after the post-login mediator setup calls above.
        UpdatePage.Instance.EnterMainScene();
        CDaemon<SyncOnlineTimes>.Instance.ReStart();
    }

    /// <summary>
    /// Registers OnPlayerEnter before sending GetPlayer, so the reply is handled by this page.
    /// </summary>
    void QueryPlayerData()
    {
        Game.GameApp.Instance.MsgHandler.Listener.OnPlayerEnter = OnPlayerEnter;
        Game.GameApp.Instance.MsgHandler.GetPlayer(0);
    }
    
    /// <summary>
    /// Portal mode continues on ServerEnterPage; otherwise the player is queried from the game
    /// server at once.
    /// </summary>
    void OnLoggedIn()
    {
        if (LoginPage.portalLogin)
        {
            UnityEngine.Debug.Log("====== On Logged In Portal Server =====");
            UnityEngine.Debug.Log("AccountID:" + Game.GameApp.Instance.SelfData.AccountID);
            //call when weiboLogin
            if (weiboLoginBox != null) UnityEngine.Object.Destroy(weiboLoginBox.gameObject);
            UpdatePage.Instance.PageManager.PushPage("ServerEnterPage");
        }
        else
        {
            QueryPlayerData();
        }
    }

    /// <summary>
    /// Asks the portal for access to a server in serverList; an unknown id is only logged. On
    /// success the game URL is set, falling back to the list entry's url, and LoginGameServer runs
    /// one frame later with the returned code.
    /// </summary>
    public void SelectGameServer(int serverId, Action<bool, string> callback = null)
    {
        var action = "login/select_server";
        if (serverList.ContainsKey(serverId))
        {
            UpdatePage.Instance.ShowLoadingBox(action);
            ShowLoadingText(true);

            WebService.CWebService.Request(action, string.Empty, new
            {
                server_id = serverId,
            }, (result) =>
            {
                UpdatePage.Instance.RemoveLoadingBox(action);
                
                var ok = false;
                var msg = "unkown error";
                if (result.IsError)
                {
                    UnityEngine.Debug.LogError("SelectGameServer Error: " + result.Error);
                    msg = result.Error;
                }
                else
                {
                    // A version mismatch reports false to callback and shows the update dialog
                    // without offering a retry.
                    if (!CheckVersion(result))
                    {
                        if (callback != null) callback(false, "new version required");
                        UpdateVersion();
                        return;
                    }
                    else if (IsFreezed(result))
                    {
                        HandleFreezedUser();
                    }
                    else
                    {
                        msg = result.jsonValue.Get<string>("msg", string.Empty);
                        ok = result.jsonValue.Get<bool>("result", false);
                        if (ok)
                        {
                            // get gameserver's url
                            Game.GameApp.Instance.SetGameUrl(result.jsonValue.Get<string>("url", serverList[serverId].url));

                            // Deferred by one frame, so LoginGameServer starts after this reply
                            // handler has returned.
                            CDaemon.CallAfterOneFrame(delegate()
                            {
                                LoginGameServer(result.jsonValue.Get<string>("code"), callback);
                            });
                        }
                        else
                        {
                            UnityEngine.Debug.LogError("SelectGameServer Error: " + msg);
                        }
                    }
                }
                // Any other failure offers a retry with the same server; giving up reports the
                // failure to callback and returns to the start page.
                if (!ok)
                {
                    // let's try again
                    ShowLoadingText(false);
                    UpdatePage.Instance.ShowLoginFailMsgBox(() =>
                        {
                            SelectGameServer(serverId, callback);
                        },
                        () =>
                        {
                            if (callback != null) callback(false, result.Error);
                            BackStartPage();
                        });
                }
            }, WebService.CWebService.Option.Portal);
        }
        else
        {
            UnityEngine.Debug.Log(string.Format("<color=red>ServerID {0} not found</color>", serverId));
        }
    }

    /// <summary>
    /// Logs in to the selected game server with the portal code and account id. Success sets the
    /// server time, queries the player and reports true; a frozen account shows the freeze dialog,
    /// and other failures offer a retry with the same code.
    /// </summary>
    public void LoginGameServer(string code, Action<bool, string> callback = null)
    {
        var action = "login/login";
        UpdatePage.Instance.ShowLoadingBox(action);
        ShowLoadingText(true);

        WebService.CWebService.Request(action, string.Empty, new
        {
            kind = 10000,
            account_id = portalAccountId,
            username = code, // hack to make code available
            extra = Game.GameApp.Instance.GetMachineID(),
        }, (result) =>
        {
            UpdatePage.Instance.RemoveLoadingBox(action);

            var ok = false;
            var userFreezed = false;
            var msg = "unkown error";
            if (result.IsError)
            {
                UnityEngine.Debug.LogError("AuthByGame Error: " + result.Error);
                msg = result.Error;
            }
            else
            {
                if (!CheckVersion(result))
                {
                    if (callback != null) callback(false, "new version required");
                    UpdateVersion();
                    return;
                }
                else if (IsFreezed(result))
                {
                    userFreezed = true;
                }
                else
                {
                    msg = result.jsonValue.Get<string>("msg", string.Empty);
                    ok = result.jsonValue.Get<bool>("result", false);
                    if (ok)
                    {
                        SetupServerTime(result.jsonValue.Get<string>("now"));
                        QueryPlayerData();

                        if (callback != null)
                        {
                            callback(true, msg);
                        }
                    }
                    else
                    {
                        UnityEngine.Debug.LogError("AuthByGame Error: " + msg);
                    }
                }
            }
            if (!ok)
            {
                ShowLoadingText(false);
                if (userFreezed)
                {
                    HandleFreezedUser();
                }
                else
                {
                    UpdatePage.Instance.ShowLoginFailMsgBox(() =>
                    {
                        // let's try again
                        LoginGameServer(code, callback);
                    }, () =>
                        {
                            if (callback != null) callback(false, msg);
                            BackStartPage();
                        });
                }
            }
        });
    }

    /// <summary>
    /// Only errorcode 2 counts as a version mismatch; a missing errorcode reads as 0 and passes.
    /// </summary>
    bool CheckVersion(WebService.CWebServiceResult rslt)
    {
        var code = rslt.jsonValue.Get<int>("errorcode", 0);
        return (code != 2);
    }

    /// <summary>
    /// The dialog button opens the app page and returns to the start page.
    /// </summary>
    void UpdateVersion()
    {
        UIMessageBoxInfo messagBoxInfo = new UIMessageBoxInfo();
        messagBoxInfo.title = CommonData.Instance.TranslatedLocalString((int)UpdatePage.StringKind.Title);
        messagBoxInfo.infomation = CommonData.Instance.TranslatedLocalString((int)UpdatePage.StringKind.NeedUpdateVersion);
        messagBoxInfo.okString = CommonData.Instance.TranslatedLocalString((int)UpdatePage.StringKind.GoUpdateVersion);

        UpdatePage.Instance.ShowNetworkErrorDialog(messagBoxInfo,
            () =>
            {
                Game.GameApp.Instance.ShowAppPage();
                BackStartPage();
            }
        );
    }

    /// <summary>
    /// A reply counts as frozen exactly when its msg equals "freezed".
    /// </summary>
    bool IsFreezed(WebService.CWebServiceResult rslt)
    {
        var msg = rslt.jsonValue.Get<string>("msg", string.Empty);
        return (msg == "freezed");
    }

    /// <summary>
    /// The dialog's only button quits the application.
    /// </summary>
    void HandleFreezedUser()
    {
        UIMessageBoxInfo messagBoxInfo = new UIMessageBoxInfo();
        messagBoxInfo.title = CommonData.Instance.TranslatedLocalString((int)UpdatePage.StringKind.Title);
        messagBoxInfo.infomation = CommonData.Instance.TranslatedLocalString((int)UpdatePage.StringKind.UserFreezed);
        messagBoxInfo.infoPivot = UIWidget.Pivot.Top;
        messagBoxInfo.okString = CommonData.Instance.TranslatedLocalString(204); //退出遊戲

        UpdatePage.Instance.ShowNetworkErrorDialog(messagBoxInfo, () => { UnityEngine.Application.Quit(); });
    }

    /// <summary>
    /// Acts only when there is no internet connection, where retry calls this method again.
    /// </summary>
    void PelvoNoSDKLogin()
    {
        if (!CWebCommon.IsConnectedToInternet)
        {
            UpdatePage.Instance.ShowLoginFailMsgBox(() => { PelvoNoSDKLogin(); }, () => { BackStartPage(); });
        }
    }

    /// <summary>
    /// Shows the login failure dialog; retry calls this method again.
    /// </summary>
    void WeiboLogin()
    {
        UpdatePage.Instance.ShowLoginFailMsgBox(() => { WeiboLogin(); }, () => { BackStartPage(); });
    }

    void OneSDKLogin()
    {
        UnityEngine.Debug.LogError("OneSDK flag is not define.");
    }

    void QuickSDKLogin()
    {
        UnityEngine.Debug.Log("Do QuickSDKLogin...");
    }


    /// <summary>
    /// One data request within a stage: Work sends it and passes the reply, together with the task
    /// itself, to onResponse, which is OnTaskDone here.
    /// </summary>
    internal class Task
    {
        public enum StatusKind
        {
            Undefined,
            Succeeded,
            Failed,
        }
        /// <summary>
        /// Starts as Undefined, the first enum value, until OnTaskDone records the reply.
        /// </summary>
        StatusKind status;
        public StatusKind Status
        {
            get { return this.status; }
            set { this.status = value; }
        }

        public string TaskName;
        System.Action<System.Action<WebMsg>> request;
        System.Action<LoginPage.Task, WebMsg> onResponse;

        public Task(System.Action<System.Action<WebMsg>> s, System.Action<LoginPage.Task, WebMsg> cb)
        {
            this.request = s;
            this.onResponse = cb;
            // The stage maps use the same method name as their key, which lets GetTaskListIndex
            // find the task's stage.
            this.TaskName = s.Method.Name;
        }

        public void Work()
        {
            this.request(delegate(WebMsg webMsg)
            {
                this.onResponse(this, webMsg);
            });
        }
    }
}
