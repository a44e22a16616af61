/*
 * Shows a pop-up reward box under an NGUI panel. A static Show method instantiates a prefab from
 * Resources, starts it tiny, and calls one of two setup methods. Each setup method grows the box
 * with a scale tween, fills the labels and adds a card button or an icon for the reward. The OK
 * button is wired through SetupBtn to OnBtnClicked, which shrinks the box and then, via Invoke,
 * runs Finish; Finish calls the OnBtnOk callback and destroys the box. Callers set OnBtnOk on the
 * returned component after the Show call and before the click.
 */
using UnityEngine;
using System.Collections.Generic;

public class GiftMessage : MonoBehaviour {

    public UILabel title;
    public UILabel infoLabel;
    public UILabel infoLabel_2;
    public GameObject BtnOk;
    public GameObject CardBtnPos;

    public GameObject SFX_Win;

    /// <summary>
    /// Optional callback run from Finish just before the box is destroyed; left null, the box
    /// closes without calling anything.
    /// </summary>
    public OnClick OnBtnOk;
    public delegate void OnClick();

    public UILabel BtnLabel;
    /// <summary>
    /// Created in DailyMessageBox to fetch the three icon textures; its listener callbacks are this
    /// class's empty onLoadComplete and onLoadError.
    /// </summary>
    ABAssetModel assetModel;

    private void onLoadComplete(int index)
    {
    }

    private void onLoadError(int index, string error)
    {
    }

    public static GiftMessage ShowDailyMessage(UIPanel parentPanel, Game.Mail.Attachment giftinfo)
    {
        // The box starts at 0.05 scale so that the tween in the setup method, which grows it to
        // full size over 0.2 seconds, gives an opening animation.
        GameObject go = NGUITools.AddChild(parentPanel.gameObject, Resources.Load("UILocal/Prefabs/GiftMessageBox") as GameObject);
        go.transform.localPosition = new Vector3(0, 10, -250);
        go.transform.localScale = Vector3.one * 0.05f;
        go.GetComponent<GiftMessage>().DailyMessageBox(giftinfo);
        return go.GetComponent<GiftMessage>();
    }

    public static GiftMessage ShowMailAttachMessage(UIPanel parentPanel, Game.Mail.Attachment giftinfo)
    {
        GameObject go = NGUITools.AddChild(parentPanel.gameObject, Resources.Load("UILocal/Prefabs/GiftMessageBox") as GameObject);
        // Same as ShowDailyMessage except the box's own UIPanel gets depth 1, which NGUI uses to
        // order this panel against other panels.
        go.GetComponent<UIPanel>().depth = 1;
        go.transform.localPosition = new Vector3(0, 10, -250);
        go.transform.localScale = Vector3.one * 0.05f;
        go.GetComponent<GiftMessage>().DailyMessageBox(giftinfo);
        return go.GetComponent<GiftMessage>();
    }

    public static GiftMessage ShowRewardTicket(UIPanel parentPanel, Game.Card card)
    {
        // Uses a separate prefab and an offset position, and fills it through RewardCardMessageBox
        // instead of DailyMessageBox.
        GameObject go = NGUITools.AddChild(parentPanel.gameObject, Resources.Load("UILocal/Prefabs/RewardIconMessageBox") as GameObject);
        go.GetComponent<UIPanel>().depth = 1;
        go.transform.localPosition = new Vector3(-100, 60, -250);
        go.transform.localScale = Vector3.one * 0.05f;
        go.GetComponent<GiftMessage>().RewardCardMessageBox(card);
        return go.GetComponent<GiftMessage>();
    }

    public void RewardCardMessageBox(Game.Card card)
    {
        // The win effect is switched off for the card reward box.
        SFX_Win.SetActive(false);
        TweenScale.Begin(gameObject, 0.2f, Vector3.one);
        title.text = CommonData.Instance.TranslatedString(506019);
        BtnLabel.text = CommonData.Instance.TranslatedString(5000014);

        SetupBtn(BtnOk, "DailyMessage");
        GameObject CardButtonM = Resources.Load("UILocal/Prefabs/cardButton") as GameObject;

        GameObject rewardExCard;
        // The card button takes the x and y of the CardBtnPos marker with its own z of -610;
        // DailyMessageBox places its reward the same way.
        rewardExCard = NGUITools.AddChild(gameObject, CardButtonM);
        rewardExCard.name = "reward";
        rewardExCard.transform.localPosition = new Vector3(CardBtnPos.transform.localPosition.x, CardBtnPos.transform.localPosition.y, -610);
        CardButton CB = rewardExCard.GetComponent<CardButton>();

        CardButton.Property CardP = new CardButton.Property();
        CardP.card = card;
        CardP.sortType = SortType.Rank;
        CardP.isBottomShow = false;
        CB.ShowCardButton(CardP, false);

        // Set after ShowCardButton, in the same order DailyMessageBox uses.
        CB.dontAddCardButtonEvent = true;
        infoLabel.text = MainUIGeneral.FormatString(5000367);
    }

