/*
 * Shows chip counts for tiers 3 to 8 and lets the player trade a fixed number of chips of one tier
 * for one chip of the next tier. Show builds a panel and a contents object, then adds the top
 * title bar and the button prefab, sets the starting counts and the per-tier demands, and fills in
 * the labels. Every chip button click goes to OnBtnClicked, which checks the count against the
 * demand, moves the chips, spawns floating "-N"/"+1" text and refreshes every label. The back
 * button slides the title up, then after 0.25 s destroys the contents and pops the page; Hide
 * destroys the whole panel.
 */
using UnityEngine;

public class CompositePage : UIPageManager.UIPage {

	private GameObject panel = null;
	private GameObject contents = null;

	/// <summary>
	/// Number of chips of a tier needed to make one chip of the next tier; tier 8 has no demand
	/// because nothing is made from it.
	/// </summary>
	private int demand_3,demand_4,demand_5,demand_6,demand_7;
	/// <summary>
	/// Current chip count per tier; these reset to their starting values each time the contents are
	/// rebuilt.
	/// </summary>
	private int ChipTotle_3,ChipTotle_4,ChipTotle_5,ChipTotle_6,ChipTotle_7,ChipTotle_8;

	private UIPageManager manager;

	private WidgetsCollector widgetCollector;

	private GameObject aniTop;

	public override string Name {
		get {
			return "CompositePage";
		}
	}
	public override void Show (UIPageManager.UIPage p) {
		SetupUIWidgets(p.PagePanel.gameObject);
	}

	public override void Hide () {
		Object.DestroyImmediate(panel);
		CleanUp();
	}

	public override UIPanel PagePanel {
		get {
			return panel.GetComponent<UIPanel>();
		}
	}
	public override void  Initialize (UIPageManager manager) {
		this.manager = manager;
	}

	/// <summary>
	/// A branch runs only if the clicked button matches a tier and that tier's count meets its
	/// demand. For example, 900 tier-3 chips with a demand of 30 become 870, and tier 4 goes from
	/// 250 to 251. A click on tier 5 (10 of 20) or on the chip_8 button changes nothing, though the
	/// labels are still refreshed.
	/// </summary>
	public void OnBtnClicked(GameObject src) {
		if(src == chip_3 && ChipTotle_3>=demand_3){
			ChipTotle_3-=30;
			ChipTotle_4++;
			ChipText(chip_3,chip_4,30);
		}else if(src == chip_4 && ChipTotle_4>=demand_4){
			ChipTotle_4-=25;
			ChipTotle_5++;
			ChipText(chip_4,chip_5,25);
		}else if(src == chip_5 && ChipTotle_5>=demand_5){
			ChipTotle_5-=20;
			ChipTotle_6++;
			ChipText(chip_5,chip_6,20);
		}else if(src == chip_6 && ChipTotle_6>=demand_6){
			ChipTotle_6-=15;
			ChipTotle_7++;
			ChipText(chip_6,chip_7,15);
		}else if(src == chip_7 && ChipTotle_7>=demand_7){
			ChipTotle_7-=10;
			ChipTotle_8++;
			ChipText(chip_7,chip_8,10);
		}
		SetupChip();
	}

	/// <summary>
	/// Adds two floating labels: a red "-demand" on the source button and a blue "+1" on the target
	/// button. Each rises from y -50 to y -20 while fading to zero alpha over 1.4 s.
	/// </summary>
	private void ChipText(GameObject chipFrom,GameObject chipTo,int demand){
		UILabel numberLine1 = NGUITools.AddChild(chipFrom,Resources.Load("UILocal/Prefabs/ChipFloatingText") as GameObject).GetComponent<UILabel>();
		numberLine1.transform.localPosition = new Vector3(0, -50, -90);
		numberLine1.transform.localScale = new Vector3(30,30,1);
		numberLine1.text = "-"+demand;
		numberLine1.color = Color.red;
		TweenPosition.Begin(numberLine1.gameObject, 1.4f, new Vector3(0.0f, -20, -90));
		TweenAlpha.Begin(numberLine1.gameObject, 1.4f, 0.0f);
		TweenAlpha TArray1 = numberLine1.GetComponent<TweenAlpha>();
		
		UILabel numberLine2 = NGUITools.AddChild(chipTo,Resources.Load("UILocal/Prefabs/ChipFloatingText") as GameObject).GetComponent<UILabel>();
		numberLine2.transform.localPosition = new Vector3(0, -50, -90);
		numberLine2.transform.localScale = new Vector3(30,30,1);
		numberLine2.text = "+1";
		numberLine2.color = Color.blue;
		TweenPosition.Begin(numberLine2.gameObject, 1.4f, new Vector3(0.0f, -20, -90));
		TweenAlpha.Begin(numberLine2.gameObject, 1.4f, 0.0f);
		TweenAlpha TArray2 = numberLine2.GetComponent<TweenAlpha>();
	}

