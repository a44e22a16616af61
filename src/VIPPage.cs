/*
 * Builds the VIP hub page: a title bar and a prefab of four menu buttons under a content node,
 * plus a logo texture downloaded from url. Show calls SetupUIWidgets, which creates the root panel
 * once and a fresh contents node each visit. SetupMain then wires the buttons, starts their
 * slide-in tweens and starts the download. A button click slides everything out with LeavePos,
 * then after 0.4 s a Goto method runs FakeHiding to destroy contents and switches page through
 * manager. Hide destroys the root and clears all references, after which the widget getters return
 * null.
 */
using UnityEngine;
using System.Collections;

/** @brief VIP頁面. */
public class VIPPage : UIPageManager.UIPage
{
	/// <summary>
	/// Last downloaded banner texture. DownLoad destroys the previous one before replacing it, and
	/// OnDestroy destroys whichever remains.
	/// </summary>
	private Texture2D mTex;
	/// <summary>
	/// Root created under the passed page's panel. FakeHiding leaves it in place and only Hide
	/// destroys it, so later visits rebuild contents beneath the same root.
	/// </summary>
	private GameObject panel;
	/// <summary>
	/// Holds everything built for one visit: the title bar and the button prefab. Non-null means
	/// the page is already built, which makes SetupUIWidgets return early.
	/// </summary>
	private GameObject contents;
	private GameObject pagebackground;
	public GameObject vipbackground;
	private GameObject Crystalpanel;
	private UIPageManager manager;
	/// <summary>
	/// Component on the instantiated VipPageContents prefab; its collects list supplies the
	/// buttons, logo and background by index. It is cleared together with contents, so the getters
	/// below return null afterwards.
	/// </summary>
	private WidgetsCollector widgetCollector;
	private string Lg;
	/// <summary>
	/// Address DownLoad fetches the logo texture from; public, so it can be set per object.
	/// </summary>
	public string url = "http://cdn.game.example/news/banner/20131218_3_TW.jpg";

	/** @brief 至UIPage中找尋本頁用. */
	public override string Name
	{
		get { return "VIPPage"; }
	}

	/** @brief 顯示本頁面. */
	public override void Show(UIPageManager.UIPage p)
	{
		// Builds under the panel of the page passed in, not under this page's own panel.
		SetupUIWidgets(p.PagePanel.gameObject);
	}

	/** @brief 離開本頁面. */
	public override void Hide()
	{
		// DestroyImmediate removes the root, and contents with it, at once, before the references
		// are cleared.
		DestroyImmediate(panel);
		CleanUp();
	}

	/** @brief UIPanel元件. */
	public override UIPanel PagePanel
	{
		// Only usable between Show, which creates panel, and Hide, which clears it.
		get { return panel.GetComponent<UIPanel>(); }
	}

	public override void Initialize(UIPageManager manager)
	{
		// Kept for every later PushPage, PopPage and PopPagesTo call, so this must run before any
		// button or back action.
		this.manager = manager;
	}


	/** @brief 按下每個按扭時執行的函數. */
	public void OnBtnClicked(GameObject src)
	{
		// Each branch first slides the widgets out with LeavePos (0.2 s tweens) and navigates 0.4
		// s later, so the slide has finished before FakeHiding destroys them.
		if (src == Crystal)
		{
			LeavePos();
			Invoke("GotoCrystal", 0.4f);

		}
		else if (src == Vendors)
		{
			LeavePos();
			Invoke("GotoVendors", 0.4f);
		}
		else if (src == Peddler)
		{
			LeavePos();
			Invoke("GotoPeddler", 0.4f);
		}
		else if (src == Viparea)
		{
			LeavePos();
			Invoke("GotoVIPArea", 0.4f);
		}
	}
	void LeavePos()
	{
		// Raises the title bar 80 units from wherever it is and sends the background to x = -740.
		// The buttons go back to x = 760, the same start points SetupMain slides them in from,
		// each keeping its own y.
		TweenPosition.Begin(aniTop, 0.2f, new Vector3(aniTop.transform.localPosition.x, aniTop.transform.localPosition.y + 80, aniTop.transform.localPosition.z));
		TweenPosition.Begin(BackGrount, 0.2f, new Vector3(-740, 0, 0));

		TweenPosition.Begin(Crystal, 0.2f, new Vector3(760, 67, 0));
		TweenPosition.Begin(Vendors, 0.2f, new Vector3(760, -36, 0));
		TweenPosition.Begin(Peddler, 0.2f, new Vector3(760, -143, 0));
		TweenPosition.Begin(Viparea, 0.2f, new Vector3(760, -250, 0));
	}
	void GotoCrystal()
	{
		FakeHiding();
		// Each Goto destroys only contents, keeping panel, then pushes the target page by name.
		manager.PushPage("StoreCoinSelectPage");
	}
	void GotoVendors()
	{
		FakeHiding();
		manager.PushPage("StoreVIPPage");
	}
	void GotoPeddler()
	{
		FakeHiding();
		manager.PushPage("PeddlerPage");
	}
	void GotoVIPArea()
	{
		FakeHiding();
		manager.PushPage("VIPAreaPage");
	}

