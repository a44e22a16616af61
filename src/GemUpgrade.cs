/*
 * Drives a screen that levels up a gem card, either by feeding it material cards and fragments for
 * silver or by buying one level with gold. Init loads the gem from the player's card album, fills
 * the scroll view with one button per material, and shows the VIP or normal button group. A click,
 * or repeated feeds while a button is held (timed in Update), goes through TotemAddExp, which
 * records the material in parallel id and count lists; the delete button undoes one feed. Each
 * change calls RefreshInfo to preview level, stats, cost and button state, and a successful server
 * enhance resets all pending state.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Game;


public class GemUpgrade : MonoBehaviour
{
    /// <summary>
    /// Static, so every instance shares it: CloseDelegate overwrites it, and OnCloseClick calls it
    /// if it is set.
    /// </summary>
    private static Action Close;

    public UILabel GemName;
    public TreasureBtn GemIcon;

    public UILabel Level;
    public UILabel LevelPlus;
    public UILabel Status1;
    public UILabel Status1Plus;
    public UILabel Status2;
    public UILabel Status2Plus;

    public UISlider ExpBar;
    public UILabel ExpPercentage1;
    public UILabel ExpPercentage2;
    public UILabel Slash;

    public UILabel VipGroupCost;
    public UILabel NormalGroupCost;

    public GameObject[] Status1Icons;
    public GameObject[] Status2Icons;

    public GameObject BagScrollView;
    public GameObject LevelMaxTip;

    public GameObject VipGroupEnhanceButtonBlocker;
    public GameObject VipGroupGoldEnhanceButtonBlocker;
    public GameObject NormalGroupEnhanceButtonBlocker;

    public GameObject VipButtonGroup;
    public GameObject NormalButtonGroup;

    public GameObject LevelUpSFX;


    /// <summary>
    /// Pending exp has two meanings. While AddLevel is 0, it is exp added on top of gemCard.Exp.
    /// Once AddLevel is above 0, it is progress into level Level + AddLevel. SetExpBar keeps it in
    /// that form, and it can go negative briefly after a delete.
    /// </summary>
    private int AddExp = 0;
    /// <summary>
    /// Raw sum of fed exp, never folded into levels; SetCost prices from it.
    /// </summary>
    private int TotalAddExp = 0;
    /// <summary>
    /// Number of levels the pending exp would gain beyond gemCard.Level.
    /// </summary>
    private int AddLevel = 0;

    private Game.Card gemCard;
    /// <summary>
    /// Card whose total power is compared before and after an enhance.
    /// </summary>
    private Game.Card selectedCard;

    private int _cost = 0;

    /// <summary>
    /// Material cards in button order; each button's name is its index in this list.
    /// </summary>
    private List<Game.Card> _MaterialCardList = new List<Game.Card>();
    /// <summary>
    /// UsedMatIDList and UsedMatAmountList are parallel: entry i counts how many times card ID i
    /// was fed. Fragments use their own pair of lists, keyed by InfoID. Both pairs are sent to
    /// EnhanceTotem.
    /// </summary>
    private List<string> UsedMatIDList = new List<string>();
    private List<int> UsedMatAmountList = new List<int>();
    private List<int> UsedFragmentIDList = new List<int>();
    private List<int> UsedFragmentAmountList = new List<int>();

    private UIPanel pagePanel;
    private UIPageManager pageManager;
    /// <summary>
    /// Hold timing for Update: seconds the current button has been held, and seconds since the last
    /// repeated feed.
    /// </summary>
    private float pressDuration = 0;
    private float AddGap = 0;
    /// <summary>
    /// Set once a hold has fed, so the click that ends that press does not feed again.
    /// </summary>
    private bool isLogPress = false;
    /// <summary>
    /// Button last pressed or clicked; TotemAddExp reads its name and its GemMatBtn.
    /// </summary>
    private GameObject _ClickedButton;


    /// <summary>
    /// Repeats feeds while _ClickedButton reports _isPressing, with shorter gaps the longer it is
    /// held: every 0.1 s after 1 s, every 0.05 s after 2 s, and every 0.01 s after 3 s. AddGap is
    /// reset after each feed and grows by one frame's deltaTime, so at most one feed happens per
    /// frame; at 60 fps the 0.01 s gap means one feed every frame.
    /// </summary>
    void Update()
    {
       if(_ClickedButton != null)
        {
            if(_ClickedButton.GetComponent<GemMatBtn>()._isPressing)
            {
                pressDuration += Time.deltaTime;
                // The branch above 5 s uses the same 0.01 s gap as the branch above 3 s.
                if(pressDuration > 5f)
                {
                    AddGap += Time.deltaTime;

                    if (AddGap >= 0.01f)
                    {
                        TotemAddExp();
                        AddGap = 0;
                    }
                }
                else if (pressDuration > 3f)
                {
                    AddGap += Time.deltaTime;

                    if (AddGap >= 0.01f)
                    {
                        TotemAddExp();
                        AddGap = 0;
                    }
                }
                else if(pressDuration >2f)
                {
                    AddGap += Time.deltaTime;

                    if (AddGap >= 0.05f)
                    {
                        TotemAddExp();
                        AddGap = 0;
                    }

                }
               else if (pressDuration > 1f)
                {
                    AddGap += Time.deltaTime;

                    if(AddGap >= 0.1f)
                    {
                        TotemAddExp();
                        AddGap = 0;
                        // Only this branch sets the flag, and any hold that goes past 2 s passes
                        // through it first.
                        isLogPress = true;
                    }
                    
                }
                
            }
            else
            {
                // Releasing resets the hold time, so the next hold again waits 1 s before
                // repeating.
                pressDuration = 0;
            }
        }
    }

    /// <summary>
    /// cardID must be a key of the player's CardAlbum; card is used only for the power comparison
    /// in OnEnhanceClick. Pending counters are zeroed before RefreshInfo, so the preview starts
    /// from the gem's current state.
    /// </summary>
    public void Init(Game.Card card,string cardID, UIPanel panel ,UIPageManager manager)
    {
        pagePanel = panel;
        pageManager = manager;
        gemCard = GameApp.Instance.SelfData.CardAlbum[cardID];
        selectedCard = card;

        AddExp = 0;
        TotalAddExp = 0;
        AddLevel = 0;
        _cost = 0;


        GemName.text = gemCard.Info.Name;
        GemIcon.SetCardInfo(gemCard, false);

        Level.text = CommonData.Instance.TranslatedString(5063532)+ gemCard.Level;
        LevelPlus.text = string.Empty;

        // Runs before SetGemStatus. This works here because AddLevel is 0, so SetGemPlusInfo only
        // clears the plus labels; with a level gain it would read icon states left from earlier.
        RefreshInfo();

        // SetCost has already written the cost of zero pending exp, which is also 0.
        VipGroupCost.text = "0";
        NormalGroupCost.text = "0";

        SetGemStatus(gemCard);



        // Old buttons must be removed before SetCardList adds new ones, because each new button is
        // named by its list index.
        ClearScrollView();
        _MaterialCardList = GetCardData();
        SetCardList();

        // Only one of the two button groups is shown, chosen by comparing the player's vipLevel
        // with GameSettings.GemSpecialUp. SetCost still fills both cost labels.
        if (GameApp.Instance.SelfData.vipLevel >= CommonData.Instance.GameSettings.GemSpecialUp)
        {
            VipButtonGroup.SetActive(true);
            NormalButtonGroup.SetActive(false);
        }
        else
        {
            VipButtonGroup.SetActive(false);
            NormalButtonGroup.SetActive(true);
        }

        UsedMatIDList.Clear();
        UsedMatAmountList.Clear();
        UsedFragmentIDList.Clear();
        UsedFragmentAmountList.Clear();
    }

    /// <summary>
    /// Shows the gem's first two non-zero stats, checked in the order health, skill, attack, int,
    /// each with its matching icon. For stats {0, 50, 0, 30}, the first scan stops at index 1 and
    /// the second, starting at 2, stops at 3. Each scan stops at index 3 even if that stat is 0. So
    /// if all stats are zero, or only one is non-zero, a row can show index 3 or repeat the same
    /// stat.
    /// </summary>
    private void SetGemStatus(Game.Card gemCard)
    {
        int[] status = new int[] { gemCard.HealthPoint, gemCard.SKillPoint, gemCard.AttackValue,gemCard.IntPoint};
        int[] statusName = new int[]{ 5000041 , 5000042 ,5000043, 5000044};

        // All eight icons are hidden first, so exactly one per row is active afterwards;
        // SetGemPlusInfo finds the shown stat from that icon.
        for(int i = 0; i < 4; i++)
        {
            Status1Icons[i].SetActive(false);
            Status2Icons[i].SetActive(false);
        }
        int counter = 0;
        while(status[counter] == 0)
        {
            if(counter < 3)
                counter++;
            else
            {
                break;
            }
        }
        Status1.text = CommonData.Instance.TranslatedString(statusName[counter]) + "："+ status[counter];
        Status1Plus.text = string.Empty;
        Status1Icons[counter].SetActive(true);


        // The second scan starts one past the first stat, unless the first stat was already the
        // last one.
        if(counter<3)
            counter++;

        while (status[counter] == 0)
        {
            if (counter < 3)
                counter++;
            else
            {
                break;
            }
        }
        
        Status2.text =  CommonData.Instance.TranslatedString(statusName[counter]) + "：" + status[counter];
        Status2Plus.text = string.Empty;
        Status2Icons[counter].SetActive(true);
    }

    /// <summary>
    /// Order matters: SetExpBar first normalizes AddExp and AddLevel, and the later steps read
    /// those values.
    /// </summary>
    private void RefreshInfo()
    {
        SetExpBar();
        SetGemPlusInfo();
        SetCost();
        CheckButtons();
    }

    /// <summary>
    /// Called from the server callback after an enhance succeeds. It re-reads the gem from the
    /// album by ID before anything else, so the level label, stats and exp bar below use the
    /// current card. It then plays the level-up effect and sound, resets pending exp, cost and
    /// used-material lists, and rebuilds the material buttons.
    /// </summary>
    private void RefreshAfterEnhanceSucceed()
    {
        // Cleared first because SetCardList below adds a fresh set of buttons.
        ClearScrollView();

        gemCard = GameApp.Instance.SelfData.CardAlbum[gemCard.ID];
        Level.text = CommonData.Instance.TranslatedString(5063532) + gemCard.Level;
        
        LevelUpSFX.SetActive(true);
        GameSoundManager.Instance.PlayOneShot("Sound/UI/UI_up_effect", Vector3.zero);
        // The level-up effect object is switched off again after 2 s.
        CDaemon.DelayCall(2, () =>
        {
            LevelUpSFX.SetActive(false);
        });
        AddExp = 0;
        TotalAddExp = 0;
        AddLevel = 0;
        _cost = 0;

        GemName.text = gemCard.Info.Name;
        GemIcon.SetCardInfo(gemCard, false);
        LevelPlus.text = string.Empty;

        RefreshInfo();

        VipGroupCost.text = "0";
        NormalGroupCost.text = "0";

        SetGemStatus(gemCard);

      

        _MaterialCardList = GetCardData();
        SetCardList();
        UsedMatIDList.Clear();
        UsedMatAmountList.Clear();
        UsedFragmentIDList.Clear();
        UsedFragmentAmountList.Clear();

    }



    /// <summary>
    /// Walks children from last to first because DestroyImmediate removes each one at once, which
    /// shifts later indices. A deferred Destroy would leave old buttons under the grid when the new
    /// ones are added.
    /// </summary>
    private void ClearScrollView()
    {
        int childrenCount = BagScrollView.transform.childCount;
        for (int i = childrenCount - 1; i >= 0; i--) { DestroyImmediate(BagScrollView.transform.GetChild(i).gameObject); }
    }

    /// <summary>
    /// Folds pending exp into whole preview levels and draws the bar. Example: Exp is 30, the
    /// current level needs 100 and the next needs 200, and 300 is fed. Since 30 + 300 ≥ 100, AddExp
    /// becomes 230 and AddLevel 1; since 230 ≥ 200, AddExp becomes 30 and AddLevel 2. The bar then
    /// shows 30 against the requirement at Level + 2. A requirement of 0 marks max level and stops
    /// every loop.
    /// </summary>
    private void SetExpBar()
    {
        #region AddExp > 0
        if (AddExp > 0)
        {
            if (AddLevel == 0)
            {
                // Only this first step adds gemCard.Exp, because at AddLevel 0 AddExp does not yet
                // include the exp the gem already has.
                if ((gemCard.Exp + AddExp) >= gemCard.RequiredExpByLevel(gemCard.Level + AddLevel) && gemCard.RequiredExpByLevel(gemCard.Level + AddLevel) != 0)
                {
                    if (AddLevel == 0)
                    {
                        AddExp = (AddExp + gemCard.Exp) - gemCard.RequiredExpByLevel(gemCard.Level + AddLevel);
                    }
                    AddLevel++;

                }

                while (AddExp >= gemCard.RequiredExpByLevel(gemCard.Level + AddLevel) && gemCard.RequiredExpByLevel(gemCard.Level + AddLevel) != 0)
                {
                    AddExp -= gemCard.RequiredExpByLevel(gemCard.Level + AddLevel);
                    AddLevel++;
                }
            }
            else
            {
                // With levels already pending, AddExp is progress into the preview level, so only
                // the repeating loop applies.
                while (AddExp >= gemCard.RequiredExpByLevel(gemCard.Level + AddLevel) && gemCard.RequiredExpByLevel(gemCard.Level + AddLevel) != 0)
                {
                    AddExp -= gemCard.RequiredExpByLevel(gemCard.Level + AddLevel);
                    AddLevel++;
                }
            }
        }
        #endregion
        #region AddExp <= 0     
        else
        {
            // After a delete, AddExp can drop below zero. Each step gives back one preview level
            // and adds that level's requirement. Example: Exp 30, requirement 100, AddLevel 1 and
            // AddExp 10 (80 fed). Removing 50 gives -40, then AddLevel 0 and -40 + 100 - 30 = 30,
            // which is the 30 still fed.
            while (AddLevel > 0 && AddExp < 0)
            {
                AddLevel--;
                if (AddLevel == 0)
                {
                    // At AddLevel 0 the gem's own exp is taken back out, so AddExp again means exp
                    // added on top of it.
                    AddExp += gemCard.RequiredExpByLevel(gemCard.Level + AddLevel) - gemCard.Exp;
                }
                else
                {
                    AddExp += gemCard.RequiredExpByLevel(gemCard.Level + AddLevel);
                }
            }
        }
        #endregion
        //bar fill amounts
        float temof = 0;
        // A zero requirement at the preview level means max level: the bar is full and the numbers
        // are hidden.
        if (gemCard.RequiredExpByLevel(gemCard.Level + AddLevel) == 0)
        {
            Slash.text = "MAX";
            ExpPercentage1.text = string.Empty;
            ExpPercentage2.text = string.Empty;
            ExpBar.value = 1;
        }
        else
        {
            Slash.text = "/";
            if (AddLevel == 0)
            {
                // Both the fill and the number below include the gem's own exp only while no level
                // is pending, matching the meaning of AddExp.
                temof = (float)(gemCard.Exp + AddExp) / gemCard.RequiredExpByLevel(gemCard.Level + AddLevel);
            }
            else
            {
                temof = (float)AddExp / gemCard.RequiredExpByLevel(gemCard.Level + AddLevel);
            }

            if (AddLevel == 0)
            {
                ExpPercentage1.text = (gemCard.Exp + AddExp).ToString();
            }
            else
            {
                ExpPercentage1.text = AddExp.ToString();
            }

            ExpPercentage2.text = gemCard.RequiredExpByLevel(gemCard.Level + AddLevel).ToString();

            ExpBar.value = temof;
        }
    }


    /// <summary>
    /// Shows how much each of the two displayed stats would rise at the preview level. It works out
    /// which stat each row shows from the icon SetGemStatus left active, so SetGemStatus must have
    /// run for the current gem. It then subtracts the gem's current value from the stat at Level +
    /// AddLevel.
    /// </summary>
    private void SetGemPlusInfo()
    {
        if (AddLevel != 0)
        {
            int counter = 0;
            // If no icon is active, the scan ends at index 3 and the int stat is used.
            while (!Status1Icons[counter].activeSelf)
            {
                if (counter < 3)
                {
                    counter++;
                }
                else
                {
                    break;
                }
            }

            int tempPoint = 0;

            switch (counter)
            {
                case 0:
                    tempPoint = gemCard.HealthPointByLevel(gemCard.Level + AddLevel) - gemCard.HealthPoint;
                    break;
                case 1:
                    tempPoint = gemCard.SKillPointByLevel(gemCard.Level + AddLevel) - gemCard.SKillPoint;
                    break;
                case 2:
                    tempPoint = gemCard.AttackValueByLevel(gemCard.Level + AddLevel) - gemCard.AttackValue;
                    break;
                case 3:
                    tempPoint = gemCard.IntPointByLevel(gemCard.Level + AddLevel) - gemCard.IntPoint;
                    break;
            }
            Status1Plus.text = "+"+tempPoint;

            counter = 0;
            while (!Status2Icons[counter].activeSelf)
            {
                if (counter < 3)
                {
                    counter++;
                }
                else
                {
                    break;
                }
            }

            tempPoint = 0;
            switch (counter)
            {
                case 0:
                    tempPoint = gemCard.HealthPointByLevel(gemCard.Level + AddLevel) - gemCard.HealthPoint;
                    break;
                case 1:
                    tempPoint = gemCard.SKillPointByLevel(gemCard.Level + AddLevel) - gemCard.SKillPoint;
                    break;
                case 2:
                    tempPoint = gemCard.AttackValueByLevel(gemCard.Level + AddLevel) - gemCard.AttackValue;
                    break;
                case 3:
                    tempPoint = gemCard.IntPointByLevel(gemCard.Level + AddLevel) - gemCard.IntPoint;
                    break;
            }
            Status2Plus.text = "+" + tempPoint;
            LevelPlus.text = "+" + AddLevel;
        }
        else
        {
            Status1Plus.text = string.Empty;
            Status2Plus.text = string.Empty;
            LevelPlus.text = string.Empty;
        }
    }

    /// <summary>
    /// Silver cost is pending exp times GemUpMoney(0), with exp capped at RequiredExpFromNowToMax
    /// so feeding past max costs nothing extra. Example: 500 exp fed, 300 to max and a rate of 2
    /// give a cost of 600. Both group labels get the same text and turn red when the cost exceeds
    /// the player's SilverCoin.
    /// </summary>
    private void SetCost()
    {
        int exp2MAX = gemCard.RequiredExpFromNowToMax;
        if (TotalAddExp > exp2MAX)
        {
            _cost = exp2MAX * CommonData.Instance.GameSettings.GemUpMoney(0); ;
        }
        else
        {
            _cost = TotalAddExp * CommonData.Instance.GameSettings.GemUpMoney(0);
        }

        VipGroupCost.text = _cost.ToString();
        NormalGroupCost.text = _cost.ToString();
        if (_cost > GameApp.Instance.SelfData.SilverCoin)
        {
            VipGroupCost.color = Color.red;
            NormalGroupCost.color = Color.red;
        }
        else
        {
            VipGroupCost.color = Color.white;
            NormalGroupCost.color = Color.white;
        }
    }

    /// <summary>
    /// The blockers cover the enhance buttons while nothing is pending; the gold button's blocker
    /// is not changed here.
    /// </summary>
    private void CheckButtons()
    {
        if (AddExp <= 0 && AddLevel == 0)
        {
            VipGroupEnhanceButtonBlocker.SetActive(true);
            NormalGroupEnhanceButtonBlocker.SetActive(true);
        }
        else
        {
            VipGroupEnhanceButtonBlocker.SetActive(false);
            NormalGroupEnhanceButtonBlocker.SetActive(false);
        }
    }

    /// <summary>
    /// Creates one button per material in list order and names it by its index. TotemAddExp and
    /// OnDeleteMatClick parse that name back into _MaterialCardList, so names and list must stay in
    /// step. The prefab's first UIButtonMessageEx is routed to OnGemMatClick and its second to
    /// OnGemMatPress by method name, so component order and those names matter. UIDragScrollView
    /// lets drags on a button scroll the view.
    /// </summary>
    private void SetCardList()
    {
        for(int i = 0; i < _MaterialCardList.Count ; i++)
        {
            GameObject TempBtn = NGUITools.AddChild(BagScrollView, Resources.Load("UILocal/Prefabs/GemMatBtn") as GameObject);
            TempBtn.name = i.ToString();
            TempBtn.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);          
            TempBtn.AddComponent<UIDragScrollView>();
            TempBtn.GetComponent<GemMatBtn>().SetCardInfo(_MaterialCardList[i]);
            TempBtn.GetComponents<UIButtonMessageEx>()[0].target = this.gameObject;
            TempBtn.GetComponents<UIButtonMessageEx>()[0].functionName = "OnGemMatClick";
            TempBtn.GetComponents<UIButtonMessageEx>()[1].target = this.gameObject;
            TempBtn.GetComponents<UIButtonMessageEx>()[1].functionName = "OnGemMatPress";
            EventDelegate.Add(TempBtn.GetComponent<GemMatBtn>().DeleteBtn.onClick, OnDeleteMatClick);
            MainUIGeneral.AddUIButtonSoundPlayer(TempBtn, MainUIGeneral.SoundSgear);         
        }

        // Lays out the grid once, after all buttons exist.
        BagScrollView.GetComponent<UIGrid>().Reposition();
    }

    /// <summary>
    /// Adds one use of a card ID: increments its count if the ID is already listed, otherwise
    /// appends the ID with a count of 1, keeping both lists the same length.
    /// </summary>
    private void AddUsedMatList(string MatID)
    {
        bool exist = false;
        int counter = 0;
        foreach (string CardID in UsedMatIDList)
        {
            if (MatID == CardID)
            {
                UsedMatAmountList[counter]++;
                exist = true;
                break;
            }
            counter++;
        }

        if(!exist)
        {
            UsedMatIDList.Add(MatID);
            UsedMatAmountList.Add(1);
        }
    }

    /// <summary>
    /// Same bookkeeping as AddUsedMatList, but for fragments keyed by InfoID.
    /// </summary>
    private void AddUsedFragmentList(int FragmentID)
    {
        bool exist = false;
        int counter = 0;
        foreach (int CardID in UsedFragmentIDList)
        {
            if (FragmentID == CardID)
            {
                UsedFragmentAmountList[counter]++;
                exist = true;
                break;
            }
            counter++;
        }

        if (!exist)
        {
            UsedFragmentIDList.Add(FragmentID);
            UsedFragmentAmountList.Add(1);
        }
    }

    /// <summary>
    /// Removes one use of a card ID and drops the entry once its count reaches 0. The ID must
    /// already be listed; otherwise counter ends at the list length and the index check below
    /// throws.
    /// </summary>
    private void MinusUsedMatList(string MatID)
    {
        int counter = 0;
        foreach (string CardID in UsedMatIDList)
        {
            if (MatID == CardID)
            {
                UsedMatAmountList[counter]--;
                break;
            }
            counter++;
        }
        
        if(UsedMatAmountList[counter] == 0)
        {
            UsedMatIDList.RemoveAt(counter);
            UsedMatAmountList.RemoveAt(counter);
        }
    }

    /// <summary>
    /// Fragment counterpart of MinusUsedMatList, with the same requirement that the ID is already
    /// listed.
    /// </summary>
    private void MinusUsedFragmentList(int FragmentID)
    {
        int counter = 0;
        foreach (int CardID in UsedFragmentIDList)
        {
            if (FragmentID == CardID)
            {
                UsedFragmentAmountList[counter]--;
                break;
            }
            counter++;
        }

        if (UsedFragmentAmountList[counter] == 0)
        {
            UsedFragmentIDList.RemoveAt(counter);
            UsedFragmentAmountList.RemoveAt(counter);
        }
    }

    //點擊click選取
    private void OnGemMatPress(GameObject go)
    {
        // A press only records the button; Update then tracks how long it is held.
        _ClickedButton = go;
    }
    //點擊click選取
    private void OnGemMatClick(GameObject go)
    {
        //判斷是否為長按
        if (!isLogPress)
        {
            _ClickedButton = go;
            TotemAddExp();
        }
        // Cleared on every click, so only the click that ends a long press is skipped.
        isLogPress = false;
    }


    /// <summary>
    /// Feeds the material on _ClickedButton once. At the preview max level it refuses and shows the
    /// max tip for 1.5 s; the activeSelf check stops repeated feeds during a hold from stacking
    /// delayed hides. Otherwise, if the button's CanAddExp allows, the material is recorded
    /// (fragments by InfoID, other cards by ID). Its m_FedEquipmentExp is added to both AddExp and
    /// TotalAddExp before RefreshInfo folds AddExp into levels.
    /// </summary>
    private void TotemAddExp()
    {
        if (gemCard.RequiredExpByLevel(gemCard.Level + AddLevel) == 0)
        {
            if (!LevelMaxTip.activeSelf)
            {
                LevelMaxTip.SetActive(true);
                CDaemon.DelayCall(1.5f, () => { LevelMaxTip.SetActive(false); });
            }
            return;
        }
        if(_ClickedButton.GetComponent<GemMatBtn>().CanAddExp())
        {
            _ClickedButton.GetComponent<GemMatBtn>().OnMatBtnClick();

            // The button's name is its index in _MaterialCardList, set in SetCardList.
            int selectIndex = Convert.ToInt32(_ClickedButton.name);
            Game.Card partnerCard = _MaterialCardList[selectIndex];

            if(partnerCard.Info.Type == CardType.Fragment )
            {
                AddUsedFragmentList(partnerCard.InfoID);
            }
            else
            {
                AddUsedMatList(partnerCard.ID);
            }

            AddExp += partnerCard.Info.m_FedEquipmentExp;
            TotalAddExp += partnerCard.Info.m_FedEquipmentExp;
            RefreshInfo();

        }
    }

    /// <summary>
    /// Undoes one feed of the material whose delete button was clicked. The delete button is a
    /// child of the GemMatBtn object, so its parent's name gives the list index. The subtraction
    /// can make AddExp negative, which SetExpBar unwinds into fewer preview levels.
    /// </summary>
    private void OnDeleteMatClick()
    {
           UIButton.current.transform.parent.gameObject.GetComponent<GemMatBtn>().OnDeleteBtnClick();

        int selectIndex = Convert.ToInt32(UIButton.current.transform.parent.gameObject.name);
        Game.Card partnerCard = _MaterialCardList[selectIndex];

        if (partnerCard.Info.Type == CardType.Fragment)
        {
            MinusUsedFragmentList(partnerCard.InfoID);
        }
        else
        {
            MinusUsedMatList(partnerCard.ID);
        }

        AddExp -= partnerCard.Info.m_FedEquipmentExp;
        TotalAddExp -= partnerCard.Info.m_FedEquipmentExp;
        RefreshInfo();

    }


    /// <summary>
    /// Sends the pending materials to the server. The shared IsClickBtn flag is set and BtnClickCD
    /// is called before any check, so even an early return uses up the click. Nothing is sent when
    /// no exp or level is pending, or when silver is short, which shows a message box instead.
    /// </summary>
    public void OnEnhanceClick()
    {
		if (!GameApp.Instance.SelfData.IsClickBtn){
			GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD();

			if(AddExp==0 && AddLevel==0){
				return;
			}

			GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
			if (GameApp.Instance.SelfData.SilverCoin < _cost)
			{
				UIMessageBoxInfo msgInfo = new UIMessageBoxInfo();
				msgInfo.title = CommonData.Instance.TranslatedString(5000031);
				msgInfo.infomation = CommonData.Instance.TranslatedString(5000179);
				msgInfo.okString = CommonData.Instance.TranslatedString(5000014);
				UIMessageBox.Show(msgInfo, this.pagePanel.gameObject, new Action[] { null });
				return;

			}
            // Measured before sending, because the callback compares the new power against it.
            int OldPower = FightingFormula.GetCardPower(selectedCard, new List<Game.Card>() { selectedCard }, GameApp.Instance.SelfData.MilitarySaintLevel, true).TotalPower;
            GameApp.Instance.MsgHandler.EnhanceTotem(
				gemCard.ID, UsedMatIDList , UsedMatAmountList , UsedFragmentIDList , UsedFragmentAmountList, false,
				(ok, msg) =>
				{
					if (ok)
					{                        
                        // Resets pending state and rebuilds the list before the top frame
                        // refreshes; the power tip appears only for a positive gain.
                        RefreshAfterEnhanceSucceed();
						Main.Instance.topFrame.Refresh();

                        int delta = FightingFormula.GetCardPower(selectedCard, new List<Game.Card>() { selectedCard }, GameApp.Instance.SelfData.MilitarySaintLevel, true).TotalPower - OldPower;
                        if (delta > 0)
                        {
                            AddPowerTip.Show(gameObject, selectedCard.Info.ShortName, delta, OldPower);
                        }
                    }
				});
		}
    }

    /// <summary>
    /// Buys exactly one level with gold, regardless of any pending materials. The max check uses
    /// the gem's current level, not the preview level. The price is ExpToNextLV times
    /// GemUpMoney(1); a confirm box shows the next level and the price, and calls
    /// EnhanceTotemByGold on OK.
    /// </summary>
    public void OnGoldEnhanceClick()
    {
		if (!GameApp.Instance.SelfData.IsClickBtn){
			GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD();
			if (gemCard.RequiredExpByLevel(gemCard.Level) == 0)
			{
				if (!LevelMaxTip.activeSelf)
				{
					LevelMaxTip.SetActive(true);
					CDaemon.DelayCall(1.5f, () => { LevelMaxTip.SetActive(false); });
				}
				return;
			}
			GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
			int money = gemCard.ExpToNextLV * CommonData.Instance.GameSettings.GemUpMoney(1);

			UIMessageBoxInfo msgInfo = new UIMessageBoxInfo();
			msgInfo.title = CommonData.Instance.TranslatedString(5000031);
			msgInfo.infomation = string.Format(MainUIGeneral.FormatString(5063535), (gemCard.Level + 1).ToString(), money.ToString());
			msgInfo.okString = CommonData.Instance.TranslatedString(5000014);
			msgInfo.cancelBtnstring = CommonData.Instance.TranslatedString(5000023);

			UIMessageBox.Show(msgInfo, this.pagePanel.gameObject, EnhanceTotemByGold, null);
		}
    }

    /// <summary>
    /// Calls the shared Close callback, shrinks the Content child over 0.2 s, then destroys the
    /// window through Leave just after the tween ends.
    /// </summary>
    public void OnCloseClick()
    {
        if (Close != null)
        {
            Close();
        }
        GameAudioManager.PlaySound(MainUIGeneral.SoundCancel);
        TweenScale.Begin(transform.FindChild("Content").gameObject, 0.2f, Vector3.zero);
        // Invoke finds Leave by name, so renaming Leave would stop the window from closing.
        this.Invoke("Leave", 0.22f);
    }

    private void Leave()
    {
        UnityEngine.Object.Destroy(this.gameObject);
    }

    public void CloseDelegate(Action closeDelegate)
    {
        Close = closeDelegate;
    }


    /// <summary>
    /// Recomputes the gold price. If the player's GoldCoin falls short, it offers to go to the
    /// store; otherwise it sends the enhance with no material lists and the gold flag set. Success
    /// runs the same reset as a material enhance, which also drops any pending materials.
    /// </summary>
    private void EnhanceTotemByGold()
    {
        if (GameApp.Instance.SelfData.GoldCoin < gemCard.ExpToNextLV * CommonData.Instance.GameSettings.GemUpMoney(1))
        {
            UIMessageBoxInfo msgInfo = new UIMessageBoxInfo();
            msgInfo.title = CommonData.Instance.TranslatedString(5000031);
            msgInfo.infomation = CommonData.Instance.TranslatedString(5000726);
            msgInfo.okString = CommonData.Instance.TranslatedString(5006007);
            msgInfo.cancelBtnstring = CommonData.Instance.TranslatedString(5000023);
            UIMessageBox.Show(msgInfo, this.pagePanel.gameObject, LeaveToBuyGoldPage, null);

            return;
        }

        GameApp.Instance.MsgHandler.EnhanceTotem(gemCard.ID, null, null, null, null, true, (ok, msg) =>
         {
             if (ok)
             {
                 RefreshAfterEnhanceSucceed();
                 Main.Instance.topFrame.Refresh();
             }
         });
    }

    /// <summary>
    /// Expects the top page to carry a NewGemPage; that page is hidden with FakeHiding before the
    /// coin store page is pushed on top.
    /// </summary>
    private void LeaveToBuyGoldPage()
    {
        pageManager.GetTopPage().GetComponent<NewGemPage>().FakeHiding();
        pageManager.PushPage("StoreCoinSelectPage");       
    }

    /// <summary>
    /// Builds the material list in a fixed order: first album cards whose floored Info.Usage is in
    /// the mount list, then the model list, then the gem list, then surpass fragment cards. Each
    /// group is sorted by rank and null cards are skipped. This order sets each button's index.
    /// </summary>
    private List<Game.Card> GetCardData(){
        List<Game.Card> tempAllList = new List<Game.Card>();
        List<Game.Card> tempMountCardList = new List<Game.Card>();
        List<Game.Card> tempModelCardList = new List<Game.Card>();
        List<Game.Card> tempGemCardList = new List<Game.Card>();
        List<Game.Card> tempGemCardSurpassList = new List<Game.Card>();

        List<Game.Card> tempPartnerList = MainUIGeneral.GetCardAlbumList ();
        List<Game.Card> tempSurpassList = GetSurpassSelectorList();

        List<int> tempMountList = new List<int>() {900011};
        List<int> tempModelList = new List<int>() { 900004 };
        List<int> tempGemList = new List<int>() { 900005 };
        foreach (Game.Card card in tempPartnerList)
        {
            if(card!= null)
            {
                if(tempMountList.Contains(Mathf.FloorToInt(card.Info.Usage)) )
                {
                    tempMountCardList.Add(card);
                }
            }
        }
        tempMountCardList = CardSorting.SortCards(tempMountCardList, SortType.Rank);

        foreach (Game.Card card in tempPartnerList)
        {
            if (card != null)
            {
                if (tempModelList.Contains(Mathf.FloorToInt(card.Info.Usage)))
                {
                    tempModelCardList.Add(card);
                }
            }
        }
        tempModelCardList = CardSorting.SortCards(tempModelCardList, SortType.Rank);

        foreach (Game.Card card in tempPartnerList)
        {
            if (card != null)
            {
                if (tempGemList.Contains(Mathf.FloorToInt(card.Info.Usage)))
                {
                    tempGemCardList.Add(card);
                }
            }
        }
        tempGemCardList = CardSorting.SortCards(tempGemCardList, SortType.Rank);

        foreach (Game.Card card in tempSurpassList)
        {
            if (card != null)
            {
                tempGemCardSurpassList.Add(card);
            }
        }
        tempGemCardSurpassList = CardSorting.SortCards(tempGemCardSurpassList, SortType.Rank);

        tempAllList.AddRange(tempMountCardList);
        tempAllList.AddRange(tempModelCardList);
        tempAllList.AddRange(tempGemCardList);
        tempAllList.AddRange(tempGemCardSurpassList);

        return tempAllList;
    }

    /// <summary>
    /// Returns one generated fragment card for each surpass entry whose FragmentID the player
    /// holds, with Amount set to the held count; entries with no fragments are left out.
    /// </summary>
    private List<Game.Card> GetSurpassSelectorList()
    {
        List<Game.Card> cardList = new List<Game.Card>();
        List<Game.Card> temp = new List<Game.Card>();
        temp.AddRange(GameApp.Instance.SelfData.CardAlbum.Values);
        ReadOnlyCollection<int> SurpassCardList = CommonData.Instance.SurpassDataTable.summonCardInfoIds;

        for (int index = 0; index < SurpassCardList.Count; index++)
        {
            Game.Card c = GameApp.Instance.SelfData.CardAlbum.Values.FirstOrDefault(item => SurpassCardList[index] == item.InfoID / 100 * 100);
            int haveFragment = GameApp.Instance.SelfData.fragment[CommonData.Instance.SurpassDataTable.GetSurpassData(SurpassCardList[index]).FragmentID];
            if (haveFragment > 0)
            {
                c = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.GetSurpassData(SurpassCardList[index]).FragmentID, false);
                c.Amount = haveFragment;

                cardList.Add(c);
            }
        }

        return cardList;
    }

    private void ClearList(IList Listobj)
    {
        Listobj.Clear();
        Listobj = null;
    }

}
