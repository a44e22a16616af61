/*
 * Shows a gift page over the store page that pushed it, reading the gold amount, prepaid event and
 * page type from that page through iStoreGiftPage. For Combat top-ups it builds no contents. If
 * the added gold crosses a prepaid threshold it requests the personal inbox and shows a dialog
 * whose close pops this page; otherwise it pops itself after 0.1s. For other types it pushes the
 * top frame, swaps cameras, and builds the gift contents once, reusing them on later Show calls.
 * Hide destroys the whole panel tree and clears every reference, so the next Show rebuilds from
 * scratch.
 */
using UnityEngine;
using System;

public class StoreGiftPageDisplay : UIPageManager.UIPage {
	/// <summary>
	/// The page under this one must implement this interface: Show casts topPage to it, and any
	/// other page type throws InvalidCastException.
	/// </summary>
	public interface iStoreGiftPage{
		int m_goldCoin { get; }
		PrepaidEvent m_prepaidEvent { get; }
		StoreCoinSelectPage.Type m_type { get; }
	}
	
	/// <summary>
	/// Holds Num until Show copies the caller's type.
	/// </summary>
	StoreCoinSelectPage.Type type = StoreCoinSelectPage.Type.Num;
		
    public override string Name { get { return "StoreGiftPageDisplay"; } }
	
	public override UIPanel PagePanel { get { return panel.GetComponent<UIPanel>(); } }
	
	GameObject dialogBox;
	TopFrame topframe;
	GameObject panel, fix, contents;
    public AnimationClip[] contentsAni;
    public bool block;

    UIPageManager manager;
    public override void Show(UIPageManager.UIPage topPage)
    {
		StoreGiftPage.storeGift_newFirstTime = 1;
		
		iStoreGiftPage storeGiftPage = (iStoreGiftPage)topPage;	
		this.type = storeGiftPage.m_type;
		
		// The panel is parented to the top page's panel and created only once; PagePanel reads its
		// UIPanel, so PagePanel fails before the first Show.
		if(!panel)	{
            panel = NGUITools.AddChild(topPage.PagePanel.gameObject);
			panel.name="StoreGiftPageDisplayPanel";
            panel.AddComponent<UIPanel>();
        }
		
		// For Combat top-ups no gift contents are built; the page either opens the reward dialog or
		// pops itself, and topframe is never assigned on this path.
		if(type == StoreCoinSelectPage.Type.Combat) {			
			if(gotThresholds(storeGiftPage.m_prepaidEvent, storeGiftPage.m_goldCoin))	{
				Game.GameApp.Instance.MsgHandler.GetPersonalInbox(_GetPersonalInbox);
			}
			else {
				Invoke("_leave", 0.1f);
			}
			return;
		}
		
		// The non-Combat path needs an object named "TopFrame(Clone)" in the scene. Only this path
		// sets topframe, so it stays null after a Combat Show.
		topframe = GameObject.Find("TopFrame(Clone)").GetComponent<TopFrame>();		
		topframe.PushTopObj();
		TweenPosition.Begin(Main.Instance.topFrame.topObj, 0.2f, new Vector3((Main.Instance.GetGameeScreenSize().x/2-888)-17, Main.Instance.GetGameeScreenSize().y/2+115, Main.Instance.topFrame.topObj.transform.localPosition.z));
        TweenPosition.Begin(Main.Instance.topFrame.topBack, 0.2f, new Vector3(0, Main.Instance.GetGameeScreenSize().y/2+120, 0));

        // _leave and pushStoreCoinSelectPage switch these two cameras back.
        topframe.infomodelcamera.enabled = true;
		topframe.modelCamera.enabled = false;

        // After pushUICardInfoPage hides fix, a later Show only reactivates it and keeps the
        // existing contents.
        if(fix) fix.SetActive(true);
        else{
            fix = NGUITools.AddChild(panel);
            contents = NGUITools.AddChild(fix, Resources.Load("UILocal/Prefabs/StoreGiftPageContents") as GameObject);
            contents.transform.localPosition = new Vector3(0, 0, -650);
            // Contents start at zero scale and grow over 0.3s. leave and LeaveStoreCoinSelectPage
            // shrink them over the same 0.3s before popping.
            contents.transform.localScale = Vector3.zero;
            TweenScale.Begin(contents, 0.3f, Vector3.one);
            contents.GetComponent<StoreGiftPageContents>().lastTimeGetReward = true;
            contents.GetComponent<StoreGiftPageContents>().init(gameObject, leave, storeGiftPage.m_prepaidEvent, storeGiftPage.m_goldCoin);
            contents.GetComponent<StoreGiftPageContents>().setupStore(gameObject, "LeaveStoreCoinSelectPage");
            SetupAnimations();
        }
    }

    /// <summary>
    /// fix and dialogBox are children of panel, and contents is a child of fix, so destroying panel
    /// removes all of them.
    /// </summary>
    public override void Hide()
    { 
        DestroyImmediate(panel);
		panel = null;
		fix = null;
		contents = null;
		dialogBox = null;
    }

    public override void Initialize(UIPageManager manager) { this.manager = manager; }


    /// <summary>
    /// Adds the Animation only once and needs at least two clips in contentsAni: index 0 becomes
    /// "enter" and index 1 becomes "leave".
    /// </summary>
    void SetupAnimations()
    {
        if (fix.animation == null)
        {
            fix.AddComponent<Animation>();

            fix.animation.AddClip(contentsAni[0], "enter");
            fix.animation.AddClip(contentsAni[1], "leave");
        }
    }

