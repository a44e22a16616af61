/*
 * Shows the outcome of a PvP match as a results panel that slides in and then reveals its score
 * lines one step at a time. SetupUIWidgets builds the panel from a prefab, binds the labels by
 * their position in its WidgetsCollector and starts the sequence through ScoreSettlement.
 * PvpCountingProcess and CountinuRewardProcess then chain the five steps with timed Invoke calls,
 * using currentStep as the cursor. Skip and OkBtn are shared flags: one OK click either reveals
 * every remaining step at once or, once the sequence is done, leaves. Leaving slides the panel
 * out, destroys it, pops this page and pushes "MainPage".
 */
using UnityEngine;

public class PvpResultPage : UIPageManager.UIPage
{
    GameObject panel;
    GameObject contents;

    UIPageManager manager;

    private WidgetsCollector widgets;
    /// <summary>
    /// Index of the next step that PvpCountingProcess shows, from 0 to 4; any higher value shows
    /// nothing.
    /// </summary>
    private int currentStep;
    /// <summary>
    /// Set by the first OK click so later clicks are ignored and the steps stop scheduling the next
    /// one; reset when the page is left.
    /// </summary>
    private bool OkBtn = false;
    /// <summary>
    /// True while the reveal sequence is unfinished; showPointAnimation clears it so an OK click
    /// then only leaves.
    /// </summary>
    private bool Skip = true;
    private UILabel titleName;
    private UILabel Strength;
    private UILabel resultLabel;
    private UILabel resultValue;
    private UILabel GapLabel;
    private UILabel GapValue;
    private UILabel ViewLabel;
    private UILabel ViewValue;
    private UILabel SettlementLabel;
    private UISprite Settlementtotle;
    private UILabel SettlementValue;
    private UILabel PointLabel;
    private UILabel PointValue;
    private GameObject OkBtnPre;
    private UISprite PointSprite;
    private GameObject BodyPage;
    /// <summary>
    /// NGUI colour codes: index 0 is used for positive values and index 1 for zero or negative
    /// ones.
    /// </summary>
    private string[] color = new string[]{"002FFF", "FF0000"};
	private int opponentPower { get { return Pvp.opponent != null ? Pvp.opponent.power : 0; } }
	private bool win { get { return PvpArena.winCombo > 0; } }
    private int winBounus { get { return win ? 60 : -30; } }
    /// <summary>
    /// Integer division truncates toward zero: with an opponent of 3000 power and Pvp.power of 1800
    /// it gives 1200 / 600 = 2, a 500 gap gives 0, and a weaker opponent gives a negative bonus.
    /// </summary>
    private int powerBounus { get { return (opponentPower - Pvp.power) / 600; } }
    private int comboBounus { get { return PvpArena.winCombo * 6; } }
    private GameObject aniTop;
    public override string Name
    {
        get { return "PvpResultPage"; }
    }
    public override void Show (UIPageManager.UIPage p) {
        this.SetupUIWidgets (p.PagePanel.gameObject);
    }
    
    public override void Hide () {
        Object.DestroyImmediate(panel);
        this.CleanUp();
    }
    
    public override UIPanel PagePanel {
        get { return panel.GetComponent<UIPanel>(); }
    }
    
    public override void Initialize (UIPageManager manager) {
        this.manager = manager;
    }
    
    void Start () {
        
    }
    
    void Update () {
        
    }
    
    void SetupUIWidgets(GameObject parent)
    {
        // An existing contents object means the page is already built, so showing it again adds
        // nothing twice.
        if(this.contents != null)
        {
            return;
        }

        // The panel is only created when missing; CleanPart alone keeps it and CleanUp drops it.
        if(panel == null)
        {
            this.panel = NGUITools.AddChild(parent);
            this.panel.name = "PvpResultPagePanel";
            panel.AddComponent<UIPanel>();
        }
        this.contents = NGUITools.AddChild(this.panel);
        this.contents.name = "PvpResultPageContents";
        this.contents.transform.localPosition = Vector3.zero;
        this.SetupBasicUI(this.contents);
        this.SetupBasicWidget();
		SetupAniTop();

        // The OK button can only be wired after SetupBasicWidget has read OkBtnPre from the
        // prefab.
        this.SetupBtn(this.OkBtnPre, 5000014);

        ScoreSettlement();
    }

