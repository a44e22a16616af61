/*
 * Shows a confirmation page for selling a list of cards. ShowSaleCardConfirm puts one button per
 * card into the grid and stores the total sale price. Start then sets the label text, wires the
 * buttons and their sounds, adds the page animations, writes the price into the info label and
 * plays the page-in. Start reads salePrice only once, so ShowSaleCardConfirm must run before Start
 * for the total to appear. Clicks only invoke the public Action callbacks, so the sale itself and
 * closing the page are left to whoever assigns them.
 */
using UnityEngine;
using Game;
using System;
using System.Collections.Generic;

public class SaleCardConfirm : UIPageControl {
	/// <summary>
	/// 商品顯示容器
	/// </summary>
	private UIGridEx _uiGridEx;
	/// <summary>
	/// 可用的道具容器，ui一起共享，避免存2個容器
	/// </summary>
	private List<Card> _cardsOnSelect;
	/// <summary>
	/// Summed and bonus-adjusted in ShowSaleCardConfirm and shown once by Start; it is not shown
	/// again if it changes later.
	/// </summary>
	private int salePrice;
	
	/// <summary>
	/// 商品按鈕
	/// </summary>
	public GameObject cardButtonPref;
	public GameObject uiGridObj;
	public GameObject titleLabel;
	public GameObject infoLabel;
	public GameObject backbtn;
	public GameObject okBtn;
	public GameObject cancelBtn;
	
	/// <summary>
	/// 閉起確認視窗
	/// </summary>
	public Action OnConfirmFunction;
	public Action OnCancelFunction;
	public Action OnBackFunction;
	
	public AnimationClip pageIn;
	public AnimationClip pageOut;
	
	/// <summary>
	/// A field initializer, so it runs when the component is constructed, which means
	/// CommonData.Instance must already be usable at that point.
	/// </summary>
	private string infoStr = CommonData.Instance.TranslatedString(5000234);
	
	private string catagory = "CardSaleConfirm";
	/// <summary>
	/// Indexes 0, 1 and 2 go to the back, confirm and cancel buttons in AddButtonMessage, so keep
	/// this order.
	/// </summary>
	private string[] names = new string[]{"Back", "Confirm", "Camcel"};
	
	/// <summary>
	/// These names are used to register the clips in AddPageAnimation and to play them in
	/// StartFunction and LeaveFunction, so they must stay in step.
	/// </summary>
	private string pageInName = "PageIn";
	private string pageOutName = "PageOut";

	
	/// <summary>
	/// Passed to the base page in StartFunction and by the one-argument LeaveFunction.
	/// </summary>
	private float animationDuration = 0.25f;
	
	/// <summary>
	/// 容器屬性 
	/// </summary>
	private UIGridEx UiGridEx{
		// Looked up lazily on first read; it stays null while uiGridObj is unset, so uiGridObj
		// must be assigned before ShowSaleCardConfirm writes repositionNow through this property.
		get{
			if(_uiGridEx == null && uiGridObj != null){
				_uiGridEx = uiGridObj.GetComponent<UIGridEx>();
			}
			return _uiGridEx;
		}
		set{
			_uiGridEx = value;
		}
	}
	
	/// <summary>
	/// 選取要賣卡片的屬性
	/// </summary>
	/// <value>
	/// The cards selected for sale.
	/// </value>
	private List<Card> CardsOnSelect{
		get{
			return _cardsOnSelect;
		}
		set{
			_cardsOnSelect = value;
		}
	}

	#region MonoBehaviour functions

	// Use this for initialization
	void Start () {
		// ShowStringContent clears the info label first, and UpdateSalePriceInfo then fills it
		// with the price. The Animation must be added before StartFunction so the page-in clip
		// exists.
		ShowStringContent();
		AddButtonMessage();
		AddButtonSoundPlayer();
		AddPageAnimation();
		UpdateSalePriceInfo(salePrice);
		StartFunction(null, animationDuration);
	}
	#endregion
	
