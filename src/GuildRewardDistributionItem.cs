/*
 * Shows one guild member row in a gift distribution list and lets the guild master give a gift to
 * that member. SetItem fills the labels from a GuildMemberState. It shows the give button only to
 * the master while the shared GuildMessageContent still has Quantity left, and it spawns a card
 * button whose click message is rewired half a second later. Clicking the give button sends
 * PassGuildGift for the member's account and GiftId. OnPassGuildGift then decrements
 * content.Quantity and refreshes whichever host holds the content: a GuildRewardItem's main page
 * or a GuildRewardPage's panel.
 */
using UnityEngine;

public class GuildRewardDistributionItem : MonoBehaviour
{
    public GameObject CardButtonPref;
    [SerializeField]
    UILabel GuildLV;
    [SerializeField]
    UILabel GuildOnlineTime;
    [SerializeField]
    UILabel GuildPower;
    [SerializeField]
    UILabel GuildMemberName;
    [SerializeField]
    UILabel GuildProcess;
    [SerializeField]
    UILabel GuildMemberJob;
    [SerializeField]
    GameObject btn;
    [SerializeField]
    UILabel btnName;
    public GameObject parent;

    [SerializeField]
    GameObject Card;
    public string infoID;

    [SerializeField]
    private UISprite RankSprite1;
    [SerializeField]
    private UISprite RankSprite2;
    public GuildMessageContent content;

    public long AccountID;
    public int GiftId;
    public long appTime;

	/// <summary>
	/// Member shown by this row, set in SetItem; ChangeJob writes the job back into it, so
	/// ChangeJob needs SetItem to have run first.
	/// </summary>
	GuildMemberState target;
    string catagory = "GuildMainPage";

    Game.Card getCard;
    public int rank;
    string CardId = string.Empty;

    GuildJob gJob = GuildJob.NormalMember;
    void Start()
    {
        SetupBtn(btn, "Interaction");
        SetupInfo();
    }

    void SetupInfo()
    {
        btnName.text = CommonData.Instance.TranslatedString(5061044);
    }

    void Update()
    {
    }

    public void SetItem(GuildMemberState gms)
    {
		target = gms;
        appTime = gms.appTime;
        GuildPower.text =  CommonData.Instance.TranslatedString(5000261) + " " + gms.PvpPower;
        GuildLV.text = gms.Level.ToString();
        GuildMemberName.text = gms.GetPlayerName;
        GuildProcess.text =  CommonData.Instance.TranslatedString(5061045) + " " + gms.ActivityPoint;
        // Hidden by default; content.Quantity is only read when the player is master, and the
        // button appears only while at least one gift remains.
        btn.SetActive(false);
        if (Game.GameApp.Instance.SelfData.GuildData.IsMaster)
        {
            if (content.Quantity > 0)
            {
                btn.SetActive(true);
            }
        }
        gJob = gms.Getjob;
        ChangeJob(gJob);
        GuildOnlineTime.text = string.Empty;
        AccountID = target.GetAccountID;

        //setup card button 
        var jobj = target.CardLeader;
        if (CardButtonPref != null)
        {
            // Every SetItem call adds another card button child at this fixed local offset;
            // nothing here removes an earlier one.
            GameObject c = NGUITools.AddChild(gameObject, CardButtonPref);
            Card = c;
            c.transform.localPosition = new Vector3(-225, 10, 0);
            if (Card != null)
            {
                CardButton cb = Card.GetComponent<CardButton>();
                getCard = Guild.GetGuildMemberCard(jobj);

                cb.ShowGuildMemberCardButton(getCard, true);
                // SelfData.AccountID is a string, so it is parsed to compare with the member's
                // long ID. The player's own row routes card clicks to OnSelfCardBtnClick and other
                // rows to OnCardBtnClick. Both calls go through Invoke by method name, so renaming
                // those methods breaks them without a compile error.
                if (AccountID == long.Parse(Game.GameApp.Instance.SelfData.AccountID))
                {
                    Invoke("RunChangeSelfCardBtnMessage", 0.5f);
                }
                else
                {
                    Invoke("RunChangeCardBtnMessage", 0.5f);
                }
            }
        }
    }

    /// <summary>
    /// Draws the rank with digit sprites: 7 gives sprite one "7" with sprite two hidden, 42 gives
    /// "4" and "2", and anything above 99, such as 150, sets both to "9" and leaves their enabled
    /// flags as they were.
    /// </summary>
    public void RankTextureDigits(int rank)
    {
        this.rank = rank;
        if(rank > 99)
        {
            RankSprite1.spriteName = RankSprite2.spriteName = "9";
            return;
        }

        if(rank < 10)
        {
            RankSprite1.spriteName = (rank % 10).ToString();
            RankSprite1.enabled = true;
            RankSprite2.enabled = false;
            return;
        }

        if (rank < 100)
        {
            RankSprite1.spriteName = (rank / 10).ToString();
            RankSprite2.spriteName = (rank % 10).ToString();
            RankSprite1.enabled = true;
            RankSprite2.enabled = true;
            return;
        }
    }

