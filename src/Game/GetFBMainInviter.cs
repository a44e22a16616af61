/*
 * Message types for the Facebook invite flows, plus two records built from response JSON.
 * FBInviter and LeaderCard each read their fields from one JSONObject in the constructor. The
 * WebMsg subclasses read a "result" string and, only when it is "OK", turn "inviter" and "cards"
 * into those records. GetFBMainInviter reads one inviter and one card, while GetFBInviter and
 * GetFBInviteFriendState read arrays of each and index the cards by AccountID.
 */
using System.Collections.Generic;
using GLib;

namespace Game
{
    public class FBInviter
    {

        /// <summary>
        /// Only "rewardedstatus" is checked for presence; every other GetField result is used
        /// without a null check. Numbers are read as the long .l value and cast to int unchecked,
        /// so 4294967297 would become 1.
        /// </summary>
        public FBInviter(JSONObject jobj)
        {
            // DateTime.Parse uses the current culture, so "AliveTime" must be in a format that
            // culture accepts, or FormatException is thrown.
            AliveTime = System.DateTime.Parse(jobj.GetField("AliveTime").str);
            Name = jobj.GetField("Name").str;
            Lv = (int)(jobj.GetField("Level").l);
            FBID = jobj.GetField("fbid").str;
            GameID = (int)(jobj.GetField("id").l);
            Pow = (int)(jobj.GetField("PvpPower").l);
            // When the key is absent, RewardState keeps its default of 0.
            if (jobj.HasField("rewardedstatus"))
                RewardState = (int)(jobj.GetField("rewardedstatus").l);
        }
        public System.DateTime AliveTime;
        public string Name = string.Empty;
        public int Lv;
        public string FBID = string.Empty;
        public int GameID;
        public int Pow;
        public int RewardState;
    }
    public class LeaderCard
    {
        public int AccountID;
        public string CardID = string.Empty;
        public int InfoID;
        public int SurpassTimes;
        public int Level;
        /// <summary>
        /// Follows the same pattern as FBInviter: all five keys are read without checks, and longs
        /// are cast to int.
        /// </summary>
        public LeaderCard(JSONObject jobj)
        {
            AccountID = (int)(jobj.GetField("AccountID").l);
            CardID = jobj.GetField("CardID").str;
            InfoID = (int)(jobj.GetField("InfoID").l);
            SurpassTimes = (int)(jobj.GetField("SurpassTimes").l);
            this.Level = (int)(jobj.GetField("Level").l);
        }

    }

    public class GetFBMainInviter : WebMsg
    {

        public bool _result = false;
        public JSONObject _jInviter;
        public JSONObject _jcard;
        public FBInviter _inviterValue;
        public LeaderCard _card;
        public string _serverResult = string.Empty;

        public GetFBMainInviter()
            : base("player/getFBMainInviter", null)
        {
        }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
            }
            else
            {
                // The inviter and card are read only for an exact "OK", so _inviterValue and _card
                // stay null after any other result.
                serializer.Serialize("result", ref _serverResult);

                if (_serverResult == "OK")
                {
                    _result = true;

                    serializer.Serialize("inviter", ref _jInviter);
                    // Here "inviter" is a single object, whereas GetFBInviter reads it as an
                    // array.
                    _inviterValue = new FBInviter(_jInviter);

                    serializer.Serialize("cards", ref _jcard);
                    _card = new LeaderCard(_jcard);
                }

            }
            return true;
        }
    }

    public class GetFBInviter : WebMsg
    {
        public List<FBInviter> _inviterList;
        public Dictionary<int, LeaderCard> _LeaderCardDic;
        public bool _result = false;
        public JSONObject _jInviter;
        public JSONObject _jcard;
        public string _serverResult = string.Empty;
        public GetFBInviter()
            : base("player/getFBInviter", null)
        {
        }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
            }
            else
            {
                // Both collections are recreated on every read, before the result check, so after
                // a non-OK response they are empty rather than null.
                _inviterList = new List<FBInviter>();
                _LeaderCardDic = new Dictionary<int, LeaderCard>();

                serializer.Serialize("result", ref _serverResult);

                if (_serverResult == "OK")
                {
                    _result = true;

                    serializer.Serialize("inviter", ref _jInviter);
                    for (int i = 0; i < _jInviter.list.Count; i++)
                    {
                        _inviterList.Add(new FBInviter(_jInviter.list[i]));
                    }

                    serializer.Serialize("cards", ref _jcard);
                    for (int i = 0; i < _jcard.list.Count; i++)
                    {
                        LeaderCard leader = new LeaderCard(_jcard.list[i]);
                        // Dictionary.Add throws ArgumentException if two cards share an AccountID,
                        // so the response may hold only one card per account.
                        _LeaderCardDic.Add(leader.AccountID, leader);
                    }
                }

            }
            return true;
        }
    }

    public class SetFBRespondingInvitations : WebMsg
    {

        public int _gameID;
        public int _resultNum = 0;
        public bool _result = false;
        public string _fbID = string.Empty;
        public string _serverResult = string.Empty;
        public SetFBRespondingInvitations()
            : base("player/setFBRespondingInvitations", null)
        {
        }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("id", ref _gameID);
                serializer.Serialize("invitefbid", ref _fbID);
            }
            else
            {
                serializer.Serialize("result", ref _serverResult);
                // "resultNum" is read whatever the result string is, while _result still needs an
                // exact "OK".
                serializer.Serialize("resultNum", ref _resultNum);
                if (_serverResult == "OK")
                {
                    _result = true;
                }
            }
            return true;
        }
    }

    public class GetFBInviteFriendState : WebMsg
    {
        public bool _result = false;
        public List<FBInviter> _inviterList;
        public Dictionary<int, LeaderCard> _LeaderCardDic;
        public JSONObject _jInviter;
        public JSONObject _jcard;
        public string _serverResult = string.Empty;
        public GetFBInviteFriendState()
            : base("player/getFBInviteFriendState", null)
        {

        }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
            }
            else
            {
                serializer.Serialize("result", ref _serverResult);
                if (_serverResult == "OK")
                {
                    _result = true;

                    // Unlike GetFBInviter, these collections are created only on "OK", so after
                    // any other result they stay null or keep an earlier read's values.
                    _inviterList = new List<FBInviter>();
                    _LeaderCardDic = new Dictionary<int, LeaderCard>();
                    serializer.Serialize("inviter", ref _jInviter);
                    for (int i = 0; i < _jInviter.list.Count; i++)
                    {
                        _inviterList.Add(new FBInviter(_jInviter.list[i]));
                    }

                    serializer.Serialize("cards", ref _jcard);
                    for (int i = 0; i < _jcard.list.Count; i++)
                    {
                        LeaderCard leader = new LeaderCard(_jcard.list[i]);
                        // As in GetFBInviter, a repeated AccountID makes Dictionary.Add throw.
                        _LeaderCardDic.Add(leader.AccountID, leader);
                    }

                }

            }
            return true;
        }

    }

    public class GetFBFriendInviteReward : WebMsg
    {
        public int _rewardID;
        public int _friendID;
        public bool _result = false;
        public string _serverResult = string.Empty;
        public GetFBFriendInviteReward()
            : base("player/getFBFriendInviteReward", null)
        {
        }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("rewardid", ref _rewardID);
                serializer.Serialize("friendid", ref _friendID);
            }
            else
            {
                serializer.Serialize("result", ref _serverResult);
                if (_serverResult == "OK")
                {
                    _result = true;
                }

            }
            return true;
        }

    }
}
