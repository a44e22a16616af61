/*
 * Shows one quest row in an activity list and handles its button. ShowItem stores the quest id,
 * fills the labels from CommonData.Instance.QuestTable, then SetUpItem spawns up to three reward
 * icons and SpriteChange picks the button and badge state from the quest's type and status. A
 * click on CheckBtn reaches OnBtnClicked through the message wired in SetupBtn. It either
 * navigates through the OnPushFunction or OnPushBuyMoney callbacks, or claims the reward through
 * MessageHandler.GetQuestReward and then runs showQuestMessage. For countdown quests,
 * setUpReciprocal raises a flag that Update turns into a chain of one-second DoReciprocal
 * coroutines; when the count runs out, the row rebuilds itself through ShowItem.
 */
using UnityEngine;
using Game;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Timers;

public class ComplexActivityContentItem : MonoBehaviour {
	public GameObject CardButton;       //顯示獎勵獎牌的GameObject
	public GameObject RewardSprite;     //顯示獎勵普通Sprite的GameObject

	public UISprite TopBackGround;    //顯示上方背景
	public UISprite BackGround;         //顯示背景
	public UITexture TitleTexture;      //顯示Icon
	public UILabel TitleLabel;          //顯示標題文字

	public UILabel InfoLabel;           //顯示描述文字
	public UILabel ProgressLabel;		//顯示進度文字

	public List<GameObject> IconPostions;  //顯示獎牌或是Sprite的位置
	public List<UILabel> IconAmounts;      //顯示獎牌或是Sprite的數值

	public GameObject CheckBtn;         //檢視按鈕
	public GameObject newPoint;			//新點標記

	public delegate void QuestPushCallBack(string page);
	public delegate void QuestPushToBuy();
	public QuestPushCallBack OnPushFunction;
	public QuestPushToBuy OnPushBuyMoney;
	public QuestPushToBuy OnRefrash;
	public QuestPushToBuy OnReciprocalDone;

	// Quest左方
	public UILabel BtnLabel;			//左邊盒子文字(上方物件)		
	public UISprite BtnSprite;			//左邊盒子背景(上方物件)
	public UISprite ProgressSprite;		//左邊盒子文字(下方物件)
	public UISprite clearSprite;		//左邊盒子文字(下方物件)(已領取)
	public UISprite clearbackground;	//左邊盒子背景(下方物件)(已領取)
	public UISprite cleartitle;			//左邊盒子文字(下方物件)(已領取)

	[HideInInspector]
	public GameObject BackPage;         //最上層活動的GameObject
	[HideInInspector]
	public GameObject BackPanel;        //顯示訊息的GameObject

	public GameObject GoToStoreBtn;     //按下去會跳轉到商城的Button
	public UILabel StoreBtnLabel;       //跳轉商城的按鈕標籤

	/// <summary>
	/// Row index into CommonData.Instance.QuestTable. Every method after ShowItem reads it, so
	/// ShowItem must run before any of them.
	/// </summary>
	int questID;                        // ComplexActivityPage存下來的Parameter，給Function用

	/// <summary>
	/// Sprite names for the non-card rewards, picked by fixed index in ShowRewordSprite: 0 Gold, 1
	/// Silver, 2 Exp, 3 Ticket, 4 Guild.
	/// </summary>
	private string[] RewordIcon = { 
									"kf_button_p031_normal",        //金幣
									"kf_n1_p005",                   //銀幣
									"kf_k01_p10",                   //經驗
									"kf_n1_p019",                   //抽卡券
									"kf_n1_p071",                   //公會
									};

	/// <summary>
	/// Picked by the reward's id minus one, so id 1 selects entry 0 and valid ids are 1 to 4.
	/// </summary>
	private string[] PvpRewordIcon = { 
		"kf_n1_p037_2",                 //勝利點數(大)
		"kf_n1_p037",                   //勝利點數(小)
		"kf_n1_p057",                   //公會勝負號碼牌(勝場)
		"kf_n1_p095"
	};                  //公會勝負號碼牌(敗場)

