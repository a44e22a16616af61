/*
 * Runs the equipment upgrade screen for one card, DataCard. It builds an NGUI panel holding a top
 * tab bar, an info button and a shared contents object, and it swaps strengthen, rank-up and
 * enchant windows inside that object, with an extra refine panel under strengthen. Show creates or
 * reactivates the panel, SetupMain schedules ShowWindow, and ShowWindow builds the tab bar through
 * SetupAniTop before opening the window chosen by UseType. Tab switches and exits first check for
 * an open Enchanting window with IsResever false and Enchanting.IsReseverID at 0; in that case a
 * confirm box runs the same switch only on OK. FakeHiding and CleanUp clear contents and panel, so
 * the next Show builds everything again.
 */
using Game;

using System;
using System.Collections.Generic;
using UnityEngine;


public class StrengthenPage: UIPageManager.UIPage
{
    public Card DataCard;
    /// <summary>
    /// Prefab for the strengthen window. Each switch to strengthen clones it under contents, and it
    /// is also shown by default.
    /// </summary>
    public GameObject Strenthen;
    /// <summary>
    /// Prefab for the refine panel. A clone is placed at y -65 and scaled to 0.8, and it is kept in
    /// refineObj.
    /// </summary>
    public GameObject Refining;
    /// <summary>
    /// Prefab for the enchant window. Its clone carries the Enchanting component that the confirm
    /// checks look for.
    /// </summary>
    public GameObject Enchant;
    /// <summary>
    /// Prefab for the rank-up window. The code names it this.SurpassUpStar because a component type
    /// has the same name.
    /// </summary>
    public GameObject SurpassUpStar;
    /// <summary>
    /// Root NGUI object with a UIPanel at depth 5. It is made once per Show cycle in SetupUIWidgets
    /// and set to null by CleanUp.
    /// </summary>
    private GameObject panel;
    /// <summary>
    /// Container for everything shown on the page. When it is non-null, the page counts as built,
    /// and Show only reactivates it.
    /// </summary>
    public GameObject contents;
    public int UseType = 0;    // 0 默认 1 超越界面 2 附魔界面

    /// <summary>
    /// Top tab bar made by UIGeneralTopTitle.ShowTop. It is reparented under contents and also
    /// destroyed directly by FakeHiding.
    /// </summary>
    private GameObject anitop;
    /// <summary>
    /// The main window currently shown: strengthen, rank-up or enchant. Each switch destroys it and
    /// sets it again one frame later.
    /// </summary>
    private GameObject PageObj;
    /// <summary>
    /// Info button cloned from a Resources prefab. Its click opens the QA panel.
    /// </summary>
    private GameObject InfoBtn;
    private GameObject refineObj;

    private UIPageManager manager;
    /// <summary>
    /// Gate for tab switches. StrenthenMessage, OnSurpassUpStar and OnEnchanting return early while
    /// it is false. SetupUIWidgets sets it back to true.
    /// </summary>
    public bool IsOk = true;
    /// <summary>
    /// Arming state for ReseverID. Each confirm box sets it to false, so the first ReseverID call
    /// after that only arms it.
    /// </summary>
    bool IsCheck = false;
    /// <summary>
    /// btnlabel, btnName and btnmsg are parallel arrays that AniTopData fills for the tab bar.
    /// Their index is the tab index passed to OnTopBtnClick, and totle holds their length.
    /// </summary>
    private string[] btnlabel;
    private string[] btnName;
    private List<EventDelegate.Callback> btnmsg;
    private int totle;

    private int[] MaxLevel = { 20, 40, 60, 70, 90};

	public override string Name
	{
		get
		{
			return "StrengthenPage";
		}
	}

	public override void Show(UIPageManager.UIPage p)
	{
		// Order matters here. The model camera is switched on and the info model camera off before
		// the widgets are built.
		Main.Instance.topFrame.PushTopObj();
		Main.Instance.isLongPress = true;
		Main.Instance.topFrame.modelCamera.enabled = true;
        Main.Instance.topFrame.infomodelcamera.enabled = false;
        SetupUIWidgets(p.PagePanel.gameObject);
	}

