/*
 * Defines the guild request messages. Each class passes a guild/ server path to the WebMsg base
 * and serializes in both directions. The WriteMode branch writes the request parameters, and the
 * other branch reads the reply, which usually holds a bool result and an int error code. Guild
 * data, lists and logs are kept as raw JSONObject values in fields such as _jsString, so decoding
 * them is left to the code that sends the message. None of these classes overrides Read or
 * UseJsonValue.
 */
using System.Collections.Generic;
using GLib;

namespace Game
{
    /// <summary>
    /// Sends a guild name to guild/contentguildname and reads back one bool, stored in _isContent.
    /// </summary>
    public class ContentGuildName: WebMsg
    {
        public ContentGuildName()
            : base("guild/contentguildname")
        {
        }

        /// <summary>
        /// Starts false and is set from the reply's "result".
        /// </summary>
        public bool _isContent = false;
        public string _GuildName = string.Empty;

        public override bool Serialize(GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize( "guildname", ref _GuildName);
            }
            else
            {
                serializer.Serialize("result", ref _isContent);
            }
            return true;
        }
    }

    /// <summary>
    /// Creates a guild from a name and three flag parts. The reply carries the result, the new
    /// guild as raw JSON, an error code and a "goldcoin" value.
    /// </summary>
    public class CreateGuild : WebMsg
    {
        public CreateGuild()
            : base("guild/newguild")
        {
        }

        public bool _result = false;
        /// <summary>
        /// The reply's "guild" object, kept unparsed. It is still null before a reply has been
        /// read.
        /// </summary>
        public JSONObject _jsString = null;
        public int _error = 0;
        public Guild _guild;
        /// <summary>
        /// Filled from the reply's "goldcoin" key.
        /// </summary>
        public int _goldcoin = 0;


        /// <summary>
        /// These four strings are sent under "guildname", "flagup", "flagmid" and "flagdown", and
        /// they default to empty if the caller sets none.
        /// </summary>
        public string _guildname = string.Empty;
        public string _flagup = string.Empty;
        public string _flagmid = string.Empty;
        public string _flagdown = string.Empty;

        public override bool Serialize(GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize( "guildname", ref _guildname);
                serializer.Serialize( "flagup", ref _flagup);
                serializer.Serialize( "flagmid", ref _flagmid);
                serializer.Serialize( "flagdown", ref _flagdown);
            }
            else
            {
                serializer.Serialize("result", ref _result);
                serializer.Serialize("guild", ref _jsString);
                serializer.Serialize("error", ref _error);
                serializer.Serialize("goldcoin", ref _goldcoin);
            }
            return true;
        }
    }

    /// <summary>
    /// Requests the current guild's data with no parameters. The reply's result, error and raw
    /// "guild" object are kept.
    /// </summary>
    public class GetGuildData : WebMsg
    {
        public GetGuildData()
            : base("guild/getguilddata")
        {
        }

        public JSONObject _jsString = null;
        public bool _result = false;
        public int _error = 0;

        public override bool Serialize(GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
            }
            else
            {
                serializer.Serialize("result", ref _result);
                serializer.Serialize("error", ref _error);
                serializer.Serialize("guild", ref _jsString);
            }
            return true;
        }
    }

    /// <summary>
    /// Requests the guild with no parameters. Two raw objects come back: "guild" in _jsString and
    /// "guildlog" in _logJsString.
    /// </summary>
    public class GetGuildInfo : WebMsg
    {
        public GetGuildInfo()
            : base("guild/getguilddatainfo")
        {
        }

        public JSONObject _jsString = null;
        /// <summary>
        /// Holds the "guildlog" part of the reply, separate from the guild object.
        /// </summary>
        public JSONObject _logJsString = null;
        public bool _result = false;
        public int _error = 0;


        public override bool Serialize(GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
            }
            else
            {
                serializer.Serialize("error", ref _error);
                serializer.Serialize("result", ref _result);
                serializer.Serialize("guild", ref _jsString);
                serializer.Serialize("guildlog", ref _logJsString);
            }
            return true;
        }
    }

    /// <summary>
    /// Fetches every member of the guild as one raw "memberall" object, plus the result and the
    /// error code.
    /// </summary>
    public class GetGuildMemberAll : WebMsg
    {
        public GetGuildMemberAll()
            : base("guild/getmemberall")
        {
        }

        public JSONObject _jsString = null;
        public bool _result = false;
        public int _error = 0;

        public override bool Serialize(GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
            }
            else
            {
                serializer.Serialize("error", ref _error);
                serializer.Serialize("result", ref _result);
                serializer.Serialize("memberall", ref _jsString);
            }
            return true;
        }
    }

    /// <summary>
    /// Fetches the donation list as a raw "donatelist" object.
    /// </summary>
    public class GetGuildDonateList : WebMsg
    {
        public GetGuildDonateList()
            : base("guild/donatelist")
        {

        }

        public JSONObject _jsString = null;
        public bool _result = false;
        public int _error = 0;


        public override bool Serialize(GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
            }
            else
            {
                serializer.Serialize("error", ref _error);
                serializer.Serialize("result", ref _result);
                serializer.Serialize("donatelist", ref _jsString);
            }
            return true;
        }
    }

    /// <summary>
    /// Sends a donation, as amount, donation ID and donation type, to guild/donateguildmoney, and
    /// reads back only the result and the error code.
    /// </summary>
    public class GetGuildDonate : WebMsg
    {
        public GetGuildDonate()
            : base("guild/donateguildmoney")
        {
        }

        public JSONObject _jsString = null;
        public bool _result = false;
        public int _error = 0;

        /// <summary>
        /// These three ints are sent as "money", "donateid" and "donatetype". They all stay 0
        /// unless the caller sets them.
        /// </summary>
        public int money = 0;
        public int donateid = 0;
        public int donatetype = 0;

        public override bool Serialize(GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("money", ref money);
                serializer.Serialize("donateid", ref donateid);
                serializer.Serialize("donatetype", ref donatetype);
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
    /// Uses the guild/getguilddatainfo path, like GetGuildInfo, and reads the same "error",
    /// "result" and "guild" fields, but not "guildlog".
    /// </summary>
    public class GuildLetBoss : WebMsg
    {
        public GuildLetBoss()
            : base("guild/getguilddatainfo")
        {
        }

        public JSONObject _jsString = null;
        public bool _result = false;
        public int _error = 0;

        public override bool Serialize(GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
            }
            else
            {
                serializer.Serialize("error", ref _error);
                serializer.Serialize("result", ref _result);
                serializer.Serialize("guild", ref _jsString);
            }
            return true;
        }
    }

    /// <summary>
    /// Uses the same guild/getguilddatainfo path and the same reply fields as GuildLetBoss, and
    /// sends no parameters.
    /// </summary>
    public class GuildRemoveBoss : WebMsg
    {
        public GuildRemoveBoss()
            : base("guild/getguilddatainfo")
        {
        }

        public JSONObject _jsString = null;
        public bool _result = false;
        public int _error = 0;

        public override bool Serialize(GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
            }
            else
            {
                serializer.Serialize("error", ref _error);
                serializer.Serialize("result", ref _result);
                serializer.Serialize("guild", ref _jsString);
            }
            return true;
        }
    }

    /// <summary>
    /// Sends the text from GuildNameInputContent to guild/getproposeguild and keeps the reply's
    /// "guildlist" as raw JSON in _jsString.
    /// </summary>
    public class GetProposeGuilds : WebMsg
    {
        public GetProposeGuilds()
            : base("guild/getproposeguild")
        {
        }

        public bool _result = false;
        public JSONObject _jsString = null;
        public List<Guild> _guild;
        public int _error = 0;
        /// <summary>
        /// Sent under the key "guildname". It is empty by default, so a request without input sends
        /// an empty string.
        /// </summary>
        public string GuildNameInputContent = string.Empty;


        public override bool Serialize(GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("guildname", ref this.GuildNameInputContent);
            }
            else
            {
                serializer.Serialize("error", ref _error);
                serializer.Serialize("result", ref _result);
                serializer.Serialize("guildlist", ref _jsString);
            }
            return true;
        }
    }

    /// <summary>
    /// Searches for a guild by name, and the match comes back as a raw "guild" object.
    /// </summary>
    public class SearchGuild : WebMsg
    {
        public SearchGuild()
            : base("guild/searchguild")
        {
        }

        public bool _result = false;
        public JSONObject _jsString = null;
        public int _error = 0;

        public string _GuildName = string.Empty;

        public override bool Serialize(GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize( "guildname", ref _GuildName);
            }
            else
            {
                serializer.Serialize("error", ref _error);
                serializer.Serialize("result", ref _result);
                serializer.Serialize("guild", ref _jsString);
            }
            return true;
        }
    }

    /// <summary>
    /// Sends new top, middle and bottom flag parts and reads back only the result and the error
    /// code.
    /// </summary>
    public class SetGuildFlage : WebMsg
    {
        public SetGuildFlage()
            : base("guild/setflage")
        {
        }


        public bool _result = false;
        public int _error = 0;

        public string _FlagUp = string.Empty;
        public string _FlagMid = string.Empty;
        public string _FlagDown = string.Empty;


        public override bool Serialize(GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("flagup", ref _FlagUp);
                serializer.Serialize("flagmid", ref _FlagMid);
                serializer.Serialize("flagdown", ref _FlagDown);
            }
            else
            {
                serializer.Serialize("error", ref _error);
                serializer.Serialize("result", ref _result);
            }
            return true;
        }
    }

    /// <summary>
    /// Assigns a job to a member. Both the target and the job are sent as 64-bit integers.
    /// </summary>
    public class SetJob : WebMsg
    {
        public SetJob()
            : base("guild/setjob")
        {
        }


        /// <summary>
        /// Sent as "target". The job value is sent as "job" right after it.
        /// </summary>
        public long _Target = 0;
        public long _Job = 0;
        public bool _result = false;
        public int _error = 0;

        public override bool Serialize(GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("target", ref _Target);
                serializer.Serialize("job", ref _Job);
            }
            else
            {
                serializer.Serialize("error", ref _error);
                serializer.Serialize("result", ref _result);
            }
            return true;
        }
    }

    /// <summary>
    /// Sends one public message string and reads back the result and the error code.
    /// </summary>
    public class SetPublicMessage : WebMsg
    {
        public SetPublicMessage()
            : base("guild/setpublicmessage")
        {
        }

        public string _Message = string.Empty;

        public bool _result = false;
        public int _error = 0;

        public override bool Serialize(GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("message", ref _Message);
            }
            else
            {
                serializer.Serialize("error", ref _error);
                serializer.Serialize("result", ref _result);
            }
            return true;
        }
    }

    /// <summary>
    /// Same shape as SetPublicMessage, but posts to guild/setprivatemessage.
    /// </summary>
    public class SetPrivateMessage : WebMsg
    {
        public SetPrivateMessage()
            : base("guild/setprivatemessage")
        {
        }

        public string _Message = string.Empty;

        public bool _result = false;
        public int _error = 0;

        public override bool Serialize(GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("message", ref _Message);
            }
            else
            {
                serializer.Serialize("error", ref _error);
                serializer.Serialize("result", ref _result);
            }
            return true;
        }
    }

    /// <summary>
    /// 设置新加入限制
    /// </summary>
    public class SetNewAddRestriction : WebMsg
    {
        /// <summary>
        /// Sends the two join restriction integers and reads back the result and the error code.
        /// </summary>
        public SetNewAddRestriction()
            : base("guild/setnewaddrestriction")
        {
        }

        /// <summary>
        /// Sent as "lvrestriction". The next field is sent as "newaddrestriction".
        /// </summary>
        public int _LvRestriction = 0;
        public int _NewAddRestriction = 0;

        public bool _result = false;
        public int _error = 0;

        public override bool Serialize(GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("lvrestriction", ref _LvRestriction);
                serializer.Serialize("newaddrestriction", ref _NewAddRestriction);
            }
            else
            {
                serializer.Serialize("error", ref _error);
                serializer.Serialize("result", ref _result);
            }
            return true;
        }
    }

    /// <summary>
    /// Adds the account in _AccountID, sent under "target". The reply's "newmember" object is kept
    /// as raw JSON.
    /// </summary>
    public class AddMember : WebMsg
    {
        public AddMember()
            : base("guild/addmember")
        {
        }

        public bool _result = false;
        public long _AccountID = 0;

        public int _error = 0;
        public JSONObject _jsString = null;

        public override bool Serialize(GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("target", ref _AccountID);
            }
            else
            {
                serializer.Serialize("error", ref _error);
                serializer.Serialize("result", ref _result);
                serializer.Serialize("newmember", ref _jsString);
            }
            return true;
        }
    }

    /// <summary>
    /// Sends a join application for the guild in _targetid, under the key "targetid".
    /// </summary>
    public class ApplicationMember : WebMsg
    {
        public ApplicationMember()
            : base("guild/applicationmember")
        {
        }


        public bool _result = false;
        public long _targetid = 0;
        public int _error = 0;

        public override bool Serialize(GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("targetid", ref _targetid);
            }
            else
            {
                serializer.Serialize("error", ref _error);
                serializer.Serialize("result", ref _result);
            }
            return true;
        }
    }

    /// <summary>
    /// Sends an application with no parameters and keeps only the result and the error code.
    /// </summary>
    public class ApplicationMaster : WebMsg
    {
        public ApplicationMaster()
            : base("guild/applicationmaster")
        {
        }


        public bool _result = false;
        public int _error = 0;

        public override bool Serialize(GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
            }
            else
            {
                serializer.Serialize("error", ref _error);
                serializer.Serialize("result", ref _result);
            }
            return true;
        }
    }

    /// <summary>
    /// Removes a member. The ID is sent under "target", not "targetid", even though the field is
    /// named _targetid.
    /// </summary>
    public class DelMember : WebMsg
    {
        public DelMember()
            : base("guild/delmember")
        {
        }

        public bool _result = false;
        public long _targetid = 0;
        public int _error = 0;

        public override bool Serialize(GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("target", ref _targetid);
            }
            else
            {
                serializer.Serialize("error", ref _error);
                serializer.Serialize("result", ref _result);
            }
            return true;
        }
    }

    /// <summary>
    /// Requests the guild gift whose ID is in _giftid, sent as "giftid".
    /// </summary>
    public class ApplicationGift : WebMsg
    {
        public ApplicationGift()
            : base("guild/applicationgift")
        {
        }

        public bool _result = false;
        public int _giftid = 0;
        public int _error = 0;

        public override bool Serialize(GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("giftid", ref _giftid);
            }
            else
            {
                serializer.Serialize("error", ref _error);
                serializer.Serialize("result", ref _result);
            }
            return true;
        }
    }

    /// <summary>
    /// Sends a money amount to guild/guildleveltimecharged and reads back only the result and the
    /// error code.
    /// </summary>
    public class GuildLevelTimeCharged : WebMsg
    {
        public GuildLevelTimeCharged()
            : base("guild/guildleveltimecharged")
        {
        }

        public bool _result = false;
        public int _money = 0;
        public int _error = 0;

        public override bool Serialize(GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("money", ref _money);
            }
            else
            {
                serializer.Serialize("error", ref _error);
                serializer.Serialize("result", ref _result);
            }
            return true;
        }
    }

    /// <summary>
    /// Lists pending join applications. The reply's "applicationmemberlist" and "member" objects
    /// are kept raw in two separate fields.
    /// </summary>
    public class GetApplicationMember : WebMsg
    {
        public GetApplicationMember()
            : base("guild/getapplicationmember")
        {
        }

        public int _error = 0;
        public bool _result = false;
        public JSONObject _applicationmemberlist = null;

        public JSONObject _member = null;

        public override bool Serialize(GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
            }
            else
            {
                serializer.Serialize("error", ref _error);
                serializer.Serialize("applicationmemberlist", ref _applicationmemberlist);
                serializer.Serialize("result", ref _result);
                serializer.Serialize("member", ref _member);
            }
            return true;
        }
    }

    /// <summary>
    /// Answers one join application: _targetid names the applicant and _agree carries the decision
    /// as an int.
    /// </summary>
    public class AgreeApplicationMember : WebMsg
    {
        public AgreeApplicationMember()
            : base("guild/agreeapplicationmember")
        {
        }

        public long _targetid = 0;
        /// <summary>
        /// Sent under "agree". It is 0 unless the caller sets another value.
        /// </summary>
        public int _agree = 0;

        public int _error = 0;
        public bool _result = false;

        public override bool Serialize(GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("targetid", ref _targetid);
                serializer.Serialize("agree", ref _agree);
            }
            else
            {
                serializer.Serialize("error", ref _error);
                serializer.Serialize("result", ref _result);
            }
            return true;
        }
    }
}
