/*
 * Shows a scrolling grid of store products, lets the player choose a payment method, buy a
 * product, and credits gold or cards once the server confirms the purchase. Show picks a payment
 * kind, either directly or through a SortButtonPage when several are configured. SetPayment then
 * either opens the Gateway order page or downloads products, whose callback builds the widgets
 * through SetupUIWidgets. A purchase runs from ToPayPage through AppStoreManager.PurchaseItem to
 * HandlePurchaseResult, which caches the order and asks the server to verify it; _OnIAPVerify or
 * _OnVerifyFeedback then credit the player, clear the caches, rebuild the grid and usually end in
 * OnConfirmBuyOK. The shared fields paymentKind, currentSelect, orderCacheKey and
 * callFromIapResume carry one purchase across these callbacks, and the global IsClickBtn flag,
 * cleared later by BtnClickCD, throttles repeated taps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Algorithms;
using Game;
using UnityEngine;

/// <summary>
/// A UIPageManager page. OnConfirmBuyOK fills m_goldCoin, m_type and m_prepaidEvent before
/// StoreGiftPageDisplay is pushed, so that page can read them through iStoreGiftPage.
/// </summary>
public class StoreCoinSelectPage : UIPageManager.UIPage, StoreGiftPageDisplay.iStoreGiftPage
{
    /// <summary>
    /// Cast to int and stored in nowPage: 0 shows the product grid and 1 shows the VIP privilege
    /// panel. changePage switches between them.
    /// </summary>
    private enum NowPage
    {
        store,
        vipPage
    }

    /// <summary>
    /// Store and Combat change message box placement, camera multi-touch handling and which leave
    /// callback runs. Num serves as the initial "not set" value of _m_type. The integer value of
    /// type also picks a column of optionsPos.
    /// </summary>
    public enum Type
    {
        Combat,
        Store,
        Num
    }

    /// <summary>
    /// SetupAnimations registers element 0 as the "enter" clip and element 1 as the "leave" clip,
    /// and only does so when the array holds at least two clips.
    /// </summary>
    [SerializeField] private AnimationClip[] coinSelectContentsAni;
    /// <summary>
    /// Written by OnConfirmBuyOK only when a prepaid event exists and its top threshold has not
    /// been reached.
    /// </summary>
    private int _m_goldCoin;
    /// <summary>
    /// Refreshed from ActivityData in OnConfirmBuyOK and OnGetTicket. A null value means no prepaid
    /// event is available.
    /// </summary>
    private PrepaidEvent _m_prepaidEvent;
    /// <summary>
    /// Holds the loader while the VIP level-up effect loads asynchronously. DisplayLVUpSFX clears
    /// it when the asset arrives.
    /// </summary>
    private ABAssetModel assetModel;

    private string lvUpSound
    {
        get { return MainUIGeneral.SoundQuest; }
    }

    private string lvUpLabelSound
    {
        get { return "Sound/UI/UI_success_3"; }
    }

    private string lvUpSFX
    {
        get { return "UILocal/SFX/VIP_up_in"; }
    }

    /// <summary>
    /// The level-up effect instance. OnLvUpSFXFinish destroys it lvUpStayTime seconds after it is
    /// spawned.
    /// </summary>
    private GameObject _vipUpSFX;

    public static string PageName_comefrom;

    public int m_goldCoin
    {
        get { return _m_goldCoin; }
    }

    public PrepaidEvent m_prepaidEvent
    {
        get { return _m_prepaidEvent; }
    }

    public override string Name
    {
        get { return "StoreCoinSelectPage"; }
    }

    /// <summary>
    /// A per-account PlayerPrefs integer whose key starts with the AccountID, and which reads 0
    /// when never written. The setter only writes while LoginPage.portalAccountId is nonzero; at
    /// other times the assignment is silently dropped.
    /// </summary>
    public static int BindBeforeBuyGold
    {
        get
        {
            return PlayerPrefs.GetInt(
                string.Format("{0}_BindBeforeBuyGold", GameApp.Instance.SelfData.AccountID), 0);
        }
        set
        {
            if (LoginPage.portalAccountId != 0)
            {
                PlayerPrefs.SetInt(
                    string.Format("{0}_BindBeforeBuyGold", GameApp.Instance.SelfData.AccountID), value);
            }
        }
    }

    private GameObject panel;
    private GameObject contents;
    private GameObject leftArrow;
    private GameObject rightArrow;
    private GameObject[] btnpos;
    private GameObject vipLevelBar;
    [SerializeField] private string titlePrefab = "UILocal/Prefabs/Top_Ani";
    [SerializeField] private string arrowPrefab = "UILocal/Prefabs/Ani_Arrow";
    [SerializeField] private string vipPrefab = "UILocal/Prefabs/VIPLevelBar";
    private GameObject currentClickObj;
    private TouchScrollPanel itemPanel;

    /// <summary>
    /// Invoke delays in seconds used by DisplayLVUpSFX: the level-up sound plays at 0.2 s and the
    /// label sound at 0.3 s. The effect is removed, and the ticket dialog delayed, at 2 s.
    /// </summary>
    private float lvUpSoundDelay = 0.2f;
    private float lvUpLabelSoundDelay = 0.3f;
    private float lvUpStayTime = 2f;

    /// <summary>
    /// Starts as Num and is copied from type in OnConfirmBuyOK just before the gift page is shown.
    /// </summary>
    Type _m_type = Type.Num;
    public Type m_type
    {
        get { return _m_type; }
        set { _m_type = value; }
    }
    /// <summary>
    /// Selects Store or Combat behaviour throughout the page. Its integer value (Combat 0, Store 1)
    /// indexes the second dimension of optionsPos.
    /// </summary>
    public Type type = Type.Store;
    /// <summary>
    /// Local position given to message boxes in Combat mode.
    /// </summary>
    Vector3 CombatMesBoxPos = new Vector3(0f, 0f, -250f);
    private GameObject StorePanel;
    private List<GameObject> itemPurchase;
    public int LastClick = 0;

    private UIPageManager manager;
    /// <summary>
    /// The page handed to Show, kept so the widgets can be built under its PagePanel when products
    /// arrive. It is nulled after the build, so a later product callback does not rebuild.
    /// </summary>
    private UIPageManager.UIPage tmp;
    private Vector2 itemUnit = new Vector2(210, 110);
    private float itemYShift = -135;
    /// <summary>
    /// The OrderDataCache key of the order being verified. An empty value means there is no cached
    /// order to remove or count down.
    /// </summary>
    private string orderCacheKey = string.Empty;

    /// <summary>
    /// Picker positions for the payment method list: the row is the option count minus one and the
    /// column is (int)type. Example: two options in Store mode give optionsPos[1,1] = (0,-80,-20).
    /// More than three options fall back to row 0.
    /// </summary>
    Vector3[,] optionsPos = {
        {new Vector3(0f, 0f, -250f), new Vector3(0f, 0f, -20f)},
        {new Vector3(0, -80f, -250f), new Vector3(0, -80f, -20f)},
        {new Vector3(0, -35f, -250f), new Vector3(0, -35f, -20f)}
    };
  /// <summary>
  /// Set in Show when a TopFrame clone exists in the scene. When it is non-null, OnLeaveCompleted2
  /// returns to the main page instead of popping one page.
  /// </summary>
  private    TopFrame topframe=null;
  
  private VIPPage vippage=null;
  /// <summary>
  /// beforeVIP is captured in ToPayPage and afterVIP after verification. OnConfirmBuyOK plays the
  /// level-up effect when afterVIP is the larger.
  /// </summary>
  private int beforeVIP = 0;
  private int afterVIP = 0;
  private int page = 0;

    /// <summary>
    /// Backing field of ProductList. Assigning it directly, as SetupGateway and CleanUp do, skips
    /// the filtering and ordering done by the setter.
    /// </summary>
    private List<AppStore.Product> productList;
    /// <summary>
    /// The product chosen in ToPayPage. It is cleared after every verification result and after a
    /// purchase error.
    /// </summary>
    private AppStore.Product currentSelect;
    /// <summary>
    /// Holds a NowPage value as int and decides what changePage does and which empty-list message
    /// appears.
    /// </summary>
    private int nowPage;

    public List<AppStore.Product> ProductList
    {
        get { return productList; }
        // Drops hidden products, sorts the rest with the key -Num, then rebuilds the list in
        // groups: qualifying gift bags, all payable products, qualifying growth funds, then
        // everything else. Each group keeps the sorted order. Example: sorted [A gift bag, B
        // payable, C fund, D plain] with a gift bag quest in progress and an available IAPGiftBag
        // activity, but no available GrowthFund activity, gives [A, B, D]. Passing null makes the
        // LINQ Where call throw.
        set
        {
            // 過濾掉後台設為隱藏的
            productList =
                value.Where(x => !x.IsHide).ToList();

            // 給個初始值用來預設排序
            SortList.Sort(productList, (x) => -x.Num);

            // 過濾出may card組成的list
            var payAbleProductItems =
                productList.Where(x => x.IsPayable && x.IsHide == false)
                    .ToList();

            // 過濾掉may card並且含有免費card的list
            var payAbleAndRewardProductItems =
                productList.Where(x => x.IsPayable && x.IsHide == false && x.IsReward)
                    .ToList();

            // 過濾掉成長基金的產品
            var growthFund =
                productList.Where(x => x.IsFund && x.IsHide == false)
                    .ToList();

            // 過濾掉新手驗收禮包的產品
            var giftBag =
                productList.Where(x => x.IsGiftBag && x.IsHide == false)
                    .ToList();

            // 製造一個借金
            List<AppStore.Product> tempProductList =
                new List<AppStore.Product>(productList);

            // tempProductList starts as a copy of the sorted list, and every grouped product is
            // removed from it, so only ungrouped products remain for the final AddRange.
            // tempOrderProductList collects the groups in display order.
            List<AppStore.Product> tempOrderProductList =
                new List<AppStore.Product>();

            // 先判斷活動時段QuestEntry有無
            List<Quest.QuestEntry> tempIAPGiftBagQuest =
                CommonData.Instance.QuestTable.allIAPGiftBagQuest;

            // 取得目前有效的IAPGiftBag類活動
            List<Activity> tempCurrentIAPGiftBagList = new List<Activity>();

            // Both activity scans look only at availability and type; their counts decide below
            // whether gift bags and growth funds may be shown at all.
            foreach (var keyVal in GameApp.Instance.ActivityData.Activities)
            {
                if (keyVal.Value.Type == ActivityType.IAPGiftBag &&
                    keyVal.Value.IsAvailable)
                {
                    tempCurrentIAPGiftBagList.Add(keyVal.Value);
                }
            }

            // 取得目前有效的GrowthFund類活動
            List<Activity> tempCurrentGrowthFundList = new List<Activity>();

            foreach (var keyVal in GameApp.Instance.ActivityData.Activities)
            {
                if (keyVal.Value.Type == ActivityType.GrowthFund &&
                    keyVal.Value.IsAvailable)
                {
                    tempCurrentGrowthFundList.Add(keyVal.Value);
                }
            }

            // step 1
            // 排序借金中的giftBag排在列表最前面
            if (giftBag.Count > 0)
            {
                // Every gift bag is removed from the remainder first, so a gift bag that fails the
                // checks below is not shown at all rather than falling to the end.
                for (int i = 0; i < giftBag.Count; i++)
                {
                    tempProductList.Remove(giftBag[i]);

                    // The account flag "IAPGiftBagOff" hides every gift bag.
                    if (GameApp.Instance.SelfData.Flags.Contains("IAPGiftBagOff")) continue;

                    if (tempIAPGiftBagQuest.Count > 0)
                    {
                        // A gift bag is added once some IAP gift bag quest is in Progress and at
                        // least one IAPGiftBag activity is available. The break stops it from
                        // being added again for further matching quests.
                        foreach (Quest.QuestEntry entry in tempIAPGiftBagQuest)
                        {
                            if (entry.status == Quest.Status.Progress)
                            {
                                if (tempCurrentIAPGiftBagList.Count > 0)
                                {
                                    tempOrderProductList.Add(giftBag[i]);
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            // Payable products are moved in their sorted order with no further condition.
            if (payAbleProductItems.Count > 0)
            {
                for (int i = 0; i < payAbleProductItems.Count; i++)
                {
                    tempProductList.Remove(payAbleProductItems[i]);
                    tempOrderProductList.Add(payAbleProductItems[i]);
                }
            }

            // Growth funds are taken out of the remainder unconditionally and re-added by the loop
            // below only when allowed.
            if (growthFund.Count > 0)
            {
                for (int i = 0; i < growthFund.Count; i++)
                {
                    tempProductList.Remove(growthFund[i]);
                }
            }


            // A growth fund product is re-added only while payable.IsFund() returns 0 and some
            // GrowthFund activity is available. Otherwise it disappears from the list.
            for (int i = 0; i < growthFund.Count; i++)
            {
                if (PlayerData.Instance.payable.IsFund() == 0)
                {
                    if (tempCurrentGrowthFundList.Count > 0)
                    {
                        tempOrderProductList.Add(growthFund[i]);
                    }
                }
            }


            // The ungrouped products go last, keeping their sorted order.
            tempOrderProductList.AddRange(tempProductList);
            productList = tempOrderProductList;
        }
    }

    private void GetQuestStatus()
    {
    }

    void Update()
    {
    }

    // MARK: - UIPage overrided functions
    public override void Show(UIPageManager.UIPage p)
    {
        // Turns on the shared top bar's goods widgets when a Main instance exists.
        if (Main.Instance != null)
        {
            Main.Instance.topFrame.goodsBar.gameObject.SetActive(true);
            Main.Instance.topFrame.goodsBuy.SetActive(true);
            Main.Instance.topFrame.PushTopObj();
        }
        // topframe is taken from Main.Instance.topFrame only when an object named
        // "TopFrame(Clone)" is found. That name lookup is what later lets OnLeaveCompleted2 return
        // to the main page.
        if (GameObject.Find("TopFrame(Clone)") != null)
        {
          topframe=Main.Instance.topFrame;         
        }
        if (GameObject.Find("VIPPage(Clone)") != null)
        {
          vippage = GameObject.Find("VIPPage(Clone)").GetComponent<VIPPage>();
        }
        // When a FightingContinue HUD exists, the back and leave paths hand control to it instead
        // of the page stack.
        if (GameObject.Find("FightingContinue(Clone)") != null)
        {
            useFightContinue = true;
            fc = GameObject.Find("FightingContinue(Clone)").GetComponent<FightingContinue>();
        }
        // Creates the page panel under the caller's PagePanel. SetupUIWidgets repeats the same
        // check, so whichever runs first creates it.
        if (!panel)
        {
            panel = NGUITools.AddChild(p.PagePanel.gameObject);
            panel.name = "StoreCoinSelectPagePanel";
            panel.AddComponent<UIPanel>();
        }
        // When a day rollover is pending outside training, DayPassPage is pushed on top of this
        // page.
        if (DayPassPage.DayPast && !CourseManager.IsTraining)
        {
            manager.PushPage("DayPassPage");
        }

        tmp = p;

        // With more than one payment kind, a picker is shown; choosing an entry calls SetPayment
        // and closes the picker, and Escape is bound to it. With one kind, SetPayment(0) runs
        // directly. With none, SetPayment(0) only logs the out-of-range index, and no widgets are
        // built.
        if (AppStoreManager.Instance.PaymentSet.Count > 1)
        {
            var options = CommonData.Instance.PaymentToString(AppStoreManager.Instance.PaymentSet);
            var title = CommonData.Instance.TranslatedString(5000670);
            // Example: three options in Combat mode give optionsPos[2,0] = (0,-35,-250).
            var pos = options.Count <= optionsPos.GetLength(0) ? optionsPos[options.Count - 1, (int) type] : optionsPos[0, (int) type];
            optionsPage =  SortButtonPage.Show(PagePanel.gameObject, pos, title,
                1, 1, options, -1,
                (int index) =>
                {
                    SetPayment(index);
                    optionsPage.LeaveFunction(null);
                }
            );
            optionsPage.AddKeyBind(KeyCode.Escape);
        }
        else
        {
            SetPayment(0);
        }
    }

    /// <summary>
    /// Resends verification for one order left in OrderDataCache, such as one paid for but not
    /// confirmed earlier. It is started from _OnGetProductList after products load successfully.
    /// </summary>
    private IEnumerator _CheckUncompleteOrder()
    {
        // Yielding a non-null value waits one frame, so the retry starts after the widgets from
        // the current frame are set up.
        yield return true;

        var infos = OrderDataCache.GetOrders();
        if (infos.Count == 0)
        {
            yield break;
        }
        // The loop keeps only the last key/value pair in the enumeration order of GetOrders, so
        // each call retries a single order.
        var lastkey = String.Empty; // 選最新一個
        var lastval = String.Empty;
        foreach (var _tmp in infos)
        {
            lastkey = _tmp.Key;
            lastval = _tmp.Value.ToString();
        }
        if (!String.IsNullOrEmpty(lastval))
        {
            // Setting callFromIapResume makes the verify callbacks skip their result dialog and
            // the OnConfirmBuyOK/OnConfirmFail follow-up.
            orderCacheKey = lastkey;
            callFromIapResume = true;
            // Cached values are Base64 of UTF-8 JSON, as written by HandlePurchaseResult. This
            // reverses that encoding and flattens the JSON into a string map.
            var jsstr = Encoding.UTF8.GetString(Convert.FromBase64String(lastval));
            var mapParams = ConvertDictionary(jsstr);
            Debug.Log("_CheckUncompleteOrder: call VerifyIAP");
            // The platform decides the channel: Google Play and iOS use VerifyIAP, other platforms
            // use VerifyFeedback. Each registers its callback before sending.
            if (GameApp.Instance.Platform == PlatformKind.GooglePlay || GameApp.Instance.Platform == PlatformKind.iOS)
            {
                GameApp.Instance.MsgHandler.Listener.OnIAPVerify = _OnIAPVerify;
                GameApp.Instance.MsgHandler.VerifyIAP(mapParams);
            }
            else
            {
                GameApp.Instance.MsgHandler.Listener.OnVerifyFeedback = _OnVerifyFeedback;
                GameApp.Instance.MsgHandler.VerifyFeedback(mapParams);
            }
        }
    }

    /// <summary>
    /// Converts a JSON object from MiniJSON into string values through ToString. Example:
    /// {"id":3,"ok":true} gives "3" and "True". JSON that is not an object makes the cast yield
    /// null, and the foreach then throws.
    /// </summary>
    private Dictionary<string, string> ConvertDictionary(string jsstr)
    {
        var mapParams = new Dictionary<string, string>();
        var tmpParams = MiniJSON.Json.Deserialize(jsstr) as Dictionary<string, System.Object>;
        foreach (var _data in tmpParams)
        {
            mapParams[_data.Key] = _data.Value.ToString();
        }
        return mapParams;
    }

    /// <summary>
    /// In Combat mode this restores the multi-touch that SetupUIWidgets turned off on every
    /// UICamera. It then destroys the whole panel at once and drops the references held by the
    /// page.
    /// </summary>
    public override void Hide()
    {
        if (type == Type.Combat)
        {
            for (int i = 0; i < Camera.allCameras.Length; i++)
            {
                if (Camera.allCameras[i].gameObject.transform.GetComponent<UICamera>() != null)
                {
                    Camera.allCameras[i].gameObject.transform.GetComponent<UICamera>().allowMultiTouch = true;
                }
            }
        }
        DestroyImmediate(panel);
        CleanUp();
    }

    /// <summary>
    /// Requires panel to exist; Show or SetupUIWidgets creates it, and Hide destroys it.
    /// </summary>
    public override UIPanel PagePanel
    {
        get { return panel.GetComponent<UIPanel>();}
    }

    /// <summary>
    /// The manager is used for every push and pop of pages in this class.
    /// </summary>
    public override void Initialize(UIPageManager manager)
    {
        this.manager = manager;
    }

    // MARK: - UI process
    private Game.PaymentKind paymentKind;
    SortButtonPage optionsPage;
    /// <summary>
    /// An index outside PaymentSet is only logged. For Gateway, the widgets are built at once and
    /// the external order page opens. Other kinds register _OnGetProductList and start a product
    /// download; the widgets are built in that callback.
    /// </summary>
    private void SetPayment(int index)
    {
        if (0 <= index && index < AppStoreManager.Instance.PaymentSet.Count)
        {
            paymentKind = AppStoreManager.Instance.PaymentSet[index];
            AppStoreManager.Instance.SetPaymentMethod(paymentKind);
            if (paymentKind == Game.PaymentKind.Gateway)
            {
                SetupGateway();
            }
            else
            {                                                
                AppStoreManager.Instance.QueryCallback = new AppStoreCallBack.QueryHanlder(_OnGetProductList);
                AppStoreManager.Instance.DownloadProducts();
            }
            Debug.Log("StorePage::SetPayment : Payment is "+paymentKind.ToString());
        }
        else
        {
            Debug.Log(string.Format("StorePage::SetPayment : Index({0}) out of range!!", index));
        }
    }
    
    /// <summary>
    /// Handles the product download for the chosen payment method. It installs the list, builds the
    /// widgets the first time after Show, and reports an error or an empty list.
    /// </summary>
    private void _OnGetProductList(string error)
    {
        // The payment method is set again before the store manager's product list is read.
        AppStoreManager.Instance.SetPaymentMethod(paymentKind);

        // On error an empty list is installed, so the widgets are still built with no product
        // slots.
        ProductList = string.IsNullOrEmpty(error) 
            ? AppStoreManager.Instance.ProductList 
            : new List<AppStore.Product>();
      
        // tmp is non-null only for the first callback after Show, so the widgets are built once.
        if (tmp != null)
        {
            Debug.LogWarning("UStoreCoinSelectPage._OnGetProductList succeed " + gameObject.name);
            SetupUIWidgets(tmp.PagePanel.gameObject);
            tmp = null;
        }

        // On error, an error string that parses as an integer is shown as that text ID, and any
        // other string is shown as is. OK leaves the page. On success, the empty-list message may
        // appear, and the check for an unfinished cached order starts.
        if (!string.IsNullOrEmpty(error))
        {
            var msg = error;
            var id = 5000617;
            if (int.TryParse(error, out id))
            {
                msg = CommonData.Instance.TranslatedString(id);
            }
            var mbox = UIMessageBox.Show(
                PagePanel,
                CommonData.Instance.TranslatedString(5000031),
                msg,
                CommonData.Instance.TranslatedString(5000014),
                () =>
                    {
                        PlayAndLeave();
                    });
            // Combat-mode boxes are moved to CombatMesBoxPos so they sit in front of the battle
            // UI.
            if (type == Type.Combat)
            {
                mbox.transform.localPosition = CombatMesBoxPos;
            }
        }
        else
        {
            // 商品列表為空且為第一頁，才秀此訊息框
            if (ProductList.Count == 0 && nowPage == 0)
            {
                ShowEmptyProductListMessage();
            }

            // 活動道具庫存不夠，但帳單已付藥補發道具
            StartCoroutine(_CheckUncompleteOrder());
        }
    }

    /// <summary>
    /// On the VIP panel (nowPage 1), the box closes with a no-op and returns before any Combat
    /// positioning. Otherwise OK runs OnLeaveCompleted2.
    /// </summary>
    private void ShowEmptyProductListMessage()
    {
        UIMessageBoxInfo mbInfo = new UIMessageBoxInfo();
        mbInfo.title = CommonData.Instance.TranslatedString(5000031);
        mbInfo.infomation = CommonData.Instance.TranslatedString(5000618);
        mbInfo.okString = CommonData.Instance.TranslatedString(5000014);
        UIMessageBox messageBox = null;
        if (nowPage == 1)
        {
            messageBox = UIMessageBox.Show(mbInfo, this.PagePanel, delegate () {; });
            return;
        }
        else
        {
            messageBox = UIMessageBox.Show(mbInfo, this.PagePanel, OnLeaveCompleted2);
        }

        if (type == Type.Combat)
        {
            messageBox.transform.localPosition = CombatMesBoxPos;
        }
    }

    // MARK: - UI Events
    private void NoCoinList(int infoID)
    {
        // After the OK sound and the leave animation, the leave callback is invoked by method name
        // 0.25 s later, so those method names must stay unchanged.
        UIMessageBox.Show(PagePanel, 5000031, infoID,
            5000014,
            () =>
            {

                GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
                PlayAnimation("leave");
                Invoke((type == Type.Store ? "OnLeaveCompleted2" : "OnCombatLeaveCompleted"), 0.25f);
            });
    }

    /// <summary>
    /// Records the tapped purchase button; ToPayPage reads the StoreCoinSelectItem on its parent.
    /// While IsClickBtn is true the tap is ignored.
    /// </summary>
    public void OnBtnClicked()
    {

        currentClickObj = UIButton.current.gameObject;

        if (GameApp.Instance.SelfData.IsClickBtn == false)
        {
            ToPayPage();
        }
    }

    /// <summary>
    /// Starts buying the product behind the last clicked button. Payable products get an expiry
    /// check or a confirmation dialog first; all others are bought at once. The result goes to
    /// HandlePurchaseResult.
    /// </summary>
    public void ToPayPage()
    {
        // The click is taken and cleared, so a later call cannot reuse a stale button. A null
        // currentClickObj throws on the parent lookup below.
        var _currentObjTmp = currentClickObj;
        currentClickObj = null;

        // Outside Combat, this sets the tap throttle and starts its cooldown. A pending day
        // rollover redirects to DayPassPage and cancels the purchase.
        if (this.type != Type.Combat)
        {

            GameApp.Instance.SelfData.IsClickBtn = true;
            BtnClickCD();
            
            if (DayPassPage.DayPast && !CourseManager.IsTraining)
            {
                manager.PushPage("DayPassPage");
                return;
            }
        }
        // The VIP level before paying, compared later with afterVIP.
        beforeVIP = GameApp.Instance.SelfData.vipLevel;
        currentSelect = _currentObjTmp.transform.parent.GetComponent<StoreCoinSelectItem>().ProductInfo;

        // Payable products without a reward check LeftDays(1), and payable products with a reward
        // check LeftDays(3). A nonzero result only shows the remaining days and buys nothing; zero
        // shows a confirmation dialog whose confirm button starts the purchase.
        Debug.Log(string.Format("Select Product {0}.!!!!", currentSelect.ID));
          //标准月卡
        if (currentSelect.IsPayable && currentSelect.IsReward == false)
        {
		             //月卡未过期
            if (PlayerData.Instance.payable.LeftDays(1) != 0)
            {
                // The remaining-day count fills the format text; the box has no follow-up action.
                var mbInfo = new UIMessageBoxInfo();
                mbInfo.title = CommonData.Instance.TranslatedString(5000031);
                mbInfo.infomation = string.Format(MainUIGeneral.FormatString(8000033), PlayerData.Instance.payable.LeftDays(1).ToString());
                mbInfo.okString = CommonData.Instance.TranslatedString(5000014);

                UIMessageBox.Show(mbInfo, PagePanel, (System.Action) null);
            }
            else
            {
                // Confirm registers HandlePurchaseResult and buys currentSelect; the second button
                // does nothing.
                UIMessageBox.Show(
                 PagePanel,
                CommonData.Instance.TranslatedString(5000031),
                string.Format(
                    MainUIGeneral.FormatString(5000626), currentSelect.DailyPayoff),
                CommonData.Instance.TranslatedString(8000001),
                () =>
                {
                    AppStoreManager.Instance.SetPaymentMethod(paymentKind);
                    AppStoreManager.Instance.PurchaseCallback = this.HandlePurchaseResult;
                    AppStoreManager.Instance.PurchaseItem(currentSelect.ID);
                },
                CommonData.Instance.TranslatedString(5000661),
                () => {  }
                 );
            }
         
        
        }
        // 先不按标准处理每天送道具
        else if (currentSelect.IsPayable && currentSelect.IsReward )
           {
                //月卡未到期+会送道具的月卡
               if (PlayerData.Instance.payable.LeftDays(3) != 0) 
               {
                    // Same remaining-days message as the plain case, driven by LeftDays(3).
                    var mbInfo = new UIMessageBoxInfo();
                    mbInfo.title = CommonData.Instance.TranslatedString(5000031);
                    mbInfo.infomation = string.Format(MainUIGeneral.FormatString(8000033), PlayerData.Instance.payable.LeftDays(3).ToString());
                    mbInfo.okString = CommonData.Instance.TranslatedString(5000014);
                    UIMessageBox.Show(mbInfo, PagePanel, (System.Action) null);
                } 
               else
               {

                // Reward must hold "id" and "num". For a missing key, TryGetValue sets the out
                // value to null, so ToString throws despite the initial 0.
                object idstring=0;
                currentSelect.Reward.TryGetValue("id", out idstring);
                int rewordid = int.Parse(idstring.ToString());
                object numstring = 0;
                currentSelect.Reward.TryGetValue("num", out numstring);
                int rewordnum = int.Parse(numstring.ToString());
                Card cardtmp = MainUIGeneral.GenerateDefaultCard(rewordid);
                // Example: DailyPayoff 100, PayableDays 30 and reward num 5 give 100 × 30 + 5 =
                // 3005, shown in the dialog alongside the card name.
                int totalDays=currentSelect.DailyPayoff*currentSelect.PayableDays+rewordnum;

                UIMessageBox.Show(
                 PagePanel,
                CommonData.Instance.TranslatedString(5000031),
                string.Format(
                    MainUIGeneral.FormatString(5010023), 
                    rewordnum,
                    cardtmp.Info.Name,
                    currentSelect.DailyPayoff,
                    totalDays,
                    cardtmp.Info.Name),
                CommonData.Instance.TranslatedString(8000001),
                () =>
                {
                    AppStoreManager.Instance.SetPaymentMethod(paymentKind);
                    AppStoreManager.Instance.PurchaseCallback = this.HandlePurchaseResult;
                    AppStoreManager.Instance.PurchaseItem(currentSelect.ID);
                },
                CommonData.Instance.TranslatedString(5000661),
                () => {  }
                 );
              }
           }



        else
        {
            // Products that are not payable skip confirmation and are bought immediately.
            AppStoreManager.Instance.SetPaymentMethod(paymentKind);
            AppStoreManager.Instance.PurchaseCallback = this.HandlePurchaseResult;
            AppStoreManager.Instance.PurchaseItem(currentSelect.ID);
        }
    }

    /// <summary>
    /// Shown on StorePanel rather than PagePanel.
    /// </summary>
    private void OnBtnInfo()
    {
        Debug.Log("Info");
        var mbInfo = new UIMessageBoxInfo();
        mbInfo.title = CommonData.Instance.TranslatedString(5000031);
        mbInfo.infomation = MainUIGeneral.FormatString(5000391);
        mbInfo.okString = CommonData.Instance.TranslatedString(5000014);
        UIMessageBox.Show(mbInfo, StorePanel, (System.Action) null);
    }

    private void GetBulletin()
    {
    }

    /// <summary>
    /// Same as changePage, but ignored while IsClickBtn is set, and it starts the cooldown.
    /// </summary>
    public void changePage_withBtnCD()
    {
        if (GameApp.Instance.SelfData.IsClickBtn == false)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            BtnClickCD();
            changePage();
        }
    }

    /// <summary>
    /// Toggles between the product grid and the VIP privilege panel and swaps the bottom button
    /// label to match.
    /// </summary>
    public void changePage()
    {
        if (nowPage == 0)
        {
            nowPage = (int) NowPage.vipPage;

            ScrollPanel.SetActive(false);
            VIPprivilege.SetActive(true);

            //bottom
            vipPower.GetComponent<VIPpower>().Label.GetComponent<UILabel>().text =
                CommonData.Instance.TranslatedString(5000681);

        }
        else if (nowPage == 1)
        {
            // With no products, the page stays on the VIP panel and shows the empty-list message
            // instead.
            if (ProductList.Count == 0)
            {
                ShowEmptyProductListMessage();
                return;
            }
            nowPage = (int) NowPage.store;

            ScrollPanel.SetActive(true);
            VIPprivilege.SetActive(false);

            //bottom
            vipPower.GetComponent<VIPpower>().Label.GetComponent<UILabel>().text =
                CommonData.Instance.TranslatedString(5010013);
        }
    }


    /// <summary>
    /// True while a cached order from _CheckUncompleteOrder is being verified. It hides result
    /// dialogs and is reset at the end of each verify callback, on success paths and on purchase
    /// errors.
    /// </summary>
    private bool callFromIapResume = false;

    /// <summary>
    /// The listener slot is assigned, not added to, so it replaces any earlier OnIAPVerify handler
    /// before the request goes out.
    /// </summary>
    private void VerifyIAP(Dictionary<string, string> mapParam)
    {
        GameApp.Instance.MsgHandler.Listener.OnIAPVerify = _OnIAPVerify;
        GameApp.Instance.MsgHandler.VerifyIAP(mapParam);
    }

    /// <summary>
    /// Same pattern as VerifyIAP for the feedback channel; it replaces the OnVerifyFeedback
    /// handler.
    /// </summary>
    private void VerifyIAPwithFeedback(Dictionary<string, string> mapParam)
    {
        GameApp.Instance.MsgHandler.Listener.OnVerifyFeedback = _OnVerifyFeedback;
        GameApp.Instance.MsgHandler.VerifyFeedback(mapParam);
    }

    /// <summary>
    /// Receives the store purchase result. On success it caches the order and sends it for server
    /// verification. On failure it shows the error and resets the selection.
    /// </summary>
    private void HandlePurchaseResult(Dictionary<string, string> mapParam, string error)
    {
        Debug.Log(string.Format("HandlePurchaseResult error : {0}", error));
        if (string.IsNullOrEmpty(error))
        {
            // UC, QuickSDK and TWIAP orders go through VerifyFeedback. They are stored both in
            // PlayerPrefs, for the Wait-retry path, and in OrderDataCache, for resuming on a later
            // visit.
            if (paymentKind == Game.PaymentKind.UC
                || paymentKind == Game.PaymentKind.QuickSDK
                || paymentKind == Game.PaymentKind.TWIAP
                )
            {
                var jsstr = MiniJSON.Json.Serialize(mapParam);
                PlayerPrefs.SetString("TempOrder", jsstr);
                // Sets the retry budget for Wait results: ReconnetVerifyFeedback subtracts one per
                // retry and stops at zero, so at most 15 retries.
                PlayerPrefs.SetInt("TempOrderConnect", 15);
                Debug.Log(string.Format("TempOrder : {0}", jsstr));

                // The dashless GUID is 32 hex characters and serves as a fresh cache key per
                // purchase.
                orderCacheKey = Guid.NewGuid().ToString().Replace("-", string.Empty);
                // Stored as Base64 of the UTF-8 JSON, which _CheckUncompleteOrder decodes.
                OrderDataCache.AddOrder(orderCacheKey, Convert.ToBase64String(Encoding.UTF8.GetBytes(jsstr)));
                OrderDataCache.ResetCount();

                // Only debug builds with a positive DelayTime postpone verification; all other
                // builds verify immediately.
                if (OrderDataCache.DelayTime > 0 && Debug.isDebugBuild)
                {
                    CDaemon.DelayCall(OrderDataCache.DelayTime, () =>
                    {
                        VerifyIAPwithFeedback(mapParam);
                    });
                }
                else
                {
                    VerifyIAPwithFeedback(mapParam);
                }
            }
            else
            {
                // For other payment kinds, only iOS and Google Play cache the order. On other
                // platforms orderCacheKey keeps its previous value.
                if (GameApp.Instance.Platform == PlatformKind.iOS || GameApp.Instance.Platform == PlatformKind.GooglePlay)
                {
                    orderCacheKey = Guid.NewGuid().ToString().Replace("-", string.Empty);
                    var jsstr = MiniJSON.Json.Serialize(mapParam);
                    OrderDataCache.AddOrder(orderCacheKey, Convert.ToBase64String(Encoding.UTF8.GetBytes(jsstr)));
                    OrderDataCache.ResetCount();
                }

                if (OrderDataCache.DelayTime > 0 && Debug.isDebugBuild)
                {
                    CDaemon.DelayCall(OrderDataCache.DelayTime, () =>
                    {
                        VerifyIAP(mapParam);
                    });
                }
                else
                {
                    VerifyIAP(mapParam);
                }
            }
        }
        else
        {
            // A numeric error string is shown as that text ID, otherwise the raw text. OK runs
            // OnConfirmFail(false), which refreshes user info without leaving.
            var msg = error;
            var id = 5000615;
            if (int.TryParse(error, out id))
            {
                msg = CommonData.Instance.TranslatedString(id);
            }
            var mbox = UIMessageBox.Show(PagePanel,
                CommonData.Instance.TranslatedString(5000031),
                msg,
                CommonData.Instance.TranslatedString(5000014),
                () =>
                {
                    OnConfirmFail(false);
                });
            currentSelect = null;
            if (type == Type.Combat)
            {
                mbox.transform.localPosition = CombatMesBoxPos;
            }

            callFromIapResume = false; // end
        }
    }

    /// <summary>
    /// Handles a VerifyIAP reply. It credits gold or a card, clears or counts down the cached
    /// order, refreshes the VIP bar and the grid, and shows the result unless an order is being
    /// resumed.
    /// </summary>
    private void _OnIAPVerify(WebMsg msg)
    {
        // Informs the store manager that verification is finished, for the current payment method,
        // before the result is handled.
        AppStoreManager.Instance.SetPaymentMethod(paymentKind);
        AppStoreManager.Instance.OnPurchaseVerifyFinish();

        VerifyIAPMsg iapMsg = msg as VerifyIAPMsg;
        Debug.Log(string.Format("IAPVerify Result:{0}, ProductID:{1}, Number:{2}",
                iapMsg.m_Success.ToString(), iapMsg.m_ProductID, iapMsg.m_Number));

        var mbInfo = new UIMessageBoxInfo();
        if (iapMsg.m_Success)
        {
            // goodItem is only needed for card rewards. There the product must still be in
            // ProductList and carry "id" and "num" in Reward, or the lines below throw.
            var goodItem = ProductList.Find(p => p.ID == iapMsg.m_ProductID);

            if (!String.IsNullOrEmpty(orderCacheKey))
            {
                OrderDataCache.RemoveOrder(orderCacheKey);
                callFromIapResume = false;
            }

            // Without an item, m_Number gold is added to the local balance and shown in the header
            // label.
            if (iapMsg.m_Item == null)
            {
                GameApp.Instance.SelfData.GoldCoin += iapMsg.m_Number;
                Gold.text = GameApp.Instance.SelfData.GoldCoin.ToString();
                mbInfo.infomation = string.Format(MainUIGeneral.FormatString(5000614), iapMsg.m_Number);
            }
            else
            {
                GameApp.Instance.SelfData.AddCard(iapMsg.m_Item);
                object valObj;
                goodItem.Reward.TryGetValue("id", out valObj);
                var reward_id = int.Parse(valObj.ToString());
                goodItem.Reward.TryGetValue("num", out valObj);
                var reward_num = int.Parse(valObj.ToString());
                var card = MainUIGeneral.GenerateDefaultCard(reward_id);
                mbInfo.infomation = string.Format(MainUIGeneral.FormatString(5010024), reward_num, card.Info.Name);
            }

            // 支付成功，更新新的收信箱狀態
            if (type != Type.Combat)
            {
                // Outside Combat, the inbox is fetched so mail flags reflect any reward mail.
                GameApp.Instance.MsgHandler.GetPersonalInbox(_GetPersonalInbox);
            }

            // Re-running the setter re-applies the grouping, for example hiding a growth fund once
            // IsFund() stops returning 0.
            ProductList = AppStoreManager.Instance.ProductList;
        }
        else
        {
            // On failure, the cached order is handled by error code. Unknown counts down and
            // removes the order only when MinusCountAndTestZero returns true. Already and Fail
            // remove it at once. Other codes leave it cached for a later retry.
            mbInfo.infomation = CommonData.Instance.TranslatedString(5000615);

            if (iapMsg.ErrorCode == ErrorCode.Unknown)
            {
                Debug.Log("_OnIAPResume err: unknown");

                if (!String.IsNullOrEmpty(orderCacheKey))
                {
                    if (OrderDataCache.MinusCountAndTestZero())
                    {
                        OrderDataCache.RemoveOrder(orderCacheKey);
                        OrderDataCache.ResetCount();
                    }
                }
            }
            else if (iapMsg.ErrorCode == ErrorCode.Already)
            {
                Debug.Log("_OnIAPResume err: already");

                OrderDataCache.RemoveOrder(orderCacheKey);
                OrderDataCache.ResetCount();
            }
            else if (iapMsg.ErrorCode == ErrorCode.Fail)
            {
                Debug.Log("_OnIAPResume err: fail");

                OrderDataCache.RemoveOrder(orderCacheKey);
                OrderDataCache.ResetCount();
            }
        }
        currentSelect = null;

        mbInfo.title = CommonData.Instance.TranslatedString(5000031);
        mbInfo.okString = CommonData.Instance.TranslatedString(5000014);

        // Bottom buttons are disabled in Store mode; enableBottomButton turns them back on 0.24 s
        // after OnConfirmBuyOK.
        if (type == Type.Store && Main.Instance)
        {
            Main.Instance.DisabelBottomButton(true);
        }

        // For resumed orders no dialog appears, so neither OnConfirmBuyOK nor OnConfirmFail runs.
        if (!callFromIapResume)
        {
            var mbox = UIMessageBox.Show(mbInfo, PagePanel, () =>
            {
                if (iapMsg.m_Success)
                {
                    OnConfirmBuyOK(false, iapMsg.m_BasicNum);
                }
                else
                {
                    OnConfirmFail(false);
                }
            });
            if (type == Type.Combat)
            {
                mbox.transform.localPosition = CombatMesBoxPos;
            }
        }

        // vipBar must exist here, since this path has no null check.
        vipBar.GetComponent<VIPLevelBar>()
            .Initialize(GameApp.Instance.SelfData.vipLevel, GameApp.Instance.SelfData.vipExp);

        // afterVIP is taken after the server result, so OnConfirmBuyOK can detect a level-up.
        afterVIP = GameApp.Instance.SelfData.vipLevel;
        Refresh_Items();
        callFromIapResume = false;
    }

    /// <summary>
    /// Starts the asynchronous load of the level-up effect; DisplayLVUpSFX runs when the asset
    /// arrives.
    /// </summary>
    public void StartLVUpSFXLoading()
    {
        assetModel = new ABAssetModel();
        assetModel.GetAsset(lvUpSFX, DisplayLVUpSFX);
    }

    private void DisplayLVUpSFX(UnityEngine.Object asset)
    {
        assetModel = null;
        var sfx = asset as GameObject;
        // The effect is parented to contents and pushed to z -680, so it draws in front of the
        // grid.
        var go = NGUITools.AddChild(contents, sfx);
        var pos = go.transform.localPosition;
        pos.z = -680f;
        go.transform.localPosition = pos;
        _vipUpSFX = go;
        // These Invoke calls are by method name, so the timed methods must keep their names.
        Invoke("PlayLVUpSound", lvUpSoundDelay);
        Invoke("PlayLVUpLabelSound", lvUpLabelSoundDelay);
        Invoke("OnLvUpSFXFinish", lvUpStayTime);
        StartCoroutine(OnGetTicket(lvUpStayTime));
    }



    /// <summary>
    /// Adds the VIP table's ticket amount for the current level at once. After the delay it shows a
    /// message only for a positive amount. It then either toggles the page when there is no prepaid
    /// event, or flags topFrame.toVipPowerPage.
    /// </summary>
    IEnumerator OnGetTicket(float delay)
    {

        // VipTable is indexed by the player's current VIP level, which must be a valid index.
        int CurrentTicket = CommonData.Instance.VipTable[PlayerData.Instance.vipLevel].ticket;


        PlayerData.Instance.ticket += CurrentTicket;
        if (CurrentTicket > 0)
        {
            yield return new WaitForSeconds(delay);
            string msg = string.Format(MainUIGeneral.FormatString(8000030), CurrentTicket);
            UIMessageBox.Show(PagePanel, CommonData.Text(5000031), msg, CommonData.Text(5000014),
                                () => { });
        }

       
        // When no prepaid event exists, changePage toggles the view. Otherwise the flag makes
        // SetupItems open the VIP panel on its next build.
        _m_prepaidEvent = GameApp.Instance.ActivityData.GetAvailablePrepaidEvent();
        if (_m_prepaidEvent == null)
        {
            changePage();
        }
        else
        {
            Main.Instance.topFrame.toVipPowerPage = true;
        }
        //forNormalBanner
        CDaemon<SyncOnlineTimes>.Instance.syncMarqueeNow();

    }

    private void PlayLVUpSound()
    {
        GameAudioManager.PlaySound(lvUpSound);
    }

    private void PlayLVUpLabelSound()
    {
        GameAudioManager.PlayMultiSound(lvUpLabelSound);
    }

    /// <summary>
    /// Safe to call when the effect has already gone; the null check makes it a no-op.
    /// </summary>
    private void OnLvUpSFXFinish()
    {
        if (_vipUpSFX != null)
        {
            Destroy(_vipUpSFX);
            _vipUpSFX = null;
        }
    }

    /// <summary>
    /// Clears the PlayerPrefs order and its retry counter, and removes the loading box keyed
    /// "TempOrderConnect".
    /// </summary>
    private void _DeleteTempOrder()
    {
        PlayerPrefs.DeleteKey("TempOrder");
        PlayerPrefs.DeleteKey("TempOrderConnect");
        _ShowLoadingBox(false, "TempOrderConnect");
    }

    /// <summary>
    /// Combat mode goes through UIMain.Instance without a null check. Store and any other type use
    /// Main.Instance only when it exists.
    /// </summary>
    private void _ShowLoadingBox(bool bShow, string skey)
    {
        if (bShow)
        {
            switch (type)
            {
                case Type.Store:
                    {
                        if (Main.Instance)
                        {
                            Main.Instance.ShowUILoadingBox(skey);
                        }
                    }
                    break;
                case Type.Combat:
                    {
                        UIMain.Instance.ShowUILoadingBox(skey);
                    }
                    break;
                default:
                    {
                        if (Main.Instance)
                        {
                            Main.Instance.ShowUILoadingBox(skey);
                        }
                    }
                    break;
            }
        }
        else
        {
            switch (type)
            {
                case Type.Store:
                    {
                        if (Main.Instance)
                        {
                            Main.Instance.RemoveUILoadingBox(skey);
                        }
                    }
                    break;
                case Type.Combat:
                    {
                        UIMain.Instance.RemoveUILoadingBox(skey);
                    }
                    break;
                default:
                    {
                        if (Main.Instance)
                        {
                            Main.Instance.RemoveUILoadingBox(skey);
                        }
                    }
                    break;
            }

        }
    }


    /// <summary>
    /// Handles a VerifyFeedback reply from the UC, QuickSDK and TWIAP path or a resumed order.
    /// Succeed credits the player. Failed, Already and UnknowFault end the order. Wait retries
    /// through ReconnetVerifyFeedback while budget remains.
    /// </summary>
    private void _OnVerifyFeedback(WebMsg _msg)
    {
        VerifyFeedbackMsg msg = _msg as VerifyFeedbackMsg;
        Debug.Log(string.Format(
            "VerifyFeedback Result:{0}, ProductID:{1}, Number:{2}",
            msg.m_Result.ToString(), msg.m_ProductID, msg.m_Number));

        // Holds whatever text the result dialog will show, success text included. An empty value
        // means no dialog, which is the case during Wait retries.
        string failMessage = string.Empty;

        if (msg.m_Result == VerifyFeedbackMsg.Result.Succeed)
        {
            AppStoreManager.Instance.SetPaymentMethod(paymentKind);
            AppStoreManager.Instance.OnPurchaseVerifyFinish();

            var goodItem =
                ProductList.Find(p => p.ID == msg.m_ProductID);
            if (msg.m_Item == null)
            {
                // Gold is set to the server total m_GoldCoins rather than incremented, while
                // accumulatedGold grows by m_BasicNum.
                GameApp.Instance.SelfData.accumulatedGold += msg.m_BasicNum;
                GameApp.Instance.SelfData.GoldCoin = msg.m_GoldCoins;
                Gold.text = GameApp.Instance.SelfData.GoldCoin.ToString();
                failMessage = string.Format(MainUIGeneral.FormatString(5000614), msg.m_Number);
            }
            else
            {
                GameApp.Instance.SelfData.AddCard(msg.m_Item);
                object valObj;
                goodItem.Reward.TryGetValue("id", out valObj);
                var reward_id = int.Parse(valObj.ToString());
                goodItem.Reward.TryGetValue("num", out valObj);
                var reward_num = int.Parse(valObj.ToString());
                var card = MainUIGeneral.GenerateDefaultCard(reward_id);
                failMessage = string.Format(MainUIGeneral.FormatString(5010024), reward_num, card.Info.Name);
            }

            // 每天送卡牌的卡没有甜蜜時光
            // 有封包也有甜蜜時光的情況
            if (!string.IsNullOrEmpty(msg.m_EventID))
            {
                // Records the purchase per event and product with the server time, creating the
                // inner dictionary the first time an event ID is seen.
                string _eventID = msg.m_EventID;
                string _productID = msg.m_ProductID;

                if (!PlayerData.Instance.StoreEventRecords.ContainsKey(_eventID))
                {
                    PlayerData.Instance.StoreEventRecords[_eventID] = new Dictionary<string, StoreEventRecord>();
                }
                PlayerData.Instance.StoreEventRecords[_eventID][_productID] = new StoreEventRecord(_eventID, _productID, ServerTime.Now.ToString());
            }

            // A deadline string is parsed into payable[1]; a string that DateTimeOffset.Parse
            // cannot read throws.
            if (!string.IsNullOrEmpty(msg.m_Deadline))
            {
                PlayerData.Instance.payable[1]=DateTimeOffset.Parse(msg.m_Deadline);
            }
            if (msg.m_GrowthFund == 1)
            {
                PlayerData.Instance.payable.SetFund();
            }

            // Re-applies the setter's grouping to the store manager's current list.
            ProductList = AppStoreManager.Instance.ProductList;

            _DeleteTempOrder();

            // 支付成功，更新新的收信箱狀態
            if (type != Type.Combat)
            {
                Game.GameApp.Instance.MsgHandler.GetPersonalInbox(_GetPersonalInbox);
            }

            if (!String.IsNullOrEmpty(orderCacheKey))
            {
                OrderDataCache.RemoveOrder(orderCacheKey);
                OrderDataCache.ResetCount();
                callFromIapResume = false;
            }
        }
        else if (msg.m_Result == VerifyFeedbackMsg.Result.Failed)
        {
            // 购买成功，但后台收据无法验证，请客服补单
            AppStoreManager.Instance.SetPaymentMethod(paymentKind);
            // Verification ends without credit; both the PlayerPrefs order and the cached order
            // are dropped.
            AppStoreManager.Instance.OnPurchaseVerifyFinish();

            failMessage = CommonData.Instance.TranslatedString(5000615);

            _DeleteTempOrder();

            if (!String.IsNullOrEmpty(orderCacheKey))
            {
                OrderDataCache.RemoveOrder(orderCacheKey);
                OrderDataCache.ResetCount();
            }
        }
        else if (msg.m_Result == VerifyFeedbackMsg.Result.Already)
        {
            //为已付款用户发商品，请求再次收款意义不大
            AppStoreManager.Instance.SetPaymentMethod(paymentKind);
            // Handled like Failed: both order copies are dropped and the failure text is shown.
            AppStoreManager.Instance.OnPurchaseVerifyFinish();

            failMessage = CommonData.Instance.TranslatedString(5000615);

            _DeleteTempOrder();

            if (!String.IsNullOrEmpty(orderCacheKey))
            {
                OrderDataCache.RemoveOrder(orderCacheKey);
                OrderDataCache.ResetCount();
            }
        }
        else if (msg.m_Result == VerifyFeedbackMsg.Result.Wait)
        {
            // While budget remains, a retry is scheduled 2 s later. Example: starting from 15, up
            // to 15 resends about 2 s apart. Once the budget is spent, the PlayerPrefs order is
            // deleted, but any OrderDataCache entry stays for a later resume.
            if (0 < PlayerPrefs.GetInt("TempOrderConnect", 0))
            {
                Invoke("ReconnetVerifyFeedback", 2f);
            }
            else
            {
                AppStoreManager.Instance.SetPaymentMethod(paymentKind);
                AppStoreManager.Instance.OnPurchaseVerifyFinish();

                failMessage = CommonData.Instance.TranslatedString(5000615);

                _DeleteTempOrder();

                // 已无后递单
            }
        }
        else if (msg.m_Result == VerifyFeedbackMsg.Result.UnknowFault)
        {
            // The PlayerPrefs order is deleted, and the cached order is counted down and removed
            // only once MinusCountAndTestZero returns true.
            AppStoreManager.Instance.SetPaymentMethod(paymentKind);
            AppStoreManager.Instance.OnPurchaseVerifyFinish();

            failMessage = CommonData.Instance.TranslatedString(5000615);

            _DeleteTempOrder();

            if (!String.IsNullOrEmpty(orderCacheKey))
            {
                if (OrderDataCache.MinusCountAndTestZero())
                {
                    OrderDataCache.RemoveOrder(orderCacheKey);
                    OrderDataCache.ResetCount();
                }
            }
        }

        currentSelect = null;

        // The dialog's OK leads to OnConfirmBuyOK only for Succeed and to OnConfirmFail for every
        // other result.
        if (failMessage != string.Empty && !callFromIapResume)
        {
            var mbInfo = new UIMessageBoxInfo();
            mbInfo.infomation = failMessage;
            mbInfo.title = CommonData.Instance.TranslatedString(5000031);
            mbInfo.okString = CommonData.Instance.TranslatedString(5000014);

            if (type == Type.Store && Main.Instance)
            {
                Main.Instance.DisabelBottomButton(true);
            }

            var mbox =UIMessageBox.Show(mbInfo, PagePanel, ()=>
            {
                if (msg.m_Result == VerifyFeedbackMsg.Result.Succeed)
                {
                    OnConfirmBuyOK(false, msg.m_BasicNum);
                }
                else
                {
                    OnConfirmFail(false);
                }
            });
            if (type== Type.Combat)
            {
                mbox.transform.localPosition = CombatMesBoxPos;
            }
        }

        // Without widgets, for example after the page was hidden, the PlayerPrefs order is
        // deleted. A pending Wait retry then finds it empty and stops.
        if (vipBar == null)
        {
            _DeleteTempOrder();
            return;
        }

        vipBar.GetComponent<VIPLevelBar>()
            .Initialize(GameApp.Instance.SelfData.vipLevel, GameApp.Instance.SelfData.vipExp);

        afterVIP = GameApp.Instance.SelfData.vipLevel;
        Refresh_Items();
        callFromIapResume = false; // end
    }

    /// <summary>
    /// Resends the order stored in PlayerPrefs and uses one unit of the retry budget. An empty
    /// store ends the retry chain.
    /// </summary>
    public void ReconnetVerifyFeedback()
    {
        var sTempOrder = PlayerPrefs.GetString("TempOrder", string.Empty);
        if (string.IsNullOrEmpty(sTempOrder))
        {
            Debug.Log("sTempOrder is null");
            _DeleteTempOrder();
            return;
        }

        var mapParams = MiniJSON.Json.Deserialize(sTempOrder) as Dictionary<string, System.Object>;
        var mapStrParams = new Dictionary<string, string>();
        foreach (var _data in mapParams)
        {
            // JSON nulls become empty strings, so every field can be sent as a string.
            mapStrParams.Add(_data.Key, _data.Value == null ? string.Empty : _data.Value.ToString());
        }

        GameApp.Instance.MsgHandler.Listener.OnVerifyFeedback = _OnVerifyFeedback;
        GameApp.Instance.MsgHandler.VerifyFeedback(mapStrParams);

        // Example: a counter of 3 becomes 2. When a later Wait reply sees 0, the retries stop.
        PlayerPrefs.SetInt("TempOrderConnect", PlayerPrefs.GetInt("TempOrderConnect", 0) - 1);
        Debug.Log(string.Format("ReconnetVerifyFeedback : {0}", sTempOrder));
    }

    /// <summary>
    /// Unhooks the Gateway handler when Gateway was the payment method, destroys the contents and
    /// pops this page.
    /// </summary>
    public void OnLeaveCompleted()
    {
        if (paymentKind == Game.PaymentKind.Gateway)
        {
            Gateway.Instance.RemoveEventHandler(GatewayHandler);
        }
        FakeHiding();

        manager.PopPage();
    }

    public void OnCombatLeaveCompleted()
    {
        Debug.Log("OnCombatLeaveCompleted");
        if (paymentKind == Game.PaymentKind.Gateway)
        {
            Gateway.Instance.RemoveEventHandler(GatewayHandler);
        }

		// Loads and spawns the continue-game HUD from Resources and sets its quit text before the
		// page is popped.
		GameObject AskingForContinue = (GameObject)GameObject.Instantiate(Resources.Load("UILocal/HUD/HUD_ContinueGame"));
		AskingForContinue.name="HUD_ContinueGame";
		HUDContinueGame AskingForContinueScript=AskingForContinue.GetComponent<HUDContinueGame>();

		AskingForContinueScript.QuitText.GetComponent<UILabel>().text=CommonData.Instance.TranslatedString(5001103);

        manager.PopPage();

    }

    public void OnLeaveCompleted2()
    {
        Debug.Log("OnLeaveCompleted2");
        if (paymentKind == Game.PaymentKind.Gateway)
        {
            Gateway.Instance.RemoveEventHandler(GatewayHandler);
        }
        // With more than three entries in spritePage, only this page is popped. Otherwise a
        // topframe found in Show leads to clearing to the bottom page and pushing MainPage, and
        // failing that a FightingContinue HUD sends the player to main. With none of these,
        // nothing happens.
        if (manager.spritePage.Count > 3)
        {
            manager.PopPage();
        }
        else if(topframe!=null)
        {		    
            // 回主畫面
			manager.PopPagesTo(0);
            manager.PushPage("MainPage");
        }
        else if (useFightContinue)
        {
            fc.GoToMain();
        }
    }

    /// <summary>
    /// Invoked 2 s after the Store-mode leave animation. It hides the connecting dialog opened in
    /// OnConfirmBuyOK, destroys the contents, pushes the gift page and re-enables back.
    /// </summary>
    private void pushStoreGiftPageDisplay()
    {
        GameApp.Instance.MsgHandler.HideConnectingDialog("StoreCoinSelectPage/OnConfirmBuyOK");

        FakeHiding();
        manager.PushPage("StoreGiftPageDisplay");
        block = false;
    }

    /// <summary>
    /// Called through Invoke by name from OnConfirmBuyOK.
    /// </summary>
    private void enableBottomButton()
    {
        if (Main.Instance)
        {
            Main.Instance.DisabelBottomButton(false);
        }
    }

    /// <summary>
    /// Runs after a successful purchase dialog. It refreshes user info, may count an account-bind
    /// prompt or leave, plays the VIP level-up effect, and decides whether to show the prepaid gift
    /// page. Every branch below hides the connecting dialog shown first; the Store gift-page branch
    /// does so 2 s later.
    /// </summary>
    public void OnConfirmBuyOK(bool back, int goldCoin)
    {
        GameApp.Instance.MsgHandler.ShowConnectingDialog("StoreCoinSelectPage/OnConfirmBuyOK");
		if (type == Type.Store)
        {
            Main main = Main.Instance;
            main.RefreshUserInfo();
            
            // Unbound accounts with bind prompts enabled, under the maximum prompt count and
            // without a prepaid event, only raise the prompt counter. Otherwise back = true leaves
            // the page through OnBackClicked.
            if (pelvoNo.BindType != pelvoNo.BindState.Binded 
                && Main.Instance.IsEnabelAccountBindAsk 
                && Main.Instance.StoreAskAccountBind < Main.Instance.StoreMaxAskTime
                && GameApp.Instance.ActivityData.GetAvailablePrepaidEvent() == null)
            {
                    Main.Instance.StoreAskAccountBind++;
            }
            else if (back)
            {
                OnBackClicked();
            }
        }

        if (type == Type.Store)
        {
            Invoke("enableBottomButton", 0.24f);
        }

        // The prepaid event is read again after payment, since the purchase may change what is
        // available.
        _m_prepaidEvent = GameApp.Instance.ActivityData.GetAvailablePrepaidEvent();
        if (afterVIP > beforeVIP)
        {
            StartLVUpSFXLoading();
        }
                
        if (_m_prepaidEvent == null)
        {
            GameApp.Instance.MsgHandler.HideConnectingDialog("StoreCoinSelectPage/OnConfirmBuyOK");
        }
        else
        {
            // The sixth threshold, thresholds[5], is used. Integer division makes the ratio 1 or
            // more only once goldPrepaid reaches it.
            int num = 6;
            var currentEvent = GameApp.Instance.ActivityData.GetAvailablePrepaidEvent();
            var ppEventRecord = GameApp.Instance.SelfData.GetCurrentPrepaidEventRecord(currentEvent.id);
            
            // here is for get prepaidReward Dialog old
            int thresholdRatio = ppEventRecord.goldPrepaid / currentEvent.thresholds[num - 1];

            // Example: goldPrepaid 3000 against a threshold of 5000 gives 0, so the gift page is
            // shown; 5000 or more gives at least 1, and the page is skipped.
            if (thresholdRatio >= 1)
            {
                GameApp.Instance.MsgHandler.HideConnectingDialog("StoreCoinSelectPage/OnConfirmBuyOK");
            }
            else
            {

                // Stored for StoreGiftPageDisplay to read through the interface properties.
                _m_goldCoin = goldCoin;
                _m_type = type;

                if (type == Type.Store)
                {
                    // block makes OnBackClicked ignore back during the 2 s between the leave
                    // animation and the gift page push.
                    block = true;
                    PlayAnimation("leave");
                    Invoke("pushStoreGiftPageDisplay", 2.0f);
                }
                else if (type == Type.Combat)
                {
                    // In Combat mode the gift page is pushed at once, without the leave animation.
                    GameApp.Instance.MsgHandler.HideConnectingDialog("StoreCoinSelectPage/OnConfirmBuyOK");
                    manager.PushPage("StoreGiftPageDisplay");
                }
            }
        }
    }

    /// <summary>
    /// Refreshes user info in Store mode; back = true also leaves the page.
    /// </summary>
    public void OnConfirmFail(bool back)
    {
        if (type == Type.Store)
        {
            if (Main.Instance)
            {
                Main.Instance.RefreshUserInfo();
            }
        }
        //back
        if (back)
        {
            OnBackClicked();
        }
    }

    /// <summary>
    /// Ignored while IsClickBtn is set, and only non-Combat taps start the cooldown. With a
    /// FightingContinue HUD, the page hides and the HUD panel returns. Otherwise the leave
    /// animation plays, and the leave callback runs 0.3 s later unless block is set.
    /// </summary>
    public void OnBackClicked()
    {
        if (GameApp.Instance.SelfData.IsClickBtn == false)
        {
            if (this.type != Type.Combat)
            {
                GameApp.Instance.SelfData.IsClickBtn = true;
                BtnClickCD();
            }
            if (useFightContinue)
            {
                FakeHiding();
                fc.Panel.SetActive(true);
            }
            else
            {

                if (block == true)
                {
                    return;
                }
                GameAudioManager.PlaySound(MainUIGeneral.SoundCancel);
                PlayAnimation("leave");
                Invoke((type == Type.Store ? "OnLeaveCompleted2" : "OnCombatLeaveCompleted"), 0.3f);
            }
        }
    }

    /// <summary>
    /// Sets the tap throttle and relies on Main.Instance.BtnClickCD to clear it, then spawns the QA
    /// info prefab under contents at z -600 with info 507001.
    /// </summary>
    private void OnQAInfoBtn()
    {
        if (GameApp.Instance.SelfData.IsClickBtn == false )
        {
            GameApp.Instance.SelfData.IsClickBtn = true;

            {
                if (Main.Instance)
                {
                    Main.Instance.BtnClickCD();
                }

                GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
                GameObject question =

                        NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/PageQAInfo") as GameObject);
                question.GetComponent<PageQAInfo>().ShowInfo(507001, false);
                question.transform.localPosition = Vector3.back * 600f;
            }
        }
    }

  

    /// <summary>
    /// Hides this page and any VIPPage found in Show before pushing VIPAreaPage.
    /// </summary>
    private void ToVIP()
    {
        FakeHiding();
        if(vippage!=null)
        vippage.FakeHiding();
        manager.PushPage("VIPAreaPage");
    }

    /// <summary>
    /// Builds the page's widgets under the given parent. Multi-touch is turned off on every
    /// UICamera even when the build is skipped. The build runs only while contents is null, so it
    /// happens once until FakeHiding or CleanUp clears contents.
    /// </summary>
    private void SetupUIWidgets(GameObject parent)
    {
        
        for (int i = 0; i < Camera.allCameras.Length; i++)
        {
              if (Camera.allCameras[i].gameObject.transform.GetComponent<UICamera>() != null)
              {
                    Camera.allCameras[i].gameObject.transform.GetComponent<UICamera>().allowMultiTouch = false;
              }
        }

        if (contents != null)
        {
            return;
        }

        if (!panel)
        {
            panel = NGUITools.AddChild(parent);
            panel.name = "StoreCoinSelectPagePanel";
            panel.AddComponent<UIPanel>();
        }

        // The contents sit at z -200 in Combat mode, so they draw in front of the battle view.
        contents = NGUITools.AddChild(panel);
        contents.name = "StoreCoinSelectPagePanelContents";
        contents.transform.localPosition = type == Type.Combat 
            ? new Vector3(0f, 0f, -200f) 
            : Vector3.zero;

        // The order matters: SetupAniTop creates topTitle, read at the end. SetupItems sets
        // widgetCollector, which the vipBar and vipPower properties used by SetupVIPLevelBar and
        // SetupBtn depend on.
        SetupTimer();
        SetupAniTop();
        SetupItems();
        SetupVIPLevelBar();
        SetupBtn();

        // Only Combat mode shows the page's own header with gold, silver and stamina, since Store
        // mode uses the shared top frame.
        if (type == Type.Combat)
        {
            Top_Obj.SetActive(true);
            Top_Back.SetActive(true);
            var player = GameApp.Instance.SelfData;
            Gold.text = player.GoldCoin.ToString();
            Coin.text = player.SilverCoin.ToString();
            // Stamina above the maximum gets the NGUI colour tag. Example: 120 of 100 gives
            // "[00EFFF]120[-]/100", while 80 of 100 gives "80/100".
            Goods.text = player.Stamina > player.MaxStamina
                ? string.Format("[00EFFF]{0}[-]/{1}", player.Stamina, player.MaxStamina)
                : string.Format("{0}/{1}", player.Stamina, player.MaxStamina);
        }
        else
        {
            Top_Obj.SetActive(false);
            Top_Back.SetActive(false);
        }

        // Has no effect unless contents carries an Animation component.
        PlayAnimation("enter");

        Debug.Log("Pos: " + topTitle.gameObject.transform.localPosition + "BtnPos: " +
                  topTitle.GetComponent<UIGeneralTopTitle>().topBackGround.gameObject.transform.localPosition);
    }

    /// <summary>
    /// contents must be non-null. Without an Animation component on it, nothing plays.
    /// </summary>
    private void PlayAnimation(string clipName)
    {
        if (contents.animation != null)
        {
            contents.animation.Play(clipName);
        }
    }

    /// <summary>
    /// Leaves after 0.25 s, letting the leave clip play first.
    /// </summary>
    private void PlayAndLeave()
    {
        PlayAnimation("leave");
        Invoke((type == Type.Store ? "OnLeaveCompleted2" : "OnCombatLeaveCompleted"), 0.25f);
    }

    /// <summary>
    /// During a fight, a confirmation HUD is shown whose OK goes to main and whose cancel does
    /// nothing. Otherwise the course step advances, the stack is cleared to the bottom page and
    /// MainPage is pushed.
    /// </summary>
    private void GotoMainPage()
    {
        if (useFightContinue)
        {
            GameObject AnotherRecheck = (GameObject) GameObject.Instantiate(Resources.Load("UILocal/HUD/HUD_RecheckQuitGame"));
            AnotherRecheck.name = "HUD_RecheckQuitGame";
            HUDRecheckQuitGame script = AnotherRecheck.GetComponent<HUDRecheckQuitGame>();
            script.SetData(CommonData.Instance.TranslatedString(5065004));
            script.OnOK = fc.GoToMain;
            script.OnCancel = CombatCancel;
        }
        else
        {
            CourseManager.Instance.NextStepForSendMessage();
            manager.PopPagesTo(0);
            manager.PushPage("MainPage");
        }
    }

    private void CombatCancel()
    {

    }

    private void SetupAniTop()
    {
        string[] MenuStrings = {};
        string[] RedName = {};

        var EventDels = new List<EventDelegate.Callback>();

        // Empty menu arrays give a title bar with only back, wired to OnBackClicked, and home,
        // wired to GotoMainPage.
        topTitle = UIGeneralTopTitle.ShowTop(contents,
            CommonData.Instance.TranslatedString(5000681), OnBackClicked, GotoMainPage, MenuStrings, RedName,
            EventDels, 0, LastClick,true
            );

        aniTop = topTitle.gameObject;

        // When a TopTitle clone exists, the left and right buttons tween over 0.2 s to the left
        // and right screen edges in UIRoot units.
        if (GameObject.Find("TopTitle(Clone)") != null)
        {
            TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().LeftBtn.gameObject,
                0.2f, new Vector3(-GetGameeScreenSize().x/2, 0, -5f));
            TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().RightBtn.gameObject,
                0.2f, new Vector3(GetGameeScreenSize().x/2, 0, -5f));
        }
    }

    /// <summary>
    /// Converts the screen size in pixels into UIRoot units through activeHeight / Screen.height,
    /// rounding up. Example: activeHeight 640 on a 1920-pixel-wide, 1080-pixel-high screen gives a
    /// scale of about 0.5926 and a width of ceil(1137.78) = 1138. An object named "UI Root (2D)"
    /// must exist.
    /// </summary>
    public Vector2 GetGameeScreenSize()
    {
        UIRoot mainRoot = GameObject.Find("UI Root (2D)").GetComponent<UIRoot>();
        var mul = (float) mainRoot.activeHeight/Screen.height;
        Vector2 thisScreenSize = new Vector2();
        thisScreenSize.x = Mathf.Ceil(Screen.width*mul);
        thisScreenSize.y = Mathf.Ceil(Screen.height*mul);
        return thisScreenSize;
    }

    private void SetupItems()
    {
        StorePanel = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/StorePanel") as GameObject);
        // widgetCollector must be set before any widget property is read, since every one of them
        // returns null until then.
        widgetCollector = StorePanel.GetComponent<WidgetsCollector>();
        StorePanel.transform.localPosition = new Vector3(0, 0, 0);
        vipPower.GetComponent<VIPpower>().Label.GetComponent<UILabel>().text =
            CommonData.Instance.TranslatedString(5010013);
        // The grid has one slot per product, plus an ad slot unless ads are off.
        SetItems_ScrollPanel(StorePanel, ProductList.Count);
        ///VIPprivilege
        var vipPage = VIPprivilege.GetComponent<VIPPagePanel>();
        // The VIP privilege panel is handed this page's panel and GameObject, and switched to
        // Combat mode when needed.
        vipPage.panel = panel;
        vipPage.storeCoinGameObject = base.gameObject;
        if (type == Type.Combat)
        {
            vipPage.type = VIPPagePanel.Type.Combat;
        }

        // OnValueChange is subscribed to the scroll bar's changes.
        EventDelegate.Add(this.ScrollPanel.GetComponent<ScrollPanel>().ScrollBar.GetComponent<UIScrollBar>().onChange,OnValueChange);

        ///////////for change page
        if (type != Type.Combat)
        {
            // Outside Combat, the page always opens on the grid. It switches to the VIP panel, and
            // clears the flag, when OnGetTicket set toVipPowerPage.
            nowPage = (int) NowPage.store;

            if (Main.Instance.topFrame.toVipPowerPage == true)
            {
               

                changePage();
                Main.Instance.topFrame.toVipPowerPage = false;
            }
        }
    }

    // MARK: - Storr player data
    private void SetItems_ScrollPanel(GameObject StorePanel, int datacount)
    {
        // The StorePanel parameter is not used; the items come from the ScrollPanel widget.
        GameObject ScrollPanel = this.ScrollPanel.GetComponent<ScrollPanel>().ObjParent;
        // Slot count is the number of products plus one ad slot, minus that slot when the
        // "UnityAdsOff" flag is present.
        int addSet = datacount + 1;

        if (GameApp.Instance.SelfData.Flags.Contains("UnityAdsOff"))
        {
            addSet = addSet - 1;
        }

        // maxPerLine is half the slots rounded up, but never below 4. Example: 9 products plus the
        // ad give 10 slots and 5 per line, while 5 products plus the ad give 6, which is raised
        // from 3 to 4.
        int pperline = (int) Mathf.Ceil(addSet / 2.0f);

        this.ScrollPanel.GetComponent<ScrollPanel>().ScrollView
            .gameObject.GetComponent<UIGrid>().maxPerLine = pperline;

        if (this.ScrollPanel.GetComponent<ScrollPanel>().ScrollView.gameObject.GetComponent<UIGrid>().maxPerLine < 4)
            this.ScrollPanel.GetComponent<ScrollPanel>().ScrollView.gameObject.GetComponent<UIGrid>().maxPerLine = 4;

        itemPurchase = this.ScrollPanel.GetComponent<ScrollPanel>()
            .init_store(addSet, Resources.Load("UILocal/Prefabs/StoreCoinSelectItem") as GameObject,
                UIScrollView.Movement.Horizontal, true, false);
        // With no products, the slots are created but nothing is wired, the ad slot included.
        if (ProductList.Count == 0)
        {
            return;
        }

        // Each item gets its product, a name GoldItem_i, and one click handler to OnBtnClicked,
        // with earlier handlers cleared first so rebuilds don't stack them.
        for (int i = 0; i < datacount; i++)
        {
            itemPurchase[i].GetComponent<StoreCoinSelectItem>().ParentPanel = PagePanel;
            itemPurchase[i].GetComponent<StoreCoinSelectItem>().ProductInfo = ProductList.ToArray()[i];

            itemPurchase[i].name = string.Format("GoldItem_{0}", i);
            itemPurchase[i].GetComponent<StoreCoinSelectItem>().PurchaseButton.onClick.Clear();
            EventDelegate.Add(itemPurchase[i].GetComponent<StoreCoinSelectItem>().PurchaseButton.onClick, OnBtnClicked);
        }
        if (GameApp.Instance.SelfData.Flags.Contains("UnityAdsOff"))
        {
            return;
        }

        // The ad slot sits right after the products. It gets an empty placeholder product, and its
        // button calls UnityAdsManager.Show(3) instead of buying.
        StoreCoinSelectItem unityad_item = itemPurchase[datacount].GetComponent<StoreCoinSelectItem>();
        unityad_item.ParentPanel = PagePanel;
        unityad_item.ProductInfo = new AppStore.Product(string.Empty, 0, 0, PaymentKind.None, "vedio", "{}");
        unityad_item.SetUnityAdsBtn();

        itemPurchase[datacount].name = string.Format("GoldItem_{0}", datacount);
        itemPurchase[datacount].GetComponent<StoreCoinSelectItem>().PurchaseButton.onClick.Clear();

        EventDelegate.Add(itemPurchase[datacount].GetComponent<StoreCoinSelectItem>().PurchaseButton.onClick, () => { UnityAdsManager.Show(3); });

    }

    /// <summary>
    /// Destroys all item objects at once and rebuilds them from ProductList. itemPurchase must
    /// already exist, which SetupItems guarantees.
    /// </summary>
    private void Refresh_Items()
    {
        for (int i = 0; i < itemPurchase.Count; i++)
        {
            UnityEngine.Object.DestroyImmediate(itemPurchase[i]);
        }

        itemPurchase.Clear();

        SetItems_ScrollPanel(StorePanel, ProductList.Count);
    }

    /// <summary>
    /// The widget properties index widgetCollector.collects by fixed slots (0, 1 and 3 to 13),
    /// which must match the StorePanel prefab. They return null until SetupItems runs; the label
    /// properties throw if their slot holds no GameObject.
    /// </summary>
    private GameObject vipPower
    {
        get { return widgetCollector ? widgetCollector.collects[0] as GameObject : null; }
    }

    private GameObject vipBar
    {
        get { return widgetCollector ? widgetCollector.collects[1] as GameObject : null; }
    }

    private GameObject ScrollPanel
    {
        get { return widgetCollector ? widgetCollector.collects[3] as GameObject : null; }
    }

    private GameObject activityBulletin
    {
        get { return widgetCollector ? widgetCollector.collects[4] as GameObject : null; }
    }

    private GameObject BulletinTexture
    {
        get { return widgetCollector ? widgetCollector.collects[5] as GameObject : null; }
    }

    private GameObject Top_Obj
    {
        get { return widgetCollector ? widgetCollector.collects[6] as GameObject : null; }
    }

    private GameObject Top_Back
    {
        get { return widgetCollector ? widgetCollector.collects[7] as GameObject : null; }
    }

    private UILabel Gold
    {
        get { return widgetCollector ? (widgetCollector.collects[8] as GameObject).GetComponent<UILabel>() : null; }
    }

    private UILabel Coin
    {
        get { return widgetCollector ? (widgetCollector.collects[9] as GameObject).GetComponent<UILabel>() : null; }
    }

    private UILabel Goods
    {
        get { return widgetCollector ? (widgetCollector.collects[10] as GameObject).GetComponent<UILabel>() : null; }
    }

    private GameObject VIPprivilege
    {
        get { return widgetCollector ? widgetCollector.collects[11] as GameObject : null; }
    }

    private GameObject storeLeftBtn
    {
        get { return widgetCollector ? widgetCollector.collects[12] as GameObject : null; }
    }

    private GameObject storeRightBtn
    {
        get { return widgetCollector ? widgetCollector.collects[13] as GameObject : null; }
    }

    private WidgetsCollector widgetCollector;

    /// <summary>
    /// Wires a purchase button to send callbackAdapter to itemPanel and adds a click sound and a
    /// double-click guard. This is done only once per button, since an existing UIButtonMessage
    /// skips it. itemPanel must be set.
    /// </summary>
    private void makeGoldItem(GameObject aniItem, System.Object data, string callbackAdapter)
    {
        StoreCoinSelectItem scsItem = aniItem.GetComponent<StoreCoinSelectItem>();
        scsItem.ProductInfo = data as AppStore.Product;
        if (scsItem.PurchaseButton.GetComponent<UIButtonMessage>() ==
            null)
        {
            MainUIGeneral.AddUIButtonMessage(scsItem.PurchaseButton.gameObject,
                itemPanel.gameObject,callbackAdapter,
                UIButtonMessage.Trigger.OnClick
                );
            MainUIGeneral.AddUIButtonSoundPlayer(scsItem.PurchaseButton.gameObject,
                "Sound/UI/UI_sgear");
            MainUIGeneral.AddDoubleClickPreventer(scsItem.PurchaseButton.gameObject);
        }
    }

    /// <summary>
    /// Same wiring as makeGoldItem.
    /// </summary>
    private void MakeItem(GameObject aniItem, System.Object data, string callbackAdapter)
    {
        StoreCoinSelectItem scsItem = aniItem.GetComponent<StoreCoinSelectItem>();
        scsItem.ProductInfo = data as AppStore.Product;
        if (scsItem.PurchaseButton.GetComponent<UIButtonMessage>() == null)
        {
            MainUIGeneral.AddUIButtonMessage(scsItem.PurchaseButton.gameObject,
                itemPanel.gameObject, callbackAdapter,
                UIButtonMessage.Trigger.OnClick
                );
            MainUIGeneral.AddUIButtonSoundPlayer(scsItem.PurchaseButton.gameObject,
                "Sound/UI/UI_sgear");
            MainUIGeneral.AddDoubleClickPreventer(scsItem.PurchaseButton.gameObject);
        }
    }

    private Game.Card tmpCard;

    /// <summary>
    /// General cards open UICardInfoPage and hide the contents. Fragment, item and equipment cards
    /// show a detail box whose back action restores the contents. Other card types show nothing.
    /// tmpCard is cleared in every case.
    /// </summary>
    private void pushUICardInfoPage()
    {
        if (tmpCard == null)
        {
            return;
        }
        if (tmpCard.Info.Type == Game.CardType.General)
        {
            UICardInfoPage p = manager.PushPage("UICardInfoPage") as UICardInfoPage;
            p.AtlasCardInfo(tmpCard, false, false);
            contents.SetActive(false);
        }
        else if ((tmpCard.Info.Type == Game.CardType.Fragment ||
                  tmpCard.Info.Type == Game.CardType.Item ||
                  tmpCard.Info.Type == Game.CardType.Equipment))
        {
            UIMessageBoxInfo mbInfo = new UIMessageBoxInfo();
            mbInfo.title = CommonData.Instance.TranslatedString(5110022);
            mbInfo.infomation = tmpCard.Info.Name;

            string introduce = null;
            {
                // The introduction text ID comes from CardAppearanceTable keyed by the card's
                // InfoID, which must be present.
                introduce =
                    CommonData.Instance.TranslatedString(
                        CommonData.Instance.CardAppearanceTable.Data[tmpCard.InfoID].Introduction);
            }

            UIMessageBox.ShowCardDetail(mbInfo, PagePanel, introduce, tmpCard.InfoID, () => { },
                backToGiftPage);
        }
        tmpCard = null;
    }

    private void backToGiftPage()
    {
        contents.SetActive(true);
    }

    /// <summary>
    /// Only buttons that hold a card open the info view.
    /// </summary>
    private void OnCardButtonLongPress(GameObject go)
    {
        CardButton tmp = go.GetComponent<CardButton>();
        if (tmp.ButtonCard != null)
        {
            tmpCard = tmp.ButtonCard;
            pushUICardInfoPage();
        }
    }

    /// <summary>
    /// Sets the Mail state value whatever msg contains.
    /// </summary>
    private void _GetPersonalInbox(WebMsg msg)
    {
        //有未讀信件就打上標誌
        StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.Mail);
    }

    /// <summary>
    /// Panel depth 11 sets the VIP bar's draw order relative to the page's other panels.
    /// </summary>
    private void SetupVIPLevelBar()
    {
        vipBar.transform.GetComponent<VIPLevelBar>().isVIP = false;
        vipBar.GetComponent<UIPanel>().depth = 11;
    }

    /// <summary>
    /// Adds the Animation only when none exists and at least two clips are assigned. Element 0
    /// becomes "enter" and element 1 "leave".
    /// </summary>
    private void SetupAnimations()
    {
        if (contents.animation == null)
        {
            if (coinSelectContentsAni.Length > 1)
            {
                contents.AddComponent<Animation>();
                contents.animation.AddClip(coinSelectContentsAni[0], "enter");
                contents.animation.AddClip(coinSelectContentsAni[1], "leave");
            }
        }
    }

    /// <summary>
    /// Clears IsClickBtn 0.6 s later through CDaemon. On the MainPage scene with a non-empty course
    /// step record it is cleared at once.
    /// </summary>
    public void BtnClickCD()
    {
        if (Application.loadedLevelName == "MainPage")
        {
            if (CourseManager.Instance.StepRecord == string.Empty)
            {
                CDaemon.DelayCall(0.6f, () => { GameApp.Instance.SelfData.IsClickBtn = false; });
            }
            else
            {
                GameApp.Instance.SelfData.IsClickBtn = false;
            }
        }
        else
        {
            CDaemon.DelayCall(0.6f, () => { GameApp.Instance.SelfData.IsClickBtn = false; });
        }
    }

    /// <summary>
    /// Same reset as BtnClickCD with a 0.5 s delay.
    /// </summary>
    private void CombatCDTime()
    {
        CDaemon.DelayCall(0.5f, () => { GameApp.Instance.SelfData.IsClickBtn = false; });
    }

    private void EnterPage(int to)
    {
    }

    /// <summary>
    /// Clears the button's earlier handlers, so rebuilding the widgets leaves exactly one toggle
    /// handler.
    /// </summary>
    private void SetupBtn()
    {
        vipPower.GetComponent<UIButton>().onClick.Clear();
        EventDelegate.Add(vipPower.GetComponent<UIButton>().onClick, changePage_withBtnCD);
        MainUIGeneral.AddUIButtonSoundPlayer(vipPower, MainUIGeneral.SoundAgree);
    }

    /// <summary>
    /// A 10 s GameTimer that exists only while a store event was available at setup. CleanUp and
    /// OnDestroy dispose it.
    /// </summary>
    GameTimer checkEventTimer;

    /// <summary>
    /// Without a store event, currentEvent is null and no timer is created.
    /// </summary>
    void SetupTimer()
    {
        currentEvent = GameApp.Instance.ActivityData.GetAvailableStoreEvent();
        checkEventTimer = currentEvent != null ? new GameTimer(10.0f) : null;
    }

    /// <summary>
    /// Writes the store event's bonus, as a signed percentage and a date range, into the title's
    /// small right label. Without an event, it clears the label and updates the StoreActivity state
    /// value.
    /// </summary>
    void SetupTopLabelInfo()
    {
        var currentEvent = GameApp.Instance.ActivityData.GetAvailableStoreEvent();
        if (currentEvent != null)
        {
            // The "M/dd" format gives the month without a leading zero and the day with two
            // digits.
            var startDateStr = currentEvent.startTime.ToString("M/dd");
            var endDateStr = currentEvent.endTime.ToString("M/dd");
            // Convert.ToInt32 rounds half to even, so a ratio of 0.125 gives 12 rather than 13.
            var ratio = Convert.ToInt32(currentEvent.ratio*100.0);
            // The first section of the format is used for positive numbers and zero, and the
            // second for negative numbers. Example: 25 gives "+25%", -10 gives "-10%", and 0 gives
            // "+%" because the # digit drops a zero.
            string ratioStr = string.Format("{0:+#;-#}%", ratio);

            var storeID = currentEvent.kind == StoreEvent.Kind.GoldCoinBonus ? 5010006 : 5010007;

            topTitle.rightSmallLabel.text = MainUIGeneral.FormatString(storeID) +
                                            ratioStr
                                            + string.Format("({0}~{1})", startDateStr, endDateStr);

            // Right-pivoted so the text grows leftward from a fixed point; the point differs
            // between Combat and Store.
            topTitle.rightSmallLabel.pivot = UIWidget.Pivot.Right;
            topTitle.rightSmallLabel.transform.localPosition = (
                type == Type.Combat
                    ? new Vector3(430, 197, -1)
                    : new Vector3(468, 182, -1)
                );
        }
        else
        {
            topTitle.rightSmallLabel.text = String.Empty;
            StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.StoreActivity);
        }
    }

    StoreEvent currentEvent;
    private GameObject aniTop;

    private UIGeneralTopTitle topTitle;

    /// <summary>
    /// Set only by Store-mode OnConfirmBuyOK and cleared by pushStoreGiftPageDisplay.
    /// </summary>
    private bool block = false;

    private void OnValueChange()
    {
        UIScrollBar scrollBar = this.ScrollPanel.GetComponent<ScrollPanel>().ScrollBar.GetComponent<UIScrollBar>();
    }

    private void Start()
    {
    }

    /// <summary>
    /// Unlike Hide, this keeps the panel and destroys only the contents, with a deferred Destroy.
    /// Nulling contents lets SetupUIWidgets build again.
    /// </summary>
    private void FakeHiding()
    {
        if (type == Type.Combat)
        {
            for (int i = 0; i < Camera.allCameras.Length; i++)
            {
                if (Camera.allCameras[i].gameObject.transform.GetComponent<UICamera>() != null)
                {
                    Camera.allCameras[i].gameObject.transform.GetComponent<UICamera>().allowMultiTouch = true;
                }
            }
        }
        Destroy(contents);
        CleanPart();
    }

    void CleanPart()
    {
        contents = null;
        itemPanel = null;
    }

    /// <summary>
    /// Drops the page's references after Hide and disposes the event timer.
    /// </summary>
    void CleanUp()
    {
        CleanPart();
        productList = null;
        panel = null;

        page = 0;
        currentSelect = null;
        tmp = null;
        topTitle = null;

        if (checkEventTimer != null)
        {
            checkEventTimer.Dispose();
            checkEventTimer = null;
        }
    }

    /// <summary>
    /// Releases the references and the event timer when Unity destroys the component.
    /// </summary>
    void OnDestroy()
    {
        coinSelectContentsAni = null;

        panel = null;
        contents = null;
        itemPanel = null;

        manager = null;
        tmp = null;
        productList = null;
        currentSelect = null;
        topTitle = null;

        if (checkEventTimer != null)
        {
            checkEventTimer.Dispose();
            checkEventTimer = null;
        }
    }

    private bool useFightContinue = false;
    FightingContinue fc;

    /// <summary>
    /// Builds the widgets at once from the page kept by Show, so tmp must still be set. The handler
    /// is removed before it is added, so repeated setups leave a single registration before the
    /// order page opens.
    /// </summary>
    private void SetupGateway()
    {
        // The list is created directly, bypassing the ProductList setter, so the grid starts with
        // no products.
        if (productList == null)
        {
            productList = new List<AppStore.Product>();
        }
        SetupUIWidgets(tmp.PagePanel.gameObject);
        tmp = null;
        Gateway.Instance.RemoveEventHandler(GatewayHandler);
        Gateway.Instance.AddEventHandler(GatewayHandler);
        Gateway.Instance.OrderPage();
    }

    /// <summary>
    /// Reacts to Gateway results and rebuilds the grid after each event.
    /// </summary>
    private void GatewayHandler(Gateway.Event e, object o)
    {
        Debug.Log(string.Format("StoreCoinSelectPage::GatewayHandler event={0}, o={1}",
            e, o != null ? o.ToString() : "null"));
        switch (e)
        {
            case Gateway.Event.PayOK:
                // PayOK adds info.goldCoin to the local balance. The dialog's OK calls
                // OnConfirmBuyOK with back = true, which may leave the page.
                Gateway.PaidInfo info = o as Gateway.PaidInfo;
                GameApp.Instance.SelfData.GoldCoin += info.goldCoin;
                Gold.text = GameApp.Instance.SelfData.GoldCoin.ToString();
                if (type == Type.Store && Main.Instance)
                {
                    Main.Instance.DisabelBottomButton(true);
                }
                UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5000031),
                  string.Format(MainUIGeneral.FormatString(5000614), info.goldCoin),
                  CommonData.Instance.TranslatedString(5000014),
                  () =>
                  {
                      OnConfirmBuyOK(true, info.goldCoin);
                  });
                break;
            // A cancelled payment leaves the page through OnBackClicked.
            case Gateway.Event.PayCancel:
                OnBackClicked();
                break;
            // A connection failure offers to reopen the order page or to return to login.
            case Gateway.Event.ConnectFailed:
                UIMessageBox.Show(PagePanel, 5000031, 5000076, 5000024, () =>
                {
                    Gateway.Instance.OrderPage();
                },
                  5000023,
                  () =>
                  {
                      GameApp.Instance.BackToLogin();
                  });
                break;
            // Any other event shows the failure text, and OK leaves through OnConfirmFail(true).
            default:
                UIMessageBox.Show(PagePanel, 5000031, 5000615,
                  5000014,
                  () =>
                  {
                      OnConfirmFail(true);
                  });
                break;
        }
        Refresh_Items();
    }
}