	public override void Hide()
	{
		UseType = 0;
		Main.Instance.isLongPress = false;
		FakeHiding();
		CleanUp();
	}

	public override UIPanel PagePanel
	{
		get
		{
			// This throws if panel is null. That is the case before the first Show and after Hide,
			// because CleanUp clears panel.
			return panel.GetComponent<UIPanel>();
		}
	}

	public override void Initialize(UIPageManager manager)
	{
		// The stored manager is used by every navigation path: PopPage, PopPagesTo and PushPage.
		this.manager = manager;
    }

	private void SetupUIWidgets(GameObject parent)
	{
        IsOk = true;
        // When contents still exists, the page was built before and not hidden. It is only
        // reactivated, so ShowWindow does not run again and the open tab is kept.
        if (contents != null)
        {
            if (!contents.activeSelf)
                contents.SetActive(true);
            return;
        }

		if (panel == null)
		{
			panel = NGUITools.AddChild(parent);
			panel.name = "StrengthenPagePanel";
			panel.AddComponent<UIPanel>();
			panel.GetComponent<UIPanel>().depth = 5;
        }

        SetupMain();
    }

    private void SetupMain()
    {
        // Everything created later goes under contents, so one Destroy(contents) in FakeHiding
        // removes it all.
        contents = NGUITools.AddChild(panel);
        contents.name = "StrengthenPagePanelContents";
        contents.transform.localPosition = Vector3.zero;
        contents.AddComponent<BlurObj>();
        // Invoke finds ShowWindow by its method name, so renaming that method would stop the
        // window from opening. The call runs 0.1 s after setup.
        Invoke("ShowWindow", 0.1f);
    }

    /// <summary>
    /// Fills the tab arrays for one of five layouts. 1 is strengthen only, 2 adds rank-up, and 3
    /// adds enchant. 4 has strengthen, rank-up, enchant, and 5 has strengthen, enchant, rank-up.
    /// Strengthen is always tab 0.
    /// </summary>
    private void AniTopData(int type)
    {
        if (type == 1)
        {
            btnlabel = new string[] { CommonData.Instance.TranslatedString(5040241)};
            btnName = new string[] { "Strenthen" };
            btnmsg = new List<EventDelegate.Callback>() { new EventDelegate.Callback(OnStrenthen) };
            totle = 1;
        }
        else if (type == 2)
        {
            btnlabel = new string[] { CommonData.Instance.TranslatedString(5040241), CommonData.Instance.TranslatedString(5020013) };
            btnName = new string[] { "Strenthen", "OnSurpassUpStar" };
            btnmsg = new List<EventDelegate.Callback>() { new EventDelegate.Callback(OnStrenthen), new EventDelegate.Callback(OnSurpassUpStar) };
            totle = 2;
        }
        else if (type == 3)
        {
            btnlabel = new string[] { CommonData.Instance.TranslatedString(5040241), CommonData.Instance.TranslatedString(5040303) };
            btnName = new string[] { "Strenthen", "Enchanting" };
            btnmsg = new List<EventDelegate.Callback>() { new EventDelegate.Callback(OnStrenthen), new EventDelegate.Callback(OnEnchanting) };
            totle = 2;
        }
        else if (type == 4)
        {
            btnlabel = new string[] { CommonData.Instance.TranslatedString(5040241), CommonData.Instance.TranslatedString(5020013), CommonData.Instance.TranslatedString(5040303) };
            btnName = new string[] { "Strenthen", "OnSurpassUpStar", "Enchanting" };
            btnmsg = new List<EventDelegate.Callback>() { new EventDelegate.Callback(OnStrenthen), new EventDelegate.Callback(OnSurpassUpStar), new EventDelegate.Callback(OnEnchanting) };
            totle = 3;
        }
        else if (type == 5)
        {
            btnlabel = new string[] { CommonData.Instance.TranslatedString(5040241), CommonData.Instance.TranslatedString(5040303), CommonData.Instance.TranslatedString(5020013)};
            btnName = new string[] { "Strenthen",  "Enchanting", "OnSurpassUpStar" };
            btnmsg = new List<EventDelegate.Callback>() { new EventDelegate.Callback(OnStrenthen), new EventDelegate.Callback(OnEnchanting), new EventDelegate.Callback(OnSurpassUpStar) };
            totle = 3;
        }
    }

