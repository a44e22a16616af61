/*
 * Drives one row of a ranking board that shows the local player's, or their guild's, own standing
 * through NGUI labels, sprites and textures wired in the inspector. The public Show* methods are
 * the entry points. Each hides the purchase widgets, picks the card layout or the guild-flag
 * layout, stores the parent that card clicks report to, fills the row through a matching Set*
 * method, and then reveals the power area. Ranked fills end in RankTextureDigits and unranked
 * fills end in SetNoneRank; the two share the rank widgets and toggle each other's objects. Paths
 * that show a card create one card button under CardPos on first use, and half a second later they
 * hook its click to the stored parent.
 */
using UnityEngine;
using System;
using Game;

public class SelfRankingBoardRankItem : MonoBehaviour {

	/// <summary>
	/// Prefab instantiated under CardPos the first time a card-showing method runs while Card is
	/// still empty.
	/// </summary>
	public GameObject CardButtonPref;

	[SerializeField]
	private GameObject Card;
	[SerializeField]
	public UILabel rankInfo;

	[SerializeField]
	public UILabel NoneRank;
    [SerializeField]
    public UILabel NoneRankInfo;

	[SerializeField]
	public UILabel guildMemberName;

	[SerializeField]
	public UILabel rankNumber;

	/// <summary>
	/// Caption shown beside rankNumber. HidePurchase and ShowPurchase toggle both labels together,
	/// opposite to the purchase object.
	/// </summary>
	public UILabel rankNumberInfo;

	[SerializeField]
	public UISprite infoBG;

	/// <summary>
	/// Receiver handed to the card button when RunChangeCardBtnMessage fires. Every Show* method
	/// overwrites it before filling the row.
	/// </summary>
	public GameObject parent;

	public GameObject typePowerPos;

	public UILabel ChallengeInfo1;

	public UILabel ChallengeInfo2;

	public GameObject Challenge;

	/// <summary>
	/// Rank1 to Rank5 are digit sprites whose sprite names are single digits, with the most
	/// significant digit in Rank1. RankTextureDigits fills and enables as many of them as the rank
	/// has digits.
	/// </summary>
	[SerializeField]
	UISprite Rank1;

	[SerializeField]
	UISprite Rank2;

	[SerializeField]
	UISprite Rank3;

	[SerializeField]
	UISprite Rank4;

	[SerializeField]
	UISprite Rank5;

    /// <summary>
    /// Badges for ranks 1, 2 and 3. Each has a label and a shadow label that Start gives identical
    /// text, and RankTextureDigits shows at most one badge at a time.
    /// </summary>
    public GameObject OneRank;

    public UILabel OneRankLabel;
    public UILabel OneRankShadow;

    public GameObject TwoRank;
    public UILabel TwoRankLabel;
    public UILabel TwoRankShadow;

    public GameObject ThreeRank;
    public UILabel ThreeRankLabel;
    public UILabel ThreeRankShadow;

	public GameObject RankTexture;

	public GameObject Icon;

	public GameObject Info;

	public GameObject Rank;

	public GameObject Guild;

	public UILabel GuildLabel;

    public UITexture MainIcon;
	public UITexture BGIcon;
	public UITexture FrameIcon;

	public GameObject purchase;

	public GameObject CardPos;

    /// <summary>
    /// guildName and the three icon-name fields are written and read only inside
    /// SetChallengeGuildData.
    /// </summary>
    private string guildName = string.Empty;

    private string mIconName = string.Empty;

    private string bIconName = string.Empty;

    private string frIconName = string.Empty;

    /// <summary>
    /// Result slot of GetMaxPowerGroup. Callers must run that method first and only then read this
    /// index, because reading it does not recompute anything.
    /// </summary>
    private int findMaxPowerIndex = 0;

