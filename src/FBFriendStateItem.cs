/*
 * Displays one invited friend as a row showing name, level, power, time since last seen and a
 * leader card button that opens the card info page. SetBtnState compares the friend's level and
 * claimed reward level with the FriendInviteTable to decide whether a reward can be claimed.
 * OnSatateBtnClick asks the server for that reward and recomputes the state after the player
 * confirms. keyIdx carries the chosen table position from SetBtnState to the click handler, and
 * SetItem must run first because SetBtnState reads the stored inviter data.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;

public class FBFriendStateItem : MonoBehaviour {

	public GameObject IconPos;

	public UILabel Name;
	
	public UILabel Lv;
	
	public UILabel Power;
	
	public UILabel LastTime;

	private Game.FBInviter Data;
	
	private Game.Card LeaderCard;
	
	public GameObject Panel;
	
	public UIButton StateBtn;
	
	public UILabel StateBtnLabel;
	
	public GameObject UnFininshIcon;
	
	public UILabel Tip;
	/// <summary>
	/// Position in the table's key list of the tier found claimable; reset to 0 on each SetBtnState
	/// and left there when nothing qualifies.
	/// </summary>
	int keyIdx = 0;
	public void SetItem(GameObject panel, Game.FBInviter data, Game.Card card)
	{
		Panel = panel;
		Data = data;
		LeaderCard = card;
		Name.text = data.Name;
		Lv.text = CommonData.Instance.TranslatedString(5000214) + data.Lv.ToString();
		Power.text = data.Pow.ToString();
		LastTime.text = DateTimeToLastTimeStr(data.AliveTime);
		
		
		CardButton cardBtn = NGUITools.AddChild(IconPos, Resources.Load("UILocal/Prefabs/CardButton") as GameObject).GetComponent<CardButton>();
        SetCard(cardBtn, data.GameID);
	}
	
	/// <summary>
	/// Picks the largest nonzero unit of the elapsed time. 2 days 5 hours gives the days text with
	/// "2", 3 hours 20 minutes gives the hours text with "3", and 45 seconds gives the minutes text
	/// with "0". A time in the future has no positive part and also yields "0" minutes.
	/// </summary>
	string DateTimeToLastTimeStr(System.DateTime dateTime)
	{
		 System.TimeSpan span = ServerTime.Now.DateTime - dateTime;
		 string tmpStr = (span.Days > 0 ? CommonData.Instance.TranslatedString(5000821).Replace("<$t>", span.Days.ToString()) : 
		 (span.Hours > 0 ? CommonData.Instance.TranslatedString(5000822).Replace("<$t>", span.Hours.ToString()) : 
		 (span.Minutes > 0 ? CommonData.Instance.TranslatedString(5000823).Replace("<$t>", span.Minutes.ToString()) : CommonData.Instance.TranslatedString(5000823).Replace("<$t>", "0"))));
		 return tmpStr;
	}
	

    /// <summary>
    /// Clears the button's own click handlers and adds OnInfoCardClick, so a tap opens the friend's
    /// card info instead.
    /// </summary>
    void SetCard(CardButton cardBtn, int accountID)
    {
        if(cardBtn != null)
        {
            CardButton.Property prop = new CardButton.Property();
            prop.card = LeaderCard;
            prop.enableState = CardEnable.Normal;
            prop.isUsing = false;
            prop.sortType = SortType.Rank;
            prop.accountID = accountID;
            prop.isLockShow = false;
            cardBtn.ShowCardButton(prop, false);

            cardBtn.EnableSurpassPoint(false);
            cardBtn.dontAddCardButtonEvent = true;
            UIButton cardBtn_btn = cardBtn.GetComponent<UIButton>();
            cardBtn_btn.onClick.Clear();
            EventDelegate.Add(cardBtn_btn.onClick, OnInfoCardClick);
        }
    }
	
	/// <summary>
	/// Tiers are scanned in the key order of the table's dictionary, and the first one whose level
	/// the friend has reached and that lies above RewardState becomes claimable. With tiers at 10,
	/// 20 and 30, friend level 25 and RewardState 10, tier 20 qualifies and keyIdx is 1. With
	/// RewardState 20 nothing qualifies, so the button hides and the icon shows.
	/// </summary>
	public void SetBtnState()
	{
		StateBtnLabel.text = CommonData.Instance.TranslatedString(5069103);

        List<int> keys = new List<int>(CommonData.Instance.FriendInviteTable.Data.Keys);
		bool isFinished = false;
		bool isAll = false;
		keyIdx = 0;
		Tip.text = string.Empty;
		for(int i = 0; i < keys.Count; ++i)
		{
			if(Data.Lv >= CommonData.Instance.FriendInviteTable.Data[keys[i]].m_Lv && CommonData.Instance.FriendInviteTable.Data[keys[i]].m_Lv > Data.RewardState)
			{
				Tip.text = CommonData.Instance.TranslatedString(CommonData.Instance.FriendInviteTable.Data[keys[i]].m_Title);
				isFinished = true;
				keyIdx = i;
				break;
			}
		}
		// Compares only against the last tier in key-list order; the result chooses which sprite
		// the icon shows when no tier is claimable.
		if(Data.Lv >= CommonData.Instance.FriendInviteTable.Data[keys[keys.Count - 1]].m_Lv)
		{
			isAll = true;
		}
		
		if(isFinished)
		{
			StateBtn.gameObject.SetActive(true);
			UnFininshIcon.SetActive(false);
		}
		else
		{
			StateBtn.gameObject.SetActive(false);
			UnFininshIcon.SetActive(true);
			if(isAll)
			{
				UnFininshIcon.GetComponent<UISprite>().spriteName = "kf_title_p20";
			}
			else
			{
				UnFininshIcon.GetComponent<UISprite>().spriteName = "kf_title_p19";
			}
		}
		EventDelegate.Add(StateBtn.onClick, OnSatateBtnClick);
	}
	
	/// <summary>
	/// Snapshots the key list so the request and reply index the same order that SetBtnState used.
	/// </summary>
	void OnSatateBtnClick()
	{		
		List<int> keys = new List<int>(CommonData.Instance.FriendInviteTable.Data.Keys);
		GameApp.Instance.MsgHandler.Listener.OnGetFBFriendInviteReward = (msg)=>{
			GetFBFriendInviteReward m = msg as GetFBFriendInviteReward;
			if(m._result)
			{
				UIMessageBox.Show(
					Main.Instance.topFrame.PagePanel,
					MainUIGeneral.FormatString(CommonData.Instance.TranslatedString(5000031)),
		            CommonData.Instance.TranslatedString(5069107), 
		            MainUIGeneral.FormatString(CommonData.Instance.TranslatedString(5001259)),  
				delegate {
					// RewardState is raised to the claimed tier's level only after the player
					// confirms, and SetBtnState then moves on to the next tier.
					Data.RewardState = CommonData.Instance.FriendInviteTable.Data[keys[keyIdx]].m_Lv;
					SetBtnState();
		    	});
			}
			else
			{
					UIMessageBox.Show(
					Main.Instance.topFrame.PagePanel,
					MainUIGeneral.FormatString(CommonData.Instance.TranslatedString(5000031)),
		            CommonData.Instance.TranslatedString(5040126), 
		            MainUIGeneral.FormatString(CommonData.Instance.TranslatedString(5001259)),  
				delegate {
		    	});
			}
		};
		
		// Sends the inviter's GameID with the m_ID of the tier at keyIdx.
		GameApp.Instance.MsgHandler.GetFBFriendInviteReward(Data.GameID, CommonData.Instance.FriendInviteTable.Data[keys[keyIdx]].m_ID);
	}
	
	/// <summary>
	/// Reads the card and account from the button that was tapped, opens the card info page and
	/// hides Panel until that page is left.
	/// </summary>
	void OnInfoCardClick()
    {
        Card cd = UIButton.current.gameObject.GetComponent<CardButton>().ButtonCard;
		int accountID = (int)UIButton.current.gameObject.GetComponent<CardButton>().AccountID;
		UIPageManager.UIPage co = Main.Instance.PageManager.PushPage("UICardInfoPage");
        co.GetComponent<UICardInfoPage>().FriendCardInfo(accountID.ToString(), cd);
		co.GetComponent<UICardInfoPage>().OnCardInfoPageLeave += OnCardInfoLeave;
		Panel.SetActive(false);
    }
	
	/// <summary>
	/// Restores the Panel hidden by OnInfoCardClick and calls PushTopObj on the top frame.
	/// </summary>
	void OnCardInfoLeave()
	{
		Panel.SetActive(true);
		Main.Instance.topFrame.PushTopObj();
	}

}
