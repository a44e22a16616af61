/*
 * Shows a popup that lists up to three quest or star rewards, each in its own slot with an icon or
 * card and a text label. A static factory loads the prefab under a panel and sizes the background,
 * floor and OK button for the number of rewards. It stores the quest page, then calls a setup
 * method that records the quest ID and level context, scales the box in, wires the button and
 * fills the slots. Clicking OK advances the course step and scales the box out. After 0.25 s,
 * Finish or FinishAll starts a level-up effect or the page's next step, then destroys the box, or
 * its parent when ParentScale is set. Long-pressing a card hides the box and opens a card detail
 * box whose close callback shows it again.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Game;

/// <summary>
/// The prefab must assign the fields below; setup writes infoLabel at indexes 0, 1 and 2 and
/// parents each reward under rewardPos at the same index, so both lists need at least three
/// entries.
/// </summary>
public class QuestMessageBox : MonoBehaviour
{
	public UILabel title;
	/// <summary>
	/// Slot order: index 0 belongs to the first reward field, 1 to the second and 2 to the third,
	/// matching rewardPos.
	/// </summary>
	public List<UILabel> infoLabel;
	public List<GameObject> rewardPos;
	public GameObject BtnOk;
	public UISprite backGround;
	public UISprite Floor;
	/// <summary>
	/// Set only by QuestAllMessage; when true, a click ends in FinishAll instead of Finish.
	/// </summary>
	public bool isGetAllBtn;
	public delegate void OnClick();
	public OnClick OnBtnOk;

	public List<Texture> RewordIcons;
	int questID;
	/// <summary>
	/// The player's level and VIP level passed in by the caller; Finish compares the current
	/// SelfData values against them to choose what follows the reward.
	/// </summary>
	int Level = 0;
	int VipLevel = 0;
	/// <summary>
	/// When true, the scale-out tween and the final Destroy target the parent object instead of
	/// this one; only ShowQuestMessage_NextGift sets it.
	/// </summary>
	bool ParentScale;

	/// <summary>
	/// Template cloned once for each card reward.
	/// </summary>
	public GameObject card;
	/// <summary>
	/// Template cloned once for each non-card reward; its clone must have a child named
	/// "titleTexture" carrying a UITexture.
	/// </summary>
	public GameObject other;

	/// <summary>
	/// Set by TreasureMessage before SetupBtn runs: it skips the course-button registration and
	/// makes Finish and FinishAll only destroy this object.
	/// </summary>
	bool isStarReward = false;

	#region level up message variables

	float lvUpEnableClickTime = 1;
	float lvUpSoundDelay = 0.2f;

	string lvUpBtnName { get { return "LVUp"; } }
	
	string lvUpMsgBoxName { get { return "LVUpMsg"; } }

	float lvUpStayTime = 3.0f;
	float lvUpLabelSoundDelay = 0f;

	string lvUpSFX { get { return "UILocal/SFX/rank_up_in"; } }
	string lvUpSound { get { return MainUIGeneral.SoundQuest; } }
	string lvUpLabelSound { get { return "Sound/UI/UI_lv_up"; } }
	
	string catagory = "BattleResult";

	/// <summary>
	/// Field initializers run when the component is created, so CommonData.Instance must already be
	/// usable when the prefab is instantiated.
	/// </summary>
	string[] lvUpInfoStr = new string[] { CommonData.Instance.TranslatedString(5040128),
										  CommonData.Instance.TranslatedString(5000055),
										  CommonData.Instance.TranslatedString(5000054),
										  CommonData.Instance.TranslatedString(5000056) };
	string staminaRecoverStr = MainUIGeneral.FormatString(5000057);

	GameObject _lvUpSFX = null;
	UIMessageBox _msgBox = null;

	#endregion

	int startLV = 0;

	/// <summary>
	/// Filled by every factory rather than in the prefab; Finish and FinishAll look up a QuestPage
	/// component on it.
	/// </summary>
	[HideInInspector]
	public GameObject QuestPage;

	void onLoadComplete(int index)
	{
	}

	void onLoadError(int index, string error)
	{
	}

	/// <summary>
	/// Parallel to RewordNames: the same index picks an icon path here and a string ID there, so
	/// both arrays must keep 12 entries in the same order.
	/// </summary>
	string[] RewordIcon = new string[]{
		"Texture/Icon/ICON_money01",				//Silver
		"UILocal/Texture/present_gold",	//Gold
		"Texture/Icon/Quest18",						//Exp
		"Texture/Icon/ticket",						//Ticket
		"Texture/Icon/kf_n1_p037_2_icon",
		"Texture/Icon/kf_n1_p037_icon",
		"Texture/Icon/kf_n1_p057_icon",
		"Texture/Icon/kf_n1_p095_icon",
		"Texture/Icon/kf_n1_p038_icon",
		"Texture/Icon/kf_n1_p097_icon",
		"Texture/Icon/kf_n1_p096_icon",
		"Texture/Icon/Quest09"						//Vip Exp
	};
	/// <summary>
	/// String table IDs passed to TranslatedString for the label text.
	/// </summary>
	int[] RewordNames = new int[]{
		8000017,
		8000018,
		5003011,
		5040123,
		5040151,
		5040152,
		5040153,
		5040154,
		5040155,
		5067071,
		5067072,
		889993
	};

	ABAssetModel assetModel = null;
	
	/// <summary>
	/// Builds the box for a star reward. The layout is fixed at two extra rows (ad = 2), since
	/// SetUpIcon_Star fills all three slots: y = -40 + 80 = 40, background 260 + 160 = 420, floor
	/// 320 + 160 = 480, button y = -80 - 160 = -240.
	/// </summary>
	public static QuestMessageBox ShowQuestMessage(UIPanel parentPanel, int ID, GameObject page)
	{
		int ad = 2;
		int ae = 80;
		
		GameObject prefab = Resources.Load("UILocal/Prefabs/QuestMessageBox") as GameObject;
		GameObject NPC = NGUITools.AddChild(parentPanel.gameObject, prefab); 
	
		NPC.transform.localPosition = new Vector3(0, -40 + 40 * ad, -250);
		// Starts at 0.05 scale; the TweenScale in the setup method grows it to 1 over 0.2 s.
		NPC.transform.localScale = Vector3.one * 0.05f;

		QuestMessageBox s = NPC.GetComponent<QuestMessageBox>();

		s.backGround.gameObject.GetComponent<UISprite>().width = 480;
		s.backGround.gameObject.GetComponent<UISprite>().height = 260 +  ae * ad;
		s.backGround.gameObject.transform.localScale = new Vector3(1, 1, 1);
		
		s.Floor.gameObject.GetComponent<UISprite>().width = 440;
		s.Floor.gameObject.GetComponent<UISprite>().height = 320 +  ae * ad;
		s.Floor.gameObject.transform.localScale = new Vector3(1, 1, 1);
		
		s.BtnOk.transform.localPosition = new Vector3(0, -80 -  ae * ad, 0);
		
		s.QuestPage = page;
		s.TreasureMessage(ID);
		
		return s;
	}
	
	/// <summary>
	/// Here ae counts the non-None reward fields minus one. For two rewards ae = 1, which gives y =
	/// 0, background height 340, floor 400 and button y = -160. With no rewards ae = -1 and the box
	/// shrinks below its one-row size.
	/// </summary>
	public static QuestMessageBox ShowQuestMessage(UIPanel parentPanel, int ID, GameObject page, int Lv, int VipLv)
	{
		int ae = -1;
		int af = 80;

		GameObject prefab = Resources.Load("UILocal/Prefabs/QuestMessageBox") as GameObject;
		GameObject NPC = NGUITools.AddChild(parentPanel.gameObject, prefab); 
		
		if(CommonData.Instance.QuestTable[ID].rewardType1 != Quest.Reward.None) ae += 1;
		if(CommonData.Instance.QuestTable[ID].rewardType2 != Quest.Reward.None) ae += 1;
		if(CommonData.Instance.QuestTable[ID].rewardType3 != Quest.Reward.None) ae += 1;

		NPC.transform.localPosition = new Vector3(0, -40 + 40 * ae, -250);
		NPC.transform.localScale = Vector3.one * 0.05f;
		
		QuestMessageBox s = NPC.GetComponent<QuestMessageBox>();
		
		s.backGround.gameObject.GetComponent<UISprite>().width = 480;
		s.backGround.gameObject.GetComponent<UISprite>().height = 260 +  af * ae;
		s.backGround.gameObject.transform.localScale = new Vector3(1, 1, 1);
		s.Floor.gameObject.GetComponent<UISprite>().width = 440;
		s.Floor.gameObject.GetComponent<UISprite>().height = 320 +  af * ae;
		s.Floor.gameObject.transform.localScale = new Vector3(1, 1, 1);
		s.BtnOk.transform.localPosition = new Vector3(0, -80 -  af * ae, 0);
		
		s.QuestPage = page;
		s.QuestMessage(ID, Lv, VipLv);
		
		return s;
	}

	/// <summary>
	/// Uses the same layout as the previous factory but calls QuestAllMessage, so the click ends in
	/// FinishAll.
	/// </summary>
	public static QuestMessageBox QuestMessageToAll(UIPanel parentPanel, int ID, GameObject page, bool isGetAll)
	{
		int ae = -1;
		int af = 80;
		
		GameObject prefab = Resources.Load("UILocal/Prefabs/QuestMessageBox") as GameObject;
		GameObject NPC = NGUITools.AddChild(parentPanel.gameObject, prefab); 
		
		if(CommonData.Instance.QuestTable[ID].rewardType1 != Quest.Reward.None) ae += 1;
		if(CommonData.Instance.QuestTable[ID].rewardType2 != Quest.Reward.None) ae += 1;
		if(CommonData.Instance.QuestTable[ID].rewardType3 != Quest.Reward.None) ae += 1;
		
		NPC.transform.localPosition = new Vector3(0, -40 + 40 * ae, -250);
		NPC.transform.localScale = Vector3.one * 0.05f;
		
		QuestMessageBox s = NPC.GetComponent<QuestMessageBox>();
		
		s.backGround.gameObject.GetComponent<UISprite>().width = 480;
		s.backGround.gameObject.GetComponent<UISprite>().height = 260 +  af * ae;
		s.backGround.gameObject.transform.localScale = new Vector3(1, 1, 1);
		s.Floor.gameObject.GetComponent<UISprite>().width = 440;
		s.Floor.gameObject.GetComponent<UISprite>().height = 320 +  af * ae;
		s.Floor.gameObject.transform.localScale = new Vector3(1, 1, 1);
		s.BtnOk.transform.localPosition = new Vector3(0, -80 -  af * ae, 0);
		
		s.QuestPage = page;
		s.QuestAllMessage(ID, isGetAll);
		
		return s;
	}
	
    /// <summary>
    /// Variant for a gift shown inside another UI. It flags the child BlurObj as a message box,
    /// which needs a BlurObj somewhere under the prefab. It renames the object and moves it, with
    /// every child including inactive ones, to the Default layer. It also passes isScale into
    /// ParentScale.
    /// </summary>
    public static QuestMessageBox ShowQuestMessage_NextGift(UIPanel parentPanel, int ID, GameObject page, int Lv, bool isScale, int VipLv)
	{
		int ae = -1;
		int af = 80;
		
		GameObject prefab = Resources.Load("UILocal/Prefabs/QuestMessageBox") as GameObject;
		//创建界面
		GameObject NPC = NGUITools.AddChild(parentPanel.gameObject, prefab);
        //设置物体的名字
        NPC.GetComponentInChildren<BlurObj>()._bMessageBox = true;
        NPC.name = "NextGiftReward";
        //设置层
        NPC.layer = LayerMask.NameToLayer("Default");
        //设置子对象也是该层
        foreach (Transform tr in NPC.GetComponentsInChildren<Transform>(true))
        {
            // Children keep their own layer unless they are reset here, because setting NPC.layer
            // does not change the layer of its children.
            tr.gameObject.layer = NPC.layer;
        }
		
		if(CommonData.Instance.QuestTable[ID].rewardType1 != Quest.Reward.None) ae += 1;
		if(CommonData.Instance.QuestTable[ID].rewardType2 != Quest.Reward.None) ae += 1;
		if(CommonData.Instance.QuestTable[ID].rewardType3 != Quest.Reward.None) ae += 1;
		
		NPC.transform.localPosition = new Vector3(0, -40 + 40 * ae, -250);
		NPC.transform.localScale = Vector3.one * 0.05f;
		
		QuestMessageBox s = NPC.GetComponent<QuestMessageBox>();
		
		// Only the floor and the button are laid out here; the background keeps its prefab size.
		s.Floor.width = 440;
		s.Floor.height = 320 +  af * ae;
		s.BtnOk.transform.localPosition = new Vector3(0, -80 -  af * ae, 0);
		
		s.ParentScale = isScale;
		
		s.QuestPage = page;
		s.QuestMessage(ID, Lv, VipLv);
		
		return s;
	}
	
	/// <summary>
	/// The stored Level and VipLevel are used only by Finish; QuestAllMessage and TreasureMessage
	/// leave them at 0.
	/// </summary>
	public void QuestMessage(int ID, int Lv, int VipLv)
	{	
		questID = ID;
		Level = Lv;
		VipLevel = VipLv;
		TweenScale.Begin(gameObject, 0.2f, Vector3.one);
		title.text = CommonData.Instance.TranslatedString(506019);
		
		SetupBtn(BtnOk, "DailyMessage", 5000014);
		
		SetUpIcon();
	}
	/// <summary>
	/// Does not record level context, because FinishAll does not compare levels.
	/// </summary>
	public void QuestAllMessage(int ID, bool isAll)
	{	
		isGetAllBtn = isAll;
		questID = ID;
		TweenScale.Begin(gameObject, 0.2f, Vector3.one);
		title.text = CommonData.Instance.TranslatedString(506019);
		
		SetupBtn(BtnOk, "DailyAllMessage", 5000014);
		
		SetUpIcon();
	}
	 
	public void TreasureMessage(int ID)
	{	
		// Has to be set before SetupBtn, which reads it to decide whether to register a course
		// button.
		isStarReward = true;
		questID = ID;
		TweenScale.Begin(gameObject, 0.2f, Vector3.one);
		title.text = CommonData.Instance.TranslatedString(506019);
		
		SetupBtn(BtnOk, "DailyMessage", 5000014);
		
		SetUpIcon_Star();
	}
	
	/// <summary>
	/// Fills all three slots from the star table row questID, with no None check. A GiftNumber
	/// above 1000 is taken as a card ID; smaller values are type codes that ShowStarRewordSprite
	/// understands.
	/// </summary>
	void SetUpIcon_Star()
	{
		if(CommonData.Instance.StarsRewadrTable.Data[questID].GiftNumber_1 > 1000) ShowRewordCard(card, CommonData.Instance.StarsRewadrTable.Data[questID].GiftNumber_1, 0, CommonData.Instance.StarsRewadrTable.Data[questID].GiftValue_1);
		else ShowStarRewordSprite(other, CommonData.Instance.StarsRewadrTable.Data[questID].GiftNumber_1, 0, CommonData.Instance.StarsRewadrTable.Data[questID].GiftValue_1);
		
		if(CommonData.Instance.StarsRewadrTable.Data[questID].GiftNumber_2> 1000) ShowRewordCard(card, CommonData.Instance.StarsRewadrTable.Data[questID].GiftNumber_2, 1, CommonData.Instance.StarsRewadrTable.Data[questID].GiftValue_2);
		else ShowStarRewordSprite(other, CommonData.Instance.StarsRewadrTable.Data[questID].GiftNumber_2, 1, CommonData.Instance.StarsRewadrTable.Data[questID].GiftValue_2);
		
		if(CommonData.Instance.StarsRewadrTable.Data[questID].GiftNumber_3 > 1000) ShowRewordCard(card, CommonData.Instance.StarsRewadrTable.Data[questID].GiftNumber_3, 2, CommonData.Instance.StarsRewadrTable.Data[questID].GiftValue_3);
		else ShowStarRewordSprite(other, CommonData.Instance.StarsRewadrTable.Data[questID].GiftNumber_3, 2, CommonData.Instance.StarsRewadrTable.Data[questID].GiftValue_3 );

	}
	
	/// <summary>
	/// For each reward field, a Card type sends rewardCardId as the card ID. Any other non-None
	/// type sends rewardCardId as the "use" offset to ShowRewordSprite, and None clears that slot's
	/// label. For example, type Pvp with rewardCardId 2 selects index 5 of both arrays.
	/// </summary>
	void SetUpIcon()
	{

		if(CommonData.Instance.QuestTable[questID].rewardType1 != Quest.Reward.None)
		{
			if(CommonData.Instance.QuestTable[questID].rewardType1 == Quest.Reward.Card) ShowRewordCard(card, CommonData.Instance.QuestTable[questID].rewardCardId1, 0, CommonData.Instance.QuestTable[questID].rewardAmount1);
			else ShowRewordSprite(other, CommonData.Instance.QuestTable[questID].rewardType1, 0, CommonData.Instance.QuestTable[questID].rewardAmount1, CommonData.Instance.QuestTable[questID].rewardCardId1);
		}
		else
			infoLabel[0].text = "";
		
		if(CommonData.Instance.QuestTable[questID].rewardType2 != Quest.Reward.None)
		{
			if(CommonData.Instance.QuestTable[questID].rewardType2 == Quest.Reward.Card) ShowRewordCard(card, CommonData.Instance.QuestTable[questID].rewardCardId2, 1, CommonData.Instance.QuestTable[questID].rewardAmount2 );
			else ShowRewordSprite(other, CommonData.Instance.QuestTable[questID].rewardType2, 1, CommonData.Instance.QuestTable[questID].rewardAmount2, CommonData.Instance.QuestTable[questID].rewardCardId2);
		}
		else
			infoLabel[1].text = "";
		
		if(CommonData.Instance.QuestTable[questID].rewardType3 != Quest.Reward.None)
		{
			if(CommonData.Instance.QuestTable[questID].rewardType3 == Quest.Reward.Card) ShowRewordCard(card, CommonData.Instance.QuestTable[questID].rewardCardId3, 2, CommonData.Instance.QuestTable[questID].rewardAmount3);
			else ShowRewordSprite(other, CommonData.Instance.QuestTable[questID].rewardType3, 2, CommonData.Instance.QuestTable[questID].rewardAmount3, CommonData.Instance.QuestTable[questID].rewardCardId3);
		}
		else
			infoLabel[2].text = "";
	}
	
	/// <summary>
	/// Clones the card template under this object, then moves it under rewardPos[order] at local
	/// zero and 0.68 scale. A null template returns before the label is touched. Release messages
	/// go to OnCardButtonLongPress with a 0.3 s long-press threshold.
	/// </summary>
	void ShowRewordCard(GameObject CardButton , int cardID, int order, int amount)
	{
		if (null == CardButton) return;

		GameObject card = NGUITools.AddChild(this.gameObject, CardButton);
		UILabel info =  infoLabel[order];
		info.text = MainUIGeneral.GenerateDefaultCard(cardID, false).Info.Name + " x " + amount.ToString();
		UIButtonMessageEx bp = card.AddComponent<UIButtonMessageEx>();
		MainUIGeneral.AddDoubleClickPreventer(card);
		bp.trigger = UIButtonMessageEx.Trigger.OnRelease;
		bp.cancelPressWhenDragging = true;
		bp.target = this.gameObject;
		bp.longPressDuration = 0.3f;
		bp.functionName = "OnCardButtonLongPress";

        CardButton card_cb = card.GetComponent<CardButton>();
        CardButton.Property cp = new CardButton.Property();
        cp.card = MainUIGeneral.GenerateDefaultCard(cardID, false);
        cp.enableState = CardEnable.Normal;
        cp.isUsing = false;
        cp.sortType = SortType.Rank;
        cp.isLockShow = false;

        card_cb.ShowCardButton(cp, false);
        card_cb.dontAddCardButtonEvent = true;
        // Hides the level number and its background so the reward card shows without a level.
        card_cb.cardLV.enabled = false;
        card_cb.cardLVBackGround.enabled = false;
		card.transform.localScale = Vector3.one * 0.68f;

		card.gameObject.transform.parent = rewardPos[order].transform;
		card.transform.localPosition = Vector3.zero;
	}

	/// <summary>
	/// Star reward type codes: 0 and 1 both show silver, 2 shows gold and 3 shows exp. Any other
	/// code leaves the clone under this object at its prefab position, and the label stays
	/// unchanged.
	/// </summary>
	void ShowStarRewordSprite(GameObject RewardSprite, int type, int order, int amount)
	{
		GameObject Sprite = NGUITools.AddChild(this.gameObject, RewardSprite);
		UITexture Texture =  Sprite.transform.FindChild("titleTexture").GetComponent<UITexture>();
		switch(type)
		{
		case 0:
		case 1:
		{
			infoLabel[order].text = CommonData.Instance.TranslatedString(RewordNames[0]) + " x " + amount.ToString();
			Texture.mainTexture = Resources.Load(RewordIcon[0]) as Texture;
			Sprite.gameObject.transform.parent = rewardPos[order].transform;
			Sprite.gameObject.transform.localPosition = Vector3.zero;
			Sprite.gameObject.transform.localScale = Vector3.one * 0.7f;
		}
			break;
		case 2:
		{
			infoLabel[order].text = CommonData.Instance.TranslatedString(RewordNames[1]) + " x " + amount.ToString();
			Texture.mainTexture = Resources.Load(RewordIcon[1]) as Texture;
			Sprite.gameObject.transform.parent = rewardPos[order].transform;
			Sprite.gameObject.transform.localPosition = Vector3.zero;
			Sprite.gameObject.transform.localScale = Vector3.one * 0.7f;
		}
			break;
		case 3:
		{
			infoLabel[order].text = CommonData.Instance.TranslatedString(RewordNames[2]) + " x " + amount.ToString();
			// The Chinese language setting loads a variant of the icon whose path ends in "_cn".
			if (CommonData.lang == CommonData.Lang.CN)
			{
				Texture.mainTexture = Resources.Load(RewordIcon[2] + "_cn") as Texture;
			}
			else
			{
				Texture.mainTexture = Resources.Load(RewordIcon[2]) as Texture;
			}
			Sprite.gameObject.transform.parent = rewardPos[order].transform;
			Sprite.gameObject.transform.localPosition = Vector3.zero;
			Sprite.gameObject.transform.localScale = Vector3.one * 0.7f;
		}
			break;
		}
	}
	
	/// <summary>
	/// Maps a quest reward type to an entry of RewordNames and RewordIcon and places the clone
	/// under rewardPos[order] at 0.7 scale. Types without a case keep the clone under this object
	/// and leave the label as it was.
	/// </summary>
	void ShowRewordSprite(GameObject RewardSprite, Quest.Reward type, int order, int amount, int use)
	{
		GameObject Sprite = NGUITools.AddChild(this.gameObject, RewardSprite);
		UITexture Texture =  Sprite.transform.FindChild("titleTexture").GetComponent<UITexture>();
		switch(type)
		{
		case Quest.Reward.Silver:
		{
			infoLabel[order].text = CommonData.Instance.TranslatedString(RewordNames[0]) + " x " + amount.ToString();
			Texture.mainTexture = Resources.Load(RewordIcon[0]) as Texture;
			Sprite.gameObject.transform.parent = rewardPos[order].transform;
			Sprite.gameObject.transform.localPosition = Vector3.zero;
			Sprite.gameObject.transform.localScale = Vector3.one * 0.7f;
		}
			break;
		case Quest.Reward.Gold:
		{
			infoLabel[order].text = CommonData.Instance.TranslatedString(RewordNames[1]) + " x " + amount.ToString();
			Texture.mainTexture = Resources.Load(RewordIcon[1]) as Texture;
			Sprite.gameObject.transform.parent = rewardPos[order].transform;
			Sprite.gameObject.transform.localPosition = Vector3.zero;
			Sprite.gameObject.transform.localScale = Vector3.one * 0.7f;
		}
			break;
		case Quest.Reward.Exp:
		{
			infoLabel[order].text = CommonData.Instance.TranslatedString(RewordNames[2]) + " x " + amount.ToString();
			if (CommonData.lang == CommonData.Lang.CN)
			{
				Texture.mainTexture = Resources.Load(RewordIcon[2] + "_cn") as Texture;
			}
			else
			{
				Texture.mainTexture = Resources.Load(RewordIcon[2]) as Texture;
			}
			Sprite.gameObject.transform.parent = rewardPos[order].transform;
			Sprite.gameObject.transform.localPosition = Vector3.zero;
			Sprite.gameObject.transform.localScale = Vector3.one * 0.7f;
		}
			break;
		case Quest.Reward.Ticket:
		{
			infoLabel[order].text = CommonData.Instance.TranslatedString(RewordNames[3]) + " x " + amount.ToString();
			Texture.mainTexture = Resources.Load(RewordIcon[3]) as Texture;
			Sprite.gameObject.transform.parent = rewardPos[order].transform;
			Sprite.gameObject.transform.localPosition = Vector3.zero;
			Sprite.gameObject.transform.localScale = Vector3.one * 0.7f;
		}
			break;
		case Quest.Reward.Pvp:
		{
			// Offsets by use, so use + 3 must fall within 0–11; use = 1 gives index 4.
			infoLabel[order].text = CommonData.Instance.TranslatedString(RewordNames[use + 3]) + " x " + amount.ToString();
			Texture.mainTexture = Resources.Load(RewordIcon[use + 3]) as Texture;
			Sprite.gameObject.transform.parent = rewardPos[order].transform;
			Sprite.gameObject.transform.localPosition = Vector3.zero;
			Sprite.gameObject.transform.localScale = Vector3.one * 0.7f;
		}
			break;
		case Quest.Reward.Guild:
		{
			// Guild has a fixed entry and ignores use.
			infoLabel[order].text = CommonData.Instance.TranslatedString(RewordNames[8]) + " x " + amount.ToString();
			Texture.mainTexture = Resources.Load(RewordIcon[8]) as Texture;
			Sprite.gameObject.transform.parent = rewardPos[order].transform;
			Sprite.gameObject.transform.localPosition = Vector3.zero;
			Sprite.gameObject.transform.localScale = Vector3.one * 0.7f;
		}
			break;
		case Quest.Reward.Escort:
		{
			// Offsets from index 8, so use must lie between 0 and 3 to stay inside both arrays.
			infoLabel[order].text = CommonData.Instance.TranslatedString(RewordNames[use + 8]) + " x " + amount.ToString();
			Texture.mainTexture = Resources.Load(RewordIcon[use + 8]) as Texture;
			Sprite.gameObject.transform.parent = rewardPos[order].transform;
			Sprite.gameObject.transform.localPosition = Vector3.zero;
			Sprite.gameObject.transform.localScale = Vector3.one * 0.7f;
		}
			break;
		case Quest.Reward.VipExp:
		{
			infoLabel[order].text = CommonData.Instance.TranslatedString(RewordNames[11]) + " x " + amount.ToString();
			if (CommonData.lang == CommonData.Lang.CN)
			{
				Texture.mainTexture = Resources.Load(RewordIcon[11] + "_cn") as Texture;
			}
			else
			{
				Texture.mainTexture = Resources.Load(RewordIcon[11]) as Texture;
			}
			Sprite.gameObject.transform.parent = rewardPos[order].transform;
			Sprite.gameObject.transform.localPosition = Vector3.zero;
			Sprite.gameObject.transform.localScale = Vector3.one * 0.7f;
		}
			break;
		}
	}
	
	/// <summary>
	/// The label is set only when the button has a UILabel child. The course button always uses the
	/// "DailyMessage" category with courseNumber as its step key. The click handler, sound and
	/// double-click preventer are added for every box type.
	/// </summary>
	void SetupBtn(GameObject button, string courseNumber, int ID)
	{
		if(button.GetComponentInChildren<UILabel>() != null)
		{
			button.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(ID);
		}
		
		if(!isStarReward)
			MainUIGeneral.AddCourseButton(button, "DailyMessage", courseNumber);
		MainUIGeneral.AddUIButtonMessage(button, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
		MainUIGeneral.AddDoubleClickPreventer(button);
	}

	/// <summary>
	/// Handles the OK click. It sends a newbie-step record when a course step is active, passes the
	/// clicked button's CourseButton to CourseManager and starts the scale-out.
	/// </summary>
	void OnBtnClicked(GameObject src)
	{
		//点击领取按钮时，判断CourseManager.Step是否为空
		//不是空的话记录玩家进度到服务器
		if(CourseManager.Step != "")
		{
			//记录玩家下的点击
			//领取抢到的第一个道具
			UIButtonRecordTable.Instance.sendRecord(
				UIButtonRecordTable.pageName.NewBieControl, 
				UIButtonRecordTable.buttonName.enterNewbieStep_18,
				true
				);
		}
		CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
		// Scales out the same object that Finish or FinishAll later destroys.
		if(!ParentScale)
			TweenScale.Begin(this.gameObject, 0.2f, Vector3.zero);
		else
			TweenScale.Begin(this.gameObject.transform.parent.gameObject, 0.2f, Vector3.zero);

		// Shows at most one broken card per click, dequeued from the shared queue. When
		// ParentScale is set it is parented to the grandparent, so destroying the parent does not
		// remove it.
		if (Main.Instance.topFrame.brokenCards.Count > 0)
		{
			GameObject cbParent = (ParentScale && this.gameObject.transform.parent.parent != null) ? this.gameObject.transform.parent.parent.gameObject : this.gameObject.transform.parent.gameObject;
			GameObject cbBox = NGUITools.AddChild(cbParent, Resources.Load("UILocal/Prefabs/CardBroken") as GameObject);
			CardBroken cardBroken = cbBox.GetComponent<CardBroken>();
			cardBroken.show(cbParent, Main.Instance.topFrame.brokenCards.Dequeue(),false);
		}

		// The 0.25 s delay lets the 0.2 s scale-out finish before the object is destroyed.
		if(!isGetAllBtn)
		{
			Invoke("Finish", 0.25f);
		}
		else
		{ 
			Invoke("FinishAll", 0.25f);
		}
	}

	/// <summary>
	/// Destroy is deferred to the end of the frame in Unity, so ShowQuestReward still runs after
	/// the Destroy call.
	/// </summary>
	void FinishAll()
	{
		if(isStarReward) 
		{
			Destroy(this.gameObject);
			return;
		}
		if(!ParentScale)
		{
			Destroy(this.gameObject);
		}
		else
		{
			Destroy(this.gameObject.transform.parent.gameObject);
		}
		this.QuestPage.GetComponent<QuestPage>().ShowQuestReward();
	}

	/// <summary>
	/// Only one branch runs. A higher player level wins over a higher VIP level, and only when
	/// neither rose does the page add the next quest and refresh rewards. For example, with Level
	/// captured as 10 and SelfData.Level now 11, DisplayLVUpSFX(10) is called.
	/// </summary>
	void Finish()
    {
		if(isStarReward)
		{
			Destroy(this.gameObject);
			return;
		}
		//是否弹玩家升级特效
        if (Game.GameApp.Instance.SelfData.Level > Level)
        {
            // GetComponent is null-checked, but QuestPage itself must be set or this line throws.
            if (this.QuestPage.GetComponent<QuestPage>() != null)
            {
                this.QuestPage.GetComponent<QuestPage>().DisplayLVUpSFX(Level);
            }
        }
        else if (Game.GameApp.Instance.SelfData.vipLevel > VipLevel)
        {
            if (this.QuestPage.GetComponent<QuestPage>() != null)
            {
                this.QuestPage.GetComponent<QuestPage>().StartLVUpSFXLoading();
            }
        }
        else
        {
            //添加任务
	        if(this.QuestPage.GetComponent<QuestPage>() != null)
	        {
	            this.QuestPage.GetComponent<QuestPage>().AddQuest();
	            this.QuestPage.GetComponent<QuestPage>().GetReward(false);
	        }
        }
		//自我毁灭
		if(!ParentScale)
		{
			Destroy(this.gameObject);
		}
		else
		{
			Destroy(this.gameObject.transform.parent.gameObject);
		}
    }

    /// <summary>
    /// Holds the long-pressed card until pushUICardInfoPage uses it, then is cleared.
    /// </summary>
    Game.Card tmpCard = null;

    /// <summary>
    /// Hides this box and opens a card detail box under the parent's UIPanel. The detail box shows
    /// the card's name, and its introduction text is looked up by InfoID in the appearance table.
    /// The second callback reactivates this box through backToGiftPage.
    /// </summary>
    void pushUICardInfoPage()
    {
        if (tmpCard == null)
        {
            return;
        }

        this.gameObject.SetActive(false);

        UIMessageBoxInfo infomation = new UIMessageBoxInfo();

        infomation.title = CommonData.Instance.TranslatedString(5110022);
        infomation.infomation = tmpCard.Info.Name;

        string name = null;

        name = CommonData.Instance.TranslatedString(CommonData.Instance.CardAppearanceTable.Data[tmpCard.InfoID].Introduction);

        UIMessageBox.ShowCardDetail(
            infomation,
            this.gameObject.transform.parent.gameObject.GetComponent<UIPanel>(),
            name,
            tmpCard.InfoID,
            new System.Action[]
			{
				    ()=>{},
				    ()=>{backToGiftPage();}
			}
			);

        tmpCard = null;
    }

    void backToGiftPage()
    {
        this.gameObject.SetActive(true);
    }

    /// <summary>
    /// Acts only when the pressed button holds a card; a null ButtonCard leaves tmpCard and the box
    /// unchanged.
    /// </summary>
    void OnCardButtonLongPress(GameObject go)
    {
        CardButton cb = go.GetComponent<CardButton>();
        if (cb.ButtonCard != null)
        {
            tmpCard = cb.ButtonCard;
            pushUICardInfoPage();
        }
    }

    void Start()
    {
    }

    void Update()
    {
    }
}
