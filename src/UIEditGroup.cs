/*
 * Opens the group-editing screen and picks the group to edit from where the player came from. Show
 * checks the manager's spritePage history. If the cloned PvpRankBattlePage sits two or three
 * entries from the top, it edits the PvP group with typeChange 1; otherwise it edits the player's
 * current group with 0. The EditGroupManager prefab receives both values and pops this page when
 * it finishes.
 */
using UnityEngine;
using Game;

public class UIEditGroup : UIPageManager.UIPage
{
	public UnityEngine.GameObject thisCardObj;
	UIPageManager mainPageManager;  
	private GameObject editGroup;
	private int _currentGroup;
	
	public int CurrentGroup
	{
		get {return _currentGroup;}
		set {_currentGroup = value;}
	}
	
	public override string Name
	{
		get { return "UIEditGroup"; }
	}
	
	public override UIPanel PagePanel
	{
		get { return editGroup.GetComponent<UIPanel>(); }
	}

	void Start () 
	{
				
	}
	
	public override void Show(UIPageManager.UIPage topPage)
	{
		if(editGroup != null)
			return;


		int typeChange = 0;
		// Compares against Unity's Object.ToString form "name (Type)". With 5 entries, indices 2
		// and 3 are checked.
		if(mainPageManager.spritePage[mainPageManager.spritePage.Count - 3].ToString() == "PvpRankBattlePage(Clone) (PvpRankBattlePage)")
		{
			CurrentGroup = Pvp.cardGroupId;
			typeChange = 1;
		}else if(mainPageManager.spritePage[mainPageManager.spritePage.Count - 2].ToString() == "PvpRankBattlePage(Clone) (PvpRankBattlePage)")
		{
			CurrentGroup = Pvp.cardGroupId;
			typeChange = 1;
		}else
		{
			CurrentGroup = GameApp.Instance.SelfData.CurrentGroupID;
			typeChange = 0;
		}

		GameObject template = Resources.Load("UILocal/Prefabs/EditGroupManager") as GameObject;
		editGroup = NGUITools.AddChild(topPage.PagePanel.gameObject, template);
		EditGroupManager editGroupMgr = editGroup.GetComponent<EditGroupManager>();
		editGroupMgr.typeChange = typeChange;
		editGroupMgr.CurrentGroup = CurrentGroup;
		editGroupMgr.OnEditGroupLeaveFinish = new EditGroupManager.CallBackDelegate(ShowTopPage);
	}

	// Hides this UI page, ready for destruction.    
	public override void Hide()
	{
		if (editGroup != null)
		{
			// Cleared so the next Show is not blocked by its guard.
			DestroyImmediate(editGroup);
			editGroup = null;
		}
	}
	
	// Initializes this page. Executed once only.   
	public override void Initialize(UIPageManager manager)
	{            
		mainPageManager = manager;
	}

	
	void ShowTopPage()
	{		
		mainPageManager.PopPage();
	}
}