	/// <summary>
	/// Picked by the reward's id minus one, so valid ids are 1 and 2.
	/// </summary>
	private string[] EscortRewordIcon = { 
		"kf_n1_p110",                   //護送值(可受攻擊護送值)
		"kf_n1_p109"
	};                  //護送值(護送值)

	/// <summary>
	/// Indexed by the integer value of CommonData.lang, so that enum must stay within these three
	/// entries.
	/// </summary>
	private string[] VipRewardIcon = { 
		"kf_title_p65",                 //VIP文字
		"kf_title_p65_cn",              //VIP文字(中文繁體)
		"kf_title_p65"};                     //VIP文字

	/// <summary>
	/// Prefix joined directly to the quest's icon field for Resources.Load; it keeps its trailing
	/// slash because no separator is added.
	/// </summary>
	string LoadTexture = "Texture/Icon/";   //讀取Quest的Icon需要的Path

	/// <summary>
	/// Seconds left on the countdown. DoReciprocal decrements it once per tick.
	/// </summary>
	float m_second;
	bool m_typeReciprocal = false;
	/// <summary>
	/// Set to request one more countdown tick. Update clears it as soon as it starts the coroutine,
	/// so only one tick waits at a time.
	/// </summary>
	private bool m_reciprocal = false;

	/// <summary>
	/// 顯示單一Quest要顯示的資訊
	/// </summary>
	/// <param name="ID">Quest的流水號</param>
	public void ShowItem(int ID, bool reciprocal = false)
	{
		// Both values are stored first because SetUpItem and SpriteChange read them rather than
		// taking parameters.
		m_typeReciprocal = reciprocal;
		questID = ID;
		//顯示標籤文字
		TitleLabel.text = CommonData.Instance.QuestTable[ID].description;
		InfoLabel.text = CommonData.Instance.QuestTable[ID].description;
		//顯示Quest完成進度
		ProgressLabel.text = m_typeReciprocal ? string.Empty : CommonData.Instance.QuestTable[ID].progress + "/" + CommonData.Instance.QuestTable[ID].targetParam2;

		//設定按鈕文字
		SetupBtn(CheckBtn, 5000031, "CheckBtn");

		//添加作用於Button的Function
		EventDelegate.Add(GoToStoreBtn.GetComponent<UIButton>().onClick, new EventDelegate.Callback(BuyGold));
		//設定按鈕文字
		StoreBtnLabel.text = CommonData.Instance.TranslatedString(8000040);

		// Hidden by default. SpriteChange shows it again only for an in-progress OwnGolds quest
		// when the player has less gold than targetParam2.
		GoToStoreBtn.SetActive(false);
        
		//選定Quest後開始設置內部資訊
		SetUpItem();
		//依據完成狀態設定顯示動作
		SpriteChange(reciprocal);
	}

