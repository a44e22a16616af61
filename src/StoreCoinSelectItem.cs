/*
 * Shows one store product as a list item. Setting ProductInfo drives everything: null hides the
 * item, and any other value first picks one of five title modes (payable, payable with a reward
 * card, fund, gift bag or plain coins) along with its info-button handler, price label and icon.
 * It then sets the sale banner from any matching store event and lets the payable, fund and
 * gift-bag flags override that banner. Finally it chooses between the purchase button and a
 * remaining-days counter. The info handlers open message boxes that rebuild their text from the
 * same product fields. SetUnityAdsBtn blanks the labels for an ad item.
 */
using UnityEngine;
using System;
using Game; 
//商店购买物品
public class StoreCoinSelectItem : MonoBehaviour
{
	//基本情报
	[SerializeField]
	UILabel noGoldlabelTitle;
	[SerializeField]
	UILabel labelBottomLeft;
	[SerializeField]
	UILabel GoldlabelTitle;
	[SerializeField]
	UISprite priceGoldSprite;
	
	[SerializeField]
	UIButton infoButton;	
	[SerializeField]
	UIButton purchaseButton;//数据显示失败，点击购买
	[SerializeField]
	UILabel activityInfo;//活动情报
	[SerializeField]
	GameObject activityLogo;// sale
	[SerializeField]
	UISprite activityFrame;
	[SerializeField]
	UISprite topBar_left;
	[SerializeField]
	UISprite topBar_right;

	[SerializeField]
	UITexture icon;
	
	[SerializeField]
	UIPanel parentPanel;
	[SerializeField]
	GameObject monthCD;
	[SerializeField]
	GameObject purchasedMask;
	[SerializeField]
	UILabel monthCDdays;
	[SerializeField]
	UILabel SpecialBonusLabel;

