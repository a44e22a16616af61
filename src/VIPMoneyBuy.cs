/*
 * Runs a store page that lists normal-shop items in a scroll panel, six per page, and handles
 * buying them. Show builds the panel and its contents once, then EnterPage reloads the items from
 * the shop table, sorts them by Type and hands them to the scroll panel; each purchase reply calls
 * EnterPage again to refresh the list. A click is routed on the item's Work value: some items open
 * a confirm dialog whose gold and daily-limit checks come before the purchase request, others push
 * another store page after a short delay. Leaving destroys the built widgets so the next Show
 * rebuilds them.
 */
using Game;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class VIPMoneyBuy : UIPageManager.UIPage
{

    /// <summary>
    /// Entry for an expand-style tile: a translated-string id for the label, a payload in userData
    /// and a texture name.
    /// </summary>
    public class ExpandItemData
    {
        public int labelID;
        public object userData;
        public string textureName;

        /// <summary>
        /// Called with a string literal, as in SetItemData, this overload wins over the object one
        /// because string is more specific. The page name ends up in userData either way.
        /// </summary>
        public ExpandItemData(int id, string page, string Name)
        {
            this.labelID = id;
            this.userData = page;
            this.textureName = Name;
        }

        public ExpandItemData(int id, Action fn, string Name)
        {
            this.labelID = id;
            this.userData = fn;
            this.textureName = Name;
        }

        public ExpandItemData(int id, object obj, string Name)
        {
            this.labelID = id;
            this.userData = obj;
            this.textureName = Name;
        }
    }

    public enum Type
    {
        Combat,
        Store
    }

    /// <summary>
    /// Serialized mode flag, Store by default. It moves the contents toward the camera in Combat
    /// mode, limits OnConfirm to Store mode and picks the callback PlayAndLeave runs.
    /// </summary>
    [SerializeField]
    private Type type = Type.Store;

    /// <summary>
    /// Index 0 becomes the "enter" clip and index 1 the "leave" clip in SetupAnimations; fewer than
    /// two clips means no Animation is added.
    /// </summary>
    [SerializeField]
    private AnimationClip[] coinSelectContentsAni = null;

    /// <summary>
    /// If this is assigned in the inspector, Show and SetupUIWidgets reuse it instead of creating a
    /// new child panel.
    /// </summary>
    [SerializeField]
    private GameObject panel;

    /// <summary>
    /// Root of all widgets built by SetupUIWidgets. While it is non-null, SetupUIWidgets returns
    /// early; FakeHiding destroys it and nulls it so the next build starts over.
    /// </summary>
    private GameObject contents = null;

    /// <summary>
    /// Written by OnBtnClicked and read 0.25 s later by OnLeaveCompleted, so a second click inside
    /// that window changes which page gets pushed.
    /// </summary>
    private string pageToShow = string.Empty;

    /// <summary>
    /// Current scroll page index, kept in step with the scroll panel by OnPageChanged and reset by
    /// EnterPage.
    /// </summary>
    private int page = 0;

    private TouchScrollPanel itemPanel = null;

    private UIGeneralTopTitle topTitle = null;

    private GameObject leftArrow = null;

    private GameObject rightArrow = null;

    /// <summary>
    /// Working list that EnterPage fills and then clears after every load; without the clear, each
    /// refresh would append the whole table again.
    /// </summary>
    private List<NormalShop> all_data = new List<NormalShop>();

    private List<ExpandItemData> expandData = null;

    private object[] datamoney = new object[0];

    private object[] dataexpand = new object[0];

    private NormalShop[] AllData = new NormalShop[0];

    private StoreEvent currentEvent;

    /// <summary>
    /// Looked up on every Show and refreshed after each purchase reply so the counters on the top
    /// bar stay current.
    /// </summary>
    private TopFrame topframe;      //topframe

    private UIPageManager manager;

    /// <summary>
    /// Page passed to Show; its PagePanel is the parent the widgets are built under.
    /// </summary>
    private UIPageManager.UIPage tmp;

    private System.Comparison<object> sortFunctionMoney;

    private System.Comparison<object> sortFunction;

    /// <summary>
    /// Storing a new comparison also re-sorts whatever Data already holds, so the order matches the
    /// comparison no matter which was set first.
    /// </summary>
    public System.Comparison<object> SortFunctionMoney
    {
        set
        {
            this.sortFunctionMoney = value;
            List<object> list = new List<object>(Data);
            list.Sort(this.sortFunctionMoney);
            this.datamoney = list.ToArray();
        }
    }

    /// <summary>
    /// The setter ignores the assigned value and always snapshots all_data, so assigning anything
    /// refreshes AllData from the working list.
    /// </summary>
    public NormalShop[] ALLData
    {
        get { return AllData; }
        set
        {
            AllData = all_data.ToArray();
        }
    }

    /// <summary>
    /// Copies the given array before sorting, so the caller's array is never reordered. With no
    /// comparison set, the input order is kept.
    /// </summary>
    public object[] Data
    {
        get { return datamoney; }
        set
        {
            List<object> list = new List<object>(value);
            if (this.sortFunctionMoney != null)
            {
                list.Sort(this.sortFunctionMoney);
            }
            this.datamoney = list.ToArray();
        }
    }

    public System.Comparison<object> SortFunction
    {
        set
        {
            this.sortFunction = value;
            List<object> list = new List<object>(DataVip);
            list.Sort(this.sortFunction);
            this.dataexpand = list.ToArray();
        }
    }

    /// <summary>
    /// Same copy-then-sort rule as Data, using sortFunction; EnterPage fills it from expandData on
    /// every load.
    /// </summary>
    public object[] DataVip
    {
        get { return dataexpand; }
        set
        {
            List<object> list = new List<object>(value);
            if (this.sortFunction != null)
            {
                list.Sort(this.sortFunction);
            }
            this.dataexpand = list.ToArray();
        }
    }

    public override string Name { get { return "StoreVIPPage"; } }

    /// <summary>
    /// Runs SetItemData, then SetupUIWidgets, then EnterPage in that order: EnterPage needs
    /// expandData from SetItemData and the itemPanel that SetupUIWidgets creates.
    /// </summary>
    public override void Show(UIPageManager.UIPage p)
    {
        // GameObject.Find returns null when no object has this exact name, and the GetComponent
        // call would then throw, so the top frame must already be in the scene when the page is
        // shown.
        topframe = GameObject.Find("TopFrame(Clone)").GetComponent<TopFrame>();

        if (panel == null)
        {
            panel = NGUITools.AddChild(p.PagePanel.gameObject);
            panel.name = "VIPStorePagePanel";
            panel.AddComponent<UIPanel>();
        }

        tmp = p;

        if (tmp != null)
        {
            SetItemData();
            SetupUIWidgets(tmp.PagePanel.gameObject);
            EnterPage(0);


        }
    }

    /// <summary>
    /// DestroyImmediate removes the panel in this same frame, before CleanUp drops the references,
    /// so nothing left over from this page shows up in the next frame.
    /// </summary>
    public override void Hide()
    {
        UnityEngine.Object.DestroyImmediate(panel);
        CleanUp();
    }

    public override UIPanel PagePanel
    {
        get
        {
            return panel.GetComponent<UIPanel>();
        }
    }

    public override void Initialize(UIPageManager manager)
    {
        this.manager = manager;
    }

    void Start()
    {

    }

    /// <summary>
    /// The button must be a direct child of the item object, because the item data is read from the
    /// parent's StoreIntegrateItem.
    /// </summary>
    public void OnBtnClicked(GameObject src)
    {

        NormalShop data = src.transform.parent.GetComponent<StoreIntegrateItem>().NormalShop;

        // Counts are indexed by shop ID. The stamina limit read here only fills the "n/max" text
        // in the dialog.
        int purchaseCount = PlayerData.Instance.dailyPurchaseCount[data.ID];
        int maxStaminaPurchase = CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].maxStaminaPurchase;
        int amount = data.Amount;
        int needgold = 0;

        // The cost is taken from the row found by Price, at position purchaseCount + 1. Example:
        // after 2 purchases today, the price is entry 3. If no row exists, needgold stays 0 in the
        // dialog text.
        if (CommonData.Instance.MoreNumTable.GetMoreNumData(data.Price) != null)
        {
            needgold = CommonData.Instance.MoreNumTable.GetMoreNumData(data.Price)[purchaseCount + 1];
        }
        // Work 1 only prompts for Types other than 0 and 3; for those two Types a click does
        // nothing.
        if (data.Work == 1)
        {
            if (data.Type != 0 && data.Type != 3)
            {
                //显示消费信息
                UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5000031),
                    string.Format(MainUIGeneral.FormatString(8000027), needgold, amount, purchaseCount + "/" + maxStaminaPurchase),
                    CommonData.Instance.TranslatedString(5000660), () =>
                    {
                        CheckBuyNormalShop(data);
                    }, CommonData.Instance.TranslatedString(5000661), () => { });
            }
            else
            {
            }
        }
        else if (data.Work == 2)
        {
            //显示消费信息
            UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5000031),
                string.Format(MainUIGeneral.FormatString(8000028), needgold, amount, purchaseCount + "/" + maxStaminaPurchase),
                CommonData.Instance.TranslatedString(5000660), () =>
                {
                    CheckBuyNormalShop(data);
                }, CommonData.Instance.TranslatedString(5000661), () => { });
        }
        else if (data.Work == 4)
        {
            // Pushing is delayed 0.25 s through Invoke so the switch happens the same way as in
            // the animated leave paths.
            pageToShow = "StoreBoxExtendPage";    //开启动画
            PlayAnimation1("OnLeaveCompleted");
        }
        else if (data.Work == 5)
        {
            pageToShow = "StoreFriendExtendPage";    //开启动画
            PlayAnimation1("OnLeaveCompleted");
        }

    }

    /// <summary>
    /// Runs only after the user confirms. Checks come in this order: gold against the cost of the
    /// next purchase, then today's count against the VIP coin-purchase limit, and only then the
    /// server request.
    /// </summary>
    private void CheckBuyNormalShop(NormalShop data)
    {
        int purchaseCount = PlayerData.Instance.dailyPurchaseCount[data.ID];
        if (GameApp.Instance.SelfData.GoldCoin < CommonData.Instance.MoreNumTable.GetMoreNumData(data.Price)[purchaseCount + 1])
        {
            UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5000031),
                    CommonData.Instance.TranslatedString(5001111), CommonData.Instance.TranslatedString(8000001),
                    () =>
                    {
                        EnterBuyGoldPage();
                    }, CommonData.Instance.TranslatedString(5000661), () => { });
        }
        else if (purchaseCount >= CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].maxCoinPurchase)
        {
            // A non-null entry for the next VIP level means the player can still upgrade, so they
            // are offered the gold page; a null entry gets a plain notice instead.
            VipEntry vipdata = CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel + 1];

            if (vipdata != null)
            {
                UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5000031),
                    MainUIGeneral.FormatString(8000029), CommonData.Instance.TranslatedString(8000023),
                    () =>
                    {
                        EnterBuyGoldPage();


                    }, CommonData.Instance.TranslatedString(5000661), () => { });
            }
            else if (vipdata == null)
            {

                UIMessageBoxInfo info = new UIMessageBoxInfo();
                info.title = CommonData.Instance.TranslatedString(5000031);
                info.infomation = CommonData.Instance.TranslatedString(5000686);
                info.okString = CommonData.Instance.TranslatedString(5000014);
                UIMessageBox.Show(info, PagePanel, new Action[]
                        {
                            null,
                        });
            }
        }
        else
        {
            //购买
            MessageHandler mh = GameApp.Instance.MsgHandler;
            // The reply arrives asynchronously in CheckBuy, which runs whether the purchase worked
            // or not.
            mh.Purchase(Shop.Normal, data.ID, CheckBuy);
        }
    }

    /// <summary>
    /// Reloads the list and the top-bar counters on both outcomes, so the limits and gold shown
    /// follow the server's reply; only a failure adds an error box.
    /// </summary>
    private void CheckBuy(bool ok, CJsonValue json, List<Card> cards)
    {
        EnterPage(0);   //刷新页面显示
        topframe.Refresh(); //刷新顶部计数

        if (ok)
        {
        }
        else if(!ok)
        {
            UIMessageBoxInfo info = new UIMessageBoxInfo();
            info.title = CommonData.Instance.TranslatedString(5000031);
            info.infomation = MainUIGeneral.FormatString(5001121);
            info.okString = CommonData.Instance.TranslatedString(5000014);
            UIMessageBox.Show(info, PagePanel, new Action[]
                            {
                                null,
                            });
        }
    }

    /// <summary>
    /// Destroys the current contents before pushing, so coming back rebuilds them through Show.
    /// </summary>
    private void CheckVIP()
    {
        FakeHiding();
        manager.PushPage("VIPAreaPage");
    }

    /// <summary>
    /// Spawns the continue-game HUD from Resources, sets its quit label, then leaves the page. This
    /// is the Combat-mode target of PlayAndLeave.
    /// </summary>
    public void OnCombatLeaveCompleted()
    {

        GameObject prefab = Instantiate(Resources.Load("UILocal/HUD/HUD_ContinueGame")) as GameObject; ;
        prefab.name = "HUD_ContinueGame";
        HUDContinueGame h = prefab.GetComponent<HUDContinueGame>();
        h.QuitText.GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5001103);
        manager.PopPage();
    }

    /// <summary>
    /// Invoked by name through Invoke; renaming this method breaks the delayed page push without
    /// any compile error.
    /// </summary>
    public void OnLeaveCompleted()
    {
        manager.PushPage(pageToShow);
    }

    public void OnLeaveCompleted2()
    {
        manager.PopPage();
    }

    /// <summary>
    /// User info is refreshed only in Store mode; in Combat mode this does nothing.
    /// </summary>
    public void OnConfirm()
    {
        if (type == Type.Store)
        {
            Main.Instance.RefreshUserInfo();
        }
    }

    /// <summary>
    /// Invoke calls EnterBuyGoldPage by name 0.25 s after the "leave" clip starts.
    /// </summary>
    private void LeaveToBuyGoldPage()
    {
        PlayAnimation("leave", "EnterBuyGoldPage");
    }

    private void EnterBuyGoldPage()
    {
        FakeHiding();
        manager.PushPage("StoreCoinSelectPage");

    }

    /// <summary>
    /// Rebuilds the four expand tiles on every Show. When no store event is available, the
    /// StoreActivity stater value is set through StaterManager.
    /// </summary>
    private void SetItemData()
    {
        currentEvent = GameApp.Instance.ActivityData.GetAvailableStoreEvent();
        if (currentEvent == null)
        {
            StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.StoreActivity);
        }

        Dictionary<string, object> eventData = new Dictionary<string, object>();
        eventData.Add("pageName", "StoreCoinSelectPage");
        eventData.Add("eventData", currentEvent);

        ExpandItemData[] normalEvent = new ExpandItemData[]{
            new ExpandItemData(5000603, "StoreStaminaRecoverPage", "kf_k04_p05"),                
            new ExpandItemData(5000604, "StoreBoxExtendPage", "kf_k04_p04"),   
            new ExpandItemData(5000605, "StoreFriendExtendPage", "kf_k04_p03"),
            new ExpandItemData(5001252, "StoreGiftPage", "kf_k04_p01")
        };

        expandData = new List<ExpandItemData>(normalEvent);
    }

    /// <summary>
    /// Early return keeps repeated Show calls from stacking duplicate contents while the old ones
    /// still exist.
    /// </summary>
    private void SetupUIWidgets(GameObject parent)
    {
        if (contents != null)
        {
            return;
        }

        if (panel == null)
        {
            panel = NGUITools.AddChild(parent);
            panel.name = "StoreMoneySelectPagePanel";
            panel.AddComponent<UIPanel>();
        }

        contents = NGUITools.AddChild(panel);
        contents.name = "StoreMoneySelectPagePanelContents";
        // In Combat mode the contents sit at z = -200, otherwise at the origin.
        contents.transform.localPosition = type == Type.Combat ? new Vector3(0, 0, -200) : Vector3.zero;

        SetupItems();
        SetupArrow();
        SetupAniTop();
    }

    private void SetupAniTop()
    {
        topTitle = UIGeneralTopTitle.ShowTopTitle(contents, CommonData.Instance.TranslatedString(5000601), null, null, CommonData.Instance.TranslatedString(5000011), OnBtnBackPage, "kf_title_p34", true);
        topTitle.gameObject.name = "Ani_Top";
    }

    private void OnBtnBackPage(bool isLeft)
    {
        if (isLeft)
        {
            FakeHiding();
            manager.PopPage();
        }
    }

    /// <summary>
    /// The scroll panel starts empty; EnterPage supplies the real data. itemsPerPage here must
    /// match the six slots LayoutItems places.
    /// </summary>
    private void SetupItems()
    {
        TouchScrollPanel.Properties p = new TouchScrollPanel.Properties();

        p.itemPrefab = Resources.Load("UILocal/Prefabs/StoreIntegrateItem") as GameObject;
        p.pageDistance = 1024.0f;
        p.Data = new object[]
        {
        };

        p.layoutCallback = this.LayoutItems;
        p.makeItemCallback = this.MakeItem;
        p.itemsPerPage = 6;
        p.btnClickedCallback = this.OnBtnClicked;
        p.scrollPageChanged = this.OnPageChanged;

        itemPanel = TouchScrollPanel.CreatePanel(contents, Resources.Load("UILocal/Prefabs/SimpleScrollPanel") as GameObject, p);
    }

    /// <summary>
    /// First every item and all its descendants are turned on, then the first six are placed as two
    /// columns of three rows spaced 120 apart.
    /// </summary>
    private void LayoutItems(GameObject[] aniItems)
    {
        foreach (GameObject go in aniItems)
        {
            go.SetActive(true);
            foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
            {
                t.gameObject.SetActive(true);
            }
        }


        for (int i = 0; i < 6; i++)
        {
            
            Vector3 position = new Vector3();

            // Example on FirstPage: i = 4 lands in the right column (4 / 3 = 1) at row 4 % 3 = 1,
            // so x = 680 and y = 50 - 120 = -70.
            if (aniItems[i].transform.parent.name == "FirstPage")
            {
                if ((i / 3) == 0)
                {
                    position.x = -680;
                    position.y = 50 - 120 * i;
                }
                else
                {
                    position.x = 680;
                    position.y = 50 - 120 * (i % 3);
                }
            }
            else if (aniItems[i].transform.parent.name == "NextPage")
            {
                if ((i / 3) == 0)
                {
                    position.x = -200;
                    position.y = 50 - 120 * i;
                }
                else
                {
                    position.x = 200;
                    position.y = 50 - 120 * (i % 3);
                }
            }
            
            aniItems[i].transform.localPosition = position;

            // Only FirstPage items are animated: they slide in from x = ±680 to ±220 over 0.2 s,
            // and each row starts 0.1 s after the one above it.
            if (aniItems[i].transform.parent.name == "FirstPage")
            {

                //start animation

                TweenPosition tween = aniItems[i].AddComponent<TweenPosition>();
                if ((i / 3) == 0)
                {
                    tween.duration = 0.2f;
                    tween.delay = 0.1f * i;
                    tween.animationCurve = new AnimationCurve(new Keyframe(0f, 0f, -1f, 1f), new Keyframe(0.8f, 1f), new Keyframe(1f, 0.99f, -1f, 1f));
                    tween.from = new Vector3(-680, aniItems[i].transform.localPosition.y, 0);
                    tween.to = new Vector3(-220, aniItems[i].transform.localPosition.y, 0);
                }
                else
                {
                    tween.duration = 0.2f;
                    tween.delay = 0.1f *( i % 3);
                    tween.animationCurve = new AnimationCurve(new Keyframe(0f, 0f, -1f, 1f), new Keyframe(0.8f, 1f), new Keyframe(1f, 0.99f, -1f, 1f));

                    tween.from = new Vector3(680, aniItems[i].transform.localPosition.y, 0);
                    tween.to = new Vector3(220, aniItems[i].transform.localPosition.y, 0);
                }
            }
            
        }
    }

    /// <summary>
    /// The button hooks are added only when no UIButtonMessage exists yet, so a repeat call on the
    /// same item object does not add a second set. callbackAdapter is the message name sent to this
    /// page's object.
    /// </summary>
    private void MakeItem(GameObject aniItem, object data, string callbackAdapter)
    {
        StoreIntegrateItem item = aniItem.GetComponent<StoreIntegrateItem>();

        item.NormalShop = data as NormalShop;
        if (item.Button.GetComponent<UIButtonMessage>() == null)
        {

            MainUIGeneral.AddUIButtonMessage(item.Button.gameObject, gameObject, callbackAdapter, UIButtonMessage.Trigger.OnClick);
            MainUIGeneral.AddUIButtonSoundPlayer(item.Button.gameObject, "Sound/UI/UI_sgear");
            MainUIGeneral.AddDoubleClickPreventer(item.Button.gameObject);
        }
    }

    /// <summary>
    /// The arrow buttons send EnterPreviousPage and EnterNextPage to this page's object by message
    /// name, so the receiving methods must keep those exact names.
    /// </summary>
    private void SetupArrow()
    {
        GameObject ani_Arrow = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/Ani_Arrow") as GameObject);
        ani_Arrow.name = "Ani_Arrow";
        leftArrow = ani_Arrow.transform.FindChild("LButton").gameObject;
        MainUIGeneral.AddCourseButton(leftArrow, "storepageswitch", "prev");
        MainUIGeneral.AddUIButtonMessage(leftArrow, gameObject, "EnterPreviousPage", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(leftArrow, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(leftArrow);

        rightArrow = ani_Arrow.transform.FindChild("RButton").gameObject;
        MainUIGeneral.AddCourseButton(rightArrow, "storepageswitch", "next");
        MainUIGeneral.AddUIButtonMessage(rightArrow, gameObject, "EnterNextPage", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(rightArrow, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(rightArrow);
        ani_Arrow.transform.localPosition = new Vector3(0, -50, -1);
    }

    private void UpdateArrows()
    {
        // Last page index, counted from zero. Example with 6 per page: 13 items give 13 / 6 = 2
        // plus 0 = 2, and 12 items give 2 - 1 = 1. With 0 items the result is -1, so the right
        // arrow is hidden.
        int maxPage = itemPanel.Data.Length / itemPanel.ItemsPerPage + ((itemPanel.Data.Length % itemPanel.ItemsPerPage) == 0 ? -1 : 0);

        if (page == 0)
        {
            leftArrow.SetActive(false);
        }
        else
        {
            leftArrow.SetActive(true);
        }

        if (page >= maxPage)
        {
            rightArrow.SetActive(false);
        }
        else
        {
            rightArrow.SetActive(true);
        }
    }

    /// <summary>
    /// Keeps the page field in step with swipes so the arrows hide at either end.
    /// </summary>
    private void OnPageChanged(TouchScrollPanel src)
    {
        page = itemPanel.Page;
        UpdateArrows();
    }

    private void PlayAnimation(string clipName)
    {
        if (contents.animation != null)
        {
            contents.animation.Play(clipName);
        }
    }

    private void PlayAnimation(string clipName, string callback)
    {
        contents.animation.Play(clipName);
        if (callback != null)
        {
            Invoke(callback, 0.25f);
        }
    }

    /// <summary>
    /// Plays no clip and only delays the callback by 0.25 s, the same delay the leave-animation
    /// paths use.
    /// </summary>
    private void PlayAnimation1(string callback)
    {
        if (callback != null)
        {
            Invoke(callback, 0.25f);
        }
    }

    /// <summary>
    /// Picks the completion method by mode: Store mode pops the page, Combat mode spawns the
    /// continue HUD first.
    /// </summary>
    private void PlayAndLeave()
    {
        PlayAnimation("leave");
        Invoke(type == Type.Store ? "OnLeaveCompleted2" : "OnCombatLeaveCompleted", 0.25f);
    }

    /// <summary>
    /// Added only once, and only when both clips are present.
    /// </summary>
    private void SetupAnimations()
    {
        if (contents.animation == null && coinSelectContentsAni.Length > 1)
        {
            contents.AddComponent<Animation>();
            contents.animation.AddClip(coinSelectContentsAni[0], "enter");
            contents.animation.AddClip(coinSelectContentsAni[1], "leave");
        }
    }

    /// <summary>
    /// Rebuilds the list from the shop table on each call, including refreshes after purchases.
    /// </summary>
    private void EnterPage(int to)
    {
        page = to;

        List<int> data = CommonData.Instance.NormalShopTable.ShopData;

        //vip
        DataVip = expandData.ToArray();


        for (int i = 0; i < data.Count; i++)
        {
            all_data.Add(CommonData.Instance.NormalShopTable.GetNormalShopData(data[i]));

        }

        // List.Sort is not stable, so items that share a Type are not guaranteed to keep their
        // table order.
        all_data.Sort(delegate(NormalShop x, NormalShop y)
        {
            return x.Type.CompareTo(y.Type);
        });
        ALLData = all_data.ToArray();


        itemPanel.Data = ALLData;
        itemPanel.Page = to;
        // The scroll panel keeps its own reference to the array; the local copy and the working
        // list are dropped so the next call starts empty.
        AllData = null;
        all_data.Clear();
    }

    /// <summary>
    /// Destroy runs at the end of the frame; nulling the reference right away lets SetupUIWidgets
    /// rebuild on the next Show.
    /// </summary>
    private void FakeHiding()
    {
        UnityEngine.Object.Destroy(contents);
        CleanPart();
    }

    private void CleanPart()
    {
        contents = null;
    }

    /// <summary>
    /// Resets every per-show reference, so a later Show sees a null panel and creates a new one.
    /// </summary>
    private void CleanUp()
    {
        CleanPart();
        expandData = null;
        panel = null;
        tmp = null;
        AllData = null;
        all_data.Clear();
    }

    void OnDestroy()
    {
        coinSelectContentsAni = null;
        panel = null;
        contents = null;
        manager = null;
        tmp = null;
        expandData = null;
        AllData = null;
        all_data.Clear();
    }

    // Update is called once per frame
    void Update() { }
}
