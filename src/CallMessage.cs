/*
 * Shows a confirmation dialog for calling a card. ShowCallCard spawns a card button under Contents
 * at CardPos, fills the labels and colours the cost by the player's silver coins. It wires OK to
 * the caller's delegate and Back to CallBack. While the dialog is open, the top frame's model and
 * name cameras are off and isLongPress is set. CallBack undoes both and destroys the dialog.
 */
using UnityEngine;
using Game;

public class CallMessage : MonoBehaviour
{
    public GameObject CardButton;
    public GameObject CardPos;
    public GameObject Contents;
    public UILabel TitleLabel;
    public UILabel InfoLabel;
    public UILabel NameLabel;
    public UILabel MoneyLabel;
    public GameObject Ok_Btn;
    public GameObject Back_Btn;
    int money;

    public void ShowCallCard(Card card, string title, string info, int usemoney, EventDelegate.Callback okCancelDelegate)
    {
        Main.Instance.isLongPress = true;
        Main.Instance.topFrame.modelCamera.enabled = false;
        Main.Instance.topFrame.namecamera.enabled = false;
        GameObject item;
        item = NGUITools.AddChild(Contents, CardButton);
        CardButton script = item.GetComponent<CardButton>();
        CardButton.Property property = new CardButton.Property();
        property.card = card;
        property.enableState = CardEnable.Normal;
        property.isUsing = false;
        property.sortType = SortType.Rank;
        property.isLockShow = false;

        script.ShowCardButton(property, false);
        script.EnableSurpassPoint(false);
        item.transform.localPosition = CardPos.transform.localPosition;
        money = usemoney;
        TitleLabel.text = title;
        InfoLabel.text = info;
        NameLabel.text = card.Info.Name;
        // Having exactly enough coins counts as affordable: 100 coins against a cost of 100 shows
        // white.
        if (GameApp.Instance.SelfData.SilverCoin >= usemoney) {
            MoneyLabel.text = usemoney.ToString();
            MoneyLabel.color = Color.white;
        } else {
            MoneyLabel.text = usemoney.ToString();
            MoneyLabel.color = Color.red;
        }

        SetupBtn(Ok_Btn, "Ok_Btn");
        SetupBtn(Back_Btn, "Back_Btn");
        UIButton okbtn = Ok_Btn.GetComponent<UIButton>();
        // onClick is cleared before adding, so showing again does not stack delegates. OK runs
        // only the caller's delegate, not CallBack, so restoring the cameras and closing the
        // dialog on that path rests with the caller.
        okbtn.onClick.Clear();
        EventDelegate.Add(okbtn.onClick, okCancelDelegate); 
        UIButton backbtn = Back_Btn.GetComponent<UIButton>();
        backbtn.onClick.Clear();
        EventDelegate.Add(backbtn.onClick, CallBack);   
        gameObject.layer = LayerMask.NameToLayer("Default");
        // GetComponentsInChildren(true) includes inactive children, so every part of the dialog
        // moves to the Default layer.
        foreach (Transform t in gameObject.GetComponentsInChildren<Transform>(true)) {
            t.gameObject.layer = gameObject.layer;
        }
    }

    /// <summary>
    /// Recolours the cost using the amount stored by ShowCallCard. Call it after the coin balance
    /// changes.
    /// </summary>
    public void CheckMoney()
    {
        if (GameApp.Instance.SelfData.SilverCoin >= money) {
            MoneyLabel.text = money.ToString();
            MoneyLabel.color = Color.white;
        } else {
            MoneyLabel.text = money.ToString();
            MoneyLabel.color = Color.red;
        }
    }

    void CallBack()
    {
        Main.Instance.topFrame.modelCamera.enabled = true;
        Main.Instance.topFrame.namecamera.enabled = true;
        Main.Instance.isLongPress = false;
        Destroy(gameObject);
    }

    /// <summary>
    /// Sets the OK button's label to a translated string. Click handlers are not added here,
    /// because ShowCallCard wires onClick directly.
    /// </summary>
    private void SetupBtn(GameObject button, string courseNumber)
    {
        if(button == Ok_Btn && button.GetComponentInChildren<UILabel>() != null)
        {
            button.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(5000014);
        }

        MainUIGeneral.AddCourseButton(button, "CallMessage", courseNumber);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(button);
    }

    // Use this for initialization
    void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}
}
