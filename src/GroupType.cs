/*
 * Popup that lets the player choose a group filter, either the combined entry or one of four camp
 * types, and reports that choice through OnGroupType. Start localizes the labels, scales the popup
 * in from zero and routes every button to OnBtnClicked by message. Clicks are gated by the shared
 * IsClickBtn flag and advance the course step. The background closes the popup, while type buttons
 * go through ChangeType. ChangeType only notifies the listener and closes once the player owns a
 * General card of that camp, and every close shrinks the popup and destroys it when the tween
 * finishes.
 */
using UnityEngine;

public class GroupType : MonoBehaviour
{
    /// <summary>
    /// Receives 0 for the combat button, or 1 to 4 for water, fire, thunder and wind, matching card
    /// camp values.
    /// </summary>
    public delegate void GroupChangeType(int type);

    public GroupChangeType OnGroupType;
    public UILabel title;
    public GameObject groupTypeCombat;
    public GameObject groupTypeWater;
    public GameObject groupTypeFire;
    public GameObject groupTypeThunder;
    public GameObject groupTypeWind;
    public GameObject backGround;
    public UIPanel PagePanel;

    void Start()
    {
        title.text = CommonData.Instance.TranslatedString(5040106);
        // The popup starts at zero scale and grows to full size over 0.3 seconds.
        this.gameObject.transform.localScale = Vector3.zero;
        TweenScale.Begin(this.gameObject, 0.3f, new Vector3(1, 1, 1));
        // The background uses the overload that sets no label text. Clicking it closes the popup
        // without choosing a type.
        SetupBtn(backGround, "background");
        SetupBtn(groupTypeCombat, 5040105, "grouptypecombat");
        SetupBtn(groupTypeWater, 5040101, "grouptypewater");
        SetupBtn(groupTypeFire, 5040102, "grouptypefire");
        SetupBtn(groupTypeThunder, 5040103, "grouptypethunder");
        SetupBtn(groupTypeWind, 5040104, "grouptypewind");
    }

    void Update()
    {
    }

    void OnBtnClicked(GameObject src)
    {
        // A click is ignored while the shared flag is set. This sets the flag and starts Main's
        // button cooldown, so quick repeat clicks across the UI are dropped.
        if (!Game.GameApp.Instance.SelfData.IsClickBtn)
        {
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            // The course step advances using the clicked button's CourseButton before the click is
            // dispatched, so the course sees every accepted click, including the background.
            CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());

            if (src == backGround)
            {
                // TweenScale.Begin returns the component it drives on this object. Clearing
                // onFinished first means only one OnFinish runs, which destroys the popup after it
                // shrinks.
                TweenScale.Begin(this.gameObject, 0.2f, Vector3.zero);
                TweenScale ts = this.gameObject.transform.GetComponent<TweenScale>();
                ts.onFinished.Clear();
                EventDelegate.Add(ts.onFinished, new EventDelegate.Callback(this.OnFinish));
            }
            else if (src == groupTypeCombat)
            {
                ChangeType(0);
            }
            else if (src == groupTypeWater)
            {
                ChangeType(1);
            }
            else if (src == groupTypeFire)
            {
                ChangeType(2);
            }
            else if (src == groupTypeThunder)
            {
                ChangeType(3);
            }
            else if (src == groupTypeWind)
            {
                ChangeType(4);
            }
        }
    }

    void OnFinish()
    {
        UnityEngine.Object.Destroy(this.gameObject);
    }

    /// <summary>
    /// Type 0 is always accepted. Types 1 to 4 need at least one General card in the album whose
    /// Camp equals the type. For example, the fire button passes 2 and needs a General with Camp 2.
    /// An empty album fails every type above 0.
    /// </summary>
    void ChangeType(int type)
    {
        bool isEnough = false;
        if (type > 0)
        {
            System.Collections.Generic.List<Game.Card> cardAlbum = MainUIGeneral.GetCardAlbumList();
            foreach (Game.Card card in cardAlbum)
            {
                if (card.Info.Type == Game.CardType.General && card.Info.Camp == type)
                {
                    isEnough = true;
                    break;
                }
            }
        }
        else
        {
            isEnough = true; //综合isEnough为true
        }

        if (!isEnough)
        {
            UIMessageBoxInfo box = new UIMessageBoxInfo();
            box.title = CommonData.Instance.TranslatedString(5000031);
            box.infomation = CommonData.Instance.TranslatedString(5040117);
            box.okString = CommonData.Instance.TranslatedString(5000014);
            // The single null action leaves the OK button with nothing to run beyond closing the
            // box, and the popup stays open.
            UIMessageBox.Show(box, PagePanel, new System.Action[] { null });
        }
        else
        {
            // With no listener set, nothing happens and the popup stays open.
            if (OnGroupType != null)
            {
                OnGroupType(type);
                TweenScale.Begin(this.gameObject, 0.2f, Vector3.zero);
                TweenScale ts = this.gameObject.transform.GetComponent<TweenScale>();
                ts.onFinished.Clear();
                EventDelegate.Add(ts.onFinished, new EventDelegate.Callback(this.OnFinish));
            }
        }
    }

    /// <summary>
    /// Same wiring as the overload below, but it leaves the button's label untouched.
    /// </summary>
    private void SetupBtn(GameObject button,  string courseNumber)
    {
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddCourseButton(button, "grouptype", courseNumber);
        MainUIGeneral.AddUIButtonMessage(button, this.gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddDoubleClickPreventer(button);
    }

    private void SetupBtn(GameObject button, int textID, string courseNumber)
    {
        // Requires a child named "Label" that carries a UILabel. Without one, the lookup chain
        // throws.
        button.transform.FindChild("Label").GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(textID);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddCourseButton(button, "grouptype", courseNumber);
        MainUIGeneral.AddUIButtonMessage(button, this.gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddDoubleClickPreventer(button);
    }
}
