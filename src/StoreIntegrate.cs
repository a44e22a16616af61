/*
 * Binds store entries to NGUI row widgets. StoreIntegrateItem_Time fills its title, price tint,
 * coin icon and a card button from a time-shop entry. If the player's record for that slot or the
 * shop's open flag blocks buying, it greys out the row and removes its click handlers. Its other
 * setters fill the same labels from an app-store product or an expand-item record.
 * StoreMoneySelectItem does the same product-to-label fill for a simpler row. Assigning null
 * through TimeShop or either ProductInfo hides the row's GameObject instead of clearing its
 * labels.
 */
using System.Collections.Generic;
using UnityEngine;

public class StoreIntegrateItem_Time : MonoBehaviour
{
	/// <summary>
	/// Optional prefab, instantiated once as a child to show the item's card; CardBtn remembers
	/// that instance.
	/// </summary>
	public GameObject CardButtonPref = null;
	
	public UILabel titleLabel;
	public UILabel price;
	public UILabel amount;
	public UILabel activityLabel;
	public UISprite activityBG;
	public UISprite activityMask;
	public GameObject showPrice;
	public GameObject overTime;
	public GameObject cardButtonPos;
	public UIButton button;
	public UISprite coinSprite;
	/// <summary>
	/// Price tints: silverPriceColor when the entry's Money is 2, goldPriceColor otherwise.
	/// </summary>
	public Color rankPriceColor;
	public Color goldPriceColor;
	public Color silverPriceColor;
	
	AppStore.Product productInfo = null;
	VIPMoneyBuy.ExpandItemData expandItemData = null;
	Game.TimeShop timeShop = null;
	GameObject CardBtn = null;
	public CardButton cardbuttonobj;
	
	public UIButton Button {
		get {
			return button;
		}
		set {
			button = value;
		}
	}
	
