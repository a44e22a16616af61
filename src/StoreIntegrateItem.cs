/*
 * Fills one store list row from whichever shop record is assigned through its properties: rank
 * battle, expedition, normal, free, app store product, or expand item data. Every shop setter
 * except Data1 hides the row when given null. Otherwise the setters show the row and write the
 * title, price and amount, and most of them choose a coin sprite and price color and set the
 * activity banner. The rank, expedition and free setters put a card button made from
 * CardButtonPref in place of backSprite. When player data shows the slot already bought, they
 * disable the button and replace its label. The row has only one card button, cardbuttonobj, and
 * only one banner, so each setter overwrites what the previous one showed.
 */
using UnityEngine;
using System.Collections.Generic;
using static Pvp;

public class StoreIntegrateItem : MonoBehaviour {

	/// <summary>
	/// When unset, no card button is made, and backSprite stays visible for the shop types that use
	/// cards.
	/// </summary>
	public GameObject	CardButtonPref;
    public UILabel      titleLabel;
    public UILabel      price;
    public UILabel      amount;
	
	public UILabel		activityLabel;
	public UISprite		activityBG;
	
    public UITexture	backSprite;
    public UIImageButton Button
    {
        get { return button; }
        set { button = value; }
    }

    public UIImageButton button;

    public UISprite expedition_Coin;
	public UISprite rank_Coin;
	
	public UISprite gold_Coin;
    public UISprite silver_Coin;

	
	/// <summary>
	/// rankPriceColor is used for both rank battle and expedition prices.
	/// </summary>
	public Color		rankPriceColor;
    public Color        goldPriceColor;
    public Color        silverPriceColor;
	

    /// <summary>
    /// Each setter stores only its own record; the others keep their previous values.
    /// </summary>
    AppStore.Product productInfo;    
	VIPMoneyBuy.ExpandItemData expandItemData;
    Game.NormalShop     normalShop;
    Game.FreeShop       freeShop;
    Game.RankBattleShop rankBattleShop;
    Game.RankBattleShop expeditionPVPShop;

	
	/// <summary>
	/// The instantiated card button; the setters check it so that a row holds at most one.
	/// </summary>
	GameObject CardBtn;
	public CardButton cardbuttonobj;
	/// <summary>
	/// Caches the buy label's first text so RankBattleShop can restore it after the sold-out branch
	/// has overwritten it.
	/// </summary>
	string buyLabelText;

    public Game.RankBattleShop RankBattleShop
    {
        get { return rankBattleShop; }
        set 
        { 
            rankBattleShop = value;
            if (rankBattleShop == null)
            {
                gameObject.SetActive(false);
                return;
            }
            gameObject.SetActive(true);
            // The title is the translated item name, then "x", then the amount; for example,
            // amount 5 gives "<name>x5".
            titleLabel.text = CommonData.Instance.TranslatedString(rankBattleShop.ItemID)+"x"+rankBattleShop.Amount; 

            if (rank_Coin != null) 
                rank_Coin.enabled = true;
            
            price.text = rankBattleShop.Price.ToString();
            price.color = rankPriceColor;			
			amount.text = rankBattleShop.Amount.ToString();
			
			
			// The card button is made again each time the row is set, so it shows the current item.
			if(CardButtonPref!=null && CardBtn!=null)
			{
				Destroy(CardBtn);
				CardBtn = null;
				cardbuttonobj = null;
			}
			// CardBtn was just cleared above, so this always builds a fresh button whenever a
			// prefab is set.
			if(CardButtonPref!=null && CardBtn==null)
			{
				backSprite.enabled=false;
	            GameObject newBtn = NGUITools.AddChild(gameObject, CardButtonPref);
				CardBtn = newBtn;
				CardButton btn = newBtn.GetComponent<CardButton>();
				cardbuttonobj = btn;
				if (btn != null)
				{
					// Item 0 hides the button, and backSprite stays disabled, so the row shows no
					// picture.
					if(rankBattleShop.ItemID!=0)
					{
						CardButton.Property cp = new CardButton.Property();
						cp.card = MainUIGeneral.GenerateDefaultCard(rankBattleShop.ItemID);
						cp.enableState = CardEnable.Normal;
						cp.isUsing = false;
						cp.sortType = SortType.Rank;
						cp.isLockShow = false;
						btn.ShowCardButton(cp);
					}
					else
					{
						btn.gameObject.SetActive(false);
						btn.EnableSurpassPoint(false);
					}
				}
				// Takes backSprite's place at 0.8 scale.
				newBtn.transform.localPosition = backSprite.gameObject.transform.localPosition;
				newBtn.transform.localScale = new Vector3(0.8f,0.8f,0.8f);
			}
			
			DisplayStoreActivity(false);			
			// Resets the label and enabled state on each assignment, so a reused row does not keep
			// a previous sold-out look.
			UILabel buyLabel = button.GetComponentInChildren<UILabel>();
			if(buyLabelText == null)
				buyLabelText = buyLabel.text;
			buyLabel.text = buyLabelText;
			button.isEnabled = true;
			// The slot index comes from the shop type and ID % 100; for example, ID 1203 uses slot
			// 3. A count above zero switches the row to sold out. This branch uses cardbuttonobj,
			// which is set only when CardButtonPref is assigned.
			if(Game.PlayerData.Instance.pvpShop[Game.PlayerData.PvpShop.Index(PvpShopType.RankBattle ,rankBattleShop.ID%100)]>0)
			{
				DisplayStoreActivity( true );
				activityLabel.text = CommonData.Instance.TranslatedString(8000010);
				
				button.disabledSprite = "kf_button_p021_pressed";
				cardbuttonobj.ShowEnableCardState(CardEnable.Disable);
            	button.isEnabled = false;
				cardbuttonobj.GetComponent<BoxCollider>().enabled = false;
                button.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(8000010);
				
				
			}
        }
    }

