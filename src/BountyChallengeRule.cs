/*
 * Shows the bounty challenge rules popup. Start sets a translated title, fills InfoLabel with 15
 * translated lines and wires the back button. Back shrinks the popup over 0.2 s and destroys it
 * afterwards. Under the MoneyMoney rule it also tells the parent BountyChallengePage to return
 * through BackFromRule.
 */
using UnityEngine;
using Game;

public class BountyChallengeRule : MonoBehaviour {

    public GameObject thisObj;
    public UILabel titleLabel;
    public UILabel InfoLabel;
    public GameObject backBtn;

    public GameObject parent;

    void Start ()
    {
        titleLabel.text = CommonData.Instance.TranslatedString (8521000);

        Reward ();
        SetupBtn (backBtn, "backBtn");
    }

    void Update () {
	
	}

    private void Reward()
    {
        string str = string.Empty;
        for(int i=0; i < 15; i++)
        {
            // The string ids run from 8521001 to 8521015, one per line, each followed by a
            // newline.
            str = str + CommonData.Instance.TranslatedString(8521001 + i) + (i > 0 || i != 15 ? "\n" : string.Empty);
        }

        InfoLabel.text = str;

    }

    private void SetupBtn(GameObject button, string courseNumber)
    {
        MainUIGeneral.AddCourseButton(button, "BountyChallengeRules", courseNumber);
        MainUIGeneral.AddUIButtonMessage(button, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(button);
    }

    private void OnBtnClicked(GameObject src)
    {
        if (src == backBtn)
        {
            // The label is hidden at once while the frame scales to zero. Leave destroys the
            // object after the 0.2 s tween.
            InfoLabel.enabled = false;
            TweenScale.Begin(thisObj, 0.2f, Vector3.zero);
            Invoke("Leave", 0.2f);
            if (parent != null && Pvp.rule == Pvp.PvpRule.MoneyMoney) 
            {
                parent.GetComponent<BountyChallengePage>().BackFromRule();
            }
        }
    }

    void Leave()
    {
        Destroy(gameObject);
    }
}