	void NoData()//未開放
	{
		UIMessageBoxInfo info = new UIMessageBoxInfo();
		info.title = CommonData.Instance.TranslatedString(5000031);
		info.infomation = CommonData.Instance.TranslatedString(5000618);
		info.okString = CommonData.Instance.TranslatedString(5000014);

		UIMessageBox.Show(info, widgetCollector.gameObject.GetComponent<UIPanel>(), new System.Action[] { null });
	}
	void OnFinishedCrystal()
	{
		if (pagebackground != null)
			Destroy(pagebackground);
		Destroy(aniTop);
		Crystalpanel = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/PeddlerPagePanel") as GameObject);
		SetupAniTopCrystal();
		pagebackground = Crystalpanel;
	}

	void OnFinishedVendors(UITweener tween)
	{
		if (pagebackground != null)
			Destroy(pagebackground);
		Destroy(aniTop);
		Crystalpanel = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/CrystalPagePanel") as GameObject);
		SetupAniTopVendors();
		pagebackground = Crystalpanel;
	}
	void OnFinishedPeddler(UITweener tween)
	{
		if (pagebackground != null)
			Destroy(pagebackground);
		Destroy(aniTop);
		Crystalpanel = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/PeddlerPagePanel") as GameObject);
		SetupAniTopPeddler();
		pagebackground = Crystalpanel;
	}
	void OnFinishedViparea(UITweener tween)
	{
		if (pagebackground != null)
			Destroy(pagebackground);
		Destroy(aniTop);
		Crystalpanel = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/VIPPagePanel") as GameObject);
		VIPPagePanel ownerFunction = Crystalpanel.GetComponentInChildren<VIPPagePanel>();
		ownerFunction.CheckBuy = GoToBuyCoin;
		SetupAniTopViparea();
		pagebackground = Crystalpanel;
	}
	void GoToBuyCoin()
	{
		FakeHiding();
		// Unlike the Goto methods, this pops back to the coin page instead of pushing a new one.
		manager.PopPagesTo("StoreCoinSelectPage");
	}
	// Update is called once per frame
	void Update()
	{
	}

	/// <summary>
	/// The getters read fixed slots of collects: 0 to 3 are the buttons, 4 is the logo object whose
	/// UITexture is returned, and 5 is the background. The prefab's list must keep this order.
	/// Unity's object-to-bool test makes each getter return null once widgetCollector is cleared or
	/// destroyed.
	/// </summary>
	private GameObject Crystal { get { return widgetCollector ? widgetCollector.collects[0] as GameObject : null; } }
	private GameObject Vendors { get { return widgetCollector ? widgetCollector.collects[1] as GameObject : null; } }
	private GameObject Peddler { get { return widgetCollector ? widgetCollector.collects[2] as GameObject : null; } }
	private GameObject Viparea { get { return widgetCollector ? widgetCollector.collects[3] as GameObject : null; } }
	private UITexture VipLogo { get { return widgetCollector ? ((widgetCollector.collects[4] as GameObject).GetComponent<UITexture>()) : null; } }
	private GameObject BackGrount { get { return widgetCollector ? widgetCollector.collects[5] as GameObject : null; } }

