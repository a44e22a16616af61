/*
 * Drives one guild popup used three ways: actions on a single member, a ranked list of members who
 * applied for a gift, and a grid of drop cards. Start sets up the seven action buttons and their
 * translated labels. Each click installs a reply listener and sends one server request; the reply
 * handler refreshes the owning guild page through parent and closes msgBox via its CancelFunction.
 * For rewards, GetGiftInfo starts the flow: applicants are requested, parsed, sorted by
 * application time and built into rows. While gifts remain, Update reloads the list each time the
 * server hour changes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class GuildMessageContent : MonoBehaviour {
	public GameObject AnnounceInput;
	public GameObject AnnounceScrollPanel;
	/// <summary>
	/// Label for the announcement input; SetupInfo fills it with translated text.
	/// </summary>
	public UILabel AnnouncementInputInfo;
	public GameObject DropInfo;
	public GameObject DropInfoScrollpanel;
	public GameObject DropInfoScrollView;
	public GameObject DropInfoScrollBar;
	//成員管理顯示欄位
	public GameObject Interaction;
	public GameObject addFriend;
	public UILabel addFriendText;
	public GameObject removeFriend;
	public UILabel removeFriendText;
	public GameObject removeMember;
	public UILabel removeMemberText;
	public GameObject letViceBoss;
	public UILabel letViceBossText;
	public GameObject removeViceBoss;
	public UILabel removeViceBossText;
	public GameObject letBoss;
	public UILabel letBossText;
	public GameObject removeBoss;
	public UILabel removeBossText;
	/// <summary>
	/// Holds the announcement text typed in AnnounceInput, copied in OnDestroy only when the label
	/// is not empty.
	/// </summary>
	public string InputValue;
	/// <summary>
	/// Card buttons made by CreateDropInfoItem; each call clears the list first, so it holds only
	/// the latest batch.
	/// </summary>
	public List<GameObject> DropInfoList = new List<GameObject>();
	/// <summary>
	/// Seconds between the timer checks in Update.
	/// </summary>
	private float checkTime = 60f;
	/// <summary>
	/// Time gathered since the last check; reset to 0 after each check.
	/// </summary>
	private float waitTime;
	/// <summary>
	/// The member the action buttons act on; its account id is sent with each member request.
	/// </summary>
	public GuildMemberState gms;
	/// <summary>
	/// Owner of this popup: a GuildMemberItem, GuildRewardItem or GuildRewardPage. The handlers
	/// reach GuildMainPage through it.
	/// </summary>
	public GameObject parent;
	/// <summary>
	/// Box hosting this content; calling its CancelFunction closes it, and every success path does
	/// that.
	/// </summary>
	public GameObject msgBox;
	/// <summary>
	/// Last server hour seen; when the hour changes, Update reloads the applicant list.
	/// </summary>
	private int getHours;
    /// <summary>
    /// Category passed with each button name to AddCourseButton.
    /// </summary>
    private string catagory = "GuildMessageContent"; 

    //戰功分配顯示欄位
    public GameObject CardButtonPref;
    public GameObject rewardPref;
    /// <summary>
    /// Delay passed to RunSetScrollBarValue. Nothing in this class assigns it, so it stays 0
    /// seconds.
    /// </summary>
    private float delayTime;
    public GameObject RewardDistri;
    public GameObject RewardDistriScrollpanel;
    public GameObject RewardDistriScrollView;
    public GameObject RewardDistriScrollBar;
    public GameObject RewardDistriCard;
    public UILabel RewardDistriCount;
    public UILabel RewardDistriTimeInfo;
    public UILabel RewardDistriRank;
    public GameObject RewardCardPos;
    public List<GameObject> RewardDistriList = new List<GameObject>();
    /// <summary>
    /// Job sent in the last SetJob request. The reply handlers read it back, so it must not change
    /// between request and reply.
    /// </summary>
    private GuildJob changeJob;
    public int GiftId;
    /// <summary>
    /// Number of gifts still to send. While it is above 0, the countdown text and the hourly reload
    /// stay active.
    /// </summary>
    public int Quantity;
    /// <summary>
    /// Turned on by GetGiftInfo and off in OnDestroy; Update does nothing while it is false.
    /// </summary>
    private bool doUpdateTime;
    /// <summary>
    /// Card built from GiftId in GetGiftInfo; OnRewardCardBtnClick shows its details.
    /// </summary>
    public Game.Card rewardCard;
    /// <summary>
    /// One-based rank of the local account among applicants, or 0 when it is not listed.
    /// </summary>
    private int getSelfRank;
    /// <summary>
    /// Applicants parsed from the last reply, sorted by application time.
    /// </summary>
    private List<GuildMemberState> rewardInfoList = new List<GuildMemberState>();

    /// <summary>
    /// getHours is seeded here, so only a later change of the server hour triggers a reload, not
    /// the first check.
    /// </summary>
    void Start () {
        SetupBtn(addFriend, "addFriend");
        SetupBtn(removeFriend, "removeFriend");
        SetupBtn(removeMember, "removeMember");
        SetupBtn(letViceBoss, "letViceBoss");
        SetupBtn(removeViceBoss, "removeViceBoss");
        SetupBtn(letBoss, "letBoss");
        SetupBtn(removeBoss, "removeBoss");

        SetupInfo();
        getHours = ServerTime.Now.Hour;
    }

    /// <summary>
    /// Each label gets a translated string looked up by its numeric key.
    /// </summary>
    void SetupInfo()
    {
        AnnouncementInputInfo.text = CommonData.Instance.TranslatedString(5060027);
        addFriendText.text = CommonData.Instance.TranslatedString(5000061);
        removeFriendText.text = CommonData.Instance.TranslatedString(5000913);
        removeMemberText.text = CommonData.Instance.TranslatedString(5061025);
        letViceBossText.text = CommonData.Instance.TranslatedString(5061023);
        removeViceBossText.text = CommonData.Instance.TranslatedString(5061024);
        letBossText.text = CommonData.Instance.TranslatedString(5061026);
        removeBossText.text = CommonData.Instance.TranslatedString(5061027);
    }
    
    /// <summary>
    /// After waitTime passes checkTime (60 s), the countdown is redrawn. If the server hour differs
    /// from getHours, the list reloads while Quantity &gt; 0. Example: a check at minute 59 of hour
    /// 14 shows 1 minute left; the next check at hour 15 sees 15 ≠ 14 and calls
    /// RefreshRewardDistriUI.
    /// </summary>
    void Update () 
    {
        if(doUpdateTime)
        {
	        if(waitTime >= checkTime)
	        {
	            ShowTimeInfo();
	            if(getHours != ServerTime.Now.Hour)
	            {
	                getHours = ServerTime.Now.Hour;
	                if(Quantity > 0) //當前未贈送的數量
	                {
	                    RefreshRewardDistriUI();
	                }
	            }
	            waitTime = 0;
	        }
	        else
	        {
	            waitTime += Time.deltaTime;
	        }
        }
    }

    /// <summary>
    /// Shows the minutes left in the current server hour: minute 45 gives 15, and minute 0 gives
    /// 60. With no gifts left the text is cleared.
    /// </summary>
    private void ShowTimeInfo()
    {
        if(Quantity > 0)
        {
            RewardDistriTimeInfo.text = string.Format(MainUIGeneral.FormatString(5061047), 60 - ServerTime.Now.Minute);
        }
        else
        {
            RewardDistriTimeInfo.text = string.Empty;
        }
    }
    
    /// <summary>
    /// The text is kept only when the label exists and is not empty, so an empty input leaves the
    /// earlier InputValue as it was. Stopping the timer here keeps Update from acting.
    /// </summary>
    void OnDestroy()
    {
        if(AnnounceInput.GetComponent<UIInput>().label != null && AnnounceInput.GetComponent<UIInput>().label.text.Length > 0)
        {
            InputValue = AnnounceInput.GetComponent<UIInput>().label.text;
        }
        doUpdateTime = false;
    }

    /// <summary>
    /// Gives the button a 240×70 collider raised 2 units, so clicks register. Clicks are routed to
    /// OnBtnClicked on this object, and courseNumber is the button's name used as its course step.
    /// A UIButton is added only if none is present.
    /// </summary>
    private void SetupBtn(GameObject button, string courseNumber)
    {
        button.AddComponent<BoxCollider>();
        BoxCollider temp = button.GetComponent<BoxCollider>();
        temp.size = new Vector3(240, 70, 0);
        temp.center = new Vector3(0, 2, 0);
        MainUIGeneral.AddUIButtonMessage(button, this.gameObject, "OnBtnClicked");
        MainUIGeneral.AddCourseButton(button, this.catagory,  courseNumber);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(button);

        if (button.GetComponent<UIButton>() == null)
        {
            button.AddComponent<UIButton>();
        }
    }

    /// <summary>
    /// Another entry point that takes the clicked object from UIButton.current.
    /// </summary>
    void OnBtnClick()
    {
        GameObject src = UIButton.current.gameObject;
        OnBtnClicked(src);
    }

    /// <summary>
    /// Clicks are ignored while the shared IsClickBtn flag is set. Setting it here and calling
    /// BtnClickCD blocks repeated clicks while the flag stays set. Only one branch runs, matched by
    /// which button object was clicked.
    /// </summary>
    public void OnBtnClicked(GameObject src)
    {
        if (Game.GameApp.Instance.SelfData.IsClickBtn == false)
        {
            Game.GameApp.Instance.SelfData.IsClickBtn = true;

            Main.Instance.BtnClickCD();

            // The course step advances before the action is handled, for every button.
            CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());

            if(src == addFriend)
            {
                Debug.Log("addFriend");
                // The listener is assigned before the request so the reply reaches this object;
                // the assignment replaces any earlier handler.
                Game.GameApp.Instance.MsgHandler.Listener.OnInviteFriend = InviteFriendResult;
                Game.GameApp.Instance.MsgHandler.InviteFriend("" + gms.GetAccountID);
            }
            else if (src == removeFriend)
            {
                Debug.Log("removeFriend");
                // Closes the current box first, then asks for confirmation. Delet runs only when
                // the confirm button is pressed.
                if(msgBox != null && msgBox.GetComponent<UIMessageBox>().CancelFunction != null)
                {
                    msgBox.GetComponent<UIMessageBox>().CancelFunction();
                }
                UIMessageBox.Show(parent.GetComponent<GuildMemberItem>().parent.GetComponent<GuildMainPage>().PagePanel, CommonData.Instance.TranslatedString(5000031), MainUIGeneral.FormatString(5000914), CommonData.Instance.TranslatedString(5000014), Delet, CommonData.Instance.TranslatedString(5000023));
            }
            else if(src == removeMember)
            {
                Debug.Log("removeMember");
                Game.GameApp.Instance.MsgHandler.Listener.OnDelMember = OnDelMember;
                // The reply goes to OnDelMember, which refreshes the guild only on success.
                Game.GameApp.Instance.MsgHandler.DelMember(gms.GetAccountID);
            }
            else if(src == letViceBoss)
            {
                Debug.Log("letViceBoss");
                // Promotion is sent only while the local list holds fewer than 2 vice presidents.
                // With 2, a message box is shown and no request is made. OnLetViceBoss and
                // OnRemoveViceBoss keep this list up to date.
                if(Game.GameApp.Instance.SelfData.GuildData.VicePresidentList.Count < 2)
                {
                    Game.GameApp.Instance.MsgHandler.Listener.OnSetJob = OnLetViceBoss;
                    // Set before the request so OnLetViceBoss can apply the same job to the row.
                    changeJob = GuildJob.VicePresident;
                    Game.GameApp.Instance.MsgHandler.SetJob(gms.GetAccountID, changeJob);
                }
                else
                {
                    if(msgBox != null && msgBox.GetComponent<UIMessageBox>().CancelFunction != null)
                    {
                        msgBox.GetComponent<UIMessageBox>().CancelFunction();
                    }
                    UIMessageBox.Show(parent.GetComponent<GuildMemberItem>().parent.GetComponent<GuildMainPage>().PagePanel, CommonData.Instance.TranslatedString(5000031), MainUIGeneral.FormatString(5060025), CommonData.Instance.TranslatedString(5000014));
                }
            }
            else if(src == removeViceBoss)
            {
                Debug.Log("removeViceBoss");
                Game.GameApp.Instance.MsgHandler.Listener.OnSetJob = OnRemoveViceBoss;
                // Demotion sets the member back to NormalMember; OnRemoveViceBoss reads this
                // value.
                changeJob = GuildJob.NormalMember;
                Game.GameApp.Instance.MsgHandler.SetJob(gms.GetAccountID, changeJob);
            }
            else if(src == letBoss)
            {
                Debug.Log("letBoss");
                Game.GameApp.Instance.MsgHandler.Listener.OnSetJob = OnLetBoss;
                // Handing over mastership; OnLetBoss records the new master id locally.
                changeJob = GuildJob.Master;
                Game.GameApp.Instance.MsgHandler.SetJob(gms.GetAccountID, changeJob);
            }
            else if(src == removeBoss)
            {
                Debug.Log("removeBoss");
                // This request carries no member id, unlike the other actions.
                Game.GameApp.Instance.MsgHandler.Listener.OnApplicationMaster = OnApplicationMaster;
                Game.GameApp.Instance.MsgHandler.ApplicationMaster();
            }
        }
    }

    /// <summary>
    /// Confirm callback from the removeFriend box; sends the removal for gms.
    /// </summary>
    void Delet()
    {
        Game.GameApp.Instance.MsgHandler.Listener.OnRemoveFriend = FriendRemoved;
        Game.GameApp.Instance.MsgHandler.RemoveFriend(""+gms.GetAccountID);
    }

    /// <summary>
    /// Only a successful reply refreshes the member list; a failed reply changes nothing on screen.
    /// </summary>
    void FriendRemoved(WebMsg msg)
    {
        Game.RemoveFriendMsg rfmsg = msg as Game.RemoveFriendMsg;
        if(rfmsg.Success == true)
        {
            Debug.Log("remove friend success");
            if(parent != null)
            {
                parent.GetComponent<GuildMemberItem>().parent.GetComponent<GuildMainPage>().RefreshMember();
            }
        }
    }

    /// <summary>
    /// A success shows a floating tip. Each known failure opens a box with its own message key, and
    /// any other result uses the default message. The hosting box is closed afterwards in every
    /// case.
    /// </summary>
    void InviteFriendResult(WebMsg msg)
    {
        Debug.Log("InviteFriendResult");
        Game.InviteFriendMsg m_msg = msg as Game.InviteFriendMsg;
        UIPanel panel = parent.GetComponent<GuildMemberItem>().parent.GetComponent<GuildMainPage>().PagePanel;
        switch(m_msg.m_Result)
        {
        case Game.InviteResult.Success:
            GameObject g = NGUITools.AddChild(panel.gameObject, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject);
            g.GetComponent<AllTip>().ShowTip(CommonData.Instance.TranslatedString(5000927));
            break;
        case Game.InviteResult.InviterTooManyFriend:
            UIMessageBox.Show(panel, 5000924, 5000929, 5000014);
            break;
        case Game.InviteResult.InviteeTooManyFriend:
            UIMessageBox.Show(panel, 5000924, 5000928, 5000014);
            break;
        case Game.InviteResult.InviterTooManyInvitation:
            UIMessageBox.Show(panel, 5000924, 5000941, 5000014);
            break;
        case Game.InviteResult.InviteeTooManyInvitation:
            UIMessageBox.Show(panel, 5000924, 5000942, 5000014);
            break;
        case Game.InviteResult.IsFriend:
            UIMessageBox.Show(panel, 5000924, 5000930, 5000014);
            break;
        default:
            UIMessageBox.Show(panel, 5000924, 5000943, 5000014);
            break;
        }
        
        if(msgBox != null && msgBox.GetComponent<UIMessageBox>().CancelFunction != null)
        {
            msgBox.GetComponent<UIMessageBox>().CancelFunction();
        }
    }


    #region //// OnBtnClick function

    /// <summary>
    /// Refreshes the guild info and closes the box only when the reply succeeded and parent still
    /// exists.
    /// </summary>
    public void OnDelMember(WebMsg msg)
    {
        Game.DelMember delMember = msg as Game.DelMember;
        Debug.Log("OnDelMember");

        if(delMember._result && parent != null)
        {
            parent.GetComponent<GuildMemberItem>().parent.GetComponent<GuildMainPage>().RefreshGuildInfo();
            if(msgBox != null && msgBox.GetComponent<UIMessageBox>().CancelFunction != null)
            {
                msgBox.GetComponent<UIMessageBox>().CancelFunction();
            }
        }
    }

    /// <summary>
    /// On success, updates the row's job and adds the id to VicePresidentList unless it is already
    /// there, so the count checked in OnBtnClicked gains no duplicates.
    /// </summary>
    public void OnLetViceBoss(WebMsg msg)
    {
        Game.SetJob setJob = msg as Game.SetJob;
        Debug.Log("OnSetJob");
        
        if(setJob._result && parent != null)
        {
            parent.GetComponent<GuildMemberItem>().ChangeJob(changeJob);
            if(!Game.GameApp.Instance.SelfData.GuildData.VicePresidentList.Contains(gms.GetAccountID.ToString()))
            {
                Game.GameApp.Instance.SelfData.GuildData.VicePresidentList.Add(gms.GetAccountID.ToString());
            }
            parent.GetComponent<GuildMemberItem>().parent.GetComponent<GuildMainPage>().RefreshGuildInfo();
            if(msgBox != null && msgBox.GetComponent<UIMessageBox>().CancelFunction != null)
            {
                msgBox.GetComponent<UIMessageBox>().CancelFunction();
            }
        }
    }

    /// <summary>
    /// On success, the row returns to changeJob and the id leaves the local vice president list,
    /// freeing a slot for the count check.
    /// </summary>
    public void OnRemoveViceBoss(WebMsg msg)
    {
        Game.SetJob setJob = msg as Game.SetJob;
        Debug.Log("OnSetJob");
        
        if(setJob._result && parent != null)
        {
            parent.GetComponent<GuildMemberItem>().ChangeJob(changeJob);
            if(Game.GameApp.Instance.SelfData.GuildData.VicePresidentList.Contains(gms.GetAccountID.ToString()))
            {
                Game.GameApp.Instance.SelfData.GuildData.VicePresidentList.Remove(gms.GetAccountID.ToString());
            }
            parent.GetComponent<GuildMemberItem>().parent.GetComponent<GuildMainPage>().RefreshGuildInfo();
            if(msgBox != null && msgBox.GetComponent<UIMessageBox>().CancelFunction != null)
            {
                msgBox.GetComponent<UIMessageBox>().CancelFunction();
            }
        }
    }

    /// <summary>
    /// The member list is refreshed before the master id is stored locally, then the guild info is
    /// refreshed too.
    /// </summary>
    public void OnLetBoss(WebMsg msg)
    {
        Game.SetJob setJob = msg as Game.SetJob;
        Debug.Log("OnSetJob");
        
        if(setJob._result && parent != null)
        {
            parent.GetComponent<GuildMemberItem>().parent.GetComponent<GuildMainPage>().RefreshMember();
            Game.GameApp.Instance.SelfData.GuildData.GetMaster = gms.GetAccountID;
            parent.GetComponent<GuildMemberItem>().parent.GetComponent<GuildMainPage>().RefreshGuildInfo();
            if(msgBox != null && msgBox.GetComponent<UIMessageBox>().CancelFunction != null)
            {
                msgBox.GetComponent<UIMessageBox>().CancelFunction();
            }
        }
    }

    /// <summary>
    /// On success, refreshes the guild info and closes the hosting box.
    /// </summary>
    public void OnApplicationMaster(WebMsg msg)
    {
        Game.ApplicationMaster appMaster = msg as Game.ApplicationMaster;
        if(appMaster._result)
        {
            parent.GetComponent<GuildMemberItem>().parent.GetComponent<GuildMainPage>().RefreshGuildInfo();
            if(msgBox != null && msgBox.GetComponent<UIMessageBox>().CancelFunction != null)
            {
                msgBox.GetComponent<UIMessageBox>().CancelFunction();
            }
        }
    }
    
    /// <summary>
    /// Closes the hosting box if it has a cancel callback; used when no gift applicants remain.
    /// </summary>
    public void CancelFun()
    {
        if(msgBox != null && msgBox.GetComponent<UIMessageBox>().CancelFunction != null)
        {
            msgBox.GetComponent<UIMessageBox>().CancelFunction();
        }
    }
    #endregion

    #region //// RewardDistri Content
    /// <summary>
    /// With gifts left, destroys the current rows, updates the count and countdown, and requests
    /// the applicants again. With none left, closes the box and refreshes the owner: a
    /// GuildRewardItem goes through its GuildMainPage's RefreshReward, and a GuildRewardPage
    /// re-runs its GuildRewardPanel's SetUp.
    /// </summary>
    public void RefreshRewardDistriUI()
    {
        Debug.Log("RefreshRewardDistriUI");
        if(Quantity > 0)
        {
            RewardDistriCount.text = string.Format(MainUIGeneral.FormatString(5061046), Quantity);//今天可發送名數
            ShowTimeInfo();
            foreach(GameObject gid in RewardDistriList)
            {
                Destroy(gid);
            }
            rewardInfoList.Clear();
            Game.GameApp.Instance.MsgHandler.Listener.OnGetApplicationGiftInfo = OnGetApplicationGiftInfo;
            Game.GameApp.Instance.MsgHandler.GetApplicationGiftInfo(GiftId);
        }
        else
        {
            CancelFun();
            if(parent != null)
            {
                if(parent.GetComponent<GuildRewardItem>() != null)
                {
                    parent.GetComponent<GuildRewardItem>().parent.GetComponent<GuildMainPage>().RefreshReward();
                }
                else if(parent.GetComponent<GuildRewardPage>() != null)
                {
                    parent.GetComponent<GuildRewardPage>().contents.GetComponent<GuildRewardPanel>().SetUp();
                }
            }
        }
    }

    /// <summary>
    /// Starts the reward view and turns on the hourly timer. With CardButtonPref set, a new card
    /// button at a fixed spot becomes RewardDistriCard; otherwise the assigned one is used. The
    /// gift card is shown, then the applicants are requested.
    /// </summary>
    public void GetGiftInfo(int giftId)
    {
        doUpdateTime = true;
        GiftId = giftId;
        if(CardButtonPref != null)
        {
            GameObject g = NGUITools.AddChild(RewardCardPos, CardButtonPref);
            g.transform.localPosition = new Vector3(-291, -187, 0);
            RewardDistriCard = g;
        }
        if(RewardDistriCard != null)
        {
            CardButton cb = RewardDistriCard.GetComponent<CardButton>();
            Game.Card card = MainUIGeneral.GenerateDefaultCard(GiftId, false);
            cb.ShowAtlasCardButton(card, true);
            rewardCard = card;
            UIButton button = RewardDistriCard.GetComponent<UIButton>();
            // Clearing first means repeated calls leave only one click handler on the card.
            button.onClick.Clear();
            EventDelegate.Add(button.onClick, OnRewardCardBtnClick);
            MainUIGeneral.AddUIButtonSoundPlayer(RewardDistriCard, MainUIGeneral.SoundAgree);
            // Clears the amount text so no count shows on the gift card.
            cb.CardAmountText = string.Empty;
        }
        RewardDistriCount.text = string.Format(MainUIGeneral.FormatString(5061046), Quantity);//今天可發送名數
        ShowTimeInfo();
        Game.GameApp.Instance.MsgHandler.Listener.OnGetApplicationGiftInfo = OnGetApplicationGiftInfo;
        Game.GameApp.Instance.MsgHandler.GetApplicationGiftInfo(giftId);
    }
    
    /// <summary>
    /// Follows the same IsClickBtn guard as OnBtnClicked. Opens the card detail on the
    /// GuildMainPage panel when parent is a GuildRewardItem, and otherwise on the GuildRewardPage
    /// panel. The local msgBox is the new detail box, not the field.
    /// </summary>
    void OnRewardCardBtnClick()
    {
        if(Game.GameApp.Instance.SelfData.IsClickBtn == false)
        {
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            
            Main.Instance.BtnClickCD();
            GameObject src = UIButton.current.gameObject;
            UIMessageBoxInfo mbInfo = new UIMessageBoxInfo();
            mbInfo.title = CommonData.Instance.TranslatedString(5110022);
            mbInfo.infomation = rewardCard.Info.Name;
            string description = null;

            // The introduction key comes from the appearance table entry for the card's InfoID.
            description = CommonData.Instance.TranslatedString(CommonData.Instance.CardAppearanceTable.Data[rewardCard.InfoID].Introduction);
            GuildRewardItem rewardItem = parent.GetComponent<GuildRewardItem>();
            UIPanel panel = rewardItem != null ? rewardItem.parent.GetComponent<GuildMainPage>().PagePanel : parent.GetComponent<GuildRewardPage>().PagePanel;
            UIMessageBox msgBox = UIMessageBox.ShowCardDetail(mbInfo, panel, description, rewardCard.InfoID, new System.Action(() =>{}), new System.Action(() =>{}));
            msgBox.tweenObject.transform.localPosition = Vector3.zero;
            msgBox.gameObject.GetComponent<UIPanel>().depth = 99;
        }
    }

    /// <summary>
    /// On success, reads the applicationgiftinfo array; each entry gives a member and an
    /// application time. An empty result closes the box and refreshes the owner, just like
    /// RefreshRewardDistriUI with no gifts. A failed reply does nothing.
    /// </summary>
    void OnGetApplicationGiftInfo(WebMsg msg)
    {
        Debug.Log("OnGetApplicationGift");
        Game.GetApplicationGiftInfo getGift = msg as Game.GetApplicationGiftInfo;
        if(getGift._result)
        {
            Debug.Log("json:" + getGift.resultJson);
            JSONObject json = new JSONObject(getGift.resultJson);
            JSONObject info = json.GetField("applicationgiftinfo");
            rewardInfoList.Clear();
            foreach (JSONObject itemInfo in info.list)
            {
                JSONObject member = itemInfo.GetField("member");
                GuildMemberState g = Guild.GetGuildMemberState(member);
                // The field text is trimmed to its integer part. Example: the quoted text "123.45"
                // has its dot at index 4, and Substring(1, 3) gives 123.
                string appTS = itemInfo.GetField("applicationtime").ToString();
                int index1 = appTS.IndexOf('.');
                string getLong = appTS;
                // With no dot the surrounding quotes, if any, are trimmed; a dot at index 0 keeps
                // the whole text instead.
                if(index1 > 0)
                    getLong = appTS.Substring(1, index1-1);
                else if(index1 < 0)
                    getLong = appTS.Trim('"');
                Debug.Log("getLong:" + getLong);
                // long.Parse throws a FormatException if the trimmed text is not a whole number.
                long ltimestamp = long.Parse(getLong);
                g.appTime = ltimestamp;
                rewardInfoList.Add(g);
            }

            // Rows are built only when there is at least one applicant.
            if (rewardInfoList != null && rewardInfoList.Count > 0)
            {
                SortRewardInfoList();
                CreateRewardListItem();
            }
            else
            {
                CancelFun();
                if(parent != null)
                {
                    if(parent.GetComponent<GuildRewardItem>() != null)
                    {
                        parent.GetComponent<GuildRewardItem>().parent.GetComponent<GuildMainPage>().RefreshReward();
                    }
                    else if(parent.GetComponent<GuildRewardPage>() != null)
                    {
                        parent.GetComponent<GuildRewardPage>().contents.GetComponent<GuildRewardPanel>().SetUp();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sorts by application time in ascending order, so the earliest applicant gets rank 1.
    /// List.Sort is not stable, so applicants with the same time may appear in any order.
    /// </summary>
    private void SortRewardInfoList()
    {
        rewardInfoList.Sort( 
                            (GuildMemberState x, GuildMemberState y)=>
                            {
                                return x.appTime.CompareTo(y.appTime);
                            }
                       );

    }
    
    /// <summary>
    /// Builds one row per applicant in sorted order, each pointing back to this content, and draws
    /// rank i+1. A row's parent is the GuildMainPage above a GuildRewardItem, or the
    /// GuildRewardPage itself; the page check runs second, so it wins if both exist.
    /// </summary>
    public void CreateRewardListItem()
    {
        // Only the references are dropped here; RefreshRewardDistriUI destroys the old row objects
        // before reloading.
        RewardDistriList.Clear();
        getSelfRank = 0;
        for (int i = 0; i < rewardInfoList.Count; i++)
        {
            GameObject g = NGUITools.AddChild(RewardDistriScrollView, rewardPref);
            GuildRewardDistributionItem grdi = g.GetComponent<GuildRewardDistributionItem>();
            grdi.content = this.gameObject.GetComponent<GuildMessageContent>();
            if(parent != null)
            {
                if(parent.GetComponent<GuildRewardItem>() != null)
                {
                    grdi.parent = parent.GetComponent<GuildRewardItem>().parent;
                }
                if(parent.GetComponent<GuildRewardPage>() != null)
                {
                    grdi.parent = parent;
                }
            }
            grdi.GiftId = GiftId;
            grdi.SetItem(rewardInfoList[i]);
            grdi.RankTextureDigits(i+1);
            // Compares with the local account id parsed as a long, so getSelfRank ends up as that
            // applicant's 1-based position.
            if(rewardInfoList[i].GetAccountID == long.Parse(Game.GameApp.Instance.SelfData.AccountID))
            {
                getSelfRank = i + 1;
            }

            RewardDistriList.Add(g);
        }
        
        //显示自己的排名
        if(getSelfRank > 0)
        {
            // Shown only when the local account is among the applicants; otherwise the rank text
            // is cleared.
            RewardDistriRank.text = string.Format(MainUIGeneral.FormatString(5061048), getSelfRank);
        }
        else
        {
            RewardDistriRank.text = string.Empty;
        }

        // Lays out the rows and shows the panel after delayTime.
        StartCoroutine (RunSetScrollBarValue (delayTime, RewardDistriScrollView, RewardDistriScrollBar, RewardDistri));
    }
    
    /// <summary>
    /// Creates one card button per id, in the given order, with the level and bottom info hidden.
    /// Clicks go to OnDropInfoBtnClick, and UIDragScrollView lets dragging a card scroll the view.
    /// The grid is shown after 0.25 s.
    /// </summary>
    public void CreateDropInfoItem(List<int> dropInfoItemID)
    {
        DropInfoList.Clear();
        
        for (int i = 0; i < dropInfoItemID.Count; i++)
        {
            Game.Card card = MainUIGeneral.GenerateDefaultCard(dropInfoItemID[i]);
            GameObject g = NGUITools.AddChild(DropInfoScrollView, CardButtonPref);
            CardButton cb = g.GetComponent<CardButton>();
            CardButton.Property property = new CardButton.Property();
            property.card = card;
            property.enableState = CardEnable.Normal;
            property.isUsing = false;
            property.sortType = SortType.Rank;
            property.isLockShow = false;
            cb.ShowCardButton(property, this.gameObject, "OnDropInfoBtnClick", false);
            cb.EnableSurpassPoint(false);
            cb.cardLV.enabled = false;
            cb.bottomInfo.SetActive(false);
            cb.cardLVBackGround.enabled = false;
            cb.parent = this.gameObject;
            g.AddComponent<UIDragScrollView>();

            DropInfoList.Add(g);
        }
        
        StartCoroutine(RunSetGridScrollBarValue(0.25f, DropInfoScrollView, DropInfoScrollBar, DropInfo));
    }

    /// <summary>
    /// Opens the clicked card's detail box on this object's own UIPanel, placed at the center with
    /// depth 99.
    /// </summary>
    public void OnDropInfoBtnClick(GameObject src)
    {
        UIMessageBoxInfo mbInfo = new UIMessageBoxInfo();
        mbInfo.title = CommonData.Instance.TranslatedString(5110022);
        Game.Card card = src.GetComponent<CardButton>().ButtonCard;
        mbInfo.infomation = card.Info.Name;
        string description = null;

        // The introduction key comes from the appearance table entry for the card's InfoID.
        description = CommonData.Instance.TranslatedString(CommonData.Instance.CardAppearanceTable.Data[card.InfoID].Introduction);
        UIMessageBox msgBox = UIMessageBox.ShowCardDetail(mbInfo, this.gameObject.GetComponent <UIPanel>(), description, card.InfoID, new System.Action(() =>{}), new System.Action(() =>{}));
        msgBox.tweenObject.transform.localPosition = Vector3.zero;
        msgBox.gameObject.GetComponent<UIPanel>().depth = 99;
    }
    
    #endregion

    #region /// coroutine

    /// <summary>
    /// Asks the grid to reposition and sets the bar to 0.002 before the wait, then to 0.001 after
    /// it. The target is made active only once the wait has passed.
    /// </summary>
    IEnumerator RunSetGridScrollBarValue(float wt, GameObject scrollView, GameObject scrollBar, GameObject targetUI)
    {
        scrollView.GetComponent<UIGrid>().repositionNow = true;
        scrollBar.GetComponent<UIScrollBar>().value = 0.002f;

        yield return new WaitForSeconds(wt);

        scrollBar.GetComponent<UIScrollBar>().value = 0.001f;

        targetUI.SetActive(true);
    }

	/// <summary>
	/// Waits first, then enables the grid, pins the content to the top, resets the scroll position
	/// and sets the bar before showing the target.
	/// </summary>
	IEnumerator RunSetScrollBarValue(float wt, GameObject scrollView, GameObject scrollBar, GameObject targetUI)
	{
        yield return new WaitForSeconds(wt);
        scrollView.GetComponent<UIGrid>().enabled = true;
        scrollView.GetComponent<UIScrollView>().contentPivot = UIWidget.Pivot.Top;
        scrollView.GetComponent<UIScrollView>().ResetPosition();
        scrollBar.GetComponent<UIScrollBar>().value = 0.001f;

		targetUI.SetActive(true);
	}
    #endregion
}
