/*
 * Confirmation panel that shows a card, the owned fragment count against a fixed requirement of 5,
 * and a silver-coin cost taken from game settings. Warnings appear when either amount falls short.
 * Show instantiates the prefab, fills the card button and stores the OK callback. Start then fills
 * the labels, wires the OK button and slides the windows in. Pressing OK runs the stored callback
 * 0.25 seconds later, while the top title's right-hand button slides everything out and destroys
 * the prefab root.
 */
using UnityEngine;

/// <summary>
///  Fragment cost CheckPanel.
/// </summary>
public class DemolitionCheck : MonoBehaviour {
    public GameObject content;
    public GameObject leftWindow;
    public GameObject btnOK;
    public UILabel btnOKLabel;
    public UILabel totle;
    public UILabel soulWarning;
    public UILabel explainTop;
    public UILabel explainDown;
    public UILabel money;
    public UILabel moneyWarning;
    public GameObject cardButton;
    public GameObject cardButtonGet;

    public delegate void BtnClicked(DemolitionCheck src);
    /// <summary>
    /// Invoked with this panel by LeaveOK; it is set only through Show.
    /// </summary>
    public BtnClicked Ok;

    private int UseMoney;

    private UIGeneralTopTitle topTitle;
    private CardButton cardData;
    private GameObject aniTop;

    public static DemolitionCheck Show(GameObject parent, Game.Card card, BtnClicked ok, BtnClicked cancel)
    {   
        // The component sits on a child of the instantiated root, which is why positioning and
        // later destruction go through transform.parent.
        var ui = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/DemolitionCheck") as GameObject).GetComponentInChildren<DemolitionCheck>();
        ui.transform.parent.localPosition = new Vector3(0.0f, 0.0f, -50);
        var button = ui.cardButton.GetComponent<CardButton>();
        // Disabling the collider makes the displayed card non-interactive.
        button.GetComponent<BoxCollider>().enabled = false;
        button.ShowCardButton(card);
        button.bottomInfo.SetActive(false);
        ui.transform.localPosition = new Vector3(0, -90, 0);
        ui.Ok = ok;
        return ui;
    }

    void Start()
    {
        CardData();
        UseMoney = CommonData.Instance.GameSettings.FragmentTransformCost;
        // Fragments are looked up by the card's Info.ID. For example, 3 owned fragments show "3/5"
        // and, being below 5, also show the warning.
        totle.text = string.Format("{0}/{1}", Game.GameApp.Instance.SelfData.fragment[cardData.ButtonCard.Info.ID], 5);

        if (Game.GameApp.Instance.SelfData.fragment[cardData.ButtonCard.Info.ID] < 5)
            soulWarning.text = CommonData.Instance.TranslatedString(5020026);
        else
            soulWarning.gameObject.SetActive(false);

        explainTop.text = CommonData.Instance.TranslatedString(5020039);
        explainDown.text = CommonData.Instance.TranslatedString(5020025);
        money.text = string.Format("{0} : {1}", CommonData.Instance.TranslatedString(5000176), UseMoney);

        // The warning appears only when the cost exceeds the current silver; an equal amount hides
        // it.
        if (UseMoney > Game.GameApp.Instance.SelfData.SilverCoin)
            moneyWarning.text = CommonData.Instance.TranslatedString(5020027);
        else
            moneyWarning.gameObject.SetActive(false);

        btnOKLabel.text = CommonData.Instance.TranslatedString(5020014);
        MainUIGeneral.AddCourseButton(btnOK, "DemolitionCheck", "ok");
        MainUIGeneral.AddUIButtonMessage(btnOK, this.gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(btnOK, MainUIGeneral.SoundAgree);

        cardButtonGet.SetActive(false);

        // SetupAniTop must run before any LeavePage, which tweens aniTop 80 units upward.
        EnterPage();
        SetupAniTop();
    }

    void CardData()
    {
        cardData = this.gameObject.transform.FindChild("Content/CardButton").GetComponent<CardButton>();
    }

    void EnterPage()
    {
        // Slides content and the left window to x 270 and x -190 over 0.2 seconds.
        TweenPosition.Begin(content, 0.2f, new Vector3(270, 0));
        TweenPosition.Begin(leftWindow, 0.2f, new Vector3(-190, 0));
    }

    void LeavePage()
    {    
        TweenPosition.Begin(content, 0.2f, new Vector3(860, 0));
        TweenPosition.Begin(leftWindow, 0.2f, new Vector3( -860, 0));
        TweenPosition.Begin(aniTop, 0.2f, new Vector3(aniTop.transform.localPosition.x, aniTop.transform.localPosition.y + 80, aniTop.transform.localPosition.z));
        // Fires after the 0.2-second tweens. Destroying the parent also removes the top title,
        // which was added under that same parent.
        this.Invoke("Leave", 0.25f);     
    }

    void Leave()
    {       
        Destroy(this.gameObject.transform.parent.gameObject);        
    }

    void SetupAniTop()
    {
        // The title's right button, labelled with text 5000011, is wired to LeaveCancel.
        topTitle = UIGeneralTopTitle.ShowTopTitle(this.gameObject.transform.parent.gameObject,
                                                  CommonData.Instance.TranslatedString(5020014),
                                                  null, null,
                                                  CommonData.Instance.TranslatedString(5000011),
                                                  LeaveCancel, "kf_title_p26", true);
        topTitle.name = "TitleWindows";
        aniTop = topTitle.gameObject;
    }

    void OnBtnClicked(GameObject src)
    {
        if (src == btnOK)
        {
            // The Ok callback runs 0.25 seconds later; a null Ok does nothing beyond the log line.
            this.Invoke("LeaveOK", 0.25f);
        }
    }

    void LeaveOK()
    {
        if (Ok != null)
            Ok(this);
        Debug.Log("Synthesis!!!");
    }

    void LeaveCancel(bool isLeft)
    {
        LeavePage();
    }

    void OnDestroy()
    {
        btnOK = null;
        btnOKLabel = null;
        Ok = null;
    }
}