	/// <summary>
	/// 依據Quest完成狀態設定顯示動作
	/// </summary>
	void SpriteChange(bool reciprocal = false)
	{
		// The three sprite states are set to the same name so the button looks the same whether
		// idle, hovered or disabled.
		UIButton button = CheckBtn.GetComponent<UIButton>();
		//獲取活動類別方便直接判別
		Quest.Type type = CommonData.Instance.QuestTable[questID].type;
		//獲取完成狀態
		Quest.Status status = CommonData.Instance.QuestTable[questID].status;
        




		//一般Quest
		if (type == Quest.Type.DailyQuest)
		{
			//已完成
			if (status == Quest.Status.Complete)
			{
				// For daily quests only Complete and Progress get their own look. Every other
				// status falls to the else branch and shows the cleared badge.
				button.normalSprite = button.hoverSprite = button.disabledSprite = "kf_n1_p013";                //設定完成顏色
				TopBackGround.color = new Color(0f, 1f, 0f, 0.5f);                    //設定完成背景
				button.pressedSprite = "kf_n1_p013";
				BtnSprite.spriteName = "kf_n1_p013";
				BtnLabel.text = CommonData.Instance.TranslatedString(5040121);                                //設定顯示文字
				BtnLabel.effectColor = new Color(0f / 255f, 101f / 255f, 34f / 255f, 1f);                     //設定文字顏色
			}

			//進行中
			else if (status == Quest.Status.Progress)
			{
				button.normalSprite = button.hoverSprite = button.disabledSprite = "kf_n1_p014";                //設定進行中顏色
				button.pressedSprite = "kf_n1_p014";
				BtnSprite.spriteName = "kf_n1_p014";
				BtnLabel.text = CommonData.Instance.TranslatedString(5040122);                                //設定顯示文字
				BtnLabel.effectColor = new Color(204f / 255f, 114f / 255f, 0f / 255f, 1f);                    //設定文字顏色
			}
			//已領取
			else
			{
				CheckBtn.SetActive(false);
				ProgressLabel.enabled = false;
				clearbackground.enabled = true;
				cleartitle.enabled = true;
				clearSprite.enabled = true;
			}
		}
		//非一般活動
		else
		{
			//已完成
			if (status == Quest.Status.Complete)
			{
				// For the other quest types, a status that matches none of the four branches
				// leaves the widgets as they were.
				TopBackGround.color = new Color(0f, 0f, 0f, 0.5f);                    //設定完成背景
				BtnLabel.text = CommonData.Instance.TranslatedString(5040121);                                //設定顯示文字
				CheckBtn.SetActive(true);
				ProgressSprite.enabled = false;
				clearSprite.enabled = false;
			}
			//已領取
			else if (status == Quest.Status.Rewarded)
			{
				CheckBtn.SetActive(false);
				ProgressSprite.enabled = false;
				clearSprite.enabled = true;
			}
			//進行中
			else if (status == Quest.Status.Progress)
			{
				// The countdown does not return early, so the OwnGolds check below still runs for
				// the same quest.
				if (m_typeReciprocal)
				{
					// Remaining seconds are the target minus the player's accumulated time, for
					// example 600 - 450 = 150.
					float _time = CommonData.Instance.QuestTable[questID].targetParam2 - Game.PlayerData.Instance.CumulativeTimes;
					setUpReciprocal(_time);
				}
				//是回贈領鑽
				if (CommonData.Instance.QuestTable[questID].targetType == Quest.Target.OwnGolds)
				{
					//判斷金幣是否足夠
					if (Game.GameApp.Instance.SelfData.GoldCoin < CommonData.Instance.QuestTable[questID].targetParam2)
					{
						GoToStoreBtn.SetActive(true);     //若是顯示商店鍵(前往商城)
						CheckBtn.SetActive(false);
						ProgressSprite.enabled = false;
						clearSprite.enabled = false;

					}
					else
					{
						CheckBtn.SetActive(false);        //否則正常顯示(領取)
						ProgressSprite.enabled = true;
						clearSprite.enabled = false;
					}
				}
				//若不是回贈領鑽
				else
				{
					CheckBtn.SetActive(false);            //正常顯示(領取)
					ProgressSprite.enabled = true;
					clearSprite.enabled = false;
				}


			}
			else if (status == Quest.Status.None)
			{
				CheckBtn.SetActive(false);
				ProgressSprite.enabled = true;
				clearSprite.enabled = false;
			}

		}

	}

