/*
 * Shows the player's mail inbox as a UI page. Show builds the panel hierarchy once, loads the mail
 * panel prefab, wires its events to the handlers below, and then either asks the server for the
 * inbox or redraws from cached data. A clicked mail opens a detail page, and collecting
 * attachments goes through a got-item page whose check button sends a single or a batched
 * attachment request. System mails (sender ID 0) are remembered so the attachment reply deletes
 * them, then the inbox is fetched again and the panel and tab alarms are redrawn. The handlers
 * rely on widgetCollector, which only Show creates, so Show must run first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Game;

public class MailViewerPage : UIPageManager.UIPage
{
	public AnimationClip[] contentsAni;
	/// <summary>
	/// IDs of sender-0 mails whose attachments were just requested. OnGotItemViewerCheckButtonClick
	/// fills it, the attachment replies use its count to choose between deleting and refetching,
	/// and OnDeleteMail removes confirmed IDs.
	/// </summary>
	List<int> m_LastDeletePresentMailList = new List<int>();

	/// <summary>
	/// Created once in Show and destroyed in Hide; null means the next Show must create it again.
	/// </summary>
	GameObject panel;
	/// <summary>
	/// Container for the page contents; a live fix tells Show the UI is already built, so it only
	/// reactivates it.
	/// </summary>
	GameObject fix;
	/// <summary>
	/// The loaded prefab instance, the same object as widgetCollector.gameObject.
	/// </summary>
	GameObject contents;
	UIPageManager manager;
	TopFrame topframe;
	WidgetsCollector widgetCollector;
	/// <summary>
	/// Top title object whose left and right buttons LeavePage slides off screen.
	/// </summary>
	GameObject aniTop;
	/// <summary>
	/// Latest detail page pushed; OnDetailViewerGotItemIconClick turns its mask off when a card
	/// info page covers it.
	/// </summary>
	MailPresentDetailViewerPage m_MailPresentDetailViewerPage;
	/// <summary>
	/// Latest got-item page pushed; OnGotItemViewerIconClick turns its mask off in the same way.
	/// </summary>
	MailGotItemViewerPage m_MailGotItemViewerPage;


	public override string Name
	{
		get
		{
			return "MailViewerPage";
		}
	}

	public override UIPanel PagePanel
	{
		get
		{
			// Only valid after Show has created panel.
			return panel.GetComponent<UIPanel>();
		}
	}

	public override void Show(UIPageManager.UIPage topPage)
	{
		// The name camera stays off while this page is open; Hide turns it back on.
		Main.Instance.topFrame.namecamera.enabled = false;
		//通过第一层发送返回按钮的消息
		Main.Instance.topFrame.PushTopObj();

		//如果不存在panel，生成之
		//存在对panel进行调整
		if (!panel)
		{
			panel = NGUITools.AddChild(topPage.PagePanel.gameObject);
			panel.transform.localPosition = new Vector3(0.0f, 0.0f, -100.0f);
			panel.name = "MailViewerPanel";
			panel.AddComponent<UIPanel>();
		}
		// Already built: restore visibility and scale only, keeping the existing event wiring and
		// skipping the inbox refresh.
		if (fix)
		{
			fix.SetActive(true);
			contents.transform.localScale = Vector3.one;
			MailViewerPanel mailViewerPanel = widgetCollector.gameObject.GetComponent<MailViewerPanel>();
			return;
		}
		else
		{
			// Depends on a scene object with exactly this instantiated name.
			topframe = GameObject.Find("TopFrame(Clone)").GetComponent<TopFrame>();
			topframe.modelCamera.enabled = false;  
			fix = NGUITools.AddChild(panel);
			widgetCollector =
				NGUITools.AddChild(fix, Resources.Load("UILocal/Prefabs/MailViewerPanel") as GameObject).GetComponent<WidgetsCollector>();
			widgetCollector.gameObject.transform.localPosition = new Vector3(0.0f, 40.0f, 0.0f);
			contents = widgetCollector.gameObject;
			contents.transform.localPosition = new Vector3(0.0f, 15.0f, -50f);
			// Scale stays zero while the UI is being built and returns to one once the events are
			// wired.
			contents.transform.localScale = Vector3.zero;
			// Both title buttons leave the page directly, without the click gate that OnBtnClicked
			// applies.
			UIGeneralTopTitle uiGeneralTopTitle = UIGeneralTopTitle.ShowTop(contents, CommonData.Instance.TranslatedString(5000017), LeavePage, LeavePage);
			aniTop = uiGeneralTopTitle.gameObject;

			MailViewerPanel mailViewerPanel = widgetCollector.gameObject.GetComponent<MailViewerPanel>();
			mailViewerPanel.m_EventPresentSlotClick = OnPresentSlotClick;
			mailViewerPanel.m_EventPresenterViewerGotAllButtonClick = OnPresenterViewerGotAllButtonClick;
			mailViewerPanel.m_EventLetterViewerGotAllButtonClick = OnLetterViewerGotAllButtonClick;
			mailViewerPanel.m_EventLetterSlotClick = OnLetterSlotClick;
			mailViewerPanel.m_EventTabContentChange = OnViewPanelTabContentChange;
			mailViewerPanel.m_EventBackButtonClick = OnPanelBackButtonClick;
			contents.transform.localScale = Vector3.one;
			// The back button is the first collected widget; SetupBtn sends its clicks to
			// OnBtnClicked.
			SetupBtn(BackBtn, "MailViewerBack");

			// 如果信件数据为空或已超过30秒，通过web消息获取玩家所有信件数据
			if (Game.GameApp.Instance.SelfData.Inbox == null || Time.time - Game.GameApp.Instance.SelfData.MailLastGotTime > 30f)
			{
				Game.GameApp.Instance.MsgHandler.GetPersonalInbox(OnGetMailInbox);
			}
			else
			{
				// 刷新mailViewerPanel
				mailViewerPanel.SetUpViewerPanel();
			}
		}
	}

	GameObject BackBtn
	{
		get
		{
			// Null until Show has loaded the prefab.
			return widgetCollector ? widgetCollector.collects[0] as GameObject : null;
		}
	}

	/// <summary>
	/// Gives a button the agree sound, a tutorial course tag under this page's name, click delivery
	/// to OnBtnClicked on this object, and double-click protection.
	/// </summary>
	void SetupBtn(GameObject button, string courseNumber)
	{
		MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
		MainUIGeneral.AddCourseButton(button, "MailViewerPage", courseNumber);
		MainUIGeneral.AddUIButtonMessage(button, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddDoubleClickPreventer(button);
	}

	public override void Hide()
	{
		// Destroying panel removes fix, contents and the prefab with it; the fields are then
		// nulled so Show's checks take the build branch next time.
		topframe.infomodelcamera.enabled = false;
		Destroy(panel);
		Main.Instance.topFrame.namecamera.enabled = true;
		panel = null;
		fix = null;
		contents = null;

	}

	public override void Initialize(UIPageManager manager)
	{
		this.manager = manager;
	}

	/// <summary>
	/// Advances the tutorial step for the clicked button. The shared IsClickBtn flag lets only the
	/// first click schedule LeavePage, which runs 0.35 s later.
	/// </summary>
	void OnBtnClicked(GameObject src)
	{
		CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
		if (Game.GameApp.Instance.SelfData.IsClickBtn == false)
		{
			Game.GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD();
			Invoke("LeavePage", 0.35f);
		}
	}

	/// <summary>
	/// Slides the page chrome away over 0.2 s, then after 45 frames advances the tutorial, pops
	/// every page down to index 0 and pushes MainPage.
	/// </summary>
	void LeavePage()
	{
		// Unity defers the destruction to the end of the frame, so aniTop, which sits under fix,
		// can still be read by the tweens below.
		Destroy(fix);
		TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().LeftBtn.gameObject, 0.2f, new Vector3(-Main.Instance.GetGameeScreenSize().x / 2, 120f, -5f));
		TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().RightBtn.gameObject, 0.2f, new Vector3(Main.Instance.GetGameeScreenSize().x / 2, 120f, -5f));
		// Example: with a screen width of 1136 the top object tweens to x = 568 - 888 - 17 = -337,
		// and the title buttons above go to x = -568 and 568.
		TweenPosition.Begin(Main.Instance.topFrame.topObj, 0.2f, new Vector3(0.0f + (Main.Instance.GetGameeScreenSize().x / 2 - 888f) - 17f, Main.Instance.GetGameeScreenSize().y / 2 + 115f, Main.Instance.topFrame.topObj.transform.localPosition.z));
		TweenPosition.Begin(Main.Instance.topFrame.topBack, 0.2f, new Vector3(0, Main.Instance.GetGameeScreenSize().y / 2 + 120, 0));

		CDaemon.CallAfterFrames(45, delegate() { CourseManager.Instance.NextStepForSendMessage();  manager.PopPagesTo(0); manager.PushPage("MainPage"); });
	}

	void UpdateTabButtonAlarm()
	{
		MailViewerPanel mailViewerPanel = widgetCollector.gameObject.GetComponent<MailViewerPanel>();
		mailViewerPanel.UpdateAlarm();
	}

	/// <summary>
	/// Marks an unread mail as read on the server, then opens the detail page for it and routes
	/// that page's three events back here.
	/// </summary>
	void OnPresentSlotClick(Mail mail)
	{
		//新的代码添加已读
		if (!mail.IsReaded)
		{
			Game.GameApp.Instance.MsgHandler.ReadMail(mail.m_MailID);
		}
		MailPresentDetailViewerPage mailPresentDetailViewerPage = manager.PushPage("MailPresentDetailViewerPage") as MailPresentDetailViewerPage;
		mailPresentDetailViewerPage.SetUp(mail);
		mailPresentDetailViewerPage.m_EventGotItemButtonClick = OnDetailViewerGotItemClick;
		mailPresentDetailViewerPage.m_EventCloseWindowButtonClick = OnDetailViewerCloseWindowClick;
		mailPresentDetailViewerPage.m_EventGotItemIconClick = OnDetailViewerGotItemIconClick;
		m_MailPresentDetailViewerPage = mailPresentDetailViewerPage;
	}


	/// <summary>
	/// Collects every cached inbox mail and sorts it newest first, with nulls placed ahead. Only
	/// sender-0 mails that still have an uncollected attachment are kept; if none qualify, no page
	/// opens.
	/// </summary>
	void OnPresenterViewerGotAllButtonClick()
	{
		// 先对信件按日期排序
		List<Mail> presentMailList = new List<Mail>();
		presentMailList.AddRange(Game.GameApp.Instance.SelfData.Inbox.Values);
		presentMailList.Sort(delegate(Mail maila, Mail mailb)
		{
			if (maila == null) { return -1; }
			if (mailb == null) { return 1; }
			if (maila.SendTime > mailb.SendTime) { return -1; }
			else if (maila.SendTime < mailb.SendTime) { return 1; }
			else { return 0; }
		});

		// 搜索可领取邮件
		List<Mail> mailReceiveAble = new List<Mail>();
		for (int i = 0; i < presentMailList.Count; i++)
		{
			if (presentMailList[i].m_SenderID != 0) { continue; }
			if (!presentMailList[i].IsAttached || presentMailList[i].AttachmentGot) { continue; }
			mailReceiveAble.Add(presentMailList[i]);
		}
		if (mailReceiveAble.Count == 0) { return; }

		MailGotItemViewerPage mailGotItemViewerPage = manager.PushPage("MailGotItemViewerPage") as MailGotItemViewerPage;
		mailGotItemViewerPage.SetUp(mailReceiveAble);
		mailGotItemViewerPage.m_EventCheckButtonClick = OnGotItemViewerCheckButtonClick;
		mailGotItemViewerPage.m_EventIconClick = OnGotItemViewerIconClick;
		m_MailGotItemViewerPage = mailGotItemViewerPage;
	}

	/// <summary>
	/// Reply to a single attachment request. If one sender-0 mail was recorded it is deleted next,
	/// with OnDeleteMail as the listener; otherwise, for a letter, the inbox is refetched and the
	/// top frame refreshed.
	/// </summary>
	void OnGetAttachment(WebMsg msg)
	{
		if (m_LastDeletePresentMailList.Count == 1)
		{
			Game.GameApp.Instance.MsgHandler.Listener.OnDeleteMail = OnDeleteMail;
			Game.GameApp.Instance.MsgHandler.DeleteMail(m_LastDeletePresentMailList[0]);
		}
		else
		{
			Game.GameApp.Instance.MsgHandler.GetPersonalInbox(OnGetMailInbox);
			topframe.Refresh();
		}
	}

	/// <summary>
	/// Reply to a batched request: every recorded sender-0 mail is deleted in one request; with
	/// none recorded, the inbox is refetched.
	/// </summary>
	void OnGetAllAttachment(WebMsg msg)
	{
		if (m_LastDeletePresentMailList.Count != 0)
		{
			Game.GameApp.Instance.MsgHandler.Listener.OnDeleteMail = OnDeleteMail;
			Game.GameApp.Instance.MsgHandler.DeleteMail(m_LastDeletePresentMailList);
		}
		else
		{
			Game.GameApp.Instance.MsgHandler.GetPersonalInbox(OnGetMailInbox);
			topframe.Refresh();
		}
	}

	/// <summary>
	/// Walks the recorded IDs alongside the reply's ID list by index. Each position where they
	/// match triggers an inbox refetch and removes that ID; the top frame and tab alarms are
	/// refreshed afterwards.
	/// </summary>
	void OnDeleteMail(WebMsg msg)
	{
		DeleteMailMsg deleteMailMsg = (DeleteMailMsg)msg;

		for (int i = 0; i < m_LastDeletePresentMailList.Count; i++)
		{
			if (m_LastDeletePresentMailList[i] == deleteMailMsg.m_MailIDList[i])
			{
				Game.GameApp.Instance.MsgHandler.GetPersonalInbox(OnGetMailInbox);
				m_LastDeletePresentMailList.Remove(deleteMailMsg.m_MailIDList[i]);
			}
		}
		topframe.Refresh();
		UpdateTabButtonAlarm();
	}


	void OnLetterSlotClick(Mail mail)
	{
		//新的代码添加已读
		if (!mail.IsReaded)
		{
			Game.GameApp.Instance.MsgHandler.ReadMail(mail.m_MailID);
		}
		MailPresentDetailViewerPage mailPresentDetailViewerPage = manager.PushPage("MailPresentDetailViewerPage") as MailPresentDetailViewerPage;
		mailPresentDetailViewerPage.SetUp(mail);
		mailPresentDetailViewerPage.m_EventGotItemButtonClick = OnDetailViewerGotItemClick;
		mailPresentDetailViewerPage.m_EventCloseWindowButtonClick = OnDetailViewerCloseWindowClick;
		mailPresentDetailViewerPage.m_EventGotItemIconClick = OnDetailViewerGotItemIconClick;
		m_MailPresentDetailViewerPage = mailPresentDetailViewerPage;
	}

	/// <summary>
	/// Same as the present tab's collect-all, but keeps only mails with a nonzero sender ID.
	/// </summary>
	void OnLetterViewerGotAllButtonClick()
	{
		// 先对信件按日期排序
		List<Mail> presentMailList = new List<Mail>();
		presentMailList.AddRange(Game.GameApp.Instance.SelfData.Inbox.Values);
		presentMailList.Sort(delegate(Mail maila, Mail mailb)
		{
			if (maila == null) { return -1; }
			if (mailb == null) { return 1; }
			if (maila.SendTime > mailb.SendTime) { return -1; }
			else if (maila.SendTime < mailb.SendTime) { return 1; }
			else { return 0; }
		});

		// 搜索可领取邮件
		List<Mail> mailReceiveAble = new List<Mail>();
		for (int i = 0; i < presentMailList.Count; i++)
		{
			if (presentMailList[i].m_SenderID == 0) { continue; }
			if (!presentMailList[i].IsAttached || presentMailList[i].AttachmentGot) { continue; }
			mailReceiveAble.Add(presentMailList[i]);
		}
		if (mailReceiveAble.Count == 0) { return; }

		MailGotItemViewerPage mailGotItemViewerPage = manager.PushPage("MailGotItemViewerPage") as MailGotItemViewerPage;
		mailGotItemViewerPage.SetUp(mailReceiveAble);
		mailGotItemViewerPage.m_EventCheckButtonClick = OnGotItemViewerCheckButtonClick;
		mailGotItemViewerPage.m_EventIconClick = OnGotItemViewerIconClick;
		m_MailGotItemViewerPage = mailGotItemViewerPage;
	}
	void OnDetailViewerGotItemClick(Mail mail)
	{
		// The detail page is popped first so the got-item page replaces it instead of stacking on
		// top of it.
		manager.PopPage();
		MailGotItemViewerPage mailGotItemViewerPage = manager.PushPage("MailGotItemViewerPage") as MailGotItemViewerPage;
		mailGotItemViewerPage.SetUp(mail);
		mailGotItemViewerPage.m_EventCheckButtonClick = OnGotItemViewerCheckButtonClick;
		mailGotItemViewerPage.m_EventIconClick = OnGotItemViewerIconClick;
		m_MailGotItemViewerPage = mailGotItemViewerPage;
	}


	void OnDetailViewerCloseWindowClick(Mail mail)
	{
		manager.PopPage();
		// Refetching redraws the list so the read state set on opening shows up.
		Game.GameApp.Instance.MsgHandler.GetPersonalInbox(OnGetMailInbox);
	}

	void OnDetailViewerGotItemIconClick(int cardID, int itemAmount)
	{
		// Negative IDs open nothing.
		if (cardID < 0) { return; }
		Card card = MainUIGeneral.GenerateDefaultCard(cardID);

		//所有类型的卡片处理
		if (card.Info.Type == Game.CardType.General)
		{
			MailViewerPanel mailViewerPanel = widgetCollector.gameObject.GetComponent<MailViewerPanel>();

			UICardInfoPage page = Main.Instance.PageManager.PushPage("UICardInfoPage") as UICardInfoPage;
			page.OnCardInfoPageLeave = OnCardInfoPageLeave;
			GameObject newCardInfo = page.panel;
			newCardInfo.transform.parent = mailViewerPanel.transform.parent.parent.parent;
			page.AtlasCardInfo(card, false, false);
			page.SetUpPanelDepth(35);
			if (m_MailPresentDetailViewerPage != null) { m_MailPresentDetailViewerPage.EnableMask(false); }
			mailViewerPanel.transform.parent.parent.gameObject.SetActive(false);
		}
		else if (card.Info.Type == Game.CardType.Fragment || card.Info.Type == Game.CardType.Item || card.Info.Type == Game.CardType.Equipment)
		{
			UIMessageBoxInfo info = new UIMessageBoxInfo();
			info.title = CommonData.Instance.TranslatedString(5110022);
			info.infomation = card.Info.Name;

			string content = null;
			content = CommonData.Instance.TranslatedString(CommonData.Instance.CardAppearanceTable.Data[card.InfoID].Introduction);

			UIMessageBox.ShowCardDetail(info, this.PagePanel, content, card.InfoID, new Action[] { () => { }, () => { } });

		}

		card = null;

	}
	void OnCardInfoPageLeave()
	{
		MailViewerPanel mailViewerPanel = widgetCollector.gameObject.GetComponent<MailViewerPanel>();
		mailViewerPanel.transform.parent.parent.gameObject.SetActive(true);
	}

	/// <summary>
	/// Pops the got-item page and starts a new record of sender-0 mails to delete once the
	/// attachment reply arrives.
	/// </summary>
	void OnGotItemViewerCheckButtonClick(List<Mail> mailList)
	{
		manager.PopPage();
		m_LastDeletePresentMailList.Clear();

		// 如果为1封邮件，错误处理考虑
		if (mailList.Count == 1)
		{
			Game.GameApp.Instance.MsgHandler.GetAttachment(mailList[0].m_MailID);
			Game.GameApp.Instance.MsgHandler.Listener.OnGetAttachment = OnGetAttachment;
			if (mailList[0].m_SenderID == 0)
			{
				m_LastDeletePresentMailList.Add(mailList[0].m_MailID);
			}
		}
		// 如果大于等于2封邮件
		else if (mailList.Count > 1)
		{
			// 组织邮件ID号列表
			string mailIDs = string.Empty;
			for (int i = 0; i < mailList.Count; i++)
			{
				mailIDs += mailList[i].m_MailID.ToString() + ",";
				if (mailList[i].m_SenderID == 0)
				{
					m_LastDeletePresentMailList.Add(mailList[i].m_MailID);
				}
			}
			if (mailList.Count != 0 && mailIDs != string.Empty)
			{
				mailIDs = mailIDs.Substring(0, mailIDs.Length - 1);
				Game.GameApp.Instance.MsgHandler.SendGetAllAttachment(mailIDs);
				Game.GameApp.Instance.MsgHandler.Listener.OnGetAllAttachment = OnGetAllAttachment;
			}
		}
	}
	/// <summary>
	/// Same handling as the detail-page icon click, except that it masks the got-item page.
	/// </summary>
	void OnGotItemViewerIconClick(int cardID, int itemAmount)
	{
		if (cardID < 0) { return; }
		Card card = MainUIGeneral.GenerateDefaultCard(cardID);

		//所有类型的卡片处理
		if (card.Info.Type == Game.CardType.General)
		{
			MailViewerPanel mailViewerPanel = widgetCollector.gameObject.GetComponent<MailViewerPanel>();

			UICardInfoPage page = Main.Instance.PageManager.PushPage("UICardInfoPage") as UICardInfoPage;
			page.OnCardInfoPageLeave = OnCardInfoPageLeave;
			GameObject newCardInfo = page.panel;
			newCardInfo.transform.parent = mailViewerPanel.transform.parent.parent.parent;
			page.AtlasCardInfo(card, false, false);
			page.SetUpPanelDepth(35);
			if (m_MailGotItemViewerPage != null) { m_MailGotItemViewerPage.EnableMask(false); }
			mailViewerPanel.transform.parent.parent.gameObject.SetActive(false);
		}
		else if (card.Info.Type == Game.CardType.Fragment || card.Info.Type == Game.CardType.Item || card.Info.Type == Game.CardType.Equipment)
		{
			UIMessageBoxInfo info = new UIMessageBoxInfo();
			info.title = CommonData.Instance.TranslatedString(5110022);
			info.infomation = card.Info.Name;

			string content = null;
			content = CommonData.Instance.TranslatedString(CommonData.Instance.CardAppearanceTable.Data[card.InfoID].Introduction);

			UIMessageBox.ShowCardDetail(info, this.PagePanel, content, card.InfoID, new Action[] { () => { }, () => { } });

		}
		card = null;

	}

	/// <summary>
	/// Updates the mail red-dot state from the fresh inbox, then redraws the panel and tab alarms.
	/// </summary>
	void OnGetMailInbox(WebMsg msg)
	{
		// 通过获得通讯录更新红点状态
		StaterManager.Instance.SetTypeStaterValue(new StaterManager.Type[] { StaterManager.Type.Mail });

		// 刷新mailViewerPanel
		MailViewerPanel mailViewerPanel = widgetCollector.gameObject.GetComponent<MailViewerPanel>();
		mailViewerPanel.SetUpViewerPanel();
		UpdateTabButtonAlarm();
	}

	/// <summary>
	/// Redraws for the newly chosen tab and sends a button record naming whether the present tab or
	/// the letter tab was entered.
	/// </summary>
	void OnViewPanelTabContentChange()
	{
		MailViewerPanel mailViewerPanel = widgetCollector.gameObject.GetComponent<MailViewerPanel>();
		mailViewerPanel.SetUpViewerPanel();
		UpdateTabButtonAlarm();
		if (mailViewerPanel.IsPresentViewer)
		{
			UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.MailPage, UIButtonRecordTable.buttonName.enterMailPresentContent);
		}
		else if (mailViewerPanel.IsLetterViewer)
		{
			UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.MailPage, UIButtonRecordTable.buttonName.enterMailLetterContent);
		}
	}

	/// <summary>
	/// Unlike OnBtnClicked, this path neither advances the tutorial nor checks the IsClickBtn gate.
	/// </summary>
	void OnPanelBackButtonClick()
	{
		Invoke("LeavePage", 0.35f);
	}
	void Start()
	{

	}

	void Update()
	{

	}

	void OnDestroy()
	{
		// Passes this page to MRelease.ClearAllObjectPoint when Unity destroys the component.
		MRelease.ClearAllObjectPoint(this);
	}
}
