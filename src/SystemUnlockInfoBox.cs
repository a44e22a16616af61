/*
 * Builds a popup for one row of the system unlock table. Init fills in the texts. SetReward shows
 * the two rewards and the claim button state, and SetStoreItem spawns two store item prefabs.
 * Player progress is read from SelfData's systemUnlock attributes, keyed as InfoID*100 plus a slot
 * number. Claims and purchases are sent through MsgHandler. The replies come back to OnGetReward
 * and OnBuyItem, which the setup methods place on the shared Listener; these handlers update local
 * currencies and the top frame. The tween ts drives closing and the hide/show around the reward
 * box. SelfDestory restores the parent blur, runs the caller's callback and destroys the popup.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;

public class SystemUnlockInfoBox : MonoBehaviour
{
    public UILabel rTitle;
    public UIButton rCloseBtn;
    public UILabel rSubTitle;
    public UILabel rUpTitle;
    public UISprite rRewardIcon1;
    public UILabel rRewardCount1;
    public UISprite rRewardIcon2;
    public UILabel rRewardCount2;
    public UIButton rGetBtn;
    public UILabel rGetBtnLabel;
    public UISprite rNotFinishSprite;
    public UILabel rDownTitle;
    public GameObject StoreItem1Pos;
    public GameObject StoreItem2Pos;
    /// <summary>
    /// Scale tween reused for three moves: the close (adds SelfDestory), the hide before the reward
    /// box (clears, then sets ShowRewardBox) and the return after it (clears, then plays forward).
    /// </summary>
    public TweenScale ts;
    /// <summary>
    /// Tip object handed in by the caller; OnGetReward hides it after a successful claim.
    /// </summary>
    public GameObject Tip;
    /// <summary>
    /// The caller deactivates this before opening the popup; SelfDestory turns it back on.
    /// </summary>
    private GameObject ParentBlur;
    /// <summary>
    /// Optional close callback, run by SelfDestory just before the popup is destroyed; null is
    /// allowed.
    /// </summary>
    private EventDelegate.Callback BoxTweenScaleCallBack;

    /// <summary>
    /// Row key into SystemUnlockTable.Data, read again by every click and reply handler after Init.
    /// </summary>
    private int InfoID;
    /// <summary>
    /// Holds two items whose positions 0 and 1 match itemInfo indices and the reply's _idx, so
    /// OnBuyItem can find the item that was bought.
    /// </summary>
    List<StoreIntegrateItemV2> StoreItemList;

    /// <summary>
    /// Indexed by reward type minus one. Types 5 and 6 never read it, which leaves slots 4 and 5
    /// empty. StoreItemInit also uses slot 1 for money type 1 and slot 0 for money type 2.
    /// </summary>
    string[] iconName = {"kf_n1_p005","kf_n1_p006","kf_k01_p10","kf_n1_p019","","","kf_n1_p071"}; //金幣、銀幣、Exp球、體力、活動券
    /// <summary>
    /// Width and height in pixels, parallel to iconName; the 1×1 entries sit in the slots no reward
    /// type reaches.
    /// </summary>
    Vector2[] iconSize = {new Vector2(62, 66), new Vector2(72, 52), new Vector2(40, 24), new Vector2(63, 69),new Vector2(1 , 1),new Vector2(1 , 1), new Vector2(43 , 46)}; //金幣、銀幣、Exp球、體力、活動券
    /// <summary>
    /// Built fresh in each successful OnGetReward and handed to the reward box in ShowRewardBox.
    /// </summary>
    BigPvpRewardInfo info;

    /// <summary>
    /// Read only for reward type 6, indexed by the reward ID minus one; pvpIconSize is parallel.
    /// </summary>
    string[] pvpIconName = {"kf_n1_p037_2","kf_n1_p037","kf_n1_p057","kf_n1_p095"}; //一條龍 繞線 投資 晶球
    Vector2[] pvpIconSize = { new Vector2(58, 54), new Vector2(58, 54), new Vector2(39 , 45), new Vector2(43 , 50) }; //一條龍 繞線 投資 晶球
    
    /// <summary>
    /// Call once right after instantiating the prefab. infoID must be a key of
    /// SystemUnlockTable.Data, because every later step indexes that row.
    /// </summary>
    public void Init(int infoID, GameObject parentBlur, GameObject tipObj, EventDelegate.Callback CLoseCB = null)
    {
        InfoID = infoID;
        ParentBlur = parentBlur;
        Tip = tipObj;
        BoxTweenScaleCallBack = CLoseCB;

        rTitle.text = CommonData.Instance.TranslatedString(CommonData.Instance.SystemUnlockTable.Data[infoID].m_TitleUIC);
        EventDelegate.Add(rCloseBtn.onClick, new EventDelegate.Callback(OnCloseBtnClick));
        rSubTitle.text = CommonData.Instance.TranslatedString(CommonData.Instance.SystemUnlockTable.Data[infoID].m_InfoUIC);
        
        // Fixed string id, the same for every row, unlike the title and subtitle above.
        rUpTitle.text = CommonData.Instance.TranslatedString(5066271);

        SetReward(infoID);
        
        rDownTitle.text = CommonData.Instance.TranslatedString(5066272);

        SetStoreItem();
        MainUIGeneral.AddUIButtonSoundPlayer(rCloseBtn.gameObject, MainUIGeneral.SoundCancel);
        MainUIGeneral.AddUIButtonSoundPlayer(rGetBtn.gameObject, MainUIGeneral.SoundAgree);
    }

    /// <summary>
    /// Sets the claim area to one of three states. If the level is below m_OpenLevel, the button is
    /// hidden and the sprite is kf_title_p19. If the level is reached and the claim flag is 0, the
    /// button is live. Otherwise the button is hidden and the sprite is kf_title_p20, the same
    /// sprite OnGetReward sets after a claim. Each reward slot is then drawn from its type.
    /// </summary>
    private void SetReward(int infoID)
    {
        // Status sprite names are looked up in the atlas returned for the current language.
        rNotFinishSprite.atlas = CommonData.Instance.AtlasLanguage("Name");
        if (GameApp.Instance.SelfData.Level >= CommonData.Instance.SystemUnlockTable.Data[infoID].m_OpenLevel)
        {
            // Claim flag key: infoID 7 gives 7*100 + 1 = 701. The store items use 702 and 703.
            if (GameApp.Instance.SelfData.GetAttrValue(PlayerData.PlayerAttr.Kind.systemUnlock, infoID*100 + 1) == 0)
            {
                rGetBtnLabel.text = CommonData.Instance.TranslatedString(5000827);
                // Listener holds a single delegate, so this assignment replaces any earlier
                // handler and routes the claim reply to this popup.
                GameApp.Instance.MsgHandler.Listener.OnGetSystemUnlockReward = OnGetReward;
                EventDelegate.Add(rGetBtn.onClick, new EventDelegate.Callback(OnGetBtnClick));
                // Empty name leaves no status sprite while the reward can still be claimed.
                rNotFinishSprite.spriteName = "";
            }
            else
            {
                rGetBtn.gameObject.SetActive(false);
                rNotFinishSprite.spriteName = "kf_title_p20";
            }   
        }
        else
        {
            rGetBtn.gameObject.SetActive(false);
            rNotFinishSprite.spriteName = "kf_title_p19";
            // English gets the status sprite at 60% scale.
            if (CommonData.lang == CommonData.Lang.EN)
                rNotFinishSprite.gameObject.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
        }
        // Type 5 shows a card, type 6 shows a PVP icon, and every other type uses
        // iconName[kind-1]. For example, kind 3 gives iconName[2] at 40×24, and kind 7 gives
        // iconName[6] at 43×46. Types outside 1 to 7 fall outside the array.
        int kind = CommonData.Instance.SystemUnlockTable.Data[infoID].m_Reward1Type;
        if (kind != 5 && kind != 6)
        {
            rRewardIcon1.spriteName = iconName[kind -1];
            rRewardIcon1.width = (int)iconSize[kind - 1].x;
            rRewardIcon1.height = (int)iconSize[kind - 1].y;
        }
        else if (kind == 6)
        {
            // Reward IDs 1 to 4 become indices 0 to 3.
            int id = CommonData.Instance.SystemUnlockTable.Data[infoID].m_Reward1ID -1; // 1一條龍 2繞線 3投資 4晶球
            rRewardIcon1.spriteName = pvpIconName[id];
            rRewardIcon1.width = (int)pvpIconSize[id].x;
            rRewardIcon1.height = (int)pvpIconSize[id].y;
        }
        else
        {
            // The plain sprite is hidden and a card button is added as its child at half scale,
            // built from m_Reward1ID.
            rRewardIcon1.enabled = false;
            CardButton cardBtn = NGUITools.AddChild(rRewardIcon1.gameObject, Resources.Load("UILocal/Prefabs/CardButton") as GameObject).GetComponent<CardButton>();
            cardBtn.ShowCardButton(MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SystemUnlockTable.Data[infoID].m_Reward1ID, false));
            cardBtn.gameObject.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        }
        rRewardCount1.text = CommonData.Instance.SystemUnlockTable.Data[infoID].m_Reward1Count.ToString();

        // Second reward slot, with the same type rules as the first.
        kind = CommonData.Instance.SystemUnlockTable.Data[infoID].m_Reward2Type;
        if (kind != 5 && kind != 6)
        {
            rRewardIcon2.spriteName = iconName[kind - 1];
            rRewardIcon2.width = (int)iconSize[kind - 1].x;
            rRewardIcon2.height = (int)iconSize[kind - 1].y;
        }
        else if (kind == 6)
        {
            int id = CommonData.Instance.SystemUnlockTable.Data[infoID].m_Reward2ID - 1; // 1一條龍 2繞線 3投資 4晶球
            rRewardIcon2.spriteName = pvpIconName[id];
            rRewardIcon2.width = (int)pvpIconSize[id].x;
            rRewardIcon2.height = (int)pvpIconSize[id].y;
        }
        else
        {
            rRewardIcon2.enabled = false;
            CardButton cardBtn = NGUITools.AddChild(rRewardIcon2.gameObject, Resources.Load("UILocal/Prefabs/CardButton") as GameObject).GetComponent<CardButton>();
            cardBtn.ShowCardButton(MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SystemUnlockTable.Data[infoID].m_Reward2ID, false));
            cardBtn.gameObject.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        }
        rRewardCount2.text = CommonData.Instance.SystemUnlockTable.Data[infoID].m_Reward2Count.ToString();
    }

    /// <summary>
    /// Spawns both store items, fills them by index 0 and 1, keeps them in StoreItemList in that
    /// order, then routes the purchase reply to OnBuyItem.
    /// </summary>
    private void SetStoreItem()
    {
        StoreItemList = new List<StoreIntegrateItemV2>();
        StoreIntegrateItemV2 storeItem1 = NGUITools.AddChild(StoreItem1Pos, Resources.Load("UILocal/Prefabs/StoreIntegrateItemV2") as GameObject).GetComponent<StoreIntegrateItemV2>();
        StoreIntegrateItemV2 storeItem2 = NGUITools.AddChild(StoreItem2Pos, Resources.Load("UILocal/Prefabs/StoreIntegrateItemV2") as GameObject).GetComponent<StoreIntegrateItemV2>();

        StoreItemInit(storeItem1, 0, new EventDelegate.Callback(OnStoreItem1BtnClick));
        StoreItemInit(storeItem2, 1, new EventDelegate.Callback(OnStoreItem2BtnClick));

        StoreItemList.Add(storeItem1);
        StoreItemList.Add(storeItem2);
        GameApp.Instance.MsgHandler.Listener.OnBuySystemUnlockItem = OnBuyItem;

    }

    /// <summary>
    /// Fills one store item from itemInfo[idx]. The click callback is attached only when attribute
    /// InfoID*100 + 2 + idx is 0 and the level has reached m_OpenLevel; for example, InfoID 7 with
    /// idx 1 checks 703. Otherwise activityMask stays on and no handler is added. The embedded card
    /// button sends its click to the same callback.
    /// </summary>
    private void StoreItemInit(StoreIntegrateItemV2 itemScr,int idx, EventDelegate.Callback btnCB)
    {
        MainUIGeneral.AddUIButtonSoundPlayer(itemScr.button.gameObject, MainUIGeneral.SoundAgree);
        itemScr.titleLabel.text = CommonData.Instance.TranslatedString(CommonData.Instance.SystemUnlockTable.Data[InfoID].itemInfo[idx].m_ItemNameID);
        // Money type 1 shows iconName[1] and type 2 shows iconName[0]; any other type gets an
        // empty 1×1 sprite.
        itemScr.coinSprite.spriteName = CommonData.Instance.SystemUnlockTable.Data[InfoID].itemInfo[idx].m_ItemMoneyType == 1 ? iconName[1] : CommonData.Instance.SystemUnlockTable.Data[InfoID].itemInfo[idx].m_ItemMoneyType == 2 ? iconName[0] : "";
        itemScr.coinSprite.width = CommonData.Instance.SystemUnlockTable.Data[InfoID].itemInfo[idx].m_ItemMoneyType == 1 ? (int)iconSize[1].x : CommonData.Instance.SystemUnlockTable.Data[InfoID].itemInfo[idx].m_ItemMoneyType == 2 ? (int)iconSize[0].x : 1;
        itemScr.coinSprite.height = CommonData.Instance.SystemUnlockTable.Data[InfoID].itemInfo[idx].m_ItemMoneyType == 1 ? (int)iconSize[1].y : CommonData.Instance.SystemUnlockTable.Data[InfoID].itemInfo[idx].m_ItemMoneyType == 2 ? (int)iconSize[0].y : 1;
        itemScr.coinSprite.gameObject.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
        itemScr.price.text = CommonData.Instance.SystemUnlockTable.Data[InfoID].itemInfo[idx].m_ItemPrice.ToString();
        itemScr.amount.text = CommonData.Instance.SystemUnlockTable.Data[InfoID].itemInfo[idx].m_ItemCount.ToString();
        itemScr.activityLabel.text = CommonData.Instance.TranslatedString(CommonData.Instance.SystemUnlockTable.Data[InfoID].itemInfo[idx].m_ItemDisCount);
        
        // Stays true when the item cannot be bought, either because it was already bought or
        // because the level is too low; the card button below then gets no handler.
        bool hasGetAndCanGet = true;
        if (GameApp.Instance.SelfData.GetAttrValue(PlayerData.PlayerAttr.Kind.systemUnlock, InfoID * 100 + 2 + idx) == 0 && GameApp.Instance.SelfData.Level >= CommonData.Instance.SystemUnlockTable.Data[InfoID].m_OpenLevel)
        {
            EventDelegate.Add(itemScr.Button.onClick, btnCB);
            itemScr.activityMask.enabled = false;
            hasGetAndCanGet = false;
        }
        else
            itemScr.activityMask.enabled = true;
        


        CardButton cardBtn = NGUITools.AddChild(itemScr.cardButtonPos, Resources.Load("UILocal/Prefabs/CardButton") as GameObject).GetComponent<CardButton>();
        if (cardBtn != null)
        {
            CardButton.Property buttonProp = new CardButton.Property();
            buttonProp.card = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SystemUnlockTable.Data[InfoID].itemInfo[idx].m_ItemID, false);
            buttonProp.enableState = CardEnable.Normal;
            buttonProp.isUsing = false;
            buttonProp.sortType = SortType.Rank;
            buttonProp.isLockShow = false;
            cardBtn.ShowCardButton(buttonProp, false);
            cardBtn.EnableSurpassPoint(false);
            // The card button's default handlers are turned off and cleared, so tapping the card
            // only triggers the purchase callback.
            cardBtn.dontAddCardButtonEvent = true;
            UIButton btn = cardBtn.GetComponent<UIButton>();
            btn.onClick.Clear();
            if (hasGetAndCanGet == false)
                EventDelegate.Add(btn.onClick, btnCB);
        }
 
        // Moves the item and all its children to the Default layer.
        itemScr.Button.gameObject.layer = LayerMask.NameToLayer("Default");
        foreach (Transform t in itemScr.gameObject.GetComponentsInChildren<Transform>())
        {
            t.gameObject.layer = itemScr.gameObject.layer;
        }
    }

    /// <summary>
    /// Sends the claim request only; the result arrives at OnGetReward.
    /// </summary>
    private void OnGetBtnClick()
    {
        GameApp.Instance.MsgHandler.GetSystemUnlockReward(InfoID);
    }

    /// <summary>
    /// Opens the purchase check for item 0 with its table values.
    /// </summary>
    private void OnStoreItem1BtnClick()
    {
        ShowBuyCheck(CommonData.Instance.SystemUnlockTable.Data[InfoID].itemInfo[0].m_ItemID, CommonData.Instance.SystemUnlockTable.Data[InfoID].itemInfo[0].m_ItemPrice, CommonData.Instance.SystemUnlockTable.Data[InfoID].itemInfo[0].m_ItemMoneyType, 0);
    }

    /// <summary>
    /// Same as item 1, using index 1.
    /// </summary>
    private void OnStoreItem2BtnClick()
    {
        ShowBuyCheck(CommonData.Instance.SystemUnlockTable.Data[InfoID].itemInfo[1].m_ItemID, CommonData.Instance.SystemUnlockTable.Data[InfoID].itemInfo[1].m_ItemPrice, CommonData.Instance.SystemUnlockTable.Data[InfoID].itemInfo[1].m_ItemMoneyType, 1);
    }

    /// <summary>
    /// Shows the card seller dialog. Its first action rechecks funds when the player confirms,
    /// reading the price from the table: money type 1 is compared with GoldCoin and type 2 with
    /// SilverCoin. For example, price 300 with GoldCoin 250 opens ShowBuyGoldMsgBox and sends
    /// nothing. The second action is the empty cancel.
    /// </summary>
    private void ShowBuyCheck(int CardID, int price, int MoneyType, int idx)
    {
        Card c = MainUIGeneral.GenerateDefaultCard(CardID, false);

        UIMessageBoxInfo infoBoxInfo = new UIMessageBoxInfo();
        infoBoxInfo.title = CommonData.Instance.TranslatedString(5110021);
        infoBoxInfo.infomation = c.Info.Name;
        string apStr = null;
        // Introduction text comes from the appearance table, keyed by the card's InfoID.
        apStr = CommonData.Instance.TranslatedString(CommonData.Instance.CardAppearanceTable.Data[c.InfoID].Introduction);
        infoBoxInfo.okString = CommonData.Instance.TranslatedString(5040288);

        UIMessageBox.ShowCardpeddler(infoBoxInfo, gameObject.GetComponent<UIPanel>(), MoneyType, price.ToString(), apStr, CardID,
            new System.Action[]
                {
                    delegate()
                    {
                        bool noMoney = false;
                        if (CommonData.Instance.SystemUnlockTable.Data[InfoID].itemInfo[idx].m_ItemMoneyType == 1)
                        {
                            if (CommonData.Instance.SystemUnlockTable.Data[InfoID].itemInfo[idx].m_ItemPrice > GameApp.Instance.SelfData.GoldCoin)
                            {
                                ShowBuyGoldMsgBox();
                                noMoney = true;
                            }
                        }
                        else if (CommonData.Instance.SystemUnlockTable.Data[InfoID].itemInfo[idx].m_ItemMoneyType == 2)
                        {
                            if (CommonData.Instance.SystemUnlockTable.Data[InfoID].itemInfo[idx].m_ItemPrice > GameApp.Instance.SelfData.SilverCoin)
                            {
                                Main.Instance.topFrame.BuyMoneyMessage(null);
                                noMoney = true;
                            }
                        }
                        if (!noMoney)
                            GameApp.Instance.MsgHandler.BuySystemUnlockItem(InfoID,idx);
                    },
                    delegate()
                    {
                    }
                   
                }
            );
    }

    /// <summary>
    /// Acts only on ErrorCode.None; other error codes change nothing and show nothing. It masks the
    /// item at _idx and clears its Button handlers, subtracts the price locally from the matching
    /// currency, refreshes the top frame and shows the success box.
    /// </summary>
    private void OnBuyItem(WebMsg msg)
    {
        BuySystemUnlockItem result = msg as BuySystemUnlockItem;
        if (result.ErrorCode == ErrorCode.None)
        {
            StoreItemList[result._idx].activityMask.enabled = true;
            StoreItemList[result._idx].Button.onClick.Clear();
            if (CommonData.Instance.SystemUnlockTable.Data[InfoID].itemInfo[result._idx].m_ItemMoneyType == 1)
            {
                // The deduction happens locally so the top frame can show the new balance right
                // away.
                GameApp.Instance.SelfData.GoldCoin -= CommonData.Instance.SystemUnlockTable.Data[InfoID].itemInfo[result._idx].m_ItemPrice;
            }
            if (CommonData.Instance.SystemUnlockTable.Data[InfoID].itemInfo[result._idx].m_ItemMoneyType == 2)
            {
                GameApp.Instance.SelfData.SilverCoin -= CommonData.Instance.SystemUnlockTable.Data[InfoID].itemInfo[result._idx].m_ItemPrice;
            }
            Main.Instance.topFrame.Refresh();
            ShowBuyItemFinish(true);
        }
    }

    /// <summary>
    /// The ok flag picks between two message ids; this class only passes true. It also sends a
    /// usage record.
    /// </summary>
    private void ShowBuyItemFinish(bool ok)
    {
        GameSoundManager.Instance.PlayOneShot("Sound/UI/UI_Cash_3", Vector3.zero);
        UIMessageBoxInfo infoBoxInfo = new UIMessageBoxInfo();
        infoBoxInfo.title = CommonData.Instance.TranslatedString(5000031);
        infoBoxInfo.infomation = MainUIGeneral.FormatString(ok ? 5001120 : 5001121);
        infoBoxInfo.okString = CommonData.Instance.TranslatedString(5000014);

        UIMessageBox.Show(infoBoxInfo, Main.Instance.topFrame.PagePanel, (System.Action)null);
        UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.GuildMainPage, UIButtonRecordTable.buttonName.buySystemUnlockItem);
    }
    /// <summary>
    /// Pressing OK opens the gold purchase flow; cancel has no action.
    /// </summary>
    private void ShowBuyGoldMsgBox()
    {
        UIMessageBoxInfo infoBoxInfo = new UIMessageBoxInfo();
        infoBoxInfo.title = CommonData.Instance.TranslatedString(5000031);
        infoBoxInfo.infomation = MainUIGeneral.FormatString(5001111);
        infoBoxInfo.okString = CommonData.Instance.TranslatedString(5000014);
        infoBoxInfo.cancelBtnstring = CommonData.Instance.TranslatedString(5000023);

        UIMessageBox.Show(infoBoxInfo, Main.Instance.topFrame.PagePanel,
             delegate()
             {
                 Main.Instance.topFrame.BuyGoldMessage(null);

             }
            ,null);
    }

    /// <summary>
    /// Plays the scale tween backwards and destroys the popup when it ends. OnShowRewardBoxFinish
    /// clears onFinished, so after a claim only SelfDestory is left here.
    /// </summary>
    private void OnCloseBtnClick()
    {
        EventDelegate.Add(ts.onFinished, new EventDelegate.Callback(SelfDestory));
        ts.PlayReverse();
    }

    /// <summary>
    /// Applies rewards only when ErrorCode is None and _result is true. Each reward is added to
    /// SelfData and to info. Type 1 adds SilverCoin, 2 GoldCoin, 3 IncreaseExp, 4 ticket, 5 only
    /// lists the item in info, 6 adds PVP points by ID, and 7 adds pvpPoint[4]. It then marks the
    /// row as claimed and hides the popup to show the reward box.
    /// </summary>
    private void OnGetReward(WebMsg msg)
    {
        GetSystemUnlockReward result = msg as GetSystemUnlockReward;
        if (result.ErrorCode == ErrorCode.None)
        {
            if (result._result)
            {
                GameSoundManager.Instance.PlayOneShot("Sound/UI/UI_Tacky_prompt", Vector3.zero);
                info = new BigPvpRewardInfo();
                rGetBtn.gameObject.SetActive(false);
                int kind = CommonData.Instance.SystemUnlockTable.Data[InfoID].m_Reward1Type;
                if (kind == 1)
                {
                    GameApp.Instance.SelfData.SilverCoin += CommonData.Instance.SystemUnlockTable.Data[InfoID].m_Reward1Count;
                    info.Coin += CommonData.Instance.SystemUnlockTable.Data[InfoID].m_Reward1Count;
                }
                else if(kind == 2)
                {
                    GameApp.Instance.SelfData.GoldCoin += CommonData.Instance.SystemUnlockTable.Data[InfoID].m_Reward1Count;
                    info.Gold += CommonData.Instance.SystemUnlockTable.Data[InfoID].m_Reward1Count;
                }
                else if (kind == 3)
                {
                    GameApp.Instance.SelfData.IncreaseExp(CommonData.Instance.SystemUnlockTable.Data[InfoID].m_Reward1Count);
                    info.Exp += CommonData.Instance.SystemUnlockTable.Data[InfoID].m_Reward1Count;
                }
                else if (kind == 4)
                {
                    // Type 4 adds to ticket.
                    GameApp.Instance.SelfData.ticket += CommonData.Instance.SystemUnlockTable.Data[InfoID].m_Reward1Count;
                    info.Ticket += CommonData.Instance.SystemUnlockTable.Data[InfoID].m_Reward1Count;
                }
                else if (kind == 5)
                {
                    // Item rewards change no local counter; they only go into info slot 0 for
                    // display.
                    info.ItemID[0] = CommonData.Instance.SystemUnlockTable.Data[InfoID].m_Reward1ID;
                    info.ItemCount[0] = CommonData.Instance.SystemUnlockTable.Data[InfoID].m_Reward1Count;
                }
                else if (kind == 6)
                {
                    int id = CommonData.Instance.SystemUnlockTable.Data[InfoID].m_Reward1ID;
                    if (id == 1)
                    {
                        GameApp.Instance.SelfData.pvpPoint[1] += CommonData.Instance.SystemUnlockTable.Data[InfoID].m_Reward1Count;
                        info.OneByOneCoin += CommonData.Instance.SystemUnlockTable.Data[InfoID].m_Reward1Count;
                    }
                    else if (id == 2)
                    {
                        GameApp.Instance.SelfData.pvpPoint[2] += CommonData.Instance.SystemUnlockTable.Data[InfoID].m_Reward1Count;
                        info.ExpeditionCoin += CommonData.Instance.SystemUnlockTable.Data[InfoID].m_Reward1Count;
                    }
                    else if (id == 3)
                    {
                        GameApp.Instance.SelfData.pvpPoint[3] += CommonData.Instance.SystemUnlockTable.Data[InfoID].m_Reward1Count;
                        info.MoneyMoneyCoin += CommonData.Instance.SystemUnlockTable.Data[InfoID].m_Reward1Count;
                    }
                    else if (id == 4)
                    {
                        // Reward ID 4 maps to pvpPoint[5], because index 4 is used by type 7.
                        GameApp.Instance.SelfData.pvpPoint[5] += CommonData.Instance.SystemUnlockTable.Data[InfoID].m_Reward1Count;
                        info.RealTimeCoin += CommonData.Instance.SystemUnlockTable.Data[InfoID].m_Reward1Count;
                    }
                }
                else if (kind == 7)
                {
                    GameApp.Instance.SelfData.pvpPoint[4] += CommonData.Instance.SystemUnlockTable.Data[InfoID].m_Reward1Count;
                    info.GuildCoin += CommonData.Instance.SystemUnlockTable.Data[InfoID].m_Reward1Count;
                }

                // Second reward, with the same rules; an item goes into info slot 1.
                kind = CommonData.Instance.SystemUnlockTable.Data[InfoID].m_Reward2Type;
                if (kind == 1)
                {
                    GameApp.Instance.SelfData.SilverCoin += CommonData.Instance.SystemUnlockTable.Data[InfoID].m_Reward2Count;
                    info.Coin += CommonData.Instance.SystemUnlockTable.Data[InfoID].m_Reward2Count;
                }
                else if (kind == 2)
                {
                    GameApp.Instance.SelfData.GoldCoin += CommonData.Instance.SystemUnlockTable.Data[InfoID].m_Reward2Count;
                    info.Gold += CommonData.Instance.SystemUnlockTable.Data[InfoID].m_Reward2Count;
                }
                else if (kind == 3)
                {
                    GameApp.Instance.SelfData.IncreaseExp(CommonData.Instance.SystemUnlockTable.Data[InfoID].m_Reward2Count);
                    info.Exp += CommonData.Instance.SystemUnlockTable.Data[InfoID].m_Reward2Count;
                }
                else if (kind == 4)
                {
                    GameApp.Instance.SelfData.ticket += CommonData.Instance.SystemUnlockTable.Data[InfoID].m_Reward2Count;
                    info.Ticket += CommonData.Instance.SystemUnlockTable.Data[InfoID].m_Reward2Count;
                }
                else if (kind == 5)
                {
                    info.ItemID[1] = CommonData.Instance.SystemUnlockTable.Data[InfoID].m_Reward2ID;
                    info.ItemCount[1] = CommonData.Instance.SystemUnlockTable.Data[InfoID].m_Reward2Count;
                }
                else if (kind == 6)
                {
                    int id = CommonData.Instance.SystemUnlockTable.Data[InfoID].m_Reward2ID;
                    if (id == 1)
                    {
                        GameApp.Instance.SelfData.pvpPoint[1] += CommonData.Instance.SystemUnlockTable.Data[InfoID].m_Reward2Count;
                        info.OneByOneCoin += CommonData.Instance.SystemUnlockTable.Data[InfoID].m_Reward2Count;
                    }
                    else if (id == 2)
                    {
                        GameApp.Instance.SelfData.pvpPoint[2] += CommonData.Instance.SystemUnlockTable.Data[InfoID].m_Reward2Count;
                        info.ExpeditionCoin += CommonData.Instance.SystemUnlockTable.Data[InfoID].m_Reward2Count;
                    }
                    else if (id == 3)
                    {
                        GameApp.Instance.SelfData.pvpPoint[3] += CommonData.Instance.SystemUnlockTable.Data[InfoID].m_Reward2Count;
                        info.MoneyMoneyCoin += CommonData.Instance.SystemUnlockTable.Data[InfoID].m_Reward2Count;
                    }
                    else if (id == 4)
                    {
                        GameApp.Instance.SelfData.pvpPoint[5] += CommonData.Instance.SystemUnlockTable.Data[InfoID].m_Reward2Count;
                        info.RealTimeCoin += CommonData.Instance.SystemUnlockTable.Data[InfoID].m_Reward2Count;
                    }
                }
                else if (kind == 7)
                {
                    GameApp.Instance.SelfData.pvpPoint[4] += CommonData.Instance.SystemUnlockTable.Data[InfoID].m_Reward2Count;
                    info.GuildCoin += CommonData.Instance.SystemUnlockTable.Data[InfoID].m_Reward2Count;
                }

                Main.Instance.topFrame.Refresh();
                rNotFinishSprite.spriteName = "kf_title_p20";
                // The reward box opens only after the reverse tween ends.
                HideBoxAndShowReward();
                Tip.SetActive(false);
				StaterManager.Instance.SetTypeStaterValue(new StaterManager.Type[]{StaterManager.Type.SystemUnlockReward});
                Main.Instance.mainPage.refreshLevelOpenBtn_sfx();
            }
        }
    }

    /// <summary>
    /// onFinished is cleared first so no earlier callback, such as SelfDestory, runs when this
    /// reverse finishes.
    /// </summary>
    private void HideBoxAndShowReward()
    {
        ts.onFinished.Clear();
        EventDelegate.Set(ts.onFinished, new EventDelegate.Callback(ShowRewardBox));
        ts.PlayReverse();
    }

    /// <summary>
    /// Spawns the reward box on the top frame's page panel and gives it info and
    /// OnShowRewardBoxFinish. It moves the box and its children to the Default layer and sends a
    /// usage record.
    /// </summary>
    private void ShowRewardBox()
    {
        DragRewardBox dragRewardBox = NGUITools.AddChild(Main.Instance.topFrame.PagePanel.gameObject, Resources.Load("UILocal/Prefabs/DragRewardBox") as GameObject).GetComponent<DragRewardBox>();
        dragRewardBox.SetRewardInfo(info, Main.Instance.topFrame.PagePanel.gameObject, 0, OnShowRewardBoxFinish);
        dragRewardBox.gameObject.layer = LayerMask.NameToLayer("Default");
        foreach (Transform t in dragRewardBox.gameObject.GetComponentsInChildren<Transform>())
        {
            t.gameObject.layer = dragRewardBox.gameObject.layer;
        }
        UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.SystemUnLockBox, UIButtonRecordTable.buttonName.getSystemUnlockReward);
    }
    /// <summary>
    /// Clears onFinished so the forward play cannot trigger ShowRewardBox again, then scales the
    /// popup back in.
    /// </summary>
    private void OnShowRewardBoxFinish()
    {
        ts.onFinished.Clear();
        ts.PlayForward();
    }

    /// <summary>
    /// Order matters: the blur is restored before the caller's callback runs, and the object is
    /// destroyed last.
    /// </summary>
    private void SelfDestory()
    {
        ParentBlur.SetActive(true);
        if (BoxTweenScaleCallBack != null)
            BoxTweenScaleCallBack();
        Destroy(this.gameObject);
    }
}
