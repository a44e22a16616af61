using UnityEngine;

public class StoreSimplePage : UIPageManager.UIPage
{
	/*------------------------------------------------
     * 视图参数
     -------------------------------------------------*/

	// 要显示的视图内容
	[SerializeField]
	private Type pageToShow;

	// 页面标题的字符串ID
	[SerializeField]
	private int titleStringID = 0;

	// 页面动画
	[SerializeField]
	private AnimationClip[] storePageContentsAni = null;

	// 视图的名称
	[SerializeField]
	private string pageName = string.Empty;

	// 视图标题的名称
	[SerializeField]
	private string titleName = string.Empty;
	
	/*------------------------------------------------
     * 外部组件
     -------------------------------------------------*/

	private UIPageManager manager;

	// 界面板体（它是contents的上级）
	private GameObject panel;

	// 内容父体
	private GameObject contents;

	// 标题
	private UIGeneralTopTitle topTitle = null;

	/*------------------------------------------------
     * 数据模型
     -------------------------------------------------*/
	
	private Game.PlayerData SelfData
	{
		get { return Game.GameApp.Instance.SelfData; }
	}
	
	/*------------------------------------------------
     * 界面控件
     -------------------------------------------------*/
	
	public Game.NormalShop normalShop = null;
	
	/*------------------------------------------------
     * 动态方法
     -------------------------------------------------*/
	
	public delegate void ExpansionFriends();
	public ExpansionFriends OnFriends = null;

	// 视图类型
	public enum Type
	{
		Stamina = 0,
		Box = 1,
		Friend = 2,
	}
	
	/*------------------------------------------------
     * 键
     -------------------------------------------------*/
	
	public override string Name
	{
		get { return pageName; }
	}

	public override void Show(UIPageManager.UIPage p)
	{
		SetupUIWidgets(p.PagePanel.gameObject);
	}
	
	public override void Hide()
	{
		DestroyImmediate(panel);
		CleanUp();
	}
	
	public override UIPanel PagePanel
	{
		get
		{
			return panel.GetComponent<UIPanel>();
		}
	}
	
	public override void Initialize(UIPageManager manager)
	{
		this.manager = manager;
	}
	
	/*------------------------------------------------
     * 核心方法
     -------------------------------------------------*/

	// 显示页面
	private void SetupUIWidgets(GameObject parent)
	{
		// Guard against building the page twice: contents is non-null until FakeHiding or Hide
		// clears it, so a second Show while the page is up does nothing.
		if(contents != null)
		{
			return;
		}
		
		// The panel survives FakeHiding (only contents is destroyed), so it is reused here and
		// only created on the first show or after Hide.
		if(panel == null)
		{
			panel = NGUITools.AddChild(parent);
			panel.name = "StoreSimplePagePanel";
			panel.AddComponent<UIPanel>();
		}
		
		contents = NGUITools.AddChild(panel);
		contents.name = "StoreSimplePageContents";
		contents.transform.localPosition = Vector3.zero;

		// SetupMain runs 0.25 s later through Invoke, not at once, so pageToShow must be set
		// before that delay ends.
		PlayAnimation("enter", "SetupMain");
	}

	// 播放动画
	private void PlayAnimation(string clipName, string callback)
	{
		// No clip is played here; the callback simply runs after a fixed 0.25 s delay, and a null
		// or empty callback means nothing happens. Callback names are strings for Invoke, so
		// renaming a target method silently breaks the call.
		if (!string.IsNullOrEmpty(callback))
			Invoke(callback, 0.25f);
	}

	// 构建标题栏
	private void SetupAniTop()
	{
		string title      = CommonData.Instance.TranslatedString(titleStringID);
		string btnResign  = CommonData.Instance.TranslatedString(5000011); // Resign
		
		topTitle = UIGeneralTopTitle.ShowTopTitle(contents, title, null, null, btnResign, OnBackClicked, titleName, true);
		topTitle.gameObject.name = "Ani_Top";
	}

	// 初始化
	private void SetupMain()
	{
		if (pageToShow == Type.Stamina)
		{
			SetupMain_Stamina();
		}
		else if (pageToShow == Type.Box)
		{
			SetupMain_Box();
		}
		else
		{
			// Any value other than Stamina or Box, including Friend, falls through to the friend
			// purchase.
			SetupMain_Friend();
		}
	}
	
	/*------------------------------------------------
     * 业务实现
     -------------------------------------------------*/