    public Game.RankBattleShop ExpeditionPVPShop
    {
        get { return expeditionPVPShop; }
        set 
        { 
            expeditionPVPShop = value;
            if (expeditionPVPShop == null)
            {
                gameObject.SetActive(false);
                return;
            }
            gameObject.SetActive(true);
            titleLabel.text = CommonData.Instance.TranslatedString(expeditionPVPShop.ItemID) + "x" + expeditionPVPShop.Amount; 

            if (expedition_Coin != null) 
                expedition_Coin.enabled = true;
            
            price.text = expeditionPVPShop.Price.ToString();
            price.color = rankPriceColor;			
			amount.text = expeditionPVPShop.Amount.ToString();
			
			
			// Unlike RankBattleShop, an existing CardBtn is kept, so reassigning keeps the first
			// card. The button label and enabled state are not reset before the sold-out check,
			// and its collider is left on.
			if(CardButtonPref!=null && CardBtn==null)
			{
				backSprite.enabled=false;
	            GameObject newBtn = NGUITools.AddChild(gameObject, CardButtonPref);
				CardBtn = newBtn;
				CardButton btn = newBtn.GetComponent<CardButton>();
				cardbuttonobj = btn;
				if (btn != null)
				{
					if(expeditionPVPShop.ItemID!=0)
					{
						CardButton.Property cp = new CardButton.Property();
						cp.card = MainUIGeneral.GenerateDefaultCard(expeditionPVPShop.ItemID);
						cp.enableState = CardEnable.Normal;
						cp.isUsing = false;
						cp.sortType = SortType.Rank;
						cp.isLockShow = false;
						btn.ShowCardButton(cp);
					}
					else
					{
						btn.gameObject.SetActive(false);
						btn.EnableSurpassPoint(false);
					}
				}
				newBtn.transform.localPosition = backSprite.gameObject.transform.localPosition;
				newBtn.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
			}
			
			DisplayStoreActivity(false);			
			if(Game.PlayerData.Instance.pvpShop[Game.PlayerData.PvpShop.Index(PvpShopType.Expedition ,expeditionPVPShop.ID%100)]>0)
			{
				DisplayStoreActivity( true );
				activityLabel.text = CommonData.Instance.TranslatedString(8000010);
				
				button.disabledSprite = "kf_button_p021_pressed";
				cardbuttonobj.ShowEnableCardState(CardEnable.Disable);
            	button.isEnabled = false;
                button.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(8000010);	
				
			}
        }
    }

    /// <summary>
    /// The Money == 0 check comes first, so a free item shows "FREE" even when Type is 2. For Type
    /// 2, the price comes from the MoreNumTable row at today's purchase count plus one; for
    /// example, after two purchases it reads entry 3. Money 1 uses gold, and every other value uses
    /// silver.
    /// </summary>
    public Game.NormalShop NormalShop
    {
        get { return normalShop; }
        set 
        { 
            normalShop = value;
            if (normalShop == null)
            {
                gameObject.SetActive(false);
                return;
            }
            gameObject.SetActive(true);
            titleLabel.text = CommonData.Instance.TranslatedString(CommonData.Instance.ItemShopTable.GetItemShopData(normalShop.ItemName).Item); 
            if (normalShop.Money == 0)
                price.text = "FREE";
            else if (normalShop.Type == 2)
            {
                if (gold_Coin != null)
                    gold_Coin.enabled = true;
                price.text = CommonData.Instance.MoreNumTable.GetMoreNumData(normalShop.Price)[Game.PlayerData.Instance.dailyPurchaseCount[normalShop.ID] + 1].ToString();
                price.color = goldPriceColor;
            }
            else if (normalShop.Money == 1)
            {
                if (gold_Coin != null)
                    gold_Coin.enabled = true;
                price.text = normalShop.Price.ToString();
                price.color = goldPriceColor;
            }
            else
            {
                if (silver_Coin != null)
                    silver_Coin.enabled = true;
                price.text = normalShop.Price.ToString();
                price.color = silverPriceColor;
            }
            amount.text = normalShop.Amount.ToString();
            // The icon is loaded from Resources at Texture/Icon/<Icon field of the item shop
            // data>.
            string tmpPath = string.Format("Texture/Icon/{0}", CommonData.Instance.ItemShopTable.GetItemShopData(normalShop.ItemName).Icon);
            backSprite.mainTexture = Resources.Load(tmpPath) as Texture;
			
			DisplayStoreActivity(false);
        }
    }

