/*
 * Builds a reward panel from the GameSettings FirstNightPresent values: three reward slots, a 3D
 * character model and localized text, all set up in Start. Close and GotoBuy both destroy the
 * model, show the top frame's dialog box again and remove the panel; Close returns to MainPage,
 * while GotoBuy plays the tween in reverse and then opens StoreCoinSelectPage. The ToDay toggle
 * stores a per-account PlayerPrefs flag. When IsShowBtn is set and that flag is 1, Start removes
 * the panel before building anything.
 */
using Game;
using UnityEngine;

public class FirstBuyGold : MonoBehaviour
{
	public UILabel RoleTalkLabel;

	public UILabel Title;

	public UIButton CloseBtn;

	public UILabel[] InfoLable;

	public DragRewardItem[] Item;

	public UIButton BuyBtn;

	public UILabel BuyText;

	public TweenScale ts;

	public GameObject RoleObj;

	public UIButton ToDayBtn;

	public UISprite OkorNo;

	public UILabel ToDayText;

	public UIButtonMessage btnMsg;

	public UITexture GiveWordTexture;

	public bool IsShowBtn;

	private bool IsShow;

	private GameObject model;

	/// <summary>
	/// The key includes the account ID, so account 42 reads "42_DailyShowFirstBuy". Unity's GetInt
	/// returns 0 for a key never written.
	/// </summary>
	public static int DailyShowFirstBuy
	{
		get
		{
			return PlayerPrefs.GetInt(string.Format("{0}_DailyShowFirstBuy", new object[1] { GameApp.Instance.SelfData.AccountID }));
		}
		set
		{
			// Writes only when LoginPage.portalAccountId is nonzero; otherwise the assignment is
			// dropped and the stored value stays as it was.
			if (LoginPage.portalAccountId != 0)
			{
				PlayerPrefs.SetInt(string.Format("{0}_DailyShowFirstBuy", new object[1] { GameApp.Instance.SelfData.AccountID }), value);
			}
		}
	}

	private void Start()
	{
		// Negating half the screen size on each axis places the button at the bottom-left, e.g.
		// 1280x720 gives (-640, -360, 0).
		ToDayBtn.transform.localPosition = new Vector3((0f - Main.Instance.GetGameeScreenSize().x) / 2f, (0f - Main.Instance.GetGameeScreenSize().y) / 2f, 0f);
		// Skipping happens only when the toggle is offered (IsShowBtn) and was ticked on an
		// earlier visit. It returns before ShowRole, so no model or camera change needs undoing.
		if (IsShowBtn && DailyShowFirstBuy == 1)
		{
			Object.Destroy(base.gameObject);
			Main.Instance.PageManager.PopPagesTo(0);
			Main.Instance.PageManager.PushPage("MainPage");
			return;
		}
		ShowRole();
		RoleTalkLabel.text = CommonData.Instance.TranslatedString(5066216);
		Item[0].CoinObj.SetActive(false);
		// Slot 0 always shows a card for RewardID1, the same ID used for the 3D model in ShowRole.
		CardButton firstRewardButton = NGUITools.AddChild(Item[0].IconPos, Resources.Load("UILocal/Prefabs/CardButton") as GameObject).GetComponent<CardButton>();
		firstRewardButton.ShowCardButton(MainUIGeneral.GenerateDefaultCard(GameSettings.Instance.FirstNightPresent("RewardID1")));
		Item[0].InfoLabel.text = "X" + GameSettings.Instance.FirstNightPresent("RewardCount1");
		firstRewardButton.dontAddCardButtonEvent = true;
		// Type 1 replaces the coin icon with a card; types 4 and 3 only swap the coin sprite; any
		// other type keeps the prefab's coin as it is. The count label is set in every case.
		if (GameSettings.Instance.FirstNightPresent("RewardType2") == 1)
		{
			Item[1].CoinObj.SetActive(false);
			CardButton secondRewardButton = NGUITools.AddChild(Item[1].IconPos, Resources.Load("UILocal/Prefabs/CardButton") as GameObject).GetComponent<CardButton>();
			secondRewardButton.ShowCardButton(MainUIGeneral.GenerateDefaultCard(GameSettings.Instance.FirstNightPresent("RewardID2")));
			secondRewardButton.dontAddCardButtonEvent = true;
		}
		else if (GameSettings.Instance.FirstNightPresent("RewardType2") == 4)
		{
			Item[1].coinSprite.spriteName = "kf_n1_p006";
		}
		else if (GameSettings.Instance.FirstNightPresent("RewardType2") == 3)
		{
			Item[1].coinSprite.spriteName = "kf_n1_p005";
		}
		Item[1].InfoLabel.text = "X" + GameSettings.Instance.FirstNightPresent("RewardCount2");
		if (GameSettings.Instance.FirstNightPresent("RewardType3") == 1)
		{
			Item[2].CoinObj.SetActive(false);
			NGUITools.AddChild(Item[2].IconPos, Resources.Load("UILocal/Prefabs/CardButton") as GameObject).GetComponent<CardButton>().ShowCardButton(MainUIGeneral.GenerateDefaultCard(GameSettings.Instance.FirstNightPresent("RewardID3")));
		}
		else if (GameSettings.Instance.FirstNightPresent("RewardType3") == 4)
		{
			Item[2].coinSprite.spriteName = "kf_n1_p006";
		}
		else if (GameSettings.Instance.FirstNightPresent("RewardType3") == 3)
		{
			Item[2].coinSprite.spriteName = "kf_n1_p005";
		}
		Item[2].InfoLabel.text = "X" + GameSettings.Instance.FirstNightPresent("RewardCount3");
		Title.text = CommonData.Instance.TranslatedString(GameSettings.Instance.FirstNightPresent("Title"));
		EventDelegate.Add(CloseBtn.onClick, Close);
		EventDelegate.Add(BuyBtn.onClick, GotoBuy);
		EventDelegate.Add(ToDayBtn.onClick, CheckOkorNo);
		ToDayText.text = CommonData.Instance.TranslatedString(5064106);
		if (!IsShowBtn)
		{
			ToDayBtn.gameObject.SetActive(false);
		}
		BuyText.text = CommonData.Instance.TranslatedString(5066215);
		InfoLable[0].text = CommonData.Instance.TranslatedString(5066214);
		InfoLable[1].text = CommonData.Instance.TranslatedString(5066410);
		InfoLable[2].text = CommonData.Instance.TranslatedString(5066411);
		InfoLable[3].text = CommonData.Instance.TranslatedString(5066412);
		// RewardCount2 and RewardCount3 fill the first and second placeholders of the translated
		// text.
		InfoLable[4].text = string.Format(MainUIGeneral.FormatString(CommonData.Instance.TranslatedString(5066413)), GameSettings.Instance.FirstNightPresent("RewardCount2"), GameSettings.Instance.FirstNightPresent("RewardCount3"));
		// The default language value is treated like CN; every other language loads the _EN
		// texture.
		if (CommonData.lang == default(CommonData.Lang) || CommonData.lang == CommonData.Lang.CN)
		{
			GiveWordTexture.mainTexture = Resources.Load("Texture/UI/kf_n1_pt0023") as Texture2D;
		}
		else
		{
			GiveWordTexture.mainTexture = Resources.Load("Texture/UI/kf_n1_pt0023_EN") as Texture2D;
		}
	}