    void SetupBasicUI(GameObject parent)
    {
        GameObject UIPre = Resources.Load("UILocal/Prefabs/PvpResult") as GameObject;
        GameObject rootPage = NGUITools.AddChild(parent, UIPre);
        // Starts off to the right at x 860 and slides to x -25 over 0.25 seconds.
        rootPage.transform.localPosition = new Vector3(860f, -25f, 0);
        TweenPosition.Begin(rootPage, 0.25f, new Vector3(-25f, -25f, 0f));
        TweenPosition tp= rootPage.GetComponent<TweenPosition>();
        // The curve reaches the full distance at 0.9 of the duration and ends at 0.97 of it.
        tp.animationCurve = new AnimationCurve(new Keyframe(0, 0, -1f, 1f),new Keyframe(0.9f, 1f),new Keyframe(1f, 0.97f, -1f, 1f));
        this.widgets = rootPage.GetComponent<WidgetsCollector> ();
        this.BodyPage = rootPage;
    }
	
	/// <summary>
	/// Only the left-side call acts; it plays the same slide-out as Finish.
	/// </summary>
	void OnBtnBackPage (bool isLeft) {
		if (!isLeft) {
			return;
		}
		TweenPosition.Begin(aniTop, 0.25f, new Vector3(aniTop.transform.localPosition.x, aniTop.transform.localPosition.y + 80, aniTop.transform.localPosition.z));
		TweenPosition.Begin(BodyPage, 0.25f, new Vector3(-860f, -25f, 0f));
		this.Invoke("OnLeaveCompleted", 0.5f);
	}
    void SetupBasicWidget()
    {
        // Widgets are read by their position in the prefab's collector list, so that list's order
        // must match these indices; index 13 is not read here.
        titleName = (this.widgets.collects [0] as GameObject).GetComponent<UILabel> ();
        Strength = (this.widgets.collects [1] as GameObject).GetComponent<UILabel> ();
        resultLabel = (this.widgets.collects [2] as GameObject).GetComponent<UILabel> ();
        resultValue = (this.widgets.collects [3] as GameObject).GetComponent<UILabel> ();
        GapLabel = (this.widgets.collects [4] as GameObject).GetComponent<UILabel> ();
        GapValue = (this.widgets.collects [5] as GameObject).GetComponent<UILabel> ();
        ViewLabel = (this.widgets.collects [6] as GameObject).GetComponent<UILabel> ();
        ViewValue = (this.widgets.collects [7] as GameObject).GetComponent<UILabel> ();
        SettlementLabel = (this.widgets.collects [8] as GameObject).GetComponent<UILabel> ();
        Settlementtotle = (this.widgets.collects [9] as GameObject).GetComponent<UISprite> ();
        SettlementValue = (this.widgets.collects [10] as GameObject).GetComponent<UILabel> ();
        PointLabel = (this.widgets.collects [11] as GameObject).GetComponent<UILabel> ();
        PointValue = (this.widgets.collects [12] as GameObject).GetComponent<UILabel> ();
        OkBtnPre = this.widgets.collects [14] as GameObject;
        PointSprite = (this.widgets.collects [15] as GameObject).GetComponent<UISprite> ();
    }
    private void PvpCountingProcess () {
        // Steps are reached by Invoke by method name, so renaming these methods breaks the chain
        // without a compile error.
        switch (currentStep) {
            case 0:
                this.ShowResultAnimation();
                break;
            case 1:
                this.ShowGapAnimation();
                break;
            case 2:
                this.showViewAnimation();
                break;
            case 3:
                this.showSettlementAnimation(1.5f);
                break;
            case 4:
                this.showPointAnimation();
                break;
        }
    }

    private void ShowResultAnimation () {
        NGUITools.SetActive(this.resultLabel.gameObject, true);
        NGUITools.SetActive(this.resultValue.gameObject, true);
        this.resultLabel.text = string.Format("{0}[{1}]{2}[-]", CommonData.Instance.TranslatedString(5000253), color[win ? 0 : 1], CommonData.Instance.TranslatedString(win ? 5000259 : 5000260));
        this.resultValue.text = Format(winBounus,true);

		// Schedules the next step only during the automatic sequence; after an OK click every step
		// is shown directly instead.
		if (Skip && !OkBtn) {
			this.Invoke("CountinuRewardProcess", 0.5f);
		}
    }

