using System;
using System.Collections.Generic;
using System.Linq;
using Game;
using UnityEngine;

public class UIGeneralTopTitle : MonoBehaviour
{
	public UIButton LeftBtn;

	public UIButton RightBtn;

	public UISprite RightSprite;

	public List<GameObject> BtnObj;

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

	public BattlePageTag[] tags;

	public BattlePageTag Equipment;

	public BattlePageTag Evolution;

	public BattlePageTag Other;

	public UISprite seperate;

	public UISprite TitleName;

	public UIAtlas[] atlasname;

	private UIGeneralTopTitle AniTop;

	private UIGeneralTopTitle AniBotton;

	private UIGeneralTopTitle.BtnCallBack left;

	private UIGeneralTopTitle.BtnCallBack right;

	private UIGeneralTopTitle.BtnCallBack OnPressGeneral;

	private UIGeneralTopTitle.BtnCallBack OnPressFragment;

	private UIGeneralTopTitle.BtnCallBack OnPressAll;

	private UIGeneralTopTitle.BtnCallBack OnPressEquipment;

	private UIGeneralTopTitle.BtnCallBack OnPressEvolution;

	private UIGeneralTopTitle.BtnCallBack OnPressOther;

	private bool Combat;

	private int BtnType;

	public GameObject State;

	public static bool useAllBackFromItemOneList = false;

	private List<Action> callbacks = new List<Action>();

	public delegate void BtnCallBack(bool left);

	public delegate void btnCallBack();

	private void Awake()
	{
		this.tags = new BattlePageTag[]
		{
			this.General,
			this.Fragment,
			this.All
		};
	}

