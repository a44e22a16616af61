/*
 * Shows the card sale screen by instantiating the CardSaleManager prefab directly under the
 * caller's panel, and pops itself when the manager reports leaving. The prefab root doubles as
 * PagePanel, and Hide destroys it, so the next Show rebuilds it.
 */
using UnityEngine;
using Game;

public class UICardSale : UIPageManager.UIPage
{
	
	UIPageManager mainPageManager;  
	private GameObject cardSale;
	
	public override string Name
	{
		get { return "UICardSale"; }
	}
	
	public override UIPanel PagePanel
	{
		// Valid only between Show and Hide; cardSale is null otherwise.
		get { return cardSale.GetComponent<UIPanel>(); }
	}

	void Start () 
	{
				
	}
	
	public override void Show(UIPageManager.UIPage topPage)
	{
		// Repeated Show calls reuse the live prefab.
		if(cardSale != null)
			return;

		GameObject template = Resources.Load("UILocal/Prefabs/CardSaleManager") as GameObject;
		cardSale = NGUITools.AddChild(topPage.PagePanel.gameObject, template);
		CardSaleManager cardSaleMgr = cardSale.GetComponent<CardSaleManager>();
		cardSaleMgr.OnCardSalePageLeave = new CardSaleManager.UIPageDelegate(OnCardSalePageLeave);

	}

	// Hides this UI page, ready for destruction.    
	public override void Hide()
	{
		if (cardSale != null)
		{
			Destroy(cardSale);
			cardSale =null;
		}
	}
	
	// Initializes this page. Executed once only.   
	public override void Initialize(UIPageManager manager)
	{            
		mainPageManager = manager;
	}
	
	//返回上级界面
	void OnCardSalePageLeave()
	{
		mainPageManager.PopPage();
	}

	private void OnDestroy()
	{
		MRelease.ClearAllObjectPoint(this);
	}
}
