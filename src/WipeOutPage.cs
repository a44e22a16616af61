/*
 * Shows the result of a level sweep and handles its "again" button. A normal entry repeats the
 * sweep, either once or as a batch sized from tickets, stamina and the day's remaining passes, and
 * offers a gold-paid sweep when no tickets are left. A disposable entry instead runs a chain of
 * material syntheses using IDs taken from the card rank-up page. MakeWipeOutItem needs Show to
 * have run first, because it parents the widget under the panel that SetupUIWidgets creates.
 * Syntheses run from the last ID to the first, one server request at a time, and each success adds
 * a row to a scrolling list.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Game;

public class WipeOutPage : UIPageManager.UIPage
{
    /// <summary>
    /// Synthesis table IDs. SysthesizeMessage replaces the whole list, and GoSysthesize walks it by
    /// index from the last entry down to 0.
    /// </summary>
    List<int> systhesizeID = new List<int>();
    UIPageManager manager;
    /// <summary>
    /// Root of everything this page draws. SetupUIWidgets builds it once and CleanUp resets it, so
    /// PagePanel only works after Show has run.
    /// </summary>
    GameObject panel = null;
	/// <summary>
	/// Sweep result widget. It is created on the first MakeWipeOutItem call and reused by later
	/// calls until OnBack destroys it.
	/// </summary>
	GameObject wipeoutobj;
	int LevelID;
	int RaidsTimes;
	/// <summary>
	/// 0 selects a single sweep and 1 a batch of Main.Instance.RaidsTimes sweeps. Any other value
	/// makes OnWipe stop after computing the pass count.
	/// </summary>
	int wipeType;
	int WipeTimes;
	Card DropCardData;
	int DropNeedAmount;
	/// <summary>
	/// When true, the widget's again button runs material synthesis instead of another sweep.
	/// </summary>
	bool Disposable;
	/// <summary>
	/// Count of successful syntheses in the current chain. Once it passes 2, each later success
	/// scrolls the list to its end.
	/// </summary>
	int totleNumber = 0;
	/// <summary>
	/// Scrolling list of synthesis results. It is created as a child of wipeoutobj on the first
	/// success and reused afterwards.
	/// </summary>
	GameObject SysthesizePanel;
	/// <summary>
	/// Vertical offset for the next result row. It is lowered by 176 before each follow-up
	/// synthesis.
	/// </summary>
	int pos_Y;
    public WipeOutPage()
    {
    }

    public override string Name { get { return "WipeOutPage"; } }
    public override void Show(UIPageManager.UIPage p)
    {
        SetupUIWidgets(p.PagePanel.gameObject);
    }
    public override void Hide()
    {
    }
    public override UIPanel PagePanel
    {
        get { return panel.GetComponent<UIPanel>(); }
    }
    public override void Initialize(UIPageManager manager)
    {
        this.manager = manager;
    }
    private void SetupUIWidgets(GameObject parent)
    {
        // The null guard stops repeated Show calls from stacking root panels. Depth 25 is set only
        // on the panel created here.
        if (panel == null)
        {
            panel = NGUITools.AddChild(parent);
            panel.name = "WipeOutObjPagePanel";
            panel.AddComponent<UIPanel>();
            panel.GetComponent<UIPanel>().depth = 25;
        }
    }
	/// <summary>
	/// Stores the level and drop data, builds the widget on first use, and hands it everything. The
	/// again and back buttons are wired afterwards, so OnWipe later reads the fields stored here.
	/// </summary>
	public void MakeWipeOutItem(Instance instance,List<List<Card>> rewards,int Level,int levelID,int type,Card dropcard,int dropneedamount,bool isDisposable=false)
	{
		LevelID = levelID;
		wipeType = type;
		DropCardData = dropcard;
		DropNeedAmount = dropneedamount;
		Disposable = isDisposable;
		if (wipeoutobj==null)
		{
			wipeoutobj = NGUITools.AddChild(panel.gameObject,Resources.Load("UILocal/Prefabs/WipeOutObj") as GameObject);
			wipeoutobj.layer = LayerMask.NameToLayer("Default");
			// Every child, inactive ones included, is moved to the Default layer of its root so
			// the whole prefab shares one layer.
			foreach(Transform var in wipeoutobj.GetComponentsInChildren<Transform>(true))
				var.gameObject.layer = wipeoutobj.layer ;
			wipeoutobj.transform.localPosition = new Vector3(0,20f,-650f);
			wipeoutobj.transform.localScale = Vector3.one * 0.85f;
		}
		wipeoutobj.GetComponent<WipeOutObj>().MakeWipeOutItem(instance,LevelID,rewards,Level,type,dropcard,dropneedamount,isDisposable);
		wipeoutobj.GetComponent<WipeOutObj>().OnPageBack = OnBack;
		wipeoutobj.GetComponent<WipeOutObj>().OnAgain = OnWipe;
		Main.Instance.RefreshUserInfo();
	}
	
	void OnBuyStamina()
	{
		var playerData = Game.PlayerData.Instance;
		// The NGUI color tag highlights stamina above the cap. For example, 130 of 120 shows as
		// [00EFFF]130[-]/120, while 100 of 120 stays plain.
		wipeoutobj.GetComponent<WipeOutObj>().StaminaLabel.text = string.Format(playerData.Stamina > playerData.MaxStamina ? "[00EFFF]{0}[-]/{1}" : "{0}/{1}", playerData.Stamina, playerData.MaxStamina);
	}
	/// <summary>
	/// Returns the owned amount of the first album entry with the same InfoID. It gives 0 for a
	/// null card or when nothing matches.
	/// </summary>
	private int GetMaterialCount(Card card)
	{
		int number = 0;
		if(card == null)
			return number;
		var our = GameApp.Instance.SelfData.CardAlbum.Values.FirstOrDefault(X => X.InfoID == card.InfoID);
		if(our != null)
			number = our.Amount;
		return number;
	}
	void CheckMaterial()
	{
	}
	
	/// <summary>
	/// Tries the synthesis at index id, then moves toward index 0. Each step starts from a server
	/// reply or a frame delay, so the chain runs asynchronously.
	/// </summary>
	void GoSysthesize(int id)
	{
		bool GetMaterial = true;
		// An empty list ends the chain at once with tip 5110113. This is what happens when
		// SysthesizeMessage passes -1.
		if(systhesizeID.Count <= 0)
			GetMaterial = false;
		else{
			// A fragment is lacking when the required amount minus the owned amount is positive.
			// Needing 5 with 3 owned gives 2 and blocks; needing 5 with 7 owned gives -2 and
			// passes.
			if(CommonData.Instance.MaterialSyntheticTable.Data.ContainsKey(systhesizeID[id]) == true)
			{
				var card = CommonData.Instance.MaterialSyntheticTable.Data[systhesizeID[id]].FragmentAmount1 - GetMaterialCount(MainUIGeneral.GenerateDefaultCard(CommonData.Instance.MaterialSyntheticTable.Data[systhesizeID[id]].Fragment1));
				if(card > 0)
					GetMaterial = false;
				var card2 = CommonData.Instance.MaterialSyntheticTable.Data[systhesizeID[id]].FragmentAmount2 - GetMaterialCount(MainUIGeneral.GenerateDefaultCard(CommonData.Instance.MaterialSyntheticTable.Data[systhesizeID[id]].Fragment2));
				if(card2 > 0)
					GetMaterial = false;
				var card3 = CommonData.Instance.MaterialSyntheticTable.Data[systhesizeID[id]].FragmentAmount3 - GetMaterialCount(MainUIGeneral.GenerateDefaultCard(CommonData.Instance.MaterialSyntheticTable.Data[systhesizeID[id]].Fragment3));
				if(card3 > 0)
					GetMaterial = false;
				var card4 = CommonData.Instance.MaterialSyntheticTable.Data[systhesizeID[id]].FragmentAmount4 - GetMaterialCount(MainUIGeneral.GenerateDefaultCard(CommonData.Instance.MaterialSyntheticTable.Data[systhesizeID[id]].Fragment4));
				if(card4 > 0)
					GetMaterial = false;
			}
		}
		
		if ( GetMaterial == true){
			// Silver must strictly exceed the cost. An equal balance counts as too little, and the
			// chain moves on.
			if(GameApp.Instance.SelfData.SilverCoin > CommonData.Instance.MaterialSyntheticTable.Data[systhesizeID[id]].Cost)
			{
				
				MessageHandler mh = GameApp.Instance.MsgHandler;
				// The request sends the ID as text. Everything below runs in the reply callback,
				// which captures id and the current list.
				mh.SynthesizeCard(systhesizeID[id].ToString(), delegate(bool ok, string msg){
					if (ok == true) {
						totleNumber += 1;
						// Local album counts are lowered to match the spent fragments, so the next
						// GetMaterialCount check sees them. Fragment 1 is always deducted;
						// fragments 2 to 4 only when a card can be generated for them.
						MinusMaterialCount(MainUIGeneral.GenerateDefaultCard(CommonData.Instance.MaterialSyntheticTable.Data[systhesizeID[id]].Fragment1),CommonData.Instance.MaterialSyntheticTable.Data[systhesizeID[id]].FragmentAmount1);
						if(MainUIGeneral.GenerateDefaultCard(CommonData.Instance.MaterialSyntheticTable.Data[systhesizeID[id]].Fragment2) != null)
							MinusMaterialCount(MainUIGeneral.GenerateDefaultCard(CommonData.Instance.MaterialSyntheticTable.Data[systhesizeID[id]].Fragment2),CommonData.Instance.MaterialSyntheticTable.Data[systhesizeID[id]].FragmentAmount2);
						if(MainUIGeneral.GenerateDefaultCard(CommonData.Instance.MaterialSyntheticTable.Data[systhesizeID[id]].Fragment3) != null)
							MinusMaterialCount(MainUIGeneral.GenerateDefaultCard(CommonData.Instance.MaterialSyntheticTable.Data[systhesizeID[id]].Fragment3),CommonData.Instance.MaterialSyntheticTable.Data[systhesizeID[id]].FragmentAmount3);
						if(MainUIGeneral.GenerateDefaultCard(CommonData.Instance.MaterialSyntheticTable.Data[systhesizeID[id]].Fragment4) != null)
							MinusMaterialCount(MainUIGeneral.GenerateDefaultCard(CommonData.Instance.MaterialSyntheticTable.Data[systhesizeID[id]].Fragment4),CommonData.Instance.MaterialSyntheticTable.Data[systhesizeID[id]].FragmentAmount4);
						// CreateContent runs only when the list is first built; later successes
						// just call ReDate.
						if(SysthesizePanel == null)
						{
							SysthesizePanel = NGUITools.AddChild(wipeoutobj,Resources.Load ("UILocal/Prefabs/SysthesizeContent") as GameObject);
							SysthesizePanel.layer = LayerMask.NameToLayer("Default");
							foreach(Transform var in SysthesizePanel.GetComponentsInChildren<Transform>(true))
								var.gameObject.layer = SysthesizePanel.layer ;
							SysthesizePanel.transform.localPosition = new Vector3(0f,0f,-50f);
							SysthesizePanel.GetComponent<SysthesizeContent>().CreateContent();
						}
						SysthesizePanel.GetComponent<SysthesizeContent>().ReDate();
						Debug.Log("Cards : " + MainUIGeneral.GenerateDefaultCard(systhesizeID[id]).Info.Name + "____" + CommonData.Instance.MaterialSyntheticTable.Data[systhesizeID[id]].Cost);
						// A value of -1 after index 0 signals the end of the chain.
						int number = id-1;
				
						Main.Instance.topFrame.Refresh();
						if(SysthesizePanel != null)
						{
							GameObject meText = NGUITools.AddChild(SysthesizePanel.GetComponent<ScrollPanel>().ObjParent,Resources.Load ("UILocal/Prefabs/SysthesizeObj") as GameObject);
							meText.GetComponent<SysthesizeObj>().ShowDate(systhesizeID[id]);
							meText.transform.localPosition = new Vector3(0,pos_Y,0);
						}
						// From the third success on, the scroll bar is set to its end 5 frames
						// later, once the new row exists.
						if(totleNumber > 2)
						{
							CDaemon.CallAfterFrames(5, () =>
							{
							         SysthesizePanel.GetComponent<ScrollPanel>().ScrollBar.GetComponent<UIScrollBar>().value = 1;
							});
						}
						// When the last index is done, the list is marked finished and its back
						// action goes to OnBack.
						if(number < 0)
						{
							SysthesizePanel.GetComponent<SysthesizeContent>().OnPageBack = OnBack;
							SysthesizePanel.GetComponent<SysthesizeContent>().IsFinish = true;
							
						}
						else
						{
							// After 35 frames, the row position drops by 176 and index number is
							// tried. So three IDs run as indices 2, 1 and 0, with rows at pos_Y,
							// pos_Y - 176 and pos_Y - 352.
							CDaemon.CallAfterFrames(35, () =>
							                        {
								                        pos_Y -= 176;
								GoSysthesize(number);
							});
						}
					}
					else{
						// A refused request shows a message box and ends the chain without trying
						// further IDs.
						UIMessageBoxInfo info = new UIMessageBoxInfo();
						info.title = CommonData.Instance.TranslatedString(5000031);
						info.infomation = CommonData.Instance.TranslatedString(5000081);
						info.okString = CommonData.Instance.TranslatedString(5000014);
						UIMessageBox.Show(info,PagePanel,new System.Action[] { null });
						if(SysthesizePanel != null)
						{
							SysthesizePanel.GetComponent<SysthesizeContent>().OnPageBack = OnBack;
					SysthesizePanel.GetComponent<SysthesizeContent>().IsFinish = true;
						}
					}
				});
			}
			else{
				// Too little silver skips this ID at once, with no delay and no row shift. Tip
				// 5000179 appears and the chain ends only when index 0 also fails.
				if(id>0)
				{
					GoSysthesize(id - 1);
				}
				else
				{
					GameObject tipGameobj = NGUITools.AddChild(panel,Resources.Load ("UILocal/Prefabs/AllTipLabel") as GameObject);
					tipGameobj.GetComponent<AllTip>().ShowTip(CommonData.Instance.TranslatedString(5000179));
					tipGameobj.layer = LayerMask.NameToLayer("Default");
					foreach(Transform var in tipGameobj.GetComponentsInChildren<Transform>(true))
						var.gameObject.layer = tipGameobj.layer ;
			
						if(SysthesizePanel != null)
						{
							SysthesizePanel.GetComponent<SysthesizeContent>().OnPageBack = OnBack;
					SysthesizePanel.GetComponent<SysthesizeContent>().IsFinish = true;
						}
				}
			}
		}
		else
		{
			// Missing fragments or an empty list end the whole chain here, and earlier indices are
			// not tried.
			GameObject tipGameobj = NGUITools.AddChild(panel,Resources.Load ("UILocal/Prefabs/AllTipLabel") as GameObject);
			tipGameobj.GetComponent<AllTip>().ShowTip(CommonData.Instance.TranslatedString(5110113));
			tipGameobj.layer = LayerMask.NameToLayer("Default");
			foreach(Transform var in tipGameobj.GetComponentsInChildren<Transform>(true))
				var.gameObject.layer = tipGameobj.layer ;
			
					if(SysthesizePanel != null)
					{
						SysthesizePanel.GetComponent<SysthesizeContent>().OnPageBack = OnBack;
					SysthesizePanel.GetComponent<SysthesizeContent>().IsFinish = true;
					}
		}
	}
	
	/// <summary>
	/// Changes local data only. A missing entry is ignored, and an entry that reaches 0 or below is
	/// removed from the album by its ID.
	/// </summary>
	void MinusMaterialCount(Card card,int number)
	{
		var our = GameApp.Instance.SelfData.CardAlbum.Values.FirstOrDefault(X => X.InfoID == card.InfoID);
		if(our != null)
		{
			our.Amount -= number;
			if(our.Amount <= 0)
			{
				GameApp.Instance.SelfData.RemoveCard(our.ID);
			}
		}
	}
	
	void SysthesizeMessage()
	{
		//觸發訊息
		totleNumber = 0;
		// Shares the ID list object of the rank-up page, found by its scene object name, so that
		// page must be open. The chain starts at the last index.
		systhesizeID = GameObject.Find("UICardRankUp(Clone)").GetComponent<UICardRankUp>().cardRankUp.transform.GetComponentInChildren<CardRankUpPage>().SysthesizeID;
		GoSysthesize(systhesizeID.Count-1);
		
	}
	void OnWipe()
	{
		// Disposable entries skip every sweep check and go straight to synthesis.
		if(Disposable == true)
		{
			SysthesizeMessage();
			return;
		}			
		// Determine times of wipeout by player's ticket amount and stamina amount.
		//two condition
		//player profeession is 0
		//player profeession isn't 0
		int passcount = 0;
		// Remaining passes are the daily maximum minus passes used. They are counted per level
		// group for group type 2 and per level otherwise; a maximum of 5 with 3 used gives 2.
		if(Main.Instance.CurrentLevel.LevelGroupInfo.Type == 2)
			passcount = PlayerData.Instance.GetLevelMaxPassCount(Main.Instance.CurrentLevel.Info.m_ID) - PlayerData.Instance.dailyActivityPassCount[Main.Instance.CurrentLevel.Info.LevelGroupID];
		else
			passcount = PlayerData.Instance.GetLevelMaxPassCount(Main.Instance.CurrentLevel.Info.m_ID) - PlayerData.Instance.dailyLevelPassCount[Main.Instance.CurrentLevel.Info.m_ID];
		// Single-sweep checks run in order: stamina, then remaining passes (not for group type 0),
		// then tickets. The first failing check returns.
		if(wipeType == 0)
		{
			if(GameApp.Instance.SelfData.Stamina < Main.Instance.CurrentLevel.StaminaCost)
			{
				Main.Instance.topFrame.BuyStaminaMessage(OnBuyStamina);
				return;
			}	
			if(passcount <= 0 && Main.Instance.CurrentLevel.LevelGroupInfo.Type != 0)
			{
				GameObject tipGameobj = NGUITools.AddChild(panel,Resources.Load ("UILocal/Prefabs/AllTipLabel") as GameObject);
				tipGameobj.GetComponent<AllTip>().ShowTip(CommonData.Instance.TranslatedString(5000359));
				tipGameobj.layer = LayerMask.NameToLayer("Default");
				foreach(Transform var in tipGameobj.GetComponentsInChildren<Transform>(true))
					var.gameObject.layer = tipGameobj.layer ;
				return;
			}
			if(GameApp.Instance.SelfData.ticket <= 0)
			{
				// With no tickets, a VIP level below GoldenSoaden gets a tip. Otherwise a dialog
				// offers one gold-paid sweep at WipeoutCost * 1; confirming runs GoldWipeOut and
				// cancelling does nothing.
				if(GameApp.Instance.SelfData.vipLevel < CommonData.Instance.GameSettings.GoldenSoaden)
				{
					GameObject tipGameobj = NGUITools.AddChild(panel,Resources.Load ("UILocal/Prefabs/AllTipLabel") as GameObject);
					tipGameobj.GetComponent<AllTip>().ShowTip(CommonData.Instance.TranslatedString(5000352));
					tipGameobj.layer = LayerMask.NameToLayer("Default");
					foreach(Transform var in tipGameobj.GetComponentsInChildren<Transform>(true))
						var.gameObject.layer = tipGameobj.layer ;
					return;
				}
				UIMessageBox.Show(PagePanel,CommonData.Instance.TranslatedString(5000031),
				                  string.Format(MainUIGeneral.FormatString(5000365), CommonData.Instance.GameSettings.WipeoutCost * 1, 1),CommonData.Instance.TranslatedString(5000660),
					                  delegate()
					{
					GoldWipeOut();				
				},
				                  CommonData.Instance.TranslatedString(5000661),
				                  delegate()
				{
					return;
				});
			}
			else
				Main.Instance.WipeOut(Main.Instance.CurrentLevel.Info.m_ID,1,wipeType,GameApp.Instance.SelfData.Level,panel, DropCardData, DropNeedAmount,CallBack,false,false);
		}
		else if(wipeType == 1)
		{
			// The max raids count now can be changed to 10 only player's profession is 0.
			if(Main.Instance.CurrentLevel.LevelGroupInfo.Type == 0)
			{	// profession is 0
				// For group type 0, the batch is the smaller of tickets and 10. When stamina
				// covers fewer than 10 runs, it becomes the smaller of tickets and stamina /
				// StaminaCost: 7 tickets, 50 stamina and cost 6 give 50/6 = 8, so 7. With no
				// tickets it is reset to 10 for the gold offer.
				if(GameApp.Instance.SelfData.ticket >= 10)
					Main.Instance.RaidsTimes = 10;
				else
					Main.Instance.RaidsTimes = GameApp.Instance.SelfData.ticket;// not enough ticket
				// Integer division counts whole affordable runs and needs a nonzero StaminaCost.
				if(GameApp.Instance.SelfData.Stamina/Main.Instance.CurrentLevel.StaminaCost < 10)
				{// stamina is not enough for 10 raid times		
					if(GameApp.Instance.SelfData.Stamina/Main.Instance.CurrentLevel.StaminaCost >= GameApp.Instance.SelfData.ticket)
						Main.Instance.RaidsTimes = GameApp.Instance.SelfData.ticket;
					else
						Main.Instance.RaidsTimes = GameApp.Instance.SelfData.Stamina/Main.Instance.CurrentLevel.StaminaCost;
				}
				if(GameApp.Instance.SelfData.ticket <= 0)
				{
					Main.Instance.RaidsTimes = 10;
				}
			}
			else
			{// profession is not 0
				// Other group types take the smaller of tickets and remaining passes, or the
				// passes alone when no tickets are left, then cap by affordable runs. For example,
				// 0 tickets, 3 passes, 12 stamina and cost 6 give 3, then 2.
				if(GameApp.Instance.SelfData.ticket > passcount)
					Main.Instance.RaidsTimes = passcount;
				else{
					Main.Instance.RaidsTimes = GameApp.Instance.SelfData.ticket;
					if(GameApp.Instance.SelfData.ticket <= 0)
					{
						Main.Instance.RaidsTimes = passcount;
					}
				}
				if(GameApp.Instance.SelfData.Stamina/Main.Instance.CurrentLevel.StaminaCost < Main.Instance.RaidsTimes)
					Main.Instance.RaidsTimes = GameApp.Instance.SelfData.Stamina/Main.Instance.CurrentLevel.StaminaCost;
			}
			// These checks come after RaidsTimes is set, because the gold dialog below prices the
			// batch from it.
			if(GameApp.Instance.SelfData.Stamina < Main.Instance.CurrentLevel.StaminaCost)
			{
				Main.Instance.topFrame.BuyStaminaMessage(OnBuyStamina);
				return;
			}	
			if(passcount <= 0 && Main.Instance.CurrentLevel.LevelGroupInfo.Type != 0)
			{
				GameObject tipGameobj = NGUITools.AddChild(panel,Resources.Load ("UILocal/Prefabs/AllTipLabel") as GameObject);
				tipGameobj.GetComponent<AllTip>().ShowTip(CommonData.Instance.TranslatedString(5000359));
				tipGameobj.layer = LayerMask.NameToLayer("Default");
				foreach(Transform var in tipGameobj.GetComponentsInChildren<Transform>(true))
					var.gameObject.layer = tipGameobj.layer ;
				return;
			}
			if(GameApp.Instance.SelfData.ticket <= 0)
			{
				// The price shown is WipeoutCost times the batch size computed above.
				UIMessageBox.Show(PagePanel,CommonData.Instance.TranslatedString(5000031),
				                  string.Format(MainUIGeneral.FormatString(5000365), CommonData.Instance.GameSettings.WipeoutCost * Main.Instance.RaidsTimes, Main.Instance.RaidsTimes),CommonData.Instance.TranslatedString(5000660),
					                  delegate()
					{
					GoldWipeOut();				
				},
				                  CommonData.Instance.TranslatedString(5000661),
				                  delegate()
				{
					return;
				});
			}
			else
				Main.Instance.WipeOut(Main.Instance.CurrentLevel.Info.m_ID,Main.Instance.RaidsTimes,wipeType,GameApp.Instance.SelfData.Level,panel,DropCardData, DropNeedAmount,CallBack,false,false);
		}
	}
	/// <summary>
	/// Gold-paid sweep: it needs stamina and gold (WipeoutCost) for each sweep it runs.
	/// The true argument marks the request as gold-paid.
	/// </summary>
	void GoldWipeOut()
	{
		
		NormalShop data = CommonData.Instance.NormalShopTable.GetNormalShopData(CommonData.Instance.GameSettings.MainpageBuyStamina);
		int purchaseCount = PlayerData.Instance.dailyPurchaseCount[data.ID];
		int vipMaxPurchase = CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].maxStaminaPurchase;
		int shopAmount = data.Amount;
		int PriceNumble = 0;
		if (CommonData.Instance.MoreNumTable.GetMoreNumData(data.Price) != null)
			PriceNumble = CommonData.Instance.MoreNumTable.GetMoreNumData(data.Price)[purchaseCount + 1];
		// Stamina and gold are checked for the sweeps run: one for a single sweep, the whole batch
		// otherwise, so a partly affordable batch asks the player to buy stamina.
		int times = wipeType == 0 ? 1 : Main.Instance.RaidsTimes;
		if(GameApp.Instance.SelfData.Stamina < Main.Instance.CurrentLevel.StaminaCost * times)
		{
			Main.Instance.topFrame.BuyStaminaMessage(OnBuyStamina);
			return;
		}	
		// A gold shortage only opens the buy-gold prompt. Since no callback is passed, nothing
		// here resumes the sweep.
		if(GameApp.Instance.SelfData.GoldCoin < times * CommonData.Instance.GameSettings.WipeoutCost)
		{
			Main.Instance.topFrame.BuyGoldMessage(null);
		}
		else
		{
			if(wipeType == 0)
				Main.Instance.WipeOut(Main.Instance.CurrentLevel.Info.m_ID,1,wipeType,GameApp.Instance.SelfData.Level,panel, DropCardData, DropNeedAmount,CallBack,true,false);
			else
				Main.Instance.WipeOut(Main.Instance.CurrentLevel.Info.m_ID,Main.Instance.RaidsTimes,wipeType,GameApp.Instance.SelfData.Level,panel, DropCardData, DropNeedAmount,CallBack,true,false);
		}
	}
	/// <summary>
	/// Completion handler passed to every WipeOut request from this page; it only logs.
	/// </summary>
	void CallBack()
	{
		Debug.Log("Again");
	}
	/// <summary>
	/// Reached from the widget's back button and from the synthesis list once it is finished.
	/// </summary>
	void OnBack()
	{
		if (wipeoutobj != null)
		{
			GameObject.Destroy(wipeoutobj);
		}
		var temp = GameObject.Find("UICardRankUp(Clone)");
		// Each link is checked before use, so the page still pops when the rank-up page is not
		// open.
		if(temp != null && temp.GetComponent<UICardRankUp>().cardRankUp != null &&
		   temp.GetComponent<UICardRankUp>().cardRankUp.transform.GetComponentInChildren<CardRankUpPage>() != null)
		{
			temp.GetComponent<UICardRankUp>().cardRankUp.transform.GetComponentInChildren<CardRankUpPage>().RefreshMaterialInfo();
			temp.GetComponent<UICardRankUp>().cardRankUp.transform.GetComponentInChildren<CardRankUpPage>().UpdateDisplayChargeInfo();
		}
		manager.PopPage();
	}
	void ReLoad()
    {
		int HaveTicket = GameApp.Instance.SelfData.ticket;
		int passcount = PlayerData.Instance.GetLevelMaxPassCount(Main.Instance.CurrentLevel.Info.m_ID) - PlayerData.Instance.dailyLevelPassCount[Main.Instance.CurrentLevel.Info.m_ID];
		// Determine times of raidsbutton by player's ticket amount and stamina amount.
		//two condition
		//player profeession is 0
		//player profeession isn't 0
		if(Main.Instance.CurrentLevel.LevelGroupInfo.Type == 0 &&  Main.Instance.CurrentLevel.LevelGroupInfo.m_Camp == 0)
		{	// profession is 0
			if(HaveTicket >= 10)
			{
				RaidsTimes = 10;
			}
			else
				RaidsTimes = HaveTicket;// not enough ticket
			if(GameApp.Instance.SelfData.Stamina/Main.Instance.CurrentLevel.StaminaCost < HaveTicket)
			{// stamina is not enough for 10 raid times		
				RaidsTimes = GameApp.Instance.SelfData.Stamina/Main.Instance.CurrentLevel.StaminaCost;
			}
		}
		else
		{// profession is not 0
			RaidsTimes = passcount > HaveTicket? HaveTicket : passcount;
			if(GameApp.Instance.SelfData.Stamina/Main.Instance.CurrentLevel.StaminaCost < RaidsTimes)
			{
				RaidsTimes = GameApp.Instance.SelfData.Stamina/Main.Instance.CurrentLevel.StaminaCost;
				if(RaidsTimes == 0)
				{
					if(Main.Instance.CurrentLevel.LevelGroupInfo.Type == 3 || Main.Instance.CurrentLevel.LevelGroupInfo.m_Camp == 1)
						RaidsTimes = passcount;
					else
						RaidsTimes = 10;
				}
			}
			if(HaveTicket == 0)
				RaidsTimes = 0;
		}
			
		
		
		if(passcount < 0)
			passcount =0;
		else if(HaveTicket == 0)
		{
			if(Main.Instance.CurrentLevel.LevelGroupInfo.Type == 0 &&  Main.Instance.CurrentLevel.LevelGroupInfo.m_Camp == 0)
				WipeTimes = 10;
			else if(Main.Instance.CurrentLevel.LevelGroupInfo.Type == 3 || Main.Instance.CurrentLevel.LevelGroupInfo.m_Camp == 1)
				WipeTimes = passcount;
		}
		else if(HaveTicket < 10 && Main.Instance.CurrentLevel.LevelGroupInfo.Type == 0)
			WipeTimes = RaidsTimes;
		else if(HaveTicket < passcount)
		{
			WipeTimes = RaidsTimes;
		}
		
		
		
		if(wipeType == 0)
		{
			WipeTimes = 1;
		}
		else
		{
			WipeTimes = WipeTimes;
		}
    }
    
    void Start ()
    {
	
    }
    
    void Update ()
    {
	
    }
	
	
	void FakeHiding()
	{
		
	}
	
	/// <summary>
	/// Dropping the reference lets a later Show build a new root panel.
	/// </summary>
	void CleanUp()
	{
		panel = null;
	}
    void OnDestroy()
    {
        CleanUp();
        MRelease.ClearAllObjectPoint(this);
    }
}
