/*
 * Holds the PvP arena state as statics: a record read from server replies, plus top-list and
 * opponent players keyed by id. GetData clears everything, requests "pvp/get", then fills the
 * record, a shared card table and both player dictionaries. StartRound must find the chosen id in
 * one of those dictionaries before it asks the server to start; on success it sets active, stores
 * the battle input and loads the fighting scene. EndRound reports the outcome, reloads the record
 * and clears active. The opponents property offers a random pick that leaves out players fought
 * too recently.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using Game;

public class PvpArena : Pvp
{
	static public bool available
	{
		get
		{
			var lst = GameApp.Instance.ActivityData.GetTypeOfActivities(ActivityType.PvP);
			// Only the first PvP activity is checked; with no PvP activity this is false.
			return lst.Count > 0 && lst[0].CheckStatus == Activity.StatusKind.Available;
		}
	}

	static public string period { get; private set; }
	static public DateTimeOffset lastRoundStart { get; private set; }
	static public DateTimeOffset lastRoundEnd { get; private set; }
	static public int dailyRound { get; private set; }
	static public int totalRound { get; private set; }
	static public int score { get; private set; }
	static public string json { get; private set; }

	static public int winCombo { get { return GetJson<int>("win_combo"); } }
	/// <summary>
	/// Passed as LevelID in the battle input built by StartRound.
	/// </summary>
	static public int levelId { get { return 99999; } }

	/// <summary>
	/// Number of total rounds that must pass before an opponent counts as available again.
	/// </summary>
	static int coolDownRounds = 5;
	static Dictionary<long, Player> _topList = new Dictionary<long, Player>();
	static Dictionary<long, Player> _opponents = new Dictionary<long, Player>();

	static public IList topList
	{
		get
		{
			// Returns a read-only copy, so later changes to the dictionary do not show in it.
			return _topList.Values.ToList().AsReadOnly();
		}
	}
	static public IList opponents
	{
		get
		{
			// count1 is the cap for each power group; the sum count1 + count2 caps the whole
			// result at 8.
			int count1 = 4, count2 = 4;
			int index = 0;
			var stronger = new List<Player>();	// opponents1 - power is higher
			var weaker = new List<Player>(); // opponents2 - power is lower
			var lstTmp = new List<Player>();
			foreach (var pair in _opponents)
			{
				if (IsOpponentAvailable(pair.Key))
				{
					if (pair.Value.power > power)
						stronger.Add(pair.Value);
					else
						weaker.Add(pair.Value);
				}
			}
			// Extra players are removed at random and kept in lstTmp so they can refill a short
			// group later.
			while (stronger.Count > count1)
			{
				lstTmp.Add(stronger[index = UnityEngine.Random.Range(0, stronger.Count)]);
				stronger.RemoveAt(index);
			}
			while (weaker.Count > count1)
			{
				lstTmp.Add(weaker[index = UnityEngine.Random.Range(0, weaker.Count)]);
				weaker.RemoveAt(index);
			}
			// Refills from the removed players in removal order. Example: 6 stronger and 2 weaker
			// gives 4 + 2 = 6 after trimming, so both removed stronger players return, giving 6
			// stronger and 2 weaker.
			while (stronger.Count + weaker.Count < count1 + count2 && lstTmp.Count > 0)
			{
				if (lstTmp[0].power > power)
					stronger.Add(lstTmp[0]);
				else
					weaker.Add(lstTmp[0]);
				lstTmp.RemoveAt(0);
			}
			// Stronger opponents come first, then weaker ones; each call can return a different
			// random selection.
			return stronger.Concat(weaker).ToList();
		}
	}

	static T GetJson<T>(string key)
	{
		// Parses the json string from the last record again on every call.
		return (CJsonValue.Parse(json)).Get<T>(key);
	}
	static T GetJson<T>(string key, T defaultValue)
	{
		return (CJsonValue.Parse(json)).Get<T>(key, defaultValue);
	}

	static bool IsOpponentAvailable(long opponentId)
	{
		string key = string.Format("opp_round_{0}",  opponentId);
		// Example: totalRound 12 with opp_round_X 9 gives 3 < 5, so X is unavailable; 7 gives 5
		// and X is offered. A missing key defaults to -5, so at totalRound 0 the gap is 5 and the
		// opponent is available.
		return totalRound - GetJson<int>(key, -coolDownRounds) >= coolDownRounds;
	}

	/// <summary>
	/// Clears the lists and counters but leaves period, lastRoundEnd and json unchanged.
	/// </summary>
	static public void Reset()
	{
		_topList = _topList ?? new Dictionary<long, Player>();
		_opponents = _opponents ?? new Dictionary<long, Player>();
		_topList.Clear();
		_opponents.Clear();
		lastRoundStart = DateTimeOffset.MinValue;
		rank = totalRound = dailyRound = score = 0;
	}

	static public string Dump()
	{
		return string.Format("\n[Record]: {0}\n[TopList]: {1}\n[Opponents]: {2}",
							 DumpRecord(), DumpTopList(), DumpOpponents());
	}

	static public string DumpRecord()
	{
		return string.Format("period: {0}, lastRoundStart: {1}, lastRoundStart: {2}, dailyRound: {3}, totalRound: {4}, winCombo: {5}, score: {6}, rank: {7}",
			period, lastRoundStart, lastRoundEnd, dailyRound, totalRound, winCombo, score, rank);
	}

	static public string DumpTopList()
	{
		var builder = new StringBuilder();
		foreach (var item in topList)
			builder.AppendLine(item.ToString());
		return builder.ToString();
	}

	/// <summary>
	/// With all true, lists every stored opponent; with false, lists one random available
	/// selection.
	/// </summary>
	static public string DumpOpponents(bool all = true)
	{
		var builder = new StringBuilder();
		IList list = all ? _opponents.Values.ToList() : opponents;
		foreach (var item in list)
			builder.AppendLine(item.ToString());
		return builder.ToString();
	}

	static public void GetData(Action<bool, string> callback = null)
	{
		// The reset happens before the request, so the lists stay empty if the reply fails the
		// check below.
		Reset();

		GameApp.Instance.MsgHandler.Send("pvp/get", null, (json) => {
			bool result = false;
			string msg = "unknown";

			CJsonValue jsonValue = new CJsonValue(json);
			object objRecord = jsonValue["pvp_record"];
			var topList = jsonValue["top_list"] as IList;
			var opps = jsonValue["opponents"] as IList;

			// Element 0 of each list holds the players and element 1 holds the cards. Cards are
			// read first into one shared dictionary because ReadPlayer looks players' cards up in
			// it.
			if (objRecord != null && topList.Count > 1 && opps.Count > 1) {
				var cards = new Dictionary<string, Card>();
				ReadRecord(new CJsonValue(objRecord));
				ReadCard(new JsonTable(topList[1] as List<object>), ref cards);
				ReadCard(new JsonTable(opps[1] as List<object>), ref cards);
				ReadPlayer(new JsonTable(topList[0] as List<object>), cards, ref _topList);
				ReadPlayer(new JsonTable(opps[0] as List<object>), cards, ref _opponents);
				result = true;
				msg = "ok";
			} else {
				Debug.LogWarning("Pvp.GetPvpData() fail");
			}
			if (callback != null)
				callback(result, msg);
		}, true);
	}

	static public void StartRound(long opponentId, Action<bool, string> callback = null)
	{
		// Cleared first, so an unknown id leaves no opponent selected.
		opponent = null;
		Player op;
		// The top list is searched first; an id found in both lists uses the top-list entry.
		if (_topList.TryGetValue(opponentId, out op) ||
			_opponents.TryGetValue(opponentId, out op))
		{
			opponent = op;
			var data = new { opponentId, power = Pvp.power, opppower = opponent.power,};
			
			GameApp.Instance.MsgHandler.Send("pvp/start_round", data, (json) => {
				CJsonValue jsonValue = new CJsonValue(json);
				ReadRecord(new CJsonValue(jsonValue["pvp_record"]));
				// The callback runs before active is set and before the scene load starts.
				if (callback != null)
					callback(jsonValue.Get<bool>("result"), jsonValue.Get<string>("msg"));

				if (jsonValue.Get<bool>("result"))
				{
					active = true;

					CrossSceneDataModel.Instance.objectTable["BattleData"]= new BattleInputData()
					{
						LevelID = PvpArena.levelId,
					};

					// The scene load is passed as a callback and runs after the loading texture is
					// set up.
					CommonData.SetLoadingTexture(() => { Application.LoadLevel("FightingPage"); }, false);
				}
			}, true);
		}
		else
		{
			if (callback != null)
				callback(false, "opponent");
		}
	}

	static public void EndRound(bool win, Action<bool, string> callback = null)
	{
		// Sends the period from the most recent record.
		var data = new { win = win, period = period,};
		GameApp.Instance.MsgHandler.Send("pvp/end_round", data, (json) => {
			CJsonValue jsonValue = new CJsonValue(json);
			ReadRecord(new CJsonValue(jsonValue["pvp_record"]));
			if (callback != null)
				callback(jsonValue.Get<bool>("result"), jsonValue.Get<string>("msg"));
			
			// Cleared whatever the server result, after the callback has run.
			active = false;
		}, true);
	}

	static void ReadRecord(CJsonValue jsonRecord)
	{
		if (jsonRecord == null)
			return;
		period = jsonRecord.Get<string>("period");
		DateTimeOffset temp;
		// If parsing fails, the earlier value is kept; after Reset, that is MinValue for the start
		// time.
		if (DateTimeOffset.TryParse(jsonRecord.Get<string>("last_round_start"), out temp))
			lastRoundStart = temp;
		if (DateTimeOffset.TryParse(jsonRecord.Get<string>("last_round_end"), out temp))
			lastRoundEnd = temp;
		dailyRound = jsonRecord.Get<int>("daily_round");
		totalRound = jsonRecord.Get<int>("total_round");
		score = jsonRecord.Get<int>("score");
		// This string holds extra fields read through GetJson, such as win_combo and
		// opp_round_<id>.
		json = jsonRecord.Get<string>("json");
		rank = jsonRecord.Get<int>("rank");
	}
}
