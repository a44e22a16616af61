/*
 * Shows one donation option card in the guild donation popup, for silver, gold or rich donation.
 * SetupType picks the card's slot and loads an exp, coin and price triple from GameSettings, and
 * the coin-icon setters end in RefreshUI. RefreshUI compares the player's silver or gold against
 * the price to choose the button background and the canUseClickDonate flag. A click passes the
 * shared IsClickBtn lock and then either donates through the parent GuildDonateItem (gold and rich
 * ask for confirmation first) or offers a store page when the player cannot pay. The parent must
 * be assigned before the card is clicked.
 */
using UnityEngine;
using System;
using Game;

public class GuildDonateExpItem : MonoBehaviour
{
    /// <summary>
    /// Course category under which SetupBtn registers the button with
    /// MainUIGeneral.AddCourseButton.
    /// </summary>
    private string catagory = "GuildDonateExpItem";
    public UILabel title;
    public UILabel expValue;
    public UILabel coinValue;
    public UISprite priceIcon;
    public UILabel priceValue;
    public GameObject btn;
    public UILabel btnName;
    public UISprite btnBG;
    /// <summary>
    /// Computed by RefreshUI from the player's coins against price and read by OnBtnClicked to
    /// choose between donating and a store prompt; it starts true, so a card of type None stays
    /// clickable.
    /// </summary>
    private bool canUseClickDonate = true;

    public choiceType choiceItemType;
    /// <summary>
    /// The row that created this card; donations and the limit message go through its
    /// GuildDonateItem component, and while it is null the affordable branch does nothing.
    /// </summary>
    public GameObject parent;

    /// <summary>
    /// The integer value (None 0, Silver 1, Gold 2, Rich 3) is what GuildDonateItem.RunDonate sends
    /// to the server as the donation type.
    /// </summary>
    public enum choiceType
    {
        None,
        GuildSilverDonate,
        GuildGoldDonate,
        GuildRichDonate,
    }

    private int exp;
    private int coin;
    private int price;

    void Start()
    {
        SetupBtn(btn, "Interaction");
        // The label stays hidden for the first frame and is shown again by CDaemon one frame after
        // its text is set.
        btnName.enabled = false;

        btnName.text = CommonData.Instance.TranslatedString(5061028);

        CDaemon.CallAfterOneFrame(
        delegate
        {
            btnName.enabled = true;
        });
    }

    /// <summary>
    /// Each case puts the card in its own slot (x of -253.85, 0 or 253.85), fills the labels from
    /// the matching GameSettings triple and picks the price icon. The icon setters end in
    /// RefreshUI, so affordability is known as soon as the type is set, and None changes nothing
    /// but the stored type.
    /// </summary>
    public void SetupType(choiceType ctype)
    {
        choiceItemType = ctype;
        switch (choiceItemType)
        {
            case choiceType.GuildSilverDonate:
                gameObject.transform.localPosition = new Vector3(-253.85f, 0, 0);
                SetupInfo(CommonData.Instance.TranslatedString(5090106), GameSettings.Instance.GuildSilverDonate(0), GameSettings.Instance.GuildSilverDonate(1), GameSettings.Instance.GuildSilverDonate(2));
                SetupSilverCoin();
                break;
            case choiceType.GuildGoldDonate:
                gameObject.transform.localPosition = new Vector3(0, 0, 0);
                SetupInfo(CommonData.Instance.TranslatedString(5090107), GameSettings.Instance.GuildGoldDonate(0), GameSettings.Instance.GuildGoldDonate(1), GameSettings.Instance.GuildGoldDonate(2));
                SetupGoldCoin();
                break;
            case choiceType.GuildRichDonate:
                gameObject.transform.localPosition = new Vector3(253.85f, 0, 0);
                SetupInfo(CommonData.Instance.TranslatedString(5090108), GameSettings.Instance.GuildRichDonate(0), GameSettings.Instance.GuildRichDonate(1), GameSettings.Instance.GuildRichDonate(2));
                SetupGoldCoin();
                break;
        }
    }

