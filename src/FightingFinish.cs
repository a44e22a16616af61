/*
 * Runs the post-battle result screen. ShowCardEXP_Reward is the public entry point: it records the
 * level, the rewards and the helper, lays out up to three party cards with their EXP bars, and
 * then starts two chains that run side by side. The first chain animates the player rank bar once
 * per rank gained, advancing startLV each time, and then runs the three card bars a few frames
 * apart, looping once per card level gained. The second chain is RewardData, which reveals money,
 * friend points and reward cards frame by frame. When the last card lands, either the rank-up
 * effect opens a click-through run of message boxes or a shorter set of unlock checks runs, and
 * then the leave buttons appear. The static properties keep per-account flags in PlayerPrefs so
 * unlock notices are not repeated; LeaveBattleStageID records which leave button ended the screen
 * before MainPage loads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using Game;

public class FightingFinish : MonoBehaviour
{
    /// <summary>
    /// Resources path of the message-box prefab that ShowPlayerFriendFullBox instantiates under
    /// Panel.
    /// </summary>
    public string usMsgBoxPath = "UILocal/Prefabs/UIMessageBox";
    public string BattleHelperPath = string.Empty;
    /// <summary>
    /// Instantiated as a child of this object both for the add-friend page and for the friend-point
    /// result page; each open instance is tracked in _battleHelperPage.
    /// </summary>
    public GameObject BattleHelperPref;
    /// <summary>
    /// Parent under which ShowCardEXP_Reward creates one card button per non-null party card.
    /// </summary>
    public GameObject aboutEXP;
    /// <summary>
    /// Stays inactive until RewardData switches it on, 5 frames after ShowReward.
    /// </summary>
    public GameObject aboutReward;

    public UILabel titleLabel;
    /// <summary>
    /// Only the star object that matches StarCount 1, 2 or 3 is activated; any other count
    /// activates none.
    /// </summary>
    public GameObject Star_One;
    public GameObject Star_Two;
    public GameObject Star_Three;

    /// <summary>
    /// Kept hidden until the result sequence ends, then activated and tweened to local position (0,
    /// 80, 0); its UIGrid is repositioned whenever a button inside it is destroyed.
    /// </summary>
    public GameObject leaveBtns;
    public GameObject Add_Friend;
    public GameObject back_Home;
    public GameObject back_Map;
    public GameObject back_Again;
    /// <summary>
    /// Destroyed for level group type 7 and for a level flagged as last; after Destroy, Unity's ==
    /// reports it as null, so the later SetupBtn calls skip it.
    /// </summary>
    public GameObject back_Next;

    public GameObject back_Scroll;
    /// <summary>
    /// Its UIPanel hosts the card-detail box and the invite-result boxes, and the friend-full box
    /// is parented directly to it.
    /// </summary>
    public GameObject Panel;

    /// <summary>
    /// Prefab shared by the party card buttons and the reward card buttons.
    /// </summary>
    public GameObject cardButton;

    /// <summary>
    /// Indexed like CardsData: slot i positions card i's button, and CardsData[i] level-up effects
    /// and jump labels are parented to cardsPoint[i].
    /// </summary>
    public List<GameObject> cardsPoint;

    /// <summary>
    /// Slots 0 and 1 are swapped relative to CardsData: expBar[0] shows CardsData[1], expBar[1]
    /// shows CardsData[0], and expBar[2] shows CardsData[2]. Entries for empty card slots are
    /// destroyed and set to null, and the RunCardEXP_* methods use that null to skip the slot.
    /// </summary>
    public List<GameObject> expBar;
    public List<UILabel> expLabel;

    /// <summary>
    /// Uses the same swapped mapping as expBar: lvUpValue[0] shows the level of CardsData[1] and
    /// lvUpValue[1] shows the level of CardsData[0].
    /// </summary>
    public List<UILabel> lvUpValue;

    public GameObject LvUpSfx;
    public GameObject Rewardsfx;

    /// <summary>
    /// Needs a UISlider. Its UICountSlider is only added in ShowCardEXP_Reward for non-null cards,
    /// so EXP_Finish depends on at least one card being present.
    /// </summary>
    public GameObject RankBar;
    public UISprite LevelUp;
    public UILabel beforeLabel;
    public UILabel now_AfterLabel;

    public GameObject Money;
    public GameObject Friend;

    public UILabel moneyValue;
    public UILabel friendValue;

    public ScrollPanel rewardScroll;

    public UILabel RankExpLabel;
    /// <summary>
    /// The rank-up effect is parented here, and its UIPanel hosts the level-up summary and unlock
    /// message boxes.
    /// </summary>
    public GameObject MessagePos;

    /// <summary>
    /// Maps reward card ID to how many times that ID appeared. ShowCardEXP_Reward adds to it
    /// without clearing it first, and LaterReward reads the count, scaled by an activity bonus when
    /// one applies.
    /// </summary>
    public Dictionary<int,int> RewardAmount = new Dictionary<int, int>();

    /// <summary>
    /// Course-button category attached to the rank-up effect and to the level-up message box.
    /// </summary>
    private const string catagory = "BattleResult";

    private GameObject _battleHelperPage;
    private GameObject _uiMsgBox;
    private bool isAddFriend = false;

    /// <summary>
    /// The add-friend page waiting for an invite reply; OnHelperInviteMsgRecive destroys it when
    /// the reply arrives.
    /// </summary>
    private BattleHelperPage _battleHelper = null;

    /// <summary>
    /// Builds a list from the friend collection on every read, only to count it.
    /// </summary>
    private int FriendCount { get { return GameApp.Instance.SelfData.Friends.ToList().Count; } }
    private int MaxFriendNum { get { return GameApp.Instance.SelfData.MaxFriendNum; } }

    private float countAnimationTime = 2;

    #region PrefabatePublic
    /// <summary>
    /// The three party slots, with null for an empty slot; slots 0–2 are indexed directly
    /// throughout, so the list needs at least three entries.
    /// </summary>
    private List<Card> CardsData;
	/// <summary>
	/// Reward entries with duplicates removed by List.Contains, in first-seen order; LaterReward
	/// creates one button per entry.
	/// </summary>
	private List<CardInfo> rewardData;
    private List<GameObject> rewardCards;

    /// <summary>
    /// EXP still to animate for CardsData[1]; Snd_Exp covers CardsData[0] and Trd_Exp covers
    /// CardsData[2]. Each finished bar segment subtracts what it consumed, and the value is clamped
    /// at 0.
    /// </summary>
    private int Main_Exp;
    private int Snd_Exp;
    private int Trd_Exp;

    private int playerMaxLv = 0;
    private int NowLevel = 0;
    /// <summary>
    /// Starts at the player's pre-battle level and is incremented each time the rank bar fills, so
    /// after the rank animation it holds the level reached; unlock checks compare it with
    /// SelfData.Level.
    /// </summary>
    private int startLV;
    /// <summary>
    /// Rank EXP still to animate: the level's base EXP times magnification, reduced by each
    /// rank-bar segment in OnExpBarCountFinish.
    /// </summary>
    private float RankExp = 0;

    private float magnification = 0;
    private int totleMoney = 0;
    private int totleFriend = 0;

    private ContactInfo helperInfo;

    private int MainFinish = 0;
    private int SndFinish = 0;
    private int TrdFinish = 0;
    private int AllFinish = 0;
    #endregion

    private int LevelID;

    /// <summary>
    /// Level-group IDs that key both LevelGroupTable and SoulOpenTable. Index 0 drives the base
    /// trial unlock (LegendOpenStageID), and indices 1–5 pair with LegendOpen_2 to LegendOpen_6.
    /// </summary>
    private int[] ElitID = { 5001, 5002, 5003, 5004, 5005,5006 };

    #region ExpBar
    private bool isMainFactor = false;
    private bool isSndFactor = false;
    private bool isTrdFactor = false;

    private bool isMainSFX = false;
    private bool isSndSFX = false;
    private bool isTrdSFX = false;
		
    /// <summary>
    /// Counts level-ups already shown for CardsData[1] and is used when subtracting the EXP of each
    /// later segment.
    /// </summary>
    private int MainNext = 0;
    private int SndNext = 0;
    private int TrdNext = 0;

    /// <summary>
    /// Always one more than the level-ups shown for CardsData[1]; Level + MainNextLevel is the
    /// level displayed and looked up next in HeroBasicTable.
    /// </summary>
    private int MainNextLevel = 1;
    private int SndNextLevel = 1;
    private int TrdNextLevel = 1;

    private int MainNextValue = 1;
    private int SndNextValue = 1;
    private int TrdNextValue = 1;

    /// <summary>
    /// Field initializers run when the component is constructed, so CommonData must already be
    /// loaded. The order (HP, Attack, SP, Int) must match the order of the DataValue arrays built
    /// in the SliderCount_*End methods.
    /// </summary>
    private string[] LevelUpStr = new string[]{    //HP,Attack,SP,Int
        CommonData.Instance.TranslatedString(5000371),
        CommonData.Instance.TranslatedString(5000373),
        CommonData.Instance.TranslatedString(5000374),
        CommonData.Instance.TranslatedString(5000372)
    };

    /// <summary>
    /// GenerateLVUpString uses entries 1 to 3 (leading capacity, stamina, friend count) and
    /// replaces "&lt;$t&gt;" with a number.
    /// </summary>
    private string[] lvUpInfoStr = new string[]{
        CommonData.Instance.TranslatedString(5040128),
        CommonData.Instance.TranslatedString(5000055),
        CommonData.Instance.TranslatedString(5000054),
        CommonData.Instance.TranslatedString(5000056)
    };

    /// <summary>
    /// Format string whose {0} receives the total stamina recovered over the ranks gained.
    /// </summary>
    private string staminaRecoverStr = MainUIGeneral.FormatString(5000057);

    /// <summary>
    /// True until the first rank-bar segment finishes; only that segment starts from the player's
    /// current EXP, and every later segment starts from 0. The per-card isXxxFirseTime flags play
    /// the same role for the card bars.
    /// </summary>
    private bool isFirstTime = true;
    private bool isMainFirseTime = true;
    private bool isSndFirseTime = true;
    private bool isTrdFirseTime = true;

    /// <summary>
    /// Accumulated by GenerateLVUpString and never reset, starting from 0.
    /// </summary>
    private int staminaValue;
    #endregion

    /// <summary>
    /// The level-up or unlock box currently shown; every method that opens a new box first closes
    /// this one.
    /// </summary>
    private UIMessageBox _msgBox;

    /// <summary>
    /// Delays in seconds scheduled by DisplayLVUpSFX: label sound at 0, rank-up sound at 0.2,
    /// clickable at 0.5, automatic finish at 1.5.
    /// </summary>
    private float lvUpLabelSoundDelay = 0f;
    private float lvUpStartTime = 0f;
    private float lvUpEnableClickTime = 0.5f;
    private float lvUpSoundDelay = 0.2f;
    private float lvUpStayTime = 1.5f;

    private GameObject _lvUpSFX;

    #region liveTV event action
    static private System.Action getLiveTVPrizeEvent;
    static private System.Action addFriendEvent;
    static private System.Action continueBattleEvent;
    #endregion

    /// <summary>
    /// Set while a card-detail box is open; only an Equipment card is refused a second box until
    /// backToGiftPage clears it.
    /// </summary>
    private bool isOpen = false;
    /// <summary>
    /// The card chosen by a long press, consumed and cleared by pushUICardInfoPage.
    /// </summary>
    private Card tmpCard;
    /// <summary>
    /// Number of reward buttons already created; compared with rewardData.Count to detect the last
    /// one, and read by Update for auto-scrolling.
    /// </summary>
    private int RewardCards = 0;
    private bool isFinishReward = false;

    #region privilegeParam
    /// <summary>
    /// Each static property below stores one per-account integer in PlayerPrefs under the key
    /// "&lt;AccountID&gt;_&lt;name&gt;", defaulting to 0. Most are used as 0/1 flags so that
    /// ShowOpenMesage shows each unlock notice only once.
    /// </summary>
    static public int QuestOpenStageID
    {
        get { return UnityEngine.PlayerPrefs.GetInt(string.Format("{0}_QuestOpen", GameApp.Instance.SelfData.AccountID), 0); }
        set 
        {
            // The value is written only when LoginPage.portalAccountId is non-zero; otherwise the
            // assignment is dropped and the getter keeps returning the stored value or 0.
            if (LoginPage.portalAccountId != 0)
            {
                UnityEngine.PlayerPrefs.SetInt(string.Format("{0}_QuestOpen", GameApp.Instance.SelfData.AccountID), value);
            }        
        }
    }
    static public int SkillOpenStageID
    {
        get { return UnityEngine.PlayerPrefs.GetInt(string.Format("{0}_SkillOpen", GameApp.Instance.SelfData.AccountID), 0); }
        set 
        {
            if (LoginPage.portalAccountId != 0)
            {
                UnityEngine.PlayerPrefs.SetInt(string.Format("{0}_SkillOpen", GameApp.Instance.SelfData.AccountID), value);
            }    
        }
    }
    static public int GemOpenStageID
    {
        get { return UnityEngine.PlayerPrefs.GetInt(string.Format("{0}_GemOpen", GameApp.Instance.SelfData.AccountID), 0); }
        set 
        {
            if (LoginPage.portalAccountId != 0)
            {
                UnityEngine.PlayerPrefs.SetInt(string.Format("{0}_GemOpen", GameApp.Instance.SelfData.AccountID), value);
            }    
        }
    }
    static public int GuildOpenStageID
    {
        get { return UnityEngine.PlayerPrefs.GetInt(string.Format("{0}_GuildOpen", GameApp.Instance.SelfData.AccountID), 0); }
        set 
        {
            if (LoginPage.portalAccountId != 0)
            {
                UnityEngine.PlayerPrefs.SetInt(string.Format("{0}_GuildOpen", GameApp.Instance.SelfData.AccountID), value);
            }    
        }
    }
    static public int AutoOpenStageID
    {
        get { return UnityEngine.PlayerPrefs.GetInt(string.Format("{0}_AutoOpen", GameApp.Instance.SelfData.AccountID), 0); }
        set 
        {
            if (LoginPage.portalAccountId != 0)
            {
                UnityEngine.PlayerPrefs.SetInt(string.Format("{0}_AutoOpen", GameApp.Instance.SelfData.AccountID), value);
            }    
        }
    }
    static public int EquipSysOpenStageID
    {
        get { return UnityEngine.PlayerPrefs.GetInt(string.Format("{0}_EquipSysOpen", GameApp.Instance.SelfData.AccountID), 0); }
        set 
        {
            if (LoginPage.portalAccountId != 0)
            {
                UnityEngine.PlayerPrefs.SetInt(string.Format("{0}_EquipSysOpen", GameApp.Instance.SelfData.AccountID), value);
            }    
        }
    }
    static public int EquipLvUpOpenStageID
    {
        get { return UnityEngine.PlayerPrefs.GetInt(string.Format("{0}_EquipLvUpOpen", GameApp.Instance.SelfData.AccountID), 0); }
        set 
        {
            if (LoginPage.portalAccountId != 0)
            {
                UnityEngine.PlayerPrefs.SetInt(string.Format("{0}_EquipLvUpOpen", GameApp.Instance.SelfData.AccountID), value);
            }    
        }
    }
    static public int LegendOpenStageID
    {
        get { return UnityEngine.PlayerPrefs.GetInt(string.Format("{0}_LegendOpen", GameApp.Instance.SelfData.AccountID), 0); }
        set 
        {
            if (LoginPage.portalAccountId != 0)
            {
                UnityEngine.PlayerPrefs.SetInt(string.Format("{0}_LegendOpen", GameApp.Instance.SelfData.AccountID), value);
            }    
        }
    }
    static public int ActivityOpenStageID
    {
        get { return UnityEngine.PlayerPrefs.GetInt(string.Format("{0}_ActivityOpen", GameApp.Instance.SelfData.AccountID), 0); }
        set 
        {
            if (LoginPage.portalAccountId != 0)
            {
                UnityEngine.PlayerPrefs.SetInt(string.Format("{0}_ActivityOpen", GameApp.Instance.SelfData.AccountID), value);
            }    
        }
    }
    static public int ShopOpenStageID
    {
        get { return UnityEngine.PlayerPrefs.GetInt(string.Format("{0}_ShopOpen", GameApp.Instance.SelfData.AccountID), 0); }
        set 
        {
            if (LoginPage.portalAccountId != 0)
            {
                UnityEngine.PlayerPrefs.SetInt(string.Format("{0}_ShopOpen", GameApp.Instance.SelfData.AccountID), value);
            }    
        }
    }
    static public int HardOpenStageID
    {
        get { return UnityEngine.PlayerPrefs.GetInt(string.Format("{0}_HardOpen", GameApp.Instance.SelfData.AccountID), 0); }
        set 
        {
            if (LoginPage.portalAccountId != 0)
            {
                UnityEngine.PlayerPrefs.SetInt(string.Format("{0}_HardOpen", GameApp.Instance.SelfData.AccountID), value);
            }    
        }
    }
    static public int LastPvpOpenPageID
    {
        get { return UnityEngine.PlayerPrefs.GetInt(string.Format("{0}_PvpOpen", GameApp.Instance.SelfData.AccountID), 0); }
        set 
        {
            if (LoginPage.portalAccountId != 0)
            {
                UnityEngine.PlayerPrefs.SetInt(string.Format("{0}_PvpOpen", GameApp.Instance.SelfData.AccountID), value);
            }    
        }
    }
    static public int LastTowerOpenPageID
    {
        get { return UnityEngine.PlayerPrefs.GetInt(string.Format("{0}_TowerOpen", GameApp.Instance.SelfData.AccountID), 0); }
        set 
        {
            if (LoginPage.portalAccountId != 0)
            {
                UnityEngine.PlayerPrefs.SetInt(string.Format("{0}_TowerOpen", GameApp.Instance.SelfData.AccountID), value);
            }    
        }
    }
    static public int MoneymoneyOpenPageID
    {
        get { return UnityEngine.PlayerPrefs.GetInt(string.Format("{0}_MoneymoneyOpen", GameApp.Instance.SelfData.AccountID), 0); }
        set
        {
            if (LoginPage.portalAccountId != 0)
            {
                UnityEngine.PlayerPrefs.SetInt(string.Format("{0}_MoneymoneyOpen", GameApp.Instance.SelfData.AccountID), value);
            }
        }
    }
    static public int EquipEnhanceOpenPageID
    {
        get { return UnityEngine.PlayerPrefs.GetInt(string.Format("{0}_EquipEnhanceOpen", GameApp.Instance.SelfData.AccountID), 0); }
        set
        {
            if (LoginPage.portalAccountId != 0)
            {
                UnityEngine.PlayerPrefs.SetInt(string.Format("{0}_EquipEnhanceOpen", GameApp.Instance.SelfData.AccountID), value);
            }
        }
    }
    /// <summary>
    /// Holds which leave button was pressed: 0 home, 1 map, 2 again, 3 next.
    /// </summary>
    static public int LeaveBattleStageID
    {
        get { return UnityEngine.PlayerPrefs.GetInt(string.Format("{0}_LeaveBattle", GameApp.Instance.SelfData.AccountID), 0); }
        set
        {
            if (LoginPage.portalAccountId != 0)
            {
                UnityEngine.PlayerPrefs.SetInt(string.Format("{0}_LeaveBattle", GameApp.Instance.SelfData.AccountID), value);
            }
        }
    } 

    /// <summary>
    /// LegendOpen_2 to LegendOpen_6 pair with ElitID[1] to ElitID[5], one flag per trial group
    /// notice.
    /// </summary>
    static public int LegendOpen_2
    {
        get { return UnityEngine.PlayerPrefs.GetInt(string.Format("{0}_legendOpen_2", GameApp.Instance.SelfData.AccountID), 0); }
        set
        {
            if (LoginPage.portalAccountId != 0)
            {
                UnityEngine.PlayerPrefs.SetInt(string.Format("{0}_legendOpen_2", GameApp.Instance.SelfData.AccountID), value);
            }
        }
    }
    static public int LegendOpen_3
    {
        get { return UnityEngine.PlayerPrefs.GetInt(string.Format("{0}_legendOpen_3", GameApp.Instance.SelfData.AccountID), 0); }
        set
        {
            if (LoginPage.portalAccountId != 0)
            {
                UnityEngine.PlayerPrefs.SetInt(string.Format("{0}_legendOpen_3", GameApp.Instance.SelfData.AccountID), value);
            }
        }
    }
    static public int LegendOpen_4
    {
        get { return UnityEngine.PlayerPrefs.GetInt(string.Format("{0}_legendOpen_4", GameApp.Instance.SelfData.AccountID), 0); }
        set
        {
            if (LoginPage.portalAccountId != 0)
            {
                UnityEngine.PlayerPrefs.SetInt(string.Format("{0}_legendOpen_4", GameApp.Instance.SelfData.AccountID), value);
            }
        }
    }
    static public int LegendOpen_5
    {
        get { return UnityEngine.PlayerPrefs.GetInt(string.Format("{0}_legendOpen_5", GameApp.Instance.SelfData.AccountID), 0); }
        set
        {
            if (LoginPage.portalAccountId != 0)
            {
                UnityEngine.PlayerPrefs.SetInt(string.Format("{0}_legendOpen_5", GameApp.Instance.SelfData.AccountID), value);
            }
        }
    }
    static public int LegendOpen_6
    {
        get { return UnityEngine.PlayerPrefs.GetInt(string.Format("{0}_legendOpen_6", GameApp.Instance.SelfData.AccountID), 0); }
        set
        {
            if (LoginPage.portalAccountId != 0)
            {
                UnityEngine.PlayerPrefs.SetInt(string.Format("{0}_legendOpen_6", GameApp.Instance.SelfData.AccountID), value);
            }
        }
    }

    static public int SuperPVPStageID
    {
        get { return UnityEngine.PlayerPrefs.GetInt(string.Format("{0}_SuperPVP", GameApp.Instance.SelfData.AccountID), 0); }
        set 
        {
            if (LoginPage.portalAccountId != 0)
            {
                UnityEngine.PlayerPrefs.SetInt(string.Format("{0}_SuperPVP", GameApp.Instance.SelfData.AccountID), value);
            }    
        }
    } 
    static public int EquipSurpassStageID
    {
        get { return UnityEngine.PlayerPrefs.GetInt(string.Format("{0}_EquipSurpass", GameApp.Instance.SelfData.AccountID), 0); }
        set 
        {
            if (LoginPage.portalAccountId != 0)
            {
                UnityEngine.PlayerPrefs.SetInt(string.Format("{0}_EquipSurpass", GameApp.Instance.SelfData.AccountID), value);
            }    
        }
    }
    static public int FriendsPVPStageID
    {
        get { return UnityEngine.PlayerPrefs.GetInt(string.Format("{0}_FriendsPVP", GameApp.Instance.SelfData.AccountID), 0); }
        set 
        {
            if (LoginPage.portalAccountId != 0)
            {
                UnityEngine.PlayerPrefs.SetInt(string.Format("{0}_FriendsPVP", GameApp.Instance.SelfData.AccountID), value);
            }    
        }
    }
    static public int SaintLevelStageID
    {
        get { return UnityEngine.PlayerPrefs.GetInt(string.Format("{0}_SaintLevel", GameApp.Instance.SelfData.AccountID), 0); }
        set 
        {
            if (LoginPage.portalAccountId != 0)
            {
                UnityEngine.PlayerPrefs.SetInt(string.Format("{0}_SaintLevel", GameApp.Instance.SelfData.AccountID), value);
            }    
        }
    }
    static public int EscortStageID
    {
        get { return UnityEngine.PlayerPrefs.GetInt(string.Format("{0}_Escort", GameApp.Instance.SelfData.AccountID), 0); }
        set
        {
            if (LoginPage.portalAccountId != 0)
            {
                UnityEngine.PlayerPrefs.SetInt(string.Format("{0}_Escort", GameApp.Instance.SelfData.AccountID), value);
            }
        }
    }
    #endregion

    /// <summary>
    /// Must be called once the scene objects are wired. datas needs at least three entries and at
    /// least one non-null card, because EXP is split by the count of non-null cards using integer
    /// division. levelID must exist in LevelTable. When helper is a friend, its IsValueGotToday
    /// decides the friend points.
    /// </summary>
    public void ShowCardEXP_Reward(List<Card> datas, int levelID, int exp, float Magnification, int StarCount, List<CardInfo> rewardCards, int money, ContactInfo helper,bool isFriend)
    {
		// A fresh list on each call, whereas RewardAmount keeps its earlier counts.
		rewardData = new List<CardInfo> ();

        // Snapshot of the rank before the animation; the rank bar counts up from here.
        startLV = GameApp.Instance.SelfData.Level;
        playerMaxLv = CommonData.Instance.GameSettings.PlayerLvLimit;
        LevelID = levelID;
        CardsData = datas;
		// Example: rewards [A, A, B] give RewardAmount {A: 2, B: 1}. Two entries that compare
		// equal under Contains collapse into one button that shows the count.
		foreach (CardInfo card in rewardCards) 
		{
            if (!RewardAmount.ContainsKey(card.ID))
            {
                RewardAmount[card.ID] = 1;
            }
            else
            {
                RewardAmount[card.ID]++;
            }
            if (!rewardData.Contains(card))
            {
                rewardData.Add(card);
            }
		}

        helperInfo = helper;
        magnification = Magnification;
        totleMoney = money;

        // Temporary Level wrapper, used only to read the level's name and its group type.
        Level level = new Level
        {
            Info = CommonData.Instance.LevelTable.FindLevelInfo(levelID),
            Status = LevelStatus.Enabled,
        };

        titleLabel.text = level.Info.Name;

        if (StarCount == 1) 
		{
			Star_One.SetActive (true);
		} 
		else if (StarCount == 2) 
		{
			Star_Two.SetActive (true);
		} 
		else if (StarCount == 3) 
		{
			Star_Three.SetActive (true);
		}

        // Friend points: a friend helper gives 20 if its value was not yet gained today, otherwise
        // 0; a non-friend helper gives 10.
        if (isFriend)
        {
            if (!helper.IsValueGotToday)
            {
                totleFriend = 20;
            }
            else
            {
                totleFriend = 0;
            }
        }
        else
        {
            totleFriend = 10;
        }

        int check = 0;
        for (int i = 0; i < CardsData.Count; i++) 
		{
			if(CardsData[i]!=null)
			{
				check++;
			}
		}
		// Maps each CardsData index to its swapped widget slot. The "+N" label shows exp divided
		// by the non-null card count, without magnification. Example: exp 300 and three cards give
		// "+100" on each label.
		for (int i = 0; i < 3; i++) 
		{
			if(i==0)
			{
				if (datas [i] == null) 
				{
					Destroy (expBar [1]);
					Destroy (expLabel [1]);
					expBar [1] = null;
					expLabel [1] = null;
				} 
				else 
				{
					expLabel [1].text = "+" + (exp / check).ToString ();
                    // The starting fill is the fraction of the current level's EXP; a card at max
                    // level shows a full bar.
                    if (datas[i].Level != datas[i].MaxLV)
                    {
                        expBar[1].GetComponent<UISlider>().sliderValue = (datas[i].Exp / (float)datas[i].RequiredExp);
                    }
                    else
                    {
                        expBar[1].GetComponent<UISlider>().sliderValue = 1;
                    }

                    // UICountSlider is added here so the RunCardEXP_* methods and EXP_Finish can
                    // animate these bars later.
                    expBar[1].AddComponent<UICountSlider>();
                    RankBar.AddComponent<UICountSlider>();
				}

			}
			if(i==1)
			{
				if (datas [i] == null) 
				{
					Destroy (expBar [0]);
					Destroy (expLabel [0]);
					expBar [0] = null;
					expLabel [0] = null;
				} 
				else 
				{
					expLabel [0].text = "+" + (exp / check).ToString ();   
                    if (datas[i].Level != datas[i].MaxLV)
                    {
                        expBar[0].GetComponent<UISlider>().sliderValue = (datas[i].Exp / (float)datas[i].RequiredExp);
                    }
                    else
                    {
                        expBar[0].GetComponent<UISlider>().sliderValue = 1;
                    }
                    expBar[0].AddComponent<UICountSlider>();
                    RankBar.AddComponent<UICountSlider>();
				}
			}
			if(i==2)
			{
				if (datas [i] == null) 
				{
					Destroy (expBar [2]);
					Destroy (expLabel [2]);
					expBar [2] = null;
					expLabel [2] = null;
				} 
				else 
				{
					expLabel [2].text = "+" + (exp / check).ToString ();
                    if (datas[i].Level != datas[i].MaxLV)
                    {
                        expBar[2].GetComponent<UISlider>().sliderValue = (datas[i].Exp / (float)datas[i].RequiredExp);
                    }
                    else
                    {
                        expBar[2].GetComponent<UISlider>().sliderValue = 1;
                    }
                    expBar[2].AddComponent<UICountSlider>();
                    RankBar.AddComponent<UICountSlider>();
				}
			}
		}

        // Card buttons go at cardsPoint[i], in the unswapped order. The button's own level label
        // and its background are hidden because lvUpValue shows the level instead.
        for (int i = 0; i < datas.Count; i++) 
		{
			if(datas[i]!=null)
			{
				GameObject card = NGUITools.AddChild (aboutEXP, cardButton);
				card.transform.localPosition = cardsPoint[i].transform.localPosition;
				CardButton cardBtn = card.GetComponent<CardButton>();
				if (null != cardBtn)
				{
					CardButton.Property prop = new CardButton.Property();
					prop.card = CardsData[i];
					prop.enableState = CardEnable.Normal;
					prop.isUsing = false;
					prop.sortType = SortType.Rank;
					prop.isLockShow = false;

					cardBtn.ShowCardButton(prop,false);
					cardBtn.EnableSurpassPoint(false);
					cardBtn.cardLV.enabled = false;
					cardBtn.cardLVBackGround.enabled = false;

				}
			}
		}

        // Runs only after every slider has its UICountSlider, since CardEXP starts the animations
        // straight away.
        CardEXP(exp, magnification);

        // Group type 7 removes the Next and Again buttons; repositionNow makes the UIGrid close
        // the gap they leave.
        if (level.LevelGroupInfo.Type == 7)
        {
            Destroy(back_Next);
            Destroy(back_Again);
            leaveBtns.GetComponent<UIGrid>().repositionNow = true;
        }
        // A level whose m_LastLevel is 1 loses only the Next button.
        if(CommonData.Instance.LevelTable.Data[LevelID].m_LastLevel == 1)
        {
            Destroy(back_Next);
            leaveBtns.GetComponent<UIGrid>().repositionNow = true;
        }

	}

    /// <summary>
    /// typeID is LevelID / 100000. Example: 801234 gives 8, which hides the add-friend and retry
    /// buttons.
    /// </summary>
    void SetBtnStatus()
    {
        int typeID = LevelID / 100 / 1000;
        Debug.Log("check:"+typeID);
        if (typeID == 8)
        {//8 is secretroom
            Add_Friend.SetActive(false);
            back_Again.SetActive(false);
        }
    }

    /// <summary>
    /// Fills the three level labels, splits the boosted EXP evenly and computes the rank EXP. It
    /// then starts the rank animation and the reward reveal together.
    /// </summary>
    void CardEXP(int exp,float Magnification)
    {
        if (CardsData[1] != null)
        {
            lvUpValue[0].text = CommonData.Instance.TranslatedString(5000178) + CardsData[1].Level;
        }
        else
        {
            lvUpValue[0].text = string.Empty;
        }

        if (CardsData[0] != null)
        {
            lvUpValue[1].text = CommonData.Instance.TranslatedString(5000178) + CardsData[0].Level;
        }
        else
        {
            lvUpValue[1].text = string.Empty;
        }

        if (CardsData[2] != null)
        {
            lvUpValue[2].text = CommonData.Instance.TranslatedString(5000178) + CardsData[2].Level;
        }
        else
        {
            lvUpValue[2].text = string.Empty;
        }

        int check = 0;
        for (int i = 0; i < CardsData.Count; i++)
        {
            if (CardsData[i] != null)
            {
                check++;
            }
        }
        // Example: exp 300 and Magnification 1.5 give 450; with two non-null cards each share is
        // 225. A remainder from the integer division is dropped.
        int newexp = (int)(exp * Magnification);
        Main_Exp = newexp / check;
        Snd_Exp = newexp / check;
        Trd_Exp = newexp / check;

        // Uses the magnification field, which ShowCardEXP_Reward set to the same value as the
        // parameter; the label shows the value truncated to an int.
        RankExp = (CommonData.Instance.LevelTable.Data[LevelID].m_Exp * magnification);
        RankExpLabel.text = "+ " + ((int)RankExp).ToString();

        // EXP_Finish starts the rank bar right away, and ShowReward starts the reward reveal 5
        // frames later; neither waits for the other.
        EXP_Finish();
		ShowReward ();           
    }

    #region ExpBar

    /// <summary>
    /// Animates one segment of the bar for CardsData[1] (expBar[0]) over 0.3 s, and
    /// SliderCount_1End handles the end. The first segment runs from the card's Exp up to Exp +
    /// Main_Exp, capped at RequiredExp. Later segments start from 0 on the next level's
    /// requirement. A destroyed slot is skipped.
    /// </summary>
    void RunCardEXP_Main()
    {
        if (expBar[0] != null)
        {
            if (!CardsData[1].IsMaxLevel)
            {
                if (isMainFirseTime)
                {
                    if (CardsData[1].Exp + Main_Exp > CardsData[1].RequiredExp)
                    {
                        expBar[0].GetComponent<UICountSlider>().StartCountSlider(CardsData[1].Exp, CardsData[1].RequiredExp, CardsData[1].RequiredExp, 0.3f, SliderCount_1End);
                    }
                    else
                    {
                        expBar[0].GetComponent<UICountSlider>().StartCountSlider(CardsData[1].Exp, CardsData[1].Exp + Main_Exp, CardsData[1].RequiredExp, 0.3f, SliderCount_1End);
                    }
                }
                else
                {
                    // A later segment measures the remaining EXP against the requirement of level
                    // Level + MainNextLevel - 1, which is the level the bar now represents.
                    if (0 + Main_Exp > CommonData.Instance.CardLevelTable.RequiredExp(CardsData[1].Level + MainNextLevel - 1, CardsData[1].Info.m_ExpType))
                    {
                        // When the remainder exceeds that requirement, the segment reuses the
                        // card's stored Exp and RequiredExp as its range and ends at the maximum,
                        // so the end handler sees a full bar and goes round again.
                        expBar[0].GetComponent<UICountSlider>().StartCountSlider(CardsData[1].Exp, CardsData[1].RequiredExp, CardsData[1].RequiredExp, 0.3f, SliderCount_1End);
                    }
                    else
                    {
                        expBar[0].GetComponent<UICountSlider>().StartCountSlider(0, Main_Exp, CommonData.Instance.CardLevelTable.RequiredExp(CardsData[1].Level + MainNextLevel - 1, CardsData[1].Info.m_ExpType), 0.3f, SliderCount_1End);
                    }
                }
            }
            else
            {
                // A card at max level plays a full, static bar, and its end handler never advances
                // because IsMaxLevel is true.
                expBar[0].GetComponent<UICountSlider>().StartCountSlider(CardsData[1].RequiredExp, CardsData[1].RequiredExp, CardsData[1].RequiredExp, 0.3f, SliderCount_1End);
            }

            GameSoundManager.Instance.PlayOneShot("Sound/UI/UI_exp3");
            
        }
    }

    /// <summary>
    /// Same segment logic as RunCardEXP_Main, applied to CardsData[0] on expBar[1], with
    /// SliderCount_2End handling the end.
    /// </summary>
    void RunCardEXP_Snd()
    {
        if (expBar[1] != null)
        {
            if (!CardsData[0].IsMaxLevel)
            {
                if (isSndFirseTime)
                {
                    if (CardsData[0].Exp + Snd_Exp > CardsData[0].RequiredExp)
                    {
                        expBar[1].GetComponent<UICountSlider>().StartCountSlider(CardsData[0].Exp, CardsData[0].RequiredExp, CardsData[0].RequiredExp, 0.3f, SliderCount_2End);
                    }
                    else
                    {
                        expBar[1].GetComponent<UICountSlider>().StartCountSlider(CardsData[0].Exp, CardsData[0].Exp + Snd_Exp, CardsData[0].RequiredExp, 0.3f, SliderCount_2End);
                    }
                }
                else
                {
                    if (0 + Snd_Exp > CommonData.Instance.CardLevelTable.RequiredExp(CardsData[0].Level + SndNextLevel - 1, CardsData[0].Info.m_ExpType))
                    {
                        expBar[1].GetComponent<UICountSlider>().StartCountSlider(CardsData[0].Exp, CardsData[0].RequiredExp, CardsData[0].RequiredExp, 0.3f, SliderCount_2End);
                    }
                    else
                    {
                        expBar[1].GetComponent<UICountSlider>().StartCountSlider(0, Snd_Exp, CommonData.Instance.CardLevelTable.RequiredExp(CardsData[0].Level + SndNextLevel - 1, CardsData[0].Info.m_ExpType), 0.3f, SliderCount_2End);
                    }
                }
            }
            else
            {
                expBar[1].GetComponent<UICountSlider>().StartCountSlider(CardsData[0].RequiredExp, CardsData[0].RequiredExp, CardsData[0].RequiredExp, 0.3f, SliderCount_2End);
            }
            
        }

    }

    /// <summary>
    /// Same segment logic as RunCardEXP_Main, applied to CardsData[2] on expBar[2], with
    /// SliderCount_3End handling the end.
    /// </summary>
    void RunCardEXP_Trd()
    {
        if (expBar[2] != null)
        {
            if (!CardsData[2].IsMaxLevel)
            {
                if (isTrdFirseTime)
                {
                    if (CardsData[2].Exp + Trd_Exp > CardsData[2].RequiredExp)
                    {
                        expBar[2].GetComponent<UICountSlider>().StartCountSlider(CardsData[2].Exp, CardsData[2].RequiredExp, CardsData[2].RequiredExp, 0.3f, SliderCount_3End);
                    }
                    else
                    {
                        expBar[2].GetComponent<UICountSlider>().StartCountSlider(CardsData[2].Exp, CardsData[2].Exp + Trd_Exp, CardsData[2].RequiredExp, 0.3f, SliderCount_3End);
                    }
                }
                else
                {
                    if (0 + Trd_Exp > CommonData.Instance.CardLevelTable.RequiredExp(CardsData[2].Level + TrdNextLevel - 1, CardsData[2].Info.m_ExpType))
                    {
                        expBar[2].GetComponent<UICountSlider>().StartCountSlider(CardsData[2].Exp, CardsData[2].RequiredExp, CardsData[2].RequiredExp, 0.3f, SliderCount_3End);
                    }
                    else
                    {
                        expBar[2].GetComponent<UICountSlider>().StartCountSlider(0, Trd_Exp, CommonData.Instance.CardLevelTable.RequiredExp(CardsData[2].Level + TrdNextLevel - 1, CardsData[2].Info.m_ExpType), 0.3f, SliderCount_3End);
                    }
                }
            }
            else
            {
                expBar[2].GetComponent<UICountSlider>().StartCountSlider(CardsData[2].RequiredExp, CardsData[2].RequiredExp, CardsData[2].RequiredExp, 0.3f, SliderCount_3End);
            }
            
        }
    }

    /// <summary>
    /// Opens detail for the long-pressed reward. A General card pushes the card info page; a
    /// Fragment, an Item, or an Equipment card with no box open shows a card-detail message box,
    /// whose close callback clears isOpen.
    /// </summary>
    void pushUICardInfoPage()
    {
        if (tmpCard == null)
        {
            return;
        }

        if (tmpCard.Info.Type == CardType.General)
        {
            UICardInfoPage cardinfo = Main.Instance.PageManager.PushPage("UICardInfoPage") as UICardInfoPage;
            cardinfo.DisplayCardInfoForEnemy(tmpCard, 0);
        }
        else if (tmpCard.Info.Type == CardType.Fragment || tmpCard.Info.Type == CardType.Item
            || (tmpCard.Info.Type == CardType.Equipment && !isOpen))
        {
            isOpen = true;
            UIMessageBoxInfo info = new UIMessageBoxInfo();
            info.title = CommonData.Instance.TranslatedString(5110022);
            info.infomation = tmpCard.Info.Name;
            string content = null;
            content = CommonData.Instance.TranslatedString(CommonData.Instance.CardAppearanceTable.Data[tmpCard.InfoID].Introduction);
            UIPanel screenPanel = Panel.GetComponent<UIPanel>();
            UIMessageBox.ShowCardDetail(info, screenPanel, content, tmpCard.InfoID,
                () =>
                {

                },
                () =>
                {
                    backToGiftPage();
                }
                );
        }
        // Cleared in every case, so a repeated call without a new long press does nothing.
        tmpCard = null;
    }

    void backToGiftPage()
    {
        isOpen = false;
    }

    /// <summary>
    /// Called by name from the UIButtonMessageEx that LaterReward attaches to each reward button,
    /// after a 0.5 s press.
    /// </summary>
    void OnCardButtonLongPress(GameObject go)
    {
        CardButton cardButton = go.GetComponent<CardButton>();
        if (cardButton.ButtonCard != null)
        {
            tmpCard = cardButton.ButtonCard;
            pushUICardInfoPage();
        }
    }   

    /// <summary>
    /// Starts the first rank-bar segment from the player's current EXP. Example: Exp 80,
    /// requirement 100 and RankExp 150 animate 80 to 100, because the end is capped at the
    /// requirement. At max rank the bar is zeroed and the finish handler is called directly, which
    /// moves on to the card bars.
    /// </summary>
    void EXP_Finish()
    {

        RankBar.SetActive(true);

        beforeLabel.text = string.Format(MainUIGeneral.FormatString(5003023), startLV);

        float startexp = GameApp.Instance.SelfData.Exp;
		float maxexp = CommonData.Instance.PlayerLevelDataTable.m_PlayerLevelData [startLV].m_RequiredExp;

        // This early return happens after beforeLabel is set, so the label still shows the rank.
        if (startLV >= playerMaxLv)
        {
            RankBar.GetComponent<UISlider>().sliderValue = 0;
            OnExpBarCountFinish(RankBar.GetComponent<UICountSlider>());
            return;
        }

		float time = 0;

		if (RankExp != 0) 
		{
			time = Mathf.Clamp01((maxexp-startexp) / RankExp) * countAnimationTime;
		}

        // The end is capped at maxexp, so the slider reports a full bar whenever the rank EXP
        // reaches the next rank.
        if (startexp + RankExp >= maxexp)
        {
            RankBar.GetComponent<UICountSlider>().StartCountSlider(startexp, maxexp, maxexp, 0.3f, OnExpBarCountFinish);
        }
        else
        {
            RankBar.GetComponent<UICountSlider>().StartCountSlider(startexp, startexp + RankExp, maxexp, 0.3f, OnExpBarCountFinish);
        }

        GameSoundManager.Instance.PlayOneShot("Sound/UI/UI_exp3");
    }

    /// <summary>
    /// Starts each later rank segment from 0 on the requirement of the new startLV. Continuing the
    /// example, RankExp 130 with a requirement of 200 animates 0 to 130.
    /// </summary>
    void continueEXPBar()
    {
        beforeLabel.text = string.Format(MainUIGeneral.FormatString(5003023), startLV);

        float startexp = 0;
        float maxexp = CommonData.Instance.PlayerLevelDataTable.m_PlayerLevelData [startLV].m_RequiredExp;

        if (startLV >= playerMaxLv)
        {
            RankBar.GetComponent<UISlider>().sliderValue = 0;
            OnExpBarCountFinish(RankBar.GetComponent<UICountSlider>());
            return;
        }

        // A negative remainder left by OnExpBarCountFinish is treated as 0, which produces an
        // empty segment.
        if (RankExp <= 0)
        {
            RankExp = 0;
        }

        float time = 0;

        if (RankExp != 0)
        {
			time = Mathf.Clamp01(maxexp / RankExp) * countAnimationTime;
        }

        if (startexp + RankExp >= maxexp)
        {
            RankBar.GetComponent<UICountSlider>().StartCountSlider(startexp, maxexp, maxexp, 0.3f, OnExpBarCountFinish);
        }
        else
        {
            RankBar.GetComponent<UICountSlider>().StartCountSlider(0, RankExp, maxexp, 0.3f, OnExpBarCountFinish);
        }
        GameSoundManager.Instance.PlayOneShot("Sound/UI/UI_exp3");
    }

    /// <summary>
    /// First subtracts what the finished segment consumed: on the first segment the gap to
    /// RequiredExp, afterwards the full requirement of the level just filled. It then levels the
    /// card up only if the bar is full, the card is not at max, and its displayed level is still
    /// below startLV. Example: Level 5, Exp 40, RequiredExp 100, Main_Exp 150 leave 90 and show
    /// level 6.
    /// </summary>
    void SliderCount_1End(UICountSlider uiCountSlider)
    {
        if (isMainFirseTime)
        {
            Main_Exp -= CardsData[1].RequiredExp - CardsData[1].Exp;
            isMainFirseTime = false;
        }
        else
        {
            Main_Exp -= CommonData.Instance.CardLevelTable.RequiredExp(CardsData[1].Level + MainNext, CardsData[1].Info.m_ExpType);
        }
        
        if (Main_Exp <= 0)
        {
            Main_Exp = 0;
        }
        // Stops the slider before any new segment is scheduled on the same component.
        uiCountSlider.StopCountSlider();

        if (uiCountSlider.EndNum >= uiCountSlider.MaxNum)
        {
            if (CardsData[1].IsMaxLevel == false)
            {
                // The card's displayed level may only climb while it stays below the rank reached.
                if (CardsData[1].Level + MainNextLevel - 1 < startLV)
                {
                    // Star-based surpass multiplier applied to the level-table stats below.
                    float surpassRatio = CardsData[1] == null ? 1.0f : CommonData.Instance.GameSettings.SurpassRatio(1, CardsData[1].Star);
                    
                    MainNext++;
                    GameObject sfx = NGUITools.AddChild(cardsPoint[1], LvUpSfx);
                    GameSoundManager.Instance.PlayOneShot("Sound/UI/UI_up_effect");

                    lvUpValue[0].text = string.Empty; 

                    lvUpValue[0].text = CommonData.Instance.TranslatedString(5000178) + (CardsData[1].Level + MainNextLevel);
                    // Each value is the table stat for the new level, scaled by the card's
                    // minimum-stat percent and the surpass ratio, minus the card's current stat.
                    // Example: HP 1000 in the table, m_HPMin 120 and ratio 1 give 1200; with a
                    // current HP of 1100 the label shows 100. The card object itself is not
                    // updated, so a second level-up shows the total gain since the battle.
                    int[] DataValue = { (int)(((CommonData.Instance.HeroBasicTable.Data[CardsData[1].Level + MainNextLevel].m_HP * CardsData[1].Info.m_HPMin / 100) * surpassRatio) - CardsData[1].HealthPoint), (int)(((CommonData.Instance.HeroBasicTable.Data[CardsData[1].Level + MainNextLevel].m_Attack * CardsData[1].Info.m_AtkMin / 100) * surpassRatio) - CardsData[1].AttackValue), (int)(((CommonData.Instance.HeroBasicTable.Data[CardsData[1].Level + MainNextLevel].m_MP * CardsData[1].Info.m_SPMin / 100) * surpassRatio) - CardsData[1].SKillPoint), (int)(((CommonData.Instance.HeroBasicTable.Data[CardsData[1].Level + MainNextLevel].m_Int * CardsData[1].Info.m_IntMin / 100) * surpassRatio) - CardsData[1].IntPoint) };
                    StartCoroutine(showDataMain(DataValue));
                    MainNextLevel++;
                    MainFinish = 0;

                    // Invoked by name after 0.3 s so the level-up effect plays first; any
                    // CancelInvoke on this component also drops this call.
                    Invoke("RunCardEXP_Main", 0.3f);
                }
            }
        }
    }

    /// <summary>
    /// Spawns four jump-up labels over CardsData[1]'s point, 0.1 s apart, in HP, Attack, SP, Int
    /// order.
    /// </summary>
    IEnumerator showDataMain(int[] DataValue)
    {
        GameObject label_hp = NGUITools.AddChild(cardsPoint[1], Resources.Load("UILocal/Prefabs/JumpUpLabel") as GameObject);
        label_hp.GetComponent<JumpUpLabel>().Label.text = LevelUpStr[0] + " " + DataValue[0];

        yield return new WaitForSeconds(0.1f);

        GameObject label_str = NGUITools.AddChild(cardsPoint[1], Resources.Load("UILocal/Prefabs/JumpUpLabel") as GameObject);
        label_str.GetComponent<JumpUpLabel>().Label.text = LevelUpStr[1] + " " + DataValue[1];

        yield return new WaitForSeconds(0.1f);
        
        GameObject label_sp = NGUITools.AddChild(cardsPoint[1], Resources.Load("UILocal/Prefabs/JumpUpLabel") as GameObject);
        label_sp.GetComponent<JumpUpLabel>().Label.text = LevelUpStr[2] + " " + DataValue[2];
        
        yield return new WaitForSeconds(0.1f);
        
        GameObject label_int = NGUITools.AddChild(cardsPoint[1], Resources.Load("UILocal/Prefabs/JumpUpLabel") as GameObject);
        label_int.GetComponent<JumpUpLabel>().Label.text = LevelUpStr[3] + " " + DataValue[3];
    }

    /// <summary>
    /// Same as SliderCount_1End, applied to CardsData[0], SndNext and SndNextLevel, and
    /// lvUpValue[1].
    /// </summary>
    void SliderCount_2End(UICountSlider uiCountSlider)
    {
        if (isSndFirseTime)
        {
            Snd_Exp -= CardsData[0].RequiredExp - CardsData[0].Exp;
            isSndFirseTime = false;
        }
        else
        {
            Snd_Exp -= CommonData.Instance.CardLevelTable.RequiredExp(CardsData[0].Level + SndNext, CardsData[0].Info.m_ExpType);            
        }
        

        if (Snd_Exp <= 0)
        {
            Snd_Exp = 0;
        }
        uiCountSlider.StopCountSlider();

        if (uiCountSlider.EndNum >= uiCountSlider.MaxNum)
        {
            if (CardsData[0].IsMaxLevel == false)
            {
                if (CardsData[0].Level + SndNextLevel - 1 < startLV)
                {
                    float surpassRatio = CardsData[0] == null ? 1.0f : CommonData.Instance.GameSettings.SurpassRatio(1, CardsData[0].Star);

                    SndNext++;
                    GameObject sfx = NGUITools.AddChild(cardsPoint[0], LvUpSfx);
                    GameSoundManager.Instance.PlayOneShot("Sound/UI/UI_up_effect");
                    lvUpValue[1].text = string.Empty;

                    lvUpValue[1].text = CommonData.Instance.TranslatedString(5000178) + (CardsData[0].Level + SndNextLevel);
                    int[] DataValue = { (int)(((CommonData.Instance.HeroBasicTable.Data[CardsData[0].Level + SndNextLevel].m_HP * CardsData[0].Info.m_HPMin / 100) * surpassRatio) - CardsData[0].HealthPoint), (int)(((CommonData.Instance.HeroBasicTable.Data[CardsData[0].Level + SndNextLevel].m_Attack * CardsData[0].Info.m_AtkMin / 100) * surpassRatio) - CardsData[0].AttackValue), (int)(((CommonData.Instance.HeroBasicTable.Data[CardsData[0].Level + SndNextLevel].m_MP * CardsData[0].Info.m_SPMin / 100) * surpassRatio) - CardsData[0].SKillPoint), (int)(((CommonData.Instance.HeroBasicTable.Data[CardsData[0].Level + SndNextLevel].m_Int * CardsData[0].Info.m_IntMin / 100) * surpassRatio) - CardsData[0].IntPoint) };
                    StartCoroutine(showDataSnd(DataValue));
                    SndNextLevel++;
                    SndFinish = 0;

                    Invoke("RunCardEXP_Snd", 0.3f);
                }
            }
        }
    }

    /// <summary>
    /// Same as showDataMain, placed at cardsPoint[0].
    /// </summary>
    IEnumerator showDataSnd(int[] DataValue)
    {
        GameObject label_hp = NGUITools.AddChild(cardsPoint[0], Resources.Load("UILocal/Prefabs/JumpUpLabel") as GameObject);
        label_hp.GetComponent<JumpUpLabel>().Label.text = LevelUpStr[0] + " " + DataValue[0];

        yield return new WaitForSeconds(0.1f);

        GameObject label_str = NGUITools.AddChild(cardsPoint[0], Resources.Load("UILocal/Prefabs/JumpUpLabel") as GameObject);
        label_str.GetComponent<JumpUpLabel>().Label.text = LevelUpStr[1] + " " + DataValue[1];

        yield return new WaitForSeconds(0.1f);

        GameObject label_sp = NGUITools.AddChild(cardsPoint[0], Resources.Load("UILocal/Prefabs/JumpUpLabel") as GameObject);
        label_sp.GetComponent<JumpUpLabel>().Label.text = LevelUpStr[2] + " " + DataValue[2];

        yield return new WaitForSeconds(0.1f);

        GameObject label_int = NGUITools.AddChild(cardsPoint[0], Resources.Load("UILocal/Prefabs/JumpUpLabel") as GameObject);
        label_int.GetComponent<JumpUpLabel>().Label.text = LevelUpStr[3] + " " + DataValue[3];
    }

    /// <summary>
    /// Same as SliderCount_1End, applied to CardsData[2] and slot 2.
    /// </summary>
    void SliderCount_3End(UICountSlider uiCountSlider)
    {
        if (isTrdFirseTime)
        {
            Trd_Exp -= CardsData[2].RequiredExp - CardsData[2].Exp;
            isTrdFirseTime = false;
        }
        else
        {
            Trd_Exp -= CommonData.Instance.CardLevelTable.RequiredExp(CardsData[2].Level + TrdNext, CardsData[2].Info.m_ExpType);
        }

        if (Trd_Exp <= 0)
        {
            Trd_Exp = 0;
        }
        uiCountSlider.StopCountSlider();

        if (uiCountSlider.EndNum >= uiCountSlider.MaxNum)
        {
            if (CardsData[2].IsMaxLevel == false)
            {
                if (CardsData[2].Level + TrdNextLevel - 1 < startLV)
                {
                    float surpassRatio = CardsData[2] == null ? 1.0f : CommonData.Instance.GameSettings.SurpassRatio(1, CardsData[2].Star);

                    TrdNext++;
                    GameObject sfx = NGUITools.AddChild(cardsPoint[2], LvUpSfx);
                    GameSoundManager.Instance.PlayOneShot("Sound/UI/UI_up_effect");
                    lvUpValue[2].text = string.Empty;

                    lvUpValue[2].text = CommonData.Instance.TranslatedString(5000178) + (CardsData[2].Level + TrdNextLevel);
                    int[] DataValue = { (int)(((CommonData.Instance.HeroBasicTable.Data[CardsData[2].Level + TrdNextLevel].m_HP * CardsData[2].Info.m_HPMin / 100) * surpassRatio) - CardsData[2].HealthPoint), (int)(((CommonData.Instance.HeroBasicTable.Data[CardsData[2].Level + TrdNextLevel].m_Attack * CardsData[2].Info.m_AtkMin / 100) * surpassRatio) - CardsData[2].AttackValue), (int)(((CommonData.Instance.HeroBasicTable.Data[CardsData[2].Level + TrdNextLevel].m_MP * CardsData[2].Info.m_SPMin / 100) * surpassRatio) - CardsData[2].SKillPoint), (int)(((CommonData.Instance.HeroBasicTable.Data[CardsData[2].Level + TrdNextLevel].m_Int * CardsData[2].Info.m_IntMin / 100) * surpassRatio) - CardsData[2].IntPoint) };
                    StartCoroutine(showDataTrd(DataValue));
                    TrdNextLevel++;
                    TrdFinish = 0;

                    Invoke("RunCardEXP_Trd", 0.3f);
                }
            }
        }
    }

    /// <summary>
    /// Same as showDataMain, placed at cardsPoint[2].
    /// </summary>
    IEnumerator showDataTrd(int[] DataValue)
    {
        GameObject label_hp = NGUITools.AddChild(cardsPoint[2], Resources.Load("UILocal/Prefabs/JumpUpLabel") as GameObject);
        label_hp.GetComponent<JumpUpLabel>().Label.text = LevelUpStr[0] + " " + DataValue[0];

        yield return new WaitForSeconds(0.1f);

        GameObject label_str = NGUITools.AddChild(cardsPoint[2], Resources.Load("UILocal/Prefabs/JumpUpLabel") as GameObject);
        label_str.GetComponent<JumpUpLabel>().Label.text = LevelUpStr[1] + " " + DataValue[1];

        yield return new WaitForSeconds(0.1f);

        GameObject label_sp = NGUITools.AddChild(cardsPoint[2], Resources.Load("UILocal/Prefabs/JumpUpLabel") as GameObject);
        label_sp.GetComponent<JumpUpLabel>().Label.text = LevelUpStr[2] + " " + DataValue[2];

        yield return new WaitForSeconds(0.1f);

        GameObject label_int = NGUITools.AddChild(cardsPoint[2], Resources.Load("UILocal/Prefabs/JumpUpLabel") as GameObject);
        label_int.GetComponent<JumpUpLabel>().Label.text = LevelUpStr[3] + " " + DataValue[3];
    }

    /// <summary>
    /// End handler for every rank-bar segment. It subtracts the EXP consumed: the gap to the first
    /// requirement, then each full requirement. If the bar filled below max rank, it advances
    /// startLV and runs another segment; otherwise it starts the three card bars. Example: RankExp
    /// 150 minus (100 - 80) leaves 130, rank + 1; the 0 to 130 segment on 200 leaves -70 and stops.
    /// </summary>
    void OnExpBarCountFinish(UICountSlider countSlider)
    {
        GameSoundManager.Instance.StopBGM();
        float maxexp = CommonData.Instance.PlayerLevelDataTable.m_PlayerLevelData [startLV].m_RequiredExp;

        if (isFirstTime)
        {
            RankExp -= maxexp - Game.GameApp.Instance.SelfData.Exp;
            isFirstTime = false;
        }
        else
        {
            RankExp -= maxexp;
        }

        if (RankBar != null && RankBar.GetComponent<UICountSlider>() != null)
        {
            if (startLV >= playerMaxLv)
            {
                // The three card bars are staggered by one frame each (5, 6 and 7 frames).
                CDaemon.CallAfterFrames(5, () => { RunCardEXP_Main(); });
                CDaemon.CallAfterFrames(6, () => { RunCardEXP_Snd(); });
                CDaemon.CallAfterFrames(7, () => { RunCardEXP_Trd(); });
                return;
            }

            if (countSlider.EndNum >= countSlider.MaxNum && startLV < playerMaxLv)
            {
                startLV++;
                continueEXPBar();
            }
            else
            {

                CDaemon.CallAfterFrames(5, () => { RunCardEXP_Main(); });
                CDaemon.CallAfterFrames(6, () => { RunCardEXP_Snd(); });
                CDaemon.CallAfterFrames(7, () => { RunCardEXP_Trd(); });
            }

            // Snaps the rank slider to its end value after the next step has been chosen.
            RankBar.GetComponent<UICountSlider>().DisplayEndingValue();
        }
    }

    /// <summary>
    /// Starts the reward reveal 5 frames later; RewardData runs its own timed steps from there.
    /// </summary>
    void ShowReward()
    {
        AllFinish = 1;
        GameSoundManager.Instance.StopBGM();
        CDaemon.CallAfterFrames(5, () => { RewardData(); });
    }
    #endregion

    /// <summary>
    /// Registers the invite-reply handler before any add-friend request can be sent. Five frames
    /// later it pauses scene animation and disables NPCAI on every active enemy, and only when a
    /// PauseController exists. It also resets HUDContinueGame.ReviveCount to 1.
    /// </summary>
    void Start() 
	{
        GameApp.Instance.MsgHandler.Listener.OnInviteFriend = OnHelperInviteMsgRecive;
        
        CDaemon.CallAfterFrames(5, () => 
        {
			if (PauseController.Instance != null)
			{
				PauseController.Instance.PauseAnimation(true);

				GameObject[] enemies = GameObject.FindGameObjectsWithTag("enemy");
				foreach (GameObject enemy in enemies)
				{
					if (enemy.activeSelf)
					{
						enemy.GetComponent<NPCAI>().enabled = false;
					}
				}
			}
        });
        HUDContinueGame.ReviveCount = 1;
    }

    /// <summary>
    /// Reply to the InviteFriend request sent by OnConfirmToAddHelper. It first destroys the
    /// waiting add-friend page, then shows one message per InviteResult in the screen panel. Only
    /// Success disables the add-friend button.
    /// </summary>
    private void OnHelperInviteMsgRecive(WebMsg msg)
    {
        InviteFriendMsg recMsg = (InviteFriendMsg)msg;
        if (_battleHelper != null)
        {
            Destroy(_battleHelper.gameObject);
        }

        UIPanel screenPanel = Panel.GetComponent<UIPanel>();
        if (screenPanel != null)
        {
            switch (recMsg.m_Result)
            {
                case InviteResult.Success:
                    isAddFriend = true;
                    Add_Friend.GetComponent<UIButton>().isEnabled = false;
                    UIMessageBox.Show(screenPanel, 5000924, 5000927, 5000014, OnMessageBoxOK);
                    break;
                case InviteResult.InviterTooManyFriend:
                    UIMessageBox.Show(screenPanel, 5000924, 5000929, 5000014, OnMessageBoxOK);
                    break;
                case InviteResult.InviteeTooManyFriend:
                    UIMessageBox.Show(screenPanel, 5000924, 5000928, 5000014, OnMessageBoxOK);
                    break;
                case InviteResult.InviterTooManyInvitation:
                    UIMessageBox.Show(screenPanel, 5000924, 5000941, 5000014, OnMessageBoxOK);
                    break;
                case InviteResult.InviteeTooManyInvitation:
                    UIMessageBox.Show(screenPanel, 5000924, 5000942, 5000014, OnMessageBoxOK);
                    break;
                case InviteResult.IsFriend:
                    UIMessageBox.Show(screenPanel, 5000924, 5000930, 5000014, OnMessageBoxOK);
                    break;
                default:
                    UIMessageBox.Show(screenPanel, 5000924, 5000943, 5000014, OnMessageBoxOK);
                    break;
            }
        }
    }

    #region lvup

    /// <summary>
    /// Plays the rank-up effect with a language-specific prefab (TW, CN, EN, with TW as the
    /// fallback) under MessagePos. It then schedules the sounds, makes the effect clickable after
    /// 0.5 s, and finishes it automatically after 1.5 s; whichever of the click or the timer comes
    /// first moves on to the summary box.
    /// </summary>
    public void DisplayLVUpSFX()
    {
        string soundName = "UILocal/SFX/rank_up_in";
        if (CommonData.lang == CommonData.Lang.TW)
        {
            soundName += "_tw";
        }
        else if (CommonData.lang == CommonData.Lang.CN)
        {
            soundName += "_cn";
        }
        else if (CommonData.lang == CommonData.Lang.EN)
        {
            soundName += "_en";
        }
        else
        {
            soundName += "_tw";
        }
		
		GameObject LVUpSFXPrefab = Resources.Load(soundName) as GameObject; 
		GameObject sfx = NGUITools.AddChild(MessagePos, LVUpSFXPrefab);			
        GameSoundManager.Instance.PlayOneShot("Sound/UI/UI_up_effect");
        Vector3 pos = Vector3.zero;
        sfx.transform.localPosition = pos;

        _lvUpSFX = sfx;

		Invoke ("PlayLVUpSound", lvUpSoundDelay);
		Invoke ("PlayLVUpLabelSound", lvUpLabelSoundDelay);
		Invoke ("AddLVUpUIButtonMessage", lvUpEnableClickTime);
		Invoke ("OnLvUpSFXFinish", lvUpStayTime);
    }

	/// <summary>
	/// The effect may already be gone when this fires, so it is checked before handlers are
	/// attached.
	/// </summary>
	private void AddLVUpUIButtonMessage()
	{
		if (_lvUpSFX != null)
		{
			MainUIGeneral.AddUIButtonMessage(_lvUpSFX, gameObject, "OnLVUpSFXClick", UIButtonMessage.Trigger.OnClick);
			MainUIGeneral.AddCourseButton(_lvUpSFX, catagory, lvUpBtnName);
			MainUIGeneral.AddDoubleClickPreventer(_lvUpSFX);
		}
	}

	private string lvUpBtnName { get { return "LVUp"; } }
	private string lvUpMsgBoxName { get { return "LVUpMsg"; } }

	private string lvUpSFX { get { return "UILocal/SFX/rank_up_in"; } }
	private string lvUpSound { get { return MainUIGeneral.SoundQuest; } }

    private string lvUpLabelSound { get { return "Sound/UI/UI_lv_up"; } }

	private void PlayLVUpSound()
	{
		GameAudioManager.PlaySound(lvUpSound);
	}

	private void PlayLVUpLabelSound()
	{
		GameAudioManager.PlayMultiSound(lvUpLabelSound);
	}

    /// <summary>
    /// Removes the click listener so a second tap cannot fire again. CancelInvoke drops the pending
    /// sounds and the automatic OnLvUpSFXFinish, so the finish runs exactly once, from here.
    /// </summary>
    void OnLVUpSFXClick(GameObject go)
    {
        // remove the uibutton event listener
        UIButtonMessage btnMsg = go.GetComponent<UIButtonMessage>();
        if (btnMsg != null)
        {
            Destroy(btnMsg);
        }

		CancelInvoke ();

		// Passes the effect's CourseButton to CourseManager.NextStep before the effect is
		// destroyed.
		CourseManager.Instance.NextStep (go.GetComponent<CourseButton> ());

        OnLvUpSFXFinish();
    }

    /// <summary>
    /// Reached from the 1.5 s timer or from a click. It destroys the effect and opens the level-up
    /// summary.
    /// </summary>
    void OnLvUpSFXFinish()
    {
        if (_lvUpSFX != null)
        {
            Destroy(_lvUpSFX);
            _lvUpSFX = null;
        }

        ShowLVUpInfoMessageBox();
    }

	/// <summary>
	/// Shows at most one unlock notice per call and returns, and the notice's click leads back here
	/// through OnLvUpMsgClick; repeated clicks therefore walk the list one notice at a time. The
	/// order is trial groups 2–6, auto fight, the level thresholds, then escort. When nothing is
	/// left, OnLVUpInfoFinish shows the leave buttons.
	/// </summary>
	void ShowOpenMesage()
	{
        if (LegendOpen_2 == 0)
        {
            bool isPassed = false;
            EnterLevelResult result;
            // A trial-group notice is considered only while EnterLevelGroupCheck reports the group
            // as not enterable. The clear stages come from SoulOpenTable, and the level just
            // cleared counts as cleared.
            PlayerData.Instance.EnterLevelGroupCheck(CommonData.Instance.LevelGroupTable.Data[ElitID[1]], out result);

            if (result != EnterLevelResult.OK)
            {
                if (GameApp.Instance.SelfData.IsLevelClear(CommonData.Instance.SoulOpenTable.Data[ElitID[1]].m_ClearStage_1) || LevelID == CommonData.Instance.SoulOpenTable.Data[ElitID[1]].m_ClearStage_1)
                {
                    isPassed = true;
                }
                else
                {
                    isPassed = false;
                }
                if (GameApp.Instance.SelfData.IsLevelClear(CommonData.Instance.SoulOpenTable.Data[ElitID[1]].m_ClearStage_2) || LevelID == CommonData.Instance.SoulOpenTable.Data[ElitID[1]].m_ClearStage_2)
                {
                    isPassed = true;
                }
                else
                {
                    isPassed = false;
                }
                if (isPassed)
                {
                    LegendOpen_2 = 1;
                    Legend_2_Open();
                    return;
                }
            }
        }
        if (LegendOpen_3 == 0)
        {
            bool isPassed = false;
            EnterLevelResult result;
            PlayerData.Instance.EnterLevelGroupCheck(CommonData.Instance.LevelGroupTable.Data[ElitID[2]], out result);

            if (result != EnterLevelResult.OK)
            {
                if (GameApp.Instance.SelfData.IsLevelClear(CommonData.Instance.SoulOpenTable.Data[ElitID[2]].m_ClearStage_1) || LevelID == CommonData.Instance.SoulOpenTable.Data[ElitID[2]].m_ClearStage_1)
                {
                    isPassed = true;
                }
                else
                {
                    isPassed = false;
                }
                if (GameApp.Instance.SelfData.IsLevelClear(CommonData.Instance.SoulOpenTable.Data[ElitID[2]].m_ClearStage_2) || LevelID == CommonData.Instance.SoulOpenTable.Data[ElitID[2]].m_ClearStage_2)
                {
                    isPassed = true;
                }
                else
                {
                    isPassed = false;
                }
                if (isPassed)
                {

                    LegendOpen_3 = 1;
                    Legend_3_Open();
                    return;
                }
            }
        }
        if (LegendOpen_4 == 0)
        {
            bool isPassed = false;
            EnterLevelResult result;
            PlayerData.Instance.EnterLevelGroupCheck(CommonData.Instance.LevelGroupTable.Data[ElitID[3]], out result);

            if (result != EnterLevelResult.OK)
            {
                if (GameApp.Instance.SelfData.IsLevelClear(CommonData.Instance.SoulOpenTable.Data[ElitID[3]].m_ClearStage_1) || LevelID == CommonData.Instance.SoulOpenTable.Data[ElitID[3]].m_ClearStage_1)
                {
                    isPassed = true;
                }
                else
                {
                    isPassed = false;
                }
                if (GameApp.Instance.SelfData.IsLevelClear(CommonData.Instance.SoulOpenTable.Data[ElitID[3]].m_ClearStage_2) || LevelID == CommonData.Instance.SoulOpenTable.Data[ElitID[3]].m_ClearStage_2)
                {
                    isPassed = true;
                }
                else
                {
                    isPassed = false;
                }
                if (isPassed)
                {
                    LegendOpen_4 = 1;
                    Legend_4_Open();
                    return;
                }
            }
        }
        if (LegendOpen_5 == 0)
        {
            bool isPassed = false;
            EnterLevelResult result;
            PlayerData.Instance.EnterLevelGroupCheck(CommonData.Instance.LevelGroupTable.Data[ElitID[4]], out result);

            if (result != EnterLevelResult.OK)
            {
                if (GameApp.Instance.SelfData.IsLevelClear(CommonData.Instance.SoulOpenTable.Data[ElitID[4]].m_ClearStage_1) || LevelID == CommonData.Instance.SoulOpenTable.Data[ElitID[4]].m_ClearStage_1)
                {
                    isPassed = true;
                }
                else
                {
                    isPassed = false;
                }
                if (GameApp.Instance.SelfData.IsLevelClear(CommonData.Instance.SoulOpenTable.Data[ElitID[4]].m_ClearStage_2) || LevelID == CommonData.Instance.SoulOpenTable.Data[ElitID[4]].m_ClearStage_2)
                {
                    isPassed = true;
                }
                else
                {
                    isPassed = false;
                }
                if (isPassed)
                {
                    LegendOpen_5 = 1;
                    Legend_5_Open();
                    return;
                }
            }
        }
        if (LegendOpen_6 == 0)
        {
            bool isPassed = false;
            EnterLevelResult result;
            PlayerData.Instance.EnterLevelGroupCheck(CommonData.Instance.LevelGroupTable.Data[ElitID[5]], out result);

            if (result != EnterLevelResult.OK)
            {
                if (GameApp.Instance.SelfData.IsLevelClear(CommonData.Instance.SoulOpenTable.Data[ElitID[5]].m_ClearStage_1) || LevelID == CommonData.Instance.SoulOpenTable.Data[ElitID[5]].m_ClearStage_1)
                {
                    isPassed = true;
                }
                else
                {
                    isPassed = false;
                }
                if (GameApp.Instance.SelfData.IsLevelClear(CommonData.Instance.SoulOpenTable.Data[ElitID[5]].m_ClearStage_2) || LevelID == CommonData.Instance.SoulOpenTable.Data[ElitID[5]].m_ClearStage_2)
                {
                    isPassed = true;
                }
                else
                {
                    isPassed = false;
                }
                if (isPassed)
                {
                    LegendOpen_6 = 1;
                    Legend_6_Open();
                    return;
                }
            }
        }
        // Each check from here on sets its flag before showing its notice, so a notice appears
        // once per account when the flag is stored. The level checks require startLV, the rank
        // reached, to be at or above the setting while SelfData.Level is below it. Example:
        // pre-battle rank 14, reached 15, setting 15.
        if (LevelID == CommonData.Instance.GameSettings.AutoFightingLevelID && AutoOpenStageID == 0)
        {
            AutoOpenStageID = 1;
            SomethingOpen(5002007);
            return;
        }

        //5063125 装備開放
        if (startLV >= CommonData.Instance.GameSettings.EquipOpenLevel && GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.EquipOpenLevel && EquipSysOpenStageID == 0)
        {
            EquipSysOpenStageID = 1;
            SomethingOpen(5063125);
            return;
        }

        //5063126 装備強化開放
        if (startLV >= CommonData.Instance.GameSettings.EquipUpLevel && GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.EquipUpLevel && EquipLvUpOpenStageID == 0)
        {
            EquipLvUpOpenStageID = 1;
            SomethingOpen(5063126);
            return;
        }

        //5000388 商店開放
        if (startLV >= CommonData.Instance.GameSettings.ShopOpenLevel && GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.ShopOpenLevel && ShopOpenStageID == 0)
        {
            ShopOpenStageID = 1;
            SomethingOpen(5000388);
            return;
        }

        //5000395 技能書開放
        if (startLV >= CommonData.Instance.GameSettings.SkillOpenLevel && GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.SkillOpenLevel && SkillOpenStageID == 0)
        {
            SkillOpenStageID = 1;
            SomethingOpen(5000395);
            return;
        }

        //5000292 紐帶開放
        if (startLV >= CommonData.Instance.GameSettings.GemOpen && GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.GemOpen && GemOpenStageID == 0)
        {
            GemOpenStageID = 1;
            SomethingOpen(5000292);
            return;
        }
        // Activity notice, under the same threshold rule.
        if (startLV >= CommonData.Instance.GameSettings.ActivityOpenLevel && GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.ActivityOpenLevel && ActivityOpenStageID == 0)
        {
			ActivityOpenStageID = 1;
			SomethingOpen(5000385);
			return;
		}
        //5000452 每日任務開放
        if (startLV >= CommonData.Instance.GameSettings.DailyMissionLevel && GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.DailyMissionLevel && QuestOpenStageID == 0)
        {
            QuestOpenStageID = 1;
            SomethingOpen(5000452);
            return;
        }
        //5000280 PVP開放
        if (startLV >= CommonData.Instance.GameSettings.PVPOpenLevel && GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.PVPOpenLevel && LastPvpOpenPageID == 0)
        {
            LastPvpOpenPageID = 1;
            SomethingOpen(5000280);
            return;
        }
        //5000384 試練開放
        if (GameApp.Instance.SelfData.IsLevelClear(CommonData.Instance.SoulOpenTable.Data[ElitID[0]].m_ClearStage_1) || LevelID == CommonData.Instance.SoulOpenTable.Data[ElitID[0]].m_ClearStage_1)
        {
            // Unlike the other level checks, the base trial notice does not require the pre-battle
            // rank to be below LegendOpenLevel; it also requires its first clear stage.
            if (startLV >= CommonData.Instance.GameSettings.LegendOpenLevel && LegendOpenStageID == 0)
            {
                LegendOpenStageID = 1;
                SomethingOpen(5000384);
                return;
            }
        }
        //5000290 塔入口開放
        if (startLV >= CommonData.Instance.GameSettings.TowerOpenLevel && GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.TowerOpenLevel && LastTowerOpenPageID == 0)
        {
            LastTowerOpenPageID = 1;
            SomethingOpen(5000290);
            return;
        }
        //5000394 金錢試煉開放
        if (startLV >= CommonData.Instance.GameSettings.MoneymoneyOpenLevel && GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.MoneymoneyOpenLevel && MoneymoneyOpenPageID == 0)
        {
            MoneymoneyOpenPageID = 1;
            SomethingOpen(5000394);
            return;
        }
        //5063119 装備進化開放
        if (startLV >= CommonData.Instance.GameSettings.EquipEnhanceLV && GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.EquipEnhanceLV && EquipEnhanceOpenPageID == 0)
        {
            EquipEnhanceOpenPageID = 1;
            SomethingOpen(5063119);
            return;
        }
        //5120302 競技場開放
        if (startLV >= CommonData.Instance.GameSettings.SuperPVPOpenLevel && GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.SuperPVPOpenLevel && SuperPVPStageID == 0)
        {
            SuperPVPStageID = 1;
            SomethingOpen(5120302);
            return;
        }
        //5063118 装備超越開放
        if (startLV >= CommonData.Instance.GameSettings.EquipSurpassRankLimit && GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.EquipSurpassRankLimit)
        {
            // If the account has the "EquipSurpassOff" flag, the chain ends here and every later
            // check is skipped.
            if (GameApp.Instance.SelfData.Flags.Contains("EquipSurpassOff"))
            {
                OnLVUpInfoFinish();
                return;
            }
            else if (EquipSurpassStageID == 0)
            {
                EquipSurpassStageID = 1;
                SomethingOpen(5063118);
                return;
            }
        }
        //5012018 全团物语
        if (startLV >= CommonData.Instance.GameSettings.AllHeroOpenLevel && GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.AllHeroOpenLevel)
        {
            // The "MilitarySaintOff" flag ends the chain in the same way.
            if (GameApp.Instance.SelfData.Flags.Contains("MilitarySaintOff"))
            {
                OnLVUpInfoFinish();
                return;
            }
            else if (SaintLevelStageID == 0)
            {
                SaintLevelStageID = 1;
                SomethingOpen(5012018);
                return;
            }
        }
        //5120367 好友对战开放
        if (startLV >= CommonData.Instance.GameSettings.LinkPVPLv && GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.LinkPVPLv && FriendsPVPStageID == 0)
        {
            FriendsPVPStageID = 1;
            SomethingOpen(5120367);
            return;
        }
        //5000294 公会入口开放
        if (startLV >= CommonData.Instance.GameSettings.CompanyOpenLevel && GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.CompanyOpenLevel && GuildOpenStageID == 0)
        {
            GuildOpenStageID = 1;
            SomethingOpen(5000294);
            return;
        }
        // The escort notice is skipped while the account has the "pvpEscortOff" flag.
        if (startLV >= CommonData.Instance.GameSettings.CarOpenLevel && GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.CarOpenLevel && !GameApp.Instance.SelfData.Flags.Contains("pvpEscortOff") && EscortStageID == 0)
        {
            EscortStageID = 1;
            SomethingOpen(5067203);
            return;
        }

        // No notice remains, so the result screen closes out with the leave buttons.
        OnLVUpInfoFinish();
	}

    /// <summary>
    /// Shows the rank-up summary built by GenerateLVUpString. The click handlers are attached 0.5 s
    /// later, so an early tap does nothing.
    /// </summary>
    void ShowLVUpInfoMessageBox()
    {
        UIMessageBoxInfo msgInfo = new UIMessageBoxInfo();
        msgInfo.title = CommonData.Instance.TranslatedString(5000031);
        msgInfo.infomation = GenerateLVUpString();
        msgInfo.infoPivot = UIWidget.Pivot.Center;
        _msgBox = UIMessageBox.Show(msgInfo, MessagePos.GetComponent<UIPanel>());

        Invoke("AddLvUpMsgBoxBtnMsg", 0.5f);
    }

    /// <summary>
    /// Expects _msgBox to be set; every caller assigns it just before scheduling this method.
    /// </summary>
    void AddLvUpMsgBoxBtnMsg()
    {
        MainUIGeneral.AddUIButtonMessage(_msgBox.tweenObject, gameObject, "OnLvUpMsgClick", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddCourseButton(_msgBox.tweenObject, catagory, lvUpMsgBoxName);
        MainUIGeneral.AddDoubleClickPreventer(_msgBox.tweenObject);
    }

    /// <summary>
    /// Removes the listener and cancels pending invokes, including any AddLvUpMsgBoxBtnMsg still
    /// queued for this box, then asks ShowOpenMesage for the next notice.
    /// </summary>
    void OnLvUpMsgClick(GameObject go)
    {
        // remove the uibutton event listener
        UIButtonMessage btnMsg = go.GetComponent<UIButtonMessage>();
        if (btnMsg != null)
        {
            Destroy(btnMsg);
        }

		CancelInvoke ();

		if (go.GetComponent<UIButtonMessage> () != null) 
		{
			Destroy (go.GetComponent<UIButtonMessage> ());
		}

        ShowOpenMesage();
    }

    /// <summary>
    /// Closes the current box, with its collider disabled so it cannot be clicked while leaving. It
    /// then sets up every leave button that was not destroyed and slides the row in.
    /// </summary>
    void OnLVUpInfoFinish()
    {
        if (_msgBox != null)
        {
            if (_msgBox.gameObject.GetComponent<BoxCollider>() != null)
            {
                _msgBox.gameObject.GetComponent<BoxCollider>().enabled = false;
            }
            _msgBox.LeaveFunction();
            _msgBox = null;
        }

        leaveBtns.SetActive(true);

		if (Add_Friend != null)
		{
			SetupBtn(Add_Friend, "add_friends", 5000061);
		}

		if (back_Home != null)
		{
			SetupBtn(back_Home, "bacg_home", 5030002);
		}

		if (back_Map != null)
		{
			SetupBtn(back_Map, "back_map", 5000301);
		}

		if (back_Again != null)
		{
			SetupBtn(back_Again, "back_again", 5003014);
		}

		if (back_Next != null)
		{
			SetupBtn(back_Next, "back_next", 5003015);
		}

        TweenPosition.Begin(leaveBtns, 0.2f, new Vector3(0, 80, 0));
    }

    /// <summary>
    /// Replaces the current box with the notice for ElitID[1], formatting the group name into text
    /// 5000379. It becomes clickable after lvUpEnableClickTime, and its click returns to
    /// ShowOpenMesage. Legend_3_Open to Legend_6_Open repeat this for ElitID[2] to ElitID[5].
    /// </summary>
    void Legend_2_Open()
    {
        if (_msgBox != null)
        {
            if (_msgBox.gameObject.GetComponent<BoxCollider>() != null)
            {
                _msgBox.gameObject.GetComponent<BoxCollider>().enabled = false;
            }
            _msgBox.LeaveFunction();
            _msgBox = null;
        }

        UIMessageBoxInfo msgInfo = new UIMessageBoxInfo();
        msgInfo.title = CommonData.Instance.TranslatedString(5000031);
        msgInfo.infomation = 
            string.Format(MainUIGeneral.FormatString(5000379),
            CommonData.Instance.LevelGroupTable.Data[ElitID[1]].Name );
        msgInfo.infoPivot = UIWidget.Pivot.Center;
        _msgBox = UIMessageBox.Show(msgInfo, MessagePos.GetComponent<UIPanel>());

        Invoke("AddLvUpMsgBoxBtnMsg", lvUpEnableClickTime);
    }
    /// <summary>
    /// As Legend_2_Open, for ElitID[2].
    /// </summary>
    void Legend_3_Open()
    {
        if (_msgBox != null)
        {
            if (_msgBox.gameObject.GetComponent<BoxCollider>() != null)
            {
                _msgBox.gameObject.GetComponent<BoxCollider>().enabled = false;
            }
            _msgBox.LeaveFunction();
            _msgBox = null;
        }

        UIMessageBoxInfo msgInfo = new UIMessageBoxInfo();
        msgInfo.title = CommonData.Instance.TranslatedString(5000031);
        msgInfo.infomation =
            string.Format(MainUIGeneral.FormatString(5000379),
            CommonData.Instance.LevelGroupTable.Data[ElitID[2]].Name);
        msgInfo.infoPivot = UIWidget.Pivot.Center;
        _msgBox = UIMessageBox.Show(msgInfo, MessagePos.GetComponent<UIPanel>());

        Invoke("AddLvUpMsgBoxBtnMsg", lvUpEnableClickTime);
    }
    /// <summary>
    /// As Legend_2_Open, for ElitID[3].
    /// </summary>
    void Legend_4_Open()
    {
        if (_msgBox != null)
        {
            if (_msgBox.gameObject.GetComponent<BoxCollider>() != null)
            {
                _msgBox.gameObject.GetComponent<BoxCollider>().enabled = false;
            }
            _msgBox.LeaveFunction();
            _msgBox = null;
        }

        UIMessageBoxInfo msgInfo = new UIMessageBoxInfo();
        msgInfo.title = CommonData.Instance.TranslatedString(5000031);
        msgInfo.infomation =
            string.Format(MainUIGeneral.FormatString(5000379),
            CommonData.Instance.LevelGroupTable.Data[ElitID[3]].Name);
        msgInfo.infoPivot = UIWidget.Pivot.Center;
        _msgBox = UIMessageBox.Show(msgInfo, MessagePos.GetComponent<UIPanel>());

        Invoke("AddLvUpMsgBoxBtnMsg", lvUpEnableClickTime);
    }
    /// <summary>
    /// As Legend_2_Open, for ElitID[4].
    /// </summary>
    void Legend_5_Open()
    {
        if (_msgBox != null)
        {
            if (_msgBox.gameObject.GetComponent<BoxCollider>() != null)
            {
                _msgBox.gameObject.GetComponent<BoxCollider>().enabled = false;
            }
            _msgBox.LeaveFunction();
            _msgBox = null;
        }

        UIMessageBoxInfo msgInfo = new UIMessageBoxInfo();
        msgInfo.title = CommonData.Instance.TranslatedString(5000031);
        msgInfo.infomation =
            string.Format(MainUIGeneral.FormatString(5000379),
            CommonData.Instance.LevelGroupTable.Data[ElitID[4]].Name);
        msgInfo.infoPivot = UIWidget.Pivot.Center;
        _msgBox = UIMessageBox.Show(msgInfo, MessagePos.GetComponent<UIPanel>());

        Invoke("AddLvUpMsgBoxBtnMsg", lvUpEnableClickTime);
    }
    /// <summary>
    /// As Legend_2_Open, for ElitID[5].
    /// </summary>
    void Legend_6_Open()
    {
        if (_msgBox != null)
        {
            if (_msgBox.gameObject.GetComponent<BoxCollider>() != null)
            {
                _msgBox.gameObject.GetComponent<BoxCollider>().enabled = false;
            }
            _msgBox.LeaveFunction();
            _msgBox = null;
        }

        UIMessageBoxInfo msgInfo = new UIMessageBoxInfo();
        msgInfo.title = CommonData.Instance.TranslatedString(5000031);
        msgInfo.infomation =
            string.Format(MainUIGeneral.FormatString(5000379),
            CommonData.Instance.LevelGroupTable.Data[ElitID[5]].Name);
        msgInfo.infoPivot = UIWidget.Pivot.Center;
        _msgBox = UIMessageBox.Show(msgInfo, MessagePos.GetComponent<UIPanel>());

        Invoke("AddLvUpMsgBoxBtnMsg", lvUpEnableClickTime);
    }

	/// <summary>
	/// Replaces the current box with a notice whose body is the formatted text for the given ID,
	/// and chains back to ShowOpenMesage on click like the trial notices.
	/// </summary>
	void SomethingOpen(int infomation)
	{
		if (_msgBox != null)
		{
			if (_msgBox.gameObject.GetComponent<BoxCollider>() != null)
			{
				_msgBox.gameObject.GetComponent<BoxCollider>().enabled = false;
			}
			_msgBox.LeaveFunction();
			_msgBox = null;
		}

		UIMessageBoxInfo msgInfo = new UIMessageBoxInfo();
		msgInfo.title = CommonData.Instance.TranslatedString(5000031);
        msgInfo.infomation = MainUIGeneral.FormatString(infomation);
		msgInfo.infoPivot = UIWidget.Pivot.Center;
		_msgBox = UIMessageBox.Show(msgInfo, MessagePos.GetComponent<UIPanel>());

		Invoke("AddLvUpMsgBoxBtnMsg", lvUpEnableClickTime);
	}

    /// <summary>
    /// At this point startLV is the rank reached and SelfData.Level is the pre-battle rank, so
    /// oldLevel holds the higher level here. Each cap line appears only when that level's value
    /// exceeds the pre-battle one, and it prints the reached level's value.
    /// </summary>
    string GenerateLVUpString()
    {
        int oldLevel = this.startLV;
        int newLevel = GameApp.Instance.SelfData.Level;

        StringBuilder sb = new StringBuilder();

        // title row
        sb.Append(string.Format(MainUIGeneral.FormatString(5040128), newLevel, oldLevel));
        sb.Append("\n");

        PlayerLevelData oldLevelData = CommonData.Instance.PlayerLevelDataTable.Get(oldLevel);
        PlayerLevelData newLevelData = CommonData.Instance.PlayerLevelDataTable.Get(newLevel);

        #region limit up

        if (oldLevelData != null && newLevelData != null)
        {
            if (oldLevelData.m_MaxLeadingCapacity > newLevelData.m_MaxLeadingCapacity)
            {
                string lvUpStr = lvUpInfoStr[1];
                lvUpStr = lvUpStr.Replace("<$t>", oldLevelData.m_MaxLeadingCapacity.ToString());
                sb.Append(lvUpStr);
                sb.Append("\n");
            }
        }

        if (oldLevelData != null && newLevelData != null)
        {
            if (oldLevelData.m_MaxStamina > newLevelData.m_MaxStamina)
            {
                string lvUpStr = lvUpInfoStr[2];
                lvUpStr = lvUpStr.Replace("<$t>", oldLevelData.m_MaxStamina.ToString());
                sb.Append(lvUpStr);
                sb.Append("\n");
            }
        }
        #endregion

        #region open something

        if (oldLevelData != null && newLevelData != null)
        {
            if (oldLevelData.m_FriendNum > newLevelData.m_FriendNum)
            {
                string lvUpStr = lvUpInfoStr[3];
                lvUpStr = lvUpStr.Replace("<$t>", oldLevelData.m_FriendNum.ToString());
                sb.Append(lvUpStr);
                sb.Append("\n");
            }
        }

        #endregion

        // Sums the recovery of every rank gained. Example: pre-battle 10 and reached 12 add the
        // values for levels 11 and 12.
        for (int i = newLevel + 1; i <= oldLevel; i++)
        {
            staminaValue += CommonData.Instance.PlayerLevelDataTable.Get(i).lvUpStaminaRecovery;
        }
        sb.Append(string.Format(staminaRecoverStr, staminaValue));

        // end of content
        return sb.ToString();
    }
    #endregion

    /// <summary>
    /// Reveals reward entry datanumber after 5 * datanumber + 2 frames (2, 7, 12, …) as a scaled-in
    /// card button showing its count, multiplied by an active activity's bonus factor where the
    /// item usage qualifies. Five frames after each reveal it checks whether this was the last
    /// reward; if so, it starts the rank-up flow or the reduced unlock checks.
    /// </summary>
    void LaterReward(int datanumber)
	{
		string activityScale = string.Empty;
        Activity activity = null;
        LevelInfo levelInfo = CommonData.Instance.LevelTable.FindLevelInfo(LevelID);
        if (levelInfo != null)
        {
            LevelGroupInfo pveLevelGroupInfo = CommonData.Instance.LevelGroupTable.GetInfo(levelInfo.LevelGroupID);
            if (pveLevelGroupInfo != null)
            {
                // Uses the first activity whose bonus applies to this level's group type, if any.
                activity = GameApp.Instance.ActivityData.Activities.Values.FirstOrDefault(x => x.IsBonusLevelType(pveLevelGroupInfo.Type));
                if (activity != null)
                {
                    activityScale = string.Format("x{0}", activity.Info.BonusFactor);
                }
            }
        }

        CDaemon.CallAfterFrames(5 * datanumber+2, () => 
        {
            RewardCards++;
            GameSoundManager.Instance.StopBGM();
            GameSoundManager.Instance.PlayOneShot("Sound/UI/UI_getcard2");
			GameObject rewardCards = NGUITools.AddChild(rewardScroll.GetComponent<ScrollPanel>().Panel.gameObject, cardButton);
			// Starts at 1% scale and tweens to 80% in 0.1 s.
			rewardCards.transform.localScale = Vector3.one*0.01f;
            TweenScale.Begin(rewardCards,0.1f,Vector3.one*0.8f);

			rewardCards.AddComponent<UIDragScrollView>();
			CardButton rewardCardButton = rewardCards.GetComponent<CardButton>();

            if (null != rewardCardButton)
            {
                CardButton.Property prop = new CardButton.Property();
                prop.isAmountShow = true;
				prop.card =MainUIGeneral.GenerateDefaultCard(rewardData[datanumber].ID,false);
                prop.card.Amount = RewardAmount[rewardData[datanumber].ID];

                if (activity != null && activity.IsBonusItemUsage(prop.card.Info.Usage))
                {
                    prop.card.Amount = RewardAmount[rewardData[datanumber].ID] * activity.Info.BonusFactor;
                }

				prop.enableState = CardEnable.Normal;
				prop.isUsing = false;
				prop.sortType = SortType.Rank;
				prop.isLockShow = false;

                rewardCardButton.ShowCardButton(prop,false);
                rewardCardButton.EnableSurpassPoint(false);

				// Turns off the button's default events and reports presses through
				// UIButtonMessageEx instead: OnCardButtonLongPress on release after a 0.5 s hold,
				// cancelled by dragging.
				rewardCardButton.dontAddCardButtonEvent = true;
				UIButtonMessageEx btnMsgEx = rewardCards.AddComponent<UIButtonMessageEx>();
				MainUIGeneral.AddDoubleClickPreventer(rewardCards);
				btnMsgEx.trigger = UIButtonMessageEx.Trigger.OnRelease;
				btnMsgEx.cancelPressWhenDragging = true;
				btnMsgEx.target = gameObject;
				btnMsgEx.longPressDuration = 0.5f;
				btnMsgEx.functionName = "OnCardButtonLongPress";

				MainUIGeneral.AddCourseButton(rewardCards, "FightingPage", "Reward");
                MainUIGeneral.AddUIButtonSoundPlayer(rewardCards, MainUIGeneral.SoundAgree);
                MainUIGeneral.AddDoubleClickPreventer(rewardCards);
            }
            // The grid is repositioned after each new button so the scroll content lays out again.
            rewardScroll.GetComponent<ScrollPanel>().ObjGride.repositionNow = true;
			
            CDaemon.CallAfterFrames(3, () =>
            {
                GameObject sfx1 = NGUITools.AddChild(rewardCards, Rewardsfx); 
            });
            
            // Only the callback that sees RewardCards reach rewardData.Count continues.
            CDaemon.CallAfterFrames(5, ()=>
            {
                if (RewardCards >= rewardData.Count)
                {
                    isFinishReward = true;
                    // SelfData.Level below startLV means the rank bar passed at least one rank, so
                    // the rank-up effect and its full notice chain run.
                    if (GameApp.Instance.SelfData.Level < startLV)
                    {
                        DisplayLVUpSFX();
                    }
                    else
                    {
                        // Without a rank gain, only auto fight, the base trial and trial groups
                        // 2–6 are checked here. If one shows, its click continues through
                        // ShowOpenMesage; otherwise the leave buttons appear 15 frames later.
                        if (LevelID == CommonData.Instance.GameSettings.AutoFightingLevelID && AutoOpenStageID == 0)
                        {
                            AutoOpenStageID = 1;
                            SomethingOpen(5002007);
                            return;
                        }
                        if (GameApp.Instance.SelfData.IsLevelClear(CommonData.Instance.SoulOpenTable.Data[ElitID[0]].m_ClearStage_1) || LevelID == CommonData.Instance.SoulOpenTable.Data[ElitID[0]].m_ClearStage_1)
                        {
                            if (startLV >= CommonData.Instance.GameSettings.LegendOpenLevel && LegendOpenStageID == 0)
                            {
                                LegendOpenStageID = 1;
                                SomethingOpen(5000384);
                                return;
                            }
                        }
                        if (LegendOpen_2 == 0)
                        {
                            bool isPassed = false;
                            EnterLevelResult result;
                            PlayerData.Instance.EnterLevelGroupCheck(CommonData.Instance.LevelGroupTable.Data[ElitID[1]], out result);

                            if (result != EnterLevelResult.OK)
                            {
                                if (GameApp.Instance.SelfData.IsLevelClear(CommonData.Instance.SoulOpenTable.Data[ElitID[1]].m_ClearStage_1) || LevelID == CommonData.Instance.SoulOpenTable.Data[ElitID[1]].m_ClearStage_1)
                                {
                                    isPassed = true;
                                }
                                else
                                {
                                    isPassed = false;
                                }
                                if (GameApp.Instance.SelfData.IsLevelClear(CommonData.Instance.SoulOpenTable.Data[ElitID[1]].m_ClearStage_2) || LevelID == CommonData.Instance.SoulOpenTable.Data[ElitID[1]].m_ClearStage_2)
                                {
                                    isPassed = true;
                                }
                                else
                                {
                                    isPassed = false;
                                }
                                if (isPassed)
                                {
                                    LegendOpen_2 = 1;
                                    Legend_2_Open();
                                    return;
                                }
                            }
                        }
                        if (LegendOpen_3 == 0)
                        {
                            bool isPassed = false;
                            EnterLevelResult result;
                            PlayerData.Instance.EnterLevelGroupCheck(CommonData.Instance.LevelGroupTable.Data[ElitID[2]], out result);

                            if (result != EnterLevelResult.OK)
                            {
                                if (GameApp.Instance.SelfData.IsLevelClear(CommonData.Instance.SoulOpenTable.Data[ElitID[2]].m_ClearStage_1) || LevelID == CommonData.Instance.SoulOpenTable.Data[ElitID[2]].m_ClearStage_1)
                                {
                                    isPassed = true;
                                }
                                else
                                {
                                    isPassed = false;
                                }
                                if (GameApp.Instance.SelfData.IsLevelClear(CommonData.Instance.SoulOpenTable.Data[ElitID[2]].m_ClearStage_2) || LevelID == CommonData.Instance.SoulOpenTable.Data[ElitID[2]].m_ClearStage_2)
                                {
                                    isPassed = true;
                                }
                                else
                                {
                                    isPassed = false;
                                }
                                if (isPassed)
                                {

                                    LegendOpen_3 = 1;
                                    Legend_3_Open();
                                    return;
                                }
                            }
                        }
                        if (LegendOpen_4 == 0)
                        {
                            bool isPassed = false;
                            EnterLevelResult result;
                            PlayerData.Instance.EnterLevelGroupCheck(CommonData.Instance.LevelGroupTable.Data[ElitID[3]], out result);

                            if (result != EnterLevelResult.OK)
                            {
                                if (GameApp.Instance.SelfData.IsLevelClear(CommonData.Instance.SoulOpenTable.Data[ElitID[3]].m_ClearStage_1) || LevelID == CommonData.Instance.SoulOpenTable.Data[ElitID[3]].m_ClearStage_1)
                                {
                                    isPassed = true;
                                }
                                else
                                {
                                    isPassed = false;
                                }
                                if (GameApp.Instance.SelfData.IsLevelClear(CommonData.Instance.SoulOpenTable.Data[ElitID[3]].m_ClearStage_2) || LevelID == CommonData.Instance.SoulOpenTable.Data[ElitID[3]].m_ClearStage_2)
                                {
                                    isPassed = true;
                                }
                                else
                                {
                                    isPassed = false;
                                }
                                if (isPassed)
                                {
                                    LegendOpen_4 = 1;
                                    Legend_4_Open();
                                    return;
                                }
                            }
                        }
                        if (LegendOpen_5 == 0)
                        {
                            bool isPassed = false;
                            EnterLevelResult result;
                            PlayerData.Instance.EnterLevelGroupCheck(CommonData.Instance.LevelGroupTable.Data[ElitID[4]], out result);

                            if (result != EnterLevelResult.OK)
                            {
                                if (GameApp.Instance.SelfData.IsLevelClear(CommonData.Instance.SoulOpenTable.Data[ElitID[4]].m_ClearStage_1) || LevelID == CommonData.Instance.SoulOpenTable.Data[ElitID[4]].m_ClearStage_1)
                                {
                                    isPassed = true;
                                }
                                else
                                {
                                    isPassed = false;
                                }
                                if (GameApp.Instance.SelfData.IsLevelClear(CommonData.Instance.SoulOpenTable.Data[ElitID[4]].m_ClearStage_2) || LevelID == CommonData.Instance.SoulOpenTable.Data[ElitID[4]].m_ClearStage_2)
                                {
                                    isPassed = true;
                                }
                                else
                                {
                                    isPassed = false;
                                }
                                if (isPassed)
                                {
                                    LegendOpen_5 = 1;
                                    Legend_5_Open();
                                    return;
                                }
                            }
                        }
                        if (LegendOpen_6 == 0)
                        {
                            bool isPassed = false;
                            EnterLevelResult result;
                            PlayerData.Instance.EnterLevelGroupCheck(CommonData.Instance.LevelGroupTable.Data[ElitID[5]], out result);

                            if (result != EnterLevelResult.OK)
                            {
                                if (GameApp.Instance.SelfData.IsLevelClear(CommonData.Instance.SoulOpenTable.Data[ElitID[5]].m_ClearStage_1) || LevelID == CommonData.Instance.SoulOpenTable.Data[ElitID[5]].m_ClearStage_1)
                                {
                                    isPassed = true;
                                }
                                else
                                {
                                    isPassed = false;
                                }
                                if (GameApp.Instance.SelfData.IsLevelClear(CommonData.Instance.SoulOpenTable.Data[ElitID[5]].m_ClearStage_2) || LevelID == CommonData.Instance.SoulOpenTable.Data[ElitID[5]].m_ClearStage_2)
                                {
                                    isPassed = true;
                                }
                                else
                                {
                                    isPassed = false;
                                }
                                if (isPassed)
                                {
                                    LegendOpen_6 = 1;
                                    Legend_6_Open();
                                    return;
                                }
                            }
                        }
                        CDaemon.CallAfterFrames(15, () =>
                        {

                            leaveBtns.SetActive(true);

                            if (Add_Friend != null)
                            {
                                SetupBtn(Add_Friend, "add_friends", 5000061);
                            }

                            if (back_Home != null)
                            {
                                SetupBtn(back_Home, "bacg_home", 5030002);
                            }

                            if (back_Map != null)
                            {
                                SetupBtn(back_Map, "back_map", 5000301);
                            }

                            if (back_Again != null)
                            {
                                SetupBtn(back_Again, "back_again", 5003014);
                            }

                            if (back_Next != null)
                            {
                                SetupBtn(back_Next, "back_next", 5003015);
                            }

                            TweenPosition.Begin(leaveBtns, 0.2f, new Vector3(0, 80, 0));
                        });                     
                    }
                    
                }
            });
		});
	}

	/// <summary>
	/// Reveals money after 5 frames, friend points after 20, and the reward list after 35.
	/// </summary>
	void RewardData()
	{
		aboutReward.SetActive (true);
        CDaemon.CallAfterFrames(5, () =>
        {
            Money.SetActive(true);
            moneyValue.text = totleMoney.ToString();
        });

        CDaemon.CallAfterFrames(20, () =>
        {
            Friend.SetActive(true);
            friendValue.text = totleFriend.ToString();
        });  
          
        CDaemon.CallAfterFrames(35, () => 
		{
			rewardScroll.gameObject.SetActive (true);
            friendValue.text = totleFriend.ToString();
			for (int i = 0; i < rewardData.Count; i++) 
			{
				LaterReward (i);
			}

            // With no reward entries no LaterReward runs, so the leave buttons are shown here
            // instead.
            if (rewardData.Count <= 0 || rewardData == null)
            {
                leaveBtns.SetActive(true);

                if (Add_Friend != null)
                {
                    SetupBtn(Add_Friend, "add_friends", 5000061);
                }

                if (back_Home != null)
                {
                    SetupBtn(back_Home, "bacg_home", 5030002);
                }

                if (back_Map != null)
                {
                    SetupBtn(back_Map, "back_map", 5000301);
                }

                if (back_Again != null)
                {
                    SetupBtn(back_Again, "back_again", 5003014);
                }

                if (back_Next != null)
                {
                    SetupBtn(back_Next, "back_next", 5003015);
                }

                TweenPosition.Begin(leaveBtns, 0.2f, new Vector3(0, 80, 0));
            }
            // Runs after the buttons are set up, so for type-8 levels the add-friend and retry
            // buttons end up hidden.
            SetBtnStatus();
		});
	}

    /// <summary>
    /// While more than 8 reward buttons have been added and the reveal is not finished, the scroll
    /// bar is kept pinned at its end so each new card stays in view.
    /// </summary>
    void Update()
    {
        if (rewardScroll.GetComponent<ScrollPanel>().ScrollBar.GetComponent<UIScrollBar>().value < 1 && RewardCards > 8 && isFinishReward == false)
        {
            rewardScroll.GetComponent<ScrollPanel>().ScrollBar.GetComponent<UIScrollBar>().value = 1;
        }
    }

	/// <summary>
	/// Several paths can set up the same button, so onClick is cleared first to keep exactly one
	/// OnBtnClick handler.
	/// </summary>
	private void SetupBtn(GameObject btn, string courseName, int LabelID)
	{
		if (btn.GetComponentInChildren<UILabel>() != null)
		{
			btn.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(LabelID);
		}

		UIButton tmp = btn.GetComponent<UIButton>();
		tmp.onClick.Clear();
		EventDelegate.Add(tmp.onClick, OnBtnClick);

		MainUIGeneral.AddCourseButton(btn, "FightintFinishBtn", courseName);
        MainUIGeneral.AddUIButtonSoundPlayer(btn, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(btn);
	}

    /// <summary>
    /// Does nothing without helper data. An existing friend gets the friend-point result page, and
    /// anyone else gets the add-friend page.
    /// </summary>
    void AddFriends()
    {
        if (helperInfo != null && helperInfo.CardInfo != null)
        {
            if (helperInfo.IsFriend == true)
			{
				ShowFriendValueResult (helperInfo);
            }
            else
            {
                ShowAddBattleFriend(helperInfo);
            }
               
        }
    }

	/// <summary>
	/// The page ends through BattleResultEnd whether or not CourseManager training is enabled.
	/// </summary>
	private void BattleResultPageEnd()
	{
		if (CourseManager.Instance != null && CourseManager.Instance.TrainingEnable)
		{
			BattleResultEnd();

			return;
		}

		BattleResultEnd();
	}

    /// <summary>
    /// The add-friend button is tested on its own, outside the else-if chain. Each leave button
    /// stores its LeaveBattleStageID value before the fade-out.
    /// </summary>
    private void OnBtnClick()
    {
        GameObject btn = UIButton.current.gameObject;
		if (btn == Add_Friend)
		{
			AddFriends ();
		}
        if (btn == back_Home)
        {
            LeaveBattleStageID = 0;
            Debug.Log("Go_Home");
			BattleResultPageEnd();
        }
        else if (btn == back_Map)
        {
            LeaveBattleStageID = 1;
            Debug.Log("Go_Map");
			BattleResultPageEnd();
        }
        else if (btn == back_Again)
        {
            LeaveBattleStageID = 2;
            Debug.Log("Go_Again");
			BattleResultPageEnd();
        }
        else if (btn == back_Next)
        {
            LeaveBattleStageID = 3;
            Debug.Log("Go_Next");
			BattleResultPageEnd();
        }
    }

    /// <summary>
    /// Opens the add-friend page only when no helper page exists; a destroyed page compares equal
    /// to null, so it can be opened again.
    /// </summary>
    void ShowAddBattleFriend(ContactInfo helperInfo)
    {
        if (_battleHelperPage == null)
        {
            GameObject obj = NGUITools.AddChild(gameObject, BattleHelperPref);
            BattleHelperPage bhp = obj.GetComponent<BattleHelperPage>();
            bhp.ShowAddFriendPage(helperInfo, OnConfirmToAddHelper, OnAddHelperCancel);

            _battleHelperPage = obj;
        }
    }
	/// <summary>
	/// Opens the friend-point result page, with the same single-instance rule as
	/// ShowAddBattleFriend.
	/// </summary>
	void ShowFriendValueResult(ContactInfo helperInfo)
	{
		if (_battleHelperPage == null)
		{
			GameObject obj = NGUITools.AddChild(gameObject, BattleHelperPref);
			BattleHelperPage bhp = obj.GetComponent<BattleHelperPage>();
			bhp.ShowPointResultPage(helperInfo, OnHelperResult);

			_battleHelperPage = obj;
		}
	}

    /// <summary>
    /// When the friend list is at MaxFriendNum, the page is destroyed and the full-list box is
    /// shown. Otherwise the page is kept with its buttons disabled until OnHelperInviteMsgRecive
    /// receives the reply to InviteFriend.
    /// </summary>
    void OnConfirmToAddHelper(BattleHelperPage page)
    {      
        if (FriendCount >= MaxFriendNum)
        {
            if (page != null)
            {
                Destroy(page.gameObject);
                ShowPlayerFriendFullBox(null);
            }
            else
            {
                ShowPlayerFriendFullBox(null);
            }
        }
        else
        {
            _battleHelper = page;
            if (page != null)
            {
                page.EnableAllButton(false);
            }
            GameApp.Instance.MsgHandler.InviteFriend(helperInfo.ID);   
        }
    }

    /// <summary>
    /// Creates at most one full-list box at a time, slightly in front of Panel (z -0.2);
    /// OnMessageBoxOK destroys it.
    /// </summary>
    void ShowPlayerFriendFullBox(UIPageAnimation uiPageAnimation)
    {
        if (_uiMsgBox == null)
        {
            UIMessageBoxInfo info = new UIMessageBoxInfo();
            info.title = CommonData.Instance.TranslatedString(5000924);
            info.infomation = CommonData.Instance.TranslatedString(5000929);
            info.okString = CommonData.Instance.TranslatedString(5000014);

            GameObject s1 = NGUITools.AddChild(Panel, Resources.Load(usMsgBoxPath) as GameObject);
            s1.transform.localPosition = new Vector3(0, 0, -0.2f);
            UIMessageBox uiMsgBox = s1.GetComponent<UIMessageBox>();
            uiMsgBox.ShowSingleBtnMesageBox(info, OnMessageBoxOK);
            _uiMsgBox = s1;
        }
    }

    void OnAddHelperCancel(BattleHelperPage page)
    {
        if (page != null)
        {
            Destroy(page.gameObject);
        }
        else
        {
            Destroy(page.gameObject);
        }
    }

    void OnHelperResult(BattleHelperPage page)
    {
        if (page != null)
        {
            Destroy(page.gameObject);
        }
        else
        {
            Destroy(page.gameObject);
        }
    }

    /// <summary>
    /// Destroys the full-list box if one is open.
    /// </summary>
    void OnMessageBoxOK()
    {
        if (_uiMsgBox != null)
        {
            Destroy(_uiMsgBox);
        }
        else
        {
            Destroy(_uiMsgBox);
        }
    }

    /// <summary>
    /// Loads MainPage once the camera fade-out completes.
    /// </summary>
    void BattleResultEnd()
    {
        CameraFadeInOut.Instance.FadeOut(() =>
		{
			Application.LoadLevel("MainPage"); 
		});
    }

	/// <summary>
	/// Resumes scene animation and sets enemy AI enabled to false, but only when the
	/// PauseController has not already been destroyed. It then passes this component to
	/// MRelease.ClearAllObjectPoint.
	/// </summary>
	public void OnDestroy()
	{
		if (!PauseController.destroyed)
		{
			PauseController.Instance.PauseAnimation(false);
			GameObject[] enemies = GameObject.FindGameObjectsWithTag("enemy");
			foreach (GameObject enemy in enemies)
			{
				if (enemy.activeSelf)
				{
					enemy.GetComponent<NPCAI>().enabled = false;
				}
			}
		}

		MRelease.ClearAllObjectPoint(this);
    }
}
