/// <summary>
/// Holds one public Callback slot per kind of server message, and invoking a slot passes the WebMsg
/// to every delegate attached to it. Most slots start as a delegate to the static no-op _dummy, so
/// invoking them before any handler is attached does nothing instead of throwing. Fourteen slots
/// have no initializer and stay null until something is attached, so they need a null test before
/// every direct invocation. The slots are instance fields, so each new MsgListener builds its own
/// delegates and shares no handlers with another instance.
/// </summary>
public class MsgListener
{
    /// <summary>
    /// Every slot has this multicast type, so += appends a handler and invoking a slot calls the
    /// handlers in the order they were added. An exception in one handler stops the handlers after
    /// it. Because the return type is void, nothing flows back to whoever invoked the slot.
    /// </summary>
    public delegate void Callback(WebMsg msg);
    /// <summary>
    /// Starting from _dummy means a += here gives the invocation list [_dummy, handler], which
    /// costs one empty call per message. Assigning with = drops _dummy, and assigning null brings
    /// back the need for a null test. These are fields, not events, so any holder can overwrite a
    /// slot and discard handlers that other code attached.
    /// </summary>
    public MsgListener.Callback OnLogin = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnLogout = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnPlayerEnter = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnCreatePlayerResult = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnGetStamina = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnGetChat = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnGetPvpExpeditionNowLevel = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnGetPvpNowState = new MsgListener.Callback(_dummy);
    public MsgListener.Callback Onrank_battle_worshiper = new MsgListener.Callback(_dummy);
    /// <summary>
    /// Has no initializer, so this slot is null at first. += still works on null because
    /// Delegate.Combine(null, d) returns d. Invoking it directly while it is null throws
    /// NullReferenceException, so the invoker has to test it first.
    /// </summary>
    public MsgListener.Callback OnPlayerRename;
    //Card
    public MsgListener.Callback OnFormCardGroup = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnSellCard = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnFeedCard = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnCardRankup = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnCardWakeup = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnBuyGacha = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnSurpassCard = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnLockCard = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnUseCard = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnSellCardWithAmount = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnEquipCard = new MsgListener.Callback(_dummy);
    /// <summary>
    /// Starts null, unlike OnSellCardWithAmount just above, which starts as _dummy. The two similar
    /// names need different handling: this one needs a null test and that one does not.
    /// </summary>
    public MsgListener.Callback OnSoldCardWithAmount;

    /// <summary>
    /// Null-initialized as well. A -= that removes its last handler returns it to null, so the null
    /// test is needed both before any handler is added and after all of them are removed.
    /// </summary>
    public MsgListener.Callback OnopponentGroupData;