	/// <summary>
	/// Switches to the model camera and hides the dialog box, which Close and GotoBuy re-enable.
	/// </summary>
	private void ShowRole()
	{
		Main.Instance.topFrame.infomodelcamera.enabled = false;
		Main.Instance.topFrame.modelCamera.enabled = true;
		if (Main.Instance.topFrame.dialogBox != null)
		{
			Main.Instance.topFrame.dialogBox.gameObject.SetActive(false);
		}
		AnimationHandler.AnimeID[] data = new AnimationHandler.AnimeID[8]
		{
			AnimationHandler.AnimeID.WAIT,
			AnimationHandler.AnimeID.ATTACK_01,
			AnimationHandler.AnimeID.ATTACK_02,
			AnimationHandler.AnimeID.ATTACK_03,
			AnimationHandler.AnimeID.ATTACK_04,
			AnimationHandler.AnimeID.ATTACK_05,
			AnimationHandler.AnimeID.SKILL,
			AnimationHandler.AnimeID.SKILL_CATCH
		};
		// In the creation callback, the character is stored in model so Close and GotoBuy can
		// destroy it, and btnMsg is pointed at it.
		UICharacter.Create(GameSettings.Instance.FirstNightPresent("RewardID1"), data, delegate(UICharacter uiCharacter)
		{
			uiCharacter.Pose(true, false, false);
			model = uiCharacter.gameObject;
			btnMsg.target = model;
			// Projects the RoleObj anchor through the GUI camera to screen space, then back into
			// model-camera world space. The absolute z is used as depth so the point lands in
			// front of the camera. Only x is kept; y and z are fixed values.
			Vector3 anchorScreenPos = Main.Instance.topFrame.GUI_Camera.WorldToScreenPoint(RoleObj.transform.position);
			Vector3 modelWorldPos = Main.Instance.topFrame.modelCamera.ScreenToWorldPoint(new Vector3(anchorScreenPos.x, anchorScreenPos.y, Mathf.Abs(anchorScreenPos.z)));
			model.transform.localPosition = new Vector3(modelWorldPos.x, -0.47f, -0.6f);
			model.transform.localEulerAngles = new Vector3(0f, CommonData.Instance.GameSettings.GiftHeroOriented);
			model.AddComponent<ModelUse>();
		});
	}

	private void Close()
	{
		Object.Destroy(model);
		if (Main.Instance.topFrame.dialogBox != null)
		{
			Main.Instance.topFrame.dialogBox.gameObject.SetActive(true);
		}
		Object.Destroy(base.gameObject);
		Main.Instance.PageManager.PopPagesTo(0);
		Main.Instance.PageManager.PushPage("MainPage");
	}

	private void GotoBuy()
	{
		Object.Destroy(model);
		if (Main.Instance.topFrame.dialogBox != null)
		{
			Main.Instance.topFrame.dialogBox.gameObject.SetActive(true);
		}
		// Removal is deferred to the tween's onFinished so the closing animation plays before the
		// page change.
		ts.PlayReverse();
		EventDelegate.Add(ts.onFinished, delegate
		{
			Main.Instance.PageManager.PopPagesTo(0);
			Main.Instance.PageManager.PushPage("StoreCoinSelectPage");
			Object.Destroy(base.gameObject);
		});
	}

	/// <summary>
	/// IsShow starts false each time the panel opens, whatever is stored. So the first click always
	/// shows the tick and writes 1, and a second click clears it and writes 0.
	/// </summary>
	private void CheckOkorNo()
	{
		if (!IsShow)
		{
			OkorNo.enabled = true;
			IsShow = true;
			DailyShowFirstBuy = 1;
		}
		else
		{
			OkorNo.enabled = false;
			IsShow = false;
			DailyShowFirstBuy = 0;
		}
	}
}