	/// <summary>
	/// 設定下方獎勵Icon
	/// </summary>
	void SetUpItem()
	{
		// The quest's icon field is appended to LoadTexture. If no such resource exists, the cast
		// gives null and the texture is cleared.
		TitleTexture.mainTexture = Resources.Load(LoadTexture + CommonData.Instance.QuestTable[questID].icon) as Texture;

		// The three reward blocks are identical except for the slot: reward 1 goes to slot 0, 2 to
		// 1 and 3 to 2. IconPostions and IconAmounts therefore need at least three entries. A None
		// reward spawns nothing and blanks its amount.
		if (CommonData.Instance.QuestTable[questID].rewardType1 != Quest.Reward.None)
		{
			//判別為獎牌
			if (CommonData.Instance.QuestTable[questID].rewardType1 == Quest.Reward.Card)
				ShowRewordCard(CommonData.Instance.QuestTable[questID].rewardCardId1, 0);
			//判別為Sprite
			else
				ShowRewordSprite(CommonData.Instance.QuestTable[questID].rewardType1, 0, CommonData.Instance.QuestTable[questID].rewardCardId1);
			//設定數值
			IconAmounts[0].text = CommonData.Instance.QuestTable[questID].rewardAmount1.ToString();
		}
		//如果獎勵為"空"則不顯示
		else
			IconAmounts[0].text = string.Empty;

		if (CommonData.Instance.QuestTable[questID].rewardType2 != Quest.Reward.None)
		{
			//判別為獎牌
			if (CommonData.Instance.QuestTable[questID].rewardType2 == Quest.Reward.Card)
				ShowRewordCard(CommonData.Instance.QuestTable[questID].rewardCardId2, 1);
			//判別為Sprite
			else
				ShowRewordSprite(CommonData.Instance.QuestTable[questID].rewardType2, 1, CommonData.Instance.QuestTable[questID].rewardCardId2);
			//設定數值
			IconAmounts[1].text = CommonData.Instance.QuestTable[questID].rewardAmount2.ToString();
		}
		//如果獎勵為"空"則不顯示
		else
			IconAmounts[1].text = string.Empty;

		if (CommonData.Instance.QuestTable[questID].rewardType3 != Quest.Reward.None)
		{
			//判別為獎牌
			if (CommonData.Instance.QuestTable[questID].rewardType3 == Quest.Reward.Card)
				ShowRewordCard(CommonData.Instance.QuestTable[questID].rewardCardId3, 2);
			//判別為Sprite
			else
				ShowRewordSprite(CommonData.Instance.QuestTable[questID].rewardType3, 2, CommonData.Instance.QuestTable[questID].rewardCardId3);
			//設定數值
			IconAmounts[2].text = CommonData.Instance.QuestTable[questID].rewardAmount3.ToString();
		}
		//如果獎勵為"空"則不顯示
		else
			IconAmounts[2].text = string.Empty;

		// Both badges come from the same language-specific atlas, so the localised "in progress"
		// and "claimed" art match the current language.
		UIAtlas _atlas = CommonData.Instance.AtlasLanguage("Name");
		ProgressSprite.atlas = _atlas;
		ProgressSprite.spriteName = "kf_title_p19";
		clearSprite.atlas = _atlas;
		clearSprite.spriteName = "kf_title_p20";
	}

	/// <summary>
	/// 當獎勵為獎牌時顯示
	/// </summary>
	/// <param name="cardID">獎牌ID</param>
	/// <param name="order">顯示位置</param>
	void ShowRewordCard(int cardID, int order)
	{
		// With no CardButton prefab assigned, no card is drawn, but SetUpItem still writes the
		// amount for that slot.
		if (null != CardButton)
		{
			GameObject go = NGUITools.AddChild(gameObject, CardButton);   //在此物件下新增其母物件
			UIButtonMessageEx cms = go.AddComponent<UIButtonMessageEx>();


			// Added before the message component's settings below. The same preventer is added to
			// the check button in SetupBtn.
			MainUIGeneral.AddDoubleClickPreventer(go);

			// A long press of 0.3 seconds sends OnCardButtonLongPress to BackPage, the page
			// object, rather than to this row. A drag cancels the press.
			cms.trigger = UIButtonMessageEx.Trigger.OnRelease;            //設定Message觸發條件
			cms.cancelPressWhenDragging = true;                           //設定長按觸發條件
			cms.target = BackPage;                                        //設定長按觸發對像
			cms.longPressDuration = 0.3f;                                 //設定長按之觸發時間
			cms.functionName = "OnCardButtonLongPress";

			CardButton cb = go.GetComponent<CardButton>();                //取得子物件的CardButton Class
			CardButton.Property property = new CardButton.Property();     //產生cb的Parameter

			// The card is built from the reward's card id only, with default values, for display
			// purposes.
			property.card = MainUIGeneral.GenerateDefaultCard(cardID);    //依牌組ID產生vard
			property.enableState = CardEnable.Normal;
			property.isUsing = false;
			property.sortType = SortType.Rank;
			property.isLockShow = false;                                  //關閉鎖定顯示

			cb.ShowCardButton(property);                                  //依牌組資訊顯示牌組
			// Set after ShowCardButton and together with hiding the level widgets, so the small
			// reward card shows neither the usual card events nor a level.
			cb.dontAddCardButtonEvent = true;
			cb.cardLV.enabled = false;
			cb.cardLVBackGround.enabled = false;
			// Scaled to half size and moved onto the slot marker, so slot order decides
			// left-to-right placement.
			go.transform.localScale = Vector3.one * 0.5f;                 //使子物件縮放值為0.5
			go.transform.localPosition = IconPostions[order].transform.localPosition;        //設定子物件位置
		}
	}

