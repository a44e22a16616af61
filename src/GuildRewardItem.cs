/*
 * Shows one guild reward gift row: its card, how many members applied, and buttons to apply,
 * cancel or switch an application. SetItem or SetDefault sets GiftId and Quantity.
 * CheckUserIsApply then scans the static GuildMainPage.guildApplyMemberList for this gift and
 * flags whether the player applied, writing GuildData.hasApply and hasApplyId, which all rows
 * share. ShowInfo builds the card and the button states. Each reply comes through the single
 * OnApplicationGift listener slot, and the handler assigned before a request decides how that
 * reply is treated.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

public class GuildRewardItem : MonoBehaviour
{
    public GameObject CardButtonPref;
    [SerializeField]
    UILabel GuildItemName;
    [SerializeField]
    UILabel NeedInfo;
    [SerializeField]
    GameObject infoBtn;
    [SerializeField]
    UILabel infoBtnName;
    [SerializeField]
    GameObject actionBtn;
    [SerializeField]
    UISprite actionBtnBG;
    [SerializeField]
    UILabel actionBtnName;
    public GameObject parent;
    [SerializeField]
    public GameObject Card;

    string catagory = "GuildMainPage";

    int GiftId;
    int Quantity;

    /// <summary>
    /// Set true when the player is found among this gift's applicants; nothing here sets it back to
    /// false.
    /// </summary>
    bool hasApply;

    public Game.Card rewardCard;

    /// <summary>
    /// Applicant account ID to apply time; Add throws if the same account appears twice for this
    /// gift.
    /// </summary>
    Dictionary<long,float> applyMemberDic = new Dictionary<long, float>();

    /// <summary>
    /// Marks a cancel as the first half of switching to this gift.
    /// </summary>
    bool doChangeReward;

    void Start()
    {
        SetupBtn(infoBtn, "Interaction");
        SetupBtn(actionBtn, "Interaction");
        SetupInfo();
    }

    void CloseUI()
    {
        infoBtn.SetActive(false);
    }

    void SetupInfo()
    {
        infoBtnName.text = CommonData.Instance.TranslatedString(5061039);
    }

    void Update()
    {
    }

    /// <summary>
    /// Used for a gift with no stock, so the amount shows as "x 0".
    /// </summary>
    public void SetDefault(int gift)
    {
        GiftId = gift;
        Quantity = 0;
        CheckUserIsApply();
        ShowInfo();
    }

    /// <summary>
    /// A null jobj keeps the previous GiftId and Quantity but still rescans and rebuilds the row.
    /// </summary>
    public void SetItem(GuildApplyGift jobj)
    {
        if (jobj != null)
        {
            GiftId = jobj.GiftId;
            Quantity = jobj.Quantity;
        }
        CheckUserIsApply();
        ShowInfo();
    }

    void CheckUserIsApply()
    {
        // If the list is null or empty, the dictionary is not cleared and keeps any earlier
        // entries.
        if (GuildMainPage.guildApplyMemberList != null && GuildMainPage.guildApplyMemberList.Count > 0)
        {
            applyMemberDic.Clear();
            foreach (var j in GuildMainPage.guildApplyMemberList)
            {
                if (j.GiftId == GiftId)
                {
                    applyMemberDic.Add(j.ApplyMember, j.ApplyTime);
                    if (Game.GameApp.Instance.SelfData.AccountID == j.ApplyMember.ToString())
                    {
                        Game.GameApp.Instance.SelfData.GuildData.hasApply = true;
                        // hasApplyId stores the InfoID of the default card made from GiftId, not
                        // GiftId itself; the cancel check compares against that same derived
                        // value, while ChangeReward sends it to ApplicationGift.
                        Game.Card cardApply = MainUIGeneral.GenerateDefaultCard(GiftId,false);
                        Game.GameApp.Instance.SelfData.GuildData.hasApplyId = cardApply.InfoID;
                        hasApply = true;
                    }
                }
            }
        }
    }
     
    void ShowInfo ()
    {
        // The info button is hidden first and shown again below only for an applicant, or for a
        // master or vice president when applicants exist.
        CloseUI();
        if (CardButtonPref != null)
        {
            GameObject c = NGUITools.AddChild(gameObject, CardButtonPref);
            Card = c;
            c.transform.localPosition = new Vector3(-320, 8.5f, 0);

            CardButton cb = Card.GetComponent<CardButton>();
            var tmpCard = MainUIGeneral.GenerateDefaultCard(GiftId,false);
            // For example, Quantity 3 shows as "x 3".
            cb.CardAmountText = "x " + Quantity;
            cb.ShowGuildRewardCardButton(tmpCard, true);

            rewardCard = tmpCard;

            cb.parent = gameObject;
            GuildItemName.text = tmpCard.Info.Name;
            Invoke("RunChangeCardBtnMessage", 0.5f);
        }
        // An applicant sees the cancel wording and the other background sprite.
        if (hasApply)
        {
            infoBtn.SetActive(true);
            actionBtnName.text = CommonData.Instance.TranslatedString(5061056);
            actionBtnBG.spriteName = "kf_n1_p013";
        }
        else {
            actionBtnName.text = CommonData.Instance.TranslatedString(5061040);
            actionBtnBG.spriteName = "kf_n1_p015";
        }
        // This check runs after the hasApply branch, so with no applicants the info button ends up
        // hidden.
        if (applyMemberDic.Count > 0)
        {
            if (Game.GameApp.Instance.SelfData.GuildData != null)
            {
                if (Game.GameApp.Instance.SelfData.GuildData.IsMaster)
                {
                    infoBtn.SetActive(true);
                }
                if (Game.GameApp.Instance.SelfData.GuildData.IsVicePresident)
                {
                    infoBtn.SetActive(true);
                }
            }
        }
        else {
            infoBtn.SetActive(false);
        }
        // The applicant count is passed as the only format argument.
        NeedInfo.text = string.Format(MainUIGeneral.FormatString(5061041), applyMemberDic.Count);
    }
	
	public void RunChangeCardBtnMessage()
	{
		if (Card != null) {
			Card.GetComponent<CardButton> ().ChangeCardButtonMessage (parent, "OnItemCardClick");
		}
	}

    #region Setup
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
        GameObject obj = UIButton.current.gameObject;
        OnBtnClicked(obj);
    }
    #endregion

    public void OnBtnClicked(GameObject src)
    {
        if (!Game.GameApp.Instance.SelfData.IsClickBtn) {
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();

            CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
                if (src == infoBtn){
                    // Opens the distribution box on the main page panel with this GiftId and
                    // Quantity; both callbacks do nothing.
                    var tp = parent.GetComponent<GuildMainPage>().PagePanel;
                        UIMessageBoxInfo msg = new UIMessageBoxInfo();
                        msg.title = CommonData.Instance.TranslatedString(5061043);
                        UIMessageBox.ShowGuildRewardDistribution(gameObject, GiftId, Quantity, msg, tp, ()=> { return; }, ()=>{ return; });
                }
                else if (src == actionBtn){
                    // Cancelling is offered only when the stored hasApplyId matches this gift's
                    // card InfoID.
                    if (hasApply == true){
                        Game.Card cardApply = MainUIGeneral.GenerateDefaultCard(GiftId,false);
                        if (Game.GameApp.Instance.SelfData.GuildData.hasApplyId == cardApply.InfoID) {
                            UIMessageBox.Show(parent.GetComponent<GuildMainPage>().PagePanel
                                          , CommonData.Instance.TranslatedString(5061072)
                                          , CommonData.Instance.TranslatedString(5061073)
                                          , CommonData.Instance.TranslatedString(5000660)
                                          , () =>
                                          {
                                              // Cancelling sends the same ApplicationGift request;
                                              // pointing the listener at OnCancelApplicationGift
                                              // makes the reply clear the application.
                                              Game.GameApp.Instance.MsgHandler.Listener.OnApplicationGift = OnCancelApplicationGift;
                                              Game.GameApp.Instance.MsgHandler.ApplicationGift(GiftId);
                                              return;
                                          }
                                          , CommonData.Instance.TranslatedString(5000661)
                                          , () => { return; }
                                        );
                        }
                    }
                    else {
                        // The player has applied for another gift, so a confirm box offers to
                        // switch, and ChangeReward runs on confirm.
                        if (Game.GameApp.Instance.SelfData.GuildData.hasApply && Game.GameApp.Instance.SelfData.GuildData.hasApplyId != 0) {
                            UIMessageBox.Show(parent.GetComponent<GuildMainPage>().PagePanel
                                            , CommonData.Instance.TranslatedString(5000031)
                                            ,MainUIGeneral.FormatString(5061086)
                                            , CommonData.Instance.TranslatedString(5000014)
                                            , ChangeReward,
                                            CommonData.Instance.TranslatedString(5000023)
                                            , null
                                          ); 
                        }
                        else {
                            // No application exists yet, so this is a plain apply.
                            Game.GameApp.Instance.MsgHandler.Listener.OnApplicationGift = OnApplicationGift;
                            Game.GameApp.Instance.MsgHandler.ApplicationGift(GiftId);
                        }
                    }

                }

        }
    }

    /// <summary>
    /// Step one of a switch: cancels the old application. OnCancelApplicationGift then applies for
    /// this gift because doChangeReward is set.
    /// </summary>
    void ChangeReward()
    {
        doChangeReward = true;
        Game.GameApp.Instance.MsgHandler.Listener.OnApplicationGift = OnCancelApplicationGift;
        Game.GameApp.Instance.MsgHandler.ApplicationGift(Game.GameApp.Instance.SelfData.GuildData.hasApplyId);
    }

    void OnApplicationGift(WebMsg msg)
    {
        var msgg = msg as Game.ApplicationGift;
        if (msgg._result)
        {
            // A failed reply leaves all flags untouched. On success the application is recorded
            // and the page reloads through GetLevelGroupData.
            Game.Card cardApply = MainUIGeneral.GenerateDefaultCard(GiftId,false);
            Game.GameApp.Instance.SelfData.GuildData.hasApply = true;
            Game.GameApp.Instance.SelfData.GuildData.hasApplyId = cardApply.InfoID;
            parent.GetComponent<GuildMainPage>().GetLevelGroupData();
            doChangeReward = false;
        }
    }

    void OnCancelApplicationGift(WebMsg msg)
    {
        var msgg = msg as Game.ApplicationGift;
        if (msgg._result)
        {
            Game.GameApp.Instance.SelfData.GuildData.hasApply = false;
            Game.GameApp.Instance.SelfData.GuildData.hasApplyId = 0;

            // During a switch, the second request applies for this GiftId with OnApplicationGift,
            // which clears doChangeReward on success.
            if(doChangeReward)
            {
              Game.GameApp.Instance.MsgHandler.Listener.OnApplicationGift = OnApplicationGift;
              Game.GameApp.Instance.MsgHandler.ApplicationGift(GiftId);
            }
            else
            {
              parent.GetComponent<GuildMainPage>().RefreshReward();
            }
        }
    }
}
