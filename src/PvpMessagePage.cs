/*
 * Runs a text page with four tab buttons that show guide, FAQ and about text. Show takes the
 * title, first text and pivot from the calling page when it implements Caller. It then builds the
 * panel, loads the PvpMessage prefab and shows that text. Each tab loads its text from
 * OptionInfoTable, disables its own button and re-lays out the label and its collider. Back slides
 * the top title up and pops the page 0.25 seconds later.
 */
using UnityEngine;
using System;
using Game;

public class PvpMessagePage : UIPageManager.UIPage {
	
	public AnimationClip[] contentsAni;
	
	#region 成員
	private UIWidget.Pivot pivot;
	private GameObject panel;
	private GameObject contents;
	private WidgetsCollector widgetCollector;
	private UIGeneralTopTitle topTitle;
	private UIPageManager manager;
	private string title = string.Empty;
	private string announcement = string.Empty;
	#endregion
	
	#region 屬性
	public override string Name {
		get { return "PvpMessagePage"; }
	}
	#endregion
	
	/// <summary>
	/// Implemented by the page that opens this one to supply the title, the starting text and the
	/// pivot. Without it, title and announcement stay empty strings.
	/// </summary>
	public interface Caller {
		string Title {
			get;
		}
		
		string Contents {
			get;	
		}
		
		UIWidget.Pivot Pivot {
			get;	
		}
	}
	
	#region 事件處理
	public override void Show(UIPageManager.UIPage p) {

		if (p is Caller) {
			title = (p as Caller).Title;
			announcement = (p as Caller).Contents;
			pivot = (p as Caller).Pivot;
		}
		
		SetupUIWidgets(p.PagePanel.gameObject);
	}
	
	public override void Hide() {
		DestroyImmediate(panel);
		CleanUp();
	}
	
	public override UIPanel PagePanel {
		get { return panel.GetComponent<UIPanel>(); }
	}
	#endregion
	public override void Initialize(UIPageManager manager) {
		this.manager = manager;
    }
	#region 按鈕事件
	
	/// <summary>
	/// Tabs are identified by GameObject name. The selected tab's button is disabled and the other
	/// three are enabled, and the scroll bar is reset to 0 before the new text is laid out.
	/// </summary>
	void OnBtnClicked(GameObject src) {
		
		if (src.name == "Btn_01") {
			ScrollBar.scrollValue = 0f;
			Btn1.GetComponent<UIImageButton>().isEnabled=false;
			Btn2.GetComponent<UIImageButton>().isEnabled=true;
			Btn3.GetComponent<UIImageButton>().isEnabled=true;
			Btn4.GetComponent<UIImageButton>().isEnabled=true;
			CommonData.Instance.OptionInfoTable.Data.TryGetValue("GuideBook",out announcement);
			// The stored text marks line breaks with "<br>", which this turns into newlines for
			// the label.
			announcement = announcement.Replace("<br>","\n");
			pivot = UIWidget.Pivot.TopLeft;
			SetupAnnouncements();
		}
		else if(src.name == "Btn_02"){
			ScrollBar.scrollValue = 0f;
			Btn1.GetComponent<UIImageButton>().isEnabled=true;
			Btn2.GetComponent<UIImageButton>().isEnabled=false;
			Btn3.GetComponent<UIImageButton>().isEnabled=true;
			Btn4.GetComponent<UIImageButton>().isEnabled=true;
			CommonData.Instance.OptionInfoTable.Data.TryGetValue("FAQ" , out announcement);
			announcement = announcement.Replace("<br>","\n");
			pivot = UIWidget.Pivot.TopLeft;
			SetupAnnouncements();
		}
		else if (src.name == "Btn_03") {
			ScrollBar.scrollValue = 0f;
			Btn1.GetComponent<UIImageButton>().isEnabled=true;
			Btn2.GetComponent<UIImageButton>().isEnabled=true;
			Btn3.GetComponent<UIImageButton>().isEnabled=false;
			Btn4.GetComponent<UIImageButton>().isEnabled=true;
			CommonData.Instance.OptionInfoTable.Data.TryGetValue("About", out announcement);
			// Non-empty About text goes through FormatString. Then {0} becomes the platform plus "
			// Ver. " plus the version, and {1} becomes the language.
			announcement = string.IsNullOrEmpty(announcement) ? string.Empty : MainUIGeneral.FormatString(announcement);
			announcement = string.Format(announcement, GameApp.Instance.Platform + " Ver. " + ServerInterface.Version(), ServerInterface.GetLanguage());
			pivot = UIWidget.Pivot.Top;
			SetupAnnouncements();			
		}
		else if (src.name == "Btn_04") {
			ScrollBar.scrollValue = 0f;
			Btn1.GetComponent<UIImageButton>().isEnabled=true;
			Btn2.GetComponent<UIImageButton>().isEnabled=true;
			Btn3.GetComponent<UIImageButton>().isEnabled=true;
			Btn4.GetComponent<UIImageButton>().isEnabled=false;
			// Reads the same FAQ key as Btn_02; the two tabs differ only in which button is
			// disabled.
			CommonData.Instance.OptionInfoTable.Data.TryGetValue("FAQ", out announcement);
			announcement = announcement.Replace("<br>","\n");
			pivot = UIWidget.Pivot.TopLeft;
			SetupAnnouncements();
		}
	}
	
	public void OnBackClicked (bool left) {
		GameAudioManager.PlaySound(MainUIGeneral.SoundCancel);
		// Moves the top title up 80 units over 0.2 seconds, while the page pop is scheduled for
		// 0.25 seconds, just after the tween ends.
		TweenPosition.Begin(topTitle.gameObject, 0.2f, new Vector3(topTitle.gameObject.transform.localPosition.x, topTitle.gameObject.transform.localPosition.y + 80f, topTitle.gameObject.transform.localPosition.z));
		PlayAnimation("leave", "OnLeaveCompleted");
	}
	
