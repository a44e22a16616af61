/*
 * Runs a four-tab masteries screen. Each tab has an index m_iCamp from 0 to 3, which becomes
 * m_iCamp+1 for server requests and table filtering. A tab shows that category's point balance and
 * stat totals, and lays out one ball per mastery series on a grid. Show builds the UI from a
 * prefab only when content is null: it fills the widget fields in a fixed order before SetContents
 * loads the first tab, and later calls just reactivate it. OnMasteriesBallClicked stores the
 * level-stripped ball ID and opens a detail dialog whose Upgrade button sends a level-up request;
 * the upgrade and reset callbacks reparse player data and rebuild the tab. Mastery rows are keyed
 * as series*100+level, and that encoding drives the IDs, prerequisites and level counts
 * throughout.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Game;

public class MasteriesPage : UIPageManager.UIPage {
	private UIPageManager manager;
	/// <summary>
	/// Read in a field initializer, so CommonData.Instance must already exist when this component
	/// is created.
	/// </summary>
	private MasteriesTable masteriesTable = CommonData.Instance.MasteriesTable;
	//========
	WidgetsCollector widgetCollector;
	/// <summary>
	/// Root object created under the parent page's panel; Hide destroys it, so everything under it
	/// goes too.
	/// </summary>
	GameObject panel;
	/// <summary>
	/// Instance of the content prefab; only a null value here makes Show build the UI again,
	/// otherwise Show just reactivates it.
	/// </summary>
	GameObject content;
	//左右的等級牌匾物件
	List<GameObject> starboard_stars = new List<GameObject>();
	
	//Top物件
	GameObject aniTop;
	//說明
	GameObject QAInfoPage;
	//導出按鈕
	UIButton InfoBtn;
	UILabel InfoBtnLabel;
	//重置按鈕
	UIButton ResetBtn;
	UILabel ResetBtnLabel;
	
	//總積分
	GameObject IntergralObj;
	UILabel IntergralValueLabel;
	UISprite IntegralIcon;
	//滾動表位置
	ScrollPanel scrollPanel;
	//大標
	UILabel TitleLabel;
	UILabel InfluenceTitleLabel;
	//沒影響文字
	UILabel noInfluenceLabel;
	//影響文字
	UILabel InfluenceLabel;
	//屬性放大
	UILabel atkLabel;
	UILabel atkValue;
	UILabel hpLabel;
	UILabel hpValue;
	UILabel intLabel;
	UILabel intValue;
	//左右的等級牌匾物件終點位置
	GameObject starboard_StartPoint;
	//左右的等級牌匾物件繼承於的物件
	GameObject starboard_Content;
	//等級牌匾移動的Coroutine
	Coroutine nowCoroutine;

	//======

	GameObject LevelUp_sfx;

	/// <summary>
	/// Series IDs of the current tab. This same list object is passed to the coroutine and to every
	/// ball, not copied, and it is cleared on each reload.
	/// </summary>
	List<int> itemIDs = new List<int>();
	int row, column;
	/// <summary>
	/// Grid spacing in local units between neighbouring balls, used to turn a table row or column
	/// into an offset from the start point.
	/// </summary>
	int sbItem_dis_x = 97, sbItem_dis_y = 97;
	/// <summary>
	/// Zero-based tab index: 0 speed, 1 strength, 2 stamina, 3 technique, matching the tab order in
	/// SetaniTop.
	/// </summary>
	int m_iCamp = 0;
	/// <summary>
	/// Point balance for the current tab, cached by showIntergralValue and later compared against a
	/// level's PointCost when upgrading.
	/// </summary>
	int nowPoints = 0;
	/// <summary>
	/// Ball ID with the level digits zeroed (series*100), set by OnMasteriesBallClicked and used by
	/// the upgrade, level info and condition text.
	/// </summary>
	int nowMasteriesBallID = 0;
	/// <summary>
	/// Level number of the next row to buy; nowMasteriesBallID + nextSkillLv is the table key
	/// UpgradeMasteriesBall prices against.
	/// </summary>
	int nextSkillLv = 0;
	//=========
	public override string Name { get { return "MasteriesPage"; } }
	public override UIPanel PagePanel { get { return this.panel.GetComponent<UIPanel>(); } }
	
	public override void Initialize(UIPageManager manager) {
		this.manager = manager;
	}
	
	/// <summary>
	/// Handles both first opening and returning from a pushed page; BackShow routes here as well.
	/// </summary>
	public override void Show(UIPageManager.UIPage p) {
		
		#region  --------------- 打开主界面的时候显示蓝条 ---------------
		
		Main.Instance.topFrame.PushTopObj();
		Main.Instance.topFrame.goodsBar.gameObject.SetActive(false);
		Main.Instance.topFrame.goodsBuy.SetActive(false);
		
		#endregion
		
		// A non-null content means the UI was built earlier and only hidden by PushPageHide, so it
		// is reactivated instead of rebuilt.
		if(content != null) {
			
			UnFakeHiding();
		}
		else {
			
			// Builds a dedicated panel at depth 10 under the caller's panel, then a content panel
			// at the same depth with a blur child behind the widgets.
			this.panel = NGUITools.AddChild(p.PagePanel.gameObject);
			this.panel.name = "MasteriesPagePanel";
			this.panel.AddComponent<UIPanel>();
			PagePanel.depth = 10;
			
			content = NGUITools.AddChild(panel, Resources.Load("UILocal/Prefabs/MasteriesContent") as GameObject);
			content.name = "MasteriesContent";
			#region --------- 遮罩 ---------
			NGUITools.AddChild(content).AddComponent<BlurObj>();
			content.AddComponent<UIPanel>().depth = PagePanel.depth;
			#endregion
			
			widgetCollector = content.GetComponent<WidgetsCollector>();

			
			// Order matters: the widget fields must be filled and the top bar made before
			// SetContents and LoadMasteriesContent dereference them.
			MergewidgetCollector();
			SetaniTop();
			SetContents();
		}
	}
	
	/// <summary>
	/// Restores the top bar items that Show hid, then destroys the whole panel hierarchy
	/// immediately.
	/// </summary>
	public override void Hide() {
		
		
		#region  --------------- 关闭主界面的时候隐藏蓝条 ---------------
		
		Main.Instance.topFrame.goodsBar.gameObject.SetActive(true);
		Main.Instance.topFrame.goodsBuy.SetActive(true);
		
		#endregion
		
		GameObject.DestroyImmediate(panel);
		panel = null;
	}
	
	public override void BackShow(UIPageManager.UIPage p) {
		
		Show(p);
	}

	public override void PushPageHide() {
		
		FakeHiding();
	}
	
	/// <summary>
	/// Deactivates instead of destroying so a later Show can reuse the built widgets and the
	/// current tab state.
	/// </summary>
	private void FakeHiding() {
		

		this.content.SetActive(false);
		this.IntergralObj.SetActive(false);

	}
	
	private void UnFakeHiding() {
		
		this.content.SetActive(true);
		this.IntergralObj.SetActive(true);
	}

	private void CleanUp()
	{
		
	}
	// ================================================ The setup fuctions ================================================
	private void MergewidgetCollector() {
		InfoBtn = widgetCollector ? (widgetCollector.collects[0] as GameObject).GetComponent<UIButton>() : null;
		scrollPanel = widgetCollector ? (widgetCollector.collects[1] as GameObject).GetComponent<ScrollPanel>() : null;
		TitleLabel = widgetCollector ? (widgetCollector.collects[2] as GameObject).GetComponent<UILabel>() : null;
		InfluenceTitleLabel = widgetCollector ? (widgetCollector.collects[3] as GameObject).GetComponent<UILabel>() : null;
		ResetBtn = widgetCollector ? (widgetCollector.collects[4] as GameObject).GetComponent<UIButton>() : null;
		ResetBtnLabel = widgetCollector ? (widgetCollector.collects[5] as GameObject).GetComponent<UILabel>() : null;

		starboard_StartPoint = widgetCollector ? widgetCollector.collects[6] as GameObject : null;
		starboard_Content    = widgetCollector ? widgetCollector.collects[7] as GameObject : null;
		IntergralValueLabel  = widgetCollector ? (widgetCollector.collects[8] as GameObject).GetComponent<UILabel>() : null;
		noInfluenceLabel     = widgetCollector ? (widgetCollector.collects[9] as GameObject).GetComponent<UILabel>() : null;
		InfluenceLabel       = widgetCollector ? (widgetCollector.collects[10] as GameObject).GetComponent<UILabel>() : null;

		atkLabel			= widgetCollector ? (widgetCollector.collects[11] as GameObject).GetComponent<UILabel>() : null;
		atkValue            = widgetCollector ? (widgetCollector.collects[12] as GameObject).GetComponent<UILabel>() : null;
		hpLabel         	= widgetCollector ? (widgetCollector.collects[13] as GameObject).GetComponent<UILabel>() : null;
		hpValue             = widgetCollector ? (widgetCollector.collects[14] as GameObject).GetComponent<UILabel>() : null;
		intLabel            = widgetCollector ? (widgetCollector.collects[15] as GameObject).GetComponent<UILabel>() : null;
		intValue            = widgetCollector ? (widgetCollector.collects[16] as GameObject).GetComponent<UILabel>() : null;
		IntegralIcon        = widgetCollector ? (widgetCollector.collects[17] as GameObject).GetComponent<UISprite>() : null;
		IntergralObj        = widgetCollector ? widgetCollector.collects[18] as GameObject : null;
	}
	
	/// <summary>
	/// Creates the shared top title with a title, back and home handlers, and four tabs whose
	/// labels, sprites and callbacks sit at matching array positions. It also resets the tab to 0.
	/// </summary>
	private void SetaniTop() {
		m_iCamp = 0;
		UIGeneralTopTitle nowTopTitle = null;
		string[] campStrings = { CommonData.Instance.TranslatedString(5066607), CommonData.Instance.TranslatedString(5066605), CommonData.Instance.TranslatedString(5066606), CommonData.Instance.TranslatedString(5066608)};
		string[] campSprites = { "SpeedPage", "StrengthPage", "DefencePage", "WeaponPage" };
		List<EventDelegate.Callback> dateTabBtnCallBackList = new List<EventDelegate.Callback>() { 
			new EventDelegate.Callback(ShowSpeed),
			new EventDelegate.Callback(ShowStrength),
			new EventDelegate.Callback(ShowDefence),
			new EventDelegate.Callback(ShowWeapon)
		};
		nowTopTitle = UIGeneralTopTitle.ShowTop(content, CommonData.Instance.TranslatedString(5066600), BackBtnClick, GotoMainPage, campStrings, campSprites, dateTabBtnCallBackList, 4, 0, false);
		aniTop = nowTopTitle.gameObject;
	}

	/// <summary>
	/// Each tab callback highlights its tab, switches m_iCamp and rebuilds the tab's content; the
	/// four differ only in the index.
	/// </summary>
	private void ShowSpeed(){
		aniTop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick(0);
		m_iCamp = 0;
		LoadMasteriesContent();
	}

	private void ShowStrength(){
		aniTop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick(1);
		m_iCamp = 1;
		LoadMasteriesContent();
	}

	private void ShowDefence(){
		aniTop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick(2);
		m_iCamp = 2;
		LoadMasteriesContent();
	}
	
	private void ShowWeapon(){
		aniTop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick(3);
		m_iCamp = 3;
		LoadMasteriesContent();
	}
	
	/// <summary>
	/// Runs once per build: it anchors the info button at half the screen size, scrolls to the end
	/// where the value is 1, and loads the first tab.
	/// </summary>
	private void SetContents() {
		row = masteriesTable.totalRow;
		column = masteriesTable.totalColumn;

		InfoBtn.gameObject.transform.localPosition = new Vector3(Main.Instance.GetGameeScreenSize().x/2.0f, Main.Instance.GetGameeScreenSize().y/2.0f);

		scrollPanel.ScrollBar.GetComponent<UIScrollBar>().value = 1f;
		LoadMasteriesContent();
	}
	
	/// <summary>
	/// Used after server-confirmed changes so the top bar currencies and the tab both show the new
	/// values.
	/// </summary>
	private void refreshContent(){
		Main.Instance.topFrame.Refresh();
		LoadMasteriesContent();
	}
	
	/// <summary>
	/// Rebuilds the whole tab from scratch. It refreshes the point and stat panel, destroys the
	/// previous balls, re-wires the buttons, refreshes the labels, collects this tab's series and
	/// starts the ball layout.
	/// </summary>
	private void LoadMasteriesContent(){
		
		showIntergralValue();
		
		#region ---------- Clean UP ----------
		if (starboard_stars.Count > 0) {
			foreach(GameObject sbItem in starboard_stars){
				GameObject.DestroyImmediate(sbItem);
			}
			starboard_stars.Clear();
		}
		if (itemIDs.Count > 0) {
			itemIDs.Clear();
		}
		#endregion

		// SetupBtn clears onClick before adding, so repeated reloads leave one handler rather than
		// stacking them.
		SetupBtn(InfoBtn);

		// The reset button is re-wired and shown in red only when the manager allows a reset for
		// this category; otherwise it is disabled and grayed.
		if( MasteriesManager.Instance.couldReset(m_iCamp+1) ){
			SetupBtn(ResetBtn);
			ResetBtn.isEnabled = true;
			SetupBtnColor(ResetBtn, "red");
		}else{
			ResetBtn.isEnabled = false;
			SetupBtnColor(ResetBtn, "gray");
		}
		
		TitleLabel.text = CommonData.Instance.TranslatedString(5066639);
		ResetBtnLabel.text = CommonData.Instance.TranslatedString(5066610);
		InfluenceTitleLabel.text = CommonData.Instance.TranslatedString(5066635);
		atkLabel.text = CommonData.Instance.TranslatedString(5066621);
		hpLabel.text = CommonData.Instance.TranslatedString(5066622);
		intLabel.text = CommonData.Instance.TranslatedString(5066623);
		
		int nowCamp = m_iCamp + 1;
		// The leading digits above five decimal places select the category. For example
		// 200305/100000 = 2, so that series appears only when m_iCamp is 1.
		foreach(int itemSerie in masteriesTable.itemSeries){
			if(itemSerie/100000 == nowCamp)
				itemIDs.Add(itemSerie);
		}

		//等級牌匾物件的渲染
		if (nowCoroutine != null)
			StopCoroutine(nowCoroutine);

		// Stops a layout still running from an earlier load before starting a new one, and keeps
		// the handle for the next reload.
		nowCoroutine = StartCoroutine(initMasteriesBalls(itemIDs));

	}
	
	/// <summary>
	/// Recomputes the basic power totals first so the per-category atk, hp and int sums read below
	/// are current. It then fills the point, stat and influence panel for the active tab.
	/// </summary>
	private void showIntergralValue(){
		
		MasteriesManager.Instance.parseAllBasicPower();
		int itemID = 0;
		// Reset so a tab whose point item the player lacks shows 0 instead of the previous tab's
		// balance.
		nowPoints = 0; 
		
		switch(m_iCamp){
		case 0:
			itemID = 840231; //速度積分
			if(Game.PlayerData.Instance.FindCardByInfoID(itemID) !=null)
				nowPoints = Game.PlayerData.Instance.FindCardByInfoID(itemID).Amount;
			IntergralValueLabel.text = nowPoints.ToString();
			
			atkValue.text = "+ " + MasteriesManager.Instance.totalAtk_spd;
			hpValue.text = "+ " + MasteriesManager.Instance.totalHp_spd;
			intValue.text = "+ " + MasteriesManager.Instance.totalInt_spd;
			
			IntegralIcon.spriteName = "kf_o_078_1";
			// An empty influence string swaps in the no-influence label; otherwise the influence
			// label shows and its collider is resized to the new text.
			if(MasteriesManager.Instance.totalInfluence_spd == string.Empty){
				InfluenceLabel.gameObject.SetActive(false);
				noInfluenceLabel.gameObject.SetActive(true);
				noInfluenceLabel.text = CommonData.Instance.TranslatedString(5066644);
			}else{
				InfluenceLabel.gameObject.SetActive(true);
				InfluenceLabel.text = MasteriesManager.Instance.totalInfluence_spd;
				SetupLabelCollider(InfluenceLabel);
				noInfluenceLabel.gameObject.SetActive(false);
			}
			break;
		case 1:
			itemID = 840232; //力量積分
			if(Game.PlayerData.Instance.FindCardByInfoID(itemID)!=null)
				nowPoints = Game.PlayerData.Instance.FindCardByInfoID(itemID).Amount;
			IntergralValueLabel.text = nowPoints.ToString();
			
			atkValue.text = "+ " + MasteriesManager.Instance.totalAtk_str;
			hpValue.text = "+ " + MasteriesManager.Instance.totalHp_str;
			intValue.text = "+ " + MasteriesManager.Instance.totalInt_str;
			IntegralIcon.spriteName = "kf_o_076_1";
			if(MasteriesManager.Instance.totalInfluence_str == string.Empty){
				InfluenceLabel.gameObject.SetActive(false);
				noInfluenceLabel.gameObject.SetActive(true);
				noInfluenceLabel.text = CommonData.Instance.TranslatedString(5066644);
			}else{
				InfluenceLabel.gameObject.SetActive(true);
				InfluenceLabel.text = MasteriesManager.Instance.totalInfluence_str;
				SetupLabelCollider(InfluenceLabel);
				noInfluenceLabel.gameObject.SetActive(false);
			}
			break;
		case 2:
			itemID = 840233; //體力積分
			if(Game.PlayerData.Instance.FindCardByInfoID(itemID)!=null)
				nowPoints = Game.PlayerData.Instance.FindCardByInfoID(itemID).Amount;
			IntergralValueLabel.text = nowPoints.ToString();
			
			atkValue.text = "+ " + MasteriesManager.Instance.totalAtk_def;
			hpValue.text = "+ " + MasteriesManager.Instance.totalHp_def;
			intValue.text = "+ " + MasteriesManager.Instance.totalInt_def;
			IntegralIcon.spriteName = "kf_o_077_1";
			if(MasteriesManager.Instance.totalInfluence_def == string.Empty){
				InfluenceLabel.gameObject.SetActive(false);
				noInfluenceLabel.gameObject.SetActive(true);
				noInfluenceLabel.text = CommonData.Instance.TranslatedString(5066644);
			}else{
				InfluenceLabel.gameObject.SetActive(true);
				InfluenceLabel.text = MasteriesManager.Instance.totalInfluence_def;
				SetupLabelCollider(InfluenceLabel);
				noInfluenceLabel.gameObject.SetActive(false);
			}
			break;
		case 3:
			itemID = 840234; //技術積分
			if(Game.PlayerData.Instance.FindCardByInfoID(itemID)!=null)
				nowPoints = Game.PlayerData.Instance.FindCardByInfoID(itemID).Amount;
			IntergralValueLabel.text = nowPoints.ToString();
			
			atkValue.text = "+ " + MasteriesManager.Instance.totalAtk_wpn;
			hpValue.text = "+ " + MasteriesManager.Instance.totalHp_wpn;
			intValue.text = "+ " + MasteriesManager.Instance.totalInt_wpn;
			IntegralIcon.spriteName = "kf_o_079_1";
			if(MasteriesManager.Instance.totalInfluence_wpn == string.Empty){
				InfluenceLabel.gameObject.SetActive(false);
				noInfluenceLabel.gameObject.SetActive(true);
				noInfluenceLabel.text = CommonData.Instance.TranslatedString(5066644);
			}else{
				InfluenceLabel.gameObject.SetActive(true);
				InfluenceLabel.text = MasteriesManager.Instance.totalInfluence_wpn;
				SetupLabelCollider(InfluenceLabel);
				noInfluenceLabel.gameObject.SetActive(false);
			}
			break;
		}
	}

	#region ------ 游戏牌匾物件渲染 ------
	
	/// <summary>
	/// Creates every ball in a single frame, because the only yield comes after the loop; the
	/// trailing 0.5 s wait just keeps the coroutine alive before it ends.
	/// </summary>
	private IEnumerator initMasteriesBalls(List<int> items){
		foreach(int IDseries in items){

			// For series 200305 the ball ID is 20030500 and its level-1 row is 20030501; that
			// first row supplies the grid cell and icon.
			int ballID = IDseries*100;
			int firstID = IDseries*100 + 1;
			// Table rows and columns are 1-based. For example Row 3 and Column 2 become offsets of
			// 2*97 on y and 1*97 on x from the start point.
			int itemRow = masteriesTable.Data[firstID].Row - 1;
			int itemColumn = masteriesTable.Data[firstID].Column - 1;
			GameObject sbItemObj = NGUITools.AddChild(starboard_Content, Resources.Load("UILocal/Prefabs/MasteriesABall") as GameObject);
			Vector3 startpoint = starboard_StartPoint.transform.localPosition;
			sbItemObj.transform.localPosition = new Vector3(startpoint.x + itemColumn*sbItem_dis_x ,
			                                                startpoint.y + itemRow*sbItem_dis_y,
			                                                startpoint.z);

			starboard_stars.Add(sbItemObj);

			MasteriesBall sbItem = sbItemObj.GetComponent<MasteriesBall>();
			// Gives each ball a reference back to this page and to the shared series list, along
			// with its own ball and first-level IDs.
			sbItem.page = base.gameObject.GetComponent<MasteriesPage>();
			sbItem.ballID = ballID;
			sbItem.firstID = firstID;
			sbItem.masteriesBallIDs = items;
			sbItem.icon.mainTexture = UITextureEffect.GenerateCircleTexture(Resources.Load("Texture/Icon/" + masteriesTable.Data[firstID].iconName) as Texture2D);
			//checkBall
			if(Game.PlayerData.Instance.masteries[ballID] > 0 || checkBallSets(firstID)){
				sbItem.sprite.spriteName = "kf_n1_p119";
			}else{
				sbItem.sprite.spriteName = "kf_n1_p120";
				sbItem.icon.mainTexture = UITextureEffect.GenerateGrayTexture(sbItem.icon.mainTexture as Texture2D);
			}
			// Max level is the number of table rows whose ID/100 equals this series, found by
			// scanning the whole table once per ball.
			int itemMaxLevel = 0;
			foreach(var item in masteriesTable.Data){
				if(item.Value.ID/100 == IDseries)
					itemMaxLevel++;
			}
			// Shown as two-digit current and max, e.g. "03 / 05".
			sbItem.itemLevel.text = string.Format("{0:00} / {1:00}", Game.PlayerData.Instance.getMasteriesLevel(ballID), itemMaxLevel);
			sbItem.init();
			
		}

		yield return new WaitForSeconds(0.5f);
	}

	#endregion

	#region ------ 游戏UI变更功能 ------

	/// <summary>
	/// Replaces rather than appends the click handler, and routes every button through OnBtnClick,
	/// which tells them apart by sender.
	/// </summary>
	private void SetupBtn(UIButton btn) {
		btn.onClick.Clear();
		EventDelegate.Add(btn.onClick, OnBtnClick);
	}
	
	/// <summary>
	/// Sets the button's normal sprite and the outline colour of its child named "Label"; an
	/// unlisted colour name leaves the button unchanged.
	/// </summary>
	private void SetupBtnColor(UIButton Btn, string color) {
		
		switch (color) {
		case "red": 
			Btn.normalSprite = "kf_n1_p015";
			Btn.transform.FindChild("Label").gameObject.GetComponent<UILabel>().effectColor = new Color(0.6f, 0f, 0f);
			break;
		case "orange": 
			Btn.normalSprite = "kf_n1_p014";
			Btn.transform.FindChild("Label").gameObject.GetComponent<UILabel>().effectColor = new Color(0.8f, 0.6f, 0f);
			break;
		case "green": 
			Btn.normalSprite = "kf_n1_p013";
			Btn.transform.FindChild("Label").gameObject.GetComponent<UILabel>().effectColor = new Color(0.1f, 0.4f, 0.2f);
			break;
		case "gray":
			Btn.normalSprite = "kf_n1_p015_3";
			Btn.transform.FindChild("Label").gameObject.GetComponent<UILabel>().effectColor = Color.gray;
			break;
		case "skyblue":
			Btn.normalSprite = "kf_n1_p015_2";
			Btn.transform.FindChild("Label").gameObject.GetComponent<UILabel>().effectColor = new Color(0f, 0.6f, 0.8f);
			break;
		}
	}

	/// <summary>
	/// Fits the label's BoxCollider to the text's current bounds but forces the width to 298, so
	/// the tap area stays full width whatever the text length. The label must carry a BoxCollider.
	/// </summary>
	private void SetupLabelCollider(UILabel label){
		Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(label.transform);
		BoxCollider collider = label.collider as BoxCollider;
		Vector2 size = bounds.size; size.x =298f;
		Vector2 center = bounds.center;
		collider.size = size;
		collider.center = center;
	}

	#endregion
	
	#region ------ _ui_M02_[general] Button test ------
	/// <summary>
	/// UIButton.current identifies the button that fired, which is how the shared handler picks
	/// info or reset.
	/// </summary>
	private void OnBtnClick() {
		
		GameObject btn = UIButton.current.gameObject;
		if( btn == InfoBtn.gameObject ){
			OnQAInfoBtn();
		}else if (btn == ResetBtn.gameObject){
			ResetMasteries();
		}
	}
	
	#endregion

	#region ------ 游戏说明 ------
	
	/// <summary>
	/// Uses the same click guard as the other handlers: while IsClickBtn is set, further clicks are
	/// ignored, and BtnClickCD is started. The help page then pops in from 1% scale over 0.2 s at z
	/// = -615.
	/// </summary>
	private void OnQAInfoBtn(){
		if( !GameApp.Instance.SelfData.IsClickBtn ){
			GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD();
			GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
			
			QAInfoPage = NGUITools.AddChild(content, Resources.Load("UILocal/Prefabs/PageQAInfo") as GameObject);
			QAInfoPage.transform.localScale = Vector3.one * 0.01f;
			TweenScale.Begin(QAInfoPage, 0.2f, Vector3.one);
			QAInfoPage.GetComponent<PageQAInfo>().ShowInfo(5066620, false);
			QAInfoPage.transform.localPosition = Vector3.back * 615f;
		}
	}
	#endregion

	#region ------ 天赋升级功能 ------
	
	/// <summary>
	/// Depends on OnMasteriesBallClicked and ShowMasteriesLvInfo having set nowMasteriesBallID and
	/// nextSkillLv, since their sum keys the level being bought. Points are checked before silver,
	/// and the request goes out only if both suffice.
	/// </summary>
	public void UpgradeMasteriesBall(){
		if( !GameApp.Instance.SelfData.IsClickBtn ){
			GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD();
		
			if(nowPoints < masteriesTable.Data[nowMasteriesBallID+nextSkillLv].PointCost){
				// Points shortfall: a tip is placed on the Default layer, with every child moved
				// to it too, and its text ID is offset by m_iCamp so each category gets its own
				// message.
				GameObject InfoMessage = NGUITools.AddChild(widgetCollector.gameObject, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject);
				InfoMessage.layer = LayerMask.NameToLayer("Default");
				foreach(Transform aTransform in InfoMessage.GetComponentsInChildren<Transform>(true))
					aTransform.gameObject.layer = InfoMessage.layer;
				
				InfoMessage.GetComponent<AllTip>().ShowTip(CommonData.Instance.TranslatedString(5066646+m_iCamp));
				return;
			}
			// Silver shortfall: a message box offers to open the top bar's money purchase, which
			// refreshes the top bar when it completes.
			if(Game.PlayerData.Instance.SilverCoin < masteriesTable.Data[nowMasteriesBallID+nextSkillLv].SilverCost){
				UIMessageBox.Show(PagePanel,  CommonData.Instance.TranslatedString(5000031), CommonData.Instance.TranslatedString(5066643),
				                  CommonData.Instance.TranslatedString(5000608), 
				                    ()=> {
									Main.Instance.topFrame.BuyMoneyMessage(()=>{
											Main.Instance.topFrame.Refresh();
									});
				}, CommonData.Instance.TranslatedString(5000661), 
				()=>{});
				return;
			}
			MessageHandler.Instance.MasteriesLevelUp(m_iCamp+1, nowMasteriesBallID, UpgradeMasteriesBall_callback);
		}
	}
	
	/// <summary>
	/// On success the skills are reparsed and the tab rebuilt before the open dialog is refreshed.
	/// For ball 20030500 now at level 2, the dialog is shown for row 20030503.
	/// </summary>
	private void UpgradeMasteriesBall_callback(bool result){
		if(result){
			Game.PlayerData.Instance.parseMasteriesToSkill();
			refreshContent();
			// The dialog is found with GetComponentInChildren under content, so the first such
			// dialog found is the one updated.
			ShowMasteriesLvInfo(nowMasteriesBallID + Game.PlayerData.Instance.getMasteriesLevel(nowMasteriesBallID)+1, 
			                    content.GetComponentInChildren<MasteriesBallMessage>());
			GameAudioManager.PlaySound("Sound/UI/UI_equip_refine");

			LevelUp_sfx = NGUITools.AddChild( content.GetComponentInChildren<MasteriesBallMessage>().gameObject, Resources.Load("UILocal/SFX/Masteries_LvUp") as GameObject ); 
			// The level-up effect is attached to the dialog and removed one second later by name,
			// so the string must match SfxAnimationFinish.
			Invoke("SfxAnimationFinish",1.0f);

		}else{
			Debug.Log("Upgrade false... ");
		}
	}

	#endregion

	#region ------ 技能重置功能 ------
	
	/// <summary>
	/// Asks for confirmation with the gold price from the game settings. Gold is checked only after
	/// OK; a shortfall offers the coin store, otherwise the reset request is sent for this
	/// category.
	/// </summary>
	private void ResetMasteries(){
		if( !GameApp.Instance.SelfData.IsClickBtn ){
			GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD();
			
			UIMessageBoxInfo messageInfo =  new UIMessageBoxInfo();
			messageInfo.title = CommonData.Instance.TranslatedString(5066616);
			messageInfo.infomation = string.Format(MainUIGeneral.FormatString(5066624), CommonData.Instance.GameSettings.MasteriesReset);
			messageInfo.okString = CommonData.Instance.TranslatedString(5066617);
			messageInfo.cancelBtnstring = CommonData.Instance.TranslatedString(5066618);
			UIMessageBox.Show(messageInfo, widgetCollector.gameObject.GetComponent<UIPanel>(),  
			                  //ok button
			                  new System.Action(()=>{
				if(Game.PlayerData.Instance.GoldCoin<CommonData.Instance.GameSettings.MasteriesReset){
					
					UIMessageBox.Show(widgetCollector.gameObject.GetComponent<UIPanel>(),  
					                  CommonData.Instance.TranslatedString(5000031), CommonData.Instance.TranslatedString(5001111),
					                  CommonData.Instance.TranslatedString(8000001), 
					                  ()=> {
						manager.PushPage("StoreCoinSelectPage");
					}, CommonData.Instance.TranslatedString(5000661), 
					()=>{} 
					                  );
					return;
				}
				//发送找回重置技能点的消息
				MessageHandler.Instance.MasteriesReset(m_iCamp+1, ResetMasteries_callback);
			}), 
			                  //cancel button
			                  null);
			
		}
	}
	
	#region --------- 技能重置接口 ---------
	
	/// <summary>
	/// Success reparses skills and reloads the tab before confirming; either outcome shows a
	/// single-button message box.
	/// </summary>
	private void ResetMasteries_callback(bool result){
		//點擊後的反應
		if(result){
			Game.PlayerData.Instance.parseMasteriesToSkill();
			refreshContent();
			UIMessageBoxInfo messageInfo =  new UIMessageBoxInfo();
			messageInfo.title = CommonData.Instance.TranslatedString(5066616);
			messageInfo.infomation = CommonData.Instance.TranslatedString(5066625) 
				+ "\n" + CommonData.Instance.TranslatedString(5066627);
			messageInfo.okString = CommonData.Instance.TranslatedString(5066617);
			UIMessageBox.Show(messageInfo, widgetCollector.gameObject.GetComponent<UIPanel>(),  
			                  //ok button
			                  new System.Action[] { null });
			
		}else{
			UIMessageBoxInfo messageInfo =  new UIMessageBoxInfo();
			messageInfo.title = CommonData.Instance.TranslatedString(5066616);
			messageInfo.infomation = CommonData.Instance.TranslatedString(5066626);
			messageInfo.okString = CommonData.Instance.TranslatedString(5066617);
			UIMessageBox.Show(messageInfo, widgetCollector.gameObject.GetComponent<UIPanel>(),  
			                  //ok button
			                  new System.Action[] { null });
		}
		
	}
	
	#endregion

	#endregion

	#region ------ 技能功能 ------

	/// <summary>
	/// Dividing by 100 and multiplying back strips the level digits, so 20030503 becomes ball
	/// 20030500.
	/// </summary>
	public void OnMasteriesBallClicked(int itemID){
		nowMasteriesBallID = (itemID/100)*100;
		
		MasteriesBallMessage ballMessageDialog = NGUITools.AddChild(content, 
		                                              Resources.Load("UILocal/Prefabs/MasteriesABallMessage") as GameObject)
			.GetComponent<MasteriesBallMessage>();

		ballMessageDialog.gameObject.transform.localScale = Vector3.one * 0.01f;
		TweenScale.Begin(ballMessageDialog.gameObject, 0.2f, Vector3.one);

		ballMessageDialog.init();

		// Upgrade is wired with Add, on a freshly created dialog, so it has just this one handler
		// from here.
		EventDelegate.Add(ballMessageDialog.UpgradeBtn.onClick, UpgradeMasteriesBall);
		
		// The next row is ball + current level + 1; at level 0 that is the level-1 row, e.g.
		// 20030501.
		int nextItemID = nowMasteriesBallID + Game.PlayerData.Instance.masteries[nowMasteriesBallID]+1;
		
		ShowMasteriesLvInfo(nextItemID, ballMessageDialog);
	}

	/// <summary>
	/// Fills the dialog in one of two ways. If the next row exists, it shows current and next
	/// effects, conditions, costs and an enabled or disabled upgrade button. If only the current
	/// row exists, the ball is maxed, so the next effect is grayed and the condition, button and
	/// arrow are hidden.
	/// </summary>
	public void ShowMasteriesLvInfo(int nextItemID, MasteriesBallMessage ballMessage){

		if(masteriesTable.Data.ContainsKey(nextItemID)) {
			// The last two digits are the level; nextSkillLv is only updated in this branch, which
			// is the only one that leaves the upgrade button visible.
			nextSkillLv = nextItemID%100;
			// At level 0 there is no current row to describe, so a fixed text is used for the
			// current effect.
			if(Game.PlayerData.Instance.masteries[nowMasteriesBallID]==0){
				ballMessage.AbilityInfoLabel.text = CommonData.Instance.TranslatedString(5066640);
				Game.SkillLvInfo nextLvInfo  = CommonData.Instance.SkillLvTable.GetLvInfo(masteriesTable.Data[nextItemID].Skill_01, masteriesTable.Data[nextItemID].Skill_LV);
				ballMessage.AbilityNextInfoLabel.text = CommonData.Instance.TranslatedString(nextLvInfo.m_TipID1);
			}else{
				Game.SkillLvInfo nowLvInfo  = CommonData.Instance.SkillLvTable.GetLvInfo(masteriesTable.Data[nextItemID - 1].Skill_01, masteriesTable.Data[nextItemID - 1].Skill_LV);
				ballMessage.AbilityInfoLabel.text = CommonData.Instance.TranslatedString(nowLvInfo.m_TipID1);
				Game.SkillLvInfo nextLvInfo  = CommonData.Instance.SkillLvTable.GetLvInfo(masteriesTable.Data[nextItemID].Skill_01, masteriesTable.Data[nextItemID].Skill_LV);
				ballMessage.AbilityNextInfoLabel.text = CommonData.Instance.TranslatedString(nextLvInfo.m_TipID1);
			}

			ballMessage.ConditionLabel.text = parseAbilityCondition(nextItemID);
			ballMessage.UpgradeLabel.text =  CommonData.Instance.TranslatedString(5066611);
			ballMessage.UpgradeCostLabel.text = masteriesTable.Data[nextItemID].SilverCost.ToString();
			// The button is enabled in green only when the next row's prerequisites are met, and
			// disabled in gray otherwise; points and silver are not checked until
			// UpgradeMasteriesBall.
			if(checkBallSets(nextItemID)){
				ballMessage.UpgradeBtn.isEnabled = true;
				SetupBtnColor(ballMessage.UpgradeBtn, "green");
			}else{
				ballMessage.UpgradeBtn.isEnabled = false;
				SetupBtnColor(ballMessage.UpgradeBtn, "gray");
			}
			ballMessage.PointCostLabel.text = masteriesTable.Data[nextItemID].PointCost.ToString();

		}else if(masteriesTable.Data.ContainsKey(nextItemID - 1)){

			Game.SkillLvInfo nowLvInfo  = CommonData.Instance.SkillLvTable.GetLvInfo(masteriesTable.Data[nextItemID - 1].Skill_01, masteriesTable.Data[nextItemID - 1].Skill_LV);
			ballMessage.AbilityInfoLabel.text = CommonData.Instance.TranslatedString(nowLvInfo.m_TipID1);
			ballMessage.AbilityNextInfoLabel.text = CommonData.Instance.TranslatedString(5066642);
			ballMessage.AbilityNextInfoLabel.color = Color.gray;
			ballMessage.nextEffectBG.color = Color.gray;
			ballMessage.ConditionLabel.gameObject.SetActive(false);
			//消失不显示
			ballMessage.UpgradeBtn.gameObject.SetActive(false);
			ballMessage.Arrow.gameObject.SetActive(false);

		}
		
		// The title shows the current level, but a level-0 ball has no row of its own, so its name
		// is taken from level 1. For next 20030501, the level shown is 0 and the name comes from
		// 20030501.
		int nowItemID = nextItemID - 1;
		int nowItemLv = nowItemID%100; //0级时名称取第1级的数据
		if(nowItemLv==0) {
			nowItemID += 1;
		}
		//title : [Level] [Skill Name]
		ballMessage.TitleLabel.text = string.Format(MainUIGeneral.FormatString(5066612), nowItemLv) + " " + CommonData.Instance.TranslatedString(masteriesTable.Data[nowItemID].Name);
		// Shows the point balance cached by showIntergralValue, so it reflects the tab as last
		// loaded.
		ballMessage.nowPointLabel.text = nowPoints.ToString();
		
		// Uses the same per-tab sprites as showIntergralValue for both the cost and balance icons.
		switch(m_iCamp){
		case 0:
			ballMessage.intergralIcon_cost.spriteName = "kf_o_078_1";
			ballMessage.intergralIcon_total.spriteName = "kf_o_078_1";
			break;
		case 1:
			ballMessage.intergralIcon_cost.spriteName = "kf_o_076_1";
			ballMessage.intergralIcon_total.spriteName = "kf_o_076_1";
			break;
		case 2:
			ballMessage.intergralIcon_cost.spriteName = "kf_o_077_1";
			ballMessage.intergralIcon_total.spriteName = "kf_o_077_1";
			break;
		case 3:
			ballMessage.intergralIcon_cost.spriteName = "kf_o_079_1";
			ballMessage.intergralIcon_total.spriteName = "kf_o_079_1";
			break;
		}
		
	}

	#endregion
	
	#region ------ 基本功能 ------
	//Check Ball 
	private bool checkBallSets(int ID){
		// An unknown row is never satisfiable.
		if (!masteriesTable.Data.ContainsKey(ID)){
			return false;
		}
		
		List<int> checkSets = new List<int>();
		
		// No first prerequisite means no requirement at all, and Set_02 and Set_03 are then
		// ignored.
		if(masteriesTable.Data[ID].Set_01 > 0)
			checkSets.Add(masteriesTable.Data[ID].Set_01);
		else
			return true;
		
		if(masteriesTable.Data[ID].Set_02 > 0)
			checkSets.Add(masteriesTable.Data[ID].Set_02);
		
		if(masteriesTable.Data[ID].Set_03 > 0)
			checkSets.Add(masteriesTable.Data[ID].Set_03);
		
		// Each prerequisite encodes a ball and level: 20010203 means ball 20010200 at level 3 or
		// more. SetType 0 passes if any one is met, SetType 1 only if all are, and any other
		// SetType passes.
		if(masteriesTable.Data[ID].SetType == 0){ // want >= check
			for(int i=0 ; i<checkSets.Count; i++){
				int reqLv = checkSets[i]%100;
				int reqBallID = (checkSets[i]/100)*100;
				
				if(Game.PlayerData.Instance.masteries[reqBallID] >=  reqLv){
					return true;
				}
			}
			return false;
			
		}else if(masteriesTable.Data[ID].SetType == 1){ //all condition be reached
			for(int i=0 ; i<checkSets.Count; i++){
				int reqLv = checkSets[i]%100;
				int reqBallID = (checkSets[i]/100)*100;
				
				if(Game.PlayerData.Instance.masteries[reqBallID] < reqLv){
					return false;
				}
				
			}
		}
		
		return true;
	}

	/// <summary>
	/// Builds the multi-line requirement text for a row: a heading chosen by SetType, then one line
	/// per prerequisite with the required ball's name and level.
	/// </summary>
	private string parseAbilityCondition(int itemID){
		int nextLv = itemID%100;
		
		// Compared against nowMasteriesBallID, so this must be the ball that itemID belongs to. If
		// the player's level is already at or past the target, no condition text is needed.
		if(Game.PlayerData.Instance.masteries[nowMasteriesBallID]>=nextLv){
			return string.Empty;
		}
		
		string conditionInfo = string.Empty;
		string conditionSymbol = string.Empty;
		string info1 = string.Empty;
		string info2 = string.Empty;
		string info3 = string.Empty;
		
		if(masteriesTable.Data[itemID].Set_01 > 0){
			int reqItem = masteriesTable.Data[itemID].Set_01;
			// The name is looked up from the exact prerequisite row, so that row must exist in the
			// table.
			info1 = "\n" + string.Format(MainUIGeneral.FormatString(5066631), CommonData.Instance.TranslatedString(masteriesTable.Data[reqItem].Name), 
			                             (reqItem%100).ToString() ) ;
		}else
			return string.Empty;
		
		
		if(masteriesTable.Data[itemID].Set_02 > 0){
			int reqItem = masteriesTable.Data[itemID].Set_02;
			info2 = "\n" + string.Format(MainUIGeneral.FormatString(5066631), CommonData.Instance.TranslatedString(masteriesTable.Data[reqItem].Name), 
			                             (reqItem%100).ToString() ) ;
		}
		
		if(masteriesTable.Data[itemID].Set_03 > 0){
			int reqItem = masteriesTable.Data[itemID].Set_03;
			info3 = "\n" + string.Format(MainUIGeneral.FormatString(5066631), CommonData.Instance.TranslatedString(masteriesTable.Data[reqItem].Name), 
			                             (reqItem%100).ToString() ) ;
		}
		
		//設定其中之一 或 設定全部
		if(masteriesTable.Data[itemID].SetType == 0){
			conditionSymbol = CommonData.Instance.TranslatedString(5066629);
			
		}else{
			conditionSymbol = CommonData.Instance.TranslatedString(5066630);
		}
		
		conditionInfo = conditionSymbol + info1 + info2 + info3;
		return conditionInfo;
	}

	#endregion


	#region ------ forSfx ------
	
	/// <summary>
	/// Invoked by name one second after a level-up; the null check covers the effect already being
	/// gone with its dialog.
	/// </summary>
	void SfxAnimationFinish() {
		if ( LevelUp_sfx != null ) {
			GameObject.Destroy(LevelUp_sfx);
		}
	}
	
	#endregion

	#region ------ _ui_b01_[general] TopTitle ------
	
	/// <summary>
	/// Guarded like the other handlers and delayed by 0.22 s, then it leaves for the main page
	/// through LeaveToMainPage.
	/// </summary>
	private void GotoMainPage() {
		if (!GameApp.Instance.SelfData.IsClickBtn) {
			GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD();
			
			CleanUp();
			Invoke("LeaveToMainPage", 0.22f);
		}
	}
	
	/// <summary>
	/// Advances the course step, then drops the page stack to its bottom entry and pushes the main
	/// page.
	/// </summary>
	private void LeaveToMainPage() {
		CourseManager.Instance.NextStepForSendMessage();
		manager.PopPagesTo(0);
		manager.PushPage("MainPage");
	}
	
	/// <summary>
	/// Goes to the same destination as GotoMainPage after 0.3 s, but through OnLeave, which does
	/// not advance the course step.
	/// </summary>
	private void BackBtnClick() {
		if (!GameApp.Instance.SelfData.IsClickBtn) {
			GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD();
			
			Invoke("OnLeave", 0.3f);
		}
	}
	
	private void OnLeave() {
		CleanUp();
		manager.PopPagesTo(0);
		manager.PushPage("MainPage");
	}
	
	#endregion
}