	/// <summary>
	/// 當獎勵為Sprite時顯示
	/// </summary>
	/// <param name="type">獎勵類別</param>
	/// <param name="order">顯示位置</param>
	void ShowRewordSprite(Quest.Reward type, int order, int use)
	{
		// The clone is parented under this row. For a reward type not handled by the switch, the
		// clone keeps the prefab's sprite and position.
		GameObject go = NGUITools.AddChild(gameObject, RewardSprite);     //在此物件下新增其母物件
		UISprite us = go.GetComponent<UISprite>();                        //取得子物件的UISprite Class

		//依據類別來判定要顯示的圖片為何
		switch (type)
		{
			case Quest.Reward.Gold:
				us.spriteName = RewordIcon[0];                          //設定要顯示的圖片名稱
				us.MakePixelPerfect();                                  //依據圖片大小調整Sprite大小
				// Scaling multiplies the size MakePixelPerfect just set, so the icon ends at 70%
				// of its native pixel size.
				us.gameObject.transform.localScale *= 0.7f;               //設定子物件縮放值為0.7
				us.gameObject.transform.localPosition = IconPostions[order].transform.localPosition;  //設定子物件位置
				break;

			case Quest.Reward.Silver:
				us.spriteName = RewordIcon[1];
				us.MakePixelPerfect();
				us.gameObject.transform.localScale *= 0.7f;
				us.gameObject.transform.localPosition = IconPostions[order].transform.localPosition;
				break;

			// Exp is the only case that keeps full native size; it is not scaled.
			case Quest.Reward.Exp:
				us.spriteName = RewordIcon[2];
				us.MakePixelPerfect();
				us.gameObject.transform.localPosition = IconPostions[order].transform.localPosition;
				break;

			case Quest.Reward.Ticket:
				us.spriteName = RewordIcon[3];
				us.MakePixelPerfect();
				us.gameObject.transform.localScale *= 0.7f;
				us.gameObject.transform.localPosition = IconPostions[order].transform.localPosition;
				break;

			case Quest.Reward.Pvp:
				// use is the reward's card-id field, reused here as a 1-based variant number: use
				// 2 shows the small victory-point icon.
				us.spriteName = PvpRewordIcon[use - 1];
				us.MakePixelPerfect();
				us.gameObject.transform.localScale *= 0.7f;
				us.gameObject.transform.localPosition = IconPostions[order].transform.localPosition;
				break;

			case Quest.Reward.Guild:
				us.spriteName = RewordIcon[4];
				us.MakePixelPerfect();
				us.gameObject.transform.localScale *= 0.7f;
				us.gameObject.transform.localPosition = IconPostions[order].transform.localPosition;
				break;
			case Quest.Reward.Escort:
				us.spriteName = EscortRewordIcon[use - 1];
				us.MakePixelPerfect();
				us.gameObject.transform.localScale *= 0.7f;
				us.gameObject.transform.localPosition = IconPostions[order].transform.localPosition;
				break;
			case Quest.Reward.VipExp:
				// The icon follows the game's language setting rather than the reward id.
				us.spriteName = VipRewardIcon[(int)CommonData.lang];
				us.MakePixelPerfect();
				us.gameObject.transform.localScale *= 0.7f;
				us.gameObject.transform.localPosition = IconPostions[order].transform.localPosition;
				break;
		}
	}

