/*
 * Drives the game's start screen. It fetches an area table, picks a server area from a saved
 * choice or the device time zone, and builds the start UI from a prefab. Button events from that
 * UI pass through OnEvent to area selection, developer login, demo, or the start flow. The start
 * flow may first require terms-of-use agreement, then queries the portal's public info to detect
 * maintenance and apply server-given URLs before pushing the asset update page. Temporary screens
 * hide the content with FakeHiding and rebuild it with SetupContents, and all of these share the
 * state in panel, contents, areaName and areaGroup.
 */
using Game;
using Global;
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using UnityEngine;
using WebProtocol;
using WebService;

public class StartPage : UIPageManager.UIPage
{
    /// <summary>
    /// Root object created by SetUIWeiget under the top page's panel; every sub-screen (area
    /// select, login, demo) is parented to it, and Hide destroys it.
    /// </summary>
    private GameObject panel;

    /// <summary>
    /// Instance of the start-page prefab. Null means the content must be rebuilt: FakeHiding nulls
    /// it, and SetUIWeiget returns early while it is non-null.
    /// </summary>
    private GameObject contents;

    /// <summary>
    /// Area groups for the current version and operator, filled only when the area-table response
    /// arrives in Initialize, then handed to AreaSelect.
    /// </summary>
    private Dictionary<string, AreaEntry> areaGroup;

    private GameObject LoginBoxObj;

    /// <summary>
    /// Display name of the chosen area, written by setAreaInfo and pushed to the UI label and
    /// PlayerPrefs by setAreaName.
    /// </summary>
    private string areaName = string.Empty;

    public override string Name
    {
        get
        {
            return "StartPage";
        }
    }

    public override UIPanel PagePanel
    {
        get
        {
            return this.panel.GetComponent<UIPanel>();
        }
    }

    /// <summary>
    /// Persisted in PlayerPrefs as 0 or 1, so agreement survives restarts; a missing key reads as
    /// 0, meaning not agreed.
    /// </summary>
    private bool TermsOfUseAgreed
    {
        get
        {
            return PlayerPrefs.GetInt("TermsOfUseAgreed", 0) != 0;
        }
        set
        {
            PlayerPrefs.SetInt("TermsOfUseAgreed", (!value) ? 0 : 1);
        }
    }

    public override void Show(UIPageManager.UIPage topPage)
    {
        // The panel goes under the top page's panel, and the content is built before the
        // permission check runs.
        this.SetUIWeiget(topPage.PagePanel.gameObject);
        this._PermissionCheck();
    }

    public override void Hide()
    {
        // DestroyImmediate removes the panel in the same frame; CleanUp then drops both references
        // so a later Show builds everything afresh.
        if (this.panel != null)
        {
            UnityEngine.Object.DestroyImmediate(this.panel);
        }
        this.CleanUp();
    }

    public override void Initialize(UIPageManager manager)
    {
        // The area table is requested only when area login is on; otherwise areaGroup stays null
        // and no area is chosen here.
        if (GameApp.Instance.UseAreaLogin)
        {
            UpdatePage.Instance.ShowLoadingBox("areatable");

            WebHeaderCollection nstHeader = new WebHeaderCollection();
            Dictionary<string, object> args = new Dictionary<string, object>();
            args.Add("fake", string.Empty);
            // Appending the current tick count makes each URL unique, so no cached copy of the
            // table is returned. The callback runs asynchronously, possibly before or after the UI
            // exists, which is why setAreaName checks contents for null.
            CHttp.Request(CWebService.HttpImpType, GameApp.Instance.AreaURL + "?" + DateTime.Now.Ticks.ToString(), args, "GET", "isbr", true, delegate (CHttpImp resp)
            {
                Debug.Log("Game.GameApp.Instance.AreaURL:" + GameApp.Instance.AreaURL);
                // The body is decoded as UTF-16 (Encoding.Unicode), and everything before the
                // first "Table" is cut off so ParseText starts at that marker; if the marker is
                // absent, the whole text is parsed.
                string text = Encoding.Unicode.GetString(resp.respBytes);
                int tableStart = text.IndexOf("Table");
                if (tableStart != -1)
                {
                    text = text.Substring(tableStart, text.Length - tableStart);
                }
                AreaTable areaTable = new AreaTable(string.Empty);
                areaTable.ParseText(text);
                AreaEntry _select = null;
                string lastArea = PlayerPrefs.GetString("lastArea");
                // A previously saved server wins. With no saved choice, the area is guessed from
                // the device time zone instead.
                if (!string.IsNullOrEmpty(lastArea))
                {
                    _select = areaTable.getFirstAreaInfo(ServerInterface.Version(), GameApp.Instance.Operator.ToString(), lastArea);
                    this.setAreaInfo(_select);
                    this.setAreaName();
                }
                else
                {
                    // ParseTimeZone must run before FindArea, because FindArea reads the BigArea
                    // and SmallArea values it sets.
                    this.ParseTimeZone(ServerInterface.GetLocalTimeZoneId());
                    this.FindArea(areaTable);
                }
                this.areaGroup = areaTable.getGroup(ServerInterface.Version(), GameApp.Instance.Operator.ToString());
                // Falls back to the table's default groups when nothing matches this version and
                // operator, so the area selector still has entries.
                if (this.areaGroup == null)
                {
                    this.areaGroup = areaTable.getDefault();
                }

                // Removes the loading box under the same key used when it was shown.
                UpdatePage.Instance.RemoveLoadingBox("areatable");
            });
        }
    }