	// Use this for initialization
	void Start () {
		// Falls back to a scene lookup only when nothing was assigned. GameObject.Find matches the
		// exact name, spacing included, and leaves parent null if no active object has that name.
		if (parent == null)
        {
			parent = GameObject.Find ("RankingBoardPage (Clone)");
		}
        // Each localized format string receives the badge's rank digit as its first argument, and
        // the shadow label gets exactly the same text as its label.
        OneRankLabel.text = String.Format(MainUIGeneral.FormatString(5066076), "1");
        OneRankShadow.text = String.Format(MainUIGeneral.FormatString(5066076), "1");
        TwoRankLabel.text = String.Format(MainUIGeneral.FormatString(5066077), "2");
        TwoRankShadow.text = String.Format(MainUIGeneral.FormatString(5066077), "2"); 
        ThreeRankLabel.text = String.Format(MainUIGeneral.FormatString(5066078), "3");
        ThreeRankShadow.text = String.Format(MainUIGeneral.FormatString(5066078), "3"); 
        OneRank.SetActive(false);
        TwoRank.SetActive(false);
        ThreeRank.SetActive(false);
		purchase.SetActive (false);
		// HidePurchase turns rankNumber and rankNumberInfo back on after purchase was switched off
		// just above.
		HidePurchase ();
		// The row starts in the unranked look and stays there until a fill method calls
		// RankTextureDigits.
		NoneRank.gameObject.SetActive (true);
		NoneRankInfo.gameObject.SetActive (true);
		GuildLabel.gameObject.SetActive (false);
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Moves the first info line down to y -12 when it is the only info line, or up to y 2.5 when
	/// ChallengeInfo2 also carries text. z stays at -10 in both cases, and ChallengeInfo2 itself is
	/// not moved.
	/// </summary>
	public void SetInfoPos(bool IsOneInfo = false)
    {
		if (IsOneInfo) {
			ChallengeInfo1.gameObject.transform.localPosition = new Vector3 (0,-12f,-10);
		} else {
			ChallengeInfo1.gameObject.transform.localPosition = new Vector3 (0,2.5f,-10);
		}
	}

	/// <summary>
	/// Card layout: shows the challenge block and the card slot and hides the guild block. The
	/// guild label is left as it was.
	/// </summary>
	public void ShowChallenge(){
		Challenge.SetActive (true);
		CardPos.SetActive (true);
		Guild.SetActive (false);
	}

	/// <summary>
	/// Guild layout: hides the card slot and the guild label, and leaves Challenge in whatever
	/// state it had. SetChallengeTenData and SetCrossPvpTenData switch the guild label back on, so
	/// they must run after this method.
	/// </summary>
	public void ShowChallengeGuild(){
		CardPos.SetActive (false);
		Guild.SetActive (true);
		GuildLabel.gameObject.SetActive (false);
	}

	/// <summary>
	/// ShowPurchase and HidePurchase swap the purchase object against the rank number and its
	/// caption. ShowPurchase also reveals typePowerPos, while HidePurchase leaves typePowerPos
	/// alone.
	/// </summary>
	public void ShowPurchase()
    {
		typePowerPos.SetActive (true);
		purchase.SetActive (true);
		rankNumberInfo.gameObject.SetActive (false);
		rankNumber.gameObject.SetActive (false);
	}

	public void HidePurchase(){
		purchase.SetActive (false);
		rankNumberInfo.gameObject.SetActive (true);
		rankNumber.gameObject.SetActive (true);
	}

	public void HideTypePowerPos(){
		typePowerPos.SetActive (false);
	}

	public void ShowTypePowerPos(){
		typePowerPos.SetActive (true);
	}

	/// <summary>
	/// Shows the first card of the player's card group at position cardIndex on the shared card
	/// button, creating the button on first use. cardIndex indexes CardGroupDataList directly, so
	/// it must be a valid group position and that group must hold at least one card.
	/// </summary>
	public void SetItem(int cardIndex)
    {
		if (Card == null) {
			GameObject tmpObj = NGUITools.AddChild(CardPos, CardButtonPref);
			tmpObj.transform.localPosition = Vector3.zero;
			Card = tmpObj;
		}

		// Reached on every call once Card exists, whether it was preassigned, made by an earlier
		// call or made just above.
		if (Card != null) {
			CardPos.SetActive(true);
			CardButton cardButton = Card.GetComponent<CardButton>();

            Game.Card tmpCard =  GameApp.Instance.SelfData.CardGroupDataList[cardIndex][0];

            cardButton.ShowGuildMemberCardButton(tmpCard, true);
            // Invoke finds the method by its name string, so renaming RunChangeCardBtnMessage
            // breaks this with no compile error. Each call made within the half second schedules
            // one more run.
            Invoke("RunChangeCardBtnMessage", 0.5f);
		}
	}

    /// <summary>
    /// Switches the rank widgets to the unranked look: the digit area and the top-three badges are
    /// hidden and the fixed unranked caption is shown. Passing string.Empty, the default, clears
    /// and hides the secondary line; any other value is written to it and shown.
    /// </summary>
    public void SetNoneRank(string info = "")
    {
		RankTexture.SetActive (false);
        OneRank.SetActive(false);
        TwoRank.SetActive(false);
        ThreeRank.SetActive(false);
        NoneRank.text = CommonData.Instance.TranslatedString(5066038);
		NoneRank.gameObject.SetActive (true);
        if (info != string.Empty)
        {
            NoneRankInfo.text = info;
            NoneRankInfo.gameObject.SetActive(true);
        }
        else
        {
			NoneRankInfo.text = string.Empty;
            NoneRankInfo.gameObject.SetActive(false);
        }
    }

	/// <summary>
	/// Every Show* wrapper keeps the same order. HidePurchase first re-enables the rank number
	/// labels, then the layout switch runs, then the fill method, which may hide those labels
	/// again. Moving HidePurchase after the fill would re-show labels the fill had hidden.
	/// </summary>
	public void ShowNoneChallengeTenData(GameObject setParent){
		HidePurchase ();
		ShowChallengeGuild ();
		parent = setParent;
		SetNoneChallengeTanData ();
		ShowTypePowerPos ();
	}

	public void ShowChallengeTenData(GameObject setParent, RBChallengeData setData){
		HidePurchase ();
		ShowChallengeGuild ();
		parent = setParent;
		SetChallengeTenData (setData);
		ShowTypePowerPos ();
	}

	public void ShowCrossPvpTenData(GameObject setParent, RBCrossPvpData setData){
		HidePurchase ();
		ShowChallengeGuild ();
		parent = setParent;
		SetCrossPvpTenData (setData);
		ShowTypePowerPos ();
	}
    /// <summary>
    /// Maps a class level from 1 to 10 onto consecutive translated-string IDs. Any other level
    /// returns string.Empty, which leaves the guild label blank.
    /// </summary>
    private string GetChallengeLavelName(int level)
    {
        string name = string.Empty;
        switch (level)
        {
            case 1: name = CommonData.Instance.TranslatedString(5120201);   break;
            case 2: name = CommonData.Instance.TranslatedString(5120202);   break;
            case 3: name = CommonData.Instance.TranslatedString(5120203);   break;
            case 4: name = CommonData.Instance.TranslatedString(5120204);   break;
            case 5: name = CommonData.Instance.TranslatedString(5120205);   break;
            case 6: name = CommonData.Instance.TranslatedString(5120206);   break;
            case 7: name = CommonData.Instance.TranslatedString(5120207);   break;
            case 8: name = CommonData.Instance.TranslatedString(5120208);   break;
            case 9: name = CommonData.Instance.TranslatedString(5120209);   break;
            case 10: name = CommonData.Instance.TranslatedString(5120210);   break;
        }

        return name;
    }
	/// <summary>
	/// Fills the row for a player with no data in this mode. Power shows as 0, both rank number
	/// labels are hidden, and the unranked look carries a secondary message. The icon is fixed to
	/// the pvp_rank10 texture, with the frame and background cleared.
	/// </summary>
	public void SetNoneChallengeTanData(){
		guildMemberName.text = GameApp.Instance.SelfData.Name;
		ChallengeInfo1.text =  String.Format("{0}:{1}",CommonData.Instance.TranslatedString(5066022),"0");
        rankNumberInfo.gameObject.SetActive(false);
        rankInfo.gameObject.SetActive(true);
        // SetNoneRank runs after rankNumberInfo is hidden and does not re-enable it; only
        // RankTextureDigits turns it back on.
        SetNoneRank(CommonData.Instance.TranslatedString(5120115));
		rankNumber.gameObject.SetActive (false);

		string tmpLv = "pvp_rank10";

		FrameIcon.mainTexture =null;
		// Resources.Load returns null when no asset exists at the path, and MainIcon is then left
		// without a texture.
		MainIcon.mainTexture = Resources.Load("Texture/UI/"+tmpLv) as Texture2D;
		BGIcon.mainTexture = null;

		SetInfoPos (true);
	}

	/// <summary>
	/// Challenge row from a ranking record. A Point of 0 is treated as unranked whatever
	/// setData.Rank holds; otherwise the rank is drawn with digit sprites or a top-three badge.
	/// </summary>
	public void SetChallengeTenData(RBChallengeData setData){
		guildMemberName.text = GameApp.Instance.SelfData.Name;
		ChallengeInfo1.text =  String.Format("{0}:{1}",CommonData.Instance.TranslatedString(5066022),setData.Power.ToString());
		rankNumberInfo.text = CommonData.Instance.TranslatedString (5066032);
		rankNumber.text = setData.Point.ToString ();
		rankInfo.text =CommonData.Instance.TranslatedString(5066026);
		rankInfo.gameObject.SetActive (true);
		if (setData.Point == 0) {
			SetNoneRank (string.Empty);
		} else {
			RankTextureDigits (setData.Rank);
		}
		// Pads the class to two digits to build the texture name: class 7 gives pvp_rank07 and
		// class 10 gives pvp_rank10. A class of 100 or more is used unpadded.
		string tmpLv = setData.PvpClass < 10? "0" + setData.PvpClass.ToString():setData.PvpClass.ToString();

		string Plus = "pvp_rank" + tmpLv;

		FrameIcon.mainTexture =null;
		MainIcon.mainTexture = Resources.Load("Texture/UI/"+Plus) as Texture2D;
		BGIcon.mainTexture = null;

		GuildLabel.text = GetChallengeLavelName (setData.PvpClass);
		GuildLabel.gameObject.SetActive (true);

		SetInfoPos (true);
	}

	/// <summary>
	/// Same layout as SetChallengeTenData, except that an entry counts as unranked only when both
	/// WinCount and LoseCount are 0. A single win or loss is enough to draw the rank, whatever the
	/// point total.
	/// </summary>
	public void SetCrossPvpTenData(RBCrossPvpData setData){
		guildMemberName.text = GameApp.Instance.SelfData.Name;
		ChallengeInfo1.text =  String.Format("{0}:{1}",CommonData.Instance.TranslatedString(5066022),setData.Power.ToString());
		rankNumberInfo.text = CommonData.Instance.TranslatedString (5066032);
		rankNumber.text = setData.Point.ToString ();
		rankInfo.text =CommonData.Instance.TranslatedString(5066026);
		rankInfo.gameObject.SetActive (true);
		if (setData.WinCount == 0 && setData.LoseCount == 0) {
			SetNoneRank (string.Empty);
		} else {
			RankTextureDigits (setData.Rank);
		}
		string tmpLv = setData.PvpClass < 10? "0" + setData.PvpClass.ToString():setData.PvpClass.ToString();

		string Plus = "pvp_rank" + tmpLv;

		FrameIcon.mainTexture =null;
		MainIcon.mainTexture = Resources.Load("Texture/UI/"+Plus) as Texture2D;
		BGIcon.mainTexture = null;

		GuildLabel.text = GetChallengeLavelName (setData.PvpClass);
		GuildLabel.gameObject.SetActive (true);

		SetInfoPos (true);
	}

	/// <summary>
	/// Shows the local player with the power of the PVP card group, while the card itself comes
	/// from CurrentGroupID. Two info lines are filled, so SetInfoPos is called with false.
	/// </summary>
	public void SetChallengePersionData(int point, int rank){
		guildMemberName.text = GameApp.Instance.SelfData.Name;
		ChallengeInfo1.text =  String.Format("{0}:{1}",CommonData.Instance.TranslatedString(5066022),FightingFormula.CardGroupPower (Pvp.cardGroupId).ToString());
		// A rank of 0 is shown as 99999 in the text. This matches RankTextureDigits, which also
		// draws five 9 sprites for rank 0.
		if (rank != 0) {
			ChallengeInfo2.text =  String.Format ("{0}:{1}", CommonData.Instance.TranslatedString (5066033), rank.ToString ());
		} else {
			ChallengeInfo2.text =  String.Format ("{0}:{1}", CommonData.Instance.TranslatedString (5066033), "99999");
		}
		rankNumberInfo.text = CommonData.Instance.TranslatedString (5066032);
		rankNumber.text = point.ToString ();
		rankInfo.text =CommonData.Instance.TranslatedString(5066026);
		rankInfo.gameObject.SetActive (true);
		RankTextureDigits (rank);
		SetItem (GameApp.Instance.SelfData.CurrentGroupID);

		SetInfoPos (false);
	}
	/// <summary>
	/// Guild version of the challenge row. Name, level, member count and point come from the
	/// player's own GuildData, and its three flag layers are loaded as the frame, main and
	/// background textures.
	/// </summary>
	public void SetChallengeGuildData(int point, int rank){
        guildName = GameApp.Instance.SelfData.GuildData.GetGuildName;

        guildMemberName.text = guildName;
        ChallengeInfo1.text = String.Format("{0}{1}", CommonData.Instance.TranslatedString(5000173), GameApp.Instance.SelfData.GuildData.GetLevel.ToString());
        ChallengeInfo2.text = String.Format("{0}{1}", CommonData.Instance.TranslatedString(5000173), GameApp.Instance.SelfData.GuildData.GetMemberQuantity.ToString());
        rankNumberInfo.text = CommonData.Instance.TranslatedString(5066032);
        rankNumber.text = point.ToString();
        RankTextureDigits(rank);

        mIconName = GameApp.Instance.SelfData.GuildData.GetFlagMID;
        bIconName = GameApp.Instance.SelfData.GuildData.GetFlagDOWN;
        frIconName = GameApp.Instance.SelfData.GuildData.GetFlagUP;

        FrameIcon.mainTexture = Resources.Load("Texture/UI/" + frIconName) as Texture2D;
        MainIcon.mainTexture = Resources.Load("Texture/UI/" + mIconName) as Texture2D;
        BGIcon.mainTexture = Resources.Load("Texture/UI/" + bIconName) as Texture2D;

        SetInfoPos(false);
	}
	/// <summary>
	/// Writes the caption and the displayed value, then draws rank separately. showRank can be any
	/// score, such as power or win count, and need not be the rank.
	/// </summary>
	public void setRankData(string info,int showRank,int rank){
		rankNumberInfo.text = info;
		rankNumber.text = showRank.ToString ();
		RankTextureDigits (rank);


	}

	/// <summary>
	/// Long overload. rank is converted through its decimal text, so int.Parse throws
	/// OverflowException when rank lies outside the int range, for example 3000000000.
	/// </summary>
	public void setRankData(string info,long showRank,long rank){
		rankNumberInfo.text = info;
		rankNumber.text = showRank.ToString ();
		RankTextureDigits (int.Parse( rank.ToString ()));


	}

	/// <summary>
	/// ShowNoneGuildDataByPower and ShowNoneGuildDataByLevel differ only in the caption they hand
	/// to SetNoneGuildData.
	/// </summary>
	public void ShowNoneGuildDataByPower(GameObject setParent){
		HidePurchase ();
		ShowChallengeGuild ();
		parent = setParent;
		rankInfo.text =CommonData.Instance.TranslatedString(5066026);
		rankInfo.gameObject.SetActive (true);
		SetNoneGuildData (CommonData.Instance.TranslatedString(5066030));
		ShowTypePowerPos ();
	}
	public void ShowNoneGuildDataByLevel(GameObject setParent){
		HidePurchase ();
		ShowChallengeGuild ();
		parent = setParent;
		rankInfo.text =CommonData.Instance.TranslatedString(5066026);
		rankInfo.gameObject.SetActive (true);
		SetNoneGuildData (CommonData.Instance.TranslatedString(5066031));
		ShowTypePowerPos ();
	}

	/// <summary>
	/// Ranked guild rows follow the same wrapper order as the unranked ones and differ only in
	/// which fill method they call.
	/// </summary>
	public void ShowGuildDataByPower(GameObject setParent, RBGuildLeaderData setGuild, RBGuildFlagData setFlag){
		HidePurchase ();
		ShowChallengeGuild ();
		parent = setParent;
		rankInfo.text =CommonData.Instance.TranslatedString(5066026);
		rankInfo.gameObject.SetActive (true);
		SetGuildDataByPower (setGuild, setFlag);
		ShowTypePowerPos ();
	}

	public void ShowGuildDataByLevel(GameObject setParent, RBGuildLeaderData setGuild, RBGuildFlagData setFlag){
		HidePurchase ();
		ShowChallengeGuild ();
		parent = setParent;
		rankInfo.text =CommonData.Instance.TranslatedString(5066026);
		rankInfo.gameObject.SetActive (true);
		SetGuildDataByLevel (setGuild, setFlag);
		ShowTypePowerPos ();
	}

	/// <summary>
	/// Guild row with no rank yet. The master-name line shows the local player's name only when
	/// they are the guild master, and the displayed value is fixed at "0".
	/// </summary>
	public void SetNoneGuildData(string info){
        guildMemberName.text = GameApp.Instance.SelfData.GuildData.GetGuildName;

        if(GameApp.Instance.SelfData.GuildData.IsMaster)
        {
            ChallengeInfo1.text = GameApp.Instance.SelfData.Name;
        }
        else
        {
            ChallengeInfo1.text = string.Empty;
        }
        ChallengeInfo2.text = string.Empty;
        rankNumberInfo.text = info;
        rankNumber.text = "0";
        SetNoneRank(string.Empty);

        FrameIcon.mainTexture = Resources.Load("Texture/UI/" + GameApp.Instance.SelfData.GuildData.GetFlagUP) as Texture2D;
        MainIcon.mainTexture = Resources.Load("Texture/UI/" + GameApp.Instance.SelfData.GuildData.GetFlagMID) as Texture2D;
        BGIcon.mainTexture = Resources.Load("Texture/UI/" + GameApp.Instance.SelfData.GuildData.GetFlagDOWN) as Texture2D;

        SetInfoPos(true);
	}

	/// <summary>
	/// The power and level variants differ only in caption and displayed value: TotalPower here and
	/// GuildBuildLevel in the next method. Both draw RankId and load the flag layers from setFlag.
	/// </summary>
	public void SetGuildDataByPower(RBGuildLeaderData setGuild, RBGuildFlagData setFlag){
		guildMemberName.text = setGuild.GuildName;
		ChallengeInfo1.text = setGuild.MasterName;
		ChallengeInfo2.text = string.Empty;
		setRankData (CommonData.Instance.TranslatedString(5066030), setGuild.TotalPower, setGuild.RankId);
		FrameIcon.mainTexture = Resources.Load("Texture/UI/" + setFlag.FlagUp) as Texture2D;
		MainIcon.mainTexture = Resources.Load("Texture/UI/" + setFlag.FlagMid) as Texture2D;
		BGIcon.mainTexture = Resources.Load("Texture/UI/" + setFlag.FlagDown) as Texture2D;
		SetInfoPos(true);
	}
	public void SetGuildDataByLevel(RBGuildLeaderData setGuild, RBGuildFlagData setFlag){
		guildMemberName.text = setGuild.GuildName;
		ChallengeInfo1.text = setGuild.MasterName;
		ChallengeInfo2.text = string.Empty;
		setRankData (CommonData.Instance.TranslatedString(5066031),setGuild.GuildBuildLevel,setGuild.RankId);
		FrameIcon.mainTexture = Resources.Load("Texture/UI/" + setFlag.FlagUp) as Texture2D;
		MainIcon.mainTexture = Resources.Load("Texture/UI/" + setFlag.FlagMid) as Texture2D;
		BGIcon.mainTexture = Resources.Load("Texture/UI/" + setFlag.FlagDown) as Texture2D;
		SetInfoPos(true);
	}

	/// <summary>
	/// Power comes from the PVP card group and the card from CurrentGroupID. The rank appears both
	/// as text on the second line and as digit sprites.
	/// </summary>
	public void SetGuildData(int point, int rank){
		guildMemberName.text = GameApp.Instance.SelfData.Name;
		ChallengeInfo1.text =  String.Format("{0}:{1}",CommonData.Instance.TranslatedString(5066022),FightingFormula.CardGroupPower (Pvp.cardGroupId).ToString());
		ChallengeInfo2.text =  String.Format ("{0}:{1}", CommonData.Instance.TranslatedString (5066033), rank.ToString ());
		rankNumberInfo.text = CommonData.Instance.TranslatedString (5066032);
		rankNumber.text = point.ToString ();
		RankTextureDigits (rank);
		SetItem (GameApp.Instance.SelfData.CurrentGroupID);
		SetInfoPos (false);
	}


	/// <summary>
	/// Unranked one-by-one entry point. It uses the card layout, unlike the guild rows.
	/// </summary>
	public void ShowNoneOneByOne(GameObject setParent)
    {
		HidePurchase ();
		ShowChallenge ();
		parent = setParent;
		rankInfo.text =CommonData.Instance.TranslatedString(5066026);
		rankInfo.gameObject.SetActive (true);
		SetNoneOneByOne ();
		ShowTypePowerPos ();
	}

    /// <summary>
    /// Scans card groups 0 to 7 and stores the index of the group with the highest CardGroupPower
    /// in findMaxPowerIndex. The local named index holds a power value, not a position. While the
    /// best power is still 0, every group replaces it: with powers 0, 0, 500, 300 the index ends at
    /// 2, and if all eight are 0 it ends at 7. Among equal non-zero maxima the first one wins,
    /// since only a strictly larger power replaces it.
    /// </summary>
    private void GetMaxPowerGroup()
    {
        int index = 0;
        int power = 0;

        for (int i = 0; i < 8; i++)
        {
            index = FightingFormula.CardGroupPower(i);
            if (power == 0)
            {
                power = index;
                findMaxPowerIndex = i;
            }
            else
            {
                if (power < index)
                {
                    power = index;
                    findMaxPowerIndex = i;
                }
            }
        }
    }
	/// <summary>
	/// Unranked one-by-one row: shows the strongest group's power and that group's first card.
	/// GetMaxPowerGroup must run before findMaxPowerIndex is read by the two lines after it.
	/// </summary>
	public void SetNoneOneByOne(){
		guildMemberName.text = GameApp.Instance.SelfData.Name;
        GetMaxPowerGroup();
        ChallengeInfo1.text = string.Format("{0}{1}", CommonData.Instance.TranslatedString(5000261), FightingFormula.CardGroupPower(findMaxPowerIndex));
        ChallengeInfo2.text = string.Empty;
		rankNumberInfo.text = CommonData.Instance.TranslatedString (5066072);
		rankNumber.text = "0";
		SetNoneRank (string.Empty);
        SetItem(findMaxPowerIndex);

		SetInfoPos (true);
	}
    /// <summary>
    /// Unranked row for the mode filled by SetNoneMoneyMoney; the wrapper order matches
    /// ShowNoneOneByOne.
    /// </summary>
    public void ShowNoneMoneyMoney(GameObject setParent)
    {
        HidePurchase();
        ShowChallenge();
        parent = setParent;
        rankInfo.text = CommonData.Instance.TranslatedString(5066026);
        rankInfo.gameObject.SetActive(true);
        SetNoneMoneyMoney();
        ShowTypePowerPos();
    }
	/// <summary>
	/// Same as SetNoneOneByOne apart from the caption string given to rankNumberInfo.
	/// </summary>
	public void SetNoneMoneyMoney(){
		guildMemberName.text = GameApp.Instance.SelfData.Name;
        GetMaxPowerGroup();
        ChallengeInfo1.text = string.Format("{0}{1}", CommonData.Instance.TranslatedString(5000261), FightingFormula.CardGroupPower(findMaxPowerIndex));
        ChallengeInfo2.text = string.Empty;
        rankNumberInfo.text = CommonData.Instance.TranslatedString(5066074);
		rankNumber.text = "0";
		SetNoneRank (string.Empty);
        SetItem(findMaxPowerIndex);

		SetInfoPos (true);
	}

	public void ShowOneByOne(GameObject setParent, RBPersionalData setData, RBPlayerData setPlayer){
		HidePurchase ();
		ShowChallenge ();
		parent = setParent;
		rankInfo.text =CommonData.Instance.TranslatedString(5066026);
		rankInfo.gameObject.SetActive (true);
		SetOneByOne (setData, setPlayer);
		ShowTypePowerPos ();
	}

	/// <summary>
	/// Ranked one-by-one row built from another player's record. WinCount is the displayed value,
	/// rank drives the digits, and SetCardData rebuilds the card from setPlayer.
	/// </summary>
	public void SetOneByOne(RBPersionalData setData, RBPlayerData setPlayer){
		guildMemberName.text = setData.Name;
		ChallengeInfo1.text =  String.Format("{0}{1}",CommonData.Instance.TranslatedString(5000261),setData.Power.ToString());
		ChallengeInfo2.text = string.Empty;
		setRankData (CommonData.Instance.TranslatedString (5066072), setData.WinCount, setData.rank);
		SetCardData (setData, setPlayer);
		SetInfoPos (true);
	}

	public void ShowMoneyMoney(GameObject setParent, RBPersionalData setData, RBPlayerData setPlayer){
		HidePurchase ();
		ShowChallenge ();
		parent = setParent;
		rankInfo.text =CommonData.Instance.TranslatedString(5066026);
		rankInfo.gameObject.SetActive (true);
		SetMoneyMoney (setData, setPlayer);
		ShowTypePowerPos ();
	}
	/// <summary>
	/// Same as SetOneByOne except that Point, not WinCount, is the displayed value and the caption
	/// differs.
	/// </summary>
	public void SetMoneyMoney(RBPersionalData setData, RBPlayerData setPlayer){
		guildMemberName.text = setData.Name;
		ChallengeInfo1.text =  String.Format("{0}{1}",CommonData.Instance.TranslatedString(5000261),setData.Power.ToString());
		ChallengeInfo2.text = string.Empty;
		setRankData (CommonData.Instance.TranslatedString (5066074), setData.Point, setData.rank);
		SetCardData (setData, setPlayer);
		SetInfoPos (true);
	}

	/// <summary>
	/// No-data one-by-one row for the local player. When the player's Flags contain pvpOneByOneOff,
	/// the power line is left empty. Unlike the Show* methods it skips HidePurchase and the layout
	/// switch, so earlier visibility state carries over.
	/// </summary>
	public void SetOneByOneNoneData(GameObject setParent)
    {
		parent = setParent;
		guildMemberName.text = GameApp.Instance.SelfData.Name;
        if(!GameApp.Instance.SelfData.Flags.Contains("pvpOneByOneOff"))
        {
            ChallengeInfo1.text = String.Format("{0}{1}", CommonData.Instance.TranslatedString(5000261), FightingFormula.CardGroupPower(Pvp.cardGroupId));
        }
        else
        {
            ChallengeInfo1.text = string.Empty;
        }

        ChallengeInfo2.text = string.Empty;
		rankInfo.text =CommonData.Instance.TranslatedString(5066026);
		rankInfo.gameObject.SetActive (true);
		SetNoneRank (CommonData.Instance.TranslatedString(5066065));
        // These labels are emptied rather than hidden, so they stay active but show no text.
        rankNumberInfo.text = string.Empty;
        rankNumber.text = string.Empty;
        SetItem(Pvp.cardGroupId);
		SetInfoPos (true);
	}

	/// <summary>
	/// Ranked one-by-one row for the local player. The card handling repeats SetItem but is fixed
	/// to Pvp.cardGroupId, so that group must exist and hold at least one card.
	/// </summary>
	public void SetOneByOneData(GameObject setParent, int rank){
		parent = setParent;
		rankInfo.text =CommonData.Instance.TranslatedString(5066026);
		rankInfo.gameObject.SetActive (true);
		guildMemberName.text = GameApp.Instance.SelfData.Name;
		ChallengeInfo1.text =  String.Format("{0}{1}",CommonData.Instance.TranslatedString(5000261),FightingFormula.CardGroupPower (Pvp.cardGroupId));
		ChallengeInfo2.text = string.Empty;
		RankTextureDigits (rank);
		rankNumberInfo.text = string.Empty;
		rankNumber.text = string.Empty;
		if (Card == null) {
			GameObject tmpObj = NGUITools.AddChild(CardPos, CardButtonPref);
			tmpObj.transform.localPosition = Vector3.zero;
			Card = tmpObj;
		}
		
		if (Card != null)
        {
			CardPos.SetActive(true);
			CardButton cardButton = Card.GetComponent<CardButton>();
			
			cardButton.ShowGuildMemberCardButton(GameApp.Instance.SelfData.CardGroupDataList[Pvp.cardGroupId][0], true);
			Invoke("RunChangeCardBtnMessage", 0.5f);
		}

		SetInfoPos (true);
	}

	/// <summary>
	/// The rankInfo text set here survives only on the unranked path. SetRoulette reaches
	/// RankTextureDigits through setRankData, and that rewrites rankInfo with the common caption.
	/// </summary>
	public void ShowRoulette(GameObject setParent, RBPersionalData setData, RBPlayerData setPlayer)
    {
		HidePurchase ();
		ShowChallenge ();
		parent = setParent;
		rankInfo.text = CommonData.Instance.TranslatedString (5066032);
		rankInfo.gameObject.SetActive (true);
		SetRoulette (setData, setPlayer);
		ShowTypePowerPos ();
	}
	/// <summary>
	/// Ranked roulette row from another player's record, with Point as the displayed value and the
	/// card rebuilt by SetCardData.
	/// </summary>
	public void SetRoulette(RBPersionalData setData, RBPlayerData setPlayer)
    {
		guildMemberName.text = setData.Name;
		ChallengeInfo1.text =  String.Format("{0}{1}",CommonData.Instance.TranslatedString(5000261),setData.Power.ToString());
		ChallengeInfo2.text = string.Empty;
		setRankData (CommonData.Instance.TranslatedString (5066032), setData.Point, setData.rank);
		SetCardData (setData, setPlayer);

		SetInfoPos (true);
	}

	public void ShowNoneRoulette(GameObject setParent)
    {
		HidePurchase ();
		ShowChallenge ();
		parent = setParent;
		rankInfo.text = CommonData.Instance.TranslatedString (5066032);
		rankInfo.gameObject.SetActive (true);
		SetNoneRoulette ();
		ShowTypePowerPos ();
	}
	/// <summary>
	/// Unranked roulette row: the value is fixed at "0", and the strongest group's power and card
	/// are shown, found through GetMaxPowerGroup first.
	/// </summary>
	public void SetNoneRoulette()
    {
		guildMemberName.text = GameApp.Instance.SelfData.Name;
        GetMaxPowerGroup();
        ChallengeInfo1.text = string.Format("{0}{1}", CommonData.Instance.TranslatedString(5000261), FightingFormula.CardGroupPower(findMaxPowerIndex));
        ChallengeInfo2.text = string.Empty;
        rankNumberInfo.text = CommonData.Instance.TranslatedString (5066032);
		rankNumber.text = "0";
		SetNoneRank (string.Empty);
        SetItem(findMaxPowerIndex);

		SetInfoPos (true);
	}

	/// <summary>
	/// Same content as SetPersionData, but it also sets rankInfo. The power shown belongs to
	/// Pvp.cardGroupId, while the card comes from CurrentGroupID.
	/// </summary>
	public void SetPvpData(int point, int rank){
		rankInfo.text =CommonData.Instance.TranslatedString(5066026);
		rankInfo.gameObject.SetActive (true);
		rankNumberInfo.text = CommonData.Instance.TranslatedString (5066032);
		rankNumber.text = point.ToString ();
		guildMemberName.text = GameApp.Instance.SelfData.Name;
		ChallengeInfo1.text =  String.Format("{0}:{1}",CommonData.Instance.TranslatedString(5066022),FightingFormula.CardGroupPower (Pvp.cardGroupId).ToString());
        ChallengeInfo2.text = String.Format("{0}:{1}",CommonData.Instance.TranslatedString(5066033), rank.ToString());
		RankTextureDigits (rank);
		SetItem (GameApp.Instance.SelfData.CurrentGroupID);

		SetInfoPos (false);
	}

	/// <summary>
	/// The by-power variant shows the current group's real power; the combo, WuNumber and star
	/// variants pass "0" as the value.
	/// </summary>
	public void ShowNonePersionalDataByPower(GameObject setParent){
		HidePurchase ();
		ShowChallenge ();
		parent = setParent;
        string title = CommonData.Instance.TranslatedString(5066022);
        SetNonePersionalData(title, FightingFormula.CardGroupPower(GameApp.Instance.SelfData.CurrentGroupID).ToString());
		ShowTypePowerPos ();
	}


	public void ShowNonePersionalDataByCombo(GameObject setParent){
		HidePurchase ();
		ShowChallenge ();
		parent = setParent;
		SetNonePersionalData (CommonData.Instance.TranslatedString(5066023), "0");
		ShowTypePowerPos ();
	}

	public void ShowNonePersionalDataByWuNumber(GameObject setParent){
		HidePurchase ();
		ShowChallenge ();
		parent = setParent;
		SetNonePersionalData (CommonData.Instance.TranslatedString(5066025), "0");
		ShowTypePowerPos ();
	}

	public void ShowNonePersionalDataByStar(GameObject setParent){
		HidePurchase ();
		ShowChallenge ();
		parent = setParent;
		SetNonePersionalData (CommonData.Instance.TranslatedString(5066070), "0");
		ShowTypePowerPos ();
	}

	/// <summary>
	/// Unranked personal row. The first info line shows the guild name when GuildData exists and is
	/// empty otherwise.
	/// </summary>
	public void SetNonePersionalData(string info, string infoData)
    {
		guildMemberName.text = GameApp.Instance.SelfData.Name;
        if (GameApp.Instance.SelfData.GuildData != null)
        {
            ChallengeInfo1.text = GameApp.Instance.SelfData.GuildData.GetGuildName;
        }
        else
        {
            ChallengeInfo1.text = string.Empty;
        }
		ChallengeInfo2.text = string.Empty;
		rankInfo.text = CommonData.Instance.TranslatedString(5066026);
		rankInfo.gameObject.SetActive (true);
		rankNumberInfo.text = info;
		rankNumber.text = infoData;
		SetNoneRank (string.Empty);
		SetItem (GameApp.Instance.SelfData.CurrentGroupID);
		SetInfoPos (true);
	}

	/// <summary>
	/// Ranked personal entry points; each one calls the matching SetPersionalDataBy* fill between
	/// the layout switch and ShowTypePowerPos.
	/// </summary>
	public void ShowPersionalDataByPower(GameObject setParent, RBPersionalData setData, RBPlayerData setPlayer){
		HidePurchase ();
		ShowChallenge ();
		parent = setParent;
		SetPersionalDataByPower (setData, setPlayer);
		ShowTypePowerPos ();
	}

	public void ShowPersionalDataByCombo(GameObject setParent, RBPersionalData setData, RBPlayerData setPlayer){
		HidePurchase ();
		ShowChallenge ();
		parent = setParent;
		SetPersionalDataByCombo (setData, setPlayer);
		ShowTypePowerPos ();
	}

	public void ShowPersionalDataByWuNumber(GameObject setParent, RBPersionalData setData, RBPlayerData setPlayer){
		HidePurchase ();
		ShowChallenge ();
		parent = setParent;
		SetPersionalDataByWuNumber (setData, setPlayer);
		ShowTypePowerPos ();
	}

	public void ShowPersionalDataByGetStar(GameObject setParent, RBPersionalData setData, RBPlayerData setPlayer){
		HidePurchase ();
		ShowChallenge ();
		parent = setParent;
		SetPersionalDataByGetStar (setData, setPlayer);
		ShowTypePowerPos ();
	}

	/// <summary>
	/// Builds a display card from another player's snapshot and places it on the shared card
	/// button. A null setPlayer changes nothing, so any previous card stays in place. SurpassTimes
	/// arrives as text, and int.Parse throws FormatException if it is not a whole number.
	/// </summary>
	void SetCardData(RBPersionalData setData, RBPlayerData setPlayer){
		if (setPlayer != null) {
			string equipment1 = setPlayer.Equipment1;
			string equipment2 = setPlayer.Equipment2;
			string equipment3 = setPlayer.Equipment3;
			
			string totem1 = setPlayer.Totem1;
			string totem2 = setPlayer.Totem2;
			string totem3 = setPlayer.Totem3;
			string totem4 = setPlayer.Totem4;
			string totem5 = setPlayer.Totem5;
			string totem6 = setPlayer.Totem6;

            int totemSkillID =  setPlayer.TotemSkillID;
            int totemSkillLv =  setPlayer.TotemSkillLv;
			
			// The arrays keep slot order, three equipment entries and six totems, and are assigned
			// to the card as they are.
			string[] equipmentList = {equipment1, equipment2, equipment3};
			string[] totemList = {totem1, totem2, totem3, totem4, totem5, totem6};

			if (Card == null) {
				GameObject tmpObj = NGUITools.AddChild(CardPos, CardButtonPref);
				tmpObj.transform.localPosition = Vector3.zero;
				Card = tmpObj;
			}
			
			if (Card != null) {
				CardPos.SetActive(true);
				CardButton cardButton = Card.GetComponent<CardButton>();

				// Starts from the default card for InfoID, then overlays the snapshot's surpass
				// count, level, ID, equipment, totems and totem skill.
				Game.Card tmpCard =  MainUIGeneral.GenerateDefaultCard(setPlayer.InfoID,false);

				tmpCard.SurpassTimes = int.Parse(setPlayer.SurpassTimes);
				tmpCard.Level = setPlayer.Level;
                tmpCard.ID = setPlayer.CardID;

				tmpCard.EquipmentList = equipmentList;
				tmpCard.TotemList = totemList;
                tmpCard.TotemSkillID = totemSkillID;
                tmpCard.TotemSkillLv = totemSkillLv;
				
				cardButton.ShowGuildMemberCardButton(tmpCard, true);
				Invoke("RunChangeCardBtnMessage", 0.5f);
			}
		}
	}

	/// <summary>
	/// The four personal-data fill methods differ only in caption and displayed value: SurpassCount
	/// for both the star and WuNumber variants, MaxCombo for combo, and Power for power.
	/// </summary>
	public void SetPersionalDataByGetStar(RBPersionalData setData, RBPlayerData setPlayer){
		guildMemberName.text = setData.Name;
		ChallengeInfo1.text = setData.GuildName;
		ChallengeInfo2.text = string.Empty;
		setRankData (CommonData.Instance.TranslatedString(5066070), setData.SurpassCount, setData.rank);
		SetCardData (setData, setPlayer);
		SetInfoPos(true);
	}
	public void SetPersionalDataByWuNumber(RBPersionalData setData, RBPlayerData setPlayer){
		guildMemberName.text = setData.Name;
		ChallengeInfo1.text = setData.GuildName;
		ChallengeInfo2.text = string.Empty;
		setRankData (CommonData.Instance.TranslatedString(5066025), setData.SurpassCount, setData.rank);
		SetCardData (setData, setPlayer);
		SetInfoPos(true);
	}
	public void SetPersionalDataByCombo(RBPersionalData setData, RBPlayerData setPlayer){
		guildMemberName.text = setData.Name;
		ChallengeInfo1.text = setData.GuildName;
		ChallengeInfo2.text = string.Empty;

		setRankData (CommonData.Instance.TranslatedString(5066023), setData.MaxCombo, setData.rank);
		SetCardData (setData, setPlayer);
		SetInfoPos(true);
	}
	public void SetPersionalDataByPower(RBPersionalData setData, RBPlayerData setPlayer){
		guildMemberName.text = setData.Name;
		ChallengeInfo1.text = setData.GuildName;
		ChallengeInfo2.text = string.Empty;

		setRankData (CommonData.Instance.TranslatedString(5066022), setData.Power, setData.rank);
		SetCardData (setData, setPlayer);
		SetInfoPos(true);
	}

	/// <summary>
	/// Like SetPvpData without touching rankInfo; two info lines are filled, so the first stays in
	/// the upper position.
	/// </summary>
	public void SetPersionData(int point, int rank){
		rankNumberInfo.text = CommonData.Instance.TranslatedString (5066032);
		rankNumber.text = point.ToString ();
		guildMemberName.text = GameApp.Instance.SelfData.Name;
		ChallengeInfo1.text =  String.Format("{0}:{1}",CommonData.Instance.TranslatedString(5066022),FightingFormula.CardGroupPower (Pvp.cardGroupId).ToString());
        ChallengeInfo2.text = String.Format("{0}:{1}", CommonData.Instance.TranslatedString(5066033), rank.ToString());
		RankTextureDigits (rank);
		SetItem (GameApp.Instance.SelfData.CurrentGroupID);

		SetInfoPos (false);
	}

	/// <summary>
	/// Draws rank with up to five digit sprites and shifts RankTexture left by 10 for each extra
	/// digit: x is 20 for one digit, 10 for two, 0 for three, -10 for four and -20 for five. Ranks
	/// 1 to 3 use the matching badge with the digits hidden, and rank 0 shows 99999 at the
	/// five-digit position. It first hides the unranked labels and re-enables rankInfo and
	/// rankNumberInfo, undoing SetNoneRank.
	/// </summary>
	public void RankTextureDigits(int rank){
        RankTexture.SetActive(true);
        NoneRank.gameObject.SetActive(false);
        NoneRankInfo.gameObject.SetActive(false);
		rankInfo.text =CommonData.Instance.TranslatedString(5066026);
		rankInfo.gameObject.SetActive (true);
		rankNumberInfo.gameObject.SetActive (true);
		// Above 99999 only the sprite names become 9. The enabled flags, the position and the
		// badges stay as the previous call left them.
		if (rank > 99999) {
			Rank1.spriteName = "9";
			Rank2.spriteName = "9";
			Rank3.spriteName = "9";
			Rank4.spriteName = "9";
			Rank5.spriteName = "9";
        }
        else if (rank < 10)
        {
            OneRank.SetActive(false);
            TwoRank.SetActive(false);
            ThreeRank.SetActive(false);
            // Badge ranks leave RankTexture's position unchanged, since no digit is visible.
            if (rank == 1)
            {
                OneRank.SetActive(true);

                Rank1.enabled = false;
                Rank2.enabled = false;
                Rank3.enabled = false;
                Rank4.enabled = false;
                Rank5.enabled = false;
            }
            else if (rank == 2)
            {
                TwoRank.SetActive(true);
                Rank1.enabled = false;
                Rank2.enabled = false;
                Rank3.enabled = false;
                Rank4.enabled = false;
                Rank5.enabled = false;
            }
            else if (rank == 3)
            {
                ThreeRank.SetActive(true);
                Rank1.enabled = false;
                Rank2.enabled = false;
                Rank3.enabled = false;
                Rank4.enabled = false;
                Rank5.enabled = false;
            }
            else if(rank == 0)
            {
                OneRank.SetActive(false);
                TwoRank.SetActive(false);
                ThreeRank.SetActive(false);
				Rank1.spriteName = 9.ToString();
				Rank2.spriteName = 9.ToString();
				Rank3.spriteName = 9.ToString();
				Rank4.spriteName = 9.ToString();
				Rank5.spriteName = 9.ToString();
                
                Rank1.enabled = true;
                Rank2.enabled = true;
                Rank3.enabled = true;
                Rank4.enabled = true;
                Rank5.enabled = true;
                RankTexture.transform.localPosition = new Vector3(-20f,-5f,-3);
            }
            else
            {
                // Ranks 4 to 9 land here: rank % 10 is the rank itself, drawn in Rank1 alone.
                Rank1.spriteName = (rank % 10).ToString();
               
                Rank1.enabled = true;
                Rank2.enabled = false;
                Rank3.enabled = false;
                Rank4.enabled = false;
                if (Rank5 != null)
                {
                    Rank5.enabled = false;
                }
                RankTexture.transform.localPosition = new Vector3(20f, -5f, -3);

            }
        }
        else if (rank < 100)
        {
            OneRank.SetActive(false);
            TwoRank.SetActive(false);
            ThreeRank.SetActive(false);
            // Example 47: 47 / 10 = 4 goes to Rank1 and 47 % 10 = 7 goes to Rank2.
            Rank1.spriteName = (rank / 10).ToString();
			Rank2.spriteName = (rank % 10).ToString();
			
            Rank1.enabled = true;
            Rank2.enabled = true;
            Rank3.enabled = false;
            Rank4.enabled = false;
            Rank5.enabled = false;
            RankTexture.transform.localPosition = new Vector3(10f,-5f,-3);
        }
        else if (rank < 1000)
        {
            OneRank.SetActive(false);
            TwoRank.SetActive(false);
            ThreeRank.SetActive(false);
            // Example 305: 305 / 100 = 3, 305 % 100 / 10 = 0, and 305 % 10 = 5.
            Rank1.spriteName = (rank / 100).ToString();
			Rank2.spriteName = (rank % 100 / 10).ToString();
			Rank3.spriteName = (rank % 10).ToString();

            Rank1.enabled = true;
            Rank2.enabled = true;
            Rank3.enabled = true;
            Rank4.enabled = false;
            Rank5.enabled = false;
            RankTexture.transform.localPosition = new Vector3(0,-5f,-3);
        }
        else if (rank < 10000)
        {
            OneRank.SetActive(false);
            TwoRank.SetActive(false);
            ThreeRank.SetActive(false);
            // Example 4321: 4321 / 1000 = 4, then 321 / 100 = 3, then 21 / 10 = 2, then 4321 % 10
            // = 1.
            Rank1.spriteName = (rank / 1000).ToString();
			Rank2.spriteName = (rank % 1000 / 100).ToString();
			Rank3.spriteName = (rank % 1000 % 100 / 10).ToString();
			Rank4.spriteName = (rank % 10).ToString();

            Rank1.enabled = true;
            Rank2.enabled = true;
            Rank3.enabled = true;
            Rank4.enabled = true;
            Rank5.enabled = false;
            RankTexture.transform.localPosition = new Vector3(-10f,-5f,-3);
        }
        else if (rank < 100000)
        {
            OneRank.SetActive(false);
            TwoRank.SetActive(false);
            ThreeRank.SetActive(false);
            // Example 58204: 5, then 8204 / 1000 = 8, then 204 / 100 = 2, then 4 / 10 = 0, then
            // 58204 % 10 = 4.
            Rank1.spriteName = (rank / 10000).ToString();
			Rank2.spriteName = (rank % 10000 / 1000).ToString();
			Rank3.spriteName = (rank % 10000 % 1000 / 100).ToString();
			Rank4.spriteName = (rank % 10000 % 1000 % 100 / 10).ToString();
			Rank5.spriteName = (rank % 10).ToString();

            Rank1.enabled = true;
            Rank2.enabled = true;
            Rank3.enabled = true;
            Rank4.enabled = true;
            Rank5.enabled = true;
            RankTexture.transform.localPosition = new Vector3(-20f,-5f,-3);
        }
	}

	/// <summary>
	/// Runs by name through Invoke half a second after a card is set. It registers parent and the
	/// handler name OnSelfCardBtnClick on the card button, then makes sure the card slot and Icon
	/// are visible. If Card is null, nothing happens.
	/// </summary>
	public void RunChangeCardBtnMessage()
    {
		if (Card != null) {
			// parent is read now, when the delayed call fires, so a Show* call made between
			// scheduling and this run changes where the clicks go.
			Card.GetComponent<CardButton>().ChangeCardButtonMessage(parent, "OnSelfCardBtnClick");
			CardPos.SetActive(true);
			Icon.SetActive (true);
		}
	}
}
