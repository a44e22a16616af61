/*
 * Builds and runs a pop-up that shows the current escort buff holder, three reward slots and the
 * next diamond cost, and lets the player buy the buff. Show instantiates the prefab under a parent
 * and hands everything to Init, which fills the labels and wires the close, buy and name-list
 * buttons. A purchase passes a VIP gate and a confirmation box, then local gold and daily-limit
 * checks, and then a server request whose reply lands in OnCheckBuy. A successful reply updates
 * the player's gold and purchase count, reports the new buff through OnGetBuffFinish, and closes
 * the box with a reverse scale tween before destroying it.
 */
using UnityEngine;
using Game;

public class EscortBuffBox : MonoBehaviour
{
	public UILabel pTitle;
	public UIButton pCloseBtn;
	public UILabel pSubTitle1;
	public UILabel pTipLabel;
	public UILabel pInfoLabel;
	public UILabel pBonusLabel;
	public GameObject[] RewardPos;
	public UILabel[] RewardCountLabel;
	public UILabel pSubTitle2;
	public UIButton pNameListBtn;
	public GameObject pCardPos;
	public UILabel pNameLabel;
	public UILabel pGuildLabel;
	public UILabel pCostLabel;
	public UIButton pBuyBtn;
	public UILabel pBuyBtnLabel;
	public GameObject pCardInfoObj;
	public UILabel pNoBuffTipLabel;
	public TweenScale ts;
	public GameObject Parent;

	/// <summary>
	/// Card button for the current holder; Init creates it only for a positive join count, so
	/// otherwise it stays null.
	/// </summary>
	CardButton cardBtn;
	/// <summary>
	/// Run by the name-list button; it may be null, and OnListBtnClick checks for that before
	/// calling it.
	/// </summary>
	EventDelegate.Callback RecordCB;

	/// <summary>
	/// Holder's card and account ID: Init seeds them and a successful purchase replaces them, so
	/// the card-info page opened from the box shows the latest holder.
	/// </summary>
	Card buffCard;
	int buffPlayerID;
	int jCount;
	
	
	
	/// <summary>
	/// Success callback arguments in order: the buff count the server reports, then the holder's
	/// ID, name, guild name and card.
	/// </summary>
	public delegate void GetBuffFinish(int buffCount, int buffPID, string buffPName, string buffPGuildName, Card card);
	public GetBuffFinish OnGetBuffFinish;
	
	/// <summary>
	/// Returns the created GameObject to the caller; Init runs before any button can be pressed
	/// because it is what wires the handlers.
	/// </summary>
	public static GameObject Show(GameObject parent, int joinCount, int accountID, string name, string guildName, Card card, EventDelegate.Callback cb, GetBuffFinish getBuffFinish)
	{
		EscortBuffBox box = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/EscortBuffBox") as GameObject).GetComponent<EscortBuffBox>();
		box.Init(parent, joinCount, accountID, name, guildName, card, cb, getBuffFinish);
		return box.gameObject;
	}
	
	public void Init(GameObject parent, int joinCount, int accountID, string name, string guildName, Card card, EventDelegate.Callback cb, GetBuffFinish getBuffFinish)
	{
		Parent = parent;
		buffPlayerID = accountID;
		buffCard = card;
		RecordCB = cb;
		OnGetBuffFinish = getBuffFinish;
		
		EventDelegate.Add(pCloseBtn.onClick, OnCloseBtnClick);
		EventDelegate.Add(pBuyBtn.onClick, OnBuyBtnClick);
		EventDelegate.Add(pNameListBtn.onClick, OnListBtnClick);
		
		jCount = joinCount;
		// The join count is capped at CarGodLimit before it is scaled to a percentage: with a
		// limit of 5 and a bonus of 0.02, a join count of 7 gives 5 * 0.02 * 100 = 10.
		float bonus = (jCount > GameSettings.Instance.CarGodLimit ? GameSettings.Instance.CarGodLimit : jCount) * GameSettings.Instance.CarGodBonus * 100f;
		pTitle.text = CommonData.Instance.TranslatedString(5067211);
		pSubTitle1.text = CommonData.Instance.TranslatedString(5067212);
		pTipLabel.text = string.Format(MainUIGeneral.FormatString(5067213), jCount, bonus.ToString());
		pInfoLabel.text = CommonData.Instance.TranslatedString(5067214);
		pBonusLabel.text = CommonData.Instance.TranslatedString(5067215);
		pSubTitle2.text = CommonData.Instance.TranslatedString(5067216);
		
		pBuyBtnLabel.text = CommonData.Instance.TranslatedString(5067217);
		
		// With no joins there is no holder, so the name and guild stay blank, the no-buff tip is
		// shown and no card button is made.
		if(jCount <=0)
		{
			pNameLabel.text = string.Empty;
			pGuildLabel.text = string.Empty;
			pNoBuffTipLabel.text = CommonData.Instance.TranslatedString(5067225);
		}
		else
		{
			pNameLabel.text = name;
			pGuildLabel.text = guildName;
			pNoBuffTipLabel.text = string.Empty;
			cardBtn = NGUITools.AddChild(pCardPos,Resources.Load("UILocal/Prefabs/CardButton") as GameObject).GetComponent<CardButton>();
			SetCard(cardBtn, buffCard);	
		}
		
		pCardInfoObj.SetActive(jCount > 0);
		
		//顯示獎勵
		for(int i=0;i<3;i++)
		{
			// Three reward slots, so RewardPos and RewardCountLabel need at least three entries;
			// element 0 of each CarGodPresent(i) goes to GenerateDefaultCard and element 1 is
			// shown as the count.
			CardButton getButton = NGUITools.AddChild(RewardPos[i], Resources.Load("UILocal/Prefabs/CardButton") as GameObject).GetComponent<CardButton>();		
			getButton.ShowCardButton(MainUIGeneral.GenerateDefaultCard(GameSettings.Instance.CarGodPresent(i)[0], false));	
			getButton.dontAddCardButtonEvent = true;
			RewardCountLabel[i].text = "x" + GameSettings.Instance.CarGodPresent(i)[1].ToString();
		}
		
		//购买娃关消耗钻石数
		int useCount = GameApp.Instance.SelfData.dailyPurchaseCount[PurchaseType.CARGOD];
		// The price table is indexed by today's purchase count plus one, so after 0 purchases the
		// label shows entry 1, the price of the next buy.
		pCostLabel.text = CommonData.Instance.MoreNumTable.Data[PurchaseType.CARGOD][useCount + 1].ToString();
	}
	