	// 显示含有回答的对话框
	private void ShowAnsDialog(object message, int okID, System.Action ok, int cancelID, System.Action cancel, UIWidget.Pivot pivot)
	{
		UIMessageBoxInfo boxInfo = new UIMessageBoxInfo();		
		boxInfo.title       = CommonData.Instance.TranslatedString(5000031); // Notice
		// A string message is shown as is; anything else is cast to int as a string ID, so passing
		// another type throws at the cast.
		boxInfo.infomation  = (message.GetType() == typeof(string)) ? (string)message : CommonData.Instance.TranslatedString((int)message);
		boxInfo.infoPivot   = pivot;
		boxInfo.okString    = CommonData.Instance.TranslatedString(okID);
		boxInfo.cancelBtnstring = CommonData.Instance.TranslatedString(cancelID);
		
		// The order matters: UIMessageBox takes the first action for the OK button and the second
		// for Cancel.
		System.Action[] actions = { ok, cancel };
		
		UIMessageBox.Show(boxInfo, PagePanel, actions);
	}
	
	private void ShowNotifyDialog(object message, int okID, System.Action ok)
	{
		UIMessageBoxInfo boxInfo = new UIMessageBoxInfo();		
		boxInfo.title       = CommonData.Instance.TranslatedString(5000031);   // Notice
		boxInfo.infomation  = (message.GetType() == typeof(string)) ? (string)message : CommonData.Instance.TranslatedString((int)message);
		boxInfo.okString    = CommonData.Instance.TranslatedString(okID);
		
		System.Action[] actions = { ok };
		
		UIMessageBox.Show(boxInfo, PagePanel, actions);
	}

	// 购买体力
	private void SetupMain_Stamina()
	{
		int price = CommonData.Instance.GetRecoveringStaminaPrice();

		// A full stamina bar is checked before coins, so a player who is both full and short of
		// coins sees the "no need" notice, not the top-up offer.
		if(SelfData.Stamina >= SelfData.MaxStamina)
		{
			ShowNotifyDialog(5000623 /* No need to recover your stamina */, 
			                 5000014 /* OK */, 
			                 OnLeaveCompleted2);
		}
		else if(SelfData.GoldCoin < price)
		{
			ShowAnsDialog(5000624 /* Not enough money, recharge ? */, 
			              5000613 /* Top-Up */, 
			              OnCoinPurchaseConfirmed, 
			              5000023 /* Cancel */, 
			              OnLeaveCompleted2, 
			              UIWidget.Pivot.Top);
		}
		else
		{
			// Cost \n{0} Gold Coin \nto recover all your stamina?
			string contents = string.Format(MainUIGeneral.FormatString(5000621), price);
			
			ShowAnsDialog(contents,
			              5000014 /* OK */,
			              OnConfirmToRecoverStamina, 
			              5000023 /* Cancel */, 
			              OnLeaveCompleted2, 
			              UIWidget.Pivot.Top);
		}
	}
	
	// 确认购买
	private void OnCoinPurchaseConfirmed()
	{
		PlayAnimation("leave", "OnLeaveCompleted_Coin");
	}
	
	// 离开完成
	private void OnLeaveCompleted_Coin()
	{
		FakeHiding();
		
		// History is cleared down to index 0 before the coin store is pushed, so backing out of
		// top-up does not return to this page.
		manager.PopPagesTo(0); // Clear history
		manager.PushPage("StoreCoinSelectPage");
	}
	
	// 恢复体力
	private void OnConfirmToRecoverStamina()
	{
		// The listener is replaced before each request, so only the handler set by the latest
		// purchase receives the server reply.
		Game.GameApp.Instance.MsgHandler.Listener.OnPurchaseProduct = OnRecoverStamina;
		Game.GameApp.Instance.MsgHandler.PurchaseProduct(Game.ProductType.RecoverAllStamina, 0);
	}
	
	// 收到服务器响应
	private void OnRecoverStamina(WebMsg msg)
	{
		Game.PurchaseProductMsg purchaseProductMsg = (Game.PurchaseProductMsg)msg;
		
		// Only a Success error code reaches the result checks. A result other than Ok, MaxCapacity
		// or NotEnoughtCoin shows no dialog and leaves the page open.
		if(purchaseProductMsg.ErrorCode == ErrorCode.None)
		{
			if(purchaseProductMsg.m_Result == Game.PurchaseProductResult.OK)
			{
				// send response to server
				MessageHandler response = Game.GameApp.Instance.MsgHandler;
				// The acknowledgement is sent only after a successful Ok result and before local
				// data is refreshed.
				response.sendResponse(true);
				
				Main.Instance.RefreshUserInfo();
				Main.Instance.SendLocalPushNotification();

				// Recover all your stamina
				ShowNotifyDialog(5000622, 5000014, OnLeaveCompleted2);
			}
			else if(purchaseProductMsg.m_Result == Game.PurchaseProductResult.MaxCapacity)
			{
				// You currently have the maximum amount of energy. There is no need to recover your stamina.
				ShowNotifyDialog(5000623, 5000014, OnLeaveCompleted2);
			}
			else if(purchaseProductMsg.m_Result == Game.PurchaseProductResult.NotEnoughtCoin)
			{
				// Not enough Gold Coin to recover stamina. Would you like to go to Top-Up menu?
				ShowAnsDialog(5000624, 5000613, OnCoinPurchaseConfirmed, 5000023, OnLeaveCompleted2, UIWidget.Pivot.Top);
			}
		}
		else
		{
			// Transaction Failed! Please retry later.
			ShowNotifyDialog(5000615, 5000014, OnLeaveCompleted2);
		}
	}
	