    public void DailyMessageBox(Game.Mail.Attachment info)
    {
        TweenScale.Begin(gameObject, 0.2f, Vector3.one);
        title.text = CommonData.Instance.TranslatedString(506019);
        BtnLabel.text = CommonData.Instance.TranslatedString(5000014);
        SetupBtn(BtnOk, "DailyMessage");

        GameObject CardButtonM = Resources.Load("UILocal/Prefabs/cardButton") as GameObject;
        GameObject CardIconM = Resources.Load("UILocal/Prefabs/reward") as GameObject;

        Texture tt = null;

        GameObject reward;

        // Paths are indexed by the reward type below: m_Type 2 uses entry 0, 3 uses entry 1 and 4
        // uses entry 2, so the order here must match the inner switch.
        List<string> fileToMemory = new List<string>();
        fileToMemory.Add("Texture/Icon/ICON_friend");
        fileToMemory.Add("Texture/Icon/ICON_money01");
        fileToMemory.Add("UILocal/Texture/present_gold");

        ABAssetModel.Listener listener = new ABAssetModel.Listener();
        listener.onLoadComplete = this.onLoadComplete;
        listener.onLoadError = this.onLoadError;

        assetModel = new ABAssetModel();
        // The inner switch reads these textures back with GetAsset within this same call.
        assetModel.InceptTask(fileToMemory, listener, false);

        // Type 0 adds nothing and 1 shows a card built from m_ID; every other value adds the icon
        // prefab. Only 2, 3 and 4 set a texture and the labels, so any other type shows the icon
        // with a null texture and the prefab's own label text.
        switch (info.m_Type)
        {
            case 0:
                break;
            case 1:
                reward = NGUITools.AddChild(gameObject, CardButtonM);
                reward.name = "reward";
                reward.transform.localPosition = new Vector3(CardBtnPos.transform.localPosition.x, CardBtnPos.transform.localPosition.y, -610);

                CardButton CB;
                CB = reward.GetComponent<CardButton>();

                // The level background and level info children of the card button are hidden for
                // the reward view.
                reward.transform.FindChild("LV_back").gameObject.SetActive(false);
                reward.transform.FindChild("LV_Info").gameObject.SetActive(false);

                CardButton.Property CardP = new CardButton.Property();
                CardP.card = MainUIGeneral.GenerateDefaultCard(info.m_ID, false);
                CardP.sortType = SortType.Rank;
                CardP.isBottomShow = false;
                CB.ShowCardButton(CardP, false);

                GameAudioManager.PlaySound("Sound/UI/UI_Tacky_prompt");
                CB.dontAddCardButtonEvent = true;

                infoLabel.text = CommonData.Instance.TranslatedString(5001267);
                // The label is the card name, then " X " and the amount; a card named Alpha with
                // m_Amount 3 gives "Alpha X 3".
                infoLabel_2.text = MainUIGeneral.GenerateDefaultCard(info.m_ID, false).Info.Name + " X " + info.m_Amount;

                break;
            default:
                reward = NGUITools.AddChild(gameObject, CardIconM);
                reward.name = "reward";
                reward.transform.localPosition = new Vector3(CardBtnPos.transform.localPosition.x, CardBtnPos.transform.localPosition.y, -610);

                switch (info.m_Type)
                {
                    case 2:
                        tt = assetModel.GetAsset(fileToMemory[0]) as Texture;
                        infoLabel.text = CommonData.Instance.TranslatedString(5001267);
                        infoLabel_2.text = CommonData.Instance.TranslatedString(8000019) + " X " + info.m_Amount;
                        break;
                    case 3:
                        tt = assetModel.GetAsset(fileToMemory[1]) as Texture;
                        infoLabel.text = CommonData.Instance.TranslatedString(5001267);
                        infoLabel_2.text = CommonData.Instance.TranslatedString(8000017) + " X " + info.m_Amount;
                        break;
                    case 4:
                        tt = assetModel.GetAsset(fileToMemory[2]) as Texture;
                        infoLabel.text = CommonData.Instance.TranslatedString(5001267);
                        infoLabel_2.text = CommonData.Instance.TranslatedString(8000018) + " X " + info.m_Amount;
                        break;
                }

                GameAudioManager.PlaySound("Sound/UI/UI_Tacky_prompt");
                // Assigned after the inner switch, so for types without a case tt is still null
                // here.
                reward.transform.FindChild("CardTexture").GetComponent<UITexture>().mainTexture = tt;
                break;
        }
    }

    /// <summary>
    /// Adds a course-button hook, routes clicks to OnBtnClicked on this object, and adds the agree
    /// sound and a double-click preventer. courseNumber goes in as the third argument, while the
    /// second is fixed to "DailyMessage".
    /// </summary>
    private void SetupBtn(GameObject button, string courseNumber)
    {
        MainUIGeneral.AddCourseButton(button, "DailyMessage", courseNumber);
        MainUIGeneral.AddUIButtonMessage(button, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(button);
    }

    private void OnBtnClicked(GameObject src)
    {
        // Shrinks to zero over 0.2 seconds; Finish is delayed to 0.25 seconds so the tween ends
        // before the object is destroyed.
        TweenScale.Begin(gameObject, 0.2f, Vector3.zero);
        Invoke("Finish", 0.25f);
    }

    private void Finish()
    {
        // The callback runs first, then the whole box, including the reward child added under it,
        // is destroyed.
        if (OnBtnOk != null)
            OnBtnOk();

        DestroyObject(this.gameObject);

    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
