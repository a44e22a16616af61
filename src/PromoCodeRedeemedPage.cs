/*
 * Runs the promo-code redemption page inside UIPageManager. Show builds a panel and a contents
 * object under the calling page's panel. SetupMain then loads a prefab whose WidgetsCollector
 * lists, in order, the OK button, the input box, the prompt label and the title. Pressing OK moves
 * the course on and either reports an empty code locally or sends the code to the server. Either
 * way the numeric result goes through HandleRedeemedResult, which picks the text for a message
 * box. Hide destroys the panel and drops every cached reference.
 */
using UnityEngine;
using WebService;
using System;
using Game;

public class PromoCodeRedeemedPage : UIPageManager.UIPage {
	
	public AnimationClip[] promoCodeRedeemedPageContentsAni;
	
	#region 成員
	private GameObject panel;
	private GameObject contents;
	private WidgetsCollector _widgetCollector;
	private UIInput InputText;
	private UIButton OKButton;
	private UIPageManager manager;
	#endregion
	
	#region 屬性
	public override string Name {
		get { return "PromoCodeRedeemedPage"; }
	}
	#endregion
	
	#region 事件處理
	public override void Show(UIPageManager.UIPage p) {
		SetupUIWidgets(p.PagePanel.gameObject);
	}
	
	/// <summary>
	/// The panel is destroyed right away and then set to null, so PagePanel must not be read after
	/// Hide.
	/// </summary>
	public override void Hide() {
		DestroyImmediate(panel);
		CleanUp();
	}
	
	public override UIPanel PagePanel {
		get { return panel.GetComponent<UIPanel>(); }
	}
	#endregion
	
	#region 傳遞物件
	public override void Initialize(UIPageManager manager) {
		this.manager = manager;
	}
	#endregion
	
	#region 按鈕事件
	public void OnBtnClicked(GameObject src) {
		
		CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
		
		// An empty input never reaches the server. It is reported as result code 1, which goes
		// through the same enum mapping as a server reply.
		if(string.IsNullOrEmpty(InputText.text)){
			HandleRedeemedResult(1);
		}
		else{
			// The loading box is keyed by the request path, and the callback removes it with the
			// same key. The two strings have to match.
			Main.Instance.ShowUILoadingBox("promo/redeemReward");
			var service = new {
				server_id = Game.GameApp.Instance.SelfData.ServerID,
				account_id = Game.GameApp.Instance.SelfData.AccountID,
				promotecode = InputText.text
			};
			CWebService.Request("promo/redeemReward", System.Guid.NewGuid().ToString(), service, arg => {
				Main.Instance.RemoveUILoadingBox("promo/redeemReward");
				// If the reply has no "message" field, 5 is used, and that value passes through
				// the same mapping as any other code.
				int result = arg.jsonValue.Get<int>("message", 5);
				HandleRedeemedResult(result);
			},CWebService.Option.Portal);
		}
	}
	
	public void OnBackClicked () {
		GameAudioManager.PlaySound(MainUIGeneral.SoundCancel);
		OnLeaveCompleted2();
	}
	
	public void OnLeaveCompleted2 () {
		manager.PopPage();
	}
	#endregion
	
	#region 屬性
	private WidgetsCollector widgetCollector {
		get { 
			return this._widgetCollector; 
		}
		// Assigning a collector also caches the OK button from index 0 and the input from index 1.
		// Assigning null leaves those cached, which is why CleanPart clears them separately.
		set { 
			this._widgetCollector = value;
			if(this._widgetCollector != null){
				OKButton = (this._widgetCollector.collects[0] as GameObject).GetComponent<UIButton>();
				InputText = (this._widgetCollector.collects[1] as GameObject).GetComponent<UIInput>();
			}
		}
	}
	
	//依collectToLuaSript的順序
	private GameObject InputWidget {//InputBox
		get { return widgetCollector.collects[1] as GameObject; }
	}
	
	private UILabel PleaseInputID {
		get { return (widgetCollector.collects[2] as GameObject).GetComponent<UILabel>(); }
	}
	
	private UILabel Title {
		get { return (widgetCollector.collects[3] as GameObject).GetComponent<UILabel>(); }
	}
	#endregion
	
#region 配置UI 
	/// <summary>
	/// The contents guard turns repeated Show calls into no-ops until CleanPart runs. An existing
	/// panel is reused, and only the contents are rebuilt.
	/// </summary>
	private void SetupUIWidgets(GameObject parent) {
		if (contents != null) 
			return;
		
		if (panel == null) {
			panel = NGUITools.AddChild(parent);
			panel.name = "PromoCodeRedeemedPagePanel";
			panel.AddComponent<UIPanel>();
		}
		
		contents = NGUITools.AddChild(panel);
		contents.name = "PromoCodeRedeemedPageContents";
		contents.transform.localPosition = new Vector3(0f, 0f, 0f);
		
		SetupAniTop();
		SetupMain();
		SetupAnimations();
	}
	