	public Game.TimeShop TimeShop
    {
		get {
			return timeShop;
		}
		set {
			timeShop = value;
			
			if(timeShop == null)
			{
				gameObject.SetActive(false);
			}
			else
			{
				gameObject.SetActive(true);
				
				titleLabel.text = CommonData.Instance.TranslatedString(timeShop.ItemID);
				
				// Money 2 picks the alternate coin icon and silver tint; every other value,
				// including 0, takes the gold branch.
				if(timeShop.Money == 2)
				{
					if(coinSprite != null)
					{
						coinSprite.spriteName = "kf_n1_p005";
						coinSprite.width = 47;
						coinSprite.height = 49;
					}
					
					price.text = timeShop.Price.ToString();
					price.color = silverPriceColor;
				}
				else
				{
					if(coinSprite != null)
					{
						coinSprite.spriteName = "kf_n1_p006";
						coinSprite.width = 48;
						coinSprite.height = 36;
					}
					
					price.text = timeShop.Price.ToString();
					price.color = goldPriceColor;
				}
				
				amount.text = "x" + timeShop.Amount.ToString();
				
				// Built only on the first assignment, since CardBtn stays set afterwards, so
				// reassigning TimeShop keeps the first entry's card and only refreshes labels and
				// state.
				if(CardButtonPref != null && CardBtn == null)
				{
					GameObject item = NGUITools.AddChild(gameObject, CardButtonPref);
					CardBtn = item;
					
					CardButton cb = item.GetComponent<CardButton>();
					cardbuttonobj = cb;
					// The card's collider is turned off so the card itself takes no touches.
					cardbuttonobj.GetComponent<BoxCollider>().enabled = false;
					
					if(cb != null)
					{
						// ItemID 0 has no card to generate, so the card button is hidden instead.
						if(timeShop.ItemID != 0)
						{
							CardButton.Property props = new CardButton.Property();
							props.card = MainUIGeneral.GenerateDefaultCard(timeShop.ItemID, false);
							props.enableState = CardEnable.Normal;
							props.isUsing = false;
							props.sortType = SortType.Rank;
							props.isLockShow = false;
							
							cb.ShowCardButton(props, false);
							cb.starIcon.SetActive(false);
						}
						else 
						{
							cb.gameObject.SetActive(false);
							cb.EnableSurpassPoint(false);
						}
						
					}
					
					item.transform.localPosition = cardButtonPos.transform.localPosition;
					item.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
				}
				
				// Resets the overlay first so a reused row doesn't keep a previous entry's state;
				// the checks below turn it back on.
				DisplayStoreActivity(false);
				// The last decimal digit of the player's record for this slot's Index decides the
				// limit, e.g. 13 % 10 = 3 > 0 shows the limit label, disables the card and clears
				// the button's handlers.
				if(Game.PlayerData.Instance.timeShop[timeShop.Index] % 10 > 0)
				{
					DisplayStoreActivity(true);
					activityLabel.text = CommonData.Instance.TranslatedString(8000010); //"购买限制";
					button.disabledSprite = "kf_n1_p035";
					cardbuttonobj.ShowEnableCardState(CardEnable.Disable);
					
					// Nothing in this setter adds the handlers back, so a row locked here stays
					// without click handlers after a later reassignment.
					button.onClick.Clear();
					cardbuttonobj.GetComponent<BoxCollider>().enabled = false;
				}
				
				// A closed shop swaps the price block for the over-time label and forces the mask
				// on, overriding the reset above.
				if(!Game.PlayerData.Instance.timeShop.isOpen)
				{
					showPrice.SetActive(false);
					overTime.SetActive(true);
					overTime.GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5002532);
					activityMask.enabled = true;
					cardbuttonobj.ShowEnableCardState(CardEnable.Disable);
					button.onClick.Clear();
					cardbuttonobj.GetComponent<BoxCollider>().enabled = false;
				}
				else
				{
					showPrice.SetActive(true);
					overTime.SetActive(false);
				}
				
			}
			
		}
	}
	
	public AppStore.Product ProductInfo
    {
		get {
			return productInfo;
		}
		set {
			productInfo = value;
			
			if(productInfo == null) {
				gameObject.SetActive(false);
			} else {
				gameObject.SetActive(true);
				
				titleLabel.text = string.Format( MainUIGeneral.FormatString(5000651), productInfo.Num );
				
				// Without a store-formatted price string, LocalPrice plus a translated suffix is
				// shown.
				if(string.IsNullOrEmpty(productInfo.PriceString))
				{
					price.text = productInfo.LocalPrice.ToString() + CommonData.Instance.TranslatedString(5000652);
				}
				else
				{
					price.text = productInfo.PriceString;
				}
				
				amount.text = CommonData.Instance.TranslatedString(5000212) + productInfo.LocalPrice.ToString();
				DisplayStoreActivity(false);
			}
		}
	}
	
	public VIPMoneyBuy.ExpandItemData Data1
    {
		get {
            return expandItemData;
		}
		set {
			expandItemData = value;
			
			titleLabel.text = CommonData.Instance.TranslatedString(expandItemData.labelID);
			
			// Only a Dictionary userData can carry "eventData"; any other type, including null,
			// hides the overlay, while a dictionary without the key leaves the overlay as it was.
			if(!(expandItemData.userData is Dictionary<string, object>))
			{
				DisplayStoreActivity(false);
			}
			else
			{
				var ud = expandItemData.userData as Dictionary<string, object>;
				object eventData;
				if(ud.TryGetValue("eventData", out eventData))
				{
					if(eventData != null)
					{
						DisplayStoreActivity(true);
					}
					else
					{
						DisplayStoreActivity(false);
					}
				}
			}
				
		}
	}
	
	void Start () {
	
	}
	
	void Update () {
	
	}
	
	public VIPMoneyBuy.ExpandItemData Sprite1
    {
		get {
			return expandItemData;
		}
		set {
			expandItemData = value;
		}
	}
	
	//NGUI默认的GameObject.SetActive函数行为太狠了，
	//直接会把列表上下的东西都一块直接DESTROY，节点变动剧烈。
	//这个地方看起来就没法用GameObject的SetActive函数了。
	public void DisplayStoreActivity(bool show)
	{
		activityLabel.enabled = show;
		activityBG.enabled = show;
		activityMask.enabled = show;
	}

	/// <summary>
	/// Drops the widget references; activityMask, coinSprite and the card references are left set.
	/// </summary>
	void OnDestroy()
	{
		titleLabel = null;
		price = null;
		button = null;
		amount = null;
		activityLabel = null;
		activityBG = null;
	}
}

/// <summary>
/// Row prefab component used by StoreMoneySelectPage's scroll panel; the page wires its Button to
/// send clicks back through the panel.
/// </summary>
public class StoreMoneySelectItem : MonoBehaviour
{
	[SerializeField] UILabel labelTitle;
	[SerializeField] UILabel labelBottomLeft;
	[SerializeField] UIImageButton button;
	public UIImageButton purchaseButton;
	[SerializeField] UILabel lablePurchaseText;
	
	AppStore.Product productInfo;
	
	public AppStore.Product ProductInfo
    {
		get {
			return productInfo;
		}
		set {
			productInfo = value;
			if(productInfo == null) {
				gameObject.SetActive(false);
			} else {
				gameObject.SetActive(true);
				
				labelTitle.text = string.Format( MainUIGeneral.FormatString(5000651), productInfo.Num );
				
				if(string.IsNullOrEmpty(productInfo.PriceString))
				{
					labelBottomLeft.text = productInfo.LocalPrice.ToString() + CommonData.Instance.TranslatedString(5000652);
				}
				else
				{
					labelBottomLeft.text = productInfo.PriceString;
				}
			}
		}
	}
	
	public UIImageButton Button
    {
		get {
			return button;
		}
		set {
			button = value;
		}
	}
	
	void MakeItem()
	{
		purchaseButton.gameObject.SetActive(false);
	}
	
	void Start()
	{
		// The purchase text label is optional in the prefab.
		if(null != lablePurchaseText)
		{
			lablePurchaseText.text = CommonData.Instance.TranslatedString(5000613);
		}
		
	}

	void OnDestroy()
	{
		labelTitle = null;
		labelBottomLeft = null;
		button = null;
		purchaseButton = null;
		lablePurchaseText = null;
	}
}
