/*
 * Builds and drives a prepaid bonus page: six reward tiers shown as columns of gift boxes, a
 * refill bar for progress toward each tier threshold, and return, store and receive buttons. init
 * stores the caller's context and starts icon loading; the load callback runs _init, which places
 * the rewards, adds the new gold to the event record, splits the total into full rounds and a
 * remainder, and animates the bar from the old to the new value. A crossed tier enables receive,
 * whose inbox reply shows a dialog; the dialog's callback idles the page or replays the bar.
 * Update rebuilds the page when the event changes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Game;

public partial class StoreGiftPageContents : MonoBehaviour
{
	#region ivar

	/// <summary>
	/// Local position of the first gift box; _init adds each box's tier and row offset to it.
	/// </summary>
	private const float offsetX = -387.0f;
	private const float offsetY = 48.0f;
	private const int col = 3;
	private const int row = 6;
	/// <summary>
	/// Added to the start of each bar segment after the first in countRefillBar, so segment k
	/// starts 8 units after refillBarScaleX[k - 1].
	/// </summary>
	private const float refillBarScaleOffsetX = 8.0f;

	[SerializeField]
	private WidgetsCollector widgets;
	
	private UIImageButton[] giftButton;
	private UILabel[] giftLable;
	
	private PrepaidEvent _prepaidEvent;
	private PrepaidEventRecord _record;
	
	private GameObject dialogBox;
	private System.Action dialogCallback;
	
	private GameObject _parent;
	private System.Action _PopPage;
	
	private int _addIngot;
	
	private int lastIngotRound;
	private int lastIngotCount;
	
	private int ingotRound;
	private int ingotCount;
	
	/// <summary>
	/// When false and the new total already reaches a full round, _init starts with every tier
	/// treated as passed, so all rewards show as claimed.
	/// </summary>
	public bool lastTimeGetReward = false;
	
	private int _lastArea;
	private int _area;
	
	private int _atLeft;
	private int _atRight;
	
	private List<GameObject> rewardBoxs;
	/// <summary>
	/// One list of reward objects per tier, indexed like _prepaidEvent.rewards; setupReward walks
	/// these lists to show or clear the claimed marks.
	/// </summary>
	private List<GameObject>[] rewards;
	
	/// <summary>
	/// Bar end position of each tier in thousandths of full scale: tier i fills the bar to
	/// refillBarScaleX[i] / 1000, so tier 0 ends at 0.132 and the last tier at 0.914.
	/// </summary>
	private float[] refillBarScaleX = {132.0f, 290.0f, 443.0f, 598.0f, 755.0f, 914.0f};
	
    /// <summary>
    /// Horizontal step between tier columns, and below it the vertical step between rewards inside
    /// one tier.
    /// </summary>
    public float widthOffset = 154.8f;
    public float heightOffset = -122.0f;
	
	/// <summary>
	/// Set while a reached tier still waits for the receive button; popPage refuses to leave the
	/// page while it is true.
	/// </summary>
	public bool pleaseReceive = false;

	/// <summary>
	/// Keeps Update from polling for a changed event until enableButton clears it; _init sets it
	/// again on every rebuild.
	/// </summary>
	private bool updateBlock = true;
	
	#endregion

	#region const

	private ABAssetModel assetModel;
	/// <summary>
	/// Icon paths in a fixed order; _init picks textures by index, so the kind-to-index switch
	/// there must match this list.
	/// </summary>
	private List<string> assetNames;
	
	#endregion	
	
	#region asset callback

	/// <summary>
	/// _init reads textures from assetModel, so the page is built here rather than in init.
	/// </summary>
	private void onLoadComplete(int index)
    {
        _init();
    }
	
	/// <summary>
	/// Nothing is shown on a load error; the page stays inactive unless _init runs.
	/// </summary>
	private void onLoadError(int index, string error)
    {
    }

    #endregion

	#region method

	private void loadAsset()
    {
		assetNames = new List<string>();
        assetNames.Add("Texture/Icon/ICON_friend");
        assetNames.Add("Texture/Icon/ICON_money01");
        assetNames.Add("UILocal/Texture/present_gold");
		assetNames.Add("Texture/Icon/kf_n1_p038_icon");
		assetNames.Add("Texture/Icon/kf_n1_p037_2_icon");
		assetNames.Add("Texture/Icon/kf_n1_p037_icon");
		assetNames.Add("Texture/Icon/kf_n1_p057_icon");
		assetNames.Add("Texture/Icon/ticket");
		assetNames.Add("Texture/Icon/kf_n1_p095_icon");
		
		ABAssetModel.Listener listener = new ABAssetModel.Listener();
        listener.onLoadComplete = new ABAssetModel.Listener.FnCompleteHandler(onLoadComplete);
        listener.onLoadError = new ABAssetModel.Listener.FnErrorHandler(onLoadError);
		
        assetModel = new ABAssetModel();
        assetModel.InceptTask(assetNames, listener, false);
    }
	
	/// <summary>
	/// Creates the dialog box once and reuses it. On creation its callback is endReceive; any later
	/// init call on the box replaces that callback, as _GetPersonalInbox does.
	/// </summary>
	private void showDialogBox()
	{
		if (dialogBox == null)
		{
			dialogBox = NGUITools.AddChild(gameObject, Resources.Load("UILocal/Prefabs/StoreGiftPageContentsDialogBox") as GameObject);
			Vector3 p = dialogBox.transform.localPosition;
			p.z = -70.0f;
			dialogBox.transform.localPosition = p;
			dialogBox.GetComponent<StoreGiftPageContentsDialogBox>().init(endReceive);
		}
		dialogBox.SetActive(true);
		dialogBox.GetComponent<StoreGiftPageContentsDialogBox>().PlayAnimation("enter", null);
	}

	/// <summary>
	/// Hides this page and shows a translated message box whose confirm action is the caller's pop
	/// callback.
	/// </summary>
	private void showMsgBox(int infoId)
	{
		gameObject.SetActive(false);
		Main.Instance.HideBottomButtons(false);
        UIMessageBox.Show(_parent.GetComponent<UIPageManager.UIPage>().PagePanel,CommonData.Instance.TranslatedString(5000031),CommonData.Instance.TranslatedString(infoId),CommonData.Instance.TranslatedString(5001259),_PopPage);		
	}

	/// <summary>
	/// Entry point from the parent page; goldCoin is the gold just added, applied to the event
	/// record in _init. With no event, an error message replaces the page.
	/// </summary>
	public void init(GameObject parent, System.Action PopPage, PrepaidEvent prepaidEvent, int goldCoin)
	{
		// Kept inactive until _init has laid out the page.
		gameObject.SetActive(false);
		
		_parent = parent;
		_PopPage = PopPage;
		_prepaidEvent = prepaidEvent;
		_addIngot = goldCoin;

		if (_prepaidEvent == null)
		{
			showMsgBox(5001261);
			return;
		}
	
		loadAsset();
	}
	
	/// <summary>
	/// Builds the page from _prepaidEvent and starts the bar. Update calls it again when the event
	/// changes, after the old gift boxes are destroyed.
	/// </summary>
	private void _init()
	{
		updateBlock = true;
		dialogCallback = enableButton;

		#region setup reward gift
		
		Vector3 position = Vector3.zero;
		Vector3 offSet = Vector3.zero;
		offSet.x = offsetX;
		offSet.y = offsetY;
		
		List<PrepaidReward> prepaidRewards = null;
		GameObject giftBox;
		GameObject reward;
		GameObject rewardPrefab = Resources.Load("UILocal/Prefabs/StoreGiftBox") as GameObject;
		GameObject cardPrefab = Resources.Load("UILocal/Prefabs/cardButton") as GameObject;
		GameObject prefab = Resources.Load("UILocal/Prefabs/reward") as GameObject;
		Texture icon = null;
		
		rewardBoxs = new List<GameObject>();
		rewards = new List<GameObject>[row];
	
		// i is the tier, placed along x; j is the reward within that tier, placed along y.
		for (var i = 0; i < row; ++i)
		{
			rewards[i] = new List<GameObject>();
			
			// The event must hold at least row reward lists.
			prepaidRewards = _prepaidEvent.rewards[i];
			
			for (var j = 0; j < prepaidRewards.Count; ++j)
			{
				giftBox = NGUITools.AddChild(gameObject, rewardPrefab);
				rewardBoxs.Add(giftBox);
				
	            // Rewriting position in the switch below is harmless because all three components are
	            // reset here on each pass.
	            position.x = widthOffset * i;
	            position.y = heightOffset * j;
	            position.z = -1.0f;
	            giftBox.transform.localPosition = position + offSet;
				giftBox.transform.FindChild("amount").GetComponent<UILabel>().text = "x" + prepaidRewards[j].attchmentAmount.ToString();
	            giftBox.transform.localScale = Vector3.one * 0.9f;
				
				switch (prepaidRewards[j].attchmentKind)
				{
					case Game.AttachmentKind.Card:
						reward = NGUITools.AddChild(giftBox, cardPrefab);
						rewards[i].Add(reward);
						reward.name = "reward";
						position = new Vector3(-3.5f, 4.75f, -1.0f);
        				reward.transform.localPosition = position;
						
						// Long presses on a card reward are sent to the parent page as
						// OnCardButtonLongPress after 0.3 seconds.
						UIButtonMessageEx _mesEx = reward.AddComponent<UIButtonMessageEx>();
						_mesEx.trigger = UIButtonMessageEx.Trigger.OnPress;
						_mesEx.target = _parent;
						_mesEx.longPressDuration = 0.3f;
						_mesEx.functionName = "OnCardButtonLongPress";

						CardButton cb = reward.GetComponent<CardButton>();
						CardButton.Property cp = new CardButton.Property();
						cp.card = MainUIGeneral.GenerateDefaultCard(prepaidRewards[j].attchmentID, false);
						cp.isBottomShow = false;
						cb.ShowCardButton(cp, false);
						cb.dontAddCardButtonEvent = true;
						break;
						
					default:
						reward = NGUITools.AddChild(giftBox, prefab);
						rewards[i].Add(reward);
						reward.name = "reward";
						position = new Vector3(-3.15f, 4.75f, -1.0f);
        				reward.transform.localPosition = position;
					
						// Each kind maps to a fixed index in assetNames, as filled in loadAsset.
						switch (prepaidRewards[j].attchmentKind)
						{
							case Game.AttachmentKind.FriendshipValue:
								icon = assetModel.GetAsset(assetNames[0]) as Texture;
								break;
							case Game.AttachmentKind.SilverCoin:
								icon = assetModel.GetAsset(assetNames[1]) as Texture;
								break;
							case Game.AttachmentKind.GoldCoin:
								icon = assetModel.GetAsset(assetNames[2]) as Texture;
								break;
							case Game.AttachmentKind.GuildPoint:
								icon = assetModel.GetAsset(assetNames[3]) as Texture;
								break;
							case Game.AttachmentKind.PVPPoint:
								icon = assetModel.GetAsset(assetNames[4]) as Texture;
								break;
							case Game.AttachmentKind.ExpeditionPoint:
								icon = assetModel.GetAsset(assetNames[5]) as Texture;
								break;
							case Game.AttachmentKind.Money:
								icon = assetModel.GetAsset(assetNames[6]) as Texture;
								break;
							case Game.AttachmentKind.Ticket:
								icon = assetModel.GetAsset(assetNames[7]) as Texture;
								break;
							case Game.AttachmentKind.RealtimePoint:
								icon = assetModel.GetAsset(assetNames[8]) as Texture;
								break;
						}
						reward.transform.FindChild("CardTexture").GetComponent<UITexture>().mainTexture = icon; 
						break;
				}
			}
		}
	
		#endregion
	
		_record = GameApp.Instance.SelfData.GetCurrentPrepaidEventRecord(_prepaidEvent.id);
		// Progress is counted in rounds of the last threshold. With a last threshold of 3000 and
		// goldPrepaid 7200, lastIngotRound is 2 and lastIngotCount is 1200.
		lastIngotRound = _record.goldPrepaid / _prepaidEvent.thresholds[row - 1];
		lastIngotCount = _record.goldPrepaid % _prepaidEvent.thresholds[row - 1];
		// The record's total is raised by the new gold before the new round and remainder are
		// taken.
		_record.goldPrepaid += _addIngot;
		
		ingotRound = _record.goldPrepaid / _prepaidEvent.thresholds[row - 1];
		ingotCount = _record.goldPrepaid % _prepaidEvent.thresholds[row - 1];
		
		// Tier reached by the old and the new remainder; row means every threshold is passed.
		_lastArea = conditionArea(lastIngotCount);
		_area = conditionArea(ingotCount);
		
		_atLeft = _lastArea;
		_atRight = _area;
		
		// Once a full round is reached, the bar starts as if all tiers were passed unless
		// lastTimeGetReward is set.
		if (ingotRound >= 1 && !lastTimeGetReward)
		{
			_atLeft = row;
		}
		
		pleaseReceive =false;
		
		setupReturn();
		setupReceive();
		setupRefillLable();
		
		// widgets
		enableReturn(true);
		enableStore(true);
		enableReceive(false);
		
		StoreGiftPageDisplay target = _parent.GetComponent<StoreGiftPageDisplay>();
		if (target != null)
		{
			target.block = true;
		}
		
		setupRefillLableColor(_atLeft);
		setupReward(_atLeft, _atLeft);
		
		GameObject refillBar = widgets.collects[(int)WidgetList.refillBar] as GameObject;
		Vector3 localScale = refillBar.transform.localScale;
		// Initial bar length comes from the old remainder; a full round shows the bar full
		// instead.
		localScale.x = countRefillBar(lastIngotCount, _atLeft);
		if (ingotRound >= 1)
		{
			localScale.x = 1.0f;
		}
		refillBar.transform.localScale = localScale;
		
		gameObject.SetActive(true);
		
		// Round count rose: fill the bar to full scale. Only the remainder rose: fill to the new
		// remainder's position. Neither: no animation, so the buttons are enabled now and an empty
		// bar is hidden.
		if (ingotRound - lastIngotRound > 0)
		{
			StartCoroutine(barAnimation(_lastArea, countRefillBar(lastIngotCount, _atLeft), 1.0f));
		}
		else if (ingotCount - lastIngotCount > 0 )
		{
			StartCoroutine(barAnimation(_lastArea, countRefillBar(lastIngotCount, _atLeft), countRefillBar(ingotCount, _area)));
		}
		else
		{
			enableButton();
			
			if (localScale.x == 0.0f)
			{
				refillBar.SetActive(false);
			}
		}
		
		(widgets.collects[(int)WidgetList.button_return_label] as GameObject).GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5000011);
		(widgets.collects[(int)WidgetList.lable1] as GameObject).GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5001252);
		(widgets.collects[(int)WidgetList.eventTime] as GameObject).GetComponent<UILabel>().text = _prepaidEvent.startTime.ToString("yyyy/M/d") + " ~ " + _prepaidEvent.endTime.ToString("yyyy/M/d");
		(widgets.collects[(int)WidgetList.countdown] as GameObject).GetComponent<UILabel>().text = string.Format(MainUIGeneral.FormatString(5001254), _prepaidEvent.thresholds[_area] - ingotCount);
		(widgets.collects[(int)WidgetList.lable2] as GameObject).GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5001255);
		
		// A full round ends the countdown: a fixed translated message replaces it and the store
		// button is hidden.
		if (ingotRound >= 1)
		{
			(widgets.collects[(int)WidgetList.countdown] as GameObject).GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5001269);
			(widgets.collects[(int)WidgetList.button_store] as GameObject).SetActive(false);
		}
	}
	
	/// <summary>
	/// Polls for the currently available event once the page is idle; a different event rebuilds
	/// the page, and no event ends it with a message.
	/// </summary>
	private void Update()
	{
		if (updateBlock)
			return;
			
		PrepaidEvent prepaidEvent = GameApp.Instance.ActivityData.GetAvailablePrepaidEvent();
		
		if (_prepaidEvent == prepaidEvent)
			return;
		
		_prepaidEvent = prepaidEvent;
		
		if (_prepaidEvent == null)
		{
			showMsgBox(5001262);
			return;
		}
		else
		{
			// Zeroed so the rebuilt page adds nothing more to the record's goldPrepaid.
			_addIngot = 0;
			//destroy
			foreach(GameObject giftBox in rewardBoxs)
			{
				Destroy(giftBox);
			}
			rewardBoxs = null;
			rewards = null;
			
			_init();
		}
	}

	/// <summary>
	/// Returns the first tier whose threshold is above the count, or row if none is. With
	/// thresholds starting 100, 300, a count of 250 gives 1, and a count of 100 also gives 1.
	/// </summary>
	private int conditionArea(int ingotCount)
	{
		int i = 0;
		
		for (; i < row; ++i)
		{
			if (ingotCount < _prepaidEvent.thresholds[i])
			{
				return i;
			}
		}
		
		return i;
	}
	
	/// <summary>
	/// Maps a bar scale back to a tier by comparing it, times 1000, with refillBarScaleX. 0.215
	/// gives 1 (132 &lt;= 215 &lt; 290); 1.0 gives 6, the same as row.
	/// </summary>
	private int conditionArea(float barValue)
	{
		int i = 0;
		
		for (; i < refillBarScaleX.Length; ++i)
		{
			if ((barValue * 1000.0f) < refillBarScaleX[i])
				return i;
		}
		
		return i;
	}

	/// <summary>
	/// Returns the page to idle: return and store usable, receive hidden, the parent display
	/// unblocked, Update polling allowed, and Escape bound to the return button.
	/// </summary>
	private void enableButton()
	{
		enableReturn(true);
		enableStore(true);
		enableReceive(false);
		
		StoreGiftPageDisplay target = _parent.GetComponent<StoreGiftPageDisplay>();
		if (target != null)
		{
			target.block = false;
		}
		
		updateBlock = false;
		
		GameObject goReturn = widgets.collects[(int)WidgetList.button_return] as GameObject;
		KeyBindButton keyBind = goReturn.AddComponent<KeyBindButton>();  
        keyBind.Initialize(this.gameObject, KeyCode.Escape);
	}

	/// <summary>
	/// Dialog callback used after exactly one round when the new remainder is in tier 0: replays
	/// the bar from empty to the remainder, or only enables the buttons if the remainder is zero.
	/// </summary>
	private void cycle()
	{
		if (ingotCount == 0)
		{
			enableButton();
			return;
		}

		_atLeft = 0;

		StartCoroutine(barAnimation(_atLeft, 0.0f, countRefillBar(ingotCount, _area)));
	}
	
	#endregion

	#region socket event
	
	/// <summary>
	/// Inbox reply: the dialog is shown and given dialogCallback (enableButton unless it was set to
	/// cycle), and the rewards are refreshed for _atLeft and _atRight.
	/// </summary>
	private void _GetPersonalInbox(WebMsg msg)
	{
		StaterManager.Instance.SetTypeStaterValue(new StaterManager.Type[] { StaterManager.Type.Mail });
		
		showDialogBox();
		dialogBox.GetComponent<StoreGiftPageContentsDialogBox>().init(dialogCallback);
		setupReward(_atLeft, _atRight);
	}
	
	#endregion
	
	#region events
		
	/// <summary>
	/// Turns the bar's final length into a tier. If it passes a tier beyond _atLeft, that tier
	/// becomes the new _atLeft and the receive button waits for the player; otherwise the page goes
	/// idle.
	/// </summary>
	private void endBarAnimation(float end)
	{
		_atRight = conditionArea(end);
		
		if (_atRight - _atLeft > 0)
		{
			_atLeft = _atRight;
			pleaseReceive = true;
			enableReceive(true);
		}
		else
		{
			enableButton();
		}
	}
	
	/// <summary>
	/// Grows the bar from start to end, adding (end - start) per second of frame time, so any
	/// distance takes about one second. Each frame the tier under the bar tip drives label colors
	/// and rewards; on reaching end the length is clamped and endBarAnimation runs. Once a full
	/// round is reached the bar is held at 1.0 and every tier counts as passed.
	/// </summary>
	private IEnumerator barAnimation(int lastArea, float start, float end)
	{
		GameObject refillBar = widgets.collects[(int)WidgetList.refillBar] as GameObject;
		Vector3 localScale = refillBar.transform.localScale;
		float offset = end - start;
		localScale.x = start;

		while (true)
		{
			localScale.x += offset * Time.deltaTime;
			
			int area = conditionArea(localScale.x);
			if (ingotRound >= 1) 
			{
				area = row;
				localScale.x = 1.0f;
			}

			if (localScale.x >= end)
			{
				localScale.x = end;
				setupRefillLableColor(area);
				setupReward(lastArea, area);
				refillBar.transform.localScale = localScale;
				endBarAnimation(end);
				break;
			}

			setupRefillLableColor(area);
			setupReward(lastArea, area);
			refillBar.transform.localScale = localScale;
			
			yield return null;
		}
	}
	
	/// <summary>
	/// Converts a remainder to a bar scale by linear interpolation between the tier's segment ends.
	/// Thresholds 100 and 300, count 200 in tier 1: 140 + (290 - 140) * 100 / 200 = 215, returned
	/// as 0.215. Tier 0 interpolates from 0, so count 50 of 100 gives 0.066; area row returns the
	/// last end, 0.914.
	/// </summary>
	private float countRefillBar(int ingotCount, int area)
	{
		float t = 0.0f;
		
		if (area == row)
		{
			t = refillBarScaleX[area - 1];
		}
		else if (area == 0)
		{
			float x0 = 0.0f;
			float x1 = refillBarScaleX[area];
			float y0 = 0.0f;
			float y1 = _prepaidEvent.thresholds[area];
			t = x0 + (x1 - x0) * (ingotCount - y0) / (y1 - y0);
		}
		else
		{
			float x0 = refillBarScaleX[area - 1] + refillBarScaleOffsetX;
			float x1 = refillBarScaleX[area];
			float y0 = _prepaidEvent.thresholds[area - 1];
			float y1 = _prepaidEvent.thresholds[area];
			t = x0 + (x1 - x0) * (ingotCount - y0) / (y1 - y0);
		}
		

		return t / 1000.0f;
	}
	
	private void setupRefillLable()
	{
		UILabel lable;
		
		for (int i = 0; i < row; ++i)
		{
			lable = (widgets.collects[(int)WidgetList.refillLable0 + i] as GameObject).GetComponent<UILabel>();
			// Each tier label shows its threshold.
			lable.text = string.Empty + _prepaidEvent.thresholds[i];
			lable.gameObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// Labels of tiers below area are drawn bright and the rest dark; barAnimation calls this every
	/// frame as the bar tip moves.
	/// </summary>
	private void setupRefillLableColor(int area)
	{
		Color bright = new Color(1.0f, 0.83137254902f, 0.0f, 1.0f);
		Color dark = new Color(0.83529411764f, 0.90196078431f, 1.0f, 1.0f);
		UILabel lable;
		
		for (int i = 0; i < area; ++i)
		{
			lable = (widgets.collects[(int)WidgetList.refillLable0 + i] as GameObject).GetComponent<UILabel>();
			lable.color = bright;
		}
		
		for (int i = area; i < row; ++i)
		{
			lable = (widgets.collects[(int)WidgetList.refillLable0 + i] as GameObject).GetComponent<UILabel>();
			lable.color = dark;
		}
	}

	/// <summary>
	/// Rewards in tiers below lastArea get a claimed mark (a badge on the card's stater sprite, or
	/// the CheckMark sprite) and all others lose it; the last two loops put every card in its
	/// normal state and hide every Blocker sprite.
	/// </summary>
	private void setupReward(int lastArea, int area)
	{
		for (int i = 0; i < lastArea; ++i)
		{
			foreach (GameObject reward in rewards[i])
			{
				CardButton card = reward.GetComponent<CardButton>();
				if( card != null )
				{	
					card.EnableStater(true);			
					card.GetComponent<CardButton>().stater.GetComponent<UISprite>().atlas = Resources.Load("UILocal/AtlasObject/Universal", typeof(UIAtlas)) as UIAtlas;
					card.GetComponent<CardButton>().stater.GetComponent<UISprite>().spriteName = "kf_k02_p25";
					card.GetComponent<CardButton>().stater.GetComponent<UISprite>().width = 68;
					card.GetComponent<CardButton>().stater.GetComponent<UISprite>().height = 58;
					card.GetComponent<CardButton>().stater.transform.localPosition = new Vector3(33, 33, 0);
				}
				else
				{
					reward.transform.FindChild("CheckMark").GetComponent<UISprite>().enabled = true;
				}
			}
		}
		
		
		for (int i = lastArea; i < row; ++i)
		{
			foreach (GameObject reward in rewards[i])
			{
				CardButton card = reward.GetComponent<CardButton>();
				if( card!=null )
				{
					card.EnableStater(false);
				}
				else
				{
					reward.transform.FindChild("CheckMark").GetComponent<UISprite>().enabled = false;
				}
			}
		}
		
		
		for (int i = 0; i < area; ++i)
		{
			foreach (GameObject reward in rewards[i])
			{
				CardButton card = reward.GetComponent<CardButton>();
				if( card != null )
				{	
					card.ShowEnableCardState(CardEnable.Normal);
				}
				else
				{
					reward.transform.FindChild("Blocker").GetComponent<UISprite>().enabled = false;
				}
			}
		}
		
		for (int i = area; i < row; ++i)
		{
			foreach (GameObject reward in rewards[i])
			{
				CardButton card = reward.GetComponent<CardButton>();
				if( card != null )
				{	
					card.ShowEnableCardState(CardEnable.Normal);
				}
				else
				{
					reward.transform.FindChild("Blocker").GetComponent<UISprite>().enabled = false;
				}
			}
		}
	}

	/// <summary>
	/// Initial dialog callback: restarts the bar from empty, filling it fully while more than one
	/// round is still unshown, otherwise to the new remainder, and counts one more round as shown.
	/// </summary>
	private void endReceive()
	{
		if (ingotRound - lastIngotRound > 1)
		{
			_atLeft = 0;
			StartCoroutine(barAnimation(_atLeft, 0.0f, 1.0f));
			lastIngotRound += 1;
		}
		else
		{
			_atLeft = 0;
			StartCoroutine(barAnimation(_atLeft, 0.0f, countRefillBar(ingotCount, _area)));
			lastIngotRound += 1;
		}
	}
	
	/// <summary>
	/// Receive button handler, reached by name through UIButtonMessage. Clears the pending flag,
	/// hides the store after a full round and requests the inbox; the flow continues in
	/// _GetPersonalInbox.
	/// </summary>
	private void clickReceive()
	{
		pleaseReceive = false;	
		
		if (ingotRound >= 1)
		{
			(widgets.collects[(int)WidgetList.countdown] as GameObject).GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5001269);
			(widgets.collects[(int)WidgetList.button_store] as GameObject).SetActive(false);
		}

		GameApp.Instance.MsgHandler.GetPersonalInbox(_GetPersonalInbox);
	}
	
	/// <summary>
	/// Branches on how many rounds are still unshown: more than one, or one with the remainder past
	/// tier 0, shows the dialog directly; one with the remainder in tier 0 sets cycle as the dialog
	/// callback and fetches the inbox; none only fetches the inbox.
	/// </summary>
	private void autoReceive()
	{
		int lastIngotRound = ingotRound - this.lastIngotRound;
		
		if(lastIngotRound > 1 )
		{
			showDialogBox();
			setupReward(_atLeft, _atRight);
		}
		else if (lastIngotRound == 1)
		{
			if ( _area == 0 )
			{
				dialogCallback = cycle;
				GameApp.Instance.MsgHandler.GetPersonalInbox(_GetPersonalInbox);
			}
			else
			{
				showDialogBox();
				setupReward(_atLeft, _atRight);
			}
		}
		else
		{
			GameApp.Instance.MsgHandler.GetPersonalInbox(_GetPersonalInbox);
		}
	}
	
	/// <summary>
	/// Same branching as autoReceive.
	/// </summary>
	private void sendReward()
	{
		int lastIngotRound = ingotRound - this.lastIngotRound;
		
		if(lastIngotRound > 1)
		{
			showDialogBox();
			setupReward(_atLeft, _atRight);
		}
		else if (lastIngotRound == 1)
		{
			if (_area == 0)
			{
				dialogCallback = cycle;
				GameApp.Instance.MsgHandler.GetPersonalInbox(_GetPersonalInbox);
			}
			else
			{
				showDialogBox();
				setupReward(_atLeft, _atRight);
			}
		}
		else
		{
			GameApp.Instance.MsgHandler.GetPersonalInbox(_GetPersonalInbox);
		}
	}
	
	/// <summary>
	/// Public hook for the parent: clicks on the store button are sent to functionName on target.
	/// The button is hidden once a full round is reached.
	/// </summary>
	public void setupStore(GameObject target, string functionName)
	{
		GameObject button = widgets.collects[(int)WidgetList.button_store] as GameObject;
		button.name = "button_store";
		MainUIGeneral.AddUIButtonMessage(button, target, functionName, UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddCourseButton(button, "StoreGiftPageContents", "store");
		MainUIGeneral.AddDoubleClickPreventer(button);
		MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
		button.SetActive(true);
		
		if (ingotRound >= 1)
		{
			button.SetActive(false);
		}
	}
	
	/// <summary>
	/// Return button handler: while a reward waits to be received, a message box with an empty
	/// action keeps the player on the page; otherwise the parent's pop callback runs.
	/// </summary>
	private void popPage()
	{
		if (pleaseReceive)
		{
			UIMessageBox.Show(_parent.GetComponent<UIPageManager.UIPage>().PagePanel,CommonData.Instance.TranslatedString(5000031),CommonData.Instance.TranslatedString(5001268),CommonData.Instance.TranslatedString(5001259), delegate() { return; });	
		}
		else
		{
			_PopPage();
		}
	}
	
	#endregion
	
	#region widgets
	
	#region button_return
	
	/// <summary>
	/// Clicks and Escape on the return button both reach popPage on this object.
	/// </summary>
	private void setupReturn()
	{
		GameObject btnReturn = widgets.collects[(int)WidgetList.button_return] as GameObject;
		btnReturn.name = "return";
		MainUIGeneral.AddUIButtonMessage(btnReturn, this.gameObject, "popPage", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddCourseButton(btnReturn, "StoreGiftPageContents", "return");
		MainUIGeneral.AddDoubleClickPreventer(btnReturn);
		MainUIGeneral.AddUIButtonSoundPlayer(btnReturn, MainUIGeneral.SoundCancel);
		//keybind
		KeyBindEmpty bindEmpty = btnReturn.AddComponent<KeyBindEmpty>();  
        bindEmpty.Initialize(this.gameObject, KeyCode.Escape);
	}
	
	private void enableReturn(bool enable)
	{
		Color enableColor = Color.white;
		Color disableColor = new Color(150.0f/255.0f, 150.0f/255.0f, 150.0f/255.0f, 1.0f);
		(widgets.collects[(int)WidgetList.button_return] as GameObject).GetComponent<UIButton>().isEnabled = enable;
		(widgets.collects[(int)WidgetList.button_return_label] as GameObject).GetComponent<UILabel>().color = enable? enableColor: disableColor;
	}	
	
	#endregion
	
	#region button_store
	
	/// <summary>
	/// After a full round the store button stays hidden whatever enable is.
	/// </summary>
	private void enableStore(bool enable)
	{
		if (ingotRound >= 1)
		{
			(widgets.collects[(int)WidgetList.button_store] as GameObject).SetActive(false);
			return;
		}
		
		(widgets.collects[(int)WidgetList.button_store] as GameObject).SetActive(enable);
	}
	
	#endregion
	

	#region button_receive
	
	private void setupReceive()
	{
		GameObject btnReceive = widgets.collects[(int)WidgetList.button_receive] as GameObject;
		btnReceive.name = "receive";
		MainUIGeneral.AddUIButtonMessage(btnReceive, this.gameObject, "clickReceive", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddCourseButton(btnReceive, "StoreGiftPageContents", "receive");
		MainUIGeneral.AddDoubleClickPreventer(btnReceive);
		MainUIGeneral.AddUIButtonSoundPlayer(btnReceive, MainUIGeneral.SoundAgree);
	}	
	
	/// <summary>
	/// Enabling shows the receive button with its active label, white colors and the point flag;
	/// disabling hides the button and flag and sets the inactive label with dimmed colors.
	/// </summary>
	private void enableReceive(bool enable)
	{
		(widgets.collects[(int)WidgetList.button_receive] as GameObject).GetComponent<UIButton>().isEnabled = enable;
		(widgets.collects[(int)WidgetList.button_receive] as GameObject).gameObject.SetActive(enable);
		(widgets.collects[(int)WidgetList.button_receive_label] as GameObject).GetComponent<UILabel>().text = enable ? CommonData.Instance.TranslatedString(5001256) : CommonData.Instance.TranslatedString(5001258);
		(widgets.collects[(int)WidgetList.button_receive_label] as GameObject).GetComponent<UILabel>().color = enable ? new Color(1.0f, 1.0f, 1.0f, 1.0f) : new Color(150.0f/255.0f, 0.0f/255.0f, 0.0f/255.0f, 1.0f);
		(widgets.collects[(int)WidgetList.button_receive_bg] as GameObject).GetComponent<UISprite>().color = enable ? new Color(1.0f, 1.0f, 1.0f, 1.0f) : new Color(150.0f/255.0f, 150.0f/255.0f, 150.0f/255.0f, 1.0f);
		(widgets.collects[(int)WidgetList.point_flag] as GameObject).gameObject.SetActive(enable);
	}
		
	
	#endregion
	
	#endregion

	#region mono

	private void OnDestroy()
	{
		MRelease.ClearAllObjectPoint(this);
	}

	#endregion
}