	Game.Card tmpCard;
    /// <summary>
    /// Runs 0.3s after a long press. A General card opens the card info page and leaves fix hidden
    /// until the next Show. A Fragment, Item or Equipment card opens a detail box whose second
    /// action shows fix again.
    /// </summary>
    void pushUICardInfoPage()
    {
        fix.SetActive(false);

        if (tmpCard.Info.Type == Game.CardType.General)
        {
            UICardInfoPage icp = manager.PushPage("UICardInfoPage") as UICardInfoPage;
            icp.AtlasCardInfo(tmpCard, false);
        }
        else if (tmpCard.Info.Type == Game.CardType.Fragment || tmpCard.Info.Type == Game.CardType.Item || tmpCard.Info.Type == Game.CardType.Equipment)
        {
            UIMessageBoxInfo box = new UIMessageBoxInfo();
            box.title = CommonData.Instance.TranslatedString(5110022);
            box.infomation = tmpCard.Info.Name;

            string ddw_1 = null;
            ddw_1 = CommonData.Instance.TranslatedString(CommonData.Instance.CardAppearanceTable.Data[tmpCard.InfoID].Introduction);

            UIMessageBox.ShowCardDetail(box, PagePanel, ddw_1, tmpCard.InfoID,
                new Action[] { () => { return; }, () => { backToGiftPage(); } });
        }		
		tmpCard = null;
    }
    void backToGiftPage()
    {
        fix.SetActive(true);
    }
    /// <summary>
    /// Cameras are restored only on MainPage with a topframe, so the Combat path skips this step.
    /// </summary>
    void _leave()
    {
		if( Application.loadedLevelName=="MainPage" && topframe != null ){
			topframe.infomodelcamera.enabled = false;
			topframe.modelCamera.enabled = true;
		}
						
        manager.PopPage();
    }

    void leave()
    {
        TweenScale.Begin(contents, 0.3f, Vector3.zero);
        Invoke("_leave", 0.3f);
    }

    /// <summary>
    /// IsClickBtn acts as a shared guard: a second press is ignored while it stays true.
    /// </summary>
    void OnCardButtonLongPress(GameObject go)
    {
        if (block) return;
        if (!Game.GameApp.Instance.SelfData.IsClickBtn)
        {
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            CardButton cardButton = go.GetComponent<CardButton>();

            if (cardButton.ButtonCard != null)
            {
                tmpCard = cardButton.ButtonCard;
                Invoke("pushUICardInfoPage", 0.3f);
            }
        }
    }

    void OnDestroy()
    {
		MRelease.ClearAllObjectPoint(this);
    }
	
	/// <summary>
	/// thresholds[5] is the size of one cycle. Level is the number of whole cycles, exp is the
	/// remainder, and the step is the first index whose threshold exceeds exp, or 6. _goldCoin is
	/// added to rec.goldPrepaid before the new values are computed. Example: thresholds
	/// {10,20,30,40,50,60}, 25 prepaid plus 10 gives old step 2 and new step 3, so the result is
	/// true.
	/// </summary>
	bool gotThresholds(PrepaidEvent _prepaidEvent, int _goldCoin){		
		PrepaidEventRecord rec = Game.GameApp.Instance.SelfData.GetCurrentPrepaidEventRecord(_prepaidEvent.id);		
		int oldLevel = rec.goldPrepaid / _prepaidEvent.thresholds[5];
		int oldExp = rec.goldPrepaid % _prepaidEvent.thresholds[5];
		int oldNextLevelExp = 6;		
		rec.goldPrepaid += _goldCoin;		
		int newLevel = rec.goldPrepaid / _prepaidEvent.thresholds[5];
		int newExp = rec.goldPrepaid % _prepaidEvent.thresholds[5];
		int newNextLevelExp = 6;
				
		for(int i=0; i<6; i++)
			if(oldExp < _prepaidEvent.thresholds[i])
			{
				oldNextLevelExp = i;
				break;
			}
		for(int i=0; i<6; i++)
			if(newExp < _prepaidEvent.thresholds[i])
			{
				newNextLevelExp = i;
				break;
			}
		if(newLevel -oldLevel>0 || newNextLevelExp-oldNextLevelExp>0)
		{			
			return true;
		}
				
		return false;
	}

	/// <summary>
	/// Destroys only fix and keeps panel, then pops.
	/// </summary>
	void pushStoreCoinSelectPage(){
		topframe.infomodelcamera.enabled = false;
		topframe.modelCamera.enabled = true;
        Destroy(fix);
		fix = null;
		contents = null;
		manager.PopPage();
	}
	
	/// <summary>
	/// While pleaseReceive is set, a message box with an empty action is shown and the page stays
	/// open.
	/// </summary>
	void LeaveStoreCoinSelectPage()
	{	
		if(contents.GetComponent<StoreGiftPageContents>().pleaseReceive)
		{
			UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5000031),CommonData.Instance.TranslatedString(5001268),CommonData.Instance.TranslatedString(5001259),()=>{
			});
		}
		else
		{
			TweenScale.Begin(contents, 0.3f, Vector3.zero);
	        Invoke("pushStoreCoinSelectPage", 0.3f);
		}
    }
	
	/// <summary>
	/// The message itself is not read. The dialog is built once under panel at z -20, and its close
	/// callback pops this page.
	/// </summary>
	void _GetPersonalInbox(WebMsg msg){
		if(dialogBox==null){
			dialogBox = NGUITools.AddChild(panel, Resources.Load("UILocal/Prefabs/StoreGiftPageContentsDialogBox") as GameObject);
			Vector3 localPosition = dialogBox.transform.localPosition; localPosition.z=-20;
			dialogBox.transform.localPosition = localPosition;
			dialogBox.GetComponent<StoreGiftPageContentsDialogBox>().init(manager.PopPage);
		}
		dialogBox.SetActive(true);
	}
}