    /// <summary>
    /// Chooses an area entry whose version matches "&lt;version&gt;_&lt;operator&gt;" and whose
    /// areaList contains the time-zone region. It tries "BigArea/SmallArea" first, then BigArea
    /// alone, then the saved area or the table's first area.
    /// </summary>
    private void FindArea(AreaTable AreaListTable)
    {
        string text = string.Empty;
        AreaEntry areaEntry = null;
        Debug.Log("version:" + ServerInterface.Version());
        Debug.Log("operator:" + GameApp.Instance.Operator.ToString());
        // For example, version "3.1" and operator "X" give "3.1_X", which is compared with each
        // entry's version field.
        string definition = string.Format("{0}_{1}", ServerInterface.Version(), GameApp.Instance.Operator.ToString());
        if (!string.IsNullOrEmpty(GlobalData.SmallArea))
        {
            // For the zone "Asia/Taipei" this checks "Asia/Taipei" first; if no entry lists it,
            // the retry below checks "Asia".
            text = GlobalData.BigArea + "/" + GlobalData.SmallArea;
            using (Dictionary<string, Dictionary<string, AreaEntry>>.Enumerator enumerator = AreaListTable.Data.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    KeyValuePair<string, Dictionary<string, AreaEntry>> areaGroup = enumerator.Current;
                    Dictionary<string, AreaEntry> areaEntries = areaGroup.Value;
                    using (Dictionary<string, AreaEntry>.Enumerator entryEnumerator = areaEntries.GetEnumerator())
                    {
                        while (entryEnumerator.MoveNext())
                        {
                            KeyValuePair<string, AreaEntry> entry = entryEnumerator.Current;
                            if (definition == entry.Value.version && entry.Value.areaList != null && entry.Value.areaList.Contains(text))
                            {
                                areaEntry = entry.Value;
                                break;
                            }
                        }
                    }
                }
            }
            // Retries with only the broad region when no entry lists the full region/city pair.
            if (areaEntry == null)
            {
                text = GlobalData.BigArea;
                using (Dictionary<string, Dictionary<string, AreaEntry>>.Enumerator enumerator = AreaListTable.Data.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        KeyValuePair<string, Dictionary<string, AreaEntry>> areaGroup = enumerator.Current;
                        Dictionary<string, AreaEntry> areaEntries = areaGroup.Value;
                        using (Dictionary<string, AreaEntry>.Enumerator entryEnumerator = areaEntries.GetEnumerator())
                        {
                            while (entryEnumerator.MoveNext())
                            {
                                KeyValuePair<string, AreaEntry> entry = entryEnumerator.Current;
                                if (definition == entry.Value.version && entry.Value.areaList != null && entry.Value.areaList.Contains(text))
                                {
                                    areaEntry = entry.Value;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }
        else
        {
            // Without a city part, only the broad region can be matched.
            text = GlobalData.BigArea;
            using (Dictionary<string, Dictionary<string, AreaEntry>>.Enumerator enumerator = AreaListTable.Data.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    KeyValuePair<string, Dictionary<string, AreaEntry>> areaGroup = enumerator.Current;
                    Dictionary<string, AreaEntry> areaEntries = areaGroup.Value;
                    using (Dictionary<string, AreaEntry>.Enumerator entryEnumerator = areaEntries.GetEnumerator())
                    {
                        while (entryEnumerator.MoveNext())
                        {
                            KeyValuePair<string, AreaEntry> entry = entryEnumerator.Current;
                            if (definition == entry.Value.version && entry.Value.areaList != null && entry.Value.areaList.Contains(text))
                            {
                                areaEntry = entry.Value;
                                break;
                            }
                        }
                    }
                }
            }
        }
        Debug.Log("checkArea:" + text);
        AreaEntry chosenArea = null;
        // An entry matched by time zone takes priority over any saved or default choice.
        if (areaEntry != null)
        {
            chosenArea = areaEntry;
        }
        else
        {
            string lastArea = PlayerPrefs.GetString("lastArea");
            if (!string.IsNullOrEmpty(lastArea))
            {
                chosenArea = AreaListTable.getAreaInfo(ServerInterface.Version(), GameApp.Instance.Operator.ToString(), lastArea);
            }
            else
            {
                chosenArea = AreaListTable.getFirstAreaInfo(ServerInterface.Version(), GameApp.Instance.Operator.ToString());
            }
        }
        // Persists the choice and points the portal URLs at it before the label is updated.
        this.setAreaInfo(chosenArea);
        this.setAreaName();
    }

    /// <summary>
    /// Splits an IANA-style zone id into GlobalData.BigArea and GlobalData.SmallArea.
    /// "Europe/Paris" gives "Europe" and "Paris"; "UTC" gives BigArea "UTC" and a null SmallArea.
    /// For "America/Argentina/Buenos_Aires" only the first two parts are kept. An empty or null
    /// zone leaves both values unchanged.
    /// </summary>
    private void ParseTimeZone(string zone)
    {
        if (!string.IsNullOrEmpty(zone))
        {
            int slashIndex = zone.IndexOf('/');
            if (slashIndex != -1)
            {
                string[] parts = zone.Split(new char[]
                {
                    '/'
                });
                GlobalData.BigArea = parts[0];
                GlobalData.SmallArea = parts[1];
            }
            else
            {
                GlobalData.BigArea = zone;
                GlobalData.SmallArea = null;
            }
            Debug.Log("BigArea:" + GlobalData.BigArea);
            Debug.Log("SmallArea:" + GlobalData.SmallArea);
        }
    }

    /// <summary>
    /// Builds the page's UI once. Existing content makes this a no-op, and the panel is reused when
    /// it already exists, which is why DisplayMaintain can pass a null parent after FakeHiding.
    /// </summary>
    private void SetUIWeiget(GameObject parent)
    {
        if (this.contents != null)
        {
            return;
        }
        if (this.panel == null)
        {
            this.panel = NGUITools.AddChild(parent);
            this.panel.name = "StartPagePanel";
            this.panel.AddComponent<UIPanel>();
        }
        // Any earlier KeyBindButton is replaced so that only one Escape binding points at this
        // object.
        KeyBindButton keyBindButton = base.gameObject.GetComponent<KeyBindButton>();
        if (keyBindButton != null)
        {
            UnityEngine.Object.Destroy(keyBindButton);
        }
        keyBindButton = base.gameObject.AddComponent<KeyBindButton>();
        keyBindButton.Initialize(base.gameObject, KeyCode.Escape);
        SetupContents(true);
        this.SetupSpecificLogin();
        UIButtonRecordTable.Instance.initial();
        // Applies an area name that may already have been chosen by the area-table response before
        // the content existed.
        this.setAreaName();
    }

    /// <summary>
    /// Picks the login kind from settings and flags in a fixed priority order: Weibo, Guest,
    /// Facebook, Google Play Games, Game Center, then PelvoNoSDK. If none apply, SpecificLogin is
    /// left as it was.
    /// </summary>
    private void SetupSpecificLogin()
    {
        if (GameSettings.WeiboLogin)
        {
            UpdatePage.Instance.SpecificLogin = LoginKind.Weibo;
        }
        else if (GameApp.Instance.Flags.Contains("GuestLogin"))
        {
            UpdatePage.Instance.SpecificLogin = LoginKind.Guest;
        }
        else if (GameApp.Instance.Flags.Contains("FBLogin"))
        {
            UpdatePage.Instance.SpecificLogin = LoginKind.FB;
        }
        else if (GameApp.Instance.Flags.Contains("GooglePlayGamesLogin"))
        {
            UpdatePage.Instance.SpecificLogin = LoginKind.GooglePlayGames;
        }
        else if (GameApp.Instance.Flags.Contains("GameCenterLogin"))
        {
            UpdatePage.Instance.SpecificLogin = LoginKind.GameCenter;
        }
        else if (GameApp.Instance.CheckFlag("PelvoNoSDKLogin"))
        {
            UpdatePage.Instance.SpecificLogin = LoginKind.PelvoNoSDK;
        }
    }

    /// <summary>
    /// Instantiates the content prefab under panel and wires its events to OnEvent. It runs both on
    /// first build and after each sub-screen closes, so it also resets the key bindings it finds.
    /// </summary>
    private void SetupContents(bool delay)
    {
        GameObject original = Resources.Load("UILocal/Prefabs/StartPagePanelContents") as GameObject;
        this.contents = NGUITools.AddChild(panel, original);
        this.contents.name = "StartPagePanelContents";
        this.contents.transform.localPosition = Vector3.zero;
        StartPageContent component = this.contents.GetComponent<StartPageContent>();
        // The current areaName is passed in so the rebuilt content shows the selected area
        // immediately.
        component.Initialize(new Action<string>(this.OnEvent), delay, this.areaName);
        // The tip appears one second after each rebuild, through Unity's Invoke by method name.
        base.Invoke("EnableTip", 1f);
        KeyBindButton keyBindButton = base.gameObject.GetComponent<KeyBindButton>();
        if (keyBindButton != null)
        {
            UnityEngine.Object.Destroy(keyBindButton);
        }

        UIButtonKeyBinding uIBtnKeybinding = base.gameObject.GetComponent<UIButtonKeyBinding>();
        if (uIBtnKeybinding != null)
        {
            UnityEngine.Object.Destroy(uIBtnKeybinding);
        }

        // Re-adds the Escape binding after removing both key-binding components that earlier
        // screens may have left.
        keyBindButton = base.gameObject.AddComponent<KeyBindButton>();
        keyBindButton.Initialize(base.gameObject, KeyCode.Escape);

        CDaemon<PlayGamesMediator>.Instance.Init();

    }

    private void EnableTip()
    {
        UpdatePage.Instance.ShowTipInfo(true);
    }

    private void CleanUp()
    {
        this.panel = null;
        this.contents = null;
    }

    /// <summary>
    /// Hides the start content without tearing down the page. Only contents and the key bindings
    /// go, panel stays as the parent for sub-screens, and nulling contents lets SetupContents or
    /// SetUIWeiget build it again.
    /// </summary>
    private void FakeHiding()
    {
        UnityEngine.Object.Destroy(this.contents);
        this.contents = null;
        KeyBindButton keyBindButton = base.gameObject.GetComponent<KeyBindButton>();
        if (keyBindButton != null)
        {
            UnityEngine.Object.Destroy(keyBindButton);
        }
        UIButtonKeyBinding uIBtnKeybinding = base.gameObject.GetComponent<UIButtonKeyBinding>();
        if (uIBtnKeybinding != null)
        {
            UnityEngine.Object.Destroy(uIBtnKeybinding);
        }
    }

    /// <summary>
    /// Routes the string events raised by StartPageContent. Unknown values are ignored.
    /// </summary>
    private void OnEvent(string value)
    {
        if (value == "dev")
        {
            this.OnDevBtnClicked();
        }
        else if (value == "demo")
        {
            this.OnDemoBtnClick();
        }
        else if (value == "start")
        {
            // With the DevLogin flag, the start button opens the developer login dialog instead of
            // the normal start flow.
            if (GameApp.Instance.Flags.Contains("DevLogin"))
            {
                this.OnDevBtnClicked();
            }
            else
            {
                this.OnStartBtnClicked();
            }
        }
        else if (value == "googleLogin")
        {
            this.OnGoogleLoginClick();
        }
        else if (value == "gameCenterLogin")
        {
            this.OnGameCenterLogin();
        }
        else if(value == "area")
        {
            OnAreaBtnClicked();
        }
    }

    private void OnAreaBtnClicked()
    {
        this.FakeHiding();
        // Whatever the outcome, the start content is rebuilt; only a Select event with a non-null
        // area changes the stored area and portal URL.
        AreaSelect.Show(this.panel, delegate (AreaSelect.EventType evType, AreaSelect target)
        {
            switch (evType)
            {
                case AreaSelect.EventType.Select:
                    {
                        if (target.selectArea != null)
                        {
                            this.setAreaInfo(target.selectArea);
                        }
                        this.SetupContents(false);
                    }
                    break;
                default:
                    this.SetupContents(false);
                    break;

            }
        }, areaGroup);
    }

    private void OnDevBtnClicked()
    {
        this.FakeHiding();
        // Developer login: on OK it stores the entered credentials in PlayerPrefs and converts the
        // dialog's Userdata to the login kind. Any other event restores the start content. The
        // dialog object is destroyed in every case.
        LoginScreen.Show(this.panel, Vector3.zero, delegate (LoginScreen.EventType evType, LoginScreen target)
        {
            switch (evType)
            {
                case LoginScreen.EventType.OK:
                    PlayerPrefs.SetString("Username_Dev", target.Username);
                    PlayerPrefs.SetString("Password_Dev", target.Password);
                    UpdatePage.Instance.SpecificLogin = (LoginKind)((int)target.Userdata);
                    // With DevLogin, the server status check still runs, so maintenance and URL
                    // overrides apply; otherwise the flow goes straight to the next page.
                    if (GameApp.Instance.CheckFlag("DevLogin"))
                    {
                        this.CheckServerStatus();
                    }
                    else
                    {
                        this.NextPage();
                    }
                    break;
                default:
                    this.SetupContents(false);
                    Debug.LogError("Setcontent");
                    break;
            }
            UnityEngine.Object.Destroy(target.gameObject);
        }, LoginKind.Normal);
    }

    private void OnGoogleLoginClick()
    {
        Debug.LogError("HiHi!!Google!");
        // The login kind is overridden only when the matching flag is set; the start flow runs
        // either way.
        if (GameApp.Instance.Flags.Contains("GooglePlayGamesLogin"))
        {
            UpdatePage.Instance.SpecificLogin = LoginKind.GooglePlayGames;
        }

        this.OnStartBtnClicked();
    }

    private void OnGameCenterLogin()
    {
        Debug.LogError("HiHi!!GameCenter!");
        if (GameApp.Instance.Flags.Contains("GameCenterLogin"))
        {
            UpdatePage.Instance.SpecificLogin = LoginKind.GameCenter;
        }

        this.OnStartBtnClicked();
    }

    private void OnDemoBtnClick()
    {
        this.FakeHiding();
        // Only the Register event rebuilds the start content; the dialog object is destroyed for
        // every event.
        DemoScreen.Show(this.panel, Vector3.zero, delegate (DemoScreen.EventType evType, DemoScreen target)
        {
            switch (evType)
            {
                case DemoScreen.EventType.OK:
                    break;
                case DemoScreen.EventType.Register:
                    {
                        this.SetupContents(false);
                        UnityEngine.Object.Destroy(target.gameObject);
                    }
                    break;
            }
            UnityEngine.Object.Destroy(target.gameObject);
        }, LoginKind.Normal);
    }

    private void OnStartBtnClicked()
    {
        // The button record is sent before any branch, so it is logged even when the terms window
        // then blocks progress.
        UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.NewBieControl, UIButtonRecordTable.buttonName.enterNewbieStep_01, true);
        if (GameApp.Instance.IsOnNet)
        {
            // Terms of use are enforced only when IsOnNet is true; every other path hides the
            // content and checks server status directly.
            if (!this.TermsOfUseAgreed)
            {
                this.FakeHiding();
                this.ShowTermsOfUseWindow(0);
            }
            else
            {
                this.FakeHiding();
                this.CheckServerStatus();
            }
        }
        else if (GameApp.Instance.Flags.Contains("GooglePlayGamesLogin"))
        {
            this.FakeHiding();
            this.CheckServerStatus();
        }
        else if (GameApp.Instance.Flags.Contains("GameCenterLogin"))
        {
            this.FakeHiding();
            this.CheckServerStatus();
        }
        else
        {
            this.FakeHiding();
            this.CheckServerStatus();
        }
    }

    /// <summary>
    /// Declining once shows a dialog whose callback reopens the window with retry 1; declining that
    /// second window quits the application. Accepting stores agreement and continues to the server
    /// status check.
    /// </summary>
    private void ShowTermsOfUseWindow(int retry)
    {
        TermsOfUseWindowV2.Show(this.PagePanel.gameObject, delegate
        {
            this.TermsOfUseAgreed = true;
            this.CheckServerStatus();
        }, delegate
        {
            if (retry == 0)
            {
                UpdatePage.Instance.ShowDialog(14, 26, 204, delegate
                    {
                        this.ShowTermsOfUseWindow(retry + 1);
                    });
            }
            else
            {
                Debug.Log("Application.Quit!!");
                Application.Quit();
            }
        }, true);
    }

    /// <summary>
    /// Asks the portal for its public info and branches on it. An error or no connectivity shows a
    /// box with retry, which calls this method again, or a return to login. A maintain flag shows
    /// the maintenance notice. Otherwise URL overrides are applied and the next page follows.
    /// </summary>
    private void CheckServerStatus()
    {
        this.RequestPublicInfo(delegate (CWebServiceResult response)
        {
            if (response.IsError || !CWebCommon.IsConnectedToInternet)
            {
                Debug.LogWarning("Failed to download public info. " + response.ToString());
                UIMessageBox.Show(this.PagePanel, CommonData.Instance.TranslatedLocalString(14), CommonData.Instance.TranslatedLocalString(17), CommonData.Instance.TranslatedLocalString(8), delegate
                {
                    this.CheckServerStatus();
                }, CommonData.Instance.TranslatedLocalString(9), new Action(Game.GameApp.Instance.BackToLogin));
            }
            else if (response.jsonValue.Get<bool>("maintain", false))
            {
                this.DisplayMaintain(response.jsonValue.Get<string>("maintain_time", string.Empty), response.jsonValue.Get<string>("maintain_url", string.Empty));
            }
            else
            {
                // The default here is the current bundle name, so a missing key sets it again to
                // itself; an empty value leaves it untouched.
                string newBundle = response.jsonValue.Get<string>("new_bundle_name", GameApp.Instance.NewBundleName);
                if (!string.IsNullOrEmpty(newBundle))
                {
                    GameApp.Instance.SetNewBundleName(newBundle);
                }

                string appraiseUrl = response.jsonValue.Get<string>("appraise_url", GameApp.Instance.AppraiseURL);
                if (!string.IsNullOrEmpty(appraiseUrl))
                {
                    GameApp.Instance.SetAppraiseUrl(appraiseUrl);
                }

                string assetUrl = response.jsonValue.Get<string>("asset_url", string.Empty);
                if (!string.IsNullOrEmpty(assetUrl))
                {
                    GameApp.Instance.SetAssetUrl(assetUrl);
                }

                string gameUrl = response.jsonValue.Get<string>("game_url", string.Empty);
                if (!string.IsNullOrEmpty(gameUrl))
                {
                    GameApp.Instance.SetGameUrl(gameUrl);
                }

                // Only CWebService.portalUrl is replaced here; GameApp.Instance.PortalURL keeps
                // the area's URL, which RequestPublicInfo uses next time.
                string portalUrl = response.jsonValue.Get<string>("portal_url", string.Empty);
                if (!string.IsNullOrEmpty(portalUrl))
                {
                    CWebService.portalUrl = portalUrl;
                }
                // NextPage is started through Unity's Invoke after 0.1 seconds rather than called
                // directly.
                base.Invoke("NextPage", 0.1f);
            }
        });
    }

    /// <summary>
    /// Makes an area current. The server id is saved as both lastArea and AreaID, and both portal
    /// URL holders are pointed at the area's url, so later public-info requests go to that area's
    /// portal.
    /// </summary>
    private void setAreaInfo(AreaEntry info)
    {
        this.areaName = info.name;
        PlayerPrefs.SetString("lastArea", info.server);
        CWebService.portalUrl = info.url;
        GameApp.Instance.PortalURL = info.url;
        PlayerPrefs.SetString("AreaID", info.server);
    }

    private void setAreaName()
    {
        if (GameApp.Instance.UseAreaLogin)
        {
            // The content may not exist yet, for example when the area table arrives before Show,
            // so the label is updated only if it does; the name is stored in PlayerPrefs either
            // way.
            StartPageContent component = (this.contents != null) ? this.contents.GetComponent<StartPageContent>() : null;
            if (null != component)
            {
                component.setAreaName(this.areaName);
            }

            PlayerPrefs.SetString("AreaName", this.areaName);
        }
    }


    private void OnClick()
    {
        Debug.LogError("OKClick");
        UpdatePage.Instance.ShowQuitGameDialog();
    }

    private void NextPage()
    {
        this.GoToAssetUpdatePage();
    }

    /// <summary>
    /// The content is hidden before the asset update page is pushed on top.
    /// </summary>
    private void GoToAssetUpdatePage()
    {
        this.FakeHiding();
        UpdatePage.Instance.PageManager.PushPage("UIAssetUpdate");
    }

    private void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }

    /// <summary>
    /// Issues a GET with version, platform, a fixed revision number and mode. The loading box is
    /// removed before the callback runs, whether the request failed or not.
    /// </summary>
    private void RequestPublicInfo(Action<CWebServiceResult> callback)
    {
        UpdatePage.Instance.ShowLoadingBox("status/publicInfo");
        Dictionary<string, object> requestObj = new Dictionary<string, object>
			{
				{
					"revision",
					ServerInterface.Version()
				},
				{
					"operator",
					GameApp.Instance.Platform.ToString()
				},
				{
					"svn",
					58619
				},
				{
					"mode",
					GameApp.Instance.Mode
				}
			};
        // PortalURL must end with a slash for this concatenation to form the right path; it comes
        // from the selected area or the app's configured value.
        string url = GameApp.Instance.PortalURL + "status/publicInfo";
        WebProtocol.CHttp.Request(typeof(CHttpImp_WWW), url, requestObj, "GET", "isbr", true, delegate (CHttpImp resp)
        {
            UpdatePage.Instance.RemoveLoadingBox("status/publicInfo");
            CWebServiceResult cWebServiceResult = new CWebServiceResult(resp, new object[0]);
            callback(cWebServiceResult);
        });
    }

    private void DisplayMaintain(string maintain_time, string maintain_url)
    {
        // A known maintenance time is formatted into the localized message; otherwise the generic
        // maintenance text is shown.
        string msg = (!string.IsNullOrEmpty(maintain_time)) ? string.Format(MainUIGeneral.FormatString(CommonData.Instance.TranslatedLocalString(19)), maintain_time) : CommonData.Instance.TranslatedLocalString(18);
        UpdatePage.Instance.ShowDialog(14, msg, 204, delegate
        {
            if (!string.IsNullOrEmpty(maintain_url))
            {
                Application.OpenURL(maintain_url);
            }
            // After the dialog, the start content is rebuilt on the existing panel; the null
            // parent is not used because the panel already exists.
            this.SetUIWeiget(null);
        });
    }

    private void ShowContentUI()
    {
        // Requires contents to exist; after FakeHiding, GetComponent would be called on a null
        // reference.
        StartPageContent component = this.contents.GetComponent<StartPageContent>();
        component.ShowUI(false);
    }

    private void _PermissionCheckCallback()
    {
    }

    /// <summary>
    /// The callbacks must be set before permissioncheck is called, since the mediator reports its
    /// result through them.
    /// </summary>
    private void _PermissionCheck()
    {
        CDaemon<PermissionCheckMediator>.Instance.Initialize();
        CDaemon<PermissionCheckMediator>.Instance.Checkcallback = new Action<bool>(this._PermissionCheckCallBack);
        CDaemon<PermissionCheckMediator>.Instance.callback = new Action(this._PermissionCheckCallback);
        CDaemon<PermissionCheckMediator>.Instance.permissioncheck(true);
    }

    /// <summary>
    /// When a check is needed, a message box offers to request permission through the mediator's
    /// getpermission. Otherwise the completion callback runs directly.
    /// </summary>
    private void _PermissionCheckCallBack(bool _needcheck)
    {
        if (_needcheck)
        {
            UIMessageBox.Show(this.PagePanel, CommonData.Instance.TranslatedLocalString(14), CommonData.Instance.TranslatedLocalString(36), CommonData.Instance.TranslatedLocalString(24), new Action(CDaemon<PermissionCheckMediator>.Instance.getpermission));
        }
        else
        {
            this._PermissionCheckCallback();
        }
    }
}
