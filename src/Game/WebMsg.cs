/*
 * Defines the request and response messages for ranked realtime PvP, cross-server PvP,
 * leaderboards, saint level-ups and escort runs. Each message is a WebMsg subclass that passes its
 * endpoint path to the base constructor. Each Serialize override is driven by a GUtJsSerializer:
 * when WriteMode is set it writes request fields, and otherwise it reads response fields into
 * public members that callers read after the round trip. Several readers do more than copy fields:
 * they flatten nested JSON into parallel lists, reparse the raw response text with CJsonValue into
 * JsonTable objects, or build Card objects. Two readers also change shared game state:
 * Pvp.OpponentCardAlbums and the player's SilverCoin total.
 */
using GLib;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace Game
{
    /// <summary>
    /// Reads the realtime ranked battle state and sends no request fields. The state covers season
    /// settings, match records, the player's own leaderboard standing, the ticket count and the
    /// current battle counters.
    /// </summary>
    public class rank_battle_data_realtime : WebMsg
    {
        /// <summary>
        /// Stays -1 unless a non-empty battledata object arrives, so -1 tells callers that no
        /// battle status was read.
        /// </summary>
        public int Onchallenge = -1;
        public JSONObject _record;
        public JSONObject _battledata;
        public JSONObject _seasondata;
        public JSONObject _leaderboarddata;
        public int WinCount;
        public int LoseCount;
        public JSONObject Message;
        /// <summary>
        /// Season number taken from battledata's Message object. It is kept apart from _season,
        /// which comes from seasondata.
        /// </summary>
        public int _MessageseasonID;
        public int _leaderboardRewardID;
        public int _battleRewardID;
        public int _season;
        /// <summary>
        /// Both times are parsed from seasondata strings. DateTimeOffset.TryParse leaves the field
        /// at default(DateTimeOffset) when the text cannot be parsed, and it does not throw.
        /// </summary>
        public DateTimeOffset _startTime;
        public DateTimeOffset _endTime;
        public int _selfclass;
        public int _point;
        public int _rank;
        public int _group;
        public int _ticket;
        /// <summary>
        /// Parallel lists. Entry i of _playerA, _playerB and _Win describes the same record row, so
        /// they must be added to together.
        /// </summary>
        public List<string> _playerA;
        public List<string> _playerB;
        public List<int> _Win;
        public bool _result;

        public rank_battle_data_realtime()
            : base("pvp/rank_battle_data_realtime")
        {
        }
        public override bool Serialize(GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
            }
            else
            {
                // Fresh lists on every read, so a reused instance never mixes record rows from an
                // earlier response.
                _playerA = new List<string>();
                _playerB = new List<string>();
                _Win = new List<int>();
                serializer.Serialize("seasondata", ref _seasondata);
                // Records, leaderboard standing and ticket count are read only when seasondata has
                // keys. With an empty season object those members keep whatever values they held
                // before.
                if (_seasondata.keys.Count > 0)
                {
                    // Values arrive as long (.l) and are narrowed to int, so anything above
                    // int.MaxValue would wrap.
                    _leaderboardRewardID = (int)_seasondata.GetField("LeaderboardRewardID").l;
                    _battleRewardID = (int)_seasondata.GetField("BattleRewardID").l;
                    _season = (int)_seasondata.GetField("Season").l;
                    DateTimeOffset.TryParse(_seasondata.GetField("StartTime").str, out _startTime);
                    DateTimeOffset.TryParse(_seasondata.GetField("EndTime").str, out _endTime);
                    serializer.Serialize("record", ref _record);
                    if (_record.keys.Count > 0)
                    {
                        // Walks the record's child list. Each child must carry Account, Target and
                        // Win. The two account names are hex-encoded UTF-8 and are decoded before
                        // they are stored.
                        for (int i = 0; i < _record.list.Count; i++)
                        {
                            JSONObject js = _record.list[i];
                            _playerA.Add(GUtJsSerializeRead.HexUTF8Decode(js.GetField("Account").str));
                            _playerB.Add(GUtJsSerializeRead.HexUTF8Decode(js.GetField("Target").str));
                            _Win.Add((int)js.GetField("Win").l);
                        }
                    }
                    serializer.Serialize("leaderboarddata", ref _leaderboarddata);
                    if (_leaderboarddata.keys.Count > 0)
                    {
                        _selfclass = (int)_leaderboarddata.GetField("PVPClass").l;
                        _point = (int)_leaderboarddata.GetField("Point").l;
                        _rank = (int)_leaderboarddata.GetField("Rank").l;
                        _group = (int)_leaderboarddata.GetField("PVPGroup").l;
                    }
                    // The ticket count sits inside the season branch, so it is not refreshed when
                    // no season data is present.
                    serializer.Serialize("realtimeticket", ref _ticket);
                }
                // Battledata is read whether or not seasondata had content.
                serializer.Serialize("battledata", ref _battledata);
                if (_battledata.keys.Count > 0)
                {
                    WinCount = (int)_battledata.GetField("WinCount").l;
                    LoseCount = (int)_battledata.GetField("LoseCount").l;
                    Onchallenge = (int)_battledata.GetField("Onchallenge").l;
                    // Message is kept as a raw object for callers. Its Season and BattleRewardID
                    // fields are also extracted below.
                    Message = _battledata.GetField("Message");
                    _MessageseasonID = (int)Message.GetField("Season").l;
                    // Overwrites the BattleRewardID taken from seasondata. When both objects are
                    // present, the Message value is the one left in _battleRewardID.
                    _battleRewardID = (int)Message.GetField("BattleRewardID").l;
                }
                serializer.Serialize("result", ref _result);

            }
            return true;

        }
    }


    /// <summary>
    /// Buys a realtime ranked ticket. The amount to spend goes out, and the player's gold total
    /// comes back.
    /// </summary>
    public class rank_battle_buytick_realtime : WebMsg
    {
        public bool _result;
        public int _spendmoney;
        public int _nowGold;


        public rank_battle_buytick_realtime()
            : base("pvp/rank_battle_buytick_realtime")
        {
        }
        public override bool Serialize(GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                // _spendmoney must be set before the request is serialized, because it is the only
                // field sent.
                serializer.Serialize("spendmoney", ref _spendmoney);
            }
            else
            {
                // Only the gold total is read from the response. _result is not filled by this
                // reader.
                serializer.Serialize("gold", ref _nowGold);
            }
            return true;

        }
    }

    /// <summary>
    /// Carries no fields in either direction. Only the endpoint path given to the base constructor
    /// sets it apart from the other messages.
    /// </summary>
    public class checknetwork : WebMsg
    {
        public checknetwork()
            : base("player/checknetwork")
        {
        }
        public override bool Serialize(GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {

            }
            else
            {

            }
            return true;

        }
    }

    /// <summary>
    /// Reads cross-server PvP player, season and rank data as raw JSON objects for callers to
    /// interpret. Nothing is sent.
    /// </summary>
    public class cross_pvp_get_data : WebMsg
    {
        public JSONObject _player_data;
        public JSONObject _season_data;
        public JSONObject _rank_data;
        public bool _result;
        public string _msg;
        public cross_pvp_get_data() : base("crossserver/pvp_get_data") { }
        public override bool Serialize(GUtJsSerializer serializer)
        {
            if (!serializer.WriteMode)
            {
                serializer.Serialize("result", ref _result);
                serializer.Serialize("msg", ref _msg);
                serializer.Serialize("player_data", ref _player_data);
                serializer.Serialize("season_data", ref _season_data);
                serializer.Serialize("rank_data", ref _rank_data);
            }
            return true;
        }
    }

    /// <summary>
    /// Saves the cross-server battle formation: a power value plus two lists of card ids.
    /// </summary>
    public class cross_pvp_save_group : WebMsg
    {
        public long power;
        public List<string> for_card_ids = new List<string>();
        public List<string> rea_card_ids = new List<string>();
        public bool _result;
        public string _msg;
        public cross_pvp_save_group() : base("crossserver/pvp_save_group") { }
        public override bool Serialize(GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("power", ref power);
                // Each id list is built into a JSON array, and the array's text is then sent as a
                // string field rather than as a nested array. An empty list still sends the text
                // of an empty array.
                JSONObject js_obj_for = new JSONObject(JSONObject.Type.ARRAY);
                for (int i = 0; i < for_card_ids.Count; i++)
                {
                    js_obj_for.AddField(for_card_ids[i]);
                }
                string arr_for = js_obj_for.ToString();
                serializer.Serialize("for_card_ids", ref arr_for);
                // Same encoding as the first list, applied to rea_card_ids under its own key.
                JSONObject js_obj_rea = new JSONObject(JSONObject.Type.ARRAY);
                for (int i = 0; i < rea_card_ids.Count; i++)
                {
                    js_obj_rea.AddField(rea_card_ids[i]);
                }
                string arr_rea = js_obj_rea.ToString();
                serializer.Serialize("rea_card_ids", ref arr_rea);
            }
            else
            {
                serializer.Serialize("result", ref _result);
                serializer.Serialize("msg", ref _msg);
            }
            return true;
        }
    }

    /// <summary>
    /// Asks for a cross-server opponent and sends the player's current power. search_no_target
    /// reports whether the server found nobody. The target's data, battle group and cards are kept
    /// as raw JSON.
    /// </summary>
    public class cross_pvp_challenge : WebMsg
    {
        public int update_power;
        public JSONObject _target_data;
        public JSONObject _target_battle_group;
        public JSONObject _target_cards;
        public bool search_no_target;
        public bool _result;
        public string _msg;
        public cross_pvp_challenge() : base("crossserver/pvp_challenge") { }
        public override bool Serialize(GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("update_power", ref update_power);
            }
            else
            {
                serializer.Serialize("result", ref _result);
                serializer.Serialize("msg", ref _msg);
                serializer.Serialize("search_no_target", ref search_no_target);
                serializer.Serialize("target_data", ref _target_data);
                serializer.Serialize("target_battle_group", ref _target_battle_group);
                serializer.Serialize("target_cards", ref _target_cards);
            }
            return true;
        }
    }

    /// <summary>
    /// Reports a cross-server battle outcome through win. It reads back the player's updated
    /// leaderboard entry and the daily count.
    /// </summary>
    public class cross_pvp_result : WebMsg
    {
        public int win;
        public int daily_count;
        public JSONObject _self_leaderboard;
        public bool _result;
        public string _msg;
        public cross_pvp_result() : base("crossserver/pvp_result") { }
        public override bool Serialize(GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("win", ref win);
            }
            else
            {
                serializer.Serialize("result", ref _result);
                serializer.Serialize("msg", ref _msg);
                serializer.Serialize("self_leaderboard", ref _self_leaderboard);
                serializer.Serialize("daily_count", ref daily_count);
            }
            return true;
        }
    }

    /// <summary>
    /// Gives up the current cross-server battle. Only the result flag and message are read.
    /// </summary>
    public class cross_pvp_give_up : WebMsg
    {
        public bool _result;
        public string _msg;
        public cross_pvp_give_up() : base("crossserver/pvp_give_up") { }
        public override bool Serialize(GUtJsSerializer serializer)
        {
            if (!serializer.WriteMode)
            {
                serializer.Serialize("result", ref _result);
                serializer.Serialize("msg", ref _msg);
            }
            return true;
        }
    }

    /// <summary>
    /// Reads cross-server leaderboard rows and the player's own entry as raw JSON. _is_now is taken
    /// as the server sends it.
    /// </summary>
    public class cross_pvp_get_leaderboard_data : WebMsg
    {
        public JSONObject _leaderboard_data;
        public JSONObject _self_data;
        public bool _is_now;
        public bool _result;
        public string _msg;
        public cross_pvp_get_leaderboard_data() : base("crossserver/pvp_get_leaderboard_data") { }
        public override bool Serialize(GUtJsSerializer serializer)
        {
            if (!serializer.WriteMode)
            {
                serializer.Serialize("result", ref _result);
                serializer.Serialize("msg", ref _msg);
                serializer.Serialize("is_now", ref _is_now);
                serializer.Serialize("leaderboard_data", ref _leaderboard_data);
                serializer.Serialize("self_data", ref _self_data);
            }
            return true;
        }
    }

    /// <summary>
    /// Claims a daily activity reward by sending active_count. It reads the reward data and the
    /// active_reward value.
    /// </summary>
    public class cross_pvp_get_daily_active_reward : WebMsg
    {
        public int active_count;
        public JSONObject _reward_data;
        public int _active_reward;
        public bool _result;
        public string _msg;
        public cross_pvp_get_daily_active_reward() : base("crossserver/pvp_get_daily_active_reward") { }
        public override bool Serialize(GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("active_count", ref active_count);
            }
            else
            {
                serializer.Serialize("result", ref _result);
                serializer.Serialize("msg", ref _msg);
                serializer.Serialize("reward_data", ref _reward_data);
                serializer.Serialize("active_reward", ref _active_reward);
            }
            return true;
        }
    }

    /// <summary>
    /// Buys an extra cross-server attempt and reads back the resulting buy_count.
    /// </summary>
    public class cross_pvp_buy_count : WebMsg
    {
        public int _buy_count;
        public bool _result;
        public string _msg;
        public cross_pvp_buy_count() : base("crossserver/pvp_buy_count") { }
        public override bool Serialize(GUtJsSerializer serializer)
        {
            if (!serializer.WriteMode)
            {
                serializer.Serialize("result", ref _result);
                serializer.Serialize("msg", ref _msg);
                serializer.Serialize("buy_count", ref _buy_count);
            }
            return true;
        }
    }

    /// <summary>
    /// Fetches a realtime ranked leaderboard. _type picks both what is requested and how the
    /// response is split: 0 fills the player lists, and any other value fills the guild list.
    /// </summary>
    public class rank_battle_leaderboard_realtime : WebMsg
    {
        public int _type;
        public JSONObject _leaderboarddata;
        public JSONObject _playernamecard;
        public JSONObject _guild;
        public JSONObject _selfrankdata;
        public bool _result;
        /// <summary>
        /// _point, _rank, _playernamecard and _guild are overwritten per row inside the loops.
        /// After a read they hold the last row's values.
        /// </summary>
        public long _id;
        public int _point;
        public int _classrank;
        public int _rank;
        public int _guildid;
        public int _selfclass;
        public int _selfrank;
        public int _selfrankpoint;
        /// <summary>
        /// Parallel lists. Index i in PointList and RankList lines up with index i in either the
        /// player lists or GuildList, for the same leaderboard row.
        /// </summary>
        public List<int> PointList = new List<int>();
        public List<int> RankList = new List<int>();
        public List<int> LevelList = new List<int>();
        public List<string> NameList = new List<string>();
        public List<int> PvpPowerList = new List<int>();
        public List<JSONObject> LeaderList = new List<JSONObject>();
        public List<JSONObject> PlayerNameCardList = new List<JSONObject>();
        public List<JSONObject> GuildList = new List<JSONObject>();


        public rank_battle_leaderboard_realtime()
            : base("pvp/rank_battle_leaderboard_realtime")
        {
        }
        public override bool Serialize(GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("type", ref _type);
            }
            else
            {
                serializer.Serialize("result", ref _result);
                serializer.Serialize("leaderboarddata", ref _leaderboarddata);

                // A null or empty leaderboarddata skips everything below. Self rank data and all
                // lists then keep their contents from any earlier read.
                if (_leaderboarddata != null && _leaderboarddata.list.Count > 0)
                {
                    serializer.Serialize("selfrankdata", ref _selfrankdata);
                    // Self rank and points are taken only when selfrankdata has keys.
                    if (_selfrankdata.keys.Count > 0)
                    {
                        _selfrank = (int)_selfrankdata.GetField("selfrank").l;
                        _selfrankpoint = (int)_selfrankdata.GetField("selfrankpoint").l;
                    }

                    // _type is the value set for the request, so the same instance must be used
                    // for the write and the read, or rows are parsed in the wrong shape.
                    if (_type == 0)
                    {
                        int Level = 0;
                        string Name = string.Empty;
                        int PvpPower = 0;
                        // Cleared before filling so every list matches this response only.
                        // LeaderList and PlayerNameCardList keep whole JSON objects for callers.
                        PointList.Clear();
                        RankList.Clear();
                        LevelList.Clear();
                        NameList.Clear();
                        PvpPowerList.Clear();
                        LeaderList.Clear();
                        PlayerNameCardList.Clear();
                        for (int i = 0; i < _leaderboarddata.list.Count; i++)
                        {
                            JSONObject jsobeject = _leaderboarddata.list[i];
                            _point = (int)jsobeject.GetField("point").l;
                            _rank = (int)jsobeject.GetField("rank").l;
                            // Each player row must carry a playernamecard object holding level,
                            // leader, name and pvppower.
                            _playernamecard = jsobeject.GetField("playernamecard");
                            Level = (int)_playernamecard.GetField("level").l;
                            JSONObject LeaderCard = _playernamecard.GetField("leader");
                            // The name is stored as received, without the hex UTF-8 decoding
                            // applied to names in the escort and ranked-record readers.
                            Name = _playernamecard.GetField("name").str;
                            PvpPower = (int)_playernamecard.GetField("pvppower").l;
                            PointList.Add(_point);
                            RankList.Add(_rank);
                            LevelList.Add(Level);
                            NameList.Add(Name);
                            PvpPowerList.Add(PvpPower);
                            LeaderList.Add(LeaderCard);
                            PlayerNameCardList.Add(_playernamecard);
                        }
                    }
                    else
                    {
                        // The guild branch clears only the point, rank and guild lists. The
                        // player-only lists keep what an earlier type 0 read left in them.
                        PointList.Clear();
                        RankList.Clear();
                        GuildList.Clear();
                        for (int i = 0; i < _leaderboarddata.list.Count; i++)
                        {
                            JSONObject jsobeject = _leaderboarddata.list[i];
                            _point = (int)jsobeject.GetField("point").l;
                            _rank = (int)jsobeject.GetField("rank").l;
                            _guild = jsobeject.GetField("guild");
                            PointList.Add(_point);
                            RankList.Add(_rank);
                            GuildList.Add(_guild);
                        }
                    }

                }
            }
            return true;
        }
    }

    /// <summary>
    /// Asks whether the realtime ranked season activity is running and reads back onactivity.
    /// </summary>
    public class rank_battle_seasondata_realtime : WebMsg
    {
        public bool _result;
        public bool _onActivity;

        public rank_battle_seasondata_realtime()
            : base("pvp/rank_battle_seasondata_realtime")
        {
        }
        public override bool Serialize(GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
            }
            else
            {
                serializer.Serialize("result", ref _result);
                serializer.Serialize("onactivity", ref _onActivity);
            }
            return true;

        }
    }

    /// <summary>
    /// Challenges one opponent by id. The contact info comes back as JSON text and is parsed here.
    /// </summary>
    public class rank_battle_challenge_realtime_player_vs_player : WebMsg
    {
        public long _opponent_id;
        public JSONObject _contactInfo;
        public bool _result;

        public rank_battle_challenge_realtime_player_vs_player()
            : base("pvp/rank_battle_challenge_realtime_player_vs_player")
        {
        }
        public override bool Serialize(GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("opponent_id", ref _opponent_id);
            }
            else
            {
                // Starts as the text null. Only an empty string from the server skips building
                // _contactInfo, so any other text, including null, is handed to the JSONObject
                // constructor.
                string strContactInfo = "null";
                serializer.Serialize("contactInfo", ref strContactInfo);
                if (strContactInfo != string.Empty)
                {
                    _contactInfo = new JSONObject(strContactInfo, true);
                }
                serializer.Serialize("result", ref _result);
            }
            return true;

        }
    }

    /// <summary>
    /// Requests a player leaderboard of the given type and keeps the rows and the player's leader
    /// entry as raw JSON.
    /// </summary>
    public class get_player_leaderboard_data : WebMsg
    {
        public int _type;
        public JSONObject _leaderboarddata;
        public JSONObject _playerleader;
        public bool _result;

        public get_player_leaderboard_data()
            : base("pvp/get_player_leaderboard_data")
        {
        }
        public override bool Serialize(GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {

                serializer.Serialize("type", ref _type);
            }
            else
            {
                serializer.Serialize("leaderboarddata", ref _leaderboarddata);
                serializer.Serialize("playerleader", ref _playerleader);
                serializer.Serialize("result", ref _result);
            }
            return true;

        }
    }

    /// <summary>
    /// Same shape as the player leaderboard message, except that it is keyed by pvp_type and uses a
    /// different endpoint.
    /// </summary>
    public class get_pvp_leaderboard_data : WebMsg
    {
        public int _pvp_type;
        public JSONObject _leaderboarddata;
        public JSONObject _playerleader;
        public bool _result;

        public get_pvp_leaderboard_data()
            : base("pvp/get_pvp_leaderboard_data")
        {
        }
        public override bool Serialize(GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {

                serializer.Serialize("pvp_type", ref _pvp_type);
            }
            else
            {
                serializer.Serialize("leaderboarddata", ref _leaderboarddata);
                serializer.Serialize("playerleader", ref _playerleader);
                serializer.Serialize("result", ref _result);
            }
            return true;

        }
    }

    /// <summary>
    /// Reads the realtime battle restriction table into a map from each restriction name to its
    /// list of numbers.
    /// </summary>
    public class get_pvp_realtime_battle_restrict : WebMsg
    {
        public JSONObject js_obj;
        public Dictionary<string, List<long>> _restrict_list;
        public bool _result;

        public get_pvp_realtime_battle_restrict()
            : base("pvp/get_pvp_realtime_battle_restrict")
        {
        }
        public override bool Serialize(GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
            }
            else
            {
                // Expected shape: element 0 is a header array of string names, and every later
                // element is a row of numbers in header order.
                serializer.Serialize("player_restrict_list", ref js_obj);
                serializer.Serialize("result", ref _result);
                _restrict_list = new Dictionary<string, List<long>>();
                // Takes the header and removes it from js_obj, so js_obj.list then holds only the
                // rows. Callers reading js_obj afterwards see no header.
                JSONObject pvpListObj = js_obj.list[0];
                js_obj.list.RemoveAt(0);
                List<string> tmpList = new List<string>();
                for (int i = 0; i < pvpListObj.list.Count; i++)
                {
                    // Dictionary.Add throws ArgumentException if the header repeats a name.
                    _restrict_list.Add(pvpListObj[i].str, new List<long>());
                    tmpList.Add(pvpListObj[i].str);
                }
                // Transposes rows into per-name columns. Header ["a","b"] with rows [1,2] and
                // [3,4] gives a → [1,3] and b → [2,4]. Every row needs at least as many numbers as
                // the header has names.
                for (int i = 0; i < js_obj.list.Count; i++)
                {
                    JSONObject tmpObj = js_obj.list[i];
                    for (int j = 0; j < tmpList.Count; j++)
                    {
                        _restrict_list[tmpList[j]].Add(tmpObj.list[j].l);
                    }
                }
            }
            return true;

        }
    }

    /// <summary>
    /// Requests a guild leaderboard for a guild id and type. It keeps the rows and the guild flag
    /// as raw JSON.
    /// </summary>
    public class get_guild_leaderboard_data : WebMsg
    {

        public int _guild_id;
        public int _type;
        public JSONObject _leaderboarddata;
        public JSONObject _guildflag;
        public bool _result;

        public get_guild_leaderboard_data()
            : base("pvp/get_guild_leaderboard_data")
        {
        }
        public override bool Serialize(GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("guild_id", ref _guild_id);
                serializer.Serialize("type", ref _type);
            }
            else
            {
                serializer.Serialize("leaderboarddata", ref _leaderboarddata);
                serializer.Serialize("guildflag", ref _guildflag);
                serializer.Serialize("result", ref _result);
            }
            return true;

        }
    }

    /// <summary>
    /// Asks the server to check a saint level-up. It sends the current experience, the current
    /// level and the one-key flag, and reads back the outcome and the level reached.
    /// </summary>
    public class CheckMilitarySaintLevelUpMsg : WebMsg
    {
        public int m_exp;
        public int m_saintLevel;
        public bool m_onekey;
        public int m_afterLevel;
        public bool m_Result;
        public bool m_maxLevel;
        /// <summary>
        /// Error texts default to empty so callers can test them even when the response omits them.
        /// </summary>
        public string m_gameExc = string.Empty;
        public string m_exception = string.Empty;

        public CheckMilitarySaintLevelUpMsg()
            : base("player/checkSaintLevelUp")
        {
        }
        public override bool Serialize(GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("saint_exp", ref m_exp);
                serializer.Serialize("saint_level", ref m_saintLevel);
                serializer.Serialize("one_key", ref m_onekey);
            }
            else
            {
                serializer.Serialize("result", ref m_Result);
                serializer.Serialize("afterLevel", ref m_afterLevel);
                serializer.Serialize("gameExc", ref m_gameExc);
                serializer.Serialize("exception", ref m_exception);
                serializer.Serialize("maxLevel", ref m_maxLevel);
            }

            return true;

        }
    }

    /// <summary>
    /// Reads the player's escort state: finish flag, use count, both sides' card tables and the
    /// optional helper who granted a buff.
    /// </summary>
    public class get_escort_data : WebMsg
    {
        public bool _result;
        public int _isFinish;
        public JSONObject _escortdata;
        public JsonTable _selfJsonTable;
        public JsonTable _enemyJsonTable;
        /// <summary>
        /// Initialised to -1, and this reader never sets it.
        /// </summary>
        public int _count = -1;
        public int _useCount;
        public int _buffAccountID;
        public string _buffPlayerName = string.Empty;
        public string _buffGuildName = string.Empty;
        public Card _buffCard;

        public get_escort_data()
            : base("pvp/get_escort_data")
        {
        }
        public override bool Serialize(GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {

            }
            else
            {
                serializer.Serialize("result", ref _result);
                serializer.Serialize("isfinish", ref _isFinish);
                serializer.Serialize("usecount", ref _useCount);

                // The whole response text is reparsed with CJsonValue so escortdata can be read as
                // plain lists for JsonTable. Element 0 becomes the player's table and element 1
                // the enemy's, so the array needs at least two entries.
                CJsonValue js = new CJsonValue(serializer.JsonData.ToString());
                IList escortData = js["escortdata"] as IList;
                _selfJsonTable = new JsonTable(escortData[0] as List<object>);
                _enemyJsonTable = new JsonTable(escortData[1] as List<object>);

                // buffuser is optional. json starts null, and only a non-empty object replaces the
                // buff fields, which otherwise keep their previous values.
                JSONObject json = null;
                serializer.Serialize("buffuser", ref json);
                if (json != null && json.keys.Count > 0)
                {
                    _buffAccountID = (int)json.GetField("accountid").l;
                    // The helper's leader card is built with jsObjToCardUseTotem. The player and
                    // guild names are hex-encoded UTF-8 and are decoded here.
                    _buffCard = new Card().jsObjToCardUseTotem(json.GetField("leader"));
                    _buffPlayerName = GUtJsSerializeRead.HexUTF8Decode(json.GetField("name").str);
                    _buffGuildName = GUtJsSerializeRead.HexUTF8Decode(json.GetField("guildname").str);
                }
            }
            return true;

        }
    }

    /// <summary>
    /// Rolls the escort car type and reads back the count along with the chosen type.
    /// </summary>
    public class get_escort_randomcar : WebMsg
    {
        public bool _result;
        public int _count;
        public int _cartype;

        public get_escort_randomcar()
            : base("pvp/get_escort_randomcar")
        {
        }
        public override bool Serialize(GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {

            }
            else
            {
                serializer.Serialize("result", ref _result);
                serializer.Serialize("count", ref _count);
                serializer.Serialize("cartype", ref _cartype);
            }
            return true;

        }
    }

    /// <summary>
    /// Sends the escort sp setting, already formatted as a string in _spcount, and reads only the
    /// result.
    /// </summary>
    public class set_escort_sp : WebMsg
    {
        public bool _result;
        public string _spcount = string.Empty;

        public set_escort_sp()
            : base("pvp/set_escort_sp")
        {
        }
        public override bool Serialize(GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("spcount", ref _spcount);
            }
            else
            {
                serializer.Serialize("result", ref _result);
            }
            return true;

        }
    }

    /// <summary>
    /// Starts an escort run. It sends either a layout of several groups or a single card list, and
    /// it reads back the result and an error code.
    /// </summary>
    public class set_escort_start : WebMsg
    {
        public bool _result;
        public int _error;
        public List<int> m_spCount;
        public int m_GroupID;
        public List<string> m_CardIDs;
        public int _Power;
        public List<int> _PowerList;
        /// <summary>
        /// Maps a group key to the card ids in that group. When set, it selects group mode in the
        /// request.
        /// </summary>
        public Dictionary<int, List<string>> m_GroupData;

        public FormCardGroupResult m_Result = FormCardGroupResult.Unknown;

        public set_escort_start()
            : base("pvp/set_escort_start")
        {
        }
        public override bool Serialize(GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("groupID", ref m_GroupID);
                // Group mode takes precedence: with m_GroupData set, m_CardIDs, _Power and
                // m_spCount are not sent. With neither set, only groupID goes out.
                if (m_GroupData != null)
                {
                    JSONObject jsGroup = new JSONObject(JSONObject.Type.OBJECT);
                    foreach (var item in m_GroupData)
                    {
                        JSONObject jsIDList = new JSONObject(JSONObject.Type.ARRAY);
                        item.Value.ForEach(x => jsIDList.AddField(x));
                        // Integer keys become string field names, so {2: ["a","b"]} is sent as
                        // groupList {"2": ["a","b"]}.
                        jsGroup.AddField(item.Key.ToString(), jsIDList);
                    }
                    serializer.Serialize("groupList", ref jsGroup);

                    // powerlist is sent even when _PowerList is null, as an empty array.
                    JSONObject jsPowerList = new JSONObject(JSONObject.Type.ARRAY);
                    if (_PowerList != null)
                    {
                        _PowerList.ForEach(x => jsPowerList.AddField(x));
                    }

                    serializer.Serialize("powerlist", ref jsPowerList);
                }
                else if (m_CardIDs != null)
                {
                    JSONObject jsIDList = new JSONObject(JSONObject.Type.ARRAY);
                    if (m_CardIDs != null)
                    {
                        m_CardIDs.ForEach(x => jsIDList.AddField(x));
                    }
                    serializer.Serialize("cardlist", ref jsIDList);
                    serializer.Serialize("power", ref _Power);


                    // The array variable is rebuilt for the sp counts. A null m_spCount sends an
                    // empty spcountlist.
                    jsIDList = new JSONObject(JSONObject.Type.ARRAY);
                    if (m_spCount != null)
                    {
                        m_spCount.ForEach(x => jsIDList.AddField(x));
                    }
                    serializer.Serialize("spcountlist", ref jsIDList);
                }
            }
            else
            {
                serializer.Serialize("result", ref _result);
                serializer.Serialize("error", ref _error);
            }
            return true;

        }
    }

    /// <summary>
    /// Collects an escort car's reward: a silver amount plus item cards.
    /// </summary>
    public class get_escort_car_reward : WebMsg
    {
        public bool _result;
        public int _reward_silvercoin;
        public List<Card> cards;
        public get_escort_car_reward()
            : base("pvp/get_escort_car_reward")
        {
        }
        public override bool Serialize(GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {

            }
            else
            {
                serializer.Serialize("result", ref _result);
                serializer.Serialize("reward_silvercoin", ref _reward_silvercoin);
                // reward_item entries are turned into cards one at a time through one reused
                // reader. Entries for which MsgHelper.SerializeCard returns null are dropped, so
                // cards can be shorter than the reward list.
                JSONObject cardListObj = new JSONObject(JSONObject.Type.ARRAY);
                serializer.Serialize("reward_item", ref cardListObj);
                cards = new List<Card>(cardListObj.list.Count);
                GUtJsSerializeRead jsread = new GUtJsSerializeRead();
                foreach (JSONObject jsObj in cardListObj.list)
                {
                    jsread.JsonData = jsObj;
                    Card card = MsgHelper.SerializeCard(jsread);
                    if (card != null)
                    {
                        cards.Add(card);
                    }
                }
            }
            return true;

        }
    }

    /// <summary>
    /// Attacks another player's escort car with three chosen members and reads back the target's
    /// details and the car's state.
    /// </summary>
    public class set_escort_challenge : WebMsg
    {
        public long _targetid;
        public bool _result;
        public JsonTable _enemyJsonTable;
        public int _targetSaintLevel;
        public string _targetName = string.Empty;
        public int _targetPower;
        public int _targetLevel;
        /// <summary>
        /// Three slots, filled from Member0 to Member2 of the target on a successful read.
        /// </summary>
        public string[] _targetMemberID = new string[] { string.Empty, string.Empty, string.Empty };
        public string _targetSecurityPersonnel = string.Empty;
        public string _member0 = string.Empty;
        public string _member1 = string.Empty;
        public string _member2 = string.Empty;
        public int _buffCount;
        public int _carHp;
        public int _maxCarHp;
        public int _carType;

        public set_escort_challenge()
            : base("pvp/set_escort_challenge")
        {
        }
        public override bool Serialize(GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("targetid", ref _targetid);
                serializer.Serialize("member0", ref _member0);
                serializer.Serialize("member1", ref _member1);
                serializer.Serialize("member2", ref _member2);
            }
            else
            {
                serializer.Serialize("result", ref _result);
                // Enemy cards are parsed from the raw response text and copied into the shared
                // Pvp.OpponentCardAlbums, which is cleared first. This runs before _result is
                // checked, so a failed response still replaces that shared collection.
                CJsonValue js = new CJsonValue(serializer.JsonData.ToString());
                _enemyJsonTable = new JsonTable(js["cards"] as List<object>);
                Pvp.OpponentCardAlbums.Clear();
                Pvp.JsonTableToCard(_enemyJsonTable, ref Pvp.OpponentCardAlbums);


                JSONObject _targetjsobj = null;
                serializer.Serialize("target", ref _targetjsobj);
                // Target details, buff count and car stats are read only when the result is true.
                // On failure they keep their previous values.
                if (_result)
                {
                    _targetSaintLevel = (int)_targetjsobj.GetField("SaintLevel").l;
                    _targetName = _targetjsobj.GetField("Name").str;
                    _targetPower = (int)_targetjsobj.GetField("power").l;
                    _targetLevel = (int)_targetjsobj.GetField("Level").l;
                    _targetMemberID[0] = _targetjsobj.GetField("Member0").str;
                    _targetMemberID[1] = _targetjsobj.GetField("Member1").str;
                    _targetMemberID[2] = _targetjsobj.GetField("Member2").str;

                    JSONObject secPer = _targetjsobj.GetField("securitypersonnel");
                    for (int i = 0; i < secPer.list.Count; i++)
                    {
                        // Joins the security personnel numbers with commas: [12,5] becomes "12,5".
                        // The text is appended to the field's current value, which starts empty.
                        _targetSecurityPersonnel = _targetSecurityPersonnel + secPer.list[i].l.ToString() + (i < secPer.list.Count - 1 ? "," : string.Empty);
                    }

                    serializer.Serialize("usecount", ref _buffCount);

                    serializer.Serialize("carhp", ref _carHp);
                    serializer.Serialize("maxcarhp", ref _maxCarHp);
                    serializer.Serialize("cartype", ref _carType);
                }
            }
            return true;

        }
    }

    /// <summary>
    /// Reports the damage dealt in an escort challenge along with the members and buff use count.
    /// It reads back silver and item rewards.
    /// </summary>
    public class get_escort_challenge_reward : WebMsg
    {
        public long _targetid;
        public bool _result;
        public int _damage;
        public int _reward_silvercoin;
        public int _buffCount;
        public List<Card> cards;
        public string _member0 = string.Empty;
        public string _member1 = string.Empty;
        public string _member2 = string.Empty;

        public get_escort_challenge_reward()
            : base("pvp/get_escort_challenge_reward")
        {
        }
        public override bool Serialize(GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("targetid", ref _targetid);
                serializer.Serialize("member0", ref _member0);
                serializer.Serialize("member1", ref _member1);
                serializer.Serialize("member2", ref _member2);
                serializer.Serialize("damage", ref _damage);
                serializer.Serialize("usecount", ref _buffCount);
            }
            else
            {
                serializer.Serialize("result", ref _result);
                serializer.Serialize("reward_silvercoin", ref _reward_silvercoin);
                // Reading the response credits the silver straight into the player's global
                // SelfData, so each parse of a response adds the amount again.
                GameApp.Instance.SelfData.SilverCoin += _reward_silvercoin;
                JSONObject cardListObj = new JSONObject(JSONObject.Type.ARRAY);
                serializer.Serialize("reward_item", ref cardListObj);
                cards = new List<Card>(cardListObj.list.Count);
                GUtJsSerializeRead jsread = new GUtJsSerializeRead();
                // Same card conversion as the car reward: null results from
                // MsgHelper.SerializeCard are skipped.
                foreach (JSONObject jsObj in cardListObj.list)
                {
                    jsread.JsonData = jsObj;
                    Card card = MsgHelper.SerializeCard(jsread);
                    if (card != null)
                    {
                        cards.Add(card);
                    }
                }
            }

            return true;

        }
    }

    /// <summary>
    /// Reads the escort challenge record for a target, both as a raw JSONObject and as JsonTable
    /// views built from the reparsed response text.
    /// </summary>
    public class get_escort_challenge_record : WebMsg
    {
        public long _targetid;
        public bool _result;
        public JSONObject _record;
        public JsonTable _recordJTable;
        public JsonTable _cardJTable;

        public get_escort_challenge_record()
            : base("pvp/get_escort_challenge_record")
        {
        }
        public override bool Serialize(GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("targetid", ref _targetid);
            }
            else
            {
                serializer.Serialize("result", ref _result);
                serializer.Serialize("record", ref _record);

                // record and leader are read as lists from the full response text. The leader list
                // becomes the card table alongside the record table.
                CJsonValue js = new CJsonValue(serializer.JsonData.ToString());
                IList recordData = js["record"] as IList;
                IList leader = js["leader"] as IList;
                _recordJTable = new JsonTable(recordData as List<object>);
                _cardJTable = new JsonTable(leader as List<object>);


            }
            return true;

        }
    }

    /// <summary>
    /// Reads the state of the player's attacking cards in escort as raw JSON.
    /// </summary>
    public class get_escort_attack_card_state : WebMsg
    {
        public bool _result;
        public JSONObject _cardstate;

        public get_escort_attack_card_state()
            : base("pvp/get_escort_attack_card_state")
        {
        }
        public override bool Serialize(GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {

            }
            else
            {
                serializer.Serialize("result", ref _result);
                serializer.Serialize("cardstate", ref _cardstate);
            }
            return true;

        }
    }

    /// <summary>
    /// Reads the state of the player's defending cards in escort as raw JSON.
    /// </summary>
    public class get_escort_def_card_state : WebMsg
    {
        public bool _result;
        public JSONObject _cardstate;

        public get_escort_def_card_state()
            : base("pvp/get_escort_def_card_state")
        {
        }
        public override bool Serialize(GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {

            }
            else
            {
                serializer.Serialize("result", ref _result);
                serializer.Serialize("cardstate", ref _cardstate);
            }
            return true;

        }
    }

    /// <summary>
    /// Applies an escort buff and reads the new use count plus the helper who granted it.
    /// </summary>
    public class set_escort_buff : WebMsg
    {
        public bool _result;
        public int _usecount;
        public int _buffAccountID;
        public string _buffPlayerName = string.Empty;
        public string _buffGuildName = string.Empty;
        public Card _buffCard;

        public set_escort_buff()
            : base("pvp/set_escort_buff")
        {
        }
        public override bool Serialize(GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
            }
            else
            {
                serializer.Serialize("result", ref _result);

                JSONObject json = null;
                serializer.Serialize("buffuser", ref json);
                serializer.Serialize("usecount", ref _usecount);
                // As in get_escort_data, the buff helper fields change only when buffuser is a
                // non-empty object. The names are decoded from hex UTF-8.
                if (json != null && json.keys.Count > 0)
                {
                    _buffAccountID = (int)json.GetField("accountid").l;
                    _buffCard = new Card().jsObjToCardUseTotem(json.GetField("leader"));
                    _buffPlayerName = GUtJsSerializeRead.HexUTF8Decode(json.GetField("name").str);
                    _buffGuildName = GUtJsSerializeRead.HexUTF8Decode(json.GetField("guildname").str);
                }
            }
            return true;

        }
    }
}