	private void OnFinished(UITweener tween) {
		Destroy(tween.gameObject);
	}


	void Update(){
	}
	private void SetupUIWidgets(GameObject parent) {
		// A non-null contents means the page is already built, so repeated Show calls do nothing
		// until FakeHiding or CleanUp clears it.
		if (contents != null)
			return;
		
		//panel
		if(panel == null){
			panel = NGUITools.AddChild(parent);
			panel.name = "CompositePagePanel";
			panel.AddComponent<UIPanel>();
		}
		
		contents = NGUITools.AddChild(panel);
		contents.name = "CompositePagePanelContents";
		contents.transform.localPosition = Vector3.zero;
		
		SetupAniTop();
		// SetupMain has to run before SetupChip, because the labels SetupChip writes come from the
		// collector that SetupMain loads.
		SetupMain();
		SetupBasicWidget();
		SetupChip();
	}


	private void SetupAniTop() {
		UIGeneralTopTitle topTitle = UIGeneralTopTitle.ShowTopTitle(contents,CommonData.Instance.TranslatedString(5020015),null,null,CommonData.Instance.TranslatedString(5000011),OnBtnBackPage,"kf_title_p15",true);
		topTitle.name = "Ani_Top";
		aniTop = topTitle.gameObject;
	}

	/// <summary>
	/// Routes clicks to OnBtnClicked on this object, adds the agree sound, and guards against
	/// double clicks.
	/// </summary>
	private void SetupBtn(GameObject button,string courseNumber) {
		MainUIGeneral.AddUIButtonMessage(button, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
		MainUIGeneral.AddDoubleClickPreventer(button);
	}

	/// <summary>
	/// Slots 0 to 5 of the prefab's collects hold the chip buttons for tiers 3 to 8, and slots 6 to
	/// 11 hold their count labels. Every getter returns null once CleanPart has cleared the
	/// collector.
	/// </summary>
	private GameObject chip_3 { get { return widgetCollector ? widgetCollector.collects[0] as GameObject : null; } }
	private GameObject chip_4 { get { return widgetCollector ? widgetCollector.collects[1] as GameObject : null; } }
	private GameObject chip_5 { get { return widgetCollector ? widgetCollector.collects[2] as GameObject : null; } }
	private GameObject chip_6 { get { return widgetCollector ? widgetCollector.collects[3] as GameObject : null; } }
	private GameObject chip_7 { get { return widgetCollector ? widgetCollector.collects[4] as GameObject : null; } }
	private GameObject chip_8 { get { return widgetCollector ? widgetCollector.collects[5] as GameObject : null; } }
	
	private UILabel chipLabel_3 { get { return widgetCollector ? (widgetCollector.collects[6] as GameObject).GetComponent<UILabel>() : null; } }
	private UILabel chipLabel_4 { get { return widgetCollector ? (widgetCollector.collects[7] as GameObject).GetComponent<UILabel>() : null; } }
	private UILabel chipLabel_5 { get { return widgetCollector ? (widgetCollector.collects[8] as GameObject).GetComponent<UILabel>() : null; } }
	private UILabel chipLabel_6 { get { return widgetCollector ? (widgetCollector.collects[9] as GameObject).GetComponent<UILabel>() : null; } }
	private UILabel chipLabel_7 { get { return widgetCollector ? (widgetCollector.collects[10] as GameObject).GetComponent<UILabel>() : null; } }
	private UILabel chipLabel_8 { get { return widgetCollector ? (widgetCollector.collects[11] as GameObject).GetComponent<UILabel>() : null; } }

	private void SetupMain() {
		widgetCollector = NGUITools.AddChild(contents,Resources.Load("UILocal/Prefabs/CompositePagePanelContent") as GameObject).GetComponent<WidgetsCollector>();
		widgetCollector.gameObject.transform.localPosition = new Vector3(0, -75, 0);
		SetupBtn(chip_3, "Chip3");
		SetupBtn(chip_4, "Chip4");
		SetupBtn(chip_5, "Chip5");
		SetupBtn(chip_6, "Chip6");
		SetupBtn(chip_7, "Chip7");
		SetupBtn(chip_8, "Chip8");
	}

	private void SetupBasicWidget() {
		demand_3 = 30;
		demand_4 = 25;
		demand_5 = 20;
		demand_6 = 15;
		demand_7 = 10;
		
		ChipTotle_3 = 900;
		ChipTotle_4 = 250;
		ChipTotle_5 = 10;
		ChipTotle_6 = 60;
		ChipTotle_7 = 8;
		ChipTotle_8 = 5;
	}

	/// <summary>
	/// A tier shows "count/demand", in white when a trade is possible and red otherwise. For
	/// example, 10 tier-5 chips show "10/20" in red.
	/// </summary>
	private void SetupChip() {
		chipLabel_3.text = ChipTotle_3 + "/" + demand_3;
		if(ChipTotle_3>=demand_3)
			chipLabel_3.color = Color.white;
		else
			chipLabel_3.color = Color.red;
		
		chipLabel_4.text = ChipTotle_4 + "/" + demand_4;
		if(ChipTotle_4>=demand_4)
			chipLabel_4.color = Color.white;
		else
			chipLabel_4.color = Color.red;
		
		chipLabel_5.text = ChipTotle_5 + "/" + demand_5;
		if(ChipTotle_5>=demand_5)
			chipLabel_5.color = Color.white;
		else
			chipLabel_5.color = Color.red;
		
		chipLabel_6.text = ChipTotle_6 + "/" + demand_6;
		if(ChipTotle_6>=demand_6)
			chipLabel_6.color = Color.white;
		else
			chipLabel_6.color = Color.red;
		
		chipLabel_7.text = ChipTotle_7 + "/" + demand_7;
		if(ChipTotle_7>=demand_7)
			chipLabel_7.color = Color.white;
		else
			chipLabel_7.color = Color.red;

		// Tier 8 shows only its count, because it is the last tier.
		chipLabel_8.text = ChipTotle_8.ToString();
	}

	private void SetupAnimations() {
	}

	/// <summary>
	/// Only the right-hand title button leaves the page. The 0.25 s delay lets the 0.2 s title
	/// slide finish before the contents are destroyed.
	/// </summary>
	private void OnBtnBackPage(bool isRight){
		if(isRight) {
			Leave();
			Invoke("OnLeaveCompleted", 0.25f);
		}
	}

	private void Leave(){
		TweenPosition.Begin(aniTop, 0.2f, new Vector3(aniTop.transform.localPosition.x,aniTop.transform.localPosition.y+80,aniTop.transform.localPosition.z));
	}

	private void OnLeaveCompleted(){
		FakeHiding();
		manager.PopPage();
	}


	/// <summary>
	/// Destroys only the contents and keeps the panel. The page manager then pops this page without
	/// calling Hide's panel teardown here.
	/// </summary>
	private void FakeHiding() {
		Object.DestroyImmediate(contents);
		CleanPart();
	}

	private void CleanPart() {
		contents = null;
		widgetCollector = null;
	}

	/// <summary>
	/// Drops every reference, including the panel. Hide calls this after destroying the panel, and
	/// OnDestroy calls it as well.
	/// </summary>
	private void CleanUp() {
		CleanPart();
		panel = null;
	}
	
	private void OnDestroy(){
		CleanUp();
		MRelease.ClearAllObjectPoint(this);
	}
}
