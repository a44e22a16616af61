/*
 * Shows a pageable list of PvP players, copied from either the arena's top list or its opponents
 * list, eight to a page in a touch scroll panel, with a sort menu, page arrows and a back button.
 * Show builds the panel and contents, and SetupUIWidgets wires up the title bar, scroll panel,
 * arrows and animation. EnterPage then feeds the player array into the panel, which calls back
 * into LayoutItems and MakeItem. Pressing a player's Accept button opens a dialog whose
 * confirmation starts a round through PvpArena. Leaving either destroys only the contents and
 * pushes the battle check page, keeping page and sort, or pops this page.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using System.Collections;
using UnityEngine;

public class PvpSelectPage : UIPageManager.UIPage
{
    public enum Type
    {
        TopList,
        Opponents
    }

    public interface PvpSelectPageCaller
    {
        Type PageToShow { get; }
    }

    public GameObject sortButtonPagePrefab;

    private Type pageToShow = Type.TopList;

	public AnimationClip[] friendSelectContentsAni;
	
	/// <summary>
	/// Translated-string IDs for the sort menu, in the same order as comparisons, so currentSort
	/// indexes both arrays and is also passed to each item.
	/// </summary>
	private int[] sortStringID = new int[]
	{
		5000041,
		5000042,
		5000043,
		5000044,
		5000045,
		5000046,
		5000049,
	};
	
	/// <summary>
	/// Each comparer orders descending (b minus a) by a stat of the player's first card, and each
	/// assumes both arguments are Pvp.Player with at least one card.
	/// </summary>
	private Comparison<object>[] comparisons = new Comparison<object>[]
    {
        PvpSelectPage.CompareHEALTH,
        PvpSelectPage.CompareMOUSOU,
        PvpSelectPage.CompareSTR,
        PvpSelectPage.CompareINT,
        PvpSelectPage.CompareSTAMINA,
        PvpSelectPage.CompareCAMP,
		PvpSelectPage.CompareRank
    };
	
	/// <summary>
	/// Index into sortStringID and comparisons; it survives FakeHiding and is reset to 0 only by
	/// CleanUp.
	/// </summary>
	private int currentSort = 0;
	
	private List<string> sortOptions;
    
	private SortButtonPage sbp;
	
	/// <summary>
	/// Item spacing: LayoutItems places columns at plus or minus x and rows at multiples of y.
	/// </summary>
	private Vector2 itemUnit = new Vector2(210, 105);
	
    private float itemYShift = -15;
	
    // 介面物件
    private GameObject panel;
    private GameObject contents;
	private UIPageManager manager;
	
	private GameObject leftArrow;
    private GameObject rightArrow;

	/// <summary>
	/// The eight first-page items recorded by LayoutItems, which DelayTweenPos slides off screen on
	/// leave.
	/// </summary>
	private GameObject[] Btn;
	
    private TouchScrollPanel battleItemPanel;
	
	private GameObject aniTop;
	
	private UILabel sortLabel;
	
	/// <summary>
	/// Current list page, synced from the scroll panel in OnPageChanged and reused when Show
	/// rebuilds after FakeHiding.
	/// </summary>
	private int page = 0;
	
    // List 中的成員
    private List<Pvp.Player> opponents;	
	
	
    private static int CompareHEALTH(object a, object b)
    {
        return (b as Pvp.Player).cards[0].HealthPoint - (a as Pvp.Player).cards[0].HealthPoint;
    }

    private static int CompareMOUSOU(object a, object b)
    {
        return (b as Pvp.Player).cards[0].SKillPoint - (a as Pvp.Player).cards[0].SKillPoint;
    }

    private static int CompareSTR(object a, object b)
    {
        return (b as Pvp.Player).cards[0].AttackValue - (a as Pvp.Player).cards[0].AttackValue;
    }

    private static int CompareINT(object a, object b)
    {
        return (b as Pvp.Player).cards[0].IntPoint - (a as Pvp.Player).cards[0].IntPoint;
    }

    private static int CompareSTAMINA(object a, object b)
    {
        return (b as Pvp.Player).cards[0].Info.Cost - (a as Pvp.Player).cards[0].Info.Cost;
    }
	
    private static int CompareCAMP(object a, object b)
    {
        return (b as Pvp.Player).cards[0].Info.Camp - (a as Pvp.Player).cards[0].Info.Camp;
    }

    private static int CompareRank(object a, object b)
    {
        return (b as Pvp.Player).cards[0].Star - (a as Pvp.Player).cards[0].Star;
    }
	
    // **************** 主流程 ****************
    public override string Name { get { return "PvpSelectPage"; } }

    public override void Show(UIPageManager.UIPage lastPage)
    {
        // lastPage must implement PvpSelectPageCaller; pageToShow is refreshed before the early
        // return, even when contents already exist.
        PvpSelectPage.PvpSelectPageCaller caller = lastPage as PvpSelectPage.PvpSelectPageCaller;
        pageToShow = caller.PageToShow;

        if (contents != null)
        {
            return;
        }

        if (panel == null)
        {
            panel = NGUITools.AddChild(lastPage.PagePanel.gameObject);

            panel.name = "PvpSelectPagePanel";
            panel.AddComponent<UIPanel>();
        }

        // Copies the chosen arena list, so later changes to PvpArena's lists reach this page only
        // on the next build.
        this.opponents = new List<Pvp.Player>((pageToShow == Type.TopList ? PvpArena.topList.Cast<Pvp.Player>() : PvpArena.opponents.Cast<Pvp.Player>()));

		if (this.opponents.Count > 0) {
            SetupUIWidgets(lastPage.PagePanel.gameObject);
            EnterPage(page);
		} else {
			// With no players the page removes itself, one frame later rather than from inside
			// Show.
			CDaemon.CallAfterOneFrame(delegate() {
				this.manager.PopPage();
			});
		}
	}

	
    public override void Hide()
    {
       
       // Destroying the panel also destroys contents and every widget under it; CleanUp then drops
       // the references and resets page and sort.
       UnityEngine.Object.DestroyImmediate(this.panel);

       this.CleanUp();
    }

    public override UIPanel PagePanel
    {
        get
        {
            return panel.GetComponent<UIPanel>();
        }
    }

    public override void Initialize(UIPageManager manager)
    {
       this.manager = manager;
    }
	
    public void OnBtnClicked(GameObject src)
    {	
		// Slides all eight items off screen; OnLeaveCompleted runs after 0.5 seconds, after the
		// 0.2-second tweens have had time to end.
		for(int i=0;i<8;++i)
		{
			StartCoroutine(this.DelayTweenPos(i));
		}
		this.Invoke("OnLeaveCompleted",.5f);
	}
	
    public void OnLeaveCompleted()
    {
		// Only contents are destroyed, so the panel, page and sort survive, and Show rebuilds the
		// widgets when this page is shown again.
		this.FakeHiding();
		this.manager.PushPage("BattleCheckPage");
	}
	
	public void OnBtnClickedPvP (GameObject src)
	{
		// Buttons are routed through the scroll panel, so src is the clicked button and its parent
		// carries the PvpSelectPageItem.
		if(src.name == "Accept"){
			PvpAddDialog.Show(contents,src.transform.parent.GetComponent<PvpSelectPageItem>().PvpPlayer,CheckOpponent,null);
		}
		
	}
	
	// 排序
	public void OnSortClicked(bool left)
	{
		GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
		
		// Option labels are translated once and cached for later opens of the menu.
		if(sortOptions == null){
			sortOptions = new List<string>(sortStringID.Length);
			foreach(int id in sortStringID){
				sortOptions.Add(CommonData.Instance.TranslatedString(id));
			}
		}
		sbp = SortButtonPage.Show(contents, new Vector3(0, -52, -1000), CommonData.Instance.TranslatedString(5000012), sortOptions, currentSort, OnListClicked);
		sbp.AddKeyBind(KeyCode.Escape);
	}

	private void CheckOpponent(PvpAddDialog dialog) {
		// The battle uses the card group at Pvp.cardGroupId; the loading box is removed here only
		// on failure.
		Main.Instance.CurrentGroupID = Pvp.cardGroupId;
		Main.Instance.CurrentGroup = Game.GameApp.Instance.SelfData.CardGroupDataList[Pvp.cardGroupId];
		Main.Instance.ShowUILoadingBox("enterBattle", 0.5f);
		
		PvpArena.StartRound(dialog.Info.accountId, delegate(bool result, string msg) {
			if (!result) {
				// Server error codes are mapped to fixed messages, and any unknown code gets the
				// general message.
				switch (msg) {
				case "round":
					msg = "you can not challenge players more than 10 rounds every day.";
					break;
				case "opponent_round":
					msg = "You can not challenge the same player until 5 rounds later.";
					break;
				case "time":
					msg = "You can not challenge players until 10 minutes later.";
					break;
				default:
					msg = "Something wrong with the PvP game.";
					break;
				}
				UIMessageBox.Show(PagePanel, "Start PvP round fail", msg, "OK", null);
				// The dialog is destroyed only after the loading box has been removed.
				Main.Instance.RemoveUILoadingBox("enterBattle", delegate(UIPageAnimation uiPageAnim) {
					Destroy(dialog.gameObject);
				});
			}
		});
	}
	
	// 每個列表所做的事情 //
    public void OnListClicked(int idx)
    {
		// Picking the already active option does nothing here; otherwise the menu closes, the
		// label changes and the list restarts at page 0 with the new comparer.
		if(idx != currentSort){
            
			sbp.LeaveSortButtonPage(OnSortBtnLeft);
            currentSort = idx;
            sortLabel.text = sortOptions[idx];
			
			battleItemPanel.SortFunction = comparisons[idx];
            EnterPage(0);
		}
    }
	
	public void OnSortBtnLeft(UIPageAnimation src) {
		// Destroy removes the SortButtonPage component, then the reference is cleared.
		Destroy(sbp);
		sbp = null;
	}
	
    public void OnBackClicked(bool left)
    {
		GameAudioManager.PlaySound(MainUIGeneral.SoundCancel);
		

		// Same leave tween as OnBtnClicked, but it ends in OnLeaveCompleted2, which pops this page
		// instead of pushing the battle page.
		for(int i=0;i<8;++i)
		{
			StartCoroutine(this.DelayTweenPos(i));
		}
		this.Invoke("OnLeaveCompleted2",.5f);
    }
	
    
	private IEnumerator DelayTweenPos(int i)
	{
		TweenPosition.Begin(aniTop, 0.2f,new Vector3(aniTop.transform.localPosition.x,aniTop.transform.localPosition.y + 80,aniTop.transform.localPosition.z));
		
		// Items 0-3 go to x = -680 and items 4-7 to x = 680, with row y = 90 - 105 * (i % 4); for
		// i = 5 the target is (680, -15).
		if(i/4 == 0)
		TweenPosition.Begin(Btn[i], 0.2f,new Vector3(-680,90 + -105*i,0));
		else
		TweenPosition.Begin(Btn[i], 0.2f,new Vector3(680,90 + -105*(i%4),0));
		yield return new WaitForSeconds(0.1f);
	}
	
	public void OnLeaveCompleted2()
    {
		this.manager.PopPage();
    }
	
    // **************** 軟體設計 ****************
    private Game.PlayerData playerData { get { return Game.GameApp.Instance.SelfData; } }
    
	
	private void SetupUIWidgets(GameObject parent)
    {
        // 避免重複
        if (contents != null)
        {
            return;
        }

        // 判斷是否有面板
        if (panel == null)
        {
            panel = NGUITools.AddChild(parent);

            panel.name = "PvpSelectPagePanel";
            panel.AddComponent<UIPanel>();
        }

        contents = NGUITools.AddChild(panel);
        contents.name = "PvpSelectPagePanelContents";
        contents.transform.localPosition = new Vector3();

        // Order matters: SetupAniTop sets sortLabel and aniTop, and SetupItems creates
        // battleItemPanel, which EnterPage and UpdateArrows use.
        SetupAniTop();
        SetupItems();
		SetupArrow();
        SetupAnimations();
    }


	private void PlayAnimation(string clipName)
	{
		// Items are pulled out of the scroll panel before the clip on contents plays.
		battleItemPanel.ExtractItems();
		
		contents.animation.Play(clipName);
	}





	// SimpleTopBar
	private void SetupAniTop()
	{
        UIGeneralTopTitle t;
		if (pageToShow == Type.TopList)
        {
            // The two branches differ only in the title string, and the result supplies sortLabel
            // and aniTop.
            t = UIGeneralTopTitle.ShowTopTitle(
                contents,
                CommonData.Instance.TranslatedString(5000321),
                CommonData.Instance.TranslatedString(5000012),
                OnSortClicked,
                CommonData.Instance.TranslatedString(5000011),
                OnBackClicked,
                "kf_title_p42",
                true);
        }
        else
        {
            t = UIGeneralTopTitle.ShowTopTitle(
                contents,
                CommonData.Instance.TranslatedString(5000902),
                CommonData.Instance.TranslatedString(5000012),
                OnSortClicked,
                CommonData.Instance.TranslatedString(5000011),
                OnBackClicked,
                "kf_title_p42",
                true);
        }
		
		t.name = "Ani_Top";

        sortLabel = t.rightSmallLabel;
		aniTop = t.gameObject;
	}


    private void SetupItems()
    {

        TouchScrollPanel.Properties p = new TouchScrollPanel.Properties();

		p.itemPrefab = (Resources.Load("UILocal/Prefabs/PvpSelectPageItem") as GameObject);

        p.pageDistance = 1024;
        // Data starts empty and EnterPage supplies the players; eight items per page matches the
        // loops in LayoutItems and DelayTweenPos.
        p.Data = new object[0];       
		p.layoutCallback = LayoutItems;
        p.makeItemCallback = MakeItem;
        p.itemsPerPage = 8;
        p.btnClickedCallback = OnBtnClickedPvP;
        p.scrollPageChanged = OnPageChanged;
        p.pageIdxLabelPrefab = (Resources.Load("UILocal/Prefabs/SimpleLabel") as GameObject);
        p.pageIdxPosition = new Vector3(0, -290, -1);

        battleItemPanel = TouchScrollPanel.CreatePanel(contents, Resources.Load("UILocal/Prefabs/SimpleScrollPanel") as GameObject, p);
    }


	private void LayoutItems(GameObject[] aniItems)
	{
		
		// Assumes aniItems has at least eight entries. Items 0-3 form the left column and 4-7 the
		// right, and i % 4 gives row y of 105, 0, -105 or -210 before the -15 shift, so i = 6 ends
		// at y = -120.
		for(int i=0; i<8 ;++i)
		{
			Vector3 temp;
			temp = new Vector3();
			
			//first page
			if( aniItems[i].transform.parent.name == "FirstPage" )
			{
				if(i/4 == 0)temp.x = -680;
				else temp.x = 680;
			}
			//next 
			else if( aniItems[i].transform.parent.name == "NextPage" )
			{
				if(i/4 == 0)temp.x = -itemUnit.x;
				else temp.x = itemUnit.x;
			}	
			
			if(i%4 == 0)temp.y = this.itemUnit.y;
			else if(i%4 == 2)temp.y = -this.itemUnit.y;
			else if(i%4 == 3)temp.y = -2*this.itemUnit.y;	
			
			temp.y += this.itemYShift;
			
			aniItems[i].transform.localPosition = temp;
			
			
			// first page
			if(aniItems[i].transform.parent.name == "FirstPage")
			{
				// Slides each first-page item in from 680 to 205.25 (210 - 4.75) on its side,
				// staggered by 0.1 seconds per row; the tween's y, 90 - 105 * row, equals the
				// laid-out y.
				TweenPosition t = aniItems[i].AddComponent<TweenPosition>();
				if(i/4 == 0)
				{
					t.duration = 0.2f;
					t.delay = 0.1f*i;
					t.animationCurve = new AnimationCurve (new Keyframe(0, 0, -1, 1), new Keyframe(0.8f, 1), new Keyframe(1f, 0.99f, -1, 1));
					t.from = new Vector3(-680,90 + -105*i, 0);
					t.to = new Vector3(-(itemUnit.x -4.75f),90 + -105*i, 0);
				}	
				else{
					t.duration = 0.2f;
					t.delay = 0.1f*(i%4f);
					t.animationCurve = new AnimationCurve (new Keyframe(0, 0, -1, 1), new Keyframe(0.8f, 1), new Keyframe(1f, 0.99f,  -1, 1));
					t.from = new Vector3(680,90 + -105*(i%4), 0);
					t.to = new Vector3((itemUnit.x -4.75f),90 + -105*(i%4), 0);
				}
				// Btn is set only from first-page items, which are the ones DelayTweenPos moves.
				Btn = aniItems;
			}	
		}   
	}
	
	
	
    private void MakeItem(GameObject aniItem, object data, string callbackAdapter)
    {
        PvpSelectPageItem t = aniItem.GetComponent<PvpSelectPageItem>();

        // type and currentSort are set before PvpPlayer because its setter reads them.
        t.type = pageToShow;
		t.currentSort = currentSort;
        t.PvpPlayer = data as Pvp.Player;

        // Items are refilled in place, so the click handler, sound and double-click guard are
        // added only on the first fill.
        if (t.acceptButton.GetComponent<UIButtonMessage>() == null)
        {
            MainUIGeneral.AddUIButtonMessage(
                t.acceptButton.gameObject,
                this.battleItemPanel.gameObject,
                callbackAdapter,
                UIButtonMessage.Trigger.OnClick);
            MainUIGeneral.AddUIButtonSoundPlayer(t.acceptButton.gameObject, MainUIGeneral.SoundAgree);
            MainUIGeneral.AddDoubleClickPreventer(t.acceptButton.gameObject);
        }
    }
	
	
	
	private void SetupArrow()
    {
        GameObject arrow = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/Ani_Arrow") as GameObject);
        arrow.name = "Ani_Arrow";
		
        leftArrow = arrow.transform.FindChild("LButton").gameObject;
        MainUIGeneral.AddCourseButton(leftArrow, "battlefriendpageswitch", "prev");
        MainUIGeneral.AddUIButtonMessage(leftArrow, this.gameObject, "EnterPreviousPage", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(leftArrow, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(leftArrow);
        // Both arrows start hidden until UpdateArrows runs after a page change.
        leftArrow.SetActive(false);

        rightArrow = arrow.transform.FindChild("RButton").gameObject;
        MainUIGeneral.AddCourseButton(rightArrow, "battlefriendpageswitch", "next");
        MainUIGeneral.AddUIButtonMessage(rightArrow, this.gameObject, "EnterNextPage", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(rightArrow, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(rightArrow);
        rightArrow.SetActive(false);
		
        arrow.transform.localPosition = new Vector3(0, -50, -1);
    }

    private void SetupAnimations()
    {
        if (contents.animation == null)
        {
            // Requires at least two clips in friendSelectContentsAni, which are registered as
            // "enter" and "leave".
            contents.AddComponent<Animation>();

            contents.animation.AddClip(friendSelectContentsAni[0], "enter");
            contents.animation.AddClip(friendSelectContentsAni[1], "leave");
        }
    }
	
    public void EnterPreviousPage()
    {
        battleItemPanel.PrevPage();
        UpdateArrows();
    }

    public void EnterNextPage()
    {
        battleItemPanel.NextPage();
        UpdateArrows();
    }

    private void EnterPage(int to)
    {
		page = to;
		// Data is reassigned from opponents on every call, before the page is set.
		battleItemPanel.Data = opponents.ToArray();
		battleItemPanel.Page = to;
    }

    private void NotifyListEmpty(int infoID)
    {
        // On confirmation this plays the leave clip and pops the page half a second later.
        UIMessageBox.Show(
            PagePanel,
            5000031,
            infoID,
            5000014,
            delegate()
            {
				GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
                PlayAnimation("leave");
				Invoke("OnLeaveCompleted2",0.5f);
            }
        );
    }


    private void OnPageChanged(TouchScrollPanel src)
    {
		
        // Page is read back from the panel, which is the one that changed it.
        page =  battleItemPanel.Page;
        UpdateArrows();
    }


    private void UpdateArrows()
    {
        int maxPage;
		// maxPage is the last zero-based page: 16 players give 2 - 1 = 1, and 17 give 2 + 0 = 2.
		maxPage = opponents.Count/8 + (opponents.Count%8==0?(-1):(0));
        if (page == 0)
        {
            leftArrow.SetActive(false);
        }
        else
        {
            leftArrow.SetActive(true);
        }

        if (page >= maxPage)
        {
            rightArrow.SetActive(false);
        }
        else
        {
            rightArrow.SetActive(true);
        }
    }

    private void FakeHiding()
    {
        // Keeps panel, opponents, page and currentSort; only the per-build references are dropped.
        UnityEngine.Object.DestroyImmediate(this.contents);

        this.CleanPart();
    }

    private void CleanPart()
    {
        this.contents = null;
        this.leftArrow = null;
        this.rightArrow = null;
        this.battleItemPanel = null;
    }

    private void CleanUp()
    {
        CleanPart();

        // Runs only from Hide, which also resets page and sort so the next Show starts from page 0
        // with the first comparer.
        this.opponents.Clear();

        this.panel = null;
        this.page = 0;
        this.currentSort = 0;
    }
	
	private void EnterBattleEvent () {
		Main.Instance.EnterBattle(10011, Pvp.PvpType.None);
	}
	
    private void OnDestroy()
    {
        sortButtonPagePrefab = null;
        MRelease.ClearAllObjectPoint(this);
    }

} // PvpSelectPage
