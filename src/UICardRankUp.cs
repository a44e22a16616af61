/*
 * Hosts the card rank-up screen and keeps stacks of panels and cards so nested rank-up visits can
 * be unwound. Show creates a numbered panel under the top page and pushes it onto panels. When a
 * jump card is pending, Show also pushes that card onto liRankCards. It then instantiates the
 * CardRankUpManager prefab and wires its leave, feed, store and material-guide callbacks. BackShow
 * rebuilds the prefab into the last stacked panel and looks the last card up again by ID, and Hide
 * pops one panel and one card. Both show paths end in CheckTotlaPower, which compares the card's
 * power with the earlier value and shows a gain tip.
 */
using UnityEngine;
using Game;
using System.Collections.Generic;

public class UICardRankUp : UIPageManager.UIPage
{
	

	UIPageManager mainPageManager;
	public UnityEngine.GameObject cardRankUp;
	GameObject panel = null;
	private TopFrame topframe;


	/// <summary>
	/// Card to hand to the next manager instance. It comes from the jump card or is saved before
	/// leaving for the gold store or the material guide, and it is cleared once assigned.
	/// </summary>
	public Game.Card currentRankupCard;

	/// <summary>
	/// One panel per Show; the last entry is the active one, reused by BackShow and removed by
	/// Hide.
	/// </summary>
	private List<GameObject> panels = new List<GameObject>();
	/// <summary>
	/// Cards opened through a jump, most recent last; BackShow reloads the last one and Hide
	/// removes it.
	/// </summary>
	private List<Game.Card> liRankCards = new List<Game.Card>();

	private CardRankUpManager cardRankUpManager;

	public override string Name
	{
		get { return "UICardRankUp"; }
	}

	public override UIPanel PagePanel
	{
		get { return panel.GetComponent<UIPanel>(); }
	}
	
	void Start () 
	{
		
	}


	/// <summary>
	/// Card power as last measured; CheckTotlaPower compares against it to report a gain.
	/// </summary>
	int totalPower;
	public CardRankUpManager GetCardRankUpManager
	{
		get { return cardRankUpManager; }
	}
	public override void Show(UIPageManager.UIPage topPage)
	{
		// With no page underneath, the panel is parented to the top frame.
		if(topPage == null)
		{
			topPage = Main.Instance.topFrame;
		}
		topframe = Main.Instance.topFrame;
		if(cardRankUp != null)
			return;

		Vector3 localPos = Vector3.zero;
		// Only the reference is dropped; the earlier panel stays alive in panels.
		if(panel != null)
			panel = null;
		
		panel = NGUITools.AddChild(topPage.PagePanel.gameObject);
		// The suffix keeps names distinct: the first visit gives "UICardRankPanel0", a nested
		// second visit "UICardRankPanel1".
		panel.name = "UICardRankPanel" + panels.Count;
		panel.AddComponent<UIPanel>();
		panel.transform.localPosition = localPos;
		panels.Add(panel);
		
		GameObject template = Resources.Load("UILocal/Prefabs/CardRankUpManager") as GameObject;
		cardRankUp = NGUITools.AddChild(panel.gameObject, template);

		cardRankUpManager = cardRankUp.GetComponent<CardRankUpManager>();
		cardRankUpManager.OnCardRankUpLeave = new CardRankUpManager.RankUpDelegate(LeaveCardRankUp);
		cardRankUpManager.OnEnterFeedCard = new CardRankUpManager.RankUpToFeedCard(EnterFeedCard);
		cardRankUpManager.OnEnterStoreFn = new CardRankUpManager.RankUpDelegate(EnterStoreBuyMoneyPage);
		cardRankUpManager.OnEnterGoldStoreFn = new CardRankUpManager.RankUpDelegate(EnterStoreBuyGoldPage);
		cardRankUpManager.OnEnterDropGuide = new CardRankUpManager.RankUpMaterial(EnterDropGuidePage);
		cardRankUpManager.SetPageManager(mainPageManager);

		// The jump card is taken and cleared so it is used only once.
		if(Main.Instance.CardForJump != null)
		{
			currentRankupCard = Main.Instance.CardForJump;
			Main.Instance.CardForJump = null;
			
			liRankCards.Add(currentRankupCard);
		}

		if(currentRankupCard != null)
		{
			cardRankUpManager.CardOnRankUp = currentRankupCard;
			currentRankupCard = null;
		}
		// The baseline is measured just before CheckTotlaPower, so a first Show never shows a tip;
		// gains appear only after BackShow.
		totalPower = FightingFormula.CardPower(cardRankUpManager.CardOnRankUp,GameApp.Instance.SelfData.MilitarySaintLevel);
		CheckTotlaPower();
	}