	public static UIGeneralTopTitle ShowTop(GameObject parent, string titleName, UIGeneralTopTitle.btnCallBack LeftMsg, UIGeneralTopTitle.btnCallBack RightMsg, string[] Btns, string[] Names, List<EventDelegate.Callback> BtnMsgs, int Total, int LastClick, int[] btnID, bool topback = false)
	{
		GameObject gameObject = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/TopTitle") as GameObject);
		// The State indicator is only updated when Main exists. On other scenes it keeps its state
		// from the prefab.
		if (Main.Instance != null)
		{
			gameObject.GetComponent<UIGeneralTopTitle>().State.SetActive(StaterManager.Instance.GetHomeStater(new StaterManager.Type[]
			{
				StaterManager.Type.MainPage
			}));
		}
		UIGeneralTopTitle component = gameObject.GetComponent<UIGeneralTopTitle>();
		component.AniTop = gameObject.GetComponent<UIGeneralTopTitle>();
		gameObject.transform.localPosition = new Vector3(0f, 70f, -60f);
		if (LeftMsg != null)
		{
			component.LeftBtn.onClick.Add(new EventDelegate(delegate()
			{
				LeftMsg();
				GameAudioManager.PlaySound(MainUIGeneral.SoundCancel);
			}));
		}
		else
		{
			component.LeftBtn.gameObject.SetActive(false);
		}
		if (RightMsg != null)
		{
			component.RightBtn.onClick.Add(new EventDelegate(delegate()
			{
				RightMsg();
			}));
		}
		else
		{
			component.RightBtn.gameObject.SetActive(false);
		}
		// Only the left button gets the double-click preventer here. Escape is also bound to the
		// left button below.
		MainUIGeneral.AddDoubleClickPreventer(component.LeftBtn.gameObject);
		component.BtnObj = new List<GameObject>();
		component.title.text = titleName;
		component.SetUpBtn(component.LeftBtn.gameObject, parent.name);
		component.SetUpBtn(component.RightBtn.gameObject, parent.name);
		KeyBindButton keyBindButton = component.LeftBtn.gameObject.AddComponent<KeyBindButton>();
		keyBindButton.Initialize(gameObject, KeyCode.Escape);
		if (topback)
		{
			component.topBackGround.enabled = false;
		}
		if (Total > 0)
		{
			for (int i = 0; i < Total; i++)
			{
				GameObject gameObject2 = NGUITools.AddChild(component.AllBtns, Resources.Load("UILocal/Prefabs/TopTitle_Button") as GameObject);
				component.BtnObj.Add(gameObject2);
				// Btns, Names and BtnMsgs are indexed up to Total - 1, so each must hold at least
				// Total entries.
				gameObject2.GetComponentInChildren<UILabel>().text = Btns[i];
				EventDelegate.Add(gameObject2.GetComponent<UIButton>().onClick, BtnMsgs[i]);
				component.SetUptopBtn(gameObject2, Names[i]);
				gameObject2.GetComponent<TopTitleButtonID>().ID = btnID[i];
				// LastClick is compared with btnID values, not with i. btnID must be at least
				// Total long, and the matching button gets the selected sprite through
				// TopBtnClick.
				if (btnID[i] == LastClick)
				{
					// TopBtnClick walks every button created so far, so earlier buttons are reset
					// and later ones are not yet in BtnObj. The selection stays correct because
					// later buttons start in their default state.
					component.AniTop.TopBtnClick(LastClick);
				}
			}
		}
		return component;
	}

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
		UIGeneralTopTitle component = gameObject.GetComponent<UIGeneralTopTitle>();
		component.AniTop = gameObject.GetComponent<UIGeneralTopTitle>();
		gameObject.transform.localPosition = new Vector3(0f, 70f, -60f);
		if (LeftMsg != null)
		{
			component.LeftBtn.onClick.Add(new EventDelegate(delegate()
			{
				LeftMsg();
				GameAudioManager.PlaySound(MainUIGeneral.SoundCancel);
			}));
		}
		else
		{
			component.LeftBtn.gameObject.SetActive(false);
		}
		if (RightMsg != null)
		{
			component.RightBtn.onClick.Add(new EventDelegate(delegate()
			{
				RightMsg();
			}));
		}
		else
		{
			component.RightBtn.gameObject.SetActive(false);
		}
		MainUIGeneral.AddDoubleClickPreventer(component.LeftBtn.gameObject);
		component.BtnObj = new List<GameObject>();
		component.title.text = titleName;
		component.SetUpBtn(component.LeftBtn.gameObject, parent.name);
		component.SetUpBtn(component.RightBtn.gameObject, parent.name);
		KeyBindButton keyBindButton = component.LeftBtn.gameObject.AddComponent<KeyBindButton>();
		keyBindButton.Initialize(gameObject, KeyCode.Escape);
		if (topback)
		{
			component.topBackGround.enabled = false;
		}
		if (Total > 0)
		{
			for (int i = 0; i < Total; i++)
			{
				GameObject gameObject2 = NGUITools.AddChild(component.AllBtns, Resources.Load("UILocal/Prefabs/TopTitle_Button") as GameObject);
				component.BtnObj.Add(gameObject2);
				gameObject2.GetComponentInChildren<UILabel>().text = Btns[i];
				EventDelegate.Add(gameObject2.GetComponent<UIButton>().onClick, BtnMsgs[i]);
				component.SetUptopBtn(gameObject2, Names[i]);
				// In this overload LastClick is a position in the list, not a button ID. The
				// matching button is greyed through isEnabled, not given the selected sprite.
				if (i == LastClick)
				{
					gameObject2.GetComponent<UIButton>().isEnabled = false;
				}
			}
		}
		return component;
	}

	public static UIGeneralTopTitle ShowTopForAtlas(GameObject parent, string titleName, UIGeneralTopTitle.btnCallBack LeftMsg, UIGeneralTopTitle.btnCallBack RightMsg, string[] Btns, string[] Names, List<EventDelegate.Callback> BtnMsgs, int Total, int LastClick, bool topback = false)
	{
		GameObject gameObject = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/TopTitle") as GameObject);
		UIGeneralTopTitle component = gameObject.GetComponent<UIGeneralTopTitle>();
		component.AniTop = gameObject.GetComponent<UIGeneralTopTitle>();
		gameObject.transform.localPosition = new Vector3(0f, 70f, -60f);
		if (LeftMsg != null)
		{
			component.LeftBtn.onClick.Add(new EventDelegate(delegate()
			{
				LeftMsg();
				GameAudioManager.PlaySound(MainUIGeneral.SoundCancel);
			}));
		}
		else
		{
			component.LeftBtn.gameObject.SetActive(false);
		}
		if (RightMsg != null)
		{
			component.RightBtn.onClick.Add(new EventDelegate(delegate()
			{
				RightMsg();
			}));
		}
		else
		{
			component.RightBtn.gameObject.SetActive(false);
		}
		MainUIGeneral.AddDoubleClickPreventer(component.LeftBtn.gameObject);
		component.BtnObj = new List<GameObject>();
		component.title.text = titleName;
		component.SetUpBtn(component.LeftBtn.gameObject, parent.name);
		component.SetUpBtn(component.RightBtn.gameObject, parent.name);
		KeyBindButton keyBindButton = component.LeftBtn.gameObject.AddComponent<KeyBindButton>();
		keyBindButton.Initialize(gameObject, KeyCode.Escape);
		if (topback)
		{
			component.topBackGround.enabled = false;
		}
		if (Total > 0)
		{
			// Odd count: buttons are resized to 175 by 70 and spaced 180 apart starting at -175 *
			// (Total / 2). For Total 3 that gives x = -175, 5 and 185.
			if (Total % 2 != 0)
			{
				int num = 0;
				if (Total > 1)
				{
					num = Total / 2;
				}
				for (int i = 0; i < Total; i++)
				{
					GameObject gameObject2 = NGUITools.AddChild(component.AllBtns, Resources.Load("UILocal/Prefabs/TopTitle_Button") as GameObject);
					component.BtnObj.Add(gameObject2);
					gameObject2.transform.localPosition = new Vector3(-175 * num + 180 * i, -85f, 20f);
					gameObject2.GetComponentInChildren<UISprite>().width = 175;
					gameObject2.GetComponentInChildren<UISprite>().height = 70;
					gameObject2.GetComponentInChildren<UILabel>().text = Btns[i];
					EventDelegate.Add(gameObject2.GetComponent<UIButton>().onClick, BtnMsgs[i]);
					component.SetUptopBtn(gameObject2, Names[i]);
					if (i == LastClick)
					{
						// OnTopBtnClick indexes BtnObj by position, and only the buttons up to and
						// including i exist at this point. That is enough because number equals i.
						component.AniTop.OnTopBtnClick(LastClick);
					}
				}
			}
			else
			{
				int num2 = 0;
				if (Total > 1)
				{
					num2 = Total / 2;
				}
				for (int j = 0; j < Total; j++)
				{
					GameObject gameObject3 = NGUITools.AddChild(component.AllBtns, Resources.Load("UILocal/Prefabs/TopTitle_Button") as GameObject);
					component.BtnObj.Add(gameObject3);
					// Even count: buttons are centred on x = 0 with a 180 spacing. For Total 4,
					// -180 * 3 / 2 is -270 under integer division, giving -270, -90, 90 and 270.
					// The unused num2 does not affect this.
					gameObject3.transform.localPosition = new Vector3(-180 * (Total - 1) / 2 + 180 * j, -85f, -5f);
					gameObject3.GetComponentInChildren<UILabel>().text = Btns[j];
					EventDelegate.Add(gameObject3.GetComponent<UIButton>().onClick, BtnMsgs[j]);
					component.SetUptopBtn(gameObject3, Names[j]);
					if (j == LastClick)
					{
						gameObject3.GetComponent<UIButton>().isEnabled = false;
					}
				}
			}
		}
		return component;
	}

	public void SetUptopBtn(GameObject button, string name)
	{
		string tag = "UIPageTop";
		MainUIGeneral.AddCourseButton(button, tag, name);
		MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundGear);
	}

	public void TopBtnClick(int id)
	{
		for (int i = 0; i < this.BtnObj.Count; i++)
		{
			// Every button is first reset to clickable with the normal sprite, so exactly one ends
			// up selected after each call.
			this.BtnObj[i].GetComponent<UIButton>().isEnabled = true;
			this.BtnObj[i].GetComponent<BoxCollider>().enabled = true;
			this.BtnObj[i].GetComponent<UIButton>().normalSprite = "kf_n1_p030";
			this.BtnObj[i].GetComponent<UIButton>().hoverSprite = "kf_n1_p030";
			// Only a button whose TopTitleButtonID matches gets the selected sprite and loses its
			// collider. With no match, every button is left clickable in its normal state.
			if (id == this.BtnObj[i].GetComponent<TopTitleButtonID>().ID)
			{
				this.BtnObj[i].GetComponent<BoxCollider>().enabled = false;
				this.BtnObj[i].GetComponent<UIButton>().normalSprite = "kf_n1_p031";
				this.BtnObj[i].GetComponent<UIButton>().hoverSprite = "kf_n1_p031";
			}
		}
	}

	/// <summary>
	/// number is a position in BtnObj. It must be between 0 and Count - 1, or the indexing after
	/// the loop throws.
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

	public void EnabledAllBtn()
	{
		for (int i = 0; i < this.BtnObj.Count; i++)
		{
			this.BtnObj[i].GetComponent<UIButton>().isEnabled = true;
		}
	}

	public static UIGeneralTopTitle ShowTopTitle(GameObject parent, string title, string leftBtn, UIGeneralTopTitle.BtnCallBack leftMsg, string rightBtn, UIGeneralTopTitle.BtnCallBack rightMsg, string Name, bool CheckPanel = false)
	{
		GameObject gameObject = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/Top_Ani") as GameObject);
		UIGeneralTopTitle component = gameObject.GetComponent<UIGeneralTopTitle>();
		component.AniTop = gameObject.GetComponent<UIGeneralTopTitle>();
		component.title.text = title;
		gameObject.transform.localPosition = new Vector3(0f, 70f, 0f);
		// CheckPanel chooses between the text title and the image title. When false, the label is
		// hidden and TitleName is shown.
		if (!CheckPanel)
		{
			component.title.enabled = false;
		}
		else
		{
			component.TitleName.enabled = false;
		}
		if (leftBtn == null)
		{
			component.ActiveBtn(true, false);
		}
		else
		{
			component.leftBtnLabel.text = leftBtn;
			MainUIGeneral.AddUIButtonMessage(component.leftButton.gameObject, gameObject, "UTTBtnClicked", UIButtonMessage.Trigger.OnClick);
			MainUIGeneral.AddDoubleClickPreventer(component.leftButton.gameObject);
			component.left = leftMsg;
		}
		if (rightBtn == null)
		{
			component.ActiveBtn(false, false);
		}
		else
		{
			component.rightBtnLabel.text = rightBtn;
			MainUIGeneral.AddUIButtonMessage(component.rightButton.gameObject, gameObject, "UTTBtnClicked", UIButtonMessage.Trigger.OnClick);
			MainUIGeneral.AddDoubleClickPreventer(component.rightButton.gameObject);
			KeyBindButton keyBindButton = component.rightButton.gameObject.AddComponent<KeyBindButton>();
			// On this prefab, Escape is bound to the right button, not the left one.
			keyBindButton.Initialize(gameObject, KeyCode.Escape);
			component.right = rightMsg;
		}
		component.SetUpButton(component.leftButton.gameObject, "UILocal/Prefabs/Top_Ani");
		component.SetUpButton(component.rightButton.gameObject, "UILocal/Prefabs/Top_Ani");
		component.TitleName.gameObject.SetActive(true);
		// atlasname is expected to hold the language atlases in the order TW, CN, EN. For any
		// other language, the atlas set in the prefab is kept.
		if (CommonData.lang == CommonData.Lang.TW)
		{
			component.TitleName.atlas = component.atlasname[0];
		}
		if (CommonData.lang == CommonData.Lang.CN)
		{
			component.TitleName.atlas = component.atlasname[1];
		}
		if (CommonData.lang == CommonData.Lang.EN)
		{
			component.TitleName.atlas = component.atlasname[2];
		}
		component.TitleName.spriteName = Name;
		// Resizes the sprite to the native size of the named sprite, which can change after the
		// atlas is swapped.
		component.TitleName.MakePixelPerfect();
		return component;
	}

	public static UIGeneralTopTitle ShowTopBar(GameObject parent, string title, string[] btnSprites, Action[] btnCallbacks, Action backCallback)
	{
		GameObject gameObject = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/Top_Surpass") as GameObject);
		UIGeneralTopTitle component = gameObject.GetComponent<UIGeneralTopTitle>();
		component.title.text = title;
		component.leftSmallLabel.enabled = (component.rightSmallLabel.enabled = false);
		BattlePageTag[] array = component.tags;
		foreach (BattlePageTag battlePageTag in array)
		{
			battlePageTag.gameObject.SetActive(false);
		}
		int num = -1;
		string[] array2 = btnSprites;
		foreach (string spriteName in array2)
		{
			// The index is advanced before the bounds check, so sprites beyond the number of tags
			// are skipped silently. With three tags and five sprites, only the first three get a
			// tab.
			if (++num < component.tags.Length)
			{
				component.tags[num].gameObject.SetActive(true);
				component.tags[num].GetComponentsInChildren<UISprite>().Last<UISprite>().spriteName = spriteName;
				// btnCallbacks is indexed in step with btnSprites, so it must be at least as long
				// as the number of tags actually used. The callback index stored on the button is
				// its position in callbacks, which is num here only because the tags are added
				// before the back button.
				component.callbacks.Add(btnCallbacks[num]);
				// The stored index is callbacks.Count - 1, the slot just filled, so BtnCallback
				// finds this exact action when the tab is clicked.
				MainUIGeneral.AddUIButtonMessageEx(component.tags[num].gameObject, component.gameObject, "BtnCallback", UIButtonMessageEx.Trigger.OnClick, component.callbacks.Count - 1);
			}
		}
		if (backCallback != null)
		{
			// The back callback is appended after all tab callbacks, so its index is one past the
			// last used tag.
			component.callbacks.Add(backCallback);
			MainUIGeneral.AddUIButtonMessageEx(component.rightButton.gameObject, component.gameObject, "BtnCallback", UIButtonMessageEx.Trigger.OnClick, component.callbacks.Count - 1);
		}
		// AniTop is set to the bar itself, so EnabelAnchor treats this bar as the top bar.
		return component.AniTop = component;
	}

	public static UIGeneralTopTitle ShowBottomBar(GameObject parent, string leftBtn, Action leftCallback, string rightBtn = null, Action rightCallback = null)
	{
		GameObject gameObject = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/Bottom_Ani") as GameObject);
		UIGeneralTopTitle component = gameObject.GetComponent<UIGeneralTopTitle>();
		UILabel uilabel = component.title;
		bool enabled;
		component.rightSmallLabel.enabled = (component.leftSmallLabel.enabled = (uilabel.enabled = (enabled = false)));
		component.rightButton.GetComponent<UIImageButton>().normalSprite = "01_p04";
		component.rightButton.GetComponent<UIImageButton>().hoverSprite = "01_p04";
		component.rightButton.GetComponent<UIImageButton>().pressedSprite = "01_p04a";
		component.rightButton.GetComponent<UIImageButton>().disabledSprite = "01_p04a";
		component.leftButton.GetComponent<UIImageButton>().normalSprite = "01_p04";
		component.leftButton.GetComponent<UIImageButton>().hoverSprite = "01_p04";
		component.leftButton.GetComponent<UIImageButton>().pressedSprite = "01_p04a";
		component.leftButton.GetComponent<UIImageButton>().disabledSprite = "01_p04a";
		component.rightButton.transform.FindChild("Background").GetComponent<UISprite>().spriteName = "01_p04";
		component.leftButton.transform.FindChild("Background").GetComponent<UISprite>().spriteName = "01_p04";
		if (leftBtn != null)
		{
			component.leftButton.transform.FindChild("Sprite").GetComponent<UISprite>().spriteName = leftBtn;
			component.leftButton.transform.FindChild("Background").GetComponent<UISprite>().spriteName = "01_p04";
		}
		else
		{
			component.leftButton.gameObject.SetActive(false);
		}
		if (rightBtn != null)
		{
			component.rightButton.transform.FindChild("Sprite").GetComponent<UISprite>().spriteName = rightBtn;
			component.rightButton.transform.FindChild("Background").GetComponent<UISprite>().spriteName = "01_p04";
		}
		else
		{
			component.rightButton.gameObject.SetActive(false);
		}
		if (leftCallback != null)
		{
			// Left is added before right, so with both present left gets index 0 and right gets
			// index 1. With only a right callback, right gets index 0.
			component.callbacks.Add(leftCallback);
			MainUIGeneral.AddUIButtonMessageEx(component.leftButton.gameObject, component.gameObject, "BtnCallback", UIButtonMessageEx.Trigger.OnClick, component.callbacks.Count - 1);
		}
		if (rightCallback != null)
		{
			component.callbacks.Add(rightCallback);
			MainUIGeneral.AddUIButtonMessageEx(component.rightButton.gameObject, component.gameObject, "BtnCallback", UIButtonMessageEx.Trigger.OnClick, component.callbacks.Count - 1);
		}
		// Marks this bar as a bottom bar, so EnabelAnchor raises it by 78 instead of lowering it
		// by 24.
		return component.AniBotton = component;
	}

	public static UIGeneralTopTitle ShowCustomTopTitle(GameObject parent, string prefabPath, string title, string leftBtn, UIGeneralTopTitle.BtnCallBack leftMsg, string rightBtn, UIGeneralTopTitle.BtnCallBack rightMsg, string Name = null, bool titleSprite = true)
	{
		GameObject gameObject = NGUITools.AddChild(parent, Resources.Load(prefabPath) as GameObject);
		UIGeneralTopTitle component = gameObject.GetComponent<UIGeneralTopTitle>();
		// Although this is a custom top title, it is recorded as AniBotton. EnabelAnchor therefore
		// moves it up by 78 and disables anchors on both of its image buttons.
		component.AniBotton = gameObject.GetComponent<UIGeneralTopTitle>();
		component.title.text = title;
		if (!titleSprite)
		{
			component.title.enabled = false;
		}
		else
		{
			component.TitleName.enabled = false;
		}
		if (rightBtn == null)
		{
			component.ActiveBtn(false, false);
		}
		else
		{
			component.rightBtnLabel.text = rightBtn;
			MainUIGeneral.AddUIButtonMessage(component.rightButton.gameObject, gameObject, "UTTBtnClicked", UIButtonMessage.Trigger.OnClick);
			MainUIGeneral.AddDoubleClickPreventer(component.rightButton.gameObject);
			// Bottom bars get no Escape binding, so only the top bar reacts to the key.
			if (!prefabPath.Contains("Bottom_Ani"))
			{
				KeyBindButton keyBindButton = component.rightButton.gameObject.AddComponent<KeyBindButton>();
				keyBindButton.Initialize(gameObject, KeyCode.Escape);
			}
			component.right = rightMsg;
		}
		if (leftBtn == null)
		{
			component.ActiveBtn(true, false);
		}
		else
		{
			component.leftBtnLabel.text = leftBtn;
			MainUIGeneral.AddUIButtonMessage(component.leftButton.gameObject, gameObject, "UTTBtnClicked", UIButtonMessage.Trigger.OnClick);
			MainUIGeneral.AddDoubleClickPreventer(component.leftButton.gameObject);
			component.left = leftMsg;
		}
		component.SetUpButton(component.leftButton.gameObject, prefabPath);
		component.SetUpButton(component.rightButton.gameObject, prefabPath);
		component.TitleName.gameObject.SetActive(true);
		if (Name != null)
		{
			if (CommonData.lang == CommonData.Lang.TW)
			{
				component.TitleName.atlas = component.atlasname[0];
			}
			if (CommonData.lang == CommonData.Lang.CN)
			{
				component.TitleName.atlas = component.atlasname[1];
			}
			if (CommonData.lang == CommonData.Lang.EN)
			{
				component.TitleName.atlas = component.atlasname[2];
			}
			component.TitleName.spriteName = Name;
			component.TitleName.MakePixelPerfect();
		}
		else
		{
			component.TitleName.gameObject.SetActive(false);
		}
		return component;
	}

	public static UIGeneralTopTitle ShowCombatCoinTopTitle(GameObject parent, string prefabPath, string title, string leftBtn, UIGeneralTopTitle.BtnCallBack leftMsg, string rightBtn, UIGeneralTopTitle.BtnCallBack rightMsg, string Name, bool titleSprite = true, bool combat = false)
	{
		GameObject gameObject = NGUITools.AddChild(parent, Resources.Load(prefabPath) as GameObject);
		UIGeneralTopTitle component = gameObject.GetComponent<UIGeneralTopTitle>();
		component.AniTop = gameObject.GetComponent<UIGeneralTopTitle>();
		component.title.text = title;
		// Combat stops EnabelAnchor from disabling the bottom anchors and from applying the
		// 24-unit shift to the top bar.
		component.Combat = combat;
		if (!titleSprite)
		{
			component.title.enabled = false;
		}
		else
		{
			component.TitleName.enabled = false;
		}
		if (rightBtn == null)
		{
			component.ActiveBtn(false, false);
		}
		else
		{
			component.rightBtnLabel.text = rightBtn;
			MainUIGeneral.AddUIButtonMessage(component.rightButton.gameObject, gameObject, "UTTBtnClicked", UIButtonMessage.Trigger.OnClick);
			MainUIGeneral.AddDoubleClickPreventer(component.rightButton.gameObject);
			if (!prefabPath.Contains("Bottom_Ani"))
			{
				KeyBindButton keyBindButton = component.rightButton.gameObject.AddComponent<KeyBindButton>();
				keyBindButton.Initialize(gameObject, KeyCode.Escape);
			}
			component.right = rightMsg;
		}
		if (leftBtn == null)
		{
			component.ActiveBtn(true, false);
		}
		else
		{
			component.leftBtnLabel.text = leftBtn;
			MainUIGeneral.AddUIButtonMessage(component.leftButton.gameObject, gameObject, "UTTBtnClicked", UIButtonMessage.Trigger.OnClick);
			MainUIGeneral.AddDoubleClickPreventer(component.leftButton.gameObject);
			component.left = leftMsg;
		}
		component.SetUpButton(component.leftButton.gameObject, prefabPath);
		component.SetUpButton(component.rightButton.gameObject, prefabPath);
		component.TitleName.gameObject.SetActive(true);
		if (Name != null)
		{
			if (CommonData.lang == CommonData.Lang.TW)
			{
				component.TitleName.atlas = component.atlasname[0];
			}
			if (CommonData.lang == CommonData.Lang.CN)
			{
				component.TitleName.atlas = component.atlasname[1];
			}
			if (CommonData.lang == CommonData.Lang.EN)
			{
				component.TitleName.atlas = component.atlasname[2];
			}
			component.TitleName.spriteName = Name;
			component.TitleName.MakePixelPerfect();
		}
		else
		{
			component.TitleName.gameObject.SetActive(false);
		}
		return component;
	}

	public static UIGeneralTopTitle ShowCustomBattleTopTitle(GameObject parent, string prefabPath, string title, string rightBtn, UIGeneralTopTitle.BtnCallBack rightMsg, string[] Btns, UIGeneralTopTitle.BtnCallBack[] BtnMsgs, string Name, bool titleSprite = false, bool hideBtn2 = false)
	{
		GameObject gameObject = NGUITools.AddChild(parent, Resources.Load(prefabPath) as GameObject);
		UIGeneralTopTitle component = gameObject.GetComponent<UIGeneralTopTitle>();
		component.AniTop = gameObject.GetComponent<UIGeneralTopTitle>();
		component.title.enabled = false;
		component.title.text = title;
		component.transform.localPosition = new Vector3(0f, 70f, 0f);
		component.SetUpButton(component.leftButton.gameObject, "UILocal/Prefabs/Top_Ani");
		component.SetUpButton(component.rightButton.gameObject, "UILocal/Prefabs/Top_Ani");
		component.TitleName.gameObject.SetActive(true);
		if (CommonData.lang == CommonData.Lang.TW)
		{
			component.TitleName.atlas = component.atlasname[0];
		}
		if (CommonData.lang == CommonData.Lang.CN)
		{
			component.TitleName.atlas = component.atlasname[1];
		}
		if (CommonData.lang == CommonData.Lang.EN)
		{
			component.TitleName.atlas = component.atlasname[2];
		}
		component.TitleName.spriteName = Name;
		component.TitleName.MakePixelPerfect();
		if (titleSprite)
		{
			component.title.enabled = true;
			component.TitleName.enabled = false;
		}
		else
		{
			component.title.enabled = false;
			component.TitleName.enabled = true;
		}
		if (rightBtn == null)
		{
			component.ActiveBtn(false, false);
		}
		else
		{
			component.rightBtnLabel.text = rightBtn;
			MainUIGeneral.AddUIButtonMessage(component.rightButton.gameObject, gameObject, "UTTBtnClicked", UIButtonMessage.Trigger.OnClick);
			MainUIGeneral.AddDoubleClickPreventer(component.rightButton.gameObject);
			if (!prefabPath.Contains("Bottom_Ani"))
			{
				KeyBindButton keyBindButton = component.rightButton.gameObject.AddComponent<KeyBindButton>();
				keyBindButton.Initialize(gameObject, KeyCode.Escape);
			}
			component.right = rightMsg;
		}
		component.ActiveBtn(true, false);
		if (Btns == null)
		{
			component.General.gameObject.SetActive(false);
			component.Fragment.gameObject.SetActive(false);
			component.All.gameObject.SetActive(false);
		}
		else if (Btns.Length > 2)
		{
			if (hideBtn2)
			{
				// Swapping the Fragment and All references makes the Btns[1] text, camp 2 and the
				// Fragment course name land on the object the prefab calls All, while the middle
				// object is hidden below. Every later use of Fragment and All, including
				// OnSurpassBtnClick and EnabelAnchor, follows the swapped references.
				BattlePageTag fragment = component.Fragment;
				component.Fragment = component.All;
				component.All = fragment;
			}
			component.General.gameObject.SetActive(true);
			component.General.label.text = Btns[0];
			component.General.Camp = 1;
			MainUIGeneral.AddUIButtonMessage(component.General.gameObject, gameObject, "OnSurpassBtnClick", UIButtonMessage.Trigger.OnClick);
			MainUIGeneral.AddDoubleClickPreventer(component.General.gameObject);
			MainUIGeneral.AddCourseButton(component.General.gameObject, "UIPageTop", "General");
			MainUIGeneral.AddUIButtonSoundPlayer(component.General.gameObject, "Sound/UI/UI_gear");
			// When hideBtn2 is set, this hides the object that is now referenced as Fragment, the
			// one that was All before the swap.
			component.Fragment.gameObject.SetActive(!hideBtn2);
			component.Fragment.label.text = Btns[1];
			component.Fragment.Camp = 2;
			MainUIGeneral.AddUIButtonMessage(component.Fragment.gameObject, gameObject, "OnSurpassBtnClick", UIButtonMessage.Trigger.OnClick);
			MainUIGeneral.AddDoubleClickPreventer(component.Fragment.gameObject);
			MainUIGeneral.AddCourseButton(component.Fragment.gameObject, "UIPageTop", "Fragment");
			MainUIGeneral.AddUIButtonSoundPlayer(component.Fragment.gameObject, "Sound/UI/UI_gear");
			component.All.gameObject.SetActive(true);
			component.All.label.text = Btns[2];
			component.All.Camp = 3;
			MainUIGeneral.AddUIButtonMessage(component.All.gameObject, gameObject, "OnSurpassBtnClick", UIButtonMessage.Trigger.OnClick);
			MainUIGeneral.AddDoubleClickPreventer(component.All.gameObject);
			MainUIGeneral.AddCourseButton(component.All.gameObject, "UIPageTop", "All");
			MainUIGeneral.AddUIButtonSoundPlayer(component.All.gameObject, "Sound/UI/UI_gear");
		}
		else if (Btns.Length > 1)
		{
			component.General.gameObject.SetActive(true);
			component.General.label.text = Btns[0];
			component.General.Camp = 1;
			MainUIGeneral.AddUIButtonMessage(component.General.gameObject, gameObject, "OnSurpassBtnClick", UIButtonMessage.Trigger.OnClick);
			MainUIGeneral.AddDoubleClickPreventer(component.General.gameObject);
			MainUIGeneral.AddCourseButton(component.General.gameObject, "UIPageTop", "General");
			MainUIGeneral.AddUIButtonSoundPlayer(component.General.gameObject, "Sound/UI/UI_gear");
			component.Fragment.gameObject.SetActive(true);
			component.Fragment.label.text = Btns[1];
			component.Fragment.Camp = 2;
			MainUIGeneral.AddUIButtonMessage(component.Fragment.gameObject, gameObject, "OnSurpassBtnClick", UIButtonMessage.Trigger.OnClick);
			MainUIGeneral.AddDoubleClickPreventer(component.Fragment.gameObject);
			MainUIGeneral.AddCourseButton(component.Fragment.gameObject, "UIPageTop", "Fragment");
			MainUIGeneral.AddUIButtonSoundPlayer(component.Fragment.gameObject, "Sound/UI/UI_gear");
			component.All.gameObject.SetActive(false);
		}
		// Without BtnMsgs the tabs are still shown and labelled, but OnSurpassBtnClick ignores
		// them because every OnPress field stays null.
		if (BtnMsgs == null)
		{
			return component;
		}
		// Only the first three callbacks are used. A length of 0 or 1 leaves every tab without a
		// handler and no tab selected.
		if (BtnMsgs.Length > 2)
		{
			component.OnPressGeneral = BtnMsgs[0];
			component.OnPressFragment = BtnMsgs[1];
			component.OnPressAll = BtnMsgs[2];
			component.General.Selected = true;
			component.Fragment.Selected = false;
			component.All.Selected = false;
		}
		else if (BtnMsgs.Length > 1)
		{
			component.OnPressGeneral = BtnMsgs[0];
			component.OnPressFragment = BtnMsgs[1];
			component.General.Selected = true;
			component.Fragment.Selected = false;
		}
		return component;
	}

	public static UIGeneralTopTitle ShowClassBattleTopTitle(GameObject parent, string prefabPath, string title, string rightBtn, UIGeneralTopTitle.BtnCallBack rightMsg, string[] Btns, UIGeneralTopTitle.BtnCallBack[] BtnMsgs, string Name, bool titleSprite = false)
	{
		GameObject gameObject = NGUITools.AddChild(parent, Resources.Load(prefabPath) as GameObject);
		UIGeneralTopTitle component = gameObject.GetComponent<UIGeneralTopTitle>();
		component.AniTop = gameObject.GetComponent<UIGeneralTopTitle>();
		component.title.enabled = false;
		component.title.text = title;
		component.SetUpButton(component.leftButton.gameObject, "UILocal/Prefabs/Top_Ani");
		component.SetUpButton(component.rightButton.gameObject, "UILocal/Prefabs/Top_Ani");
		component.TitleName.gameObject.SetActive(true);
		if (CommonData.lang == CommonData.Lang.TW)
		{
			component.TitleName.atlas = component.atlasname[0];
		}
		if (CommonData.lang == CommonData.Lang.CN)
		{
			component.TitleName.atlas = component.atlasname[1];
		}
		if (CommonData.lang == CommonData.Lang.EN)
		{
			component.TitleName.atlas = component.atlasname[2];
		}
		component.TitleName.spriteName = Name;
		component.TitleName.MakePixelPerfect();
		if (titleSprite)
		{
			component.title.enabled = true;
			component.TitleName.enabled = false;
		}
		else
		{
			component.title.enabled = false;
			component.TitleName.enabled = true;
		}
		if (rightBtn == null)
		{
			component.ActiveBtn(false, false);
		}
		else
		{
			component.rightBtnLabel.text = rightBtn;
			MainUIGeneral.AddUIButtonMessage(component.rightButton.gameObject, gameObject, "UTTBtnClicked", UIButtonMessage.Trigger.OnClick);
			MainUIGeneral.AddDoubleClickPreventer(component.rightButton.gameObject);
			if (!prefabPath.Contains("Bottom_Ani"))
			{
				KeyBindButton keyBindButton = component.rightButton.gameObject.AddComponent<KeyBindButton>();
				keyBindButton.Initialize(gameObject, KeyCode.Escape);
			}
			component.right = rightMsg;
		}
		component.ActiveBtn(true, false);
		if (Btns.Length > 2)
		{
			component.Equipment.gameObject.SetActive(true);
			component.Equipment.label.text = Btns[0];
			component.Equipment.Camp = 1;
			MainUIGeneral.AddUIButtonMessage(component.Equipment.gameObject, gameObject, "OnGuideBtnClick", UIButtonMessage.Trigger.OnClick);
			MainUIGeneral.AddDoubleClickPreventer(component.Equipment.gameObject);
			MainUIGeneral.AddCourseButton(component.Equipment.gameObject, "UIPageTop", "Equipment");
			MainUIGeneral.AddUIButtonSoundPlayer(component.Equipment.gameObject, "Sound/UI/UI_gear");
			component.Evolution.gameObject.SetActive(true);
			component.Evolution.label.text = Btns[1];
			component.Evolution.Camp = 2;
			MainUIGeneral.AddUIButtonMessage(component.Evolution.gameObject, gameObject, "OnGuideBtnClick", UIButtonMessage.Trigger.OnClick);
			MainUIGeneral.AddDoubleClickPreventer(component.Evolution.gameObject);
			MainUIGeneral.AddCourseButton(component.Evolution.gameObject, "UIPageTop", "Evolution");
			MainUIGeneral.AddUIButtonSoundPlayer(component.Evolution.gameObject, "Sound/UI/UI_gear");
			component.Other.gameObject.SetActive(true);
			component.Other.label.text = Btns[2];
			component.Other.Camp = 2;
			MainUIGeneral.AddUIButtonMessage(component.Other.gameObject, gameObject, "OnGuideBtnClick", UIButtonMessage.Trigger.OnClick);
			MainUIGeneral.AddDoubleClickPreventer(component.Other.gameObject);
			MainUIGeneral.AddCourseButton(component.Other.gameObject, "UIPageTop", "Other");
			MainUIGeneral.AddUIButtonSoundPlayer(component.Other.gameObject, "Sound/UI/UI_gear");
		}
		else if (Btns.Length > 1)
		{
			component.Equipment.gameObject.SetActive(true);
			component.Equipment.label.text = Btns[0];
			component.Equipment.Camp = 1;
			MainUIGeneral.AddUIButtonMessage(component.Equipment.gameObject, gameObject, "OnGuideBtnClick", UIButtonMessage.Trigger.OnClick);
			MainUIGeneral.AddDoubleClickPreventer(component.Equipment.gameObject);
			MainUIGeneral.AddCourseButton(component.Equipment.gameObject, "UIPageTop", "Equipment");
			MainUIGeneral.AddUIButtonSoundPlayer(component.Equipment.gameObject, "Sound/UI/UI_gear");
			component.Evolution.gameObject.SetActive(true);
			component.Evolution.label.text = Btns[1];
			component.Evolution.Camp = 2;
			MainUIGeneral.AddUIButtonMessage(component.Evolution.gameObject, gameObject, "OnGuideBtnClick", UIButtonMessage.Trigger.OnClick);
			MainUIGeneral.AddDoubleClickPreventer(component.Evolution.gameObject);
			MainUIGeneral.AddCourseButton(component.Evolution.gameObject, "UIPageTop", "Evolution");
			MainUIGeneral.AddUIButtonSoundPlayer(component.Evolution.gameObject, "Sound/UI/UI_gear");
			component.Other.gameObject.SetActive(false);
		}
		if (BtnMsgs.Length > 2)
		{
			component.OnPressEquipment = BtnMsgs[0];
			component.OnPressEvolution = BtnMsgs[1];
			component.OnPressOther = BtnMsgs[2];
		}
		else if (BtnMsgs.Length > 1)
		{
			component.OnPressEquipment = BtnMsgs[0];
			component.OnPressEvolution = BtnMsgs[1];
		}
		component.Equipment.Selected = true;
		component.Evolution.Selected = false;
		component.Other.Selected = false;
		return component;
	}

	private void Start()
	{
		if (Main.Instance != null)
		{
			// Waits one frame so anchors and layout have placed the buttons before they are moved.
			// The left and right buttons start 120 units above their final spot and slide down
			// over 0.2 s to the screen edges.
			CDaemon.CallAfterOneFrame(delegate
			{
				if (this.AllBtns != null)
				{
					TweenPosition.Begin(this.AllBtns, 0.2f, Vector3.zero);
				}
				if (this.LeftBtn != null)
				{
					// The x position is half the game screen width, so the buttons sit exactly on
					// the left and right edges.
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
	/// Turns off UIAnchor on the bar and its buttons so the anchors stop overriding the positions,
	/// then shifts the whole bar vertically. Each call moves the bar again, so running it twice
	/// doubles the offset.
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
		if (!this.Combat && this.AniBotton != null)
		{
			// The bottom bar objects are not null-checked, so a bottom bar without a UIAnchor on
			// itself or its buttons throws here.
			this.AniBotton.gameObject.GetComponent<UIAnchor>().enabled = false;
			this.AniBotton.rightButton.gameObject.GetComponent<UIAnchor>().enabled = false;
			this.AniBotton.leftButton.gameObject.GetComponent<UIAnchor>().enabled = false;
			if (this.AniBotton.LeftBtn != null)
			{
				this.AniBotton.LeftBtn.gameObject.GetComponent<UIAnchor>().enabled = false;
			}
		}
		if (!this.Combat && this.AniTop != null)
		{
			this.AniTop.gameObject.transform.localPosition = new Vector3(this.AniTop.gameObject.transform.localPosition.x, this.AniTop.gameObject.transform.localPosition.y - 24f, this.AniTop.gameObject.transform.localPosition.z);
		}
		if (this.AniBotton != null)
		{
			this.AniBotton.gameObject.transform.localPosition = new Vector3(this.AniBotton.gameObject.transform.localPosition.x, this.AniBotton.gameObject.transform.localPosition.y + 78f, this.AniBotton.gameObject.transform.localPosition.z);
		}
	}

	public void OnSurpassBtnClick(GameObject go)
	{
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
				// A locked Fragment tab keeps General highlighted, but OnPressFragment is still
				// called, so that callback decides what happens when the tab is locked.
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
			// The tutorial step is advanced even when no tab matched, for example when the
			// matching OnPress callback is null.
			CourseButton component = (!(go == null)) ? go.GetComponent<CourseButton>() : null;
			if (component != null)
			{
				CourseManager.Instance.NextStep(component);
			}
			if (Main.Instance != null)
			{
				Main.Instance.BtnClickCD();
			}
		}
	}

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
			// The click flag is set here and not in OnSurpassBtnClick. The body runs only while
			// IsClickBtn is false, so it is expected that Main.Instance.BtnClickCD clears the flag
			// again.
			GameApp.Instance.SelfData.IsClickBtn = true;
			if (Main.Instance != null)
			{
				Main.Instance.BtnClickCD();
			}
		}
	}

	public void ActiveBtn(bool left, bool active)
	{
		// left selects leftButton, and active sets whether it is shown. Every call in this file
		// passes false, so it hides that button.
		UIImageButton uiimageButton = (!left) ? this.rightButton : this.leftButton;
		uiimageButton.gameObject.SetActive(active);
	}

	public void UTTBtnClicked(GameObject src)
	{
		if (CourseManager.Instance != null)
		{
			// src.GetComponent is called before any null check, so a null src throws here whenever
			// a CourseManager exists.
			CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
		}
		if (this.rightButton != null)
		{
			// Any source other than the right button, including a null src, is treated as a left
			// click. When rightButton is null, every click goes to left.
			if (src == this.rightButton.gameObject)
			{
				if (this.right != null)
				{
					// The BtnCallBack argument tells the handler which side was pressed: true for
					// right, false for left.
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
	/// Shared click handler for bars built by ShowTopBar and ShowBottomBar. The last element of the
	/// message arguments is the index into callbacks that was registered with the button; an index
	/// out of range or a null entry is ignored rather than thrown.
	/// </summary>
	private void BtnCallback(object value)
	{
		object[] args = value as object[];
		// Reads the index from the last argument, so any extra leading arguments added by the
		// message component do not shift it. A value that cannot be converted to an int throws
		// here.
		int num = Convert.ToInt32((value as object[]).Last<object>());
		if (num >= 0 && num < this.callbacks.Count && this.callbacks[num] != null)
		{
			this.callbacks[num]();
		}
	}

	public void SetUpButton(GameObject button, string path)
	{
		string tag = "UIPageTop";
		if (path.Contains("Bottom_Ani"))
		{
			tag = "UIPageBottom";
		}
		// Only the left button keeps its name. Any other button is treated as the right one, is
		// renamed and gets the cancel sound, which other code may look up by the new name.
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

	public void SetUpBtn(GameObject button, string name)
	{
		// The tutorial tag is the parent's name, so CourseButton lookups depend on the name of the
		// screen object this bar is added to.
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

	private void OnDestroy()
	{
		this.leftButton = null;
		this.rightButton = null;
		this.title = null;
		this.leftBtnLabel = null;
		this.rightBtnLabel = null;
		this.leftSmallLabel = null;
		this.rightSmallLabel = null;
		// References are cleared before the pool release so that no UI components are kept
		// reachable after the bar is destroyed.
		MRelease.ClearAllObjectPoint(this);
	}
}
