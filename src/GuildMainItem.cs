/*
 * Fills one guild-member row from a GuildMemberState. SetItem writes the level, power, name,
 * activity and job labels, lets the state fill the online-time label, then calls GetCardData,
 * which spawns a card button showing the member's leader card. Half a second later, the button's
 * click message is sent to parent, with a separate handler when the row is the local player's.
 * SetItem must run before ChangeJob or GetCardData, since both use target.
 */
using UnityEngine;

public class GuildMainItem : MonoBehaviour {

    //UI的Prefab
    public GameObject CardButtonPref;

    //讀值用的UILabel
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
    GameObject Card;

    /// <summary>
    /// 卡片PrefabID
    /// </summary>
    public string infoID;
    /// <summary>
    ///卡片Owner ID
    /// </summary>
    public long AccountID;

    private GuildJob gJob = GuildJob.NormalMember;

    private string CardId = string.Empty;

    /// <summary>
    /// The member shown by this row; it stays null until SetItem runs.
    /// </summary>
    private GuildMemberState target;

    public GameObject parent;

    private Game.Card getCard;


    void Start() {
    }

    void Update() {

    }

    /// <summary>
    /// Shows the translated job title and writes job back into target. None clears the label, and
    /// any unlisted value gets the same text as NormalMember.
    /// </summary>
    public void ChangeJob(GuildJob job) {
        switch (job) {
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

    public void SetItem(GuildMemberState gms) {

        target = gms;

        GuildPower.text = CommonData.Instance.TranslatedString(5000261) + " " + gms.PvpPower.ToString();
        GuildLV.text = gms.Level.ToString();
        GuildMemberName.text = gms.GetPlayerName;
        GuildProcess.text = CommonData.Instance.TranslatedString(5061045) + " " + gms.ActivityPoint.ToString();
        gJob = gms.Getjob;
        ChangeJob(gJob);

        target.GetOnlineTime(GuildOnlineTime);

        GetCardData();
    }

    /// <summary>
    /// 取得卡片資料
    /// </summary>
    public void GetCardData() {


        AccountID = target.GetAccountID;

        JSONObject CardLeader = target.CardLeader;


        // With no prefab assigned, no card is spawned and no click message is rerouted.
        if (CardButtonPref != null) {
            GameObject c = NGUITools.AddChild(this.gameObject, CardButtonPref);

            Card = c;

            Card.transform.localPosition = new Vector3(-171.75f, 10, 0);

            if (Card != null) {
                CardButton cb = Card.GetComponent<CardButton>();

                getCard = Guild.GetGuildMemberCard(CardLeader);
                cb.ShowGuildMemberCardButton(getCard, true);

                // The local account ID is held as a string and parsed here; long.Parse throws if
                // it is not numeric.
                if (AccountID == long.Parse(Game.GameApp.Instance.SelfData.AccountID)) {
                    // Invoke finds the method by its name string, so renaming either Run method
                    // breaks this without a compile error.
                    Invoke("RunChangeSelfCardBtnMessage", 0.5f);
                }
                else {
                    Invoke("RunChangeCardBtnMessage", 0.5f);
                }
            }
        }
    }

    public void RunChangeCardBtnMessage() {
        if (Card != null) {
            Card.GetComponent<CardButton>().ChangeCardButtonMessage(parent, "OnCardBtnClick");
        }
    }

    public void RunChangeSelfCardBtnMessage() {
        if (Card != null) {

            // Stores this card's InfoID in a static field on GuildMainPage before the self-click
            // handler is bound.
            GuildMainPage.TargetInfoId = getCard.InfoID;
            Card.GetComponent<CardButton>().ChangeCardButtonMessage(parent, "OnSelfCardBtnClick");
        }
    }
}