	public override void BackShow(UIPageManager.UIPage topPage)
	{
		topframe = Main.Instance.topFrame;
		if(cardRankUp != null)
			return;
		
		Vector3 localPos = Vector3.zero;
		if(panel != null)
			panel = null;
		
		// Reuses the last stacked panel. If the stack is empty, a new panel is made and not added
		// to panels.
		if(panels.Count > 0)
		{
			panel = panels[panels.Count-1];
		}
		else
		{
			panel = NGUITools.AddChild(topPage.PagePanel.gameObject);
			panel.AddComponent<UIPanel>();
			panel.transform.localPosition = localPos;
		}
		

		GameObject template = Resources.Load("UILocal/Prefabs/CardRankUpManager") as GameObject;
		cardRankUp = NGUITools.AddChild(panel.gameObject, template);
		
		CardRankUpManager cm = cardRankUp.GetComponent<CardRankUpManager>();
		cardRankUpManager = cm;
		cm.OnCardRankUpLeave = new CardRankUpManager.RankUpDelegate(LeaveCardRankUp);
		cm.OnEnterFeedCard = new CardRankUpManager.RankUpToFeedCard(EnterFeedCard);
		cm.OnEnterStoreFn = new CardRankUpManager.RankUpDelegate(EnterStoreBuyMoneyPage);
		cm.OnEnterGoldStoreFn = new CardRankUpManager.RankUpDelegate(EnterStoreBuyGoldPage);
		cm.OnEnterDropGuide = new CardRankUpManager.RankUpMaterial(EnterDropGuidePage);
		cm.SetPageManager(mainPageManager);
		
		if(liRankCards.Count > 0)
		{
			// Looks the card up again by the stored card's ID instead of reusing the stored
			// object.
			currentRankupCard = MainUIGeneral.GetCardbyID(liRankCards[liRankCards.Count-1].ID);
		}
		
		if(currentRankupCard != null)
		{
			cm.CardOnRankUp = currentRankupCard;
			currentRankupCard = null;
		}	
		// Uses totalPower from before leaving. Example: 1200 before and 1350 now shows a gain of
		// 150 over 1200, then totalPower becomes 1350.
		CheckTotlaPower();
	}

	// Hides this UI page, ready for destruction.    
	public override void Hide()
	{
		if ( panel != null)
		{
			Destroy(panel);
			panel = null;
			
			// Pops the active panel, then exposes the one below it (if any) as the active panel.
			if(panels.Count > 0)
			{
				panels.RemoveAt(panels.Count-1);
			}
			if(panels.Count > 0)
			{
				panel = panels[panels.Count-1];
			}
			if(liRankCards.Count > 0)
			{
				liRankCards.RemoveAt(liRankCards.Count-1);
			}
		}

	}
	
	// Initializes this page. Executed once only.   
	public override void Initialize(UIPageManager manager)
	{            
		mainPageManager = manager;
	}

	//离开突破界面
	public void LeaveCardRankUp(CardRankUpManager manager)
	{
		mainPageManager.PopPage();
	}

	//进入喂卡
	public void EnterFeedCard(CardRankUpManager manager,Card card)
	{
		// The card is passed through Main.Instance. The manager is destroyed but the panel kept,
		// so it can parent what the pushed page builds.
		Main.Instance.RankUpToFeedCard = card;
		Destroy(cardRankUp);
		cardRankUp = null;
		
		mainPageManager.PushPage("UIFeedCardPage");
		// If a FeedCardManager now exists under this panel, it is switched to level-up mode for
		// this card.
		FeedCardManager feedCard = panel.transform.GetComponentInChildren<FeedCardManager>();
		if(feedCard != null)
		{
			feedCard.feedCardType = CardSelector.FeedCardType.LevelUp;
			feedCard.SurpassToFeedCard(card);
		}
		
	}