    private void ShowGapAnimation () {
        NGUITools.SetActive(this.GapLabel.gameObject, true);
        NGUITools.SetActive(this.GapValue.gameObject, true);
        // The gap is shown as opponent power minus own power, for example 3000 - 1800 gives +1200
        // next to a bonus of +2.
        this.GapLabel.text = string.Format("{0}{1}", CommonData.Instance.TranslatedString(5000254), Format(opponentPower - Pvp.power,true));
        this.GapValue.text = Format(powerBounus,true);

        if (Skip && !OkBtn) {
            this.Invoke("CountinuRewardProcess", 0.5f);
        }
    }

    private void showViewAnimation () {
        NGUITools.SetActive(this.ViewLabel.gameObject, true);
        NGUITools.SetActive(this.ViewValue.gameObject, true);
        this.ViewLabel.text = string.Format("{0}{1}", CommonData.Instance.TranslatedString(5000266), Format(PvpArena.winCombo,false));
        this.ViewValue.text = Format(comboBounus,true);

        if (Skip && !OkBtn) {
            this.Invoke("CountinuRewardProcess", 0.5f);
        }
    }

    private void showSettlementAnimation (float i) {
        NGUITools.SetActive(this.SettlementLabel.gameObject, true);
        NGUITools.SetActive(this.Settlementtotle.gameObject, true);
        NGUITools.SetActive(this.SettlementValue.gameObject, true);
        this.SettlementLabel.text = CommonData.Instance.TranslatedString(5000256);
        // The total of the three bonuses: a win with winCombo 3 against an opponent 1200 stronger
        // gives 60 + 2 + 18 = 80.
        int symbol = winBounus + powerBounus + comboBounus;
        if (Skip && !OkBtn) {
            // Counts up from the score before this match to PvpArena.score over i seconds, and the
            // next step waits 1.7 seconds so the count can finish first.
            this.SettlementValue.GetComponent<UICountLabel>().StartCountLabel(PvpArena.score - symbol, PvpArena.score, i, OnCountFinish);
            this.Invoke("CountinuRewardProcess", 1.7f);
        } else {
            // After an OK click the count is skipped and the final score is written at once, with
            // its colour taken from the sign of the bonus total.
            this.SettlementValue.text = Format(PvpArena.score * System.Math.Sign(symbol), false);
        }
    }

    private void showPointAnimation () {
        NGUITools.SetActive(this.PointLabel.gameObject, true);
        NGUITools.SetActive(this.PointValue.gameObject, true);
        NGUITools.SetActive(this.PointSprite.gameObject, true);

        // The sign is -1, 0 or 1, and a total of 0 falls to the second colour in Format.
        int symbol = System.Math.Sign(winBounus + powerBounus + comboBounus);
        this.PointLabel.text = string.Format("{0}{1}", CommonData.Instance.TranslatedString(5000257), Format(PvpArena.score * symbol,false));
        this.PointValue.text = string.Format("{0}{1}", CommonData.Instance.TranslatedString(5000258), Format(Pvp.rank,false));
		Vector3 pos = this.PointLabel.transform.localPosition;
		// Places the sprite 23 units past the right edge of the label's measured width.
		pos.x += NGUIMath.CalculateRelativeWidgetBounds (this.PointLabel.transform.parent, this.PointLabel.transform).size.x + 23;
        pos.y = 0f;
        this.PointSprite.transform.localPosition = pos;
        Vector3 scl = this.PointSprite.transform.localScale;
        // A negative sign flips the sprite vertically, and a sign of 0 gives it zero height.
        this.PointSprite.transform.localScale = new Vector3(scl.x, Mathf.Abs(scl.y) * symbol, scl.z);
        this.PointSprite.color = NGUITools.ParseColor(this.color[symbol >= 0 ? 0 : 1],0);
        // Marks the sequence as done, so the next OK click leaves instead of revealing the steps.
        Skip = false;
    }

