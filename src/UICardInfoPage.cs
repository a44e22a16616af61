/*
 * Manages a card detail page inside the UI page stack. DisplayCardInfo loads a prefab under the
 * current panel, wires the CardInfoPage component's callbacks back to this object, and records
 * each shown card on the _infoCards stack. Show creates a new child panel and pushes it onto
 * panels when no detail page exists; Hide destroys that panel, pops panels and _infoCards, and
 * falls back to the previous panel. BackShow either refreshes the existing page or, after
 * FakeHiding has destroyed it, rebuilds it from the last recorded card. Atlas, friend and enemy
 * views call DisplayCardInfo and then toggle sections, and the friend and remote enemy views first
 * fetch equipment from the server.
 */
using UnityEngine;
using System.Collections.Generic;

public class UICardInfoPage : UIPageManager.UIPage
{
	/// <summary>
	/// Component on the instantiated prefab, assigned only in DisplayCardInfo. FakeHiding and
	/// CleanUp clear cardInfoPage but not this field, so methods that must know whether a page
	/// exists test cardInfoPage.
	/// </summary>
	private CardInfoPage _cardInfoPage;

	/// <summary>
	/// Card currently shown; the equipment and gem handlers and CheckTotalPower all read it.
	/// </summary>
	private Game.Card _infoCard;

	/// <summary>
	/// History of shown cards used by BackShow to rebuild the page. DisplayCardInfo (when
	/// addInfoCard is true) and ChangeCardInfo push onto it; CleanUp pops one entry per Hide. An
	/// entry whose ID is "-1" is rebuilt from its InfoID instead of looked up by ID.
	/// </summary>
	private List<Game.Card> _infoCards = new List<Game.Card>();

    public delegate void CallBackDelegate();

    /// <summary>
    /// Invoked by OnInfoPageBack before the page is popped; Show clears it only on the path that
    /// creates a new panel.
    /// </summary>
    public CallBackDelegate OnCardInfoPageLeave;
    /// <summary>
    /// Invoked as the last step of Hide.
    /// </summary>
    public CallBackDelegate OnDamagePage;
	UIPageManager mainPageManager;

 	/// <summary>
 	/// Instantiated prefab; null means no detail page is built, which Show and BackShow use to
 	/// choose between reusing and rebuilding it.
 	/// </summary>
 	public GameObject cardInfoPage;

    /// <summary>
    /// Parent for the prefab; kept equal to the last entry of panels by Show, BackShow and Hide.
    /// </summary>
    public GameObject panel;

    /// <summary>
    /// When true, Hide shows the bottom buttons again; Show resets it to true on the panel-creating
    /// path.
    /// </summary>
    public bool bottomBtnState = true;

    public bool enableCardEvent = true;//为了防止在某些页面（如碎片）中重复点击卡片

    /// <summary>
    /// One entry per Show call that created a panel, so nested detail pages each have their own
    /// parent and Hide can return to the one below.
    /// </summary>
    private List<GameObject> panels = new List<GameObject>();

    /// <summary>
    /// Cleared by Show; when still set in BackShow after a rebuild, the page switches to its skill
    /// view and the flag is cleared.
    /// </summary>
    public bool _FromRaidsPage = false;
    /// <summary>
    /// Card power captured when the page is built and after each CheckTotalPower call; it is the
    /// baseline for the power gain tip.
    /// </summary>
    private int totalPower;
    /// <summary>
    /// Kept here so every newly built page receives it, even when SetCardList ran before any page
    /// existed.
    /// </summary>
    private List<Game.Card> SortedCardList =new List<Game.Card>();//分类排序加入的卡片数组
    /// <summary>
    /// Set true by DisplayCardInfo and false by the atlas, friend and enemy views; when false,
    /// BackShow re-shows the model without calling RefreshCardInfo.
    /// </summary>
    private bool RefreshOnBackShow = true;
    
    public override string Name
    {
        get 
        {
            return "UICardInfoPage";
        }
    }
    
    public override UIPanel PagePanel
    {
        get
        {
            return panel.GetComponent<UIPanel>();
        }
    }
    void Start()
    {
        
    }
    public CardInfoPage GetCardInfoPage
    {
        get
        {
            return _cardInfoPage;
        }
    }
    /// <summary>
    /// If a page already exists, reloads the model for the current card and shows it, leaving
    /// panel, bottom buttons and callbacks as they are. Otherwise it only prepares a fresh panel;
    /// the prefab is built later by DisplayCardInfo under that panel.
    /// </summary>
    public override void Show(UIPageManager.UIPage topPage)
    {
		if (topPage == null)
		{
			topPage = Main.Instance.topFrame;
		}
        _FromRaidsPage = false;
        
        if (cardInfoPage != null)
        {
            if (_cardInfoPage != null)
            {
                if (_infoCard != null)
                {
                    _cardInfoPage.LoadModle(_infoCard);
                }
                _cardInfoPage.Show3DModel();
            }
            
            return;
        }
        else
        {
            if (panel != null)
            {
                panel = null;
            }
            
            if (panel == null)
            {
                // The new panel is a child of the top frame's panel and is recorded in panels so
                // Hide can restore the previous parent.
                panel = NGUITools.AddChild(Main.Instance.topFrame.PagePanel.gameObject);
                panel.AddComponent<UIPanel>();
                panel.name = "CardInfoPagePanel";
                panels.Add(panel);
            }
        }
        
        bottomBtnState = true;
        OnCardInfoPageLeave = null;

        // Bottom buttons and the top frame's model camera are turned off while this page is up;
        // Hide restores the buttons only when bottomBtnState is true.
        Main.Instance.HideBottomButtons(true);
        Main.Instance.topFrame.modelCamera.enabled = false;
    }
    
