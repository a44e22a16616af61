/*
 * Dialog for buying silver with gold in batches: the player picks a number of purchases and sees
 * the gold cost, silver total and today's count. Each purchase is priced from a table indexed by
 * purchases made today plus the number chosen, so the price can change per purchase. Plus and
 * Minus move chooseCount and call refreshCountLabel, which adds or removes that purchase and
 * recomputes maxCount. Holding a button repeats the step from Update. The creator must call
 * signCallBack and set Okfunction; writePurchaseMessage lists results, resets and shows an effect.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;


public class purchaseSilverChooseCount : MonoBehaviour
{
    public UIButton minusBtn;
    public UIButton PlusBtn;
    public UIButton okBtn;
    public UIButton cancelBtn;
    public UILabel ChooseCountLabel;
    public UILabel spendGoldLabel;
    public UILabel buySilverLabel;
    public UILabel getSilverLabel;
    public UILabel title;
    public UILabel info;
    public UILabel OkBtnLabel;
    public UILabel CancelBtnLabel;
    public UILabel todayCountLabel;

    /// <summary>
    /// Run by Ok only when at least one purchase is chosen.
    /// </summary>
    public System.Action Okfunction;
    public EventDelegate.Callback Cancelfunction;

    /// <summary>
    /// Highest chooseCount that Plus can reach, set by refreshCountLabel and afterBuyRefresh.
    /// minCount stays at its default of 0 in this class, so Minus stops at 0.
    /// </summary>
    private int maxCount;
    private int minCount;
    private bool plusLongPress;
    private bool minusLongPress;
    /// <summary>
    /// Seconds a held button has built up toward its next repeat step in Update.
    /// </summary>
    private float plus_LongPressTime;
    private float minus_LongPressTime;

    public int chooseCount;
    /// <summary>
    /// Running gold cost and silver amount of the chosen purchases; refreshCountLabel changes them
    /// one purchase at a time.
    /// </summary>
    private int spendGold;
    private int buySilver;
    private int initValue;
    /// <summary>
    /// Passed to refreshCountLabel as changeValue, to add or subtract one purchase's price and
    /// silver.
    /// </summary>
    private int plusValue = 1;
    private int minusValue = -1;

    /// <summary>
    /// Compared with the MainpageBuyCoin setting to decide whether CheckVIPandGold shows the VIP
    /// prompts.
    /// </summary>
    public int dataID;
    GameObject sfx;

    public ScrollPanel scrollPanel;
    private AllTip NoTip;
    // Use this for initialization
    void Start()
    {
        NormalShop normalShop = CommonData.Instance.NormalShopTable.GetNormalShopData(CommonData.Instance.GameSettings.MainpageBuyCoin);
        int count = PlayerData.Instance.dailyPurchaseCount[normalShop.ID];

        // Each button must carry at least two UIButtonMessageEx components. The first becomes a 1
        // s long-press trigger that starts auto-repeat; the second becomes a release trigger that
        // stops it.
        UIButtonMessageEx[] plusMessage = PlusBtn.gameObject.GetComponents<UIButtonMessageEx>();
        plusMessage[0].functionName = "Plus_LongPress";
        plusMessage[0].trigger = UIButtonMessageEx.Trigger.OnLongPress;
        plusMessage[0].longPressDuration = 1f;
        plusMessage[1].functionName = "Plus_Release";
        plusMessage[1].trigger = UIButtonMessageEx.Trigger.OnRelease;
        UIButtonMessageEx[] minusMessage = minusBtn.gameObject.GetComponents<UIButtonMessageEx>();
        minusMessage[0].functionName = "Minus_LongPress";
        minusMessage[0].trigger = UIButtonMessageEx.Trigger.OnLongPress;
        minusMessage[0].longPressDuration = 1f;
        minusMessage[1].functionName = "Minus_Release";
        minusMessage[1].trigger = UIButtonMessageEx.Trigger.OnRelease;
        // With initValue at its default of 0, this call leaves spendGold and buySilver unchanged.
        // It only computes maxCount and fills the labels, with adjustValue 1 pricing the next
        // purchase.
        refreshCountLabel(initValue, 1);

        // Any BlurObj below this object is flagged as belonging to a message box.
        BlurObj blur = this.gameObject.GetComponentInChildren<BlurObj>();
        if (blur)
        { 
            blur.IsMessageBox = true;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // While a button is held, each frame adds its time, and a step fires once more than 0.05 s
        // has built up. At 60 fps that is every 4th frame, about 15 steps a second, and at most
        // one step per frame.
        if (plusLongPress)
        {
            plus_LongPressTime += Time.deltaTime;
        }
        if (plus_LongPressTime > 0.05f)
        {
            plus_LongPressTime = 0;
            Plus();
        }
        if (minusLongPress)
        {
            minus_LongPressTime += Time.deltaTime;
        }
        if (minus_LongPressTime > 0.05f)
        {
            minus_LongPressTime = 0;
            Minus();
        }
    }

    /// <summary>
    /// Does nothing when zero purchases are chosen or no callback is set; the dialog is not
    /// destroyed here.
    /// </summary>
    void Ok()
    {
        if (Okfunction != null && this.chooseCount > 0)
        {
            Okfunction();
        }
    }

    /// <summary>
    /// Runs the cancel callback before destroying the dialog, so the callback can still read its
    /// fields.
    /// </summary>
    void Cancel()
    {
        if (this.gameObject != null)
        {
            if (Cancelfunction != null)
            {
                Cancelfunction();
            }
            if (this.gameObject)
            {
                Object.Destroy(this.gameObject);
            }
        }
    }

    /// <summary>
    /// Must be called by whoever opens the dialog, because Start does not register the click
    /// handlers.
    /// </summary>
    public void signCallBack()
    {
        EventDelegate.Add(minusBtn.onClick, Minus);
        EventDelegate.Add(PlusBtn.onClick, Plus);
        EventDelegate.Add(okBtn.onClick, Ok);
        EventDelegate.Add(cancelBtn.onClick, Cancel);
    }

    void Plus()
    {
        // Below the cap the purchase is added and priced with adjustValue 0, because chooseCount
        // already includes it.
        if (chooseCount < maxCount)
        {
            chooseCount++;
            refreshCountLabel(plusValue, 0);
        }
        else if (Game.GameApp.Instance.SelfData.IsClickBtn == false)
        {
            // At the cap, the click flag blocks repeats during the cooldown, CheckVIPandGold
            // explains why no more can be added, and Plus_Release stops a held button from
            // reopening the prompt.
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnTopFrameClickCD();

            CheckVIPandGold(spendGold);
            Plus_Release();
        }
    }

    void Plus_LongPress()
    {
        plusLongPress = true;
    }

    void Plus_Release()
    {
        plusLongPress = false;
    }

    void Minus()
    {
        if (chooseCount > minCount)
        {
            // The removed purchase is priced with adjustValue 1, since chooseCount has already
            // dropped: going from 3 to 2 subtracts table entry count + 3.
            chooseCount--;
            refreshCountLabel(minusValue, 1);
        }
    }

    void Minus_LongPress()
    {
        minusLongPress = true;
    }

    void Minus_Release()
    {
        minusLongPress = false;
    }

    /// <summary>
    /// Temporarily counts one more purchase, so the lookup at count + chooseCount gives the price
    /// of the next purchase. totalGold is a copy of spendGold, so the field itself is unchanged.
    /// </summary>
    void CheckVIPandGold(int totalGold)
    {
        chooseCount++;
        NormalShop normalShop = CommonData.Instance.NormalShopTable.GetNormalShopData(CommonData.Instance.GameSettings.MainpageBuyCoin);
        int count = PlayerData.Instance.dailyPurchaseCount[normalShop.ID];
        int spendGoldCount = CommonData.Instance.MoreNumTable.GetMoreNumData(normalShop.Price)[count + chooseCount];
        totalGold += spendGoldCount;

        // Not enough gold for the extra purchase: the OK button closes this dialog, pops to the
        // root page and opens the coin store page.
        if (Game.GameApp.Instance.SelfData.GoldCoin < totalGold)
        {
            UIMessageBox.Show(this.gameObject.GetComponent<UIPanel>(),
                 CommonData.Instance.TranslatedString(5000031),
                                      CommonData.Instance.TranslatedString(5001111),
                                      CommonData.Instance.TranslatedString(8000001),
                    () =>
                    {
                        GameObject.Destroy(this.gameObject);
                        UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.MainPage, UIButtonRecordTable.buttonName.enterStoreCoinSelectPage, false);
                        Main.Instance.PageManager.PopPagesTo(0);
                        Main.Instance.PageManager.PushPage("StoreCoinSelectPage");
                    },
                                          CommonData.Instance.TranslatedString(5000661),
                    () =>
                    {

                    }
                        );
        }
        else if (dataID == CommonData.Instance.GameSettings.MainpageBuyCoin && chooseCount > maxCount)
        {
            // Gold suffices but the extra purchase passes maxCount. If a next VIP level exists,
            // the player is pointed to the store; otherwise an OK-only box is shown.
            VipEntry vipEntry = CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel + 1];
            if (vipEntry != null)
            {
                UIMessageBox.Show(this.gameObject.GetComponent<UIPanel>(),
                 CommonData.Instance.TranslatedString(5000031),
                                                MainUIGeneral.FormatString(8000029),
                    CommonData.Instance.TranslatedString(8000023),
                    () =>
                    {
                        GameObject.Destroy(this.gameObject);
                        UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.MainPage, UIButtonRecordTable.buttonName.enterStoreCoinSelectPage, false);
                        Main.Instance.PageManager.PopPagesTo(0);
                        Main.Instance.PageManager.PushPage("StoreCoinSelectPage");
                    },
                                          CommonData.Instance.TranslatedString(5000661),
                    () =>
                    {

                    }
                        );
            }
            else if (vipEntry == null)
            {
                var msgBoxInfo = new UIMessageBoxInfo();
                msgBoxInfo.title = CommonData.Instance.TranslatedString(5000031);
                msgBoxInfo.infomation = CommonData.Instance.TranslatedString(5000686);
                msgBoxInfo.okString = CommonData.Instance.TranslatedString(5000014);
                UIMessageBox.Show(msgBoxInfo, this.gameObject.GetComponent<UIPanel>(), (System.Action)null);
            }
        }
        // Undoes the temporary increment, so every branch leaves chooseCount as it was.
        chooseCount--;
    }

    /// <summary>
    /// changeValue +1 or -1 adds or removes one purchase, and 0 only refreshes; adjustValue lines
    /// the table index up with that purchase. Example: with 2 bought today and chooseCount just
    /// raised to 1, adjust 0 adds entry 3 to spendGold and one batch of silver to buySilver.
    /// </summary>
    void refreshCountLabel(int changeValue, int adjustValue)
    {
        NormalShop normalShop = CommonData.Instance.NormalShopTable.GetNormalShopData(CommonData.Instance.GameSettings.MainpageBuyCoin);
        int count = PlayerData.Instance.dailyPurchaseCount[normalShop.ID];

        int eachPopupBuySilver = normalShop.Amount;
        int needGold = (CommonData.Instance.MoreNumTable.GetMoreNumData(normalShop.Price)[count + chooseCount + adjustValue]);
        spendGold += needGold * changeValue;

        //若vip数据生效, 则改动maxCount值 
        maxCount = CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].maxCoinPurchase - count;
        // maxCount starts as the purchases left under the VIP daily cap. If the gold left after
        // spendGold is below the same table entry used above, maxCount is pinned to chooseCount so
        // Plus stops.
        int remainGold = (int)GameApp.Instance.SelfData.GoldCoin - spendGold;
        if (remainGold < CommonData.Instance.MoreNumTable.GetMoreNumData(normalShop.Price)[count + chooseCount + adjustValue])
        {
            maxCount = chooseCount;
        }

        buySilver += eachPopupBuySilver * changeValue;

        ChooseCountLabel.text = chooseCount.ToString();
        spendGoldLabel.text = spendGold.ToString();
        buySilverLabel.text = buySilver.ToString();
        todayCountLabel.text = string.Format(MainUIGeneral.FormatString(5001807), count, CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].maxCoinPurchase);
        // Today's count turns red once it equals the VIP cap.
        if (count == CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].maxCoinPurchase)
        {
            todayCountLabel.color = Color.red;
        }

        // Minus is disabled when zero purchases are chosen.
        if (chooseCount <= 0)
        {
            minusBtn.isEnabled = false;
        }
        else
        {
            minusBtn.isEnabled = true;
        }
    }

    /// <summary>
    /// Clears the selection after a purchase and reads dailyPurchaseCount again for the labels and
    /// the remaining cap. Unlike refreshCountLabel, it does not lower maxCount for the gold left.
    /// </summary>
    void afterBuyRefresh()
    {
        spendGold = 0;
        buySilver = 0;
        chooseCount = 0;
        NormalShop normalShop = CommonData.Instance.NormalShopTable.GetNormalShopData(CommonData.Instance.GameSettings.MainpageBuyCoin);
        int count = PlayerData.Instance.dailyPurchaseCount[normalShop.ID];

        int eachPopupBuySilver = normalShop.Amount;
        int needGold = (CommonData.Instance.MoreNumTable.GetMoreNumData(normalShop.Price))[count + 1];

        //若vip数据生效, 则改动maxCount值
        maxCount = CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].maxCoinPurchase - count;

        ChooseCountLabel.text = chooseCount.ToString();
        spendGoldLabel.text = spendGold.ToString();
        buySilverLabel.text = buySilver.ToString();
        todayCountLabel.text = string.Format(MainUIGeneral.FormatString(5001807), count, CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].maxCoinPurchase);
        if (count == CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].maxCoinPurchase)
        {
            todayCountLabel.color = Color.red;
        }

        if (chooseCount <= 0)
        {
            minusBtn.isEnabled = false;
        }
        else
        {
            minusBtn.isEnabled = true;
        }
    }

    /// <summary>
    /// Adds one message row per record, each holding the silver that one purchase gave.
    /// </summary>
    public void writePurchaseMessage(List<int> records)
    {
        NormalShop normalShop = CommonData.Instance.NormalShopTable.GetNormalShopData(CommonData.Instance.GameSettings.MainpageBuyCoin);
        int count = PlayerData.Instance.dailyPurchaseCount[normalShop.ID];

        int eachPopupBuySilver = normalShop.Amount;

        for (int i = 0; i < records.Count; i++)
        {
            var pam = NGUITools.AddChild(scrollPanel.ObjParent, Resources.Load("UILocal/Prefabs/purchaseSilverMessage") as GameObject).GetComponent<purchaseSilverMessage>();
            pam.gameObject.name = "message_" + (count + i).ToString();
            // dailyPurchaseCount is taken to already include these purchases, so record i is
            // purchase count - records.Count + i + 1. With 5 bought and 3 records, the rows use
            // entries 3, 4 and 5.
            int needGold = (CommonData.Instance.MoreNumTable.GetMoreNumData(normalShop.Price))[count + 1 + i - records.Count];

            // When a record exceeds one batch, the first format also gets the multiple from
            // integer division, e.g. 3000 silver from 1000-silver batches gives 3.
            if (records[i] > eachPopupBuySilver)
            {
                pam.label.text = string.Format(MainUIGeneral.FormatString(5001804), needGold, records[i] / eachPopupBuySilver, records[i]);
            }
            else
            {
                pam.label.text = string.Format(MainUIGeneral.FormatString(5001805), needGold, records[i]);
            }
        }
        // Enabling the grid lays out the new rows.
        scrollPanel.ObjParent.GetComponent<UIGrid>().enabled = true;

        afterBuyRefresh();
        int gotSilverNum = 0;
        for (int i = 0; i < records.Count; i++)
        {
            gotSilverNum += records[i];
        }
        // The result effect shows the silver total of all records. It can be dismissed by a press
        // only after 75 frames, when couldDestroy is set.
        sfx = NGUITools.AddChild(this.gameObject, Resources.Load("UILocal/SFX/silver_result_sfx") as GameObject);
        sfx.GetComponent<silver_result_sfx>().Label.text = CommonData.Instance.TranslatedString(5001806);
        sfx.GetComponent<silver_result_sfx>().countLabel.text = gotSilverNum.ToString();
        CDaemon.CallAfterFrames(75, () =>
                {
                    sfx.GetComponent<silver_result_sfx>().couldDestroy = true;
                }
                );
    }
}