	void OnBuyBtnClick()
	{
		GameSoundManager.Instance.PlayOneShot("Sound/UI/UI_agree");
		
		// Both values are read at click time and captured by the confirm lambda, so its checks use
		// the count from when the confirmation opened.
		int UseBuffCount = GameApp.Instance.SelfData.dailyPurchaseCount[PurchaseType.CARGOD];
		int VipLimit = CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].CarGod;
		
		// Scans VipTable entries 0 to 16 for the lowest level with a positive CarGod allowance; -1
		// means none qualified, and then the gate is skipped.
		int allowVip = -1;
		for(int i = 0; i < 17; i++)
		{
			if (CommonData.Instance.VipTable[i].CarGod > 0)
			{
				allowVip = i;
				break;
			}
		}
		
		// A player below that level gets only a notice whose OK button opens the gold purchase
		// flow, and no request is sent.
		if (allowVip >= 0 && GameApp.Instance.SelfData.vipLevel < allowVip)
		{
			UIMessageBox.Show(Parent.GetComponent<UIPanel>(), 
				CommonData.Instance.TranslatedString(5000031), CommonData.Instance.TranslatedString(5067227).Replace("<$t>", allowVip.ToString()), 
				CommonData.Instance.TranslatedString(5001112), () => 
				{
						Main.Instance.topFrame.BuyGoldMessage(null);
				}, 
				CommonData.Instance.TranslatedString(5002114), () => 
				{
				});
		}
		else
		{
			//弹跳框内容
			string conStr = string.Format(MainUIGeneral.FormatString(5067220), 
				CommonData.Instance.MoreNumTable.Data[PurchaseType.CARGOD][UseBuffCount + 1].ToString(), UseBuffCount.ToString(), VipLimit.ToString());
			
			//如果已達娃關人數上限 加字
			if (jCount >= GameSettings.Instance.CarGodLimit)
			{
				// At or above CarGodLimit the bonus in Init is already capped, and an extra line
				// is appended to the confirmation text.
				conStr = conStr + "\n" + CommonData.Instance.TranslatedString(5067221);
			}
			
			UIMessageBox.Show(Parent.GetComponent<UIPanel>(), 
				CommonData.Instance.TranslatedString(5000031), conStr, 
				CommonData.Instance.TranslatedString(5001112), () => 
				{
					// Gold is checked first, then the daily limit; the listener is set and the
					// request sent only when both checks pass.
					if(GameApp.Instance.SelfData.GoldCoin < CommonData.Instance.MoreNumTable.Data[PurchaseType.CARGOD][UseBuffCount + 1])
					{
						ShowBuyGoldMsgBox();
					}
					else if (UseBuffCount >= VipLimit)
					{
						ShowDailyLimitBox();
					}
					else
					{
						// The listener is assigned before the request so that the reply is routed
						// to OnCheckBuy.
						GameApp.Instance.MsgHandler.Listener.Onset_escort_buff = OnCheckBuy;
						GameApp.Instance.MsgHandler.set_escort_buff();	
					}
			}, 
				CommonData.Instance.TranslatedString(5002114), () => {});
		}
	}
	
	void ShowDailyLimitBox()
	{
		UIMessageBox.Show(Parent.GetComponent<UIPanel>(), CommonData.Instance.TranslatedString(5000031),
			CommonData.Instance.TranslatedString(5001808), CommonData.Instance.TranslatedString(5001122), 
			() => {}); 
	}
	
	void OnCheckBuy(WebMsg msg)
	{
		set_escort_buff SEB = msg as set_escort_buff;
		// A failed result does nothing: the box stays open and local data is unchanged.
		if(SEB._result)
		{
			buffPlayerID = SEB._buffAccountID;
			buffCard = SEB._buffCard;
			
			//扣钻
			int UseBuffCount = GameApp.Instance.SelfData.dailyPurchaseCount[PurchaseType.CARGOD];
			// The cost is looked up before the count is incremented, so the amount deducted is the
			// same price entry the confirmation showed.
			GameApp.Instance.SelfData.GoldCoin -= CommonData.Instance.MoreNumTable.Data[PurchaseType.CARGOD][UseBuffCount + 1];
			//剩余强化次数减1
			GameApp.Instance.SelfData.dailyPurchaseCount[PurchaseType.CARGOD] ++;
			Main.Instance.topFrame.Refresh();

			if (OnGetBuffFinish != null)
				OnGetBuffFinish(SEB._usecount, SEB._buffAccountID, SEB._buffPlayerName, SEB._buffGuildName, SEB._buffCard);
		
			// The callback runs before the close tween starts, so the caller gets the new buff
			// while the box still exists.
			OnCloseBtnClick();
		}
	}
	
	void OnCloseBtnClick()
	{
		GameSoundManager.Instance.PlayOneShot("Sound/UI/UI_cancel");
		
		// Destruction waits for the tween's onFinished, so the box shrinks away before it is
		// removed.
		EventDelegate.Add(ts.onFinished, SelfDestory);
		ts.PlayReverse();
	}

	void SelfDestory()
	{
		GameObject.Destroy(gameObject);
	}
	
	
	/// <summary>
	/// Shows the card without surpass points and replaces the button's default click handlers with
	/// OnInfoCardClick.
	/// </summary>
	void SetCard(CardButton cardBtn, Card card)
	{
		if (cardBtn != null)
		{
			CardButton.Property prop = new CardButton.Property();
			prop.card = card;
			prop.enableState = CardEnable.Normal;
			prop.isUsing = false;
			prop.sortType = SortType.Rank;
			prop.isLockShow = false;
			cardBtn.ShowCardButton(prop);
			cardBtn.EnableSurpassPoint(false);
			cardBtn.dontAddCardButtonEvent = true;
			UIButton btn = cardBtn.GetComponent<UIButton>();
			btn.onClick.Clear();
			EventDelegate.Add(btn.onClick, OnInfoCardClick);
		}
	}
	
	void OnInfoCardClick()
	{
		GameSoundManager.Instance.PlayOneShot("Sound/UI/UI_agree");
		
		UIPageManager.UIPage page = Main.Instance.PageManager.PushPage("UICardInfoPage");
		
		page.GetComponent<UICardInfoPage>().FriendCardInfo(buffPlayerID.ToString(), buffCard);
		page.GetComponent<UICardInfoPage>().OnCardInfoPageLeave += OnCardInfoLeave;
		// Parent stays hidden while the card-info page is open; OnCardInfoLeave reactivates it
		// when that page raises its leave event.
		Parent.SetActive(false);
	}
	
	void OnListBtnClick()
	{
		GameSoundManager.Instance.PlayOneShot("Sound/UI/UI_agree");
		
		if (RecordCB != null)
		{
			RecordCB();
		}
	}
	
	void OnCardInfoLeave()
	{
		Parent.SetActive(true);
	}
	
	void ShowBuyGoldMsgBox()
	{
		// Unlike the other boxes here, this one is shown on the top frame's panel rather than on
		// Parent.
		UIMessageBoxInfo msgInfo = new UIMessageBoxInfo();
		msgInfo.title = CommonData.Instance.TranslatedString(5000031);
		msgInfo.infomation = MainUIGeneral.FormatString(5001111);
		msgInfo.okString = CommonData.Instance.TranslatedString(5000014);
		msgInfo.cancelBtnstring = CommonData.Instance.TranslatedString(5000023);
		
		#region OK button event
		// Index 0 is the OK action, which opens the gold purchase flow; index 1 is left null for
		// the cancel button.
		System.Action[] btnCBList = new System.Action[2];
		btnCBList[0] = () => 
		{
			Main.Instance.topFrame.BuyGoldMessage(null);
		};
		btnCBList[1] = null;
		#endregion
		
		//Show message box.
		UIMessageBox.Show(msgInfo, Main.Instance.topFrame.PagePanel, btnCBList);
	}
}
