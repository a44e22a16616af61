/*
 * Shows one invite reward row and handles its claim. ShowQuestItem reads the entry's name, text
 * and up to three rewards from InviteTable by id. It parses the entry's icon field as the target
 * count and compares it with the player's InvitePlayerCounts. The result picks one of three looks:
 * target not reached, reachable and claimable, or already claimed according to the static
 * RewardedList. A claim asks the top frame to grant rewardAmount1, adds that amount to GoldCoin,
 * shrinks the owning page, and then asks the top frame to record the claim before adding the id to
 * RewardedList and raising OnRefrash.
 */
using System.Collections.Generic;
using UnityEngine;


public class RewardItem : MonoBehaviour
{
    #region UI Card
    /// <summary>
    /// Prefabs that are cloned once for each card reward and each non-card reward.
    /// </summary>
    public GameObject CardButton;
    public GameObject RewardSprite;
    #endregion

    public UISprite BackGround;
    public UITexture TitleTexture;
    public UILabel TitleLabel;
    public UILabel InfoLabel;
    public UILabel ProgressLabel;
    /// <summary>
    /// Slots 0 to 2 match rewards 1 to 3, both for the icon position and for its amount label.
    /// </summary>
    public List<GameObject> IconPostions;
    public List<UILabel> IconAmounts;
    public GameObject CheckBtn;
    public GameObject newPoint;
    public delegate void QuestPushCallBack(string page);
    /// <summary>
    /// Set by InviteRewardPage when it builds the row.
    /// </summary>
    public QuestPushCallBack OnPushFunction;
    public delegate void QuestPushToBuy();
    public QuestPushToBuy OnPushBuyMoney;
    public QuestPushToBuy OnRefrash;
    public UILabel BtnLabel;
    public UISprite BtnSprite;
    public UISprite ProgressSprite;
    public static string[] GoldItem = { "50", "100", "200", "300", "400", "500", "600", "800" };
    public UITexture IconSprite;
    public UILabel IconLabel;
    /// <summary>
    /// The page object that is told to shrink after a claim, and the panel that hosts the reward
    /// message.
    /// </summary>
    public GameObject QuestPage;
    [HideInInspector]
    public GameObject QuestPanel;
    private int questID;
    private int progressValue;
    private int targetValue;
    private Invite.InviteEntry itemTarget;
    /// <summary>
    /// The player's level at click time, passed on to RewardMessageBox.
    /// </summary>
    public int btnLevel;
    /// <summary>
    /// Shared by every row and page. It is filled from the stored record by InviteRewardPage and
    /// after each recorded claim, and entries are only ever added.
    /// </summary>
    public static List<int> RewardedList = new List<int>();

    /// <summary>
    /// The index order matches ShowRewordSprite: Silver, Gold, Exp, Ticket.
    /// </summary>
    string[] RewordIcon = { "kf_k04_p08", "kf_k06_p05", "kf_k01_p10", "kf_k06_p01" };
    string LoadTexture = "Texture/Icon/";

    /// <summary>
    /// Example: with 2 invites and an icon field of "5", the progress label reads "2/5". Target and
    /// progress must both be set before SpriteChange reads them, and a non-numeric icon field makes
    /// int.Parse throw.
    /// </summary>
    public void ShowQuestItem(Invite.InviteEntry sender)
    {
        itemTarget = sender;
        questID = sender.id;
        TitleLabel.text = CommonData.Instance.InviteTable[questID].name;
        InfoLabel.text = string.Format(MainUIGeneral.FormatString(CommonData.Instance.InviteTable[questID].description),
                                       CommonData.Instance.InviteTable[questID].icon, CommonData.Instance.InviteTable[questID].gotoPage);
        ProgressLabel.text = Game.GameApp.Instance.SelfData.InvitePlayerCounts + "/" + CommonData.Instance.InviteTable[questID].icon;
        SetupBtn(CheckBtn, 5000031, "CheckBtn");
        SetUpItem();

        progressValue = Game.GameApp.Instance.SelfData.InvitePlayerCounts;
        targetValue = int.Parse(CommonData.Instance.InviteTable[questID].icon);
        SpriteChange();
    }

    /// <summary>
    /// Reaching the target uses &gt;=, so 5 of 5 counts as reached. A claimed row hides the button
    /// and progress sprite and shows the icon. An unclaimed reached row restyles the button. An
    /// unreached row hides the button and shows the progress sprite.
    /// </summary>
    void SpriteChange()
    {
        UIImageButton Ibtn = CheckBtn.GetComponent<UIImageButton>();

        if (progressValue >= targetValue)
        {
            if (RewardedList.Contains(questID)) 
            {
                BackGround.spriteName = "kf_k05_p05a";
                CheckBtn.SetActive(false);
                ProgressSprite.enabled = false;
                IconSprite.enabled = true;
                IconLabel.enabled = true;
            }
            else {
                BackGround.spriteName = "kf_k05_p05y";
                Ibtn.normalSprite = Ibtn.hoverSprite = Ibtn.disabledSprite = "kf_button_p020_normal";
                Ibtn.pressedSprite = "kf_button_p020_pressed";
                BtnSprite.spriteName = "kf_button_p020_normal";
                BtnLabel.text = CommonData.Instance.TranslatedString(5040121);
            }
        }
        else
        {
            BackGround.spriteName = "kf_k05_p05a";
            CheckBtn.SetActive(false);
            ProgressSprite.enabled = true;
        }
    }


