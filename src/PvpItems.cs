/*
 * Fills one row of the PvP opponent list whenever BattlePlayer is set. A null player hides the
 * row. Otherwise the row shows the name and rank, and writes a recomputed power back onto the
 * player. On the first set it also creates one card button for the player's first card, and half a
 * second later points that button's messages at parent. The button background shows whether the
 * daily entries for the current VIP level are used up.
 */
using UnityEngine;
using static Pvp;
using Game;
using System.Collections.Generic;

public class PvpItems : MonoBehaviour {
	
	public GameObject CardButtonPref;//cardButton的prefab
	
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
	
	public UIImageButton button;
	
	public GameObject CardBtn;
	
	private Player battlePlayer;
	
	public GameObject parent;
	public UISprite BtnBG;
	
	public UIImageButton Button{
		get{
			return button;
		}
		set{
			button = value;
		}
	}
	
	public Player BattlePlayer {
		get {
			return battlePlayer;
		}
		set {
			battlePlayer = value;
			
			if (battlePlayer == null) {
				gameObject.SetActive(false);
				return;
			}
			playerName.text = battlePlayer.name;
			
			// Each card's power is computed on its own and the results are added. For example,
			// powers of 100, an empty slot and 250 give 350. This is a sum of single-card values,
			// not the power of the three cards as one group.
			int card0 = 0, card1 = 0, card2 = 0;
				
			List<Game.Card> EnemySelectedCardList = new List<Game.Card>();
			// The three slots are read directly, so cards must hold at least three entries. A null
			// slot adds 0.
			if(battlePlayer.cards[0] != null)
			{
				EnemySelectedCardList.Add(battlePlayer.cards[0]);
				card0 = FightingFormula.CardGroupPower(EnemySelectedCardList, BattlePlayer.militarySaintLevel);
			}
			if(battlePlayer.cards[1] != null)
			{
				EnemySelectedCardList.Clear();
				EnemySelectedCardList.Add(battlePlayer.cards[1]);
				card1 = FightingFormula.CardGroupPower(EnemySelectedCardList, BattlePlayer.militarySaintLevel);
			}
			if(battlePlayer.cards[2] != null)
			{
				EnemySelectedCardList.Clear();
				EnemySelectedCardList.Add(battlePlayer.cards[2]);
				card2 = FightingFormula.CardGroupPower(EnemySelectedCardList, BattlePlayer.militarySaintLevel);
			}
			// The computed sum replaces the power stored on the player object itself, not only the
			// value shown on the label.
			battlePlayer.power = card0 + card1 + card2;
			playerPower.text = CommonData.Instance.TranslatedString(5000261) + BattlePlayer.power.ToString();
			playerRank.text = battlePlayer.rank.ToString();
			
			pRankInfo.text = CommonData.Instance.TranslatedString(5000258);
			challenge.text =  CommonData.Instance.TranslatedString(5000262);
			
			// The card button is created only while CardBtn is null. Later sets of BattlePlayer
			// update the labels but leave the card shown.
			if(CardButtonPref != null && CardBtn == null)
			{	
				GameObject it = NGUITools.AddChild(gameObject,CardButtonPref);
				CardBtn = it;
				CardBtn.transform.localPosition = new Vector3(-165,4,-1);
				CardButton cbtn = it.GetComponent<CardButton>();
				cbtn.parent = gameObject;
				if(cbtn != null)
				{
					cbtn.AddCBEvent();
					if(BattlePlayer.cards[0] != null){
						CardButton.Property cardButtonProp = new CardButton.Property();
						cardButtonProp.card = BattlePlayer.cards[0];
						cardButtonProp.enableState = CardEnable.Normal;
						cardButtonProp.isUsing = false;
						cardButtonProp.sortType = SortType.Rank;
						cardButtonProp.isLockShow = false;
						cbtn.ShowCardButton(cardButtonProp,false);						        
					} else {
						cbtn.gameObject.SetActive(false);
						cbtn.EnableSurpassPoint(false);
					}
					
					// Redirects the card button's click message to parent after 0.5 seconds
					// through RunChangeCardBtnMessage.
					Invoke("RunChangeCardBtnMessage",0.5f);
				}
				it.transform.localScale = new Vector3(.8f,.8f,.8f);
			}
				
			int EntryTimes = CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].maxPvpRound;
			int BonusEntryTimes = CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].extraPvpRound;
			int JoinTheChallengeTimes = GameApp.Instance.SelfData.dailyPvpCount[1];
			if(BtnBG != null){
				// For example, 5 maximum rounds plus 2 extra minus 7 used gives 0, so the
				// exhausted sprite is shown. Only exactly zero selects it; any other result,
				// including a negative one, shows the normal sprite.
				if(EntryTimes + BonusEntryTimes - JoinTheChallengeTimes == 0){
					BtnBG.spriteName = "kf_n1_p015_3";
				}else{
					BtnBG.spriteName = "kf_n1_p013";
				}			
			}
		}
	}
	/**** 變更CardBtn按鈕監聽的訊息 ***/
	public void RunChangeCardBtnMessage(){
		// Does nothing when no card button exists. parent must be set before this runs.
		if(CardBtn != null)
			CardBtn.GetComponent<CardButton>().ChangeCardButtonMessage(parent,"OnCardBtnClick");
	}
	
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
