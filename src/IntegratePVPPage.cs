/*
 * Builds a two-button battle menu page, slides the buttons in and, on a click, slides everything
 * out and then pushes the chosen page. Show first builds the widgets, then may block entry when
 * the card album is full. Building happens under a panel that outlives its contents: FakeHiding
 * destroys only the contents, so the next Show rebuilds them inside the same panel, while Hide
 * destroys the panel itself. Page changes wait 0.5 seconds so the exit tweens started by Leave can
 * finish before the contents are destroyed.
 */
using System;
using System.Collections.Generic;
using Game;
using UnityEngine;

public class IntegratePVPPage : UIPageManager.UIPage
{
	[SerializeField]
	private AnimationClip[] FightingPageContentsAni;

	public List<Font> TTF_Font;

	public UIFont uIFont;

	private int m_Language;

	private int changelanguage;

	private int my_language;

	private GameObject panel;

	private GameObject contents;

	private GameObject BattleBtn;

	private GameObject ActivityBtn;

	public UIAtlas[] atlastexture;

	private UIPageManager manager;

	private WidgetsCollector widgetCollector;

	private GameObject aniTop;

	private string Lg;

	public List<Card> cards = new List<Card>();

	public int Language
	{
		get
		{
			return m_Language;
		}
		set
		{
			m_Language = value;
		}
	}

	/// <summary>
	/// Reads and writes the group ID kept on the shared player data, so the value is visible to
	/// other pages rather than stored here.
	/// </summary>
	public int CurrentGroup
	{
		get
		{
			return GameApp.Instance.SelfData.CurrentGroupID;
		}
		set
		{
			GameApp.Instance.SelfData.CurrentGroupID = value;
		}
	}

	public override string Name
	{
		get
		{
			return "IntegratePVPPage";
		}
	}

	public override void Show(UIPageManager.UIPage p)
	{
		SetupUIWidgets(p.PagePanel.gameObject);
		// Cards with Info.Type 0 are gathered so they can be left out of the capacity count below.
		List<Card> list = new List<Card>();
		foreach (Card value in GameApp.Instance.SelfData.CardAlbum.Values)
		{
			if (value.Info.Type == 0)
			{
				list.Add(value);
			}
		}
		// Example: 50 cards in the album, 10 of them Type 0, capacity 40 gives 40 >= 40, so the
		// page is torn down and a message box offers a way back to MainPage.
		if (GameApp.Instance.SelfData.CardAlbum.Count - list.Count >= GameApp.Instance.SelfData.CardCapacity)
		{
			FakeHiding();
			UIMessageBoxInfo uIMessageBoxInfo = new UIMessageBoxInfo();
			uIMessageBoxInfo.title = CommonData.Instance.TranslatedString(5000031);
			uIMessageBoxInfo.infomation = MainUIGeneral.FormatString(5000032);
			uIMessageBoxInfo.okString = CommonData.Instance.TranslatedString(5000014);
			Action[] callBacks = new Action[1]
			{
				GotoMainPage
			};
			UIMessageBox.Show(uIMessageBoxInfo, PagePanel, callBacks);
		}
	}