    #region Rewards
    /// <summary>
    /// Only reward 1 sets TitleTexture, chosen by its type. Any type other than Card, Gold, Silver,
    /// Exp or Ticket falls back to a default texture. A slot whose type is None gets a blank
    /// amount.
    /// </summary>
    private void SetUpItem() 
    {

        if (CommonData.Instance.InviteTable[questID].rewardType1 != Invite.Reward.None)
        {
            if (CommonData.Instance.InviteTable[questID].rewardType1 == Invite.Reward.Card)
            {
                TitleTexture.mainTexture = Resources.Load(LoadTexture + "kf_o_015_1") as Texture;
                ShowRewordCard(CommonData.Instance.InviteTable[questID].rewardCardId1, 0);
            }
            else
            {
                if (CommonData.Instance.InviteTable[questID].rewardType1 == Invite.Reward.Gold)
                {
                    TitleTexture.mainTexture = Resources.Load(LoadTexture + "Quest13") as Texture;
                }
                else if (CommonData.Instance.InviteTable[questID].rewardType1 == Invite.Reward.Silver)
                {
                    TitleTexture.mainTexture = Resources.Load(LoadTexture + "Quest14") as Texture;
                }
                else if (CommonData.Instance.InviteTable[questID].rewardType1 == Invite.Reward.Exp)
                {
                    TitleTexture.mainTexture = Resources.Load(LoadTexture + "Quest18") as Texture;
                }
                else if (CommonData.Instance.InviteTable[questID].rewardType1 == Invite.Reward.Ticket)
                {
                    TitleTexture.mainTexture = Resources.Load(LoadTexture + "kf_m_044_1") as Texture;
                }
                else
                {
                    TitleTexture.mainTexture = Resources.Load(LoadTexture + "kf_o_024_1") as Texture;
                }
                ShowRewordSprite(CommonData.Instance.InviteTable[questID].rewardType1, 0);
            }
            // The amount is shown for card rewards as well as sprite rewards.
            IconAmounts[0].text = CommonData.Instance.InviteTable[questID].rewardAmount1.ToString();
        }
        else
        {
            IconAmounts[0].text = string.Empty;
        }


        if (CommonData.Instance.InviteTable[questID].rewardType2 != Invite.Reward.None)
        {
            if (CommonData.Instance.InviteTable[questID].rewardType2 == Invite.Reward.Card)
            {
                ShowRewordCard(CommonData.Instance.InviteTable[questID].rewardCardId2, 1);
            }
            else
            {
                ShowRewordSprite(CommonData.Instance.InviteTable[questID].rewardType2, 1);
            }
            IconAmounts[1].text = CommonData.Instance.InviteTable[questID].rewardAmount2.ToString();
        }
        else
        {
            IconAmounts[1].text = string.Empty;
        }

        if (CommonData.Instance.InviteTable[questID].rewardType3 != Invite.Reward.None)
        {
            if (CommonData.Instance.InviteTable[questID].rewardType3 == Invite.Reward.Card)
            {
                ShowRewordCard(CommonData.Instance.InviteTable[questID].rewardCardId3, 2);
            }
            else
            {
                ShowRewordSprite(CommonData.Instance.InviteTable[questID].rewardType3, 2);
            }
            IconAmounts[2].text = CommonData.Instance.InviteTable[questID].rewardAmount3.ToString();
        }
        else
        {
            IconAmounts[2].text = string.Empty;
        }
        ProgressSprite.atlas =  Resources.Load(CommonData.TranslatedLocalizedPath("UILocal/AtlasObject/Name", true)) as UIAtlas;
        ProgressSprite.spriteName = "kf_title_p19";
    }

    /// <summary>
    /// Does nothing if no prefab is assigned. The click message is added disabled and
    /// dontAddCardButtonEvent is set, so the clone does not react like a normal card button. The
    /// clone is scaled to 0.35 and placed at the slot.
    /// </summary>
    void ShowRewordCard(int cardID, int order) 
    {
        if (null != CardButton)
        {
            GameObject go = NGUITools.AddChild(gameObject, CardButton);
            UIButtonMessageEx msg = go.AddComponent<UIButtonMessageEx>();
            msg.enabled = false;
            MainUIGeneral.AddDoubleClickPreventer(go);
            CardButton cardbtn = go.GetComponent<CardButton>();
            CardButton.Property cardInfo = new CardButton.Property();
            cardInfo.card = MainUIGeneral.GenerateDefaultCard(cardID, false);
            cardInfo.enableState = CardEnable.Normal;
            cardInfo.isUsing = false;
            cardInfo.sortType = SortType.Rank;
            cardInfo.isLockShow = false;
            cardbtn.ShowCardButton(cardInfo, false);
            cardbtn.dontAddCardButtonEvent = true;
            cardbtn.cardLV.enabled = false;
            cardbtn.cardLVBackGround.enabled = false;
            go.transform.localScale = Vector3.one * 0.35f;
            go.transform.localPosition = IconPostions[order].transform.localPosition;
        }
    }