    /// <summary>
    /// The triples are passed in the order exp, coin, price, the same order in which
    /// GuildDonateItem.GetDonateReward applies them; the stored price is later used by RefreshUI
    /// and the gold confirmation text.
    /// </summary>
    public void SetupInfo(string titleInfo, int setExp, int setCoin, int setPrice)
    {
        title.text = titleInfo;
        exp = setExp;
        coin = setCoin;
        price = setPrice;

        expValue.text = exp.ToString();
        coinValue.text = coin.ToString();
        priceValue.text = price.ToString();
    }

    /// <summary>
    /// Sets the square silver icon and then re-checks affordability; SetupGoldCoin differs only in
    /// sprite and a 67-pixel width.
    /// </summary>
    public void SetupSilverCoin()
    {
        priceIcon.spriteName = "kf_n1_p005";
        priceIcon.width = 52;
        priceIcon.height = 52;

        RefreshUI();
    }

    public void SetupGoldCoin()
    {
        priceIcon.spriteName = "kf_n1_p006";
        priceIcon.width = 67;
        priceIcon.height = 52;

        RefreshUI();
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Silver is checked against SilverCoin, and Gold and Rich against GoldCoin, with a strict
    /// less-than: with a price of 100, 80 coins marks the card unaffordable and exactly 100 allows
    /// it. The parent calls this again after each successful donation, and the buy-money callback
    /// also reaches it.
    /// </summary>
    public void RefreshUI()
    {
        switch (choiceItemType)
        {
            case choiceType.GuildSilverDonate:
                if (Game.GameApp.Instance.SelfData.SilverCoin < price)
                {
                    btnBG.spriteName = "kf_n1_p015";
                    canUseClickDonate = false;
                }
                else
                {
                    btnBG.spriteName = "kf_n1_p013";
                    canUseClickDonate = true;
                }
                break;
            case choiceType.GuildGoldDonate:
                if (Game.GameApp.Instance.SelfData.GoldCoin < price)
                {
                    btnBG.spriteName = "kf_n1_p015";
                    canUseClickDonate = false;
                }
                else
                {
                    btnBG.spriteName = "kf_n1_p013";
                    canUseClickDonate = true;
                }
                break;
            case choiceType.GuildRichDonate:
                if (Game.GameApp.Instance.SelfData.GoldCoin < price)
                {
                    btnBG.spriteName = "kf_n1_p015";
                    canUseClickDonate = false;
                }
                else
                {
                    btnBG.spriteName = "kf_n1_p013";
                    canUseClickDonate = true;
                }
                break;
        }
    }

    /// <summary>
    /// Clears existing onClick handlers so OnBtnClick is attached once, then registers the course
    /// step, the click sound and the double-click preventer.
    /// </summary>
    private void SetupBtn(GameObject button, string courseNumber)
    {
        UIButton uiButton = button.GetComponent<UIButton>();
        uiButton.onClick.Clear();
        EventDelegate.Add(uiButton.onClick, OnBtnClick);
        MainUIGeneral.AddCourseButton(button, catagory, courseNumber);

        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);

        //connect double click button press prevention between UICamera and UIButton
        MainUIGeneral.AddDoubleClickPreventer(button);
    }

    void OnBtnClick()
    {
        GameObject src = UIButton.current.gameObject;
        OnBtnClicked(src);
    }