    /// <summary>
    /// Back to _dummy-initialized slots. These can be invoked at any time, with or without
    /// subscribers.
    /// </summary>
    public MsgListener.Callback OnGetTimeZoneInfo = new MsgListener.Callback(_dummy);
    public MsgListener.Callback Onbuy_gifteventIAP = new MsgListener.Callback(_dummy);
    //Mail
    public MsgListener.Callback OnReadMail = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnDeleteMail = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnGetAttachment = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnSendMail = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnGetAllAttachment = new MsgListener.Callback(_dummy);
    //Battle
    public MsgListener.Callback OnEnterLevel = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnLeaveLevel = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnEnterGuildLevel = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnLeaveGuildLevel = new MsgListener.Callback(_dummy);
    /// <summary>
    /// Both legendpve slots start null, while the enter and leave level slots just above start as
    /// _dummy.
    /// </summary>
    public MsgListener.Callback Onget_legendpve_used_card;
    public MsgListener.Callback Onset_legendpve_select_group_index;
    //Help
    public MsgListener.Callback OnSearchContactInfo = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnInviteFriend = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnReplyInvitation = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnRemoveFriend = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnGetHelperList = new MsgListener.Callback(_dummy);
    /// <summary>
    /// Null-initialized, although its neighbour OnGetHelperList starts as _dummy. Invoking it
    /// before a handler is attached throws, where invoking OnGetHelperList would quietly do
    /// nothing.
    /// </summary>
    public MsgListener.Callback OnGetSuggestHelperList;
    public MsgListener.Callback OngetSurpassEquipment = new MsgListener.Callback(_dummy);
    //IAP
    public MsgListener.Callback OnGetAppStoreProducts = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnIAPVerify = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnVerifyFeedback = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnPurchaseProduct = new MsgListener.Callback(_dummy);
    /// <summary>
    /// Starts null, unlike OnPurchaseProduct above it, so attaching a handler to one does not make
    /// the other safe to invoke.
    /// </summary>
    public MsgListener.Callback OnPurchaseProduct_vipShop;
    //Money IAP
    public MsgListener.Callback OnGetItemListPurchaseMoney = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnPurchaseMoney = new MsgListener.Callback(_dummy);
    //prepaid gift
    public MsgListener.Callback OnGetPrepaidGift = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnVerifyIAP_GiftPackage = new MsgListener.Callback(_dummy);
    //PromotionGift
    public MsgListener.Callback OnGetTimeNow = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnGetPromotionGift = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnRedeemReward = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnGetPromoCode = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnGetPromoReward = new MsgListener.Callback(_dummy);
    //bulletin board
    public MsgListener.Callback OnGetBulletins;
    public MsgListener.Callback OnGetGameBulletins;
    //Event_ACupOfCoffee
    public MsgListener.Callback OnEvent_ACupOfCoffee = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnReceive_ACupOfCoffee = new MsgListener.Callback(_dummy);
    /// <summary>
    /// Null-initialized, sitting between _dummy-initialized slots. Its initial state differs from
    /// the slots listed around it.
    /// </summary>
    public MsgListener.Callback OnSendExpeditionUseBuff;
    public MsgListener.Callback OnSendExpeditionCardState = new MsgListener.Callback(_dummy);
    //Guild
    public MsgListener.Callback OnGetApplicationMember = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnAddMember = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnContentGuildName = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnCreateNewGuild = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnGetGuildData = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnGetGuildInfo = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnGetGuildMemberAll = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnGetGuildDonate = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnGetGuildDonateList = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnGetProposeGuilds = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnSearchGuild = new MsgListener.Callback(_dummy);    
    public MsgListener.Callback OnSetGuildFlage = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnSetJob = new MsgListener.Callback(_dummy);    
    public MsgListener.Callback OnSetPublicMessage = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnSetPrivateMessage = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnSetNewAddRestriction = new MsgListener.Callback(_dummy);    
    public MsgListener.Callback OnApplicationMember = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnApplicationMaster = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnDelMember = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnApplicationGift = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnGetApplicationGift = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnGetApplicationGiftInfo = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnGuildLevelTimeCharged = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OngetGuildLevelDamageList = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnsetGuildLevelClear = new MsgListener.Callback(_dummy);   
    public MsgListener.Callback OnAgreeApplicationMember = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnLeaveGuild = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnPassGuildGift = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnLetBoss = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnRemoveBoss = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnStartLevelGroup = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnResetLevelGroup = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnGetLevelGroupData = new MsgListener.Callback(_dummy);
    /// <summary>
    /// These three slots, down to OnRegisterFBID, start null. Code that treats the whole section as
    /// always callable would throw on them.
    /// </summary>
    public MsgListener.Callback OnGetSystemUnlockReward;
    public MsgListener.Callback OnBuySystemUnlockItem;
    public MsgListener.Callback OnRegisterFBID;
    //Marquee
    public MsgListener.Callback OnGetMarquee = new MsgListener.Callback(_dummy);
    //Rank Battle
    public MsgListener.Callback Onrank_battle_challenge_realtime = new MsgListener.Callback(_dummy);
    public MsgListener.Callback Onrank_battle_getreward_realtime = new MsgListener.Callback(_dummy);
    public MsgListener.Callback Onrank_battle_giveup_realtime = new MsgListener.Callback(_dummy);
    public MsgListener.Callback Onrank_battle_record_realtime = new MsgListener.Callback(_dummy);
    public MsgListener.Callback Onrank_battle_result_realtime = new MsgListener.Callback(_dummy);
    public MsgListener.Callback Onrank_battle_reset_realtime = new MsgListener.Callback(_dummy);
    public MsgListener.Callback Onrank_battle_data_realtime = new MsgListener.Callback(_dummy);
    public MsgListener.Callback Onrank_battle_end_realtime = new MsgListener.Callback(_dummy);
    public MsgListener.Callback Onrank_battle_buytick_realtime = new MsgListener.Callback(_dummy);
    /// <summary>
    /// Success and failure outcomes here have separate slots, so a handler that should run for both
    /// must be attached to each.
    /// </summary>
    public MsgListener.Callback Onchecknetwork = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnchecknetworkFail = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnGetJob = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnIsHaveGuild = new MsgListener.Callback(_dummy);