    /// <summary>
    /// The sprite is always cloned, but any type outside the four cases keeps its prefab sprite and
    /// position. MakePixelPerfect resets the size, so the 0.7 scale must come after it; Exp is left
    /// unscaled.
    /// </summary>
    void ShowRewordSprite(Invite.Reward type, int order)
    {
        GameObject go = NGUITools.AddChild(gameObject, RewardSprite);
        UISprite Icon = go.GetComponent<UISprite>();
        switch (type)
        {
            case Invite.Reward.Silver:
                Icon.spriteName = RewordIcon[0];
                Icon.MakePixelPerfect();
                Icon.gameObject.transform.localScale *= 0.7f;
                Icon.gameObject.transform.localPosition = IconPostions[order].transform.localPosition;
                break;
            case Invite.Reward.Gold:
                Icon.spriteName = RewordIcon[1];
                Icon.MakePixelPerfect();
                Icon.gameObject.transform.localScale *= 0.7f;
                Icon.gameObject.transform.localPosition = IconPostions[order].transform.localPosition;
                break;
            case Invite.Reward.Exp:
                Icon.spriteName = RewordIcon[2];
                Icon.MakePixelPerfect();
                Icon.gameObject.transform.localPosition = IconPostions[order].transform.localPosition;
                break;
            case Invite.Reward.Ticket:
                Icon.spriteName = RewordIcon[3];
                Icon.MakePixelPerfect();
                Icon.gameObject.transform.localScale *= 0.7f;
                Icon.gameObject.transform.localPosition = IconPostions[order].transform.localPosition;
                break;
        }
    }
    #endregion 
    /// <summary>
    /// Expects a child named "Label" on the button, and routes clicks to this row's OnBtnClicked.
    /// </summary>
    void SetupBtn(GameObject button, int textID, string courseNumber)
    {
        button.transform.FindChild("Label").GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(textID);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddCourseButton(button, "mainpage", courseNumber);
        MainUIGeneral.AddUIButtonMessage(button, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddDoubleClickPreventer(button);
    }

    /// <summary>
    /// Places ProgressLabel 30 units right of InfoLabel's bounds, at y 0. Example: InfoLabel at x
    /// -100 with width 200 puts ProgressLabel at x 130.
    /// </summary>
    void LabelPos()
    {
        Vector3 TargetPos = InfoLabel.transform.localPosition;
        TargetPos.x += NGUIMath.CalculateRelativeWidgetBounds(InfoLabel.transform.parent, InfoLabel.transform).size.x + 30;
        TargetPos.y = 0;
        ProgressLabel.transform.localPosition = TargetPos;
    }

    /// <summary>
    /// Only rewardAmount1 is sent with the request, and AfterGetInviteReward runs once the top
    /// frame finishes.
    /// </summary>
    private void OnBtnClicked(GameObject src)
    {
        int PlayerLevel = Game.GameApp.Instance.SelfData.Level;
        btnLevel = PlayerLevel;
        Debug.Log("click questId:" + questID);
        Main.Instance.topFrame.GetInviteReward(itemTarget.rewardAmount1, new System.Action(AfterGetInviteReward));
    }

    /// <summary>
    /// Adds the granted amount to GoldCoin locally, shrinks the owning page if one is set, and then
    /// asks for the claim to be recorded.
    /// </summary>
    private void AfterGetInviteReward() 
    {
        Debug.Log("AfterGetInviteReward");
        Game.GameApp.Instance.SelfData.GoldCoin += itemTarget.rewardAmount1;
        RewardMessageBox.ShowQuestMessage(QuestPanel.GetComponent<UIPanel>(), questID, QuestPage, btnLevel, gameObject);
        if (QuestPage != null)
        {
            InviteRewardPage questpage = QuestPage.GetComponent<InviteRewardPage>();
            questpage.GetReward(true);
        }
        Main.Instance.topFrame.updateInviteCodePlayerRewardRecord(questID, new System.Action(AfterUpdatePlayerRewardRecord));        
    }

    /// <summary>
    /// Adds the id only once. OnRefrash then lets the page destroy its rows, this one included.
    /// </summary>
    private void AfterUpdatePlayerRewardRecord() 
    {
        Debug.Log("AfterGetInviteReward");
        if (!RewardedList.Contains(questID)) {
            RewardedList.Add(questID);
        }
        if (OnRefrash != null)
        {
            OnRefrash.Invoke();
        }
    }

    void Start () {
	
	}
	
	void Update () {

    }
}