	//进入购买银币界面
	public void EnterStoreBuyMoneyPage(CardRankUpManager manager)
	{
		// The manager stays alive; the rank-up page's UpdateDisplayChargeInfo is handed to the top
		// frame's purchase prompt.
		Main.Instance.topFrame.BuyMoneyMessage(cardRankUp.transform.GetComponentInChildren<CardRankUpPage>().UpdateDisplayChargeInfo);
	}
	public void EnterStoreBuyGoldPage(CardRankUpManager manager)
	{
		// Saved before the manager is destroyed so a rebuilt manager can be given the same card.
		currentRankupCard = cardRankUp.GetComponent<CardRankUpManager>().CardOnRankUp;
		Destroy(cardRankUp);
		cardRankUp = null;
		
		mainPageManager.PushPage("StoreCoinSelectPage");
	}

	//进入炼制材料界面
	public void EnterDropGuidePage(CardRankUpManager manager,Card card, int amount)
	{
		currentRankupCard = cardRankUp.GetComponent<CardRankUpManager>().CardOnRankUp;
		
		// Cards found in the synthesis table get a crafting guide with refresh callbacks into the
		// manager. Others get a drop-source guide for the requested amount.
		if(CommonData.Instance.MaterialSyntheticTable.Data.ContainsKey(card.InfoID))
		{
			GameObject resultbox = NGUITools.AddChild(panel, Resources.Load("UILocal/Prefabs/MaterialGuide") as GameObject);
			resultbox.transform.localPosition = new Vector3(0,0,-520);
			resultbox.GetComponent<MaterialGuide>().SetCardData(card);
			resultbox.GetComponent<MaterialGuide>().SetPageManager(mainPageManager);
			resultbox.GetComponent<MaterialGuide>().SetDelegate(()=>manager.RefreshMaterialAmount(),()=>manager.RefreshButton());
			resultbox.GetComponent<MaterialGuide>().PopPagePrefabs = manager.CUICardInfoPage.cardInfoPage;
			resultbox.GetComponent<MaterialGuide>().DestoryPrefabs = manager.CardinfoManagerObj;
		}
		else
		{
			GameObject resultbox = NGUITools.AddChild(panel, Resources.Load("UILocal/Prefabs/MaterialGuide") as GameObject);
			resultbox.transform.localPosition = new Vector3(0,0,-520);
			resultbox.GetComponent<MaterialGuide>().DropAmount = amount;
			resultbox.GetComponent<MaterialGuide>().SetDropSource(card);
			resultbox.GetComponent<MaterialGuide>().SetPageManager(mainPageManager);
			resultbox.GetComponent<MaterialGuide>().PopPagePrefabs = manager.CUICardInfoPage.cardInfoPage;
			resultbox.GetComponent<MaterialGuide>().DestoryPrefabs = manager.CardinfoManagerObj;
		}
	}

	//检测当前卡牌战力比之前增加了多少，是否增加，显示飘字
	void CheckTotlaPower()
	{
		// A totalPower of 0 means no baseline, so no tip. The baseline is updated afterwards
		// either way.
		if(totalPower != 0 && FightingFormula.CardPower(cardRankUpManager.CardOnRankUp,GameApp.Instance.SelfData.MilitarySaintLevel) > totalPower)
		{
	        AddPowerTip.Show(cardRankUp, cardRankUpManager.CardOnRankUp.Info.ShortName, FightingFormula.CardPower(cardRankUpManager.CardOnRankUp,GameApp.Instance.SelfData.MilitarySaintLevel) - totalPower, totalPower);
		}
		totalPower = FightingFormula.CardPower(cardRankUpManager.CardOnRankUp,GameApp.Instance.SelfData.MilitarySaintLevel);
	}
}