    /// <summary>
    /// Called when returning to this page from one pushed above it. If the prefab survived, it is
    /// refreshed and its model and info camera shown. If FakeHiding destroyed it, panel is restored
    /// from panels and the page rebuilt from the top of _infoCards.
    /// </summary>
    public override void BackShow(UIPageManager.UIPage topPage)
    {
		if (topPage == null)
		{
			topPage = Main.Instance.topFrame;
		}
        if (cardInfoPage != null)
        {
            if (_cardInfoPage != null)
            {
                // Both branches re-show the model and info camera; only the refreshing branch
                // reloads card data first.
                if (RefreshOnBackShow)
                {
                    if (_infoCard != null)
                    {
                        _cardInfoPage.RefreshCardInfo (true);
                        
                    }
                    _cardInfoPage.Show3DModel();
                    Main.Instance.topFrame.infomodelcamera.enabled = true;
                }
                else
                {
                    _cardInfoPage.Show3DModel();
                    Main.Instance.topFrame.infomodelcamera.enabled = true;
                }
                
            }
        }
        else
        {
            if (panels.Count>0)
            {
                panel = panels[panels.Count - 1];
            }
            if (_infoCards.Count > 0)
            {
                if (_infoCards[_infoCards.Count - 1].ID != "-1")
                {
                    // The card is fetched again by ID so changes made on the other page appear;
                    // addInfoCard is false so the restored entry is not pushed a second time.
                    DisplayCardInfo(MainUIGeneral.GetCardbyID(_infoCards[_infoCards.Count - 1].ID), true, false);
                }
                else
                {
                    // A generated card is rebuilt from InfoID, and the old entry is removed
                    // because AtlasCardInfo pushes the new one. Example: [A, X] with X.ID "-1"
                    // becomes [A] and then [A, X'], keeping the stack size.
                    Game.Card cardTmp = MainUIGeneral.GenerateDefaultCard(_infoCards[_infoCards.Count - 1].InfoID, false);
                    _infoCards.RemoveAt(_infoCards.Count - 1);
                    AtlasCardInfo(cardTmp, false, true);
                }
            }
            if(_FromRaidsPage)
            {
                _FromRaidsPage = false;
                if (cardInfoPage != null)
                {
                    cardInfoPage.GetComponent<CardInfoPage>().OnChangeToSkill();                    
                }
            }
        }
    }

    /// <summary>
    /// Order matters: the info camera is disabled, the bottom buttons restored if allowed, the
    /// current panel destroyed and popped, panel pointed at the previous entry, and then CleanUp
    /// pops the card history. Example: panels [P1, P2] destroys P2, leaves [P1] and sets panel to
    /// P1. Destroy is deferred to the end of the frame.
    /// </summary>
    public override void Hide()
    {
        Main.Instance.topFrame.infomodelcamera.enabled = false;
        
        if (bottomBtnState)
            Main.Instance.HideBottomButtons(false);
        Destroy(panel);
        if (panels.Count > 0)
        {
            panels.RemoveAt(panels.Count - 1);
        }
        if (panels.Count > 0)
        {
            panel = panels[panels.Count - 1];
        }
        else
        {
            panel = null;
        }
        CleanUp();
        if (OnDamagePage != null)
        {
            OnDamagePage();
        }
		
    }
    
    public override void Initialize(UIPageManager manager)
    {
        // Stored manager is used for PushPage, PopPage and, in DisplayCardInfo, for reading the
        // name of the page below, so this must run before any page is displayed.
        mainPageManager = manager;
    }
    