	// 购买卡包
	private void SetupMain_Box()
	{
		UIMessageBoxInfo boxInfo = new UIMessageBoxInfo();
		
		// Notice
		boxInfo.title = CommonData.Instance.TranslatedString(5000031);
		// Starter Deck: Buy more Basic / Bonus Cards in the MENU
		boxInfo.infomation = MainUIGeneral.FormatString(5000032);
		// OK
		boxInfo.okString = CommonData.Instance.TranslatedString(5000014);
		
		System.Action[] actions = { GotoMainPage };
		
		UIMessageBox.Show(boxInfo, PagePanel, actions);
	}
	
	// 购买Box
	private void OnExtendingBoxConfirmed()
	{
		Game.GameApp.Instance.MsgHandler.Listener.OnPurchaseProduct = OnExtendCardCapacity;
		Game.GameApp.Instance.MsgHandler.PurchaseProduct(Game.ProductType.ExtendCardCapacity, 0);
	}

	private void OnExtendCardCapacity(WebMsg msg)
	{
		Game.PurchaseProductMsg purchaseProductMsg = (Game.PurchaseProductMsg)msg;
		
		if(purchaseProductMsg.ErrorCode == ErrorCode.None)
		{
			if(purchaseProductMsg.m_Result == Game.PurchaseProductResult.OK)
			{
				// send response to server
				MessageHandler response = Game.GameApp.Instance.MsgHandler;
				response.sendResponse(true);
				
				Main.Instance.RefreshUserInfo();
				
				// You succeeded in increasing your card Box by 30 slots, totally 600 slots.
				string content = string.Format(MainUIGeneral.FormatString(5000633), SelfData.CardCapacity);
				
				// The capacity in the message comes from SelfData right after RefreshUserInfo, so
				// it shows whatever value that refresh has set by this point.
				ShowNotifyDialog(content, 5000014, OnLeaveCompleted2);
			}
			else if(purchaseProductMsg.m_Result == Game.PurchaseProductResult.MaxCapacity)
			{
				// You can't increasing your card Box any more.
				ShowNotifyDialog(5000631, 5000014, OnLeaveCompleted2);
			}
			else if(purchaseProductMsg.m_Result == Game.PurchaseProductResult.NotEnoughtCoin)
			{
				// Not enough Gold Coin to recover stamina. Would you like to go to Top-Up menu?
				ShowAnsDialog(5000624, 5000613, OnCoinPurchaseConfirmed, 5000023, OnLeaveCompleted2, UIWidget.Pivot.Top);
			}
		}
		else
		{
			// Transaction Failed! Please retry later.
			ShowNotifyDialog(5000615, 5000014, OnLeaveCompleted2);
		}
	}
	
	// 返回主界面
	private void GotoMainPage()
	{
		// 课程
		CourseManager.Instance.NextStepForSendMessage();
		
		manager.PopPagesTo(0); // Clear history
		manager.PushPage("MainPage");
	}
	
	// 购买朋友
	private void SetupMain_Friend()
	{
		int price = CommonData.Instance.GetExtendingFriendNumPrice();
		int extendStep = CommonData.Instance.GetFriendExtendingNum();
		// The check uses the limit after the purchase: with a current limit of 50, a step of 5 and
		// a cap of 50, the total is 55 and the purchase is refused. A total equal to the cap is
		// still allowed.
		int total = SelfData.MaxFriendNum + extendStep;

		if(total > CommonData.Instance.GetFriendNumMax())
		{
			// You have already reached the maximum number of friends available.
			ShowNotifyDialog(5000641, 5000014, OnLeaveCompleted2);
		}
		else if(SelfData.GoldCoin < price)
		{
			ShowAnsDialog(5000624 /* Not enough money, recharge ? */, 
			              5000613 /* Top-Up */, 
			              OnCoinPurchaseConfirmed, 
			              5000023 /* Cancel */, 
			              OnLeaveCompleted2, 
			              UIWidget.Pivot.Top);
		}
		else
		{
			// Extend your maximum friend number +{0}.\nCost {1} Gold Coin.\nYou currently have {2} friends.\nProceed?
			string contents = string.Format(MainUIGeneral.FormatString(5000642), extendStep, price, SelfData.MaxFriendNum);
			
			ShowAnsDialog(contents,
			              5000014 /* OK */,
			              OnConfirmToExtendFriendNum, 
			              5000023 /* Cancel */, 
			              OnLeaveCompleted2, 
			              UIWidget.Pivot.Top);
		}
	}
	
