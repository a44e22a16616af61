/*
 * Fills one shop entry widget from whichever record setter ran last. Each typed property stores
 * its record and hides the widget on null. Otherwise it writes the title, price, currency icon and
 * amount into the shared labels. The card-based setters also fill one card preview child, which is
 * created the first time it is needed and then reused. They then read a purchase counter in
 * PlayerData, and a positive counter turns on the overlay through DisplayStoreActivity and strips
 * the button's click handlers. NormalShop, ProductInfo and Data1 skip the preview and the counter
 * check, and each getter returns the last value given to its own property, even after another
 * setter has redrawn the widget.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Game;

public class StoreIntegrateItemV2 : MonoBehaviour
{
    /// <summary>
    /// Prefab that is instantiated as the card preview child; when it is null the setters leave the
    /// preview alone and draw only the labels.
    /// </summary>
    public GameObject CardButtonPref;
    public UILabel titleLabel;
    public UILabel price;
    public UILabel amount;
    public UILabel activityLabel;
    public UISprite activityBG;
    public UISprite activityMask;
    /// <summary>
    /// Root object of the overlay; DisplayStoreActivity sets it active together with enabling the
    /// label and the two sprites.
    /// </summary>
    public GameObject activity;
    
    /// <summary>
    /// Only its localPosition is read, and only once, to place the card preview when it is first
    /// created.
    /// </summary>
    public GameObject cardButtonPos;

    /// <summary>
    /// The object the Button property exposes; the counter branches set its disabled sprite and
    /// clear its onClick list.
    /// </summary>
    public UIButton button;
    public UISprite coinSprite;
    /// <summary>
    /// Price color for every setter that takes a RankBattleShop record, whatever currency that
    /// record uses.
    /// </summary>
    public Color rankPriceColor;
    /// <summary>
    /// Gold and silver colors are picked by each setter from the record's Money value; for example,
    /// VIPShop uses silver for Money 2 and gold for any other value.
    /// </summary>
    public Color goldPriceColor;
    public Color silverPriceColor;

    private AppStore.Product productInfo;
    /// <summary>
    /// Shared by Data1 and Sprite1, so assigning either property overwrites what the other stored.
    /// </summary>
    private VIPMoneyBuy.ExpandItemData expandItemData;
    NormalShop normalShop;
    /// <summary>
    /// Plain access to the button field; assigning a new button here neither redraws the entry nor
    /// moves any handlers.
    /// </summary>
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

    /// <summary>
    /// One field per shop kind. Setting one kind never clears the others, so several can hold
    /// records at once while the labels show only the last one drawn.
    /// </summary>
    FreeShop freeShop;
    RankBattleShop rankBattleShop;
    RankBattleShop expeditionPVPShop;
    RankBattleShop moneymoneyBattleShop;
    RankBattleShop guildShop;
    FreeShop vipShop;
    RankBattleShop realtimeShop;

    public RankBattleShop RankBattleShop
    {
        // A null record is stored and the widget hidden before any label is touched, so the labels
        // keep the previous record's text while the widget is hidden.
        set
        {
            rankBattleShop = value;

            if (rankBattleShop == null)
            {
                gameObject.SetActive(false);
                return;
            }

            // Reactivates the widget in case an earlier null assignment hid it.
            gameObject.SetActive(true);

            // The item ID also serves as the translation key for the title.
            titleLabel.text = CommonData.Instance.TranslatedString(rankBattleShop.ItemID);

            // The icon and its size are set only when coinSprite is wired; the price and amount
            // labels do not depend on it.
            if (coinSprite != null)
            {
                coinSprite.spriteName = "kf_n1_p037_2";
                coinSprite.width = 46;
                coinSprite.height = 43;
            }

            price.text = rankBattleShop.Price.ToString();
            price.color = rankPriceColor;

            // The amount is shown with a leading x; for example, Amount 5 gives "x5".
            amount.text = "x" + rankBattleShop.Amount.ToString();

            // The card preview is created only once per widget, on the first setter that runs with
            // a prefab, and is filled again with the current record each time a setter runs.
            if (CardButtonPref != null && CardBtn == null)
            {
                // NGUITools.AddChild parents the new instance under this widget, so the preview is
                // shown, hidden and destroyed together with the entry.
                CardBtn = NGUITools.AddChild(gameObject, CardButtonPref);
                cardbuttonobj = CardBtn.GetComponent<CardButton>();
                // The preview's collider starts disabled, so the preview takes no click input of
                // its own.
                cardbuttonobj.GetComponent<BoxCollider>().enabled = false;
                // The position is copied from cardButtonPos only at creation, so later moves of
                // cardButtonPos do not reach an existing preview.
                CardBtn.transform.localPosition = cardButtonPos.transform.localPosition;
                CardBtn.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
            }
            if (CardButtonPref != null)
            {
                var btn = cardbuttonobj;
                // btn is checked for null only after cardbuttonobj has already been used when the
                // preview was created. A prefab without a CardButton component throws before this
                // check is reached.
                if (btn != null)
                {
                    // An ItemID of 0 hides the preview and turns off its surpass point, while the
                    // title, price and amount stay drawn.
                    if (rankBattleShop.ItemID != 0)
                    {
                        var property = new CardButton.Property();
                        // A default card for the item ID is built on each assignment and shown
                        // without its star icon.
                        property.card = MainUIGeneral.GenerateDefaultCard(rankBattleShop.ItemID);
                        property.enableState = CardEnable.Normal;
                        property.isUsing = false;
                        property.sortType = SortType.Rank;
                        property.isLockShow = false;
                        btn.ShowCardButton(property, false);
                        btn.starIcon.SetActive(false);
                        // Shown again because an earlier record with ItemID 0 may have hidden it.
                        btn.gameObject.SetActive(true);
                    }
                    else
                    {
                        btn.gameObject.SetActive(false);
                        btn.EnableSurpassPoint(false);
                    }

                }
            }

            // The overlay is reset first so a widget reused after a record with a positive counter
            // does not keep it. Only the overlay is reset; the disabled sprite and the card's
            // disabled state are not.
            DisplayStoreActivity(false);
            // The counter slot comes from the last two decimal digits of the ID: ID 1203 gives
            // 1203 % 100 = 3, which is looked up with PvpShop.Index(RankBattle, 3). IDs that
            // differ by a multiple of 100 share a slot, and any value above 0 takes this branch.
            if (PlayerData.Instance.pvpShop[PlayerData.PvpShop.Index(Pvp.PvpShopType.RankBattle, rankBattleShop.ID % 100)] > 0)
            {
                DisplayStoreActivity(true);
                activityLabel.text = CommonData.Instance.TranslatedString(8000010);
                button.disabledSprite = "kf_n1_p035";
                // This branch uses cardbuttonobj without a null check, so it needs the card
                // preview to exist.
                cardbuttonobj.ShowEnableCardState(CardEnable.Disable);

                // The handlers are dropped rather than stored, and no setter in this class adds
                // them back. Reusing the widget for another record therefore leaves the button
                // without click handlers unless they are registered again.
                button.onClick.Clear();
                cardbuttonobj.GetComponent<BoxCollider>().enabled = false;
            }
        }
        get
        {
            return rankBattleShop;
        }
    }

    /// <summary>
    /// 远征回廊pvp兑换店
    /// </summary>
    public RankBattleShop ExpeditionPVPShop
    {
        // Follows the same flow as RankBattleShop, but with the Expedition counter type and its
        // own coin icon. Its counter branch leaves the preview's collider alone; that collider was
        // already disabled at creation.
        set
        {
            expeditionPVPShop = value;

            if (expeditionPVPShop == null)
            {
                gameObject.SetActive(false);
                return;
            }

            gameObject.SetActive(true);

            titleLabel.text = CommonData.Instance.TranslatedString(expeditionPVPShop.ItemID);

            if (coinSprite != null)
            {
                coinSprite.spriteName = "kf_n1_p037";
                coinSprite.width = 46;
                coinSprite.height = 43;
            }

            price.text = expeditionPVPShop.Price.ToString();
            price.color = rankPriceColor;

            amount.text = "x" + expeditionPVPShop.Amount.ToString();


            

            if (CardButtonPref != null && CardBtn == null)
            {
                CardBtn = NGUITools.AddChild(gameObject, CardButtonPref);
                cardbuttonobj = CardBtn.GetComponent<CardButton>();
                cardbuttonobj.GetComponent<BoxCollider>().enabled = false;
                CardBtn.transform.localPosition = cardButtonPos.transform.localPosition;
                CardBtn.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
            }
            if (CardButtonPref != null)
            {
                var btn = cardbuttonobj;
                if (btn != null)
                {
                    if (expeditionPVPShop.ItemID != 0)
                    {
                        var property = new CardButton.Property();
                        property.card = MainUIGeneral.GenerateDefaultCard(expeditionPVPShop.ItemID);
                        property.enableState = CardEnable.Normal;
                        property.isUsing = false;
                        property.sortType = SortType.Rank;
                        property.isLockShow = false;
                        btn.ShowCardButton(property, false);
                        btn.starIcon.SetActive(false);
                        btn.gameObject.SetActive(true);
                    }
                    else
                    {
                        btn.gameObject.SetActive(false);
                        btn.EnableSurpassPoint(false);
                    }

                }
            }

            DisplayStoreActivity(false);
            // Uses the same ID % 100 slot rule under the Expedition type; for example, ID 207
            // reads slot 7.
            if (PlayerData.Instance.pvpShop[PlayerData.PvpShop.Index(Pvp.PvpShopType.Expedition, expeditionPVPShop.ID % 100)] > 0)
            {
                DisplayStoreActivity(true);
                activityLabel.text = CommonData.Instance.TranslatedString(8000010);
                button.disabledSprite = "kf_n1_p035";
                cardbuttonobj.ShowEnableCardState(CardEnable.Disable);

                button.onClick.Clear();
            }
        }
        get
        {
            return expeditionPVPShop;
        }
    }
    /*换换兑换店*/ 
    public RankBattleShop MoneyMoneyPVPShop
    {
        // Follows the same flow as RankBattleShop under the MoneyMoney counter type; only the coin
        // icon and its size differ.
        set
        {
            moneymoneyBattleShop = value;

            if (moneymoneyBattleShop == null)
            {
                gameObject.SetActive(false);
                return;
            }

            gameObject.SetActive(true);

            titleLabel.text = CommonData.Instance.TranslatedString(moneymoneyBattleShop.ItemID);

            if (coinSprite != null)
            {
                coinSprite.spriteName = "kf_n1_p057";
                coinSprite.width = 40;
                coinSprite.height = 45;
            }

            price.text = moneymoneyBattleShop.Price.ToString();
            price.color = rankPriceColor;

            amount.text = "x" + moneymoneyBattleShop.Amount.ToString();

            if (CardButtonPref != null && CardBtn == null)
            {
                CardBtn = NGUITools.AddChild(gameObject, CardButtonPref);
                cardbuttonobj = CardBtn.GetComponent<CardButton>();
                cardbuttonobj.GetComponent<BoxCollider>().enabled = false;
                CardBtn.transform.localPosition = cardButtonPos.transform.localPosition;
                CardBtn.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
            }
            if (CardButtonPref != null)
            {
                var btn = cardbuttonobj;
                if (btn != null)
                {
                    if (moneymoneyBattleShop.ItemID != 0)
                    {
                        var property = new CardButton.Property();
                        property.card = MainUIGeneral.GenerateDefaultCard(moneymoneyBattleShop.ItemID);
                        property.enableState = CardEnable.Normal;
                        property.isUsing = false;
                        property.sortType = SortType.Rank;
                        property.isLockShow = false;
                        btn.ShowCardButton(property, false);
                        btn.starIcon.SetActive(false);
                        btn.gameObject.SetActive(true);
                    }
                    else
                    {
                        btn.gameObject.SetActive(false);
                        btn.EnableSurpassPoint(false);
                    }

                }
            }

            DisplayStoreActivity(false);
            // Uses the same two-digit slot rule, keyed by the MoneyMoney type.
            if (PlayerData.Instance.pvpShop[PlayerData.PvpShop.Index(Pvp.PvpShopType.MoneyMoney, moneymoneyBattleShop.ID % 100)] > 0)
            {
                DisplayStoreActivity(true);
                activityLabel.text = CommonData.Instance.TranslatedString(8000010);
                button.disabledSprite = "kf_n1_p035";
                cardbuttonobj.ShowEnableCardState(CardEnable.Disable);

                button.onClick.Clear();
                cardbuttonobj.GetComponent<BoxCollider>().enabled = false;
            }
        }
        get
        {
            return moneymoneyBattleShop;
        }
    }

    /*公会战兑换店*/
    public RankBattleShop GuildShop
    {
        // Guild battle variant of the same flow, keyed by the GuildBattle counter type and using
        // its own coin icon.
        set
        {
            guildShop = value;

            if (guildShop == null)
            {
                gameObject.SetActive(false);
                return;
            }

            gameObject.SetActive(true);

            titleLabel.text = CommonData.Instance.TranslatedString(guildShop.ItemID);

            if (coinSprite != null)
            {
                coinSprite.spriteName = "kf_n1_p071";
                coinSprite.width = 36;
                coinSprite.height = 41;
            }

            price.text = guildShop.Price.ToString();
            price.color = rankPriceColor;

            amount.text = "x" + guildShop.Amount.ToString();

            if (CardButtonPref != null && CardBtn == null)
            {
                CardBtn = NGUITools.AddChild(gameObject, CardButtonPref);
                cardbuttonobj = CardBtn.GetComponent<CardButton>();
                cardbuttonobj.GetComponent<BoxCollider>().enabled = false;
                CardBtn.transform.localPosition = cardButtonPos.transform.localPosition;
                CardBtn.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
            }
            if (CardButtonPref != null)
            {
                var btn = cardbuttonobj;
                if (btn != null)
                {
                    if (guildShop.ItemID != 0)
                    {
                        var property = new CardButton.Property();
                        property.card = MainUIGeneral.GenerateDefaultCard(guildShop.ItemID);
                        property.enableState = CardEnable.Normal;
                        property.isUsing = false;
                        property.sortType = SortType.Rank;
                        property.isLockShow = false;
                        btn.ShowCardButton(property, false);
                        btn.starIcon.SetActive(false);
                        btn.gameObject.SetActive(true);
                    }
                    else
                    {
                        btn.gameObject.SetActive(false);
                        btn.EnableSurpassPoint(false);
                    }

                }
            }

            DisplayStoreActivity(false);
            // Slot example under GuildBattle: ID 3100 gives 3100 % 100 = 0, so it reads slot 0.
            if (PlayerData.Instance.pvpShop[PlayerData.PvpShop.Index(Pvp.PvpShopType.GuildBattle, guildShop.ID % 100)] > 0)
            {
                DisplayStoreActivity(true);
                activityLabel.text = CommonData.Instance.TranslatedString(8000010);
                button.disabledSprite = "kf_n1_p035";
                cardbuttonobj.ShowEnableCardState(CardEnable.Disable);

                button.onClick.Clear();
                cardbuttonobj.GetComponent<BoxCollider>().enabled = false;
            }
        }
        get
        {
            return guildShop;
        }
    }

    public FreeShop VIPShop
    {
        // Draws a FreeShop record as a VIP entry. The layout matches FreeShop, but the purchase
        // counter sits in freedomShop at an offset of 100.
        set
        {
            vipShop = value;

            if (vipShop == null)
            {
                gameObject.SetActive(false);
                return;
            }

            gameObject.SetActive(true);
            titleLabel.text = CommonData.Instance.TranslatedString(vipShop.ItemID);

            // Money 2 selects the silver icon and color. Every other value, including 3, falls to
            // gold, unlike the FreeShop setter, which gives 3 its own icon.
            if (vipShop.Money == 2)
            {
                if (coinSprite != null)
                {
                    coinSprite.spriteName = "kf_n1_p005";
                    coinSprite.width = 38;
                    coinSprite.height = 40;
                }

                price.text = vipShop.Price.ToString();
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

                price.text = vipShop.Price.ToString();
                price.color = goldPriceColor;
            }

            amount.text = "x" + vipShop.Amount.ToString();


            if (CardButtonPref != null && CardBtn == null)
            {
                CardBtn = NGUITools.AddChild(gameObject, CardButtonPref);
                cardbuttonobj = CardBtn.GetComponent<CardButton>();
                cardbuttonobj.GetComponent<BoxCollider>().enabled = false;
                CardBtn.transform.localPosition = cardButtonPos.transform.localPosition;
                CardBtn.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
            }
            if (CardButtonPref != null)
            {
                var btn = cardbuttonobj;
                if (btn != null)
                {
                    if (vipShop.ItemID != 0)
                    {
                        var property = new CardButton.Property();
                        property.card = MainUIGeneral.GenerateDefaultCard(vipShop.ItemID);
                        property.enableState = CardEnable.Normal;
                        property.isUsing = false;
                        property.sortType = SortType.Rank;
                        property.isLockShow = false;
                        btn.ShowCardButton(property, false);
                        btn.starIcon.SetActive(false);
                        btn.gameObject.SetActive(true);
                    }
                    else
                    {
                        btn.gameObject.SetActive(false);
                        btn.EnableSurpassPoint(false);
                    }

                }
            }


            DisplayStoreActivity(false);
            // The slot is (ID % 100) + 100; for example, ID 212 gives 12 + 100 = 112. VIP slots
            // therefore fall in 100–199 and stay apart from the FreeShop slots 0–99 of the same
            // array.
            if (PlayerData.Instance.freedomShop[(vipShop.ID % 100) + 100] > 0)
            {
                DisplayStoreActivity(true);
                activityLabel.text = CommonData.Instance.TranslatedString(8000010);
                button.disabledSprite = "kf_n1_p035";
                cardbuttonobj.ShowEnableCardState(CardEnable.Disable);

                button.onClick.Clear();
                cardbuttonobj.GetComponent<BoxCollider>().enabled = false;
            }
        }
        get
        {
            return vipShop;
        }
    }

    public RankBattleShop RealTimeShop
    {
        // Real-time variant of the rank-battle flow, keyed by the RealTime counter type and using
        // its own coin icon.
        set
        {
            realtimeShop = value;

            if (realtimeShop == null)
            {
                gameObject.SetActive(false);
                return;
            }

            gameObject.SetActive(true);

            titleLabel.text = CommonData.Instance.TranslatedString(realtimeShop.ItemID);

            if (coinSprite != null)
            {
                coinSprite.spriteName = "kf_n1_p095";
                coinSprite.width = 36;
                coinSprite.height = 41;
            }

            price.text = realtimeShop.Price.ToString();
            price.color = rankPriceColor;

            amount.text = "x" + realtimeShop.Amount.ToString();

            if (CardButtonPref != null && CardBtn == null)
            {
                CardBtn = NGUITools.AddChild(gameObject, CardButtonPref);
                cardbuttonobj = CardBtn.GetComponent<CardButton>();
                cardbuttonobj.GetComponent<BoxCollider>().enabled = false;
                CardBtn.transform.localPosition = cardButtonPos.transform.localPosition;
                CardBtn.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
            }
            if (CardButtonPref != null)
            {
                var btn = cardbuttonobj;
                if (btn != null)
                {
                    if (realtimeShop.ItemID != 0)
                    {
                        var property = new CardButton.Property();
                        property.card = MainUIGeneral.GenerateDefaultCard(realtimeShop.ItemID);
                        property.enableState = CardEnable.Normal;
                        property.isUsing = false;
                        property.sortType = SortType.Rank;
                        property.isLockShow = false;
                        btn.ShowCardButton(property, false);
                        btn.starIcon.SetActive(false);
                        btn.gameObject.SetActive(true);
                    }
                    else
                    {
                        btn.gameObject.SetActive(false);
                        btn.EnableSurpassPoint(false);
                    }

                }
            }

            DisplayStoreActivity(false);
            // Uses the same ID % 100 slot rule under the RealTime type; a counter above 0 disables
            // the entry.
            if (PlayerData.Instance.pvpShop[PlayerData.PvpShop.Index(Pvp.PvpShopType.RealTime, realtimeShop.ID % 100)] > 0)
            {
                DisplayStoreActivity(true);
                activityLabel.text = CommonData.Instance.TranslatedString(8000010);
                button.disabledSprite = "kf_n1_p035";
                cardbuttonobj.ShowEnableCardState(CardEnable.Disable);

                button.onClick.Clear();
                cardbuttonobj.GetComponent<BoxCollider>().enabled = false;
            }
        }
        get
        {
            return realtimeShop;
        }
    }


    public NormalShop NormalShop
    {
        // Draws a NormalShop record without a card preview or counter check. The title comes from
        // the item shop table entry looked up by ItemName, not from an item ID.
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

            // Money 0 is tested first, so a free record shows FREE even when its Type is 2. This
            // branch leaves the coin icon and price color as a previous record set them.
            if (normalShop.Money == 0)
            {
                //免费
                price.text = "FREE";
            }
            else if (normalShop.Type == 2)
            {
                //多次购买
                if (coinSprite != null)
                {
                    coinSprite.spriteName = "kf_n1_p006";
                    coinSprite.width = 46;
                    coinSprite.height = 43;
                }

                // For Type 2, Price is a key into MoreNumTable, and the shown price is the entry
                // for the next purchase today. With dailyPurchaseCount[ID] = 2 the code reads
                // index 3, so the table must hold an entry at that index.
                price.text = CommonData.Instance.MoreNumTable.GetMoreNumData(normalShop.Price)[PlayerData.Instance.dailyPurchaseCount[normalShop.ID] + 1].ToString();
                price.color = goldPriceColor;
            }
            else if (normalShop.Money == 1)
            {
                //零钱
                if (coinSprite != null)
                {
                    coinSprite.spriteName = "kf_n1_p006";
                    coinSprite.width = 46;
                    coinSprite.height = 43;
                }

                price.text = normalShop.Price.ToString();
                price.color = goldPriceColor;
            }
            else
            {
                //RMB
                if (coinSprite != null)
                {
                    coinSprite.spriteName = "kf_n1_p005";
                    coinSprite.width = 47;
                    coinSprite.height = 49;
                }

                // Any Money value other than 0 and 1 on a record whose Type is not 2 gets the
                // silver icon and color.
                price.text = normalShop.Price.ToString();
                price.color = silverPriceColor;
            }

            // Unlike the other setters, this one shows the amount without the x prefix.
            amount.text = normalShop.Amount.ToString();

			var text = string.Format("Texture/Icon/{0}", CommonData.Instance.ItemShopTable.GetItemShopData(normalShop.ItemName).Icon);

            // Normal entries never show the overlay, whatever a previous record left.
            DisplayStoreActivity(false);
        }
        get
        {
            return normalShop;
        }
    }


    public FreeShop FreeShop
    {
        // Draws a FreeShop record. Unlike VIPShop, it has a third currency branch and reads its
        // counter without the 100 offset.
        set
        {
            freeShop = value;

            if (freeShop == null)
            {
                gameObject.SetActive(false);
                return;
            }

            gameObject.SetActive(true);
            titleLabel.text = CommonData.Instance.TranslatedString(freeShop.ItemID);

            if (freeShop.Money == 2)
            {
                if (coinSprite != null)
                {
                    coinSprite.spriteName = "kf_n1_p005";
                    coinSprite.width = 38;
                    coinSprite.height = 40;
                }

                price.text = freeShop.Price.ToString();
                price.color = silverPriceColor;
            }
            else if (freeShop.Money == 3)
            {
                if (coinSprite != null)
                {
                    coinSprite.spriteName = "kf_n1_p117";
                    coinSprite.width = 40;
                    coinSprite.height = 46;
                }

                // Money 3 has its own icon but uses the gold price color.
                price.text = freeShop.Price.ToString();
                price.color = goldPriceColor;
            }
            else
            {
                if (coinSprite != null)
                {
                    coinSprite.spriteName = "kf_n1_p006";
                    coinSprite.width = 48;
                    coinSprite.height = 36;
                }

                price.text = freeShop.Price.ToString();
                price.color = goldPriceColor;
            }

            amount.text = "x" + freeShop.Amount.ToString();

            if (CardButtonPref != null && CardBtn == null)
            {
                CardBtn = NGUITools.AddChild(gameObject, CardButtonPref);
                cardbuttonobj = CardBtn.GetComponent<CardButton>();
                cardbuttonobj.GetComponent<BoxCollider>().enabled = false;
                CardBtn.transform.localPosition = cardButtonPos.transform.localPosition;
                CardBtn.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
            }
            if (CardButtonPref != null)
            {
                var btn = cardbuttonobj;
                if (btn != null)
                {
                    if (freeShop.ItemID != 0)
                    {
                        var property = new CardButton.Property();
                        property.card = MainUIGeneral.GenerateDefaultCard(freeShop.ItemID);
                        property.enableState = CardEnable.Normal;
                        property.isUsing = false;
                        property.sortType = SortType.Rank;
                        property.isLockShow = false;
                        btn.ShowCardButton(property,false);
                        btn.starIcon.SetActive(false);
                        // Shown again in case an earlier record with ItemID 0 hid it.
                        btn.gameObject.SetActive(true);
                    }
                    else
                    {
                        btn.gameObject.SetActive(false);
                        btn.EnableSurpassPoint(false);
                    }

                }
            }


            DisplayStoreActivity(false);
            // The counter slot is ID % 100; for example, ID 105 reads slot 5. Records with Money 3
            // skip this branch whatever their counter, so they keep their handlers.
            if (PlayerData.Instance.freedomShop[freeShop.ID % 100] > 0 && freeShop.Money != 3)
            {
                DisplayStoreActivity(true);
                activityLabel.text = CommonData.Instance.TranslatedString(8000010);
                button.disabledSprite = "kf_n1_p035";
                cardbuttonobj.ShowEnableCardState(CardEnable.Disable);
                cardbuttonobj.GetComponent<BoxCollider>().enabled = false;

                button.onClick.Clear();
            }
        }
        get
        {
            return freeShop;
        }
    }

    public AppStore.Product ProductInfo
    {
        // Draws an app store product with no card and no counter check, and it leaves the coin
        // icon as it was; a null product hides the widget.
        set
        {
            productInfo = value;

            if (productInfo == null)
            {
                gameObject.SetActive(false);
                return;
            }

            gameObject.SetActive(true);

            // Num fills the translated format string, so that string must take at least one
            // argument.
            titleLabel.text = string.Format(MainUIGeneral.FormatString(5000651), productInfo.Num);

            //价格
            if (string.IsNullOrEmpty(productInfo.PriceString))
            {
                // An empty or null PriceString falls back to LocalPrice followed by a translated
                // suffix; otherwise PriceString is shown as it is.
                price.text = productInfo.LocalPrice.ToString() + CommonData.Instance.TranslatedString(5000652);
            }
            else
            {
                price.text = productInfo.PriceString;
            }

            // The amount label repeats LocalPrice after a translated prefix, whichever price text
            // was chosen above.
            amount.text = CommonData.Instance.TranslatedString(5000212) + productInfo.LocalPrice.ToString();

            DisplayStoreActivity(false);
        }
        get
        {
            return productInfo;
        }
    }

    public VIPMoneyBuy.ExpandItemData Data1
    {
        // Needs a non-null value, because labelID is read straight away. This setter never
        // activates or hides the widget.
        set
        {
            expandItemData = value;

            titleLabel.text = CommonData.Instance.TranslatedString(expandItemData.labelID);

            // A userData that is not a string-keyed dictionary, including null, turns the overlay
            // off.
            if (!(expandItemData.userData is Dictionary<string, object>))
            {
                DisplayStoreActivity(false);
                return;
            }

            Dictionary<string, object> userdata = expandItemData.userData as Dictionary<string, object>;

            object orangeData;
            // The overlay follows whether the eventData entry holds a value; when the key is
            // absent, the overlay keeps whatever state it had.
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
        // Stores into the same field as Data1 but redraws nothing.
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
        // Enables or disables the label and both sprite components, and sets the activity object
        // active or inactive; all four always change together.
        activityLabel.enabled = show;
        activityBG.enabled = show;
        activityMask.enabled = show;
        activity.SetActive(show);
    }

    /// <summary>
    /// Clears the references to the title, price, button, amount, activity label and activity
    /// background. coinSprite, activityMask, activity, the card fields and the stored records are
    /// left as they are.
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

    // 能力瓶prefab
    GameObject CardBtn;
    // 能力瓶脚本
    public CardButton cardbuttonobj;
    
}