    /// <summary>
    /// Atlas view: builds the page with showBtn true, sets the arrows from ShowArrow and shows the
    /// atlas skill section instead of the enemy one. Have only decides whether the Buttons section
    /// is hidden; both branches otherwise match.
    /// </summary>
    public void AtlasCardInfo(Game.Card card, bool Have = false , bool ShowArrow = false)
    {
        // Later lines assume DisplayCardInfo built a page; for a null card or one whose Info.Type
        // is not 0 it returns before assigning _cardInfoPage.
        DisplayCardInfo(card, true);
        foreach (var arrow in _cardInfoPage.Arrows)
        {
            arrow.SetActive(ShowArrow);
        }
        if (!Have)
        {
            _cardInfoPage.Buttons.SetActive(false);
            _cardInfoPage.Equipments.SetActive(false);
            _cardInfoPage.SkillsEnemy.SetActive(false);
            _cardInfoPage.SkillsAtlas.SetActive(true);

            // The rank bar gets WakeupStarLimit as both its first and second arguments, whereas
            // the friend view passes the card's own Star first.
            _cardInfoPage.rankLabel.GetComponent<RankBar>().ShowNewRankBar(Game.GameApp.Instance.SelfData.WakeupStarLimit,Game.GameApp.Instance.SelfData.WakeupStarLimit, 20);
        }
        else
        {
            _cardInfoPage.Equipments.SetActive(false);
            _cardInfoPage.SkillsEnemy.SetActive(false);
            _cardInfoPage.SkillsAtlas.SetActive(true);

            _cardInfoPage.rankLabel.GetComponent<RankBar>().ShowNewRankBar(Game.GameApp.Instance.SelfData.WakeupStarLimit, Game.GameApp.Instance.SelfData.WakeupStarLimit, 20);
        }

        _cardInfoPage.ShowPlusValue(false);
        AllButtonsDisable();
        // False, so BackShow re-shows the model without refreshing card data.
        RefreshOnBackShow = false;
    }

    /// <summary>
    /// The display is deferred: this stores the card and asks the server for the friend's
    /// equipment, and OnGetSurpassEquipmentComplete builds the page. Convert.ToUInt32 throws if
    /// FriendID is not a number in the uint range.
    /// </summary>
    public void FriendCardInfo(string FriendID, Game.Card card)
    {
        _infoCard = card;
        MessageHandler.Instance.getSurpassEquipment(System.Convert.ToUInt32(FriendID), card.ID);
        MessageHandler.Instance.Listener.OngetSurpassEquipment = OnGetSurpassEquipmentComplete;
        RefreshOnBackShow = false;
    }


    /// <summary>
    /// On a response error it returns without building a page. On success the card is shown with
    /// the friend's equipment map, arrows and buttons are hidden, and equipment and enemy skills
    /// are shown.
    /// </summary>
    private void OnGetSurpassEquipmentComplete(WebMsg msg)
    {
        ErrorCode error = msg.ErrorCode;
        if (error != ErrorCode.None)
        {
            RefreshOnBackShow = false;
            return;
        }
        Game.getSurpassEquipment r = msg as Game.getSurpassEquipment;
        System.Collections.Generic.Dictionary<string, Game.Card> equipmentMap = new System.Collections.Generic.Dictionary<string, Game.Card>();
        equipmentMap = r.friendEquipmentMap ;


        // addInfoCard is true, so viewing another player's card pushes onto _infoCards like any other display.
        DisplayCardInfo(_infoCard, showBtn: true, addInfoCard: true, FreindEquipmentMap: equipmentMap);
        foreach (var arrow in _cardInfoPage.Arrows)
        {
            arrow.SetActive(false);
        }
        _cardInfoPage.Equipments.SetActive(true);
        _cardInfoPage.SkillsEnemy.SetActive(true);
        _cardInfoPage.SkillsAtlas.SetActive(false);
        _cardInfoPage.Buttons.SetActive(false);

        // Unlike the atlas view, the bar starts from the card's own Star.
        _cardInfoPage.rankLabel.GetComponent<RankBar>().ShowNewRankBar(_infoCard.Star, Game.GameApp.Instance.SelfData.WakeupStarLimit, 20);

        AllButtonsDisable();

        RefreshOnBackShow = false;	
    }
            
    /// <summary>
    /// A nonzero AccountID fetches that account's equipment and finishes in
    /// OnGetSurpassExpeditionEquipmentComplete; zero shows the card at once with showBtn false and
    /// no equipment map.
    /// </summary>
    public void DisplayCardInfoForEnemy(Game.Card card, long AccountID=0)
    {
        if (AccountID != 0)
        {
            _infoCard = card;
            // Convert.ToUInt32 on a long throws OverflowException for negative values or values
            // above 4294967295.
            MessageHandler.Instance.getSurpassEquipment(System.Convert.ToUInt32(AccountID), card.ID);
            MessageHandler.Instance.Listener.OngetSurpassEquipment = OnGetSurpassExpeditionEquipmentComplete;
        }
        else
        {
            DisplayCardInfo(card, false);
            _cardInfoPage.SkillsEnemy.SetActive(true);
            _cardInfoPage.SkillsAtlas.SetActive(false);

            _cardInfoPage.EnableArrows(false);

            AllButtonsDisable();
        }
        RefreshOnBackShow = false;
    }

    /// <summary>
    /// Same as the friend callback except that the Equipments and Buttons sections keep their
    /// prefab state, and arrows are turned off through EnableArrows.
    /// </summary>
    private void OnGetSurpassExpeditionEquipmentComplete(WebMsg msg)
    {
        ErrorCode error = msg.ErrorCode;
        if (error != ErrorCode.None)
        {
            RefreshOnBackShow = false;
            return;
        }
        Game.getSurpassEquipment r = msg as Game.getSurpassEquipment;
        System.Collections.Generic.Dictionary<string, Game.Card> equipmentMap = new System.Collections.Generic.Dictionary<string, Game.Card>();
        equipmentMap = r.friendEquipmentMap;

        DisplayCardInfo(_infoCard, showBtn: true, addInfoCard: true, FreindEquipmentMap: equipmentMap);
       
        _cardInfoPage.SkillsEnemy.SetActive(true);
        _cardInfoPage.SkillsAtlas.SetActive(false);

        _cardInfoPage.EnableArrows(false) ;

        AllButtonsDisable();
        RefreshOnBackShow = false;	
    }

