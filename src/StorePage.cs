/*
 * Builds the store menu inside a UIPageManager. Show creates a panel, then a contents child under
 * it holding a top title, a TouchScrollPanel of StorePageItem entries and page arrows. A click
 * routes by the entry's userData: a page name, or a dictionary's "pageName", is pushed after a
 * 0.25 second leave delay, and anything else runs as an Action. Leaving destroys only contents and
 * keeps panel for the next Show, while Hide destroys panel and clears the references. The scroll
 * page is kept in a field so the arrows and a later Show can restore it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Game;


public class StorePage : UIPageManager.UIPage
{
    [System.Serializable]
    public class NameToAnimationClip
    {
        public AnimationClip clip;
        public string        name = string.Empty;
    }

    /// <summary>
    /// One store entry. labelID is a text id for the label and textureName is the background
    /// sprite. OnBtnClicked reads userData as a page name, a dictionary with "pageName", or an
    /// Action, and StorePageItem also reads a dictionary's "eventData".
    /// </summary>
    public class  ItemData
    {
		public ItemData(int id, string page, string Name)
		{
			labelID = id;
			userData = page;
			textureName = Name;
		}
		
		public ItemData(int id, System.Action fn, string Name)
		{
			labelID = id;
			userData = fn;
			textureName = Name;
		}

        public ItemData(int id, object obj, string Name)
        {
            labelID = id;
            userData = obj;
            textureName = Name;
        }

        public int    labelID  ;
        public object userData ;
        public string textureName;
    }

    public override string Name
    {
        get { return "StorePage"; }
    }

    public override void Initialize(UIPageManager manager)
    {
        this.manager = manager;
    }

    /// <summary>
    /// SetupUIWidgets must run first because EnterPage reads itemPanel; passing page puts the panel
    /// back on the last scroll position.
    /// </summary>
    public override void Show(UIPageManager.UIPage p)
    {
        SetupUIWidgets(p.PagePanel.gameObject);
        EnterPage(page);
       
    }

    /// <summary>
    /// Destroying panel also removes contents and the arrows under it, so CleanUp only has to drop
    /// references to objects that are already gone.
    /// </summary>
    public override void Hide()
    {
        GameObject.DestroyImmediate(panel);
        CleanUp();
    }

    public override UIPanel PagePanel
    {
        get { return panel.GetComponent<UIPanel>(); }
    }

    /// <summary>
    /// DelayTweenPos indexes Btn, so LayoutItems must already have stored at least six items there.
    /// The StorePageItem sits on the clicked button's parent, not on the button.
    /// </summary>
    public void OnBtnClicked(GameObject src)
    {
        for(int i = 0 ; i < 6 ; i++)
        {
            StartCoroutine(DelayTweenPos(i));
        }

        var data = src.transform.parent.GetComponent<StorePageItem>().Data;
        if(data.userData is string)
        {
            pageToShow = data.userData as string;
            PlayAnimation("leave", "OnLeaveCompleted");
        }
        else if(data.userData is Dictionary<string, object>)
        {
            var dict = data.userData as Dictionary<string, object>;
            pageToShow = dict["pageName"] as string;
            PlayAnimation("leave", "OnLeaveCompleted");
        }
        else
        {
            // Anything else is taken as an Action and run at once, with no leave delay, and the
            // page stays up.
            Action fn = data.userData as Action;
            fn();
        }
    }

    /// <summary>
    /// Only contents is destroyed, so panel survives and Show rebuilds contents when this page
    /// comes back.
    /// </summary>
    public void OnLeaveCompleted()
    {
        FakeHiding();
        manager.PushPage(pageToShow);
    }

    /// <summary>
    /// Every entry here routes by page name. Awake builds the list, and Update rebuilds it to
    /// refresh the scroll panel.
    /// </summary>
    void SetItemData()
    {
        ItemData[] itemData = new ItemData[]
        {
            new ItemData(5000603, "StoreStaminaRecoverPage", "kf_k04_p05"),                                                //体力ミント補充
            new ItemData(5000604, "StoreBoxExtendPage"     , "kf_k04_p04"),                                                //箱入數拡張  
            new ItemData(5000605, "StoreFriendExtendPage"  , "kf_k04_p03"),                                                //友情拡張值
            new ItemData(5000608, "StoreMoneySelectPage"   , "kf_k04_p02"),
        };

        this.itemData = new List<ItemData>(itemData);
    }
	
    void SetupUIWidgets(GameObject parent)
    {
        // A non-null contents means the page is already built; FakeHiding and CleanUp null it so
        // the next Show rebuilds.
        if (contents != null)
        {
            return;
        }

        if(panel == null)
        {
            panel = NGUITools.AddChild(parent);
            panel.name = "StorePagePanel";
            panel.AddComponent<UIPanel>();
        }

        // Pushes DayPassPage over the store when a day has passed, unless CourseManager.IsTraining
        // is set; the store is still built below it.
        if (DayPassPage.DayPast && CourseManager.IsTraining == false)
            manager.PushPage("DayPassPage");
            
        contents = NGUITools.AddChild(panel);
        contents.name = "StorePagePanelContents";
        contents.transform.localPosition = Vector3.zero;

        SetupAniTop();
        SetupItems();
        SetupArrow();
    }

    /// <summary>
    /// Works only through Invoke: the named method on this component runs 0.25 seconds later, and
    /// that is how the leave callbacks are reached. An empty callback schedules nothing.
    /// </summary>
    void PlayAnimation(string clipName, string callback)
    {
        if(contents.animation != null)
        {

        }

        if(!string.IsNullOrEmpty(callback))
        {
            Invoke(callback, 0.25f);
        }
    }

    void SetupAniTop()
    {
        topTitle = UIGeneralTopTitle.ShowTopTitle(contents, 
                                                 CommonData.Instance.TranslatedString(5000601),
                                                  null,
                                                  null,
                                                  backBtnStr,
                                                  OnBtnBackPage,
                                                  "kf_title_p34",
                                                  true);
        topTitle.name = "Ani_Top";
        
    }

    /// <summary>
    /// Only the left button leaves. It drops contents and pops back to the previous page.
    /// </summary>
    void OnBtnBackPage(bool isLeft)
    {
        if(isLeft)
        {
            FakeHiding();
            manager.PopPage();
        }
    }

    /// <summary>
    /// Lifts the title 80 units and sends button i off screen, with i/3 picking the side: i = 0..2
    /// go to x = -680 and i = 3..5 go to x = 680 (i = 4 gives 4/3 = 1, so right). StartCoroutine
    /// runs to the first yield at once, so all six calls read the same title position.
    /// </summary>
    IEnumerator DelayTweenPos(int i)
    {
        TweenPosition.Begin(topTitle.gameObject, 0.2f, new Vector3(topTitle.gameObject.transform.localPosition.x, topTitle.gameObject.transform.localPosition.y + 80, topTitle.gameObject.transform.localPosition.z));
        if(i/3 == 0)
        {
            TweenPosition.Begin(Btn[i], 0.1f, new Vector3(-680, Btn[i].transform.localPosition.y, 0));
        }
        else
        {
            TweenPosition.Begin(Btn[i], 0.1f, new Vector3( 680, Btn[i].transform.localPosition.y, 0));
        }
        yield return new WaitForSeconds(0.6f);
    }

    /// <summary>
    /// Six items per page and pages 1024 units apart. The four entries from SetItemData fit on one
    /// page.
    /// </summary>
    void SetupItems()
    {
        TouchScrollPanel.Properties prop = new TouchScrollPanel.Properties();

        prop.itemPrefab               = Resources.Load("UILocal/Prefabs/StorePageItem"      ) as GameObject;
        prop.pageDistance             = 1024.0f;
        prop.Data                     = itemData.ToArray();
        prop.layoutCallback           = LayoutItems;
        prop.makeItemCallback         = MakeItem;
        prop.itemsPerPage             = 6;
        prop.btnClickedCallback       = OnBtnClicked;
        prop.scrollPageChanged        = OnPageChanged;

        itemPanel = TouchScrollPanel.CreatePanel(contents, 
                                                 Resources.Load("UILocal/Prefabs/SimpleScrollPanel") as GameObject, 
                                                 prop);
    }

    /// <summary>
    /// The Data setter fills the label and activity text and the Sprite setter fills the
    /// background, both from one ItemData. Click wiring is added only while the button lacks a
    /// UIButtonMessage, so a reused item is not wired twice.
    /// </summary>
    void MakeItem(GameObject aniItem, object data, string callbackAdapter)
    {
        StorePageItem pageItem = aniItem.GetComponent<StorePageItem>();
        
        pageItem.Data      = data as ItemData;
        pageItem.Sprite    = data as ItemData;
        if(pageItem.Button.GetComponent<UIButtonMessage>() == null)
        {
            MainUIGeneral.AddUIButtonMessage(pageItem.Button.gameObject , itemPanel.gameObject     , callbackAdapter           , UIButtonMessage.Trigger.OnClick);
            MainUIGeneral.AddUIButtonSoundPlayer(pageItem.Button.gameObject, MainUIGeneral.SoundAgree);
            MainUIGeneral.AddDoubleClickPreventer(pageItem.Button.gameObject);
        }
    }

    void SetupPrepaidGiftButton(GameObject parent)
    {
        PrepaidGiftButton btn = PrepaidGiftButton.Show(parent, new Vector3(-431f, 155f, 0f), string.Empty);
        MainUIGeneral.AddUIButtonMessage(btn.gameObject , gameObject     , "OnPrepaidGiftClick"           , UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddCourseButton(btn.gameObject, "storePage", "prePaidGiftBtn");
        MainUIGeneral.AddUIButtonSoundPlayer(btn.gameObject, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(btn.gameObject);
    }

    /// <summary>
    /// Advances the running course with the button's CourseButton, then leaves for StoreGiftPage
    /// after the same 0.25 second delay.
    /// </summary>
    void OnPrepaidGiftClick(GameObject src)
    {
        CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
		PlayAnimation("leave" , "OnLeaveCompleted_PrepaidGift");
    }
	
	public void OnLeaveCompleted_PrepaidGift()
	{
		FakeHiding();
		manager.PushPage( "StoreGiftPage" );
	}
	
	/// <summary>
	/// Activates all items, including their inactive descendants, then places indices 0 to 5, so
	/// aniItems needs at least six entries. FirstPage items start off screen at x = ±680 and slide
	/// in, NextPage items sit at x = ±200, and items under any other parent stay at the origin.
	/// </summary>
	void LayoutItems(GameObject[] aniItems)
    {
        foreach(var gameObject in aniItems)
        {
            gameObject.SetActive(true);
            foreach (Transform transform in gameObject.GetComponentsInChildren<Transform>(true))
            {
                transform.gameObject.SetActive(true);
            }
        }
        for(int i = 0 ; i < 6 ; i++)
        {
            Vector3 posAniItem;
            posAniItem = new Vector3();
            if(aniItems[i].transform.parent.name == "FirstPage")
            {
                // Indices 0 to 2 form the left column and 3 to 5 the right, with rows 120 apart
                // starting at y = 50. The left column uses i (i = 2 gives -190) and the right uses
                // i%3 (i = 4 gives -70).
                if(i/3==0)
                {
                    posAniItem.x = -680;
                    posAniItem.y = 50 + -120 * (i);
                
                }
                else
                {
                    posAniItem.x = 680;
                    posAniItem.y = 50 + -120 * (i%3);
                }
            }
            else if(aniItems[i].transform.parent.name == "NextPage")
            {
                if(i/3==0)
                {
                    posAniItem.x = -200;
                    posAniItem.y = 50 + -120 * (i);
                
                }
                else
                {
                    posAniItem.x = 200;
                    posAniItem.y = 50 + -120 * (i%3);
                }
            }
            aniItems[i].transform.localPosition = posAniItem;
            // FirstPage items slide 474.75 units inward over 0.2 seconds, each row starting 0.1
            // seconds after the one above. The curve reaches 1 at 80% of the time and ends at
            // 0.99, so the left column settles near -680 + 470 = -210.
            if(aniItems[i].transform.parent.name == "FirstPage")
            {
                TweenPosition tween = aniItems[i].AddComponent<TweenPosition>();
                if(i/3==0)
                {
                    tween.duration = 0.2f;
                    tween.delay = 0.1f * i;
                    tween.animationCurve = new AnimationCurve(new Keyframe[]
                    {
                        new Keyframe(0.0f,0.0f,-1.0f,1.0f),
                        new Keyframe(0.8f,1.0f),
                        new Keyframe(1.0f,0.99f,-1.0f,1.0f),
                    });
                    tween.from = new Vector3(-680, aniItems[i].transform.localPosition.y, 0);
                    tween.to = new Vector3(-680 + 474.75f, aniItems[i].transform.localPosition.y, 0);
                }
                else
                {
                    tween.duration = 0.2f;
                    tween.delay = 0.1f * (i%3);
                    tween.animationCurve = new AnimationCurve(new Keyframe[]
                    {
                        new Keyframe(0.0f,0.0f,-1.0f,1.0f),
                        new Keyframe(0.8f,1.0f),
                        new Keyframe(1.0f,0.99f,-1.0f,1.0f),
                    });
                    tween.from = new Vector3(680, aniItems[i].transform.localPosition.y, 0);
                    tween.to = new Vector3(680 - 474.75f, aniItems[i].transform.localPosition.y, 0);
                }
                
                Btn = aniItems;
            }
        }
        
    }

    /// <summary>
    /// Adds clips only when there are some and contents has no Animation yet, so repeat calls add
    /// nothing.
    /// </summary>
    void SetupAnimations()
    {
        if(storePageContentsAni != null && storePageContentsAni.Count > 0 &&
           contents.animation == null)
        {
            contents.AddComponent<Animation>();

            foreach(var kvp in storePageContentsAni)
            {
                contents.animation.AddClip(kvp.Value, kvp.Key);
            }
        }
    }

    void SetupArrow()
    {
        GameObject arrowContainer = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/Ani_Arrow") as GameObject);
        arrowContainer.name = "Ani_Arrow";

        leftArrow = arrowContainer.transform.FindChild("LButton").gameObject;
        MainUIGeneral.AddCourseButton(leftArrow, "storepageswitch", "prev");
        MainUIGeneral.AddUIButtonMessage(leftArrow , gameObject     , "EnterPreviousPage"           , UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(leftArrow, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(leftArrow);


        rightArrow = arrowContainer.transform.FindChild("RButton").gameObject;
        MainUIGeneral.AddUIButtonSoundPlayer(rightArrow, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddCourseButton(rightArrow, "storepageswitch", "next");
        MainUIGeneral.AddUIButtonMessage(rightArrow, gameObject, "EnterNextPage", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddDoubleClickPreventer(rightArrow);

        arrowContainer.transform.localPosition = new Vector3(0, -50, -1);
    }


    void FakeHiding()
    {
        GameObject.DestroyImmediate(contents);
        CleanPart();
    }

    void CleanPart()
    {
        contents = null;
    }

    void CleanUp()
    {
        CleanPart();

        panel        = null;
        pageToShow   = null;
        leftArrow    = null;
        rightArrow   = null;
        itemPanel    = null;
    }
	
	/// <summary>
	/// ToDictionary throws if two clips share a name. The list is dropped afterwards, so this
	/// conversion can't run a second time, and the entry data is ready before any Show.
	/// </summary>
	void Awake()
	{
		storePageContentsAni = nameToAniClipList.ToDictionary((x) => x.name, (x) => x.clip);

        nameToAniClipList             = null;

        SetItemData();
	}

    string                                  backBtnStr           = CommonData.Instance.TranslatedString(5000011);

    [SerializeField]
    List<NameToAnimationClip>               nameToAniClipList    = new List<NameToAnimationClip>();
    string                                  pageToShow           = string.Empty;

	void Start()
    {
        // Find returns null when no object has exactly this name, and GetComponent would then
        // throw.
        topframe = GameObject.Find("TopFrame(Clone)").GetComponent<TopFrame>();                                   
    }

    /// <summary>
    /// Once gameTimer has elapsed, a built page rebuilds its entries and re-enters its page. When
    /// contents is gone, the timer is cleared and StoreActivity state is set; that is the only
    /// branch that clears the timer.
    /// </summary>
    void Update()
    {
        if (gameTimer != null && gameTimer.Elapsed)
        {
            if (contents != null)
            {
                SetItemData();
                itemPanel.Data = itemData.ToArray();
                EnterPage(page);
            }
            else
            {
                gameTimer = null;
                StaterManager.Instance.SetTypeStaterValue(new StaterManager.Type[] { StaterManager.Type.StoreActivity });
            }
        }
    }

    void OnDestroy()
    {
		storePageContentsAni = null;
        pageToShow           = null;
        manager              = null;
        panel                = null; 
        contents             = null;
        leftArrow            = null;
        rightArrow           = null;
        itemPanel            = null;
        itemData             = null;
    }

    /// <summary>
    /// pageCount is the index of the last page: Length/ItemsPerPage, minus one when the division is
    /// exact. With 6 per page, 4 items give 0, 12 give 1, 13 give 2 and 0 give -1. The left arrow
    /// hides on page 0 and the right one from the last index on, so with 4 items both hide.
    /// </summary>
    void UpdateArrows()
    {
        int pageCount = (itemPanel.Data.Length/itemPanel.ItemsPerPage) + 
                        (itemPanel.Data.Length%itemPanel.ItemsPerPage == 0 ? -1 : 0);
        if(page == 0)
        {
            leftArrow.SetActive(false);
        }
        else
        {
            leftArrow.SetActive(true);
        }

        if(page >= pageCount)
        {
            rightArrow.SetActive(false);
        }
        else
        {
            rightArrow.SetActive(true);
        }
    }

    public void EnterPreviousPage()
    {
        itemPanel.PrevPage();
        UpdateArrows();
    }

    public void EnterNextPage()
    {
        itemPanel.NextPage();
        UpdateArrows();
    }

    /// <summary>
    /// The field takes to only while it is behind the panel's page, but the panel jumps to to in
    /// every case. Show passes the field itself, so there the call just restores the panel.
    /// </summary>
    void EnterPage(int to)
    {
        if (page < itemPanel.Page)
            page = to;
        itemPanel.Page = to;
    }

    /// <summary>
    /// UpdateArrows reads only the field, so the field is synced from the panel first.
    /// </summary>
    void OnPageChanged(TouchScrollPanel src)
    {
        page = itemPanel.Page;
        UpdateArrows();
    }

    void ShowTapjoyOfferWall()
    {
    }

	/// <summary>
	/// The handler is set before the request is sent so the reply is caught, and = replaces any
	/// earlier handler. A reply of another type is ignored; otherwise its ResultURl is opened
	/// through Application.OpenURL.
	/// </summary>
	void Event_ACupOfCoffee()
	 {
		 Game.GameApp.Instance.MsgHandler.Listener.OnReceive_ACupOfCoffee = (msg) => 
	{
		Game.Receive_ACupOfCoffee receive = msg as Game.Receive_ACupOfCoffee;
		
		if(receive != null)
		{
			Application.OpenURL(receive.ResultURl);
				}
	};
	
	Game.GameApp.Instance.MsgHandler.Receive_ACupOfCoffee();
			
	}


    /// <summary>
    /// panel is the long-lived root. contents is its child, rebuilt on each visit, and holds the
    /// title, the scroll panel and the arrows.
    /// </summary>
    UIPageManager                   manager;
    GameObject                      panel;
    GameObject                      contents;
    GameObject                      leftArrow;
    GameObject                      rightArrow;

    TopFrame                        topframe;
    UIGeneralTopTitle               topTitle;
    TouchScrollPanel                itemPanel;
    Dictionary<string, AnimationClip>  storePageContentsAni;
    GameObject[]                    Btn;
    List<ItemData>                  itemData;

    StoreEvent                      currentEvent;
    GameTimer                       gameTimer;
    int                             page   = 0;
}