	public void OnLeaveCompleted () {
		manager.PopPage();
	}
	#endregion
	
	#region 屬性
	
	/// <summary>
	/// Collector order: 0 Btn1, 1 Btn2, 2 the text label, 3 the scroll bar, 4 Btn3, 5 Btn4. A
	/// prefab with a different order breaks these accessors.
	/// </summary>
	private GameObject Btn1 {
		get { return widgetCollector.collects[0] as GameObject; }
	}
	
	private GameObject Btn2 {
		get { return widgetCollector.collects[1] as GameObject; }
	}
	
	private UIScrollBar ScrollBar {
		get { return (widgetCollector.collects[3] as GameObject).GetComponent<UIScrollBar>(); }
	}
	
	private UILabel Announcements {
		get { return (widgetCollector.collects[2] as GameObject).GetComponent<UILabel>(); }
	}
	
	private GameObject Btn3 {
		get { return widgetCollector.collects[4] as GameObject; }
	}
	
	private GameObject Btn4 {
		get { return widgetCollector.collects[5] as GameObject; }
	}
	
	#endregion
	
	#region 配置UI 
	/// <summary>
	/// The contents guard makes a repeated Show do nothing until CleanPart runs. The panel is
	/// reused when it already exists.
	/// </summary>
	private void SetupUIWidgets(GameObject parent) {
		if (contents != null) 
			return;
		
		if (panel == null) {
			panel = NGUITools.AddChild(parent);
			panel.name = "PvpMessagePagePanel";
			panel.AddComponent<UIPanel>();
		}
		
		contents = NGUITools.AddChild(panel);
		contents.name = "PvpMessageContents";
		contents.transform.localPosition = Vector3.zero;
		
		
		SetupAniTop();
		SetupMain();
		SetupAnnouncements();
		// With a null callback this call does nothing, since this page's PlayAnimation plays no
		// clip.
		PlayAnimation("enter", null);
	}
	
	/// <summary>
	/// Plays no animation. It only calls the named method through Invoke after 0.25 seconds.
	/// </summary>
	private void PlayAnimation (string clipName, string callback) {
		if (callback != null)
			Invoke(callback, 0.25f);
	}
	void SetupAniTop() {
		
		topTitle = UIGeneralTopTitle.ShowTopTitle(contents, title, null, null, 
			CommonData.Instance.TranslatedString(5000011), new UIGeneralTopTitle.BtnCallBack(OnBackClicked), title, true);
		topTitle.gameObject.name = "Ani_Top";
	}
	
	void SetupMain() {
		
		widgetCollector = NGUITools.AddChild(contents,
			Resources.Load("UILocal/Prefabs/PvpMessage") as GameObject).GetComponent<WidgetsCollector>();
		
		SetupBtn(Btn1, 5000247, "Btn1");
		SetupBtn(Btn2, 5000248, "Btn2");
		SetupBtn(Btn3, 5000249, "Btn3");
		SetupBtn(Btn4, 5000250, "Btn4");
		
		// Btn1 starts disabled, which marks it as the selected tab before any tab has been
		// clicked.
		Btn1.GetComponent<UIImageButton>().isEnabled = false;
	}
	/*****************Announcements**********************/
	void SetupAnnouncements() {
		//公告
		Announcements.pivot = pivot;
		
		// Bounds are measured after the text is set, so the collider follows the new text height.
		// The collider width stays at 22 and its x centre at 10.2. Converting from Vector2 sets
		// the collider's z size and z centre to 0.
		Announcements.text = announcement;
		Bounds AnnouncementsSize = NGUIMath.CalculateRelativeWidgetBounds(Announcements.transform);
		//調整公告碰撞器大小
		BoxCollider AnnouncementsBoxCollider = Announcements.collider as BoxCollider;
		
		Vector2 v220 = AnnouncementsSize.size;
		v220.x=22f;
		Vector2 v210 = AnnouncementsSize.center;
		v210.x=10.2f;
		
		AnnouncementsBoxCollider.size = v220;
		AnnouncementsBoxCollider.center = v210;

	}
	/*****************************************************/
	void SetupBtn(GameObject button, string text, string courseNumber) {
		button.transform.FindChild("Label").GetComponent<UILabel>().text = text;
			
		MainUIGeneral.AddCourseButton(button, "systempage", courseNumber);
		MainUIGeneral.AddUIButtonMessage(button, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
	}
	
	/// <summary>
	/// Translates the ID and passes it to the string overload. Every button is wired to
	/// OnBtnClicked, which tells them apart by name.
	/// </summary>
	void SetupBtn(GameObject button, int textID, string courseNumber) {
		SetupBtn(button, CommonData.Instance.TranslatedString(textID), courseNumber);
	}
	
	void SetupAnimations() {
		if (contents.animation == null) {
			contents.AddComponent<Animation>();
			contents.animation.AddClip(contentsAni[0], "enter");
			contents.animation.AddClip(contentsAni[1], "leave");
		}
	}
	#endregion
	
	private void FakeHiding () {
		Destroy(contents);
		
		CleanPart();
	}
	
	#region 清理視窗

	/// <summary>
	/// Keeps the panel so that SetupUIWidgets can rebuild the contents inside it. CleanUp also
	/// drops the panel.
	/// </summary>
	private void CleanPart() {
		contents = null;
		widgetCollector = null;
	}
	
	private void CleanUp() {
		CleanPart();
		panel = null;
	}
	#endregion
	
	void OnDestroy(){
		
		MRelease.ClearAllObjectPoint(this);
	}
}