    /// <summary>
    /// Core builder. _infoCard is assigned before the null check, so a null card clears it and
    /// returns. The card is pushed onto _infoCards before the prefab choice, so it is recorded even
    /// when no page is built. Only cards with Info.Type 0 get a page, loaded from the
    /// "CardInfoPageGeneral" prefab with a "_1" suffix.
    /// </summary>
    public void DisplayCardInfo(Game.Card card, bool showBtn = false, bool addInfoCard = true, Dictionary<string, Game.Card> FreindEquipmentMap = null)
    {
        _infoCard = card;
        if (_infoCard == null)
        {
            return;
        }
        
        if (addInfoCard)
        {
            _infoCards.Add(_infoCard);
        }

        if (cardInfoPage != null)
        {
            // DestroyImmediate removes the old instance within this frame, so only one prefab sits
            // under panel when the new one is added.
            DestroyImmediate(cardInfoPage);
        }

        string path;
        if (_infoCard.Info.Type == 0)
        {
            path = "UILocal/Prefabs/CardInfoPageGeneral";
        }
        else
        {
            path = "UILocal/Prefabs/CardInfoPage";
        }
		if(path == "UILocal/Prefabs/CardInfoPage"){
			return;
		}
        path += "_1";
        GameObject tmp = Resources.Load(path) as GameObject;
        cardInfoPage = NGUITools.AddChild(panel, tmp);
        _cardInfoPage = cardInfoPage.GetComponent<CardInfoPage>();
        // Back reference so the prefab can call the equipment and gem handlers on this object.
        _cardInfoPage.cardInfoPage = this.gameObject.GetComponent<UICardInfoPage>();


        // This value is overwritten below by showBtn, so showBtn is what the page ends up with.
        _cardInfoPage.IsEnableCardEvent = enableCardEvent;
        // Each button on the prefab routes to one of the handlers in this class.
        _cardInfoPage.OnBackFunction = OnInfoPageBack;
        _cardInfoPage.OnRankUpBtnClick = OnRankupInfoActive;
        _cardInfoPage.OnFeedClick = OnFeedCardActive;
        _cardInfoPage.OnRankUpClick = OnRankupCardActive;
        _cardInfoPage.OnSurpassClick = OnSurpassCardActive;
        _cardInfoPage.OnWakeUpClick = OnWakeUpCardActive;
        _cardInfoPage.OnSkillClick = OnSkillCardActive;

        // Reads the second-to-last entry of the manager's page list; with three entries it takes
        // index 1. Fewer than two entries would make the index invalid.
        _cardInfoPage.pushName = mainPageManager.spritePage[mainPageManager.spritePage.Count - 2].Name;
        _cardInfoPage.IsEnableCardEvent = showBtn;

        _cardInfoPage.ShowCardInfoPage(_infoCard);
		_cardInfoPage.CreatCardbutton();
        _cardInfoPage.SetWeaponView(_infoCard, FreindEquipmentMap);
        if (SortedCardList != null)
            _cardInfoPage.SetCardList(SortedCardList);

        RefreshOnBackShow = true;
        // Baseline for CheckTotalPower, computed with the player's MilitarySaintLevel.
        totalPower = FightingFormula.CardPower(_infoCard, Game.GameApp.Instance.SelfData.MilitarySaintLevel);
    }
    private void AllButtonsDisable()
    {
        // Used by read-only views so the card cannot be upgraded or re-equipped from them.
        _cardInfoPage.ExpButton.SetActive(false);
        _cardInfoPage.SurpassButton.SetActive(false);
        _cardInfoPage.SetReplaceEventDelegate(false);
    }
    /// <summary>
    /// The list reference is stored in both cases so the next built page also receives it; an
    /// existing page gets it immediately.
    /// </summary>
    public void SetCardList(List<Game.Card> cardList )
    {
        if(_cardInfoPage!=null)
        {
            _cardInfoPage.SetCardList(cardList);
            SortedCardList = cardList ;
        }
        else
        {
            SortedCardList = cardList;
        }
    }
    
    /// <summary>
    /// Does nothing without a page; otherwise the page updates its data first and ChangeCardInfo
    /// then switches the displayed card.
    /// </summary>
    public void RenewCardInfo(Game.Card card, bool reloadModel = true)
    {
        if (cardInfoPage != null)
        {
            _cardInfoPage.RenewCardInfo(card);

            ChangeCardInfo(card, reloadModel);
        }
    }
    
    /// <summary>
    /// Switches the card inside the existing prefab without rebuilding it, so _cardInfoPage must
    /// already be set. Each call pushes onto _infoCards, while Hide pops only one entry.
    /// </summary>
    public void ChangeCardInfo(Game.Card card, bool reloadModel = true)
    {
        _infoCard = card; 
        if (_infoCard == null)
        {
            return;
        }
        _infoCards.Add(card);
        _cardInfoPage.ChangeCardInfoPage(_infoCard,reloadModel);
    }

