/*
 * Shows a paged list of contacts and switches between modes through pageToShow: choosing a battle
 * helper, browsing friends, answering friend requests, or searching by account ID. Show takes the
 * mode from the calling page and waits one frame before building. SetupUIWidgets then builds the
 * panel, top and bottom bars, the eight-slot scroll panel and the arrows, and finishes with
 * ShowFriendPage, which loads contactInfoList and calls EnterPage to push it, sorted by the static
 * currentSort, into the scroll panel. Each server request first sets its callback on
 * MsgHandler.Listener; the callbacks then change contactInfoList and the panel's Data and page. To
 * leave, the eight items tween off screen, and after 0.5 s contents is destroyed and the page
 * manager pushes or pops pages.
 */
using Game;
using Global;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class FriendSelectPage : UIPageManager.UIPage
{
    /// <summary>
    /// A calling page implements this so Show can read which mode to open in.
    /// </summary>
    public interface FriendSelectPageCaller
    {
        FriendSelectPage.Type PageToShow { get; }
    }
    /// <summary>
    /// The mode that steers the branches in Show, SetupAniTop, SetupItems and EnterPage. Show has
    /// no branch for FriendCheck, and SetupItems gives it the request-list button handler through
    /// its final else.
    /// </summary>
    public enum Type
    {
        BattleSelect,
        FriendSelect,
        FriendRequest,
        FriendCheck,
        FriendSearch
    }
          
    public GameObject sortButtonPagePrefab;
    public FriendSelectPage.Type pageToShow;
    /// <summary>
    /// SetupAnimations registers index 0 as the "enter" clip and index 1 as the "leave" clip, so
    /// the array needs at least two entries.
    /// </summary>
    public AnimationClip[] friendSelectContentsAni;
    
    /// <summary>
    /// Holds the caller page while the helper list request is in flight, so OnGetHelperList can
    /// build the widgets under that caller's panel.
    /// </summary>
    private UIPageManager.UIPage tmp;
    /// <summary>
    /// The server time after which EnterPage asks for the contact list again. It is set 15 minutes
    /// ahead on each request.
    /// </summary>
    private DateTimeOffset ResetFriendListTime;
    /// <summary>
    /// True until the first EnterPage call sends a contact list request. After that, only the
    /// ResetFriendListTime timer triggers new requests.
    /// </summary>
    private bool RestFListEnable = true;
    private GameObject panel;
    private GameObject contents;
    private UIPageManager manager;
    private GameObject leftArrow;
    private GameObject rightArrow;
    /// <summary>
    /// The contacts that are shown. In helper mode this is a copy of SelfData.Helpers, in friend
    /// mode Friends.ToList(), in request mode Inviters.ToList(), and it is cleared for search.
    /// </summary>
    private List<ContactInfo> contactInfoList;
    /// <summary>
    /// How many leading entries of contactInfoList RemoveUnavaliableHelpers scans. Only
    /// OnGetHelperList sets it from the list size.
    /// </summary>
    private int friendCount;
    /// <summary>
    /// Static, so the choice carries over between instances. It indexes both comparisons and
    /// sortOptions. The start value 6 is past the six comparisons, so EnterPage sets no
    /// SortFunction until the user picks a sort.
    /// </summary>
    private static int currentSort = 6;

    private List<string> sortOptions;
    private SortButtonPage sbp;
      
    public override string Name { get { return "FriendSelectPage"; } }
      
    /// <summary>
    /// Returns early when the same mode is already built. Otherwise it stores the mode, makes sure
    /// the panel exists under the caller's panel, and defers the mode-specific build by one frame.
    /// </summary>
    public override void Show(UIPageManager.UIPage p)
    {
        FriendSelectPageCaller caller = p as FriendSelectPageCaller;
        if (caller != null)
        {
            // contents is non-null only while the widgets exist, so asking again for the shown
            // mode keeps the current list and scroll position.
            if (contents != null && this.pageToShow == caller.PageToShow)
            {
                return;
            }
            this.pageToShow = caller.PageToShow;
        }
        if (panel == null)
        {
            panel = NGUITools.AddChild(p.PagePanel.gameObject);
            panel.name = "FriendSelectPagePanel";
            panel.AddComponent<UIPanel>();
        }
        // All widget building happens inside this one-frame deferral, so nothing below it has run
        // by the time Show returns.
        CDaemon.CallAfterOneFrame(delegate
        {
            if (pageToShow == Type.BattleSelect)
            {
                // Helper mode uses no vertical offset. The other modes keep the default uiOffset
                // of 25 units up.
                this.uiOffset = Vector3.zero;
                List<ContactInfo> helpers = Game.GameApp.Instance.SelfData.Helpers;
                // Helpers are fetched again when none are cached or when more than 1800 seconds
                // have passed since the last fetch. helperGotTime starts at -1800, so at Time.time
                // 10 the check gives 10 + 1800 = 1810 > 1800 and the first show always fetches.
                if (helpers.Count == 0 || Time.time - this.helperGotTime > 1800f)
                {
                    tmp = p;
                    // The callback is set before the request so that the reply reaches this page.
                    GameApp.Instance.MsgHandler.Listener.OnGetHelperList = new MsgListener.Callback(this.OnGetHelperList);
                    GameApp.Instance.MsgHandler.GetHelperList();
                }
                else
                {
                    this.contactInfoList = new List<ContactInfo>(Game.GameApp.Instance.SelfData.Helpers);
                    this.SetupUIWidgets(p.PagePanel.gameObject);
                    // Enters the page index last stored in page. CleanUp resets it to 0, and
                    // EnterPage sets it on every call.
                    this.EnterPage(page);
                }
            }
            else if (pageToShow == Type.FriendSelect)
            {
                this.SetupUIWidgets(p.PagePanel.gameObject);
                this.OnGetFriendList();
            }
            else if (pageToShow == Type.FriendRequest)
            {
                this.SetupUIWidgets(p.PagePanel.gameObject);
                this.OnGetRequestList();
            }
            else if (pageToShow == Type.FriendSearch)
            {
                this.SetupUIWidgets(p.PagePanel.gameObject);
                this.OnSearchFriend();
            }
        });
    }
      
    /// <summary>
    /// Destroying panel also takes its child contents with it. CleanUp then nulls every reference
    /// so the next Show rebuilds from scratch.
    /// </summary>
    public override void Hide()
    {
        UnityEngine.Object.Destroy(this.panel);
        this.CleanUp();
    }
      
    public override UIPanel PagePanel
    {
        // CleanUp sets panel to null, so this is only read while the page is built.
        get { return this.panel.GetComponent<UIPanel>(); }
    }
      
    public override void Initialize(UIPageManager manager)
    {
        this.manager = manager;
    }

    /// <summary>
    /// Item button handler in helper mode. The shared IsClickBtn flag and BtnClickCD block repeat
    /// clicks. The chosen helper is stored on Main, the eight items slide out, and after 0.5 s
    /// OnLeaveCompleted moves on.
    /// </summary>
    public void OnBtnClicked(GameObject src)
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            // src is the item's button, and its parent carries the FriendSelectItem with the
            // contact data.
            Main.Instance.HelperInfo = src.transform.parent.GetComponent<FriendSelectItem>().ContactInfo;
            for (int i = 0; i < 8; i++)
            {
                StartCoroutine(DelayTweenPos(i));
            }
            Invoke("OnLeaveCompleted", 0.5f);
        }
    }

    /// <summary>
    /// Destroys contents right away, keeping panel and the list, then pushes the battle check page.
    /// </summary>
    public void OnLeaveCompleted()
    {
        this.FakeHiding();
        this.manager.PushPage("BattleCheckPage");
    }

    /// <summary>
    /// Item handler in friend list mode. It opens the friend detail dialog, whose remove action
    /// calls RemoveCommit.
    /// </summary>
    public void OnBtnClickedFP(GameObject src)
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            FriendDataDialog.Show(this.contents, src.transform.parent.GetComponent<FriendSelectItem>().ContactInfo, new FriendDataDialog.RemoveFriend(this.RemoveCommit));
        }      
    }

    /// <summary>
    /// Item handler in request mode. Both buttons open the same add dialog; the button's name picks
    /// the callback and the info text.
    /// </summary>
    public void OnBtnClickedFR(GameObject src)
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            // Only a button named exactly "Accept" accepts. Any other name, such as the decline
            // button, leads to DeclineFriend.
            if (src.name == "Accept")
            {
                FriendAddDialog dlg = FriendAddDialog.Show(this.contents, src.transform.parent.GetComponent<FriendSelectItem>().ContactInfo, new FriendAddDialog.BtnClicked(this.AcceptFriend));
                dlg.SetLabelTextID(FriendAddDialog.LabelKind.Info, 5000932);
            }
            else
            {
                FriendAddDialog dlg = FriendAddDialog.Show(this.contents, src.transform.parent.GetComponent<FriendSelectItem>().ContactInfo, new FriendAddDialog.BtnClicked(this.DeclineFriend));
                dlg.SetLabelTextID(FriendAddDialog.LabelKind.Info, 5000936);
            }
        }              
    }

    /// <summary>
    /// OK button of the search window, wired in SetupBtn. It has no IsClickBtn guard. Input that is
    /// already a friend, empty input, and the player's own ID are handled locally; anything else
    /// goes to the server.
    /// </summary>
    public void OnBtnClickedFS(GameObject src)
    {
        // Moves the tutorial course on from this button before checking the input.
        CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());

        // Looks the typed text up in the friend list. If it matches an existing friend, a message
        // box is shown, the input is cleared once it is confirmed, and no search is sent.
        ContactInfo contactInfo = Game.GameApp.Instance.SelfData.Friends.Find(this.InputText.text);
        if (contactInfo != null && contactInfo.IsFriend)
        {
            UIMessageBox.Show(new UIMessageBoxInfo
            {
                title = CommonData.Instance.TranslatedString(5000924),
                infomation = CommonData.Instance.TranslatedString(5000930),
                okString = CommonData.Instance.TranslatedString(5000014)
            }, this.PagePanel, new Action[] { delegate
            {
                this.InputText.text = string.Empty;
            }
            });
            return;
        }
        if (string.IsNullOrEmpty(this.InputText.text))
        {
            // Empty input sends no request. A new, unfilled message goes straight to
            // CheckSearchResult.
            GetContactInfoMsg msg = new GetContactInfoMsg();
            CheckSearchResult(msg);
        }
        else if (this.InputText.text == Game.GameApp.Instance.SelfData.AccountID)
        {
            UIMessageBox.Show(this.PagePanel, 5000924, 5000939, 5000014, delegate
            {
                this.InputText.text = string.Empty;
            });
        }
        else
        {
            // Sets the callback before searching so that CheckSearchResult gets the reply.
            Game.GameApp.Instance.MsgHandler.Listener.OnSearchContactInfo = new MsgListener.Callback(this.CheckSearchResult);
            Game.GameApp.Instance.MsgHandler.SearchContactInfo(this.InputText.text);
        }
    }

    /// <summary>
    /// Opens the sort picker. On first use it translates sortStringID into sortOptions and keeps
    /// that list for the life of the instance. The picker opens with the current sort highlighted
    /// and OnListClicked as its callback. The left argument is not used.
    /// </summary>
    public void OnSortClicked(bool left)
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
            if (this.sortOptions == null)
            {
                this.sortOptions = new List<string>(this.sortStringID.Length);
                int[] stringIds = this.sortStringID;
                for (int i = 0; i < stringIds.Length; i++)
                {
                    int id = stringIds[i];
                    this.sortOptions.Add(CommonData.Instance.TranslatedString(id));
                }
            }
            this.sbp = SortButtonPage.Show(this.contents, new Vector3(0f, -52f, -1000f), CommonData.Instance.TranslatedString(5000012), this.sortOptions, FriendSelectPage.currentSort, new SortButtonPage.ListBtnsDelegate(this.OnListClicked));
            this.sbp.AddKeyBind(KeyCode.Escape);
        }
    }

    /// <summary>
    /// Sorts by health point, highest first, since the result is b minus a. For example, a at 300
    /// and b at 200 gives 200 - 300 = -100, so a comes first.
    /// </summary>
    private static int CompareHEALTH(object a, object b)
    {
        ContactInfo ca = a as ContactInfo;
        ContactInfo cb = b as ContactInfo;
        return cb.CardInfo.HealthPoint - ca.CardInfo.HealthPoint;
    }

    /// <summary>
    /// Sorts by SKillPoint, highest first.
    /// </summary>
    private static int CompareMOUSOU(object a, object b)
    {
        ContactInfo ca = a as ContactInfo;
        ContactInfo cb = b as ContactInfo;
        return cb.CardInfo.SKillPoint - ca.CardInfo.SKillPoint;
    }

    /// <summary>
    /// Sorts by attack value, highest first.
    /// </summary>
    private static int CompareSTR(object a, object b)
    {
        ContactInfo ca = a as ContactInfo;
        ContactInfo cb = b as ContactInfo;
        return cb.CardInfo.AttackValue - ca.CardInfo.AttackValue;
    }

    /// <summary>
    /// Sorts by IntPoint, highest first.
    /// </summary>
    private static int CompareINT(object a, object b)
    {
        ContactInfo ca = a as ContactInfo;
        ContactInfo cb = b as ContactInfo;
        return cb.CardInfo.IntPoint - ca.CardInfo.IntPoint;
    }

    /// <summary>
    /// Unlike the other comparisons, this one is ascending: a minus b puts lower camp values first.
    /// </summary>
    private static int CompareCAMP(object a, object b)
    {
        ContactInfo ca = a as ContactInfo;
        ContactInfo cb = b as ContactInfo;
        return ca.CardInfo.Info.Camp - cb.CardInfo.Info.Camp;
    }

    /// <summary>
    /// Sorts by star count, highest first.
    /// </summary>
    private static int CompareRank(object a, object b)
    {
        ContactInfo ca = a as ContactInfo;
        ContactInfo cb = b as ContactInfo;
        return cb.CardInfo.Star - ca.CardInfo.Star;
    }

    /// <summary>
    /// Label text IDs for the sort picker. Entry i names comparisons[i], so the two arrays must
    /// keep the same length and order.
    /// </summary>
    private int[] sortStringID = new int[]{
        5000041,
        5000042,
        5000043,
        5000044,
        5000046,
        5000049
    };

    /// <summary>
    /// Sort functions picked by currentSort in EnterPage. Their order matches sortStringID.
    /// </summary>
    private Comparison<object>[] comparisons = new Comparison<object>[]{
        new Comparison<object>(CompareHEALTH),
        new Comparison<object>(CompareMOUSOU),
        new Comparison<object>(CompareSTR),
        new Comparison<object>(CompareINT),
        new Comparison<object>(CompareCAMP),
        new Comparison<object>(CompareRank)
    };
    
    /// <summary>
    /// Closes the picker in every case. A new choice is stored in the static currentSort, shown in
    /// the sort label, and applied by going back to page 0, where EnterPage re-sorts.
    /// </summary>
    public void OnListClicked(int idx)
    {
        if (idx != FriendSelectPage.currentSort)
        {
            sbp.LeaveSortButtonPage(new UIPageEventHandler(OnSortBtnLeft));

            FriendSelectPage.currentSort = idx;
            this.sortLabel.text = this.sortOptions[idx];
            this.EnterPage(0);
        }
        else
            sbp.LeaveSortButtonPage(new UIPageEventHandler(OnSortBtnLeft));
    }

    /// <summary>
    /// Runs when the picker's leave animation ends. It destroys sbp and clears the field so the
    /// next sort click creates a fresh picker.
    /// </summary>
    public void OnSortBtnLeft(UIPageAnimation src)
    {
        GameObject.Destroy(this.sbp);
        this.sbp = null;
    }
      
    /// <summary>
    /// Back button for every mode. It plays the same slide-out as choosing a helper, also slides
    /// the search window left to x = -950 when one exists, and runs OnLeaveCompleted2 after 0.5 s.
    /// </summary>
    public void OnBackClicked(bool left)
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            GameAudioManager.PlaySound(MainUIGeneral.SoundCancel);
            for (int i = 0; i < 8; i++)
            {
                StartCoroutine(DelayTweenPos(i));
            }
            if (this.contentWindow)
            {
                TweenPosition.Begin(this.contentWindow, 0.2f, new Vector3(-950, -30, 0));
            }
            Invoke("OnLeaveCompleted2", 0.5f);
        }
    }

    /// <summary>
    /// Started eight times in the same frame, one for each slot. Each run tweens the top bar up 80
    /// and the bottom bar down 80 over 0.15 s. All runs read the positions before any tween has
    /// moved them, so they all aim for the same target. Btn must hold the eight items stored by
    /// LayoutItems.
    /// </summary>
    private IEnumerator DelayTweenPos(int i)
    {
        TweenPosition.Begin(this.aniTop, 0.15f, new Vector3(this.aniTop.transform.localPosition.x, this.aniTop.transform.localPosition.y + 80, this.aniTop.transform.localPosition.z));
        if (this.aniBottom)
        {
            TweenPosition.Begin(this.aniBottom, 0.15f, new Vector3(this.aniBottom.transform.localPosition.x, this.aniBottom.transform.localPosition.y - 80, this.aniBottom.transform.localPosition.z));
        }
        // Slots 0 to 3 leave to x = -720 and slots 4 to 7 leave to x = 720. For the left slots i
        // equals i % 4, so both formulas give the same row height. Example: i = 5 gives y = 70 +
        // (-100 × 1) = -30, plus the offset of 25, which is -5.
        if (i / 4 == 0)
        {
            TweenPosition.Begin(this.Btn[i], 0.15f, new Vector3(-720f, this.itemUnit.y + this.itemYShift * i, 0) + this.uiOffset);
        }
        else
        {
            TweenPosition.Begin(this.Btn[i], 0.15f, new Vector3(720f, this.itemUnit.y + this.itemYShift * (i % 4), 0) + this.uiOffset);
        }
        yield return new WaitForSeconds(0.1f);
    }

    /// <summary>
    /// Helper mode just pops back to the caller. The friend modes destroy contents, pop this page,
    /// and push the main page.
    /// </summary>
    public void OnLeaveCompleted2()
    {
        if (pageToShow == Type.BattleSelect)
            this.manager.PopPage();
        else
        {
            this.FakeHiding();
            this.manager.PopPage();
            this.manager.PushPage("MainPage");
        }
    }
    
    private Game.PlayerData playerData { get { return Game.GameApp.Instance.SelfData; } }
    /// <summary>
    /// Root of the top title bar created in SetupAniTop. DelayTweenPos slides it away when the page
    /// is left.
    /// </summary>
    private GameObject aniTop;
    /// <summary>
    /// Bottom bar, which exists only in the friend modes. The search tab hides it.
    /// </summary>
    private GameObject aniBottom;
    private UILabel countsLabel;
    private UILabel sortLabel;
    /// <summary>
    /// The search window, which exists only after SetupSearchWindow. It slides in from x = 950 and
    /// OnBackClicked slides it out to x = -950.
    /// </summary>
    private GameObject contentWindow;
    /// <summary>
    /// Builds the widgets once for each contents, returning early when they already exist. The
    /// order matters: SetupAniTop sets the labels and aniTop, SetupItems creates the scroll panel,
    /// and the arrows and animations come before ShowFriendPage, which uses all of them and
    /// rebuilds the scroll panel.
    /// </summary>
    private void SetupUIWidgets(GameObject parent)
    {
        if (contents != null) return;
        if (panel == null)
        {
            panel = NGUITools.AddChild(parent);
            panel.name = "FriendSelectPagePanel";
            panel.AddComponent<UIPanel>();
        }
        contents = NGUITools.AddChild(panel);
        contents.name = "FriendSelectPagePanelContents";
        contents.transform.localPosition = new Vector3();

        GameObject background = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/BackGround") as GameObject);
        // The background texture is tinted to an alpha of 1/255.
        background.GetComponent<UITexture>().color = new Color(1f, 1f, 1f, 1f / 255f);

        if (background)
        {
            // Lines the background up with the gyro-driven background's original x and y at z 10
            // when that object and its GyroController are found. Otherwise it uses (0, -60, 0).
            GameObject bg = GameObject.Find("UI Root (2D)/Camera/Anchor/Background");
            GyroController gc = (bg == null) ? null : bg.GetComponent<GyroController>();
            Vector3 uip = (gc == null) ? new Vector3(0, -60, 0) : new Vector3(gc.thisOriginLocPos.x, gc.thisOriginLocPos.y, 10);
            background.transform.localPosition = uip;
        }

        SetupAniTop();
        SetupItems();
        SetupArrow();
        SetupAnimations();
        ShowFriendPage(pageToShow);
    }

