/*
 * Keeps static client-side caches for the expedition rank-battle mode and moves a fight through
 * fetch, start and report. GetData and GetTopList fill the caches from server replies and reuse
 * them until an expiry passes: realtime seconds for opponents and records, server time for the top
 * list. StartRound must follow GetData, because it finds the opponent in the cached opponents. It
 * stores the squad state for the fight scene, loads that scene and clears the caches with Reset.
 * The opponent field is left set, which lets EndRound report the result for that opponent
 * afterwards.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class Expedition : Pvp
{
	/// <summary>
	/// One past battle, stored with the attacker's view (accountId attacks targetId). Each property
	/// works out the local player's view by checking whether the local account was the attacker.
	/// </summary>
	public class Record
	{
		public Record(long accountId, long targetId, int rank, int targetRank, bool win, DateTimeOffset start, DateTimeOffset end)
		{
			this.accountId = accountId;
			this.targetId = targetId;
			this.rank = rank;
			this.targetRank = targetRank;
			this.win = win;
			this.start = start;
			this.end = end;
		}

		public Player player {
			// Returns the other side of the fight: the target when the local player attacked, the
			// attacker otherwise. Returns null when GetData loaded no player for that id.
			get { return _recordPlayers.ContainsKey(offensive ? targetId : accountId) ? _recordPlayers[offensive ? targetId : accountId] : null; }
		}

		/// <summary>
		/// Attacker 50 vs target 20 with a win: newRank is 20 and deltaRank is 50 - 20 = 30. When
		/// defending a loss, newRank is the attacker's old rank and deltaRank is targetRank - rank.
		/// </summary>
		public int newRank   { get { return victory ? targetRank : rank; } }
		public int deltaRank { get { return (offensive ? rank : targetRank) - newRank; } }
		/// <summary>
		/// win is the attacker's result, so the local player won either by winning as attacker or
		/// by the attacker losing.
		/// </summary>
		public bool victory   { get { return offensive == win; } }
		public bool offensive { get { return accountId == Game.PlayerData.Instance.Account; } }
		/// <summary>
		/// Time elapsed since the battle ended, measured on the server clock.
		/// </summary>
		public TimeSpan TimeSpan { get { return ServerTime.Now - end; } }
		public DateTimeOffset startTime { get { return start; } }
		public DateTimeOffset endTime   { get { return end; } }

		public override string ToString()
		{
			string json = MiniJSON.Json.Serialize(new Dictionary<string, object> {
				{ "victory", victory },
				{ "player", player.name },
				{ "newRank", newRank },
				{ "deltaRank", deltaRank },
				{ "offensive", offensive },
				{ "TimeSpan", TimeSpan }
			});
			// Serialized record shown as indented JSON, green for a local victory and red
			// otherwise.
			return string.Format("\n<color={0}>{1}</color>", victory ? "green" : "red", CJsonHelper.FormatJson(json));
		}

		private long accountId;
		private long targetId;
		private int  rank;
		private int  targetRank;
		private bool win;
		private DateTimeOffset start;
		private DateTimeOffset end;
	}

	public static int levelId {
		// The level depends on the server hour: one id before 18:00 and the other from then on.
		get { return ServerTime.Now.Hour < 18 ? 900201 : 900202; }
	}

	public static IList records {
		get { return _records.AsReadOnly(); }
	}

	public static IList  topList {
		get { return _topList.Values.ToList().AsReadOnly(); }
	}

    public static IList opponents {
        get {
            // Sorts by a random key per element and keeps the first min(3, count): 5 cached
            // opponents give 3 random ones, 2 give both. Any exception returns an empty read-only
            // list.
            try { return _opponents.Values.OrderBy(x => UnityEngine.Random.value).ToList().GetRange(0, Math.Min(3, _opponents.Count)); }
            catch {
                return new List<Player>().AsReadOnly();
            }
        }
    }

	public static void Reset()
	{
		_topList.Clear();
		_opponents.Clear();
		_records.Clear();
		_recordPlayers.Clear();
		// Setting the expiry to the current time makes GetData's cache check fail, so the next
		// call fetches again. The MinValue top-list expiry does the same for GetTopList.
		cacheExpiredTime = UnityEngine.Time.realtimeSinceStartup;
		topListExpiredTime = DateTimeOffset.MinValue;
	}

	public static void GetTopList(Action<bool, string> callback = null)
	{
		// The cache is served only when it has not expired and holds entries.
		if (ServerTime.Now < topListExpiredTime && _topList.Count > 0)
		{
			if (callback != null) callback(true, "from cache");
			return;
		}
		// Cleared before the request, so the top list reads empty until the reply arrives.
		_topList.Clear();
		Game.GameApp.Instance.MsgHandler.Send("pvp/get_rank_battle_top", null, (json) =>
		{
			bool isSuccess = false;
			string message = "unknown";
			CJsonValue jsonValue = new CJsonValue(json);
			IList topList = jsonValue["topList"] as IList;
			if (topList != null && topList.Count > 1)
			{
				// Reply layout: topList[0] holds player rows and topList[1] holds card rows. If
				// "expired" fails to parse, TryParse leaves MinValue and the next call fetches
				// again.
				DateTimeOffset.TryParse(jsonValue.Get<string>("expired"), out topListExpiredTime);
				Dictionary<string, Game.Card> defaultCardInfos = new Dictionary<string, Game.Card>();
				ReadCard(new JsonTable(topList[1] as List<object>), ref defaultCardInfos);
				ReadPlayer(new JsonTable(topList[0] as List<object>), defaultCardInfos, ref _topList);
				isSuccess = true;
				message = "ok";
			}
			else UnityEngine.Debug.LogWarning("PvpExpedition.GetTopList() fail");
			if (callback != null) callback(isSuccess, message);
		});
	}

	public static void GetData(Action<bool, string> callback = null)
	{
		// The cache is reused only while unexpired and holding more than 15 opponents. Otherwise
		// every cache, the top list included, is cleared by Reset.
		if (UnityEngine.Time.realtimeSinceStartup < cacheExpiredTime && _opponents.Count > 15)
		{
			if (callback != null) callback(true, "from cache");
			return;
		}
		Reset();

		type = PvpType.Expedition;
		rule = PvpRule.Team;
		Game.GameApp.Instance.MsgHandler.Send("pvp/get_rank_battle_data", null, (json) =>
		{
			bool isSuccess = false;
			string message = "unknown";
			CJsonValue jsonValue = new CJsonValue(json);
			IList records = jsonValue["records"] as IList;
			IList opponents = jsonValue["opponents"] as IList;
			// Cache lifetime in seconds from the reply, 60 when absent.
			float expiredTime = jsonValue.Get<float>("timeout", 60);
			if (records != null && opponents != null && opponents.Count > 1)
			{
				cacheExpiredTime = UnityEngine.Time.realtimeSinceStartup + expiredTime;
				Dictionary<string, Game.Card> defaultCardInfos = new Dictionary<string, Game.Card>();
				// opponents holds [0] player rows, [1] card rows and [2] a row with the own rank.
				// records holds [0] battle rows, [1] their players and [2] their cards.
				rank = new JsonTable(opponents[2] as List<object>).Get<int>(0, "rank");
				ReadCard(new JsonTable(opponents[1] as List<object>), ref defaultCardInfos);
				ReadPlayer(new JsonTable(opponents[0] as List<object>), defaultCardInfos, ref _opponents);
				// Emptied between the two reads so record players are built only from the record
				// card table.
				defaultCardInfos.Clear();
				ReadCard(new JsonTable(records[2] as List<object>), ref defaultCardInfos);
				ReadPlayer(new JsonTable(records[1] as List<object>), defaultCardInfos, ref _recordPlayers);
				ReadRecord(new JsonTable(records[0] as List<object>), ref _records);
				isSuccess = true;
				message = "ok";
			}
			else UnityEngine.Debug.LogWarning("PvpExpedition.GetData() fail");
			if (callback != null) callback(isSuccess, message);
		});
	}

	public static void StartRound(long opponentId, Action<bool, string> callback = null)
	{
		StartRound(opponentId, false, callback);
	}

	/// <summary>
	/// Replaces the opponent cache with the given players keyed by accountId. A null list leaves it
	/// empty, and a repeated accountId makes Dictionary.Add throw.
	/// </summary>
	public static void SetOpponents(List<Player> opponents)
	{
		_opponents.Clear();
		_opponents = new Dictionary<long, Player>();
		if (opponents != null)
		{
			for (int i = 0; i < opponents.Count; i++)
				_opponents.Add(opponents[i].accountId, opponents[i]);
		}
	}

	public static void StartRound(long opponentId, bool spendMoney = false, Action<bool, string> callback = null, Action act = null)
	{
		// An id that is not among the cached opponents leaves opponent null, and
		// the round is not started.
		opponent = null;
		Player target = null; 
		if (_opponents.TryGetValue(opponentId, out target)) 
			opponent = target;
		if (opponent == null)
		{
			if (callback != null) callback(false, "opponent");
			return;
		}
		active = true;
		type = PvpType.Expedition;
		rule = PvpRule.Team;

		// Cleared first so the cross-scene tables hold only this battle's input.
		CrossSceneDataModel.Instance.Clear();
		CrossSceneDataModel.Instance.objectTable["BattleData"] = new BattleInputData() { LevelID = levelId };

        CrossSceneDataModel.Instance.intTable.Add("ExpeditionLevel", PvpRankBattle.ExpeditionFloor());
		SetCrossSceneDataModel(opponent);
		// With act, the callback runs and loading the fight scene waits for a delay of 1. Without
		// it, loading starts at once.
		if(act != null) 
        {
			act();
			CDaemon.DelayCall(1,()=>{
				CommonData.SetLoadingTexture(() => UnityEngine.Application.LoadLevel("FightingPage"),false);
			});       
		}
        else CommonData.SetLoadingTexture(() => UnityEngine.Application.LoadLevel("FightingPage"),false);
		// Clears the caches after the scene load is queued, so the next GetData fetches fresh
		// data. opponent is left for EndRound.
		Reset();
	}

	private static int ExpeditionIdx = 6;//队伍编号下标

	private static void SetCrossSceneDataModel(Player _opponent)
	{
		// Builds 10 floats for the fight scene. Entries 0-2 are the HP of own heroes 0-2, 3-6 are
		// durability ratios of items 3-6, and 7-9 are the opponent's three card HP values.
		List<float> data = new List<float> ();
		var cardGroup = Game.GameApp.Instance.SelfData.CardGroupDataList;

		for (int i = 0; i < 3; i++) 
		{
			if (cardGroup [ExpeditionIdx] [i] != null && PvpRankBattle.ExpeditionStates ().ContainsKey (cardGroup [ExpeditionIdx] [i].ID))
				data.Add (PvpRankBattle.ExpeditionStates () [cardGroup [ExpeditionIdx] [i].ID].State);
			else if (cardGroup [ExpeditionIdx] [i] != null)
			{
				// A hero with no saved expedition state starts at full HP from the power formula,
				// and that value is written back to the card
				// as both its state and its maximum.
				cardGroup[ExpeditionIdx][i].MaxState = cardGroup[ExpeditionIdx][i].State = FightingFormula.GetCardPower (cardGroup [ExpeditionIdx] [i], null, Game.GameApp.Instance.SelfData.MilitarySaintLevel).Hp;
				data.Add (cardGroup[ExpeditionIdx][i].State);
			}
			else
				data.Add (0);
		}
		// Ratio is saved durability over the quality's maximum: 30 of 60 gives 0.5. An empty slot
		// or one without a saved state counts as 1.
		for (int i = 3; i < 7; i++) 
		{
			if (cardGroup [ExpeditionIdx] [i] != null && PvpRankBattle.ExpeditionStates ().ContainsKey (cardGroup [ExpeditionIdx] [i].ID))
			{
				int currentDurable = PvpRankBattle.ExpeditionStates () [cardGroup [ExpeditionIdx] [i].ID].State;
				float state = (float)currentDurable/CommonData.Instance.GameSettings.EquipDurable (cardGroup [ExpeditionIdx] [i].Info.Quality);
				data.Add (state);
			}
			else
				data.Add (1);
		}

		for (int i = 0; i < 3; i++)
			data.Add (_opponent.cardHP[i]);

		CrossSceneDataModel.Instance.objectTable.Add("ExpeditionCardInfoList", data);
	}

	public static void EndRound(bool win, Action<bool, string> callback = null)
	{
		int killCount = 0;
		// TryGetValue leaves 0 when the fight scene stored no value.
		CrossSceneDataModel.Instance.intTable.TryGetValue ("KillCount",out killCount);
		int maxCombo = 0;
		CrossSceneDataModel.Instance.intTable.TryGetValue ("MaxCombo",out maxCombo);
		// Without an opponent nothing is sent; the round is closed and reported as failed.
		if (opponent == null)
		{
			active = false;
			if (callback != null) callback(false, "opponent");
		}
		else
		{
            Game.GameApp.Instance.MsgHandler.Send("pvp/rank_battle_result", new { target_id_id = opponent.accountId, win=(win?1:0), killCount=killCount, consecutive=maxCombo }, (json) =>
			{
				var jsonValue = new CJsonValue(json);
				if (jsonValue.Get<bool>("result"))
				{
					// On success the returned point total replaces entry 1 of pvpPoint and a
					// marquee sync is triggered. active is cleared only after the callback runs.
					Game.PlayerData.Instance.pvpPoint[1] = jsonValue.Get<int>("point");
					CDaemon<SyncOnlineTimes>.Instance.syncMarqueeNow ();
				}
				if (callback != null) callback(jsonValue.Get<bool>("result"), jsonValue.Get<string>("msg"));
				active = false;
			});
		}
	}

	private static void ReadRecord(JsonTable jsonTable, ref List<Record> recordList)
	{
		// Replaces the list's contents with one Record per row; a row's "win" counts as true when
		// above 0. DateTimeOffset.Parse throws on a malformed time string.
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
				DateTimeOffset.Parse(jsonTable.Get<string>(i, "end_time"))
			));
		}
	}

	public static string Dump()
	{
		// Debug snapshot of the caches; opponents is a fresh random pick on each call.
		return CJsonHelper.FormatJson(CommandLine.Flatten(new Dictionary<string, object> {
			{ "rank", rank },
			{ "records", records },
			{ "opponents", opponents },
			{ "topList", topList },
		}), 5);
	}

	/// <summary>
	/// Expiry in UnityEngine.Time.realtimeSinceStartup seconds, unlike the top list's expiry, which
	/// is in server time.
	/// </summary>
	static float cacheExpiredTime;

	static DateTimeOffset topListExpiredTime;
	static List<Record> _records = new List<Record>();
	static Dictionary<long, Player> _topList = new Dictionary<long, Player>();
	static Dictionary<long, Player> _opponents = new Dictionary<long, Player>();
	/// <summary>
	/// Players named in battle records, keyed by account id and read by Record.player.
	/// </summary>
	static Dictionary<long, Player> _recordPlayers = new Dictionary<long, Player>();
}
