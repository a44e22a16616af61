/*
 * Renders one row of the damage ranking. SetUp fills name, level, damage and the reward looked up
 * for the row's rank, sets the rank badge and attaches a leader card button. Clicking that card
 * opens the card info page for the row's account. One frame later it hides the battle round
 * content and the damage chart panel and clears BattleRoundPage.ShowUI, which DamageChartPage.Show
 * checks to bring them back.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Game;

public class DamageChartSlot : MonoBehaviour {

	public GameObject m_Rank1;
	public UILabel m_Rank1Label;
	public UILabel m_Rank1Shadow;
	
	public GameObject m_Rank2;
	public UILabel m_Rank2Label;
	public UILabel m_Rank2Shadow;
	
	public GameObject m_Rank3;
	public UILabel m_Rank3Label;
	public UILabel m_Rank3Shadow;
	
	public GameObject m_RankNormal;
	public UILabel m_RankNormalLabel;
	public UILabel m_RankNormalShadowLabel;
	
	public GameObject m_Icon;
	public UILabel m_Name; //名字
	public UILabel m_LV;//等級
	public UILabel m_RewardAmount;
	public UILabel m_DamageAmount;

	public UILabel m_RewardTitleLabel;
	public UILabel m_DamageTitleLabel;
	
    public GameObject CardButtonPref;  // 星數按鈕Prefab
    public CardButton m_CardButton;  // 星數按鈕
	/// <summary>
	/// Set by the panel to the player's ID before SetUp, and passed to the card info page on click.
	/// </summary>
	public string AccountID = String.Empty;
	Game.Card CardInfo;
	public List<UIPageManager.UIPage> pagepanel ;
	/// <summary>
	/// Same badge rule as the panel header: ranks 1 to 3 get their own badge, higher ranks get the
	/// numbered generic one, and zero or less changes nothing.
	/// </summary>
	void _SetUpRank( int rank )
	{
		if( rank <= 0 )
			return;
		switch( rank )
		{
		case 1:
			m_Rank1.SetActive(true);
			m_Rank2.SetActive(false);
			m_Rank3.SetActive(false);
			m_RankNormal.SetActive(false);
			break;
			
		case 2:
			m_Rank1.SetActive(false);
			m_Rank2.SetActive(true);
			m_Rank3.SetActive(false);
			m_RankNormal.SetActive(false);
			break;
			
		case 3:
			m_Rank1.SetActive(false);
			m_Rank2.SetActive(false);
			m_Rank3.SetActive(true);
			m_RankNormal.SetActive(false);
			break;
			
		default :
			m_Rank1.SetActive(false);
			m_Rank2.SetActive(false);
			m_Rank3.SetActive(false);
			m_RankNormal.SetActive(true);
			m_RankNormalLabel.text = rank.ToString();
			m_RankNormalShadowLabel.text = m_RankNormalLabel.text;
			break;
			
		}
	}
	
	void _SetUpCardButton( int cardID )
	{
       if( CardButtonPref != null )
       {
        GameObject go = NGUITools.AddChild(m_Icon, CardButtonPref );
        go.transform.localPosition = new Vector3(-4, 0, 0);
        m_CardButton = go.GetComponent<CardButton>();
       }
	}
	
	void OnBtnClick()
    {
		UICardInfoPage uiPage = Main.Instance.PageManager.PushPage("UICardInfoPage") as UICardInfoPage;
		uiPage.FriendCardInfo(AccountID,CardInfo);
		// Deferring by one frame lets the pushed card info page set itself up before the ranking
		// views behind it are hidden.
		CDaemon.CallAfterFrames(1,()=>
			{
				//↓↓↓↓↓↓↓↓暫時藏起來↓↓↓↓↓↓↓
				HideUI();
			});
	}
	void HideUI()
	{
		//↓↓↓↓↓↓↓↓隱藏戰鬥情報的Squeeze框框出來在近景渲染時會疊在背景上方↓↓↓
			GameObject battleRoundPageObj = GameObject.Find("BattleRoundPage(Clone)");
			if( battleRoundPageObj != null )
			{
				if( battleRoundPageObj.GetComponent<BattleRoundPage>().RoundPageContent != null )
				{					
					battleRoundPageObj.GetComponent<BattleRoundPage>().RoundPageContent.SetActive( false );
				}
			}
		//↑↑↑↑↑↑↑↑隱藏戰鬥情報的Squeeze框框出來在近景渲染時會疊在背景上方↑↑↑
		
				//關閉
				GameObject DamageChartPageObj = GameObject.Find("DamageChartPage(Clone)");
				if( DamageChartPageObj != null )
				{
					if( DamageChartPageObj.GetComponent<DamageChartPage>().panel != null )
					{
						DamageChartPageObj.GetComponent<DamageChartPage>().panel.SetActive( false );
					}
				}
					BattleRoundPage.ShowUI = false;
				//↑↑↑↑關閉
	}
	void OnDamagClick()
	{
		pagepanel = Main.Instance.PageManager.spritePage;
		// Takes the page three from the top of the page stack and reactivates its battle round
		// panel, so the stack needs at least three pages.
		pagepanel[pagepanel.Count-3].gameObject.GetComponent<BattleRoundPage>().PagePanel.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Keeps the card for the click handler, adds a card button under the icon, and points the
	/// button's click at OnBtnClick.
	/// </summary>
	void _SetUpCardButton( Card Card )
	{
		CardInfo = Card;
       if( CardButtonPref != null )
       {
        GameObject go = NGUITools.AddChild(m_Icon, CardButtonPref );
        go.transform.localPosition = new Vector3(-4, 0, 0);
        m_CardButton = go.GetComponent<CardButton>();
        
       }
		m_CardButton.dontAddCardButtonEvent = true;
		m_CardButton.ShowGuildMemberCardButton( CardInfo, true );
		UIButton uibtn = m_CardButton.gameObject.GetComponent<UIButton>();
		// Clearing first drops any click handler the button came with, so a click runs OnBtnClick
		// alone.
		uibtn.onClick.Clear();
		EventDelegate.Add(uibtn.onClick, OnBtnClick);
	}
	
	/// <summary>
	/// Returns the reward of a table row for this level group whose rank range holds the rank, with
	/// both ends inclusive; rank 5 matches a row with range 4 to 10. Returns 0 when no row matches.
	/// </summary>
	int FindRankReward( int id ,int rank )
	{
		int reward = 0;
		foreach (KeyValuePair<int,GuildTable.GuildDamageRankTableData> pair in CommonData.Instance.GuildDamageRankTable.Data ) 
		{
			if( pair.Value.m_GulildInstance == id )
			{
				if( rank >= pair.Value.m_MinRank && rank <= pair.Value.m_MaxRank )
				{
					reward = pair.Value.m_Reward;
					break;	
				}
			}
		}
		return reward;
	}
	
	public void SetUp( DamageChartPanel.DamageChartInfo info , int levelGroupID )
	{
		_SetUpCardButton( info.m_leaderCard );
		m_Name.text = info.m_PlayerName;
		m_LV.text = info.m_PlayerLV.ToString();
		m_DamageAmount.text = info.m_TotalDamageValue.ToString();
		m_RewardAmount.text = FindRankReward( levelGroupID , info.m_Rank ).ToString();
		
		_SetUpRank( info.m_Rank );
	}
	
	// Use this for initialization
	void Start () {
		m_RewardTitleLabel.text = CommonData.Instance.TranslatedString( 5061144 );
		m_DamageTitleLabel.text = CommonData.Instance.TranslatedString( 5061143 );
		m_Rank1Label.text = string.Format( MainUIGeneral.FormatString( 5066076 ), "1");
		m_Rank1Shadow.text = string.Format( MainUIGeneral.FormatString( 5066076 ), "1");
			
		m_Rank2Label.text = string.Format( MainUIGeneral.FormatString( 5066077 ), "2");
		m_Rank2Shadow.text = string.Format( MainUIGeneral.FormatString( 5066077 ), "2");
			
		m_Rank3Label.text = string.Format( MainUIGeneral.FormatString( 5066078 ), "3");
		m_Rank3Shadow.text = string.Format( MainUIGeneral.FormatString( 5066078 ), "3");
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