    public MsgListener.Callback Onrank_battle_leaderboard_realtime = new MsgListener.Callback(_dummy);
    public MsgListener.Callback Onrank_battle_seasondata_realtime = new MsgListener.Callback(_dummy);
    public MsgListener.Callback Onrank_battle_challenge_realtime_player_vs_player = new MsgListener.Callback(_dummy);
    public MsgListener.Callback Onget_player_leaderboard_data = new MsgListener.Callback(_dummy);
    public MsgListener.Callback Onget_pvp_leaderboard_data = new MsgListener.Callback(_dummy);
    public MsgListener.Callback Onget_guild_leaderboard_data = new MsgListener.Callback(_dummy);
    public MsgListener.Callback Onget_pvp_realtime_battle_restrict = new MsgListener.Callback(_dummy);
    //multiple data escorting
    public MsgListener.Callback Onget_escort_challenge_reward = new MsgListener.Callback(_dummy);
    public MsgListener.Callback Onget_escort_attack_card_state = new MsgListener.Callback(_dummy);
    public MsgListener.Callback Onget_escort_def_card_state = new MsgListener.Callback(_dummy);
    public MsgListener.Callback Onget_escort_challenge_record = new MsgListener.Callback(_dummy);
	public MsgListener.Callback Onset_escort_challenge = new MsgListener.Callback(_dummy);
	public MsgListener.Callback Onget_escort_car_reward = new MsgListener.Callback(_dummy);
	public MsgListener.Callback Onset_escort_start = new MsgListener.Callback(_dummy);
	public MsgListener.Callback Onset_escort_sp = new MsgListener.Callback(_dummy);
    public MsgListener.Callback Onget_escort_randomcar = new MsgListener.Callback(_dummy);
    public MsgListener.Callback Onget_escort_data = new MsgListener.Callback(_dummy);
    public MsgListener.Callback Onset_escort_buff = new MsgListener.Callback(_dummy);
    public MsgListener.Callback Onget_escort_buff_record = new MsgListener.Callback(_dummy);

    //GiftBag
    public MsgListener.Callback OnGiftBagList = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnActPlaymore = new MsgListener.Callback(_dummy);
       //KingSpecial Gift
    public MsgListener.Callback OnGetKingBeFallData = new MsgListener.Callback(_dummy);

    //Onget_luckyroulette_data
    public MsgListener.Callback Onget_luckyroulette_data = new MsgListener.Callback(_dummy);
    public MsgListener.Callback Onget_luckyroulette_reward = new MsgListener.Callback(_dummy);
    //Onget_activity_leaderboard_data
    public MsgListener.Callback Onget_activity_leaderboard_data = new MsgListener.Callback(_dummy);
    /// <summary>
    /// One static no-op serves as the default for every initialized slot, and it ignores msg. It
    /// must be static because field initializers cannot reference instance members. Its position
    /// among the fields does not matter, since a static method can be referenced from any
    /// initializer regardless of declaration order.
    /// </summary>
    private static void _dummy(WebMsg msg)
    {

    }
    //Facebook
    public MsgListener.Callback OnCallFBFriend = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnGetFBMainInviter = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnGetFBInviter = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnSetFBRespondingInvitations = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnGetFBInviteFriendState = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnGetFBFriendInviteReward = new MsgListener.Callback(_dummy);
    //Shield
    public MsgListener.Callback OnSetGeneralShield = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnUnloadGeneralShield = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnUpShield = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnUpStarShield = new MsgListener.Callback(_dummy);
    //Advertise
    public MsgListener.Callback OnShowUnityAdsResult = new MsgListener.Callback(_dummy);
    //CrossPvp
    public MsgListener.Callback OnCrossPvpGetReward = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnCrossPvpGetData = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnCrossPvpSaveGroup = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnCrossPvpChallenge = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnCrossPvpGiveUp = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnCrossPvpResult = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnCrossPvpLeaderboard = new MsgListener.Callback(_dummy);
    public MsgListener.Callback OnCrossPvpGetDailyActiveReward = new MsgListener.Callback(_dummy);
    /// <summary>
    /// Null-initialized, so it needs a null test before it is invoked, unlike the other CrossPvp
    /// slots above.
    /// </summary>
    public MsgListener.Callback OnCrossPvpBuyCount;
    
    /// <summary>
    /// Starts as _dummy like most slots. The file's last null-initialized slot is
    /// OnCrossPvpBuyCount.
    /// </summary>
    public MsgListener.Callback OnBindGameCenterUserMsg = new MsgListener.Callback(_dummy);

}