	void SetupUIWidgets(GameObject parent)
	{
		// Repeated Show calls do nothing while a built contents exists.
		if (contents != null)
		{
			return;
		}
		// The root is created only on the first Show and reused after FakeHiding.
		if (panel == null)
		{
			panel = NGUITools.AddChild(parent);
			panel.name = "VIPPagePanel";
			panel.AddComponent<UIPanel>();
		}
		contents = NGUITools.AddChild(panel);
		contents.name = "VIPPagePanelContents";
		contents.AddComponent<UIPanel>();
		contents.transform.localPosition = new Vector3();
		SetupAniTop();
		SetupMain();
	}
	void SetupAniTop()
	{
		// The title bar's back action calls OnBtnBackPage. Storing the bar in aniTop lets LeavePos
		// move it.
		UIGeneralTopTitle parts = UIGeneralTopTitle.ShowTopTitle(contents, CommonData.Instance.TranslatedString(5000005), null, null, CommonData.Instance.TranslatedString(5000011), OnBtnBackPage, "kf_title_p15", true);
		parts.gameObject.name = "Ani_Top";
		aniTop = parts.gameObject;
	}
	void SetupAniTopCrystal()
	{
		// The four title variants differ only in the title string, which reuses the matching
		// button label ID from SetupMain.
		UIGeneralTopTitle parts = UIGeneralTopTitle.ShowTopTitle(contents, CommonData.Instance.TranslatedString(5000681), null, null, CommonData.Instance.TranslatedString(5000011), OnBtnBackPage, "kf_title_p15", true);
		parts.gameObject.name = "Ani_Top";
		aniTop = parts.gameObject;
	}
	void SetupAniTopVendors()
	{
		UIGeneralTopTitle parts = UIGeneralTopTitle.ShowTopTitle(contents, CommonData.Instance.TranslatedString(5000682), null, null, CommonData.Instance.TranslatedString(5000011), OnBtnBackPage, "kf_title_p15", true);
		parts.gameObject.name = "Ani_Top";
		aniTop = parts.gameObject;
	}
	void SetupAniTopPeddler()
	{
		UIGeneralTopTitle parts = UIGeneralTopTitle.ShowTopTitle(contents, CommonData.Instance.TranslatedString(5000683), null, null, CommonData.Instance.TranslatedString(5000011), OnBtnBackPage, "kf_title_p15", true);
		parts.gameObject.name = "Ani_Top";
		aniTop = parts.gameObject;
	}
	void SetupAniTopViparea()
	{
		UIGeneralTopTitle parts = UIGeneralTopTitle.ShowTopTitle(contents, CommonData.Instance.TranslatedString(5000684), null, null, CommonData.Instance.TranslatedString(5000011), OnBtnBackPage, "kf_title_p15", true);
		parts.gameObject.name = "Ani_Top";
		aniTop = parts.gameObject;
	}
	void SetupBtn(GameObject button, int textID, string courseNumber)
	{
		// Expects a direct child named Label with a UILabel. Clicks are sent as messages to
		// OnBtnClicked on this object, which tells the buttons apart by reference.
		button.transform.FindChild("Label").GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(textID);
		MainUIGeneral.AddCourseButton(button, "VIPPage", courseNumber);
		MainUIGeneral.AddUIButtonMessage(button, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
	}
	void SetupMain()
	{
		widgetCollector = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/VipPageContents") as GameObject).GetComponent<WidgetsCollector>();
		widgetCollector.gameObject.transform.localPosition = new Vector3(0, 0, -50);
		// The coroutine is started by name, so the logo download runs alongside the button setup.
		StartCoroutine("DownLoad");

		SetupBtn(Crystal, 5000681, "Crystal");
		SetupBtn(Vendors, 5000682, "Vendors");
		SetupBtn(Peddler, 5000683, "Peddler");
		SetupBtn(Viparea, 5000684, "Viparea");

		TweenPosition.Begin(BackGrount, 0.2f, Vector3.zero);
		// Each button slides from x = 760 to x = 260 in 0.2 s, with delays of 0, 0.1, 0.2 and 0.3
		// s so they arrive one after another. The curve reaches 1 (x = 260) at 90% of the time and
		// ends at 0.97, giving 760 + (260 − 760) × 0.97 = 275.
		if (Crystal)
		{
			TweenPosition tween = Crystal.AddComponent<TweenPosition>();
			tween.from = new Vector3(760, 67, 0);
			tween.to = new Vector3(260, 67, 0);
			tween.animationCurve = new AnimationCurve(new Keyframe(0.0f, 0f, -1f, 1f), new Keyframe(0.9f, 1f), new Keyframe(1.0f, 0.970f, -1f, 1.0f));
			tween.duration = 0.2f;
		}
		if (Vendors)
		{
			TweenPosition tween = Vendors.AddComponent<TweenPosition>();
			tween.from = new Vector3(760, -36, 0);
			tween.to = new Vector3(260, -36, 0);
			tween.animationCurve = new AnimationCurve(new Keyframe(0.0f, 0f, -1f, 1f), new Keyframe(0.9f, 1f), new Keyframe(1.0f, 0.970f, -1f, 1.0f));
			tween.duration = 0.2f; tween.delay = 0.1f;
		}
		if (Peddler)
		{
			TweenPosition tween = Peddler.AddComponent<TweenPosition>();
			tween.from = new Vector3(760, -143, 0);
			tween.to = new Vector3(260, -143, 0);
			tween.animationCurve = new AnimationCurve(new Keyframe(0.0f, 0f, -1f, 1f), new Keyframe(0.9f, 1f), new Keyframe(1.0f, 0.970f, -1f, 1.0f));
			tween.duration = 0.2f; tween.delay = 0.2f;
		}
		if (Viparea)
		{
			TweenPosition tween = Viparea.AddComponent<TweenPosition>();
			tween.from = new Vector3(760, -250, 0);
			tween.to = new Vector3(260, -250, 0);
			tween.animationCurve = new AnimationCurve(new Keyframe(0.0f, 0f, -1f, 1f), new Keyframe(0.9f, 1f), new Keyframe(1.0f, 0.970f, -1f, 1.0f));
			tween.duration = 0.2f; tween.delay = 0.3f;
		}

		// Requires a direct child named background under the prefab root.
		vipbackground = widgetCollector.gameObject.transform.FindChild("background").gameObject;
	}

	IEnumerator DownLoad()
	{
		WWW www = new WWW(url);
		yield return www;
		// Runs after the request completes. The old texture is freed before being replaced.
		if (mTex != null)
			Destroy(mTex);
		mTex = www.texture;
		// The logo is only updated if the widgets still exist; if the page was left during the
		// download, the texture stays in mTex until OnDestroy.
		if (VipLogo != null)
		{
			if (mTex != null)
			{
				VipLogo.mainTexture = mTex;
				// Places the logo at (-180, -80), scales it to 450 × 400 and enables it only now
				// that it has a texture.
				VipLogo.transform.localPosition = new Vector3(-180, -80, 0);
				VipLogo.transform.localScale = new Vector3(450, 400, 1);
				VipLogo.enabled = true;
			}
			www.Dispose();
		}
	}

	TweenPosition vipTween;
	/// <summary>
	/// Current title bar; each SetupAniTop variant replaces it and LeavePos moves it.
	/// </summary>
	GameObject aniTop;

	void OnBtnBackPage(bool isRight)
	{
		// Only the callback with isRight true leaves: it destroys contents, pops this page, then
		// pushes MainPage.
		if (isRight)
		{
			FakeHiding();
			manager.PopPage();
			manager.PushPage("MainPage");
		}
	}

	private void Leave()
	{
	}

	TopFrame topframe;
	void Start()
	{
		topframe = GameObject.Find("TopFrame(Clone)").GetComponent<TopFrame>();
	}

	/// <summary>
	/// The OnLeaveCompleted handlers share one shape: destroy contents, then push a named page.
	/// </summary>
	void OnLeaveCompleted()
	{
		FakeHiding();
		manager.PushPage("MainPage");
	}

	void OnLeaveCompleted_Battle()
	{
		FakeHiding();
		manager.PushPage("BattlePage");
	}
	void OnLeaveCompleted_Activity()
	{
		FakeHiding();
		manager.PushPage("ActivityPage");
	}
	public void OnLeaveCompleted_PrepaidGift()
	{
		FakeHiding();
		manager.PushPage("StoreGiftPage");
	}

	public void FakeHiding()
	{
		// Destroys contents immediately rather than at frame end, keeping the root, then drops the
		// references.
		DestroyImmediate(contents);
		CleanPart();
	}

	private void CleanPart()
	{
		contents = null;
		widgetCollector = null;
	}
	private void CleanUp()
	{
		CleanPart();
		// Also forgets the root, so the next Show creates a new one.
		panel = null;
	}

	void OnDestroy()
	{
		CleanUp();
		MRelease.ClearAllObjectPoint(this);
		// A texture created at runtime is not freed with the GameObject, so it is destroyed
		// explicitly.
		if (mTex != null)
			Destroy(mTex);
	}
}