	/// <summary>
	/// Picks the tab layout from the player level and the two switch-off flags. EquipEnhanceLV
	/// gates enchant and EquipSurpassRankLimit gates rank-up.
	/// </summary>
	private void SetupAniTop()
    {
        // When both flags are set, only strengthen is offered, whatever the level.
        if (GameApp.Instance.SelfData.Flags.Contains("EquipSurpassOff")  && GameApp.Instance.SelfData.Flags.Contains("EquipEnhanceOff") )
	    {
                AniTopData(1);
	    }
        else if (GameApp.Instance.SelfData.Level >= CommonData.Instance.GameSettings.EquipEnhanceLV && GameApp.Instance.SelfData.Level >= CommonData.Instance.GameSettings.EquipSurpassRankLimit)
        {
            if (GameApp.Instance.SelfData.Flags.Contains("EquipSurpassOff"))
            {
                AniTopData(3);
            }
            else if(GameApp.Instance.SelfData.Flags.Contains("EquipEnhanceOff"))
            {
                AniTopData(2);
            }
            else if(CommonData.Instance.GameSettings.EquipEnhanceLV >= CommonData.Instance.GameSettings.EquipSurpassRankLimit)
            {
                AniTopData(4); 
            }
            else
            {
                AniTopData(5);
            }
        }
        else if (GameApp.Instance.SelfData.Level >= CommonData.Instance.GameSettings.EquipEnhanceLV)
        {
            if (GameApp.Instance.SelfData.Flags.Contains("EquipEnhanceOff"))
            {
                AniTopData(1);
            }
            else
            {
                AniTopData(3);
            }
        }
        else if (GameApp.Instance.SelfData.Level >= CommonData.Instance.GameSettings.EquipSurpassRankLimit)
        {
            if (GameApp.Instance.SelfData.Flags.Contains("EquipSurpassOff"))
            {
                AniTopData(1);
            }
            else
            {
                AniTopData(2);
            }
        }
        else
        {
            AniTopData(1);
        }
        // Unity's overloaded == treats a destroyed object as null, so a bar destroyed by
        // FakeHiding is built again here.
        if (anitop == null)
        {
        	UIGeneralTopTitle top = UIGeneralTopTitle.ShowTop(panel, CommonData.Instance.TranslatedString(5040301), new UIGeneralTopTitle.btnCallBack(OnBackClicked), new UIGeneralTopTitle.btnCallBack(GotoMainPage), btnlabel, btnName, btnmsg, totle, 0, false);
			anitop = top.gameObject;
        }
		// The bar is parented under contents so that it goes away together with the page contents.
		anitop.transform.parent = contents.transform;
        InfoBtn = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/InfoBtn") as GameObject);
        // The button sits 40 units in from the right edge and 90 down from the top, measured from
        // the screen center. On a 1280x720 screen this gives (600, 270).
        InfoBtn.transform.localPosition = new Vector3(Main.Instance.GetGameeScreenSize().x / 2 - 40, Main.Instance.GetGameeScreenSize().y / 2 - 90, 0);
        SetupBtn(InfoBtn,"InfoBtn");
	}

    /// <summary>
    /// Clears any click handlers the prefab brings, then routes the click to the QA info panel. It
    /// also registers the button with the course system under "BattleRoundPage" and the given
    /// number, adds a sound and adds a double-click preventer.
    /// </summary>
    private void SetupBtn(GameObject button, string courseNumber)
    {
        UIButton btn = button.GetComponent<UIButton>();
        btn.onClick.Clear();
        EventDelegate.Add(btn.onClick, OnBtnNotOpen);
        MainUIGeneral.AddCourseButton(button, "BattleRoundPage", courseNumber);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(button);
    }

    private void OnBtnNotOpen()
    {
        OnQAInfoBtn();
    }