	/// <summary>
	/// This backing field is what the info-button handlers read when they are clicked.
	/// </summary>
	private AppStore.Product productInfo ;
	public AppStore.Product  ProductInfo 
	{
		get
		{	return productInfo;}
		set
		{
			productInfo = value;
			if (productInfo == null) {
				gameObject.SetActive(false);
				return;
			}
			gameObject.SetActive(true);
			// IsPayable is checked before IsFund and IsGiftBag, so a payable product always takes
			// one of the first two branches.
			if (productInfo.IsPayable && !productInfo.IsReward) {//可召唤
				noGoldlabelTitle.gameObject.SetActive (true);
				GoldlabelTitle.gameObject.SetActive (false);
				SpecialBonusLabel.gameObject.SetActive(false);
				priceGoldSprite.gameObject.SetActive (false);
				noGoldlabelTitle.text = string.Format(MainUIGeneral.FormatString(8110000), productInfo.Num);
				EventDelegate.Add (infoButton.onClick, itemInfo);
			} else if (productInfo.IsPayable && productInfo.IsReward) { //可召唤title 物品
				noGoldlabelTitle.gameObject.SetActive (true);
				GoldlabelTitle.gameObject.SetActive (false);
				SpecialBonusLabel.gameObject.SetActive(false);
				priceGoldSprite.gameObject.SetActive (false);
				object obj = null;
				productInfo.Reward.TryGetValue("id", out obj);
				// The Reward dictionary must hold an "id" whose text parses as an int; if the key
				// is missing, obj stays null and ToString throws.
				Game.Card card = MainUIGeneral.GenerateDefaultCard(int.Parse(obj.ToString()), false);
				noGoldlabelTitle.text = string.Format(MainUIGeneral.FormatString(5010021), card.Info.Name);
				EventDelegate.Add (infoButton.onClick, rewardItemInfo);
			} else if (productInfo.IsFund) {
				noGoldlabelTitle.gameObject.SetActive (true);
				GoldlabelTitle.gameObject.SetActive (false);
				SpecialBonusLabel.gameObject.SetActive(false);
				priceGoldSprite.gameObject.SetActive (false);
				noGoldlabelTitle.text = string.Format(MainUIGeneral.FormatString(5012020));
				EventDelegate.Add (infoButton.onClick, fundItemInfo);
			} else if (productInfo.IsGiftBag) {
				noGoldlabelTitle.gameObject.SetActive (true);
				GoldlabelTitle.gameObject.SetActive (false);
				SpecialBonusLabel.gameObject.SetActive(false);
				priceGoldSprite.gameObject.SetActive (false);
				noGoldlabelTitle.text = string.Format(MainUIGeneral.FormatString(5012041));
				EventDelegate.Add (infoButton.onClick, giftBagItemInfo);
			} else {//金币
				// Only plain coin products hide the info button and show the coin sprite, the coin
				// title and the bonus label.
				noGoldlabelTitle.gameObject.SetActive (false);
				GoldlabelTitle.gameObject.SetActive (true);
				priceGoldSprite.gameObject.SetActive (true);
				SpecialBonusLabel.gameObject.SetActive(true);
				// With a bonus, the sprite moves to x -60 and the title formats both the coin
				// count and the bonus; without one, it sits at x -35 and shows only the count.
				if (ProductInfo.BonusPayoff > 0) {
					priceGoldSprite.gameObject.transform.localPosition = new Vector3(-60.0f,-63.0f,0.0f);
					GoldlabelTitle.text = string.Format(MainUIGeneral.FormatString(5010014), productInfo.Num, ProductInfo.BonusPayoff);
				} else {
					priceGoldSprite.gameObject.transform.localPosition = new Vector3(-35.0f,-63.0f,0.0f);
					GoldlabelTitle.text = productInfo.Num.ToString();
				}			
				infoButton.gameObject.SetActive (false);
			}
			// When PriceString is empty, the label shows a translated prefix followed by
			// LocalPrice.
			if (string.IsNullOrEmpty(productInfo.PriceString)) {
				labelBottomLeft.text = CommonData.Instance.TranslatedString(5000612) + productInfo.LocalPrice.ToString();
			} else {
				labelBottomLeft.text = productInfo.PriceString;
			}
			// An empty Icon falls back to the "gold" texture under Resources/UILocal/Texture.
			string iconName = string.IsNullOrEmpty(productInfo.Icon)?"gold":productInfo.Icon;
			icon.mainTexture = Resources.Load("UILocal/Texture/" + iconName) as Texture;

			StoreEvent se2 = Game.GameApp.Instance.ActivityData.GetAvailableStoreEvent_singleProduct(productInfo.ID);
			// With no event, or a product that is not marked IsEvent, the banner appears only when
			// BonusPayoff is positive and shows it as a percent of Num. For example, Num 300 with
			// BonusPayoff 25 gives 8.33, which Convert.ToInt32 rounds to 8.
			if(se2 == null || !ProductInfo.IsEvent)
			{
				activityInfo.enabled = false;
				activityLogo.SetActive(false);   
				activityFrame.enabled = false;    
				SpecialBonusLabel.gameObject.SetActive(false);
				if (ProductInfo.BonusPayoff > 0) {
					activityInfo.enabled = true;
					activityLogo.SetActive(true);
					activityFrame.enabled = true;
					int activityValue = System.Convert.ToInt32(ProductInfo.BonusPayoff / (float) ProductInfo.Num * 100);
					activityInfo.text = string.Format(MainUIGeneral.FormatString(5010015), activityValue);
				}
			}
			else 
			{
				// This kind of event is spent per product: the banner hides once the player has a
				// record for this event and this product ID.
				if (se2.kind == StoreEvent.Kind.OnceGoldCoinBonusPerProduct) {//单个独立活动
					bool isBuy = Game.PlayerData.Instance.HasStoreEventRecord (se2.id, productInfo.ID);
					if (isBuy) {
						activityInfo.enabled = false;
						activityLogo.SetActive (false);
						activityFrame.enabled = false;
						SpecialBonusLabel.gameObject.SetActive (false);
					} else {
						activityInfo.enabled = true;
						activityLogo.SetActive (true);
						activityFrame.enabled = true;
						// The bonus is Num times ratio, truncated and then raised to at least 1.
						// So 100 × 0.2 gives 20, and 50 × 0.01 gives 0, which becomes 1.
						int bonusAmount = (int)(ProductInfo.Num * se2.ratio);
						bonusAmount=bonusAmount <=0?1:bonusAmount; 
						int[] activityName = { 5010003, 5010009, 5010011 };
						// The name table has three entries, so the event kind's numeric value must
						// be 0, 1 or 2, or the index throws.
						activityInfo.text = CommonData.Instance.TranslatedString(activityName[(int)se2.kind]);
						priceGoldSprite.gameObject.transform.localPosition = new Vector3(-60.0f,-63.0f,0.0f);
						GoldlabelTitle.text =string.Format( MainUIGeneral.FormatString (5010014), productInfo.Num ,bonusAmount );
						SpecialBonusLabel.text = string.Format (MainUIGeneral.FormatString (5010016), bonusAmount);
						// Payable products replace the event name with one fixed banner text.
						if (ProductInfo.IsPayable) {
							activityInfo.text = CommonData.Instance.TranslatedString(5010012);
						}
					}				
				} else if (se2.kind == StoreEvent.Kind.OnceGoldCoinBonus) {//单个周边活动
					
					// Unlike the per-product kind, this record is checked by event id alone, so
					// buying any product spends the bonus.
					bool isBuy = Game.PlayerData.Instance.HasStoreEventRecord (se2.id);
					if (isBuy) {
						activityInfo.enabled = false;
						activityLogo.SetActive (false);
						activityFrame.enabled = false;
						SpecialBonusLabel.gameObject.SetActive (false);
					} else {
						activityInfo.enabled = true;
						activityLogo.SetActive (true);
						activityFrame.enabled = true;
						int bonusAmount = (int)(ProductInfo.Num * se2.ratio);
						bonusAmount=bonusAmount <=0?1:bonusAmount; 
						int[] activityName = { 5010003, 5010009, 5010011 };
						activityInfo.text = CommonData.Instance.TranslatedString(activityName[(int)se2.kind]);
						priceGoldSprite.gameObject.transform.localPosition = new Vector3(-60.0f,-63.0f,0.0f);
						GoldlabelTitle.text =string.Format( MainUIGeneral.FormatString (5010014), productInfo.Num ,bonusAmount );
						SpecialBonusLabel.text = string.Format (MainUIGeneral.FormatString (5010016), bonusAmount);
						if (ProductInfo.IsPayable) {
							activityInfo.text = CommonData.Instance.TranslatedString(5010012);
						}
					}				
				}else {//普通活动
					// Every other event kind always shows its bonus, with no purchase record
					// check.
					activityInfo.enabled = true;
					activityLogo.SetActive (true);
					activityFrame.enabled = true;
					int bonusAmount = (int)(ProductInfo.Num * se2.ratio);
					bonusAmount=bonusAmount <=0?1:bonusAmount; 
					int[] activityName = { 5010003, 5010009, 5010011 };
					activityInfo.text = CommonData.Instance.TranslatedString(activityName[(int)se2.kind]);
					priceGoldSprite.gameObject.transform.localPosition = new Vector3(-60.0f,-63.0f,0.0f);
					GoldlabelTitle.text = string.Format (MainUIGeneral.FormatString (5010014), productInfo.Num, bonusAmount);
					SpecialBonusLabel.text = string.Format (MainUIGeneral.FormatString (5010016), bonusAmount);
					if (ProductInfo.IsPayable) {
						activityInfo.text = CommonData.Instance.TranslatedString(5010012);
					}
				}				
			}
			// These checks run after the event block, so payable, fund and gift-bag banners
			// replace any event text set above.
			if( productInfo.IsPayable && !productInfo.IsReward)
			{
				activityInfo.enabled = true;
				activityLogo.SetActive(true);
				activityFrame.enabled = true;
				activityInfo.text = CommonData.Instance.TranslatedString(5010012);
			}
			else if(productInfo.IsPayable && productInfo.IsReward)
			{
				activityInfo.enabled = true;
				activityLogo.SetActive(true);
				activityFrame.enabled = true;
				object xc;
				productInfo.Reward.TryGetValue("id",out xc);
				int xcid = int.Parse(xc.ToString());
				productInfo.Reward.TryGetValue("num",out xc);
				int xcnum = int.Parse(xc.ToString());	
				Game.Card card = MainUIGeneral.GenerateDefaultCard(xcid,false);
				// The total is the daily payout times the payable days plus the reward count; 10
				// per day for 30 days plus 50 gives 350.
				int daypay=productInfo.DailyPayoff*productInfo.PayableDays+xcnum;
				activityInfo.text = string.Format( MainUIGeneral.FormatString(5010022) ,daypay , card.Info.Name);
			}
			if (productInfo.IsFund)
			{
				activityInfo.enabled = true;
				activityLogo.SetActive(true);
				activityFrame.enabled = true;
				activityInfo.text = CommonData.Instance.TranslatedString(5012030);
			}
			if (productInfo.IsGiftBag)
			{
				activityInfo.enabled = true;
				activityLogo.SetActive(true);
				activityFrame.enabled = true;
				// Only this branch writes the top bar sprites and the label gradient, and no other
				// branch sets them back.
				topBar_left.spriteName = "kf_n1_p043_5";
				topBar_right.spriteName = "kf_n1_p043_5";
				activityInfo.applyGradient = false;
				activityInfo.text = CommonData.Instance.TranslatedString(5012044);
			}
			// A nonzero LeftDays(1) for plain payable, or LeftDays(3) for reward payable, shows
			// the countdown and hides the purchase button. An active fund hides the button without
			// a counter, and every other case shows a clickable button.
			if(productInfo.IsPayable && !productInfo.IsReward && Game.PlayerData.Instance.payable.LeftDays(1) != 0)
			{
				monthCD.SetActive(true);
				purchasedMask.SetActive(false);
				purchaseButton.gameObject.SetActive(false);
				monthCDdays.text = string.Format( MainUIGeneral.FormatString (5000609), Game.PlayerData.Instance.payable.LeftDays(1));
				purchaseButton.collider.enabled = false;
			}
			else if (productInfo.IsPayable && productInfo.IsReward && Game.PlayerData.Instance.payable.LeftDays(3) != 0)
			{
				monthCD.SetActive(true);
				purchasedMask.SetActive(false);
				purchaseButton.gameObject.SetActive(false);
				monthCDdays.text = string.Format( MainUIGeneral.FormatString (5000609), Game.PlayerData.Instance.payable.LeftDays(3));
				purchaseButton.collider.enabled = false;
			}
			else if (productInfo.IsFund && Game.PlayerData.Instance.payable.IsFund() != 0)
			{
				monthCD.SetActive(false);
				purchaseButton.gameObject.SetActive(false);
				monthCDdays.text = string.Empty;
				purchaseButton.collider.enabled = false;
			}
			else
			{
				monthCD.SetActive(false);
				purchasedMask.SetActive(false);
				purchaseButton.gameObject.SetActive(true);
				purchaseButton.collider.enabled = true;
			}
		}
	}
	/// <summary>
	/// A replaced button does not get the onClick handler that the ProductInfo setter already added
	/// to the old one.
	/// </summary>
	public UIButton   InfoButton
	{ 
		get
		{ return infoButton;}
		set
		{
			infoButton=value;
		}
	}
	public UIButton   PurchaseButton
	{
		get
		{	return purchaseButton;}
	}
	/// <summary>
	/// The info handlers use this panel as the parent of their message boxes.
	/// </summary>
	public UIPanel ParentPanel
	{
		get
		{
			return parentPanel;	
		}
		set
		{
			parentPanel = value;
		}
	}