#region Common
    /// <summary>
    /// Collapses the scroll panel's items, then plays a clip on contents by name, such as those
    /// registered in SetupAnimations.
    /// </summary>
    private void PlayAnimation(string clipName)
    {
        battleItemPanel.ExtractItems();
        contents.animation.Play(clipName);
    }
    
    /// <summary>
    /// Helper mode gets the standard title bar with sort and back buttons. The friend modes get a
    /// custom bar with three tabs (friends, requests, search) plus a bottom bar whose buttons open
    /// the sort picker and the StoreFriendExtendPage. The right small label becomes the friend
    /// count and the left one the sort name.
    /// </summary>
    private void SetupAniTop()
    {
        UIGeneralTopTitle script = null;
        UIGeneralTopTitle script2 = null;
        if (pageToShow == Type.BattleSelect)
        {
            script = UIGeneralTopTitle.ShowTopTitle(contents
                , CommonData.Instance.TranslatedString(5000321)
                , CommonData.Instance.TranslatedString(5000012)
                , new UIGeneralTopTitle.BtnCallBack(this.OnSortClicked)
                , CommonData.Instance.TranslatedString(5000011)
                , new UIGeneralTopTitle.BtnCallBack(this.OnBackClicked)
                , "kf_title_p42"
                , true);
        }
        else if (this.pageToShow == Type.FriendSelect
        || pageToShow == Type.FriendRequest
        || pageToShow == Type.FriendSearch)
        {
            UIGeneralTopTitle.BtnCallBack[] btnCallBackArray = new UIGeneralTopTitle.BtnCallBack[] {
                new UIGeneralTopTitle.BtnCallBack(this.ShowFriendSelect),
                new UIGeneralTopTitle.BtnCallBack(this.ShowFriendRequest),
                new UIGeneralTopTitle.BtnCallBack(this.ShowFriendSearch)
            };

            string[] topBtnLabel = new string[] { 
                CommonData.Instance.TranslatedString(5020029),
                CommonData.Instance.TranslatedString(5020028),
                CommonData.Instance.TranslatedString(5020028)
            };

            script = UIGeneralTopTitle.ShowCustomBattleTopTitle(contents, "UILocal/Prefabs/Top_Surpass"
                , string.Empty
                , string.Empty
                , new UIGeneralTopTitle.BtnCallBack(this.OnBackClicked)
                , topBtnLabel
                , btnCallBackArray, string.Empty, true, false);

            script2 = UIGeneralTopTitle.ShowBottomBar(contents,
                "k02_p17_n",
                new Action(() => { this.OnSortClicked(true); }),
                "kf_k05_p04",
                new Action(() => { this.GotoPage("StoreFriendExtendPage"); }));

            // Swaps in the icon sprite for each of the three tabs: General is friends, Fragment is
            // requests, All is search.
            script.General.gameObject.transform.FindChild("Sprite").GetComponent<UISprite>().spriteName = "kf_k05_p02";
            script.General.gameObject.transform.FindChild("Sprite").GetComponent<UISprite>().MakePixelPerfect();
            script.Fragment.gameObject.transform.FindChild("Sprite").GetComponent<UISprite>().spriteName = "kf_k04_p03";
            script.Fragment.gameObject.transform.FindChild("Sprite").GetComponent<UISprite>().MakePixelPerfect();
            script.All.gameObject.transform.FindChild("Sprite").GetComponent<UISprite>().spriteName = "kf_k05_p03";
            script.All.gameObject.transform.FindChild("Sprite").GetComponent<UISprite>().MakePixelPerfect();
        }

        if (script)
        {
            script.gameObject.name = "Ani_Top";
        }

        this.countsLabel = script.rightSmallLabel;
        this.sortLabel = script.leftSmallLabel;

        this.aniTop = script ? script.gameObject : null;
        this.aniBottom = script2 ? script2.gameObject : null;

        // Attaches the Friend-type status badge to the requests tab. OnReplyInvitation refreshes
        // it.
        if (script.Fragment)
        {
            UIBottomStater.Show(script.Fragment.gameObject, new Vector3(205, -40, 0), new StaterManager.Type[]{StaterManager.Type.Friend});
        }
    }

    /// <summary>
    /// Tab callbacks. Each loads its list, and ShowFriendPage then retitles, rebuilds the scroll
    /// panel with the matching button handler, and enters page 0.
    /// </summary>
    private void ShowFriendSelect(bool left)
    {
        this.OnGetFriendList();
        this.ShowFriendPage(Type.FriendSelect);
    }
    private void ShowFriendRequest(bool left)
    {
        this.OnGetRequestList();
        this.ShowFriendPage(Type.FriendRequest);
    }
