/*
 * Runs a chat window with world and guild tabs. Show registers a listener for incoming chat,
 * builds the panel and prefab, wires the close and send buttons, and switches online sync to a
 * tight chat rate. When the window's opening tween ends it calls showWorldChat, which fills the
 * label from the player's stored chat box; the tab buttons switch pageType and refill it. Sent and
 * received messages are appended line by line to one label, filtered to the current tab's channel.
 * Sending is throttled by a flag that a coroutine clears after m_ChatCD seconds, and closing
 * shrinks the window, swaps the listener for a no-op, destroys the contents and pops the page.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Game;

/// <summary>
/// list of naming suffice: Btn, Editbox, Lst
/// </summary>
public class ChatPage : UIPageManager.UIPage
{
	
	public AnimationClip[] ContentsAni;
	public int titleStringID;
	public string nextPage;
	public string pageName;
	private WidgetsCollector widgetCollector;
	
	private TopFrame topframe;
	/// <summary>
	/// 頁面的聊天種類定義
	/// </summary>
	enum Type
	{
		WorldChat,
		GuildChat
	}

	/// <summary>
	/// pageType's numeric value is cast both to ChatInfo.ChannelType and to the int key of the chat
	/// dictionaries, so WorldChat 0 and GuildChat 1 must line up with those channel keys.
	/// </summary>
	[SerializeField] private Type pageType = Type.WorldChat;

	/// <summary>
	/// This is the number of seconds after a send during which further sends are refused with a
	/// local notice.
	/// </summary>
	private float m_ChatCD = 6;
	
	/// <summary>
	/// m_doCD asks Update to start the cooldown coroutine, and m_IsChatCD stays true while sends
	/// are blocked.
	/// </summary>
	private bool m_doCD = false;
	private bool m_IsChatCD = false;
	// UI頁面Panel物件
	GameObject panel;	
	// UI元件容器物件
	GameObject contents;	

    // UI頁面管理器
    UIPageManager manager;

	GameObject aniTop;

	/// <summary>
	/// The properties below read widgets from collects by fixed indexes 0 to 9, so the Chat_window
	/// prefab must list them in that order. Each returns null before the prefab is loaded.
	/// </summary>
	GameObject ChatButton
	{
		get{ return widgetCollector? widgetCollector.collects[0] as GameObject : null; }
	} 
	
	GameObject SendButton
	{
		get{ return widgetCollector? widgetCollector.collects[1] as GameObject : null; }
	}

	GameObject ChatInput
	{
		get{ return widgetCollector? widgetCollector.collects[2] as GameObject : null;}
	}

	GameObject DragPanel
	{
		get{ return widgetCollector? widgetCollector.collects[3] as GameObject : null; }
	}

	GameObject Guid
	{
		get{ return widgetCollector? widgetCollector.collects[4] as GameObject : null; }
	}

	GameObject Windows
	{
		get{ return widgetCollector? widgetCollector.collects[5] as GameObject : null; }
	}

	GameObject Msg
	{
		get{ return widgetCollector? widgetCollector.collects[6] as GameObject : null; }
	}

	GameObject Backplane
	{
		get{ return widgetCollector? widgetCollector.collects[7] as GameObject : null; }
	}

	GameObject ChatContent
	{
		get{ return widgetCollector? widgetCollector.collects[8] as GameObject : null; }
	}

	GameObject PopList
	{
		get{ return widgetCollector? widgetCollector.collects[9] as GameObject : null; }
	}


    public override string Name { 
		get { return this.pageName; }
    }
	
	
	
	
	
	

	/// <summary>
	/// 頁面被顯示時被呼叫
	/// </summary>
	/// <param name="p"></param>
    public override void Show(UIPageManager.UIPage p)
    {
		topframe = Main.Instance.topFrame;

		// This replaces any previous OnGetChat handler. Messages with a nonzero error code, or
		// with no list for the tab shown at that moment, are ignored.
		Game.GameApp.Instance.MsgHandler.Listener.OnGetChat = (WebMsg msg)=>{
			GetChatMsg GetChatresult = msg as GetChatMsg;
            if (GetChatresult.ErrorCode == 0)
			{
				List<ChatInfo> lChatInfo = GetChatresult.m_AllChatInfo.ContainsKey((int)pageType)? GetChatresult.m_AllChatInfo[(int)pageType] : null;
				
				if(lChatInfo != null)
				{
					addChat(lChatInfo);
				}
				
            }
		};
		
		// Every Show starts on the world tab, whatever tab was open before.
		pageType = Type.WorldChat;
		
		
		SetupUIWidgets(p.PagePanel.gameObject);
		SetupButton(p.PagePanel.gameObject);
		// Sync settings are changed only while the daemon is alive.
		if (!CDaemon<SyncOnlineTimes>.destroyed) {
			CDaemon<SyncOnlineTimes>.Instance.SyncChatRate = SyncOnlineTimes.SyncRate.tight;
			CDaemon<SyncOnlineTimes>.Instance.syncChat = true;
		}
	}
	
	public override void Hide()
	{
		// This destroys the panel at once, and the contents with it, before CleanUp drops the
		// references.
		GameObject.DestroyImmediate(panel);
		CleanUp();						
	}
	
	
	
	public override UIPanel PagePanel {
		get {
			return panel.GetComponent<UIPanel>();
		}
	}
	
	public override void Initialize (UIPageManager manager)
	{
		this.manager = manager;
	}

#region GameData
	private PlayerData playerData
	{
		get{ return Game.GameApp.Instance.SelfData;}
	}
#endregion
#region UI
	// 載入所有 Prefab 物件，包裝為 panel
	private void SetupUIWidgets (GameObject parent)
	{
		//產生primary對話框，並掛上prefab的script
		if (contents != null)
			return;

		// panel is reused if it survives. If contents is already set, the prefab is loaded and the
		// method has already returned above.
		if (panel == null) {
			panel = NGUITools.AddChild (parent);
			panel.name = "ChatPagePanel";
			panel.transform.localPosition = new Vector3 (0f, 0f, -0.1f);
			panel.AddComponent<UIPanel> ();
			panel.GetComponent<UIPanel> ().depth = 5;
			panel.layer = LayerMask.NameToLayer ("PCName");
			LoadPrefs ();
		}

		contents = NGUITools.AddChild (panel, Resources.Load ("UILocal/Prefabs/Chat_window") as GameObject);
		contents.transform.localPosition = Vector3.zero;
		contents.name = "ChatPageContents";
		widgetCollector = contents.GetComponent<WidgetsCollector>();
		
		if (null != Windows)
		{
			var tween = (TweenScale)null;
			// The window's opening scale tween calls showWorldChat when it ends, and that is what
			// first fills the chat list.
			if (null != (tween = Windows.GetComponent<TweenScale>()))
			{
				tween.eventReceiver = this.gameObject;
				tween.callWhenFinished = "showWorldChat";
			}
		}
		
		if (null != ChatContent)
		{
			// Taps on the chat text reach OnChatTextClick, which looks for a link under the tap.
			var i = ChatContent.AddComponent<UIButtonMessage>();
			i.target = this.gameObject;
			i.functionName = "OnChatTextClick";
		}
		
		SetupAniTop();
		
		this.changeState ();
		DragPanel.SetActive(false);
		// IsClickBtn is cleared a frame later so the tab buttons accept input once the page is
		// built.
		CDaemon.CallAfterOneFrame(() => {Game.GameApp.Instance.SelfData.IsClickBtn = false; });
	}
	
	private string setMsg
	{
		set{
			if(null != Msg)
			{
				var uiLable = Msg.GetComponent<UILabel>();
				if(null != uiLable)
				{
					uiLable.text = value;
				}
			}
		}
	}

	private string appendNextLineChat
	{
		set{
			if (null != ChatContent)
			{
				var lch	= ChatContent.GetComponentInChildren<UILabel>();
				if (null != lch)
				{
					// A newline is added only when the label already has text: appending "a" then
					// "b" to an empty label gives "a" and then "a\nb".
					lch.text += (string.Empty != lch.text)? '\n'+value : value;
				}
			}
		}
	}

	private string setChatDialog
	{
		set{
			if (null != ChatContent)
			{
				var lch	= ChatContent.GetComponentInChildren<UILabel>();
				if (null != lch)
				{
					lch.text = value;
				}
			}
		}
	}

	//change state of worldChat or guildChat
	private void changeState()
	{
		//send chat only when in world chat or has guild
		bool isWorldMode = true;
		string chatmsg = string.Empty;
		// Only the guild tab without a guild hides the send button and input and shows the
		// translated notice. Every other case shows both and clears the message.
		if(pageType == Type.WorldChat)
		{
			//no message when in world chat
		}
		else if(pageType == Type.GuildChat && playerData.GuildData == null)
		{
			//no guild
			isWorldMode = false;
			
			chatmsg = CommonData.Instance.TranslatedString(5064003);//has no guild
		}
		
		if (null != SendButton)
		{
			SendButton.SetActive(isWorldMode);
		}
		if (null != ChatInput)
		{
			ChatInput.SetActive(isWorldMode);
		}
		setMsg = chatmsg;
	}
	
	private void SetupButton(GameObject parent)
	{
		var chatWindow = ChatButton;
		// close button
		if (null != chatWindow)
		{
			chatWindow.name = "ChatButton";
			MainUIGeneral.AddUIButtonSoundPlayer(chatWindow, MainUIGeneral.SoundAgree);
			MainUIGeneral.AddUIButtonMessage(chatWindow, this.gameObject, "OnChatClick", global::UIButtonMessage.Trigger.OnClick);
			MainUIGeneral.AddCourseButton(chatWindow, "mainpage","ChatButton");
			MainUIGeneral.AddDoubleClickPreventer(chatWindow);
			
			KeyBindButton sc = chatWindow.AddComponent<KeyBindButton>();
			sc.Initialize(this.gameObject, KeyCode.Escape);

			// The close button gets its own panel at depth 30, above the tab bar at 25, and is
			// placed 100 units below the top of the virtual screen at z -680.
			UIPanel panel = chatWindow.gameObject.GetComponent<UIPanel>();
			if(null == panel)
			{
				panel = chatWindow.gameObject.AddComponent<UIPanel>();
			}
			panel.depth = 30;
			// Example: a virtual height of 640 puts the button at y 220.
			chatWindow.transform.localPosition = new Vector3(chatWindow.transform.localPosition.x ,GetGameeScreenSize().y/2f-100,-680);
			TweenScale.Begin(chatWindow.gameObject, 0.2f, Vector3.one * 1.0f);
		}
		
		//send button
		var btn = SendButton;
		if(null != btn)
		{
			btn.name = "SendButton";
			MainUIGeneral.AddUIButtonSoundPlayer(btn.gameObject, MainUIGeneral.SoundAgree);
			MainUIGeneral.AddUIButtonMessage(btn.gameObject, this.gameObject, "OnSendClick", global::UIButtonMessage.Trigger.OnClick);
			MainUIGeneral.AddCourseButton(btn.gameObject, "mainpage","SendButton");
			MainUIGeneral.AddDoubleClickPreventer(btn.gameObject);
			var uiLable = btn.GetComponentInChildren<UILabel>();
			if(null != uiLable)
			{
				uiLable.text = CommonData.Instance.TranslatedString(5064005);// "送出" 
			}
		}
		
	}

#endregion
#region Event Handler
	/// <summary>
	/// close the chat window
	/// </summary>
	/// <param name="src"></param>
	void OnChatClick(GameObject src)
	{
        DragPanel.SetActive(false);
        // Closing slides the tab buttons off to x -1024 and shrinks the window to a fifth of its
        // size over 0.2 seconds. OnLeave runs when the shrink ends.
        TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().AllBtns, 0.2f, new Vector3(-1024,0,0));
		var tw = TweenScale.Begin(Windows.gameObject, 0.2f, Vector3.one * 0.2f);
		tw.eventReceiver = this.gameObject;
		tw.callWhenFinished = "OnLeave";
	}

	/// <summary>
	/// on click send button
	/// </summary>
	/// <param name="src"></param>
	void OnSendClick(GameObject src)
	{
        var go = ChatInput;
		var txInput = (null != go)? go.GetComponentInChildren<UIInput>() : null;
		// Whitespace-only input is ignored, and the box is left as it is.
		if(null != txInput && string.Empty != txInput.value.Trim())
		{
			List<ChatInfo> lChatInfo = new List<ChatInfo>();
			
			// During cooldown the typed text stays in the box, and a local notice is appended
			// instead of sending.
			if(m_IsChatCD)
			{
				lChatInfo.Add(new ChatInfo(0, (ChatInfo.ChannelType)pageType, 0, -1, CommonData.Instance.TranslatedString(5064004), string.Empty, 0));//"說話速度太快了懶人"
				addChat(lChatInfo);
			}
			else
			{
				// The reply callback appends the server's list for the tab that is current when
				// the reply arrives, not when the message was sent.
				GameApp.Instance.MsgHandler.SendChatInfo(txInput.value, (ChatInfo.ChannelType) pageType, (WebMsg msg) =>
				{
					SendChatMsg result = msg as SendChatMsg;
					if (result.ErrorCode == 0 && result.m_result)
					{	
						int iPageType = (int)pageType;
						List<ChatInfo> lResultChatInfo = result.m_AllChatInfo.ContainsKey(iPageType)? result.m_AllChatInfo[iPageType] : null;
						
						if(lResultChatInfo != null)
						{
							addChat(lResultChatInfo);
						}
						
					}
				});
				
				// Cooldown starts as soon as the request goes out, whatever the reply. Example: a
				// send at time 0 blocks further sends until the coroutine clears the flag about 6
				// seconds later.
				DoCD();

				txInput.value = string.Empty;
			}
		}
	}

	/// <summary>
	/// 關閉聊天視窗
	/// </summary>
	void OnClick()
	{
		this.OnChatClick(null);
	}
	/// <summary>
	/// 清空聊天列表
	/// </summary>
	void clearChatList()
	{
		this.setChatDialog = string.Empty;
		this.zeroChatPanel();

	}

	void zeroChatPanel()
	{
		if (null != DragPanel)
		{
			// Resetting the clip offset and position scrolls the drag panel back to its start, and
			// activating it shows the list.
			var pl = DragPanel.gameObject.GetComponent<UIPanel>();
			if (null != pl)
			{
				pl.clipOffset = Vector2.zero;
			}
			DragPanel.transform.localPosition = Vector3.zero;

			DragPanel.SetActive(true);
		}
	}

	void ShowChatList(ChatInfo.ChannelType type = ChatInfo.ChannelType.Channel_World)
	{
		//clear pannel
		this.clearChatList();
		// Messages for the channel are sorted by serialID. A missing chat box or channel gives
		// null, which leaves the label empty.
		List<ChatInfo> lChatInfo = (playerData.ChatBox != null && playerData.ChatBox.ContainsKey((int)type))? playerData.ChatBox[(int)type].OrderBy(x => x.serialID).ToList() : null;
		
		if(lChatInfo != null)
		{
			addChat(lChatInfo);
		}

		//zero the panel
		this.zeroChatPanel();
		
	}

	/// <summary>
	/// addChat only appends, so callers that switch tabs clear the label first through
	/// ShowChatList.
	/// </summary>
	void addChat(List<ChatInfo> lChatInfo)
	{
		if (lChatInfo != null)
		{
			for(int i =0; i < lChatInfo.Count; i++)
			{
				this.appendNextLineChat = lChatInfo[i].toString;
			}
		}		
		//zero the panel
		this.zeroChatPanel();
	}
	
	public Vector2 GetGameeScreenSize()
	{
		// This converts the screen size to UIRoot units by scaling with activeHeight over the
		// pixel height and rounding up: activeHeight 640 on a 2048 by 1280 screen gives a factor
		// of 0.5 and a size of 1024 by 640.
		UIRoot root = GameObject.Find("UI Root (2D)").GetComponent<UIRoot>();
		float pixelSizeAdjustment = (float)root.activeHeight / Screen.height;
		Vector2 dimention;
		dimention.x = Mathf.Ceil(Screen.width * pixelSizeAdjustment);
		dimention.y = Mathf.Ceil(Screen.height * pixelSizeAdjustment);
		return dimention; 
	}
	
	void SetupAniTop()
	{
		UIGeneralTopTitle aniTopTitle = null;
		// With the GuildOff flag only the world tab is built. Otherwise the world and guild tabs
		// are built at indexes 0 and 1, matching the indexes later passed to OnTopBtnClick.
		if(Game.GameApp.Instance.SelfData.Flags.Contains("GuildOff"))
		{
			string[] strs = {CommonData.Instance.TranslatedString(5064002)};
                        string[] sceneKeys = {"worldChatpage"};
                        List<EventDelegate.Callback> List事件 = new List<EventDelegate.Callback>();
			List事件.Add(OnBtnWorldChat);
			List<EventDelegate.Callback> Ls = List事件;
			
			aniTopTitle = UIGeneralTopTitle.ShowTop(contents, "", null, null, 
			                strs, sceneKeys, Ls, Ls.Count, (int)pageType);
		}else
		{
			string[] strs = {CommonData.Instance.TranslatedString(5064002), CommonData.Instance.TranslatedString(5064001) };
                        string[] sceneKeys = {"worldChatpage", "guildChatpage"};
                        List<EventDelegate.Callback> ListDelegate = new List<EventDelegate.Callback>();
                        ListDelegate.Add(OnBtnWorldChat);
                        ListDelegate.Add(OnBtnGuildChat);
                                                
                        List<EventDelegate.Callback> ls = ListDelegate;
                        aniTopTitle = UIGeneralTopTitle.ShowTop(contents, "", null , null, 
						                                  strs, sceneKeys, ls, ls.Count, (int)pageType);
		}
		
		aniTopTitle.gameObject.name = "Ani_Top";
                MainUIGeneral.SetLayerOnAllRecursive(aniTopTitle.gameObject, LayerMask.NameToLayer("PCName"));
		UIPanel panel = aniTopTitle.gameObject.GetComponent<UIPanel>();
		if(null == panel)
		{
			panel = aniTopTitle.gameObject.AddComponent<UIPanel>();
		}
                // Depth 25 keeps the tab bar under the close button's panel at 30.
                panel.depth = 25;
		
		aniTop = aniTopTitle.gameObject;
	}
	
	void ShowPopList(long accountID, string name, int rank, bool friend, bool ban)
	{
		if (null != PopList)
		{
			var cpl = (ChatPopList)null;
			if(null != (cpl = PopList.GetComponent<ChatPopList>()))
			{
				cpl.Show(panel, accountID, name, rank, friend, ban);
			}
		}
	}
	
	void OnChatTextClick()
	{
		if (null != ChatContent)
		{
			var chatLabel = (UILabel)null;
			if (null != (chatLabel = ChatContent.GetComponentInChildren<UILabel>()))
			{
				var urlAtPos = chatLabel.GetUrlAtPosition(UICamera.lastWorldPosition);
				
				if (urlAtPos != null)
				{				
					Debug.Log ("Clicked on: " + urlAtPos);
					string[] idAndName = urlAtPos.Split(':');
					// Links are expected as id:name:rank, so "123:Name:5" opens the pop list for
					// account 123 with name Name and rank 5. An empty id, or the player's own id,
					// does nothing.
					if (string.Empty != idAndName[0] && playerData.AccountID != idAndName[0])
					{
						// The friend flag comes from whether the id is in the player's friend
						// list.
						ShowPopList(long.Parse(idAndName[0]), idAndName[1], int.Parse(idAndName[2]) , null != playerData.Friends.Find(idAndName[0]), true);
					}
				}
			}
		}
	}
	
	void OnBtnWorldChat()
	{
		// IsClickBtn blocks repeated tab taps until it is cleared, and the switch itself runs 0.3
		// seconds later.
		if (!Game.GameApp.Instance.SelfData.IsClickBtn)
		{
			Game.GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD();
			Invoke("showWorldChat", 0.3f);
		}		
	}
	
	void OnBtnGuildChat()
	{
		if (!Game.GameApp.Instance.SelfData.IsClickBtn)
		{
			Game.GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD();
			Invoke("showGuildChat", 0.3f);
		}
	}
	void showWorldChat()
	{
		CDaemon.CallAfterOneFrame(() =>
		                          {
			// The switch runs a frame later. It selects the tab visually, then updates pageType,
			// the input state and the list.
			aniTop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick(0);
			pageType = Type.WorldChat;
			
			this.changeState();
		    ShowChatList(ChatInfo.ChannelType.Channel_World);
		});
	}
	
	void showGuildChat()
	{
		CDaemon.CallAfterOneFrame(() =>
		{
			aniTop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick(1);
			pageType = Type.GuildChat;
			
			this.changeState();
			// Without a guild the list is only cleared, which leaves the notice set by
			// changeState.
			if(playerData.GuildData != null)
			{
			    ShowChatList(ChatInfo.ChannelType.Channel_Guild);
			}else
			{
				this.clearChatList();
			}
		});
	}
	
	/// <summary>
	/// 關閉頁面
	/// </summary>
	void OnLeave()
	{
		CourseManager.Instance.NextStepForSendMessage();
		FakeHiding();
		manager.PopPage();
	}
	/// <summary>
	/// 假關閉頁面
	/// </summary>
	private void FakeHiding ()
	{
		// A no-op handler replaces the live one, so incoming chat no longer touches the widgets
		// being destroyed.
		Game.GameApp.Instance.MsgHandler.Listener.OnGetChat = (WebMsg msg)=>{
			
		};
		CourseManager.Instance.NextStepForSendMessage();
		// Only contents is destroyed here; the panel stays until Hide.
		GameObject.DestroyImmediate(contents);
		CleanPart();	
		SavePrefs();
	}
	/// <summary>
	/// 清除聊天頁面的內容
	/// </summary>
	void CleanPart ()
	{	
		contents = null;
	}

	/// <summary>
	/// 清除頁面
	/// </summary>
	void CleanUp()
	{
		SavePrefs();
		CleanPart();
		panel = null;
	}

#endregion	
#region System
	// Use this for initialization
	void Start()
	{
	
	}
	
	// Update is called once per frame
	void Update()
	{
		// The coroutine starts from Update on the frame after DoCD sets the flag.
		if(m_doCD)
		{			
			StartCoroutine(ChatCDTimes());
			m_doCD = false;
		}

	
	}
	
	IEnumerator ChatCDTimes()
	{
		yield return new WaitForSeconds(m_ChatCD);
		
		
		m_IsChatCD = false;
		
	}
	
	void DoCD()
	{
		m_IsChatCD = true;
		
		
		m_doCD = true;
	}

	void OnDestroy ()
	{
		//Clean Reference
		CleanUp();
		MRelease.ClearAllObjectPoint(this);
		//Clean Reference
	}
	
	
#endregion	
#region Local Save
	private string prefix {
		get {
			return string.Format("{0}_", Game.PlayerData.Instance.AccountID);
		}
	}

	private void SavePrefs ()
	{
	}
	private void LoadPrefs ()
	{
	}
#endregion
}