	void MakeItem()
	{
		purchaseButton.gameObject.SetActive(false);
	}
	void itemInfo()
	{
		// The body shows the product's DailyPayoff, and the single button closes the box with an
		// empty callback.
		UIMessageBox.Show(ParentPanel,CommonData.Instance.TranslatedString(5000031) 
		                  ,string.Format(MainUIGeneral.FormatString(5000626), ProductInfo.DailyPayoff) ,
		                  CommonData.Instance.TranslatedString(5000014),
		                  ()=>{
		});
	}

	/// <summary>
	/// This must be called after ProductInfo is set, because a later assignment rewrites these
	/// labels.
	/// </summary>
	public void SetUnityAdsBtn()//reward_watch_free_coin
	{
		activityLogo.SetActive(false);
		priceGoldSprite.enabled = false;
		noGoldlabelTitle.text = string.Empty;
		GoldlabelTitle.text = string.Empty;
		labelBottomLeft.text = CommonData.Instance.TranslatedString(5131102);
		SpecialBonusLabel.text = string.Empty;
	}

	void rewardItemInfo()
	{
		// It repeats the setter's parsing of "id" and "num", and throws the same way if either key
		// is missing or not an int.
		object xc;
		ProductInfo.Reward.TryGetValue("id",out xc);
		int xcid = int.Parse(xc.ToString());
		ProductInfo.Reward.TryGetValue("num",out xc);
		int xcnum = int.Parse(xc.ToString());	
		Game.Card card = MainUIGeneral.GenerateDefaultCard(xcid,false);
		int daypay=productInfo.DailyPayoff*productInfo.PayableDays+xcnum;
		UIMessageBox.Show(ParentPanel,CommonData.Instance.TranslatedString(5000031) ,
		                  string.Format(MainUIGeneral.FormatString(5010023), xcnum, card.Info.Name, productInfo.DailyPayoff, daypay, card.Info.Name) ,
		                  CommonData.Instance.TranslatedString(5000014),
		                  ()=>{
		});
	}