	public override void Hide()
	{
		UnityEngine.Object.DestroyImmediate(panel);
		CleanUp();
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

	private void GotoMainPage()
	{
		// Clears the page stack down to index 0 before pushing MainPage, so MainPage sits directly
		// on the bottom page.
		manager.PopPagesTo(0);
		manager.PushPage("MainPage");
	}

	private GameObject PVP_Assembly
	{
		get
		{
			// Slot 0 of the prefab's collector is treated as the Assembly button and slot 1 as the
			// Challenge button; both properties give null once CleanPart has cleared the
			// collector.
			return ((!widgetCollector) ? null : widgetCollector.collects[0]) as GameObject;
		}
	}

	private GameObject PVP_Challenge
	{
		get
		{
			return ((!widgetCollector) ? null : widgetCollector.collects[1]) as GameObject;
		}
	}

	public void OnBtnClicked(GameObject src)
	{
		List<LevelGroup> availableLevelGroups = GameApp.Instance.SelfData.GetAvaliableLevels(LevelType.Elite, -1, false);
		if (src == PVP_Assembly)
		{
			CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
			Leave();
			// The 0.5 second delay outlasts the 0.2 second exit tweens in Leave, so the buttons
			// finish sliding before FakeHiding destroys them.
			Invoke("OnLeaveCompleted_Battle", 0.5f);
		}
		else if (src == PVP_Challenge)
		{
			// With no elite level groups available, the page stays in place and only shows a
			// message box.
			if (availableLevelGroups.Count == 0)
			{
				NoData();
			}
			else
			{
				Leave();
				Invoke("OnLeaveCompleted_Elite", 0.5f);
			}
		}
	}

	private void NoData()
	{
		UIMessageBoxInfo uIMessageBoxInfo = new UIMessageBoxInfo();
		uIMessageBoxInfo.title = CommonData.Instance.TranslatedString(5000031);
		uIMessageBoxInfo.infomation = CommonData.Instance.TranslatedString(5000607);
		uIMessageBoxInfo.okString = CommonData.Instance.TranslatedString(5000014);
		Action[] callBacks = new Action[1];
		UIMessageBox.Show(uIMessageBoxInfo, widgetCollector.gameObject.GetComponent<UIPanel>(), callBacks);
	}

	private void Update()
	{
	}

	private void SetupUIWidgets(GameObject parent)
	{
		// Non-null contents means the widgets are already built, so a repeated Show does not
		// duplicate them; the panel is created only the first time and reused later.
		if (!(contents != null))
		{
			if (panel == null)
			{
				panel = NGUITools.AddChild(parent);
				panel.name = "FightingPagePanel";
				panel.AddComponent<UIPanel>();
			}
			contents = NGUITools.AddChild(panel);
			contents.name = "FightingPagePanelContents";
			contents.transform.localPosition = default(Vector3);
			SetupAniTop();
			SetupMain();
		}
	}

	private void SetupAniTop()
	{
		UIGeneralTopTitle o = UIGeneralTopTitle.ShowTopTitle(contents, (CommonData.Instance.TranslatedString(5000264)), null, null, CommonData.Instance.TranslatedString(5000011), OnBtnBackPage, "kf_title_p15", true);
		o.name = "Ani_Top";
		aniTop = o.gameObject;
	}

	private void SetupBtn(GameObject button, int textID, string courseNumber, string textureName)
	{
		UISprite texture = button.transform.FindChild("Texture").GetComponent<UISprite>();
		texture.atlas = atlastexture[0];
		if (CommonData.lang == CommonData.Lang.TW)
		{
			texture.atlas = atlastexture[0];
		}
		else if (CommonData.lang == CommonData.Lang.CN)
		{
			texture.atlas = atlastexture[0];
		}
		else if (CommonData.lang == CommonData.Lang.EN)
		{
			texture.atlas = atlastexture[0];
		}
		texture.spriteName = textureName;
		texture.MakePixelPerfect();
		MainUIGeneral.AddCourseButton(button, "FightingPage", courseNumber);
		MainUIGeneral.AddUIButtonMessage(button, base.gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
		MainUIGeneral.AddDoubleClickPreventer(button);
	}

	private void SetupMain()
	{
		widgetCollector = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/IntegratePVPPagePanelContents") as GameObject).GetComponent<WidgetsCollector>();
		widgetCollector.gameObject.transform.localPosition = new Vector3(0f, 72f, 0f);
		// Each button slides in from off screen on the right to its resting spot, e.g. Assembly
		// goes from x 840 to x -250 in 0.3 seconds.
		for (int i = 0; i < 2; i++)
		{
			TweenPosition tweenPosition = (widgetCollector.collects[i] as GameObject).AddComponent<TweenPosition>();
			if (i == 0)
			{
				tweenPosition.from = new Vector3(840f, -285f, 0f);
				tweenPosition.to = new Vector3(-250f, -285f, 0f);
				// The curve reaches 1 at time 0.9 and ends at 0.99, so the button overshoots
				// slightly and settles just short of the target.
				tweenPosition.animationCurve = new AnimationCurve(new Keyframe(0f, 0f, -1f, 1f), new Keyframe(0.9f, 1f), new Keyframe(1f, 0.99f, -1f, 1f));
				tweenPosition.duration = 0.3f;
			}
			else if (i == 1)
			{
				tweenPosition.from = new Vector3(1340f, -285f, 0f);
				tweenPosition.to = new Vector3(215f, -285f, 0f);
				tweenPosition.animationCurve = new AnimationCurve(new Keyframe(0f, 0f, -1f, 1f), new Keyframe(0.9f, 1f), new Keyframe(1f, 0.99f, -1f, 1f));
				tweenPosition.duration = 0.3f;
				// Delaying the second button by 0.15 seconds makes the two arrive one after the
				// other.
				tweenPosition.delay = 0.15f;
			}
		}
		// Lg picks the sprite name suffix, so English gets e.g. "kf_title_p67_EN" while TW and CN
		// use the plain name.
		if (CommonData.lang == CommonData.Lang.TW)
		{
			Lg = string.Empty;
		}
		else if (CommonData.lang == CommonData.Lang.CN)
		{
			Lg = string.Empty;
		}
		else if (CommonData.lang == CommonData.Lang.EN)
		{
			Lg = "_EN";
		}
		SetupBtn(PVP_Assembly, 5000327, "BattlePage", string.Format("kf_title_p67{0}", Lg));
		SetupBtn(PVP_Challenge, 5000501, "Elite", string.Format("kf_title_p66{0}", Lg));
	}

	private void SetupAnimations()
	{
		if (contents.animation == null)
		{
			contents.AddComponent<Animation>();
			contents.animation.AddClip(FightingPageContentsAni[0], "enter");
			contents.animation.AddClip(FightingPageContentsAni[1], "leave");
		}
	}

	/// <summary>
	/// Needs an Animation component on contents, which SetupAnimations adds along with its "enter"
	/// and "leave" clips.
	/// </summary>
	private void PlayAnimation(string clipName, string callback)
	{
		contents.animation.Play(clipName);
		if (callback != null)
		{
			Invoke(callback, 0.25f);
		}
	}

	/// <summary>
	/// Only the right-hand button of the top title leads back; a false value does nothing.
	/// </summary>
	private void OnBtnBackPage(bool isRight)
	{
		if (isRight)
		{
			Leave();
			Invoke("OnLeaveCompleted", 0.5f);
		}
	}

	private void Leave()
	{
		if ((bool)aniTop)
		{
			// Moves the top title 80 units up over 0.15 seconds, out of view.
			TweenPosition.Begin(aniTop, 0.15f, new Vector3(aniTop.transform.localPosition.x, aniTop.transform.localPosition.y + 80f, aniTop.transform.localPosition.z));
		}
		if ((bool)PVP_Assembly)
		{
			// Both buttons slide far to the left over 0.2 seconds, mirroring their entry from the
			// right.
			TweenPosition.Begin(PVP_Assembly, 0.2f, new Vector3(-1540f, -285f, 0f));
		}
		if ((bool)PVP_Challenge)
		{
			TweenPosition.Begin(PVP_Challenge, 0.2f, new Vector3(-1140f, -285f, 0f));
		}
	}

	private void OnLeaveCompleted()
	{
		FakeHiding();
		manager.PopPage();
		// After the pop, if the remaining top entry of spritePage prints as the TopFrame clone,
		// MainPage is pushed on top of it.
		if (manager.spritePage[manager.spritePage.Count - 1].ToString() == "TopFrame(Clone) (TopFrame)")
		{
			manager.PushPage("MainPage");
		}
	}

	private void OnLeaveCompleted_Battle()
	{
		FakeHiding();
		manager.PushPage("PvpRankBattlePage");
	}

	private void OnLeaveCompleted_Elite()
	{
		FakeHiding();
		manager.PushPage("ActivityPage");
	}

	private void SetupPrepaidGiftButton(GameObject parent)
	{
		PrepaidGiftButton prepaidGiftButton = PrepaidGiftButton.Show(parent, new Vector3(-431f, 155f, 0f), string.Empty);
		MainUIGeneral.AddUIButtonMessage(prepaidGiftButton.gameObject, base.gameObject, "OnPrepaidGiftClick", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddCourseButton(prepaidGiftButton.gameObject, "FightingPage", "prePaidGiftBtn");
		MainUIGeneral.AddUIButtonSoundPlayer(prepaidGiftButton.gameObject, MainUIGeneral.SoundAgree);
		MainUIGeneral.AddDoubleClickPreventer(prepaidGiftButton.gameObject);
	}

	private void OnPrepaidGiftClick(GameObject src)
	{
		// Advances the course step bound to the clicked button before the page leaves.
		CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
		PlayAnimation("leave", "OnLeaveCompleted_PrepaidGift");
		Invoke("OnLeaveCompleted_PrepaidGift", 0.25f);
	}

	public void OnLeaveCompleted_PrepaidGift()
	{
		FakeHiding();
		manager.PushPage("StoreGiftPage");
	}

	/// <summary>
	/// Destroys only the contents and clears the references to them, leaving the panel so that
	/// SetupUIWidgets can rebuild inside it.
	/// </summary>
	private void FakeHiding()
	{
		UnityEngine.Object.DestroyImmediate(contents);
		CleanPart();
	}

	private void CleanPart()
	{
		contents = null;
		widgetCollector = null;
	}

	/// <summary>
	/// Clears the panel reference in addition to the contents; Hide destroys that panel just before
	/// calling this.
	/// </summary>
	private void CleanUp()
	{
		CleanPart();
		panel = null;
	}

	private void Awake()
	{
	}

	/// <summary>
	/// Drops the cached widget and panel references when the page object itself is destroyed.
	/// </summary>
	private void OnDestroy()
	{
		CleanUp();
		MRelease.ClearAllObjectPoint(this);
	}
}