    /// <summary>
    /// Re-pushes the current card, so _infoCards gains a second entry for it.
    /// </summary>
    public void ChangeCardInfo(bool reloadModel = true)
    {
        ChangeCardInfo(_infoCard, reloadModel);
    }

    public void SetBottomBtnState(bool state)
    {
        bottomBtnState = state;
    }

    void OnInfoPageBack (UIPageAnimation uiPageAnimation)
    {        
        // The leave callback runs before the page is popped, so it still sees this page on the
        // stack.
        if (OnCardInfoPageLeave != null)
        {
            OnCardInfoPageLeave();
        }
        OnPageLeave();
    }

    //此方法用于在从别的界面跳转过来的情况，保留该界面而只显示其他界面，以解决动画问题
    public void FakeHiding()
    {
        // Destroys the prefab but keeps panel, panels and _infoCards, so BackShow finds
        // cardInfoPage null and rebuilds from the top of _infoCards.
        DestroyImmediate(cardInfoPage);
        cardInfoPage = null;
    }

    public void HidePage()
    {
        if (cardInfoPage != null)
        {
            // Alpha 0 hides the page without destroying it; the rank-up and surpass pages receive
            // this as OnHideInfoPage.
            UIPanel temp = cardInfoPage.GetComponent<UIPanel>();
            temp.alpha = 0;
        }
    }

    public void ShowPage()
    {
        if (cardInfoPage != null)
        {
            UIPanel temp = cardInfoPage.GetComponent<UIPanel>();
            temp.alpha = 1;
        }
    }

    void CleanUp()
    {
        // Only the reference is dropped; the instance is a child of the panel that Hide destroys.
        cardInfoPage = null;
        if (_infoCards.Count > 0)
        {
            _infoCards.RemoveAt(_infoCards.Count - 1);
        }
    }

    void OnPageLeave()
    {
        // After popping, two or fewer remaining pages make MainPage get pushed. Example: three
        // pages pop to two, so MainPage is pushed.
        mainPageManager.PopPage();
        if (mainPageManager.spritePage.Count <= 2)
        {
            mainPageManager.PushPage("MainPage");
        }
    }
		
	public void OnRankupInfoActive(Game.Card card)
	{
        // A null card is ignored; the card is not passed on to the rank-up info page.
        if (card == null)
        {
            return;
        }
        FakeHiding();
        mainPageManager.PushPage("UIRankUpInfoPage");
	}

    public void OnFeedCardActive(Game.Card card)
    {
        // The target page reads its card from Main.Instance.CardForJump, set before the push.
        Main.Instance.CardForJump = card;
        FakeHiding();
        mainPageManager.PushPage("UIFeedCardPage");
    }

	public void OnRankupCardActive(Game.Card card)
	{
        // Unlike the feed jump, the prefab is kept and only the 3D model and info camera are
        // turned off; the rank-up manager gets ShowPage, HidePage and CheckTotalPower so it can
        // toggle this page and report power gains.
        Main.Instance.CardForJump = card;
        UICardRankUp cardRankUpPage = mainPageManager.PushPage("UICardRankUp") as UICardRankUp;
        cardRankUpPage.GetCardRankUpManager.OnShowInfoPage = ShowPage;
        cardRankUpPage.GetCardRankUpManager.OnHideInfoPage = HidePage;
        cardRankUpPage.GetCardRankUpManager.OnCheckTotalPower = CheckTotalPower;
        _cardInfoPage.Hide3DModel();
        _cardInfoPage.EnableIdolInfoCamera(false);        
	}

	public void OnSurpassCardActive(Game.Card card)
	{
        // Same pattern as rank-up, with the callbacks handed straight to the surpass page.
        Main.Instance.CardForJump = card;
        UISurpassCardPage surportCardPage = mainPageManager.PushPage("UISurpassCardPage") as UISurpassCardPage;
        surportCardPage.OnShowInfoPage = ShowPage;
        surportCardPage.OnHideInfoPage = HidePage;
        surportCardPage.OnCheckTotalPower = CheckTotalPower;
        _cardInfoPage.Hide3DModel();
        _cardInfoPage.EnableIdolInfoCamera(false);        
	}

	public void OnWakeUpCardActive(Game.Card card)
	{
        // The jump card is the player's own CardAlbum entry for this ID, so the card must be
        // present there. The prefab is kept; the info window, model and camera are hidden.
        Main.Instance.CardForJump = Game.GameApp.Instance.SelfData.CardAlbum[card.ID];
        _cardInfoPage.ShowInfoWindow(false);
        _cardInfoPage.Hide3DModel();
        _cardInfoPage.EnableIdolInfoCamera(false);
        UIWakeUpPage uiwakeuppage = mainPageManager.PushPage("UIWakeUpPage") as UIWakeUpPage;
	}

