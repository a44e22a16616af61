/*
 * Drives the daily login-gift page. On first show it asks the server for gift info and builds a
 * DailyRewardContents prefab under its own panel; on later shows it turns the existing contents
 * back on. Server replies for taking, making up (supplement) and VIP extra gifts rebuild or update
 * that contents from the SelfData progress indexes. They then show a DailyRewardMessageBox whose
 * OK shows one queued broken card from the top frame. Long presses on gift items either send the
 * claim requests or open card details, hiding the contents and role model until backToGiftPage
 * restores them. ClearPart drops only the model, FakeHiding also the contents, and HidePage also
 * the panel.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class DailyRewardPage : UIPageManager.UIPage
{
    public AnimationClip[]		contentsAni = null;

	private GameObject			panel;
	private GameObject 			contents;
	private GameObject 			blurPlane;
	/// <summary>
	/// Role model shown on the page, taken from the first contents prefab. It is set to null
	/// whenever it is destroyed, which is the cue for Show and reBack to ask the contents to show
	/// the role again.
	/// </summary>
	public GameObject			Model;
    /// <summary>
    /// Maps a card id rounded down to a multiple of 100 to the first collection card id in that
    /// group whose Version_series is above zero. Filled by SetCharacterDic and read by
    /// pushUICardInfoPage.
    /// </summary>
    private Dictionary<int, int>  DicQuality = new Dictionary<int, int>();
    private TopFrame            topframe = null;

    private DailyRewardContents dailyRewardContents = null;
    /// <summary>
    /// Run once by _onClick after the page is popped, then cleared.
    /// </summary>
    private System.Action		_LeaveCallBack = null;	
    private UIPageManager manager = null;
	private GameObject			aniTop;
	
	/// <summary>
	/// Card picked by a long press; pushUICardInfoPage reads it and resets it to null.
	/// </summary>
	private Game.Card			tmpCard = null;
	
	public System.Action LeaveCallBack
	{
		set { _LeaveCallBack = value; }
	}

    /// <summary>
    /// True when the stored gift timestamp falls on an earlier calendar date than the server's now,
    /// so a gift last taken at 23:59 counts as expired at 00:01 the next day. The TestOnlineGift
    /// flag forces true.
    /// </summary>
    public static bool Expired
    {
        get
        {
			if(!Game.GameApp.Instance.SelfData.Flags.Contains("TestOnlineGift"))
			{
				DateTimeOffset giftTime = ServerTime.ConvertUnixTime(Game.GameApp.Instance.SelfData.OnlineGiftTimeStamp);
				DateTimeOffset now = ServerTime.Now;
				return giftTime.Date < now.Date;	
			}
			return true;
        }
    }
	
	/// <summary>
	/// True while the VIP extra index trails the normal index, e.g. normal 5 and VIP 4 leaves one
	/// VIP extra open, while equal indexes give false. The TestOnlineGift flag forces true.
	/// </summary>
	public static bool Expired_VipExtra
    {
        get
        {
			if(!Game.GameApp.Instance.SelfData.Flags.Contains("TestOnlineGift"))
			{
				int normal_get_index = Game.GameApp.Instance.SelfData.OnlineGiftIndex;
				int vip_get_index = Game.GameApp.Instance.SelfData.OnlineGiftIndex_Vip;
				return vip_get_index < normal_get_index;
			}
			return true;
        }
    }

    /// <summary>
    /// Page的名称，供Manager查找
    /// </summary>
    public override string Name
    {
        get
        {
            return "DailyRewardPage";
        }
    }

    public override UIPanel PagePanel
    {
        get
        {
            return panel.GetComponent<UIPanel>();
        }
    }
    
    /// <summary>
    /// Page的显示部分
    /// 如果Panel为空则是首次加载
    /// </summary>
    /// <param name="topPage">上一个Page</param>
    public override void Show(UIPageManager.UIPage topPage)
    {
        topframe = Main.Instance.topFrame;
        topframe.PushTopObj();
        Main.Instance.topFrame.modelCamera.enabled = true;
        // The coroutine fills DicQuality before its first yield, so the dictionary is ready as
        // soon as StartCoroutine returns; only the wait comes after.
        StartCoroutine(SetCharacterDic(0.5f));
        // The panel is created once under the previous page's panel and survives FakeHiding; only
        // HidePage destroys it.
        if (!panel)
        {
            panel = NGUITools.AddChild(topPage.PagePanel.gameObject);
            panel.name = "DailyRewardPagePanel";
            panel.AddComponent<UIPanel>();
        }
		
		// Push the DayPassPage when new day past
        if(DayPassPage.DayPast && !CourseManager.IsTraining)
        {
            manager.PushPage("DayPassPage");
            GameAudioManager.PlaySound("Sound/UI/UI_Tacky_prompt");
        }
		
		// Existing contents means the page is being shown again after navigation; otherwise
		// contents is built when the server reply reaches _GetOnlineGiftInfoRecive.
		if(contents)
		{
            // 重新进来时需要改变布局
            contents.SetActive(true);
			SetupAniTop();
            // A null Model means it was destroyed on the way out, so the role of the main gift
            // card is shown again.
            if (Model == null)
            {
                dailyRewardContents.ShowRole(dailyRewardContents.mainGift.ButtonCard.InfoID);
            }
			PlayAnimation("enter", null);

		}
		else
		{
            Game.GameApp.Instance.MsgHandler.GetOnlineGiftInfo(_GetOnlineGiftInfoRecive);
		}
    }
    
    /// <summary>
    /// Page的隐藏动作
    /// 必须在动作结束时主动调用HidePage
    /// </summary>
    public override void Hide()
    {
        if (contents != null)
        {
            // Shrinks the contents to zero over 0.1 s; HidePage runs 0.3 s later, after the tween
            // has ended.
            TweenScale.Begin(contents, 0.1f, new Vector3(0, 0, 0));
        }

        Invoke("HidePage", 0.3f);
    }
    
    // 销毁panel，表示关闭此Page
    private void HidePage()
    {
        // Destroys the model, then the panel, which also takes the contents as its child. The
        // references are nulled so the next Show rebuilds everything.
        ClearPart();

        if (panel != null)
        {
            GameObject.DestroyImmediate(panel);
        }

        panel = null;
        contents = null;
        dailyRewardContents = null;
    }
    
    /// <summary>
    /// 初始化Page，此时PagePanel合法
    /// 在UIPage.Show之前已经Initialize
    /// </summary>
    /// <param name="manager">Page管理器</param>
    public override void Initialize(UIPageManager manager)
    {
        this.manager = manager;

    }

	/// <summary>
	/// Adds the top title bar under contents with OnBackPage and GotoMainPage as its button
	/// callbacks. It is kept in aniTop so the leave tweens and pushUICardInfoPage can reach it.
	/// Called from creatContents and on each re-show.
	/// </summary>
	private void SetupAniTop()
	{
		UIGeneralTopTitle top = null;
        string[] param = new string[0];
        string[] tips = new string[0];
        List<EventDelegate.Callback> callback = new List<EventDelegate.Callback>();
		top = UIGeneralTopTitle.ShowTop(contents, CommonData.Instance.TranslatedString(5062001),new UIGeneralTopTitle.btnCallBack(OnBackPage), new UIGeneralTopTitle.btnCallBack(GotoMainPage), null, null, null);
        top.gameObject.name = "Ani_Top";
        aniTop = top.gameObject;
	}
	
	private void GotoMainPage()
	{
        CourseManager.Instance.NextStepForSendMessage();
		// Slides the title buttons and the top frame off screen over 0.2 s, and leaves 0.3 s later
		// so the tweens finish first. The top-frame x target is half the screen width minus 905,
		// e.g. 568 − 905 = −337 on a 1136-wide screen.
		TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().AllBtns, 0.2f, new Vector3(-1024, 0, 0));
		TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().LeftBtn.gameObject, 0.2f, new Vector3(-Main.Instance.GetGameeScreenSize().x/2, 120, -5));
		TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().RightBtn.gameObject, 0.2f, new Vector3(Main.Instance.GetGameeScreenSize().x/2, 120, -5));
		TweenPosition.Begin(Main.Instance.topFrame.topObj, 0.2f, new Vector3(Main.Instance.GetGameeScreenSize().x/2 - 888 + 0 - 17, Main.Instance.GetGameeScreenSize().y/2 + 115, Main.Instance.topFrame.topObj.transform.localPosition.z));
		TweenPosition.Begin(Main.Instance.topFrame.topBack, 0.2f, new Vector3(0, Main.Instance.GetGameeScreenSize().y/2 + 120, 0));
		Invoke("LeaveThisPage", 0.3f);
	}
	
	private void LeaveThisPage()
	{
		// Pops down to the bottom page and pushes MainPage; unlike OnLeave it does not destroy
		// contents or the model first.
		manager.PopPagesTo(0);
        manager.PushPage("MainPage");
	}

	// 返回主界面动作
	private void OnBackPage()
	{
        // A second tap is a no-op while IsClickBtn stays true; BtnClickCD is called right after
        // setting it.
        if(!Game.GameApp.Instance.SelfData.IsClickBtn)
        {
           Game.GameApp.Instance.SelfData.IsClickBtn = true;
           Main.Instance.BtnClickCD();
           GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
		   TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().AllBtns, 0.2f, new Vector3(-1024, 0, 0));
		   TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().LeftBtn.gameObject, 0.2f, new Vector3(-Main.Instance.GetGameeScreenSize().x/2, 120, -5));
		   TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().RightBtn.gameObject, 0.2f, new Vector3(Main.Instance.GetGameeScreenSize().x/2, 120, -5));
		   TweenPosition.Begin(Main.Instance.topFrame.topObj, 0.2f, new Vector3(Main.Instance.GetGameeScreenSize().x/2 - 888 + 0 - 17, Main.Instance.GetGameeScreenSize().y/2 + 115, Main.Instance.topFrame.topObj.transform.localPosition.z));
		   TweenPosition.Begin(Main.Instance.topFrame.topBack, 0.2f, new Vector3(0, Main.Instance.GetGameeScreenSize().y/2 + 120, 0));
		   // Same tweens as GotoMainPage; OnLeave runs after they end.
		   Invoke("OnLeave", 0.3f);
	   }
	}
	
	
	private void OnLeave()
	{
		CourseManager.Instance.NextStepForSendMessage();
		// FakeHiding runs before the pop, so the model and contents are gone but the panel stays.
		// The next Show then finds no contents and fetches gift info again.
		FakeHiding();
		manager.PopPagesTo(0);

        manager.PushPage("MainPage");
		
	}

	// 假装隐藏（不会destroy panel _LeaveCallBack 等资源）
	private void FakeHiding()
	{
		ClearPart();
		// DestroyImmediate removes contents within this call rather than at frame end.
		DestroyImmediate(contents);
		contents = null;
	}

    private void SetupAnimations()
    {
		if(contents.animation == null)
		{
		}
    }

	private void PlayAnimation(string clipName, string callback)
	{
	}

    /// <summary>
    /// Replaces any contents with a fresh DailyRewardContents prefab under panel and hands it the
    /// progress indexes and can-get flags. Needs panel, so it is only reached after Show has
    /// created it. Model is taken from the prefab only when none is held.
    /// </summary>
    private void creatContents(int Progress, int Progress_Vip, bool canget = false, bool canget_vip = false)
    {
		if(null != contents)
        {
            // Destroy is deferred to frame end, so the old and new contents coexist until then.
            GameObject.Destroy(contents);
        }

        contents = NGUITools.AddChild(panel, Resources.Load("UILocal/Prefabs/DailyRewardContents") as GameObject);
        dailyRewardContents = contents.GetComponent<DailyRewardContents>();
        // 记录主模型角色预制
        if (Model == null)
        {
            Model = dailyRewardContents.CharacterModel;
        }
        //设置该领取哪个礼物
        dailyRewardContents.progress = Progress;
        dailyRewardContents.progress_Vip = Progress_Vip;

        dailyRewardContents.DailyRewardPage = gameObject; 
        dailyRewardContents.canget = canget;
        dailyRewardContents.canget_Vip = canget_vip;

        Vector3 postion = contents.transform.position;
        postion.z = Main.Instance.GetBottomPanelPostion().z;

        Vector3 localPos = contents.transform.localPosition;
        // Lowers local z by 5, e.g. 0 becomes -5.
        localPos.z -= 5;
        contents.transform.localPosition = localPos;

        // tick runs a frame later, after the fields above and the top title have been set.
        CDaemon.CallAfterOneFrame(() =>
            dailyRewardContents.tick());
        SetupAnimations();
		SetupAniTop();
    }
    
    // 第一次拿到每日奖励
    private void _GetOnlineGiftReturn()
    {
        // Shows the next gift, so the progress values are one past the stored indexes: stored
        // index 3 gives progress 4.
        creatContents(Game.GameApp.Instance.SelfData.OnlineGiftIndex + 1,Game.GameApp.Instance.SelfData.OnlineGiftIndex_Vip + 1, Game.GameApp.Instance.SelfData.OnlineGiftCanGet, Game.GameApp.Instance.SelfData.OnlineGiftCanGet_Vip);
        //设定奖励BUTTON的文案
        dailyRewardContents.buttonText = 5001251;//"领取每日礼包";
    }

    // 点每日奖励的领取button时
    private void _GetOnlineGiftRecive(WebMsg msg)
    {
        
        Game.GetOnlineGiftMsg getMsg = (Game.GetOnlineGiftMsg)msg;
        // Uses the stored indexes without the +1 that _GetOnlineGiftReturn adds.
        creatContents(Game.GameApp.Instance.SelfData.OnlineGiftIndex, Game.GameApp.Instance.SelfData.OnlineGiftIndex_Vip ,Game.GameApp.Instance.SelfData.OnlineGiftCanGet, Game.GameApp.Instance.SelfData.OnlineGiftCanGet_Vip);
        StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.DailyReward);
        // Only a newly taken gift gets the message box. OnlineGifts is indexed by the normal gift
        // index, which must lie within the list.
        if (getMsg.m_NewGot)
        {
            List<Game.OnlineGift> gifts = Game.GameApp.Instance.ActivityData.OnlineGifts;
            var gf = gifts[Game.GameApp.Instance.SelfData.OnlineGiftIndex].GiftInfo;
            DailyRewardMessageBox messageBox = DailyRewardMessageBox.ShowDailyMessage(panel.gameObject.GetComponent<UIPanel>(), gf, getMsg.m_VipDouble, false);
            // On OK, dequeues and shows one broken card if the top frame has any queued.
            messageBox.OnBtnOk = delegate()
            {
                if (Main.Instance.topFrame.brokenCards.Count > 0)
                {
                    var card = NGUITools.AddChild(panel, Resources.Load("UILocal/Prefabs/CardBroken") as GameObject);
                    card.GetComponent<CardBroken>().show(panel, Main.Instance.topFrame.brokenCards.Dequeue(), false);
                }
            };
            topframe.Refresh();
        }
    }

    private void _GetOnlineGiftInfoRecive(WebMsg msg)
    {
        Game.GetOnlineGiftInfoMsg getMsg = (Game.GetOnlineGiftInfoMsg)msg;
        // The normal can-get flag comes from the reply, the VIP one from SelfData.
        creatContents(Game.GameApp.Instance.SelfData.OnlineGiftIndex, Game.GameApp.Instance.SelfData.OnlineGiftIndex_Vip ,getMsg.m_CanGet, Game.GameApp.Instance.SelfData.OnlineGiftCanGet_Vip);
        StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.DailyReward);

    }
	
	// 补签 的回调
	private void _SupplementOnlineGiftRecive(WebMsg msg)
	{
		Game.SupplementOnlineGiftMsg supplementMsg = (Game.SupplementOnlineGiftMsg)msg;
		// On failure only a tip is shown and the contents stay as they were.
		if (supplementMsg.m_Msg != Game.SupplementOnlineGiftMsg.Result.OK)
		{
			MainUIGeneral.ShowTip(PagePanel, supplementMsg.MsgToTextID);
		}
		else
		{
			if( dailyRewardContents )
			{
				dailyRewardContents.progress = Game.GameApp.Instance.SelfData.OnlineGiftIndex;
				dailyRewardContents.progress_Vip = Game.GameApp.Instance.SelfData.OnlineGiftIndex_Vip;
				// VIP can-get follows the reply's m_ShowVipExtra.
				dailyRewardContents.canget_Vip = supplementMsg.m_ShowVipExtra;
				
				dailyRewardContents.setUpSupplementCount();
				dailyRewardContents.tick();
			}
			
			List<Game.OnlineGift> gifts = Game.GameApp.Instance.ActivityData.OnlineGifts;
			var gf = gifts[Game.GameApp.Instance.SelfData.OnlineGiftIndex].GiftInfo;
			DailyRewardMessageBox messageBox = DailyRewardMessageBox.ShowDailyMessage(panel.gameObject.GetComponent<UIPanel>(), gf, supplementMsg.m_VipDouble, false);
	        messageBox.OnBtnOk = delegate()
	        {
	            if (Main.Instance.topFrame.brokenCards.Count > 0)
                {
                    var card = NGUITools.AddChild(panel, Resources.Load("UILocal/Prefabs/CardBroken") as GameObject);
                    card.GetComponent<CardBroken>().show(panel, Main.Instance.topFrame.brokenCards.Dequeue(), false);
                }
	        };
	        topframe.Refresh();
		}
	}
	
	// Vip 补签 的回调
	private void _VipExtraOnlineGiftRecive(WebMsg msg)
	{
		Game.VipExtraOnlineGiftMsg supplementMsg = (Game.VipExtraOnlineGiftMsg)msg;
		if (supplementMsg.m_Msg != Game.VipExtraOnlineGiftMsg.Result.OK)
		{
			MainUIGeneral.ShowTip(PagePanel, supplementMsg.MsgToTextID);
		}
		else
		{
			if( dailyRewardContents )
			{
				dailyRewardContents.progress = Game.GameApp.Instance.SelfData.OnlineGiftIndex;
				dailyRewardContents.progress_Vip = Game.GameApp.Instance.SelfData.OnlineGiftIndex_Vip;
				// Once the VIP index has caught up with the normal one, e.g. both 5, no VIP extra
				// is left, so VIP can-get is turned off.
				if(Game.GameApp.Instance.SelfData.OnlineGiftIndex <= Game.GameApp.Instance.SelfData.OnlineGiftIndex_Vip)
				{
					dailyRewardContents.canget_Vip = false;
				}
				
				
				dailyRewardContents.setUpSupplementCount();
				dailyRewardContents.tick();
			}
			
			List<Game.OnlineGift> gifts = Game.GameApp.Instance.ActivityData.OnlineGifts;
			// The box shows the gift at the VIP index and passes true as its last argument, where
			// the normal paths pass false.
			var gf = gifts[Game.GameApp.Instance.SelfData.OnlineGiftIndex_Vip].GiftInfo;
			DailyRewardMessageBox messageBox = DailyRewardMessageBox.ShowDailyMessage(panel.gameObject.GetComponent<UIPanel>(), gf, false, true);
	        messageBox.OnBtnOk = delegate()
	        {
	            if (Main.Instance.topFrame.brokenCards.Count > 0)
                {
                    var card = NGUITools.AddChild(panel, Resources.Load("UILocal/Prefabs/CardBroken") as GameObject);
                    card.GetComponent<CardBroken>().show(panel, Main.Instance.topFrame.brokenCards.Dequeue(), false);
                }
	        };
	        topframe.Refresh();
		}
	}




	#region 回调
    //call back
    private void _onClick()
    {
        // Pops this page first, then runs the leave callback at most once.
        manager.PopPage();
        if (null != _LeaveCallBack)
        {
            _LeaveCallBack();
            _LeaveCallBack = null;
        }
    }
    
    private void onClick()
    {
        // Refreshes the stater values for mail with friends, the main page, mail and the daily
        // reward before leaving.
        StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.Mail_Friend);
        StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.MainPage);
        StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.Mail);
        StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.DailyReward);

        PlayAnimation("leave", "_onClick");
    }
	
	// 服装跳转到UICardInfoPage
	private void pushUICardInfoPage()
	{
		// Does nothing unless a long press has picked a card.
		if(tmpCard == null)
		{
			return;
		}
        
		// Hides contents and turns off the model camera; reBack turns both on again.
		contents.SetActive(false);
		Main.Instance.topFrame.modelCamera.enabled = false;

		// General cards open UICardInfoPage with a default card for the collection entry in the
		// same id group. Fragments, items and equipment get a detail message box whose second
		// callback calls backToGiftPage.
		if(tmpCard.Info.Type == Game.CardType.General)
		{
			if(null != aniTop)
			{
				aniTop.SetActive(false);
			}
			
			// Destroying the model and nulling Model lets Show or reBack bring the role back
			// later.
			Destroy(Model);
			Model = null;
			
			UICardInfoPage cardInfoPage = Main.Instance.PageManager.PushPage("UICardInfoPage") as UICardInfoPage;
			
			Game.Card card;
    		// Integer division drops the last two digits: 123456 gives 123400, the DicQuality key.
    		int getId = tmpCard.InfoID/100 * 100;
			// A card with no DicQuality entry still pushes UICardInfoPage, but no card is set on
			// it.
			if (DicQuality.ContainsKey(getId))
            {
				int qualityId = 0;
                if (DicQuality.TryGetValue(getId, out qualityId))
                {
                    card = MainUIGeneral.GenerateDefaultCard(qualityId);
                    int star = CommonData.Instance.CollectionDataTable.Data[qualityId].STAR;
                    int lv = CommonData.Instance.CollectionDataTable.Data[qualityId].LV;
                    // Rank is fixed at 10 and Level comes from the collection row.
                    card.Info.Rank = 10;
                    card.Level = lv;                    
                    cardInfoPage.AtlasCardInfo (card, false, false);
                }
            }
		}
		else if(tmpCard.Info.Type == Game.CardType.Fragment || tmpCard.Info.Type == Game.CardType.Item || tmpCard.Info.Type == Game.CardType.Equipment)
		{
			UIMessageBoxInfo info = new UIMessageBoxInfo();
			info.title = CommonData.Instance.TranslatedString(5110022);
			info.infomation = tmpCard.Info.Name;
			string str = null;
			
			
			str = CommonData.Instance.TranslatedString(CommonData.Instance.CardAppearanceTable.Data[tmpCard.InfoID].Introduction);
			
			UIMessageBox.ShowCardDetail(info, PagePanel, str, tmpCard.InfoID, delegate(){}, delegate(){backToGiftPage();});
		}
		
		// Cleared so a later call without a new long press returns early.
		tmpCard = null;
	}
	
	
	/// <summary>
	/// For each id group of 100, keeps the first collection id in CardIDList order whose
	/// Version_series is above zero. For example, if 300101 and 300105 both qualify, group 300100
	/// maps to 300101. All the work happens before the wait.
	/// </summary>
	private IEnumerator SetCharacterDic(float wt)
	{
		List<int> getCollection = CommonData.Instance.CollectionDataTable.CardIDList;
		DicQuality.Clear( );
		foreach(int getInfo in getCollection)
		{
			int getId = getInfo/100 * 100;
            if(CommonData.Instance.CollectionDataTable.Data[getInfo].Version_series > 0 && !DicQuality.ContainsKey(getId))
            {
                DicQuality.Add (getId, getInfo);
            }
		}
		yield return new WaitForSeconds(wt);
	}

    private void backToGiftPage()
    {
        // Brings the gift page back 10 frames later through reBack.
        CDaemon.CallAfterFrames(10, reBack);
    }

    private void reBack()
    {
        // Turns the contents and model camera back on and, if the model was destroyed, asks the
        // contents to show the main gift's role again.
        contents.SetActive(true);
        Main.Instance.topFrame.modelCamera.enabled = true;        
        if (Model == null)
        {
            dailyRewardContents.ShowRole(dailyRewardContents.mainGift.ButtonCard.InfoID);
        }

    }

    // 任务按钮被长按
    private void OnCardButtonLongPress(GameObject go)
    {
        // Checks run in order. A claimable normal gift on a new day sends the claim. A claimable
        // VIP extra whose gift row needs a VIP level above 0 either prompts or sends the VIP
        // request. Anything else, including a VIP level of 0, falls through to card details.
        DailyRewardItem item = go.GetComponent<DailyRewardItem>();

        if (null != item && item.CanGet && Expired)
        {
            Game.GameApp.Instance.MsgHandler.GetOnlineGift(_GetOnlineGiftRecive);
            return;
        }
        if(null != item && item.CanGet_Vip && Expired_VipExtra)
        {
            //VIP补签
            List<Game.OnlineGift> gifts = Game.GameApp.Instance.ActivityData.OnlineGifts;
            // The VIP level needed is read from the gift at the normal index, not the VIP index.
            var VipExtraLevel = gifts[Game.GameApp.Instance.SelfData.OnlineGiftIndex].VipDoubleLevel;
            if(VipExtraLevel > 0)
            {
                // A VIP level below the one needed shows a box whose OK goes to
                // StoreCoinSelectPage.
                if(Game.GameApp.Instance.SelfData.vipLevel < VipExtraLevel)
                {
                    UIMessageBoxInfo info = new UIMessageBoxInfo();
                    info.title = CommonData.Instance.TranslatedString(5000031);
                    info.infomation = string.Format(MainUIGeneral.FormatString(5062033), VipExtraLevel); // VIP等级不足
                    info.okString = CommonData.Instance.TranslatedString(5000681);
                    info.cancelBtnstring = CommonData.Instance.TranslatedString(5000023);
                    
                    UIMessageBox.Show(info, PagePanel, delegate()
                    {
                        manager.PopPagesTo(0);
                        manager.PushPage("StoreCoinSelectPage");
                    },null);
                }
                else
                {
                    Game.GameApp.Instance.MsgHandler.VipExtraOnlineGift(_VipExtraOnlineGiftRecive);    
                }
                
                return ;
            }
        }

		CardButton cardButton = go.GetComponent<CardButton>();
		if(cardButton != null && cardButton.ButtonCard != null)
		{
			tmpCard = cardButton.ButtonCard;
			pushUICardInfoPage();
		}
        else if (go.GetComponent<DailyReward_Model>() != null)
		{
            Game.Card cHero = go.GetComponent<DailyReward_Model>().card;
			if(cHero != null)
			{
                tmpCard = cHero;
				pushUICardInfoPage();
                // pushUICardInfoPage has already run, and for a general card it sets Model to
                // null. The pressed object then becomes Model here and is hidden.
                if (Model == null)
                {
                    Model = go;
                }
                Model.SetActive(false);
			}
		}
    }
	
	private void OnSupplement()
	{
		// 检查有没有可补签的资格/钻石是否足够 且挪到此处弹窗确认
		if(_checkSupplement())
		{
			int price = 0;
			price = Game.GameApp.Instance.SelfData.DBGameSettings.Get<int>("SupplementGiftFee", price);
			
			UIMessageBoxInfo info = new UIMessageBoxInfo();
			info.title = CommonData.Instance.TranslatedString(5000031);
        	// The text gets the fee, dailyRewardSupplement[0] and the maximum supplement count as
        	// its three arguments.
        	info.infomation = string.Format(MainUIGeneral.FormatString(5062008), price, Game.GameApp.Instance.SelfData.dailyRewardSupplement[0], Game.GameApp.Instance.SelfData.GetDailyGiftCanSupplementCountMax());
        	info.okString = CommonData.Instance.TranslatedString(5062007);
        	info.cancelBtnstring = CommonData.Instance.TranslatedString(5000023);
			
			UIMessageBox.Show(info, PagePanel, delegate()
				{
					Game.GameApp.Instance.MsgHandler.SupplementOnlineGift(_SupplementOnlineGiftRecive);
				},null);
		}
	}
	
	// 检查补签消耗
	private bool _checkSupplement()
	{
		// Checks run in order and the first failure wins: the normal gift is still claimable
		// today, no supplement count is left, the fee is above GoldCoin, or the index has reached
		// OnlineGiftMaxDays. For example, index 7 with 7 max days gives MaxGifts. Any failure
		// shows its tip and returns false.
		Game.SupplementOnlineGiftMsg.Result ret = Game.SupplementOnlineGiftMsg.Result.UnknownFault;
		
		if(Game.GameApp.Instance.SelfData.OnlineGiftCanGet)
		{
			// 今天可以领取主奖励 补签不显示
			ret = Game.SupplementOnlineGiftMsg.Result.Unnecessary;
		}
		else if(Game.GameApp.Instance.SelfData.GetDailyGiftCanSupplementCount() <= 0)
		{
			ret = Game.SupplementOnlineGiftMsg.Result.NotEnoughtSupplementCounts;
		}
		else
		{
			int price = 0;
			price = Game.GameApp.Instance.SelfData.DBGameSettings.Get<int>("SupplementGiftFee", price);
			if(price > Game.GameApp.Instance.SelfData.GoldCoin)
			{
				ret = Game.SupplementOnlineGiftMsg.Result.NotEnoughtGolds;
			}
			else if(Game.GameApp.Instance.ActivityData.OnlineGiftMaxDays <= Game.GameApp.Instance.SelfData.OnlineGiftIndex)
			{
				ret = Game.SupplementOnlineGiftMsg.Result.MaxGifts;
			}
			else
			{
				ret = Game.SupplementOnlineGiftMsg.Result.OK;
			}
		}
		
		if(ret != Game.SupplementOnlineGiftMsg.Result.OK)
		{
			MainUIGeneral.ShowTip(PagePanel, Game.SupplementOnlineGiftMsg.resultToTextID(ret));
			return false;
		}
		return true;
	}

    private void ClearPart()
    {
        // Destroys only the model; nulling Model tells Show and reBack to show the role again.
        GameObject.Destroy(Model);
        Model = null;
    }
	#endregion


    //remove all callback reference
    private void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }

    private enum STATE
    {
        RECEIVE,
        RETURN,
    }
}
