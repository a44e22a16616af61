/*
 * Shows one guild member row on the guild main page. SetItem fills the labels, shows the quit
 * button on the viewer's own row and the interact button on others, and adds a card button whose
 * click target is changed after 0.5 s. Both buttons go through OnBtnClicked, which is guarded by a
 * global click flag. Leaving runs confirm box, LeaveGuild request, success box, then ToMainPage,
 * which clears guild data and returns to the main page after 12 frames.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using Game;

public class GuildMemberItem : MonoBehaviour
{
    public GameObject CardButtonPref;

    [SerializeField]
    private UILabel GuildLV;
    [SerializeField]
    private UILabel GuildOnlineTime;
    [SerializeField]
    private UILabel GuildPower;
    [SerializeField]
    private UILabel GuildMemberName;
    [SerializeField]
    private UILabel GuildProcess;
    [SerializeField]
    private UILabel GuildMemberJob;

    /// <summary>
    /// Kept in step with target by ChangeJob.
    /// </summary>
    private GuildJob gJob = GuildJob.NormalMember;

    private List<string> FriendsList = new List<string>();
	private bool isFriend = false;
    [SerializeField]
    private GameObject actBtn;
    [SerializeField]
    private GameObject quitBtn;
    [SerializeField]
    private UILabel btnName;
    [SerializeField]
    private UILabel QuitBtnName;


    /// <summary>
    /// Must hold a GuildMainPage; the click handlers, leave flow and master check all read it.
    /// </summary>
    public GameObject parent;
    [SerializeField]
    private GameObject Card;
    public string infoID;
    private string catagory = "GuildMainPage";

    private string CardId = string.Empty;
    public long AccountID;

    /// <summary>
    /// Set by SetItem; GetCardData, ChangeJob and the click handlers use it.
    /// </summary>
    private GuildMemberState target;

    private Game.Card getCard;
    // Use this for initialization
    void Start()
    {
        // Both buttons share OnBtnClick and are registered as course buttons "Interaction" and
        // "Quit".
        SetupBtn(actBtn, "Interaction");
        SetupBtn(quitBtn, "Quit");
        SetupInfo();
    }

    void SetupInfo()
    {
        btnName.text = CommonData.Instance.TranslatedString(5061019);
        QuitBtnName.text = CommonData.Instance.TranslatedString(5061123);
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetItem(GuildMemberState gms)
    {
           target = gms;
        GuildPower.text = CommonData.Instance.TranslatedString(5000261) + " " + gms.PvpPower.ToString();
        GuildLV.text = gms.Level.ToString();
       

        // Compares the member's account ID as a string with each friend's ID and stops at the
        // first match.
        for (int i = 0; i < GameApp.Instance.SelfData.Friends.ToList().Count; i++)
        {
            if (gms.GetAccountID.ToString() == GameApp.Instance.SelfData.Friends.ToList()[i].ID)
            {
				isFriend = true;
                break;
            }  
        }

        // The numeric comparison further down repeats this choice, and its result is the one that
        // stands.
        if (gms.GetAccountID.ToString() == GameApp.Instance.SelfData.AccountID)
        {
			actBtn.SetActive(false);
			quitBtn.SetActive(true);
        }
        else
        {
			actBtn.SetActive(true);
			quitBtn.SetActive(false);
        }

        GuildMemberName.text = gms.GetPlayerName;
        GuildProcess.text = CommonData.Instance.TranslatedString(5061045) + " " + gms.ActivityPoint;

        actBtn.SetActive(true);

		if (gms.GetAccountID == Int64.Parse(GameApp.Instance.SelfData.AccountID))
		{
			actBtn.SetActive(false);
			quitBtn.SetActive(true);
		}
		else 
		{
			actBtn.SetActive(true);
			quitBtn.SetActive(false);
		}

		gJob = gms.Getjob;
        ChangeJob(gJob);


        target.GetOnlineTime(GuildOnlineTime);

		// When this row is the guild master, the master's time difference is stored in the static
		// MasterDiff shared by all member states.
		if(parent.GetComponent<GuildMainPage>().Master == target.GetAccountID)
		{
			GuildMemberState.MasterDiff = target.TimeDiff;
		}

        GetCardData();
    }

    /// <summary>
    /// Adds the card button at (-320, 10) and builds the card from the leader JSON. Half a second
    /// later it routes the button's click to the parent: OnSelfCardBtnClick for the viewer's own
    /// row, OnCardBtnClick for others. Invoke finds those methods by name, so renaming them breaks
    /// the delay.
    /// </summary>
    public void GetCardData()
    {
        AccountID = target.GetAccountID;
        JSONObject data = target.CardLeader;

        if (CardButtonPref != null)
        {
            Card = NGUITools.AddChild(gameObject, CardButtonPref);

            Card.transform.localPosition = new Vector3(-320f, 10f);

            if (Card != null)
            {
                CardButton CardBtn = Card.GetComponent<CardButton>();

                getCard = Guild.GetGuildMemberCard(data);
                CardBtn.ShowGuildMemberCardButton(getCard, true);

				if(AccountID == Int64.Parse(GameApp.Instance.SelfData.AccountID))
					Invoke("RunChangeSelfCardBtnMessage", 0.5f);
				else
					Invoke("RunChangeCardBtnMessage", 0.5f);
            }
        }
    }

    public void RunChangeCardBtnMessage()
    {
        if (Card != null)
            Card.GetComponent<CardButton>().ChangeCardButtonMessage(parent, "OnCardBtnClick");
    }

	public void RunChangeSelfCardBtnMessage()
	{
		if (Card != null)
		{
			// The own card's InfoID is stored in the static TargetInfoId before the click is
			// rerouted.
			GuildMainPage.TargetInfoId = getCard.InfoID;
			Card.GetComponent<CardButton>().ChangeCardButtonMessage(parent, "OnSelfCardBtnClick");
		}
	}

    /// <summary>
    /// None clears the label, and any job not listed shows the NormalMember text. The job is
    /// written back to target, so target must be set first.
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

    void SetupBtn(GameObject button, string courseNumber)
    {
        UIButton btn = button.GetComponent<UIButton>();
        // Clearing first keeps repeated setup from stacking handlers.
        btn.onClick.Clear();
        EventDelegate.Add(btn.onClick, OnBtnClick);

        MainUIGeneral.AddCourseButton(button, catagory, courseNumber);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(button);
    }
    void OnBtnClick()
    {
        GameObject src = UIButton.current.gameObject;
        OnBtnClicked(src);
    }

    /// <summary>
    /// Clicks are ignored while the global IsClickBtn flag is true; this method only sets it, then
    /// starts the click cooldown and advances the course.
    /// </summary>
    public void OnBtnClicked(GameObject src)
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
            if (src == actBtn.gameObject)
            {
                UIPanel panel = parent.GetComponent<GuildMainPage>().PagePanel;

                UIMessageBoxInfo interactionInfo = new UIMessageBoxInfo();
                interactionInfo.title = CommonData.Instance.TranslatedString(5061020);

                GuildMemberState self = GameApp.Instance.SelfData.GuildData.GuildMembers[Int64.Parse(GameApp.Instance.SelfData.AccountID)];

                // Both callbacks are empty; the interaction box is given this row, the viewer's
                // and the target's member states and the friend flag.
                UIMessageBox box = UIMessageBox.ShowGuildInteraction(this.gameObject, interactionInfo, panel, self, target, isFriend,
                                new System.Action[] {
                                delegate{

                                },
                                delegate{
                                }
                                });
            }
            else if (src == quitBtn.gameObject)
            {
                UIPanel panel = parent.GetComponent<GuildMainPage>().PagePanel;

                UIMessageBoxInfo interactionInfo = new UIMessageBoxInfo();
                interactionInfo.title = CommonData.Instance.TranslatedString(5061072);
                interactionInfo.infomation = CommonData.Instance.TranslatedString(5061079);
                interactionInfo.okString = CommonData.Instance.TranslatedString(5001259);
                interactionInfo.cancelBtnstring = CommonData.Instance.TranslatedString(5000023);

                GuildMemberState self = GameApp.Instance.SelfData.GuildData.GuildMembers[Int64.Parse(GameApp.Instance.SelfData.AccountID)];
                // The first action starts leaving the guild; the second does nothing.
                UIMessageBox box = UIMessageBox.Show(interactionInfo, panel,
                                new System.Action[] {
                                delegate{
                                LeaveGuild();
                                },
                                delegate{
                                }	
                                });
            }
        }
    }

    //For leave Guild use:
    void LeaveGuild()
    {
        GameApp.Instance.MsgHandler.Listener.OnLeaveGuild = new MsgListener.Callback(OnLeaveGuild);
		GameApp.Instance.MsgHandler.LeaveGuild();
    }

    /// <summary>
    /// Only a successful reply is handled: the camp is reset to 0 and a box is shown whose OK leads
    /// to ToMainPage.
    /// </summary>
    void OnLeaveGuild(WebMsg msg)
    {
        Game.LeaveGuild response = msg as Game.LeaveGuild;
        if (response._result)
        {
			UIPanel panel = parent.GetComponent<GuildMainPage>().PagePanel;
			
			UIMessageBoxInfo boxInfo = new UIMessageBoxInfo();
			boxInfo.title = CommonData.Instance.TranslatedString(5000031);
			boxInfo.infomation = CommonData.Instance.TranslatedString(5061080);
			boxInfo.okString = CommonData.Instance.TranslatedString(5001259);

            if (parent != null)
			    GuildMainPage.m_iCamp = 0;
			
			UIMessageBox msgBox = UIMessageBox.Show(boxInfo, panel,
			                                        new System.Action[]{
				delegate{
					ToMainPage();
				}
			});
		}
    }

	void ToMainPage()
	{
		// After 12 frames, guild data is cleared, then the guild page is hidden, popped, and the
		// main page is pushed, in that order.
		CDaemon.CallAfterFrames(12, delegate {
            GameApp.Instance.SelfData.GuildData = null;
			parent.GetComponent<GuildMainPage>().FakeHiding();
			parent.GetComponent<GuildMainPage>().manager.PopPage();
			parent.GetComponent<GuildMainPage>().manager.PushPage("MainPage");
		});
	}
}
