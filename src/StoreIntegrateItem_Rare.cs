/*
 * Fills a limited-stock shop entry from a RareShop record. It shows the real and fake prices, the
 * set and remaining quantities, and a card preview that is rebuilt on every assignment. When the
 * remaining quantity reaches zero, the entry shows the overlay, disables the preview and moves the
 * button's click handlers into soldOutClicks. The next assignment puts those handlers back before
 * checking again. ProductInfo and Data1 draw other record kinds into the same labels, so the last
 * setter run decides what is shown.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;

public class StoreIntegrateItem_Rare : MonoBehaviour
{

    public UILabel titleLabel;
    public UILabel price;
    public UILabel fakePrice;
    public UILabel amount;
    public UILabel activityLabel;
    public UISprite activityBG;
    public UISprite activityMask;

    public UIButton button;
    public UISprite coinSprite;

    public UILabel InfoLabel_01;
    public UILabel InfoLabel_02;
    public UILabel InfoPriceLabel;
    public UILabel InfofakePriceLabel;

    public Color rankPriceColor;
    public Color goldPriceColor;
    public Color silverPriceColor;

    private AppStore.Product productInfo;
    private VIPMoneyBuy.ExpandItemData expandItemData;
    RareShop rareShop;
    /// <summary>
    /// Holds click handlers taken off the button by a sold-out record until the next RareShop
    /// assignment returns them.
    /// </summary>
    List<EventDelegate> soldOutClicks = new List<EventDelegate>();
    public UIButton Button
    {
        set
        {
            button = value;
        }
        get
        {
            return button;
        }
    }
    public RareShop RareShop
    {
        set
        {
            rareShop = value;

            if (rareShop == null)
            {
                gameObject.SetActive(false);
                return;
            }

            gameObject.SetActive(true);

            titleLabel.text = CommonData.Instance.TranslatedString(rareShop.ItemID);

            // Money 2 shows only the silver real price. Other values show gold and also set
            // fakePrice, so under Money 2 fakePrice keeps whatever text an earlier record left.
            if (rareShop.Money == 2)
            {
                if (coinSprite != null)
                {
                    coinSprite.spriteName = "kf_n1_p005";
                    coinSprite.width = 47;
                    coinSprite.height = 49;
                }

                price.text = rareShop.RealPrice.ToString();
                price.color = silverPriceColor;
            }
            else
            {
                if (coinSprite != null)
                {
                    coinSprite.spriteName = "kf_n1_p006";
                    coinSprite.width = 48;
                    coinSprite.height = 36;
                }

                price.text = rareShop.RealPrice.ToString();
                price.color = goldPriceColor;
                fakePrice.text = rareShop.FakePrice.ToString();
            }
           
            amount.text = "x" + rareShop.Amount.ToString();
            InfoLabel_01.text = CommonData.Instance.TranslatedString(5002511) + "  " + rareShop.SetNum;
            // The remaining count turns red through NGUI color markup when it is at most 10 or at
            // most a tenth of SetNum. For example, with SetNum 300 and CurrentNum 25, 25 is above
            // 10 but not above 300/10 = 30, so it is shown red.
            if(rareShop.CurrentNum <= 10||rareShop.CurrentNum <= rareShop.SetNum/10)
            {
                InfoLabel_02.text = CommonData.Instance.TranslatedString(5002517) + "  [FF0000]"+rareShop.CurrentNum+"[-]";
            }
            else
            {
                InfoLabel_02.text = CommonData.Instance.TranslatedString(5002517) + "  " + rareShop.CurrentNum;
            }

            InfofakePriceLabel.text = CommonData.Instance.TranslatedString(5002513);
            InfoPriceLabel.text = CommonData.Instance.TranslatedString(5002514);

            // The preview is destroyed and rebuilt on each assignment. Unity's Destroy takes
            // effect only at the end of the frame, so CardBtn is nulled straight away to force the
            // rebuild below.
            if (CardBtn != null)
            {
                Destroy(CardBtn);
                CardBtn = null;
            }
            if (CardButtonPref != null && CardBtn == null)
            {
                CardBtn = NGUITools.AddChild(gameObject, CardButtonPref);
                var btn = CardBtn.GetComponent<CardButton>();
                cardbuttonobj = btn;
                cardbuttonobj.GetComponent<BoxCollider>().enabled = false;
                if (btn != null)
                {
                    if (rareShop.ItemID != 0)
                    {
                        var property = new CardButton.Property();
                        property.card = MainUIGeneral.GenerateDefaultCard(rareShop.ItemID);
                        property.enableState = CardEnable.Normal;
                        property.isUsing = false;
                        property.sortType = SortType.Rank;
                        property.isLockShow = false;
                        btn.ShowCardButton(property, false);
                        btn.starIcon.SetActive(false);
                    }
                    else
                    {
                        btn.gameObject.SetActive(false);
                        btn.EnableSurpassPoint(false);
                    }

                }

                // The position is fixed here rather than read from an anchor object, and it is
                // applied after the card is drawn.
                CardBtn.transform.localPosition = new Vector3(-25f, 140f, 0f);
                CardBtn.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
            }

            DisplayStoreActivity(false);
            // Handlers stashed by a sold-out record go back first and the list is then emptied, so
            // a repeated sold-out assignment stashes them once, not twice. For example, a sold-out
            // record A followed by an in-stock record B leaves B's button with its handlers again.
            button.onClick.AddRange(soldOutClicks);
            soldOutClicks.Clear();
            // Stock at or below zero disables the entry and clears its click handlers. The
            // handlers are kept aside and given back when the widget is reused for a record in stock.
            if (rareShop.CurrentNum <= 0)
            {
                DisplayStoreActivity(true);
                activityLabel.text = CommonData.Instance.TranslatedString(8000010);
                button.disabledSprite = "kf_n1_p035";
                cardbuttonobj.ShowEnableCardState(CardEnable.Disable);

                soldOutClicks.AddRange(button.onClick);
                button.onClick.Clear();
                cardbuttonobj.GetComponent<BoxCollider>().enabled = false;
            }

        }
        get
        {
            return rareShop;
        }
    }

    public AppStore.Product ProductInfo
    {
        // Same product layout as in StoreIntegrateItemV2: PriceString when it is non-empty,
        // otherwise LocalPrice with a translated suffix. The info labels and fakePrice are left
        // unchanged.
        set
        {
            productInfo = value;

            if (productInfo == null)
            {
                gameObject.SetActive(false);
                return;
            }

            gameObject.SetActive(true);

            titleLabel.text = string.Format(MainUIGeneral.FormatString(5000651), productInfo.Num);

            //价格
            if (string.IsNullOrEmpty(productInfo.PriceString))
            {
                price.text = productInfo.LocalPrice.ToString() + CommonData.Instance.TranslatedString(5000652);
            }
            else
            {
                price.text = productInfo.PriceString;
            }
           
            amount.text = CommonData.Instance.TranslatedString(5000212)+ productInfo.LocalPrice.ToString();

            DisplayStoreActivity(false);
        }
        get
        {
            return productInfo;
        }
    }

    public VIPMoneyBuy.ExpandItemData Data1
    {
        // Needs a non-null value. The presence of eventData drives the overlay, and a missing key
        // leaves the overlay unchanged.
        set
        {
            expandItemData = value;

            titleLabel.text = CommonData.Instance.TranslatedString(expandItemData.labelID);

            if (!(expandItemData.userData is Dictionary<string, object>))
            {
                DisplayStoreActivity(false);
                return;
            }

            Dictionary<string, object> userdata = expandItemData.userData as Dictionary<string, object>;

            object orangeData;
            if (userdata.TryGetValue("eventData", out orangeData))
            {
                if (orangeData != null)
                {
                    DisplayStoreActivity(true);
                }
                else
                {
                    DisplayStoreActivity(false);
                }
            }
        }
        get
        {
            return expandItemData;
        }
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }


    public VIPMoneyBuy.ExpandItemData Sprite1
    {
        // Writes the field shared with Data1 without redrawing anything.
        set
        {
            expandItemData = value;
        }
        get
        {
            return expandItemData;
        }
    }

    //活动的按钮效果
    public void DisplayStoreActivity(bool show)
    {
        // Only the label and the two sprites are toggled; this widget has no separate activity
        // object.
        activityLabel.enabled = show;
        activityBG.enabled = show;
        activityMask.enabled = show;
    }

    void OnDestroy()
    {
        titleLabel = null;
        price = null;
        button = null;
        amount = null;
        activityLabel = null;
        activityBG = null;
    }
    /// <summary>
    /// Prefab instantiated again on every RareShop assignment.
    /// </summary>
    public GameObject CardButtonPref;
    GameObject CardBtn;
    public CardButton cardbuttonobj;
}