    /// <summary>
    /// Runs only while the shared IsClickBtn flag is false; it sets the flag and starts Main's
    /// click cooldown, and then advances the course with the button's CourseButton.
    /// </summary>
    public void OnBtnClicked(GameObject src)
    {
        if (Game.GameApp.Instance.SelfData.IsClickBtn == false)
        {
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();

            CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());

            if (src == btn)
            {
                // The shared CanDonateTimes count is checked against GameSettings.GuildDonateTimes
                // first, and at the limit the parent closes the popup and shows the limit message.
                // Silver donates at once, while Gold and Rich open a confirmation box formatted
                // with the price and current gold whose confirm button calls UseGoldDonate.
                if (canUseClickDonate)
                {
                    switch (choiceItemType)
                    {
                        case choiceType.GuildSilverDonate:
                            if (parent != null)
                            {
                                if (GuildDonateItem.CanDonateTimes < GameSettings.Instance.GuildDonateTimes)
                                {
                                    parent.GetComponent<GuildDonateItem>().RunDonate(choiceItemType);
                                }
                                else
                                {
                                    parent.GetComponent<GuildDonateItem>().ShowDonateLimitMsg();
                                }
                            }
                            break;
                        case choiceType.GuildGoldDonate:
                            if (parent != null)
                            {
                                if (GuildDonateItem.CanDonateTimes < GameSettings.Instance.GuildDonateTimes)
                                {
                                    UIMessageBox.Show(Main.Instance.topFrame.PagePanel, CommonData.Instance.TranslatedString(5000031), string.Format(MainUIGeneral.FormatString(5090110), price, Game.GameApp.Instance.SelfData.GoldCoin), CommonData.Instance.TranslatedString(5000660), UseGoldDonate, CommonData.Instance.TranslatedString(5000661), null);
                                }
                                else
                                {
                                    parent.GetComponent<GuildDonateItem>().ShowDonateLimitMsg();
                                }
                            }
                            break;
                        case choiceType.GuildRichDonate:
                            if (parent != null)
                            {
                                if (GuildDonateItem.CanDonateTimes < GameSettings.Instance.GuildDonateTimes)
                                {
                                    UIMessageBox.Show(Main.Instance.topFrame.PagePanel, CommonData.Instance.TranslatedString(5000031), string.Format(MainUIGeneral.FormatString(5090111), price, Game.GameApp.Instance.SelfData.GoldCoin), CommonData.Instance.TranslatedString(5000660), UseGoldDonate, CommonData.Instance.TranslatedString(5000661), null);
                                }
                                else
                                {
                                    parent.GetComponent<GuildDonateItem>().ShowDonateLimitMsg();
                                }
                            }
                            break;
                    }
                }
                else
                {
                    // When the player cannot pay, silver leads to the buy-money prompt and gold or
                    // rich to the gold store prompt; these boxes take translation ids and have no
                    // cancel action.
                    switch (choiceItemType)
                    {
                        case choiceType.GuildSilverDonate:
                            UIMessageBox.Show(Main.Instance.topFrame.PagePanel, 5000031, 5061124, 5000660, new System.Action(EnterStoreBuyMoneyPage), 5000661, null);
                            break;
                        case choiceType.GuildGoldDonate:
                            UIMessageBox.Show(Main.Instance.topFrame.PagePanel, 5000031, 5061125, 5000660, new System.Action(EnterVipStorePage), 5000661, null);
                            break;
                        case choiceType.GuildRichDonate:
                            UIMessageBox.Show(Main.Instance.topFrame.PagePanel, 5000031, 5061125, 5000660, new System.Action(EnterVipStorePage), 5000661, null);
                            break;
                    }
                }

            }
        }
    }

    /// <summary>
    /// Does not recheck the donation count, because OnBtnClicked did that before opening the
    /// confirmation box.
    /// </summary>
    private void UseGoldDonate()
    {
        if (parent != null)
        {
            parent.GetComponent<GuildDonateItem>().RunDonate(choiceItemType);
        }
    }

    /// <summary>
    /// Passes RefreshUI as the callback, so this card's button state can be recomputed after
    /// buying.
    /// </summary>
    public void EnterStoreBuyMoneyPage()
    {
        Main.Instance.topFrame.BuyMoneyMessage(RefreshUI);
    }

    /// <summary>
    /// Resets the static GuildMainPage.m_iCamp to 0 before opening the gold purchase; with a null
    /// callback the card keeps its state until the parent refreshes it.
    /// </summary>
    public void EnterVipStorePage()
    {
        GuildMainPage.m_iCamp = 0;
        Main.Instance.topFrame.BuyGoldMessage(null);
    }
}