    private void SetupBtn (GameObject button, int textID) {
        UILabel label = button.transform.FindChild("Label").GetComponent<UILabel>();
        label.text = CommonData.Instance.TranslatedString(textID);

        // Clicks are sent by message to OnBtnClicked on this object's GameObject.
        MainUIGeneral.AddUIButtonMessage(button, this.gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
    }
	
	void SetupAniTop () {
		UIGeneralTopTitle topTile = UIGeneralTopTitle.ShowTopTitle(this.contents, CommonData.Instance.TranslatedString(5000161), null, null, null, null, "kf_title_p20", true);
		topTile.gameObject.name = "Ani_Top";
		this.aniTop = topTile.gameObject;
	}
    void ScoreSettlement () {
        this.titleName.text = CommonData.Instance.TranslatedString(5000252) + ((Pvp.opponent != null) ? Pvp.opponent.name : string.Empty);
        // Multiplying by the sign of own power minus opponent power makes the number positive, and
        // coloured with index 0, only when the player is the stronger side.
        this.Strength.text = CommonData.Instance.TranslatedString(5000261) + Format(opponentPower * System.Math.Sign(Pvp.power - opponentPower),false);
        NGUITools.SetActive(this.resultLabel.gameObject, false);
        NGUITools.SetActive(this.resultValue.gameObject, false);
        NGUITools.SetActive(this.GapLabel.gameObject, false);
        NGUITools.SetActive(this.GapValue.gameObject, false);
        NGUITools.SetActive(this.ViewLabel.gameObject, false);
        NGUITools.SetActive(this.ViewValue.gameObject, false);
        NGUITools.SetActive(this.SettlementLabel.gameObject, false);
        NGUITools.SetActive(this.Settlementtotle.gameObject, false);
        NGUITools.SetActive(this.SettlementValue.gameObject, false);
        NGUITools.SetActive(this.PointLabel.gameObject, false);
        NGUITools.SetActive(this.PointValue.gameObject, false);
        NGUITools.SetActive(this.PointSprite.gameObject, false);
        
        // Every result row is hidden above, and the first step appears half a second after the
        // panel starts sliding in.
        this.currentStep = 0;
        this.Invoke("PvpCountingProcess", 0.5f);
    }

    void CountinuRewardProcess () {
        currentStep++;
        this.PvpCountingProcess();
    }

    void OnCountFinish (UICountLabel countLabel) {
        int symbol = System.Math.Sign(winBounus + powerBounus + comboBounus);
        // Keeps the counted number but reapplies the sign of the bonus total to it, as the
        // settlement colour in Format.
        this.SettlementValue.GetComponent<UILabel>().text = Format((int)this.SettlementValue.GetComponent<UICountLabel>().MaxNum * symbol,false);
    }

    void Finish () {
		// Both objects are checked because they may already be destroyed when Finish runs.
		if (aniTop) {
			TweenPosition.Begin(aniTop, 0.25f, new Vector3(aniTop.transform.localPosition.x, aniTop.transform.localPosition.y + 80, aniTop.transform.localPosition.z));
		}
		if (BodyPage) {
			TweenPosition.Begin(BodyPage, 0.25f, new Vector3(-860f, -25f, 0f));
		}
        // Waits longer than the 0.25 second slide-out before the page is torn down.
        this.Invoke("OnLeaveCompleted", 0.5f);
    }

    void OnLeaveCompleted () {
        // The flags are reset so that the next showing of the page plays the full sequence again.
        Skip = true;
        this.OkBtn = false;
        this.FakeHiding();
        // FakeHiding drops the contents first, then Hide destroys the whole panel at once and
        // clears both references.
        this.Hide();
        this.manager.PopPage();
        this.manager.PushPage("MainPage");
    }
    
    void OnBtnClicked (GameObject src) {
        if (src == this.OkBtnPre && !this.OkBtn) {
            this.OkBtn = true;
            // Once the sequence has finished, the click only leaves after a short pause.
            if (!Skip) {
                this.Invoke("Finish", 0.7f);
            } else {
                // Shows all five steps at once; because OkBtn is already set, each takes its
                // direct branch and schedules nothing more.
                this.ShowResultAnimation();
                this.ShowGapAnimation();
                this.showViewAnimation();
                this.showSettlementAnimation(0f);
                this.showPointAnimation();
				this.Invoke("Finish", 1.2f);
            }
        }
    }
    
    void FakeHiding()
    {
        Object.Destroy(contents);
        this.CleanPart();
    }
    
    void CleanPart()
    {
        this.contents = null;
    }

    void CleanUp()
    {
        this.CleanPart();
        this.panel = null;
    }

    /// <summary>
    /// 比分正负带符号
    /// </summary>
    private string Format(int score, bool signed=true) {
		// Zero counts as negative: Format(60) gives "[002FFF]+60[-]", Format(-30) gives
		// "[FF0000]-30[-]" and Format(0) gives a "-0" in the second colour.
		string symbol = signed ? (score > 0 ? "+" : "-") : string.Empty;
		return string.Format("[{0}]{1}{2}[-]", this.color[(score > 0 ? 0 : 1)], symbol, Mathf.Abs(score));
	}
}
