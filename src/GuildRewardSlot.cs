/*
 * Shows one reward gift. SetUp creates a card button under m_Icon, fills the name and
 * applicant-count labels, copies the applicant map, and chooses which buttons are visible. The
 * three click handlers pass this slot to delegates that GuildRewardPanel sets in AddSlot, and the
 * page reads ItemID and ItemAmount back when a button is clicked.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;

public class GuildRewardSlot : MonoBehaviour 
{
	public GameObject m_Icon;
	public UILabel m_ItemLabel;
	public UILabel m_ItemInfoLabel;
	public GameObject m_DetailButton;
	public UILabel m_DetailButtonLabel;
	public GameObject m_ApplyButton;
	public UILabel m_ApplyButtonLabel;
	public GameObject m_NotApplyButton;
	public UILabel m_NotApplyButtonLabel;
	public CardButton m_CardButton;

	public delegate void EventDetailButtonClick(GuildRewardSlot slot);
	public EventDetailButtonClick m_EventDetailButtonClick;

	public delegate void EventApplyButtonClick(GuildRewardSlot slot);
	public EventApplyButtonClick m_EventApplyButtonClick;
	
	public delegate void EventNotApplyButtonClick(GuildRewardSlot slot);
	public EventNotApplyButtonClick m_EventNotApplyButtonClick;

	int m_ItemID;
	int m_ItemAmount;
	public int ItemID
	{
		get { return m_ItemID; }
	}
	public int ItemAmount
	{
		get { return m_ItemAmount; }
	}
	public GameObject CardButtonPref;
    public GameObject parent;
	Dictionary<int, float> m_ApplyMemberList = new Dictionary<int, float>();
	
	/// <summary>
	/// When CardButtonPref is set, a newly created button replaces m_CardButton; otherwise the
	/// m_CardButton assigned in the inspector is used. The alpha tween's start is set to 1 so the
	/// amount label begins fully opaque.
	/// </summary>
	void _SetUpCardButton(int cardID, int amount)
	{
		m_ItemID = cardID;
		m_ItemAmount = amount;
		if(CardButtonPref != null)
		{
			GameObject btn = NGUITools.AddChild(m_Icon, CardButtonPref);
			btn.transform.localPosition = new Vector3(-4, -2, 0);
			m_CardButton = btn.GetComponent<CardButton>();
		}
		Card _Card = MainUIGeneral.GenerateDefaultCard(cardID, false);
		m_CardButton.CardAmountText = "x " + amount.ToString();
		m_CardButton.ShowGuildRewardCardButton(_Card, true);
		TweenAlpha temp = m_CardButton._cardAmount.gameObject.GetComponent<TweenAlpha>();
		if(temp != null)
			temp.from = 1;
	}
	
	public void OnDetailButtonClick()
	{
		if (m_EventDetailButtonClick != null)
		{
			m_EventDetailButtonClick(this);
		}
	}
	
	public void OnApplyButtonClick()
	{
		if (m_EventApplyButtonClick != null)
		{
			m_EventApplyButtonClick(this);
		}
	}
	
	public void OnNotApplyButtonClick()
	{
		if (m_EventNotApplyButtonClick != null)
		{
			m_EventNotApplyButtonClick(this);
		}
	}
	
	/// <summary>
	/// Applied: the detail and apply buttons are shown and not-apply is hidden; otherwise it is the
	/// reverse.
	/// </summary>
	public void SetUpButton(bool isApply)
	{
		if (isApply == true)
		{
			m_DetailButton.SetActive(true);
			m_ApplyButton.SetActive(true);
			m_NotApplyButton.SetActive(false);
		}
		else
		{
			m_DetailButton.SetActive(false);
			m_ApplyButton.SetActive(false);
			m_NotApplyButton.SetActive(true);
		}
	}

	public void SetUp(int itemID, int itemAmount, Dictionary<int, float> memberList, bool isApply)
	{
		_SetUpCardButton(itemID,itemAmount);
		
		Card _Card = MainUIGeneral.GenerateDefaultCard(itemID, false);
		
		m_ItemLabel.text = _Card.Info.Name;
		// The applicant count is substituted into the format string.
		m_ItemInfoLabel.text = string.Format(MainUIGeneral.FormatString(5061041), memberList.Count);
		
		// The map is copied, so later changes to the caller's dictionary do not reach this slot.
		m_ApplyMemberList = new Dictionary<int, float>(memberList);
		
		// Unlike SetUpButton, the not-applied branch leaves the detail button alone; the block
		// below decides it.
		if (isApply == true)
		{
			m_DetailButton.SetActive(true);
			m_ApplyButton.SetActive(true);
			m_NotApplyButton.SetActive(false);
		}
		else
		{
			m_ApplyButton.SetActive(false);
			m_NotApplyButton.SetActive(true);
		}
		// With applicants, the guild master or vice president sees the detail button; with no
		// applicants it is hidden, even for an applied slot.
		if(memberList.Count > 0)
		{
			if(GameApp.Instance.SelfData.GuildData != null)
			{
				if(GameApp.Instance.SelfData.GuildData.IsMaster)
					m_DetailButton.SetActive(true);
				if(GameApp.Instance.SelfData.GuildData.IsVicePresident)
					m_DetailButton.SetActive(true);
			}
		}
		else
		{
			m_DetailButton.SetActive(false);
		}
	}
	
	// Use this for initialization
	void Start() 
	{
		m_DetailButtonLabel.text = MainUIGeneral.FormatString(5061039);
		m_ApplyButtonLabel.text = MainUIGeneral.FormatString(5061056);
		m_NotApplyButtonLabel.text = MainUIGeneral.FormatString(5061040);
	}
	
	// Update is called once per frame
	void Update() 
	{
		
	}
}