	/// <summary>
	/// The callback is a method name called through Invoke after a fixed 0.25 seconds, whatever the
	/// length of the clip. This needs the Animation component added in SetupAnimations.
	/// </summary>
	private void PlayAnimation (string clipName, string callback) {
		contents.animation.Play(clipName);
		if (callback != null)
			Invoke(callback, 0.25f);
	}
	
	private void SetupAniTop() {
		UIGeneralTopTitle topTitle = UIGeneralTopTitle.ShowTop(
		contents, CommonData.Instance.TranslatedString(5005001), 
			new UIGeneralTopTitle.btnCallBack(OnBackClicked),
			new UIGeneralTopTitle.btnCallBack(GotoMainPage), 
			null,
			null,
			null, 0, 0, true);
		topTitle.gameObject.name = "Ani_Top";
	}
	
	private void SetupMain() {
		
		// This assignment goes through the widgetCollector setter, which fills OKButton. The
		// SetupBtn call below depends on that order.
		widgetCollector = NGUITools.AddChild(contents,
			Resources.Load("UILocal/Prefabs/PromoCodeRedeemedPageContent") as GameObject).GetComponent<WidgetsCollector>();
		
		SetupBtn(OKButton.gameObject, 5005003, "ok");
		
		PleaseInputID.text = CommonData.Instance.TranslatedString(5005002);
		Title.text = CommonData.Instance.TranslatedString(5001206);
	}
	
	private void SetupBtn(GameObject button, int textID, string courseNumber) {
		button.transform.FindChild("Label").GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(textID);
		
		MainUIGeneral.AddCourseButton(button, "promoCoderedeemedpage", courseNumber);
		MainUIGeneral.AddUIButtonMessage(button, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
		MainUIGeneral.AddDoubleClickPreventer(button);
	}
	
	void SetupAnimations() {
		if (contents.animation == null) {
			contents.AddComponent<Animation>();
			// contentsAni needs at least two clips: index 0 becomes "enter" and index 1 becomes
			// "leave".
			contents.animation.AddClip(promoCodeRedeemedPageContentsAni[0], "enter");
			contents.animation.AddClip(promoCodeRedeemedPageContentsAni[1], "leave");
		}
	}
	#endregion
	
	#region 消息回應Callback
	/// <summary>
	/// Returns without doing anything once the contents are gone, so a late reply can't open a
	/// message box on a page that has been torn down.
	/// </summary>
	private void RedeemedResult(WebMsg msg) {
		if (contents == null) {
			return;
		}
    
		PromoCodeRedeemMsg m = msg as PromoCodeRedeemMsg;
		
		HandleRedeemedResult(m.m_iResult);
	}
	#endregion
	
	#region 按鈕功效
	/// <summary>
	/// Casts the raw code to PromoCodeRedeemKind and picks a text ID. Exhausted and CodeAlreadyUse
	/// share one text. Any value with no case, including codes the enum doesn't define, falls back
	/// to 5005005, the same as the starting value.
	/// </summary>
	void HandleRedeemedResult(int Result){
		PromoCodeRedeemKind iResult = (PromoCodeRedeemKind)Result;
		int iTextID = 5005005;
		switch (iResult) {
		case PromoCodeRedeemKind.OK:
		{
			iTextID = 5005004;
			break;
		}
		case PromoCodeRedeemKind.Expired:
		{
			iTextID = 5005006;
			break;
		}
		case PromoCodeRedeemKind.Exhausted:
		case PromoCodeRedeemKind.CodeAlreadyUse:
		{
			iTextID = 5005007;	
			break;
		}
		case PromoCodeRedeemKind.Redeemed:
		{
			iTextID = 5005009;	
			break;
		}
		default:
		{
			iTextID = 5005005;	
			break;
		}
		}	
		// The message box is attached to PagePanel, so the panel must still exist when a reply
		// arrives.
		UIMessageBox.Show(PagePanel,5000031, iTextID, 5005008, null);	
	}
	
	private void FakeHiding () {
		Destroy(contents);
		
		CleanPart();
	}
	
	/// <summary>
	/// Moves the course on, drops the page stack down to index 0, then pushes MainPage, so MainPage
	/// ends up on top of the first page.
	/// </summary>
	private void GotoMainPage() {
		CourseManager.Instance.NextStepForSendMessage();
		manager.PopPagesTo(0);
		manager.PushPage("MainPage");
	}
	#endregion
	
	#region 清理視窗

	/// <summary>
	/// CleanPart keeps the panel so that SetupUIWidgets can rebuild the contents inside it. CleanUp
	/// also drops the panel.
	/// </summary>
	private void CleanPart() {
		contents = null;
		widgetCollector = null;
		InputText = null;
		OKButton = null;
	}
	
	private void CleanUp() {
		CleanPart();
		panel = null;
	}
	#endregion
	
	void OnDestroy() {
    	promoCodeRedeemedPageContentsAni = null;
    	panel = null;
    	contents = null;
    	widgetCollector = null;
    	InputText = null;
    	OKButton = null;
    	manager = null;
	}
}
