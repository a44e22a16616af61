/*
 * Drives the rank-up view for one selected card. Init looks the card up in the album and rebuilds
 * the material list. With rank-up data, it shows current, next and material icons, the cost and
 * the two largest stat gains; without it, it shows a final-state display with no rank-up button.
 * Selecting a material unlocks the button once the card is at max level. On success the button
 * shows a finish box, re-runs Init with the new card and reports its ID through
 * OnResetSelectCardID.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;

public class TreasureRiseInRank : MonoBehaviour {
	public delegate void ResetSelectCardID(string s);
	public UILabel NameLabel;
	public GameObject PreIcon;
	public GameObject NextIcon;
	public GameObject TreasueBtnBg;
	public GameObject FinalIcon;
	
	public UISprite[] ValueIcon;
	public UILabel[] PreLabel;
	public UILabel[] AddLabel;
	
	public UILabel MaterialLabel;
	
	public GameObject MaterialIcon;
	public UIButton RiseInRankBtn;
	public UILabel CoinLabel;
	public UILabel TipLabel;
	public UILabel ButtonLabel;
	public GameObject BtnBlock;
	
	public GameObject BagScrollView;
	
	private Card SelectCard;
	private Card nextCard;
	
	public UILabel FinalTip;
	public GameObject TipIcon;//超级宝珠展示
	
	/// <summary>
	/// Slot 0 holds the largest stat gain and slot 1 the second; _idx records which of the four
	/// stats each gain belongs to, with -1 meaning unset.
	/// </summary>
	private int[] _idx = new int[]{-1,-1};
	private int[] _MaxValue = new int[]{-1,-1};
	
	private GameObject SelectMaterialItem;
	
	private UIPanel pagePanel;
	
	/// <summary>
	/// Same-kind max-level cards usable as rank-up material; cardList holds every other eligible
	/// card, shown blocked.
	/// </summary>
	private List<Card> MaterialCardList;
	private List<Card> cardList;
	private List<GameObject> CardObjList;
	
	private int Charge;
	
	public ResetSelectCardID OnResetSelectCardID;
	
	private GameObject msgBox;

	public void Init(string SelectCardID,UIPanel panel)
	{
		pagePanel = panel;
		
		SelectCard = GameApp.Instance.SelfData.CardAlbum[SelectCardID];
		// Null when the card has no further rank, which selects the final-state branch below.
		RankupData data = CommonData.Instance.RankupDataTable.GetFirstRankupData(SelectCard.InfoID);
		
		SetTreasureCard();
		
		MaterialLabel.text = CommonData.Instance.TranslatedString(5063545);
		TipLabel.text = CommonData.Instance.TranslatedString(5063542);
		ButtonLabel.text = CommonData.Instance.TranslatedString(5063541);
		ButtonLabel.color = Color.red;
		
		//有阶数
		if(data != null)
		{
			Charge = data.Charge;
			CoinLabel.text = Charge.ToString();
			
			nextCard = MainUIGeneral.GenerateDefaultCard(data.NextRankInfoID, false);
			
			// On the first Init these fields point at placeholders; AddChild replaces each with a
			// spawned TreasureBtn child, so later Init calls reuse it instead of spawning again.
			if(PreIcon.GetComponent<TreasureBtn>() == null)
				PreIcon = NGUITools.AddChild(PreIcon,
			                                       Resources.Load("UILocal/Prefabs/TreasureBtn") as GameObject);
			if(NextIcon.GetComponent<TreasureBtn>() == null)
				NextIcon = NGUITools.AddChild(NextIcon,
			                                       Resources.Load("UILocal/Prefabs/TreasureBtn") as GameObject);
			if(MaterialIcon.GetComponent<TreasureBtn>() == null)
			{
				MaterialIcon = NGUITools.AddChild(MaterialIcon,
			                                       Resources.Load("UILocal/Prefabs/TreasureBtn") as GameObject);
				MaterialIcon.transform.localScale = new Vector3(0.85f,0.85f,0.85f);
			}
			
			PreIcon.GetComponent<TreasureBtn>().SetCardInfo(SelectCard);
            NameLabel.text = nextCard.Info.Name;
			NextIcon.GetComponent<TreasureBtn>().SetCardInfo(nextCard);
			NextIcon.GetComponent<TreasureBtn>().Block.SetActive(true);

			MaterialIcon.GetComponent<TreasureBtn>().SetCardInfo(SelectCard);
			MaterialIcon.GetComponent<TreasureBtn>().Block.SetActive(true);
			// Shows the levels the material adds; e.g. MaxLevel 10 and MinLevel 1 give "+9".
			MaterialIcon.GetComponent<TreasureBtn>().RankLabel.text = "+" + 
					(SelectCard.Info.MaxLevel - SelectCard.Info.MinLevel).ToString();
			
			SetChangeValue(SelectCard,nextCard);

			//无阶数
		}else
		{
			Destroy(PreIcon);
			Destroy(NextIcon);
			Destroy(MaterialIcon);
			if(FinalIcon.GetComponent<TreasureBtn>() == null)
				FinalIcon = NGUITools.AddChild(FinalIcon,
                                                         Resources.Load ("UILocal/Prefabs/TreasureBtn") as GameObject);
			
			FinalIcon.GetComponent<TreasureBtn>().SetCardInfo(SelectCard);
            NameLabel.text = SelectCard.Info.Name;
			
			MaterialLabel.gameObject.SetActive(false);
			RiseInRankBtn.gameObject.SetActive(false);
			TipIcon.SetActive(false);
			TreasueBtnBg.SetActive(false);
			
			FinalTip.text = CommonData.Instance.TranslatedString(5063546);
			// With the same card on both sides every gain is 0, so the labels show the first two
			// stats' current values and AddLabel stays empty.
			SetChangeValue(SelectCard,SelectCard);
		}
		
		EventDelegate.Add(RiseInRankBtn.onClick,OnRiseInRankBtnClick);
	}
	
	private void SetChangeValue(Card selectCard,Card nextCard)
	{
		// Resets the top-two tracking before four CompareValue calls, made in the order
		// HealthPoint, AttackValue, SKillPoint, IntPoint to match preValue.
		_idx[0] = -1;_idx[1] = -1; _MaxValue[0] = -1;_MaxValue[1] = -1;
		
		int[] preValue = new int[]{selectCard.HealthPoint,selectCard.AttackValue,
			selectCard.SKillPoint,selectCard.IntPoint};
		//生命加成
		CompareValue(0,nextCard.HealthPoint - selectCard.HealthPoint);
		//攻击加成
		CompareValue(1,nextCard.AttackValue - selectCard.AttackValue);
		//策略加成
		CompareValue(2,nextCard.SKillPoint - selectCard.SKillPoint);
		//卡魔加成
		CompareValue(3,nextCard.IntPoint - selectCard.IntPoint);

		// attrList entries line up with preValue indices; each translated string has its <$t>
		// token replaced by the chosen stat's current value.
		int[] attrList = new int[]{5000122,5000124,5000123,5000125};
		PreLabel[0].text = CommonData.Instance.TranslatedString(attrList[_idx[0]]).Replace("<$t>", preValue[_idx[0]].ToString());
		PreLabel[1].text = CommonData.Instance.TranslatedString(attrList[_idx[1]]).Replace("<$t>", preValue[_idx[1]].ToString());
		AddLabel[0].text = _MaxValue[0]>0?"+"+_MaxValue[0].ToString():string.Empty;
		AddLabel[1].text = _MaxValue[1]>0?"+"+_MaxValue[1].ToString():string.Empty;
		
		// Stat index 0 to 3 maps to sprite suffix 17 to 20; e.g. index 2 gives kf_k02_p19.
		ValueIcon[0].spriteName = "kf_k02_p"+(17+_idx[0]).ToString();
		ValueIcon[1].spriteName = "kf_k02_p"+(17+_idx[1]).ToString();
	}
	
	/// <summary>
	/// Keeps the two largest values seen, and because comparisons are strict, ties keep the earlier
	/// stat higher. E.g. gains 50, 10, 30, 0 end with _idx {0, 2} and _MaxValue {50, 30}: 10 takes
	/// slot 1, 30 displaces it, and 0 is ignored.
	/// </summary>
	private void CompareValue(int idx, int value)
	{
		if(value > _MaxValue[1])
		{
			if(value > _MaxValue[0])
			{
				_MaxValue[1] = _MaxValue[0];
				_idx[1] = _idx[0];
				_MaxValue[0] = value;
				_idx[0] = idx;
			}else
			{
				_MaxValue[1] = value;
				_idx[1] = idx;
			}
		}
	}
	
	private void SetTreasureCard()
	{
		if(MaterialCardList != null)
			MaterialCardList.Clear();
		else
			MaterialCardList = new List<Card>();
		
		if(cardList != null)
			cardList.Clear();
		else
			cardList = new List<Card>();
		
		// Lists only usage-900400 cards whose OwnerID is empty or "0", excluding the selected card
		// itself.
		foreach(KeyValuePair<string,Card> kvp in GameApp.Instance.SelfData.CardAlbum)
		{
			if(kvp.Value.Info.Usage != 900400)
				continue;
			
			if(kvp.Value.OwnerID != string.Empty && kvp.Value.OwnerID != "0")
				continue;
			
			if(kvp.Value.ID == SelectCard.ID)
				continue;
			
			// Material must share the selected card's InfoID and be at its own MaxLevel;
			// everything else goes to cardList.
			if(kvp.Value.InfoID == SelectCard.InfoID && kvp.Value.Level == kvp.Value.Info.MaxLevel)
			{
				MaterialCardList.Add(kvp.Value);
			}else
			{
				cardList.Add(kvp.Value);	
			}
		}
		
		cardList.Sort((Card x,Card y) => {
			return CardCompare(x,y);
		});
		
		if(CardObjList != null)
		{
			for(int i =CardObjList.Count-1; i >= 0; i --)
				Destroy(CardObjList[i]);
		}else
		{
			CardObjList = new List<GameObject>();
		}
		
		// Material buttons come first and are the only clickable ones: they use ticks and call
		// OnTreasureItemClick, while cardList buttons are blocked.
		for(int i =0;i < MaterialCardList.Count; ++i)
		{
			GameObject obj = NGUITools.AddChild(BagScrollView,
			                                    Resources.Load("UILocal/Prefabs/TreasureBtn") as GameObject);
			obj.transform.localScale = new Vector3(0.8f,0.8f,0.8f);
			obj.AddComponent<UIDragScrollView>();
			obj.GetComponent<TreasureBtn>().SetCardInfo(MaterialCardList[i],true);
			EventDelegate.Add( obj.GetComponent<TreasureBtn>().Btn.onClick,OnTreasureItemClick);
			CardObjList.Add(obj);
		}
		
		for(int i = 0; i < cardList.Count; ++i)
		{
			GameObject obj = NGUITools.AddChild(BagScrollView,
			                                    Resources.Load("UILocal/Prefabs/TreasureBtn") as GameObject);
			obj.transform.localScale = new Vector3(0.8f,0.8f,0.8f);
			obj.AddComponent<UIDragScrollView>();
			obj.GetComponent<TreasureBtn>().SetCardInfo(cardList[i]);
			obj.GetComponent<TreasureBtn>().Block.SetActive(true);
			CardObjList.Add(obj);
		}
		
		BagScrollView.GetComponent<UIGrid>().enabled = true;
		BagScrollView.GetComponent<UIGrid>().Reposition();
		
	}
	
	/// <summary>
	/// Sorts descending by Info.Rank, then descending by Level; e.g. rank 3 level 5 precedes rank 3
	/// level 2, which precedes any rank 2 card.
	/// </summary>
	private int CardCompare(Card x,Card y)
	{
		if(x.Info.Rank > y.Info.Rank)
			return -1;
		
		if(x.Info.Rank < y.Info.Rank)
			return 1;
		
		return - x.Level.CompareTo(y.Level);
	}
	
	
	
	private void OnRiseInRankBtnClick()
	{
		// Checks run in order: a material must be selected, SilverCoin must cover Charge, and the
		// selected card must be at MaxLevel; the first failure shows a message box and stops.
		if(SelectMaterialItem == null)
		{
			UIMessageBox.Show(pagePanel,
                              CommonData.Instance.TranslatedString(5002111),
                              CommonData.Instance.TranslatedString(5020006),
                              CommonData.Instance.TranslatedString(5000660),
                              () => {});
			return;
		}
		
		if(GameApp.Instance.SelfData.SilverCoin < Charge)
		{
			UIMessageBox.Show(pagePanel,
                              CommonData.Instance.TranslatedString(5002111),
                              CommonData.Instance.TranslatedString(5000180),
                              CommonData.Instance.TranslatedString(5000660),
                              () => {});
			return;
		}
		
		if(SelectCard.Level != SelectCard.Info.MaxLevel)
		{
			UIMessageBox.Show(pagePanel,
                              CommonData.Instance.TranslatedString(5002111),
                              CommonData.Instance.TranslatedString(5063542),
                              CommonData.Instance.TranslatedString(5000660),
                              () => {});
			return;
		}
		
		// Sends the selected card ID, the material card ID and the next rank's InfoID; the
		// callback acts only when result is true.
		GameApp.Instance.MsgHandler.UpgradeTotem(SelectCard.ID,
		                                         SelectMaterialItem.GetComponent<TreasureBtn>().m_card.ID,
		                                         nextCard.InfoID, 
		                                         (bool result, string msg, Card newCard) =>{
			
			if (result) {
				msgBox = NGUITools.AddChild(pagePanel.gameObject,Resources.Load("UILocal/Prefabs/RiseInRankFinishBox") as GameObject);
				// The finish box shows nextCard, built from the rank-up data before the request,
				// and OnFinishBoxBtnClick removes it.
				msgBox.GetComponent<RiseInRankFinishBox>().Init(nextCard,OnFinishBoxBtnClick);
				Init(newCard.ID,pagePanel);
				if(OnResetSelectCardID != null)
					OnResetSelectCardID(newCard.ID);
				
				Main.Instance.topFrame.Refresh();
			}
		
		});
	}
	
	private void OnFinishBoxBtnClick()
	{
		Destroy(msgBox);
	}
	
	private void OnTreasureItemClick()
	{
		// The material button's own tick toggle runs first, because SetCardInfo registered it
		// before this handler. Clicking the selected item again leaves its tick off and clears the
		// selection; clicking another item clears the old tick and selects the new one.
		if(SelectMaterialItem != null)
		{
			SelectMaterialItem.GetComponent<TreasureBtn>().TickIcon.SetActive(false);
			if(UIButton.current.gameObject.GetComponent<TreasureBtn>().m_card.ID ==
				SelectMaterialItem.GetComponent<TreasureBtn>().m_card.ID)
			{
				SelectMaterialItem = null;
			}else
			{
				SelectMaterialItem = UIButton.current.gameObject;
			}
		}else
		{
			SelectMaterialItem = UIButton.current.gameObject;
		}
		
		if(NextIcon != null)
			NextIcon.GetComponent<TreasureBtn>().Block.SetActive(SelectMaterialItem != null && 
			                                                     SelectCard.Level == SelectCard.Info.MaxLevel?false:true);
		if(MaterialIcon != null)
			MaterialIcon.GetComponent<TreasureBtn>().Block.SetActive(SelectMaterialItem != null?false:true);
		// The next icon, button label and button block unlock only when a material is selected and
		// the card is at MaxLevel; the material icon needs only a selection.
		ButtonLabel.color = SelectMaterialItem == null || SelectCard.Level != SelectCard.Info.MaxLevel?Color.red:Color.white;
		
		BtnBlock.SetActive(SelectMaterialItem != null && SelectCard.Level == SelectCard.Info.MaxLevel?false:true);
	}
}
