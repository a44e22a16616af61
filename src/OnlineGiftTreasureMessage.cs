/*
 * Builds and runs a popup that shows up to three rewards for one online-gift treasure record and
 * lets the player claim it or close it. One of the static ShowTreasureMessage methods creates the
 * popup from a prefab and sizes it by the number of filled reward slots. It then calls
 * QuestMessage or QuestMessage_callback, which set the title and button handlers and call
 * SetUpIcon to place a card button or an icon for each slot. OnBtnGet and OnBtnCancel shrink the
 * popup with a tween and destroy it through Finish once the tween has ended.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class OnlineGiftTreasureMessage : MonoBehaviour
{
	/// <summary>
	/// Paired by index with RewordNames: silver, gold, exp and ticket use 0 to 3, pvp uses 3 plus
	/// the reward ID, and guild uses 8.
	/// </summary>
	private string[] RewordIcon = new string[]{"Texture/Icon/ICON_money01", "UILocal/Texture/present_gold", "Texture/Icon/Quest18", "Texture/Icon/ticket", "Texture/Icon/kf_n1_p037_2_icon", "Texture/Icon/kf_n1_p037_icon", "Texture/Icon/kf_n1_p057_icon", "Texture/Icon/kf_n1_p095_icon", "Texture/Icon/kf_n1_p038_icon"};
	/// <summary>
	/// String-table IDs for reward names, indexed the same way as RewordIcon.
	/// </summary>
	private int[] RewordNames = new int[]{8000017, 8000018, 5003011, 5040123, 5040151, 5040152, 5040153, 5040154, 5040155};
	
	public UILabel title;
	
	/// <summary>
	/// Indexed by reward slot 0 to 2, so it needs at least three entries.
	/// </summary>
	public List<UILabel> infoLabel;

	/// <summary>
	/// Per-slot parent objects; each spawned reward is moved under its slot's entry and centred
	/// there.
	/// </summary>
	public List<GameObject> rewardPos;
	
	public GameObject BtnOk;
	
	public GameObject BtnCancel;
	
	public UISprite backGround;
	
	public UISprite Floor;

	public delegate void OnClick();
	
	public OnClick OnBtnOk;
	
	public List<Texture> RewordIcons;
	
	public GameObject win_sfx;
	
	#region LVUp
	private string lvUpBtnName { get { return "LVUp"; } }
	private string lvUpMsgBoxName { get { return "LVUpMsg"; } }
	private string lvUpSFX { get { return "UILocal/SFX/rank_up_in"; } }
	private string lvUpSound { get { return MainUIGeneral.SoundQuest; } }
	private string lvUpLabelSound { get { return "Sound/UI/UI_lv_up"; } }
	private float lvUpLabelSoundDelay;
	private float lvUpEnableClickTime = 1;
	private float lvUpSoundDelay = 0.2f;
	private float lvUpStayTime = 3;
	
	private GameObject _lvUpSFX;
	
	private UIMessageBox _msgBox;
	
	private int startLV;
	
	
	private string catagory = "BattleResult";
	/// <summary>
	/// Field initializers run when Unity creates the component, so CommonData.Instance must already
	/// be usable at that moment.
	/// </summary>
	private string[] lvUpInfoStr = new string[]{CommonData.Instance.TranslatedString(5040128),
												CommonData.Instance.TranslatedString(5000055),
												CommonData.Instance.TranslatedString(5000054),
												CommonData.Instance.TranslatedString(5000056)};
	
	private string staminaRecoverStr = MainUIGeneral.FormatString(5000057);
	#endregion
	
	/// <summary>
	/// Target object for the card buttons' long-press message, which ShowRewordCard wires up.
	/// </summary>
	[HideInInspector]
	public GameObject QuestPage;
	
	
	/// <summary>
	/// Called by OnBtnGet before the popup closes. QuestMessage replaces it only when it is given a
	/// non-null action.
	/// </summary>
	public System.Action GetTreasure;	
	
	void onLoadComplete(int index)
	{	
	}
	
	void onLoadError(int index,string error)
	{		
	}

    private int treasureID;
	
	private int Level;
	
	private bool ParentScale;
	
    /// <summary>
    /// Prefab spawned for card rewards (type 5). It must carry a CardButton component.
    /// </summary>
    public GameObject card;
	
	/// <summary>
	/// Prefab spawned for all other reward types. It needs a child named "titleTexture" that holds
	/// a UITexture.
	/// </summary>
	public GameObject other;

    private bool isStarReward = false;
	
	private ABAssetModel assetModel;
	
	/// <summary>
	/// Sizes the popup by the number of non-zero reward types. i ends as that count minus one, so
	/// three rewards give i = 2: background height 420, floor height 480, buttons at y -240, popup
	/// at y 40. No rewards give i = -1, which shrinks everything by one row.
	/// </summary>
	static public OnlineGiftTreasureMessage ShowTreasureMessage(UIPanel parentPanel, int ID, GameObject page, bool canGet, System.Action sendMsg = null)
	{
		int i = -1;
		int half = 80;
		GameObject prefab = Resources.Load("UILocal/Prefabs/OnlineGiftTreasureMessage") as GameObject;
		GameObject _Object = NGUITools.AddChild(parentPanel.gameObject, prefab);
		// Puts the popup and all its children, including inactive ones, on the Default layer so
		// they share the parent camera's layer.
		_Object.layer = LayerMask.NameToLayer("Default");
		foreach(Transform trans in _Object.GetComponentsInChildren<Transform>(true))
		{
			trans.gameObject.layer = _Object.layer;
		}
        if(CommonData.Instance.OnlineGiftTreasure.Data[ID].RewardType_1 != 0)
			++i;
        if(CommonData.Instance.OnlineGiftTreasure.Data[ID].RewardType_2 != 0)
			++i;
        if(CommonData.Instance.OnlineGiftTreasure.Data[ID].RewardType_3 != 0)
			++i;
		_Object.transform.localPosition = new Vector3(0,-40+40*i,-250);
		// Starts tiny; QuestMessage tweens the scale up to one over 0.2 s to make the popup pop
		// in.
		_Object.transform.localScale = Vector3.one*0.05f;
		OnlineGiftTreasureMessage msg = _Object.GetComponent<OnlineGiftTreasureMessage>();
		
		
		msg.backGround.GetComponent<UISprite>().width = 480;
		msg.backGround.GetComponent<UISprite>().height = 260 + half * i;
		msg.backGround.transform.localScale = new Vector3(1,1,1);
		
		msg.Floor.GetComponent<UISprite>().width = 500;
		msg.Floor.GetComponent<UISprite>().height = 320 + half * i;
		msg.Floor.transform.localScale = new Vector3(1,1,1);
		
		// Two buttons sit side by side, 95 units left and right of centre, below the last reward
		// row.
		msg.BtnOk.transform.localPosition = new Vector3(95,-80 - half * i,0);
		msg.BtnCancel.transform.localPosition = new Vector3(-95,-80 - half * i,0);
		
		msg.QuestPage = page;
		msg.QuestMessage(ID,5062036,canGet,sendMsg);

        return msg;
    }
	
	/// <summary>
	/// Same layout as ShowTreasureMessage, but it shows a single centred OK button, hides Cancel
	/// and passes no claim callback.
	/// </summary>
	static public OnlineGiftTreasureMessage ShowTreasureMessage_CallBack(UIPanel parentPanel, int ID, GameObject page,
			bool canGet)
	{
		int i = -1;
		int half = 80;
		GameObject prefab = Resources.Load("UILocal/Prefabs/OnlineGiftTreasureMessage") as GameObject;
		GameObject _Object = NGUITools.AddChild(parentPanel.gameObject, prefab);
		_Object.layer = LayerMask.NameToLayer("Default");
		foreach(Transform trans in _Object.GetComponentsInChildren<Transform>(true))
		{
			trans.gameObject.layer = _Object.layer;
		}
		if(CommonData.Instance.OnlineGiftTreasure.Data[ID].RewardType_1 != 0)
			++i;
		if(CommonData.Instance.OnlineGiftTreasure.Data[ID].RewardType_2 != 0)
			++i;
		if(CommonData.Instance.OnlineGiftTreasure.Data[ID].RewardType_3 != 0)
			++i;
		_Object.transform.localPosition = new Vector3(0,-40+40*i,-250);
		_Object.transform.localScale = Vector3.one*0.05f;
		OnlineGiftTreasureMessage msg = _Object.GetComponent<OnlineGiftTreasureMessage>();
		
		
		msg.backGround.GetComponent<UISprite>().width = 480;
		msg.backGround.GetComponent<UISprite>().height = 260 + half * i;
		msg.backGround.transform.localScale = new Vector3(1,1,1);
		
		msg.Floor.GetComponent<UISprite>().width = 500;
		msg.Floor.GetComponent<UISprite>().height = 320 + half * i;
		msg.Floor.transform.localScale = new Vector3(1,1,1);
		
		msg.BtnOk.transform.localPosition = new Vector3(0,-80 - half * i,0);
		msg.BtnCancel.SetActive(false);
		
		msg.QuestPage = page;
		msg.QuestMessage_callback(ID,5062034);
		
		return msg;
	}
	
	/// <summary>
	/// Fills the dialog for the claim flow. The title string is formatted with the record's Day
	/// value. Cancel is always wired to OnBtnCancel. OK is wired to OnBtnGet only when canGet is
	/// true; otherwise it is disabled and its label is greyed.
	/// </summary>
	public void QuestMessage(int ID, int titleID, bool canGet = false, System.Action sendMsg = null)
	{
        treasureID = ID;
		if(sendMsg != null)
			GetTreasure = sendMsg;

        TweenScale.Begin(gameObject, 0.2f, Vector3.one);
		
		title.text = string.Format(MainUIGeneral.FormatString(titleID), CommonData.Instance.OnlineGiftTreasure.Data[ID].Day);
		
		win_sfx.SetActive(false);

		
			
		// EventDelegate.Add adds a handler to the button's list.
		EventDelegate.Add(BtnCancel.GetComponent<UIButton>().onClick, OnBtnCancel);
			
		if(BtnOk.GetComponentInChildren<UILabel>() != null)
		{
			BtnOk.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(5062013);
		}
		
		if(BtnCancel.GetComponentInChildren<UILabel>() != null)
		{
			BtnCancel.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(5000023);
		}
		

		if(canGet){
			EventDelegate.Add(BtnOk.GetComponent<UIButton>().onClick, OnBtnGet);	
		}else{
			BtnOk.GetComponent<UIButton>().isEnabled = false;
			BtnOk.GetComponentInChildren<UILabel>().effectColor = Color.gray;	
		}
		
		SetUpIcon();	
		
			
	}
	
	/// <summary>
	/// Variant used by ShowTreasureMessage_CallBack: a plain translated title, the win effect
	/// turned on, and OK always wired to OnBtnGet. Because no cancel handler is added here, OK is
	/// the only way to close this popup.
	/// </summary>
	public void QuestMessage_callback(int ID, int titleID)
	{
		treasureID = ID;

		TweenScale.Begin(gameObject, 0.2f, Vector3.one);
		title.text = CommonData.Instance.TranslatedString(titleID);
		win_sfx.SetActive(true);
			
		
		if(BtnOk.GetComponentInChildren<UILabel>() != null)
		{
			BtnOk.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(5000014);
		}
		EventDelegate.Add(BtnOk.GetComponent<UIButton>().onClick, OnBtnGet);	
		SetUpIcon();
	}
	
	/// <summary>
	/// Walks the three reward slots of the current treasure record in order. Type 0 clears that
	/// slot's label, type 5 spawns a card button, and any other type spawns an icon sprite. The
	/// slot index 0, 1 or 2 picks the matching infoLabel and rewardPos entry.
	/// </summary>
	private void SetUpIcon()
	{
        if(CommonData.Instance.OnlineGiftTreasure.Data[treasureID].RewardType_1 != 0)
		{
			if(CommonData.Instance.OnlineGiftTreasure.Data[treasureID].RewardType_1 == 5)
                ShowRewordCard(card, CommonData.Instance.OnlineGiftTreasure.Data[treasureID].RewardID_1, 0, CommonData.Instance.OnlineGiftTreasure.Data[treasureID].RewardAmount_1);
			else
                ShowRewordSprite(other, CommonData.Instance.OnlineGiftTreasure.Data[treasureID].RewardType_1, 0, CommonData.Instance.OnlineGiftTreasure.Data[treasureID].RewardAmount_1, CommonData.Instance.OnlineGiftTreasure.Data[treasureID].RewardID_1);
		}
		else
			infoLabel[0].text = string.Empty;
        if(CommonData.Instance.OnlineGiftTreasure.Data[treasureID].RewardType_2 != 0)
		{
			if(CommonData.Instance.OnlineGiftTreasure.Data[treasureID].RewardType_2 == 5)
                ShowRewordCard(card, CommonData.Instance.OnlineGiftTreasure.Data[treasureID].RewardID_2, 1, CommonData.Instance.OnlineGiftTreasure.Data[treasureID].RewardAmount_2);
			else
                ShowRewordSprite(other, CommonData.Instance.OnlineGiftTreasure.Data[treasureID].RewardType_2, 1, CommonData.Instance.OnlineGiftTreasure.Data[treasureID].RewardAmount_2, CommonData.Instance.OnlineGiftTreasure.Data[treasureID].RewardID_2);
		}
		else
			infoLabel[1].text = string.Empty;
        if(CommonData.Instance.OnlineGiftTreasure.Data[treasureID].RewardType_3 != 0)
		{
			if(CommonData.Instance.OnlineGiftTreasure.Data[treasureID].RewardType_3 == 5)
                ShowRewordCard(card, CommonData.Instance.OnlineGiftTreasure.Data[treasureID].RewardID_3, 2, CommonData.Instance.OnlineGiftTreasure.Data[treasureID].RewardAmount_3);
			else
                ShowRewordSprite(other, CommonData.Instance.OnlineGiftTreasure.Data[treasureID].RewardType_3, 2, CommonData.Instance.OnlineGiftTreasure.Data[treasureID].RewardAmount_3, CommonData.Instance.OnlineGiftTreasure.Data[treasureID].RewardID_3);
		}
		else
			infoLabel[2].text = string.Empty;
	}
	
	/// <summary>
	/// Does nothing, not even set the label, when the card prefab is null. The clone is first added
	/// under this popup and then moved under rewardPos[order] at scale 0.68.
	/// </summary>
	private void ShowRewordCard(GameObject CardButton, int cardID, int order, int amount)
	{
		if(null != CardButton)
		{
            GameObject go = NGUITools.AddChild(gameObject, CardButton);
			infoLabel[order].text = MainUIGeneral.GenerateDefaultCard(cardID).Info.Name + " x " + amount.ToString();
			
			// On release after a press of at least 0.3 s, sends OnCardButtonLongPress to
			// QuestPage. A drag cancels the press.
			UIButtonMessageEx bmEx = go.AddComponent<UIButtonMessageEx>();
			
            MainUIGeneral.AddDoubleClickPreventer(go);
			
			bmEx.trigger = UIButtonMessageEx.Trigger.OnRelease;
			
			bmEx.cancelPressWhenDragging = true;
			
			bmEx.target = QuestPage;
			
			bmEx.longPressDuration = 0.3f;
			
			bmEx.functionName = "OnCardButtonLongPress";
			
            CardButton cb = go.GetComponent<CardButton>();
            // The card is built as a default card from its ID, so level is hidden below because it
            // would not reflect any owned copy.
            CardButton.Property p = new CardButton.Property();
            p.card = MainUIGeneral.GenerateDefaultCard(cardID);
            p.enableState = CardEnable.Normal;
            p.isUsing = false;
            p.sortType = SortType.Rank;
            p.isLockShow = false;
			cb.ShowCardButton(p, false);
			
			// Stops CardButton from adding its own click handling, which keeps the long-press
			// message above as the card's only action.
			cb.dontAddCardButtonEvent = true;
			cb.cardLV.enabled = false;
			cb.cardLVBackGround.enabled = false;
			
			go.transform.localScale = Vector3.one * 0.68f;
			go.gameObject.transform.parent = rewardPos[order].transform;
			go.transform.localPosition = Vector3.zero;			
		}
	}
	
	/// <summary>
	/// Writes "name x amount" and the icon for one slot. The use argument is the slot's reward ID
	/// and only matters for pvp, where index use + 3 must stay within 0 to 8; for example, use 2
	/// selects entry 5. For types none or card, or any unknown type, the spawned object stays under
	/// the popup at its prefab position and the label is left as it was.
	/// </summary>
	private void ShowRewordSprite(GameObject RewardSprite, int type, int order, int amount, int use)
	{
		GameObject go = NGUITools.AddChild(gameObject, RewardSprite);
		
		UITexture broad = go.transform.FindChild("titleTexture").GetComponent<UITexture>();


        switch ((TreasureRewardType)type)
        {
            case TreasureRewardType.silver:
                infoLabel[order].text = CommonData.Instance.TranslatedString(RewordNames[0]) + " x " + amount.ToString();
                broad.mainTexture = Resources.Load(RewordIcon[0]) as Texture;
                go.gameObject.transform.parent = rewardPos[order].transform;
                go.gameObject.transform.localPosition = Vector3.zero;
                go.gameObject.transform.localScale = Vector3.one * 0.7f;
                break;

            case TreasureRewardType.gold:
                infoLabel[order].text = CommonData.Instance.TranslatedString(RewordNames[1]) + " x " + amount.ToString();
                broad.mainTexture = Resources.Load(RewordIcon[1]) as Texture;
                go.gameObject.transform.parent = rewardPos[order].transform;
                go.gameObject.transform.localPosition = Vector3.zero;
                go.gameObject.transform.localScale = Vector3.one * 0.7f;
                break;

            case TreasureRewardType.exp:
                infoLabel[order].text = CommonData.Instance.TranslatedString(RewordNames[2]) + " x " + amount.ToString();
                broad.mainTexture = Resources.Load(RewordIcon[2]) as Texture;
                go.gameObject.transform.parent = rewardPos[order].transform;
                go.gameObject.transform.localPosition = Vector3.zero;
                go.gameObject.transform.localScale = Vector3.one * 0.7f;
                break;

            case TreasureRewardType.ticket:
                infoLabel[order].text = CommonData.Instance.TranslatedString(RewordNames[3]) + " x " + amount.ToString();
                broad.mainTexture = Resources.Load(RewordIcon[3]) as Texture;
                go.gameObject.transform.parent = rewardPos[order].transform;
                go.gameObject.transform.localPosition = Vector3.zero;
                go.gameObject.transform.localScale = Vector3.one * 0.7f;
                break;

            case TreasureRewardType.pvp:
                infoLabel[order].text = CommonData.Instance.TranslatedString(RewordNames[use + 3]) + " x " + amount.ToString();
                broad.mainTexture = Resources.Load(RewordIcon[use + 3]) as Texture;
                go.gameObject.transform.parent = rewardPos[order].transform;
                go.gameObject.transform.localPosition = Vector3.zero;
                go.gameObject.transform.localScale = Vector3.one * 0.7f;
                break;

            case TreasureRewardType.guild:
                infoLabel[order].text = CommonData.Instance.TranslatedString(RewordNames[8]) + " x " + amount.ToString();
                broad.mainTexture = Resources.Load(RewordIcon[8]) as Texture;
                go.gameObject.transform.parent = rewardPos[order].transform;
                go.gameObject.transform.localPosition = Vector3.zero;
                go.gameObject.transform.localScale = Vector3.one * 0.7f;
                break;
        }
    }
	
	/// <summary>
	/// treasureID % 10 gives the day within the record ID; for example, 23 gives 3. If that day is
	/// more than one past the player's OnlineGiftTreasure count, a tip is shown and the popup stays
	/// open. With a count of 1, day 3 is refused and day 2 is accepted.
	/// </summary>
	void OnBtnGet()
	{
        int ID = treasureID % 10;
		if(Game.PlayerData.Instance.OnlineGiftTreasure + 1 < ID)
		{
			GameObject _obj = NGUITools.AddChild(gameObject, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject);
			// Depth 70 is meant to draw the tip above the popup's own panels.
			_obj.GetComponent<UIPanel>().depth = 70;
			_obj.layer = LayerMask.NameToLayer("Default");
			foreach(Transform trans in _obj.GetComponentsInChildren<Transform>(true))
			{
				trans.gameObject.layer = _obj.layer;
			}
			_obj.GetComponent<AllTip>().ShowTip(CommonData.Instance.TranslatedString(5062037));
			return;
		}
		
		// The claim callback runs before the close tween and before the broken-card display.
		if(GetTreasure != null)
			GetTreasure();
		
        // When ParentScale is set, the whole parent shrinks instead of just this popup.
        if (!ParentScale)
            TweenScale.Begin(gameObject, 0.2f, Vector3.zero);
        else
            TweenScale.Begin(gameObject.transform.parent.gameObject, 0.2f, Vector3.zero);
		
		// Shows at most one queued broken card per claim. Dequeue removes it, so any others stay
		// queued.
		if(Main.Instance.topFrame.brokenCards.Count > 0)
		{
			GameObject brokenPrefab = NGUITools.AddChild(gameObject.transform.parent.gameObject, Resources.Load("UILocal/Prefabs/CardBroken") as GameObject);
			brokenPrefab.GetComponent<CardBroken>().show(gameObject.transform.parent.gameObject, Main.Instance.topFrame.brokenCards.Dequeue());
		}
		// 0.25 s lets the 0.2 s shrink tween finish before the object is destroyed.
		Invoke("Finish", 0.25f);	
	}
	
	/// <summary>
	/// Closes the popup the same way as a claim, but without calling GetTreasure or checking the
	/// day.
	/// </summary>
	void OnBtnCancel()
	{
		if (!ParentScale)
            TweenScale.Begin(gameObject, 0.2f, Vector3.zero);
        else
            TweenScale.Begin(gameObject.transform.parent.gameObject, 0.2f, Vector3.zero);
		
		Invoke("Finish", 0.25f);	
	}
	
	void Finish()
	{
		Destroy(gameObject);	
	}
	
	
    /// <summary>
    /// Values match the RewardType_1 to RewardType_3 fields of the record. Card (5) is sent to
    /// ShowRewordCard, so ShowRewordSprite has no case for it.
    /// </summary>
    private enum TreasureRewardType
    {
        none = 0,
        silver = 1,//銀幣
        gold = 2,//魔石
        exp = 3,//經驗値
        ticket = 4,//魔法卷軸
        card = 5,//卡片
        pvp = 6,//陶杯
        guild = 7,//公會幣
    }
}
