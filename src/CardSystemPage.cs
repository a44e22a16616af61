/*
 * Builds and runs a card-system menu page for UIPageManager. On Show it finds the TopFrame and
 * creates a panel whose contents child holds a top title, a paged scroll list of buttons and
 * left/right arrows, then selects the stored page. Awake fills the list with five entries, each
 * pairing a label ID, a target page name, an optional activity and a course key. Clicking a list
 * button slides its six buttons off-screen and the title up, then after a 0.35-second Invoke
 * destroys the contents and pushes the target page. SetupUIWidgets does nothing while contents
 * exists, so FakeHiding and CleanPart clear it to allow a rebuild, and Hide also destroys the
 * panel.
 */
using Game;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CardSystemPage : UIPageManager.UIPage
{
	/// <summary>
	/// SetupAnimations registers clip 0 as "enter" and clip 1 as "leave", so it needs at least two
	/// clips when it runs.
	/// </summary>
	public AnimationClip[] contentsAni;

	private TopFrame topframe;

	/// <summary>
	/// Target page name copied from the clicked button, read once the leave delay has passed.
	/// </summary>
	private string pushPage;

	private GameObject panel;

	/// <summary>
	/// Child of panel that holds every widget; while it is non-null the widgets count as built.
	/// </summary>
	private GameObject contents;

	private WidgetsCollector widgetCollector;

	private UIGeneralTopTitle topTitle;

	/// <summary>
	/// Set to the item array in LayoutItems; DelayTweenPos indexes 0 to 5, so it must hold six
	/// entries.
	/// </summary>
	private GameObject[] Btn;

	private GameObject leftArrow;

	private GameObject rightArrow;

	private UIPageManager manager;

	private List<ItemData> itemData;

	private TouchScrollPanel itemPanel;

	/// <summary>
	/// Current scroll page index; CleanUp does not reset it, so Show returns to the last viewed
	/// page.
	/// </summary>
	private int page;


    /// <summary>
    /// One list entry: page is pushed when the button is clicked, and courseNumber is the course
    /// key used for the button and the RankSurpass badge check.
    /// </summary>
    public class ItemData
    {
        public int labelID;

        public Activity activity;

        public string textureName;

        public string page = string.Empty;

        public string courseNumber = string.Empty;

        public ItemData(int id, string pageName, Activity activity, string courseNumber, string Name)
        {
            this.labelID = id;
            this.page = pageName;
            this.activity = activity;
            this.courseNumber = courseNumber;
            this.textureName = Name;
        }
    }
    public override string Name
    {
        get
        {
            return "CardSystemPage";
        }
    }
	/// <summary>
	/// Order matters: SetupUIWidgets must create itemPanel before EnterPage reads it, and topframe
	/// is found by its clone name.
	/// </summary>
	public override void Show(UIPageManager.UIPage p)
	{
		this.topframe = GameObject.Find("TopFrame(Clone)").GetComponent<TopFrame>();
		this.SetupUIWidgets(p.PagePanel.gameObject);
		this.EnterPage(this.page);
        this.topframe.infomodelcamera.enabled = true;
        this.topframe.modelCamera.enabled = false;
	}

	/// <summary>
	/// DestroyImmediate removes the panel at once, and CleanUp clears every reference so the next
	/// Show creates a new panel.
	/// </summary>
	public override void Hide()
	{
		UnityEngine.Object.DestroyImmediate(this.panel);
		CleanUp();
	}

	public override UIPanel PagePanel
	{
		get
		{
			return this.panel.GetComponent<UIPanel>();
		}
	}

	public override void Initialize(UIPageManager manager)
	{
		this.manager = manager;
	}

	/// <summary>
	/// Reports the course step, stores the target page, starts a slide-out tween for each of the
	/// six buttons, and has PlayAnimation call OnLeaveCompleted by name 0.35 s later.
	/// </summary>
	public void OnBtnClicked(GameObject src)
	{
		CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
		this.pushPage = src.GetComponent<ListButtonProperty>().pushPage;
		for (int i = 0; i < 6; i++)
		{
			base.StartCoroutine(this.DelayTweenPos(i));
		}
		this.PlayAnimation("leave", "OnLeaveCompleted");
	}

	public void OnLeaveCompleted()
	{
		this.FakeHiding();
		this.manager.PushPage(this.pushPage);
	}

	/// <summary>
	/// ConfigBack rebuilds with SetupUIWidgets(null); this works because FakeHiding keeps panel, so
	/// the null parent is never used.
	/// </summary>
	public void OnLeaveCompleted2()
	{
		this.FakeHiding();
		ConfigurationDialog.ShowV2(this.panel, new ConfigurationDialog.Callback(this.ConfigBack));
	}

	public void LeaveTo(string page)
	{
		this.FakeHiding();
		this.manager.PushPage(page);
	}

	private void ConfigBack()
	{
		this.SetupUIWidgets(null);
	}

	/// <summary>
	/// These accessors read widgetCollector.collects by fixed index 0 to 4, so the collector's
	/// order must match.
	/// </summary>
	private GameObject FeedCard
	{
		get
		{
			return this.widgetCollector.collects[0] as GameObject;
		}
	}

	private GameObject CardRankup
	{
		get
		{
			return this.widgetCollector.collects[1] as GameObject;
		}
	}

	private GameObject CardBag
	{
		get
		{
			return this.widgetCollector.collects[2] as GameObject;
		}
	}

	private GameObject SaleCard
	{
		get
		{
			return this.widgetCollector.collects[3] as GameObject;
		}
	}

	private GameObject CardGroup
	{
		get
		{
			return this.widgetCollector.collects[4] as GameObject;
		}
	}

	/// <summary>
	/// The three activity-linked entries take the first activity of the listed types from
	/// ActivityData, and the other two have none; this array order becomes the scroll panel's data
	/// order.
	/// </summary>
	private void Awake()
	{
		ActivityType[] acts = new ActivityType[3]
		{
			ActivityType.CardExp,
			ActivityType.CardSkill,
			ActivityType.CardFeedFee
		};
		ActivityType[] actsRankup = new ActivityType[1]{ ActivityType.CardRankupFee };
		ActivityType[] actsSale = new ActivityType[1]{ ActivityType.CardSalePrice };
		ItemData[] pageAssets = new ItemData[5]
		{
			new ItemData(5000144, "UICardBag", null, "CardBag", "kf_k02_p12"),
			new ItemData(5000142, "UIFeedCardPage", GameApp.Instance.ActivityData.GetFirstTypeOfActivity(acts.ToList()), "FeedCard", "kf_k02_p10"),
			new ItemData(5000145, "UICardSale", GameApp.Instance.ActivityData.GetFirstTypeOfActivity(actsSale.ToList()), "SaleCard", "kf_k02_p13"),
			new ItemData(5000141, "CardGroupPage", null, "CardGroup", "kf_k02_p09"),
			new ItemData(5000143, "UICardRankUp", GameApp.Instance.ActivityData.GetFirstTypeOfActivity(actsRankup.ToList()), "CardRankUp", "kf_k02_p11")
		};
		this.itemData = pageAssets.ToList();
	}

	/// <summary>
	/// panel is created only when missing, so parent matters only on the first build; if a day has
	/// passed outside training, DayPassPage is pushed before the widgets are built.
	/// </summary>
	private void SetupUIWidgets(GameObject parent)
	{
		if (this.contents != null)
		{
			return;
		}
		if (this.panel == null)
		{
			this.panel = NGUITools.AddChild(parent);
			this.panel.name = "CardSystemPanel";
			this.panel.AddComponent<UIPanel>();
		}
		if (DayPassPage.DayPast && !CourseManager.IsTraining)
		{
			this.manager.PushPage("DayPassPage");
		}
		this.contents = NGUITools.AddChild(this.panel);
		this.contents.name = "CardSystemContents";
		this.contents.transform.localPosition = default(Vector3);
		this.SetupAniTop();
		this.SetupItems();
		this.SetupArrow();
	}

	private void PlayAnimation(string clipName, string callback)
	{
		// Moves the title up 80 units over 0.2 s; the callback is invoked 0.35 s later so the
		// slide has finished first.
		TweenPosition.Begin(this.topTitle.gameObject, 0.2f, new Vector3(this.topTitle.gameObject.transform.localPosition.x, this.topTitle.gameObject.transform.localPosition.y + 80f, this.topTitle.gameObject.transform.localPosition.z));
		if (callback != null)
		{
			base.Invoke(callback, 0.35f);
		}
	}

	private void SetupAniTop()
	{
		this.topTitle = UIGeneralTopTitle.ShowTopTitle(this.contents, CommonData.Instance.TranslatedString(5000004), null, null, CommonData.Instance.TranslatedString(5000011), new UIGeneralTopTitle.BtnCallBack(this.OnBtnBackPage), "kf_title_p19", true);
		this.topTitle.gameObject.name = "Ani_Top";
	}

	private void OnBtnBackPage(bool isLeft)
	{
		// Only the left title button is handled: the page is popped, then MainPage is pushed.
		if (isLeft)
		{
			this.FakeHiding();
			this.manager.PopPage();
			this.manager.PushPage("MainPage");
		}
	}

	private IEnumerator DelayTweenPos(int i)
	{
        
        // i / 3 is 0 for items 0 to 2, which leave to x = -680, and 1 for items 3 to 5, which
        // leave to x = 680.
        if (i / 3 == 0)
		{
			TweenPosition.Begin(this.Btn[i], 0.1f, new Vector3(-680f, this.Btn[i].transform.localPosition.y, 0f));
        }
		else
		{
			TweenPosition.Begin(this.Btn[i], 0.1f, new Vector3(680f, this.Btn[i].transform.localPosition.y, 0f));
        }
        yield return new WaitForSeconds(0.6f);
    }

	private void SetupAnimations()
	{
		// The Animation component and its two clips are added only once per contents object.
		if (this.contents.animation == null)
		{
			this.contents.AddComponent<Animation>();
			this.contents.animation.AddClip(this.contentsAni[0], "enter");
			this.contents.animation.AddClip(this.contentsAni[1], "leave");
		}
	}

	private void SetupItems()
	{
		// Six buttons per page with pages 1024 units apart; the callbacks hand layout, item
		// filling, clicks and page changes back to this class.
		TouchScrollPanel.Properties p = new TouchScrollPanel.Properties();
		p.itemPrefab = (Resources.Load("UILocal/Prefabs/ListButton") as GameObject);
		p.pageDistance = 1024f;
		p.Data = this.itemData.ToArray();
		p.layoutCallback = LayoutItems;
		p.makeItemCallback = MakeItem;
		p.itemsPerPage = 6;
		p.btnClickedCallback = OnBtnClicked;
		p.scrollPageChanged = OnPageChanged;
		p.pageIdxPosition = new Vector3(0f, -290f, -1f);
		this.itemPanel = TouchScrollPanel.CreatePanel(this.contents, (Resources.Load("UILocal/Prefabs/SimpleScrollPanel") as GameObject), p);
	}

	private void SetupArrow()
	{
		GameObject arrow = NGUITools.AddChild(this.contents, Resources.Load("UILocal/Prefabs/Ani_Arrow") as GameObject);
		arrow.name = "Ani_Arrow";
		this.leftArrow = arrow.transform.FindChild("LButton").gameObject;
		MainUIGeneral.AddCourseButton(this.leftArrow, "systempageswitch", "prev");
		// Arrow clicks are sent as messages to this page's GameObject.
		MainUIGeneral.AddUIButtonMessage(this.leftArrow, base.gameObject, "EnterPreviousPage", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddUIButtonSoundPlayer(this.leftArrow, MainUIGeneral.SoundAgree);
		MainUIGeneral.AddDoubleClickPreventer(this.leftArrow);
		this.rightArrow = arrow.transform.FindChild("RButton").gameObject;
		MainUIGeneral.AddCourseButton(this.rightArrow, "systempageswitch", "next");
		MainUIGeneral.AddUIButtonMessage(this.rightArrow, base.gameObject, "EnterNextPage", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddUIButtonSoundPlayer(this.rightArrow, MainUIGeneral.SoundAgree);
		MainUIGeneral.AddDoubleClickPreventer(this.rightArrow);
		arrow.transform.localPosition = new Vector3(0f, -50f, -1f);
	}

	private void SetupPrepaidGiftButton(GameObject parent)
	{
		PrepaidGiftButton ppgBtn = PrepaidGiftButton.Show(parent, new Vector3(-431f, 155f, 0f), string.Empty);
		MainUIGeneral.AddUIButtonMessage(ppgBtn.gameObject, base.gameObject, "OnPrepaidGiftClick", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddCourseButton(ppgBtn.gameObject, "cardSystem", "prePaidGiftBtn");
		MainUIGeneral.AddUIButtonSoundPlayer(ppgBtn.gameObject, MainUIGeneral.SoundAgree);
		MainUIGeneral.AddDoubleClickPreventer(ppgBtn.gameObject);
	}

	private void OnPrepaidGiftClick(GameObject src)
	{
		CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
        this.PlayAnimation("leave", "OnLeaveCompleted_PrepaidGift");
	}

	public void OnLeaveCompleted_PrepaidGift()
	{
		this.FakeHiding();
		this.manager.PushPage("StoreGiftPage");
	}

	/// <summary>
	/// Every item and all its descendants, inactive ones included, are activated before positions
	/// are set, and the loop assumes at least six items.
	/// </summary>
	private void LayoutItems(GameObject[] aniItems)
	{
        foreach (GameObject item in aniItems)
		{
			item.SetActive(true);
			Transform[] items = item.GetComponentsInChildren<Transform>(true);
			foreach (Transform tt in items)
			{
				tt.gameObject.SetActive(true);
			}
		}
		for (int i = 0; i < 6; i++)
		{
            Vector3 position;
            position = new Vector3();
            // FirstPage items start off-screen at x = ±680 and get a slide-in tween, while
            // NextPage items are placed directly at x = ±200. For example, i = 4 gives the right
            // column at y = 50 - 120 * 1 = -70, with a 0.1 s delay.
            if (aniItems[i].transform.parent.name == "FirstPage")
            {
                if (i / 3 == 0)
                {
                    position.x = -680f;
                    position.y = 50f + -120 * i;
                }
                else
                {
                    position.x = 680f;
                    position.y = 50f + -120 * (i % 3);
                }
            }
            else if (aniItems[i].transform.parent.name == "NextPage")
            {
                if (i / 3 == 0)
                {
                    position.x = -200f;
                    position.y = 50f + -120 * i;
                }
                else
                {
                    position.x = 200f;
                    position.y = 50f + -120 * (i % 3);
                }
            }

            aniItems[i].transform.localPosition = position;
            if (aniItems[i].transform.parent.name == "FirstPage")
            {
                TweenPosition tween = aniItems[i].AddComponent<TweenPosition>();

                if (i / 3 == 0)
                {
            tween.duration = 0.2f;
            tween.delay = 0.1f * i;
			// The curve reaches 1 at 80 % of the time and ends at 0.99, so the slide ends just
			// short of the target x of ±205.25.
			tween.animationCurve = new AnimationCurve(new Keyframe(0f, 0f, -1f, 1f), new Keyframe(0.8f, 1f), new Keyframe(1f, 0.99f, -1f, 1f));
			tween.from = new Vector3(-680f, aniItems[i].transform.localPosition.y, 0f);
			tween.to = new Vector3(-205.25f, aniItems[i].transform.localPosition.y, 0f);
                }
                else
                {
            tween.duration = 0.2f;
            tween.delay = 0.1f * (i % 3);
			tween.animationCurve = new AnimationCurve(new Keyframe(0f, 0f, -1f, 1f), new Keyframe(0.8f, 1f), new Keyframe(1f, 0.99f, -1f, 1f));
			tween.from = new Vector3(680f, aniItems[i].transform.localPosition.y, 0f);
			tween.to = new Vector3(205.25f, aniItems[i].transform.localPosition.y, 0f);

                }
                // Btn points at the whole array, and it is set only when at least one item sits on
                // FirstPage.
                Btn = aniItems;
            }
		}
	}

	private void MakeItem(GameObject aniItem, object data, string callbackAdapter)
	{
		ListButtonProperty buttonProp = aniItem.GetComponent<ListButtonProperty>();
        ItemData itemData = (ItemData)data;
		if (itemData.courseNumber == "RankSurpass")
		{
			UIBottomStater.Show(buttonProp.gameObject, new Vector3(160f, 38f, 0f), new StaterManager.Type[1]
			{
				StaterManager.Type.Surpass
			});
		}
		buttonProp.DisplayInfo(MainUIGeneral.FormatString(itemData.labelID), itemData.activity);
		buttonProp.pushPage = itemData.page;
		buttonProp.Sprite = (data as ItemData);
        // Handlers are added only when the item has no UIButtonMessage yet, so a reused item does
        // not collect duplicate click, sound or course handlers.
        if (aniItem.GetComponent<UIButtonMessage>() == null)
        {
            // The click goes to the scroll panel's GameObject under the method name
            // callbackAdapter given by the panel.
            MainUIGeneral.AddUIButtonMessage(aniItem, this.itemPanel.gameObject, callbackAdapter, UIButtonMessage.Trigger.OnClick);
            MainUIGeneral.AddUIButtonSoundPlayer(aniItem, MainUIGeneral.SoundAgree);
            MainUIGeneral.AddDoubleClickPreventer(aniItem);
            MainUIGeneral.AddCourseButton(aniItem, "cardSystem", itemData.courseNumber);

        }
	}

	private void OnPageChanged(TouchScrollPanel src)
	{
		this.page = this.itemPanel.Page;
		this.UpdateArrows();
	}

	private void UpdateArrows()
	{
		// totalPage is the last page index. With 5 items and 6 per page it is 0 + 0 = 0, so the
		// right arrow hides on page 0; with 12 items it is 2 - 1 = 1.
		int totalPage = this.itemData.Count / this.itemPanel.ItemsPerPage + ((this.itemData.Count % this.itemPanel.ItemsPerPage == 0) ? (-1) : 0);
		if (this.page == 0)
		{
			this.leftArrow.SetActive(false);
		}
		else
		{
			this.leftArrow.SetActive(true);
		}
		if (this.page >= totalPage)
		{
			this.rightArrow.SetActive(false);
		}
		else
		{
			this.rightArrow.SetActive(true);
		}
	}

	private void EnterPage(int to)
	{
		// page is overwritten only when it is below the panel's current page, and the panel is
		// then always moved to to.
		if (this.page < this.itemPanel.Page)
		{
			this.page = to;
		}
		this.itemPanel.Page = to;
	}

	/// <summary>
	/// Destroy is deferred to the end of the frame, but the reference is cleared at once so
	/// SetupUIWidgets can rebuild into the same panel.
	/// </summary>
	private void FakeHiding()
	{
		UnityEngine.Object.Destroy(this.contents);
		CleanPart();
	}

	private void CleanPart()
	{
        
        this.contents = null;
        this.widgetCollector = null;
    }

	private void CleanUp()
	{
		this.CleanPart();
		this.panel = null;
	}

	private void Start()
	{
		
	}


	private void OnDestroy()
	{
		MRelease.ClearAllObjectPoint(this);
	}
}
