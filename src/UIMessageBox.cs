/*
 * Builds modal NGUI message boxes. Each static Show* factory instantiates a message-box prefab
 * from Resources under a parent panel (or under the object tagged UICamera), moves the whole
 * hierarchy to the Default layer, and places it at a z depth taken from one of two shared static
 * counters. It wraps the caller's actions in a MsgTempObject, which destroys the box ten frames
 * after a button's action runs. The number of actions passed usually chooses no-button, one-button
 * or two-button mode, and many factories then resize the background, move the title and buttons
 * and add extra content prefabs. The instance Show*MesageBox methods only store text, callbacks
 * and flags; Start reads them on a later frame to fill labels, wire button messages, bind Escape
 * and play the entry effect, so factories call them right after instantiation. Awake lifts each
 * new box's panel depth above every box already present.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Game;

/// <summary>
/// Entry and exit effects go through the StartFunction and LeaveFunction overrides near the end of
/// the class, which play clips on tweenObject before handing over to the UIPageControl base; Start
/// calls the entry one after all setup is done.
/// </summary>
public class UIMessageBox : UIPageControl
{
    /// <summary>
    /// 視窗內文相關資訊
    /// </summary>
    UIMessageBoxInfo info;

    /// <summary>
    /// 用來判斷單一按鈕
    /// </summary>
    bool isSingle;

    /// <summary>
    /// 用來判斷登出時的單一按鈕，OK為確定，Cancel為登出
    /// </summary>
    bool IsLogout;

    /// <summary>
    /// Preset texts for the Show overloads below; each value is the string-table ID of its text.
    /// </summary>
    public enum ETitle { Notice = 5000031 }
    /// <summary>
    /// Like ETitle, used only through the two enum Show overloads, which cast the value to int and
    /// pass it to the int overloads that translate it.
    /// </summary>
    public enum EMessage { Retry = 5000076, BindUserFailed = 5000002, NotSupportPlatform = 5000003 }
    /// <summary>
    /// Button captions for those overloads; the two-button enum overload takes one value for OK and
    /// another for cancel.
    /// </summary>
    public enum ESelection { Confirm = 5000014, Close = 5000023, Ok = 5000024 }

    #region  互動式訊息方塊專用之物件連結

    /// <summary>
    /// 單一按鈕的點位
    /// </summary>
    public GameObject sBtnPoint;

    /// <summary>
    /// 雙按鈕的確定按鈕點位
    /// </summary>
    public GameObject dBtnOKPoint;

    /// <summary>
    /// 雙按鈕的取消按鈕點位
    /// </summary>
    public GameObject dBtnCancelPoint;

    #endregion // 互動式訊息方塊專用之物件連結

    /// <summary>
    /// 欄位
    /// </summary>
    public GameObject title;

    /// <summary>
    /// 標題文字
    /// </summary>
    public GameObject titleLabel;
    
    /// <summary>
    /// 內文訊息文字
    /// </summary>
    public GameObject infomationLabel;

    /// <summary>
    /// 內文確認文字
    /// </summary>
    public GameObject checkInfoLabel;

    /// <summary>
    /// 內文警示文字
    /// </summary>
    public GameObject warningInfoLabel;

    /// <summary>
    /// 確定按鈕
    /// </summary>
    public GameObject okButton;
    /// <summary>
    /// okLabel and okIcon are two alternative faces of the OK button: ShowInput turns on the icon
    /// when showBtnIcon is set or okString is empty and shows the caption otherwise, while several
    /// factories force the label on and the icon off.
    /// </summary>
    public GameObject okLabel;
    public GameObject okIcon;

    /// <summary>
    /// 取消按鈕
    /// </summary>
    public GameObject cancelButton;
    /// <summary>
    /// The cancel pair follows the same rule as the OK pair; ShowInput, ShowGiftBagList and
    /// ShowAccountBind choose between caption and icon.
    /// </summary>
    public GameObject cancelLabel;
    public GameObject cancelIcon;

    /// <summary>
    /// 內容框
    /// </summary>
    public GameObject contentBG;

    /// <summary>
    /// 整個物件框
    /// </summary>
    public GameObject tweenObject;

    /// <summary>
    /// OK按鈕對應方法
    /// </summary>
    public Action OKFunction;

    /// <summary>
    /// 取消按鈕對應方法
    /// </summary>
    public Action CancelFunction;

    /// <summary>
    /// Set only when ShowDoubleBtnMesageBox receives a non-null QandA action, which only
    /// ShowWipeMessage passes; OnQandAClick runs it once SetButtonProperty has wired QandABtn in
    /// two-button mode.
    /// </summary>
    public Action QandAFunction;

    /// <summary>
    /// 單一按鈕對應方法
    /// </summary>
    public Action SingleBtnFunction;

    /// <summary>
    /// Both card-loading methods do nothing to the head icon unless this is set;
    /// ShowNonBtnCardMesageBox instantiates it for any CardInfoID other than 1.
    /// </summary>
    public GameObject CardPrefabs;

    /// <summary>
    /// The checkbox overloads and ShowAccountBind activate it and set its UICheckbox eventReceiver
    /// and functionName to the caller's object and function name.
    /// </summary>
    public GameObject TipCheckBox;

    /// <summary>
    /// Instantiated as the head icon instead of CardPrefabs when ShowNonBtnCardMesageBox is given
    /// CardInfoID 1.
    /// </summary>
    public GameObject CardGoldPrefabs;

    /// <summary>
    /// Instantiated by ShowGlegMesageBox as its head icon.
    /// </summary>
    public GameObject CardGlegPrefabs;

    /// <summary>
    /// 內文訊息文字
    /// </summary>
    public GameObject AmountInfo;

    /// <summary>
    /// Activated only by the card-sell Show overload; it holds the add, subtract and max buttons
    /// and the quantity labels declared below.
    /// </summary>
    public GameObject ItemQuantitySelect;

    /// <summary>
    /// 簡易售出銷毀背景
    /// </summary>
    public GameObject SellEnterView;

    /// <summary>
    /// Activated only when the return-item Show overload is called with isWeaponSell set.
    /// </summary>
    public GameObject SellWeaponView;

    /// <summary>
    /// May be null in a prefab; SetButtonProperty wires it to OnQandAClick only when present and
    /// only in two-button mode.
    /// </summary>
    public GameObject QandABtn;

    /// <summary>
    /// The card-sell overload adds click handlers to these three buttons that clamp the quantity to
    /// the range 1 to card.Amount and recompute ReturnSilverCoin.
    /// </summary>
    public UIButton AddItemQuantity;
    public UIButton SubItemQuantity;
    public UIButton MaxItemQuantity;
    /// <summary>
    /// ItemQuantity mirrors _Quantity through the GetItemQuantity setter; ItemMaxQuantity shows the
    /// cap as MAX(n).
    /// </summary>
    public UILabel ItemQuantity;
    public UILabel ItemMaxQuantity;
    /// <summary>
    /// Shared by both sell overloads: the card-sell box shows unit coin times quantity, the
    /// return-item box shows its Coin argument as given.
    /// </summary>
    public UILabel ReturnSilverCoin;

    /// <summary>
    /// 武器售出銷毀的數量
    /// </summary>
    public UILabel SellWeaponReturnSilverCoin;

    /// <summary>
    /// 武器售出銷毀的物品
    /// </summary>
    public UIGrid SellWeaponItemGride;

    /// <summary>
    /// 武器售出銷毀的返回物品
    /// </summary>
    public UIGrid SellWeaponReturnItemGride;

    /// <summary>
    /// Parallel to ReturnCardButton: slot i pairs a count label with a card button, and the
    /// return-item overload fills slot i for each i below ReturnItem.Count, so ReturnCardButton
    /// needs at least as many entries as the slots that get filled.
    /// </summary>
    public List<UILabel> ReturnItemCount;
    public List<CardButton> ReturnCardButton;

    /// <summary>
    /// Created only by ShowNonBtnCardMesageBox and ShowGlegMesageBox, and only when CardPrefabs is
    /// set; ShowGiftBagChooseCount, ShowCardpeddler and ShowCardDetail move and scale it right
    /// after calling the card method, so they depend on that prefab field being assigned.
    /// </summary>
    private CardButton headIcon = null;
    /// <summary>
    /// The TouchScrollPanel found under the UI camera; Start locks its scrolling while this box
    /// exists and OnDestroy unlocks it.
    /// </summary>
    private TouchScrollPanel ScrollPanel = null;
    private Camera uiCamera = null;
    /// <summary>
    /// Backing value of GetItemQuantity; the card-sell overload starts it at 1 and its buttons keep
    /// it between 1 and the card's amount.
    /// </summary>
    private int _Quantity;

    /// <summary>
    /// 進場時播放的Animation Clip
    /// </summary>
    public AnimationClip pageIn;

    /// <summary>
    /// 退場時播放的Animation Clip
    /// </summary>
    public AnimationClip pageOut;
    #region Input
    /// <summary>
    /// Whether this object is active decides if OnOKClick and OnDestroy copy the typed text into
    /// the static InputValue; ShowInput places it at y -25 when atConfig is set and at y -4
    /// otherwise.
    /// </summary>
    public GameObject InputGo;
    /// <summary>
    /// ShowInput puts the hint text here and shows it when the hint is non-empty, hiding it
    /// otherwise.
    /// </summary>
    public GameObject InputInfo;

    /// <summary>
    /// The reward block used only by ShowIcon, which activates IconReward and fills the info text,
    /// icon sprite and number in place of the normal info label.
    /// </summary>
    public GameObject IconReward;
    public UILabel rewardInfo;
    public UISprite rewardIcon;
    public UILabel rewardNumber;
    #endregion
    #region ChooseBox
    public int chooseCount = 0;
    public int chooseHeroID = 0;
    #endregion

    /// <summary>
    /// Starts true; ShowNonBtnMesageBox and ShowNonBtnCardMesageBox clear it so Start hides both
    /// buttons, and the single and double button methods set it back. Order matters: a factory that
    /// calls the card method and then a button method ends with buttons shown.
    /// </summary>
    private bool hasBtn = true;

    /// <summary>
    /// Height offset for button-less boxes; the two non-button methods add it to the content
    /// background's height inside a local vector.
    /// </summary>
    private float nonBtnBGSizeAdd = -40.0f;

    /// <summary>
    /// 進場特效名稱
    /// </summary>
    string pageInName = "PageIn";

    /// <summary>
    /// 退場特效名稱
    /// </summary>
    string pageOutName = "PageOut";

    /// <summary>
    /// 頁面動畫時間
    /// </summary>
    float animationDuration = 0.25f;

    #region Ticket
    /// <summary>
    /// Static, so the value from the last ShowInputMessageBox call also governs the input placement
    /// of every later ShowInput call, including the error and empty-input boxes.
    /// </summary>
    static bool atConfig = false;
    /// <summary>
    /// Starts false; the three input wrappers set it to true and nothing in the class sets it back,
    /// so once any of them has run, ShowInput shows icons instead of captions on every later box
    /// with non-empty button text.
    /// </summary>
    static bool showBtnIcon = false;
    #endregion
    /// <summary>
    /// Z depths for new boxes; CheckPos steps the selected one by -10 before each box is placed.
    /// thisPos goes -59, -69, and so on to -399, then the step to -409 passes the limit and it
    /// restarts at -250.
    /// </summary>
    private static int thisPos = -49;
    /// <summary>
    /// pushPos goes -260, -270, and so on to -390; the next step gives -400, which resets it to
    /// -250, so that box sits at -250. Each cancel through MsgTempObject gives 10 back.
    /// </summary>
    private static int pushPos = -250;

    private static int InputMaxChars = 16;

    /// <summary>
    /// Chooses which counter CheckPos and CancelDelegate step. Factories that take a GameObject
    /// parent set it true and panel-based ones set it false; ShowHeroBagChooseOne leaves it as the
    /// previous factory set it.
    /// </summary>
    private static bool UseThisShow = false;

    private static GameObject scrollView;
    private static GameObject scrollBar;
    private static GameObject scrollPanel;

    /// <summary>
    /// Static text for callers to read inside or after an input box's OK action; written by
    /// OnOKClick before the OK action runs and, when non-empty, again by OnDestroy.
    /// </summary>
    public static string InputValue;

    /// <summary>
    /// Called by every factory before it positions its box, so successive boxes stack at different
    /// depths; the counter chosen by UseThisShow wraps from -400 back to -250.
    /// </summary>
    private static void CheckPos()
    {
        if (!UseThisShow)
        {
            pushPos += -10;

            if (pushPos <= -400)
            {
                pushPos = -250;
            }
        }
        else
        {
            thisPos += -10;

            if (thisPos <= -400)
            {
                thisPos = -250;
            }
        }
    }

    /// <summary>
    /// Shows a box with an optional card icon. A CardInfoID above 100 always gives a button-less
    /// card box and the actions are ignored. Otherwise the action count picks the mode, and with no
    /// actions CardInfoID 1 gives the gold-coin card while any other value gives plain text.
    /// Example: ShowCard(info, panel, 1) shows the gold icon without buttons; ShowCard(info, panel,
    /// 5, ok) shows one button and no card.
    /// </summary>
    public static UIMessageBox ShowCard(UIMessageBoxInfo info, UIPanel parentPanel, int CardInfoID, params System.Action[] okCancelDelegate)
    {
        UseThisShow = false;

        // Must run before the position line below, which reads the freshly stepped pushPos.
        CheckPos();
        // Instantiating an active prefab runs its Awake at once, which raises this panel's depth;
        // Start, which reads the values set below, runs on a later frame.
        GameObject go_AddChild = NGUITools.AddChild(parentPanel.gameObject, Resources.Load("UILocal/Prefabs/UIMessageBox") as GameObject);
        go_AddChild.layer = LayerMask.NameToLayer("Default");

        // The true argument includes inactive children, so parts activated later (input, checkbox,
        // sell views, reward block) end up on the same layer too.
        foreach (var t in go_AddChild.GetComponentsInChildren<Transform>(true))
        {
            t.gameObject.layer = go_AddChild.layer;
        }

        // x and y are relative to the parent panel; z is the depth CheckPos just produced.
        go_AddChild.transform.localPosition = new Vector3(0f, -30f, pushPos);

        
      
        // The helper keeps the caller's actions and the box; the box gets its OKDelegate and
        // CancelDelegate, so a click runs the caller's action and then schedules the box's
        // destruction.
        MsgTempObject msgControl = new MsgTempObject();
        msgControl.msgBox = go_AddChild.GetComponent<UIMessageBox>();

        if (CardInfoID > 100)
        {
            msgControl.msgBox.ShowNonBtnCardMesageBox(info, CardInfoID);
        }
        else
        {
            if (okCancelDelegate == null || okCancelDelegate.Length == 0)
            {
                // 以第二個input來做判斷
                if (CardInfoID == 1) // 遊戲幣
                {
                    msgControl.msgBox.ShowNonBtnCardMesageBox(info, CardInfoID);
                }
                else
                {
                    msgControl.msgBox.ShowNonBtnMesageBox(info);
                }
            }
            // 只有一個委派的時候，以單一按鈕方法進行顯示
            else if (okCancelDelegate.Length == 1)
            {
                msgControl.OK = okCancelDelegate[0];
                msgControl.msgBox.ShowSingleBtnMesageBox(info, msgControl.OKDelegate);
            }
            // 有兩個委派的時候，以雙按鈕方法進行顯示
            else
            {
                msgControl.OK = okCancelDelegate[0];
                msgControl.Cancel = okCancelDelegate[1];
                msgControl.msgBox.ShowDoubleBtnMesageBox(info, msgControl.OKDelegate, msgControl.CancelDelegate);
            }
        }


        // Marks the blur object inside the prefab as belonging to a message box; skipped when the
        // prefab has none.
        BlurObj blurObj = go_AddChild.GetComponentInChildren<BlurObj>();

        if (blurObj)
        {
            blurObj.IsMessageBox = true;
        }

        return msgControl.msgBox;
    }

    /// <summary>
    /// 用來單純讓Ticket使用，並可以設定圖片大小以及顯示的圖片名稱
    /// </summary>
    /// <param name="info"></param>
    /// <param name="parentPanel"></param>
    /// <param name="okCancelDelegate"></param>
    /// <returns></returns>
    public static UIMessageBox ShowSmallHelper(UIMessageBoxInfo info, UIPanel parentPanel, params System.Action[] okCancelDelegate)
    {
        // Expects one or two actions: one gives a single button, any other count takes the
        // two-button branch, which reads indexes 0 and 1 and so throws for an empty array and
        // ignores a third entry.
        UseThisShow = false;

        CheckPos();
        GameObject go_AddChild = NGUITools.AddChild(parentPanel.gameObject, Resources.Load("UILocal/Prefabs/UIMessageBox") as GameObject);
        go_AddChild.layer = LayerMask.NameToLayer("Default");

        foreach (var t in go_AddChild.GetComponentsInChildren<Transform>(true))
        {
            t.gameObject.layer = go_AddChild.layer;
        }

        go_AddChild.transform.localPosition = new Vector3(0f, -30f, pushPos);

        // A fixed depth of 20 replaces the one Awake computed to sit above other boxes.
        go_AddChild.GetComponent<UIPanel>().depth = 20;

        MsgTempObject msgControl = new MsgTempObject();
        msgControl.msgBox = go_AddChild.GetComponent<UIMessageBox>();

        if (okCancelDelegate.Length == 1)
        {
            msgControl.OK = okCancelDelegate[0];
            msgControl.msgBox.ShowSingleBtnMesageBox(info, msgControl.OKDelegate);
        }
        else
        {
            msgControl.OK = okCancelDelegate[0];
            msgControl.Cancel = okCancelDelegate[1];
            msgControl.msgBox.ShowDoubleBtnMesageBox(info, msgControl.OKDelegate, msgControl.CancelDelegate);
        }
        // Moves the title up and enlarges the content background to 700 by 555 to hold the
        // scrolling text.
        msgControl.msgBox.title.transform.localPosition = new Vector3(0f, 234f, 0f);
        msgControl.msgBox.contentBG.GetComponent<UISprite>().width = 700;
        msgControl.msgBox.contentBG.GetComponent<UISprite>().height = 555;

        BlurObj blurObj = go_AddChild.GetComponentInChildren<BlurObj>();

        if (blurObj)
        {
            blurObj.IsMessageBox = true;
        }

        // Deferred a frame because Start's SetButtonProperty moves the OK button onto its preset
        // point; a position set now would be overwritten.
        CDaemon.CallAfterOneFrame(() => {
            msgControl.msgBox.okButton.transform.localPosition = new Vector3(300f, 227f, 0f);
        });
        // The OK button becomes a 45 by 45 sprite; giving the hover, pressed and disabled states
        // the same sprite name keeps the image fixed in every state.
        msgControl.msgBox.okIcon.SetActive(false);
        UISprite okSprite = msgControl.msgBox.okButton.transform.FindChild("Background").gameObject.GetComponent<UISprite>();
        okSprite.width = 45;
        okSprite.height = 45;
        okSprite.spriteName = "kf_n1_p022";
        msgControl.msgBox.okButton.GetComponent<UIButton>().hoverSprite = "kf_n1_p022";
        msgControl.msgBox.okButton.GetComponent<UIButton>().pressedSprite = "kf_n1_p022";
        msgControl.msgBox.okButton.GetComponent<UIButton>().disabledSprite = "kf_n1_p022";

        // The built-in label is hidden and the text goes into a ScrollText prefab under
        // tweenObject, so it scrolls and moves along with the box's entry effect.
        msgControl.msgBox.infomationLabel.SetActive(false);
        GameObject InformationObject = NGUITools.AddChild(go_AddChild.GetComponent<UIMessageBox>().tweenObject, Resources.Load("UILocal/Prefabs/ScrollText") as GameObject);
        UILabel NewInformationLabel = InformationObject.GetComponentInChildren<UILabel>();
        NewInformationLabel.text = info.infomation;
      
        

        // Scrollbars are refreshed 0.1 s later, after the new label has its text; the ScrollText
        // prefab must contain a ScrollPanel for this call.
        CDaemon.DelayCall(0.1f, () => {
            InformationObject.GetComponentInChildren<ScrollPanel>().ScrollView.UpdateScrollbars();
      
        });
        return msgControl.msgBox;
    }

    /// <summary>
    /// Shows gift-bag contents as a scrolling grid of card buttons, non-card rewards first and then
    /// the cards. It needs one or two actions, as ShowSmallHelper does. Filling the grid consumes
    /// NonCards, removing keys and zeroing list entries, so the caller's dictionary is changed
    /// afterwards.
    /// </summary>
    public static UIMessageBox ShowGiftBagInfo(UIMessageBoxInfo info, UIPanel parentPanel, int GiftID,Dictionary<Quest.Reward,List<int>> NonCards,List<Card>Cards, int presentType, params System.Action[] okCancelDelegate)
    {
        UseThisShow = false;

        CheckPos();

        // With no parent panel the box goes under the object tagged UICamera.
        GameObject go_AddChild = NGUITools.AddChild((parentPanel != null) ? parentPanel.gameObject : GameObject.FindGameObjectWithTag("UICamera"), Resources.Load("UILocal/Prefabs/UIMessageBox") as GameObject);
        go_AddChild.layer = LayerMask.NameToLayer("Default");

        foreach (var t in go_AddChild.GetComponentsInChildren<Transform>(true))
        {
            t.gameObject.layer = go_AddChild.layer;
        }

        go_AddChild.transform.localPosition = new Vector3(0f, -30f, pushPos);

        go_AddChild.GetComponent<UIPanel>().depth = 20;

        MsgTempObject msgControl = new MsgTempObject();
        msgControl.msgBox = go_AddChild.GetComponent<UIMessageBox>();

        if (okCancelDelegate.Length == 1)
        {
            msgControl.OK = okCancelDelegate[0];
            msgControl.msgBox.ShowSingleBtnMesageBox(info, msgControl.OKDelegate);
        }
        else
        {
            msgControl.OK = okCancelDelegate[0];
            msgControl.Cancel = okCancelDelegate[1];
            msgControl.msgBox.ShowDoubleBtnMesageBox(info, msgControl.OKDelegate, msgControl.CancelDelegate);
        }
       
        // Background 445 wide and 580 tall, title at y 245, to fit the grid.
        msgControl.msgBox.contentBG.GetComponent<UISprite>().height = 580;
        msgControl.msgBox.contentBG.GetComponent<UISprite>().width = 445;
        msgControl.msgBox.title.transform.localPosition = new Vector3(0f, 245f, 0f);

        BlurObj blurObj = go_AddChild.GetComponentInChildren<BlurObj>();

        if (blurObj)
        {
            blurObj.IsMessageBox = true;
        }

        // Deferred a frame for the same reason as in ShowSmallHelper: Start would otherwise move
        // the OK button back onto its preset point.
        CDaemon.CallAfterOneFrame(() => {msgControl.msgBox.okButton.transform.localPosition = new Vector3(0f, -192f, 0f);
        });
        msgControl.msgBox.okIcon.SetActive(false);
        msgControl.msgBox.okLabel.SetActive(true);

        // Counts grid slots for non-card rewards: one per key, except Pvp and Escort, which take
        // one per non-zero entry. Example: {Silver: [500], Pvp: [0, 3, 0, 2]} gives 1 + 2 = 3
        // slots.
        int nonCareCount = 0; //到時候要去除的數量
        foreach(Quest.Reward t in NonCards.Keys)
        {
            if (t == Quest.Reward.Pvp)
            {
                for (int i = 0; i < NonCards[t].Count; i++)
                {
                    if (NonCards[t][i] != 0)
                    {
                        nonCareCount += 1;
                    }
                }
            }
            else if(t == Quest.Reward.Escort)
            {
                for(int i = 0; i < NonCards[t].Count; i++)
                {
                    if(NonCards[t][i] != 0)
                    {
                        nonCareCount += 1;
                    }
                }
            }
            else
            {
                nonCareCount += 1;
            }
        }
        // The GiftBagContains prefab must carry a WidgetsCollector whose first entry holds a
        // ScrollPanel; otherwise _scrollPanel is null and the init call throws.
        GameObject InformationObject = NGUITools.AddChild(go_AddChild.GetComponent<UIMessageBox>().tweenObject, Resources.Load("UILocal/Prefabs/GiftBagContains") as GameObject);
        WidgetsCollector collector = InformationObject.GetComponent<WidgetsCollector>();
        ScrollPanel _scrollPanel = collector ? (collector.collects[0] as GameObject).GetComponent<ScrollPanel>() : null;
        // Creates one CardButton per slot in a vertical list; indexes below nonCareCount are
        // reward slots and the rest map to Cards.
        List<GameObject> list = _scrollPanel.init(nonCareCount + Cards.Count, Resources.Load("UILocal/Prefabs/CardButton") as GameObject, UIScrollView.Movement.Vertical, UIWidget.Pivot.Top, true);

        // Each reward slot strips the card look down to a plain icon, then takes the first reward
        // still in NonCards in the order Silver, Gold, Exp, Ticket, Pvp, Guild, Escort and removes
        // it. A key outside that chain is counted above but never consumed, so its slot keeps the
        // prefab's icon.
        for (int i = 0; i < nonCareCount; ++i)
        {
            if (list[i] != null)
            {
                CardButton cardButton = list[i].GetComponent<CardButton>();
                if (null != cardButton) // 如果有找到就對它進行顯示
                {
                    cardButton.stater.SetActive(false);
                    cardButton.EnableSurpassPoint(false);
                    cardButton.cardLV.gameObject.SetActive(false);
                    cardButton.cardLVBackGround.gameObject.SetActive(false);
                    cardButton.ShowCardAmound(false);
                    cardButton.ForegroundSprite.gameObject.SetActive(false);
                    cardButton.bottomInfo.SetActive(false);
                    cardButton.centerInfo.SetActive(false);
                    cardButton.campIcon.SetActive(false);
                    cardButton.rankIcon.SetActive(true);
                    cardButton.rankIcon.GetComponent<UISprite>().spriteName = "k02_p7";
                    cardButton.rankUpIcon.gameObject.SetActive(false);
                    cardButton.refineLv.gameObject.SetActive(false);
                    cardButton.refineLvBackGround.gameObject.SetActive(false);
                    if (NonCards.ContainsKey(Quest.Reward.Silver))
                    {
                        cardButton.cardIcon.GetComponent<UITexture>().mainTexture = Resources.Load("Texture/Icon/ICON_money01") as Texture;
                        NonCards.Remove(Quest.Reward.Silver);
                    }
                    else if (NonCards.ContainsKey(Quest.Reward.Gold)) {
                        cardButton.cardIcon.GetComponent<UITexture>().mainTexture = Resources.Load("UILocal/Texture/present_gold") as Texture;
                        NonCards.Remove(Quest.Reward.Gold);
                    }
                    else if (NonCards.ContainsKey(Quest.Reward.Exp))
                    {
                        cardButton.cardIcon.GetComponent<UITexture>().mainTexture = Resources.Load("Texture/Icon/Quest18") as Texture;
                        NonCards.Remove(Quest.Reward.Exp);
                    }
                    else if (NonCards.ContainsKey(Quest.Reward.Ticket))
                    {
                        cardButton.cardIcon.GetComponent<UITexture>().mainTexture = Resources.Load("Texture/Icon/ticket") as Texture;
                        NonCards.Remove(Quest.Reward.Ticket);
                    }
                    else if (NonCards.ContainsKey(Quest.Reward.Pvp))
                    {
                        // Pvp entries are taken one per slot from index 0 to 3, each zeroed once
                        // shown; the key is removed when no non-zero entry is left. Find returns
                        // the default 0 when nothing matches, which is what the emptiness check
                        // relies on.
                        if (NonCards[Quest.Reward.Pvp][0] != 0)
                        {
                            cardButton.cardIcon.GetComponent<UITexture>().mainTexture = Resources.Load("Texture/Icon/kf_n1_p037_2_icon") as Texture;
                            NonCards[Quest.Reward.Pvp][0] = 0;
                        }
                        else if(NonCards[Quest.Reward.Pvp][1] != 0)
                        {
                            cardButton.cardIcon.GetComponent<UITexture>().mainTexture = Resources.Load("Texture/Icon/kf_n1_p037_icon") as Texture;
                            NonCards[Quest.Reward.Pvp][1] = 0;
                        }
                        else if(NonCards[Quest.Reward.Pvp][2] != 0)
                        {
                            cardButton.cardIcon.GetComponent<UITexture>().mainTexture = Resources.Load("Texture/Icon/kf_n1_p057_icon") as Texture;
                            NonCards[Quest.Reward.Pvp][2] = 0;
                        }
                        else if(NonCards[Quest.Reward.Pvp][3] != 0)
                        {
                            cardButton.cardIcon.GetComponent<UITexture>().mainTexture = Resources.Load("Texture/Icon/kf_n1_p095_icon") as Texture;
                            NonCards[Quest.Reward.Pvp][3] = 0;
                        }
                        if(NonCards[Quest.Reward.Pvp].Find(x => x != 0) == 0)
                        {
                            NonCards.Remove(Quest.Reward.Pvp);
                        }
                    }
                    else if (NonCards.ContainsKey(Quest.Reward.Guild) )
                    {
                        cardButton.cardIcon.GetComponent<UITexture>().mainTexture = Resources.Load("Texture/Icon/kf_n1_p038_icon") as Texture;
                        NonCards.Remove(Quest.Reward.Guild);
                    }
                    else if (NonCards.ContainsKey(Quest.Reward.Escort))
                    {
                        // Escort works the same way over its first two entries, one slot per
                        // non-zero entry.
                        if (NonCards[Quest.Reward.Escort][0] != 0)
                        {
                            cardButton.cardIcon.GetComponent<UITexture>().mainTexture = Resources.Load("Texture/Icon/kf_n1_p097_icon") as Texture;
                            NonCards[Quest.Reward.Escort][0] = 0;
                        }
                        else if (NonCards[Quest.Reward.Escort][1] != 0)
                        {
                            cardButton.cardIcon.GetComponent<UITexture>().mainTexture = Resources.Load("Texture/Icon/kf_n1_p096_icon") as Texture;
                            NonCards[Quest.Reward.Escort][1] = 0;
                        }
                        if (NonCards[Quest.Reward.Escort].Find(x => x != 0) == 0)
                        {
                            NonCards.Remove(Quest.Reward.Escort);
                        }
                    }
                }              
            }
        }
        // Card slots follow the reward slots; slot i shows Cards[i - nonCareCount]. Example: 3
        // reward slots and 2 cards give 5 slots, and slot 4 shows Cards[1].
        for(int i = nonCareCount; i < list.Count; ++i)
        {
            if (list[i] != null)
            {
                CardButton cmpCardButton = list[i].GetComponent<CardButton>();
                if (null != cmpCardButton) // 如果有找到就對它進行顯示
                {
                    CardButton.Property property = new CardButton.Property();

                    int Valued = i - nonCareCount;
                    property.card = Cards[Valued];
                    property.enableState = CardEnable.Normal;
                    property.isUsing = false;
                    property.sortType = SortType.INT;
                    property.isLockShow = false;
                    property.isBottomShow = false;

                    cmpCardButton.ShowCardButton(property, false);
                    cmpCardButton.EnableSurpassPoint(false);
                    cmpCardButton.cardLV.gameObject.SetActive(false);
                    cmpCardButton.cardLVBackGround.gameObject.SetActive(false);
                    // presentType 1 shows the amount badge, using the fragment count for fragment
                    // cards; 2 hides it; any other value leaves what ShowCardButton set.
                    if (presentType == 1)
                    {
                        cmpCardButton.ShowCardAmound(true);
                        if (Cards[Valued].IsFragment)
                        {
                            cmpCardButton._cardAmount.text = Cards[Valued].fragment.ToString();
                        }
                    }
                    else if (presentType == 2)
                    {
                        cmpCardButton.ShowCardAmound(false);
                    }

                    UIButton btn = cmpCardButton.gameObject.GetComponent<UIButton>();
                    // cmpCardButton is declared inside the loop, so each click handler captures
                    // its own button. A click opens ShowCardDetail with the card's name and
                    // translated introduction, passing two empty actions so that box gets two
                    // buttons.
                    EventDelegate.Add(btn.onClick, () =>
                    {
                        
                        UIMessageBoxInfo cardInfo = new UIMessageBoxInfo();
                        cardInfo.title = CommonData.Instance.TranslatedString(5110022); //卡片介紹
                        cardInfo.infomation = cmpCardButton.ButtonCard.Info.Name; //第一行，卡名
                        string nextLine = null;

                        nextLine =
                            CommonData.Instance.TranslatedString(
                                CommonData.Instance.CardAppearanceTable.Data[cmpCardButton.ButtonCard.InfoID]
                                    .Introduction);

                        ShowCardDetail(cardInfo, parentPanel, nextLine, cmpCardButton.ButtonCard.InfoID, () => { }, () => { });
                    });
                }
            }
        }

        // With fewer than 10 entries the list is not scrollable: its drag collider and scroll view
        // are switched off.
        if (list.Count < 10)
        {
            _scrollPanel.ObjCollider.enabled = false;
            _scrollPanel.ScrollView.enabled = false;
        }
        // Scrollbars are refreshed 0.2 s later, after the grid has been filled.
        CDaemon.DelayCall(0.2f, () => {
            _scrollPanel.ScrollView.UpdateScrollbars();

        } );
        return msgControl.msgBox;
    }

    /// <summary>
    /// Shows a card icon with an itemChooseCount counter for picking a quantity. The card method
    /// runs first in every case so headIcon exists for the repositioning below, and the button
    /// method that follows sets hasBtn back after the card method cleared it.
    /// </summary>
    public static UIMessageBox ShowGiftBagChooseCount(UIMessageBoxInfo info, UIPanel parentPanel, int CardInfoID,int Count,int maxCount, params System.Action[] okCancelDelegate)
    {
        UseThisShow = false;

        CheckPos();
        GameObject go_AddChild = NGUITools.AddChild((parentPanel != null) ? parentPanel.gameObject : GameObject.FindGameObjectWithTag("UICamera"), Resources.Load("UILocal/Prefabs/UIMessageBox") as GameObject);
        go_AddChild.layer = LayerMask.NameToLayer("Default");

        foreach (var t in go_AddChild.GetComponentsInChildren<Transform>(true))
        {
            t.gameObject.layer = go_AddChild.layer;
        }

        go_AddChild.transform.localPosition = new Vector3(0f, -30f, pushPos);

        // Depth 48 here and 49 for the counter panel below, so the counter draws above the box.
        go_AddChild.GetComponent<UIPanel>().depth = 48;

        MsgTempObject msgControl = new MsgTempObject();
        msgControl.msgBox = go_AddChild.GetComponent<UIMessageBox>();
        msgControl.msgBox.ShowNonBtnCardMesageBox(info, CardInfoID);
        if (okCancelDelegate == null || okCancelDelegate.Length == 0)
        {
            // 以第二個input來做判斷
            if (CardInfoID == 1) // 遊戲幣
            {
                msgControl.msgBox.ShowNonBtnCardMesageBox(info, CardInfoID);
            }
            else
            {
                msgControl.msgBox.ShowNonBtnMesageBox(info);
            }
        }
        // 只有一個委派的時候，以單一按鈕方法進行顯示
        else if (okCancelDelegate.Length == 1)
        {
            msgControl.OK = okCancelDelegate[0];
            msgControl.msgBox.ShowSingleBtnMesageBox(info, msgControl.OKDelegate);
        }
        // 有兩個委派的時候，以雙按鈕方法進行顯示
        else
        {
            msgControl.OK = okCancelDelegate[0];
            msgControl.Cancel = okCancelDelegate[1];
            msgControl.msgBox.ShowDoubleBtnMesageBox(info, msgControl.OKDelegate, msgControl.CancelDelegate);
        }

        BlurObj blurObj = go_AddChild.GetComponentInChildren<BlurObj>();

        if (blurObj)
        {
            blurObj.IsMessageBox = true;
        }

        // Deferred a frame so Start's SetButtonProperty, which moves both buttons to their preset
        // points, does not overwrite OK at x 100 and cancel at x -100.
        CDaemon.CallAfterOneFrame(() => {
            msgControl.msgBox.okButton.transform.localPosition = new Vector3(100f, -130f, 0f);
            msgControl.msgBox.cancelButton.transform.localPosition = new Vector3(-100f, -130f, 0f);
        });
        msgControl.msgBox.headIcon.gameObject.transform.localPosition = new Vector3(-120f, 80f, 0f);
        msgControl.msgBox.headIcon.gameObject.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
        msgControl.msgBox.title.transform.localPosition = new Vector3(0f, 180f, 0f);
        msgControl.msgBox.contentBG.GetComponent<UISprite>().width = 496;
        msgControl.msgBox.contentBG.GetComponent<UISprite>().height = 450;

        // The counter prefab is added under tweenObject and given this box, so it moves with the
        // box and can reach its members.
        GameObject InformationObject = NGUITools.AddChild(go_AddChild.GetComponent<UIMessageBox>().tweenObject, Resources.Load("UILocal/Prefabs/itemChooseCount") as GameObject);
        itemChooseCount Choosebox = InformationObject.GetComponent<itemChooseCount>();
        Choosebox.uiMessageBox = go_AddChild.GetComponent<UIMessageBox>();
        InformationObject.transform.localPosition = new Vector3(0f, 80f, 0f);
        InformationObject.GetComponent<UIPanel>().depth = 49;
        // Fills maxCount into translated pattern 5000208; the counter receives Count and maxCount
        // as its starting and maximum values, and its card name comes from a default card built
        // for CardInfoID.
        Choosebox.currentCount.text = string.Format(MainUIGeneral.FormatString(5000208),maxCount.ToString()); 
        
        Choosebox.cardName.text = MainUIGeneral.GenerateDefaultCard(CardInfoID,false).Info.Name;
        Choosebox.chooseCount = Count;
        Choosebox.maxCount = maxCount;
        return msgControl.msgBox;
    }

    /// <summary>
    /// Shows a horizontal list of hero cards to pick from. It does not set UseThisShow, so CheckPos
    /// steps whichever counter the previous factory chose. Only the two-action form sets a button
    /// mode: OK gets no action and is hidden a frame later, and the second action becomes the
    /// cancel action.
    /// </summary>
    public static UIMessageBox ShowHeroBagChooseOne(UIMessageBoxInfo info, UIPanel parentPanel, int CardInfoID, int Count,List<Card> heroCards,params System.Action[] okCancelDelegate)
    {
        CheckPos();

        GameObject go_AddChild = NGUITools.AddChild((parentPanel != null) ? parentPanel.gameObject : GameObject.FindGameObjectWithTag("UICamera"), Resources.Load("UILocal/Prefabs/UIMessageBox") as GameObject);
        go_AddChild.layer = LayerMask.NameToLayer("Default");

        foreach (var t in go_AddChild.GetComponentsInChildren<Transform>(true))
        {
            t.gameObject.layer = go_AddChild.layer;
        }

        go_AddChild.transform.localPosition = new Vector3(0f, -15f, pushPos);

        // A fixed depth of 20 replaces the one Awake computed.
        go_AddChild.GetComponent<UIPanel>().depth = 20;

        MsgTempObject msgControl = new MsgTempObject();
        msgControl.msgBox = go_AddChild.GetComponent<UIMessageBox>();

        if (okCancelDelegate.Length == 1)
        {
            msgControl.OK = null;
        }
        else if (okCancelDelegate.Length == 2)
        {
            msgControl.OK = null;
            msgControl.Cancel = okCancelDelegate[1];
            msgControl.msgBox.ShowDoubleBtnMesageBox(info, msgControl.OKDelegate, msgControl.CancelDelegate);
        }

        BlurObj blurObj = go_AddChild.GetComponentInChildren<BlurObj>();

        if (blurObj)
        {
            blurObj.IsMessageBox = true;
        }

        // Hides OK and moves cancel to the lower left after Start has placed the buttons.
        CDaemon.CallAfterOneFrame(() => {
            msgControl.msgBox.okButton.SetActive(false);
            msgControl.msgBox.cancelButton.transform.localPosition = new Vector3(-150f, -231f, 0f);
        });
        // Background 950 by 645 and title at y 280 to fit the hero list.
        msgControl.msgBox.contentBG.transform.localPosition = new Vector3(0f, 4f, 0f);
        msgControl.msgBox.contentBG.GetComponent<UISprite>().height = 645;
        msgControl.msgBox.contentBG.GetComponent<UISprite>().width = 950;
        msgControl.msgBox.title.transform.localPosition = new Vector3(0f, 280f, 0f);

        GameObject InformationObject = NGUITools.AddChild(go_AddChild.GetComponent<UIMessageBox>().tweenObject, Resources.Load("UILocal/Prefabs/HeroBagList") as GameObject);
        InformationObject.transform.localPosition = new Vector3(0f, 0f, 0f);

        WidgetsCollector collector = InformationObject.GetComponent<WidgetsCollector>();
        // Same prefab requirement as the gift lists: a WidgetsCollector whose first entry holds a
        // ScrollPanel.
        ScrollPanel _scrollPanel = collector ? (collector.collects[0] as GameObject).GetComponent<ScrollPanel>() : null;
        InformationObject.GetComponent<HeroBagList>().uiMessageBox = go_AddChild.GetComponent<UIMessageBox>();
        InformationObject.GetComponent<HeroBagList>().heroBagID = CardInfoID;
        // The collider centre and scroll refresh wait 0.8 s; the closure captures _scrollPanel
        // from this call.
        CDaemon.DelayCall(0.8f, () => {
            _scrollPanel.ObjCollider.center = new Vector3(0f, 28f, 0f);
            _scrollPanel.ScrollView.UpdateScrollbars();
            _scrollPanel.ScrollView.UpdatePosition();
        } );
        int heroAmount = 0;
        // One HeroItem per hero card, laid out horizontally from the top left.
        List<GameObject> list = _scrollPanel.init(heroCards.Count, Resources.Load("UILocal/Prefabs/HeroItem") as GameObject, UIScrollView.Movement.Horizontal, UIWidget.Pivot.TopLeft, true);

        for (int i = 0; i < list.Count; ++i)
        {
            if (list[i] != null)
            {
                CardButton cardButton = list[i].GetComponentInChildren<CardButton>();
                if (null != cardButton) // 如果有找到就對它進行顯示
                {
                    CardButton.Property property = new CardButton.Property();

                    property.card = heroCards[i];
                    property.enableState = CardEnable.Normal;
                    property.isUsing = false;
                    property.sortType = SortType.INT;
                    property.isLockShow = false;
                    property.isBottomShow = false;

                    cardButton.ShowCardButton(property, false);
                    cardButton.EnableSurpassPoint(false);
                    cardButton.cardLV.gameObject.SetActive(false);
                    cardButton.cardLVBackGround.gameObject.SetActive(false);
                    cardButton.ShowCardAmound(false);
                    // Turning off the card's own button and collider means the card itself does
                    // not respond to taps.
                    cardButton.gameObject.GetComponent<UIButton>().enabled = false;
                    cardButton.gameObject.GetComponent<BoxCollider>().enabled = false;
                }

                // Each HeroItem must carry a HeroChooseItem; it receives the name, translated
                // introduction, card ID and this box, with its mark hidden.
                HeroChooseItem heroChoose = list[i].GetComponent<HeroChooseItem>();
                heroChoose.CardName.text = heroCards[i].Info.Name;
                heroChoose.CardDescribe.text = CommonData.Instance.TranslatedString(CommonData.Instance.CardAppearanceTable.Data[heroCards[i].InfoID].Introduction);
                heroChoose.SelectMark.SetActive(false);
                heroChoose.CardID = heroCards[i].InfoID;
                heroChoose.SelectCardID = heroAmount;
                heroChoose.uiMessageBox = go_AddChild.GetComponent<UIMessageBox>();

            }
        }
        return msgControl.msgBox;

    }

    /// <summary>
    /// Shows a reward summary list with a win effect. Rewards are laid out as in ShowGiftBagInfo,
    /// but each row also gets a "name x amount" text, duplicate cards are merged, and the box
    /// height steps with the row count. nonCards is consumed the same way.
    /// </summary>
    public static UIMessageBox ShowGiftBagList(UIMessageBoxInfo info, UIPanel parentPanel, Dictionary<Quest.Reward, List<int>> nonCards,List<Card> GiftGetData,params System.Action[] okCancelDelegate)
    {
        UseThisShow = false;

        CheckPos();
        GameObject go_AddChild = NGUITools.AddChild((parentPanel != null) ? parentPanel.gameObject : GameObject.FindGameObjectWithTag("UICamera"), Resources.Load("UILocal/Prefabs/UIMessageBox") as GameObject);

        // The win effect is added before the layer loop so its particles move to the Default layer
        // too; any cancel caption other than the empty string, null included, hides it.
        GameObject winSFX = NGUITools.AddChild(go_AddChild, Resources.Load("UILocal/Prefabs/WinSfx") as GameObject);
        winSFX.transform.localPosition = new Vector3(0, 0, -580);
        if (info.cancelBtnstring != string.Empty)
        {
            winSFX.SetActive(false);
        }
        go_AddChild.layer = LayerMask.NameToLayer("Default");


        foreach (var t in go_AddChild.GetComponentsInChildren<Transform>(true))
        {
            t.gameObject.layer = go_AddChild.layer;
        }

        go_AddChild.transform.localPosition = new Vector3(0f, -30f, pushPos);

        go_AddChild.GetComponent<UIPanel>().depth = 20;

        MsgTempObject msgControl = new MsgTempObject();
        msgControl.msgBox = go_AddChild.GetComponent<UIMessageBox>();

        bool doubleBtn = false;

        // With a win effect, the OK action first destroys the effect and then runs the caller's
        // action, since a multicast delegate runs in the order added. Action counts other than one
        // or two set no button mode.
        if (okCancelDelegate.Length == 1)
        {
            if (winSFX)
            {
                msgControl.OK = () => { GameObject.Destroy(winSFX);
                };
                msgControl.OK += okCancelDelegate[0];
            }
            else
            {
                msgControl.OK = okCancelDelegate[0];

            }

            msgControl.msgBox.ShowSingleBtnMesageBox(info, msgControl.OKDelegate);

        }
        else if (okCancelDelegate.Length == 2)
        {
            if (winSFX)
            {
                msgControl.OK = () => { GameObject.Destroy(winSFX);
                };
                msgControl.OK += okCancelDelegate[0];
            }
            else
            {
                msgControl.OK = okCancelDelegate[0];

            }

            msgControl.Cancel = okCancelDelegate[1];
            doubleBtn = true;
            msgControl.msgBox.ShowDoubleBtnMesageBox(info, msgControl.OKDelegate, msgControl.CancelDelegate);
        }
        int nonCareCount = 0; 

        foreach(Quest.Reward t in nonCards.Keys)
        {
            if (t == Quest.Reward.Pvp)
            {
                for (int i = 0; i < nonCards[t].Count; i++)
                {
                    if (nonCards[t][i] != 0)
                    {
                        nonCareCount += 1;
                    }
                }
            }
            else if(t == Quest.Reward.Escort)
            {
                for(int i = 0; i < nonCards[t].Count; i++)
                {
                    if(nonCards[t][i] != 0)
                    {
                        nonCareCount += 1;
                    }
                }
            }
            else
            {
                nonCareCount += 1;
            }
        }
        // Merges cards by InfoID: the first card of each ID is kept and repeatCard counts
        // occurrences. Example: IDs [7, 7, 9] give target [7, 9] and counts {7: 2, 9: 1}, so card
        // 7's row shows its amount times 2.
        List<Game.Card> target = new List<Game.Card>();
        Dictionary<int, int> repeatCard = new Dictionary<int, int>();
        foreach (Game.Card c in GiftGetData)
        {            
            Game.Card charac = c;
            if (target.Exists(x => x.InfoID == charac.InfoID))
            {
                repeatCard[charac.InfoID] += 1;
            }
            else
            {
                target.Add(charac);
                repeatCard[charac.InfoID] = 1;
            }
        }
        // Layout by entry count: [0] background height, [1] title y, [2] button y, [3] list y.
        // Example: two entries give 480, 195, -143 and -54; zero or one entry uses the first set.
        int[] widgetHeight = new int[4];
        if((nonCareCount+target.Count) < 2)
        {
            widgetHeight[0] = 380;
            widgetHeight[1] = 145;
            widgetHeight[2] = -94;
            widgetHeight[3] = -100;
        }
        else if((nonCareCount + target.Count) == 2)
        {
            widgetHeight[0] = 480;
            widgetHeight[1] = 195;
            widgetHeight[2] = -143;
            widgetHeight[3] = -54;
        }
        else if((nonCareCount + target.Count) > 2)
        {
            widgetHeight[0] = 580;
            widgetHeight[1] = 245;
            widgetHeight[2] = -192;
            widgetHeight[3] = 0;
        }
        msgControl.msgBox.contentBG.GetComponent<UISprite>().height = widgetHeight[0];
        msgControl.msgBox.title.transform.localPosition = new Vector3(0f, widgetHeight[1], 0f);
        
        BlurObj blurObj = go_AddChild.GetComponentInChildren<BlurObj>();



        if (blurObj)
        {
            blurObj.IsMessageBox = true;
            // Only this factory also sets UpdateRQ on the blur object.
            blurObj.UpdateRQ = true;
        }

        // Deferred a frame so Start does not move the buttons back; with two buttons OK sits at x
        // 100 and cancel at x -105, with one OK is centred.
        CDaemon.CallAfterOneFrame(() => { msgControl.msgBox.okButton.transform.localPosition = new Vector3(doubleBtn ? 100 : 0,widgetHeight[2], 0f);
            if (doubleBtn){
                msgControl.msgBox.cancelButton.transform.localPosition = new Vector3(-105f, widgetHeight[2], 0f);
            }
        });
        msgControl.msgBox.okIcon.SetActive(false);
        msgControl.msgBox.okLabel.SetActive(true);

        if (doubleBtn)
        {
            msgControl.msgBox.cancelIcon.SetActive(false);
            msgControl.msgBox.cancelLabel.SetActive(true);
        }


        // OK is disabled when its caption equals translated string 5062014 or 5062015.
        if (info.okString == CommonData.Instance.TranslatedString(5062014) || info.okString == CommonData.Instance.TranslatedString(5062015))
        {
            msgControl.msgBox.okButton.GetComponent<UIButton>().isEnabled = false;
        }


        GameObject InformationObject = NGUITools.AddChild(go_AddChild.GetComponent<UIMessageBox>().tweenObject, Resources.Load("UILocal/Prefabs/GiftBagList") as GameObject);
       
        InformationObject.transform.localPosition = new Vector3(0f, widgetHeight[3], 0f);
        WidgetsCollector collector = InformationObject.GetComponent<WidgetsCollector>();
        ScrollPanel _scrollPanel = collector ? (collector.collects[0] as GameObject).GetComponent<ScrollPanel>() : null;

        // Under three entries the list needs no dragging, so its collider is switched off.
        if ((nonCareCount + target.Count) < 3)
        {
            _scrollPanel.ObjCollider.enabled = false;
        }
        List<GameObject> list = _scrollPanel.init(nonCareCount + target.Count, Resources.Load("UILocal/Prefabs/GiftBagListDetail") as GameObject, UIScrollView.Movement.Vertical, UIWidget.Pivot.Top, true);

        for (int i = 0; i < nonCareCount; ++i)
        {
            if (list[i] != null)
            {
                CardButton cardButton = list[i].GetComponentInChildren<CardButton>();
                if (null != cardButton) 
                {
                    cardButton.stater.SetActive(false);
                    cardButton.EnableSurpassPoint(false);
                    cardButton.cardLV.gameObject.SetActive(false);
                    cardButton.cardLVBackGround.gameObject.SetActive(false);
                    cardButton.ShowCardAmound(false);
                    cardButton.ForegroundSprite.gameObject.SetActive(false);
                    cardButton.bottomInfo.SetActive(false);
                    cardButton.centerInfo.SetActive(false);
                    cardButton.campIcon.SetActive(false);
                    cardButton.rankIcon.SetActive(true);
                    cardButton.rankIcon.GetComponent<UISprite>().spriteName = "k02_p7";
                    cardButton.rankUpIcon.gameObject.SetActive(false);
                    cardButton.refineLv.gameObject.SetActive(false);
                    cardButton.refineLvBackGround.gameObject.SetActive(false);
                    if (nonCards.ContainsKey(Quest.Reward.Silver))
                    {
                        cardButton.cardIcon.GetComponent<UITexture>().mainTexture = Resources.Load("Texture/Icon/ICON_money01") as Texture;
                        // Each GiftBagListDetail row must have a WidgetsCollector whose first
                        // entry carries the row's UILabel; the text reads translated name, " x ",
                        // then the amount.
                        UILabel rewardText = (list[i].GetComponent<WidgetsCollector>().collects[0] as GameObject).GetComponent<UILabel>();
                        rewardText.text = CommonData.Instance.TranslatedString(8000017) + " x " + nonCards[Quest.Reward.Silver][0];
                        nonCards.Remove(Quest.Reward.Silver);
                    }
                    else if (nonCards.ContainsKey(Quest.Reward.Gold))
                    {
                        cardButton.cardIcon.GetComponent<UITexture>().mainTexture = Resources.Load("UILocal/Texture/present_gold") as Texture;
                        UILabel rewardText = (list[i].GetComponent<WidgetsCollector>().collects[0] as GameObject).GetComponent<UILabel>();
                        rewardText.text = CommonData.Instance.TranslatedString(8000018) + " x " + nonCards[Quest.Reward.Gold][0];
                        nonCards.Remove(Quest.Reward.Gold);
                    }
                    else if (nonCards.ContainsKey(Quest.Reward.Exp))
                    {
                        cardButton.cardIcon.GetComponent<UITexture>().mainTexture = Resources.Load("Texture/Icon/Quest18") as Texture;
                        UILabel rewardText = (list[i].GetComponent<WidgetsCollector>().collects[0] as GameObject).GetComponent<UILabel>();
                        rewardText.text = CommonData.Instance.TranslatedString(5003011) + " x " + nonCards[Quest.Reward.Exp][0];
                        nonCards.Remove(Quest.Reward.Exp);
                    }
                    else if (nonCards.ContainsKey(Quest.Reward.Ticket))
                    {
                        cardButton.cardIcon.GetComponent<UITexture>().mainTexture = Resources.Load("Texture/Icon/ticket") as Texture;
                        UILabel rewardText = (list[i].GetComponent<WidgetsCollector>().collects[0] as GameObject).GetComponent<UILabel>();
                        rewardText.text = CommonData.Instance.TranslatedString(5040123) + " x " + nonCards[Quest.Reward.Ticket][0];
                        nonCards.Remove(Quest.Reward.Ticket);
                    }
                    else if (nonCards.ContainsKey(Quest.Reward.Pvp))
                    {
                        // thisKey is the list held by the dictionary, so zeroing entries changes
                        // the caller's data and the emptiness check below sees the change.
                        List<int> thisKey = nonCards[Quest.Reward.Pvp];
                        if (thisKey[0] != 0)
                        {
                            cardButton.cardIcon.GetComponent<UITexture>().mainTexture = Resources.Load("Texture/Icon/kf_n1_p037_2_icon") as Texture;
                            UILabel rewardText = (list[i].GetComponent<WidgetsCollector>().collects[0] as GameObject).GetComponent<UILabel>();
                            rewardText.text = CommonData.Instance.TranslatedString(5040151) + " x " + thisKey[0];                            
                            thisKey[0] = 0;
                        }
                        else if (thisKey[1] != 0)
                        {
                            cardButton.cardIcon.GetComponent<UITexture>().mainTexture = Resources.Load("Texture/Icon/kf_n1_p037_icon") as Texture;
                            UILabel rewardText = (list[i].GetComponent<WidgetsCollector>().collects[0] as GameObject).GetComponent<UILabel>();
                            rewardText.text = CommonData.Instance.TranslatedString(5040152) + " x " + thisKey[1];                        
                            thisKey[1] = 0;
                        }
                        else if (thisKey[2] != 0)
                        {
                            cardButton.cardIcon.GetComponent<UITexture>().mainTexture = Resources.Load("Texture/Icon/kf_n1_p057_icon") as Texture;
                            UILabel rewardText = (list[i].GetComponent<WidgetsCollector>().collects[0] as GameObject).GetComponent<UILabel>();
                            rewardText.text = CommonData.Instance.TranslatedString(5040153) + " x " + nonCards[Quest.Reward.Pvp][2];
                            thisKey[2] = 0;
                        }
                        else if (thisKey[3] != 0)
                        {
                            cardButton.cardIcon.GetComponent<UITexture>().mainTexture = Resources.Load("Texture/Icon/kf_n1_p095_icon") as Texture;
                            UILabel rewardText = (list[i].GetComponent<WidgetsCollector>().collects[0] as GameObject).GetComponent<UILabel>();
                            rewardText.text = CommonData.Instance.TranslatedString(5040154) + " x " + nonCards[Quest.Reward.Pvp][3];
                            thisKey[3] = 0;
                        }
                        if (thisKey.Find(x => x != 0) == 0)
                        {
                            nonCards.Remove(Quest.Reward.Pvp);
                        }
                    }
                    else if (nonCards.ContainsKey(Quest.Reward.Guild))
                    {
                        cardButton.cardIcon.GetComponent<UITexture>().mainTexture = Resources.Load("Texture/Icon/kf_n1_p038_icon") as Texture;
                        UILabel rewardText = (list[i].GetComponent<WidgetsCollector>().collects[0] as GameObject).GetComponent<UILabel>();
                        rewardText.text = CommonData.Instance.TranslatedString(5040155) + " x " + nonCards[Quest.Reward.Guild][0];
                        nonCards.Remove(Quest.Reward.Guild);
                    }
                    else if (nonCards.ContainsKey(Quest.Reward.Escort))
                    {
                        List<int> thisKey = nonCards[Quest.Reward.Escort];
                        if (thisKey[0] != 0)
                        {
                            cardButton.cardIcon.GetComponent<UITexture>().mainTexture = Resources.Load("Texture/Icon/kf_n1_p097_icon") as Texture;
                            UILabel rewardText = (list[i].GetComponent<WidgetsCollector>().collects[0] as GameObject).GetComponent<UILabel>();
                            rewardText.text = CommonData.Instance.TranslatedString(5067071) + " x " + thisKey[0];                            
                            thisKey[0] = 0;
                        }
                        else if (thisKey[1] != 0)
                        {
                            cardButton.cardIcon.GetComponent<UITexture>().mainTexture = Resources.Load("Texture/Icon/kf_n1_p096_icon") as Texture;
                            UILabel rewardText = (list[i].GetComponent<WidgetsCollector>().collects[0] as GameObject).GetComponent<UILabel>();
                            rewardText.text = CommonData.Instance.TranslatedString(5067072) + " x " + thisKey[1];
                            thisKey[1] = 0;
                        }
                        if (thisKey.Find(x => x != 0) == 0)
                        {
                            nonCards.Remove(Quest.Reward.Escort);
                        }
                    }
                }
            }
        }
        // Card rows follow the reward rows and index the merged target list, not GiftGetData.
        for (int i = nonCareCount; i < list.Count; ++i)
        {
            if (list[i] != null)
            {
                CardButton cmpCardButton = list[i].GetComponentInChildren<CardButton>();
                if (null != cmpCardButton) 
                {
                    CardButton.Property property = new CardButton.Property();

                    int Valued = i - nonCareCount;
                    property.card = target[Valued];
                    property.enableState = CardEnable.Normal;
                    property.isUsing = false;
                    property.sortType = SortType.INT;
                    property.isLockShow = false;
                    property.isBottomShow = false;

                    cmpCardButton.ShowCardButton(property, false);
                    cmpCardButton.EnableSurpassPoint(false);
                    cmpCardButton.cardLV.gameObject.SetActive(false);
                    cmpCardButton.cardLVBackGround.gameObject.SetActive(false);
                    cmpCardButton.ShowCardAmound(false);
                    // DragonSoul cards count by fragment, others by Amount; the label then
                    // multiplies by how many times the ID appeared.
                    int amount = target[Valued].Info.Usage == UsageType.DragonSoul ? target[Valued].fragment : target[Valued].Amount;
                    cmpCardButton._cardAmount.text = amount.ToString();
                    UILabel rewardText = (list[i].GetComponent<WidgetsCollector>().collects[0] as GameObject).GetComponent<UILabel>();
                    // The card's InfoID is used directly as the string-table ID for its name.
                    rewardText.text = CommonData.Instance.TranslatedString(cmpCardButton.ButtonCard.InfoID) + " x " + amount * repeatCard[cmpCardButton.ButtonCard.InfoID];
                    
                }
            }
        }

        // Only a visible win effect gets depth changes: its SetRenderQueue components are turned
        // off and SetParticleDepth is added, -1 on every transform of the ray particles and 1 on
        // star transforms without SetRenderQueue. The child path win/loop_p/Particle System_ray
        // must exist.
        if(winSFX.activeSelf)
        {
            SetRenderQueue[] setRenderQueue = winSFX.GetComponentsInChildren<SetRenderQueue>();
            foreach(SetRenderQueue q in setRenderQueue)
            {
                q.enabled = false;
            }
            GameObject GiftRay = winSFX.transform.FindChild("win").FindChild("loop_p").FindChild("Particle System_ray").gameObject;
            foreach (var t in GiftRay.GetComponentsInChildren<Transform>(true))
            {
                SetParticleDepth setP = t.gameObject.AddComponent<SetParticleDepth>();
                setP.Depth = -1;
            }
            GameObject GiftStar = winSFX.transform.FindChild("win").FindChild("star_p").gameObject;
            foreach (var t in GiftStar.GetComponentsInChildren<Transform>(true))
            {
                if(t.GetComponent<SetRenderQueue>() == null)
                {
                    SetParticleDepth setP = t.gameObject.AddComponent<SetParticleDepth>();
                    setP.Depth = 1;
                }
            }
        }
        CDaemon.DelayCall(0.2f, () => {
            _scrollPanel.ScrollView.UpdateScrollbars();

        });

        return msgControl.msgBox;
    }

    /// <summary>
    /// Shows a card with a price and description for purchase. As in ShowGiftBagChooseCount, the
    /// card method runs first so headIcon exists. The cancel button becomes a small close icon at
    /// the top right, and MoneyKind picks the coin sprite shown beside the price.
    /// </summary>
    public static UIMessageBox ShowCardpeddler(UIMessageBoxInfo info, UIPanel parentPanel, int MoneyKind, string price, string detail, int CardInfoID, params System.Action[] okCancelDelegate)
    {
        UseThisShow = false;

        CheckPos();

        GameObject go_AddChild = NGUITools.AddChild((parentPanel != null) ? parentPanel.gameObject : GameObject.FindGameObjectWithTag("UICamera"), Resources.Load("UILocal/Prefabs/UIMessageBox") as GameObject);
        go_AddChild.layer = LayerMask.NameToLayer("Default");

        foreach (var t in go_AddChild.GetComponentsInChildren<Transform>(true))
        {
            t.gameObject.layer = go_AddChild.layer;
        }

        go_AddChild.transform.localPosition = new Vector3(0f, -30f, pushPos);

        // Depth 48 here and 49 for the item-detail panel below, so the detail draws above the box.
        go_AddChild.GetComponent<UIPanel>().depth = 48;


        MsgTempObject msgControl = new MsgTempObject();
        msgControl.msgBox = go_AddChild.GetComponent<UIMessageBox>();
        msgControl.msgBox.ShowNonBtnCardMesageBox(info, CardInfoID);
        if (okCancelDelegate == null || okCancelDelegate.Length == 0)
        {
            // 以第二個input來做判斷
            if (CardInfoID == 1) // 遊戲幣
            {
                msgControl.msgBox.ShowNonBtnCardMesageBox(info, CardInfoID);
            }
            else
            {
                msgControl.msgBox.ShowNonBtnMesageBox(info);
            }
        }
        // 只有一個委派的時候，以單一按鈕方法進行顯示
        else if (okCancelDelegate.Length == 1)
        {
            msgControl.OK = okCancelDelegate[0];
            msgControl.msgBox.ShowSingleBtnMesageBox(info, msgControl.OKDelegate);
        }
        // 有兩個委派的時候，以雙按鈕方法進行顯示
        else
        {
            msgControl.OK = okCancelDelegate[0];
            msgControl.Cancel = okCancelDelegate[1];
            msgControl.msgBox.ShowDoubleBtnMesageBox(info, msgControl.OKDelegate, msgControl.CancelDelegate);
        }

        BlurObj blurObj = go_AddChild.GetComponentInChildren<BlurObj>();

        if (blurObj)
        {
            blurObj.IsMessageBox = true;
        }
        

        msgControl.msgBox.headIcon.gameObject.transform.localPosition = new Vector3(-110f, 140f, 0f);
        msgControl.msgBox.headIcon.gameObject.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f); 
        msgControl.msgBox.title.transform.localPosition = new Vector3(0f, 240f, 0f);
        msgControl.msgBox.contentBG.GetComponent<UISprite>().width = 406;
        msgControl.msgBox.contentBG.GetComponent<UISprite>().height = 569;
        // Deferred a frame so Start's button placement does not overwrite these positions.
        CDaemon.CallAfterOneFrame(() => {
            msgControl.msgBox.okButton.transform.localPosition = new Vector3(0f, -192f, 0f);
            msgControl.msgBox.cancelButton.transform.localPosition = new Vector3(152f, 235f, 0f);
        });
        msgControl.msgBox.okIcon.SetActive(false);
        msgControl.msgBox.okLabel.SetActive(true);
        // Cancel becomes a 45 by 45 close sprite with the same image in every state.
        GameObject cancelSprite = msgControl.msgBox.cancelButton.transform.FindChild("Background").gameObject;
        cancelSprite.gameObject.GetComponent<UISprite>().width = 45;
        cancelSprite.GetComponent<UISprite>().height = 45;
        cancelSprite.GetComponent<UISprite>().spriteName = "kf_n1_p022";
        msgControl.msgBox.cancelButton.GetComponent<UIButton>().hoverSprite = "kf_n1_p022";
        msgControl.msgBox.cancelButton.GetComponent<UIButton>().pressedSprite = "kf_n1_p022";
        msgControl.msgBox.cancelButton.GetComponent<UIButton>().disabledSprite = "kf_n1_p022";

        // The info text is left-aligned beside the head icon, in a 220 by 100 area with 5 px line
        // spacing.
        msgControl.msgBox.infomationLabel.GetComponent<UILabel>().pivot = UIWidget.Pivot.Left;
        msgControl.msgBox.infomationLabel.transform.localPosition = new Vector3(-50, 120f, 0f);
        msgControl.msgBox.infomationLabel.GetComponent<UILabel>().spacingY = 5;
        msgControl.msgBox.infomationLabel.GetComponent<UILabel>().width = 220;
        msgControl.msgBox.infomationLabel.GetComponent<UILabel>().height = 100;

        GameObject itemDetailObject = NGUITools.AddChild(go_AddChild.GetComponent<UIMessageBox>().tweenObject, Resources.Load("UILocal/Prefabs/itemDetail") as GameObject);
        itemDetail itemButton = itemDetailObject.GetComponent<itemDetail>();
        itemDetailObject.transform.localPosition = new Vector3(0f, -13f, 0f);
        itemDetailObject.GetComponent<UIPanel>().depth = 49;
        itemButton.detailLabel.text = detail;
        itemButton.priceLabel.text = price;
        // MoneyKind 1 to 8 sets the coin sprite and its size; any other value keeps the prefab's
        // sprite.
        switch (MoneyKind)
        {
            case 1:
                itemButton.coinSprite.spriteName = "kf_n1_p006";
                itemButton.coinSprite.width = 65;
                itemButton.coinSprite.height = 48;
                break;
            case 2:
                itemButton.coinSprite.spriteName = "kf_n1_p005";
                itemButton.coinSprite.width = 47;
                itemButton.coinSprite.height = 49;
                break;
            case 3:
                itemButton.coinSprite.spriteName = "kf_n1_p037_2";
                itemButton.coinSprite.width = 52;
                itemButton.coinSprite.height = 48;
                break;
            case 4:
                itemButton.coinSprite.spriteName = "kf_n1_p037";
                itemButton.coinSprite.width = 52;
                itemButton.coinSprite.height = 48;
                break;
            case 5:
                itemButton.coinSprite.spriteName = "kf_n1_p057";
                itemButton.coinSprite.width = 48;
                itemButton.coinSprite.height = 54;
                break;
            case 6:
                itemButton.coinSprite.spriteName = "kf_n1_p071";
                itemButton.coinSprite.width = 46;
                itemButton.coinSprite.height = 52;
                break;
            case 7:
                itemButton.coinSprite.spriteName = "kf_n1_p095";
                itemButton.coinSprite.width = 46;
                itemButton.coinSprite.height = 52;
                break;
            case 8:
                itemButton.coinSprite.spriteName = "kf_n1_p117";
                itemButton.coinSprite.width = 43;
                itemButton.coinSprite.height = 50;
                break;
        }

        return msgControl.msgBox;
    }
    /// <summary>
    /// Shows a card's icon, name and description with only a close icon: OK is hidden and cancel is
    /// turned into a small sprite at the top right. No depth is forced, so the depth from Awake
    /// stands. Card clicks in ShowGiftBagInfo open this box.
    /// </summary>
    public static UIMessageBox ShowCardDetail(UIMessageBoxInfo info, UIPanel parentPanel,string detail, int CardInfoID, params System.Action[] okCancelDelegate)
    {
        UseThisShow = false;

        CheckPos();
        GameObject go_AddChild = NGUITools.AddChild((parentPanel != null) ? parentPanel.gameObject : GameObject.FindGameObjectWithTag("UICamera"), Resources.Load("UILocal/Prefabs/UIMessageBox") as GameObject);
        go_AddChild.layer = LayerMask.NameToLayer("Default");

        foreach (var t in go_AddChild.GetComponentsInChildren<Transform>(true))
        {
            t.gameObject.layer = go_AddChild.layer;
        }

        go_AddChild.transform.localPosition = new Vector3(0f, -30f, pushPos);

        MsgTempObject msgControl = new MsgTempObject();
        msgControl.msgBox = go_AddChild.GetComponent<UIMessageBox>();
        msgControl.msgBox.ShowNonBtnCardMesageBox(info, CardInfoID);
        if (okCancelDelegate == null || okCancelDelegate.Length == 0)
        {
            // 以第二個input來做判斷
            if (CardInfoID == 1) // 遊戲幣
            {
                msgControl.msgBox.ShowNonBtnCardMesageBox(info, CardInfoID);
            }
            else
            {
                msgControl.msgBox.ShowNonBtnMesageBox(info);
            }
        }
        // 只有一個委派的時候，以單一按鈕方法進行顯示
        else if (okCancelDelegate.Length == 1)
        {
            msgControl.OK = okCancelDelegate[0];
            msgControl.msgBox.ShowSingleBtnMesageBox(info, msgControl.OKDelegate);
        }
        // 有兩個委派的時候，以雙按鈕方法進行顯示
        else
        {
            msgControl.OK = okCancelDelegate[0];
            msgControl.Cancel = okCancelDelegate[1];
            msgControl.msgBox.ShowDoubleBtnMesageBox(info, msgControl.OKDelegate, msgControl.CancelDelegate);
        }
        BlurObj blurObj = go_AddChild.GetComponentInChildren<BlurObj>();

        if (blurObj)
        {
            blurObj.IsMessageBox = true;
        }

        
        msgControl.msgBox.headIcon.gameObject.transform.localPosition = new Vector3(-110f, 80f, 0f);
        msgControl.msgBox.headIcon.gameObject.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
        msgControl.msgBox.title.transform.localPosition = new Vector3(0f, 180f, 0f);
        msgControl.msgBox.contentBG.GetComponent<UISprite>().width = 406;
        msgControl.msgBox.contentBG.GetComponent<UISprite>().height = 455;
        CDaemon.CallAfterOneFrame(() => {
            msgControl.msgBox.okButton.transform.localPosition = new Vector3(0f, -367f, 0f);
            msgControl.msgBox.cancelButton.transform.localPosition = new Vector3(155f, 180f, 0f);
        });
        msgControl.msgBox.okIcon.SetActive(false);
        msgControl.msgBox.okLabel.SetActive(true);
        // OK is hidden now; the deferred move above still runs on the hidden button.
        msgControl.msgBox.okButton.SetActive(false);
        UISprite cancelSprite = msgControl.msgBox.cancelButton.transform.FindChild("Background").gameObject.GetComponent<UISprite>();
        cancelSprite.width = 45;
        cancelSprite.height = 45;
        cancelSprite.spriteName = "kf_n1_p022";
        msgControl.msgBox.cancelButton.GetComponent<UIButton>().hoverSprite = "kf_n1_p022";
        msgControl.msgBox.cancelButton.GetComponent<UIButton>().pressedSprite = "kf_n1_p022";
        msgControl.msgBox.cancelButton.GetComponent<UIButton>().disabledSprite = "kf_n1_p022";

        msgControl.msgBox.infomationLabel.GetComponent<UILabel>().pivot = UIWidget.Pivot.Left;
        msgControl.msgBox.infomationLabel.transform.localPosition = new Vector3(-50, 60f, 0f);
        msgControl.msgBox.infomationLabel.GetComponent<UILabel>().spacingY = 5;
        msgControl.msgBox.infomationLabel.GetComponent<UILabel>().width = 220;


        GameObject itemDetailObject = NGUITools.AddChild(go_AddChild.GetComponent<UIMessageBox>().tweenObject, Resources.Load("UILocal/Prefabs/itemDetail") as GameObject);
        itemDetailObject.transform.localPosition = new Vector3(0f, -82f, 0f);
        itemDetailObject.GetComponent<itemDetail>().detailLabel.text = detail;
        // The item-detail prefab is reused with its price row hidden.
        itemDetailObject.GetComponent<itemDetail>().Price.gameObject.SetActive(false);

        return msgControl.msgBox;
    }

    /// <summary>
    /// Shows a reward icon with a number. It overwrites info.okString with translated string
    /// 506003, changing the caller's info object, and parentPanel must not be null.
    /// </summary>
    public static UIMessageBox ShowIcon(UIMessageBoxInfo info, UIPanel parentPanel, string spriteName,int number, params System.Action[] okCancelDelegate)
    {
        UseThisShow = false;

        CheckPos();
        GameObject go_AddChild = NGUITools.AddChild(parentPanel.gameObject, Resources.Load("UILocal/Prefabs/UIMessageBox") as GameObject);
        go_AddChild.layer = LayerMask.NameToLayer("Default");

        foreach (var t in go_AddChild.GetComponentsInChildren<Transform>(true))
        {
            t.gameObject.layer = go_AddChild.layer;
        }

        go_AddChild.transform.localPosition = new Vector3(0f, -30f, pushPos);
        MsgTempObject msgControl = new MsgTempObject();
        msgControl.msgBox = go_AddChild.GetComponent<UIMessageBox>();

        // The reward block replaces the normal info label, which is hidden; its text comes from
        // info.infomation.
        msgControl.msgBox.IconReward.SetActive(true);
        info.okString = CommonData.Instance.TranslatedString(506003);
        msgControl.msgBox.rewardInfo.text = info.infomation;
        msgControl.msgBox.infomationLabel.gameObject.SetActive(false);
        msgControl.msgBox.rewardIcon.spriteName = spriteName;
        msgControl.msgBox.rewardNumber.text = number.ToString();
        if (okCancelDelegate == null || okCancelDelegate.Length == 0)
        {
            msgControl.msgBox.ShowNonBtnMesageBox(info);

        }
        // 只有一個委派的時候，以單一按鈕方法進行顯示
        else if (okCancelDelegate.Length == 1)
        {
            msgControl.OK = okCancelDelegate[0];
            msgControl.msgBox.ShowSingleBtnMesageBox(info, msgControl.OKDelegate);
        }
        // 有兩個委派的時候，以雙按鈕方法進行顯示
        else
        {
            msgControl.OK = okCancelDelegate[0];
            msgControl.Cancel = okCancelDelegate[1];
            msgControl.msgBox.ShowDoubleBtnMesageBox(info, msgControl.OKDelegate, msgControl.CancelDelegate);
        }

        BlurObj blurObj = go_AddChild.GetComponentInChildren<BlurObj>();

        if (blurObj)
        {
            blurObj.IsMessageBox = true;
        }

        return msgControl.msgBox;
    }

    /// <summary>
    /// The general factory that most overloads end in; the action count picks the mode: none, one,
    /// or two, with any later entries ignored.
    /// </summary>
    public static UIMessageBox Show(UIMessageBoxInfo info, UIPanel parentPanel, params System.Action[] okCancelDelegate)
    {
        UseThisShow = false;

        CheckPos();
        GameObject go_AddChild = NGUITools.AddChild((parentPanel != null) ? parentPanel.gameObject : GameObject.FindGameObjectWithTag("UICamera"), Resources.Load("UILocal/Prefabs/UIMessageBox") as GameObject);
        go_AddChild.layer = LayerMask.NameToLayer("Default");

        foreach (var t in go_AddChild.GetComponentsInChildren<Transform>(true))
        {
            t.gameObject.layer = go_AddChild.layer;
        }

        // The position cancels the parent panel's own offset, so the box sits at the parent's
        // origin rather than offset with the panel. Without a parent panel the box sits at the
        // fallback parent's origin.
        go_AddChild.transform.localPosition = (parentPanel != null) ? new Vector3(-parentPanel.gameObject.transform.localPosition.x,
            -parentPanel.gameObject.transform.localPosition.y - 30f, pushPos) : new Vector3(0f, -30f, pushPos);

        // The helper outlives this method through the delegates handed to the box.
        MsgTempObject msgControl = new MsgTempObject();
        msgControl.msgBox = go_AddChild.GetComponent<UIMessageBox>();
        if (okCancelDelegate == null || okCancelDelegate.Length == 0)
        {
            msgControl.msgBox.ShowNonBtnMesageBox(info);
        }
        // 只有一個委派的時候，以單一按鈕方法進行顯示
        else if (okCancelDelegate.Length == 1)
        {
            msgControl.OK = okCancelDelegate[0];
            msgControl.msgBox.ShowSingleBtnMesageBox(info, msgControl.OKDelegate);
        }
        // 有兩個委派的時候，以雙按鈕方法進行顯示
        else
        {
            msgControl.OK = okCancelDelegate[0];
            msgControl.Cancel = okCancelDelegate[1];
            msgControl.msgBox.ShowDoubleBtnMesageBox(info, msgControl.OKDelegate, msgControl.CancelDelegate);
        }

        BlurObj blurObj = go_AddChild.GetComponentInChildren<BlurObj>();

        if (blurObj)
        {
            blurObj.IsMessageBox = true;
        }

        return msgControl.msgBox;
    }
    /// <summary>
    /// Uses the UIMessageBox_OneceWipeOut prefab and always gives two buttons plus a Q&amp;A
    /// button.
    /// </summary>
    public static UIMessageBox ShowWipeMessage(UIMessageBoxInfo info, UIPanel parentPanel, params System.Action[] okCancelDelegate)
    {
        UseThisShow = false;

        CheckPos();
        GameObject go_AddChild = NGUITools.AddChild((parentPanel != null) ? parentPanel.gameObject : GameObject.FindGameObjectWithTag("UICamera"), Resources.Load("UILocal/Prefabs/UIMessageBox_OneceWipeOut") as GameObject);
        go_AddChild.layer = LayerMask.NameToLayer("Default");

        foreach (var t in go_AddChild.GetComponentsInChildren<Transform>(true))
        {
            t.gameObject.layer = go_AddChild.layer;
        }

        go_AddChild.transform.localPosition = (parentPanel != null) ? new Vector3(-parentPanel.gameObject.transform.localPosition.x,
            -parentPanel.gameObject.transform.localPosition.y - 30f, pushPos) : new Vector3(0f, -30f, pushPos);

        MsgTempObject msgControl = new MsgTempObject();
        msgControl.msgBox = go_AddChild.GetComponent<UIMessageBox>();

        // Indexes 0, 1 and 2 are read without checks, so the array needs at least three entries.
        // The third goes to the box unwrapped, so its button runs that action without closing the
        // box; a null one leaves QandAFunction unset.
        msgControl.OK = okCancelDelegate[0];
        msgControl.Cancel = okCancelDelegate[1];
        msgControl.QandA = okCancelDelegate[2];
        msgControl.msgBox.ShowDoubleBtnMesageBox(info, msgControl.OKDelegate, msgControl.CancelDelegate,msgControl.QandA);
        BlurObj blurObj = go_AddChild.GetComponentInChildren<BlurObj>();

        if (blurObj)
        {
            blurObj.IsMessageBox = true;
        }

        return msgControl.msgBox;
    }

    /// <summary>
    /// Shows an amount with a win effect and one OK button; at least one action is needed and
    /// parentPanel must not be null. The effect is a child of the box, so it goes when the box is
    /// destroyed.
    /// </summary>
    public static UIMessageBox ShowGLeg(UIMessageBoxInfo info, int amount, UIPanel parentPanel, params System.Action[] okCancelDelegate)
    {
        UseThisShow = false;

        CheckPos();
        GameObject go_AddChild = NGUITools.AddChild(parentPanel.gameObject, Resources.Load("UILocal/Prefabs/UIMessageBox") as GameObject);
        GameObject winSFX = NGUITools.AddChild(go_AddChild, Resources.Load("UILocal/Prefabs/WinSfx") as GameObject);
        go_AddChild.layer = LayerMask.NameToLayer("Default");

        foreach (var t in go_AddChild.GetComponentsInChildren<Transform>(true))
        {
            t.gameObject.layer = go_AddChild.layer;
        }

        go_AddChild.transform.localPosition = new Vector3(0f, -30f, pushPos);

        MsgTempObject msgControl = new MsgTempObject();
        msgControl.msgBox = go_AddChild.GetComponent<UIMessageBox>();

        msgControl.OK = okCancelDelegate[0];
        msgControl.msgBox.ShowGlegMesageBox(info, amount,msgControl.OKDelegate);

        

        BlurObj blurObj = go_AddChild.GetComponentInChildren<BlurObj>();

        if (blurObj)
        {
            blurObj.IsMessageBox = true;
        }

        return msgControl.msgBox;
    }
    
    /// <summary>
    /// Builds the text-entry box. With isConfig the message starts with the player's invite code
    /// inside an NGUI colour tag, and the flag is stored in atConfig for ShowInput's layout.
    /// </summary>
    public static void ShowInputMessageBox(UIPanel targetPanel, bool isConfig, params System.Action[] okCancelDelegate)
    {
        UIMessageBoxInfo infoBox = new UIMessageBoxInfo();
        infoBox.title = CommonData.Instance.TranslatedString(506001);

        atConfig = isConfig;
        if (atConfig)
        {
            infoBox.infomation = CommonData.Instance.TranslatedString(506012) + " : [0C0CFF]" + Game.GameApp.Instance.SelfData.MyInviteCode + "[-]" + "\n\n" +CommonData.Instance.TranslatedString(506002);
        }
        else
        {
            infoBox.infomation = CommonData.Instance.TranslatedString(506002);
        }
        infoBox.okString = CommonData.Instance.TranslatedString(506003);
        infoBox.cancelBtnstring = CommonData.Instance.TranslatedString(506004);
        // Sets the static InputMaxChars to 6 and switches buttons to icons for this and later
        // input boxes.
        InputMaxChars = 6;
        showBtnIcon = true;
        ShowInput(infoBox, CommonData.Instance.TranslatedString(506017), true, targetPanel, okCancelDelegate);
    }

    /// <summary>
    /// Re-shows the input box with an error message; canInput false moves the info label forward,
    /// and atConfig keeps its last value.
    /// </summary>
    public static void ShowInputErrorMessagBox(UIPanel targetPanel, params System.Action[] okCancelDelegate)
    {
        UIMessageBoxInfo infoBox = new UIMessageBoxInfo();
        infoBox.title = CommonData.Instance.TranslatedString(5001509);
        infoBox.infomation = CommonData.Instance.TranslatedString(506005);
        infoBox.okString = CommonData.Instance.TranslatedString(506016);
        infoBox.cancelBtnstring = CommonData.Instance.TranslatedString(506004);
        showBtnIcon = true;

        ShowInput(infoBox, CommonData.Instance.TranslatedString(506017), false, targetPanel, okCancelDelegate);
    }
    /// <summary>
    /// Same as the error box, with the empty-input message 506020.
    /// </summary>
    public static void ShowInputNullMessagBox(UIPanel targetPanel, params System.Action[] okCancelDelegate)
    {
        UIMessageBoxInfo infoBox = new UIMessageBoxInfo();
        infoBox.title = CommonData.Instance.TranslatedString(5001509);
        infoBox.infomation = CommonData.Instance.TranslatedString(506020);
        infoBox.okString = CommonData.Instance.TranslatedString(506016);
        infoBox.cancelBtnstring = CommonData.Instance.TranslatedString(506004);
        showBtnIcon = true;

        ShowInput(infoBox, CommonData.Instance.TranslatedString(506017), false, targetPanel, okCancelDelegate);
    }
    /// <summary>
    /// Shows the input box. The hint goes to InputInfo, the action count picks the buttons as in
    /// Show, and each button then shows either an icon or its caption: the icon when showBtnIcon is
    /// set or the caption is empty. parentPanel must not be null.
    /// </summary>
    public static UIMessageBox ShowInput(UIMessageBoxInfo info,string InputInfo ,bool canInput, UIPanel parentPanel, params System.Action[] okCancelDelegate)
    {
        UseThisShow = false;

        CheckPos();
        GameObject go_AddChild = NGUITools.AddChild(parentPanel.gameObject, Resources.Load("UILocal/Prefabs/UIMessageBox") as GameObject);

        go_AddChild.layer = LayerMask.NameToLayer("Default");

        foreach (var t in go_AddChild.GetComponentsInChildren<Transform>(true))
        {
            t.gameObject.layer = go_AddChild.layer;
        }

        go_AddChild.transform.localPosition = new Vector3(0f, -30f, pushPos);

        MsgTempObject msgControl = new MsgTempObject();
        msgControl.msgBox = go_AddChild.GetComponent<UIMessageBox>();

        // canInput false moves the info label to the box centre at z -1.
        if (!canInput)
        {
            go_AddChild.GetComponent<UIMessageBox>().infomationLabel.transform.localPosition = new Vector3(0, 0, -1);
        }
        if (atConfig)
        {
            go_AddChild.GetComponent<UIMessageBox>().InputGo.transform.localPosition = new Vector3(0, -25, 0);
        }
        else
        {
            go_AddChild.GetComponent<UIMessageBox>().InputGo.transform.localPosition = new Vector3(0, -4, 0);
        }

        // A null or empty hint hides the InputInfo label.
        if (InputInfo != null && InputInfo.Length > 0) 
        {
            go_AddChild.GetComponent<UIMessageBox>().InputInfo.GetComponent<UILabel>().text = InputInfo;
            go_AddChild.GetComponent<UIMessageBox>().InputInfo.SetActive(true);
        }
        else
        {
            go_AddChild.GetComponent<UIMessageBox>().InputInfo.SetActive(false);
        }
        // With no actions both buttons are hidden now, as Start will also do.
        if (okCancelDelegate == null || okCancelDelegate.Length == 0)
        {
            msgControl.msgBox.ShowNonBtnMesageBox(info);

            go_AddChild.GetComponent<UIMessageBox>().okButton.SetActive(false);
            go_AddChild.GetComponent<UIMessageBox>().cancelButton.SetActive(false);
        }
        // 只有一個委派的時候，以單一按鈕方法進行顯示
        else if (okCancelDelegate.Length == 1)
        {
            msgControl.OK = okCancelDelegate[0];
            msgControl.msgBox.ShowSingleBtnMesageBox(info, msgControl.OKDelegate);

            go_AddChild.GetComponent<UIMessageBox>().okButton.SetActive(true);

            // The caption shows only when okString is non-empty and showBtnIcon is false;
            // otherwise the icon. Start's ShowStringContent later also writes okString into the
            // first label under the button.
            if (info.okString != null && info.okString.Length > 0)
            {
                if (showBtnIcon)
                {
                    go_AddChild.GetComponent<UIMessageBox>().okLabel.SetActive(false);
                    go_AddChild.GetComponent<UIMessageBox>().okIcon.SetActive(true);
                }
                else
                {
                    go_AddChild.GetComponent<UIMessageBox>().okLabel.GetComponent<UILabel>().text = info.okString;
                    go_AddChild.GetComponent<UIMessageBox>().okLabel.SetActive(true);
                    go_AddChild.GetComponent<UIMessageBox>().okIcon.SetActive(false);
                }
            }
            else
            {
                go_AddChild.GetComponent<UIMessageBox>().okLabel.SetActive(false);
                go_AddChild.GetComponent<UIMessageBox>().okIcon.SetActive(true);
            }
        }
        // 有兩個委派的時候，以雙按鈕方法進行顯示
        else
        {
            msgControl.OK = okCancelDelegate[0];
            msgControl.Cancel = okCancelDelegate[1];
            msgControl.msgBox.ShowDoubleBtnMesageBox(info, msgControl.OKDelegate, msgControl.CancelDelegate);

            go_AddChild.GetComponent<UIMessageBox>().okButton.SetActive(true);

            if (info.okString != null && info.okString.Length > 0)
            {
                if (showBtnIcon)
                {
                    go_AddChild.GetComponent<UIMessageBox>().okLabel.SetActive(false);
                    go_AddChild.GetComponent<UIMessageBox>().okIcon.SetActive(true);
                }
                else
                {
                    go_AddChild.GetComponent<UIMessageBox>().okLabel.GetComponent<UILabel>().text = info.okString;
                    go_AddChild.GetComponent<UIMessageBox>().okLabel.SetActive(true);
                    go_AddChild.GetComponent<UIMessageBox>().okIcon.SetActive(false);
                }
            }
            else
            {
                go_AddChild.GetComponent<UIMessageBox>().okLabel.SetActive(false);
                go_AddChild.GetComponent<UIMessageBox>().okIcon.SetActive(true);
            }

            go_AddChild.GetComponent<UIMessageBox>().cancelButton.SetActive(true);

            if (info.cancelBtnstring != null && info.cancelBtnstring.Length > 0)
            {
                if (showBtnIcon)
                {
                    go_AddChild.GetComponent<UIMessageBox>().cancelLabel.SetActive(false);
                    go_AddChild.GetComponent<UIMessageBox>().cancelIcon.SetActive(true);
                }
                else
                {
                    go_AddChild.GetComponent<UIMessageBox>().cancelLabel.GetComponent<UILabel>().text = info.cancelBtnstring;
                    go_AddChild.GetComponent<UIMessageBox>().cancelLabel.SetActive(true);
                    go_AddChild.GetComponent<UIMessageBox>().cancelIcon.SetActive(false);
                }
            }
            else
            {
                go_AddChild.GetComponent<UIMessageBox>().cancelLabel.SetActive(false);
                go_AddChild.GetComponent<UIMessageBox>().cancelIcon.SetActive(true);
            }
        }

        BlurObj blurObj = go_AddChild.GetComponentInChildren<BlurObj>();

        if (blurObj)
        {
            blurObj.IsMessageBox = true;
        }

        return msgControl.msgBox;
    }

    /// <summary>
    /// Same as the panel Show, but under any GameObject; it steps thisPos and places the box at y
    /// -10.
    /// </summary>
    public static UIMessageBox Show(UIMessageBoxInfo info, GameObject parent, params System.Action[] okCancelDelegate)
    {
        UseThisShow = true;
        CheckPos();
        GameObject go_AddChild = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/UIMessageBox") as GameObject);
        go_AddChild.layer = LayerMask.NameToLayer("Default");

        foreach (var t in go_AddChild.GetComponentsInChildren<Transform>(true))
        {
            t.gameObject.layer = go_AddChild.layer;
        }

        go_AddChild.transform.localPosition = new Vector3(0f, -10f, thisPos);

        MsgTempObject msgControl = new MsgTempObject();
        msgControl.msgBox = go_AddChild.GetComponent<UIMessageBox>();
        if (okCancelDelegate == null || okCancelDelegate.Length == 0)
        {
            msgControl.msgBox.ShowNonBtnMesageBox(info);
        }
        // 只有一個委派的時候，以單一按鈕方法進行顯示
        else if (okCancelDelegate.Length == 1)
        {
            msgControl.OK = okCancelDelegate[0];
            msgControl.msgBox.ShowSingleBtnMesageBox(info, msgControl.OKDelegate);
        }
        // 有兩個委派的時候，以雙按鈕方法進行顯示
        else
        {
            msgControl.OK = okCancelDelegate[0];
            msgControl.Cancel = okCancelDelegate[1];
            msgControl.msgBox.ShowDoubleBtnMesageBox(info, msgControl.OKDelegate, msgControl.CancelDelegate);
        }

        BlurObj blurObj = go_AddChild.GetComponentInChildren<BlurObj>();

        if (blurObj)
        {
            blurObj.IsMessageBox = true;
        }
        return msgControl.msgBox;
    }

    public static UIMessageBox Show(UIPanel parentPanel, string title, string information, string warining, string okBtn, System.Action ok)
    {
        UIMessageBoxInfo info = new UIMessageBoxInfo();
        info.title = title;
        info.infomation = information;
        info.warningInfo = warining;
        info.okString = okBtn;

        // A single Action argument fills the params array with one element, even when ok is null,
        // so the box always has one button.
        return Show(info, parentPanel, ok);
    }

    /// <summary>
    /// With ok left null the box still has one button; pressing it runs nothing but still closes
    /// the box.
    /// </summary>
    public static UIMessageBox Show(UIPanel parentPanel, string title, string information, string okBtn, System.Action ok = null)
    {
        UIMessageBoxInfo info = new UIMessageBoxInfo();
        info.title = title;
        info.infomation = information;
        info.okString = okBtn;

        return Show(info, parentPanel, ok);
    }

    /// <summary>
    /// 彈出通知視窗
    /// </summary>
    /// <param name="parentPanel"></param>
    /// <param name="title"></param>
    /// <param name="information"></param>
    /// <param name="warning"></param>
    /// <param name="okBtn"></param>
    /// <param name="ok"></param>
    /// <param name="CheckRec"></param>
    /// <param name="FucName"></param>
    /// <returns></returns>
    public static UIMessageBox Show(UIPanel parentPanel, string title, string information, string warning, string okBtn, System.Action ok, GameObject CheckRec, string FucName)
    {
        UIMessageBoxInfo info = new UIMessageBoxInfo();
        info.title = title;
        info.infomation = information;
        info.okString = okBtn;
        info.warningInfo = warning;

        UIMessageBox msgBox_ret = Show(info, parentPanel, ok);
        // Activates the tip checkbox on the returned box and routes its change to FucName on
        // CheckRec.
        msgBox_ret.TipCheckBox.SetActive(true);
        msgBox_ret.TipCheckBox.GetComponent<UICheckbox>().eventReceiver = CheckRec;
        msgBox_ret.TipCheckBox.GetComponent<UICheckbox>().functionName = FucName;

        return msgBox_ret;
    }

    public static UIMessageBox ShowOneceWipeOut(UIPanel parentPanel, string title, string information, string okBtn, System.Action ok, string cancellBtn, System.Action cancel, System.Action qanda = null)
    {
        UIMessageBoxInfo info = new UIMessageBoxInfo();
        info.title = title;
        info.infomation = information;
        info.okString = okBtn;
        info.cancelBtnstring = cancellBtn;

        // Passes exactly three actions, as ShowWipeMessage requires; qanda may be null.
        return ShowWipeMessage(info, parentPanel,new System.Action[] {ok, cancel,qanda });
    }

    public static UIMessageBox Show(UIPanel parentPanel, string title, string information, string okBtn, System.Action ok, string cancellBtn, System.Action cancel = null)
    {
        UIMessageBoxInfo info = new UIMessageBoxInfo();
        info.title = title;
        info.infomation = information;
        info.okString = okBtn;
        info.cancelBtnstring = cancellBtn;

        // cancel may be null, yet the array still has two entries, so the box gets two buttons and
        // cancel just closes it.
        return Show(info, parentPanel, new System.Action[] { ok, cancel });
    }

    /// <summary>
    /// The enum values are string-table IDs, so casting them hands them to the int overload
    /// unchanged.
    /// </summary>
    public static UIMessageBox Show(UIPanel parentPanel, ETitle title, EMessage information, ESelection okBtn, System.Action ok)
    {
        return Show(parentPanel, (int)title, (int)information, (int)okBtn, ok);
    }

    public static UIMessageBox Show(UIPanel parentPanel, ETitle title, EMessage information, ESelection okBtn, System.Action ok, ESelection cancellBtn, System.Action cancel)
    {
        return Show(parentPanel, (int)title, (int)information, (int)okBtn, ok, (int)cancellBtn, cancel);
    }
    
    public static UIMessageBox Show(UIPanel parentPanel, string title, string information, string okBtn, System.Action ok, string cancellBtn, System.Action cancel,bool isLogout)
    {
        UIMessageBoxInfo info = new UIMessageBoxInfo();
        info.title = title;
        info.infomation = information;
        info.okString = okBtn;
        info.cancelBtnstring = cancellBtn;

        UIMessageBox msgBox_ret = Show(info, parentPanel, new System.Action[] {  ok, cancel });
        // IsLogout is set on the returned box before its Start runs; SetButtonProperty then binds
        // Escape to OK instead of cancel.
        msgBox_ret.IsLogout = isLogout;
        return msgBox_ret;
    }

    public static UIMessageBox ShowTip(UIPanel parentPanel, string title, string information)
    {
        UIMessageBoxInfo info = new UIMessageBoxInfo();
        info.title = title;
        info.infomation = information;

        // No actions, so the box has no buttons.
        return Show(info, parentPanel);
    }

    public static UIMessageBox Show(UIPanel parentPanel, string title, string information, string warning, string okBtn, System.Action ok, string cancellBtn, System.Action cancel, GameObject CheckRec, string FucName)
    {
        UIMessageBoxInfo info = new UIMessageBoxInfo();
        info.title = title;
        info.infomation = information;
        info.okString = okBtn;
        info.cancelBtnstring = cancellBtn;
        info.warningInfo = warning;

        UIMessageBox msgBox_ret = Show(info, parentPanel, new System.Action [] { ok, cancel });
        msgBox_ret.TipCheckBox.SetActive(true);
        msgBox_ret.TipCheckBox.GetComponent<UICheckbox>().eventReceiver = CheckRec;
        msgBox_ret.TipCheckBox.GetComponent<UICheckbox>().functionName = FucName;

        return msgBox_ret;
    }

    public static UIMessageBox Show(UIPanel parentPanel, int title, int information, int okBtn, System.Action ok = null)
    {
        // Title 0 becomes an empty string, which ShowStringInfo takes as hiding the title bar.
        // Example: Show(panel, 0, 5000076, 5000024) shows no title and one button.
        string s_title = (title == 0) ?
            string.Empty :
            CommonData.Instance.TranslatedString(title);

        UIMessageBox msgBox_ret = Show(parentPanel,
            s_title,
            CommonData.Instance.TranslatedString(information),
            CommonData.Instance.TranslatedString(okBtn),
            ok
            );

        return msgBox_ret;
    }

    /// <summary>
    /// The two-button form of the int overload; each ID is translated the same way.
    /// </summary>
    public static UIMessageBox Show(UIPanel parentPanel, int title, int information, int okBtn, System.Action ok, int cancelBtn, System.Action cancel)
    {
        string s_title = (title == 0) ?
            string.Empty :
            CommonData.Instance.TranslatedString(title);

        UIMessageBox msgBox_ret = Show(parentPanel,
            s_title,
            CommonData.Instance.TranslatedString(information),
            CommonData.Instance.TranslatedString(okBtn),
            ok,
            CommonData.Instance.TranslatedString(cancelBtn),
            cancel
            );

        return msgBox_ret;
    }

    /// <summary>
    /// 購買物品數量
    /// </summary>
    public int GetItemQuantity
    {
        // Also updates the quantity label when it exists.
        set
        {
            _Quantity = value;
            if (ItemQuantity != null)
            {
                ItemQuantity.text = _Quantity.ToString();
            }
        }

        get
        {
            return _Quantity;
        }
    }

    /// <summary>
    /// 簡易售出銷毀之comfirm箱
    /// </summary>
    /// <param name="parent"></param>
    /// <param name="title"></param>
    /// <param name="information"></param>
    /// <param name="okBtn"></param>
    /// <param name="ok"></param>
    /// <param name="cancelBtn"></param>
    /// <param name="cancel"></param>
    /// <param name="card"></param>
    /// <returns></returns>
    public static UIMessageBox Show(GameObject parent, string title, string information, string okBtn, System.Action ok, string cancelBtn, System.Action cancel,Game.Card card)
    {
        // Returns null for a card with no amount, so callers must check the result; nothing is
        // created in that case.
        if (card.Amount <= 0) return null;
        UseThisShow = true;

        CheckPos();
        GameObject go_AddChild = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/UIMessageBox") as GameObject);
        go_AddChild.layer = LayerMask.NameToLayer("Default");
        UIMessageBoxInfo info = new UIMessageBoxInfo();
        info.title = title;
        info.infomation = information;
        info.warningInfo = CommonData.Instance.TranslatedString(5040273);
        info.okString = okBtn;
        info.cancelBtnstring = cancelBtn;

        foreach (var t in go_AddChild.GetComponentsInChildren<Transform>(true))
        {
            t.gameObject.layer = go_AddChild.layer;
        }
        go_AddChild.transform.localPosition = new Vector3(0f, -10f, thisPos);
        MsgTempObject msgControl = new MsgTempObject();
        msgControl.msgBox = go_AddChild.GetComponent<UIMessageBox>();
        // The unit sale price comes from ItemSellTable by the card's info ID.
        ItemSell _ItemSell = CommonData.Instance.ItemSellTable.Data[card.Info.ID];
        msgControl.OK = ok;
        msgControl.Cancel = cancel;
        // Quantity starts at 1, so the coin label first shows one unit's price.
        msgControl.msgBox.GetItemQuantity = 1;
        msgControl.msgBox.ItemMaxQuantity.text = "MAX(" + card.Amount.ToString() + ")";
        msgControl.msgBox.ItemQuantitySelect.SetActive(true);
        msgControl.msgBox.SetContentPivot(UIWidget.Pivot.Top);
        // SetBGSize to 500 by 380 moves the buttons and their preset points down by the height
        // growth, so Start's placement keeps the shift.
        msgControl.msgBox.SetBGSize(msgControl.msgBox, 500, 380);
        msgControl.msgBox.infomationLabel.gameObject.transform.localPosition = new Vector3(0f, 80f, 0f);
        msgControl.msgBox.ShowDoubleBtnMesageBox(info, msgControl.OKDelegate, msgControl.CancelDelegate);
        msgControl.msgBox.ReturnSilverCoin.text = _ItemSell.Coin.ToString();
        EventDelegate.Add(msgControl.msgBox.AddItemQuantity.onClick, () =>
        {
            // Example: Amount 5 and quantity 5, plus gives Clamp(6, 1, 5) = 5; with unit coin 12
            // and quantity 3 the label shows 36.
            msgControl.msgBox.GetItemQuantity = Mathf.Clamp(msgControl.msgBox.GetItemQuantity  + 1,1,card.Amount);
            msgControl.msgBox.ReturnSilverCoin.text = (_ItemSell.Coin * msgControl.msgBox.GetItemQuantity).ToString();
        });
        EventDelegate.Add(msgControl.msgBox.SubItemQuantity.onClick, () =>
        {
            msgControl.msgBox.GetItemQuantity = Mathf.Clamp(msgControl.msgBox.GetItemQuantity  - 1,1,card.Amount);
            msgControl.msgBox.ReturnSilverCoin.text = (_ItemSell.Coin * msgControl.msgBox.GetItemQuantity).ToString();
        });
        EventDelegate.Add(msgControl.msgBox.MaxItemQuantity.onClick, () =>
        {
            // Max jumps straight to the card's amount.
            msgControl.msgBox.GetItemQuantity = card.Amount;
            msgControl.msgBox.ReturnSilverCoin.text = (_ItemSell.Coin * msgControl.msgBox.GetItemQuantity).ToString();
        });
        return msgControl.msgBox;
       
    }

    /// <summary>
    /// 簡易售出銷毀之輸入箱
    /// </summary>
    /// <param name="parent"></param>
    /// <param name="title"></param>
    /// <param name="information"></param>
    /// <param name="okBtn"></param>
    /// <param name="ok"></param>
    /// <param name="cancelBtn"></param>
    /// <param name="cancel"></param>
    /// <param name="ReturnItem"></param>
    /// <param name="Coin"></param>
    /// <param name="isWeaponSell"></param>
    /// <param name="SellItem"></param>
    /// <returns></returns>
    public static UIMessageBox Show(GameObject parent, string title,string information ,string okBtn, System.Action ok, string cancelBtn, System.Action cancel,List<Game.Card>ReturnItem,int Coin = 0, bool isWeaponSell = false ,List<Game.Card> SellItem = null)
    {
        // Four layouts: weapon sale; returned items plus coins; coins only; otherwise returned
        // items without coins, which reads ReturnItem[0] and so needs at least one item.
        UseThisShow = true;

        CheckPos();
        GameObject go_AddChild = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/UIMessageBox") as GameObject);
        go_AddChild.layer = LayerMask.NameToLayer("Default");
        UIMessageBoxInfo info = new UIMessageBoxInfo();
        info.title = title;
        info.infomation = information;
        info.okString = okBtn;
        info.cancelBtnstring = cancelBtn;

        foreach (var t in go_AddChild.GetComponentsInChildren<Transform>(true))
        {
            t.gameObject.layer = go_AddChild.layer;
        }

        // Uses thisPos like the other GameObject-parent overloads, at y -30.
        go_AddChild.transform.localPosition = new Vector3(0f, -30f, thisPos);
        MsgTempObject msgControl = new MsgTempObject();
        msgControl.msgBox = go_AddChild.GetComponent<UIMessageBox>();
        msgControl.OK = ok;
        msgControl.Cancel = cancel;
        msgControl.msgBox.SetContentPivot(UIWidget.Pivot.Top);

        
        // Weapon sale: a 600 by 500 background, one CardButton per sold item added to a grid, and
        // the coin total.
        if (isWeaponSell) // 武器簡易售出
        {
            UISprite weaponsprite = msgControl.msgBox.contentBG.GetComponent<UISprite>();
            
            msgControl.msgBox.SellWeaponView.SetActive(true);
            msgControl.msgBox.SetBGSize(msgControl.msgBox, 600, 500);
            msgControl.msgBox.SellWeaponView.transform.localPosition = new Vector3(0, -20, 0);
            msgControl.msgBox.infomationLabel.transform.localPosition = new Vector3(0, -75, 0);
            
            msgControl.msgBox.ShowDoubleBtnMesageBox(info, msgControl.OKDelegate, msgControl.CancelDelegate);
            // SellItem must be given in this branch; its default of null would throw here.
            for(int i = 0; i < SellItem.Count; i++)
            {
                GameObject ItemObj = NGUITools.AddChild(msgControl.msgBox.SellWeaponItemGride.gameObject, Resources.Load("UILocal/Prefabs/CardButton") as GameObject);
                CardButton cmpCardButton = ItemObj.GetComponent<CardButton>();
                CardButton.Property property = new CardButton.Property();
                Main.Instance.isLongPress = true;
                property.card = SellItem[i];
                property.enableState = CardEnable.Normal;
                property.isUsing = false;
                property.sortType = SortType.Rank;
                property.isLockShow = false;

                cmpCardButton.ShowCardButton(property, false);
                cmpCardButton.EnableSurpassPoint(false);//隱藏數字
            }
            // repositionNow makes both grids lay out their children on their next update.
            msgControl.msgBox.SellWeaponItemGride.repositionNow = true;

            msgControl.msgBox.SellWeaponReturnItemGride.repositionNow = true;
            msgControl.msgBox.SellWeaponReturnSilverCoin.text = Coin.ToString();

        }        
        else if (ReturnItem.Count > 0 && Coin > 0)
        {
            msgControl.msgBox.SellEnterView.SetActive(true);
            // Slots beyond the returned items stay hidden; returned items beyond the available
            // slots are not shown.
            for (int i = 0; i < msgControl.msgBox.ReturnItemCount.Count; i++){
                if (  i > ReturnItem.Count-1) continue;
                msgControl.msgBox.ReturnItemCount[i].transform.parent.gameObject.SetActive(true);
                msgControl.msgBox.ReturnSilverCoin.transform.parent.gameObject.SetActive(true);
                msgControl.msgBox.ReturnCardButton[i].ButtonCard = ReturnItem[i];
                CardButton cmpCardButton = msgControl.msgBox.ReturnCardButton[i];
                CardButton.Property property = new CardButton.Property();
                Main.Instance.isLongPress = true;
                property.card = ReturnItem[i];
                property.enableState = CardEnable.Normal;
                property.isUsing = false;
                property.sortType = SortType.Rank;
                property.isLockShow = false;

                cmpCardButton.ShowCardButton(property, false);
                cmpCardButton.EnableSurpassPoint(false);//隱藏數字

                // Slots are spread by item count: three at x -130, 0 and 130; two at -80 and 80;
                // otherwise x 0.
                if (ReturnItem.Count == 3)
                {
                    msgControl.msgBox.ReturnItemCount[i].transform.parent.gameObject.transform.localPosition = new Vector3(-130 + (i * 130), 30.0f, 0);
                }
                else if (ReturnItem.Count == 2)
                {
                    msgControl.msgBox.ReturnItemCount[i].transform.parent.gameObject.transform.localPosition = new Vector3(-80 + (i * 160), 30.0f, 0);
                }
                else
                {
                    msgControl.msgBox.ReturnItemCount[i].transform.parent.gameObject.transform.localPosition = new Vector3(0f, 30.0f, 0);
                }

                msgControl.msgBox.ReturnItemCount[i].text = "x" + ReturnItem[i].Amount;

                // Runs once per filled slot; each call stores the same text and callbacks.
                msgControl.msgBox.ShowDoubleBtnMesageBox(info, msgControl.OKDelegate, msgControl.CancelDelegate);
            }
            // After the loop the coin row moves down 25 to clear the item row.
            msgControl.msgBox.ReturnSilverCoin.transform.parent.gameObject.transform.localPosition += new Vector3(0, -25.0f, 0);
            msgControl.msgBox.ReturnSilverCoin.text = Coin.ToString();

        }
        else if (Coin > 0)
        {
            msgControl.msgBox.SellEnterView.SetActive(true);
            msgControl.msgBox.ReturnSilverCoin.transform.parent.gameObject.SetActive(true);
            msgControl.msgBox.ReturnSilverCoin.text = Coin.ToString();
            msgControl.msgBox.ShowDoubleBtnMesageBox(info, msgControl.OKDelegate, msgControl.CancelDelegate);

        }
        else
        {
            // Also reached with an empty ReturnItem and no coins, where ReturnItem[0] throws.
            msgControl.msgBox.SellEnterView.SetActive(true);
            msgControl.msgBox.ReturnItemCount[0].transform.parent.gameObject.SetActive(true);
            msgControl.msgBox.ReturnCardButton[0].ButtonCard = ReturnItem[0];
            CardButton cmpCardButton = msgControl.msgBox.ReturnCardButton[0];
            CardButton.Property property = new CardButton.Property();
            Main.Instance.isLongPress = true;
            property.card = ReturnItem[0];
            property.enableState = CardEnable.Normal;
            property.isUsing = false;
            property.sortType = SortType.Rank;
            property.isLockShow = false;

            cmpCardButton.ShowCardButton(property, false);
            cmpCardButton.EnableSurpassPoint(false);//隱藏數字
            msgControl.msgBox.ReturnItemCount[0].text = "x" + ReturnItem[0].Amount;

            msgControl.msgBox.ShowDoubleBtnMesageBox(info, msgControl.OKDelegate, msgControl.CancelDelegate);
        }
        
        
        return msgControl.msgBox;
    }

   

    #region MonoBehaviour

    /// <summary>
    /// Lifts this box above every box already shown. FindObjectsOfType also returns this box, so
    /// its own depth counts. Example: own depth 10 and others at 12 and 15 give max(9, 10, 12, 15)
    /// = 15 and a new depth of 16; with no others it becomes 11.
    /// </summary>
    void Awake()
    {
        UIPanel temp_UIPanel = this.GetComponent<UIPanel>();

        if (temp_UIPanel == null) return;

        UIMessageBox[] temp_UIMsgBoxs = FindObjectsOfType<UIMessageBox>();

        if (temp_UIMsgBoxs == null) return;

        // Starting one below the own depth means the result is at least own depth plus 1.
        int temp_MaxDepth = temp_UIPanel.depth - 1; //初始化深度為原本深度-1，
        for (int i = 0; i < temp_UIMsgBoxs.Length; i++)
        {
            UIPanel[] temp_UIPanels = temp_UIMsgBoxs[i].GetComponents<UIPanel>();

            if (temp_UIPanels == null) continue;

            for (int j = 0; j < temp_UIPanels.Length; j++)
            {
                temp_MaxDepth = Mathf.Max(temp_MaxDepth, temp_UIPanels[j].depth);
            }
        }

        temp_UIPanel.depth = temp_MaxDepth + 1;
    }

      /// <summary>
      /// Runs on a later frame than the factory, after all its setup. Order: button captions,
      /// button wiring, text labels, sounds, effect setup, then the entry effect.
      /// </summary>
      void Start () {
        // Needs an object tagged UICamera that has a camera.
        uiCamera = GameObject.FindGameObjectWithTag("UICamera").camera;
        Transform cameraTransform = uiCamera.gameObject.transform;
        ScrollPanel = cameraTransform.GetComponentInChildren<TouchScrollPanel>();

        if (ScrollPanel != null)
        {
            // Scrolling of the panel under the UI camera is locked while the box is open;
            // OnDestroy unlocks it.
            ScrollPanel.LockScroller = true;
        }
        ShowStringContent();
        SetButtonProperty();
        ShowStringInfo();
        SetButtonSoundPlayer();
        AddPageAnimation();
        StartFunction(null, animationDuration);
    }

    /// <summary>
    /// 顯示按鈕文字
    /// </summary>
    private void ShowStringContent()
    {
        // Writes okString and cancelBtnstring into the first label under each button; a box with
        // no info keeps the prefab text.
        if (info != null)
        {
            if (okButton != null && okButton.GetComponentInChildren<UILabel>() != null)
            {
                okButton.GetComponentInChildren<UILabel>().text = info.okString;

            }

            if (cancelButton != null && cancelButton.GetComponentInChildren<UILabel>() != null)
            {
                cancelButton.GetComponentInChildren<UILabel>().text = info.cancelBtnstring;

            }
        }
    }

    /// <summary>
    /// 設定按鈕用的相關功能
    /// </summary>
    private void SetButtonProperty()
    {
        // No-button mode hides both buttons.
        if (!hasBtn)
        {
            NGUITools.SetActive(okButton, false);
            NGUITools.SetActive(cancelButton, false);
        }
        else if (isSingle)
        {
            // Single mode: OK runs OnSingleBtnClick, Escape presses it, it moves to sBtnPoint and
            // cancel is hidden. This move is why factories place buttons a frame later.
            MainUIGeneral.AddUIButtonMessage(okButton, gameObject, "OnSingleBtnClick");
            MainUIGeneral.AddDoubleClickPreventer(okButton);
            okButton.transform.localPosition = sBtnPoint.transform.localPosition;
            MainUIGeneral.AddCourseButton(okButton, "message", "ok");

            KeyBindButton okButtonEscKey = okButton.AddComponent<KeyBindButton>();
            okButtonEscKey.Initialize(gameObject, KeyCode.Escape);

            NGUITools.SetActive(cancelButton, false);
        }
        else
        {
            // Two-button mode: Escape presses cancel, or OK when IsLogout was set on the box
            // before Start.
            MainUIGeneral.AddUIButtonMessage(okButton, gameObject, "OnOKClick");
            MainUIGeneral.AddUIButtonMessage(cancelButton, gameObject, "OnCancelClick");
            if(QandABtn != null)
            {
                MainUIGeneral.AddUIButtonMessage(QandABtn, gameObject, "OnQandAClick");
            }
            MainUIGeneral.AddDoubleClickPreventer(okButton);
            MainUIGeneral.AddDoubleClickPreventer(cancelButton);
            MainUIGeneral.AddCourseButton(okButton, "message", "ok");
            MainUIGeneral.AddCourseButton(cancelButton, "message", "cancle");
            if (!IsLogout)
            {
                KeyBindButton cancelButtonEscKey = cancelButton.AddComponent<KeyBindButton>();
                cancelButtonEscKey.Initialize(gameObject, KeyCode.Escape);
            }
            else
            {
                KeyBindButton okButtonEscKey = okButton.AddComponent<KeyBindButton>();
                okButtonEscKey.Initialize(gameObject, KeyCode.Escape);
            }

            // Both buttons move to their preset points, which SetBGSize shifts in advance when it
            // resizes.
            okButton.transform.localPosition = dBtnOKPoint.transform.localPosition;
            cancelButton.transform.localPosition = dBtnCancelPoint.transform.localPosition;
        }
    }

    /// <summary>
    /// Adds the agree sound to OK and the cancel sound to cancel, for each button present.
    /// </summary>
    private void SetButtonSoundPlayer()
    {
        if (okButton != null)
        {
            MainUIGeneral.AddUIButtonSoundPlayer(okButton, MainUIGeneral.SoundAgree);
        }

        if (cancelButton != null)
        {
            MainUIGeneral.AddUIButtonSoundPlayer(cancelButton, MainUIGeneral.SoundCancel);
        }
    }

    private void ShowStringInfo()
    {
        if (info != null)
        {
            // A null or empty title hides the whole title bar; the other labels get their text
            // only when they exist.
            if (info.title == null || info.title == string.Empty)
            {
                NGUITools.SetActive(title, false);
            }
            else
            {
                if (titleLabel != null && titleLabel.GetComponent<UILabel>() != null)
                {
                    titleLabel.GetComponent<UILabel>().text = info.title;
                }
            }

            if (infomationLabel != null)
            {
                UILabel contentLabel = infomationLabel.GetComponent<UILabel>();

                if (contentLabel != null)
                {
                    contentLabel.text = info.infomation;
                }
            }

            if (checkInfoLabel != null && checkInfoLabel.GetComponent<UILabel>() != null)
            {
                checkInfoLabel.GetComponent<UILabel>().text = info.chechInfo;
            }

            if (warningInfoLabel != null && warningInfoLabel.GetComponent<UILabel>() != null)
            {
                warningInfoLabel.GetComponent<UILabel>().text = info.warningInfo;
            }
        }
    }

    /// <summary>
    /// Resets label colours to MainUIGeneral's palette: white title, content colour for body and
    /// check text, warning colour, normal colour for button labels; missing labels are skipped.
    /// </summary>
    private void InitializeLabelColor()
    {
        if (titleLabel != null && titleLabel.GetComponent<UILabel>() != null)
        {
            titleLabel.GetComponent<UILabel>().color = Color.white;
        }

        if (infomationLabel != null && infomationLabel.GetComponent<UILabel>() != null)
        {
            infomationLabel.GetComponent<UILabel>().color = MainUIGeneral.ContentColor;
        }

        if (checkInfoLabel != null && checkInfoLabel.GetComponent<UILabel>() != null)
        {
            checkInfoLabel.GetComponent<UILabel>().color = MainUIGeneral.ContentColor;
        }

        if (warningInfoLabel != null && warningInfoLabel.GetComponent<UILabel>() != null)
        {
            warningInfoLabel.GetComponent<UILabel>().color = MainUIGeneral.WarningColor;
        }

        if (okButton != null && okButton.GetComponentInChildren<UILabel>() != null)
        {
            okButton.GetComponentInChildren<UILabel>().color = MainUIGeneral.NormalBtnColor;
        }

        if (cancelButton != null && cancelButton.GetComponentInChildren<UILabel>() != null)
        {
            cancelButton.GetComponentInChildren<UILabel>().color = MainUIGeneral.NormalBtnColor;
        }
    }

    /// <summary>
    /// 增加頁面位移時所需的Animation元件
    /// </summary>
    private void AddPageAnimation()
    {
        // Effects are added only when the root has no Animation and both clips are set. Normally
        // the clips go on a new Animation on tweenObject; when the player data's
        // ShowBattleNetworkError is set, a TweenScale from zero to one over 0.275 s is used
        // instead, starting at scale zero, and StartFunction then finds no Animation to play.
        if (gameObject.animation == null && pageIn != null && pageOut != null)
        {
            if (!Game.GameApp.Instance.SelfData.ShowBattleNetworkError)
            {
                Animation temp_Animation = tweenObject.AddComponent<Animation>();

                temp_Animation.AddClip(pageIn, pageInName);
                temp_Animation.AddClip(pageOut, pageOutName);
            }
            else
            {
                TweenScale tweenScale = tweenObject.AddComponent<TweenScale>();

                tweenScale.from = Vector3.zero;
                tweenScale.to = Vector3.one;
                tweenScale.duration = 0.275f;
                tweenObject.transform.localScale = Vector3.zero;
            }
        }
    }
    #endregion
    #region Public Function

    /// <summary>
    /// Stores info and clears hasBtn, so Start hides both buttons.
    /// </summary>
    public void ShowNonBtnMesageBox(UIMessageBoxInfo boxInfo)
    {
        info = boxInfo;
        hasBtn = false;

        if (contentBG != null)
        {
            UISprite contentSprite = contentBG.GetComponent<UISprite>();
            Vector2 pos = contentSprite.localSize;
            pos.Set(contentSprite.localSize.x, contentSprite.localSize.y + nonBtnBGSizeAdd);
        }

        if (infomationLabel != null)
        {
            Vector3 pos = infomationLabel.transform.localPosition;
            infomationLabel.transform.localPosition = pos;
        }
    }

    /// <summary>
    /// Puts a Gleg card and an amount line in the box with one OK button; the info label's later y
    /// of -60 overrides the -105 set inside the card block.
    /// </summary>
    public void ShowGlegMesageBox(UIMessageBoxInfo boxInfo,int amount, System.Action okBtnFn)
    {
        info = boxInfo;
        hasBtn = false;

        // load card
        if (CardPrefabs != null)
        {
            titleLabel.transform.localPosition = new Vector3(0f,-3.18f,-5f);
            infomationLabel.transform.localPosition = new Vector3(0, -105f, -5f);
            headIcon = NGUITools.AddChild(tweenObject, CardGlegPrefabs).GetComponent<CardButton>();
            headIcon.transform.localPosition = new Vector3(0f, 45f, -5f);
        }
        if(infomationLabel != null)
        {
            Vector3 pos = infomationLabel.transform.localPosition;
            pos.y = -60f;
            infomationLabel.transform.localPosition = pos;
            infomationLabel.GetComponent<UILabel>().fontSize = 22;
            infomationLabel.transform.localScale = new Vector3(1f, 1f, 1f);
        }
        // AmountInfo shows translated string 5040018 followed by the amount.
        AmountInfo.GetComponent<UILabel>().enabled = true;
        AmountInfo.GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5040018) + amount;
        // hasBtn is cleared above and set again here, so the box ends in single-button mode.
        SingleBtnFunction = okBtnFn;
        hasBtn = true;
        isSingle = true;
    }
    /// <summary>
    /// Adds a head card and clears hasBtn. CardInfoID 1 uses the gold-coin prefab and moves title
    /// and info; any other value draws a default card of that ID with its card-button events turned
    /// off.
    /// </summary>
    public void ShowNonBtnCardMesageBox(UIMessageBoxInfo boxInfo, int CardInfoID)
    {
        info = boxInfo;
        hasBtn = false;

        // load card
        if (CardPrefabs != null)
        {
            if(CardInfoID != 1)
            {
                headIcon = NGUITools.AddChild(tweenObject, CardPrefabs).GetComponent<CardButton>();
                headIcon.transform.localPosition = new Vector3(0f, -25, -5f);
                headIcon.dontAddCardButtonEvent = true;

                SortType sortType = SortType.Rank;

                CardButton.Property property = new CardButton.Property();
                property.card = MainUIGeneral.GenerateDefaultCard(CardInfoID);
                property.enableState = CardEnable.Normal;
                property.isUsing = false;
                property.sortType = sortType;
                property.isLockShow = false;


                headIcon.ShowCardButton(property);
            }
            else
            {
                titleLabel.transform.localPosition = new Vector3(0f, -3.18f, -5f);
                infomationLabel.transform.localPosition = new Vector3(0, -105f, -5f);
                headIcon = NGUITools.AddChild(tweenObject, CardGoldPrefabs).GetComponent<CardButton>();
                headIcon.transform.localPosition = new Vector3(0f, -25f, -5f);
            }
        }

        if (contentBG != null)
        {
            UISprite contentSprite = contentBG.GetComponent<UISprite>();
            Vector2 pos = contentSprite.localSize;
            pos.Set(contentSprite.localSize.x, contentSprite.localSize.y + nonBtnBGSizeAdd);
        }

        // The info label's y of -120 overrides the y set in the gold branch.
        if (infomationLabel != null)
        {
            Vector3 pos = infomationLabel.transform.localPosition;
            pos.y = -120f;
            infomationLabel.transform.localPosition = pos;
        }
    }

    /// <summary>
    /// Shows the guild announcement in a GuildMessageContent panel with a close icon; needs two
    /// actions and a non-null parentPanel.
    /// </summary>
    public static UIMessageBox ShowGuildMainAnnouncement(UIMessageBoxInfo info,UIPanel parentPanel, UILabel Info, params System.Action[] okCancelDelegate)
    {
        UseThisShow = false;

        CheckPos();
        GameObject go_AddChild = NGUITools.AddChild(parentPanel.gameObject, Resources.Load("UILocal/Prefabs/UIMessageBox") as GameObject);
        go_AddChild.layer = LayerMask.NameToLayer("Default");

        foreach (var t in go_AddChild.GetComponentsInChildren<Transform>(true))
        {
            t.gameObject.layer = go_AddChild.layer;
        }

        // y 170 places the box higher than the usual -30.
        go_AddChild.transform.localPosition = new Vector3(0f, 170f, pushPos);


        MsgTempObject msgControl = new MsgTempObject();
        msgControl.msgBox = go_AddChild.GetComponent<UIMessageBox>();

        msgControl.OK = okCancelDelegate[0];
        msgControl.Cancel = okCancelDelegate[1];
        // The second action goes to the box unwrapped, so cancel runs only that action and this
        // class neither shrinks, destroys nor steps the depth counter back for it.
        msgControl.msgBox.ShowDoubleBtnMesageBox(info, msgControl.OKDelegate, okCancelDelegate[1]);
        
        BlurObj blurObj = go_AddChild.GetComponentInChildren<BlurObj>();

        if (blurObj)
        {
            blurObj.IsMessageBox = true;
        }

        msgControl.msgBox.contentBG.GetComponent<UISprite>().width = 634;
        msgControl.msgBox.contentBG.GetComponent<UISprite>().height = 493;
        msgControl.msgBox.infomationLabel.SetActive(false);
        msgControl.msgBox.title.transform.localPosition = new Vector3(0f, 67f, 0f);
        msgControl.msgBox.contentBG.GetComponent<UISprite>().gameObject.transform.localPosition = new Vector3(0f, -135f, 0f);
        CDaemon.CallAfterOneFrame(() => {
            msgControl.msgBox.okButton.transform.localPosition = new Vector3(0f, -290f, 0f);
            msgControl.msgBox.cancelButton.transform.localPosition = new Vector3(272f, 62f, 0f);
        });
        msgControl.msgBox.okIcon.SetActive(false);
        msgControl.msgBox.okLabel.SetActive(true);
        GameObject cancelSprite = msgControl.msgBox.cancelButton.transform.FindChild("Background").gameObject;
        cancelSprite.gameObject.GetComponent<UISprite>().width = 45;
        cancelSprite.GetComponent<UISprite>().height = 45;
        cancelSprite.GetComponent<UISprite>().spriteName = "kf_n1_p022";
        msgControl.msgBox.cancelButton.GetComponent<UIButton>().hoverSprite = "kf_n1_p022";
        msgControl.msgBox.cancelButton.GetComponent<UIButton>().pressedSprite = "kf_n1_p022";
        msgControl.msgBox.cancelButton.GetComponent<UIButton>().disabledSprite = "kf_n1_p022";

        GameObject InformationObject = NGUITools.AddChild(go_AddChild.GetComponent<UIMessageBox>().tweenObject, Resources.Load("UILocal/Prefabs/GuildMessageContent") as GameObject);
        InformationObject.transform.localPosition = new Vector3(0f, -90f, 0f);
        GuildMessageContent Annuance = InformationObject.GetComponent<GuildMessageContent>();
        Annuance.DropInfo.SetActive(false);
        Annuance.RewardDistri.SetActive(false);
        Annuance.Interaction.SetActive(false);
        Annuance.AnnounceScrollPanel.SetActive(true);
        // Copies the given label's text into the announcement input.
        Annuance.AnnounceInput.GetComponent<UIInput>().value = Info.text;

        return msgControl.msgBox;
    }

    /// <summary>
    /// Same as ShowGuildMainAnnouncement but at y 120 and with the cancel action wrapped, so cancel
    /// closes the box.
    /// </summary>
    public static UIMessageBox ShowGuildAnnouncement(UIMessageBoxInfo info, UIPanel parentPanel, UILabel Info, params System.Action[] okCancelDelegate)
    {
        UseThisShow = false;

        CheckPos();
        GameObject go_AddChild = NGUITools.AddChild(parentPanel.gameObject, Resources.Load("UILocal/Prefabs/UIMessageBox") as GameObject);
        go_AddChild.layer = LayerMask.NameToLayer("Default");

        foreach (var t in go_AddChild.GetComponentsInChildren<Transform>(true))
        {
            t.gameObject.layer = go_AddChild.layer;
        }

        go_AddChild.transform.localPosition = new Vector3(0f, 120f, pushPos);


        MsgTempObject msgControl = new MsgTempObject();
        msgControl.msgBox = go_AddChild.GetComponent<UIMessageBox>();

        msgControl.OK = okCancelDelegate[0];
        msgControl.Cancel = okCancelDelegate[1];
        msgControl.msgBox.ShowDoubleBtnMesageBox(info, msgControl.OKDelegate, msgControl.CancelDelegate);

        BlurObj blurObj = go_AddChild.GetComponentInChildren<BlurObj>();

        if (blurObj)
        {
            blurObj.IsMessageBox = true;
        }

        msgControl.msgBox.contentBG.GetComponent<UISprite>().width = 634;
        msgControl.msgBox.contentBG.GetComponent<UISprite>().height = 493;
        msgControl.msgBox.infomationLabel.SetActive(false);
        msgControl.msgBox.title.transform.localPosition = new Vector3(0f, 67f, 0f);
        msgControl.msgBox.contentBG.GetComponent<UISprite>().gameObject.transform.localPosition = new Vector3(0f, -135f, 0f);

        CDaemon.CallAfterOneFrame(() => {
            msgControl.msgBox.okButton.transform.localPosition = new Vector3(0f, -290f, 0f);
            msgControl.msgBox.cancelButton.transform.localPosition = new Vector3(272f, 62f, 0f);
        });
        msgControl.msgBox.okIcon.SetActive(false);
        msgControl.msgBox.okLabel.SetActive(true);
        GameObject cancelSprite = msgControl.msgBox.cancelButton.transform.FindChild("Background").gameObject;
        cancelSprite.gameObject.GetComponent<UISprite>().width = 45;
        cancelSprite.GetComponent<UISprite>().height = 45;
        cancelSprite.GetComponent<UISprite>().spriteName = "kf_n1_p022";
        msgControl.msgBox.cancelButton.GetComponent<UIButton>().hoverSprite = "kf_n1_p022";
        msgControl.msgBox.cancelButton.GetComponent<UIButton>().pressedSprite = "kf_n1_p022";
        msgControl.msgBox.cancelButton.GetComponent<UIButton>().disabledSprite = "kf_n1_p022";

        GameObject InformationObject = NGUITools.AddChild(go_AddChild.GetComponent<UIMessageBox>().tweenObject, Resources.Load("UILocal/Prefabs/GuildMessageContent") as GameObject);
        InformationObject.transform.localPosition = new Vector3(0f, -90f, 0f);
        GuildMessageContent Annuance = InformationObject.GetComponent<GuildMessageContent>();
        Annuance.DropInfo.SetActive(false);
        Annuance.RewardDistri.SetActive(false);
        Annuance.Interaction.SetActive(false);
        Annuance.AnnounceScrollPanel.SetActive(true);
        Annuance.AnnounceInput.GetComponent<UIInput>().value = Info.text;
        return msgControl.msgBox;
    }
    
    /// <summary>
    /// Shows the actions one guild member may take on another. None for oneself; otherwise a friend
    /// toggle, plus by job: a master on a vice president gets removeViceBoss, removeMember and
    /// letBoss; on a normal member, letViceBoss, removeMember and letBoss; a vice president on a
    /// normal member gets removeMember; others get removeBoss once MasterDiff reaches 3 days.
    /// </summary>
    public static UIMessageBox ShowGuildInteraction(GameObject parent,UIMessageBoxInfo info, UIPanel parentPanel, GuildMemberState self, GuildMemberState guild, bool isFriend, params System.Action[] okCancelDelegate)
    {
        UseThisShow = false;

        CheckPos();
        GameObject go_AddChild = NGUITools.AddChild(parentPanel.gameObject, Resources.Load("UILocal/Prefabs/UIMessageBox") as GameObject);
        go_AddChild.layer = LayerMask.NameToLayer("Default");

        foreach (var t in go_AddChild.GetComponentsInChildren<Transform>(true))
        {
            t.gameObject.layer = go_AddChild.layer;
        }

        go_AddChild.transform.localPosition = new Vector3(0f, 120f, pushPos);


        MsgTempObject msgControl = new MsgTempObject();
        msgControl.msgBox = go_AddChild.GetComponent<UIMessageBox>();

        msgControl.OK = okCancelDelegate[0];
        msgControl.Cancel = okCancelDelegate[1];
        msgControl.msgBox.ShowDoubleBtnMesageBox(info, msgControl.OKDelegate, msgControl.CancelDelegate);

        BlurObj blurObj = go_AddChild.GetComponentInChildren<BlurObj>();

        if (blurObj)
        {
            blurObj.IsMessageBox = true;
        }

        msgControl.msgBox.contentBG.GetComponent<UISprite>().width = 300;
        msgControl.msgBox.contentBG.GetComponent<UISprite>().height = 475;
        msgControl.msgBox.infomationLabel.SetActive(false);
        msgControl.msgBox.title.transform.localPosition = new Vector3(0f, 67f, 0f);
        msgControl.msgBox.contentBG.GetComponent<UISprite>().gameObject.transform.localPosition = new Vector3(0f, -127f, 0f);

        CDaemon.CallAfterOneFrame(() => {
            msgControl.msgBox.okButton.transform.localPosition = new Vector3(0f, -290f, 0f);
            msgControl.msgBox.cancelButton.transform.localPosition = new Vector3(105f, 62f, 0f);
        });
        msgControl.msgBox.okIcon.SetActive(false);
        msgControl.msgBox.okLabel.SetActive(true);
        msgControl.msgBox.okButton.SetActive(false);
        GameObject cancelSprite = msgControl.msgBox.cancelButton.transform.FindChild("Background").gameObject;
        cancelSprite.GetComponent<UISprite>().width = 45;
        cancelSprite.GetComponent<UISprite>().height = 45;
        cancelSprite.GetComponent<UISprite>().spriteName = "kf_n1_p022";
        msgControl.msgBox.cancelButton.GetComponent<UIButton>().hoverSprite = "kf_n1_p022";
        msgControl.msgBox.cancelButton.GetComponent<UIButton>().pressedSprite = "kf_n1_p022";
        msgControl.msgBox.cancelButton.GetComponent<UIButton>().disabledSprite = "kf_n1_p022";

        GameObject InformationObject = NGUITools.AddChild(go_AddChild.GetComponent<UIMessageBox>().tweenObject, Resources.Load("UILocal/Prefabs/GuildMessageContent") as GameObject);
        InformationObject.transform.localPosition = new Vector3(0f, -140f, 0f);
        GuildMessageContent GuildInteraction = InformationObject.GetComponent<GuildMessageContent>();
        GuildInteraction.parent = parent;
        GuildInteraction.msgBox = go_AddChild;
        GuildInteraction.gms = guild;
        GuildInteraction.DropInfo.SetActive(false);
        GuildInteraction.RewardDistri.SetActive(false);
        GuildInteraction.AnnounceInput.SetActive(false);
        GuildInteraction.Interaction.SetActive(true);
        int showbutton = 0;


        // Viewing oneself: a short 315 background and no action buttons.
        if (self.Equals(guild))
        {
            msgControl.msgBox.contentBG.GetComponent<UISprite>().height = 315;
            return msgControl.msgBox;
        }
        // Anyone other than oneself gets addFriend or removeFriend depending on isFriend.
        if (isFriend)
        {
            GuildInteraction.removeFriend.SetActive(true);
        }
        else
        {
            GuildInteraction.addFriend.SetActive(true);
        }
        showbutton += 1;
        // A master viewing a target whose job matches neither case keeps only the friend button at
        // the 475 height.
        if (self.Getjob == GuildJob.Master)
        {
            switch (guild.Getjob)
            {
                case GuildJob.VicePresident:
                    msgControl.msgBox.contentBG.GetComponent<UISprite>().height = 475;
                    GuildInteraction.removeViceBoss.SetActive(true);
                    GuildInteraction.removeMember.SetActive(true);
                    GuildInteraction.letBoss.SetActive(true);
                    showbutton += 3;
                    break;
                case GuildJob.NormalMember:
                    msgControl.msgBox.contentBG.GetComponent<UISprite>().height = 475;
                    GuildInteraction.letViceBoss.SetActive(true);
                    GuildInteraction.removeMember.SetActive(true);
                    GuildInteraction.letBoss.SetActive(true);
                    showbutton += 3;
                    break;
            }
        }
        else if (self.Getjob == GuildJob.VicePresident)
        {
            // A vice president acts only on normal members: a 315 background moved to y -47 and
            // removeMember.
            switch (guild.Getjob)
            {
                case GuildJob.NormalMember:
                    msgControl.msgBox.contentBG.GetComponent<UISprite>().height = 315;
                    msgControl.msgBox.contentBG.GetComponent<UISprite>().gameObject.transform.localPosition = new Vector3(0f, -47f, 0f);
                    GuildInteraction.removeMember.SetActive(true);
                    showbutton += 1;
                    break;
            }
        }
        else
        {
            Debug.Log("Master TimdDiff days:" + GuildMemberState.MasterDiff.Days);
            Debug.Log("Master TimdDiff hours:" + GuildMemberState.MasterDiff.Hours);
            Debug.Log("Master TimdDiff minutes:" + GuildMemberState.MasterDiff.Minutes);
            // Example: MasterDiff of 2 days 23 hours has Days 2, so no removeBoss; 3 days 0 hours
            // shows it.
            if (GuildMemberState.MasterDiff.Days >= 3)
            {
                msgControl.msgBox.contentBG.GetComponent<UISprite>().height = 315;
                msgControl.msgBox.contentBG.GetComponent<UISprite>().gameObject.transform.localPosition = new Vector3(0f, -47f, 0f);
                GuildInteraction.removeBoss.transform.localPosition = new Vector3(0, 30f, 0);
                GuildInteraction.removeBoss.SetActive(true);
                showbutton += 1;
            }
            else
            {
                msgControl.msgBox.contentBG.GetComponent<UISprite>().height = 315;
                msgControl.msgBox.contentBG.GetComponent<UISprite>().gameObject.transform.localPosition = new Vector3(0f, -47f, 0f);
            }
        }
        return msgControl.msgBox;
    }

    /// <summary>
    /// Shows reward distribution for giftId in a GuildMessageContent panel; OK is hidden and cancel
    /// becomes a close icon. Needs two actions and a non-null parentPanel.
    /// </summary>
    public static UIMessageBox ShowGuildRewardDistribution(GameObject parent,int giftId,int Quantity, UIMessageBoxInfo info, UIPanel parentPanel, params System.Action[] okCancelDelegate)
    {
        UseThisShow = false;

        CheckPos();
        GameObject go_AddChild = NGUITools.AddChild(parentPanel.gameObject, Resources.Load("UILocal/Prefabs/UIMessageBox") as GameObject);
        go_AddChild.layer = LayerMask.NameToLayer("Default");

        foreach (var t in go_AddChild.GetComponentsInChildren<Transform>(true))
        {
            t.gameObject.layer = go_AddChild.layer;
        }

        go_AddChild.transform.localPosition = new Vector3(0f, 170f, pushPos);


        MsgTempObject msgControl = new MsgTempObject();
        msgControl.msgBox = go_AddChild.GetComponent<UIMessageBox>();

        msgControl.OK = okCancelDelegate[0];
        msgControl.Cancel = okCancelDelegate[1];
        msgControl.msgBox.ShowDoubleBtnMesageBox(info, msgControl.OKDelegate, msgControl.CancelDelegate);

        BlurObj blurObj = go_AddChild.GetComponentInChildren<BlurObj>();

        if (blurObj)
        {
            blurObj.IsMessageBox = true;
        }

        msgControl.msgBox.contentBG.GetComponent<UISprite>().width = 790;
        msgControl.msgBox.contentBG.GetComponent<UISprite>().height = 600;
        msgControl.msgBox.infomationLabel.SetActive(false);
        msgControl.msgBox.title.transform.localPosition = new Vector3(0f, 67f, 0f);
        msgControl.msgBox.contentBG.GetComponent<UISprite>().gameObject.transform.localPosition = new Vector3(0f, -185f, 0f);

        CDaemon.CallAfterOneFrame(() => {
            msgControl.msgBox.okButton.transform.localPosition = new Vector3(0f, -290f, 0f);
            msgControl.msgBox.cancelButton.transform.localPosition = new Vector3(350f, 62f, 0f);
        });
        msgControl.msgBox.okIcon.SetActive(false);
        msgControl.msgBox.okLabel.SetActive(true);
        msgControl.msgBox.okButton.SetActive(false);
        GameObject cancelSprite = msgControl.msgBox.cancelButton.transform.FindChild("Background").gameObject;
        cancelSprite.gameObject.GetComponent<UISprite>().width = 45;
        cancelSprite.GetComponent<UISprite>().height = 45;
        cancelSprite.GetComponent<UISprite>().spriteName = "kf_n1_p022";
        msgControl.msgBox.cancelButton.GetComponent<UIButton>().hoverSprite = "kf_n1_p022";
        msgControl.msgBox.cancelButton.GetComponent<UIButton>().pressedSprite = "kf_n1_p022";
        msgControl.msgBox.cancelButton.GetComponent<UIButton>().disabledSprite = "kf_n1_p022";

        GameObject InformationObject = NGUITools.AddChild(go_AddChild.GetComponent<UIMessageBox>().tweenObject, Resources.Load("UILocal/Prefabs/GuildMessageContent") as GameObject);
        InformationObject.transform.localPosition = new Vector3(0f, -175f, 0f);
        GuildMessageContent GuildInteraction = InformationObject.GetComponent<GuildMessageContent>();
        GuildInteraction.msgBox = go_AddChild;
        GuildInteraction.parent = parent;
        GuildInteraction.Quantity = Quantity;
        GuildInteraction.DropInfo.SetActive(false);
        GuildInteraction.Interaction.SetActive(false);
        GuildInteraction.AnnounceInput.SetActive(false);
        // GetGiftInfo runs after Quantity and the references are set on the content panel.
        InformationObject.GetComponent<GuildMessageContent>().GetGiftInfo(giftId);
        return msgControl.msgBox;
    }

    /// <summary>
    /// Shows the possible drops for a level group in a GuildMessageContent panel; needs two actions
    /// and a non-null parentPanel.
    /// </summary>
    public static UIMessageBox ShowGuildDropInfo(UIMessageBoxInfo info,int GroupLevelID, UIPanel parentPanel,Dictionary<int,Game.RoundInfo> roundInfo, params System.Action[] okCancelDelegate)
    {
        UseThisShow = false;

        CheckPos();
        GameObject go_AddChild = NGUITools.AddChild(parentPanel.gameObject, Resources.Load("UILocal/Prefabs/UIMessageBox") as GameObject);
        go_AddChild.layer = LayerMask.NameToLayer("Default");

        foreach (var t in go_AddChild.GetComponentsInChildren<Transform>(true))
        {
            t.gameObject.layer = go_AddChild.layer;
        }

        go_AddChild.transform.localPosition = new Vector3(0f, 170f, pushPos);


        MsgTempObject msgControl = new MsgTempObject();
        msgControl.msgBox = go_AddChild.GetComponent<UIMessageBox>();

        msgControl.OK = okCancelDelegate[0];
        msgControl.Cancel = okCancelDelegate[1];
        msgControl.msgBox.ShowDoubleBtnMesageBox(info, msgControl.OKDelegate, msgControl.CancelDelegate);

        BlurObj blurObj = go_AddChild.GetComponentInChildren<BlurObj>();

        if (blurObj)
        {
            blurObj.IsMessageBox = true;
        }

        msgControl.msgBox.contentBG.GetComponent<UISprite>().width = 790;
        msgControl.msgBox.contentBG.GetComponent<UISprite>().height = 480;
        msgControl.msgBox.infomationLabel.SetActive(false);
        msgControl.msgBox.title.transform.localPosition = new Vector3(0f, 67f, 0f);
        msgControl.msgBox.contentBG.GetComponent<UISprite>().gameObject.transform.localPosition = new Vector3(0f, -125f, 0f);

        CDaemon.CallAfterOneFrame(() => {
            msgControl.msgBox.okButton.transform.localPosition = new Vector3(0f, -275f, 0f);
            msgControl.msgBox.cancelButton.transform.localPosition = new Vector3(350f, 62f, 0f);
        });
        msgControl.msgBox.okIcon.SetActive(false);
        msgControl.msgBox.okLabel.SetActive(true);

        GameObject cancelSprite = msgControl.msgBox.cancelButton.transform.FindChild("Background").gameObject;
        cancelSprite.gameObject.GetComponent<UISprite>().width = 45;
        cancelSprite.GetComponent<UISprite>().height = 45;
        cancelSprite.GetComponent<UISprite>().spriteName = "kf_n1_p022";
        msgControl.msgBox.cancelButton.GetComponent<UIButton>().hoverSprite = "kf_n1_p022";
        msgControl.msgBox.cancelButton.GetComponent<UIButton>().pressedSprite = "kf_n1_p022";
        msgControl.msgBox.cancelButton.GetComponent<UIButton>().disabledSprite = "kf_n1_p022";

        GameObject InformationObject = NGUITools.AddChild(go_AddChild.GetComponent<UIMessageBox>().tweenObject, Resources.Load("UILocal/Prefabs/GuildMessageContent") as GameObject);
        InformationObject.transform.localPosition = new Vector3(0f, -105f, 0f);
        GuildMessageContent ins = InformationObject.GetComponent<GuildMessageContent>();
        ins.AnnounceInput.SetActive(false);
        ins.RewardDistri.SetActive(false);
        ins.Interaction.SetActive(false);
        ins.DropInfo.SetActive(true);

        Dictionary<int,LevelInfo> tempDictionary = new Dictionary<int, LevelInfo>();

        // A level key divided by 100 gives its group, so 1203 falls in group 12. Each non-zero
        // drop ID is recorded once, for the first level that lists it.
        foreach (var pair in CommonData.Instance.LevelTable.Data)
        {
            int levelGroupId = pair.Key / 100;
            if (levelGroupId == GroupLevelID)
            {

                foreach (int t in pair.Value.DropInformation)
                {
                    if(t != 0 && !tempDictionary.ContainsKey(t))
                    {
                        tempDictionary.Add(t, pair.Value);
                    }
                    
                }
            }
        }

        // 為減少產生重複帝國幣與重複經驗的問題在此減少需求容器之數量
        List<int> temp = new List<int>();
        foreach (var pair in tempDictionary)
        {
            if (!temp.Contains(pair.Key))
            {
                temp.Add(pair.Key);
            }
        }
        // The drop-ID list is handed to the content panel to build its items.
        ins.CreateDropInfoItem(temp);
        return msgControl.msgBox;
    }

    /// <summary>
    /// Account-binding prompt with a tip checkbox routed to CheckRec and FucName; needs two actions
    /// and a non-null parentPanel.
    /// </summary>
    public static UIMessageBox ShowAccountBind(UIMessageBoxInfo info, UIPanel parentPanel, GameObject CheckRec, string FucName, params System.Action[] okCancelDelegate)
    {
        UseThisShow = false;

        CheckPos();
        GameObject go_AddChild = NGUITools.AddChild(parentPanel.gameObject, Resources.Load("UILocal/Prefabs/UIMessageBox") as GameObject);
        go_AddChild.layer = LayerMask.NameToLayer("Default");

        foreach (var t in go_AddChild.GetComponentsInChildren<Transform>(true))
        {
            t.gameObject.layer = go_AddChild.layer;
        }

        go_AddChild.transform.localPosition = new Vector3(0f, 120f, pushPos);


        MsgTempObject msgControl = new MsgTempObject();
        msgControl.msgBox = go_AddChild.GetComponent<UIMessageBox>();

        msgControl.OK = okCancelDelegate[0];
        msgControl.Cancel = okCancelDelegate[1];
        msgControl.msgBox.ShowDoubleBtnMesageBox(info, msgControl.OKDelegate, msgControl.CancelDelegate);

        BlurObj blurObj = go_AddChild.GetComponentInChildren<BlurObj>();

        if (blurObj)
        {
            blurObj.IsMessageBox = true;
        }

        msgControl.msgBox.contentBG.GetComponent<UISprite>().width = 548;
        msgControl.msgBox.contentBG.GetComponent<UISprite>().height = 421;
        msgControl.msgBox.infomationLabel.transform.localPosition = new Vector3(0, -101, 0);
        msgControl.msgBox.infomationLabel.SetActive(true);
        msgControl.msgBox.title.transform.localPosition = new Vector3(0f, 31f, 0f);
        msgControl.msgBox.contentBG.GetComponent<UISprite>().gameObject.transform.localPosition = new Vector3(0f, -135f, 0f);
        CDaemon.CallAfterOneFrame(() => {
            msgControl.msgBox.okButton.transform.localPosition = new Vector3(100f, -245f, 0f);
            msgControl.msgBox.cancelButton.transform.localPosition = new Vector3(-100f, -245f, 0f);
        });
        msgControl.msgBox.okIcon.SetActive(false);
        msgControl.msgBox.okLabel.SetActive(true);
        msgControl.msgBox.cancelIcon.SetActive(false);
        msgControl.msgBox.cancelLabel.SetActive(true);
        // OK gets the kf_n1_p014 background and an outline colour on its label.
        GameObject okSprite = msgControl.msgBox.okButton.transform.FindChild("Background").gameObject;
        okSprite.GetComponent<UISprite>().spriteName = "kf_n1_p014";
        msgControl.msgBox.okLabel.GetComponent<UILabel>().effectColor = new Color(.75f,.4f,.13f);      
       


        msgControl.msgBox.TipCheckBox.SetActive(true);
        msgControl.msgBox.TipCheckBox.transform.localPosition = new Vector3(-98f, -172f, 0f);
        msgControl.msgBox.warningInfoLabel.transform.localPosition = new Vector3(0f, -136f, 0f);
        msgControl.msgBox.warningInfoLabel.GetComponent<UILabel>().color = new Color(0.19f, 0.95f, 0.29f);
        msgControl.msgBox.TipCheckBox.GetComponent<UICheckbox>().eventReceiver = CheckRec;
        msgControl.msgBox.TipCheckBox.GetComponent<UICheckbox>().functionName = FucName;
        return msgControl.msgBox;
    }

    /// <summary>
    /// Stores info and the OK action and selects single-button mode for Start.
    /// </summary>
    public void ShowSingleBtnMesageBox(UIMessageBoxInfo boxInfo, System.Action okBtnFn)
    {
        info = boxInfo;
        SingleBtnFunction = okBtnFn;
        hasBtn = true;
        isSingle = true;
    }

    /// <summary>
    /// Selects two-button mode; a null QandA keeps any earlier QandAFunction.
    /// </summary>
    public void ShowDoubleBtnMesageBox(UIMessageBoxInfo boxInfo, System.Action okBtnFn, System.Action cancelBtnFn,System.Action QandA = null)
    {
        info = boxInfo;
        OKFunction = okBtnFn;
        CancelFunction = cancelBtnFn;
        if(QandA != null)
        {
            QandAFunction = QandA;
        }
        hasBtn = true;
        isSingle = false;
    }

    /// <summary>
    /// Enables or disables both buttons through their UIImageButton, skipping buttons without one.
    /// </summary>
    public void EnableAllButton(bool enable)
    {
        if (okButton != null && okButton.GetComponent<UIImageButton>() != null)
        {
            okButton.GetComponent<UIImageButton>().isEnabled = enable;
        }

        if (cancelButton != null && cancelButton.GetComponent<UIImageButton>() != null)
        {
            cancelButton.GetComponent<UIImageButton>().isEnabled = enable;
        }
    }

    /// <summary>
    /// Sets the info label's pivot; the sell overloads set Top before moving the label.
    /// </summary>
    public void SetContentPivot(UIWidget.Pivot pivot)
    {
        if (infomationLabel != null)
        {
            UILabel contentLabel = infomationLabel.GetComponent<UILabel>();
            contentLabel.pivot = pivot;
        }
    }


    /// <summary>
    /// 播放進場特效
    /// </summary>
    /// <param name="fn"> 頁面進場時會呼叫的函數 </param>
    /// <param name="durationTime"> 頁面進場花費時間 </param>
    public override void StartFunction(UIPageEventHandler fn, float durationTime)
    {
        // Plays PageIn only when AddPageAnimation put an Animation on tweenObject, then hands fn
        // and durationTime to the base class.
        if (tweenObject.animation != null)
        {
            tweenObject.animation.Play(pageInName);
        }

        base.StartFunction(fn, durationTime);
    }

    /// <summary>
    /// 播放退場時特效
    /// </summary>
    /// <param name="fn"> 頁面退場時會呼叫的函數 </param>
    /// <param name="durationTime"> 頁面退場花費時間 </param>
    public override void LeaveFunction(UIPageEventHandler fn, float durationTime)
    {
        // Plays PageOut under the same condition, then hands over to the base class.
        if (tweenObject.animation != null)
        {
            tweenObject.animation.Play(pageOutName);
        }

        base.LeaveFunction(fn, durationTime);
    }
    /// <summary>
    /// Uses the 0.25 s animationDuration.
    /// </summary>
    public override void LeaveFunction(UIPageEventHandler fn = null)
    {
        LeaveFunction(fn, animationDuration);
    }

    /// <summary>
    /// Clears the shared click lock after wt seconds; as a coroutine on this box it stops if the
    /// box is destroyed first.
    /// </summary>
    private IEnumerator BtnClickCD(float wt)
    {
        yield return new WaitForSeconds(wt);
        Game.GameApp.Instance.SelfData.IsClickBtn = false;
    }

    #endregion
    #region Call Back Function
    /// <summary>
    /// OK按鈕動作區
    /// </summary>
    private void OnOKClick()
    {
        // An input box first takes its typed text into InputValue, which its OK function reads. A
        // global IsClickBtn flag blocks any second OK press, from
        // this or any other box, for 0.6 s after one is accepted. OnDestroy also clears the flag,
        // so closing the box lifts the block early.
        if (InputGo.activeSelf)
        {
            if (!Game.GameApp.Instance.SelfData.IsClickBtn)
            {
                Game.GameApp.Instance.SelfData.IsClickBtn = true;
                StartCoroutine(BtnClickCD(0.6f));
                // The UIInput label text is copied before OK runs, so the OK action can read
                // InputValue.
                InputValue = InputGo.GetComponent<UIInput>().label.text;
                if (OKFunction != null)
                {
                    OKFunction();
                }
            }
        }
        else
        {
            if (!Game.GameApp.Instance.SelfData.IsClickBtn)
            {
                Game.GameApp.Instance.SelfData.IsClickBtn = true;
                StartCoroutine(BtnClickCD(0.6f));
                if (OKFunction != null)
                {
                    OKFunction();
                }
            }
        }


    }

    /// <summary>
    /// Cancel按鈕動作區
    /// </summary>
    private void OnCancelClick()
    {
        // Cancel has no click lock, unlike OK.
        if (CancelFunction != null)
        {
            CancelFunction();
        }
    }
    /// <summary>
    /// Runs the Q&amp;A action, if any, without closing the box.
    /// </summary>
    private void OnQandAClick()
    {
        if (QandAFunction != null)
        {
            QandAFunction();
        }
    }
    /// <summary>
    /// 單一按鈕動作
    /// </summary>
    private void OnSingleBtnClick()
    {
        // Runs the single-button action; the factories pass the wrapper's OKDelegate here, which
        // closes the box.
        if (SingleBtnFunction != null)
        {
            SingleBtnFunction();
        }
    }
    #endregion

    //-----------------刪除程式--------------//
    private void OnDestroy()
    {
        // Keeps the typed text only when non-empty, so text copied on OK is not replaced by an
        // empty label.
        if (InputGo != null && InputGo.activeSelf)
        {
            Debug.Log("getText:" + InputGo.GetComponent<UIInput>().label.text);
            if (InputGo.GetComponent<UIInput>().label != null && InputGo.GetComponent<UIInput>().label.text.Length > 0)
            {
                InputValue = InputGo.GetComponent<UIInput>().label.text;
            }
        }
        // Releases the scroll lock that Start set.
        if (ScrollPanel != null)
        {
            ScrollPanel.LockScroller = false;
        }
        MRelease.ClearAllObjectPoint(this);
        Game.GameApp.Instance.SelfData.IsClickBtn = false;
    }

    /// <summary>
    /// Resizes the content background to x by y and keeps the buttons below it. The frame moves up
    /// by y/7 and the warning label, buttons and their preset points move down by the height
    /// growth; the points matter because Start moves the buttons onto them. Example: height 300 to
    /// 380 gives a 54 upward shift and an 80 downward move.
    /// </summary>
    public void SetBGSize(UIMessageBox MsgBoxObj, int x, int y)
    {
        UISprite contentSprite = MsgBoxObj.contentBG.GetComponent<UISprite>();
        int frameShift = y / 7;
        int heightGrowth = y - contentSprite.height;
        contentSprite.width = x;
        contentSprite.height = y;
        MsgBoxObj.tweenObject.transform.localPosition += new Vector3(0, frameShift, 0);
        MsgBoxObj.warningInfoLabel.transform.localPosition += new Vector3(0, -heightGrowth, 0);
        MsgBoxObj.okButton.transform.localPosition += new Vector3(0, -heightGrowth, 0);
        MsgBoxObj.cancelButton.transform.localPosition += new Vector3(0, -heightGrowth, 0);
        MsgBoxObj.dBtnOKPoint.transform.localPosition += new Vector3(0, -heightGrowth, 0);
        MsgBoxObj.dBtnCancelPoint.transform.localPosition += new Vector3(0, -heightGrowth, 0);

    }

    /// <summary>
    /// 回傳數量顯示文字和生成的按鈕
    /// </summary>
    /// <param name="UpOrRight"></param>
    /// <param name="parent"></param>
    /// <returns></returns>
    public List<GameObject> CreatCardButtonAndCount(GameObject parent, Vector2 UpOrRight)
    {
        // Returns [0] a CardButton and [1] a label 70 below it in font size 25, both under parent.
        List<GameObject> _ReturnObj = new List<GameObject>();

        // load card
        _ReturnObj.Add(NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/CardButton") as GameObject));
        _ReturnObj.Add(NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/SimpleLabel") as GameObject));
        _ReturnObj[1].transform.localPosition = new Vector3(0f, -70f, 0f);
        _ReturnObj[1].GetComponent<UILabel>().fontSize = 25;
        
        return _ReturnObj;
    }
    /// <summary>
    /// 訊息方塊內部輔助類別
    /// </summary>
    public class MsgTempObject
    {
        /// <summary>
        /// The caller's actions; OKDelegate and CancelDelegate run them before closing the box.
        /// </summary>
        public System.Action OK;

        public System.Action Cancel;

        public System.Action QandA;

        /// <summary>
        /// Cleared when the delayed destroy runs.
        /// </summary>
        public UIMessageBox msgBox;

        /// <summary>
        /// Runs the caller's OK action, then destroys the box ten frames later; the Unity null
        /// check inside skips the destroy if the box is already gone. This path does not give the
        /// depth step back.
        /// </summary>
        public void OKDelegate()
        {
            
            if (OK != null)
            {
                OK();
            }

            if (msgBox != null && msgBox.gameObject != null)
            {
                CDaemon.CallAfterFrames(10, () => {
                    if (msgBox)
                    {
                        GameObject.Destroy(msgBox.gameObject);
                    }
                    msgBox = null;
                });
            }
        }

        /// <summary>
        /// Shrinks the box to zero over 0.1 s, runs Cancel, destroys the box ten frames later and
        /// gives 10 back to a depth counter.
        /// </summary>
        public void CancelDelegate()
        {
            if (msgBox != null)
            {
                TweenScale.Begin(msgBox.gameObject, 0.1f, Vector3.zero);
            }

            if (Cancel != null)
            {
                Cancel();
            }
            
            if (msgBox != null && msgBox.gameObject != null)
            {
                CDaemon.CallAfterFrames(10, () => {
                    if (msgBox)
                    {
                        GameObject.Destroy(msgBox.gameObject);
                    }
                    msgBox = null;
                });
            }

            // UseThisShow is read at click time, so it reflects the most recently created box.
            // Example: pushPos is -270 after two boxes; cancelling the second gives -260, and the
            // next box goes back to -270.
            if (!UIMessageBox.UseThisShow)
            {
                UIMessageBox.pushPos += 10;
            }
            else
                UIMessageBox.thisPos += 10;
        }
    }
}
