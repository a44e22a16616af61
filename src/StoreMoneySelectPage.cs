/*
 * Shows a paged list of currency-exchange products and runs the purchase round trip with the
 * server. Show registers _OnGetProductList as the listener and requests the list. The reply sorts
 * products by Num, builds the title, scroll panel and arrows once, and enters page 0; a null list
 * instead offers retry or abandon. A row click asks for confirmation, PurchaseMoney sends the
 * selected ID, and _HandlePurchaseResult updates the cached coin counts and reports the outcome.
 * Leaving plays the "leave" clip and after 0.25 s pops the page, for Combat after first spawning
 * the continue-game HUD.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StoreMoneySelectPage : UIPageManager.UIPage
{
	public override string Name
	{
		get { return "StoreMoneySelectPage"; }
	}
	
	/// <summary>
	/// Setting sorts the list by each product's Num, so page order follows Num; _OnGetProductList
	/// never assigns null here.
	/// </summary>
	public List<AppStore.Product> ProductList
	{
		get
        {
			return productList;
		}
		set
        {
			productList = value;
			Algorithms.SortList.Sort(productList, (x) => x.Num);
		}
	}
	
	public enum Type
	{
		Combat,
		Store
	}

	/// <summary>
	/// Store leaves straight back to the previous page; Combat spawns the continue-game HUD first
	/// and places the contents at z -200.
	/// </summary>
	[SerializeField] Type type = Type.Store;
	/// <summary>
	/// Index 0 becomes the "enter" clip and index 1 "leave"; with fewer than two clips no Animation
	/// is added.
	/// </summary>
	[SerializeField] AnimationClip[] coinSelectContentsAni;
	[SerializeField] string titlePrefab = "UILocal/Prefabs/Top_Ani";
	[SerializeField] string itemPrefab = "UILocal/Prefabs/StoreMoneySelectPageItem";
	[SerializeField] string arrowPrefab = "UILocal/Prefabs/Ani_Arrow";
	
	GameObject panel;
    GameObject contents;
    GameObject leftArrow;
    GameObject rightArrow;
    GameObject[] btnpos;
    TouchScrollPanel itemPanel;
	UIPageManager manager;
	UIGeneralTopTitle topTitle;
	/// <summary>
	/// Parent page from Show, kept until a non-null product list arrives; a failed request leaves
	/// it set so a retry can still build under it.
	/// </summary>
	UIPageManager.UIPage tmp;
    /// <summary>
    /// Row spacing and offset for LayoutItems: rows sit at y 130-80 = 50, 0-80 = -80 and -130-80 =
    /// -210, and the arrows share the -80 offset.
    /// </summary>
    Vector2 itemUnit = new Vector2(210, 130);
    float itemYShift = -80;
	int page;
    List<AppStore.Product> productList;
    AppStore.Product currentSelect;
	
	public override void Show(UIPageManager.UIPage p)
    {
		// Reused across Show calls until Hide destroys it.
		if( null == panel ) {
			panel = NGUITools.AddChild( p.PagePanel.gameObject );
			panel.name = "StoreMoneySelectPagePanel";
			panel.AddComponent<UIPanel>();
		}
		
		tmp = p;
		
		// The listener must be set before the request, since the reply arrives through it.
		Game.GameApp.Instance.MsgHandler.Listener.OnGetItemListPurchaseMoney = _OnGetProductList;
		Game.GameApp.Instance.MsgHandler.GetItemListPurchaseMoney();
	}
	
	public override void Hide()
	{
		// DestroyImmediate removes the panel in this frame, and CleanUp then clears every cached
		// reference so the next Show rebuilds from nothing.
		GameObject.DestroyImmediate( panel );
		CleanUp();
	}
	
	public override UIPanel PagePanel {
		get {
			return panel.GetComponent<UIPanel>();
		}
	}
	
	public override void Initialize( UIPageManager manager )
	{
		this.manager = manager;
	}
	
	void _OnGetProductList( WebMsg msg )
    {
		var ack = msg as Game.GetItemListPurchaseMoneyMsg;
		if( null != ack )
        {
			// A null server list becomes an empty one so paging can count it; the raw ack list is
			// still checked below to tell failure from emptiness.
			ProductList = null != ack.m_ProductList ? ack.m_ProductList : new List<AppStore.Product>();
			// tmp is cleared only on success, so after a failure the retry reaches here again;
			// SetupUIWidgets then returns early and EnterPage(0) reloads the data.
			if( null != tmp )
            {
				SetupUIWidgets( tmp.PagePanel.gameObject );
				EnterPage( 0 );
				if( null != ack.m_ProductList )
					tmp = null;
			}
			
			if( null == ack.m_ProductList )
            {
				// Retry re-registers the listener and re-requests; abandon pops this page.
				UIMessageBox.Show(PagePanel
					,CommonData.Instance.TranslatedString(5000031)//"温馨提示" 
					,CommonData.Instance.TranslatedString(5000617)//"查询金币商品列表失败"
					,CommonData.Instance.TranslatedString(5000024)//"重试"
					,delegate() {
						Game.GameApp.Instance.MsgHandler.Listener.OnGetItemListPurchaseMoney = _OnGetProductList;
						Game.GameApp.Instance.MsgHandler.GetItemListPurchaseMoney();
					}
					,CommonData.Instance.TranslatedString(5000023)//"放弃" 
					,delegate() {
						manager.PopPage();
					}
				);
			}
            else if(ProductList.Count == 0)
            {
				ShowEmptyProductListMessage();
			}
		}
	}

	void ShowEmptyProductListMessage()
	{
		UIMessageBoxInfo messageBoxInfo = new UIMessageBoxInfo();
		messageBoxInfo.title = string.Empty;
		messageBoxInfo.infomation = CommonData.Instance.TranslatedString(5000618);
		messageBoxInfo.okString = CommonData.Instance.TranslatedString(5000014);//"确认";

		NoMoneyList(5000618);

	}
	
	/// <summary>
	/// Takes string IDs directly; OK plays the agree sound and the leave clip, then after 0.25 s
	/// runs the exit handler for this page's type.
	/// </summary>
	void NoMoneyList(int infoID)
	{
		UIMessageBox.Show(PagePanel
				,5000031 //"温馨提示"
				,infoID
				,5000014 //"确定"
				,delegate() {
					GameAudioManager.PlaySound (MainUIGeneral.SoundAgree);
					PlayAnimation("leave");
					Invoke (type == Type.Store ? "OnLeaveCompleted2" : "OnCombatLeaveCompleted" , 0.25f);
				}
		);

	}
	
	//购买按钮被点击, 传递一个点击数据级物品ID
	public void OnBtnClicked(GameObject src)
    {
		// Expects src's parent to hold the StoreMoneySelectItem carrying the product.
		currentSelect = src.transform.parent.GetComponent<StoreMoneySelectItem>().ProductInfo;
		
		Debug.Log(string.Format("Select Product {0}.!!!!", this.currentSelect.ID));
		UIMessageBox.Show( PagePanel
						  , CommonData.Instance.TranslatedString(5000031) //"温馨提示" 
			, string.Format( MainUIGeneral.FormatString(5000659), currentSelect.Num, currentSelect.LocalPrice ) 
						  , CommonData.Instance.TranslatedString(5000660) //"购买" 
						  , delegate(){
								// currentSelect must stay set until the reply, since the success
								// text reads its Num.
								Game.GameApp.Instance.MsgHandler.Listener.OnPurchaseMoney = _HandlePurchaseResult;
								Game.GameApp.Instance.MsgHandler.PurchaseMoney( currentSelect.ID );
							} 
						  , CommonData.Instance.TranslatedString(5000661) //"取消" 
							  , delegate(){} );
	}
	
	void _HandlePurchaseResult( WebMsg msg )
    {
		Game.PurchaseMoneyMsg ack = msg as Game.PurchaseMoneyMsg;
		Debug.Log(string.Format("PurchaseMoney {0}, {1}", ( 0 == ack.m_Result ? "not ok" : "ok" ), ack.m_sProductID) );
		
		UIMessageBoxInfo messageBoxInfo = new UIMessageBoxInfo();		
		// Only OK changes local coins: GoldCoin drops by the charged price and SilverCoin rises by
		// the granted number, e.g. price 10 and number 5000 give gold -10 and silver +5000.
		switch (ack.m_Result) {
		case Game.PurchaseMoneyResult.OK:
			Game.GameApp.Instance.SelfData.GoldCoin -= ack.m_Price;
			Game.GameApp.Instance.SelfData.SilverCoin += (int)ack.m_Number;
			
			messageBoxInfo.infomation = string.Format( MainUIGeneral.FormatString(5000654), currentSelect.Num );
			break;
		case Game.PurchaseMoneyResult.MaxCapacity:
			messageBoxInfo.infomation = CommonData.Instance.TranslatedString(5000655);
			break;
		// Only this case sets a cancel label, which adds a second button below.
		case Game.PurchaseMoneyResult.NotEnoughtCoin:
			messageBoxInfo.infomation = CommonData.Instance.TranslatedString(5000624); //"兑换币不足。是否专程购买兑换币"; 
			messageBoxInfo.cancelBtnstring = CommonData.Instance.TranslatedString(5006007);
			break;
		case Game.PurchaseMoneyResult.Error:
			messageBoxInfo.infomation = CommonData.Instance.TranslatedString(5000655);
			break;
		}
		currentSelect = null;
		
		messageBoxInfo.title = CommonData.Instance.TranslatedString(5000031); //"温馨提示";
		messageBoxInfo.okString = CommonData.Instance.TranslatedString(5000014); //"确定";
		

		// One button runs OnConfirm; a cancel label adds LeaveToBuyGoldPage as the second action.
		int actionsCount = string.IsNullOrEmpty(messageBoxInfo.cancelBtnstring) ? 1 : 2;
		Action[] actions = new Action[actionsCount];
		actions[0] = OnConfirm;
		if (actions.Length > 1) {
			actions[1] = LeaveToBuyGoldPage;
		}
		UIMessageBox.Show(messageBoxInfo, PagePanel, actions);
		
	}
	
	/// <summary>
	/// Destroys the contents but keeps the panel and product list before popping.
	/// </summary>
	public void OnLeaveCompleted()
    {
		FakeHiding();
		manager.PopPage();
	}
	
	/// <summary>
	/// Loads the continue-game HUD from Resources, sets its quit text, then pops this page.
	/// </summary>
	public void OnCombatLeaveCompleted()
    {
		var go = GameObject.Instantiate( Resources.Load( "UILocal/HUD/HUD_ContinueGame" ) ) as GameObject;
		
		go.name = "HUD_ContinueGame";
		
		var HUDContinueGame = go.GetComponent<HUDContinueGame>();
		
		HUDContinueGame.QuitText.GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5001103);
		
        manager.PopPage();
	}
	
	public void OnLeaveCompleted2()
    {
		manager.PopPage();
	}
	
	/// <summary>
	/// Only the Store variant refreshes user info when the result box is confirmed.
	/// </summary>
	public void OnConfirm()
    {
		if( this.type == Type.Store ) {
			Main.Instance.RefreshUserInfo();
		}
	}

	void LeaveToBuyGoldPage()
    {
		PlayAnimation("leave", "EnterBuyGoldPage");
	}
	
	/// <summary>
	/// Tears down the contents, keeping the panel, and hides the bottom buttons before pushing
	/// StoreCoinSelectPage by name.
	/// </summary>
	void EnterBuyGoldPage()
    {
		FakeHiding();
		Main.Instance.HideBottomButtons(false);
		manager.PushPage("StoreCoinSelectPage");
	}
	
	/// <summary>
	/// Slides the six first-page rows off to the sides and the title up by 80 while the leave clip
	/// plays.
	/// </summary>
	public void OnBackClicked(bool left)
    {
		GameAudioManager.PlaySound (MainUIGeneral.SoundCancel);
		for(int i=0; i<6; i++)
		{
			StartCoroutine(DelayTweenPos(i));
		}
		
		TweenPosition.Begin(topTitle.gameObject, 0.2f, new Vector3(topTitle.gameObject.transform.localPosition.x, 
		                                                         topTitle.gameObject.transform.localPosition.y + 80, 
		                                                         topTitle.gameObject.transform.localPosition.z));
		
        PlayAnimation( "leave" );
		Invoke( type == Type.Store ? "OnLeaveCompleted2" : "OnCombatLeaveCompleted", 0.25f );
	}

    /// <summary>
    /// Rows 0-2 go to x -750 and rows 3-5 to x 750, keeping their y; the tween starts at once,
    /// before the wait.
    /// </summary>
    IEnumerator DelayTweenPos(int i)
    {
        if (i / 3 == 0)
        {
            TweenPosition.Begin(btnpos[i], 0.2f, new Vector3(-750, btnpos[i].transform.localPosition.y, 0));
        }
        else
        {
            TweenPosition.Begin(btnpos[i], 0.2f, new Vector3(750, btnpos[i].transform.localPosition.y, 0));
        }

        yield return new WaitForSeconds(0.1f);
    }

	/// <summary>
	/// Builds the page once: returns at once if contents exist and creates the panel if Show
	/// hasn't. It then adds title, scroll panel, arrows and clips; SetupItems must come before
	/// PlayAnimation, which reads itemPanel.
	/// </summary>
	void SetupUIWidgets( GameObject parent )
    {
		if( null != contents )
			return;
		
		if( null == panel ) {
			panel = NGUITools.AddChild( parent );
			panel.name = "StoreMoneySelectPagePanel";
			panel.AddComponent<UIPanel>();
		}
		
		contents = NGUITools.AddChild( panel );
		contents.name = "StoreMoneySelectPagePanelContents";
		
		// Comparing with 0 selects Combat, the first enum member.
		contents.transform.localPosition = type == 0 ? new Vector3( 0, 0, -200 ) : Vector3.zero;
		
		SetupAniTop();
		SetupItems();
		SetupArrow();
		SetupAnimations();
		
		PlayAnimation("enter");
	}
	
	/// <summary>
	/// Calls itemPanel.ExtractItems first; playback is skipped when contents has no Animation.
	/// </summary>
	void PlayAnimation(string clipName)
	{
		itemPanel.ExtractItems();
		if( null != contents.animation )
			contents.animation.Play( clipName );
	}
	
	/// <summary>
	/// Unlike the one-argument overload this assumes contents has an Animation; callback names a
	/// method run by Invoke after 0.25 s.
	/// </summary>
	void PlayAnimation( string clipName, string callback )
	{
		itemPanel.ExtractItems();
		contents.animation.Play( clipName );
		if( null != callback ) {
			Invoke( callback, 0.25f );
		}
	}
	
	void PlayAndLeave()
	{
		PlayAnimation("leave");
		Invoke( type == Type.Store ? "OnLeaveCompleted2" : "OnCombatLeaveCompleted", 0.25f );
	}
	
	void SetupAniTop()
	{
		topTitle = UIGeneralTopTitle.ShowCustomTopTitle(contents, titlePrefab, 
		                                          CommonData.Instance.TranslatedString(5000656),//"兑换钻石"
			null, null, 
			CommonData.Instance.TranslatedString(5000011), new UIGeneralTopTitle.BtnCallBack(OnBackClicked), "kf_title_p36", true); //"返回"
		
		topTitle.gameObject.name = "Ani_Top";
	}
	
	/// <summary>
	/// Six rows per page; item Data starts empty and EnterPage fills it.
	/// </summary>
	void SetupItems()
	{
		TouchScrollPanel.Properties properties = new TouchScrollPanel.Properties();
		properties.itemPrefab = Resources.Load( itemPrefab ) as GameObject;
		properties.pageDistance = 1024; // 510 * 2 + 4
		properties.Data = new object[]{};
		
		properties.layoutCallback = LayoutItems;
		properties.makeItemCallback = MakeItem;
		properties.itemsPerPage = 6;
		properties.btnClickedCallback = OnBtnClicked;
		properties.scrollPageChanged = OnPageChanged;
		
		itemPanel = TouchScrollPanel.CreatePanel( contents, Resources.Load("UILocal/Prefabs/SimpleScrollPanel") as GameObject, properties );
	}
	
	/// <summary>
	/// Puts the six rows off-screen in two columns (i 0-2 at x -750, 3-5 at 750). i % 3 selects the
	/// top, middle or bottom row (y 130, 0, -130) before the -80 shift. Only first-page rows get an
	/// entry tween to x ∓210, delayed 0.1 s per row, e.g. i 4 → 0.1 s.
	/// </summary>
	void LayoutItems( GameObject[] aniItems )
    {
		for( int i = 0; i < 6; i++ ) {
			Vector3 pos;
			pos = new Vector3();
			
			if( i / 3 == 0 )
            {
				pos.x = -750;
			} else {
				pos.x = 750;
			}
			
			if( i % 3 == 0 ) {
				pos.y = itemUnit.y;
			} else if( i % 3 == 2 )  {
				pos.y = -itemUnit.y;
			}
			
			pos.y += itemYShift;
			
			aniItems[i].transform.localPosition = pos;
			
			if( aniItems[i].transform.parent.name == "FirstPage" ) {
				TweenPosition moveTo = aniItems[i].AddComponent<TweenPosition>();

				if( i / 3 == 0 )
                {
					moveTo.duration = 0.2f;
					moveTo.delay = 0.1f * i;
                    moveTo.animationCurve = new AnimationCurve(
                        new Keyframe(0, 0, -1, 1),
                        new Keyframe(0.9f, 1f),
                        new Keyframe(1, 0.99f, -1, 1));
                    moveTo.from = aniItems[i].transform.localPosition;
                    moveTo.to = new Vector3(-210, aniItems[i].transform.localPosition.y, 0);
                }
                else
                {
                    moveTo.duration = 0.2f;
                    moveTo.delay = 0.1f * (i % 3);
                    moveTo.animationCurve = new AnimationCurve(
                        new Keyframe(0, 0, -1, 1),
                        new Keyframe(0.9f, 1f),
                        new Keyframe(1, 0.99f, -1, 1));
                    moveTo.from = aniItems[i].transform.localPosition;
                    moveTo.to = new Vector3(210, aniItems[i].transform.localPosition.y, 0);
                }
                // Kept for OnBackClicked's slide-out.
                btnpos = aniItems;
            }
        }
    }

    /// <summary>
    /// Binds one product to a row; the click message, sound and double-click guard are added only
    /// when the button has no UIButtonMessage yet, so reused rows aren't wired twice.
    /// </summary>
    void MakeItem(GameObject aniItem, object data, string callbackAdapter)
    {
		StoreMoneySelectItem item = aniItem.GetComponent<StoreMoneySelectItem>();
		item.ProductInfo = data as AppStore.Product;
		if( null == item.Button.GetComponent<UIButtonMessage>() ) {
			MainUIGeneral.AddUIButtonMessage( item.Button.gameObject, itemPanel.gameObject, callbackAdapter, UIButtonMessage.Trigger.OnClick );
			MainUIGeneral.AddUIButtonSoundPlayer( item.Button.gameObject, MainUIGeneral.SoundAgree );
			MainUIGeneral.AddDoubleClickPreventer( item.Button.gameObject );
		}
	}
	
	/// <summary>
	/// Arrows send EnterPreviousPage or EnterNextPage to this GameObject by name; both start
	/// hidden, and UpdateArrows shows them after a page change or arrow click.
	/// </summary>
	void SetupArrow()
    {
		GameObject go = NGUITools.AddChild (contents, Resources.Load( arrowPrefab ) as GameObject );
		go.name = "Ani_Arrow";
		
		leftArrow = go.transform.FindChild( "LButton" ).gameObject;
		if( type == Type.Store ) {
			MainUIGeneral.AddCourseButton( leftArrow, "storecoinselectpage_switch", "prev" );
		}
		MainUIGeneral.AddUIButtonMessage( leftArrow, gameObject, "EnterPreviousPage", UIButtonMessage.Trigger.OnClick );
		MainUIGeneral.AddUIButtonSoundPlayer( leftArrow, MainUIGeneral.SoundAgree );
		leftArrow.SetActive( false );
		
		rightArrow = go.transform.FindChild( "RButton" ).gameObject;
		if( type == Type.Store ) {
			MainUIGeneral.AddCourseButton( rightArrow, "storecoinselectpage_switch", "next" );
		}
		MainUIGeneral.AddUIButtonMessage( rightArrow, gameObject, "EnterNextPage", UIButtonMessage.Trigger.OnClick );
		MainUIGeneral.AddUIButtonSoundPlayer( rightArrow, MainUIGeneral.SoundAgree );
		rightArrow.SetActive( false );
		
		go.transform.localPosition = new Vector3( 0, itemYShift, -1 );
	}
	
	void SetupAnimations()
    {
		if( null == contents.animation && coinSelectContentsAni.Length > 1 ) {
			contents.AddComponent<Animation>();
			contents.animation.AddClip( coinSelectContentsAni[0], "enter" );
			contents.animation.AddClip( coinSelectContentsAni[1], "leave" );
		}
	}
	
	public void EnterPreviousPage()
    {
		itemPanel.PrevPage();
		UpdateArrows();
	}
	
	public void EnterNextPage()
    {
		itemPanel.NextPage();
		UpdateArrows();
	}
	
	void EnterPage( int to )
    {
		page = to;
		itemPanel.Data = productList.ToArray();
		itemPanel.Page = to;
	}
	
	void OnPageChanged( TouchScrollPanel src )
    {
		page = itemPanel.Page;
		UpdateArrows();
	}
	
	void UpdateArrows()
    {
        // Last zero-based page index at six per page: 7 products give 1 + 0 = 1, 12 give 2 - 1 =
        // 1, 6 give 0, and an empty list gives -1, which hides the right arrow.
        int lastPage = ProductList.Count / 6 + ( ProductList.Count % 6 == 0 ? -1 : 0 );
		if( this.page == 0 ) {
			leftArrow.SetActive( false );
		} else {
			leftArrow.SetActive( true );
		}
		if( this.page >= lastPage ) {
			rightArrow.SetActive( false );
		} else {
			rightArrow.SetActive( true );
		}
    }

	/// <summary>
	/// Destroys only the contents, deferred to frame end, and clears its references; panel, product
	/// list and page remain.
	/// </summary>
	void FakeHiding()
    {
		GameObject.Destroy( contents );
		CleanPart();
	}
	
	void CleanPart()
    {
		contents = null;
		leftArrow = null;
		rightArrow = null;
		itemPanel = null;
	}
	
	/// <summary>
	/// Full reset used by Hide, on top of CleanPart.
	/// </summary>
	void CleanUp()
    {
		CleanPart();
		productList = null;
		panel = null;
		page = 0;
		currentSelect = null;
		tmp = null;
	}

	/// <summary>
	/// Drops cached references.
	/// </summary>
	void OnDestroy()
	{
		coinSelectContentsAni = null;
		itemPrefab = null;
		arrowPrefab = null;
		panel = null;
		contents = null;
		leftArrow = null;
		rightArrow = null;
		itemPanel = null;
		manager = null;
		tmp = null;
		productList = null;
		currentSelect = null;
	}
}
