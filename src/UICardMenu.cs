/*
 * Builds the card menu under the calling page's panel and sends its five menu buttons to
 * sub-pages. Show creates a wrapper UIPanel once, instantiates the CardMenuManager prefab and
 * gives it a list of handlers. Each handler stores its target page name in pushPage. If a menu is
 * open, the handler asks that menu to run its leave step, and PushSubPage finishes the switch.
 * Otherwise the handler tears the menu down and pushes the page at once. Hide destroys the panel
 * and clears both references, so the next Show rebuilds everything.
 */
using UnityEngine;
using UnityEngine.Events;
using Game;
using System.Collections.Generic;

public class UICardMenu : UIPageManager.UIPage
{
	
	UIPageManager mainPageManager;  
	private GameObject cardMenu;
	private GameObject cardMenuPanel;
	private int _currentGroup;
	/// <summary>
	/// Target page for the pending switch. It is shared between the Show* handlers and PushSubPage,
	/// so it must be set before LeaveCardMenuPage is called.
	/// </summary>
	string pushPage = string.Empty;

	public int CurrentGroup
	{
		get {return _currentGroup;}
		set {_currentGroup = value;}
	}
	
	public override string Name
	{
		get { return "UICardMenu"; }
	}
	
	public override UIPanel PagePanel
	{
		// Only valid after Show has created the panel; before that cardMenuPanel is null.
		get { return cardMenuPanel.GetComponent<UIPanel>(); }
	}

	void Start () 
	{
				
	}
	
	public override void Show(UIPageManager.UIPage topPage)
	{
		// The panel outlives FakeHiding, so coming back from a sub-page reuses it and only the
		// menu prefab is rebuilt.
		if(cardMenuPanel == null)
		{
			cardMenuPanel = NGUITools.AddChild(topPage.PagePanel.gameObject);
			cardMenuPanel.name = "CardMenuPanel";		
			cardMenuPanel.AddComponent<UIPanel>();
		}
		
		if(cardMenu != null)
			return;

		GameObject template = Resources.Load("UILocal/Prefabs/CardMenuManager") as GameObject;
		cardMenu = NGUITools.AddChild(cardMenuPanel, template);
		CardMenuManager cardMenuMgr = cardMenu.GetComponent<CardMenuManager>();
		// The handlers are added in this order: edit group, feed, rank-up, bag, sale. Reordering
		// these lines changes which handler sits at each index of the list.
		cardMenuMgr.MenuBtnFunction = new List<CardMenuManager.MenuBtnDelegate>();
		cardMenuMgr.MenuBtnFunction.Add(new CardMenuManager.MenuBtnDelegate(ShowEditCardGroup));
		cardMenuMgr.MenuBtnFunction.Add(new CardMenuManager.MenuBtnDelegate(ShowFeedCardPage));
		cardMenuMgr.MenuBtnFunction.Add(new CardMenuManager.MenuBtnDelegate(ShowCardRankUpPage));
		cardMenuMgr.MenuBtnFunction.Add(new CardMenuManager.MenuBtnDelegate(ShowCardBag));
		cardMenuMgr.MenuBtnFunction.Add(new CardMenuManager.MenuBtnDelegate(ShowCardSale));
		
		// Cleared so a target left over from an earlier visit cannot be pushed.
		pushPage = string.Empty;
	}

	// Hides this UI page, ready for destruction.    
	public override void Hide()
	{
		if (cardMenuPanel != null)
		{
			// Destroying the panel also removes the menu under it; CleanUp then drops both
			// references.
			DestroyImmediate(cardMenuPanel);
		}
		CleanUp();
	}
	
	// Initializes this page. Executed once only.   
	public override void Initialize(UIPageManager manager)
	{            
		mainPageManager = manager;
	}

	//进入编辑卡牌组
	void ShowEditCardGroup()
	{	
		// Copies the group selected in the menu into shared player data, which UIEditGroup.Show
		// reads. It falls back to group 0 when there is no menu manager.
		if(cardMenu == null || cardMenu.GetComponent<CardMenuManager>() == null)
		{
			GameApp.Instance.SelfData.CurrentGroupID = 0;
		}
		else
		{
			GameApp.Instance.SelfData.CurrentGroupID = cardMenu.GetComponent<CardMenuManager>().CurrentGroup;
		}
		pushPage = "UIEditGroup";
		// With a menu open, the push is deferred to PushSubPage after the menu's leave step;
		// otherwise the menu is removed and the page pushed right away.
		if(cardMenu.GetComponent<CardMenuManager>().CurrentMenu != null)
		{
			cardMenu.GetComponent<CardMenuManager>().CurrentMenu.GetComponent<CardMenu>().LeaveCardMenuPage(new UIPageEventHandler(PushSubPage));
		}
		else
		{
			FakeHiding();
			mainPageManager.PushPage(pushPage);
		}

	}
	
	//进入喂卡页面
	void ShowFeedCardPage()
	{
		pushPage = "UIFeedCardPage";
		if(cardMenu.GetComponent<CardMenuManager>().CurrentMenu != null)
		{
			cardMenu.GetComponent<CardMenuManager>().CurrentMenu.GetComponent<CardMenu>().LeaveCardMenuPage(new UIPageEventHandler(PushSubPage));
		}
		else
		{
			FakeHiding();
			mainPageManager.PushPage(pushPage);
		}
	}
	
	//进入卡牌突破
	void ShowCardRankUpPage()
	{
		pushPage = "UICardRankUp";
		if(cardMenu.GetComponent<CardMenuManager>().CurrentMenu != null)
		{
			cardMenu.GetComponent<CardMenuManager>().CurrentMenu.GetComponent<CardMenu>().LeaveCardMenuPage(new UIPageEventHandler(PushSubPage));
		}
		else
		{
			FakeHiding();
			mainPageManager.PushPage(pushPage);
		}
	}
	
	//进入卡牌背包
	void ShowCardBag()
	{
		pushPage = "UICardBag";
		if(cardMenu.GetComponent<CardMenuManager>().CurrentMenu != null)
		{
			cardMenu.GetComponent<CardMenuManager>().CurrentMenu.GetComponent<CardMenu>().LeaveCardMenuPage(new UIPageEventHandler(PushSubPage));
		}
		else
		{
			FakeHiding();
			mainPageManager.PushPage(pushPage);
		}
	}
	
	//进入卡牌出售
	void ShowCardSale()
	{
		pushPage = "UICardSale";
		if(cardMenu.GetComponent<CardMenuManager>().CurrentMenu != null)
		{
			cardMenu.GetComponent<CardMenuManager>().CurrentMenu.GetComponent<CardMenu>().LeaveCardMenuPage(new UIPageEventHandler(PushSubPage));
		}
		else
		{
			FakeHiding();
			mainPageManager.PushPage(pushPage);
		}
	}

	/// <summary>
	/// Leave-step callback. The animation argument is ignored and the target comes from pushPage.
	/// </summary>
	void PushSubPage(UIPageAnimation uiPageAnim)
	{
		FakeHiding();
		mainPageManager.PushPage(pushPage);
	}
	
	void FakeHiding()
	{
		// Removes only the menu, not the panel, so Show can rebuild into the same panel.
		Destroy(cardMenu);
		cardMenu = null;
	}
	void CleanUp()
	{
		cardMenuPanel = null;
		cardMenu = null;
	}
}