    public void RunChangeCardBtnMessage()
    {
        if (Card != null)
        {
            Card.GetComponent<CardButton>().ChangeCardButtonMessage(parent, "OnCardBtnClick");
        }
    }

    public void RunChangeSelfCardBtnMessage()
    {
        if (Card != null)
        {
            // The player's own card InfoID goes into the static GuildMainPage.TargetInfoId before
            // the click message is rewired.
            GuildMainPage.TargetInfoId = getCard.InfoID;
            Card.GetComponent<CardButton>().ChangeCardButtonMessage(parent, "OnSelfCardBtnClick");
        }
    }

	/// <summary>
	/// Maps the job to a translated title. None clears the label, and any job not listed gets the
	/// same text as NormalMember.
	/// </summary>
	public void ChangeJob(GuildJob job)
	{
        switch (job)
        {
            case GuildJob.None:
                GuildMemberJob.text = string.Empty;
                break;
            case GuildJob.Master:
                GuildMemberJob.text = CommonData.Instance.TranslatedString(5061052);
                break;
            case GuildJob.NormalMember:
                GuildMemberJob.text = CommonData.Instance.TranslatedString(5061054);
                break;
            case GuildJob.VicePresident:
                GuildMemberJob.text = CommonData.Instance.TranslatedString(5061053);
                break;
            default:
                GuildMemberJob.text = CommonData.Instance.TranslatedString(5061054);
                break;
        }
        target.Getjob = job;
	}

    #region Setup
    /// <summary>
    /// Clearing onClick first leaves OnBtnClick as the only delegate, even if setup runs again.
    /// </summary>
    void SetupBtn(GameObject button, string courseNumber)
    {
        UIButton btn = button.GetComponent<UIButton>();
        btn.onClick.Clear();
        EventDelegate.Add(btn.onClick, OnBtnClick);
        MainUIGeneral.AddCourseButton(button, catagory, courseNumber);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(button);
    }

    void OnBtnClick()
    {
        // UIButton.current is the button raising the event, so one handler serves every button set
        // up here.
        GameObject obj = UIButton.current.gameObject;
        OnBtnClicked(obj);
    }
    #endregion

    public void OnBtnClicked(GameObject src)
    {
        // IsClickBtn is a click lock shared through SelfData with other items; while it is set,
        // clicks do nothing here.
        if(!Game.GameApp.Instance.SelfData.IsClickBtn)
		{
        Game.GameApp.Instance.SelfData.IsClickBtn = true;
        Main.Instance.BtnClickCD();

            CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
        
            if (src == btn)
            {
                // The reply listener is one shared slot, so it is assigned just before the
                // request; a later assignment from another item replaces it.
                Game.GameApp.Instance.MsgHandler.Listener.OnPassGuildGift =  OnPassGuildGift;
                Game.GameApp.Instance.MsgHandler.PassGuildGift(target.GetAccountID,GiftId);
            }

        }
    }

    void OnPassGuildGift(WebMsg msg)
    {
        var msgg = msg as Game.PassGuildGift;


        // On success one gift is used. At zero, CancelFun closes the content before the host
        // refreshes; otherwise the distribution UI is redrawn first.
        if (msgg._result)
        {
            if (content != null)
            {
                content.Quantity--;
                if (content.Quantity == 0)
                {
                    content.CancelFun();
                    if (content.parent != null)
                    {
                        if (content.parent.GetComponent<GuildRewardItem>() != null) {
                            content.parent.GetComponent<GuildRewardItem>().parent.GetComponent<GuildMainPage>().RefreshReward();
                        }
                        else if (content.parent.GetComponent<GuildRewardPage>() != null) {  
                            content.parent.GetComponent<GuildRewardPage>().contents.GetComponent<GuildRewardPanel>().SetUp();
                        }
                    }
                }
                else {
                    content.RefreshRewardDistriUI();
                    if (content.parent != null)
                    {
                        if (content.parent.GetComponent<GuildRewardItem>() != null)
                        {
                            content.parent.GetComponent<GuildRewardItem>().parent.GetComponent<GuildMainPage>().RefreshReward();
                        }
                        else if (content.parent.GetComponent<GuildRewardPage>() != null)
                        {
                            content.parent.GetComponent<GuildRewardPage>().contents.GetComponent<GuildRewardPanel>().SetUp();
                        }
                    }
                }
            }
            // A successful pass clears the player's own application flags.
            Game.GameApp.Instance.SelfData.GuildData.hasApply = false;
            Game.GameApp.Instance.SelfData.GuildData.hasApplyId = 0;
        }
        else {
            // On failure the error shows on the host's panel, and then the content is closed.
            if (content.parent != null)
            {
                if (content.parent.GetComponent<GuildRewardItem>() != null)
                {
                    Guild.ShowGuildErrorMsg(content.parent.GetComponent<GuildRewardItem>().parent.GetComponent<GuildMainPage>().PagePanel, msgg._error);
                }
                else if (content.parent.GetComponent<GuildRewardPage>() != null)
                {
                    Guild.ShowGuildErrorMsg(content.parent.GetComponent<GuildRewardPage>().contents.GetComponent<UIPanel>(), msgg._error);
                }
            }
            content.CancelFun();
        }
    }
}