	/// <summary>
	/// 使Button顯示文字並添加監聽Function
	/// </summary>
	/// <param name="button">需要被添加功能的GameObject</param>
	/// <param name="textID">用於在資料庫中讀取的資料</param>
	void SetupBtn(GameObject button, int textID, string courseNumber)
	{
		// 設定按鈕文字
		button.transform.FindChild("Label").GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(textID);
		MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);               //按鈕音效
		MainUIGeneral.AddCourseButton(button, "mainpage", courseNumber);                      //教學關卡
		MainUIGeneral.AddUIButtonMessage(button, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);  //添加監聽並傳送Message
		MainUIGeneral.AddDoubleClickPreventer(button);
	}

	/// <summary>
	/// Places ProgressLabel 30 units past the right edge of InfoLabel's measured bounds, on the
	/// parent's vertical centre. For example, x = -100 with a width of 200 gives x = 130, y = 0.
	/// </summary>
	void LabelPos()
	{
		Vector3 v3 = InfoLabel.transform.localPosition;
		Bounds bd = NGUIMath.CalculateRelativeWidgetBounds(InfoLabel.transform.parent, InfoLabel.transform);
		v3.x += bd.size.x + 30;
		v3.y = 0;
		ProgressLabel.transform.localPosition = v3;
	}

	/// <summary>
	/// Account id plus an underscore, so each account on the device keeps its own PlayerPrefs keys,
	/// for example "42_BattlePage_Camp".
	/// </summary>
	string prefix
	{
		get { return string.Format("{0}_", Game.PlayerData.Instance.AccountID); }
	}

	/// <summary>
	/// 按下按鈕後對應發生的動作
	/// </summary>
	/// <param name="src"></param>
	void OnBtnClicked(GameObject src)
	{
		// Captured at click time, before any reward request, and passed unchanged to
		// showQuestMessage after the server replies.
		int Level = Game.GameApp.Instance.SelfData.Level;
		int VipLevel = Game.GameApp.Instance.SelfData.vipLevel;

		//若按下CheckBtn
		if (src == CheckBtn)
		{
			//若是進行中的狀態按鈕會轉到相對應的頁面
			if (CommonData.Instance.QuestTable[questID].status == Quest.Status.Progress)
			{

				// Silver-purchase quests open the buy dialog through OnPushBuyMoney instead of
				// jumping to a page.
				if (CommonData.Instance.QuestTable[questID].targetType == Quest.Target.SilverPurchaseCount)
				{
					if (OnPushBuyMoney != null)
						OnPushBuyMoney.Invoke();
				}
				else
				{
					//提示訊息並返回原本的地方
					if (OnPushFunction != null)
					{
						// Before navigating, quests 10001, 10002 and 10003 store camp 0, 1 and 2
						// for the battle page. Other quest ids leave the stored value untouched.
						if (questID == 10001)
							PlayerPrefs.SetInt(prefix + "BattlePage_Camp", 0);
						else if (questID == 10002)
							PlayerPrefs.SetInt(prefix + "BattlePage_Camp", 1);
						else if (questID == 10003)
							PlayerPrefs.SetInt(prefix + "BattlePage_Camp", 2);

						// The target page comes from the quest table; the owner of OnPushFunction
						// decides what to do with it.
						OnPushFunction.Invoke(CommonData.Instance.QuestTable[questID].gotoPage);
					}
				}
			}
			//若是已經完成待領取的狀態
			else if (CommonData.Instance.QuestTable[questID].status == Quest.Status.Complete)
			{
				// 若是回贈領鑽
				if (CommonData.Instance.QuestTable[questID].targetType == Quest.Target.OwnGolds)
				{
					//跳出訊息視窗詢問是否兌換
					if (GameApp.Instance.SelfData.GoldCoin >= CommonData.Instance.QuestTable[questID].targetParam2)
					{
						// OwnGolds quests need confirmation before claiming. The amount shown in
						// the dialog is targetParam2, formatted into the translated text.
						UIMessageBox.Show(BackPanel.GetComponent<UIPanel>(),
						CommonData.Instance.TranslatedString(5000031),
						string.Format(MainUIGeneral.FormatString(5063151), CommonData.Instance.QuestTable[questID].targetParam2),
						CommonData.Instance.TranslatedString(8000001),
						delegate
						{
							MessageHandler.GetQuestReward(questID, (ok, msg) =>
							{
								if (ok)
								{
									// On success the reward box and refresh run; on failure a
									// single-button error box is shown and the row stays as it
									// was.
									showQuestMessage(src, BackPanel.GetComponent<UIPanel>(), questID, BackPage, Level, VipLevel);
								}
								else
								{
									UIMessageBoxInfo _info = new UIMessageBoxInfo();
									_info.title = CommonData.Instance.TranslatedString(5000031);
									_info.infomation = CommonData.Instance.TranslatedString(5040126);
									_info.okString = CommonData.Instance.TranslatedString(5000014);
									UIMessageBox.Show(_info, BackPanel.GetComponent<UIPanel>(), new System.Action[] { null });
								}
							});
						},
						CommonData.Instance.TranslatedString(5000661),
						delegate { });
					}
					else
					{
						// Not enough gold at claim time: the confirm button routes to the page's
						// coin purchase instead.
						UIMessageBox.Show(BackPanel.GetComponent<UIPanel>(),
						CommonData.Instance.TranslatedString(5000031),
						CommonData.Instance.TranslatedString(5001111),
						CommonData.Instance.TranslatedString(8000001),
						delegate
						{
							BuyGold();
						},
						CommonData.Instance.TranslatedString(5000661),
						delegate { });
					}
				}

				//若不是回贈領鑽
				else
				{
					// Other completed quests are claimed at once without a confirmation dialog.
					MessageHandler.GetQuestReward(questID, (ok, msg) =>
					{
						if (ok)
						{
							showQuestMessage(src, BackPanel.GetComponent<UIPanel>(), questID, BackPage, Level, VipLevel);
						}
						else
						{
							UIMessageBoxInfo _info = new UIMessageBoxInfo();
							_info.title = CommonData.Instance.TranslatedString(5000031);
							_info.infomation = CommonData.Instance.TranslatedString(5040126);
							_info.okString = CommonData.Instance.TranslatedString(5000014);
							UIMessageBox.Show(_info, BackPanel.GetComponent<UIPanel>(), new System.Action[] { null });
						}
					});
				}
			}
		}
	}

	/// <summary>
	/// Collects up to three card rewards whose Info.Type is 0. If there are any, they are revealed
	/// first and the follow-up steps run only in the reveal's final callback. Either way the same
	/// sequence runs: advance the tutorial step, show the reward box, play the prompt sound, then
	/// invoke OnRefrash.
	/// </summary>
	void showQuestMessage(GameObject src, UIPanel panel, int questID, GameObject BackPage, int Level, int VipLevel)
	{
		List<Game.Card> _card = new List<Game.Card>();
		if (CommonData.Instance.QuestTable[questID].rewardType1 == Quest.Reward.Card)
		{
			Card _getCard = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.QuestTable[questID].rewardCardId1);
			if (_getCard.Info.Type == 0)
			{
				_card.Add(_getCard);
			}
		}
		if (CommonData.Instance.QuestTable[questID].rewardType2 == Quest.Reward.Card)
		{
			Card _getCard = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.QuestTable[questID].rewardCardId2);
			if (_getCard.Info.Type == 0)
			{
				_card.Add(_getCard);
			}
		}
		if (CommonData.Instance.QuestTable[questID].rewardType3 == Quest.Reward.Card)
		{
			Card _getCard = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.QuestTable[questID].rewardCardId3);
			if (_getCard.Info.Type == 0)
			{
				_card.Add(_getCard);
			}
		}
		if (_card.Count > 0)
		{
			ShowCharacterAnimation(panel.gameObject, _card, delegate
			{
				CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
				QuestMessageBox.ShowQuestMessage(panel, questID, BackPage, Level, VipLevel);
				GameAudioManager.PlaySound("Sound/UI/UI_Tacky_prompt");
				if (OnRefrash != null)
					OnRefrash.Invoke();
			});
		}
		else
		{
			CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
			QuestMessageBox.ShowQuestMessage(panel, questID, BackPage, Level, VipLevel);
			GameAudioManager.PlaySound("Sound/UI/UI_Tacky_prompt");
			if (OnRefrash != null)
				OnRefrash.Invoke();
		}
	}

	/// <summary>
	/// Shows one card per screen tap by calling itself from OnScreenClick. Each call removes the
	/// shown card from the front of the caller's list. With two cards: the first call shows card A
	/// and leaves one, a tap shows B and leaves none, and the next tap restores the cameras and
	/// panel and runs callback. The list is emptied in the process.
	/// </summary>
	public void ShowCharacterAnimation(GameObject go, List<Card> Characters, System.Action callback)
	{

		if (Characters.Count > 0)
		{
			CardTextureDisplay.Properties prophys = new CardTextureDisplay.Properties();
			prophys.card = new[] { Characters[0] };
			prophys.OnScreenClick = (uiPageAnimation) =>
			{
				ShowCharacterAnimation(go, Characters, callback);

			};
			prophys.type = CardTextureDisplay.DisplayType.MultiGacha;
			// Parented to go's parent because go itself is hidden a few lines below. z = -1 places
			// the display in front of it.
			CardTextureDisplay display = CardTextureDisplay.Show(go.transform.parent.gameObject, new Vector3(0, 0, -1), prophys);
			var main = Main.Instance;
			//主角的Camera關閉
			main.topFrame.namecamera.enabled = true;
			// namecamera and modelCamera are switched in opposite directions while cards display.
			// The else branch swaps them back.
			main.topFrame.modelCamera.enabled = false;
			//隱藏連連抽面板
			go.SetActive(false);
			Characters.RemoveAt(0);
			// Tells the display how many cards are still queued after this one.
			display.showedCount = Characters.Count;
		}
		else
		{
			var main = Main.Instance;
			//主角的Camera開啟
			main.topFrame.namecamera.enabled = false;
			main.topFrame.modelCamera.enabled = true;
			//顯示連連抽面板
			go.SetActive(true);
			if (callback != null)
				callback();

		}
	}

	/// <summary>
	/// 按下按鈕時對應的Function
	/// </summary>
	void BuyGold()
	{
		//取得顯示活動的GameObject並呼叫其Funaction
		BackPage.GetComponent<ComplexActivityPage>().CoinBuy();
	}


	void Start()
	{

	}

	void Update()
	{
		// Each set flag starts exactly one coroutine and is cleared at once. The coroutine sets it
		// again if more time remains, which gives one tick per second without stacking coroutines.
		if (m_reciprocal)
		{
			StartCoroutine(DoReciprocal());
			m_reciprocal = false;
		}
	}

	/// <summary>
	/// Shows the starting value immediately, then arms the first tick.
	/// </summary>
	void setUpReciprocal(float totalSec)
	{
		m_second = totalSec;
		setReciprocal = m_second;
		m_reciprocal = true;
	}

	IEnumerator DoReciprocal()
	{
		yield return new WaitForSeconds(1);
		// Post-decrement shows the current value, then lowers it. Starting from 3, the ticks show
		// 3, 3, 2, 1, 0. The fifth tick leaves m_second at -1 and ends the chain.
		setReciprocal = m_second--;
		m_reciprocal = m_second >= 0;

		// At the end, online time is synced first, so the quest's status can update before the row
		// is rebuilt. If the daemon is already destroyed, no sync runs and ReciprocalDone is never
		// reached.
		if (!m_reciprocal && !CDaemon<SyncOnlineTimes>.destroyed)
		{
			CDaemon<SyncOnlineTimes>.Instance.doSyncTimes((WebMsg msg) =>
			{
				ReciprocalDone();
			});
		}
	}

	void ReciprocalDone()
	{
		// Rebuilds the whole row with the same id and mode so the new quest status is shown, then
		// notifies the owner.
		ShowItem(questID, m_typeReciprocal);
		if (OnReciprocalDone != null)
			OnReciprocalDone.Invoke();
	}

	/// <summary>
	/// Write-only property: assigning it formats the seconds through
	/// CommonData.Instance.TimeFormat. The label check lets ticks finish safely after the label has
	/// been destroyed.
	/// </summary>
	float setReciprocal
	{
		set
		{
			if (null != ProgressLabel)
				ProgressLabel.text = CommonData.Instance.TimeFormat(value);
		}
	}
}