    public void OnGotoNewGemPage(Game.Card card)
    {
        FakeHiding();
        // The gem page is configured after the push, in order: the card, its gems, then the
        // resonance and money calculation.
        NewGemPage tmpNewGemPage = mainPageManager.PushPage("NewGemPage") as NewGemPage;
        tmpNewGemPage.UseCard = card;
        tmpNewGemPage.SetGems();
        tmpNewGemPage.CaculateResonanceLevelAndMoney();
    }

	public void OnSkillCardActive(Game.Card card)
	{
	}

    //第一个武器更换
    public void OnReplaceWeapon1()
    {
        // IsClickBtn is set before any other step so a second tap while it is true does nothing.
        // The level gates come in order: below EquipOpenLevel, below EquipUpLevel, then open
        // StrengthenPage for equipment slot 0. Only this slot advances the CourseManager step.
        // Example: level 8 with EquipOpenLevel 10 shows the message with "10" replacing "<$t>".
        if (!Game.GameApp.Instance.SelfData.IsClickBtn)
        {
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            CourseManager.Instance.NextStepForSendMessage();
            if (Game.GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.EquipOpenLevel)
            {
                UIMessageBoxInfo boxinfo = new UIMessageBoxInfo();
                boxinfo.title = CommonData.Instance.TranslatedString(5000031);
                boxinfo.infomation = CommonData.Instance.TranslatedString(5063124).Replace("<$t>", CommonData.Instance.GameSettings.EquipOpenLevel.ToString());
                boxinfo.okString = CommonData.Instance.TranslatedString(5000014);

                UIMessageBox.Show(boxinfo, PagePanel.gameObject, new System.Action[] { null });
            }
            else if (Game.GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.EquipUpLevel)
            {
                UIMessageBoxInfo boxinfo = new UIMessageBoxInfo();
                boxinfo.title = CommonData.Instance.TranslatedString(5000031);
                boxinfo.infomation = CommonData.Instance.TranslatedString(5063124).Replace("<$t>", CommonData.Instance.GameSettings.EquipUpLevel.ToString());
                boxinfo.okString = CommonData.Instance.TranslatedString(5000014);

                UIMessageBox.Show(boxinfo, PagePanel.gameObject, new System.Action[] { null });
            }
            else
            {
                // "0" or an empty string marks an empty slot, so no page opens.
                if (_infoCard.EquipmentList[0] == "0" || _infoCard.EquipmentList[0] == string.Empty)
                {
                    return;
                }
                FakeHiding();
                UIPageManager.UIPage tmp = Main.Instance.PageManager.PushPage("StrengthenPage");
                // The equipment card is looked up in the player's CardAlbum by the ID stored in
                // the slot.
                tmp.GetComponent<StrengthenPage>().DataCard = Game.GameApp.Instance.SelfData.CardAlbum[_infoCard.EquipmentList[0]];
                UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.CardinfoPage, UIButtonRecordTable.buttonName.EnterChangeWeapon);
            }
       
       }
    }

    //第二个武器更换
    public void OnReplaceWeapon2()
    {
        // Same flow as slot 0, using equipment slot 1 and a different button record.
        if (!Game.GameApp.Instance.SelfData.IsClickBtn)
        {
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            if (Game.GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.EquipOpenLevel)
            {
                UIMessageBoxInfo boxinfo = new UIMessageBoxInfo();
                boxinfo.title = CommonData.Instance.TranslatedString(5000031);
                boxinfo.infomation = CommonData.Instance.TranslatedString(5063124).Replace("<$t>", CommonData.Instance.GameSettings.EquipOpenLevel.ToString());
                boxinfo.okString = CommonData.Instance.TranslatedString(5000014);

                UIMessageBox.Show(boxinfo, PagePanel.gameObject, new System.Action[] { null });
            }
            else if (Game.GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.EquipUpLevel)
            {
                UIMessageBoxInfo boxinfo = new UIMessageBoxInfo();
                boxinfo.title = CommonData.Instance.TranslatedString(5000031);
                boxinfo.infomation = CommonData.Instance.TranslatedString(5063124).Replace("<$t>", CommonData.Instance.GameSettings.EquipUpLevel.ToString());
                boxinfo.okString = CommonData.Instance.TranslatedString(5000014);

                UIMessageBox.Show(boxinfo, PagePanel.gameObject, new System.Action[] { null });
            }
            else 
            {
                if (_infoCard.EquipmentList[1] == "0" || _infoCard.EquipmentList[1] == string.Empty)
                {
                    return;
                }
                FakeHiding();
                UIPageManager.UIPage tmp = Main.Instance.PageManager.PushPage("StrengthenPage");
                tmp.GetComponent<StrengthenPage>().DataCard = Game.GameApp.Instance.SelfData.CardAlbum[_infoCard.EquipmentList[1]];
                UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.CardinfoPage, UIButtonRecordTable.buttonName.EnterChangeArmor);
            }
        }
    }

    //第三个武器更换
    public void OnReplaceWeapon3()
    {
        // Same flow using equipment slot 2.
        if (!Game.GameApp.Instance.SelfData.IsClickBtn)
        {
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            if (Game.GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.EquipOpenLevel)
            {
                UIMessageBoxInfo boxinfo = new UIMessageBoxInfo();
                boxinfo.title = CommonData.Instance.TranslatedString(5000031);
                boxinfo.infomation = CommonData.Instance.TranslatedString(5063124).Replace("<$t>", CommonData.Instance.GameSettings.EquipOpenLevel.ToString());
                boxinfo.okString = CommonData.Instance.TranslatedString(5000014);

                UIMessageBox.Show(boxinfo, PagePanel.gameObject, new System.Action[] { null });
            }
            else if (Game.GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.EquipUpLevel)
            {
                UIMessageBoxInfo boxinfo = new UIMessageBoxInfo();
                boxinfo.title = CommonData.Instance.TranslatedString(5000031);
                boxinfo.infomation = CommonData.Instance.TranslatedString(5063124).Replace("<$t>", CommonData.Instance.GameSettings.EquipUpLevel.ToString());
                boxinfo.okString = CommonData.Instance.TranslatedString(5000014);

                UIMessageBox.Show(boxinfo, PagePanel.gameObject, new System.Action[] { null });
            }
            else
            {
                if (_infoCard.EquipmentList[2] == "0" || _infoCard.EquipmentList[2] == string.Empty)
                {
                    return;
                }
                FakeHiding();
                UIPageManager.UIPage tmp = Main.Instance.PageManager.PushPage("StrengthenPage");
                tmp.GetComponent<StrengthenPage>().DataCard = Game.GameApp.Instance.SelfData.CardAlbum[_infoCard.EquipmentList[2]];
                UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.CardinfoPage, UIButtonRecordTable.buttonName.EnterChangeAccessory);
            }
        }
    }
    void OnCloseEquipmentWindow()
    {
        // Re-enables the info camera that the jump handlers turn off.
        _cardInfoPage.EnableIdolInfoCamera(true);
    }
    void OnGemWindowClose()
    {
        _cardInfoPage.EnableIdolInfoCamera(true);
    }
    
    //第1个宝石点击事件
    public void OnReplaceSeal1()
    {
        // Gem handler n checks GemOpenLevel(n - 1) and passes index n - 1 to GemPage.SetInfoCard;
        // this one uses index 0. Unlike the equipment handlers, slot contents are not checked
        // before the jump.
        if (!Game.GameApp.Instance.SelfData.IsClickBtn)
        {
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            if (Game.GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.GemOpenLevel( 0))
            {
                UIMessageBoxInfo boxinfo = new UIMessageBoxInfo();
                boxinfo.title = CommonData.Instance.TranslatedString(5000031);
                boxinfo.infomation = CommonData.Instance.TranslatedString(5000291).Replace("<$t>", CommonData.Instance.GameSettings.GemOpenLevel(0).ToString());
                boxinfo.okString = CommonData.Instance.TranslatedString(5000014);

                UIMessageBox.Show(boxinfo, PagePanel.gameObject, new System.Action[] { null });
            }
            else
            {
                FakeHiding();
                UIPageManager.UIPage tmp = mainPageManager.PushPage("GemPage");
                tmp.GetComponent<GemPage>().SetInfoCard(_infoCard, 0);
                UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.CardinfoPage, UIButtonRecordTable.buttonName.EnterGemPage);
            }
        }
    }
    
    //第2个宝石点击事件
    public void OnReplaceSeal2()
    {
        // Same flow with gem index 1.
        if (!Game.GameApp.Instance.SelfData.IsClickBtn)
        {
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            if (Game.GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.GemOpenLevel(1))
            {
                UIMessageBoxInfo boxinfo = new UIMessageBoxInfo();
                boxinfo.title = CommonData.Instance.TranslatedString(5000031);
                boxinfo.infomation = CommonData.Instance.TranslatedString(5000291).Replace("<$t>", CommonData.Instance.GameSettings.GemOpenLevel(1).ToString());
                boxinfo.okString = CommonData.Instance.TranslatedString(5000014);

                UIMessageBox.Show(boxinfo, PagePanel.gameObject, new System.Action[] { null });
            }
            else
            {
                FakeHiding();
                UIPageManager.UIPage tmp = mainPageManager.PushPage("GemPage");
                tmp.GetComponent<GemPage>().SetInfoCard(_infoCard, 1);
                UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.CardinfoPage, UIButtonRecordTable.buttonName.EnterGemPage);
            }
       }
    }
    
    //第3个宝石点击事件
    public void OnReplaceSeal3()
    {
        // Same flow with gem index 2.
        if (!Game.GameApp.Instance.SelfData.IsClickBtn)
        {
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            if (Game.GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.GemOpenLevel(2))
            {
                UIMessageBoxInfo boxinfo = new UIMessageBoxInfo();
                boxinfo.title = CommonData.Instance.TranslatedString(5000031);
                boxinfo.infomation = CommonData.Instance.TranslatedString(5000291).Replace("<$t>", CommonData.Instance.GameSettings.GemOpenLevel(2).ToString());
                boxinfo.okString = CommonData.Instance.TranslatedString(5000014);

                UIMessageBox.Show(boxinfo, PagePanel.gameObject, new System.Action[] { null });
            }
            else
            {
                FakeHiding();
                UIPageManager.UIPage tmp = mainPageManager.PushPage("GemPage");
                tmp.GetComponent<GemPage>().SetInfoCard(_infoCard, 2);
                UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.CardinfoPage, UIButtonRecordTable.buttonName.EnterGemPage);
            }
       }
    }
    
    //第4个宝石点击事件
    public void OnReplaceSeal4()
    {
        // Same flow with gem index 3.
        if (!Game.GameApp.Instance.SelfData.IsClickBtn)
        {
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            if (Game.GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.GemOpenLevel(3))
            {
                UIMessageBoxInfo boxinfo = new UIMessageBoxInfo();
                boxinfo.title = CommonData.Instance.TranslatedString(5000031);
                boxinfo.infomation = CommonData.Instance.TranslatedString(5000291).Replace("<$t>", CommonData.Instance.GameSettings.GemOpenLevel(3).ToString());
                boxinfo.okString = CommonData.Instance.TranslatedString(5000014);

                UIMessageBox.Show(boxinfo, PagePanel.gameObject, new System.Action[] { null });
            }
            else
            {
                FakeHiding();
                UIPageManager.UIPage tmp = mainPageManager.PushPage("GemPage");
                tmp.GetComponent<GemPage>().SetInfoCard(_infoCard, 3);
                UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.CardinfoPage, UIButtonRecordTable.buttonName.EnterGemPage);
            }
       }
    }
    
    //第5个宝石点击事件
    public void OnReplaceSeal5()
    {
        // Same flow with gem index 4.
        if (!Game.GameApp.Instance.SelfData.IsClickBtn)
        {
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            if (Game.GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.GemOpenLevel(4) )
            {
                UIMessageBoxInfo boxinfo = new UIMessageBoxInfo();
                boxinfo.title = CommonData.Instance.TranslatedString(5000031);
                boxinfo.infomation = CommonData.Instance.TranslatedString(5000291).Replace("<$t>", CommonData.Instance.GameSettings.GemOpenLevel(4).ToString());
                boxinfo.okString = CommonData.Instance.TranslatedString(5000014);

                UIMessageBox.Show(boxinfo, PagePanel.gameObject, new System.Action[] { null });
            }
            else
            {
                FakeHiding();
                UIPageManager.UIPage tmp = mainPageManager.PushPage("GemPage");
                tmp.GetComponent<GemPage>().SetInfoCard(_infoCard, 4);
                UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.CardinfoPage, UIButtonRecordTable.buttonName.EnterGemPage);
            }
       }
    }
    
    //第6个宝石点击事件
    public void OnReplaceSeal6()
    {
        // Same flow with gem index 5.
        if (!Game.GameApp.Instance.SelfData.IsClickBtn)
        {
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            if (Game.GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.GemOpenLevel(5))
            {
                UIMessageBoxInfo boxinfo = new UIMessageBoxInfo();
                boxinfo.title = CommonData.Instance.TranslatedString(5000031);
                boxinfo.infomation = CommonData.Instance.TranslatedString(5000291).Replace("<$t>", CommonData.Instance.GameSettings.GemOpenLevel(5).ToString());
                boxinfo.okString = CommonData.Instance.TranslatedString(5000014);

                UIMessageBox.Show(boxinfo, PagePanel.gameObject, new System.Action[] { null });
            }
            else
            {
                FakeHiding();
                UIPageManager.UIPage tmp = mainPageManager.PushPage("GemPage");
                tmp.GetComponent<GemPage>().SetInfoCard(_infoCard, 5);
                UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.CardinfoPage, UIButtonRecordTable.buttonName.EnterGemPage);
            }
       }
    }
    
    public void DisableArrows()
    {
        // Requires a built page.
        _cardInfoPage.EnableArrows(false);
    }

    public void RefereshCardInfo()
    {
        if (_cardInfoPage != null)
        {
            // Passes false to RefreshCardInfo where BackShow passes true, and hides the model
            // instead of showing it.
            _cardInfoPage.RefreshCardInfo(false);
            _cardInfoPage.Hide3DModel();
        }        
    }

    public void SetUpPanelDepth(int depth)
    {
        if (cardInfoPage != null)
        {
            // Has no effect when no prefab exists.
            cardInfoPage.GetComponent<CardInfoPage>().SetUpPanelDepth(depth);
        }
    }

    void CheckTotalPower()
    {
        // Shows a tip only when a baseline exists and power rose, then resets the baseline.
        // Example: baseline 1000 and current 1200 show a gain of 200 over 1000, and the baseline
        // becomes 1200. A zero baseline or a drop shows nothing but still updates it.
        int currentPower = FightingFormula.CardPower(_infoCard, Game.GameApp.Instance.SelfData.MilitarySaintLevel);
        if (totalPower != 0 && currentPower > totalPower)
        {
            AddPowerTip.Show(cardInfoPage, _infoCard.Info.ShortName, currentPower - totalPower, totalPower);
        }
        totalPower = FightingFormula.CardPower(_infoCard, Game.GameApp.Instance.SelfData.MilitarySaintLevel);
    }
}