	void fundItemInfo()
	{
		// The fund message shows the product's Num.
		UIMessageBox.Show(ParentPanel,CommonData.Instance.TranslatedString(5000031) ,
		          string.Format(MainUIGeneral.FormatString(5012031), ProductInfo.Num) ,
		          CommonData.Instance.TranslatedString(5000014),
		          ()=>{
			});
	}

	void giftBagItemInfo()
	{
		// The gift-bag message is filled from three GameSettings values and does not use the
		// product itself.
		UIMessageBox.Show(ParentPanel,CommonData.Instance.TranslatedString(5000031) ,
		                  string.Format(MainUIGeneral.FormatString(5012043), CommonData.Instance.GameSettings.OneYuan1, CommonData.Instance.GameSettings.OneYuan2, CommonData.Instance.GameSettings.OneYuan3) ,
		                  CommonData.Instance.TranslatedString(5000014),
		                  ()=>{
		});
	}

	// Use this for initialization
	void Start () {
	
	}

	void OnDestroy()
	{		
		// Clears references to the serialized widgets when the item is destroyed.
		noGoldlabelTitle = null;
		labelBottomLeft = null;	
		infoButton = null;	
		purchaseButton = null;
		activityInfo = null;
		activityLogo = null;
		activityFrame = null;
		icon = null;
	}
}