#endregion 
    
    private WidgetsCollector _widgetCollector;
    private UIInput InputText;
    private UIImageButton OKButton;
    /// <summary>
    /// The setter caches the OK button from collects[0] and the input field from collects[1]. The
    /// prefab's collects order must stay 0 OK button, 1 input, 2 "your ID" label, 3 ID label, 4
    /// prompt label.
    /// </summary>
    private WidgetsCollector widgetCollector
    {
        get { return this._widgetCollector; }
        set
        {
            _widgetCollector = value;
            if (_widgetCollector != null)
            {
                this.OKButton = (_widgetCollector.collects[0] as GameObject).GetComponent<UIImageButton>();
                this.InputText = (_widgetCollector.collects[1] as GameObject).GetComponent<UIInput>();
            }
        }
    }
    private GameObject InputWidget { get { return this.widgetCollector.collects[1] as GameObject; } }
    private UILabel YourID { get { return (this.widgetCollector.collects[2] as GameObject).GetComponent<UILabel>(); } }
    private UILabel ID { get { return (this.widgetCollector.collects[3] as GameObject).GetComponent<UILabel>(); } }
    private UILabel PleaseInputID { get { return (this.widgetCollector.collects[4] as GameObject).GetComponent<UILabel>(); } }
    private void ShowFriendSearch(bool left)
    {
            this.OnSearchFriend();
            this.ShowFriendPage(Type.FriendSearch);
    }
    /// <summary>
    /// Sets up the search OK button: translated label, tutorial course hook, click message to
    /// OnBtnClickedFS on this page, sound, and double-click blocking.
    /// </summary>
    private void SetupBtn(GameObject button, int textID, string courseNumber)
    {
        button.transform.FindChild("Label").GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(textID);
        MainUIGeneral.AddCourseButton(button, "friendsearchpage", courseNumber);
        MainUIGeneral.AddUIButtonMessage(button, this.gameObject, "OnBtnClickedFS", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(button);
    }
    /// <summary>
    /// Drops replies that arrive after contents is gone. Otherwise it shows a not-found message, or
    /// an add dialog whose confirm button sends the invite through SendRequest.
    /// </summary>
    private void CheckSearchResult(WebMsg msg)
    {
        if (this.contents == null) return;
        GetContactInfoMsg giim = msg as GetContactInfoMsg;
        if (!giim.IsFound)
        {
            UIMessageBox.Show(this.PagePanel, 5000924, 5000925, 5000014, null);
        }
        else
        {
            FriendAddDialog.Show(this.contents, giim.ContactInfo, new FriendAddDialog.BtnClicked(this.SendRequest));
        }
    }
    /// <summary>
    /// Refuses locally when the friend count exactly equals the maximum. Otherwise it sets the
    /// callback and sends an invite for the dialog's contact.
    /// </summary>
    private void SendRequest(FriendAddDialog src)
    {
        if (Game.GameApp.Instance.SelfData.MaxFriendNum == Game.GameApp.Instance.SelfData.Friends.ToList().Count)
        {
            UIMessageBox.Show(this.PagePanel, 5000924, 5000929, 5000014, null);
        }
        else
        {
            Game.GameApp.Instance.MsgHandler.Listener.OnInviteFriend = new MsgListener.Callback(this.InviteFriendResult);
            Game.GameApp.Instance.MsgHandler.InviteFriend(src.Info.ID);
        }
    }
    /// <summary>
    /// Turns each invite result into a message box. All of them share the same title and OK text,
    /// and any result not listed gets a generic text.
    /// </summary>
    private void InviteFriendResult(WebMsg msg)
    {
        InviteFriendMsg ifm = msg as InviteFriendMsg;
        switch (ifm.m_Result)
        {
            case InviteResult.Success:
                UIMessageBox.Show(this.PagePanel, 5000924, 5000927, 5000014, null);
                break;

            case InviteResult.InviterTooManyFriend:
                UIMessageBox.Show(this.PagePanel, 5000924, 5000929, 5000014, null);
                break;

            case InviteResult.InviteeTooManyFriend:
                UIMessageBox.Show(this.PagePanel, 5000924, 5000928, 5000014, null);
                break;

            case InviteResult.InviterTooManyInvitation:
                UIMessageBox.Show(this.PagePanel, 5000924, 5000941, 5000014, null);
                break;

            case InviteResult.InviteeTooManyInvitation:
                UIMessageBox.Show(this.PagePanel, 5000924, 5000942, 5000014, null);
                break;

            case InviteResult.IsFriend:
                UIMessageBox.Show(this.PagePanel, 5000924, 5000930, 5000014, null);
                break;

            default:
                UIMessageBox.Show(this.PagePanel, 5000924, 5000943, 5000014, null);
                break;
        }
    }

    /// <summary>
    /// Switches mode without leaving the page. It retitles the top bar, loads the mode's list, then
    /// destroys and recreates the scroll panel, because SetupItems picks the item click handler by
    /// pageToShow, and finally enters page 0.
    /// </summary>
    private void ShowFriendPage(FriendSelectPage.Type type)
    {
        this.pageToShow = type;
        if (this.aniTop)
        {
            this.aniTop.GetComponent<UIGeneralTopTitle>().title.text = CommonData.Text(pageToShow == Type.FriendSelect ? 
                5000902 : pageToShow == Type.FriendRequest ? 5000904 : pageToShow == Type.FriendSearch ? 
                5000903 : 5000321);
        }
        if (this.pageToShow == Type.FriendSelect)
        {
            this.OnGetFriendList();
        }
        else if (this.pageToShow == Type.FriendRequest)
        {
            this.OnGetRequestList();
        }
        else if (this.pageToShow == Type.FriendSearch)
        {
            this.OnSearchFriend();
        }
        if (this.battleItemPanel)
        {
            GameObject.Destroy(this.battleItemPanel.gameObject);
        }
        this.SetupItems();
        this.EnterPage(0);
    }
    /// <summary>
    /// Destroys contents before pushing another page. panel and the list remain.
    /// </summary>
    private void GotoPage(string name)
    {
        this.FakeHiding();
        this.manager.PushPage(name);
    }
#region SetupCallbackPage

    /// <summary>
    /// Creates the scroll panel: 8 items per page, pages 1024 units apart, and empty data until
    /// EnterPage assigns it. FriendRequest and FriendCheck both fall to the request handler.
    /// </summary>
    private void SetupItems()
    {
        TouchScrollPanel.Properties properties = new TouchScrollPanel.Properties();
        properties.itemPrefab = Resources.Load("UILocal/Prefabs/FriendSelectPageItem") as GameObject;
        properties.pageDistance = 1024f;
        properties.Data = new object[0];
        properties.layoutCallback = new TouchScrollPanel.LayoutPage(this.LayoutItems);
        properties.makeItemCallback = new TouchScrollPanel.MakeItem(this.MakeItem);
        properties.itemsPerPage = 8;
        if (pageToShow == Type.BattleSelect)
        {
            properties.btnClickedCallback = new TouchScrollPanel.BtnClicked(this.OnBtnClicked);
        }
        else if (pageToShow == Type.FriendSelect)
        {
            properties.btnClickedCallback = new TouchScrollPanel.BtnClicked(this.OnBtnClickedFP);
        }
        else if (pageToShow == Type.FriendSearch)
        {
            properties.btnClickedCallback = new TouchScrollPanel.BtnClicked(this.OnBtnClickedFS);
        }
        else
        {
            properties.btnClickedCallback = new TouchScrollPanel.BtnClicked(this.OnBtnClickedFR);
        }
        properties.scrollPageChanged = new TouchScrollPanel.PageChanged(this.OnPageChanged);
        properties.pageIdxLabelPrefab = Resources.Load("UILocal/Prefabs/SimpleLabel") as GameObject;
        properties.pageIdxPosition = new Vector3(0f, -290f, -1f);
        this.battleItemPanel = TouchScrollPanel.CreatePanel(this.contents, Resources.Load("UILocal/Prefabs/SimpleScrollPanel") as GameObject, properties);
    }

    /// <summary>
    /// x is the column offset used on later pages and y is the top row's y. Each row moves down by
    /// itemYShift. With uiOffset (0, 25), the rows sit at y 95, -5, -105 and -205.
    /// </summary>
    private Vector2 itemUnit = new Vector2(214.9475f, 70f);
    private float itemYShift = -100f;
    private TouchScrollPanel battleItemPanel;

    private GameObject[] Btn;
    /// <summary>
    /// Lays out the eight slots of a page: 0 to 3 in the left column, 4 to 7 in the right, with row
    /// i % 4. First-page items start off screen at x = ±720 and slide to ±210.25 over 0.2 s, one
    /// row after another. "NextPage" items are placed at ±itemUnit.x with no tween. aniItems must
    /// hold at least eight entries.
    /// </summary>
    private void LayoutItems(GameObject[] aniItems)
    {
        for (int i = 0; i < 8; i++)
        {
            Vector3 itemPos = new Vector3();          

            if (aniItems[i].transform.parent.name == "FirstPage")
            {
                if (i / 4 == 0)
                {
                    itemPos.x = -720f;
                }
                else
                {                    
                    itemPos.x = 720f;
                }
            }
            else if (aniItems[i].transform.parent.name == "NextPage")
            {
                if (i / 4 == 0)
                    itemPos.x = -this.itemUnit.x;
                else
                    itemPos.x = this.itemUnit.x;
            }
            itemPos.y = this.itemUnit.y + this.itemYShift * (i % 4);
            itemPos += this.uiOffset;
            aniItems[i].transform.localPosition = itemPos;

            if (aniItems[i].transform.parent.name == "FirstPage")
            {
                TweenPosition tween = aniItems[i].AddComponent<TweenPosition>();
                if (i / 4 == 0)
                {
                    tween.duration = 0.2f;
                    // The delay grows by 0.1 s for each row, so the rows arrive one after another.
                    // Slot 3 starts after 0.3 s.
                    tween.delay = 0.1f * i;
                    tween.animationCurve = new AnimationCurve(new Keyframe[]
                    {
                        new Keyframe(0f, 0f, -1f, 1f),
                        new Keyframe(0.8f, 1f),
                        new Keyframe(1f, 0.99f, -1f, 1f)
                    });
                    tween.from = new Vector3(-720f, this.itemUnit.y + this.itemYShift * i, 0) + this.uiOffset;
                    tween.to = new Vector3(-210.25f, this.itemUnit.y + this.itemYShift * i, 0) + this.uiOffset;
                }
                else
                {
                    tween.duration = 0.2f;
                    tween.delay = 0.1f * (i % 4);
                    tween.animationCurve = new AnimationCurve(new Keyframe[]
                    {
                        new Keyframe(0f, 0f, -1f, 1f),
                        new Keyframe(0.8f, 1f),
                        new Keyframe(1f, 0.99f, -1f, 1f)
                    });
                    tween.from = new Vector3(720f, this.itemUnit.y + this.itemYShift * (i % 4), 0) + uiOffset;
                    tween.to = new Vector3(210.25f, this.itemUnit.y + this.itemYShift * (i % 4), 0f) + this.uiOffset;
                }
                // Keeps the first-page items so DelayTweenPos can slide them out when the page is
                // left.
                this.Btn = aniItems;
            }
        }
    }
    
    /// <summary>
    /// Fills one item with the mode, sort and contact. Click messages go to the scroll panel object
    /// under the callbackAdapter name. Buttons are wired only when no UIButtonMessage is present
    /// yet, so when an item object is filled again it gets no duplicate handlers.
    /// </summary>
    private void MakeItem(GameObject aniItem, object data, string callbackAdapter)
    {
        FriendSelectItem item = aniItem.GetComponent<FriendSelectItem>();
        item.type = pageToShow;
        item.currentSort = currentSort;
        item.ContactInfo = data as ContactInfo;

        if (pageToShow != Type.FriendRequest)
        {
            if (item.button.GetComponent<UIButtonMessage>() == null)
            {
                MainUIGeneral.AddUIButtonMessage(item.button.gameObject, this.battleItemPanel.gameObject, callbackAdapter, UIButtonMessage.Trigger.OnClick);
                MainUIGeneral.AddUIButtonMessage(item.headIcon.gameObject, this.battleItemPanel.gameObject, callbackAdapter, UIButtonMessage.Trigger.OnClick);
                MainUIGeneral.AddUIButtonSoundPlayer(item.button.gameObject, MainUIGeneral.SoundAgree);
                MainUIGeneral.AddDoubleClickPreventer(item.button.gameObject);
            }
        }
        else
        {
            // Request items wire both accept and decline to the same callbackAdapter.
            // OnBtnClickedFR tells them apart by the button name.
            if (item.acceptButton.GetComponent<UIButtonMessage>() == null)
            {
                MainUIGeneral.AddUIButtonMessage(item.acceptButton.gameObject, this.battleItemPanel.gameObject, callbackAdapter, UIButtonMessage.Trigger.OnClick);
                MainUIGeneral.AddUIButtonSoundPlayer(item.acceptButton.gameObject, MainUIGeneral.SoundAgree);

                MainUIGeneral.AddDoubleClickPreventer(item.acceptButton.gameObject);

                MainUIGeneral.AddUIButtonMessage(item.declineButton.gameObject, this.battleItemPanel.gameObject, callbackAdapter, UIButtonMessage.Trigger.OnClick);
                MainUIGeneral.AddUIButtonSoundPlayer(item.declineButton.gameObject, MainUIGeneral.SoundCancel);

                MainUIGeneral.AddDoubleClickPreventer(item.declineButton.gameObject);
            }
        }
    }
#endregion SetupCallbackPage

#region Nothing

    /// <summary>
    /// Creates both page arrows hidden. Their clicks call EnterPreviousPage and EnterNextPage, and
    /// UpdateArrows decides when they become visible.
    /// </summary>
    private void SetupArrow()
    {
        GameObject arrow = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/Ani_Arrow") as GameObject);
        arrow.name = "Ani_Arrow";
        this.leftArrow = arrow.transform.FindChild("LButton").gameObject;
        MainUIGeneral.AddCourseButton(this.leftArrow, "battlefriendpageswitch", "prev");
        MainUIGeneral.AddUIButtonMessage(this.leftArrow, this.gameObject, "EnterPreviousPage", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(this.leftArrow, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(this.leftArrow);

        this.leftArrow.SetActive(false);
        this.rightArrow = arrow.transform.FindChild("RButton").gameObject;
        MainUIGeneral.AddCourseButton(this.rightArrow, "battlefriendpageswitch", "next");
        MainUIGeneral.AddUIButtonMessage(this.rightArrow, this.gameObject, "EnterNextPage", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(this.rightArrow, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(this.rightArrow);

        this.rightArrow.SetActive(false);
        arrow.transform.localPosition = new Vector3(0f, -50f, -1f);
    }

    public FriendSelectPage()
    {
    }

    /// <summary>
    /// The clips are added only the first time, when contents has no Animation component yet.
    /// </summary>
    private void SetupAnimations()
    {
        if (contents.animation == null)
        {
            contents.AddComponent<Animation>();
            contents.animation.AddClip(this.friendSelectContentsAni[0], "enter");
            contents.animation.AddClip(this.friendSelectContentsAni[1], "leave");
        }
    }
    /// <summary>
    /// Builds the search window only while widgetCollector is null. Assigning widgetCollector fills
    /// OKButton and InputText, which the next lines use. The window is found by its default clone
    /// name and then slid from x = 950 to 0 over 0.2 s.
    /// </summary>
    private void SetupSearchWindow()
    {
        if (widgetCollector != null) return;

        widgetCollector = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/FriendSearchPageContents") as GameObject).GetComponent<WidgetsCollector>();
        this.SetupBtn(OKButton.gameObject, 5000923, "ok");
        YourID.text = CommonData.Instance.TranslatedString(5000921);
        ID.text = Game.GameApp.Instance.SelfData.AccountID;
        PleaseInputID.text = CommonData.Instance.TranslatedString(5000922);
        contentWindow = this.contents.transform.FindChild("FriendSearchPageContents(Clone)").gameObject;
        contentWindow.transform.localPosition = new Vector3(950, -30, 0);
        TweenPosition.Begin(contentWindow, 0.2f, new Vector3(0, -30, 0));
        TweenPosition tween = contentWindow.GetComponent<TweenPosition>();
        tween.animationCurve = new AnimationCurve(new Keyframe(0f, 0f, -1f, 1f),
                                            new Keyframe(0.9f, 1f),
                                            new Keyframe(1f, 0.99f, -1f, 1f));
    }

    /// <summary>
    /// Page arrows move the scroll panel, then update which arrows are visible.
    /// </summary>
    public void EnterPreviousPage()
    {
        this.battleItemPanel.PrevPage();
        this.UpdateArrows();
    }
    
    public void EnterNextPage()
    {
        this.battleItemPanel.NextPage();
        this.UpdateArrows();
    }

    
    /// <summary>
    /// Rebuilds the list shown on page to. The first call requests the contact list, and later
    /// calls request it again only once 15 minutes of server time have passed. Helper mode drops
    /// unavailable friends and, if nothing is left, moves on to battle check a frame later. Friend
    /// mode shows the "count/max" label and turns it red when full.
    /// </summary>
    private void EnterPage(int to)
    {
        if (this.RestFListEnable)
        {
            ResetFriendListTime = ServerTime.Now;
            ResetFriendListTime = ResetFriendListTime.DateTime.AddMinutes(15);

            Game.GameApp.Instance.MsgHandler.GetContactList(new Action<WebMsg>(FinishRetFriendList));
            this.RestFListEnable = false;
        }
        else
        {
            if (ServerTime.Now > ResetFriendListTime)
            {
                ResetFriendListTime = ServerTime.Now;
                ResetFriendListTime = ResetFriendListTime.DateTime.AddMinutes(15);

                Game.GameApp.Instance.MsgHandler.GetContactList(new Action<WebMsg>(FinishRetFriendList));
            }
        }

        this.page = to;
        // Assigns a sort only when currentSort is a valid index. The initial 6 fails this check
        // against six comparisons.
        if (this.comparisons != null && this.comparisons.Length > FriendSelectPage.currentSort)
        {
            this.battleItemPanel.SortFunction = this.comparisons[FriendSelectPage.currentSort];
        }
        if (this.pageToShow == Type.BattleSelect)
        {
            this.RemoveUnavaliableHelpers();
            this.RefreshContactType(this.contactInfoList);
            if (this.contactInfoList.Count == 0)
            {
                CDaemon.CallAfterOneFrame(delegate
                {
                    this.OnLeaveCompleted();
                });
            }
        }

        this.battleItemPanel.Data = this.contactInfoList.ToArray();
        this.battleItemPanel.Page = to;
        if (this.countsLabel)
        {
            this.countsLabel.enabled = false;
        }
        if (pageToShow == Type.FriendSelect)
        {
            this.countsLabel.enabled = true;
            // For example, 12 friends with a maximum of 30 shows "12/30".
            this.countsLabel.text = this.contactInfoList.Count.ToString() + '/' + Game.GameApp.Instance.SelfData.MaxFriendNum.ToString();
            if (this.contactInfoList.Count == 0)
            {
                this.NotifyListEmpty(5000915);
            }
            else if (this.contactInfoList.Count >= Game.GameApp.Instance.SelfData.MaxFriendNum)
            {
                // At or above the maximum, the label pulses between its color and red.
                TweenColor tc = this.countsLabel.gameObject.AddComponent<TweenColor>();
                tc.to = new Color(1f, 0f, 0f);
                tc.style = UITweener.Style.PingPong;
            }
            else if (this.countsLabel.gameObject.GetComponent<TweenColor>() != null)
            {
                GameObject.Destroy(this.countsLabel.gameObject.GetComponent<TweenColor>());
            }
        }
        else if (pageToShow == Type.FriendRequest
        && this.battleItemPanel.Data.Length == 0)
        {
            this.NotifyListEmpty(5000938);
        }
    }
    public void FinishRetFriendList(WebMsg msg)
    {

    }
    /// <summary>
    /// Shows an informational box with the given text ID and plays a sound when it is confirmed.
    /// </summary>
    private void NotifyListEmpty(int infoID)
    {
        UIMessageBox.Show(this.PagePanel, 5000031, infoID, 5000014, delegate
        {
            GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
        });
    }
    /// <summary>
    /// Keeps page in step after the user swipes the panel.
    /// </summary>
    private void OnPageChanged(TouchScrollPanel src)
    {
        this.page = this.battleItemPanel.Page;
        this.UpdateArrows();
    }

    /// <summary>
    /// count is the index of the last page for the current list. 17 contacts give 2 + 0 = 2 (pages
    /// 0 to 2), 16 give 2 - 1 = 1, and 0 gives -1, so the right arrow stays hidden whenever page
    /// &gt;= count.
    /// </summary>
    private void UpdateArrows()
    {
        List<ContactInfo> contactType = this.contactInfoList;
        int count = contactType.Count / 8 + (contactType.Count % 8 != 0 ? 0 : -1);

        if (this.page == 0)
        {
            this.leftArrow.SetActive(false);
        }
        else
        {
            this.leftArrow.SetActive(true);
        }


        if (this.page >= count)
        {
            this.rightArrow.SetActive(false);
        }
        else
        {
            this.rightArrow.SetActive(true);
        }
    }

    /// <summary>
    /// DestroyImmediate removes contents before the next page is pushed. CleanPart then nulls the
    /// fields that pointed into it, so SetupUIWidgets can rebuild later.
    /// </summary>
    private void FakeHiding()
    {
        UnityEngine.Object.DestroyImmediate(this.contents);
        this.CleanPart();
    }

    private void CleanPart()
    {
        this.contents = null;
        this.leftArrow = null;
        this.rightArrow = null;
        this.battleItemPanel = null;
        this.countsLabel = null;
    }

    /// <summary>
    /// Full reset after Hide: the widget fields, the list, the panel, and the page index.
    /// </summary>
    private void CleanUp()
    {
        this.CleanPart();
        this.contactInfoList = null;
        this.panel = null;
        this.page = 0;
    }

    /// <summary>
    /// Added to every item position. Show sets it to zero in helper mode.
    /// </summary>
    private Vector3 uiOffset = new Vector3(0, 25f, 0);
    
    private int page;
    /// <summary>
    /// Starts at -1800 so the 1800 s freshness check in Show counts as stale right away.
    /// </summary>
    private float helperGotTime = -1800f;

    /// <summary>
    /// Reply to the helper list request. It copies the helpers, records how many
    /// RemoveUnavaliableHelpers should scan, builds the widgets under the stored caller, and stamps
    /// the fetch time.
    /// </summary>
    private void OnGetHelperList(WebMsg msg)
    {
        this.contactInfoList = new List<ContactInfo>(Game.GameApp.Instance.SelfData.Helpers);
        friendCount = this.contactInfoList.Count;
        this.SetupUIWidgets(this.tmp.PagePanel.gameObject);
        this.helperGotTime = Time.time;
        this.EnterPage(0);
    }

    /// <summary>
    /// Friends tab: loads a list from the friend data, highlights the first tab, removes the search
    /// window, and shows the bottom bar.
    /// </summary>
    private void OnGetFriendList()
    {
        this.contactInfoList = Game.GameApp.Instance.SelfData.Friends.ToList();
        if (this.aniTop)
        {
            this.aniTop.GetComponent<UIGeneralTopTitle>().General.Selected = true;
            this.aniTop.GetComponent<UIGeneralTopTitle>().Fragment.Selected = false;
            this.aniTop.GetComponent<UIGeneralTopTitle>().All.Selected = false;
        }

        if (this.widgetCollector != null)
            GameObject.Destroy(this.widgetCollector.gameObject);

        if (this.aniBottom != null)
            this.aniBottom.gameObject.SetActive(true);
    }

    /// <summary>
    /// Requests tab: loads the inviters, highlights the second tab, removes the search window, and
    /// shows the bottom bar.
    /// </summary>
    private void OnGetRequestList()
    {
        this.contactInfoList = Game.GameApp.Instance.SelfData.Inviters.ToList();
        if (this.aniTop)
        {
            this.aniTop.GetComponent<UIGeneralTopTitle>().General.Selected = false;
            this.aniTop.GetComponent<UIGeneralTopTitle>().Fragment.Selected = true;
            this.aniTop.GetComponent<UIGeneralTopTitle>().All.Selected = false;
        }

        if (this.widgetCollector != null)
            GameObject.Destroy(this.widgetCollector.gameObject);

        if (this.aniBottom != null)
            this.aniBottom.gameObject.SetActive(true);
    }

    /// <summary>
    /// Search tab: empties the list so nothing appears in the scroll panel, highlights the third
    /// tab, builds the search window, and hides the bottom bar.
    /// </summary>
    private void OnSearchFriend()
    {
        if (this.contactInfoList != null)
        {
            this.contactInfoList.Clear();
        }

        if (this.aniTop)
        {
            this.aniTop.GetComponent<UIGeneralTopTitle>().General.Selected = false;
            this.aniTop.GetComponent<UIGeneralTopTitle>().Fragment.Selected = false;
            this.aniTop.GetComponent<UIGeneralTopTitle>().All.Selected = true;
        }

        this.SetupSearchWindow();

        if (this.aniBottom != null)
            this.aniBottom.gameObject.SetActive(false);
    }

    /// <summary>
    /// Walks indices friendCount - 1 down to 0, so RemoveAt never shifts an entry that has not been
    /// checked yet. It removes friends that are not alive. Example: friendCount 3 with index 1
    /// removed leaves friendCount at 2.
    /// </summary>
    private void RemoveUnavaliableHelpers()
    {
        int i = this.friendCount;
        while (i-- != 0)
        {
            if (this.contactInfoList[i].IsFriend && !this.contactInfoList[i].IsAlived)
            {
                this.contactInfoList.RemoveAt(i);
                this.friendCount--;
            }
        }
    }

    /// <summary>
    /// Marks each contact as Friend if its ID appears in the player's friend list, and as None
    /// otherwise.
    /// </summary>
    private void RefreshContactType(List<ContactInfo> list)
    {
        foreach (ContactInfo info in list)
        {
            ContactInfo inFriend = Game.GameApp.Instance.SelfData.Friends.Find(info.ID);
            info.Type = (inFriend != null) ? ContactType.Friend : ContactType.None;
        }
    }

    /// <summary>
    /// Accept and decline send the same reply request with a different flag. Both route the answer
    /// to OnReplyInvitation.
    /// </summary>
    private void AcceptFriend(FriendAddDialog fad)
    {
        Game.GameApp.Instance.MsgHandler.Listener.OnReplyInvitation = new MsgListener.Callback(this.OnReplyInvitation);
        Game.GameApp.Instance.MsgHandler.ReplyInvitation(fad.Info.ID, true);
    }

    private void DeclineFriend(FriendAddDialog fad)
    {
        Game.GameApp.Instance.MsgHandler.Listener.OnReplyInvitation = new MsgListener.Callback(this.OnReplyInvitation);
        Game.GameApp.Instance.MsgHandler.ReplyInvitation(fad.Info.ID, false);
    }

    /// <summary>
    /// Takes the inviter out of contactInfoList and refreshes the friend badge whatever the result.
    /// Only Success rebuilds the shown data without that inviter.
    /// </summary>
    private void OnReplyInvitation(WebMsg msg)
    {
        ReplyInvitationMsg rirm = msg as ReplyInvitationMsg;
        ContactInfo find = this.contactInfoList.Find(delegate(ContactInfo x)
        {
            return x.ID == rirm.InviterID;
        });
        if (find != null)
        {
            this.contactInfoList.Remove(find);
        }

        StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.Friend);
        switch (rirm.Result)
        {
            case ReplyResult.InviteeFriendTooMany:
                UIMessageBox.Show(this.PagePanel, 5000904, 5000940, 5000014, null);
                break;

            case ReplyResult.InviterFriendTooMany:
                UIMessageBox.Show(this.PagePanel, 5000904, 5000937, 5000014, null);
                break;

            case ReplyResult.Success:
                int page = this.page;
                object[] data = this.battleItemPanel.Data;
                // The array is one slot shorter, which assumes exactly one shown item has
                // InviterID.
                ContactInfo[] remaining = new ContactInfo[data.Length - 1];
                int i = 0;
                int nextSlot = 0;
                while (i < data.Length)
                {
                    ContactInfo item = data[i] as ContactInfo;
                    if (item.ID == rirm.InviterID)
                    {
                        // Removing an item whose index is a multiple of ItemsPerPage moves back
                        // one page, never below 0. Example: with 8 per page, page 2 and index 16
                        // give page 1.
                        page = ((i % this.battleItemPanel.ItemsPerPage != 0) ? page : Mathf.Max(0, page - 1));
                    }
                    else
                    {
                        remaining[nextSlot++] = item;
                    }
                    i++;
                }
                this.battleItemPanel.Data = remaining;
                this.battleItemPanel.Page = page;
                if (remaining.Length == 0)
                {
                    this.NotifyListEmpty(5000938);
                }
                break;
        }
    }

    /// <summary>
    /// Sets the callback, then asks the server to remove the contact shown in the dialog.
    /// </summary>
    private void RemoveCommit(FriendAddDialog src)
    {
        Game.GameApp.Instance.MsgHandler.Listener.OnRemoveFriend = new MsgListener.Callback(this.FriendRemoved);
        Game.GameApp.Instance.MsgHandler.RemoveFriend(src.Info.ID);
    }

    /// <summary>
    /// Removes the friend from the list and from the shown data, stepping back a page as in
    /// OnReplyInvitation, then refreshes the count label and its full-list pulse.
    /// </summary>
    private void FriendRemoved(WebMsg msg)
    {
        RemoveFriendMsg rfrm = msg as RemoveFriendMsg;
        ContactInfo find = this.contactInfoList.Find(delegate(ContactInfo x)
        {
            return x.ID == rfrm.FriendID;
        });
        if (find != null)
        {
            this.contactInfoList.Remove(find);
        }
        ContactInfo[] shownContacts = Array.ConvertAll<object, ContactInfo>(this.battleItemPanel.Data, delegate(object x)
        {
            return x as ContactInfo;
        });
        // Assumes exactly one shown contact has FriendID, since the array is one slot shorter.
        ContactInfo[] remaining = new ContactInfo[shownContacts.Length - 1];
        int page = this.page;
        int i = 0;
        int nextSlot = 0;
        while (i < shownContacts.Length)
        {
            if (shownContacts[i].ID == rfrm.FriendID)
            {
                page = ((i % this.battleItemPanel.ItemsPerPage != 0) ? page : Mathf.Max(0, page - 1));
            }
            else
            {
                remaining[nextSlot++] = shownContacts[i];
            }
            i++;
        }
        this.battleItemPanel.Data = remaining;
        this.battleItemPanel.Page = page;
        this.countsLabel.text = this.battleItemPanel.Data.Length.ToString() + '/' + Game.GameApp.Instance.SelfData.MaxFriendNum.ToString();
        int length = this.battleItemPanel.Data.Length;
        TweenColor countsTween = null;
        if (length == 0)
        {
            this.NotifyListEmpty(5000915);
        }
        else if (length >= Game.GameApp.Instance.SelfData.MaxFriendNum)
        {
            countsTween = this.countsLabel.gameObject.AddComponent<TweenColor>();
            countsTween.to = new Color(1f, 0f, 0f);
            countsTween.style = UITweener.Style.PingPong;
        }
        else
        {
            countsTween = this.countsLabel.gameObject.GetComponent<TweenColor>();
            if (countsTween != null)
            {
                // Puts back the tween's start color before removing the tween, so the label does
                // not stay at a partly red color.
                this.countsLabel.color = countsTween.@from;
                GameObject.Destroy(countsTween);
            }
        }
        // countsTween is only a local variable here.
        countsTween = null;
    }
#endregion 

    /// <summary>
    /// Clears the prefab reference and hands this instance to MRelease.ClearAllObjectPoint when the
    /// component is destroyed.
    /// </summary>
    void OnDestroy()
    {
        this.sortButtonPagePrefab = null;
        MRelease.ClearAllObjectPoint(this);
    }
}
