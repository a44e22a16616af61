/*
 * Builds the header and footer bars of UI pages from prefabs under Resources, fills their labels
 * and title sprite, and routes their button clicks to delegates supplied by the caller. Each
 * static Show method instantiates one prefab under a parent, takes its UIGeneralTopTitle
 * component, hides the buttons whose label or callback is null, and stores the delegates on that
 * instance. Clicks come back through NGUI onClick lists or through messages named UTTBtnClicked,
 * OnSurpassBtnClick, OnGuideBtnClick and BtnCallback, which find the stored delegate. AniTop or
 * AniBotton is set to the instance itself to mark it as a top or bottom bar for EnabelAnchor, and
 * Start slides the bars in one frame after creation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game;
using UnityEngine;

public class UIGeneralTopTitle : MonoBehaviour
{
	/// <summary>
	/// Back button of the TopTitle layout used by ShowTop and ShowTopForAtlas. It gets Escape bound
	/// to it, and Start slides it in from above.
	/// </summary>
	public UIButton LeftBtn;

	public UIButton RightBtn;

	public UISprite RightSprite;

	/// <summary>
	/// Row buttons created by the ShowTop methods, in creation order. Each ShowTop method replaces
	/// it with a new list. TopBtnClick and OnTopBtnClick walk it to move the selected look.
	/// </summary>
	public List<GameObject> BtnObj;

	/// <summary>
	/// Parent of the generated row buttons. Start tweens it to the local origin.
	/// </summary>
	public GameObject AllBtns;

	public UISprite topBackGround;

	public UIImageButton leftButton;

	public UIImageButton rightButton;

	public UILabel title;

	public UILabel leftBtnLabel;

	public UILabel rightBtnLabel;

	public UILabel leftSmallLabel;

	public UILabel rightSmallLabel;

	public BattlePageTag HanBtn;

	public BattlePageTag WeiBtn;

	public BattlePageTag SuBtn;

	public BattlePageTag WuBtn;

	public BattlePageTag General;

	public BattlePageTag Fragment;

	public BattlePageTag All;

	/// <summary>
	/// Awake overwrites any inspector value with General, Fragment and All in that order.
	/// ShowTopBar fills the tabs in that order.
	/// </summary>
	public BattlePageTag[] tags;

	public BattlePageTag Equipment;

	public BattlePageTag Evolution;

	public BattlePageTag Other;

	public UISprite seperate;

	public UISprite TitleName;

	/// <summary>
	/// Must hold at least three entries whenever the language is TW, CN or EN and a title sprite is
	/// applied, or the indexing throws.
	/// </summary>
	public UIAtlas[] atlasname;

	/// <summary>
	/// Set to this same instance by the top-bar builders. EnabelAnchor uses it to turn off the
	/// anchors of the top parts and move the bar down by 24.
	/// </summary>
	private UIGeneralTopTitle AniTop;

	/// <summary>
	/// Set to this same instance by ShowBottomBar and ShowCustomTopTitle. EnabelAnchor then turns
	/// off the bottom anchors and moves the bar up by 78.
	/// </summary>
	private UIGeneralTopTitle AniBotton;

	/// <summary>
	/// Called by UTTBtnClicked with false for the left button. It stays null when no left label is
	/// given.
	/// </summary>
	private UIGeneralTopTitle.BtnCallBack left;

	/// <summary>
	/// Called by UTTBtnClicked with true for the right button.
	/// </summary>
	private UIGeneralTopTitle.BtnCallBack right;

	/// <summary>
	/// The tab delegates, taken in order from the BtnMsgs arrays of the battle builders. A tab
	/// whose delegate is null still advances the course step on click, but its selection does not
	/// change.
	/// </summary>
	private UIGeneralTopTitle.BtnCallBack OnPressGeneral;

	private UIGeneralTopTitle.BtnCallBack OnPressFragment;

	private UIGeneralTopTitle.BtnCallBack OnPressAll;

	private UIGeneralTopTitle.BtnCallBack OnPressEquipment;

	private UIGeneralTopTitle.BtnCallBack OnPressEvolution;

	private UIGeneralTopTitle.BtnCallBack OnPressOther;

	/// <summary>
	/// Set only by ShowCombatCoinTopTitle. When true, EnabelAnchor leaves the bottom anchors alone
	/// and does not move the top bar.
	/// </summary>
	private bool Combat;

	/// <summary>
	/// Last index passed to OnTopBtnClick.
	/// </summary>
	private int BtnType;

	public GameObject State;

	public static bool useAllBackFromItemOneList = false;

	/// <summary>
	/// Actions for ShowTopBar and ShowBottomBar. Each button stores its index in this list as the
	/// argument of its BtnCallback message. Entries are only ever appended, so a stored index stays
	/// valid.
	/// </summary>
	private List<Action> callbacks = new List<Action>();

	/// <summary>
	/// The bool says which side was pressed: UTTBtnClicked passes true for the right button and
	/// false otherwise. Tab handlers always pass false.
	/// </summary>
	public delegate void BtnCallBack(bool left);

	public delegate void btnCallBack();

	/// <summary>
	/// For an active prefab, Awake runs during instantiation inside NGUITools.AddChild, so tags is
	/// already filled when ShowTopBar reads it.
	/// </summary>
	private void Awake()
	{
		this.tags = new BattlePageTag[]
		{
			this.General,
			this.Fragment,
			this.All
		};
	}

	/// <summary>
	/// Row variant where buttons are matched by btnID rather than position. Btns, Names, BtnMsgs
	/// and btnID must each hold at least Total entries. With btnID {5, 7, 9} and LastClick 7, the
	/// second button gets the selected sprite and its collider turned off through TopBtnClick.
	/// </summary>
	public static UIGeneralTopTitle ShowTop(GameObject parent, string titleName, UIGeneralTopTitle.btnCallBack LeftMsg, UIGeneralTopTitle.btnCallBack RightMsg, string[] Btns, string[] Names, List<EventDelegate.Callback> BtnMsgs, int Total, int LastClick, int[] btnID, bool topback = false)
	{
		GameObject gameObject = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/TopTitle") as GameObject);
		// The State object is touched only when Main.Instance exists. Its visibility follows
		// StaterManager's home state for MainPage.
		if (Main.Instance != null)
		{
			gameObject.GetComponent<UIGeneralTopTitle>().State.SetActive(StaterManager.Instance.GetHomeStater(new StaterManager.Type[]
			{
				StaterManager.Type.MainPage
			}));
		}
		UIGeneralTopTitle topTitle = gameObject.GetComponent<UIGeneralTopTitle>();
		topTitle.AniTop = gameObject.GetComponent<UIGeneralTopTitle>();
		// Fixed offset for the TopTitle prefab: 70 up and -60 on z, in front of the parent.
		gameObject.transform.localPosition = new Vector3(0f, 70f, -60f);
		if (LeftMsg != null)
		{
			// LeftMsg is captured by the delegate. The cancel sound plays after the caller's
			// handler returns.
			topTitle.LeftBtn.onClick.Add(new EventDelegate(delegate()
			{
				LeftMsg();
				GameAudioManager.PlaySound(MainUIGeneral.SoundCancel);
			}));
		}
		else
		{
			// The hidden button still gets its course registration and Escape binding below.
			topTitle.LeftBtn.gameObject.SetActive(false);
		}
		if (RightMsg != null)
		{
			topTitle.RightBtn.onClick.Add(new EventDelegate(delegate()
			{
				RightMsg();
			}));
		}
		else
		{
			topTitle.RightBtn.gameObject.SetActive(false);
		}
		MainUIGeneral.AddDoubleClickPreventer(topTitle.LeftBtn.gameObject);
		topTitle.BtnObj = new List<GameObject>();
		topTitle.title.text = titleName;
		// The course tag is the parent's object name, so two bars under parents with the same name
		// share a tag.
		topTitle.SetUpBtn(topTitle.LeftBtn.gameObject, parent.name);
		topTitle.SetUpBtn(topTitle.RightBtn.gameObject, parent.name);
		KeyBindButton keyBindButton = topTitle.LeftBtn.gameObject.AddComponent<KeyBindButton>();
		keyBindButton.Initialize(gameObject, KeyCode.Escape);
		if (topback)
		{
			topTitle.topBackGround.enabled = false;
		}
		// A Total of zero or less creates no row, and the arrays are never read.
		if (Total > 0)
		{
			for (int i = 0; i < Total; i++)
			{
				GameObject topButton = NGUITools.AddChild(topTitle.AllBtns, Resources.Load("UILocal/Prefabs/TopTitle_Button") as GameObject);
				topTitle.BtnObj.Add(topButton);
				topButton.GetComponentInChildren<UILabel>().text = Btns[i];
				EventDelegate.Add(topButton.GetComponent<UIButton>().onClick, BtnMsgs[i]);
				topTitle.SetUptopBtn(topButton, Names[i]);
				topButton.GetComponent<TopTitleButtonID>().ID = btnID[i];
				// Calling TopBtnClick mid-loop only touches the buttons created so far. Buttons
				// created later keep their prefab look, so only the matching one ends up selected.
				if (btnID[i] == LastClick)
				{
					topTitle.AniTop.TopBtnClick(LastClick);
				}
			}
		}
		return topTitle;
	}

	/// <summary>
	/// Index-based overload. The button at position LastClick is disabled through isEnabled, with
	/// no sprite swap and no ID assigned. The null and zero defaults allow a title-only bar, but
	/// any non-null rows need arrays of at least Total entries.
	/// </summary>
	public static UIGeneralTopTitle ShowTop(GameObject parent, string titleName, UIGeneralTopTitle.btnCallBack LeftMsg, UIGeneralTopTitle.btnCallBack RightMsg, string[] Btns = null, string[] Names = null, List<EventDelegate.Callback> BtnMsgs = null, int Total = 0, int LastClick = 0, bool topback = false)
	{
		GameObject gameObject = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/TopTitle") as GameObject);
		if (Main.Instance != null)
		{
			gameObject.GetComponent<UIGeneralTopTitle>().State.SetActive(StaterManager.Instance.GetHomeStater(new StaterManager.Type[]
			{
				StaterManager.Type.MainPage
			}));
		}
		UIGeneralTopTitle topTitle = gameObject.GetComponent<UIGeneralTopTitle>();
		topTitle.AniTop = gameObject.GetComponent<UIGeneralTopTitle>();
		gameObject.transform.localPosition = new Vector3(0f, 70f, -60f);
		if (LeftMsg != null)
		{
			topTitle.LeftBtn.onClick.Add(new EventDelegate(delegate()
			{
				LeftMsg();
				GameAudioManager.PlaySound(MainUIGeneral.SoundCancel);
			}));
		}
		else
		{
			topTitle.LeftBtn.gameObject.SetActive(false);
		}
		if (RightMsg != null)
		{
			topTitle.RightBtn.onClick.Add(new EventDelegate(delegate()
			{
				RightMsg();
			}));
		}
		else
		{
			topTitle.RightBtn.gameObject.SetActive(false);
		}
		MainUIGeneral.AddDoubleClickPreventer(topTitle.LeftBtn.gameObject);
		topTitle.BtnObj = new List<GameObject>();
		topTitle.title.text = titleName;
		topTitle.SetUpBtn(topTitle.LeftBtn.gameObject, parent.name);
		topTitle.SetUpBtn(topTitle.RightBtn.gameObject, parent.name);
		KeyBindButton keyBindButton = topTitle.LeftBtn.gameObject.AddComponent<KeyBindButton>();
		keyBindButton.Initialize(gameObject, KeyCode.Escape);
		if (topback)
		{
			topTitle.topBackGround.enabled = false;
		}
		if (Total > 0)
		{
			for (int i = 0; i < Total; i++)
			{
				GameObject topButton = NGUITools.AddChild(topTitle.AllBtns, Resources.Load("UILocal/Prefabs/TopTitle_Button") as GameObject);
				topTitle.BtnObj.Add(topButton);
				topButton.GetComponentInChildren<UILabel>().text = Btns[i];
				EventDelegate.Add(topButton.GetComponent<UIButton>().onClick, BtnMsgs[i]);
				topTitle.SetUptopBtn(topButton, Names[i]);
				if (i == LastClick)
				{
					topButton.GetComponent<UIButton>().isEnabled = false;
				}
			}
		}
		return topTitle;
	}

	/// <summary>
	/// Same bar as ShowTop, except that it skips the State object and places each row button by
	/// hand, with different rules for odd and even counts.
	/// </summary>
	public static UIGeneralTopTitle ShowTopForAtlas(GameObject parent, string titleName, UIGeneralTopTitle.btnCallBack LeftMsg, UIGeneralTopTitle.btnCallBack RightMsg, string[] Btns, string[] Names, List<EventDelegate.Callback> BtnMsgs, int Total, int LastClick, bool topback = false)
	{
		GameObject gameObject = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/TopTitle") as GameObject);
		UIGeneralTopTitle topTitle = gameObject.GetComponent<UIGeneralTopTitle>();
		topTitle.AniTop = gameObject.GetComponent<UIGeneralTopTitle>();
		gameObject.transform.localPosition = new Vector3(0f, 70f, -60f);
		if (LeftMsg != null)
		{
			topTitle.LeftBtn.onClick.Add(new EventDelegate(delegate()
			{
				LeftMsg();
				GameAudioManager.PlaySound(MainUIGeneral.SoundCancel);
			}));
		}
		else
		{
			topTitle.LeftBtn.gameObject.SetActive(false);
		}
		if (RightMsg != null)
		{
			topTitle.RightBtn.onClick.Add(new EventDelegate(delegate()
			{
				RightMsg();
			}));
		}
		else
		{
			topTitle.RightBtn.gameObject.SetActive(false);
		}
		MainUIGeneral.AddDoubleClickPreventer(topTitle.LeftBtn.gameObject);
		topTitle.BtnObj = new List<GameObject>();
		topTitle.title.text = titleName;
		topTitle.SetUpBtn(topTitle.LeftBtn.gameObject, parent.name);
		topTitle.SetUpBtn(topTitle.RightBtn.gameObject, parent.name);
		KeyBindButton keyBindButton = topTitle.LeftBtn.gameObject.AddComponent<KeyBindButton>();
		keyBindButton.Initialize(gameObject, KeyCode.Escape);
		if (topback)
		{
			topTitle.topBackGround.enabled = false;
		}
		if (Total > 0)
		{
			// Odd count: the buttons are sized 175 by 70, placed 180 apart and start at -175 *
			// halfCount. For Total 3, halfCount is 1, so x is -175, 5 and 185. For Total 1, x is
			// 0.
			if (Total % 2 != 0)
			{
				int halfCount = 0;
				if (Total > 1)
				{
					halfCount = Total / 2;
				}
				for (int i = 0; i < Total; i++)
				{
					GameObject topButton = NGUITools.AddChild(topTitle.AllBtns, Resources.Load("UILocal/Prefabs/TopTitle_Button") as GameObject);
					topTitle.BtnObj.Add(topButton);
					topButton.transform.localPosition = new Vector3(-175 * halfCount + 180 * i, -85f, 20f);
					topButton.GetComponentInChildren<UISprite>().width = 175;
					topButton.GetComponentInChildren<UISprite>().height = 70;
					topButton.GetComponentInChildren<UILabel>().text = Btns[i];
					EventDelegate.Add(topButton.GetComponent<UIButton>().onClick, BtnMsgs[i]);
					topTitle.SetUptopBtn(topButton, Names[i]);
					if (i == LastClick)
					{
						// Odd rows mark the choice with OnTopBtnClick's sprite swap. LastClick
						// equals i here, so BtnObj[LastClick] already exists.
						topTitle.AniTop.OnTopBtnClick(LastClick);
					}
				}
			}
			else
			{
				int halfCount = 0;
				if (Total > 1)
				{
					halfCount = Total / 2;
				}
				for (int j = 0; j < Total; j++)
				{
					GameObject topButton = NGUITools.AddChild(topTitle.AllBtns, Resources.Load("UILocal/Prefabs/TopTitle_Button") as GameObject);
					topTitle.BtnObj.Add(topButton);
					// Even count: buttons are centred on x = 0 with a 180 spacing. For Total 4,
					// -180 * 3 / 2 is -270 under integer division, giving -270, -90, 90 and 270.
					// The unused halfCount does not affect this.
					topButton.transform.localPosition = new Vector3(-180 * (Total - 1) / 2 + 180 * j, -85f, -5f);
					topButton.GetComponentInChildren<UILabel>().text = Btns[j];
					EventDelegate.Add(topButton.GetComponent<UIButton>().onClick, BtnMsgs[j]);
					topTitle.SetUptopBtn(topButton, Names[j]);
					// Even rows mark the choice by disabling the button, as in the index overload
					// of ShowTop.
					if (j == LastClick)
					{
						topButton.GetComponent<UIButton>().isEnabled = false;
					}
				}
			}
		}
		return topTitle;
	}

	/// <summary>
	/// Registers the row button as a course step under the UIPageTop tag with the given name, and
	/// adds the gear click sound.
	/// </summary>
	public void SetUptopBtn(GameObject button, string name)
	{
		string tag = "UIPageTop";
		MainUIGeneral.AddCourseButton(button, tag, name);
		MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundGear);
	}

	/// <summary>
	/// Resets every row button to enabled, with its collider on and the unselected sprite. It then
	/// gives the one whose TopTitleButtonID.ID equals id the selected sprite and turns its collider
	/// off, so it cannot be clicked again. If no ID matches, all buttons end up reset.
	/// </summary>
	public void TopBtnClick(int id)
	{
		for (int i = 0; i < this.BtnObj.Count; i++)
		{
			this.BtnObj[i].GetComponent<UIButton>().isEnabled = true;
			this.BtnObj[i].GetComponent<BoxCollider>().enabled = true;
			this.BtnObj[i].GetComponent<UIButton>().normalSprite = "kf_n1_p030";
			this.BtnObj[i].GetComponent<UIButton>().hoverSprite = "kf_n1_p030";
			if (id == this.BtnObj[i].GetComponent<TopTitleButtonID>().ID)
			{
				this.BtnObj[i].GetComponent<BoxCollider>().enabled = false;
				this.BtnObj[i].GetComponent<UIButton>().normalSprite = "kf_n1_p031";
				this.BtnObj[i].GetComponent<UIButton>().hoverSprite = "kf_n1_p031";
			}
		}
	}

	/// <summary>
	/// Same as TopBtnClick but picks the button by position. number must be between 0 and
	/// BtnObj.Count - 1, or the indexing throws after the reset loop has already run.
	/// </summary>
	public void OnTopBtnClick(int number)
	{
		this.BtnType = number;
		for (int i = 0; i < this.BtnObj.Count; i++)
		{
			this.BtnObj[i].GetComponent<UIButton>().isEnabled = true;
			this.BtnObj[i].GetComponent<BoxCollider>().enabled = true;
			this.BtnObj[i].GetComponent<UIButton>().normalSprite = "kf_n1_p030";
			this.BtnObj[i].GetComponent<UIButton>().hoverSprite = "kf_n1_p030";
		}
		this.BtnObj[number].GetComponent<BoxCollider>().enabled = false;
		this.BtnObj[number].GetComponent<UIButton>().normalSprite = "kf_n1_p031";
		this.BtnObj[number].GetComponent<UIButton>().hoverSprite = "kf_n1_p031";
	}

	/// <summary>
	/// Undoes the isEnabled lock of the index-based builders. It does not restore sprites or
	/// colliders changed by TopBtnClick or OnTopBtnClick.
	/// </summary>
	public void EnabledAllBtn()
	{
		for (int i = 0; i < this.BtnObj.Count; i++)
		{
			this.BtnObj[i].GetComponent<UIButton>().isEnabled = true;
		}
	}

	/// <summary>
	/// Builds the Top_Ani bar with labelled left and right buttons routed through UTTBtnClicked. A
	/// null label hides that button, and its callback is then dropped.
	/// </summary>
	public static UIGeneralTopTitle ShowTopTitle(GameObject parent, string title, string leftBtn, UIGeneralTopTitle.BtnCallBack leftMsg, string rightBtn, UIGeneralTopTitle.BtnCallBack rightMsg, string Name, bool CheckPanel = false)
	{
		GameObject gameObject = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/Top_Ani") as GameObject);
		UIGeneralTopTitle topTitle = gameObject.GetComponent<UIGeneralTopTitle>();
		topTitle.AniTop = gameObject.GetComponent<UIGeneralTopTitle>();
		topTitle.title.text = title;
		gameObject.transform.localPosition = new Vector3(0f, 70f, 0f);
		// When CheckPanel is false, the text title is hidden and the sprite title shows. When it
		// is true, the sprite component is disabled, and the SetActive(true) below does not
		// re-enable it.
		if (!CheckPanel)
		{
			topTitle.title.enabled = false;
		}
		else
		{
			topTitle.TitleName.enabled = false;
		}
		if (leftBtn == null)
		{
			topTitle.ActiveBtn(true, false);
		}
		else
		{
			topTitle.leftBtnLabel.text = leftBtn;
			// The click is sent as the UTTBtnClicked message to this bar's root object, which then
			// picks left or right by comparing the source object.
			MainUIGeneral.AddUIButtonMessage(topTitle.leftButton.gameObject, gameObject, "UTTBtnClicked", UIButtonMessage.Trigger.OnClick);
			MainUIGeneral.AddDoubleClickPreventer(topTitle.leftButton.gameObject);
			topTitle.left = leftMsg;
		}
		if (rightBtn == null)
		{
			topTitle.ActiveBtn(false, false);
		}
		else
		{
			topTitle.rightBtnLabel.text = rightBtn;
			MainUIGeneral.AddUIButtonMessage(topTitle.rightButton.gameObject, gameObject, "UTTBtnClicked", UIButtonMessage.Trigger.OnClick);
			MainUIGeneral.AddDoubleClickPreventer(topTitle.rightButton.gameObject);
			// Here Escape is bound to the right button, whereas in the ShowTop builders it is
			// bound to LeftBtn.
			KeyBindButton keyBindButton = topTitle.rightButton.gameObject.AddComponent<KeyBindButton>();
			keyBindButton.Initialize(gameObject, KeyCode.Escape);
			topTitle.right = rightMsg;
		}
		// The path contains no Bottom_Ani, so both buttons register under the UIPageTop course
		// tag.
		topTitle.SetUpButton(topTitle.leftButton.gameObject, "UILocal/Prefabs/Top_Ani");
		topTitle.SetUpButton(topTitle.rightButton.gameObject, "UILocal/Prefabs/Top_Ani");
		topTitle.TitleName.gameObject.SetActive(true);
		// atlasname is expected to hold the language atlases in the order TW, CN, EN. For any
		// other language, the atlas set in the prefab is kept.
		if (CommonData.lang == CommonData.Lang.TW)
		{
			topTitle.TitleName.atlas = topTitle.atlasname[0];
		}
		if (CommonData.lang == CommonData.Lang.CN)
		{
			topTitle.TitleName.atlas = topTitle.atlasname[1];
		}
		if (CommonData.lang == CommonData.Lang.EN)
		{
			topTitle.TitleName.atlas = topTitle.atlasname[2];
		}
		// MakePixelPerfect resizes the sprite to the native size of the chosen sprite in the
		// chosen atlas.
		topTitle.TitleName.spriteName = Name;
		topTitle.TitleName.MakePixelPerfect();
		return topTitle;
	}

	/// <summary>
	/// Builds the Top_Surpass bar: one tab per entry of btnSprites, up to the number of tags (three
	/// after Awake). Extra sprites are ignored. With two sprites, General and Fragment show with
	/// callback indices 0 and 1, and the back button gets index 2.
	/// </summary>
	public static UIGeneralTopTitle ShowTopBar(GameObject parent, string title, string[] btnSprites, Action[] btnCallbacks, Action backCallback)
	{
		GameObject gameObject = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/Top_Surpass") as GameObject);
		UIGeneralTopTitle topTitle = gameObject.GetComponent<UIGeneralTopTitle>();
		topTitle.title.text = title;
		topTitle.leftSmallLabel.enabled = (topTitle.rightSmallLabel.enabled = false);
		// All tabs start hidden, so tabs beyond the sprite count stay hidden.
		foreach (BattlePageTag battlePageTag in topTitle.tags)
		{
			battlePageTag.gameObject.SetActive(false);
		}
		int tagIndex = -1;
		foreach (string spriteName in btnSprites)
		{
			// tagIndex is incremented even when it is past the end, so later sprites are skipped
			// rather than wrapping.
			if (++tagIndex < topTitle.tags.Length)
			{
				topTitle.tags[tagIndex].gameObject.SetActive(true);
				// The icon is the last UISprite that GetComponentsInChildren returns for the tab,
				// which also counts the tab's own sprite.
				topTitle.tags[tagIndex].GetComponentsInChildren<UISprite>().Last<UISprite>().spriteName = spriteName;
				// btnCallbacks is indexed in step with btnSprites, so it must be at least as long
				// as the number of tags actually used. The callback index stored on the button is
				// its position in callbacks, which is tagIndex here only because the tags are added
				// before the back button.
				topTitle.callbacks.Add(btnCallbacks[tagIndex]);
				MainUIGeneral.AddUIButtonMessageEx(topTitle.tags[tagIndex].gameObject, topTitle.gameObject, "BtnCallback", UIButtonMessageEx.Trigger.OnClick, topTitle.callbacks.Count - 1);
			}
		}
		// With no back callback, the right button keeps its prefab state and gets no message.
		if (backCallback != null)
		{
			topTitle.callbacks.Add(backCallback);
			MainUIGeneral.AddUIButtonMessageEx(topTitle.rightButton.gameObject, topTitle.gameObject, "BtnCallback", UIButtonMessageEx.Trigger.OnClick, topTitle.callbacks.Count - 1);
		}
		// Only AniTop is set, so EnabelAnchor treats this bar as a top bar.
		return topTitle.AniTop = topTitle;
	}

	/// <summary>
	/// Builds the Bottom_Ani bar. leftBtn and rightBtn are sprite names for the icons, not text. A
	/// null name hides the button, but a non-null callback is still registered for it.
	/// </summary>
	public static UIGeneralTopTitle ShowBottomBar(GameObject parent, string leftBtn, Action leftCallback, string rightBtn = null, Action rightCallback = null)
	{
		GameObject gameObject = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/Bottom_Ani") as GameObject);
		UIGeneralTopTitle topTitle = gameObject.GetComponent<UIGeneralTopTitle>();
		UILabel uilabel = topTitle.title;
		bool enabled;
		// The chained assignment turns off the title and both small labels.
		topTitle.rightSmallLabel.enabled = (topTitle.leftSmallLabel.enabled = (uilabel.enabled = (enabled = false)));
		// Both buttons get the same background skin in every state before their icons are set.
		topTitle.rightButton.GetComponent<UIImageButton>().normalSprite = "01_p04";
		topTitle.rightButton.GetComponent<UIImageButton>().hoverSprite = "01_p04";
		topTitle.rightButton.GetComponent<UIImageButton>().pressedSprite = "01_p04a";
		topTitle.rightButton.GetComponent<UIImageButton>().disabledSprite = "01_p04a";
		topTitle.leftButton.GetComponent<UIImageButton>().normalSprite = "01_p04";
		topTitle.leftButton.GetComponent<UIImageButton>().hoverSprite = "01_p04";
		topTitle.leftButton.GetComponent<UIImageButton>().pressedSprite = "01_p04a";
		topTitle.leftButton.GetComponent<UIImageButton>().disabledSprite = "01_p04a";
		topTitle.rightButton.transform.FindChild("Background").GetComponent<UISprite>().spriteName = "01_p04";
		topTitle.leftButton.transform.FindChild("Background").GetComponent<UISprite>().spriteName = "01_p04";
		if (leftBtn != null)
		{
			topTitle.leftButton.transform.FindChild("Sprite").GetComponent<UISprite>().spriteName = leftBtn;
			topTitle.leftButton.transform.FindChild("Background").GetComponent<UISprite>().spriteName = "01_p04";
		}
		else
		{
			topTitle.leftButton.gameObject.SetActive(false);
		}
		if (rightBtn != null)
		{
			topTitle.rightButton.transform.FindChild("Sprite").GetComponent<UISprite>().spriteName = rightBtn;
			topTitle.rightButton.transform.FindChild("Background").GetComponent<UISprite>().spriteName = "01_p04";
		}
		else
		{
			topTitle.rightButton.gameObject.SetActive(false);
		}
		// Indices depend on which callbacks exist: left alone gets 0, right alone gets 0, both
		// give left 0 and right 1.
		if (leftCallback != null)
		{
			topTitle.callbacks.Add(leftCallback);
			MainUIGeneral.AddUIButtonMessageEx(topTitle.leftButton.gameObject, topTitle.gameObject, "BtnCallback", UIButtonMessageEx.Trigger.OnClick, topTitle.callbacks.Count - 1);
		}
		if (rightCallback != null)
		{
			topTitle.callbacks.Add(rightCallback);
			MainUIGeneral.AddUIButtonMessageEx(topTitle.rightButton.gameObject, topTitle.gameObject, "BtnCallback", UIButtonMessageEx.Trigger.OnClick, topTitle.callbacks.Count - 1);
		}
		return topTitle.AniBotton = topTitle;
	}

	/// <summary>
	/// Generic builder for any prefab path. It sets AniBotton, not AniTop, so EnabelAnchor treats
	/// the result as a bottom bar. When titleSprite is true, the sprite title is disabled and the
	/// text label stays, which is the opposite of what the name suggests.
	/// </summary>
	public static UIGeneralTopTitle ShowCustomTopTitle(GameObject parent, string prefabPath, string title, string leftBtn, UIGeneralTopTitle.BtnCallBack leftMsg, string rightBtn, UIGeneralTopTitle.BtnCallBack rightMsg, string Name = null, bool titleSprite = true)
	{
		GameObject gameObject = NGUITools.AddChild(parent, Resources.Load(prefabPath) as GameObject);
		UIGeneralTopTitle topTitle = gameObject.GetComponent<UIGeneralTopTitle>();
		// Both buttons are configured through UTTBtnClicked as in ShowTopTitle, right first, with
		// the same rule that a null label hides the button.
		topTitle.AniBotton = gameObject.GetComponent<UIGeneralTopTitle>();
		topTitle.title.text = title;
		if (!titleSprite)
		{
			topTitle.title.enabled = false;
		}
		else
		{
			topTitle.TitleName.enabled = false;
		}
		if (rightBtn == null)
		{
			topTitle.ActiveBtn(false, false);
		}
		else
		{
			topTitle.rightBtnLabel.text = rightBtn;
			MainUIGeneral.AddUIButtonMessage(topTitle.rightButton.gameObject, gameObject, "UTTBtnClicked", UIButtonMessage.Trigger.OnClick);
			MainUIGeneral.AddDoubleClickPreventer(topTitle.rightButton.gameObject);
			// Bottom bars get no Escape binding, so only top bars answer the key.
			if (!prefabPath.Contains("Bottom_Ani"))
			{
				KeyBindButton keyBindButton = topTitle.rightButton.gameObject.AddComponent<KeyBindButton>();
				keyBindButton.Initialize(gameObject, KeyCode.Escape);
			}
			topTitle.right = rightMsg;
		}
		if (leftBtn == null)
		{
			topTitle.ActiveBtn(true, false);
		}
		else
		{
			topTitle.leftBtnLabel.text = leftBtn;
			MainUIGeneral.AddUIButtonMessage(topTitle.leftButton.gameObject, gameObject, "UTTBtnClicked", UIButtonMessage.Trigger.OnClick);
			MainUIGeneral.AddDoubleClickPreventer(topTitle.leftButton.gameObject);
			topTitle.left = leftMsg;
		}
		topTitle.SetUpButton(topTitle.leftButton.gameObject, prefabPath);
		topTitle.SetUpButton(topTitle.rightButton.gameObject, prefabPath);
		topTitle.TitleName.gameObject.SetActive(true);
		// A null Name hides the title sprite object entirely. Otherwise the sprite is set even
		// when titleSprite has disabled its component.
		if (Name != null)
		{
			if (CommonData.lang == CommonData.Lang.TW)
			{
				topTitle.TitleName.atlas = topTitle.atlasname[0];
			}
			if (CommonData.lang == CommonData.Lang.CN)
			{
				topTitle.TitleName.atlas = topTitle.atlasname[1];
			}
			if (CommonData.lang == CommonData.Lang.EN)
			{
				topTitle.TitleName.atlas = topTitle.atlasname[2];
			}
			topTitle.TitleName.spriteName = Name;
			topTitle.TitleName.MakePixelPerfect();
		}
		else
		{
			topTitle.TitleName.gameObject.SetActive(false);
		}
		return topTitle;
	}

	/// <summary>
	/// Same flow as ShowCustomTopTitle, but it marks the result as a top bar through AniTop and
	/// stores combat for EnabelAnchor.
	/// </summary>
	public static UIGeneralTopTitle ShowCombatCoinTopTitle(GameObject parent, string prefabPath, string title, string leftBtn, UIGeneralTopTitle.BtnCallBack leftMsg, string rightBtn, UIGeneralTopTitle.BtnCallBack rightMsg, string Name, bool titleSprite = true, bool combat = false)
	{
		GameObject gameObject = NGUITools.AddChild(parent, Resources.Load(prefabPath) as GameObject);
		UIGeneralTopTitle topTitle = gameObject.GetComponent<UIGeneralTopTitle>();
		topTitle.AniTop = gameObject.GetComponent<UIGeneralTopTitle>();
		topTitle.title.text = title;
		topTitle.Combat = combat;
		if (!titleSprite)
		{
			topTitle.title.enabled = false;
		}
		else
		{
			topTitle.TitleName.enabled = false;
		}
		if (rightBtn == null)
		{
			topTitle.ActiveBtn(false, false);
		}
		else
		{
			topTitle.rightBtnLabel.text = rightBtn;
			MainUIGeneral.AddUIButtonMessage(topTitle.rightButton.gameObject, gameObject, "UTTBtnClicked", UIButtonMessage.Trigger.OnClick);
			MainUIGeneral.AddDoubleClickPreventer(topTitle.rightButton.gameObject);
			if (!prefabPath.Contains("Bottom_Ani"))
			{
				KeyBindButton keyBindButton = topTitle.rightButton.gameObject.AddComponent<KeyBindButton>();
				keyBindButton.Initialize(gameObject, KeyCode.Escape);
			}
			topTitle.right = rightMsg;
		}
		if (leftBtn == null)
		{
			topTitle.ActiveBtn(true, false);
		}
		else
		{
			topTitle.leftBtnLabel.text = leftBtn;
			MainUIGeneral.AddUIButtonMessage(topTitle.leftButton.gameObject, gameObject, "UTTBtnClicked", UIButtonMessage.Trigger.OnClick);
			MainUIGeneral.AddDoubleClickPreventer(topTitle.leftButton.gameObject);
			topTitle.left = leftMsg;
		}
		topTitle.SetUpButton(topTitle.leftButton.gameObject, prefabPath);
		topTitle.SetUpButton(topTitle.rightButton.gameObject, prefabPath);
		topTitle.TitleName.gameObject.SetActive(true);
		if (Name != null)
		{
			if (CommonData.lang == CommonData.Lang.TW)
			{
				topTitle.TitleName.atlas = topTitle.atlasname[0];
			}
			if (CommonData.lang == CommonData.Lang.CN)
			{
				topTitle.TitleName.atlas = topTitle.atlasname[1];
			}
			if (CommonData.lang == CommonData.Lang.EN)
			{
				topTitle.TitleName.atlas = topTitle.atlasname[2];
			}
			topTitle.TitleName.spriteName = Name;
			topTitle.TitleName.MakePixelPerfect();
		}
		else
		{
			topTitle.TitleName.gameObject.SetActive(false);
		}
		return topTitle;
	}

	/// <summary>
	/// Builds a battle header with up to three tabs (General, Fragment, All) wired to
	/// OnSurpassBtnClick, plus an optional right button. The left button is always hidden at the
	/// end. Tabs carry Camp 1, 2 and 3 in field order.
	/// </summary>
	public static UIGeneralTopTitle ShowCustomBattleTopTitle(GameObject parent, string prefabPath, string title, string rightBtn, UIGeneralTopTitle.BtnCallBack rightMsg, string[] Btns, UIGeneralTopTitle.BtnCallBack[] BtnMsgs, string Name, bool titleSprite = false, bool hideBtn2 = false)
	{
		GameObject gameObject = NGUITools.AddChild(parent, Resources.Load(prefabPath) as GameObject);
		UIGeneralTopTitle topTitle = gameObject.GetComponent<UIGeneralTopTitle>();
		topTitle.AniTop = gameObject.GetComponent<UIGeneralTopTitle>();
		// The text label is hidden here. The titleSprite branch below then decides which title
		// shows, and it runs after the atlas and sprite are set.
		topTitle.title.enabled = false;
		topTitle.title.text = title;
		topTitle.transform.localPosition = new Vector3(0f, 70f, 0f);
		topTitle.SetUpButton(topTitle.leftButton.gameObject, "UILocal/Prefabs/Top_Ani");
		topTitle.SetUpButton(topTitle.rightButton.gameObject, "UILocal/Prefabs/Top_Ani");
		topTitle.TitleName.gameObject.SetActive(true);
		if (CommonData.lang == CommonData.Lang.TW)
		{
			topTitle.TitleName.atlas = topTitle.atlasname[0];
		}
		if (CommonData.lang == CommonData.Lang.CN)
		{
			topTitle.TitleName.atlas = topTitle.atlasname[1];
		}
		if (CommonData.lang == CommonData.Lang.EN)
		{
			topTitle.TitleName.atlas = topTitle.atlasname[2];
		}
		topTitle.TitleName.spriteName = Name;
		topTitle.TitleName.MakePixelPerfect();
		// titleSprite true shows the text label and hides the sprite.
		if (titleSprite)
		{
			topTitle.title.enabled = true;
			topTitle.TitleName.enabled = false;
		}
		else
		{
			topTitle.title.enabled = false;
			topTitle.TitleName.enabled = true;
		}
		if (rightBtn == null)
		{
			topTitle.ActiveBtn(false, false);
		}
		else
		{
			topTitle.rightBtnLabel.text = rightBtn;
			MainUIGeneral.AddUIButtonMessage(topTitle.rightButton.gameObject, gameObject, "UTTBtnClicked", UIButtonMessage.Trigger.OnClick);
			MainUIGeneral.AddDoubleClickPreventer(topTitle.rightButton.gameObject);
			if (!prefabPath.Contains("Bottom_Ani"))
			{
				KeyBindButton keyBindButton = topTitle.rightButton.gameObject.AddComponent<KeyBindButton>();
				keyBindButton.Initialize(gameObject, KeyCode.Escape);
			}
			topTitle.right = rightMsg;
		}
		topTitle.ActiveBtn(true, false);
		// A null Btns hides all three tabs. A length of 0 or 1 matches no branch and leaves the
		// tabs as the prefab has them.
		if (Btns == null)
		{
			topTitle.General.gameObject.SetActive(false);
			topTitle.Fragment.gameObject.SetActive(false);
			topTitle.All.gameObject.SetActive(false);
		}
		else if (Btns.Length > 2)
		{
			// hideBtn2 swaps the Fragment and All fields for good on this instance. With Btns {a,
			// b, c}, the object that was All gets b and is hidden, and the object that was
			// Fragment shows c. Click matching and the course names then follow the swapped
			// fields, while tags keeps the objects in their original order.
			if (hideBtn2)
			{
				BattlePageTag fragment = topTitle.Fragment;
				topTitle.Fragment = topTitle.All;
				topTitle.All = fragment;
			}
			topTitle.General.gameObject.SetActive(true);
			topTitle.General.label.text = Btns[0];
			topTitle.General.Camp = 1;
			MainUIGeneral.AddUIButtonMessage(topTitle.General.gameObject, gameObject, "OnSurpassBtnClick", UIButtonMessage.Trigger.OnClick);
			MainUIGeneral.AddDoubleClickPreventer(topTitle.General.gameObject);
			MainUIGeneral.AddCourseButton(topTitle.General.gameObject, "UIPageTop", "General");
			MainUIGeneral.AddUIButtonSoundPlayer(topTitle.General.gameObject, "Sound/UI/UI_gear");
			topTitle.Fragment.gameObject.SetActive(!hideBtn2);
			topTitle.Fragment.label.text = Btns[1];
			topTitle.Fragment.Camp = 2;
			MainUIGeneral.AddUIButtonMessage(topTitle.Fragment.gameObject, gameObject, "OnSurpassBtnClick", UIButtonMessage.Trigger.OnClick);
			MainUIGeneral.AddDoubleClickPreventer(topTitle.Fragment.gameObject);
			MainUIGeneral.AddCourseButton(topTitle.Fragment.gameObject, "UIPageTop", "Fragment");
			MainUIGeneral.AddUIButtonSoundPlayer(topTitle.Fragment.gameObject, "Sound/UI/UI_gear");
			topTitle.All.gameObject.SetActive(true);
			topTitle.All.label.text = Btns[2];
			topTitle.All.Camp = 3;
			MainUIGeneral.AddUIButtonMessage(topTitle.All.gameObject, gameObject, "OnSurpassBtnClick", UIButtonMessage.Trigger.OnClick);
			MainUIGeneral.AddDoubleClickPreventer(topTitle.All.gameObject);
			MainUIGeneral.AddCourseButton(topTitle.All.gameObject, "UIPageTop", "All");
			MainUIGeneral.AddUIButtonSoundPlayer(topTitle.All.gameObject, "Sound/UI/UI_gear");
		}
		else if (Btns.Length > 1)
		{
			topTitle.General.gameObject.SetActive(true);
			topTitle.General.label.text = Btns[0];
			topTitle.General.Camp = 1;
			MainUIGeneral.AddUIButtonMessage(topTitle.General.gameObject, gameObject, "OnSurpassBtnClick", UIButtonMessage.Trigger.OnClick);
			MainUIGeneral.AddDoubleClickPreventer(topTitle.General.gameObject);
			MainUIGeneral.AddCourseButton(topTitle.General.gameObject, "UIPageTop", "General");
			MainUIGeneral.AddUIButtonSoundPlayer(topTitle.General.gameObject, "Sound/UI/UI_gear");
			topTitle.Fragment.gameObject.SetActive(true);
			topTitle.Fragment.label.text = Btns[1];
			topTitle.Fragment.Camp = 2;
			MainUIGeneral.AddUIButtonMessage(topTitle.Fragment.gameObject, gameObject, "OnSurpassBtnClick", UIButtonMessage.Trigger.OnClick);
			MainUIGeneral.AddDoubleClickPreventer(topTitle.Fragment.gameObject);
			MainUIGeneral.AddCourseButton(topTitle.Fragment.gameObject, "UIPageTop", "Fragment");
			MainUIGeneral.AddUIButtonSoundPlayer(topTitle.Fragment.gameObject, "Sound/UI/UI_gear");
			topTitle.All.gameObject.SetActive(false);
		}
		// Without delegates the tabs still send OnSurpassBtnClick, but no selection changes and no
		// callback runs.
		if (BtnMsgs == null)
		{
			return topTitle;
		}
		// The first tab is marked selected only when delegates are given. A one-element array
		// assigns nothing.
		if (BtnMsgs.Length > 2)
		{
			topTitle.OnPressGeneral = BtnMsgs[0];
			topTitle.OnPressFragment = BtnMsgs[1];
			topTitle.OnPressAll = BtnMsgs[2];
			topTitle.General.Selected = true;
			topTitle.Fragment.Selected = false;
			topTitle.All.Selected = false;
		}
		else if (BtnMsgs.Length > 1)
		{
			topTitle.OnPressGeneral = BtnMsgs[0];
			topTitle.OnPressFragment = BtnMsgs[1];
			topTitle.General.Selected = true;
			topTitle.Fragment.Selected = false;
		}
		return topTitle;
	}

	/// <summary>
	/// Battle header with Equipment, Evolution and Other tabs routed to OnGuideBtnClick. Btns and
	/// BtnMsgs must both be non-null because their Length is read directly.
	/// </summary>
	public static UIGeneralTopTitle ShowClassBattleTopTitle(GameObject parent, string prefabPath, string title, string rightBtn, UIGeneralTopTitle.BtnCallBack rightMsg, string[] Btns, UIGeneralTopTitle.BtnCallBack[] BtnMsgs, string Name, bool titleSprite = false)
	{
		GameObject gameObject = NGUITools.AddChild(parent, Resources.Load(prefabPath) as GameObject);
		UIGeneralTopTitle topTitle = gameObject.GetComponent<UIGeneralTopTitle>();
		topTitle.AniTop = gameObject.GetComponent<UIGeneralTopTitle>();
		topTitle.title.enabled = false;
		topTitle.title.text = title;
		topTitle.SetUpButton(topTitle.leftButton.gameObject, "UILocal/Prefabs/Top_Ani");
		topTitle.SetUpButton(topTitle.rightButton.gameObject, "UILocal/Prefabs/Top_Ani");
		topTitle.TitleName.gameObject.SetActive(true);
		if (CommonData.lang == CommonData.Lang.TW)
		{
			topTitle.TitleName.atlas = topTitle.atlasname[0];
		}
		if (CommonData.lang == CommonData.Lang.CN)
		{
			topTitle.TitleName.atlas = topTitle.atlasname[1];
		}
		if (CommonData.lang == CommonData.Lang.EN)
		{
			topTitle.TitleName.atlas = topTitle.atlasname[2];
		}
		topTitle.TitleName.spriteName = Name;
		topTitle.TitleName.MakePixelPerfect();
		if (titleSprite)
		{
			topTitle.title.enabled = true;
			topTitle.TitleName.enabled = false;
		}
		else
		{
			topTitle.title.enabled = false;
			topTitle.TitleName.enabled = true;
		}
		if (rightBtn == null)
		{
			topTitle.ActiveBtn(false, false);
		}
		else
		{
			topTitle.rightBtnLabel.text = rightBtn;
			MainUIGeneral.AddUIButtonMessage(topTitle.rightButton.gameObject, gameObject, "UTTBtnClicked", UIButtonMessage.Trigger.OnClick);
			MainUIGeneral.AddDoubleClickPreventer(topTitle.rightButton.gameObject);
			if (!prefabPath.Contains("Bottom_Ani"))
			{
				KeyBindButton keyBindButton = topTitle.rightButton.gameObject.AddComponent<KeyBindButton>();
				keyBindButton.Initialize(gameObject, KeyCode.Escape);
			}
			topTitle.right = rightMsg;
		}
		topTitle.ActiveBtn(true, false);
		// With fewer than two entries, the tabs keep their prefab state but still have labels or
		// delegates missing.
		if (Btns.Length > 2)
		{
			topTitle.Equipment.gameObject.SetActive(true);
			topTitle.Equipment.label.text = Btns[0];
			topTitle.Equipment.Camp = 1;
			MainUIGeneral.AddUIButtonMessage(topTitle.Equipment.gameObject, gameObject, "OnGuideBtnClick", UIButtonMessage.Trigger.OnClick);
			MainUIGeneral.AddDoubleClickPreventer(topTitle.Equipment.gameObject);
			MainUIGeneral.AddCourseButton(topTitle.Equipment.gameObject, "UIPageTop", "Equipment");
			MainUIGeneral.AddUIButtonSoundPlayer(topTitle.Equipment.gameObject, "Sound/UI/UI_gear");
			topTitle.Evolution.gameObject.SetActive(true);
			topTitle.Evolution.label.text = Btns[1];
			topTitle.Evolution.Camp = 2;
			MainUIGeneral.AddUIButtonMessage(topTitle.Evolution.gameObject, gameObject, "OnGuideBtnClick", UIButtonMessage.Trigger.OnClick);
			MainUIGeneral.AddDoubleClickPreventer(topTitle.Evolution.gameObject);
			MainUIGeneral.AddCourseButton(topTitle.Evolution.gameObject, "UIPageTop", "Evolution");
			MainUIGeneral.AddUIButtonSoundPlayer(topTitle.Evolution.gameObject, "Sound/UI/UI_gear");
			topTitle.Other.gameObject.SetActive(true);
			topTitle.Other.label.text = Btns[2];
			topTitle.Other.Camp = 2;
			MainUIGeneral.AddUIButtonMessage(topTitle.Other.gameObject, gameObject, "OnGuideBtnClick", UIButtonMessage.Trigger.OnClick);
			MainUIGeneral.AddDoubleClickPreventer(topTitle.Other.gameObject);
			MainUIGeneral.AddCourseButton(topTitle.Other.gameObject, "UIPageTop", "Other");
			MainUIGeneral.AddUIButtonSoundPlayer(topTitle.Other.gameObject, "Sound/UI/UI_gear");
		}
		else if (Btns.Length > 1)
		{
			topTitle.Equipment.gameObject.SetActive(true);
			topTitle.Equipment.label.text = Btns[0];
			topTitle.Equipment.Camp = 1;
			MainUIGeneral.AddUIButtonMessage(topTitle.Equipment.gameObject, gameObject, "OnGuideBtnClick", UIButtonMessage.Trigger.OnClick);
			MainUIGeneral.AddDoubleClickPreventer(topTitle.Equipment.gameObject);
			MainUIGeneral.AddCourseButton(topTitle.Equipment.gameObject, "UIPageTop", "Equipment");
			MainUIGeneral.AddUIButtonSoundPlayer(topTitle.Equipment.gameObject, "Sound/UI/UI_gear");
			topTitle.Evolution.gameObject.SetActive(true);
			topTitle.Evolution.label.text = Btns[1];
			topTitle.Evolution.Camp = 2;
			MainUIGeneral.AddUIButtonMessage(topTitle.Evolution.gameObject, gameObject, "OnGuideBtnClick", UIButtonMessage.Trigger.OnClick);
			MainUIGeneral.AddDoubleClickPreventer(topTitle.Evolution.gameObject);
			MainUIGeneral.AddCourseButton(topTitle.Evolution.gameObject, "UIPageTop", "Evolution");
			MainUIGeneral.AddUIButtonSoundPlayer(topTitle.Evolution.gameObject, "Sound/UI/UI_gear");
			topTitle.Other.gameObject.SetActive(false);
		}
		// Delegates are taken in order. A shorter array leaves the later tab delegates null.
		if (BtnMsgs.Length > 2)
		{
			topTitle.OnPressEquipment = BtnMsgs[0];
			topTitle.OnPressEvolution = BtnMsgs[1];
			topTitle.OnPressOther = BtnMsgs[2];
		}
		else if (BtnMsgs.Length > 1)
		{
			topTitle.OnPressEquipment = BtnMsgs[0];
			topTitle.OnPressEvolution = BtnMsgs[1];
		}
		// Equipment is marked selected whatever the array lengths are.
		topTitle.Equipment.Selected = true;
		topTitle.Evolution.Selected = false;
		topTitle.Other.Selected = false;
		return topTitle;
	}

	/// <summary>
	/// Runs only when Main.Instance exists, and is deferred by one frame through CDaemon. The bar's
	/// buttons then slide down into place over 0.2 seconds.
	/// </summary>
	private void Start()
	{
		if (Main.Instance != null)
		{
			// Buttons are set even when hidden. For a screen 1280 wide, LeftBtn jumps to (-640,
			// 120, -5) and tweens to (-640, 0, -5).
			CDaemon.CallAfterOneFrame(delegate
			{
				if (this.AllBtns != null)
				{
					TweenPosition.Begin(this.AllBtns, 0.2f, Vector3.zero);
				}
				if (this.LeftBtn != null)
				{
					this.LeftBtn.gameObject.transform.localPosition = new Vector3(-Main.Instance.GetGameeScreenSize().x / 2f, 120f, -5f);
					TweenPosition.Begin(this.LeftBtn.gameObject, 0.2f, new Vector3(-Main.Instance.GetGameeScreenSize().x / 2f, 0f, -5f));
				}
				if (this.RightBtn != null)
				{
					this.RightBtn.gameObject.transform.localPosition = new Vector3(Main.Instance.GetGameeScreenSize().x / 2f, 120f, -5f);
					TweenPosition.Begin(this.RightBtn.gameObject, 0.2f, new Vector3(Main.Instance.GetGameeScreenSize().x / 2f, 0f, -5f));
				}
			});
		}
	}

	/// <summary>
	/// Turns off the UIAnchor on the bar's root and on each referenced part, so NGUI no longer
	/// repositions them and the offsets below stay in place. Every non-null part named here must
	/// carry a UIAnchor, or GetComponent returns null and the access throws.
	/// </summary>
	private void EnabelAnchor()
	{
		if (this.AniTop != null)
		{
			if (this.AniTop.GetComponent<UIAnchor>() != null)
			{
				this.AniTop.gameObject.GetComponent<UIAnchor>().enabled = false;
			}
			if (this.AniTop.General != null)
			{
				this.AniTop.General.gameObject.GetComponent<UIAnchor>().enabled = false;
			}
			if (this.AniTop.Fragment != null)
			{
				this.AniTop.Fragment.gameObject.GetComponent<UIAnchor>().enabled = false;
			}
			if (this.AniTop.All != null)
			{
				this.AniTop.All.gameObject.GetComponent<UIAnchor>().enabled = false;
			}
			if (this.AniTop.Equipment != null)
			{
				this.AniTop.Equipment.gameObject.GetComponent<UIAnchor>().enabled = false;
			}
			if (this.AniTop.Evolution != null)
			{
				this.AniTop.Evolution.gameObject.GetComponent<UIAnchor>().enabled = false;
			}
			if (this.AniTop.Other != null)
			{
				this.AniTop.Other.gameObject.GetComponent<UIAnchor>().enabled = false;
			}
			if (this.AniTop.rightButton != null)
			{
				this.AniTop.rightButton.gameObject.GetComponent<UIAnchor>().enabled = false;
			}
			if (this.AniTop.leftButton != null)
			{
				this.AniTop.leftButton.gameObject.GetComponent<UIAnchor>().enabled = false;
			}
			if (this.AniTop.LeftBtn != null)
			{
				this.AniTop.LeftBtn.gameObject.GetComponent<UIAnchor>().enabled = false;
			}
		}
		// Applies to bars built through AniBotton, unless they are marked Combat.
		if (!this.Combat && this.AniBotton != null)
		{
			this.AniBotton.gameObject.GetComponent<UIAnchor>().enabled = false;
			this.AniBotton.rightButton.gameObject.GetComponent<UIAnchor>().enabled = false;
			this.AniBotton.leftButton.gameObject.GetComponent<UIAnchor>().enabled = false;
			if (this.AniBotton.LeftBtn != null)
			{
				this.AniBotton.LeftBtn.gameObject.GetComponent<UIAnchor>().enabled = false;
			}
		}
		// A top bar moves down 24 and a bottom bar moves up 78. A bar with both references would
		// get both shifts.
		if (!this.Combat && this.AniTop != null)
		{
			this.AniTop.gameObject.transform.localPosition = new Vector3(this.AniTop.gameObject.transform.localPosition.x, this.AniTop.gameObject.transform.localPosition.y - 24f, this.AniTop.gameObject.transform.localPosition.z);
		}
		if (this.AniBotton != null)
		{
			this.AniBotton.gameObject.transform.localPosition = new Vector3(this.AniBotton.gameObject.transform.localPosition.x, this.AniBotton.gameObject.transform.localPosition.y + 78f, this.AniBotton.gameObject.transform.localPosition.z);
		}
	}

	/// <summary>
	/// Handles tab clicks from ShowCustomBattleTopTitle. It selects the clicked tab, calls its
	/// delegate with false, advances the course step and starts Main's click cooldown.
	/// </summary>
	public void OnSurpassBtnClick(GameObject go)
	{
		// While SelfData.IsClickBtn is true, the click is dropped entirely, including the course
		// step. This handler does not set the flag itself.
		if (!GameApp.Instance.SelfData.IsClickBtn)
		{
			if (go == this.General.gameObject && this.OnPressGeneral != null)
			{
				this.General.Selected = true;
				this.Fragment.Selected = false;
				this.All.Selected = false;
				this.OnPressGeneral(false);
			}
			else if (go == this.Fragment.gameObject && this.OnPressFragment != null)
			{
				// A locked Fragment tab still runs its delegate, but the selection stays on
				// General.
				if (this.Fragment.Locked)
				{
					this.General.Selected = true;
					this.Fragment.Selected = false;
				}
				else
				{
					this.General.Selected = false;
					this.Fragment.Selected = true;
				}
				this.All.Selected = false;
				this.OnPressFragment(false);
			}
			else if (go == this.All.gameObject && this.OnPressAll != null)
			{
				this.General.Selected = false;
				this.Fragment.Selected = false;
				this.All.Selected = true;
				this.OnPressAll(false);
			}
			// The course step advances for any clicked object that carries a CourseButton, even if
			// no delegate matched.
			CourseButton courseButton = (!(go == null)) ? go.GetComponent<CourseButton>() : null;
			if (courseButton != null)
			{
				CourseManager.Instance.NextStep(courseButton);
			}
			if (Main.Instance != null)
			{
				Main.Instance.BtnClickCD();
			}
		}
	}

	/// <summary>
	/// Tab handler for ShowClassBattleTopTitle, with the same matching as OnSurpassBtnClick but
	/// without the lock case.
	/// </summary>
	private void OnGuideBtnClick(GameObject go)
	{
		if (!GameApp.Instance.SelfData.IsClickBtn)
		{
			if (go == this.Equipment.gameObject && this.OnPressEquipment != null)
			{
				this.Equipment.Selected = true;
				this.Evolution.Selected = false;
				this.Other.Selected = false;
				this.OnPressEquipment(false);
			}
			else if (go == this.Evolution.gameObject && this.OnPressEvolution != null)
			{
				this.Equipment.Selected = false;
				this.Evolution.Selected = true;
				this.Other.Selected = false;
				this.OnPressEvolution(false);
			}
			else if (go == this.Other.gameObject && this.OnPressOther != null)
			{
				this.Equipment.Selected = false;
				this.Evolution.Selected = false;
				this.Other.Selected = true;
				this.OnPressOther(false);
			}
			// The flag is set after any accepted click, even when no tab matched. Nothing in this
			// class sets it back to false.
			GameApp.Instance.SelfData.IsClickBtn = true;
			if (Main.Instance != null)
			{
				Main.Instance.BtnClickCD();
			}
		}
	}

	/// <summary>
	/// left true picks leftButton and false picks rightButton. active shows or hides its object.
	/// </summary>
	public void ActiveBtn(bool left, bool active)
	{
		UIImageButton uiimageButton = (!left) ? this.rightButton : this.leftButton;
		uiimageButton.gameObject.SetActive(active);
	}

	/// <summary>
	/// Any source other than rightButton is treated as the left button and gets left(false). The
	/// right button gets right(true). The course step runs first.
	/// </summary>
	public void UTTBtnClicked(GameObject src)
	{
		if (CourseManager.Instance != null)
		{
			CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
		}
		if (this.rightButton != null)
		{
			if (src == this.rightButton.gameObject)
			{
				if (this.right != null)
				{
					this.right(true);
				}
			}
			else if (this.left != null)
			{
				this.left(false);
			}
		}
		else if (this.left != null)
		{
			this.left(false);
		}
	}

	/// <summary>
	/// value must be an object[] whose last element converts to an int index into callbacks. An
	/// index outside the list, or a null entry, is ignored silently.
	/// </summary>
	private void BtnCallback(object value)
	{
		object[] args = value as object[];
		int callbackIndex = Convert.ToInt32((value as object[]).Last<object>());
		if (callbackIndex >= 0 && callbackIndex < this.callbacks.Count && this.callbacks[callbackIndex] != null)
		{
			this.callbacks[callbackIndex]();
		}
	}

	/// <summary>
	/// Buttons on a path containing Bottom_Ani register under UIPageBottom, the rest under
	/// UIPageTop. Any button that is not leftButton is treated as the right button: it is renamed
	/// and gets the cancel sound.
	/// </summary>
	public void SetUpButton(GameObject button, string path)
	{
		string tag = "UIPageTop";
		if (path.Contains("Bottom_Ani"))
		{
			tag = "UIPageBottom";
		}
		if (button == this.leftButton.gameObject)
		{
			MainUIGeneral.AddCourseButton(button, tag, "LeftBtn");
		}
		else
		{
			MainUIGeneral.AddCourseButton(button, tag, "RightBtn");
			button.name = "Image Button02";
			MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundCancel);
		}
	}

	/// <summary>
	/// Registers LeftBtn or RightBtn as a course step under the caller's tag, which the ShowTop
	/// methods take from the parent's name.
	/// </summary>
	public void SetUpBtn(GameObject button, string name)
	{
		string tag = name;
		if (button == this.LeftBtn.gameObject)
		{
			MainUIGeneral.AddCourseButton(button, tag, "LeftBtn");
		}
		else
		{
			MainUIGeneral.AddCourseButton(button, tag, "RightBtn");
		}
	}

	/// <summary>
	/// Drops the references to the widgets, then passes the instance to
	/// MRelease.ClearAllObjectPoint.
	/// </summary>
	private void OnDestroy()
	{
		this.leftButton = null;
		this.rightButton = null;
		this.title = null;
		this.leftBtnLabel = null;
		this.rightBtnLabel = null;
		this.leftSmallLabel = null;
		this.rightSmallLabel = null;
		MRelease.ClearAllObjectPoint(this);
	}
}
