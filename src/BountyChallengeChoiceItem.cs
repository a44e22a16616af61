/*
 * Fills one opponent entry in the bounty challenge choice list. SetData rebuilds each of the
 * member's cards, adds their separate powers into the shown total, and shows the strongest card in
 * a card button made under CardPos. Half a second later that button's click message is sent to
 * parent instead. The Interaction button, wired in Start, passes the member's account ID and
 * summed power to the parent's BountyChallengePage, so SetData must run before it is clicked.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;
using static Pvp;

public class BountyChallengeChoiceItem : MonoBehaviour
{
	public GameObject CardButtonPref;
	
	private string catagory = "BountyChallengeChoice";
	
	[SerializeField]
	private UILabel playerName;
	
	[SerializeField]
	private UILabel playerPower;
	
	[SerializeField]
	private UILabel playerRank;
	
	[SerializeField]
	private UILabel pRankInfo;
	
	[SerializeField]
	private UILabel challenge;
	
	public GameObject Btn;
	
	public GameObject CardBtn;
	
	private BCNewMember member;
	
	private List<BCMemberCardData> cardList = new List<BCMemberCardData>();
	
	private int sumPower;
	
	public GameObject CardPos;
	
	public GameObject parent;
	
	/// <summary>
	/// setList is kept by reference as cardList. Null entries, and cards that fail to build or are
	/// not General, add zero power.
	/// </summary>
	public void SetData(BCNewMember setMember, List<BCMemberCardData> setList)
	{
	    
	    member = setMember;
	    cardList = setList;
	    playerName.text = member.Name;
	    playerRank.text = member.Level.ToString();
	    
	    challenge.text = CommonData.Instance.TranslatedString(5000329);
	
	    sumPower = 0;
		List<Card> card_list = new List<Card>();
		// The shared static on FightingFormula is set to this member's value before any power call
		// below.
		FightingFormula.SanitLevel = member.militarySaintLevel;
		BCMemberCardData maxCardData = null;
		int maxPower = 0;
		Card maxCard = null;
	    foreach (BCMemberCardData data in cardList)
	    {
			int power = 0;
			if (data!=null)
			{
				string[] equipment = new string[]{data.Equipment1,data.Equipment2,data.Equipment3};
				string[] totem = new string[]{data.Totem1,data.Totem2,data.Totem3,data.Totem4,data.Totem5,data.Totem6};
				int[] skillExp = new int[]{data.SkillExp1,data.SkillExp2};
				int[] skillLevel = new int[]{data.SkillLevel1,data.SkillLevel2,data.SkillLevel3,data.SkillLevel4,data.SkillLevel5,data.SkillLevel6,data.SkillLevel7,data.SkillLevel8,data.SkillLevel9,data.SkillLevel10};
				Card tmp = MainUIGeneral.GenerateDefaultCard(data.InfoID, false);
				if (tmp!=null && tmp.Info.Type==CardType.General)
				{
					tmp.Level = data.Level;
					tmp.Exp = data.Exp;			
					tmp.ID = data.CardID;
					tmp.Valuable = data.Valuable;
					tmp.SkillExpList = skillExp;
					tmp.SurpassTimes = data.SurpassTimes;
					tmp.EquipmentList = equipment;
					tmp.TotemList = totem;
					tmp.SkillLevelList = skillLevel;
					tmp.OwnerID = data.Owner;
					tmp.TotemSkillID = data.TotemSkillID;
					tmp.TotemSkillLv = data.TotemSkillLv;
					tmp.EquipEnchantValue = data.EquipEnchantValue;
					tmp.FriendSkill = data.FriendSkill;
					// The list is emptied and refilled with only this card, so CardGroupPower
					// measures each card on its own. Cards of 300 and 500 give sumPower 800.
					card_list.Clear();
					card_list.Add(tmp);
					power = FightingFormula.CardGroupPower(card_list,member.militarySaintLevel);
					// Because of <=, a later card of equal power replaces an earlier one. Since
					// maxPower starts at 0, a card with 0 power can still be chosen.
					if (maxPower<=power)
					{
						maxPower = power;
						maxCardData = data;
						maxCard = tmp;
					}
				}
				
			}	
			sumPower+=power;		    
	    }
	    {
	    	
	    	playerPower.text = CommonData.Instance.TranslatedString(5000261) + sumPower.ToString();
	    	// The card button is made only on the first call; later SetData calls reuse it.
	    	if (CardBtn==null)
	    	{
				GameObject card = NGUITools.AddChild(CardPos, CardButtonPref);
				card.transform.localPosition = new Vector3(-5f,10f,0);	
				
				CardBtn = card;
	    	}
			CardButton btn = CardBtn.GetComponent<CardButton>();	
			if (maxCard!=null)
			{
				// The shown card takes its level and ID from the strongest card's own data, which
				// is always set together with maxCard.
				maxCard.Level = maxCardData.Level;
				maxCard.ID = maxCardData.CardID;	
				btn.ShowGuildMemberCardButton(maxCard , true);
				// After 0.5 s, RunChangeCardBtnMessage sends the button's clicks to parent.
				Invoke("RunChangeCardBtnMessage",0.5f);
			}
	    }
	}
	
	public void RunChangeCardBtnMessage()
	{
		if (CardBtn!=null)
		{
			CardBtn.GetComponent<CardButton>().ChangeCardButtonMessage(parent,"OnCardBtnClick");
		}		
	}

	// Use this for initialization
	void Start ()
	{
		SetupBtn(Btn,"Interaction");
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
	
	/// <summary>
	/// Sends the button's click to OnBtnClicked on this object, registers it under this class's
	/// category with the given course number, and adds the agree sound and a double-click
	/// preventer.
	/// </summary>
	private void SetupBtn(GameObject button,string courseNumber)
	{
		MainUIGeneral.AddUIButtonMessage(button,gameObject,"OnBtnClicked");
		MainUIGeneral.AddCourseButton(button,catagory,courseNumber);
		MainUIGeneral.AddUIButtonSoundPlayer(button,MainUIGeneral.SoundAgree);
		MainUIGeneral.AddDoubleClickPreventer(button);
	}
	
	private void OnBtnClick()
	{
		GameObject src = UIButton.current.gameObject;
		OnBtnClicked(src);	
	}	
	
	public void OnBtnClicked(GameObject src)
	{
		// While IsClickBtn is set, clicks are ignored; it is set here before the click is handled.
		if (!GameApp.Instance.SelfData.IsClickBtn)
		{
			
			GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD();
			
			CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
			// Only the Interaction button reports to the parent; AccountID is cast to int.
			if (src==Btn && parent!=null)
			{
				parent.GetComponent<BountyChallengePage>().OnChoiceClicked((int) member.AccountID, sumPower);
				
			}
			
		}
		
	}
}
