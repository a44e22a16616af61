/*
 * Holds the signed-in player's client-side state: currencies, stamina and experience, the card
 * album and card groups, level records, mail, contacts, guild data, and a two-level table of
 * numeric attributes keyed by kind and slot. Server data arrives through DeserializeFromJson and
 * through the CHANGE_ATTRS header of every HTTP response, which rewrites entries in that attribute
 * table. Nested collection classes each give a typed view over one attribute kind, and every
 * attribute write raises OnPlayerAttrChanged on the object returned by PlayerData.Instance. Card
 * and attribute events clear cached notification flags and can schedule a delayed power-quest
 * update to the server.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;


namespace Game
{
    // Player Data
    public sealed class PlayerData
    {
		// Properties
	    private long m_Account; 
	    private string m_Name = string.Empty;
	    private int m_Level;
		private int m_Exp;		
	    private int m_Stamina;
		private int m_MaxStamina;
		private long m_StaminaUpdateTime;
		private int m_FriendNumExtension;
		private int m_GoldCoin;
		private int m_FriendshipValue;
		private int m_MilitarySaintLevel = 1;
		private int m_SilverCoin;
		private int m_NextLvExp;
		private int m_CardCapacityExtension;
		private int m_GMLevel;
		private string m_CharacterID = string.Empty;
		private int m_BornType;
		private bool m_IsSelf; 
		/// <summary>
		/// Owned cards keyed by card instance ID; AddCard and RemoveCard keep m_InfoIDtoCardAlbum
		/// and m_FirstTimeGainCards in step with it.
		/// </summary>
		private Dictionary<string, Card> m_CardAlbum;
		private Instance m_LevelInstance;
		/// <summary>
		/// Each inner list is one card group holding card IDs by slot position; an empty or null ID
		/// marks an empty slot, which CardGroupDataList turns into null.
		/// </summary>
		private List<List<string>> m_CardGroupList;
		private Dictionary<int, LevelRecord> m_LevelRecords;
		/// <summary>
		/// Set of card info IDs ever obtained; AddCardRecord always stores 1 and the rest of this
		/// class only tests whether a key is present.
		/// </summary>
		private Dictionary<int, int> m_CardRecords;
		private Dictionary<int, Mail> m_MailInbox;
		/// <summary>
		/// Starts at -30, and ResetMailGotTime writes the same value back.
		/// </summary>
		private float m_MailLastGotTime = -30;
		private Dictionary<string,Card> m_FriendsCardAlbm;
		private Dictionary<string,Card> m_FirstTimeGainCards;
		private Dictionary<string,Card> m_FightingRecordCardAlbm;
		/// <summary>
		/// Maps a card info ID to the card most recently passed to AddCard for types other than
		/// General and Ticket; it holds the object passed in, not the Clone() result stored in the
		/// album.
		/// </summary>
		private Dictionary<int,Card> m_InfoIDtoCardAlbum;
		private long m_PromotionTime;
		private int m_CurrentGroupID;
		private bool m_NewbieGachaRecord = true;
		private bool m_NewbieGachaRecord_10 = true;
	    private long m_OnlineGiftTimeStamp;
		private int m_OnlineGiftIndex;
		private int m_OnlineGiftIndex_Vip;
		private int m_OnlineGiftTreasure;
        private int m_OnlineGiftTreasure_Cycle;
		private bool m_OnlineGiftNewGot;
        /// <summary>
        /// Read by AddCard: while it stays true, General cards are stored without the
        /// FriendSkillTable update.
        /// </summary>
        public bool m_firstAddCard = true;

        public int ExpeditionLevel = -1;

        //Roulette Activity
        public DateTimeOffset RouletteStartTime = new DateTimeOffset();
        public DateTimeOffset RouletteEndTime = new DateTimeOffset();
		public Queue<string> PopupQueue = new Queue<string>();
  		public Queue<UIMessageBoxInfo> MessageQueue = new Queue<UIMessageBoxInfo>();

	    private string m_FBid = string.Empty;

		/// <summary>
		/// Album keys of the ticket cards, filled by the first read of the matching property that
		/// finds the card; an empty string means not yet found.
		/// </summary>
		private string UnShieldTicketID = string.Empty;
		private string FreeEquipmentTicketID  = string.Empty;
		private string FreeGeneralTicketID = string.Empty;

		private ContactCollection m_Friends;
		private ContactCollection m_Inviters;
		private List<ContactInfo> m_Helpers;
		private List<ContactInfo> m_SuggestHelpers;
		public string MyInviteCode = string.Empty;
		public string PortalAccount = string.Empty;
        public string InvitePlayerRewardRecord = string.Empty;
        public string InvitationRewardRecord = string.Empty;

		//Guild
		public GuildMemberState SelfGuildMember;
		public Guild GuildData;

		// Prepaid Events
		private Dictionary<string,PrepaidEventRecord> m_PrepaidEventRecords;
		// Store Events
		public Dictionary<string, Dictionary<string, StoreEventRecord>> StoreEventRecords = new Dictionary<string, Dictionary<string, StoreEventRecord>>();

		private int _accumulatedGold;

		public int ticket;
		public int honor;

		/// <summary>
		/// Attribute store: kind, then slot number, then the PlayerAttr. The constructor creates an
		/// empty inner dictionary for every Kind, so the views below index attr[kind] directly
		/// without checking.
		/// </summary>
		private Dictionary<PlayerAttr.Kind, Dictionary< int, PlayerAttr>> attr;

		/// <summary>
		/// Each PlayerAttrCollection is a view over one kind in attr and owns no data itself, so
		/// two views on the same kind see the same entries.
		/// </summary>
		public PlayerAttrCollection fragment;
		public PlayerAttrCollection dailyPurchaseCount;
		public PlayerAttrCollection dailyLevelPassCount;
		public PlayerAttrCollection dailyLevelResetCount;
		public PlayerAttrCollection dailyPvpCount;
		public PlayerAttrCollection pvpPoint;
		public PlayerAttrCollection dailyGlegCount;
		public PlayerAttrCollection lesson;
		public PlayerAttrCollection dailyQuest;
		public PlayerAttrCollection achievement;
		public PlayerAttrCollection dailyQuestTarget;
		public PlayerAttrCollection questTarget;
		public PlayerAttrCollection dailyBountyBuyCoinCount;
		public PlayerAttrCollection dailyBountyResetCount;
		public PlayerAttrCollection dailyActivityPassCount;
		public PlayerAttrCollection ResetPvpCount;
		public PlayerAttrCollection starReward;
		public PlayerAttrCollection buyPvpchallenge;
		public PlayerAttrCollection dailyRewardSupplement;

		// PVP Record Data
		public PlayerAttrCollection dailypvpWorshipCount;
		public PlayerAttrCollection dailypvpWorshiperCount;

		// Activity
		public PlayerAttrCollection activityDailyQuest;
		public PlayerAttrCollection activityAchievement;
		public PlayerAttrCollection activityDailyQuestTarget;
		public PlayerAttrCollection activityQuestTarget;
		public PlayerAttrCollection gachaCount;

		// Gift Pack
		public PlayerAttrCollection giftDailyQuest;
		public PlayerAttrCollection giftAchievement;
		public PlayerAttrCollection giftRangeQuest;
		public PlayerAttrCollection giftDailyQuestTarget;
		public PlayerAttrCollection giftQuestTarget;
		public PlayerAttrCollection giftRangeQuestTarget;
		public PlayerAttrCollection giftPackage;
		// Misc
		public PlayerAttrCollection miscCount;
        //Mastery
        public PlayerAttrCollection masteries;
        //Daily Misc
        public PlayerAttrCollection dailyMiscCount;
        public PlayerAttrCollection unResetPvpValue;

		public FreedomShop freedomShop;
        public SetRedPackets setRedPackets;
		public SetMilk setMilk;
		public TimeShop timeShop;
		public GachaCooldown gachaCooldown;
		public PvpCooldown pvpCooldown;
		public Payable payable;
		public PvpShop pvpShop;

		public List<string> ContingentCardIDList;

        public int LevelGroupID;
        public int LevelType;
        public int LevelCamp;

		public bool IsClickBtn;
		public bool IsLongClickBtn;
		public bool IsDragging;
		public bool OnChangePage;

		public int GlegID;
		public int CurrectSelectGiftEventPackage;

        public bool ContinueRealTimePvp;
		// Evnet
		public event Action<int[]> OnCardGroupChanged;
		public event Action<Card> OnCardChanged;
		public event Action<Card> OnCardAdded;
		public event Action<Card> OnCardRemoved;
		public event Action<Card> OnCardBrokenIntoFragments;
		public event Action<PlayerAttr> OnPlayerAttrChanged;
        public bool ShowBattleNetworkError;
        public bool IsPvpPageClickBtn;
		public bool IsVipRankUpClickBtn;

		private bool playerStateReady;
		public int InvitePlayerCounts;
		public DateTime CreatedTime;
		public int HasInputCode;
		public int HasSendMail;
		public bool IsSystemPageClickBtn;


		// Methods
		public static PlayerData Instance
		{
			// Resolves to GameApp's SelfData, which need not be this object; the nested attribute
			// types, the guild readers, parseMasteriesToSkill and the pvp point deltas all write
			// through it.
			get { return GameApp.Instance.SelfData; }
		}

		/// <summary>
		/// Builds the empty containers, one attribute bucket per kind, the typed attribute views
		/// and the event wiring. A changed card is looked up in the card groups and, if any group
		/// holds it, OnCardGroupChanged runs CheckPower. Adding, changing or removing a card, and
		/// any fragment attribute change, clear the cached HasMaster flags.
		/// </summary>
		public PlayerData()
		{
			// Json Data
			DBGameSettings = new CJsonValue();
			
			m_CardAlbum = new Dictionary<string, Card>();
			m_FriendsCardAlbm = new Dictionary<string, Card>();
			m_FirstTimeGainCards = new Dictionary<string, Card>();
			m_FightingRecordCardAlbm = new Dictionary<string, Card>();
			m_InfoIDtoCardAlbum = new Dictionary<int, Card>();
			m_CardGroupList = new List<List<string>>();
			m_LevelRecords = new Dictionary<int, LevelRecord>();
			m_CardRecords = new Dictionary<int, int>();
			m_MailInbox = new Dictionary<int, Mail>();
			
			m_Friends = new ContactCollection();
			m_Inviters = new ContactCollection();
			m_Helpers = new List<ContactInfo>();

			m_PrepaidEventRecords = new Dictionary<string,PrepaidEventRecord>();

			attr = new Dictionary<PlayerAttr.Kind, Dictionary<int, PlayerAttr>>();
			// Enum.GetValues covers every Kind, including kinds with no view field here, so
			// GetAttr, SetAttrValue and the server merge never meet a missing bucket.
			foreach (PlayerAttr.Kind kind in System.Enum.GetValues(typeof(PlayerAttr.Kind)))
				attr[kind] = new Dictionary<int, PlayerAttr>();

			fragment = new PlayerAttrCollection(this, PlayerAttr.Kind.fragment);
			gachaCooldown = new GachaCooldown(this);
			freedomShop = new FreedomShop(this);
			timeShop = new TimeShop(this);
			dailyPurchaseCount = new PlayerAttrCollection(this, PlayerAttr.Kind.dailyPurchaseCount);
			dailyLevelPassCount = new PlayerAttrCollection(this, PlayerAttr.Kind.dailyLevelPassCount);
			dailyLevelResetCount = new PlayerAttrCollection(this, PlayerAttr.Kind.dailyLevelResetCount);
			dailyPvpCount = new PlayerAttrCollection(this, PlayerAttr.Kind.dailyPvpCount);
			dailyGlegCount = new PlayerAttrCollection(this, PlayerAttr.Kind.dailyGlegCount);
			lesson = new PlayerAttrCollection(this, PlayerAttr.Kind.lesson);
			dailyQuest = new PlayerAttrCollection(this, PlayerAttr.Kind.dailyQuest);
			achievement = new PlayerAttrCollection(this, PlayerAttr.Kind.achievement);
			dailyQuestTarget = new PlayerAttrCollection(this, PlayerAttr.Kind.dailyQuestTarget);
			questTarget = new PlayerAttrCollection(this, PlayerAttr.Kind.questTarget);
			dailyActivityPassCount = new PlayerAttrCollection(this, PlayerAttr.Kind.dailyActivityPassCount);
			ResetPvpCount = new PlayerAttrCollection(this, PlayerAttr.Kind.ResetPvpCount);
			buyPvpchallenge = new PlayerAttrCollection(this, PlayerAttr.Kind.buyPvpchallenge);
			starReward = new PlayerAttrCollection(this, PlayerAttr.Kind.starReward);
			dailyRewardSupplement = new PlayerAttrCollection(this, PlayerAttr.Kind.dailyRewardSupplement);

			dailypvpWorshipCount = new PlayerAttrCollection(this, PlayerAttr.Kind.dailypvpWorshipCount);
			dailypvpWorshiperCount = new PlayerAttrCollection(this, PlayerAttr.Kind.dailypvpWorshiperCount);

			activityDailyQuest = new PlayerAttrCollection(this, PlayerAttr.Kind.activityDailyQuest);
			activityAchievement = new PlayerAttrCollection(this, PlayerAttr.Kind.activityAchievement);
			activityDailyQuestTarget = new PlayerAttrCollection(this, PlayerAttr.Kind.activityDailyQuestTarget);
			activityQuestTarget = new PlayerAttrCollection(this, PlayerAttr.Kind.activityQuestTarget);
			gachaCount = new PlayerAttrCollection(this, PlayerAttr.Kind.gachaCount);
            setRedPackets = new SetRedPackets(this);
			setMilk = new SetMilk(this);
            
			// Gift Pack
			giftDailyQuest = new PlayerAttrCollection(this, PlayerAttr.Kind.GiftDailyQuest);
			giftAchievement = new PlayerAttrCollection(this, PlayerAttr.Kind.GiftAchievement);
			giftRangeQuest = new PlayerAttrCollection(this, PlayerAttr.Kind.GiftRangeQuest);
			giftDailyQuestTarget = new PlayerAttrCollection(this, PlayerAttr.Kind.GiftDailyQuestTarget);
			giftQuestTarget = new PlayerAttrCollection(this, PlayerAttr.Kind.GiftQuestTarget);
			giftRangeQuestTarget = new PlayerAttrCollection(this, PlayerAttr.Kind.GiftRangeQuestTarget);
			giftPackage = new PlayerAttrCollection(this, PlayerAttr.Kind.GiftPackage);
			miscCount = new PlayerAttrCollection(this, PlayerAttr.Kind.MiscCount);
            masteries = new PlayerAttrCollection(this, PlayerAttr.Kind.Masteries);
            dailyMiscCount = new PlayerAttrCollection(this, PlayerAttr.Kind.dailyMiscCount);
            unResetPvpValue = new PlayerAttrCollection(this, PlayerAttr.Kind.unResetPvpValue);
            payable = new Payable(this);
			pvpCooldown = new PvpCooldown(this);
			pvpPoint = new PlayerAttrCollection(this, PlayerAttr.Kind.pvpPoint);
			pvpShop = new PvpShop(this);

			Pvp.Initialize(this);

			ContingentCardIDList = new List<string>();

			CumulativeStart = 0;
			CumulativeTimes = 0;

			// Event
			WebService.CWebService.onHttpResponse += OnHttpResponse;

			OnCardGroupChanged += (int[] cardGroupIds) => {CheckPower();};
			OnCardChanged += (Card card) => {
				// OnCardGroupChanged is invoked directly here; it is non-null because the line
				// above already subscribed CheckPower.
				var groupids = GetCardGroupsWithCard(card.ID);
				if (groupids.Length > 0) OnCardGroupChanged(groupids);
			};
			OnCardChanged += ResetCardFlags;
			OnCardAdded += ResetCardFlags;
			OnCardRemoved += ResetCardFlags;
			// Fragment counts feed HasMasterToSurpass and HasMasterToSummon, so any fragment
			// change drops their cached answers.
			OnPlayerAttrChanged += (PlayerAttr playerAttr) => { if (playerAttr.kind == PlayerAttr.Kind.fragment) ResetCardFlags(); };
		}

		~PlayerData()
		{
			WebService.CWebService.onHttpResponse -= OnHttpResponse;
		}

		public long Account
		{
			get { return m_Account; }
			set { m_Account = value; }
		}

		public bool IsGuildBattle
		{
			get { return LevelCamp == 4; }
		}

		public CJsonValue DBGameSettings { get; set; }

		public bool PlayerStateReady
		{
			get { return playerStateReady; }
			set { playerStateReady = value; }
		}

		/// <summary>
		/// Clears the three cached nullable flags so the next read of each HasMaster property
		/// recomputes; the Action&lt;Card&gt; signature lets it be subscribed to the card events
		/// directly.
		/// </summary>
		void ResetCardFlags(Card card = null) {
			hasMasterToRankUp = hasMasterToSurpass = hasMasterToSummon = null;
		}

		/// <summary>
		/// Compares the best group power with the Power quest target in slot 0; only when power is
		/// higher does a delayed flush start on the CDaemon coroutine runner.
		/// </summary>
		void CheckPower() {
			if (MaxPower > questTarget[Quest.TargetId(Quest.Target.Power, 0)]) CDaemon.Instance.StartCoroutine(Flush());
		}

		bool flushing = false;
		/// <summary>
		/// Waits three seconds so a burst of card changes costs one request; while one flush is
		/// waiting, the flushing flag makes any further coroutine exit at once. After the wait it
		/// checks again, since the target may have caught up, and sends the Power target together
		/// with the current MaxPower.
		/// </summary>
		IEnumerator Flush() {
			if (flushing) yield break;
			flushing = true;

			yield return new WaitForSeconds(3f);
			
			// Validate
			if (MaxPower > questTarget[Quest.TargetId(Quest.Target.Power, 0)])
				GameApp.Instance.MsgHandler.Send("player/update_quest_target",
					new Tuple<int, int>((int)Quest.Target.Power, MaxPower), null, true);

			flushing = false;
		}

		/// <summary>
		/// Any response carrying a CHANGE_ATTRS header is merged into attr, overwriting only the
		/// kind and slot entries it lists.
		/// </summary>
		void OnHttpResponse(WebProtocol.CHttpImp http) {
			if(http.respHeaders.ContainsKey("CHANGE_ATTRS"))
				DeserializeAttrFromJson(http.respHeaders["CHANGE_ATTRS"]);
		}

		bool? hasMasterToRankUp;
		/// <summary>
		/// Recomputed on every read. Scans the cards from MainUIGeneral.GetCardAlbumList in order,
		/// checking General cards only; the scan ends with false at the first General card without
		/// rank-up data or whose charge exceeds SilverCoin, and ends with true at the first card
		/// whose materials are all held in the required amounts.
		/// </summary>
		public bool HasMasterToRankUp
		{
			get {
				bool result = false;

				var list = MainUIGeneral.GetCardAlbumList();

				foreach (var X in list)
				{
					if (X.Info.Type == CardType.General)
					{
						var rankUpData = CommonData.Instance.RankupDataTable.GetFirstRankupData(X.InfoID);

						if (rankUpData == null)
						{
							result = false;
							break;
						}

						if (this.SilverCoin < rankUpData.m_Charge) { result = false; break; }

						// Per material info ID, the owned cards of that ID ordered by SortCards on
						// level and then reversed; an ID repeated in Materials is gathered only
						// once.
						Dictionary<int, List<Card>> materialInBag = new Dictionary<int, List<Card>>();
						if (rankUpData != null)
						{														
							result = true;
							for (int i = 0; i < rankUpData.Materials.Count; i++)
							{
								if (!materialInBag.ContainsKey(rankUpData.Materials[i]))
								{
									List<Card> materials = GetMatrialListInBag(rankUpData.Materials[i]);
									CardSorting.SortCards(materials, SortType.LV);
									materials.Reverse();
									materialInBag.Add(rankUpData.Materials[i], materials);
								}
							}

							// One card per non-zero material entry, either an owned card or a
							// placeholder; an empty list, meaning no non-zero materials, counts as
							// not possible.
							var CardInMaterialPN = GenerateMaterialList(rankUpData,materialInBag);
							if (CardInMaterialPN.Count == 0)
								result = false;
							for(var i = 0; i < CardInMaterialPN.Count;i++)
							{
								int cardAmount = 0;
								// Stock is the Amount of the first album card with the same info
								// ID, compared with Amount at the same index; e.g. a need of 3
								// against a stack Amount of 2 ends the check with false.
								Card cardinMaterialP = GameApp.Instance.SelfData.CardAlbum.Values.FirstOrDefault(card => card.InfoID == CardInMaterialPN[i].InfoID);
								
								if (cardinMaterialP != null)
								{
									cardAmount = cardinMaterialP.Amount;
								}
								if (cardAmount < rankUpData.Amount[i])
								{
									result = false;
									break;
								}
							}
						}

						if (result)
							break;
					}
				}

				return result;
			}
		}

		/// <summary>
		/// Works on copies of the per-ID lists, so the caller's lists keep their cards. Each
		/// non-zero material takes and removes the first remaining card of its ID, so a material
		/// listed twice uses two different cards; when none remain, a default card from
		/// GenerateDefaultCard stands in.
		/// </summary>
		private List<Card> GenerateMaterialList(RankupData rankUpData, Dictionary<int, List<Card>> materialInBag)
		{
			List<Card> materialList = new List<Card>();
			Dictionary<int, List<Card>> materialInBagTemp = new Dictionary<int, List<Card>>();
			foreach (int key in materialInBag.Keys)
			{
				List<Card> cards = new List<Card>();
				cards.AddRange(materialInBag[key]);
				materialInBagTemp.Add(key, cards);
			}
			for (int i = 0; i < rankUpData.Materials.Count; i++)
			{
				if (rankUpData.Materials[i] != 0)
				{
					Card temp = GenerateDefaultCard(rankUpData.Materials[i]);
					if (materialInBagTemp.ContainsKey(rankUpData.Materials[i]))
					{
						List<Card> cards = materialInBagTemp[rankUpData.Materials[i]];
						if (cards.Count > 0)
						{
							temp = cards[0];
							cards.Remove(temp);
						}
					}
					materialList.Add(temp);
				}
			}
			return materialList;
		}

		/// <summary>
		/// Placeholder built from the static card info at level 1 with every skill level 1 and ID
		/// "-1".
		/// </summary>
		private Card GenerateDefaultCard(int cardID)
		{
			Card card = new Card();
			card.Info = CommonData.Instance.FindCardInfo(cardID);
			card.Level = 1;
			for (int i = 0; i < card.SkillLevelList.Length; i++)
			{
				card.SkillLevelList[i] = 1;
			}
			card.ID = "-1";
			return card;
		}

		/// <summary>
		/// Filters the MainUIGeneral album list by info ID; returns an empty list when nothing
		/// matches.
		/// </summary>
		private List<Card> GetMatrialListInBag(int id)
		{
			List<Card> sourceMatrialList = new List<Card>();
			sourceMatrialList = MainUIGeneral.GetCardAlbumList();
			List<Card> materialList = new List<Card>();
			for (int i = 0; i < sourceMatrialList.Count; i++)
			{
				if (sourceMatrialList[i].InfoID == id)
				{
					materialList.Add(sourceMatrialList[i]);
				}
			}
			return materialList;
		}
		bool? hasMasterToSurpass;
		/// <summary>
		/// Cached until ResetCardFlags. True when some General card in FragmentToMaster has surpass
		/// data, SilverCoin of at least Cost times (Star + 1), and fragments of its FragmentID of
		/// at least SurpassFragment(Star + 1); e.g. Cost 1000 at Star 2 needs 3000 silver. The
		/// assignment inside the lambda carries surpass to the later conditions for the same card.
		/// </summary>
		public bool HasMasterToSurpass
		{
			get {
				if (hasMasterToSurpass != null) {
					return (bool)hasMasterToSurpass;
				}

				SurpassData surpass;
				return (hasMasterToSurpass = (FragmentToMaster.Values.FirstOrDefault(card =>
				( 
					card.Info.Type == CardType.General &&
					(surpass = CommonData.Instance.SurpassDataTable.GetSurpassData(card.InfoID))
							!= null &&
					SilverCoin >= surpass.Cost * (card.Star + 1) &&
					fragment[surpass.FragmentID] >= CommonData.Instance.GameSettings.SurpassFragment(card.Star + 1)
				)) != null)).Value;
			}
		}

		bool? hasMasterToSummon;
		/// <summary>
		/// Cached until ResetCardFlags. Starts from every summonable info ID and drops the card
		/// tied to the fragment of each owned master, leaving masters not yet owned; then looks for
		/// one whose silver cost is Cost times Rank and whose fragment need is
		/// SummonFragment(Rank).
		/// </summary>
		public bool HasMasterToSummon {
			get {
				if (hasMasterToSummon != null) {
					return (bool)hasMasterToSummon;
				}


				var summonable = new List<int>(CommonData.Instance.SurpassDataTable.summonCardInfoIds);
				foreach (var pair in FragmentToMaster.Values) {
					var surpassData = CommonData.Instance.SurpassDataTable.GetSurpassData(pair.InfoID);
					if (surpassData != null) {
						summonable.Remove(CommonData.Instance.SurpassDataTable.FragmentToCard(surpassData.FragmentID));
					}
				}

				SurpassData surpass;
				CardInfo cardInfo;
				// FirstOrDefault yields 0 when nothing matches, so a match counts only when its ID
				// is greater than 0.
				return (hasMasterToSummon = (summonable.FirstOrDefault(id =>
				( 
					(surpass = CommonData.Instance.SurpassDataTable.GetSurpassData(id)) != null &&
					(cardInfo = CommonData.Instance.FindCardInfo(id)) != null &&
					SilverCoin >= surpass.Cost * cardInfo.Rank &&
					fragment[surpass.FragmentID] >= CommonData.Instance.GameSettings.SummonFragment(cardInfo.Rank)
				)) > 0)).Value;
			}
		}

		/// <summary>
		/// Highest FightingFormula.CardGroupPower across the group indexes, recomputed on each
		/// read; 0 when there are no groups.
		/// </summary>
		public int MaxPower
		{
			get
			{
				int maxPower = 0;
				for (int i = 0; i < CardGroupList.Count; i++) {
					maxPower = Mathf.Max(maxPower, FightingFormula.CardGroupPower(i));
				}
				return maxPower;
			}
		}

		public ContactCollection Inviters
		{
			get { return m_Inviters; }
			set { m_Inviters = value; }
		}

		public ContactCollection Friends
		{
			get { return m_Friends; }
			set { m_Friends = value; }
		}

		public int CurrentGroupID
		{
			get { return m_CurrentGroupID; }
			// Values not below Pvp.cardGroupId are ignored without error, leaving the previous
			// group selected.
			set { if(value < Pvp.cardGroupId) m_CurrentGroupID = value; }
		}

		public long PromotionTime
		{
			get { return m_PromotionTime; }
			set { m_PromotionTime = value; }
		}

		public long CumulativeStart { get; set; }

		public long CumulativeTimes { get; set; }

		public long LastChatSerialID { get; set; }
		public ChatInfo LastChatInfo { get; set; }

		public Dictionary<long, List<ChatInfo>> ChatBox;

		/// <summary>
		/// The last up to three entries of ChatBox key 0, newest first, joined by newlines; e.g.
		/// five entries give those at indexes 4, 3 and 2. When ChatBox is set it must hold key 0,
		/// or the lookup throws KeyNotFoundException.
		/// </summary>
		public string TopChatString
		{
			get
			{
				string friendChat = string.Empty;
				if (null != ChatBox)
				{
					if (2 < ChatBox[0].Count)
					{
						friendChat = ChatBox[0][ChatBox[0].Count - 1].toString + '\n' + ChatBox[0][ChatBox[0].Count - 2].toString + '\n' + ChatBox[0][ChatBox[0].Count - 3].toString;
					}
					else if (1 < ChatBox[0].Count)
					{
						friendChat = ChatBox[0][ChatBox[0].Count - 1].toString + '\n' + ChatBox[0][ChatBox[0].Count - 2].toString;
					}
					else if (0 < ChatBox[0].Count)
					{
						friendChat = ChatBox[0][ChatBox[0].Count - 1].toString;
					}
				}

				return friendChat;
			}
		}	

		public int MaxChatCount = 49;

		public string AccountID
		{
			get { return m_Account.ToString(); }
			// long.Parse throws on text that is not a whole number, and m_Account is then left
			// unchanged.
			set { m_Account = long.Parse(value); }
		}

		public int ServerID { get; set; }

		public int PortalAccountID { get;set;}

		public String Bind_id1 { get; set; }
		
		public bool HasBind_id1 { get { return this.Bind_id1 != null && this.Bind_id1 != string.Empty; } }

		public long OnlineGiftTimeStamp
		{
			get { return m_OnlineGiftTimeStamp; }
			set { m_OnlineGiftTimeStamp = value; }
		}
		
		public int OnlineGiftIndex
		{
			get { return m_OnlineGiftIndex; }
			set { m_OnlineGiftIndex = value; }
		}

		public int OnlineGiftIndex_Vip
		{
			get { return m_OnlineGiftIndex_Vip; }
			set { m_OnlineGiftIndex_Vip = value; }
		}
		
		public int OnlineGiftTreasure
		{
			get { return m_OnlineGiftTreasure; }
			set { m_OnlineGiftTreasure = value; }
		}

        public int OnlineGift_Cycle
        {
            get { return m_OnlineGiftTreasure_Cycle; }
            set { m_OnlineGiftTreasure_Cycle = value; }
        }

		public bool OnlineGiftNewGot
		{
			get { return m_OnlineGiftNewGot; }
			set { m_OnlineGiftNewGot = value; }
		}

		public bool OnlineGiftCanGet { get; set; }
		
		public bool OnlineGiftCanGet_Vip { get; set; }	

		public int Level
		{
			get { return m_Level; }
			set { m_Level = value; }
		}

		public string Name
		{
			get { return m_Name; }
			set { m_Name = value; }
		}

		public int Exp
		{
			get { return m_Exp; }
			set { m_Exp = value; }
		}

		public int MilitarySaintLevel
		{
			get { return m_MilitarySaintLevel; }
			set { m_MilitarySaintLevel = value; }
		}

		public int beforeLevelUp { get; set; }
		/// <summary>
		/// Adds experience and rolls it over level by level using the level table's requirement for
		/// each level. Example: level 3 with 80 exp, needs of 100 at level 3 and 150 at level 4,
		/// gain 200: 280 becomes 180 at level 4, then 30 at level 5. beforeLevelUp records the
		/// starting level and NextLvExp is refreshed for the level reached.
		/// </summary>
		public int IncreaseExp(int increase)
		{
			this.beforeLevelUp = this.m_Level;
			int level = this.m_Level;

			m_Exp += increase;
			// Each level reached needs a positive requirement in the table for this loop to stop.
			while(m_Exp >= CommonData.Instance.PlayerLevelDataTable.Get(level).m_RequiredExp)
			{
				m_Exp -= CommonData.Instance.PlayerLevelDataTable.Get(level).m_RequiredExp;
				++level;
			}
			m_Level = level;

			this.NextLvExp = CommonData.Instance.PlayerLevelDataTable.Get(level).m_RequiredExp;

			return m_Level;
		}

		/// <summary>
		/// Total experience since level 1: the requirements of levels 1 through Level - 1 plus
		/// current Exp; e.g. at level 3 with needs of 100 and 150 and Exp 30, the result is 280.
		/// </summary>
		public int AccumulatedExp
		{
			get {
				var result = 0;
				PlayerLevelData levelData = null;
				for (int ii = 1; ii < m_Level; ++ii)
				{
					levelData = CommonData.Instance.PlayerLevelDataTable.Get(ii);
					result += levelData.m_RequiredExp;
				}
				return result + Exp;
			}
		}

		/// <summary>
		/// Stored stamina plus time-based recovery, capped at MaxStamina but never below the stored
		/// value, so stamina already above the cap is kept. Example: stored 50, cap 60, recovered
		/// 20 gives 60; stored 80 with cap 60 gives 80. The result is also held within 0 to
		/// Int16.MaxValue.
		/// </summary>
		public int Stamina
		{
			get
			{
				int estimate = Mathf.Clamp(StaminaRecovered + m_Stamina, 0, MaxStamina);
				return Mathf.Clamp(Math.Max(estimate, m_Stamina), 0, Int16.MaxValue);
			}
		}

		/// <summary>
		/// Last value set from the server, without the recovery that Stamina adds.
		/// </summary>
		public int RawStamina
		{
			get { return m_Stamina; }
		}

		/// <summary>
		/// Stores the value with the time it was measured; StaminaRecovered counts elapsed time
		/// from that moment.
		/// </summary>
		public void SetStamina(int stamina, long time) {
			m_Stamina = stamina;
			m_StaminaUpdateTime = time;
		}

		public int MaxStamina
		{
			get { return m_MaxStamina; }
			set { m_MaxStamina = value; }
		}

		public long StaminaUpdateTime
		{
			get { return m_StaminaUpdateTime; }
			set { m_StaminaUpdateTime = value; }
		}

		public int MaxLeadingValue
		{
			get
			{
				PlayerLevelData levelData = CommonData.Instance.PlayerLevelDataTable.Get(m_Level);
				return levelData.m_MaxLeadingCapacity;
			}
		}

        public int FriendNumExtension
        {
			get { return m_FriendNumExtension; }
			set { m_FriendNumExtension = value; }
        }

		/// <summary>
		/// Level base plus the FriendCapacityExtension setting times purchased extensions; e.g.
		/// base 30, setting 5 and 2 extensions give 40.
		/// </summary>
		public int MaxFriendNum
		{
			get
			{
				PlayerLevelData levelData = CommonData.Instance.PlayerLevelDataTable.Get(m_Level);
				int extension = (int)CommonData.Instance.GameSettings.Get("FriendCapacityExtension").n;
				return levelData.m_FriendNum + extension * m_FriendNumExtension;
			}
		}

		/// <summary>
		/// Accepts a long but stores an int clamped to 0 through Int32.MaxValue, so -5 becomes 0
		/// and 3,000,000,000 becomes 2,147,483,647; every set also clears the cached HasMaster
		/// flags, since they test silver.
		/// </summary>
		public long SilverCoin
		{
			get { return m_SilverCoin; }
			set { 
				m_SilverCoin = (int)Math.Max(0, Math.Min(value, Int32.MaxValue));
				ResetCardFlags();
			}
		}

		public int NextLvExp
		{
			get { return m_NextLvExp; }
			set { m_NextLvExp = value; }
		}

		public int CardCapacityExtension
		{
			get { return m_CardCapacityExtension; }
			set { m_CardCapacityExtension = value; }
		}

		/// <summary>
		/// A fixed value, so IsCardAlbumFull only reports full at a very large card count.
		/// </summary>
		public int CardCapacity
		{
			get {
				return 100000000;
			}
		}
		
		/// <summary>
		/// Only non-General cards count against capacity: free space is CardCapacity minus the
		/// album entries whose type is not General.
		/// </summary>
		public bool IsCardAlbumFull
		{
			get {
				var empty = CardCapacity - (CardAlbum.Count - CardAlbum.Values.Count(card => card.Info.Type == CardType.General));
				return empty <= 0;
			}
		}

		/// <summary>
		/// 平台的剩余点数
		/// </summary>
		public long GoldCoin
		{
			get { return m_GoldCoin; }
			// Clamped like SilverCoin, but without clearing the card flags.
			set { m_GoldCoin = (int)Math.Max(0, Math.Min(value, Int32.MaxValue)); }
		}
		/// <summary>
		/// 用户累积点数，不应该被作为计算平台的剩余点数使用
		/// </summary>
		public long accumulatedGold
		{
			get { return _accumulatedGold; }
			set { _accumulatedGold = (int)Math.Max(0, Math.Min(value, Int32.MaxValue)); }
		}
		/// <summary>
		/// VIP经验，与金币计数杠杆运算处理
		/// </summary>
		private int _accumulatedVipExp;
		/// <summary>
		/// 用户累积vip经验，不应该被作为计算平台的VIP等级使用
		/// </summary>
		public long accumulatedVipExp
		{
			get { return _accumulatedVipExp; }
			set { _accumulatedVipExp = (int)Math.Max(0, Math.Min(value, Int32.MaxValue)); }
		}
		/// <summary>
		/// Both counters are stored as int, so their long sum cannot overflow before it is clamped
		/// to Int32.MaxValue.
		/// </summary>
		public int vipExp
		{
			get {
				return (int)Math.Max(0, Math.Min(accumulatedGold + accumulatedVipExp, Int32.MaxValue));
			}
		}
		/// <summary>
		/// Looked up from the VIP table on each read, so it always follows both counters and is
		/// never stored.
		/// </summary>
		public int vipLevel
		{
			get
			{
				return CommonData.Instance.VipTable.GetLevel(vipExp);
			}
		}

		public int FriendshipValue
		{
			get { return m_FriendshipValue; }
			set { m_FriendshipValue = value; }
		}

		public string CharacterID
		{
			get { return m_CharacterID; }
			set { m_CharacterID = value; }
		}

		public int BornType
		{
			get { return m_BornType; }
			set { m_BornType = value; }
		}

		public int GMLevel
		{
			get { return m_GMLevel; }
			set { m_GMLevel = value; }
		}

		public bool IsSelf
		{
			get { return m_IsSelf; }
			set { m_IsSelf = value; }
		}

		public Dictionary<string, Card> CardAlbum
		{
			get { return m_CardAlbum; }
			set { m_CardAlbum = value; }
		}

		public Dictionary<int, Card> InfoIDtoCardAlubm{
			get{ return m_InfoIDtoCardAlbum; }
			set{ m_InfoIDtoCardAlbum = value; }
		}

		public Dictionary<string,Card> FriendsAlbum
		{
			get{ return m_FriendsCardAlbm; }
			set{ m_FriendsCardAlbm = value; }
		}

		/// <summary>
		/// Rebuilt on every read: maps each FragmentID to the first General card in album order
		/// whose info ID has surpass data; later cards sharing that fragment are skipped.
		/// </summary>
		public Dictionary<int,Card> FragmentToMaster
		{
			get{
				var cache = new Dictionary<int, Card>();
				SurpassData surpass;
				foreach (var card in CardAlbum.Values) {
					if (card.Info.Type == CardType.General && 
						(surpass = CommonData.Instance.SurpassDataTable.GetSurpassData(card.InfoID)) != null &&
						!cache.ContainsKey(surpass.FragmentID)) {
						cache[surpass.FragmentID] = card;
					}
				}
				return cache;
			}
		}

		public Dictionary<string,Card> FirstTimeGainCards
		{
			get{ return m_FirstTimeGainCards; }
			set{ m_FirstTimeGainCards = value; }
		}

		public Instance LevelInstance
		{
			get { return m_LevelInstance; }
			set { m_LevelInstance = value; }
		}

		public List<List<string>> CardGroupList
		{
			get { return m_CardGroupList; }
			set { m_CardGroupList = value; }
		}

		public string FBId
		{
			get { return m_FBid; }
			set { m_FBid = value; }
		}

		public long InviteId { get; set; }

		public string InviteFBId { get; set; }

		/// <summary>
		/// Turns each group's ID list into cards, keeping slot positions: empty IDs and IDs missing
		/// from the album become null, the latter with a logged warning. Built fresh on every read.
		/// </summary>
		public List<List<Card>> CardGroupDataList
		{
			get
			{
				var cardGroupDataList = new List<List<Card>>(m_CardGroupList.Count);
				foreach (List<string> cardGroup in m_CardGroupList)
				{
					var cardGroupData = new List<Card>(cardGroup.Count);
					foreach (string cardID in cardGroup)
					{
						if (!string.IsNullOrEmpty(cardID))
						{
							if (m_CardAlbum.ContainsKey(cardID))
							{
								cardGroupData.Add(m_CardAlbum[cardID]);
							}
							else
							{
								Debug.LogWarning(string.Format("CardID:{0} does not exist in yuor card album.", cardID));
								cardGroupData.Add(null);
							}
						}
						else
						{
							cardGroupData.Add(null);
						}
					}
					cardGroupDataList.Add(cardGroupData);
				}
				return cardGroupDataList;
			}
		}

		public Dictionary<int, LevelRecord> LevelRecords
		{
			get { return m_LevelRecords; }
			set { m_LevelRecords = value; }
		}

		public Dictionary<int, int> CardRecords
		{
			get { return m_CardRecords; }
			set { m_CardRecords = value; }
		}

		public Dictionary<int, Mail> Inbox
		{
			get{ return m_MailInbox; }
			set{ m_MailInbox = value; }
		}

		public float MailLastGotTime
		{
			get{ return m_MailLastGotTime; }
			set{ m_MailLastGotTime = value; }
		}

		public void ResetMailGotTime()
		{
			m_MailLastGotTime = -30;
		}

		public bool NewbieGachaRecord
		{
			get{ return m_NewbieGachaRecord; }
			set{ m_NewbieGachaRecord = value; }
		}

		public bool NewbieGachaRecord_10
		{
			get{ return m_NewbieGachaRecord_10; }
			set{ m_NewbieGachaRecord_10 = value; }
		}

		/// <summary>
		/// The getter finds the album card with this info ID once, caches its album key and returns
		/// its Amount, or 0 when no such card exists. Later reads use the cached key directly, so
		/// that card must stay in the album. The setter writes through the cached key, so a read
		/// that found the card has to come first.
		/// </summary>
		public int UnShieldTicket
		{
			get
			{
                if (UnShieldTicketID != string.Empty)
                {
                    return CardAlbum[UnShieldTicketID].Amount;
                }
                else
                {
                    List<string> tCardList = new List<string>(CardAlbum.Keys);
                    for (int i = 0; i < tCardList.Count; i++)
                    {
                        if (CardAlbum[tCardList[i]].InfoID == 889996)
                        {
                            UnShieldTicketID = CardAlbum[tCardList[i]].ID;
                            return CardAlbum[UnShieldTicketID].Amount;
                        }
                    }
                    return 0;
                }
			}
			set
			{ 
				CardAlbum[UnShieldTicketID].Amount=value;
			}
		}

        /// <summary>
        /// Same lookup and caching scheme as UnShieldTicket, for another ticket info ID.
        /// </summary>
        public int FreeEquipmentTicket
        {
            get
            {
                if (FreeEquipmentTicketID != string.Empty)
                {
                    return CardAlbum[FreeEquipmentTicketID].Amount;
                }
                else
                {
                    List<string> tCardList = new List<string>(CardAlbum.Keys);
                    for (int i = 0; i < tCardList.Count; i++)
                    {
                        if (CardAlbum[tCardList[i]].InfoID == 889994)
                        {
                            FreeEquipmentTicketID = CardAlbum[tCardList[i]].ID;
                            return CardAlbum[FreeEquipmentTicketID].Amount;
                        }
                    }
                    return 0;
                }
            }
            set
            {
                CardAlbum[FreeEquipmentTicketID].Amount = value;
            }
        }

        /// <summary>
        /// Same lookup and caching scheme as UnShieldTicket, for another ticket info ID.
        /// </summary>
        public int FreeGeneralTicket
        {
            get
            {
                if (FreeGeneralTicketID != string.Empty)
                {
                    return CardAlbum[FreeGeneralTicketID].Amount;
                }
                else
                {
                    List<string> tCardList = new List<string>(CardAlbum.Keys);
                    for (int i = 0; i < tCardList.Count; i++)
                    {
                        if (CardAlbum[tCardList[i]].InfoID == 889995)
                        {
                            FreeGeneralTicketID = CardAlbum[tCardList[i]].ID;
                            return CardAlbum[FreeGeneralTicketID].Amount;
                        }
                    }
                    return 0;
                }
            }
            set
            {	
                CardAlbum[FreeGeneralTicketID].Amount = value;
            }
        }

		/// <summary>
		/// Kept in slot 1 of dailyMiscCount, so server attribute updates change it too.
		/// </summary>
		public int WatchUnityAdsTimes
		{
			get{return dailyMiscCount[1];}
			set{dailyMiscCount[1]=value;}
		}

		/// <summary>
		/// Slot 0 of miscCount; no setter is offered here.
		/// </summary>
		public int RenameTimes {
			get{return miscCount[0];}
		}

		private bool _IsCardGroupListDirty = false;

		public bool IsCardGroupListDirty
		{
			get{ return _IsCardGroupListDirty; }
			set{ _IsCardGroupListDirty = value; }
		}

		public long lastMarqueeID
		{
			get; set;
		}
        public List<Marquee> MarqueeBox;

		/// <summary>
		/// Clears every slot of a kind; the overload below removes one slot. Neither raises
		/// OnPlayerAttrChanged.
		/// </summary>
		void RemoveAttr(PlayerAttr.Kind kind)
		{
			if (attr.ContainsKey(kind)) attr[kind].Clear();
		}

		void RemoveAttr(PlayerAttr.Kind kind, int type)
		{
			if (attr.ContainsKey(kind)) attr[kind].Remove(type);
		}

		/// <summary>
		/// Null when the kind or slot has no entry.
		/// </summary>
		public PlayerAttr GetAttr(PlayerAttr.Kind kind, int type)
		{
			return attr.ContainsKey(kind) && attr[kind].ContainsKey(type) ? attr[kind][type] : null;
		}

		/// <summary>
		/// defaultVal is used only when no entry exists; an entry holding 0 returns 0.
		/// </summary>
		public int GetAttrValue(PlayerAttr.Kind kind, int type, int defaultVal = 0)
		{
			return GetAttr(kind, type) != null ? attr[kind][type].value : defaultVal;
		}

		/// <summary>
		/// Updates the existing entry, or creates one when the slot is missing and the indexer
		/// throws; since every kind has a bucket after construction, the catch covers a missing
		/// slot. Both paths raise OnPlayerAttrChanged.
		/// </summary>
		public void SetAttrValue(PlayerAttr.Kind kind, int type, int value)
		{
			try
			{
				attr[kind][type].value = value;
			}
			catch {
				attr[kind][type] = new PlayerAttr(kind, type, value);
			}
		}

		/// <summary>
		/// Returns the stored deadline, else defaultVal, else DateTimeOffset.MaxValue; an entry
		/// with a null deadline behaves like a missing one. MaxValue makes an unset deadline look
		/// endlessly far away, while the cooldown views pass MinValue so unset reads as already
		/// expired.
		/// </summary>
		public DateTimeOffset GetAttrDeadline(PlayerAttr.Kind kind, int type, DateTimeOffset? defaultVal = null)
		{
			DateTimeOffset? deadline;
			return (GetAttr(kind, type) != null && (deadline = attr[kind][type].deadline) != null) ? (DateTimeOffset)deadline :
				(defaultVal == null ? DateTimeOffset.MaxValue : (DateTimeOffset)defaultVal);
		}


		/// <summary>
		/// Persisted in Unity PlayerPrefs across sessions; the getter first creates the key with an
		/// empty string when it is absent.
		/// </summary>
		public static string LoginType
		{
			get
			{
				if(!PlayerPrefs.HasKey("LoginType"))
					PlayerPrefs.SetString("LoginType", string.Empty);

				string loginType = PlayerPrefs.GetString("LoginType");
				return loginType;
			}

			set
			{
				PlayerPrefs.SetString("LoginType", value);
			}
		}

		/// <summary>
		/// Whole recovery periods since the last update times the per-period amount; e.g. 950
		/// seconds with a 300-second period and 1 point per period give 3. Returns 0 when no update
		/// time is set, and a negative gap counts as 0. The level's recovery time must be non-zero
		/// for the division.
		/// </summary>
		public int StaminaRecovered
		{
			get
			{
				if (m_StaminaUpdateTime > 0)
				{
					long timePassed = ServerTime.TimeStamp - m_StaminaUpdateTime;
					timePassed = Math.Max(timePassed, 0);
					PlayerLevelData levelData = CommonData.Instance.PlayerLevelDataTable.Get(m_Level);
					return levelData.m_StaminaRecovery * (int)(timePassed / (long)levelData.m_StaminaRecoveryTime);
				}
				return 0;
			}
		}

		/// <summary>
		/// Seconds until full: missing points times the period, minus the time already spent in the
		/// current period. Example: cap 60, Stamina 57, period 300, 950 seconds elapsed: 3 × 300 −
		/// 50 = 850. A non-positive period or result gives 0.
		/// </summary>
		public long FullStaminaTime
		{
			get
			{
				var total = MaxStamina - Stamina;
				
				PlayerLevelData levelData = CommonData.Instance.PlayerLevelDataTable.Get(m_Level);
				long timePassed = ServerTime.TimeStamp - m_StaminaUpdateTime;
				long fullTime = 0;
				if (levelData.m_StaminaRecoveryTime > 0)
				{
					fullTime = total * (long)levelData.m_StaminaRecoveryTime - timePassed % (long)levelData.m_StaminaRecoveryTime;
				}
				return fullTime > 0 ? fullTime : 0;
			}
		}

// External Flag set.
		HashSet<string> m_Flags = new HashSet<string>();
		public HashSet<string> Flags
		{
			get { return m_Flags; }
			set { m_Flags = value; }
		}

		string m_OfficialWebsite = string.Empty;
		public string OfficialWebsite
		{
			get { return m_OfficialWebsite; }
			set { m_OfficialWebsite = value; }
		}

		int m_NightNotificationStartTime = -1;
		public int NightNotificationStartTime
		{
			get { return m_NightNotificationStartTime; }
			set { m_NightNotificationStartTime = value; }
		}
		int m_NightNotificationEndTime = -1;
		public int NightNotificationEndTime
		{
			get { return m_NightNotificationEndTime; }
			set { m_NightNotificationEndTime = value; }
		}
		int m_WakeupStarLimit = -1;
		public int WakeupStarLimit
		{
			get { return m_WakeupStarLimit; }
			set { m_WakeupStarLimit = value; }
		}
		int m_WakeupQualityRequire = -1;
		public int WakeupQualityRequire
		{
			get { return m_WakeupQualityRequire; }
			set { m_WakeupQualityRequire = value; }
		}
		int m_WakeupLvRequire = -1;
		public int WakeupLvRequire
		{
			get { return m_WakeupLvRequire; }
			set { m_WakeupLvRequire = value; }
		}

		/// <summary>
		/// Lists every group of the given type whose camp equals camp exactly, with all its levels
		/// marked enabled and no unlock checks; with the default camp of -1 only groups whose camp
		/// is -1 match.
		/// </summary>
		public List<LevelGroup> GetKingAvaliableLevels(int levelType, int camp = -1, bool skipCheck = false)
		{
			List<LevelGroup> ret = new List<LevelGroup>();
			
			if (LevelGroupType.IsAvailable(levelType))
			{
				foreach (var X in CommonData.Instance.LevelGroupTable.Data.Values)
				{
					if (X.Type == levelType && X.m_Camp == camp)
					{
						LevelGroup levelGroup = new LevelGroup();
						levelGroup.Info = X;
						levelGroup.Status = LevelStatus.Enabled;

						foreach (var Y in X.m_Levels)
						{
							Level level = new Level();
							level.Info = Y;
							level.Status = LevelStatus.Enabled;

							levelGroup.LevelList.Add(level);
						}

						ret.Add(levelGroup);
					}
				}
			}
			
			return ret;
		}
		/// <summary>
		/// Groups must match levelType in both Type and Version; camp filters only when it is 0 or
		/// more. Unless skipCheck is set, locked groups are dropped; inside each kept group, levels
		/// failing EnterLevelCheck are dropped, but the group is still returned even when none
		/// remain.
		/// </summary>
		public List<LevelGroup> GetAvaliableLevels(int levelType, int camp = -1, bool skipCheck = false)
		{
			List<LevelGroup> ret = new List<LevelGroup>();
			
			if (LevelGroupType.IsAvailable(levelType))
			{
				foreach (var X in CommonData.Instance.LevelGroupTable.Data.Values)
				{
					if (X.Type == levelType && X.Version == levelType)
					{
						if (camp > -1 && X.m_Camp != camp) continue;

						EnterLevelResult result;
						if (!skipCheck)
							if (!EnterLevelGroupCheck(X, out result)) continue;

						LevelGroup levelGroup = new LevelGroup();
						levelGroup.Info = X;
						levelGroup.Status = LevelStatus.Enabled;

						foreach (var Y in X.m_Levels)
						{
							if (!EnterLevelCheck(Y, out result)) continue;
							Level level = new Level();
							level.Info = Y;
							level.Status = LevelStatus.Enabled;

							levelGroup.LevelList.Add(level);
						}

						ret.Add(levelGroup);
					}
				}
			}
			
			return ret;
		}

		/// <summary>
		/// Once the type is available, scans every group regardless of levelType and returns false
		/// at the first unlocked group of the given camp; true when none is found, when camp is
		/// negative, or when the type is unavailable.
		/// </summary>
		public bool CheckAvaliableCampLevel(int levelType,int camp) {
			if (LevelGroupType.IsAvailable(levelType)) {
				foreach (var X in CommonData.Instance.LevelGroupTable.Data.Values) {
					EnterLevelResult result;
					if (!EnterLevelGroupCheck(X, out result)) continue;
					if (camp > -1 && X.m_Camp == camp) {
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Uses the group ID at index, or the last one when index is past the end, so the
		/// configured list must not be empty. Levels failing EnterLevelCheck are left out, and an
		/// unknown group ID gives an empty result.
		/// </summary>
		public List<LevelGroup> GetAvaliableTrainingLevels(int index)
		{
			List<LevelGroup> ret = new List<LevelGroup>();
            List<int> trainingGroupIDs = CommonData.Instance.GameSettings.GetTrainingLevelGroupID(GameApp.Instance.PlayerTrainingDataKey);
            int groupID = (index < trainingGroupIDs.Count) ? trainingGroupIDs[index] : trainingGroupIDs[trainingGroupIDs.Count - 1];
			if (CommonData.Instance.LevelGroupTable.Data.ContainsKey(groupID))
			{
				LevelGroupInfo curGroup = CommonData.Instance.LevelGroupTable.Data[groupID];
				LevelGroup levelGroup = new LevelGroup();
				levelGroup.Info = curGroup;
				levelGroup.Status = LevelStatus.Enabled;
				EnterLevelResult result;
				foreach (var Y in curGroup.m_Levels)
				{
					if (EnterLevelCheck(Y, out result))
					{
						Level level = new Level();
						level.Info = Y;
						level.Status = LevelStatus.Enabled;
						
						levelGroup.LevelList.Add(level);
					}
				}

				ret.Add(levelGroup);
			}
			
			return ret;
		}

		/// <summary>
		/// Creates and stores an empty record the first time an event ID is asked for, so the
		/// result is never null.
		/// </summary>
		public PrepaidEventRecord GetCurrentPrepaidEventRecord(string eventID)
		{
			if (PrepaidEventRecords.ContainsKey(eventID))
				return PrepaidEventRecords[eventID];
			else
			{
				PrepaidEventRecords[eventID] = new PrepaidEventRecord(eventID);
				return PrepaidEventRecords[eventID];
			}
		}
		
		public void FireCardGroupChangedEvent(int[] cardGroupIds)
		{
			if (null != OnCardGroupChanged)
			{
				OnCardGroupChanged(cardGroupIds);
			}
		}

		/// <summary>
		/// Each element is serialized back to JSON and handed to AddGiftPackItems one at a time.
		/// </summary>
		public void AddGiftList(List<object> list)
		{
			foreach (var card in list)
			{
				AddGiftPackItems(MiniJSON.Json.Serialize(card));
			}
		}

		/// <summary>
		/// Reads the object itself or its GiftPack child. Currency additions go through the
		/// clamping setters, so totals stay within 0 to Int32.MaxValue, and the SilverCoin add also
		/// clears the cached flags. Each entry of a Card list goes through AddCard; a missing Card
		/// list adds nothing.
		/// </summary>
		public void AddGiftPackItems(string json)
		{
			CJsonValue jsonValue = new CJsonValue(json);
			if(jsonValue.Contains("GiftPack"))
				jsonValue = new CJsonValue(jsonValue.Get("GiftPack"));
			GoldCoin += jsonValue.Get<int>("GoldCoin");
			SilverCoin += jsonValue.Get<int>("SilverCoin");
			FriendshipValue += jsonValue.Get<int>("FriendshipValue");

			(jsonValue.Get("Card") as List<object>)?.ForEach(card => AddCard(MsgHelper.DeserializeCard(card)));
		}

		public void AddCards(List<Card> cards)
		{
			cards.ForEach(card => AddCard(card));
		}

		/// <summary>
		/// Routes one incoming card: fragment cards add to the fragment attribute; other cards
		/// carrying a fragment count become fragments of their surpass FragmentID and raise
		/// OnCardBrokenIntoFragments without entering the album; General cards are stored by
		/// instance ID; Ticket cards are not stored; other types get their own entry or join an
		/// existing stack. Returns the argument; null does nothing.
		/// </summary>
		public Card AddCard(Card card)
		{
			if (null != card)
			{
				if (card.Info.Type == CardType.Fragment) {
					fragment[card.InfoID] += card.fragment;
				} else if (card.fragment > 0) {
					var data = CommonData.Instance.SurpassDataTable.GetSurpassData(card.InfoID);
					if (data != null) fragment[data.FragmentID] += card.fragment;
					if (OnCardBrokenIntoFragments != null) {
						OnCardBrokenIntoFragments(card);
					}
				} else {
					if (card.Info.Type == CardType.General) {
						// The presence test must come before the store below, which would
						// otherwise make every card look already present.
						if (m_CardAlbum.ContainsKey(card.ID)) {
							if (OnCardChanged != null) {
								OnCardChanged(card);
							}
						} else {
							if (OnCardAdded != null) {
								OnCardAdded(card);
							}
						}
						m_CardAlbum[card.ID] = card;
                        if (!m_firstAddCard)
                            CommonData.Instance.FriendSkillTable.UpdateCardFriendSkillList(card);
						// AddCardRecord returns true only the first time an info ID is seen, so
						// the first-gain list grows only for new info IDs.
						if (AddCardRecord(card.InfoID)) {
							if (!m_FirstTimeGainCards.ContainsKey(card.ID)) {
								m_FirstTimeGainCards.Add(card.ID, card);
							}
						}
					} else if (card.Info.Type != CardType.Ticket) {
						ArrayList list = new ArrayList();
						list.Add(9001);
						list.Add(9002);
						list.Add(9003);
						list.Add(9004);
						list.Add(9005);
						var temp = m_CardAlbum.Values.FirstOrDefault(p => p.Info.ID == card.Info.ID);
						// Usage divided by 100 is compared with the listed values; e.g. a Usage of
						// 900123 gives 9001 and matches. Matching usages, and cards whose info ID
						// has no album entry yet, get their own entry; otherwise Amount is added
						// to the existing card's stack and the incoming card is not stored.
						if (list.Contains(card.Info.Usage / 100) || temp == null) {
							if (m_CardAlbum.ContainsKey (card.ID)) {
								if (OnCardChanged != null) {
									OnCardChanged (card);
								}
							} else {
								if (OnCardAdded != null) {
									OnCardAdded (card);
								}
							}
							m_CardAlbum [card.ID] = card.Clone ();					
							if (AddCardRecord (card.InfoID)) {
								if (!m_FirstTimeGainCards.ContainsKey (card.ID)) {
									m_FirstTimeGainCards.Add (card.ID, card);
								}
							}
						} else {
							temp.Amount += card.Amount;
						}
						m_InfoIDtoCardAlbum[card.InfoID] = card;
					}
				}
			}

			return card;
		}
		
		/// <summary>
		/// Returns null for an unknown ID instead of throwing.
		/// </summary>
		public Card FindCard(string id)
		{
			Card ret = null;
			if (m_CardAlbum.TryGetValue(id, out ret))
			{
				return ret;
			}
			
			return null;
		}

		/// <summary>
		/// Returns null rather than an empty list when no card has the type, so callers must test
		/// for null.
		/// </summary>
		public List<Card> FindTypeCardList(CardType cardType)
		{
			List<Card> retList = new List<Card>();
			var list = this.CardAlbum.Values.ToList();
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i].Info.Type == cardType)
				{
					retList.Add(list[i]);
				}
			}

			if (retList.Count > 0)
			{
				return retList;
			}

			return null;
		}

		/// <summary>
		/// First album card whose info ID matches, in dictionary enumeration order, or null.
		/// </summary>
		public Card FindCardByInfoID(int id)
		{
			Card ret = null;
			foreach (var card in this.CardAlbum.Values)
			{
				if(card.Info.ID == id)
				{
                   ret = card;
					break;
				}
			}

			return ret;
		}

		
		public void RemoveCards(List<string> list)
		{
			list.ForEach(i => RemoveCard(i));
		}
		
		/// <summary>
		/// Raises OnCardRemoved while the card is still in the album, then drops its info-ID
		/// mapping, album entry and first-gain entry. An unknown ID raises nothing and changes
		/// nothing.
		/// </summary>
		public void RemoveCard(string id)
		{
			if (m_CardAlbum.ContainsKey(id)) {
				if (OnCardRemoved != null) {
					OnCardRemoved(m_CardAlbum[id]);
				}
			}

			if (m_CardAlbum.ContainsKey(id) && m_InfoIDtoCardAlbum.ContainsKey(m_CardAlbum[id].InfoID))
			{
				m_InfoIDtoCardAlbum.Remove(m_CardAlbum[id].InfoID);
			}
			
			m_CardAlbum.Remove(id);
			m_FirstTimeGainCards.Remove(id);
		}
		
		public bool AddCardRecord(int id)
		{
			if (!CardRecords.ContainsKey(id))
			{
				CardRecords.Add(id, 1);
				return true;
			}
			
			return false;
		}
		
		public bool CheckCardRecord(int id)
		{
			return CardRecords.ContainsKey(id);
		}
		
		/// <summary>
		/// Keeps the best rank and the best star count separately, so a later clear with a higher
		/// rank but fewer stars raises only the rank. Returns true when the record is new or either
		/// value improved.
		/// </summary>
		public bool SetLevelRecord(int levelID, int rank, int starCount)
		{
			bool result = false;
			if (m_LevelRecords.ContainsKey(levelID))
			{
				if (rank > m_LevelRecords[levelID].Rank)
				{
					m_LevelRecords[levelID].Rank = rank;
					result = true;
				}
				if (starCount > m_LevelRecords[levelID].StarCount)
				{
					m_LevelRecords[levelID].StarCount = starCount;
					result = true;
				}

			}
			else
			{
				m_LevelRecords.Add(levelID, new LevelRecord() { ID = levelID, Rank = rank, StarCount = starCount });
				result = true;
			}

			return result;
		}
		
		public LevelRecord GetLevelRecord(int levelID)
		{
			LevelRecord ret = null;
			if (m_LevelRecords.TryGetValue(levelID, out ret))
			{
				return ret;
			}

			return null;
		}
		
		/// <summary>
		/// Cleared means a record with rank above 0; IsLevelClearPerfectly below requires rank
		/// above 1.
		/// </summary>
		public bool IsLevelClear(int levelID)
		{
			LevelRecord record = GetLevelRecord(levelID);
			return record != null ? record.Rank > 0 : false;
		}
		
		public int GetLevelStar(int levelID)
		{
			LevelRecord record = GetLevelRecord(levelID);
			return record != null ? record.StarCount : 0;
		}
		
		public bool IsLevelClearPerfectly(int levelID)
		{
			LevelRecord record = GetLevelRecord(levelID);
			return record != null ? record.Rank > 1 : false;
		}

		/// <summary>
		/// True only when the level has no record at all, whatever rank an existing record holds.
		/// </summary>
		public bool IsNewLevel(int levelID)
		{
			LevelRecord record = GetLevelRecord(levelID);
			return record == null ? true : false;
		}

		/// <summary>
		/// True when at least one level of the group has no record and can be entered now; unknown
		/// or empty groups give false.
		/// </summary>
		public bool IsNewLevelGroup(int groupID)
		{
			bool result = false;
			LevelGroupInfo group = null;
			CommonData.Instance.LevelGroupTable.Data.TryGetValue(groupID, out group);
			if (null != group && group.m_Levels.Count > 0)
			{
				EnterLevelResult checkResult;
				foreach (var X in group.m_Levels)
				{
					if (IsNewLevel(X.m_ID) && EnterLevelCheck(X, out checkResult))
					{
						result = true;
						break;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// A group's level IDs form the half-open range from MakeID(group, 0) to MakeID(group,
		/// MAX_ID); records inside it are copied into a new dictionary, and the result tells
		/// whether any were found.
		/// </summary>
		public bool GetLevelGroupRecord(int groupID, out Dictionary<int, LevelRecord> records)
		{
			int min = LevelInfo.MakeID(groupID, 0);
			int max = LevelInfo.MakeID(groupID, LevelInfo.MAX_ID);
			records = m_LevelRecords
				.Where(w => w.Key >= min && w.Key < max)
				.ToDictionary(t => t.Key, t => t.Value);

			return records.Count > 0;
		}

		/// <summary>
		/// Group 0 always counts as cleared, so a group condition pointing at 0 never blocks entry.
		/// Otherwise every level must be cleared; unknown or empty groups are not cleared.
		/// </summary>
		public bool IsLevelGroupClear(int groupID)
		{
			bool result = false;
			LevelGroupInfo group = null;

			if (groupID == 0)
			{
				result = true;
				return result;
			}

			CommonData.Instance.LevelGroupTable.Data.TryGetValue(groupID, out group);
			if (null != group && group.m_Levels.Count > 0)
			{
				result = true;
				foreach (var X in group.m_Levels)
				{
					if (!IsLevelClear(X.m_ID))
					{
						result = false;
						break;
					}
				}
			}
			return result;
		}
        
        /// <summary>
        /// Checked in order: a level-group activity for the level's group uses maxActivityRound;
        /// then group Type 3, camp 1 and Type 7 each map to their own VIP limit. The first match
        /// wins, so a camp-1 group of Type 3 gets maxLevelRound. Anything else returns 0.
        /// </summary>
        public int GetLevelMaxPassCount(int levelID)
        {
			int groupID = LevelInfo.ToLevelGroupID(levelID);

			Activity act = null;
            LevelGroupInfo data = null;
			if (GetActivityLevelGroup(groupID, ref act))
				return CommonData.Instance.VipTable[vipLevel].maxActivityRound;
			
			if (CommonData.Instance.LevelGroupTable.Data.TryGetValue(groupID, out data))
			{
				if (data.Type == 3) return CommonData.Instance.VipTable[vipLevel].maxLevelRound;
				if (data.m_Camp == 1) return CommonData.Instance.VipTable[vipLevel].maxHardLevelRound;
                if (data.Type == 7)
                    return CommonData.Instance.VipTable[vipLevel].LegendPVEPlay;
			}
			
			return 0;
        }

		/// <summary>
		/// First LevelGroup-type activity whose first parameter equals the group ID; activity is
		/// left unchanged when none matches.
		/// </summary>
		public bool GetActivityLevelGroup(int levelGroupID, ref Activity activity)
		{
			bool result = false;
			var activities = GameApp.Instance.ActivityData.GetTypeOfActivities(ActivityType.LevelGroup);
			foreach(var X in activities)
			{
				if (X.Info.m_Parameters[0] == levelGroupID)
				{
					activity = X;
					result = true;
					break;
				}
			}
			return result;
		}
        
        // Level Check
		public bool EnterLevelGroupCheck(LevelGroupInfo group, out EnterLevelResult result)
		{
			if (null == group)
			{
				result = EnterLevelResult.UnknownFault;
				return false;
			}

			// Group 
			if (group.m_LimitType == LevelGroupLimit.None)
			{
				result = EnterLevelResult.OK;
			}
			else if (group.m_LimitType == LevelGroupLimit.LevelGroupCompleted)
			{
				result = IsLevelGroupClear(group.m_ConditionValue) ? EnterLevelResult.OK : EnterLevelResult.LevelNotCompleted;
			}
			else if (group.m_LimitType == LevelGroupLimit.LevelCompleted)
			{
				result = IsLevelClear(group.m_ConditionValue) ? EnterLevelResult.OK : EnterLevelResult.SpeciialLevelNotComplete;
			}
			else
			{
				result = (this.Level >= group.m_ConditionValue) ? EnterLevelResult.OK : EnterLevelResult.LevelRequiredNotMeet;
			}

			return result == EnterLevelResult.OK;
		}

		/// <summary>
		/// Only ForeLevelRequired levels can be blocked: sequence 1 is open, sequence n above 1
		/// needs level n − 1 of the same group cleared, e.g. sequence 3 needs MakeID(group, 2), and
		/// a sequence below 1 reports UnknownFault. All other open types return OK.
		/// </summary>
		public bool EnterLevelCheck(LevelInfo level, out EnterLevelResult result)
		{
			if (null == level)
			{
				result = EnterLevelResult.UnknownFault;
				return false;
			}

			if (level.m_OpenType == OpenType.ForeLevelRequired)
			{
				int squenceNO = LevelInfo.ToSquenceNO(level.m_ID);
				if (squenceNO > 1)
				{
					result = IsLevelClear(LevelInfo.MakeID(level.LevelGroupID, squenceNO - 1)) ? EnterLevelResult.OK : EnterLevelResult.LevelNotCompleted;
				}
				else if (squenceNO == 1)
				{
					result = EnterLevelResult.OK;
				}
				else
				{
					result = EnterLevelResult.UnknownFault;
				}
			}
			else if ((int)level.m_OpenType >= LevelInfo.MAX_ID)
			{
				result = EnterLevelResult.OK;
			}
			else
			{
				result = EnterLevelResult.OK;
			} 

			return result == EnterLevelResult.OK;
		}

		/// <summary>
		/// True only when every level of the group has a record whose rank is at least rank;
		/// unknown or empty groups give false.
		/// </summary>
		public bool CheckLevelGroupRank(int groupID, int rank)
		{
			bool result = false;
			LevelGroupInfo group = null;
			CommonData.Instance.LevelGroupTable.Data.TryGetValue(groupID, out group);
			if (null != group && group.m_Levels.Count > 0)
			{
				result = true;
				foreach (var X in group.m_Levels)
				{
					LevelRecord record = GetLevelRecord(X.m_ID);
					if (record == null || record.Rank < rank)
					{
						result = false;
						break;
					}
				}
			}
			return result;
		}
		
		/// <summary>
		/// Sums Info.Cost over the group's filled slots; groupID must be a valid index, and the
		/// whole CardGroupDataList is rebuilt for each call.
		/// </summary>
		public int GetCardGroupLeadingValue(int groupID)
		{
			List<Card> cards = CardGroupDataList[groupID];
			int ret = 0;
			foreach (Card card in cards)
			{
				if (card != null)
					ret += card.Info.Cost;
			}
			return ret;
		}
		
		/// <summary>
		/// Indexes of every group whose ID list holds the card, ascending; empty when there are
		/// none.
		/// </summary>
		public int[] GetCardGroupsWithCard(string cardId)
		{
			List<int> result = new List<int>();
			
			for (int i = 0; i < CardGroupList.Count; i++) {
				if (CardGroupList[i].Contains(cardId)) {
					result.Add(i);
				}
			}
			
			return result.ToArray();
		}

		public bool CheckIDInCardGroup(string cardID)
		{
			foreach (List<string> i in CardGroupList)
			{
				if (i.Contains(cardID))
					return true;
			}
			return false;
		}
        
        /// <summary>
        /// detail 1 is a partial update that reads currencies and progress and adds pvp and escort
        /// point deltas; any other value is a full load that also reads identity, extensions,
        /// online-gift state and the attribute table, then rebuilds mastery skills. Both paths then
        /// take MaxStamina and NextLvExp from the level table. Most fields are written to backing
        /// fields, bypassing the clamping setters and the flag reset.
        /// </summary>
        public void DeserializeFromJson(JSONObject jso, int detail)
		{
			GLib.GUtJsSerializeRead jss = new GLib.GUtJsSerializeRead(jso);

			if(detail == 1)
			{
                m_Level = jss.ReadInteger("level", 1);
                m_Stamina = jss.ReadInteger("stamina", 1);
                m_Exp = jss.ReadInteger("exp", 0);
                m_MilitarySaintLevel = jss.ReadInteger("militarySaintLevel", 1);
                m_StaminaUpdateTime = jss.ReadLong("staminaLastUpdateTime", 0);
                m_SilverCoin = jss.ReadInteger("silverCoin", 0);
                m_GoldCoin = jss.ReadInteger("goldCoin", 0);
                m_FriendshipValue = jss.ReadInteger("friendshipValue", 0);
                accumulatedGold = jss.ReadInteger("accumulatedGold", 0);
                ticket = jss.ReadInteger("ticket", 0);
                honor = jss.ReadInteger("honor", 0);
                FBId = jss.ReadString("fbid", string.Empty);
                InviteId = jss.ReadLong("inviteid", 0);
                InviteFBId = jss.ReadString("invitefbid", string.Empty);
                // The four array entries are added to pvpPoint slots 1, 2, 3 and 5 in that order,
                // on GameApp's SelfData rather than this object.
                if (jso.HasField("addPvpPoint"))
                {
                    JSONObject pvppoint = jss.ReadObject("addPvpPoint");
                    GameApp.Instance.SelfData.pvpPoint[1] += (int)pvppoint[0].l;
                    GameApp.Instance.SelfData.pvpPoint[2] += (int)pvppoint[1].l;
                    GameApp.Instance.SelfData.pvpPoint[3] += (int)pvppoint[2].l;
                    GameApp.Instance.SelfData.pvpPoint[5] += (int)pvppoint[3].l;
                }

                if (jso.HasField("GuildCoin"))
                {
                    // GuildCoin replaces slot 4 outright instead of adding to it.
                    GameApp.Instance.SelfData.pvpPoint[4] = jss.ReadInteger("GuildCoin", 0);
                }

                if (jso.HasField("addEscortPoint"))
                {
                    JSONObject escortPoint = jss.ReadObject("addEscortPoint");
                    // Escort deltas go to pvpPoint slots 9 and 9000 in array order.
                    GameApp.Instance.SelfData.pvpPoint[9] += (int)escortPoint[0].l;
                    GameApp.Instance.SelfData.pvpPoint[9000] += (int)escortPoint[1].l;
                }

				accumulatedVipExp = jss.ReadInteger("accumulatedVipExp", 0);
			}
			else
			{
				m_Level = jss.ReadInteger("level", 1);
				m_Account = jss.ReadLong ("account", 0);

                string nameStr = string.Empty;

                nameStr = jss.ReadString("name", string.Empty);
                m_Name = GLib.GUtJsSerializeRead.HexUTF8Decode (nameStr);

                m_Stamina = jss.ReadInteger("stamina", 1);
                m_Exp = jss.ReadInteger("exp", 0);
                m_MilitarySaintLevel = jss.ReadInteger("militarySaintLevel", 1);
                m_StaminaUpdateTime = jss.ReadLong("staminaLastUpdateTime", 0);
                m_FriendNumExtension = jss.ReadInteger("maxFriend", 10);
                m_SilverCoin = jss.ReadInteger("silverCoin", 0);
                m_CardCapacityExtension = jss.ReadInteger("maxCard", 10);
                m_GoldCoin = jss.ReadInteger("goldCoin", 0);
                m_FriendshipValue = jss.ReadInteger("friendshipValue", 0);
                m_BornType = jss.ReadInteger("elementType", 0);
                m_PromotionTime = jss.ReadLong("promotionTime", 0);
                m_CurrentGroupID = jss.ReadInteger("cardGroupID", 0);
                m_OnlineGiftTimeStamp = jss.ReadLong("onlineGiftReceiveTime", 0);
                m_OnlineGiftIndex = jss.ReadInteger("onlineGiftStep", 0);
                m_OnlineGiftIndex_Vip = jss.ReadInteger("onlineGiftStep_Vip", 0);
                m_OnlineGiftTreasure = jss.ReadInteger("onlineGift_Treasure", 0);
                accumulatedGold = jss.ReadInteger("accumulatedGold", 0);
                ticket = jss.ReadInteger("ticket", 0);
                honor = jss.ReadInteger("honor", 0);
                FBId = jss.ReadString("fbid", string.Empty);
                InviteId = jss.ReadLong("inviteid", 0);
                InviteFBId = jss.ReadString("invitefbid", string.Empty);
                accumulatedVipExp = jss.ReadInteger("accumulatedVipExp", 0);
				// parseMasteriesToSkill reads the masteries attribute, so the attribute table has
				// to be loaded first.
				DeserializeAttrFromJson(jss.ReadObject("attr").ToString());
                parseMasteriesToSkill();
            }
			
			// The level table must hold an entry for the loaded level.
			PlayerLevelData data = CommonData.Instance.PlayerLevelDataTable.Get(m_Level);
			m_MaxStamina = data.m_MaxStamina;
			m_NextLvExp = data.m_RequiredExp;
		}

		/// <summary>
		/// Expects an object mapping kind numbers to objects that map slot numbers to arrays of
		/// [value] or [value, deadline]. Each listed slot is replaced by a new PlayerAttr, which
		/// raises OnPlayerAttrChanged; slots not listed stay as they are. A second element that
		/// fails to parse as a date leaves the deadline null.
		/// </summary>
		private void DeserializeAttrFromJson(string json)
		{
            object obj = MiniJSON.Json.Deserialize (json);
            if (obj != null) {
				DateTimeOffset defaultTime = new DateTimeOffset(new DateTime (1900, 1, 1, 0, 0, 0, DateTimeKind.Utc));
				
				foreach (var kind in obj as Dictionary<string, object>)
				{
                    // Kind keys are parsed and cast directly, so a number outside the enum has no
                    // bucket in attr and the assignment below throws.
                    PlayerAttr.Kind kindVal = (PlayerAttr.Kind)(int.Parse(kind.Key));
                    if (kind.Value != null)
                    {
						foreach (var item in kind.Value as Dictionary<string, object>)
						{
							IList itemValues = item.Value as IList;
							DateTimeOffset? deadline = null;
							DateTimeOffset parsedDate;
							if (itemValues.Count > 1 && DateTimeOffset.TryParse(itemValues[1].ToString(), out parsedDate))
								deadline = parsedDate;
							attr[kindVal][int.Parse(item.Key)] = new PlayerAttr(kindVal, int.Parse(item.Key), int.Parse(itemValues[0].ToString()), deadline);
						}
                    }
                }
            }
		}

		/// <summary>
		/// Builds GuildData with the master as its first member, then sets level, exp, money and
		/// point; the result is stored on PlayerData.Instance.
		/// </summary>
		public void DeserializeGuildFromJson(JSONObject jso)
		{
			GuildMemberState tempInfo = new GuildMemberState(jso.GetField("Master").l, jso.GetField("MasterName").str, jso.GetField("Name").str, GuildJob.Master);
			PlayerData.Instance.GuildData = new Guild(tempInfo.GetAccountID, jso.GetField("ID").l, jso.GetField("Name").str,
			                                               jso.GetField("FlagUp").str, jso.GetField("FlagMid").str, jso.GetField("FlagDown").str);
			PlayerData.Instance.GuildData.AddNewMember(tempInfo);
			PlayerData.Instance.GuildData.SetGuildValue((int)jso.GetField("GuildLevel").l, jso.GetField("GuildExp").l,
			                                            jso.GetField("GuildMoney").l, jso.GetField("GuildPoint").l);
		}

		public void DeserializeGuildMemberFromJson(JSONObject jso)
		{
			PlayerData.Instance.SelfGuildMember = new GuildMemberState(jso.GetField("AccountID").l, jso.GetField("MemberName").str,
				jso.GetField("GuildName").str, (GuildJob) ((int)jso.GetField("Job").l));
			PlayerData.Instance.SelfGuildMember.PvpPower = (int)jso.GetField("JobPower").l;
			PlayerData.Instance.SelfGuildMember.Level = (int)jso.GetField("Level").l;
            PlayerData.Instance.SelfGuildMember.CardLeader = jso.GetField("CardLeader");
			PlayerData.Instance.SelfGuildMember.ActivityPoint = (int)jso.GetField("ActivityPoint").l;
			PlayerData.Instance.SelfGuildMember.GuildPoint = (int)jso.GetField("Point").l;
			// LockerGuildActivityTime is read as seconds after the Unix epoch and converted to
			// local time.
			PlayerData.Instance.SelfGuildMember.LockerGuildActivityTime = new System.DateTime(1970, 1, 1, 0, 0, 0, 0).AddSeconds(jso.GetField("LockerGuildActivityTime").l).ToLocalTime();
			PlayerData.Instance.SelfGuildMember.Message = jso.GetField("Message").str;
			PlayerData.Instance.SelfGuildMember.loginTime = jso.GetField("LoginTime").l;
		}

		// 好友助力
		public List<ContactInfo> Helpers
		{
			get { return m_Helpers; }
			set { m_Helpers = value; }
		}

		// 好友建议
		public List<ContactInfo> SuggestHelpers
		{
			get { return m_SuggestHelpers; }
			set { m_SuggestHelpers = value; }
		}

		// Prepaid Events
		public Dictionary<string, PrepaidEventRecord> PrepaidEventRecords
		{
			get { return m_PrepaidEventRecords; }
			set { m_PrepaidEventRecords = value; }
		}

		/// <summary>
		/// The quest's table type picks the attribute kind holding its status, and it counts as
		/// rewarded only when that status equals 2. GrowthFund and IAPGiftBag quests share the
		/// activityAchievement kind; other types and unknown IDs give false.
		/// </summary>
		public bool IsQuestRewarded(int questId)
		{
			Quest.QuestEntry entry = CommonData.Instance.QuestTable[questId];
			if (entry != null)
			{
				switch (entry.type)
				{
					case Quest.Type.DailyQuest:
						return 2 == dailyQuest[questId];
					case Quest.Type.Achievement:
						return 2 == achievement[questId];
					case Quest.Type.ActivityDailyQuest:
						return 2 == activityDailyQuest[questId];
					case Quest.Type.ActivityAchievement:
					case Quest.Type.GrowthFund:
					case Quest.Type.IAPGiftBag:
						return 2 == activityAchievement[questId];
				}
			}
			return false;
		}

		/// <summary>
		/// Needs both a table entry for the reward and a stored value above 0.
		/// </summary>
		public bool IsStarRewarded(int rewardId)
		{
			StarsReward reward = CommonData.Instance.StarsRewadrTable.GetStarsRewardData(rewardId);
			if (reward != null && starReward.ContainsKey(rewardId))
				return starReward[rewardId] > 0;
			return false;
		}

		// Store Events
		public bool HasStoreEventRecord(string eventID)
		{
			return StoreEventRecords.ContainsKey(eventID);
		}
		/// <summary>
		/// Product IDs are lowercased before lookup, so stored product keys must be lowercase;
		/// event IDs are matched as given.
		/// </summary>
		public bool HasStoreEventRecord(string eventID, string productID)
		{
			return StoreEventRecords.ContainsKey(eventID) &&
				StoreEventRecords[eventID].ContainsKey(productID.ToLower());
		}

		/// <summary>
		/// The count is kept in dailyGlegCount under slot 1000000; 0 when that slot is absent.
		/// </summary>
		public int GetReceivedFriendGiftCount()
		{
			const int key = 1000000;
			if (!dailyGlegCount.ContainsKey (key)) {
				return 0;
			}
			return dailyGlegCount [key];
		}

		public int GetDailyGiftCanSupplementCountMax() { return CommonData.Instance.VipTable [GameApp.Instance.SelfData.vipLevel].dailyRewardSupplementCount; }
		/// <summary>
		/// The VIP daily maximum minus the count already used in slot 0 of dailyRewardSupplement.
		/// </summary>
		public int GetDailyGiftCanSupplementCount() { return GetDailyGiftCanSupplementCountMax () - dailyRewardSupplement [0]; }
        /// <summary>
        /// Types 1 to 4 return the live masteriesSkill_spd, _str, _def and _wpn lists themselves;
        /// any other value gets a new empty list.
        /// </summary>
        public List<SkillLvInfo> getMasteriesSkillInfluence(int playerType)
        {
            switch (playerType)
            {
                case 1:
                    return masteriesSkill_spd;
                case 2:
                    return masteriesSkill_str;
                case 3:
                    return masteriesSkill_def;
                case 4:
                    return masteriesSkill_wpn;
                default:
                    List<SkillLvInfo> tempData = new List<SkillLvInfo>();
                    return tempData;
            }
        }

        public List<SkillLvInfo> masteriesSkill_str = new List<SkillLvInfo>();
        public List<SkillLvInfo> masteriesSkill_def = new List<SkillLvInfo>();
        public List<SkillLvInfo> masteriesSkill_spd = new List<SkillLvInfo>();
        public List<SkillLvInfo> masteriesSkill_wpn = new List<SkillLvInfo>();
        /// <summary>
        /// Rebuilds the four lists from the masteries attribute of PlayerData.Instance. For each
        /// slot with a positive level, the table row is slot ID plus level and the category is slot
        /// ID divided by 10,000,000; e.g. slot 20000100 at level 3 reads row 20000103 and adds to
        /// masteriesSkill_str. Categories outside 1 to 4 are skipped.
        /// </summary>
        public void parseMasteriesToSkill()
        {
            masteriesSkill_spd.Clear();
            masteriesSkill_str.Clear();
            masteriesSkill_def.Clear();
            masteriesSkill_wpn.Clear();
            foreach (KeyValuePair<int,int> kv in Instance.masteries.GetEnumerator()) {
                int MasteryLv = kv.Value;
                if (MasteryLv <= 0) {
                    continue;
                }
                int SkillId = CommonData.Instance.MasteriesTable.Data[kv.Key + MasteryLv].Skill_01;
                switch (kv.Key / 10000000) {
                    case 1:
                        masteriesSkill_spd.Add(CommonData.Instance.SkillLvTable.GetLvInfo(SkillId, MasteryLv));
                        break;
                    case 2:
                        masteriesSkill_str.Add(CommonData.Instance.SkillLvTable.GetLvInfo(SkillId, MasteryLv));
                        break;
                    case 3:
                        masteriesSkill_def.Add(CommonData.Instance.SkillLvTable.GetLvInfo(SkillId, MasteryLv));
                        break;
                    case 4:
                        masteriesSkill_wpn.Add(CommonData.Instance.SkillLvTable.GetLvInfo(SkillId, MasteryLv));
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Writes through the masteries view, which creates a missing slot and raises
        /// OnPlayerAttrChanged; the skill lists are not rebuilt here.
        /// </summary>
        public void setMasteriesLevel(int BallID, int Level)
        {
            masteries[BallID] = Level;
        }
        public int getMasteriesLevel(int BallID)
        {
            if (masteries.ContainsKey(BallID))
            {
                return masteries[BallID];
            }
            return 0;
        }

        /// <summary>
        /// One integer value with an optional deadline, identified by kind and slot. Construction
        /// and every write of value or deadline raise OnPlayerAttrChanged on PlayerData.Instance,
        /// so GameApp's SelfData must be set before any PlayerAttr is created or changed.
        /// </summary>
        public class PlayerAttr
		{
			/// <summary>
			/// DeserializeAttrFromJson casts server integers straight to Kind, so inserting or
			/// reordering members changes which bucket incoming data lands in.
			/// </summary>
			public enum Kind
			{
				fragment,
				gachaCooldown,
				freedomShop,
				dailyPurchaseCount,
				dailyLevelPassCount,
				dailyLevelResetCount,
				payable,
				dailyPvpCount,
				pvpCooldown,
				pvpPoint,
				pvpShop,
				dailyGlegCount,
				lesson,
				dailyQuest,
				achievement,
				dailyQuestTarget,
				questTarget,
				dailyActivityPassCount,
				ResetPvpCount,
				starReward,
				dailyResetFriendGiftCount,
				dailyRewardSupplement,
				buyPvpchallenge,
				dailypvpWorshipCount,
				dailypvpWorshiperCount,
				activityDailyQuest,
				activityAchievement,
				activityDailyQuestTarget,
				activityQuestTarget,
				gachaCount,
				totalRecharge,
				dinamicActivityTime,
				unResetPvpValue,
				TimeShop,
				systemUnlock,
                RedPackets,
                dailyPvpPayable,
                Milk,
				// Gift Packs
				GiftDailyQuest,
				GiftAchievement,
				GiftRangeQuest,
				GiftDailyQuestTarget,
				GiftQuestTarget,
				GiftRangeQuestTarget,
				GiftPackage,
				// Gift Packs end

				MiscCount,
                Masteries,
                dailyMiscCount,
            }
			
			int _value;
			DateTimeOffset? _deadline;

			public Kind kind { get; private set; }
			public int type { get; private set; }
			public int value {
				get { return _value; }
				set { _value = value; PlayerData.Instance.OnPlayerAttrChanged(this); }
			}
			public DateTimeOffset? deadline {
				get { return _deadline; }
                set { _deadline = value; PlayerData.Instance.OnPlayerAttrChanged(this); }
			}

			public PlayerAttr(Kind kind, int type, int value, DateTimeOffset? deadline = null)
			{
				this.kind = kind;
				this.type = type;
				this._value = value;
				this._deadline = deadline;

				PlayerData.Instance.OnPlayerAttrChanged(this);
			}

			public override string ToString()
			{
				return string.Format("[PlayerAttr: value={0}, deadline={1}]", value, deadline == null ? "null" : deadline.ToString());
			}
		}
		
		/// <summary>
		/// Indexer view over one kind: reads return 0 for a missing slot, and writes update the
		/// existing PlayerAttr or create one. ContainsKey tells a stored 0 apart from a missing
		/// slot.
		/// </summary>
		public class PlayerAttrCollection
		{
			protected PlayerData owner;
			protected PlayerAttr.Kind kind;
			
			public PlayerAttrCollection(PlayerData playerData, PlayerAttr.Kind kind)
			{
				owner = playerData;
				this.kind = kind;
			}
			
			public bool ContainsKey(int type) { return owner.attr[kind].ContainsKey(type); }
			public int this[int type] {
				get { return ContainsKey(type) ? owner.attr[kind][type].value : 0; }
				set {
					if (ContainsKey(type)) owner.attr[kind][type].value = value;
					else owner.attr[kind][type] = new PlayerAttr(kind, type, value);
				}
			}

			public override string ToString() {
				// Entries are sorted by slot before flattening, so the text does not depend on
				// insertion order.
				return CommandLine.Flatten(owner.attr[kind].OrderBy(x => x.Key));
			}

            /// <summary>
            /// Returns a lazy sequence of slot and value pairs that reads the live bucket when
            /// enumerated, so the bucket must not change during the loop.
            /// </summary>
            public IEnumerable<KeyValuePair<int, int>> GetEnumerator()
            {
                var list = from i in owner.attr[kind]
                           select (new KeyValuePair<int, int>(i.Key, i.Value.value));
                return list;
            }
		}
		/// <summary>
		/// Hides the int indexer with a deadline indexer; a missing slot reads as
		/// DateTimeOffset.MinValue, meaning already expired, and writing creates a value-0 slot
		/// when needed.
		/// </summary>
		public class PlayerAttrCooldown : PlayerAttrCollection
		{
			public PlayerAttrCooldown(PlayerData playerData, PlayerAttr.Kind kind) : base(playerData, kind) { }
			
			public DateTimeOffset this[int type] {
				get { return owner.GetAttrDeadline(kind, type, DateTimeOffset.MinValue); }
				set {
					if (ContainsKey(type)) owner.attr[kind][type].deadline = value;
					else owner.attr[kind][type] = new PlayerAttr(kind, type, 0, value);
				}
			}
		}

		public class GachaCooldown : PlayerAttrCooldown
		{
			public GachaCooldown(PlayerData playerData) : base(playerData, PlayerAttr.Kind.gachaCooldown) { }

			/// <summary>
			/// Time left until the deadline by server clock, never negative; a missing slot gives
			/// zero.
			/// </summary>
			public TimeSpan this[GachaType type] {
				get {
					var left = base[(int)type] - ServerTime.Now;
					return left > TimeSpan.Zero ? left : TimeSpan.Zero;
				}
			}
		}

		public class PvpCooldown : PlayerAttrCooldown
		{
			public PvpCooldown(PlayerData playerData) : base(playerData, PlayerAttr.Kind.pvpCooldown) { }

			public TimeSpan this[Pvp.PvpType type] {
				get {
					var left = base[(int)type] - ServerTime.Now;
					return left > TimeSpan.Zero ? left : TimeSpan.Zero;
				}
			}
		}

		public enum FreedomShopType
		{
			FreedomShop,
			VipShop,
		}

		/// <summary>
		/// Each shop type has a block of 100 slots: Index gives type × 100 + offset, so VipShop at
		/// offset -1 is slot 99 and at offset 0 slot 100. Offset 0 holds the reset count as its
		/// value and the refresh deadline; offset -1 holds the group ID.
		/// </summary>
		public class FreedomShop : PlayerAttrCollection
		{
			public FreedomShop(PlayerData playerData) : base(playerData, PlayerAttr.Kind.freedomShop) { }

			public int ResetCount(FreedomShopType freedomType) { return owner.GetAttrValue(kind, Index(freedomType, 0), 0); }
			public int GroupID(FreedomShopType freedomType) { return owner.GetAttrValue(kind, Index(freedomType, -1), 0); }

			public DateTimeOffset GetDeadline(FreedomShopType freedomType) {
				return owner.GetAttrDeadline(kind, Index(freedomType, 0));
			}
			public void SetDeadline(FreedomShopType freedomType, DateTimeOffset value) {
				int deadlineIndex = Index(freedomType, 0);
				if (ContainsKey(deadlineIndex)) owner.attr[kind][deadlineIndex].deadline = value;
				else owner.attr[kind][deadlineIndex] = new PlayerAttr(kind, deadlineIndex, 0, value);
			}

			/// <summary>
			/// Time left until the type's deadline, clamped at zero; an unset deadline reads as
			/// MaxValue and gives a very long span.
			/// </summary>
			public TimeSpan Countdown(FreedomShopType freedomType) {
				var left = GetDeadline(freedomType) - ServerTime.Now;
				return left > TimeSpan.Zero ? left : TimeSpan.Zero;
			}

			public static int Index(FreedomShopType freedomType, int offset) { return (int)freedomType * 100 + offset; }
		}
        /// <summary>
        /// Uses the type number itself as the slot; SetDeadline creates a value-0 slot when
        /// missing, and GetTypeCount counts every slot in the bucket.
        /// </summary>
        public class SetRedPackets : PlayerAttrCollection
        {
            public SetRedPackets(PlayerData playerData) : base(playerData, PlayerAttr.Kind.RedPackets) { }

            public void SetDeadline(int type, DateTimeOffset value)
            {
                var deadlineIndex = type;
                if(ContainsKey(deadlineIndex))
                    owner.attr[kind][deadlineIndex].deadline = value;
                else
                    owner.attr[kind][deadlineIndex] = new PlayerAttr(kind, deadlineIndex, 0, value);
            }
            public DateTimeOffset GetDeadline(int type)
            {
                return owner.GetAttrDeadline(kind, type);
            }
            public int GetTypeCount()
            {
                return owner.attr[kind].Count;
            }
        }
		/// <summary>
		/// Same slot scheme as SetRedPackets, over the Milk kind.
		/// </summary>
		public class SetMilk : PlayerAttrCollection
		{
			public SetMilk(PlayerData playerData) : base(playerData, PlayerAttr.Kind.Milk) { }

			public void SetDeadline(int type, DateTimeOffset value)
			{
				var deadlineIndex = type;
				if(ContainsKey(deadlineIndex))
					owner.attr[kind][deadlineIndex].deadline = value;
				else
					owner.attr[kind][deadlineIndex] = new PlayerAttr(kind, deadlineIndex, 0, value);
			}
			public DateTimeOffset GetDeadline(int type)
			{
				return owner.GetAttrDeadline(kind, type);
			}
			public int GetTypeCount()
			{
				return owner.attr[kind].Count;
			}
		}
		/// <summary>
		/// Index is the identity, so the slots are fixed: 0 holds reset count and next-open time,
		/// -1 group ID and close time, -2 schedule ID and open time.
		/// </summary>
		public class TimeShop : PlayerAttrCollection
		{
			public TimeShop(PlayerData playerData) : base(playerData, PlayerAttr.Kind.TimeShop) { }	
			
			public int ResetCount { get { return owner.GetAttrValue (kind, Index (0), 0); } }
			public int GroupID { get { return owner.GetAttrValue (kind, Index (-1), 0); } }
			public int ScheduleID { get { return owner.GetAttrValue (kind, Index (-2), 0); } }
			
			/// <summary>
			/// Open when the open time has passed and the close time has not; unset times read as
			/// MaxValue, so an unset open time keeps the shop closed.
			/// </summary>
			public bool isOpen{ get{
					if(this.GetOpenDeadline - ServerTime.Now <= TimeSpan.Zero && this.GetCloseDeadline - ServerTime.Now > TimeSpan.Zero)
						return true;
					return false;
				}
			}
			
			public DateTimeOffset GetOpenDeadline {get{ return owner.GetAttrDeadline (kind, Index (-2)); } }
			public DateTimeOffset GetNextOpenDeadline {get{ return owner.GetAttrDeadline (kind, Index (0)); } }
			public DateTimeOffset GetCloseDeadline {get{ return owner.GetAttrDeadline (kind, Index (-1));} }

			public void SetDeadline(int index, DateTimeOffset value) {
				int deadlineIndex = Index(index);
				if (ContainsKey(deadlineIndex)) owner.attr[kind][deadlineIndex].deadline = value;
				else owner.attr[kind][deadlineIndex] = new PlayerAttr(kind, deadlineIndex, 0, value);
			}

			/// <summary>
			/// Zero when no open time is set. While open, counts to the close time; while closed,
			/// counts to the open time, or to the next open time once the open time has passed.
			/// Each result is clamped at zero.
			/// </summary>
			public TimeSpan Countdown(bool ShopOpen) {
				var left = GetOpenDeadline - ServerTime.Now;
				if(GetOpenDeadline >= DateTimeOffset.MaxValue)
					return TimeSpan.Zero;
				if(ShopOpen){
					left = GetCloseDeadline - ServerTime.Now;
					return left > TimeSpan.Zero ? left : TimeSpan.Zero;
				}
				else{
                    if (left <= TimeSpan.Zero)
                        left = GetNextOpenDeadline - ServerTime.Now;
                    return left > TimeSpan.Zero ? left : TimeSpan.Zero;
				}
			}
			
			public static int Index(int offset) { return offset; }
		}

		/// <summary>
		/// Each shop type has a block of 1000 slots: Index gives type × 1000 + offset, e.g. type 2
		/// slot 5 is 2005. Offset 0 holds reset count and deadline, -1 the group ID, and positive
		/// offsets the purchase counts.
		/// </summary>
		public class PvpShop : PlayerAttrCollection
		{
			public PvpShop(PlayerData playerData) : base(playerData, PlayerAttr.Kind.pvpShop) { }

			public int ResetCount(Pvp.PvpShopType pvpType) { return owner.GetAttrValue(kind, Index(pvpType, 0), 0); }
			public int GroupID(Pvp.PvpShopType pvpType) { return owner.GetAttrValue(kind, Index(pvpType, -1), 0); }
			public int PurchaseCount(Pvp.PvpShopType pvpType, int slot) { return owner.GetAttrValue(kind, Index(pvpType, slot), 0); }

			public DateTimeOffset GetDeadline(Pvp.PvpShopType pvpType) {
				return owner.GetAttrDeadline(kind, Index(pvpType, 0));
			}
			public void SetDeadline(Pvp.PvpShopType pvpType, DateTimeOffset value) {
				int deadlineIndex = Index(pvpType, 0);
				if (ContainsKey(deadlineIndex)) owner.attr[kind][deadlineIndex].deadline = value;
				else owner.attr[kind][deadlineIndex] = new PlayerAttr(kind, deadlineIndex, 0, value);
			}

			public TimeSpan Countdown(Pvp.PvpShopType pvpType) {
				var left = GetDeadline(pvpType) - ServerTime.Now;
				return left > TimeSpan.Zero ? left : TimeSpan.Zero;
			}

			public static int Index(Pvp.PvpShopType pvpType, int offset) { return (int)pvpType * 1000 + offset; }
		}

		/// <summary>
		/// Same layout as PvpShop but keyed by Pvp.PvpType in the same pvpShop bucket, so both
		/// views address one slot whenever the two enum values are equal.
		/// </summary>
		public class ExpeditionPvpShop : PlayerAttrCollection
		{
			public ExpeditionPvpShop(PlayerData playerData) : base(playerData, PlayerAttr.Kind.pvpShop) { }

			public int ResetCount(Pvp.PvpType pvpType) { return owner.GetAttrValue(kind, Index(pvpType, 0), 0); }
			public int GroupID(Pvp.PvpType pvpType) { return owner.GetAttrValue(kind, Index(pvpType, -1), 0); }
			public int PurchaseCount(Pvp.PvpType pvpType, int slot) { return owner.GetAttrValue(kind, Index(pvpType, slot), 0); }

			public DateTimeOffset GetDeadline(Pvp.PvpType pvpType) {
				return owner.GetAttrDeadline(kind, Index(pvpType, 0));
			}
			public void SetDeadline(Pvp.PvpType pvpType, DateTimeOffset value) {
				int deadlineIndex = Index(pvpType, 0);
				if (ContainsKey(deadlineIndex)) owner.attr[kind][deadlineIndex].deadline = value;
				else owner.attr[kind][deadlineIndex] = new PlayerAttr(kind, deadlineIndex, 0, value);
			}

			public TimeSpan Countdown(Pvp.PvpType pvpType) {
				var left = GetDeadline(pvpType) - ServerTime.Now;
				return left > TimeSpan.Zero ? left : TimeSpan.Zero;
			}

			public static int Index(Pvp.PvpType pvpType, int offset) { return (int)pvpType * 1000 + offset; }
		}

		/// <summary>
		/// Slots hold expiry deadlines; a missing slot reads as MinValue, so LeftDays gives 0 for
		/// it. Slot 2 doubles as a flag value through SetFund and IsFund.
		/// </summary>
		public class Payable : PlayerAttrCollection
		{
			public Payable(PlayerData playerData) : base(playerData, PlayerAttr.Kind.payable) { }

			public DateTimeOffset this[int type] {
				get { return owner.GetAttrDeadline(kind, type, DateTimeOffset.MinValue); }
				set {
					if (ContainsKey(type)) owner.attr[kind][type].deadline = value;
					else owner.attr[kind][type] = new PlayerAttr(kind, type, 0, value);
				}
			}

			/// <summary>
			/// Whole days left, truncated; e.g. 2 days 23 hours gives 2, and a past deadline gives
			/// 0.
			/// </summary>
			public int LeftDays(int type) {
				var left = this[type] - ServerTime.Now;
				return (int)(left > TimeSpan.Zero ? left : TimeSpan.Zero).TotalDays;
			}

			/// <summary>
			/// Sets slot 2's value to 1, creating the slot without a deadline when missing; IsFund
			/// returns that value, or 0 when the slot is absent.
			/// </summary>
			public void SetFund() {
				if (ContainsKey(2)) {
					owner.attr[kind][2].value = 1;
				} else {
					owner.attr[kind][2] = new PlayerAttr(kind, 2, 1);
				}
			}
			public int IsFund() {
				return owner.GetAttrValue(kind, 2);
			}
		}
	}
}