	// 确认扩展好友数量
	private void OnConfirmToExtendFriendNum()
	{
		Game.GameApp.Instance.MsgHandler.Listener.OnPurchaseProduct = OnExtendFriendNum;
		Game.GameApp.Instance.MsgHandler.PurchaseProduct(Game.ProductType.ExtendFriendNum, 0);
	}
	
	// 收到服务器响应
	private void OnExtendFriendNum(WebMsg msg)
	{
		Game.PurchaseProductMsg purchaseProductMsg = (Game.PurchaseProductMsg)msg;
		
		if(purchaseProductMsg.ErrorCode == ErrorCode.None)
		{
			if(purchaseProductMsg.m_Result == Game.PurchaseProductResult.OK)
			{
				// send response to server
				MessageHandler response = Game.GameApp.Instance.MsgHandler;
				response.sendResponse(true);

				Main.Instance.RefreshUserInfo();

				// OnFriends is optional; it runs only after the server confirms the extension and
				// before the dialog appears.
				if (OnFriends != null) 
				{
					OnFriends();
				}

				// Maximum friend number is extended +{0}.
				string msgString = string.Format(MainUIGeneral.FormatString(5000643), SelfData.MaxFriendNum);

				ShowNotifyDialog(msgString, 5000014, OnLeaveCompleted2);
			}
			else if(purchaseProductMsg.m_Result == Game.PurchaseProductResult.MaxCapacity)
			{
				// You have already reached the maximum number of friends available.
				ShowNotifyDialog(5000641, // \nYou have already reached the maximum \nnumber of friends available.\n
				                 5000014, // OK
				                 OnLeaveCompleted2);
			}
			else if(purchaseProductMsg.m_Result == Game.PurchaseProductResult.NotEnoughtCoin)
			{
				// Not enough Gold Coin to recover stamina. Would you like to go to Top-Up menu?
				ShowAnsDialog(5000624, 5000613, OnCoinPurchaseConfirmed, 5000023, OnLeaveCompleted2, UIWidget.Pivot.Top);
			}
		}
		else
		{
			// Transaction Failed! Please retry later.
			ShowNotifyDialog(5000615, // Transaction Failed! Please retry later.
			                 5000014, // OK
			                 OnLeaveCompleted2);
		}
	}
	
	/*------------------------------------------------
     * 内部方法
     -------------------------------------------------*/

	// 设置动画
	private void SetupAnimations()
	{
		if(contents.animation == null)
		{
			contents.AddComponent<Animation>();
			// Clips are bound by index, with 0 as enter and 1 as leave, so the serialized array
			// needs at least two entries.
			contents.animation.AddClip(storePageContentsAni[0], "enter");
			contents.animation.AddClip(storePageContentsAni[1], "leave");
		}
	}

	// 销毁界面
	private void FakeHiding()
	{
		// Only the contents are destroyed and the panel is kept; the page stays in the manager
		// until it is popped.
		Destroy(contents);
		CleanPart();
	}

	// 清理不必要引用
	private void CleanPart()
	{
		contents     = null;
	}
	
	// 清理不必要引用
	private void CleanUp()
	{
		// Hide destroys the panel itself, so after this both references are null and the next Show
		// builds everything again.
		CleanPart();
		panel = null;
	}
	
	private void OnDestroy()
	{
		storePageContentsAni = null;
		
		// 外部引用
		manager      = null;

		// 界面引用
		panel        = null;
		contents     = null;
	}
	
	private void OnBtnClicked(GameObject src)
	{
		// 课程
		CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
	}
	
	private void OnBackClicked(bool left)
	{
		GameAudioManager.PlaySound(MainUIGeneral.SoundCancel);

		// The title bar slides up 80 units over 0.2 s, and the page is popped after 0.25 s so the
		// slide has finished first.
		TweenPosition.Begin(topTitle.gameObject, 0.2f, 
		                    new Vector3(topTitle.gameObject.transform.localPosition.x,
		                                topTitle.gameObject.transform.localPosition.y + 80f, 
		                                topTitle.gameObject.transform.localPosition.z));

		PlayAnimation("leave", null);
		// A direct Invoke is used because PlayAnimation was given no callback here.
		Invoke("OnLeaveCompleted2", 0.25f);
	}

	// 离开完成
	private void OnLeaveCompleted()
	{
		PlayAnimation("leave", "OnLeaveCompleted2");
	}
	
	// 离开完成
	private void OnLeaveCompleted2()
	{
		manager.PopPage();
	}
}