    /// <summary>
    /// Goes to the main page after clearing the page stack. If an Enchanting window would be left
    /// with IsResever false and IsReseverID 0, it first asks, and ActionForTopReportOpen finishes
    /// the move on OK.
    /// </summary>
    private void GotoMainPage()
    {
        // IsClickBtn together with BtnClickCD forms a shared cooldown, so a second click during
        // the cooldown does nothing.
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            CourseManager.Instance.NextStepForSendMessage();
            if (panel.transform.GetComponentInChildren<Enchanting>() != null)
            {
                Debug.Log("IsResever : " + panel.transform.GetComponentInChildren<Enchanting>().IsResever);
                Debug.Log("IsEnchanting : " + panel.transform.GetComponentInChildren<Enchanting>().IsEnchanting);
                if (!panel.transform.GetComponentInChildren<Enchanting>().IsResever && Enchanting.IsReseverID == 0)
                {
                    UIMessageBox.Show(panel.gameObject.GetComponent<UIPanel>(), CommonData.Instance.TranslatedString(5000031), MainUIGeneral.FormatString(5063121), CommonData.Instance.TranslatedString(5063122), CommonData.Instance.TranslatedString(5000014),
                        ActionForTopReportOpen, CommonData.Instance.TranslatedString(5000023), ActionForTopForeverNoClose, gameObject, "ReseverID");
                    // The confirm box gets its own arming cycle for ReseverID, and the enchant
                    // window's IsEnchanting is cleared while the box is up.
                    IsCheck = false;
                    panel.transform.GetComponentInChildren<Enchanting>().IsEnchanting = false;
                    return;
                }
            }
            manager.PopPagesTo(0);
            manager.PushPage("MainPage");
        }
    }

    /// <summary>
    /// OK action of the main-page confirm. Unlike the direct path in GotoMainPage, it also clears
    /// the page and turns off the model camera before it navigates.
    /// </summary>
    private void ActionForTopReportOpen()
    {
        CourseManager.Instance.NextStepForSendMessage();
        FakeHiding();
        Main.Instance.topFrame.modelCamera.enabled = false;
        manager.PopPagesTo(0);
        manager.PushPage("MainPage");
    }

    /// <summary>
    /// Cancel action shared by all confirm boxes. It only disarms ReseverID, so the page stays as
    /// it was.
    /// </summary>
    private void ActionForTopForeverNoClose()
    {
        IsCheck = false;
    }

    /// <summary>
    /// Builds the tab bar, then opens the window chosen by UseType. UseType is always set back to
    /// 0, so the next opening defaults to strengthen.
    /// </summary>
    public void ShowWindow()
    {
        SetupAniTop();
        
        if (UseType == 0)
        {
            PageObj = NGUITools.AddChild(contents, Strenthen);
            // Windows start at 1% scale and grow to full size over 0.3 s.
            PageObj.transform.localScale = Vector3.one * 0.01f;
            TweenScale.Begin(PageObj, 0.3f, Vector3.one);
            PageObj.GetComponent<StrengthenContents>().ShowStrengthenWindow(DataCard);
            PageObj.GetComponent<StrengthenContents>().strengthenPage = gameObject.GetComponent<StrengthenPage>();

            // The refine panel appears only when the card level reaches the limit that
            // EquipRefineLVlimit returns for its current refine count m_Refine.
            if (DataCard.Level >= CommonData.Instance.GameSettings.EquipRefineLVlimit(DataCard.Info.m_Refine))
            {
                refineObj = NGUITools.AddChild(contents, Refining);
                refineObj.transform.localScale = Vector3.one * 0.01f;
                refineObj.transform.localPosition = new Vector3(0, -65, 0);
                TweenScale.Begin(refineObj, 0.3f, Vector3.one * 0.8f);
                refineObj.GetComponent<RefineContents>().ShowRefineWindow(DataCard);
                refineObj.GetComponent<RefineContents>().strengthenPage = gameObject.GetComponent<StrengthenPage>();
            }

        }
        else if (UseType == 1)
        {
            // UseType 1 and 2 go through the normal tab handlers, so their IsClickBtn and IsOk
            // checks still apply.
            OnSurpassUpStar();
        }
        else if (UseType == 2)
        {
            OnEnchanting();
        }
        UseType = 0;
    }

	void Start()
	{
	}

	void Update()
	{
	}

    /// <summary>
    /// ReseverID is handed by name to UIMessageBox.Show along with this game object. The first call
    /// after a box opens only sets IsCheck. Each later call flips Enchanting.IsReseverID between 0
    /// and 1, so calls 1, 2 and 3 give armed, 1, 0.
    /// </summary>
    private void ReseverID()
    {
        if (!IsCheck)
        {
            IsCheck = true;
        }
        else if (IsCheck)
        {
            if (Enchanting.IsReseverID == 0)
            {
                Enchanting.IsReseverID = 1;
            }
            else if (Enchanting.IsReseverID == 1)
            {
                Enchanting.IsReseverID = 0;
            }
        }
    }

    /// <summary>
    /// Switches to the strengthen tab. This shared path is used by OnStrenthen and ResetStrenthen.
    /// </summary>
    private void StrenthenMessage()
    {
        if (!IsOk)
        {
            return;
        }
        // UseType is set back to 0 here too, since the switch is to the default strengthen view.
        UseType = 0;
        if (panel.transform.GetComponentInChildren<Enchanting>() != null && !panel.transform.GetComponentInChildren<Enchanting>().IsResever && Enchanting.IsReseverID == 0)
        {
            UIMessageBox.Show(panel.gameObject.GetComponent<UIPanel>(), CommonData.Instance.TranslatedString(5000031), MainUIGeneral.FormatString(5063121), CommonData.Instance.TranslatedString(5063122), CommonData.Instance.TranslatedString(5000014),
          ActionForCloseStrenthen, CommonData.Instance.TranslatedString(5000023), ActionForTopForeverNoClose, gameObject, "ReseverID");
            IsCheck = false;
            panel.transform.GetComponentInChildren<Enchanting>().IsEnchanting = false;
        }
        else
        {
            CourseManager.Instance.NextStepForSendMessage();
            // Tab 0 is strengthen in every layout, so this index is fixed.
            anitop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick(0);
            if (refineObj != null)
            {
                Destroy(refineObj);
            }
            Destroy(PageObj);
            // Destroy only takes effect at the end of the frame. The new windows are therefore
            // built one frame later, once the old ones are gone.
            CDaemon.CallAfterOneFrame(() =>
            {
                PageObj = NGUITools.AddChild(contents, Strenthen);
                PageObj.transform.localScale = Vector3.one * 0.01f;
                TweenScale.Begin(PageObj, 0.3f, Vector3.one);
                // The strengthen window gets the card fetched again by ID. The level check and the
                // refine window below use DataCard as it is held.
                PageObj.GetComponent<StrengthenContents>().ShowStrengthenWindow(MainUIGeneral.GetCardbyID(DataCard.ID));
                PageObj.GetComponent<StrengthenContents>().strengthenPage = gameObject.GetComponent<StrengthenPage>();
                if (DataCard.Level >= CommonData.Instance.GameSettings.EquipRefineLVlimit(DataCard.Info.m_Refine))
                {
                    refineObj = NGUITools.AddChild(contents, Refining);
                    refineObj.transform.localScale = Vector3.one * 0.01f;
                    refineObj.transform.localPosition = new Vector3(0, -65, 0);
                    TweenScale.Begin(refineObj, 0.3f, Vector3.one * 0.8f);
                    refineObj.GetComponent<RefineContents>().ShowRefineWindow(DataCard);
                    refineObj.GetComponent<RefineContents>().strengthenPage = gameObject.GetComponent<StrengthenPage>();
                }
            });
        }
    }

    /// <summary>
    /// OK action of the strengthen confirm. In this state PageObj is the enchant window, and
    /// opening that window had already destroyed the refine panel.
    /// </summary>
    private void ActionForCloseStrenthen()
    {
        CourseManager.Instance.NextStepForSendMessage();
        anitop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick(0);
        Destroy(PageObj);
        CDaemon.CallAfterOneFrame(() =>
        {
            PageObj = NGUITools.AddChild(contents, Strenthen);
            PageObj.transform.localScale = Vector3.one * 0.01f;
            TweenScale.Begin(PageObj, 0.3f, Vector3.one);
            PageObj.GetComponent<StrengthenContents>().ShowStrengthenWindow(MainUIGeneral.GetCardbyID(DataCard.ID));
            PageObj.GetComponent<StrengthenContents>().strengthenPage = gameObject.GetComponent<StrengthenPage>();
            if (DataCard.Level >= CommonData.Instance.GameSettings.EquipRefineLVlimit(DataCard.Info.m_Refine))
            {
                refineObj = NGUITools.AddChild(contents, Refining);
                refineObj.transform.localScale = Vector3.one * 0.01f;
                refineObj.transform.localPosition = new Vector3(0, -65, 0);
                TweenScale.Begin(refineObj, 0.3f, Vector3.one * 0.8f);
                refineObj.GetComponent<RefineContents>().ShowRefineWindow(DataCard);
                refineObj.GetComponent<RefineContents>().strengthenPage = gameObject.GetComponent<StrengthenPage>();
            }
        });
    }

    /// <summary>
    /// Same as OnStrenthen but without the IsClickBtn cooldown check.
    /// </summary>
    public void ResetStrenthen()
    {
        StrenthenMessage();
    }

	public void OnStrenthen()
	{
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            StrenthenMessage();
           
        }
	}

	/// <summary>
	/// Opens the refine panel for the given card, which also replaces DataCard. The confirm check
	/// is done first, then the player level is compared with EquipRefineLV.
	/// </summary>
	public void OnRefining(Card datacard)
	{
        UseType = 0;
        DataCard = datacard;
        if (panel.transform.GetComponentInChildren<Enchanting>() != null && !panel.transform.GetComponentInChildren<Enchanting>().IsResever && Enchanting.IsReseverID == 0)
        {
            UIMessageBox.Show(panel.gameObject.GetComponent<UIPanel>(), CommonData.Instance.TranslatedString(5000031), MainUIGeneral.FormatString(5063121), CommonData.Instance.TranslatedString(5063122), CommonData.Instance.TranslatedString(5000014),
          ActionForCloseRefining, CommonData.Instance.TranslatedString(5000023), ActionForTopForeverNoClose, gameObject, "ReseverID");
            IsCheck = false;
            panel.transform.GetComponentInChildren<Enchanting>().IsEnchanting = false;
            return;
        }

        if (Game.GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.EquipRefineLV)
        {
            var msg = new UIMessageBoxInfo();
            msg.title = CommonData.Instance.TranslatedString(5000031);
            msg.infomation = string.Format(MainUIGeneral.FormatString(5063116), CommonData.Instance.GameSettings.EquipRefineLV);
            msg.okString = CommonData.Instance.TranslatedString(5000014);
            // The notice is shown with a one-element action array whose entry is null. The level
            // is inserted into the formatted text.
            UIMessageBox.Show(msg, panel.gameObject.GetComponent<UIPanel>(), new Action[1]);
            return;
        }
        CourseManager.Instance.NextStepForSendMessage();
        // Only the refine panel is added, one frame later. PageObj is left as it is.
        CDaemon.CallAfterOneFrame(() =>
        {
            refineObj = NGUITools.AddChild(contents, Refining);
            refineObj.transform.localPosition = new Vector3(0, -65, 0);

            refineObj.transform.localScale = Vector3.one * 0.01f;
            TweenScale.Begin(refineObj, 0.3f, Vector3.one * 0.8f);
            refineObj.GetComponent<RefineContents>().ShowRefineWindow(DataCard);
            refineObj.GetComponent<RefineContents>().strengthenPage = gameObject.GetComponent<StrengthenPage>();
        });
    }

    /// <summary>
    /// OK action of the refine confirm. It builds the refine panel for DataCard without checking
    /// the level.
    /// </summary>
    private void ActionForCloseRefining()
    {
        CourseManager.Instance.NextStepForSendMessage();
        CDaemon.CallAfterOneFrame(() =>
        {
            refineObj = NGUITools.AddChild(contents, Refining);
            refineObj.transform.localPosition = new Vector3(0, -65, 0);
            refineObj.transform.localScale = Vector3.one * 0.01f;
            TweenScale.Begin(refineObj, 0.3f, Vector3.one * 0.8f);
            refineObj.GetComponent<RefineContents>().ShowRefineWindow(DataCard);
            refineObj.GetComponent<RefineContents>().strengthenPage = gameObject.GetComponent<StrengthenPage>();
        });
    }

	/// <summary>
	/// Switches to the rank-up tab. The cooldown is used up before the IsOk check, so a click
	/// refused by IsOk still starts the cooldown.
	/// </summary>
	private void OnSurpassUpStar()
	{
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();

            if (!IsOk)
            {
                return;
            }
            if (panel.transform.GetComponentInChildren<Enchanting>() != null && !panel.transform.GetComponentInChildren<Enchanting>().IsResever && Enchanting.IsReseverID == 0)
            {
                UIMessageBox.Show(panel.gameObject.GetComponent<UIPanel>(), CommonData.Instance.TranslatedString(5000031), MainUIGeneral.FormatString(5063121), CommonData.Instance.TranslatedString(5063122), CommonData.Instance.TranslatedString(5000014),
              ActionForCloseSurpass, CommonData.Instance.TranslatedString(5000023), ActionForTopForeverNoClose, gameObject, "ReseverID");
                IsCheck = false;
                panel.transform.GetComponentInChildren<Enchanting>().IsEnchanting = false;
                return;
            }
            else
            {
                ActionForCloseSurpass();
            }
        }
	}

    private void ActionForCloseSurpass()
    {
        CourseManager.Instance.NextStepForSendMessage();
        // The rank-up tab is at index 2 only when enchant unlocks at a lower level and is not off;
        // this must match the order chosen in SetupAniTop.
        if (CommonData.Instance.GameSettings.EquipSurpassRankLimit > CommonData.Instance.GameSettings.EquipEnhanceLV && !GameApp.Instance.SelfData.Flags.Contains("EquipEnhanceOff"))
        {
            anitop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick(2);
        }
        else
        {
            anitop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick(1);
        }
        if (refineObj != null)
        {
            Destroy(refineObj);
        }
        Destroy(PageObj);
        CDaemon.CallAfterOneFrame(() =>
        {
            // The field this.SurpassUpStar holds the prefab, while SurpassUpStar in GetComponent
            // is the component type on the clone.
            PageObj = NGUITools.AddChild(contents, this.SurpassUpStar);
            PageObj.transform.localScale = Vector3.one * 0.01f;
            TweenScale.Begin(PageObj, 0.3f, Vector3.one);
            PageObj.GetComponent<SurpassUpStar>().ShowRefineWindow(MainUIGeneral.GetCardbyID(DataCard.ID));
            PageObj.GetComponent<SurpassUpStar>().strengthenPage = gameObject.GetComponent<StrengthenPage>();
        });
    }

	/// <summary>
	/// Switches to the enchant tab once the player reaches EquipEnhanceLV. It does not show the
	/// enchant confirm, because it opens that window itself.
	/// </summary>
	private void OnEnchanting()
	{
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();

            if (!IsOk)
            {
                return;
            }
            if (Game.GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.EquipEnhanceLV)
            {
                var msg = new UIMessageBoxInfo();
                msg.title = CommonData.Instance.TranslatedString(5000031);
                msg.infomation = string.Format(MainUIGeneral.FormatString(5063117), CommonData.Instance.GameSettings.EquipEnhanceLV);
                msg.okString = CommonData.Instance.TranslatedString(5000014);
                UIMessageBox.Show(msg, panel.gameObject.GetComponent<UIPanel>(), new Action[1]);
                return;
            }

            CourseManager.Instance.NextStepForSendMessage();
            // The tab index must match SetupAniTop. Enchant is tab 1 in layouts 3 and 5 and tab 2
            // in layout 4. For example, with EquipEnhanceLV 30, EquipSurpassRankLimit 40 and no
            // flags, layout 5 is used and tab 1 is selected.
            if (CommonData.Instance.GameSettings.EquipSurpassRankLimit > CommonData.Instance.GameSettings.EquipEnhanceLV)
            {
                anitop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick(1);
            }
            else if (GameApp.Instance.SelfData.Flags.Contains("EquipSurpassOff"))
            {
                anitop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick(1);
            }
            else
            {
                anitop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick(2);
            }
            if (refineObj != null)
            {
                Destroy(refineObj);
            }
            Destroy(PageObj);
            CDaemon.CallAfterOneFrame(() =>
            {
                PageObj = NGUITools.AddChild(contents, Enchant);
                PageObj.transform.localScale = Vector3.one * 0.01f;
                TweenScale.Begin(PageObj, 0.3f, Vector3.one);
                PageObj.GetComponent<Enchanting>().ShowEnchantingWindow(MainUIGeneral.GetCardbyID(DataCard.ID));
                PageObj.GetComponent<Enchanting>().strengthenPage = gameObject.GetComponent<StrengthenPage>();
            });
        }
	}

	/// <summary>
	/// Leaves the page by popping one page. The enchant confirm may come first, and its OK action
	/// is ActionForCloseStrengthen.
	/// </summary>
	public void OnBackClicked()
	{
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            if (panel.transform.GetComponentInChildren<Enchanting>() != null)
            {
                Debug.Log("IsResever : " + panel.transform.GetComponentInChildren<Enchanting>().IsResever);
                Debug.Log("IsEnchanting : " + panel.transform.GetComponentInChildren<Enchanting>().IsEnchanting);
                if (!panel.transform.GetComponentInChildren<Enchanting>().IsResever && Enchanting.IsReseverID == 0)
                {
                    UIMessageBox.Show(panel.gameObject.GetComponent<UIPanel>(), CommonData.Instance.TranslatedString(5000031), MainUIGeneral.FormatString(5063121), CommonData.Instance.TranslatedString(5063122), CommonData.Instance.TranslatedString(5000014),
                        ActionForCloseStrengthen, CommonData.Instance.TranslatedString(5000023), ActionForTopForeverNoClose, gameObject, "ReseverID");
                    IsCheck = false;
                    panel.transform.GetComponentInChildren<Enchanting>().IsEnchanting = false;
                    return;
                }
            }
            CourseManager.Instance.NextStepForSendMessage();
            FakeHiding();
            Main.Instance.topFrame.modelCamera.enabled = false;
            // The page is cleared and the model camera turned off before the pop, which matches
            // the confirmed path.
            manager.PopPage();
        }
	}

    private void ActionForCloseStrengthen()
    {
        CourseManager.Instance.NextStepForSendMessage();
        FakeHiding();
        Main.Instance.topFrame.modelCamera.enabled = false;
        manager.PopPage();
    }

    /// <summary>
    /// Opens the QA help panel over the page under the same cooldown. The panel is a child of
    /// contents, so leaving the page removes it too.
    /// </summary>
    private void OnQAInfoBtn()
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
            GameObject QAInfo = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/PageQAInfo") as GameObject);
            QAInfo.GetComponent<PageQAInfo>().ShowInfo(507018, true);
            // Vector3.back * 600 places the panel at z -600 in front of the page, with x and y at
            // 0.
            QAInfo.transform.localPosition = Vector3.back * 600;
        }
    }

    /// <summary>
    /// Clears the page but keeps panel, so a later Show with the same panel builds fresh contents
    /// under it.
    /// </summary>
    public void FakeHiding()
	{
		Destroy(contents);
		Destroy(anitop);
		CleanPart();
	}

	private void CleanPart()
	{
		contents = null;
	}

	/// <summary>
	/// Full reset used by Hide. After it, SetupUIWidgets creates a new panel under whatever parent
	/// the next Show passes in.
	/// </summary>
	private void CleanUp()
	{
		CleanPart();
		panel = null;
    }
}