	#region initialze funcition
	/// <summary>
	/// UI對應語系
	/// </summary>
	private void ShowStringContent(){
		// Each widget is touched only when both the object and its UILabel exist, so missing
		// widgets are skipped instead of failing.
		if(titleLabel != null && titleLabel.GetComponent<UILabel>() != null){
			titleLabel.GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5000145);
		}
		if(infoLabel != null && infoLabel.GetComponent<UILabel>() != null){
			infoLabel.GetComponent<UILabel>().text = string.Empty;
		}
		if(backbtn != null && backbtn.GetComponentInChildren<UILabel>() != null){
			backbtn.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(5000011);
		}
		if(okBtn != null && okBtn.GetComponentInChildren<UILabel>() != null){
			okBtn.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(5000014);
		}
		if(cancelBtn != null && cancelBtn.GetComponentInChildren<UILabel>() != null){
			cancelBtn.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(5000023);
		}
	}
	
	/// <summary>
	/// 註冊按鈕事件
	/// </summary>
	private void AddButtonMessage(){
		if(backbtn != null){
			// Both Back and Cancel get a KeyBindButton initialized with Escape.
			MainUIGeneral.AddUIButtonMessage(backbtn, gameObject, "OnBackClick", UIButtonMessage.Trigger.OnClick);
			MainUIGeneral.AddCourseButton(backbtn, catagory, names[0]);
			MainUIGeneral.AddDoubleClickPreventer(backbtn);
			KeyBindButton key = backbtn.AddComponent<KeyBindButton>();
			key.Initialize(gameObject, KeyCode.Escape);
		}
		if(okBtn != null){
			MainUIGeneral.AddUIButtonMessage(okBtn, gameObject, "OnConfirmClick", UIButtonMessage.Trigger.OnClick);
			MainUIGeneral.AddCourseButton(okBtn, catagory, names[1]);
			MainUIGeneral.AddDoubleClickPreventer(okBtn);
		}
		if(cancelBtn != null){
			MainUIGeneral.AddUIButtonMessage(cancelBtn, gameObject, "OnCancelClick", UIButtonMessage.Trigger.OnClick);
			MainUIGeneral.AddCourseButton(cancelBtn, catagory, names[2]);
			MainUIGeneral.AddDoubleClickPreventer(cancelBtn);
			KeyBindButton key = cancelBtn.AddComponent<KeyBindButton>();
			key.Initialize(gameObject, KeyCode.Escape);
		}
	}
	
	/// <summary>
	/// 註冊按鈕聲音
	/// </summary>
	private void AddButtonSoundPlayer(){
		if(backbtn != null){
			MainUIGeneral.AddUIButtonSoundPlayer(backbtn, MainUIGeneral.SoundCancel);
		}
		if(okBtn != null){
			MainUIGeneral.AddUIButtonSoundPlayer(okBtn, MainUIGeneral.SoundAgree);
		}
		if(cancelBtn != null){
			MainUIGeneral.AddUIButtonSoundPlayer(cancelBtn, MainUIGeneral.SoundCancel);
		}
	}
	
	/// <summary>
	/// 調整文字顏色
	/// </summary>
	private void InitializeLabelColor(){
		if(titleLabel != null && titleLabel.GetComponent<UILabel>() != null){
			titleLabel.GetComponent<UILabel>().color = MainUIGeneral.TitleColor;
		}
		if(infoLabel != null && infoLabel.GetComponent<UILabel>() != null){
			infoLabel.GetComponent<UILabel>().color = MainUIGeneral.ContentColor;
		}
		if(backbtn != null && backbtn.GetComponentInChildren<UILabel>() != null){
			backbtn.GetComponentInChildren<UILabel>().color = MainUIGeneral.ButtonColor;
		}
		if(okBtn != null && okBtn.GetComponentInChildren<UILabel>() != null){
			okBtn.GetComponentInChildren<UILabel>().color = MainUIGeneral.NormalBtnColor;
		}
		if(cancelBtn != null && cancelBtn.GetComponentInChildren<UILabel>() != null){
			cancelBtn.GetComponentInChildren<UILabel>().color = MainUIGeneral.NormalBtnColor;
		}
	}
	
	/// <summary>
	/// 加上描邊
	/// </summary>
	private void AddLabelEffect(){
		if(titleLabel != null && titleLabel.GetComponent<UILabel>() != null){
			MainUIGeneral.AddNomalContentOutline(titleLabel);
		}
		if(infoLabel != null && infoLabel.GetComponent<UILabel>() != null){
			MainUIGeneral.AddNomalContentOutline(infoLabel);
		}
		if(backbtn != null && backbtn.GetComponentInChildren<UILabel>() != null){
			MainUIGeneral.AddNomalContentOutline(backbtn.GetComponentInChildren<UILabel>().gameObject);
		}
		if(okBtn != null && okBtn.GetComponentInChildren<UILabel>() != null){
			MainUIGeneral.AddNomalContentOutline(okBtn.GetComponentInChildren<UILabel>().gameObject);
		}
		if(cancelBtn != null && cancelBtn.GetComponentInChildren<UILabel>() != null){
			MainUIGeneral.AddNomalContentOutline(cancelBtn.GetComponentInChildren<UILabel>().gameObject);
		}
	}
	
	/// <summary>
	/// 頁面動畫
	/// </summary>
	private void AddPageAnimation(){
		// A new Animation is created only when the object has none and both clips are set. A
		// pre-existing Animation must already hold clips named PageIn and PageOut.
		if(gameObject.animation == null && pageIn != null && pageOut != null){
			Animation anim = gameObject.AddComponent<Animation>();
			anim.AddClip(pageIn, pageInName);
			anim.AddClip(pageOut, pageOutName);
		}
	}
	#endregion
	
	/// <summary>
	/// 顯示要賣的卡片並計算售價
	/// </summary>
	/// <param name="cardOnSelect">
	/// 道具容器<see cref="List<Card>"/>
	/// </param>
	public void ShowSaleCardConfirm(List<Card> cardOnSelect){
		// Keeps the caller's list reference itself rather than a copy.
		CardsOnSelect = cardOnSelect;
		// Adds one child per card under uiGridObj; children already there are left in place.
		AddCardButtonIntoGrid(CardsOnSelect);
		
		UiGridEx.repositionNow = true;
		
		int tmpSalePrice = 0;
		foreach(var card in CardsOnSelect){
			tmpSalePrice += card.SalePrice;
		}
		
		// The card prices are summed, then the total is multiplied by the activity bonus and
		// truncated. For example, cards of 100 and 250 with a bonus of 1.25 give 350 × 1.25 =
		// 437.5, stored as 437. An empty list gives 0.
		salePrice = (int)(tmpSalePrice * GameApp.Instance.ActivityData.CardPriceBonus);
	}
	
	/// <summary>
	/// 將道具按鈕加入UIScrollGrid
	/// </summary>
	/// <param name="cards">
	/// 道具容器<see cref="List<Card>"/>
	/// </param>
	private void AddCardButtonIntoGrid(List<Card> cards){
		foreach(var card in cards){
			// Each button is a child of uiGridObj, so the grid repositioning above lays them out.
			GameObject tmp = NGUITools.AddChild(uiGridObj, cardButtonPref);
			tmp.transform.localPosition = new Vector3(0f,0f, -0.01f);
			tmp.GetComponent<CardButton>().ShowNonLabelButton(card, string.Empty, false, 0);
		}
	}
	
	/// <summary>
	/// 需要依情況開關button
	/// </summary>
	public void EnableAllBtnState(bool enable){
		// Only buttons that carry a UIImageButton are toggled.
		if(backbtn != null && backbtn.GetComponent<UIImageButton>() != null){
			backbtn.GetComponent<UIImageButton>().isEnabled = enable;
		}
		if(okBtn != null && okBtn.GetComponent<UIImageButton>() != null){
			okBtn.GetComponent<UIImageButton>().isEnabled = enable;
		}
		if(cancelBtn != null && cancelBtn.GetComponent<UIImageButton>() != null){
			cancelBtn.GetComponent<UIImageButton>().isEnabled = enable;
		}
	}
	
	/// <summary>
	/// 顯示售價
	/// </summary>
	/// <param name="price">
	/// 售價<see cref="System.Int32"/>
	/// </param>
	private void UpdateSalePriceInfo(int price){
		
		// The translated template has "<br>" turned into a newline and "<$t>" into the price. For
		// example, "Total <$t>" with 437 becomes "Total 437".
		string showValueStr = infoStr;
		showValueStr = showValueStr.Replace("<br>", "\n");
		showValueStr = showValueStr.Replace("<$t>", price.ToString());
		
		if(infoLabel != null && infoLabel.GetComponent<UILabel>() != null){
			infoLabel.GetComponent<UILabel>().text = showValueStr;
		}
	}
	
	#region override page
		
		public override void StartFunction(UIPageEventHandler fn, float durationTime)
		{
			// Plays the page-in clip, when an Animation exists, before handing the callback and
			// duration to the base page.
			if(gameObject.animation != null){
				gameObject.animation.Play(pageInName);	
			}
			base.StartFunction(fn, durationTime);
		}
		
		public override void LeaveFunction(UIPageEventHandler fn, float durationTime)
		{
			if(gameObject.animation != null){
				gameObject.animation.Play(pageOutName);
			}
			base.LeaveFunction(fn, durationTime);
		}
		
		/// <summary>
		/// Lets callers that omit a duration still use animationDuration, so the page-out clip has
		/// time to play.
		/// </summary>
		public override void LeaveFunction(UIPageEventHandler fn)
		{
			LeaveFunction(fn, animationDuration);
		}
	#endregion
	
	/// <summary>
	/// 確認按鈕
	/// </summary>
	void OnConfirmClick (){
		// A click does nothing unless a callback has been assigned.
		if(OnConfirmFunction!=null){
			OnConfirmFunction();
		}
	}

	/// <summary>
	/// 取消按鈕
	/// </summary>
	void OnCancelClick (){
		if(OnCancelFunction!=null){
			OnCancelFunction();
		}
	}
	
	/// <summary>
	/// 離開
	/// </summary>
	void OnBackClick (){
		if(OnBackFunction!=null){
			OnBackFunction();
		}
	}

	void OnDestroy(){
		MRelease.ClearAllObjectPoint(this);
	}
}
