/*
 * Drives one guild development row: its level and progress come from accumulated exp, and a donate
 * button opens a popup of three donation cards. setItem stores the row data and the guild level
 * from the parent GuildMainPage. RefreshUI derives the level with GetFunLevel and shows progress
 * between that level's lower and upper exp thresholds, or a locked panel when the guild level is
 * below OpenLevel. A card calls RunDonate, which sends the request and routes the response to
 * OnGetGuildDonate. On success that handler applies the reward locally, increments the per-row and
 * shared counters, and refreshes the row and the popup, closing the popup once the row is maxed or
 * the shared limit is reached.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Game;

public class GuildDonateItem : MonoBehaviour
{
    /// <summary>
    /// Static, so one count is shared by every row and every card; GetDonateReward adds one per
    /// successful donation, and it is compared against GameSettings.GuildDonateTimes to allow or
    /// block donating.
    /// </summary>
    static public int CanDonateTimes = 0;

    [SerializeField]
    private UILabel GuildFunName;
    [SerializeField]
    private UILabel GuildDonateTimes;
    [SerializeField]
    private UILabel GuildDonateMoney;
    [SerializeField]
    private UILabel GuildDonateProcess;
    [SerializeField]
    private UISprite GuildDonateBar;
    [SerializeField]
    private UISprite GuildDonateBGBar;
    [SerializeField]
    private GameObject NeedPanel;
    [SerializeField]
    private GameObject UsePanel;
    [SerializeField]
    private UILabel NeedFunName;
    [SerializeField]
    private UILabel NeedFunInfo;
    [SerializeField]
    private UILabel NeedEffectInfo;

    [SerializeField]
    private GameObject btn;
    [SerializeField]
    private UILabel btnName;
    [SerializeField]
    private UISprite btnBG;
    [SerializeField]
    private GameObject ProcessBar;

    //get script data
    public GameObject parent;

    [SerializeField]
    private UILabel UseTimesInfo;
    [SerializeField]
    private UILabel UTipInfo;
    [SerializeField]
    private UILabel NTipInfo;

    //================================================

    public GuildTable.GuildDonateData data;

    /// <summary>
    /// Silver amount sent with each request, recomputed in SetRefreshDataUseFunLevel from nowTimes.
    /// </summary>
    int donateMoney;
    /// <summary>
    /// totalExp is the cumulative exp that ends the current level and floorTotalExp the one that
    /// starts it; the progress shown is the part of nowExp between them.
    /// </summary>
    int totalExp;
    int floorTotalExp;
    /// <summary>
    /// nowTimes counts this row's successful donations and selects the price multiplier; nowExp is
    /// the row's total exp, from which its level is derived.
    /// </summary>
    public int nowTimes;
    public int nowExp;
    public int getGuildLevel;

    /// <summary>
    /// Once nowExp reaches this, RefreshUI treats the row as maxed: it shows the max text, fills
    /// the bar, hides the button and sets isMax.
    /// </summary>
    int getMaxTotalExp;

    int checkFunLevel;

    /// <summary>
    /// Re-entry guard for RefreshUI: it is set when a refresh starts and cleared one frame later,
    /// so any RefreshUI call in between is ignored.
    /// </summary>
    bool doRefresh = false;

    /// <summary>
    /// Last level seen; 0 means none yet, so the first computed level is stored without playing the
    /// level-up effect.
    /// </summary>
    int checkLvUpLevel = 0;

    GuildDonateExpItem.choiceType donateType;

    private string catagory = "GuildMainPage";
    /// <summary>
    /// The row whose data.ID equals this is the guild itself: its tip text is fixed and its derived
    /// level is written back to GuildMainPage.GuildLevel.
    /// </summary>
    private int GUILDID = 10001; //公會ID
    //------------------
    private GameObject choiceContent;
    /// <summary>
    /// These refer to widgets inside the popup and are assigned each time ShowGuildDonateContents
    /// builds it.
    /// </summary>
    private GameObject choiceClose;
    private UILabel choiceTitle;
    private UILabel choiceFunName;
    private UILabel choiceProcessValue;
    private UISprite BGBar;
    private UISprite PBar;
    private UILabel choiceDonateCount;

    private GameObject choiceItemPanel;
    private WidgetsCollector choiceCollector;

    private GameObject JumpUpExpPoint;
    private GameObject LvUpSfxPoint;

    private bool canUseClickDonate = true;

    public bool isMax = false;

    /// <summary>
    /// Holds the three cards of the open popup; CloseChoice sets it to null, and OnGetGuildDonate
    /// checks for that before refreshing them.
    /// </summary>
    private List<GameObject> choiceItemList = new List<GameObject>();

    void Start()
    {
        SetupBtn(btn, "Interaction");
        SetupInfo();
    }

    private void SetupInfo()
    {
        btnName.text = CommonData.Instance.TranslatedString(5061028);
    }

    void Update()
    {

    }

    /// <summary>
    /// Must run before RefreshUI, which reads data, and parent must already hold a GuildMainPage.
    /// The max exp is the table entry at MaxLV - 1, the amount that GetFunLevel turns into level
    /// MaxLV.
    /// </summary>
    public void setItem(GuildTable.GuildDonateData setData)
    {
        data = setData;
        getGuildLevel = parent.GetComponent<GuildMainPage>().GuildLevel;
        getMaxTotalExp = CommonData.Instance.MoreNumTable.Data[data.TotalExp][data.MaxLV - 1];

        RefreshUI();
    }

    private void CloseUI()
    {
        UsePanel.SetActive(false);
        NeedPanel.SetActive(false);
    }

    /// <summary>
    /// Walks down from the given level to the highest index whose threshold nowExp meets, and the
    /// level is that index plus one. Take thresholds of 100, 300 and 600 at indexes 1 to 3, larger
    /// ones above, and MaxLV 10: nowExp 350 is below every entry from 10 down to 3 and meets 300 at
    /// index 2, so the level is 3. nowExp 50 walks down to index 1 and stops there because level -
    /// 1 is 0, giving level 1. Reaching the entry at index 10 keeps the level at 10, and index 0 is
    /// never compared.
    /// </summary>
    void GetFunLevel(int level)
    {
        if (nowExp < CommonData.Instance.MoreNumTable.Data[data.TotalExp][level])
        {
            if (level - 1 > 0)
            {
                GetFunLevel(level - 1);
            }
            else
            {
                checkFunLevel = level;
            }
        }
        else
        {
            if (level != 10)
            {
                checkFunLevel = level + 1;
            }
            else
            {
                checkFunLevel = level;
            }
        }
    }

    /// <summary>
    /// Shows the button only while the shared count is under the limit, and always hides the
    /// GuildDonateTimes label.
    /// </summary>
    public void CheckTimes()
    {
        btn.SetActive(false);
        if (CanDonateTimes < GameSettings.Instance.GuildDonateTimes)
        {
            btn.SetActive(true);
        }
        GuildDonateTimes.enabled = false;
    }

    //設置按鈕在外部控制是否可以點擊
    public void SetBtnStatus(bool value)
    {
        btn.SetActive(value);
    }

    /// <summary>
    /// 更新星象數據併刷新界面
    /// </summary>
    public void UpdateData()
    {
        getGuildLevel = parent.GetComponent<GuildMainPage>().GuildLevel;
        RefreshUI();
    }

    void CheckBGStatus()
    {
    }

    /// <summary>
    /// The collider is re-enabled on every call, even one dropped by the guard below. On an
    /// unlocked row it recomputes level and price, then shows progress in one of three states (no
    /// exp, in progress, maxed) and the skill tip; on a locked row it shows the requirement panel.
    /// In both cases it then updates the parent's shared donation count label.
    /// </summary>
    void RefreshUI()
    {
        // repair button can not use and show this button is should not pass event bug
        btn.GetComponent<BoxCollider>().enabled = true;

        if (doRefresh == false)
        {
            doRefresh = true;

            CloseUI();
            // The row unlocks once the guild level is at least data.OpenLevel.
            if (getGuildLevel >= data.OpenLevel)
            {
                SetRefreshDataUseFunLevel();

                //slider value
                GuildDonateBar.enabled = false;
                ProcessBar.SetActive(false);

                //GuildDonateProcess
                if (nowExp != 0)
                {
                    int getExp = nowExp - floorTotalExp;

                    // Progress is measured within the current level. With a floor of 300, a total
                    // of 600 and nowExp 350, the label reads 50 / 300 and the bar fills about one
                    // sixth of the background width, truncated to whole pixels; at exactly the
                    // floor the bar is hidden rather than drawn with width zero.
                    if (nowExp < getMaxTotalExp)
                    {
                        CheckTimes();
                        float getPercentage = (nowExp - floorTotalExp) / (float)(totalExp - floorTotalExp);

                        int getMinusTotalExp = totalExp - floorTotalExp;
                        GuildDonateProcess.text = getExp + " / " + getMinusTotalExp;

                        if (getExp == 0)
                        {
                            GuildDonateBar.enabled = false;
                        }
                        else
                        {
                            int sliderWidth = (int)(GuildDonateBGBar.width * getPercentage);
                            GuildDonateBar.width = (int)(GuildDonateBGBar.width * getPercentage);

                            GuildDonateBar.enabled = true;
                        }

                        ProcessBar.SetActive(true);
                    }
                    else
                    {
                        // Maxed: the label shows the total exp with a translated max marker, the
                        // bar is full, and the button is hidden even if donations remain.
                        GuildDonateTimes.enabled = false;
                        GuildDonateProcess.text = nowExp + " / " + CommonData.Instance.TranslatedString(5000210);

                        isMax = true;

                        ProcessBar.SetActive(true);
                        GuildDonateBar.width = GuildDonateBGBar.width;
                        GuildDonateBar.enabled = true;

                        btn.SetActive(false);
                    }
                }
                else
                {
                    // With no exp yet, the label shows 0 against the first level's total and the
                    // bar stays hidden.
                    CheckTimes();
                    GuildDonateProcess.text = nowExp + " / " + totalExp;

                    ProcessBar.SetActive(true);
                }

                //check bg
                CheckBGStatus();

                UseTimesInfo.text = CommonData.Instance.TranslatedString(5061112);
                UseTimesInfo.enabled = false;

                //title
                if (data.ID == GUILDID)
                {
                    UTipInfo.text = CommonData.Instance.TranslatedString(5061111);
                    NTipInfo.text = CommonData.Instance.TranslatedString(5061111);
                }
                else
                {
                    var info = CommonData.Instance.SkillLvTable.GetLvInfo(data.Effect, checkFunLevel);

                    UTipInfo.text = CommonData.Instance.TranslatedSkillTip(info);
                    NTipInfo.text = CommonData.Instance.TranslatedSkillTip(info);
                }

                // fix Dictionary guild develop UI label bug
                UTipInfo.color = Color.white;
                NTipInfo.color = Color.white;

                UsePanel.SetActive(true);
            }
            else
            {
                //need func
                NeedFunName.text = CommonData.Instance.TranslatedString(data.Name);
                // Locked: the requirement text is formatted with OpenLevel, and both tips show the
                // level-1 skill tip in gray, reset to white once the row unlocks.
                NeedFunInfo.text = string.Format(MainUIGeneral.FormatString(5061031), data.OpenLevel);
                NeedPanel.SetActive(true);

                NeedEffectInfo.text = CommonData.Instance.TranslatedString(5061030);

                //title
                var info = CommonData.Instance.SkillLvTable.GetLvInfo(data.Effect, 1);

                UTipInfo.text = CommonData.Instance.TranslatedSkillTip(info);
                UTipInfo.color = Color.gray;
                NTipInfo.text = CommonData.Instance.TranslatedSkillTip(info);
                NTipInfo.color = Color.gray;
            }

            //check donate            
            if (parent != null)
            {
                // Writes the shared count against the limit into the parent page's label, so
                // whichever row refreshes last sets it.
                parent.GetComponent<GuildMainPage>().GuildDonateCount.text = (CommonData.Instance.TranslatedString(5061112) + "  " + CanDonateTimes + " / " + GameSettings.Instance.GuildDonateTimes);
            }
            CDaemon.CallAfterFrames(1, delegate
            {
                doRefresh = false;
            });
        }
    }

    /// <summary>
    /// Sets checkFunLevel, the level label, the level's exp bounds and the next donation price, in
    /// that order; RefreshUI relies on all of them right after the call.
    /// </summary>
    void SetRefreshDataUseFunLevel()
    {
        GetFunLevel(data.MaxLV);

        if (checkLvUpLevel == 0)
        {
            checkLvUpLevel = checkFunLevel;
        }
        else
        {
            // A changed level plays the level-up effect only while the popup exists, since
            // LvUpSfxPoint belongs to it; Unity's object test is false once the popup has been
            // destroyed.
            if (checkLvUpLevel != checkFunLevel)
            {
                //check lv up anim
                if (choiceContent)
                {
                    ShowLvUp(LvUpSfxPoint);
                }
                checkLvUpLevel = checkFunLevel;
            }
        }

        GuildFunName.text = CommonData.Instance.TranslatedString(data.Name) + " LV" + checkFunLevel;

        if (data.ID == GUILDID)
        {
            // Pushes the guild row's level into the page so other rows compare their OpenLevel
            // against it.
            parent.GetComponent<GuildMainPage>().GuildLevel = checkFunLevel;
            parent.GetComponent<GuildMainPage>().UpdateDonateItem();
        }

        totalExp = CommonData.Instance.MoreNumTable.Data[data.TotalExp][checkFunLevel];

        // Level 1 starts from 0 exp; higher levels start at the previous level's threshold.
        if (checkFunLevel > 1)
        {
            floorTotalExp = CommonData.Instance.MoreNumTable.Data[data.TotalExp][checkFunLevel - 1];
        }
        else
        {
            floorTotalExp = 0;
        }

        //converted by base donate exp
        donateMoney = GameSettings.Instance.GuildSilverDonate(2);

        // The price is the base silver price scaled by the table entry at nowTimes + 1 in units of
        // 1/10000: a base of 1000 and an entry of 12000 give 1.2 × 1000 = 1200, with fractions cut
        // off by the int cast.
        float percentage = CommonData.Instance.MoreNumTable.Data[300002][nowTimes + 1];
        percentage /= 10000;

        float convertMoney = percentage * donateMoney;

        donateMoney = (int)convertMoney;

        GuildDonateMoney.text = donateMoney.ToString();
    }

    private void SetupBtn(GameObject button, string courseNumber)
    {
        UIButton uiButton = button.GetComponent<UIButton>();
        uiButton.onClick.Clear();
        EventDelegate.Add(uiButton.onClick, OnBtnClick);
        MainUIGeneral.AddCourseButton(button, catagory, courseNumber);

        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);

        //connect double click button press prevention between UICamera and UIButton
        MainUIGeneral.AddDoubleClickPreventer(button);
    }

    /// <summary>
    /// Same wiring as the other overload but with a caller-given handler and the
    /// "BountyChallengePage" course category; used for the popup's close button.
    /// </summary>
    private void SetupBtn(GameObject button, string courseNumber, EventDelegate.Callback cb)
    {
        UIButton uiButton = button.GetComponent<UIButton>();
        uiButton.onClick.Clear();
        EventDelegate.Add(uiButton.onClick, cb);
        MainUIGeneral.AddCourseButton(button, "BountyChallengePage", courseNumber);

        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);

        //connect double click button press prevention between UICamera and UIButton
        MainUIGeneral.AddDoubleClickPreventer(button);
    }

    void OnBtnClick()
    {
        GameObject src = UIButton.current.gameObject;
        OnBtnClicked(src);
    }

    /// <summary>
    /// Passes the same shared click lock and course step as the cards, then opens the popup only
    /// while the shared count is under the limit, otherwise showing the limit message.
    /// </summary>
    public void OnBtnClicked(GameObject src)
    {
        if (Game.GameApp.Instance.SelfData.IsClickBtn == false)
        {
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();

            CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());

            if (src == btn)
            {
                if (canUseClickDonate)
                {
                    if (CanDonateTimes < GameSettings.Instance.GuildDonateTimes)
                    {
                        ShowGuildDonateContents();
                    }
                    else
                    {
                        UIMessageBox.Show(parent.GetComponent<GuildMainPage>().PagePanel, CommonData.Instance.TranslatedString(5002111), CommonData.Instance.TranslatedString(5090109), CommonData.Instance.TranslatedString(5000014), null);
                    }
                }
                else
                {
                    // 銀錢不足 直接跳轉到 點金商店
                    UIMessageBox.Show(Main.Instance.topFrame.PagePanel, 5020008, 5063130, 5000608, new System.Action(EnterStoreBuyMoneyPage), 5000661, null);
                }
            }
        }
    }

    public void EnterStoreBuyMoneyPage()
    {
        Main.Instance.topFrame.BuyMoneyMessage(RefreshUI);
    }

    // 自動跳轉點金商店
    private void ShowTopBuyMone()
    {
        Main.Instance.topFrame.BuyMoneyMessage(RefreshUI);
    }

    /// <summary>
    /// Replaces the listener's OnGetGuildDonate with this row's handler, so the response goes to
    /// the row that sent last. The request carries the computed silver amount, the row id and the
    /// enum value of the chosen type.
    /// </summary>
    public void RunDonate(GuildDonateExpItem.choiceType cType)
    {
        donateType = cType;
        Game.GameApp.Instance.MsgHandler.Listener.OnGetGuildDonate = OnGetGuildDonate;
        Game.GameApp.Instance.MsgHandler.GetGuildDonate(donateMoney, data.ID, (int)donateType);
    }

    /// <summary>
    /// Builds the popup from the page's prefab under its panel and scales it from 0.01 to full size
    /// over 0.2 seconds. Each call creates a new popup and a new card list.
    /// </summary>
    private void ShowGuildDonateContents()
    {
        choiceContent = NGUITools.AddChild(parent.GetComponent<GuildMainPage>().PagePanel.gameObject, parent.GetComponent<GuildMainPage>().guildDonateContentsPref);
        choiceContent.transform.localPosition = Vector3.zero;
        choiceContent.transform.localScale = Vector3.one * 0.01f;

        TweenScale.Begin(choiceContent, 0.2f, Vector3.one);

        //設定細節
        choiceCollector = choiceContent.GetComponent<WidgetsCollector>();
        // The collector's slots 0 to 9 are read by fixed position, so the prefab's collects order
        // must match these indexes and types.
        choiceClose = choiceCollector.collects[0] as GameObject;
        choiceTitle = (choiceCollector.collects[1] as GameObject).GetComponent<UILabel>();
        choiceFunName = (choiceCollector.collects[2] as GameObject).GetComponent<UILabel>();
        choiceProcessValue = (choiceCollector.collects[3] as GameObject).GetComponent<UILabel>();
        BGBar = (choiceCollector.collects[4] as GameObject).GetComponent<UISprite>();
        PBar = (choiceCollector.collects[5] as GameObject).GetComponent<UISprite>();
        choiceDonateCount = (choiceCollector.collects[6] as GameObject).GetComponent<UILabel>();
        choiceItemPanel = choiceCollector.collects[7] as GameObject;

        JumpUpExpPoint = choiceCollector.collects[8] as GameObject;

        LvUpSfxPoint = choiceCollector.collects[9] as GameObject;

        // The function name is copied from GuildFunName, so SetRefreshDataUseFunLevel must have
        // run before this.
        SetupChoiceInfo();

        SetupBtn(choiceClose, "choiceClose", CloseChoice);

        SetupProcess();

        choiceItemList = new List<GameObject>();
        choiceItemList.Clear();

        SetupItemUI(GuildDonateExpItem.choiceType.GuildSilverDonate);
        SetupItemUI(GuildDonateExpItem.choiceType.GuildGoldDonate);
        SetupItemUI(GuildDonateExpItem.choiceType.GuildRichDonate);
    }

    private void SetupChoiceInfo()
    {
        choiceTitle.text = CommonData.Instance.TranslatedString(5090104);
        choiceFunName.text = GuildFunName.text;
        choiceDonateCount.text = CommonData.Instance.TranslatedString(5090105) + "  " + CanDonateTimes + " / " + GameSettings.Instance.GuildDonateTimes;
    }

    private void SetupProcess()
    {
        //GuildDonateProcess
        if (nowExp != 0)
        {
            int getExp = nowExp - floorTotalExp;

            if (nowExp < getMaxTotalExp)
            {
                float getPercentage = (nowExp - floorTotalExp) / (float)(totalExp - floorTotalExp);

                int getMinusTotalExp = totalExp - floorTotalExp;
                choiceProcessValue.text = getExp + " / " + getMinusTotalExp;

                if (getExp == 0)
                {
                    PBar.enabled = false;
                }
                else
                {
                    int sliderWidth = (int)(BGBar.width * getPercentage);
                    PBar.width = (int)(BGBar.width * getPercentage);

                    PBar.enabled = true;
                }
            }
            else
            {
                choiceProcessValue.text = nowExp + " / " + CommonData.Instance.TranslatedString(5000210);

                isMax = true;

                PBar.width = BGBar.width;
                PBar.enabled = true;
            }
        }
        else
        {
            PBar.enabled = false;

            choiceProcessValue.text = nowExp + " / " + totalExp;
        }
    }

    /// <summary>
    /// The card's parent is set before SetupType, so that when the card is clicked its calls can
    /// find this row's GuildDonateItem component.
    /// </summary>
    private void SetupItemUI(GuildDonateExpItem.choiceType ctype)
    {
        GameObject item = NGUITools.AddChild(choiceItemPanel, parent.GetComponent<GuildMainPage>().guildDonateExpItemPref);

        GuildDonateExpItem expItem = item.GetComponent<GuildDonateExpItem>();
        expItem.parent = gameObject;
        expItem.SetupType(ctype);

        choiceItemList.Add(item);
    }

    /// <summary>
    /// Shrinks the popup over 0.3 seconds and destroys it slightly earlier through Invoke, which
    /// finds CloseChoice by its string name, so renaming the method breaks this.
    /// </summary>
    public void RunCloseChoice()
    {
        TweenScale.Begin(choiceContent, 0.3f, Vector3.zero);

        Invoke("CloseChoice", 0.275f);
    }

    /// <summary>
    /// After this, choiceItemList is null. Calling it twice still works, because a null list is
    /// skipped.
    /// </summary>
    public void CloseChoice()
    {
        if (choiceItemList != null)
            choiceItemList.Clear();
        choiceItemList = null;
        if (choiceContent != null)
            Destroy(choiceContent);
    }

    /// <summary>
    /// Closes the popup before showing the limit box, so the box is not left behind an open popup.
    /// </summary>
    public void ShowDonateLimitMsg()
    {
        CloseChoice();

        UIMessageBox.Show(parent.GetComponent<GuildMainPage>().PagePanel, CommonData.Instance.TranslatedString(5002111), CommonData.Instance.TranslatedString(5090109), MainUIGeneral.FormatString(5000014), null);
    }

    /// <summary>
    /// The response is cast to GetGuildDonate, and _result decides between applying the donation
    /// and showing a failure box.
    /// </summary>
    private void OnGetGuildDonate(WebMsg msg)
    {
        Game.GetGuildDonate getGuildDonate = msg as Game.GetGuildDonate;
        if (getGuildDonate._result)
        {
            // The reward is applied before RefreshUI so that the new exp, level, counts and next
            // price are what get displayed; RefreshUI also sets isMax when the row has reached its
            // maximum.
            GetDonateReward(donateType);

            //refresh top
            Main.Instance.topFrame.Refresh();

            RefreshUI();

            //get choice refresh
            //close choice content

            if (isMax)
            {
                CloseChoice();
            }
            else
            {
                // While donations remain, the popup stays open and its title, count, progress and
                // each card's affordability are refreshed against the reduced coins; otherwise it
                // closes.
                if (CanDonateTimes < GameSettings.Instance.GuildDonateTimes)
                {

                    SetupChoiceInfo();

                    SetupProcess();

                    if (choiceItemList != null && choiceItemList.Count > 0)
                    {

                        foreach (GameObject item in choiceItemList)
                        {
                            item.GetComponent<GuildDonateExpItem>().RefreshUI();
                        }
                    }
                }
                else
                {
                    CloseChoice();
                }
            }
        }
        else
        {
            UIMessageBox.Show(parent.GetComponent<GuildMainPage>().PagePanel, CommonData.Instance.TranslatedString(5002111), CommonData.Instance.TranslatedString(506011), MainUIGeneral.FormatString(5000014), null);
        }
    }

    /// <summary>
    /// Mirrors the server result on the client: exp from index 0 is added, the coin reward from
    /// index 1 goes to pvpPoint[4], and the price from index 2 is taken from silver for Silver and
    /// from gold for Gold and Rich. Each case also shows the gained exp at the popup's jump point.
    /// </summary>
    private void GetDonateReward(GuildDonateExpItem.choiceType cType)
    {
        switch (cType)
        {
            case GuildDonateExpItem.choiceType.GuildSilverDonate:
                //set donate reward
                nowExp += GameSettings.Instance.GuildSilverDonate(0);

                Game.GameApp.Instance.SelfData.pvpPoint[4] += GameSettings.Instance.GuildSilverDonate(1);

                Game.GameApp.Instance.SelfData.SilverCoin -= GameSettings.Instance.GuildSilverDonate(2);

                ShowExp(JumpUpExpPoint, GameSettings.Instance.GuildSilverDonate(0));
                break;
            case GuildDonateExpItem.choiceType.GuildGoldDonate:
                //set donate reward
                nowExp += GameSettings.Instance.GuildGoldDonate(0);

                Game.GameApp.Instance.SelfData.pvpPoint[4] += GameSettings.Instance.GuildGoldDonate(1);

                Game.GameApp.Instance.SelfData.GoldCoin -= GameSettings.Instance.GuildGoldDonate(2);

                ShowExp(JumpUpExpPoint, GameSettings.Instance.GuildGoldDonate(0));
                break;
            case GuildDonateExpItem.choiceType.GuildRichDonate:
                //set donate reward
                nowExp += GameSettings.Instance.GuildRichDonate(0);

                Game.GameApp.Instance.SelfData.pvpPoint[4] += GameSettings.Instance.GuildRichDonate(1);

                Game.GameApp.Instance.SelfData.GoldCoin -= GameSettings.Instance.GuildRichDonate(2);

                ShowExp(JumpUpExpPoint, GameSettings.Instance.GuildRichDonate(0));
                break;
            default:
                break;
        }

        // Both counters advance even for the default case; nowTimes changes the next price, and
        // CanDonateTimes counts toward the shared limit.
        nowTimes += 1;
        CanDonateTimes += 1;

        if (parent != null)
        {
            // Lets the parent page redraw the currency display after the local deduction.
            parent.GetComponent<GuildMainPage>().RefreshCoin();
        }
    }

    //simple use jump ui for many
    private void ShowExp(GameObject pos, int JumpExp)
    {
        Window.Jump.ShowJumpLabel(pos, JumpExp);
    }

    private void ShowLvUp(GameObject pos)
    {
        Window.Jump.ShowLvUp(pos);
    }
}
