/*
 * One page of a UIPageManager stack, built from a prefab when it is shown: a top title with a back
 * button, three buttons that open other pages, and a panel of fixed quantity labels. Show creates
 * a panel under the page panel supplied by the manager and fills a contents object, and the three
 * buttons and the quantity panel slide in with staggered tweens. Pressing a button slides
 * everything out and pushes the next page after destroying only the contents, so a later Show
 * rebuilds them into the kept panel. Back pops the page, and Hide destroys the panel and drops
 * every reference.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RankSurpassPage : UIPageManager.UIPage {
	public AnimationClip[] contentsAni;

	private GameObject panel;
	private GameObject contents;
	private WidgetsCollector widgetCollector;

	private UIGeneralTopTitle topTitle;

	private UIPageManager manager;

	public override string Name{ get { return "RankSurpassPage"; } }

	public override void Show(UIPageManager.UIPage p){ 
		SetupUIWidgets(p.PagePanel.gameObject);
	}

	public override void Hide(){
		// Removes the panel together with its contents; CleanUp then clears the references so the
		// next Show starts from a new panel.
		GameObject.DestroyImmediate(panel);
		CleanUp();
	}

	public override UIPanel PagePanel{ get{ return panel.GetComponent<UIPanel>(); } }

	public override void Initialize(UIPageManager manager)
	{
		this.manager = manager;
	}

	private void LeaveTween(){
		// Moves the title up 80 units, slides the buttons to x 820 and moves the quantity panel to
		// x -650, all over 0.2 s, reversing the entry tweens.
		TweenPosition.Begin(topTitle.gameObject, 0.2f, new Vector3(topTitle.gameObject.transform.localPosition.x, topTitle.gameObject.transform.localPosition.y+80, topTitle.gameObject.transform.localPosition.z));
		
		TweenPosition.Begin(Btn1, 0.2f, new Vector3(820, 66, -4));
		TweenPosition.Begin(Btn2, 0.2f, new Vector3(820, -33, -4));
		TweenPosition.Begin(Btn3, 0.2f, new Vector3(820, -132, -4));
		TweenPosition.Begin(SoulQuantity, 0.2f, new Vector3(-650, 0, 0));
	}

	public void OnBackClicked(bool left){
		LeaveTween();
		PlayAnimation("leave", "OnLeaveCompleted");
	}

	private void OnBtnClicked(GameObject src){
		// The buttons are told apart by the object names they carry from the prefab.
		if(src.name == "Btn_01"){
			LeaveTween();
			// The 0.2 s delay matches the leave tweens, so they finish before FakeHiding destroys
			// the contents.
			Invoke("Evolution", 0.2f);
		}
		else if(src.name == "Btn_02"){
			LeaveTween();
			Invoke("Demolition", 0.2f);
		}
		else if(src.name == "Btn_03"){
			LeaveTween();
			// Unlike the other two buttons, this one pushes the next page at once, before the
			// leave tweens run out.
			Synthesis();
		}
	}

	private void Evolution(){
		FakeHiding();
		manager.PushPage("SurpassPage");
	}

	private void Demolition(){
		FakeHiding();
		manager.PushPage("DemolitionPage");
	}

	private void Synthesis(){
		FakeHiding();
		manager.PushPage("CompositePage");
	}
	
	public void OnLeaveCompleted(){
		manager.PopPage();
	}

	private void SetupUIWidgets(GameObject parent)
	{
		// Contents already exist, so the page is still built and is not rebuilt.
		if(contents != null){
			return;
		}

		// The panel survives FakeHiding, so only the contents need rebuilding when the page is
		// shown again.
		if (panel == null) {
			panel = NGUITools.AddChild(parent);
			panel.name = "RankSurpassPagePanel";
			panel.AddComponent<UIPanel>();
		}
		
		contents = NGUITools.AddChild(panel);
		contents.name = "RankSurpassContents";
		contents.transform.localPosition = Vector3.zero;

		SetupAniTop();
		SetupMain();

		// Runs after SetupMain, because the tweens use the buttons found through widgetCollector.
		StartCoroutine(DelayTweenPos());

		PlayAnimation("enter", null);
	}

	private void PlayAnimation(string clipName, string callback){
		// Only the callback is scheduled, by method name through Invoke after 0.25 s; for "leave"
		// this reaches OnLeaveCompleted, which pops this page.
		if(callback != null){
			Invoke(callback, 0.25f);
		}
	}

	private void SetupAniTop()
	{
		topTitle = UIGeneralTopTitle.ShowTopTitle(contents, CommonData.Instance.TranslatedString(5020005), null, null, CommonData.Instance.TranslatedString(5000011), OnBackClicked, null, true);
		topTitle.gameObject.name = "Ani_Top";
	}

	/// <summary>
	/// Each accessor indexes widgetCollector.collects, so the prefab's list must hold the three
	/// buttons, the quantity panel and six labels in this order. The accessors work only between
	/// SetupMain and FakeHiding or CleanUp, which set widgetCollector to null.
	/// </summary>
	private GameObject Btn1{ get{ return widgetCollector.collects[0] as GameObject; } }
	private GameObject Btn2 { get{ return widgetCollector.collects[1] as GameObject; } }
	private GameObject Btn3 { get{ return widgetCollector.collects[2] as GameObject; } }
	private GameObject SoulQuantity { get{ return widgetCollector.collects[3] as GameObject; } }
	private UILabel Quantity_3 { get{ return (widgetCollector.collects[4] as GameObject).GetComponent<UILabel>(); } }
	private UILabel Quantity_4 { get{ return (widgetCollector.collects[5] as GameObject).GetComponent<UILabel>(); } }
	private UILabel Quantity_5 { get{ return (widgetCollector.collects[6] as GameObject).GetComponent<UILabel>(); } }
	private UILabel Quantity_6 { get{ return (widgetCollector.collects[7] as GameObject).GetComponent<UILabel>(); } }
	private UILabel Quantity_7 { get{ return (widgetCollector.collects[8] as GameObject).GetComponent<UILabel>(); } }
	private UILabel Quantity_8 { get{ return (widgetCollector.collects[9] as GameObject).GetComponent<UILabel>(); } }

	private void SetupMain()
	{
		// Prefix placed before each fixed quantity, giving labels such as "x 177".
		string count = "x ";
		widgetCollector = NGUITools.AddChild(contents, Resources.Load ("UILocal/Prefabs/RankSurpassContent") as GameObject).GetComponent<WidgetsCollector>();

		SetupBtn(Btn1, 5020012, "Btn1");
		SetupBtn(Btn2, 5020013, "Btn2");
		SetupBtn(Btn3, 5020015, "Btn3");

		Quantity_3.text = count + "177";
		Quantity_4.text = count + "132";
		Quantity_5.text = count + "58";
		Quantity_6.text = count + "33";
		Quantity_7.text = count + "15";
		Quantity_8.text = count + "4";
	}

	private IEnumerator DelayTweenPos(){
		// Btn1 and the quantity panel start together, Btn2 0.1 s later and Btn3 0.2 s later, each
		// landing at x 260 on the same row it later leaves from.
		TweenPosition.Begin(Btn1, 0.25f, new Vector3(260, 66, -4));
		TweenPosition tweenPosBtn1 = Btn1.GetComponent<TweenPosition>();
		// The curve reaches 1 at 90% of the tween time and ends at 0.97.
		tweenPosBtn1.animationCurve = new AnimationCurve( new Keyframe(0, 0, -1, 1), new Keyframe(0.9f, 1), new Keyframe(1, 0.97f, -1, 1) );
		
		TweenPosition.Begin(SoulQuantity, 0.25f, new Vector3(30, 0, 0));
		TweenPosition tweenPosQuantity = SoulQuantity.GetComponent<TweenPosition>();
		tweenPosQuantity.animationCurve = new AnimationCurve( new Keyframe(0, 0, -1, 1), new Keyframe(0.9f, 1), new Keyframe(1, 0.97f, -1, 1) );

		yield return new WaitForSeconds(0.1f);
		TweenPosition.Begin(Btn2, 0.25f, new Vector3(260, -33, -4));
		TweenPosition tweenPosBtn2 = Btn2.GetComponent<TweenPosition>();
		tweenPosBtn2.animationCurve = new AnimationCurve( new Keyframe(0, 0, -1, 1), new Keyframe(0.9f, 1), new Keyframe(1, 0.97f, -1, 1) );


		yield return new WaitForSeconds(0.1f);
		TweenPosition.Begin(Btn3, 0.25f, new Vector3(260, -132, -4));
		TweenPosition tweenPosBtn3 = Btn3.GetComponent<TweenPosition>();
		tweenPosBtn3.animationCurve = new AnimationCurve( new Keyframe(0, 0, -1, 1), new Keyframe(0.9f, 1), new Keyframe(1, 0.97f, -1, 1) );
	}

	/// <summary>
	/// Sets the text of the child Label, registers the button with the "RankSurpass" course under
	/// courseNumber, sends its clicks to OnBtnClicked on this object and adds the agree sound.
	/// </summary>
	private void SetupBtn(GameObject button, string text, string courseNumber)
	{
		button.transform.FindChild("Label").GetComponent<UILabel>().text = text;
		MainUIGeneral.AddCourseButton(button, "RankSurpass", courseNumber);
		
		MainUIGeneral.AddUIButtonMessage(button, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
		
		MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
	}

	/// <summary>
	/// Resolves the text id through the translation table first.
	/// </summary>
	private void SetupBtn(GameObject button, int textID, string courseNumber){
		SetupBtn(button, CommonData.Instance.TranslatedString(textID), courseNumber);
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	
	#region tear-down
	// Summary:
	// 刚离开此界面（可能人生的剩余时光会来找你玩）。
	private void FakeHiding(){
		// Destroy is deferred to the end of the frame, while CleanPart drops the references at
		// once.
		GameObject.Destroy(contents);
		CleanPart();
	}

	private void CleanPart(){
		contents = null;
		widgetCollector = null;
	}
	
	
	/// <summary>
	/// Also forgets the panel, so the next Show builds a new one.
	/// </summary>
	private void CleanUp(){
		CleanPart();
		panel = null;
	}
	#endregion
}
