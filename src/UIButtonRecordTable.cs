/*
 * Keeps fixed Chinese display labels for UI pages and buttons, keyed by two enums, and reports
 * button presses. A caller first runs initial on the shared Instance to fill both maps, then calls
 * sendRecord with a page and a button. With firstCheck set, sendRecord keeps a PlayerPrefs flag
 * for each page-button pair, so an analytics event named after the button goes out only on the
 * first press of that pair, and later presses stop early. Without firstCheck it skips the flag and
 * the event and only looks up the button's label.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIButtonRecordTable
{
    /// <summary>
    /// Created once during type initialization and handed out by Instance; the constructor is
    /// public, so other instances can still be made, and each of them has its own maps.
    /// </summary>
    private static readonly UIButtonRecordTable _instance = new UIButtonRecordTable();

    /// <summary>
    /// Returns the field above; nothing here calls initial, so a caller reading the maps through
    /// Instance gets null until initial has run on it.
    /// </summary>
    public static UIButtonRecordTable Instance
    {
        get { return _instance; }
    }

    /// <summary>
    /// Null until initial runs. Not every pageName has an entry: FriendsPage, ShareToFBRewardPage,
    /// RankingBoardHomePage and RankingBoardPage are never added, so indexing with them throws
    /// KeyNotFoundException, while TryGetValue returns false.
    /// </summary>
    public Dictionary<pageName, string> idToName_Page;
    /// <summary>
    /// Null until initial runs. After it, every buttonName member has a label, so the lookup in
    /// sendRecord succeeds for any declared value. Labels are not unique (enterComplexActivityPage
    /// and enterActivityPage share one), so a button cannot be found from its label.
    /// </summary>
    public Dictionary<buttonName, string> idToName_Button;

    /// <summary>
    /// Members take implicit values from 0 in declaration order, so inserting one in the middle
    /// shifts every later value; sendRecord uses only the member names, through ToString, and these
    /// do not change when members are reordered.
    /// </summary>
    public enum pageName
    {
        PeddlerPage,
        PvpShopPage,
        ExpeditionShopPage,
        MoneyMoneyShopPage,
        GuildShopPage,
        TimeShopPage,
        RareShopPage,
        RouletteShopPage,
        EquipmentPage,
        ItemPage,
        FragmentPage,
        SystemPage,
        RealTimePage,
        RealTimeSelectRolePage,
        GuildPage,
        GuildManagerPage,
        EscortPage,
        SystemUnLockBox,
        FBInvitePage,
        ShieldPage,
        MainPage,
        FriendsPage,
        ChatPage,
        DailyRewardPage,
        LevelRewardPage,
        StartRewardPage,
        OnlineTimesRewardPage,
        ShareToFBRewardPage,
        NewBieControl,
        GachaPage,
        FightingPage,
        PvpRankBattlePage,
        ExpeditionPage,
        BountyChallengePage,
        RecordPage,
        RankTopPage,
        GuildMainPage,
        RankingBoardHomePage,
        RankingBoardPage,
        BCContingentPage,
        STBContingentPage,//王者降臨編隊
        FriendSkillPage,
        MailPage,
        CardinfoPage,
        ExpeditionContingentPage,
        GemPage,//印記
    }
    /// <summary>
    /// sendRecord turns these member names into PlayerPrefs keys and analytics event names, so
    /// renaming a member resets its stored first-press flags and reports the press under a new
    /// event name.
    /// </summary>
    public enum buttonName
    {
        resetShopItems,
        boardGirl,
        enterWeaponPage,
        enterArmorPage,
        enterAccessoriesPage,
        enterMarkingPage,
        enterConsumablesPage,
        enterEvolutionPage,
        enterSoulPage,
        enterFrag_EquipPage,
        enterFrag_ConsumPage,
        enterFrag_EvoluPage,
        enterSystemSetPage,
        enterHelpPage,
        enterInformationPage,
        enterLanguagePage,
        enterComplexActivityPage,
        enterOpeningCarnivalPage,
        enterVIPShopPage,
        enterVipPowerPage,
        enterRareShopPage,
        enterTimeShopPage,
        enterIAPGiftBag,
        enterRealTimePage,
        enterRealTimeSelectRolePage,
        enterWifiGame,
        enterRankingBoardPage,
        enterGrowthFundPage,
        enterEscortPage,
        enterGuildManagerPage,
        enterSystemUnlockBox,
        enterSystemUnlockInfoBox,
        getSystemUnlockReward,
        buySystemUnlockItem,
        enterFBInvitePage,
        enterShieldPage,
        unloadShied,
        enterUpShieldBox,
        enterUpStarShieldBox,
        enterShowUnityAds,
        enterGuildPage,
        enterFriendsPage,
        enterActivityPage,
        enterFragmentPage,
        enterItemPage,
        enterEquipmentPage,
        enterContingentPage,
        enterBattleRoundPage,
        enterStoreCoinSelectPage,
        enterSystemPage,
        enterPeddlerPage,
        enterQuestPage,
        enterQuestDailyPage,
        enterGLeg,
        enterBuySilver,
        enterBuystrength,
        enterChatPage,
        enterDailyRewardPage,
        enterLevelRewardPage,
        enterStartRewardPage,
        enterOnlineTimesRewardPage,
        entershareToFBRewardPage,
        enterNewbieStep_01,
        enterNewbieStep_02,
        enterNewbieStep_03,
        enterNewbieStep_04,
        enterNewbieStep_05,
        enterNewbieStep_06,
        enterNewbieStep_07,
        enterNewbieStep_08,
        enterNewbieStep_09,
        enterNewbieStep_10,
        enterNewbieStep_11,
        enterNewbieStep_12,
        enterNewbieStep_13,
        enterNewbieStep_14,
        enterNewbieStep_15,
        enterNewbieStep_16,
        enterNewbieStep_17,
        enterNewbieStep_18,
        enterNewbieStep_19,
        enterNewbieStep_20,
        enterNewbieStep_21,
        enterNewbieStep_22,
        enterNewbieStep_23,
        enterNewbieStep_24,
        enterNewbieStep_25,
        enterNewbieStep_26,
        enterNewbieStep_27,
        enterNewbieStep_28,
        enterNewbieStep_29,
        enterGachaPage,
        enterFightingPage,
        enterPvpRankBattlePage,
        enterExpeditionPage,
        enterBountyChallengePage,
        enterRecordPage,
        enterRankTopPage,
        enterGuildMainPage,
        enterRankingBoardHomePage,
        enterSpecialTimeBossPage,
        enterBCContingentPage,
        enterSTBContingentPage,
        STBStart,
        friendSkillChengeTeam,
        enterMailPresentContent,
        enterMailLetterContent,
        SeeCharacterDetail,
        EnterLevelUpPage,
        EnterSurpassSource,
        EnterChangeWeapon,
        EnterChangeArmor,
        EnterChangeAccessory,
        EnterGemPage,
        EnterStarUp,
        EnterRankUp,
        EnterSkillUp,
        EnterChangeGemPage,
        EnterEnhanceGemPage,
        ResonanceGem,
        SeeResonanceDetail,
        ExpeditionFloorInfo,
        ExpeditionRule,
        ExpeditionExchangeReward,
        EnterExpeditionContingentPage,
        ExpeditionRefresh,
        ExpeditionSort,
        ExpeditionAuto,
        ExpeditionGroupInfo,
        ExpeditionFriendSkill,
        ExpeditionStart,
    }

    /// <summary>
    /// Leaves both maps null; they are created only by initial.
    /// </summary>
    public UIButtonRecordTable()
    {

    }

    /// <summary>
    /// Builds both maps from scratch. New dictionaries are allocated first, so calling it again
    /// replaces the old maps instead of throwing on keys already added; within one call, a key
    /// repeated in the list below makes Add throw ArgumentException.
    /// </summary>
    public void initial()
    {
        idToName_Page = new Dictionary<pageName, string>();
        idToName_Button = new Dictionary<buttonName, string>();
        idToName_Page.Add(pageName.PeddlerPage, "商店頁面");
        idToName_Page.Add(pageName.PvpShopPage, "龍爭虎鬥商店頁面");
        idToName_Page.Add(pageName.ExpeditionShopPage, "死亡遊戲商店頁面");
        idToName_Page.Add(pageName.MoneyMoneyShopPage, "賞金擂台商店頁面");
        idToName_Page.Add(pageName.GuildShopPage, "公會商店頁面");
        idToName_Page.Add(pageName.TimeShopPage, "限時商店頁面");
        idToName_Page.Add(pageName.RareShopPage, "限購商店頁面");
        idToName_Page.Add(pageName.RouletteShopPage, "輪盤商店頁面");
        idToName_Page.Add(pageName.EquipmentPage, "裝備頁面");
        idToName_Page.Add(pageName.ItemPage, "道具頁面");
        idToName_Page.Add(pageName.FragmentPage, "碎片頁面");
        idToName_Page.Add(pageName.SystemPage, "設定頁面");
        idToName_Page.Add(pageName.RealTimePage, "即時戰鬥頁面");
        idToName_Page.Add(pageName.RealTimeSelectRolePage, "即時戰鬥選擇角色頁面");
        idToName_Page.Add(pageName.GuildPage, "武館頁面");
        // EscortPage is added before GuildManagerPage, unlike the enum order; dictionary lookups
        // do not depend on insertion order.
        idToName_Page.Add(pageName.EscortPage, "玩命快遞頁面");
        idToName_Page.Add(pageName.GuildManagerPage, "武館管理頁面");
        idToName_Page.Add(pageName.SystemUnLockBox, "等級開放獎勵視窗");
        idToName_Page.Add(pageName.FBInvitePage, "FB邀請頁面");
        idToName_Page.Add(pageName.ShieldPage, "遁甲頁面");

        idToName_Page.Add(pageName.MainPage, "主頁面");
        idToName_Page.Add(pageName.ChatPage, "聊天頁面");
        idToName_Page.Add(pageName.DailyRewardPage, "每日簽到頁面");
        idToName_Page.Add(pageName.LevelRewardPage, "等級獎勵頁面");
        idToName_Page.Add(pageName.StartRewardPage, "開服禮包頁面");
        idToName_Page.Add(pageName.OnlineTimesRewardPage, "線上禮包頁面");
        idToName_Page.Add(pageName.NewBieControl, "新手引導結點");
        idToName_Page.Add(pageName.GachaPage, "召喚頁面");
        idToName_Page.Add(pageName.FightingPage, "比武頁面");
        idToName_Page.Add(pageName.PvpRankBattlePage, "龍爭虎鬥頁面");
        idToName_Page.Add(pageName.ExpeditionPage, "死亡遊戲頁面");
        idToName_Page.Add(pageName.BountyChallengePage, "賞金擂台頁面");
        idToName_Page.Add(pageName.RecordPage, "龍出虎鬥對戰記錄頁面");
        idToName_Page.Add(pageName.RankTopPage, "龍出虎鬥排行榜頁面");
        idToName_Page.Add(pageName.GuildMainPage, "公會頁面");
        idToName_Page.Add(pageName.BCContingentPage, "賞金擂台編隊頁面");
        idToName_Page.Add(pageName.STBContingentPage, "王者降臨編隊頁面");
        idToName_Page.Add(pageName.FriendSkillPage, "羈絆頁面");
        idToName_Page.Add(pageName.MailPage, "信箱頁面");
        idToName_Page.Add(pageName.CardinfoPage, "武師資訊頁面");
        idToName_Page.Add(pageName.ExpeditionContingentPage, "死亡遊戲編隊頁面");
        idToName_Page.Add(pageName.GemPage, "印記頁面");

        // Button labels start here; this list covers every buttonName member, including all 29
        // newbie steps, which is what lets the lookup in sendRecord succeed for any declared
        // button.
        idToName_Button.Add(buttonName.resetShopItems, "重置商店");
        idToName_Button.Add(buttonName.boardGirl, "看板娘對話");
        idToName_Button.Add(buttonName.enterWeaponPage, "進入武器頁面");
        idToName_Button.Add(buttonName.enterArmorPage, "進入防具頁面");
        idToName_Button.Add(buttonName.enterAccessoriesPage, "進入飾品頁面");
        idToName_Button.Add(buttonName.enterMarkingPage, "進入印記頁面");
        idToName_Button.Add(buttonName.enterConsumablesPage, "進入消耗品頁面");
        idToName_Button.Add(buttonName.enterEvolutionPage, "進入素材頁面");
        idToName_Button.Add(buttonName.enterSoulPage, "進入武魂頁面");
        idToName_Button.Add(buttonName.enterFrag_EquipPage, "進入裝備碎片頁面");
        idToName_Button.Add(buttonName.enterFrag_ConsumPage, "進入消耗品碎片頁面");
        idToName_Button.Add(buttonName.enterFrag_EvoluPage, "進入素材碎片頁面");
        idToName_Button.Add(buttonName.enterSystemSetPage, "進入設定頁面");
        idToName_Button.Add(buttonName.enterHelpPage, "進入幫助頁面");
        idToName_Button.Add(buttonName.enterInformationPage, "進入資訊頁面");
        idToName_Button.Add(buttonName.enterLanguagePage, "進入語言頁面");
        idToName_Button.Add(buttonName.enterComplexActivityPage, "進入活動頁面");
        idToName_Button.Add(buttonName.enterOpeningCarnivalPage, "進入開服嘉年華頁面");
        idToName_Button.Add(buttonName.enterVIPShopPage, "進入VIP商店頁面");
        idToName_Button.Add(buttonName.enterVipPowerPage, "進入VIP特權頁面");
        idToName_Button.Add(buttonName.enterRareShopPage, "進入限量商店頁面");
        idToName_Button.Add(buttonName.enterTimeShopPage, "進入限時商店頁面");
        idToName_Button.Add(buttonName.enterIAPGiftBag, "進入一元禮包頁面");
        idToName_Button.Add(buttonName.enterRealTimePage, "進入即時戰鬥頁面");
        idToName_Button.Add(buttonName.enterRealTimeSelectRolePage, "進入即時戰鬥選擇角色頁面");
        idToName_Button.Add(buttonName.enterWifiGame, "進入WIFI即時戰鬥頁面");
        idToName_Button.Add(buttonName.enterRankingBoardPage, "進入競技排行榜頁面");
        idToName_Button.Add(buttonName.enterGrowthFundPage, "進入成長基金頁面");
        idToName_Button.Add(buttonName.enterEscortPage, "進入玩命快遞頁面");
        idToName_Button.Add(buttonName.enterGuildManagerPage, "進入武館管理頁面");
        idToName_Button.Add(buttonName.enterSystemUnlockBox, "進入等級開放獎勵頁面");
        idToName_Button.Add(buttonName.enterSystemUnlockInfoBox, "進入等級開放獎勵資訊頁面");
        idToName_Button.Add(buttonName.getSystemUnlockReward, "獲得開放獎勵");
        idToName_Button.Add(buttonName.buySystemUnlockItem, "購買開放獎勵項目");
        idToName_Button.Add(buttonName.enterFBInvitePage, "進入FB邀請頁面");
        idToName_Button.Add(buttonName.enterShieldPage, "進入遁甲頁面");
        idToName_Button.Add(buttonName.unloadShied, "卸除遁甲");
        idToName_Button.Add(buttonName.enterUpShieldBox, "進入遁甲強化UI");
        idToName_Button.Add(buttonName.enterUpStarShieldBox, "進入遁甲升星UI");
        idToName_Button.Add(buttonName.enterShowUnityAds, "進入免費禮品");

        idToName_Button.Add(buttonName.enterGuildPage, "進入公會頁面");
        idToName_Button.Add(buttonName.enterFriendsPage, "進入好友頁面");
        // Same label text as enterComplexActivityPage; repeated values are allowed because only
        // keys must be unique.
        idToName_Button.Add(buttonName.enterActivityPage, "進入活動頁面");
        idToName_Button.Add(buttonName.enterFragmentPage, "進入碎片頁面");
        idToName_Button.Add(buttonName.enterItemPage, "進入道具頁面");
        idToName_Button.Add(buttonName.enterEquipmentPage, "進入裝備頁面");
        idToName_Button.Add(buttonName.enterContingentPage, "進入武師頁面");
        idToName_Button.Add(buttonName.enterBattleRoundPage, "進入歷練頁面");
        idToName_Button.Add(buttonName.enterStoreCoinSelectPage, "進入儲值頁面");
        // Same label text as enterSystemSetPage.
        idToName_Button.Add(buttonName.enterSystemPage, "進入設定頁面");
        idToName_Button.Add(buttonName.enterPeddlerPage, "進入商店頁面");
        idToName_Button.Add(buttonName.enterQuestPage, "進入任務頁面");
        idToName_Button.Add(buttonName.enterQuestDailyPage, "進入每日任務頁面");
        idToName_Button.Add(buttonName.enterGLeg, "進入雞腿頁面");
        idToName_Button.Add(buttonName.enterBuySilver, "進入購買銀幣頁面");
        idToName_Button.Add(buttonName.enterBuystrength, "進入購買體力頁面");

        idToName_Button.Add(buttonName.enterChatPage, "進入聊天頁面");
        idToName_Button.Add(buttonName.enterDailyRewardPage, "進入每日簽到頁面");
        idToName_Button.Add(buttonName.enterLevelRewardPage, "進入等級獎勵頁面");
        idToName_Button.Add(buttonName.enterStartRewardPage, "進入開服禮包頁面");
        idToName_Button.Add(buttonName.enterOnlineTimesRewardPage, "進入線上禮包頁面");
        idToName_Button.Add(buttonName.entershareToFBRewardPage, "進入FB分享獎勵頁面");

        // Steps 01 to 29 get one label each; steps 24 and 27 carry identical text, so only the
        // enum member tells them apart.
        idToName_Button.Add(buttonName.enterNewbieStep_01, "加載前的“點擊繼續”");
        idToName_Button.Add(buttonName.enterNewbieStep_02, "公告關閉按鈕");
        idToName_Button.Add(buttonName.enterNewbieStep_03, "登陸頁面公告按鈕");
        idToName_Button.Add(buttonName.enterNewbieStep_04, "更換服務器按鈕");
        idToName_Button.Add(buttonName.enterNewbieStep_05, "進入遊戲按鈕");
        idToName_Button.Add(buttonName.enterNewbieStep_06, "角色名建立結束，點擊“確定使用此角色名嗎”");
        idToName_Button.Add(buttonName.enterNewbieStep_07, "點擊新手引導第一段對話：“不要掙扎了，跪著投降吧”");
        idToName_Button.Add(buttonName.enterNewbieStep_08, "點擊新手引導對話：李小龍：“這裡是......”");
        idToName_Button.Add(buttonName.enterNewbieStep_09, "搖桿操作說明“請點擊繼續”");
        idToName_Button.Add(buttonName.enterNewbieStep_10, "普通攻擊操作說明“請點擊繼續”");
        idToName_Button.Add(buttonName.enterNewbieStep_11, "招式操作說明“請點擊繼續”");
        idToName_Button.Add(buttonName.enterNewbieStep_12, "閃躲操作說明“請點擊繼續”");
        idToName_Button.Add(buttonName.enterNewbieStep_13, "切換雙截棍“請點擊繼續”");
        idToName_Button.Add(buttonName.enterNewbieStep_14, "好友助戰“請點擊繼續”");
        idToName_Button.Add(buttonName.enterNewbieStep_15, "進入主界面，點擊牙擦蘇對話：“Miss飛雪，你的基地不錯唷！剛好可以休息一下”");
        idToName_Button.Add(buttonName.enterNewbieStep_16, "成就“請點擊繼續”");
        idToName_Button.Add(buttonName.enterNewbieStep_17, "領取成就“請點擊繼續”");
        idToName_Button.Add(buttonName.enterNewbieStep_18, "確認“請點擊繼續”");
        idToName_Button.Add(buttonName.enterNewbieStep_19, "關閉成就頁面“請點擊繼續”");
        idToName_Button.Add(buttonName.enterNewbieStep_20, "召喚“請點擊繼續”");
        idToName_Button.Add(buttonName.enterNewbieStep_21, "英雄召喚“請點擊繼續”");
        idToName_Button.Add(buttonName.enterNewbieStep_22, "召喚1次“請點擊繼續”");
        idToName_Button.Add(buttonName.enterNewbieStep_23, "召喚頁面關閉按鈕“請點擊繼續”");
        idToName_Button.Add(buttonName.enterNewbieStep_24, "返回“請點擊繼續”");
        idToName_Button.Add(buttonName.enterNewbieStep_25, "主界面大師按鈕“請點擊繼續”");
        idToName_Button.Add(buttonName.enterNewbieStep_26, "自動編隊“請點擊繼續”");
        idToName_Button.Add(buttonName.enterNewbieStep_27, "返回“請點擊繼續”");
        idToName_Button.Add(buttonName.enterNewbieStep_28, "主界面歷練按鈕“請點擊繼續”");
        idToName_Button.Add(buttonName.enterNewbieStep_29, "關卡1-1冒險開始，點擊“出發”");
        idToName_Button.Add(buttonName.enterGachaPage, "進入召喚頁面");
        idToName_Button.Add(buttonName.enterFightingPage, "進入比武頁面");
        idToName_Button.Add(buttonName.enterPvpRankBattlePage, "進入龍爭虎鬥頁面");
        idToName_Button.Add(buttonName.enterExpeditionPage, "進入死亡遊戲頁面");
        idToName_Button.Add(buttonName.enterBountyChallengePage, "進入賞金擂台頁面");
        idToName_Button.Add(buttonName.enterRecordPage, "進入龍出虎鬥對戰記錄頁面");
        idToName_Button.Add(buttonName.enterRankTopPage, "進入龍出虎鬥排行榜頁面");
        idToName_Button.Add(buttonName.enterGuildMainPage, "進入公會頁面");
        idToName_Button.Add(buttonName.enterRankingBoardHomePage, "進入排行榜頁面");
        // enterSpecialTimeBossPage has no matching pageName member; the button and page maps are
        // independent, so a button needs no page entry.
        idToName_Button.Add(buttonName.enterSpecialTimeBossPage, "進入王者降臨頁面");
        idToName_Button.Add(buttonName.enterBCContingentPage, "進入賞金擂台編隊頁面");
        idToName_Button.Add(buttonName.enterSTBContingentPage, "進入王者降臨編隊頁面");
        idToName_Button.Add(buttonName.STBStart, "開始王者降臨");
        idToName_Button.Add(buttonName.friendSkillChengeTeam, "羈絆變更隊伍");
        idToName_Button.Add(buttonName.enterMailPresentContent, "信箱選擇禮物頁面");
        idToName_Button.Add(buttonName.enterMailLetterContent, "信箱選擇資訊頁面");
        idToName_Button.Add(buttonName.SeeCharacterDetail, "武師生平資訊");
        idToName_Button.Add(buttonName.EnterLevelUpPage, "進入升級頁面");
        idToName_Button.Add(buttonName.EnterSurpassSource, "查看武魂來源");
        idToName_Button.Add(buttonName.EnterChangeWeapon, "進入更換武器頁面");
        idToName_Button.Add(buttonName.EnterChangeArmor, "進入更換防具頁面");
        idToName_Button.Add(buttonName.EnterChangeAccessory, "進入更換飾品頁面");
        idToName_Button.Add(buttonName.EnterGemPage, "進入印記頁面");
        idToName_Button.Add(buttonName.EnterStarUp, "進入升星頁面");
        idToName_Button.Add(buttonName.EnterRankUp, "進入升階頁面");
        idToName_Button.Add(buttonName.EnterSkillUp, "進入技能升級頁面");
        idToName_Button.Add(buttonName.EnterChangeGemPage, "進入更換印記頁面");
        idToName_Button.Add(buttonName.EnterEnhanceGemPage, "進入強化印記頁面");
        idToName_Button.Add(buttonName.ResonanceGem, "印記共鳴");
        idToName_Button.Add(buttonName.SeeResonanceDetail, "共鳴資訊");
        idToName_Button.Add(buttonName.ExpeditionFloorInfo, "死亡遊戲樓層資訊");
        idToName_Button.Add(buttonName.ExpeditionRule, "死亡遊戲規則");
        idToName_Button.Add(buttonName.ExpeditionExchangeReward, "死亡遊戲兌換獎勵");
        idToName_Button.Add(buttonName.EnterExpeditionContingentPage, "進入死亡遊戲編隊頁面");
        idToName_Button.Add(buttonName.ExpeditionRefresh, "死亡遊戲進度重置");
        idToName_Button.Add(buttonName.ExpeditionSort, "死亡遊戲編隊排序");
        idToName_Button.Add(buttonName.ExpeditionAuto, "死亡遊戲自動編隊");
        idToName_Button.Add(buttonName.ExpeditionGroupInfo, "死亡遊戲戰力資訊");
        idToName_Button.Add(buttonName.ExpeditionFriendSkill, "死亡遊戲羈絆效果");
        idToName_Button.Add(buttonName.ExpeditionStart, "開始死亡遊戲");
    }

    /// <summary>
    /// Records a press of thisButton on thisPage. firstCheck defaults to false, which skips the
    /// once-per-pair event and goes straight to the label lookup. initial must have run on this
    /// instance first, or that lookup throws NullReferenceException.
    /// </summary>
    public void sendRecord(pageName thisPage, buttonName thisButton, bool firstCheck = false)
    {

        // PlayerPrefs persists across sessions, so "first" here means the first press stored in
        // this device's preferences, not the first press in this session.
        if (firstCheck)
        {
            // The key is the page name, an underscore and the button name; for example (GachaPage,
            // enterGachaPage) gives "GachaPage_enterGachaPage". Because the page is part of the
            // key, the same button pressed from two pages gets two separate flags and can send its
            // event twice.
            string firstKey = string.Format("{0}_{1}", thisPage, thisButton);
            // GetInt returns the default 0 when the key has never been stored, so a missing key
            // counts as the first press; any stored value other than 0 takes the else branch.
            if (PlayerPrefs.GetInt(firstKey, 0) == 0)
            {
                // The flag is set before the event is sent, so if the send throws, the pair is
                // still marked as recorded and a later press will not send the event.
                PlayerPrefs.SetInt(firstKey, 1);
                // Save writes the preferences now instead of waiting for a normal application
                // quit, so the flag survives the app being killed right after the first press.
                PlayerPrefs.Save();

                // The payload has a single field keyed by the button name, with the string "1" as
                // its value.
                JSONObject json = new JSONObject();
                json.AddField(thisButton.ToString(), "1");
                // The button name serves as the event name, and the JSON text goes as the second
                // argument.
                CDaemon<PelvoNoLiteMediator>.Instance.AfTrackEvent(thisButton.ToString(), json.ToString());
                // Only the button name is logged, so the same button sent from two pages produces
                // identical log lines.
                Debug.Log("Add Event:" + thisButton.ToString());
            }
            else
            {
                // Already recorded: logs and returns, so the label lookup below is skipped as
                // well.
                Debug.Log(string.Format("firstCheck sendRecord {0}_{1} already", thisPage, thisButton));
                return;
            }
        }

        // Reached on every first press and on every call with firstCheck false; data holds the
        // button's label under the key "UI".
        Dictionary<string, object> data = new Dictionary<string, object>();
        // The indexer throws KeyNotFoundException for a value outside the declared members, such
        // as one cast from an integer, because initial adds only the declared members.
        data.Add("UI", idToName_Button[thisButton]);
    }

}
