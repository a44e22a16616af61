// UIPlayerNameInput

using UnityEngine;
using System;

/// <summary>
/// Page where the player types or rolls a name. The name is checked locally and then by the server.
/// After that the page pushes either the create-player process or the rename process, depending on
/// the static nowType.
/// </summary>
public class UIPlayerNameInput : UIPageManager.UIPage
{
	// 頁面的動畫片段
	public AnimationClip[] PageContentsAni;
	public enum showType
	{
		newPlayer,
		rename,
	}
	
	private UIPageManager manager;
	
	/// <summary>
	/// panel is created once under the previous page's panel and kept across FakeHiding. contents
	/// is rebuilt on each Show, so a null contents means the page is not currently displayed.
	/// </summary>
	private GameObject panel, contents;
	
	private NameGenerator nameGenerator;
	
	/// <summary>
	/// Invoked once after the server accepts the name. CleanPart clears it, so a subscriber must
	/// register again after every hide.
	/// </summary>
	public Action OnConfirm;
	
	/// <summary>
	/// Static, so every instance shares it and it survives page rebuilds. Callers set it before
	/// pushing this page, and it decides whether Cancel is shown and which page LeavePage pushes.
	/// </summary>
	public static showType nowType = showType.newPlayer;
	
	/// <summary>
	/// CleanPart does not clear this, so when the page is shown again SetupUIWidgets restores the
	/// last name instead of rolling a new one.
	/// </summary>
	public string selectedName = string.Empty;
	
	public override string Name
	{
		get { return "PlayerNameInput"; }
	}
	
	public override void Show(UIPageManager.UIPage p)
	{
		// Returns early if contents already exists, so a repeated Show does not stack a second
		// copy of the widgets.
		if(contents!=null)
			return;
		if (panel == null) {
			panel = NGUITools.AddChild (p.PagePanel.gameObject);
			panel.AddComponent<UIPanel> ();
			panel.name = "NameInputPanel";
		}
		contents = NGUITools.AddChild(panel);
		contents.name ="NameInputContents";
		SetupUIWidgets ();
		PlayAnimation ("enter");
	}
	
	
	public override void Hide()
	{
		// Destroying the panel also removes contents and the widgets under it. CleanUp then drops
		// every reference so the next Show builds from scratch.
		DestroyImmediate (panel);
		
		CleanUp ();
	}
	
	public override UIPanel PagePanel
	{
		get { return panel.GetComponent<UIPanel>(); }
	}
	
	public override void Initialize(UIPageManager manager)
	{
		this.manager = manager;
	}
	