    public Game.FreeShop FreeShop
    {
        get { return freeShop; }
        set 
        { 
            freeShop = value;
            if (freeShop == null)
            {
                gameObject.SetActive(false);
                return;
            }
            gameObject.SetActive(true);
            titleLabel.text = CommonData.Instance.TranslatedString(freeShop.ItemID)+"x"+freeShop.Amount;
            // Only Money 2 shows silver; every other value shows gold.
            if (freeShop.Money == 2)
            {
                if (silver_Coin != null)
                    silver_Coin.enabled = true;
                price.text = freeShop.Price.ToString();
                price.color = silverPriceColor;
            }
            else
            {           
                if (gold_Coin != null)
                    gold_Coin.enabled = true;
                price.text = freeShop.Price.ToString();
                price.color = goldPriceColor;
            }
            amount.text = freeShop.Amount.ToString();
			
			if(CardButtonPref!=null && CardBtn==null)
			{
				backSprite.enabled=false;
	            GameObject newBtn = NGUITools.AddChild(gameObject, CardButtonPref);
				CardBtn = newBtn;
				CardButton btn = newBtn.GetComponent<CardButton>();
				cardbuttonobj = btn;
				if (btn != null)
				{
					if(freeShop.ItemID!=0)
					{
						CardButton.Property cp = new CardButton.Property();
						cp.card = MainUIGeneral.GenerateDefaultCard(freeShop.ItemID);
						cp.enableState = CardEnable.Normal;
						cp.isUsing = false;
						cp.sortType = SortType.Rank;
						cp.isLockShow = false;
						btn.ShowCardButton(cp);
					}
					else
					{
						btn.gameObject.SetActive(false);
						btn.EnableSurpassPoint(false);
					}
				}
				newBtn.transform.localPosition = backSprite.gameObject.transform.localPosition;
				newBtn.transform.localScale = new Vector3(0.8f,0.8f,0.8f);
			}
			
			DisplayStoreActivity(false);			
			// Sold-out state is read from freedomShop at ID % 100.
			if(Game.PlayerData.Instance.freedomShop[freeShop.ID%100]>0)
			{
				DisplayStoreActivity( true );
				activityLabel.text = CommonData.Instance.TranslatedString(8000010);
				
				button.disabledSprite = "kf_button_p021_pressed";
				cardbuttonobj.ShowEnableCardState(CardEnable.Disable);
				cardbuttonobj.GetComponent<BoxCollider>().enabled = false;
            	button.isEnabled = false;
                button.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(8000010);
				
			}
        }
    }

    public AppStore.Product ProductInfo
    {
        get { return productInfo; }
        set 
        { 
            productInfo = value;
            if (productInfo == null)
            {
                gameObject.SetActive(false);
                return;
            }
            gameObject.SetActive(true);
            // The title formats the product count. When the store price string is empty, the price
            // falls back to the local price plus a translated suffix.
            titleLabel.text = string.Format(MainUIGeneral.FormatString(5000651), productInfo.Num); 
            if (string.IsNullOrEmpty(productInfo.PriceString))
                price.text = productInfo.LocalPrice + CommonData.Instance.TranslatedString(5000652);
            else
                price.text = productInfo.PriceString;
            amount.text = CommonData.Instance.TranslatedString(5000212) + productInfo.LocalPrice;
			
			DisplayStoreActivity(false);
        }
    }

    /// <summary>
    /// Unlike the shop setters, this neither checks for null nor changes the row's active state.
    /// The banner shows only when userData is a dictionary whose "eventData" entry is non-null. If
    /// that key is missing, the banner is left as it was.
    /// </summary>
    public VIPMoneyBuy.ExpandItemData Data1
    {
        get { return expandItemData; }
        set
        {
            expandItemData = value;
            titleLabel.text = CommonData.Instance.TranslatedString(expandItemData.labelID);
			
			if(!(expandItemData.userData is Dictionary<string, object>))
				DisplayStoreActivity( false );
			else
			{		
				Dictionary<string, object> dix = expandItemData.userData as Dictionary<string, object>;
				object oCardId = null;
				if(dix.TryGetValue("eventData",out oCardId)){
					if( oCardId != null ){
						DisplayStoreActivity( true );
					}
					else{
						DisplayStoreActivity( false );
					}
				}
			
			}
        }
    }

    void Start() { }
    void Update() { }

    /// <summary>
    /// Shares expandItemData with Data1 but only stores the value, without refreshing any label or
    /// banner.
    /// </summary>
    public VIPMoneyBuy.ExpandItemData Sprite1
    {
        get { return expandItemData; }
        set { expandItemData = value;  }
    }
	
	/// <summary>
	/// The label and its background are always toggled together.
	/// </summary>
	public void DisplayStoreActivity(bool show)
	{
		activityLabel.enabled = show;
		activityBG.enabled = show;
	}
	
	void	OnDestroy()
	{
		titleLabel = null;
		price = null;
		button = null;
		amount = null;
		activityLabel = null;
		activityBG = null;
		backSprite = null;
	}
}
