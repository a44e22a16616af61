/*
 * Shows the next-day gift panel for the quest given by GameSettings.NextDayGift. Start hides the
 * OK button unless the quest is complete and then calls Show. Show sets up the reward card and
 * either starts a once-a-second countdown (Progress) or shows the claim-ready text (Complete).
 * When the countdown reaches zero, the OK button is enabled. OnOKClick requests the reward; on
 * success it advances the tutorial, swaps cameras, raises CallModel and then OnBtnClick, and
 * destroys the panel.
 */
using UnityEngine;
using System.Collections;
using System;

public class TwoDailyGift : MonoBehaviour {

    public UILabel TitleName;
    public UILabel InfoTime;
    public UILabel InfoLabel;

    public GameObject CardButton;
    public UILabel CardName;

    public delegate void NextDailyGift();
    public NextDailyGift OnBtnClick;
    public NextDailyGift CallModel;
    public GameObject OkBtn;
    public GameObject SFX;

    void Start()
    {
        // Opens DayPassPage when a day has passed, except during training.
        if (DayPassPage.DayPast && !CourseManager.IsTraining)
        {
            Main.Instance.PageManager.PushPage("DayPassPage");
        }

        if (CommonData.Instance.QuestTable[CommonData.Instance.GameSettings.NextDayGift].status != Quest.Status.Complete)
        {
            OkBtn.SetActive(false);
        }

        Show();
    }
	// Update is called once per frame
	void Update () {
        
	}

    public void Show()
    {
		TitleName.text = CommonData.Instance.TranslatedString(5080001);
        if (CommonData.Instance.QuestTable[CommonData.Instance.GameSettings.NextDayGift].status == Quest.Status.Progress)
        {
            // Any status other than Progress or Complete leaves InfoTime unchanged.
            StartCoroutine("NextDayGiftTimeCoolDown");
        }
        else if (CommonData.Instance.QuestTable[CommonData.Instance.GameSettings.NextDayGift].status == Quest.Status.Complete)
        {
            InfoTime.text = MainUIGeneral.FormatString(5080003);
            OkBtn.SetActive(true);
			OkBtn.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(5040121);
        }

        CardButton.Property property = new CardButton.Property();
        property.card = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.QuestTable[CommonData.Instance.GameSettings.NextDayGift].rewardCardId1, false);
        property.enableState = CardEnable.Normal;
        property.isUsing = false;
        property.sortType = SortType.Rank;
        property.isLockShow = false;
        CardButton.GetComponent<CardButton>().dontAddCardButtonEvent = true;
        CardButton.GetComponent<CardButton>().ShowCardButton(property, false);
        // ButtonCard is filled by ShowCardButton, so this line must come after that call.
        CardName.text = CardButton.GetComponent<CardButton>().ButtonCard.Info.Name;
    }

    IEnumerator NextDayGiftTimeCoolDown()
    {
        do{
        // TimeSpan.ToString gives "hh:mm:ss" with an optional ".fffffff" part. For example,
        // "05:03:09.5000000" splits into 05, 03, 09 and 5000000, and only the first three parts
        // are used.
        string Countdown = DayPassPage.Countdown.ToString();
        var split = Countdown.Split(new char[] { ':', '.' });

        string seconds = split[2];
        string minutes = split[1];
        string hour = split[0];
        string totleTime = string.Format("{0}:{1}:{2}", hour, minutes, seconds);

        InfoTime.text = string.Format(MainUIGeneral.FormatString(5080002), totleTime);
        yield return new WaitForSeconds(1);
        
        }while(DayPassPage.Countdown != TimeSpan.Zero);

        if (CommonData.Instance.QuestTable[CommonData.Instance.GameSettings.NextDayGift].status != Quest.Status.Complete)
        {
            OkBtn.SetActive(true);
			OkBtn.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(5040121);
        }
    }

    void OnOKClick(GameObject src)
    {
        MessageHandler.GetQuestReward(CommonData.Instance.GameSettings.NextDayGift, (ok, msg) =>
        {   
            if (ok)
            {
                // src must carry a CourseButton so the tutorial step can advance.
                CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
                Main.Instance.topFrame.modelCamera.enabled = false;
                Main.Instance.topFrame.infomodelcamera.enabled = true;
                if (CallModel != null)
                {
                    CallModel();
                }
                GameAudioManager.PlaySound("Sound/UI/UI_Tacky_prompt");
                OkBtn.SetActive(false);
                if (OnBtnClick != null)
                {
                    OnBtnClick();
                }
                // Destroys the panel only after both callbacks have run.
                UnityEngine.Object.Destroy(gameObject);
            }
        });
    }

    /// <summary>
    /// Shows the single card with the MultiGacha display on the top frame panel at z -49. A screen
    /// click then calls OnAnimationFinish_1.
    /// </summary>
    private void SetupAnimation_1(Game.Card surpass)
    {

        CardTextureDisplay.Properties p = new CardTextureDisplay.Properties();
        p.card = new Game.Card[] { surpass };
        p.OnScreenClick = OnAnimationFinish_1;
        p.type = CardTextureDisplay.DisplayType.MultiGacha;
        
        CardTextureDisplay.Show(Main.Instance.topFrame.PagePanel.gameObject, new Vector3(0.0f, 0.0f, -49.0f), p);
        
    }

    // 比較通用的 解釋顯示卡 函數.
    private void OnAnimationFinish_1(UIPageAnimation page)
    {
        // Restores the camera states that OnOKClick swapped, pops the page stack down to index 0
        // and pushes MainPage.
        Main.Instance.topFrame.modelCamera.enabled = true;
        Main.Instance.topFrame.infomodelcamera.enabled = false;
        Main.Instance.PageManager.PopPagesTo(0);
        Main.Instance.PageManager.PushPage("MainPage");
    }

    void OnBackClick(GameObject src)
    {
        TweenScale.Begin(gameObject, 0.3f, Vector3.zero);
        // The delay matches the 0.3 s shrink tween, so the object is destroyed as the tween ends.
        Invoke("Leave", 0.3f);
    }

    void Leave()
    {
        UnityEngine.Object.Destroy(gameObject);
    }
}