	public void OnBtnClicked(GameObject src)
	{
		// 確定
		if(src == OKButton)
		{
			// Weighted length: A–Z count 2, other letters or digits below 255 count 1, and
			// anything higher counts 2. For example, "Ab12" gives 2+1+1+1 = 5, and two CJK
			// characters give 4, against the limit of 14.
			int chineseCount = 0;
			// Stays true only while every character is a letter or digit. Any space or symbol
			// clears it, and the invalid-character box then wins over the length check.
			bool newLine = true;
			for(int i = 0; i < NameInput.text.Length; i++)
			{
				bool b = char.IsLetterOrDigit(NameInput.text, i);
				if(b)
				{
					if(NameInput.text[i] >= 'A' && NameInput.text[i] <= 'Z')
						chineseCount +=2;
					else if(NameInput.text[i] < 255)
						chineseCount +=1;
					else chineseCount +=2;
				}
				else if(!b)
				{
					newLine = false;
				}
			}
			if(!newLine)
			{
				UIMessageBox.Show (PagePanel, MainUIGeneral.FormatString(5001031), MainUIGeneral.FormatString(5001043), MainUIGeneral.FormatString(5000014), null);
			}
			else if (chineseCount > 14 || NameInput.text.Length <= 0) {
				string warning = string.Format(MainUIGeneral.FormatString(5001032),"1~14");
					UIMessageBox.Show (PagePanel, MainUIGeneral.FormatString (5001031),warning, MainUIGeneral.FormatString (5000014), null);
			} else {
					// Only the first button's callback continues to ConfirmName; the second button
					// just closes the box.
					UIMessageBox.Show (PagePanel, MainUIGeneral.FormatString (5002111), MainUIGeneral.FormatString (5001008), MainUIGeneral.FormatString (5000014), ConfirmName, MainUIGeneral.FormatString (5000011), null);
			}
		}
		
		// 重設
		else if(src == ResetButton)
		{
				NameInput.text = string.Empty;
		}
		// 骰骰
		else if(src == DiceButton)
		{
			// If the language is none of these three, selectedName is left unchanged and the field
			// is reset to it.
			if(CommonData.lang == CommonData.Lang.TW)
			{
				selectedName = nameGenerator.GenerateName_TW();
			}
			else if(CommonData.lang == CommonData.Lang.CN)
			{
				selectedName = nameGenerator.GenerateName_CN();
			}
			else if(CommonData.lang == CommonData.Lang.EN)
			{
				selectedName = nameGenerator.GenerateName_EN();
			}
			NameInput.text = selectedName;
		}
		// 取消時回前一頁	
		else if(src == CancelButton)
		{
			// Cancel is only active in rename mode. FakeHiding(true) drops the contents and pops
			// back to the previous page.
			FakeHiding (true);
		}
	}
	private void ConfirmName()
	{
		UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.NewBieControl, UIButtonRecordTable.buttonName.enterNewbieStep_06, true);
		// The reply arrives later. Success finishes; the three named errors show a box and leave
		// the page open; a network error goes to HandleErrors; any other failure shows nothing.
		Game.GameApp.Instance.MsgHandler.ValidateName(NameInput.text,   delegate(WebMsg msg)
                                 {
                                     Game.ValidateNameMsg m = msg as Game.ValidateNameMsg;
                                     if (m.m_Result)
                                         ConfirmNameFinish();
                                     else if (m.m_Error1 == "player exist")    //實命重複
                                     {
                                         string badName = m.m_Error1;
                                         string noti = string.Format( MainUIGeneral.FormatString(5001022) , badName);
                                         UIMessageBox.Show(PagePanel, MainUIGeneral.FormatString(5001011), noti,
                                             MainUIGeneral.FormatString(5000014), null);
                                     }
                                     else if (m.m_Error1 == "invalid characters")   // 實名不合法
                                     {
                                         string badName = m.m_Error2;
                                         string noti = string.Format(MainUIGeneral.FormatString(5001012),badName);
                                         UIMessageBox.Show(PagePanel, MainUIGeneral.FormatString(5001011), noti,
                                             MainUIGeneral.FormatString(5000014), null);
                                     }
                                     else if (m.m_Error1 == "invalid length")       //實名的長度出問題
                                     {
										string badName = m.m_Error2;
										string warning = string.Format(MainUIGeneral.FormatString(5001032), badName);
                                         UIMessageBox.Show(PagePanel, MainUIGeneral.FormatString(5001031), warning, MainUIGeneral.FormatString(5000014), null);
                                     }
                                     else if (m.ErrorCode == ErrorCode.Network)
                                         Game.GameApp.Instance.MsgHandler.HandleErrors(m);
                                 });
	}
	
	private void ConfirmNameFinish()
	{
		// Storing the final text lets a later Show of this page start from the accepted name.
		selectedName = NameInput.text;
		if(OnConfirm != null)
			OnConfirm();
		PlayLeave();
	}
	
	private void PlayLeave()
	{
		// Turns off OK, Reset and Dice clicks during the 0.25 s before LeavePage runs.
		OKButton.GetComponent<BoxCollider>().enabled = false;
		ResetButton.GetComponent<BoxCollider>().enabled = false;
		DiceButton.GetComponent<BoxCollider>().enabled = false;
		// Invoke looks the method up by name, so renaming LeavePage would silently stop the
		// transition.
		Invoke ("LeavePage", 0.25f);
	}
	
	private void PlayAnimation(string clipName)
	{
	}
	
	public void OnLeaveCompleted()
	{

		// Assumes manager.spritePage holds at least one entry; Count-1 indexes its last element.
		Debug.Log(" PageName : " + manager.spritePage[manager.spritePage.Count-1].ToString());
		UpdatePage.Instance.Character = 0;

		CardTextureDisplay.Properties cardProp = new CardTextureDisplay.Properties();
		cardProp.card = new Game.Card[1];
		cardProp.card[0] = MainUIGeneral.GenerateDefaultCard(199110, false);
		// LeaveFuntion matches the UIPageEventHandler signature, so the card display can call it
		// on a screen click.
		cardProp.OnScreenClick = LeaveFuntion;
		cardProp.type = CardTextureDisplay.DisplayType.MultiGacha;
		
		CardTextureDisplay.Show(contents, new Vector3(0, 40, -3), cardProp);

		// Removes the name input prefab but keeps contents, which now holds the card display.
		Destroy (widgets.gameObject);
		
	}
	
	void LeaveFuntion(UIPageAnimation page)
	{
		FakeHiding (false);
		// Always pushes the create-player page, whatever nowType is.
		manager.PushPage("UICreatePlayerProcess");
	}
	
	
	private void LeavePage()
	{
		// Only contents is destroyed and nothing is popped, so this page stays on the stack
		// beneath the page pushed next.
		FakeHiding (false);
		if(UIPlayerNameInput.nowType == showType.newPlayer)
		{
			manager.PushPage ("UICreatePlayerProcess");
		}
		else if(UIPlayerNameInput.nowType == showType.rename)
		{
			// Hands the name over through the rename page's static field, which that page reads in
			// its Show.
			UIPlayerRenameProcess.newName = NameInput.text;
			manager.PushPage("UIPlayerRenameProcess");
		}
	}
	
	private GameObject OKButton
	{
		// Indices 0–6 follow the order of the NameInputContent prefab's collector. These accessors
		// work only after SetupUIWidgets and before widgets is destroyed.
		get { return this.widgets.collects [0] as GameObject; }
	}
	
	private GameObject ResetButton
	{
		get { return this.widgets.collects[1] as GameObject; }
	}
	
	private UIInput NameInput
	{
		get { return (this.widgets.collects[2] as GameObject).GetComponent<UIInput>(); }
	}
	
	private UILabel NameRule
	{
		get { return (this.widgets.collects[3] as GameObject).GetComponent<UILabel>(); }
	}
	
	private UILabel TopLabel
	{
		get { return (this.widgets.collects[4] as GameObject).GetComponent<UILabel>(); }
	}
	
	private GameObject DiceButton
	{
		get { return this.widgets.collects[5] as GameObject; }
	}
	
	private GameObject CancelButton
	{
		get { return this.widgets.collects[6] as GameObject; }
	}
	
	void Start() 
	{
		
	}
	WidgetsCollector widgets;
	private void SetupUIWidgets()
        {
		widgets = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/NameInputContent") as GameObject).GetComponent<WidgetsCollector>();

		SetupButton (OKButton, MainUIGeneral.FormatString(5000014));
		OKButton.GetComponent<BoxCollider>().enabled = true;
		SetupButton (ResetButton, MainUIGeneral.FormatString(5000025));
		SetupButton (DiceButton,null);
		nameGenerator = new NameGenerator();
		// A name is rolled only when none was carried over from an earlier showing.
		if(selectedName == string.Empty)
		{
			if(CommonData.lang == CommonData.Lang.TW)
			{
				selectedName = nameGenerator.GenerateName_TW();
			}
			else if(CommonData.lang == CommonData.Lang.CN)
			{
				selectedName = nameGenerator.GenerateName_CN();
			}
			else if(CommonData.lang == CommonData.Lang.EN)
			{
				selectedName = nameGenerator.GenerateName_EN();
			}
		}
		NameInput.text = selectedName;
		
		NameRule.text = MainUIGeneral.FormatString(5001003);
		TopLabel.text = MainUIGeneral.FormatString(5001006);
		// Cancel is shown and wired only in rename mode.
		CancelButton.SetActive(showType.rename == nowType);
		if(showType.rename == nowType)
		{
			SetupButton(CancelButton, string.Empty);
		}

		contents.layer = LayerMask.NameToLayer("Default");
		// Passing true includes inactive children, so hidden widgets also move to the Default
		// layer.
		Transform[] children = contents.GetComponentsInChildren<Transform>(true);
		
		foreach(Transform child in children)
		{
			child.gameObject.layer = contents.layer; 
		}

	}
	

	private void SetupButton(GameObject button, string text)
	{		
		// Sets the first child label found. The Dice button passes null text.
		if(button.GetComponentInChildren<UILabel>() != null)
		{	
			button.GetComponentInChildren<UILabel>().text = text;
		}
		
		// Routes clicks to OnBtnClicked on this page's object, which then compares the sender
		// against each button.
		MainUIGeneral.AddUIButtonMessage(button, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);		
		MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
		MainUIGeneral.AddDoubleClickPreventer(button);
	}
	
	private void CleanPart()
	{
		OnConfirm = null;
		contents = null;
	}
	
	private void CleanUp()
	{
		CleanPart();
		panel = null;
	}
	
	/// <summary>
	/// Destroy is deferred to the end of the frame. Clearing contents lets Show rebuild inside the
	/// retained panel, and pop also leaves the page.
	/// </summary>
	private void FakeHiding(bool pop = false)
	{
		GameObject.Destroy (contents);
		CleanPart ();
		if(pop)manager.PopPage();
	}
	
	void OnDestroy()
	{
		MRelease.ClearAllObjectPoint (this);
	}

}
