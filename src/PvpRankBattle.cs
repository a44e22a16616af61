/*
 * Keeps the client's cached state for several PvP modes in static collections and fills them from
 * server replies: ranked opponents, history and top list, expedition opponents and card states,
 * bounty money challenges, and real-time and cross-server leaderboards. Each request method sends
 * a pvp/ message through GameApp.Instance.MsgHandler and parses the reply's JSON lists by fixed
 * index. Card lists are read into an album before the players that receive that album, and the
 * optional callback then gets (result, message). GetData and GetBountyChallengeRecordData answer
 * from cache until a realtime timeout passes, and most fetch and start methods call Reset, which
 * empties the shared collections. The start methods set the shared opponent, mark active, store a
 * BattleInputData in CrossSceneDataModel and load FightingPage; EndRound later reports the outcome
 * according to the mode and clears active.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MiniJSON;
using Game;
using Game.FightingRecord;

public class PvpRankBattle : Pvp
{

	#region Data Definition

	/// <summary>
	/// One history entry of a ranked match. Every derived property takes the local player's side by
	/// comparing accountId with PlayerData.Instance.Account, and win is read from accountId's side.
	/// </summary>
	public class Record
	{
		/// <summary>
		/// The account whose id decides offensive; targetId is the other side of the match.
		/// </summary>
		long accountId;
		long targetId;

		/// <summary>
		/// The derived properties treat rank as accountId's rank before the match and targetRank as
		/// targetId's rank before the match.
		/// </summary>
		int rank;
		int targetRank;

		bool win;

		System.DateTimeOffset start;
		System.DateTimeOffset end;
		/// <summary>
		/// Text of the server's start_time up to the first '+', or empty when that text has no '+';
		/// ReadRecord fills it.
		/// </summary>
		public string start_time;

		public Record(long accountId, long targetId, int rank, int targetRank, bool win, System.DateTimeOffset start, System.DateTimeOffset end, string s_time = "")
		{
			this.accountId = accountId;
			this.targetId = targetId;
			this.rank = rank;
			this.targetRank = targetRank;

			this.win = win;

			this.start = start;
			this.end = end;
			start_time = s_time;
		}

		/// <summary>
		/// The other side of the match from the local player: targetId when the local player is
		/// accountId, otherwise accountId. Looked up in _recordPlayers, so it is null when the
		/// reply did not include that account or after Reset has run.
		/// </summary>
		public Player player
		{
			get
			{
				long tid = offensive ? targetId : accountId;
				return PvpRankBattle._recordPlayers.ContainsKey(tid) ? PvpRankBattle._recordPlayers[tid] : null;
			}
		}

		public int Rank
		{
			get
			{
				return rank;
			}
		}

		public int TargetRank
		{
			get
			{
				return targetRank;
			}
		}

		/// <summary>
		/// Rank the local player holds after the match. A winner ends on targetRank and a loser on
		/// rank, which models the two sides swapping places when the challenger wins.
		/// </summary>
		public int newRank
		{
			get
			{
				return victory ? targetRank : rank;
			}
		}

		/// <summary>
		/// Local old rank minus new rank, so a positive value is a climb. Example: challenger at 50
		/// beats defender at 10; the challenger sees 50 - 10 = 40 and the defender sees 10 - 50 =
		/// -40. A challenger loss or a defender win gives 0.
		/// </summary>
		public int deltaRank
		{
			get
			{
				return (offensive ? rank : targetRank) - newRank;
			}
		}

		public bool victory
		{
			get
			{
                // Comparing with offensive flips win for the defender: win = true reads as a loss
                // when the local player is targetId.
                return offensive == win;
			}
		}

		public bool offensive
		{
			get
			{
				return accountId == PlayerData.Instance.Account;
			}
		}

		public TimeSpan TimeSpan
		{
			get
			{
				// Time since the match ended, measured on ServerTime so that it lines up with the
				// end time the server sent.
				return ServerTime.Now - end;
			}
		}

		public System.DateTimeOffset startTime
		{
			get
			{
				return start;
			}
		}

		public System.DateTimeOffset endTime
		{
			get
			{
				return end;
			}
		}

		/// <summary>
		/// Debug text: the derived fields are serialized to JSON, pretty-printed and wrapped in a
		/// rich-text color tag, green on victory and red otherwise.
		/// </summary>
		override public string ToString()
		{
			string text = Json.Serialize(new Dictionary<string, object> {
				{"victory", victory},
				{"player", player.name},
				{"newRank", newRank},
				{"deltaRank", deltaRank},
				{"offensive", offensive},
				{"TimeSpan", TimeSpan},
			});
			return string.Format("\n<color={0}>{1}</color>", victory ? "green" : "red", CJsonHelper.FormatJson(text, 0));
		}
	}
	/// <summary>
	/// Entry of the money-challenge history built by ReadBountyChallengeRecord. It mirrors Record
	/// but adds money and a single battle time. The constructor takes no own rank, so rank keeps
	/// its default 0, and newRank and deltaRank are computed from that default.
	/// </summary>
	public class BountyChallengeRecord
	{
		long accountId;
		long targetId;
		int rank;
		int targetRank;
		int money;

		bool win;

		System.DateTimeOffset start;
		System.DateTimeOffset end;
		System.DateTimeOffset battle;

		public BountyChallengeRecord(long accountId, long targetId, int targetRank, bool win, int money, System.DateTimeOffset battle)
		{
			this.accountId = accountId;
			this.targetId = targetId;
			this.targetRank = targetRank;
			this.money = money;
			this.win = win;

			this.battle = battle;
		}

		/// <summary>
		/// Same lookup as Record.player, against the _recordPlayers that
		/// GetBountyChallengeRecordData fills.
		/// </summary>
		public Player player
		{
			get
			{
				long tid = offensive ? targetId : accountId;
				return PvpRankBattle._recordPlayers.ContainsKey(tid) ? PvpRankBattle._recordPlayers[tid] : null;
			}
		}
		public int Money
		{
			get
			{
				return money;
			}
		}
		public int Rank
		{
			get
			{
				return rank;
			}
		}

		public int TargetRank
		{
			get
			{
				return targetRank;
			}
		}

		public int newRank
		{
			get
			{
				return victory ? targetRank : rank;
			}
		}

		public int deltaRank
		{
			get
			{
				return (offensive ? rank : targetRank) - newRank;
			}
		}

		public bool victory
		{
			get
			{
				return offensive == win;
			}
		}

		public bool offensive
		{
			get
			{
				return accountId == PlayerData.Instance.Account;
			}
		}

		public TimeSpan TimeSpan
		{
			get
			{
				// Measured from battle, which is the only time this constructor stores.
				return ServerTime.Now - battle;
			}
		}

		public System.DateTimeOffset startTime
		{
			get
			{
				return start;
			}
		}

		public System.DateTimeOffset endTime
		{
			get
			{
				return end;
			}
		}

		public System.DateTimeOffset battleTime
		{
			get
			{
				return battle;
			}
		}

		/// <summary>
		/// Same debug output as Record.ToString.
		/// </summary>
		override public string ToString()
		{
			string text = Json.Serialize(new Dictionary<string, object> {
				{"victory", victory},
				{"player", player.name},
				{"newRank", newRank},
				{"deltaRank", deltaRank},
				{"offensive", offensive},
				{"TimeSpan", TimeSpan},
			});
			return string.Format("\n<color={0}>{1}</color>", victory ? "green" : "red", CJsonHelper.FormatJson(text, 0));
		}
	}

	/// <summary>
	/// Time.realtimeSinceStartup value until which GetData and GetBountyChallengeRecordData answer
	/// from cache. A good reply sets it to now plus the server timeout (60 s when none is sent),
	/// and Reset sets it to now, which expires it.
	/// </summary>
	private static float cacheExpiredTime;
	/// <summary>
	/// ServerTime before which GetTopList reuses _topList. Reset sets it to MinValue, so the next
	/// GetTopList call fetches.
	/// </summary>
	private static DateTimeOffset topListExpiredTime;

	private static List<Record> _records = new List<Record>();
	private static List<BountyChallengeRecord> _bountyChallengeRecords = new List<BountyChallengeRecord>();
	/// <summary>
	/// Top-list players keyed by account id; GetTopList clears and refills it.
	/// </summary>
	private static Dictionary<long, Player> _topList = new Dictionary<long, Player>();
	/// <summary>
	/// Opponents keyed by account id. ReadPlayer or ReadExpeditionPlayer fill it from replies, and
	/// the targeted bounty start also writes into it directly.
	/// </summary>
	private static Dictionary<long, Player> _opponents = new Dictionary<long, Player>();
	/// <summary>
	/// Players named in history entries, read by Record.player and BountyChallengeRecord.player.
	/// </summary>
	private static Dictionary<long, Player> _recordPlayers = new Dictionary<long, Player>();
	/// <summary>
	/// Expedition card states keyed by card id string, filled by ReadStates from the
	/// pvp/get_expedition_battle_state reply.
	/// </summary>
	private static Dictionary<string, ExpeditionCardState> _cardState = new Dictionary<string, ExpeditionCardState>();
	/// <summary>
	/// Which fetch last filled the caches. Each cached fetch requires its own value here, so
	/// switching between GetData and GetBountyChallengeRecordData always sends a new request. Reset
	/// leaves this value as it is.
	/// </summary>
	private static PvpRule PrePvpType = PvpRule.OneByOne;
	/// <summary>
	/// LevelID values that the start methods write into BattleInputData; MoneyMoneyId and
	/// RealTimeId return the same number.
	/// </summary>
	public static int MoneyMoneyId { get { return 999909; } }
	public static int ExpeditionId { get { return 900201; } }
	public static int OneByOneId { get { return 999910; } }
	public static int RealTimeId { get { return 999909; } }
	public static int EscortID { get { return 900401; } }

	#endregion

	#region Variables

    ///是否在火拼的狀態
	public static bool active
	{
		// True only while the shared Pvp state is active and of type RankBattle. The setter always
		// writes RankBattle into Pvp.type, even when setting false.
		get { return PvpType.RankBattle == Pvp.type && Pvp.active; }
		set { Pvp.type = PvpType.RankBattle; Pvp.active = value; }
	}
	/// <summary>
	/// Points taken off the MoneyMoney pvpPoint when a bounty challenge starts; EndRound sets it
	/// back to 0.
	/// </summary>
	public static int SpendMondy = 0;
	/// <summary>
	/// Cleared on each GetData reply that parses, and refilled only when the records list has a
	/// fifth entry.
	/// </summary>
	public static Dictionary<long, Card> GetGetCardAlbum = new Dictionary<long, Card>();
	/// <summary>
	/// Sent as level by EndRound for money rounds.
	/// </summary>
	public static int StageLevel = 0;

	/// <summary>
	/// Built by GetMoneyChallengeState from BCMemberStateList, keeping the first entry for each
	/// CardID; CheckCanFight reads it.
	/// </summary>
	public static Dictionary<string, BCMemberState> DicMemberState = new Dictionary<string, BCMemberState>();
	public static List<BCMemberState> BCMemberStateList = new List<BCMemberState>();
	public static List<BCNewMember> BCMemberList = new List<BCNewMember>();
	public static List<BCMemberCardData> BCMemberCardList = new List<BCMemberCardData>();
	/// <summary>
	/// Member account id mapped to that member's rows of BCMemberCardList. GetMoneyChallengeList
	/// builds it and the targeted StartRoundMoney reads it.
	/// </summary>
	public static Dictionary<long, List<BCMemberCardData>> DicBCMember = new Dictionary<long, List<BCMemberCardData>>();
	/// <summary>
	/// The opponentId last passed to GetMoneyChallengeList; the targeted StartRoundMoney reply sets
	/// it back to 0.
	/// </summary>
	public static int GetMoneyChallengeListStageLevel = 0;
	/// <summary>
	/// Players built by GetMoneyChallengeList. This class only adds or replaces entries by account
	/// id and does not clear it.
	/// </summary>
	public static Dictionary<long, Player> moneyChallengePlayerList = new Dictionary<long, Player>();

	#endregion

	#region Properties

	/// <summary>
	/// Read-only wrapper around the live list, so later fetches show through an instance already
	/// handed out.
	/// </summary>
	public static IList records { get { return _records.AsReadOnly(); } }
	/// <summary>
	/// A new snapshot of the top-list values on each read, unlike records, which wraps the live
	/// list.
	/// </summary>
	public static IList topList { get { return _topList.Values.ToList().AsReadOnly(); } }
	public static IList BountyChallengeRecords { get { return _bountyChallengeRecords.AsReadOnly(); } }
	/// <summary>
	/// Up to four opponents in random order. The values are sorted by a random key and the first
	/// min(4, count) are taken, so every read can differ; 16 cached opponents give 4 and 2 give 2.
	/// Any exception returns an empty read-only list.
	/// </summary>
	public static IList opponents
	{
		get
		{
			try
			{
				return _opponents.Values
					.OrderBy(x => UnityEngine.Random.value)
					.ToList()
					.GetRange(0, Math.Min(4, _opponents.Count));
			}
			catch
			{
				return (new List<Player>()).AsReadOnly();
			}
		}
	}
	/// <summary>
	/// Every cached opponent, shuffled into a new list on each read.
	/// </summary>
	public static IList AllOpponents
	{
		get
		{
			return _opponents.Values
				.OrderBy(x => UnityEngine.Random.value)
				.ToList();
		}
	}
	/// <summary>
	/// These two expose the live dictionaries, so callers that change them change the cache itself.
	/// </summary>
	public static Dictionary<long, Player> RecordPlayers { get { return _recordPlayers; } }

	public static Dictionary<long, Player> GetOpponentList { get { return _opponents; } }
	#endregion

	#region Methods

	/// <summary>
	/// 取得對手 (精英試煉)
	/// </summary>
	/// <returns>對手列表</returns>
	public static IList ExpeditionOpponent()
	{
		try
		{
			var grade = 0;
			foreach (var v in _opponents.Values)
			{
				if (!v.stageClear)
					break;
				grade++;
			}
			if (grade >= 18)
				grade = 17;
			return _opponents.Values.ToList();
		}
		catch
		{
			return (new List<Player>()).AsReadOnly();
		}
	}

	/// <summary>
	/// Current expedition floor: one more than the count of leading opponents with stageClear set,
	/// counting in enumeration order and stopping at the first that is not cleared. Example:
	/// cleared, cleared, not cleared, cleared gives 2 + 1 = 3, and no cleared opponent gives 1.
	/// Returns -1 on exception.
	/// </summary>
	public static int ExpeditionFloor()
	{
		try
		{
			var grade = 0;
			foreach (var v in _opponents.Values)
			{
				if (!v.stageClear)
					break;
				grade++;
			}
			return grade + 1;
		}
		catch
		{
			return -1;
		}
	}

	/// <summary>
	/// 取得精英試煉的武將狀態表（血量、掛掉狀態、技能CD）
	/// </summary>
	/// <returns>對手列表</returns>
	public static Dictionary<string, ExpeditionCardState> ExpeditionStates()
	{
		return _cardState;
	}

	/// <summary>
	/// Clears the opponents, history, record players, top list and card states, and expires both
	/// caches; _bountyChallengeRecords, PrePvpType and the bounty member tables stay as they are.
	/// Setting cacheExpiredTime to now makes the next cached fetch send a request.
	/// </summary>
	public static void Reset()
	{
		_topList.Clear();
		_opponents.Clear();
		_records.Clear();
		_recordPlayers.Clear();
		_cardState.Clear();
		cacheExpiredTime = Time.realtimeSinceStartup;
		topListExpiredTime = DateTimeOffset.MinValue;
	}

	/// <summary>
	/// Answers "from cache" while ServerTime is before topListExpiredTime and the list is not
	/// empty; otherwise it fetches. In the reply, topList holds players at index 0 and their cards
	/// at index 1, and the cards are read first because ReadPlayer receives that album.
	/// </summary>
	public static void GetTopList(Action<bool, string> callback = null)
	{
		if (ServerTime.Now < topListExpiredTime && _topList.Count > 0)
		{
			if (callback != null)
			{
				callback(true, "from cache");
			}
			return;
		}

		// Cleared before sending, so readers of topList see an empty list until the reply arrives.
		_topList.Clear();
		GameApp.Instance.MsgHandler.Send("pvp/get_rank_battle_top", null, (string json) =>
		{
			bool result = false;
			string message = "unknown";
			CJsonValue data = new CJsonValue(json);
			IList list = data["topList"] as IList;
			JSONObject jdata = new JSONObject(json, true);
			string top = jdata.GetField("topList").ToString();
			// Needs at least the players and cards entries; otherwise nothing is read and the
			// callback gets false with "unknown".
			if (list.Count > 1)
			{
				// When expired is missing or cannot be parsed, TryParse writes MinValue, so the
				// next call fetches again.
				DateTimeOffset.TryParse(data.Get<string>("expired"), out topListExpiredTime);
				Dictionary<string, Card> albums = new Dictionary<string, Card>();
				ReadCard(new JsonTable(list[1] as List<object>), ref albums);
				ReadPlayer(new JsonTable(list[0] as List<object>), albums, ref _topList);
				result = true;
				message = "ok";
			}
			else
			{
				Debug.LogWarning("PvpRankBattle.GetTopList() fail");
			}

			if (callback != null)
			{
				callback(result, message);
			}
		}, true);
	}

	public static void GetData(Action<bool, string> callback = null)
	{
        // A cache hit needs all three conditions: realtime still before cacheExpiredTime, more
        // than 15 cached opponents, and OneByOne as the last fetch. Otherwise Reset empties every
        // cache before the request, so readers see empty data while it is in flight.
        if (Time.realtimeSinceStartup < cacheExpiredTime && _opponents.Count > 15 && PrePvpType == PvpRule.OneByOne)
        {
            if (callback != null)
            {
                callback(true, "from cache");
            }
            return;
        }
        Reset();
        // Recorded before sending, so a later GetBountyChallengeRecordData misses its cache.
        PrePvpType = PvpRule.OneByOne;

        Pvp.type = PvpType.RankBattle;

        GameApp.Instance.MsgHandler.Send("pvp/get_rank_battle_data", null, (string json) =>
        {
            bool result = false;
            string message = "unknown";
            CJsonValue data = new CJsonValue(json);
            // The records list holds history at 0, record players at 1, their cards at 2, and
            // optional team data at 3 and 4. The opponents list holds players at 0, cards at 1 and
            // the local rank at 2.
            IList list = data["records"] as IList;
            IList opponentRawData = data["opponents"] as IList;
            // Cache lifetime in seconds, 60 when the reply has none.
            float timeout = data.Get<float>("timeout", 60.0f);

			if (list != null && opponentRawData.Count > 1)
			{
				// The cache lifetime starts only from a reply that parses.
				cacheExpiredTime = Time.realtimeSinceStartup + timeout;
				Dictionary<string, Card> opponentCardAlbum = new Dictionary<string, Card>();
				// The shared rank is read from the first row of the third opponents entry.
				rank = new JsonTable(opponentRawData[2] as List<object>).Get<int>(0, "rank");
				ReadCard(new JsonTable(opponentRawData[1] as List<object>), ref opponentCardAlbum);
				ReadPlayer(new JsonTable(opponentRawData[0] as List<object>), opponentCardAlbum, ref _opponents);
                // Copies the album's entries into OpponentCardAlbums, which keeps them after the
                // local album is cleared on the next line.
                GetOpponentAlbums(opponentCardAlbum);
                opponentCardAlbum.Clear();

				Dictionary<string, Card> recordCardAlbum = new Dictionary<string, Card>();
				ReadCard(new JsonTable(list[2] as List<object>), ref recordCardAlbum);
				ReadPlayer(new JsonTable(list[1] as List<object>), recordCardAlbum, ref _recordPlayers);
				ReadRecord(new JsonTable(list[0] as List<object>), ref _records);
	
				GetGetCardAlbum.Clear();
				if (list.Count > 4)
					ReadAlbumCard(new JsonTable(list [4] as List<object>),ref GetGetCardAlbum);

                // Team data is read only when fight recording is active and records has exactly
                // five entries, with teams taken from indexes 3 and 4.
                if (FightingRecordController.isActive && list.Count == 5)
                {
                    FightingRecordController.Instance.ReadFightingTeam(new JsonTable(list[3] as List<object>), new JsonTable(list[4] as List<object>));                        
                } 

				result = true;
				message = "ok";
			}
            else{
                Debug.LogWarning("PvpRankBattle.GetData() fail");
            }
            if (callback != null)
            {
                callback(result, message);
            }
        }, true);
    }

	public static void GetBountyChallengeRecordData(Action<bool, string> callback = null)
	{
        // Same three cache conditions as GetData, but with MoneyMoney required as the last fetch.
        if (Time.realtimeSinceStartup < cacheExpiredTime && _opponents.Count > 15 && PrePvpType == PvpRule.MoneyMoney)
        {
            if (callback != null)
            {
                callback(true, "from cache");
            }
            return;
        }
        Reset();
        PrePvpType = PvpRule.MoneyMoney;

        // With Pvp.type set to MoneyMoney, the active property reads false until a start method
        // sets RankBattle again.
        Pvp.type = PvpType.MoneyMoney;


        GameApp.Instance.MsgHandler.Send("pvp/get_pvp_money_record", null, (string json) =>
        {
            bool result = false;
            string message = "unknown";
            CJsonValue data = new CJsonValue(json);
            // The record list holds history at 0, players at 1 and cards at 2; the cards are read
            // first so that ReadPlayer receives the album.
            IList list = data["record"] as IList;
            if (list != null)
            {
                #region read msg
                Dictionary<string, Card> cardAlbums = new Dictionary<string, Card>();
                ReadCard(new JsonTable(list[2] as List<object>), ref cardAlbums);
                ReadPlayer(new JsonTable(list[1] as List<object>), cardAlbums, ref _recordPlayers);
                ReadBountyChallengeRecord(new JsonTable(list[0] as List<object>), ref _bountyChallengeRecords);

                result = true;
                message = "ok";

                #endregion
            }
            else
            {
                Debug.LogWarning("GetBountyChallengeRecordData.GetData() fail");
            }
            if (callback != null)
            {
                callback(result, message);
            }
        }, true);
    }

	/// <summary>
	/// Always sends a request, because there is no cache test. Setting PrePvpType to Team makes
	/// both cached fetches miss next time. Pvp.type is forced to RankBattle and Pvp.rule to
	/// OneByOne. The reply reads cards (index 1) and then expedition players (index 0) into
	/// _opponents and calls back. Only after that does it request the card states, so _cardState is
	/// still empty when the callback runs.
	/// </summary>
	public static void GetexpeditionData(Action<bool, string> callback = null)
	{
		Reset();
		PrePvpType = PvpRule.Team;
		Pvp.type = PvpType.RankBattle;
		Pvp.rule = PvpRule.OneByOne;

		GameApp.Instance.MsgHandler.Send("pvp/get_expedition_battle_data", null, (string json) =>
		{
			bool result = false;
			string message = "unknown";
			CJsonValue data = new CJsonValue(json);
			IList list = data["opponents"] as IList;
			float timeout = data.Get<float>("timeout", 60.0f);

			if (list != null)
			{
				if (list.Count > 1)
				{
					cacheExpiredTime = Time.realtimeSinceStartup + timeout;
					Dictionary<string, Card> opponentCardAlbum = new Dictionary<string, Card>();
					ReadCard(new JsonTable(list[1] as List<object>), ref opponentCardAlbum);
					ReadExpeditionPlayer(new JsonTable(list[0] as List<object>), opponentCardAlbum, ref _opponents);
                    GetOpponentAlbums(opponentCardAlbum);
                    opponentCardAlbum.Clear();
					result = true;
					message = "ok";
				}
				else
				{
					Debug.LogWarning("PvpRankBattle.GetexpeditionData() fail");
				}
			}
			else
			{
				Debug.LogWarning("PvpRankBattle.GetexpeditionData() fail");
			}

			if (callback != null)
			{
				callback(result, message);
			}

			// 額外取得武將血量及CD資訊
			GameApp.Instance.MsgHandler.Send("pvp/get_expedition_battle_state", null, (string stateJson) =>
			{
				bool result2 = false;
				string message2 = "unknown";
				CJsonValue stateData = new CJsonValue(stateJson);
				IList stateList = stateData["state"] as IList;

				if (stateList != null)
				{
					ReadStates(stateList, ref _cardState);
				}
			}, true);
		}, true);
	}

	/// <summary>
	/// Clears the caches at once, then treats any reply holding a records value as success; nothing
	/// from the reply is stored.
	/// </summary>
	public static void EndExpeditionData(Action<bool, string> callback = null)
	{
		Reset();

		GameApp.Instance.MsgHandler.Send("pvp/end_expedition_battle", null, (string json) =>
		{
			bool result = false;
			string message = "unknown";
			CJsonValue data = new CJsonValue(json);
			object list = data["records"];
			float timeout = data.Get<float>("timeout", 60.0f);

			if (list != null)
			{
				result = true;
				message = "ok";
			}
			else
			{
				Debug.LogWarning("PvpRankBattle.EndExpeditionData() fail");
			}

			if (callback != null)
			{
				callback(result, message);
			}
		}, true);
	}

	public static void BuyExpeditionBounus(int floor, Action<bool, string> callback = null)
	{
		// Sends the floor. Only a non-empty reward list deducts price from GoldCoin locally and
		// adds each reward card to PlayerData; the reward field's string form is parsed again with
		// MiniJSON.
		GameApp.Instance.MsgHandler.Send("pvp/buy_expedition_levelclear_bounes", new { floor }, (string json) =>
		{
			bool result = false;
			string message = "unknown";
			CJsonValue data = new CJsonValue(json);
			int price = data.Get<int>("price");
			string reward = data["reward"].ToString();
			IList list = MiniJSON.Json.Deserialize(reward) as IList;

			if (list != null)
			{
				if (list.Count > 0)
				{
					GameApp.Instance.SelfData.GoldCoin -= price;
					foreach (var card in list)
						PlayerData.Instance.AddCard(MsgHelper.DeserializeCard(card));
					result = true;
					message = "ok";
				}
				else
					Debug.LogWarning("PvpRankBattle.BuyExpeditionBounus() fail");
			}
			else
				Debug.LogWarning("PvpRankBattle.BuyExpeditionBounus() fail");

			if (callback != null)
			{
				callback(result, message);
			}
		}, true);
	}

	/// <summary>
	/// jumpStep sends step 1 instead of 0, and on a good reply it also deducts DPVPRecordGold
	/// locally. Good replies refill the opponents the same way GetexpeditionData does, then credit
	/// silver and expeditionpoint. The callback receives both parsed amounts (0 when absent) even
	/// when the opponent list failed, and the card-state request follows as in GetexpeditionData.
	/// </summary>
	public static void ReSetExpeditionData(bool jumpStep = false, Action<bool, string, int, int> callback = null)
	{
		int step = 0;
		if (jumpStep == true)
		{
			step = 1;
		}

		Reset();

		GameApp.Instance.MsgHandler.Send("pvp/reset_expedition_battle", new { skipfloor = false, step }, (string json) =>
		{
			bool result = false;
			string message = "unknown";
			CJsonValue data = new CJsonValue(json);
			IList list = data["opponents"] as IList;
			float timeout = data.Get<float>("timeout", 60.0f);
			int silver = data.Get<int>("silver", 0);
			int contri = data.Get<int>("expeditionpoint", 0);

			if (list != null)
			{
				if (list.Count > 1)
				{
					cacheExpiredTime = Time.realtimeSinceStartup + timeout;
					Dictionary<string, Card> opponentCardAlbum = new Dictionary<string, Card>();
					ReadCard(new JsonTable(list[1] as List<object>), ref opponentCardAlbum);
					ReadExpeditionPlayer(new JsonTable(list[0] as List<object>), opponentCardAlbum, ref _opponents);
					GetOpponentAlbums(opponentCardAlbum);
					opponentCardAlbum.Clear();
					result = true;
					message = "ok";
					if (jumpStep == true)
					{
						GameApp.Instance.SelfData.GoldCoin -= CommonData.Instance.GameSettings.DPVPRecordGold;
					}
					// Silver and expedition points are credited only when the opponent list
					// parsed.
					GameApp.Instance.SelfData.SilverCoin += silver;
					GameApp.Instance.SelfData.pvpPoint[(int)ServerPointType.Expedition] += contri;
				}
				else
				{
					Debug.LogWarning("PvpRankBattle.GetexpeditionData() fail");
				}
			}
			else
			{
				Debug.LogWarning("PvpRankBattle.GetexpeditionData() fail");
			}

			if (callback != null)
			{
				callback(result, message, silver, contri);
			}

			// 額外取得武將血量及CD資訊
			GameApp.Instance.MsgHandler.Send("pvp/get_expedition_battle_state", null, (string stateJson) =>
			{
				bool result2 = false;
				string message2 = "unknown";
				CJsonValue stateData = new CJsonValue(stateJson);
				IList stateList = stateData["state"] as IList;

				if (stateList != null)
				{
					ReadStates(stateList, ref _cardState);
				}
			}, true);
		}, true);
	}

	/// <summary>
	/// Realtime of the latest round start, set by the start methods and by SetStartRoundTime.
	/// </summary>
	public static float startRoundTime { get; private set; }

	/// <summary>
	/// Overload that spends no money and runs no action before loading.
	/// </summary>
	public static void StartRound(long opponentId, Action<bool, string> callback = null)
	{
		StartRound(opponentId, false, callback);
	}

	/// <summary>
	/// Sends the challenge with the cached opponent's rank. On a true result it marks active,
	/// applies gold, cooldown and daily count from the reply, stores a BattleInputData with
	/// OneByOneId and loads FightingPage after a fade. Reset runs at the end of every reply, after
	/// the callback, so the opponent cache is always gone once a challenge has been answered.
	/// </summary>
	public static void StartRound(long opponentId, bool spendMoney = false, Action<bool, string> callback = null, Action act = null)
	{
		Player opponent;
		// The shared opponent is cleared first, so it stays null when opponentId is not cached and
		// the callback gets false with "opponent".
		opponent = PvpRankBattle.opponent = null;
		if (_opponents.TryGetValue(opponentId, out opponent))
		{
			PvpRankBattle.opponent = opponent;
			GameApp.Instance.MsgHandler.Send("pvp/rank_battle_challenge", new { targetaccountid = opponentId, targetrank = PvpRankBattle.opponent.rank, spendmoney = spendMoney }, (string json) =>
			{
				CJsonValue data = new CJsonValue(json);
				if (callback != null)
				{
					// The callback runs before any state is applied, so it sees the old gold and
					// counts.
					callback(data.Get<bool>("result"), data.Get<string>("msg"));
				}

				if (data.Get<bool>("result"))
				{
					active = true;

					startRoundTime = Time.realtimeSinceStartup;
					Pvp.type = PvpType.RankBattle;

					GameApp.Instance.SelfData.GoldCoin -= data.Get<int>("spendGold");
					// Cooldown and daily count are indexed by the Pvp.type just set, RankBattle.
					GameApp.Instance.SelfData.pvpCooldown[(int)Pvp.type] = DateTimeOffset.Parse(data.Get<string>("cooldown"));
					GameApp.Instance.SelfData.dailyPvpCount[(int)Pvp.type]++;

					// Earlier cross-scene data is cleared before the new BattleInputData is
					// stored.
					CrossSceneDataModel.Instance.Clear();
					CrossSceneDataModel.Instance.objectTable["BattleData"] = new BattleInputData
					{ LevelID = OneByOneId };
					// 如果伺服器開啟紀錄戰鬥資料,則初始化紀錄戰鬥隊伍資料
					if (FightingRecordController.isActive)
					{
						string locktime = data.Get<string>("locktime");
						FightingRecordController.Instance.recordTeamKey.MakeTeamKey(999910, 2, PlayerData.Instance.Account, PvpRankBattle.opponent.accountId, locktime);
					}

					// When act is given it runs first, and loading waits one second through
					// CDaemon.DelayCall; without act, loading starts at once.
					if (act != null)
					{
						act();
						CDaemon.DelayCall(1.0f, () =>
						{
							CommonData.SetLoadingTexture(() =>
							{
								CameraFadeInOut.Instance.FadeOut(() => { Application.LoadLevel("FightingPage"); });
							});
						});
					}
					else
					{
						CommonData.SetLoadingTexture(() =>
						{
							CameraFadeInOut.Instance.FadeOut(() => { Application.LoadLevel("FightingPage"); });
						});
					}
				}
				// Reset does not touch the shared opponent, so the fighting scene and EndRound
				// still see it.
				Reset();
			}, true);
		}
		else
		{
			if (callback != null)
			{
				callback(false, "opponent");
			}
		}
	}

	public static void SetStartRoundTime()
	{
		startRoundTime = Time.realtimeSinceStartup;
	}

	/// <summary>
	/// Reports a finished round according to the mode. Without an opponent it only clears active.
	/// Money rounds send level, result, kill count and combo. Real time goes through a listener and
	/// does not call callback. Non-cross one-by-one rounds either report nothing in replay mode,
	/// pass the callback on to FightingRecordController to save, or send rank_battle_result. The
	/// save path does not clear active here, and when no mode matches nothing is sent.
	/// </summary>
	public static void EndRound(bool win, Action<bool, string> callback = null)
	{
		// The spend amount applies only to the start that set it.
		SpendMondy = 0;
		int killCount;
		// When KillCount or MaxCombo is missing, TryGetValue leaves the out value at 0.
		CrossSceneDataModel.Instance.intTable.TryGetValue("KillCount", out killCount);
		int maxCombo;
		CrossSceneDataModel.Instance.intTable.TryGetValue("MaxCombo", out maxCombo);

		if (opponent == null)
		{
			active = false;
			if (callback != null)
			{
				callback(false, "opponent");
			}
		}
		else if (IsMoneyMoney)
		{
			string name = string.Empty;
			long accountID = 0;
			if (PvpRankBattle.opponent != null)
			{
				name = PvpRankBattle.opponent.name;
				accountID = PvpRankBattle.opponent.accountId;
			}
			GameApp.Instance.MsgHandler.Send("pvp/rank_battle_result_money", new
			{
				level = StageLevel,
				result = win ? 1 : 0,
				killcount = killCount,
				maxcombo = maxCombo,
				accountID = accountID
			}, (string json) =>
			{
				CJsonValue data = new CJsonValue(json);
				if (data.Get<bool>("result"))
				{
					MessageHandler sender = GameApp.Instance.MsgHandler;
					sender.sendResponse(true);
					int point = data.Get<int>("point");
					// The point total is replaced by the server's value, not added to.
					GameApp.Instance.SelfData.pvpPoint[(int)ServerPointType.MoneyMoney] = point;
					if (win)
					{
						int passlevel = data.Get<int>("passlevel");
						// Raises the stored value by one only while it is below passlevel, so this
						// path never pushes it past the server's value. Example: stored 3 with
						// passlevel 5 gives 4; stored 5 stays 5.
						if (GameApp.Instance.SelfData.unResetPvpValue[(int)ServerPointType.MoneyMoney] < passlevel)
						{
							GameApp.Instance.SelfData.unResetPvpValue[(int)ServerPointType.MoneyMoney]++;
						}
					}
				}

				if (callback != null)
				{
					callback(data.Get<bool>("result"), data.Get<string>("msg"));
				}
				active = false;
			}, true);
		}
		else if (IsRealTime)
		{
			// The listener is set before the result is sent so that it is in place for the reply;
			// it only clears active.
			GameApp.Instance.MsgHandler.Listener.Onrank_battle_result_realtime =
			(WebMsg msg) =>
			{
				active = false;
			};
			GameApp.Instance.MsgHandler.rank_battle_result_realtime(win ? 1 : 0);
		}
		else if (!IsCrossPvp && IsOneByOne)
		{
			// Replay mode sends nothing and reports success.
			if (FightingRecordController.isPlayMode)
			{
				if (callback != null)
				{
					callback(true, string.Empty);
				}
				active = false;
			}
			else if (FightingRecordController.isSave2Server && FightingRecordController.isBattleFinish)
			{
				FightingRecordController.Instance.CallSaveRecord(opponent.accountId, win ? 1 : 0, killCount, maxCombo, opponent.rank, callback);
			}
			else
			{
				// Sends the opponent's account as loseaccountid whether the round was won or lost,
				// with result as 1 or 0. Only the OneByOne point total is replaced from the reply.
				GameApp.Instance.MsgHandler.Send("pvp/rank_battle_result", new
				{
					loseaccountid = opponent.accountId,
					result = win ? 1 : 0,
					killcount = killCount,
					maxcombo = maxCombo
				}, (string json) =>
				{
					CJsonValue data = new CJsonValue(json);
					if (data.Get<bool>("result"))
					{
						PlayerData.Instance.pvpPoint[(int)ServerPointType.OneByOne] = data.Get<int>("point");
						CDaemon<SyncOnlineTimes>.Instance.syncMarqueeNow();
					}

					if (callback != null)
					{
						callback(data.Get<bool>("result"), data.Get<string>("msg"));
					}
					active = false;
				}, true);
			}
		}
	}

	/// <summary>
	/// Money version of StartRound: it uses challenge_money and MoneyMoneyId and sends the cached
	/// opponent's rank. It also reads a records list from the reply, if there is one, as cards at 1
	/// and players at 0 into _opponents. The Reset at the end of the reply still empties
	/// _opponents.
	/// </summary>
	public static void StartRoundMoney(long opponentId, bool spendMoney = false, Action<bool, string> callback = null, Action act = null)
	{
		Player opponent;
		opponent = PvpRankBattle.opponent = null;
		if (_opponents.TryGetValue(opponentId, out opponent))
		{
			PvpRankBattle.opponent = opponent;
			GameApp.Instance.MsgHandler.Send("pvp/rank_battle_challenge_money", new { targetaccountid = opponentId, targetrank = PvpRankBattle.opponent.rank, spendmoney = spendMoney }, (string json) =>
			{
				CJsonValue data = new CJsonValue(json);
				IList list = data["records"] as IList;
				if (callback != null)
				{
					callback(data.Get<bool>("result"), data.Get<string>("msg"));
				}

				if (data.Get<bool>("result"))
				{
					MessageHandler sender = GameApp.Instance.MsgHandler;
					sender.sendResponse(true);

					active = true;

					startRoundTime = Time.realtimeSinceStartup;
					Pvp.type = PvpType.RankBattle;

					GameApp.Instance.SelfData.GoldCoin -= data.Get<int>("spendGold");
					// Cooldown and daily count are indexed by RankBattle, the type just set.
					GameApp.Instance.SelfData.pvpCooldown[(int)Pvp.type] = DateTimeOffset.Parse(data.Get<string>("cooldown"));
					GameApp.Instance.SelfData.dailyPvpCount[(int)Pvp.type]++;

					CrossSceneDataModel.Instance.Clear();
					CrossSceneDataModel.Instance.objectTable["BattleData"] = new BattleInputData
					{ LevelID = MoneyMoneyId };
					if (act != null)
					{
						act();
						CDaemon.DelayCall(1.0f, () =>
						{
							CommonData.SetLoadingTexture(() =>
							{
								CameraFadeInOut.Instance.FadeOut(() => { Application.LoadLevel("FightingPage"); });
							});
						});
					}
					else
					{
						CommonData.SetLoadingTexture(() =>
						{
							CameraFadeInOut.Instance.FadeOut(() => { Application.LoadLevel("FightingPage"); });
						});
					}
				}

				if (list != null)
				{
					Dictionary<string, Card> opponentCardAlbum = new Dictionary<string, Card>();
					ReadCard(new JsonTable(list[1] as List<object>), ref opponentCardAlbum);
					ReadPlayer(new JsonTable(list[0] as List<object>), opponentCardAlbum, ref _opponents);
                    opponentCardAlbum.Clear();
				}
				else
				{
					Debug.LogWarning("PvpRankBattle.GetexpeditionData() fail");
				}
				Reset();
			}, true);
		}
		else
		{
			if (callback != null)
			{
				callback(false, "opponent");
			}
		}
	}

	public static void ReSetChallengeCounts(Action callback = null)
	{
		// Zeroes the local MoneyMoney daily count only when result is true and msg is exactly
		// "ok"; the callback runs only in that case.
		GameApp.Instance.MsgHandler.Send("pvp/reset_battle_challenge_money", new { }, (string json) =>
		{
			CJsonValue data = new CJsonValue(json);
			if (data.Get<bool>("result"))
			{
				var status = data.Get<string>("msg");
				if (status == "ok")
				{
					MessageHandler sender = GameApp.Instance.MsgHandler;
					sender.sendResponse(true);
					GameApp.Instance.SelfData.dailyPvpCount[(int)ServerPointType.MoneyMoney] = 0;
					if (callback != null)
					{
						callback();
					}
				}
			}
		}, true);
	}
	//富豪追賞對戰
	public static void StartRoundMoney(int opponentId, BountyChallengePage page, bool spendMoney = false, Action<bool, string> callback = null, Action act = null)
	{
		Player opponent = null;
		// Sends only the target id with no local lookup, so it works without cached opponents. On
		// success with act, it reads the reply's opponents and picks the shared opponent. The
		// daily count rises by one and SpendMondy is taken off the MoneyMoney points after the
		// load is scheduled. Error 1 closes the page's box and shows its error. Reset runs after
		// every reply, so a caller that passes no act gets no shared opponent set here.
		GameApp.Instance.MsgHandler.Send("pvp/rank_battle_challenge_money", new { targetaccountid = opponentId, spendmoney = spendMoney }, (string json) =>
		{
			CJsonValue data = new CJsonValue(json);
			IList list = data["records"] as IList;
			if (callback != null)
			{
				callback(data.Get<bool>("result"), data.Get<string>("msg"));
			}

			if (data.Get<bool>("result"))
			{
				MessageHandler sender = GameApp.Instance.MsgHandler;
				sender.sendResponse(true);
				active = true;

				startRoundTime = Time.realtimeSinceStartup;
				Pvp.type = PvpType.RankBattle;

				CrossSceneDataModel.Instance.Clear();
				CrossSceneDataModel.Instance.objectTable["BattleData"] = new BattleInputData
				{ LevelID = MoneyMoneyId };
				if (act != null)
				{
					act();
					if (list != null)
					{
						Dictionary<string, Card> opponentCardAlbum = new Dictionary<string, Card>();
						ReadCard(new JsonTable(list[1] as List<object>), ref opponentCardAlbum);
						ReadPlayer(new JsonTable(list[0] as List<object>), opponentCardAlbum, ref _opponents);
                        GetOpponentAlbums(opponentCardAlbum);
                        opponentCardAlbum.Clear();
					}
					else
					{
						Debug.LogWarning("PvpRankBattle.GetexpeditionData() fail");
					}

					// opponents is a random draw of up to four, so the fallback entry can change
					// from call to call.
					var UserLisy = new List<Player>();
					UserLisy = opponents.Cast<Player>().ToList();
					// The requested account is used when the reply holds it; otherwise the last
					// drawn entry, or none when the list is empty.
					Player target;
					PvpRankBattle.opponent = _opponents.TryGetValue(opponentId, out target) ? target : (UserLisy.Count > 0 ? UserLisy[UserLisy.Count - 1] : null);

					CDaemon.DelayCall(1.0f, () =>
					{
						CommonData.SetLoadingTexture(() =>
						{
							CameraFadeInOut.Instance.FadeOut(() => { Application.LoadLevel("FightingPage"); });
						});
					});
				}
				else
				{
					CommonData.SetLoadingTexture(() =>
					{
						CameraFadeInOut.Instance.FadeOut(() => { Application.LoadLevel("FightingPage"); });
					});
				}
				//紀錄挑戰次數
				GameApp.Instance.SelfData.dailyPvpCount[(int)ServerPointType.MoneyMoney]++;
				//紀錄挑戰花費的挑戰點數
				GameApp.Instance.SelfData.pvpPoint[(int)ServerPointType.MoneyMoney] = GameApp.Instance.SelfData.pvpPoint[(int)ServerPointType.MoneyMoney] - SpendMondy;
			}
			else
			{
				// Only error 1 gets page handling; other failures go straight to Reset.
				int errornum = data.Get<int>("error");
				if (errornum == 1)
				{
					BountyChallengePage.DestoryBox();
					AppStoreManager.Instance.ShowConnectingDialog(false, BountyChallengePage.MsgId);
					GameObject pageObject = GameObject.Find("BountyChallengePage(Clone)");
					if (pageObject != null)
						pageObject.GetComponent<BountyChallengePage>().ShowErrorMsg();
				}
			}
			Reset();

		}, true);

	}

	///檢測敵人是否處於被挑戰的狀態
	public static bool CheckCanFight(string checkCardID)
	{
		// A card can fight unless DicMemberState holds it with State 1. Unknown ids count as free,
		// so every card passes before GetMoneyChallengeState has filled the table.
		bool KeyState = false;
		if (DicMemberState.ContainsKey(checkCardID))
		{
			if (DicMemberState[checkCardID].State != 1)
			{
				KeyState = true;
			}
		}
		else
		{
			KeyState = true;
		}
		return KeyState;
	}
	//取得挑戰名單的狀態
	public static void GetMoneyChallengeState(Action callback = null)
	{
		// Replaces BCMemberStateList from surpass_state and rebuilds DicMemberState from it; the
		// callback runs after both are done.
		GameApp.Instance.MsgHandler.Send("pvp/get_rank_battle_money_surpass_data", null, (string json) =>
		{
			CJsonValue data = new CJsonValue(json);
			IList surpass_state = data["surpass_state"] as IList;
			BCMemberStateList.Clear();
			BCJsonData.ReadBCMemberState(new JsonTable(surpass_state as List<object>), ref BCMemberStateList);
			DicMemberState.Clear();
			foreach (BCMemberState memberState in BCMemberStateList)
			{
				if (!DicMemberState.ContainsKey(memberState.CardID))
					DicMemberState.Add(memberState.CardID, memberState);
			}

			if (callback != null)
			{
				callback();
			}
		}, true);
	}

	/// <summary>
	/// Fetches the selectable targets for opponentId: records[0] holds members and records[1] their
	/// card rows. Each card row becomes a Card keyed by CardID. Members become Players in
	/// moneyChallengePlayerList, the cards are copied into MoneyChallengeCardAlbums, and
	/// DicBCMember groups card rows by member account. Rows the card table cannot create are
	/// skipped.
	/// </summary>
	public static void GetMoneyChallengeList(int opponentId, Action callback = null)
	{
		GameApp.Instance.MsgHandler.Send("pvp/rank_battle_money_select_target", new { targetaccountid = opponentId }, (string json) =>
		{
			CJsonValue data = new CJsonValue(json);
			IList list = data["records"] as IList;
			IList members = list[0] as IList;
			BCMemberList.Clear();
			BCJsonData.ReadBCMember(new JsonTable(members as List<object>), ref BCMemberList);
			IList memberCardList = list[1] as IList;
			BCMemberCardList.Clear();
			BCJsonData.ReadBCMemberCardData(new JsonTable(memberCardList as List<object>), ref BCMemberCardList);

			Dictionary<string, Card> cardAlbums = new Dictionary<string, Card>();
			foreach (var item in BCMemberCardList)
			{
				CreateCardInfo info = new CreateCardInfo();
				info.CardID = item.CardID;
				info.InfoID = item.InfoID;
				info.Level = item.Level;
				Card card = CommonData.Instance.CardInfoTable.CreateCard(info);
				if (card != null)
				{
					card.Exp = item.Exp;
					card.SkillLevelList[0] = item.SkillLevel1;
					card.SkillLevelList[1] = item.SkillLevel2;
					card.SkillLevelList[2] = item.SkillLevel3;
					card.SkillLevelList[3] = item.SkillLevel4;
					card.Valuable = item.Valuable;
					card.NewGot = item.NewGot;
					card.SkillExpList[0] = item.SkillExp1;
					card.SkillExpList[1] = item.SkillExp2;
					card.SurpassTimes = item.SurpassTimes;
					card.EquipmentList[0] = item.Equipment1;
					card.EquipmentList[1] = item.Equipment2;
					card.EquipmentList[2] = item.Equipment3;
					card.TotemList[0] = item.Totem1;
					card.TotemList[1] = item.Totem2;
					card.TotemList[2] = item.Totem3;
					card.OwnerID = item.Owner;
					card.TotemList[3] = item.Totem4;
					card.TotemList[4] = item.Totem5;
					card.TotemList[5] = item.Totem6;
					card.TotemSkillID = item.TotemSkillID;
					card.TotemSkillLv = item.TotemSkillLv;
					card.EquipEnchantValue = item.EquipEnchantValue;
					card.FriendSkill = item.FriendSkill;
					card.SkillLevelList[4] = item.SkillLevel5;
					card.SkillLevelList[5] = item.SkillLevel6;
					card.SkillLevelList[6] = item.SkillLevel7;
					card.SkillLevelList[7] = item.SkillLevel8;
					card.SkillLevelList[8] = item.SkillLevel9;
					card.SkillLevelList[9] = item.SkillLevel10;

					// A later row with the same CardID replaces the earlier card.
					cardAlbums[info.CardID] = card;
				}
			}
			foreach (var member in BCMemberList)
			{
				Player player = new Player();
				player.accountId = member.AccountID; player.name = member.Name;
				player.power = member.PvpPower; player.score = member.score;
				player.rank = member.Level; player.stageClear = member.Clear;
				player.militarySaintLevel = member.militarySaintLevel;

				// Only three card ids are known. The nulls pad idList to seven entries, so indexes
				// up to 6 read null instead of throwing.
				List<string> idList = new List<string>();
				idList.Add(member.Member0);
				idList.Add(member.Member1);
				idList.Add(member.Member2);
				idList.Add(null);
				idList.Add(null);
				idList.Add(null);
				idList.Add(null);

				// Slots whose id is null or missing from the album keep what the new Player
				// already holds.
				for (int i = 0; i < player.cards.Length; i++)
				{
					Card card = null;
					string id = idList[i];
					if (id != null && cardAlbums.TryGetValue(id, out card))
					{
						player.cards[i] = card;
					}
				}
				moneyChallengePlayerList[player.accountId] = player;
			}
			List<string> cardAlbumsKeys = new List<string>(cardAlbums.Keys);
			MoneyChallengeCardAlbums.Clear();
			for (int i = 0; i < cardAlbumsKeys.Count; i++)
			{
				MoneyChallengeCardAlbums[cardAlbumsKeys[i]] = cardAlbums[cardAlbumsKeys[i]];
			}

			DicBCMember.Clear();
			// Every card row is checked against every member. A repeated member id keeps its first
			// list.
			foreach (var member in BCMemberList)
			{
				List<BCMemberCardData> memberCards = new List<BCMemberCardData>();
				foreach (var card in BCMemberCardList)
				{
					if (member.AccountID == card.AccountID)
					{
						memberCards.Add(card);
					}
				}
				if (!DicBCMember.ContainsKey(member.AccountID))
					DicBCMember.Add(member.AccountID, memberCards);
			}
			GetMoneyChallengeListStageLevel = opponentId;

			if (callback != null)
			{
				callback();
			}
		}, true);
	}

	/// <summary>
	/// Starts a challenge against one member, trargetId, from the list fetched for opponentId. On
	/// success with act it rebuilds that member's Player from DicBCMember and BCMemberList, stores
	/// it in _opponents and as the shared opponent, then schedules the load. Whatever the outcome,
	/// the reply ends by clearing the caches, the bounty member tables and BountyChallengePage's
	/// one-time flag.
	/// </summary>
	public static void StartRoundMoney(int opponentId, int trargetId, Action<bool, string> callback = null, Action act = null)
	{
		Player opponent = null;
		GameApp.Instance.MsgHandler.Send("pvp/rank_battle_challenge_money", new { targetaccountid = opponentId, targetid = trargetId }, (string json) =>
		{
			CJsonValue data = new CJsonValue(json);
			if (callback != null)
			{
				callback(data.Get<bool>("result"), data.Get<string>("msg"));
			}

			if (data.Get<bool>("result"))
			{
				MessageHandler sender = GameApp.Instance.MsgHandler;
				sender.sendResponse(true);
				active = true;

				startRoundTime = Time.realtimeSinceStartup;
				Pvp.type = PvpType.RankBattle;

				CrossSceneDataModel.Instance.Clear();
				CrossSceneDataModel.Instance.objectTable["BattleData"] = new BattleInputData
				{ LevelID = MoneyMoneyId };
				if (act != null)
				{
					act();
					Dictionary<string, Card> cardAlbums = new Dictionary<string, Card>();

					List<BCMemberCardData> targetCardData = new List<BCMemberCardData>();
					List<Card> targetCards = new List<Card>();
					// When the target has no cached cards, targetCards stays empty and the player build
					// below will fail on targetCards[0].
					if (DicBCMember.TryGetValue(trargetId, out targetCardData))
						foreach (var card in targetCardData)
						{
							// Each card row adds exactly one entry to targetCards, null when the
							// card table cannot create it, so positions 0 to 2 line up with the
							// member's first three rows.
							CreateCardInfo info = new CreateCardInfo();
							info.CardID = card.CardID;
							info.InfoID = card.InfoID;
							info.Level = card.Level;
							Card createdCard = CommonData.Instance.CardInfoTable.CreateCard(info);
							if (createdCard != null)
							{
								createdCard.Exp = card.Exp;
								createdCard.Valuable = card.Valuable;
								createdCard.NewGot = card.NewGot;
								createdCard.SkillLevelList[0] = card.SkillLevel1;
								createdCard.SkillLevelList[1] = card.SkillLevel2;
								createdCard.SkillLevelList[2] = card.SkillLevel3;
								createdCard.SkillLevelList[3] = card.SkillLevel4;
								createdCard.SkillLevelList[4] = card.SkillLevel5;
								createdCard.SkillLevelList[5] = card.SkillLevel6;
								createdCard.SkillLevelList[6] = card.SkillLevel7;
								createdCard.SkillLevelList[7] = card.SkillLevel8;
								createdCard.SkillLevelList[8] = card.SkillLevel9;
								createdCard.SkillLevelList[9] = card.SkillLevel10;
								createdCard.SkillExpList[0] = card.SkillExp1;
								createdCard.SkillExpList[1] = card.SkillExp2;
								createdCard.SurpassTimes = card.SurpassTimes;
								createdCard.EquipmentList[0] = card.Equipment1;
								createdCard.EquipmentList[1] = card.Equipment2;
								createdCard.EquipmentList[2] = card.Equipment3;
								createdCard.TotemList[0] = card.Totem1;
								createdCard.TotemList[1] = card.Totem2;
								createdCard.TotemList[2] = card.Totem3;

								createdCard.TotemList[3] = card.Totem4;
								createdCard.TotemList[4] = card.Totem5;
								createdCard.TotemList[5] = card.Totem6;
								createdCard.TotemSkillID = card.TotemSkillID;
								createdCard.TotemSkillLv = card.TotemSkillLv;
								createdCard.EquipEnchantValue = card.EquipEnchantValue;
								createdCard.FriendSkill = card.FriendSkill;
								createdCard.OwnerID = card.Owner;
								cardAlbums[info.CardID] = createdCard;
								targetCards.Add(createdCard);
							}
							else
								targetCards.Add(null);

						}
					foreach (var member in BCMemberList)
					{
						if (member.AccountID == trargetId)
						{
							Player player = new Player();
							player.accountId = member.AccountID; player.name = member.Name;
							player.power = member.PvpPower; player.score = member.score;
							player.rank = member.Level; player.stageClear = member.Clear;
							player.militarySaintLevel = member.militarySaintLevel;

							// Only the first three rows are placed, into the front slots.
							player.cards[0] = targetCards[0];
							player.cards[1] = targetCards[1];
							player.cards[2] = targetCards[2];

							_opponents[player.accountId] = player;
							// The shared opponent keeps this Player after the Reset below empties
							// _opponents.
							PvpRankBattle.opponent = player;
						}
					}

					GetOpponentAlbums(cardAlbums);
                    cardAlbums.Clear();

					CDaemon.DelayCall(1.0f, () =>
					{
						CommonData.SetLoadingTexture(() =>
						{
							CameraFadeInOut.Instance.FadeOut(() => { Application.LoadLevel("FightingPage"); });
						});
					});
				}
				else
				{
					CommonData.SetLoadingTexture(() =>
					{
						CameraFadeInOut.Instance.FadeOut(() => { Application.LoadLevel("FightingPage"); });
					});
				}

				// Counted on every successful reply, with or without act.
				GameApp.Instance.SelfData.dailyPvpCount[(int)ServerPointType.MoneyMoney]++;
				GameApp.Instance.SelfData.pvpPoint[(int)ServerPointType.MoneyMoney] = GameApp.Instance.SelfData.pvpPoint[(int)ServerPointType.MoneyMoney] - SpendMondy;
			}
			else
			{
				string msg = data.Get<string>("msg");
				int errornum = data.Get<int>("error");
				if (errornum == 1)
				{
					BountyChallengePage.DestoryBox();
					AppStoreManager.Instance.ShowConnectingDialog(false, BountyChallengePage.MsgId);
					GameObject pageObject = GameObject.Find("BountyChallengePage(Clone)");
					if (pageObject != null)
						pageObject.GetComponent<BountyChallengePage>().ShowErrorMsg();
				}
				else
				{
					// A "surpass data error" message shows the card-state error instead of the
					// generic one.
					if (msg == "surpass data error")
					{
						BountyChallengePage.DestoryBox();
						AppStoreManager.Instance.ShowConnectingDialog(false, BountyChallengePage.MsgId);
						GameObject pageObject = GameObject.Find("BountyChallengePage(Clone)");
						if (pageObject != null)
							pageObject.GetComponent<BountyChallengePage>().ShowCardStateErrorMsg();
					}
				}
			}

			// Unlike the other start methods, this one also empties the bounty member tables, so
			// GetMoneyChallengeList has to run again before the next targeted start.
			Reset();
			BCMemberList.Clear();
			BCMemberCardList.Clear();
			DicBCMember.Clear();
			DicMemberState.Clear();
			GetMoneyChallengeListStageLevel = 0;
			BountyChallengePage.DoSetBountyChallengeOneTimePvp = 0;

		}, true);
	}

	/// <summary>
	/// Replaces recordList with one Record per row, treating any positive win as a win. start_time
	/// is read twice: parsed as a DateTimeOffset, and as text cut before its first '+'. Text shaped
	/// "X+hh:mm" keeps "X", while text without '+', such as a negative offset, keeps an empty
	/// string.
	/// </summary>
	private static void ReadRecord(JsonTable jsonTable, ref List<Record> recordList)
	{
		recordList.Clear();
		for (int i = 0; i < jsonTable.Count; ++i)
		{
			recordList.Add(new Record(
				jsonTable.Get<long>(i, "account_id"),
				jsonTable.Get<long>(i, "target_id"),
				jsonTable.Get<int>(i, "my_rank"),
				jsonTable.Get<int>(i, "target_rank"),
				jsonTable.Get<int>(i, "win") > 0,
				DateTimeOffset.Parse(jsonTable.Get<string>(i, "start_time")),
				DateTimeOffset.Parse(jsonTable.Get<string>(i, "end_time")),
				jsonTable.Get<string>(i, "start_time").IndexOf('+') != -1 ? jsonTable.Get<string>(i, "start_time").Substring(0, jsonTable.Get<string>(i, "start_time").IndexOf('+')) : string.Empty));
		}
	}
		
	/// <summary>
	/// Same replace-all pattern with the capitalized field names. Only the target's rank is read.
	/// </summary>
	private static void ReadBountyChallengeRecord(JsonTable jsonTable, ref List<BountyChallengeRecord> recordList)
	{
		recordList.Clear();
		for (int i = 0; i < jsonTable.Count; ++i)
		{
			recordList.Add(new BountyChallengeRecord(
				jsonTable.Get<long>(i, "AccountID"),
				jsonTable.Get<long>(i, "TargetID"),
				jsonTable.Get<int>(i, "TargetRank"),
				jsonTable.Get<int>(i, "Win") > 0,
				jsonTable.Get<int>(i, "Money"),
				DateTimeOffset.Parse(jsonTable.Get<string>(i, "BattleTime"))));
		}
	}

	#region RealTimeCrossServerPvpData

	/// <summary>
	/// The local player's row from the last real-time leaderboard reply.
	/// </summary>
	public static RBChallengeData MyData;
	public static RBCrossPvpData RBcrossPvpSelfData;
	public static List<RBChallengeData> RBChallengeDataList = new List<RBChallengeData>();
	/// <summary>
	/// Leaderboard rows per numeric server key, replaced by each GetRankBattleRealTimeTen reply
	/// that parses.
	/// </summary>
	public static Dictionary<int, List<RBChallengeData>> RBChallengeDic = new Dictionary<int, List<RBChallengeData>>();
	/// <summary>
	/// Cross-server leaderboard rows per numeric key, replaced by each SetCrossPvpLeaderboard call.
	/// </summary>
	public static Dictionary<int, List<RBCrossPvpData>> RBCrossPvpDic = new Dictionary<int, List<RBCrossPvpData>>();
	public static void GetRankBattleRealTimeTen(int type, Action callBack)
	{
        // When result is false the callback is not called. When result is true and msg is
        // "unknown", it only calls back and keeps the previous data. Otherwise it parses
        // selfrankdata into MyData and, for each server key in leaderboarddata, builds a list of
        // rows into a new RBChallengeDic. Values go through ToString and Int32.Parse, so a
        // non-numeric field throws.
        GameApp.Instance.MsgHandler.Send("pvp/rank_battle_leaderboard_realtime", new { type }, (string json) =>
        {
            CJsonValue data = new CJsonValue(json);
            if (data.Get<bool>("result"))
            {
				string mes = data["msg"].ToString();
                if(mes == "unknown")
                {
					if (callBack != null) { callBack(); }
                    return;
                }
                Dictionary<string, object> selfData = data["selfrankdata"] as Dictionary<string, object>;
                MyData = new RBChallengeData();
                MyData.Power = Int32.Parse(selfData["Power"].ToString());
                MyData.Point = Int32.Parse(selfData["Point"].ToString());
                MyData.Rank = Int32.Parse(selfData["Rank"].ToString());
                MyData.PvpClass = Int32.Parse(selfData["PVPClass"].ToString());
                MyData.PvpGroup = Int32.Parse(selfData["PVPGroup"].ToString());
                MyData.AccountID = Int64.Parse(selfData["AccountID"].ToString());

                Dictionary<string, object> serverList = data["leaderboarddata"] as Dictionary<string, object>;
                string nameTemp = string.Empty;
                int powerTemp = 0;
				int pointTemp = 0;
                int rankTemp = 0;
                int pvpClassTemp = 0;
				int pvpGroupTemp = 0;
				long accountIdTemp = 0;
                RBChallengeDic = new Dictionary<int, List<RBChallengeData>>();
                foreach (var server in serverList)
                {
                    IList serverTemp = server.Value as IList;
                    // Rebuilt for each server, so after the loop RBChallengeDataList holds the
                    // last server's rows. A key that parses to a number already stored keeps the
                    // first list.
                    RBChallengeDataList = new List<RBChallengeData>();
                    for (int i = 0; i < serverTemp.Count; i++)
                    {
                        Dictionary<string, object> challengeData = serverTemp[i] as Dictionary<string, object>;
                        nameTemp = challengeData["Name"].ToString();
                        powerTemp = Int32.Parse(challengeData["Power"].ToString());
                        pointTemp = Int32.Parse(challengeData["Point"].ToString());
                        rankTemp = Int32.Parse(challengeData["Rank"].ToString());
                        pvpClassTemp = Int32.Parse(challengeData["PVPClass"].ToString());
						pvpGroupTemp = Int32.Parse(challengeData["PVPGroup"].ToString());
						accountIdTemp = Int64.Parse(challengeData["AccountID"].ToString());

                        RBChallengeData rbChallengeData = new RBChallengeData();
                        rbChallengeData.Name = nameTemp;
                        rbChallengeData.Power = powerTemp;
						rbChallengeData.Point = pointTemp;
                        rbChallengeData.Rank = rankTemp;
                        rbChallengeData.PvpClass = pvpClassTemp;
						rbChallengeData.PvpGroup = pvpGroupTemp;
						rbChallengeData.AccountID = accountIdTemp;

                        RBChallengeDataList.Add(rbChallengeData);
                    }
                    if (!RBChallengeDic.ContainsKey(Int32.Parse(server.Key)))
                    {
                        RBChallengeDic.Add(Int32.Parse(server.Key), RBChallengeDataList);
                    }
                }
                if (callBack != null) { callBack(); }
            }
        }, true);
	}

	/// <summary>
	/// Sends challenge type 2 without spending and clears _opponents as soon as the reply arrives.
	/// When result is true and records exists, it builds the shared opponent from target and reads
	/// class, point and rank from leaderboarddata. The BattleInputData with RealTimeId and an
	/// optional helper is stored only when result is true. cb always runs, with pvpClass, which is
	/// 0 unless the records branch ran.
	/// </summary>
	public static void GetRealTimeEnemyCard(Action<int> cb)
	{
		BattleInputData bInputData = new BattleInputData
		{ LevelID = RealTimeId };

		GameApp.Instance.MsgHandler.Send("pvp/rank_battle_challenge_realtime", new { type = 2, spendmoney = false }, (string json) =>
		{
			CJsonValue data = new CJsonValue(json);
			_opponents.Clear();
			IList list = data["records"] as IList;
			Dictionary<string, object> target = data["target"] as Dictionary<string, object>;
			int pvpClass = 0;
			int point = 0;
			int rank = 0;
			int _pvpGroup = 0;

			if (data.Get<bool>("result"))
			{
				if (list != null)
				{
					Dictionary<string, object> leaderboarddata = data["leaderboarddata"] as Dictionary<string, object>;
					pvpClass = Convert.ToInt32(leaderboarddata["PVPClass"]);
					point = Convert.ToInt32(leaderboarddata["Point"]);
					rank = Convert.ToInt32(leaderboarddata["Rank"]);

					Dictionary<string, Card> opponentCardAlbum = new Dictionary<string, Card>();
					ReadCard(new JsonTable(list as List<object>), ref opponentCardAlbum);

					// The cast unboxes, so it needs the JSON number to arrive boxed as a long.
					long _accountId = (long)target["AccountID"];
					string _name = (string)target["Name"];
					int _score = Convert.ToInt32(target["Point"]);
					int _rank = Convert.ToInt32(target["Rank"]);
					int _pvpClass = Convert.ToInt32(target["PVPClass"]);
					int _militarySaintLevel = Convert.ToInt32(target["militarySaintLevel"]);

					opponent = new Player();

					opponent.accountId = _accountId;
					opponent.name = _name;
					opponent.score = _score;
					opponent.rank = _rank;
					opponent.militarySaintLevel = _militarySaintLevel;

					List<string> cardAlbumsKeys = new List<string>(opponentCardAlbum.Keys);
					// Slots 0 to 2 follow the album's key enumeration order and need at least
					// three cards.
					opponent.cards[0] = opponentCardAlbum[cardAlbumsKeys[0]];
					opponent.cards[1] = opponentCardAlbum[cardAlbumsKeys[1]];
					opponent.cards[2] = opponentCardAlbum[cardAlbumsKeys[2]];
                    GetOpponentAlbums(opponentCardAlbum);
                    opponentCardAlbum.Clear();
				}
				else
				{
					Debug.LogWarning("PvpRankBattle.GetexpeditionData() fail");
				}

				string contactInfo = data.Get<string>("contactInfo");
				ContactInfo helper = null;
				// An empty contactInfo leaves helper null, and BattleInputData then carries no
				// helper.
				if (contactInfo == string.Empty)
				{
				}
				else
				{
					JSONObject jsonObj = new JSONObject(contactInfo, true);

					helper = new ContactInfo();
					helper.SerializeFromJSON(jsonObj);
				}

				if (helper != null)
				{
					bInputData.helperInfo = helper;
				}
				else
				{
					bInputData.helperInfo = null;
				}
				CrossSceneDataModel.Instance.objectTable["BattleData"] = bInputData;
			}

			cb(pvpClass);
		}, true);

	}

	/// <summary>
	/// Builds the shared opponent from cross-server JSON. When account_id is present it sets
	/// account, name and score; without it the existing opponent object is reused. When season_id
	/// is present it sets the military saint level and reads every card into an album, then places
	/// forward_group ids from slot 0 and reaguard_group ids from slot 3. Every group id must exist
	/// in that album.
	/// </summary>
	public static void SetCrossServerPvpEnemy(JSONObject targetData, JSONObject targetGroup, JSONObject targetCards)
	{
		if(targetData.HasField("account_id"))
		{
			opponent = new Player();
			opponent.accountId = targetData.GetField("account_id").l;
			opponent.name = targetData.GetField("name").str;
			opponent.score = Convert.ToInt32(targetData.GetField("score").l);
		}
		

		if(targetGroup.HasField("season_id"))
		{
			opponent.militarySaintLevel = Convert.ToInt32(targetGroup.GetField("military_saint_level").l);
			Dictionary<string, Card> cardAlbums = new Dictionary<string, Card>();

			for(int i = 0; i < targetCards.list.Count; i++)
			{
				ReadCrossPvpCard(targetCards.list[i], ref cardAlbums);
			}
			// forward_group is a string that holds a JSON list of card ids.
			IList getGroup = CJsonValue.Parse(targetGroup.GetField("forward_group").str).GetList();
			for (int i = 0; i < getGroup.Count; i++)
			{
				opponent.cards[i] = cardAlbums[getGroup[i].ToString()];
			}
			IList getReaGroup = CJsonValue.Parse(targetGroup.GetField("reaguard_group").str).GetList();
			for (int i = 0; i < getReaGroup.Count; i++)
			{
				opponent.cards[i + 3] = cardAlbums[getReaGroup[i].ToString()];
			}
			GetOpponentAlbums(cardAlbums);
			cardAlbums.Clear();
		}
	}

	/// <summary>
	/// Sets RBcrossPvpSelfData from selfboard when it has server_id and to null otherwise, then
	/// rebuilds RBCrossPvpDic with one list per leaderboard key. Keys are parsed as int, and a
	/// repeated number keeps its first list. Convert.ToInt32 throws for long values outside the int
	/// range.
	/// </summary>
	public static void SetCrossPvpLeaderboard(JSONObject selfboard, JSONObject leaderboard)
	{
		if(selfboard.HasField("server_id"))
		{
			RBcrossPvpSelfData = new RBCrossPvpData();
			RBcrossPvpSelfData.Power = Convert.ToInt32(selfboard.GetField("power").l);
			RBcrossPvpSelfData.Point = Convert.ToInt32(selfboard.GetField("score").l);
			RBcrossPvpSelfData.Rank = Convert.ToInt32(selfboard.GetField("rank").l);
			RBcrossPvpSelfData.PvpClass = Convert.ToInt32(selfboard.GetField("pvp_class").l);
			RBcrossPvpSelfData.PvpGroup = Convert.ToInt32(selfboard.GetField("pvp_group").l);
			RBcrossPvpSelfData.AccountID = selfboard.GetField("account_id").l;
			RBcrossPvpSelfData.WinCount = Convert.ToInt32(selfboard.GetField("win_count").l);
			RBcrossPvpSelfData.LoseCount = Convert.ToInt32(selfboard.GetField("lose_count").l);
		}
		else
		{
			RBcrossPvpSelfData = null;
		}

		RBCrossPvpDic = new Dictionary<int, List<RBCrossPvpData>>();
		for (int i = 0; i < leaderboard.keys.Count; i++)
		{
			List<string> listkey = leaderboard.keys;
			List<RBCrossPvpData> list = new List<RBCrossPvpData>();
			for (int j = 0; j < leaderboard.GetField(listkey[i]).list.Count; j++)
			{
				JSONObject jsonObject = leaderboard.GetField(listkey[i]).list[j];
				RBCrossPvpData rbCrossPvpData = new RBCrossPvpData();
				rbCrossPvpData.Name = jsonObject.GetField("name").str;
				rbCrossPvpData.Power = Convert.ToInt32(jsonObject.GetField("power").l);
				rbCrossPvpData.Point = Convert.ToInt32(jsonObject.GetField("score").l);
				rbCrossPvpData.Rank = Convert.ToInt32(jsonObject.GetField("rank").l);
				rbCrossPvpData.PvpClass = Convert.ToInt32(jsonObject.GetField("pvp_class").l);
				rbCrossPvpData.PvpGroup = Convert.ToInt32(jsonObject.GetField("pvp_group").l);
				rbCrossPvpData.AccountID = jsonObject.GetField("account_id").l;
				rbCrossPvpData.WinCount = Convert.ToInt32(jsonObject.GetField("win_count").l);
				rbCrossPvpData.LoseCount = Convert.ToInt32(jsonObject.GetField("lose_count").l);
				list.Add(rbCrossPvpData);
			}
			if (!RBCrossPvpDic.ContainsKey(int.Parse(listkey[i])))
			{
				RBCrossPvpDic.Add(int.Parse(listkey[i]), list);
			}
		}
	}
	#endregion

	/// <summary>
	/// Replaces OpponentCardAlbums with the given album's entries. The copied entries stay in the
	/// shared dictionary when callers clear their own album afterwards.
	/// </summary>
	private static void GetOpponentAlbums(Dictionary<string, Card> opponentCardAlbum)
	{
		List<string> cardAlbumsKeys = new List<string>(opponentCardAlbum.Keys);
		OpponentCardAlbums.Clear();
		for (int i = 0; i < cardAlbumsKeys.Count; i++)
		{
			OpponentCardAlbums[cardAlbumsKeys[i]] = opponentCardAlbum[cardAlbumsKeys[i]];
		}
	}

	/// <summary>
	/// Debug text holding the shared rank, records, a fresh random draw of opponents and the top
	/// list, flattened and pretty-printed.
	/// </summary>
	public static string Dump()
	{
		return CJsonHelper.FormatJson(CommandLine.Flatten(new Dictionary<string, object> {
			{"rank", rank},
			{"records", records},
			{"opponents", opponents},
			{"topList", topList},
		}), 5);
	}

	#endregion
}
