/*
 * Presents the guild reward list as a page pushed by UIPageManager. On its first Show it builds a
 * panel under the top page, loads the GuildRewardPanel prefab into it, scales it in, and routes
 * the panel's three slot button events to its own handlers. Apply and not-apply clicks send
 * ApplicationGift requests; the reply handlers update GuildData.hasApply and hasApplyId, then call
 * GuildRewardPanel.SetUp to reload the slots. m_LastSlot holds the slot whose click started the
 * current request, so the reply handlers can read it after the round trip.
 */
using UnityEngine;
using Game;

public class GuildRewardPage : UIPageManager.UIPage {
	public AnimationClip[] contentsAni;
	GameObject panel;
	GameObject fix;
	public GameObject contents;
	UIPageManager manager;
	TopFrame topframe;
	WidgetsCollector widgetCollector;
	GuildRewardSlot m_LastSlot;
	bool m_IsChangeReward = false;
	
	public override string Name {
		get {
			return "GuildRewardPage";
		}
	}
	public override UIPanel PagePanel {
		get {
			return panel.GetComponent<UIPanel>();
		}
	}
	public override void Show(UIPageManager.UIPage topPage){
		// Undoes HideUI: when ShowUI is false and a battle round page with content exists, its
		// content and this panel are made visible again and the flag is set back to true.
		if (BattleRoundPage.ShowUI == false)
		{
			GameObject battlePage = GameObject.Find("BattleRoundPage(Clone)");
			if (battlePage != null && battlePage.GetComponent<BattleRoundPage>().RoundPageContent != null)
			{
				Main.Instance.topFrame.PushTopObj();
				battlePage.GetComponent<BattleRoundPage>().RoundPageContent.SetActive(true);
				panel.SetActive(true);
				BattleRoundPage.ShowUI = true;
			}
		}
		
		Main.Instance.topFrame.namecamera.enabled = false;
		Main.Instance.isLongPress = false;
		// Hide destroys panel and sets it to null, so each Show after a Hide builds a new panel
		// under whatever page is then on top.
		if(!panel) {
			panel = NGUITools.AddChild(topPage.PagePanel.gameObject);
			panel.transform.localPosition = new Vector3(0, 0, -100f);
			
			panel.name = "GuildRewardPagePanel";
			panel.AddComponent<UIPanel>();
		}
		// If fix still exists from an earlier Show, it is only reactivated and the contents are
		// scaled back in; the prefab is not reloaded and the handlers are not rebound. After
		// LeavePage destroys fix, Unity's null check treats it as false, so the full build runs
		// again.
		if(fix){
			fix.SetActive(true);
			TweenScale.Begin(contents, 0.3f, Vector3.one);
			return;
		}
		// Turns off the model camera and the name camera's UICamera input while the page is up;
		// Hide turns both back on.
		topframe = GameObject.Find("TopFrame(Clone)").GetComponent<TopFrame>();
		topframe.modelCamera.enabled = false;
		topframe.namecamera.gameObject.GetComponent<UICamera>().enabled = false;
		fix = NGUITools.AddChild(panel);
		// BackBtn reads element 0 of the collector, so the prefab's collects list must put the
		// back button first.
		widgetCollector = NGUITools.AddChild(fix, Resources.Load("UILocal/Prefabs/GuildRewardPanel") as GameObject).GetComponent<WidgetsCollector>();
		widgetCollector.gameObject.transform.localPosition = new Vector3(0,40,0);
		contents = widgetCollector.gameObject; 
		// This replaces the position set just above; the contents start at scale zero and tween to
		// full size over 0.3 s.
		contents.transform.localPosition = new Vector3(0,15,-50);
		contents.transform.localScale = Vector3.zero;
		TweenScale.Begin(contents, 0.3f, Vector3.one);
		GuildRewardPanel _GuildRewardPanel = widgetCollector.gameObject.GetComponent<GuildRewardPanel>();
		// The handlers are bound before SetUp so slots created from the reply forward their clicks
		// to this page.
		_GuildRewardPanel.m_EventDetailButtonClick = OnSlotDetailButtonClick;
		_GuildRewardPanel.m_EventApplyButtonClick = OnSlotApplyButtonClick;
		_GuildRewardPanel.m_EventNotApplyButtonClick = OnSlotNotApplyButtonClick;
		_GuildRewardPanel.SetUp();
		SetupBtn(BackBtn,"GuildRewardBack");
	}
	/// <summary>
	/// Returns null until Show has loaded the prefab.
	/// </summary>
	GameObject BackBtn{
		get{ return widgetCollector?widgetCollector.collects[0] as GameObject:null;	}
	}
	private void SetupBtn(GameObject button, string courseNumber)
	{
		MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
		MainUIGeneral.AddCourseButton(button,"GuildRewardPage",courseNumber);
		MainUIGeneral.AddUIButtonMessage(button, base.gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddDoubleClickPreventer(button);
	}
	/// <summary>
	/// Relies on topframe, which is set only once Show has gone past the early return for an
	/// existing fix.
	/// </summary>
	public override void Hide(){
		topframe.modelCamera.enabled = true;
        topframe.namecamera.gameObject.GetComponent<UICamera>().enabled = true;
		GameObject.Destroy(panel);
		Main.Instance.topFrame.namecamera.enabled = true;
		panel = null;
		fix = null;
		contents = null;
	}
	
	public override void Initialize(UIPageManager manager){
		this.manager = manager;
	}

	/// <summary>
	/// Shrinks the contents over 0.3 s and calls LeavePage after 0.35 s, so the tween finishes
	/// before the page is popped.
	/// </summary>
	private void OnBtnClicked(GameObject src)
	{
		CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
		TweenScale.Begin(contents, 0.3f, Vector3.zero);
		this.Invoke("LeavePage", 0.35f);
	}
	
	void LeavePage()
	{
		GameObject.Destroy(fix);
		manager.PopPage();
	}
	
	private void OnSlotDetailButtonClick(GuildRewardSlot slot)
	{
		m_LastSlot = slot;
		UIMessageBoxInfo _info = new UIMessageBoxInfo();
		_info.title = CommonData.Instance.TranslatedString(5061043);
		UIMessageBox.ShowGuildRewardDistribution(this.gameObject, m_LastSlot.ItemID, m_LastSlot.ItemAmount, _info, this.PagePanel, 
			() => 
			{
				return;
			},
			() => 
			{
				return;
			}
			);
	}
	
	/// <summary>
	/// On confirm, this sends ApplicationGift for the clicked slot with the reply routed to
	/// OnApplicationGiftForCancel. m_IsChangeReward is false here, so the reply clears the
	/// application and reloads the list.
	/// </summary>
	private void OnSlotApplyButtonClick(GuildRewardSlot slot)
	{
		m_LastSlot = slot;
		UIMessageBox.Show(this.PagePanel,
			CommonData.Instance.TranslatedString(5061072),
			CommonData.Instance.TranslatedString(5061073),
			CommonData.Instance.TranslatedString(5000660),
			() => 
			{
				GameApp.Instance.MsgHandler.Listener.OnApplicationGift = OnApplicationGiftForCancel;
				GameApp.Instance.MsgHandler.ApplicationGift(m_LastSlot.ItemID);
				return;
			}, 
			CommonData.Instance.TranslatedString(5000661),
			() =>
			{
				return;
			}
		);
	}
	/// <summary>
	/// Sends the request for the gift that is already applied, hasApplyId, with m_IsChangeReward
	/// set; the reply handler then sends a second request for m_LastSlot.
	/// </summary>
	private void ChangeReward()
	{
		m_IsChangeReward = true;
		GameApp.Instance.MsgHandler.Listener.OnApplicationGift = OnApplicationGiftForCancel;
		GameApp.Instance.MsgHandler.ApplicationGift(GameApp.Instance.SelfData.GuildData.hasApplyId);
	}
	/// <summary>
	/// When an application already exists, the user is asked to confirm a switch through
	/// ChangeReward; otherwise a request for this slot goes out directly and OnApplicationGift
	/// records it.
	/// </summary>
	private void OnSlotNotApplyButtonClick(GuildRewardSlot slot)
	{
		m_LastSlot = slot;
		if (GameApp.Instance.SelfData.GuildData.hasApply == true)
		{
			UIMessageBox.Show(this.PagePanel,
			CommonData.Instance.TranslatedString(5000031),
			MainUIGeneral.FormatString(5061086),
			CommonData.Instance.TranslatedString(5000014),
			ChangeReward,
			CommonData.Instance.TranslatedString(5000023),
			null
			);
		}
		else
		{
			GameApp.Instance.MsgHandler.Listener.OnApplicationGift = OnApplicationGift;
			GameApp.Instance.MsgHandler.ApplicationGift(m_LastSlot.ItemID);
		}
	}
	
	
	/// <summary>
	/// Records the applied gift and reloads the list; m_LastSlot must still be the slot whose click
	/// sent the request.
	/// </summary>
	private void OnApplicationGift(WebMsg msg)
	{
		GameApp.Instance.SelfData.GuildData.hasApply = true;
		GameApp.Instance.SelfData.GuildData.hasApplyId = m_LastSlot.ItemID;
		GuildRewardPanel _GuildRewardPanel = widgetCollector.gameObject.GetComponent<GuildRewardPanel>();
		_GuildRewardPanel.SetUp();
	}
	
	/// <summary>
	/// Trace: the player has applied for gift A, clicks not-apply on B and confirms. ChangeReward
	/// sends A, and this reply clears hasApply, sees the flag, rebinds the listener and sends B.
	/// B's reply then sets hasApplyId to B and reloads.
	/// </summary>
	private void OnApplicationGiftForCancel(WebMsg msg)
	{
		GameApp.Instance.SelfData.GuildData.hasApply = false;
		GameApp.Instance.SelfData.GuildData.hasApplyId = 0;
		if (m_IsChangeReward == true)
		{
			GameApp.Instance.MsgHandler.Listener.OnApplicationGift = OnApplicationGift;
			GameApp.Instance.MsgHandler.ApplicationGift(m_LastSlot.ItemID);
			m_IsChangeReward = false;
		}
		else
		{
			GuildRewardPanel _GuildRewardPanel = widgetCollector.gameObject.GetComponent<GuildRewardPanel>();
			_GuildRewardPanel.SetUp();
		}
	}
	
	void Start() {
	
	}
	
	void Update() {
	
	}
	 void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
    /// <summary>
    /// Hides this panel and any battle round content, clearing ShowUI so the next Show restores
    /// both.
    /// </summary>
    private void HideUI()
	{
		panel.SetActive(false);
		GameObject battlePage = GameObject.Find("BattleRoundPage(Clone)");
		if (battlePage != null && battlePage.GetComponent<BattleRoundPage>().RoundPageContent != null)
		{
			BattleRoundPage.ShowUI = false;
			battlePage.GetComponent<BattleRoundPage>().RoundPageContent.SetActive(false);
		}
	}
	/// <summary>
	/// Closes an open GuildMessageContent, then takes the account ID from whichever of the three
	/// item types sits on the clicked button's parent; if there is none, uId stays empty.
	/// </summary>
	public void OnCardBtnClick(GameObject src){
		Debug.Log("OnCardBtnClick");
		Debug.Log("src name:" + src.name);
        GameObject gameObject = GameObject.Find("GuildMessageContent(Clone)");
        if (gameObject != null)
        {
            gameObject.GetComponent<GuildMessageContent>().CancelFun();
        }
		string uId = string.Empty;
		if(src.transform.parent.gameObject.GetComponent<GuildMainItem>() != null)
			uId = src.transform.parent.gameObject.GetComponent<GuildMainItem>().AccountID.ToString();
		else if(src.transform.parent.gameObject.GetComponent<GuildMemberItem>() != null)
			uId = src.transform.parent.gameObject.GetComponent<GuildMemberItem>().AccountID.ToString();
		else if(src.transform.parent.gameObject.GetComponent<GuildRewardDistributionItem>() != null)
			uId = src.transform.parent.gameObject.GetComponent<GuildRewardDistributionItem>().AccountID.ToString();
		UIPageManager.UIPage temp = Main.Instance.PageManager.PushPage("UICardInfoPage");
		temp.GetComponent<UICardInfoPage>().FriendCardInfo(uId,src.GetComponent<CardButton>().ButtonCard);
		// HideUI runs one frame after the card info page is pushed.
		CDaemon.CallAfterFrames(1, delegate() {
			HideUI();
		});
	}

	/// <summary>
	/// Like OnCardBtnClick, but shows the clicked card through DisplayCardInfoForEnemy with no
	/// account ID.
	/// </summary>
	public void OnSelfCardBtnClick(GameObject src){
		GameObject gameObject = GameObject.Find("GuildMessageContent(Clone)");
        if (gameObject != null)
        {
            gameObject.GetComponent<GuildMessageContent>().CancelFun();
        }
		UIPageManager.UIPage temp = Main.Instance.PageManager.PushPage("UICardInfoPage");
		temp.GetComponent<UICardInfoPage>().DisplayCardInfoForEnemy(src.GetComponent<CardButton>().ButtonCard,0);
		CDaemon.CallAfterFrames(1, delegate() {
			HideUI();
		});
	}
}
