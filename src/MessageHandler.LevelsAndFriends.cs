/*
 * Sends requests to the game server and handles their replies for level entry and exit, sweeping
 * cleared levels, legend PVE, contacts and gifts, PVP battle invitations, server time and
 * promotion gifts. Most actions build a typed Game message and pass it to _SendMsg with a handler
 * that runs _ProcessReceiveMsg, checks ErrorCode, updates the shared player data in
 * Game.GameApp.Instance.SelfData on success, and then notifies Listener or a caller's callback. On
 * failure, the reply goes to that same listener or callback when HandleErrorByCallback is set;
 * otherwise it goes to HandleErrors. WipeOut and the gift methods instead post an anonymous object
 * to a route string and read the reply as raw JSON through CJsonValue. EnterLevel's reply stores
 * LevelInstance and CurrentGroupID, WipeOut reads CurrentGroupID, and LeaveLevel's reply clears
 * LevelInstance and the helper list.
 */
using MiniJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class MessageHandler
{
    #region action handler
    /// <summary>
    /// Requests entry to a level with the chosen card group and assistant; pvpType defaults to None
    /// for ordinary play. The reply is handled by _OnEnterLevel.
    /// </summary>
    public void EnterLevel(int levelID, int cardGroupID, string assistantID, Pvp.PvpType pvpType = Pvp.PvpType.None)
    {
        Game.EnterLevelMsg msg = new Game.EnterLevelMsg();
        msg.m_LevelID = levelID;
        msg.m_HelperID = assistantID;
        msg.m_CardGroupID = cardGroupID;
        msg.pvpType = pvpType;
        _SendMsg(msg, _OnEnterLevel);
    }
    /// <summary>
    /// On success, this copies stamina, the level instance and the card group from the reply, not
    /// from the request, into SelfData before calling the listener. The listener therefore already
    /// sees the updated state. Stamina is stamped with ServerTime.TimeStamp at the moment the reply
    /// is processed.
    /// </summary>
    private void _OnEnterLevel(WebService.CWebServiceResult rslt)
    {
        Game.EnterLevelMsg msg = _ProcessReceiveMsg(rslt) as Game.EnterLevelMsg;
        if (msg.ErrorCode == 0)
        {
            Game.GameApp.Instance.SelfData.SetStamina(msg.m_Stamina, ServerTime.TimeStamp);
            Game.GameApp.Instance.SelfData.LevelInstance = msg.m_Level;
            Game.GameApp.Instance.SelfData.CurrentGroupID = msg.m_CardGroupID;
            Listener.OnEnterLevel(msg);
        }
        else
        {
            // With HandleErrorByCallback set, the listener gets the failed message through the
            // same method as a success, so it has to check ErrorCode itself.
            if (HandleErrorByCallback)
                Listener.OnEnterLevel(msg);
            else
                HandleErrors(msg);
        }
    }
    public void EnterGuildLevel(int levelID, int cardGroupID, string assistantID, Pvp.PvpType pvpType = Pvp.PvpType.None)
    {
        Game.EnterGuildLevelMsg msg = new Game.EnterGuildLevelMsg();
        msg.m_LevelID = levelID;
        msg.m_HelperID = assistantID;
        msg.m_CardGroupID = cardGroupID;
        msg.pvpType = pvpType;
        _SendMsg(msg, _OnEnterGuildLevel);
    }
    /// <summary>
    /// Guild counterpart of _OnEnterLevel. Stamina is only updated when the reply's _result flag is
    /// true. The level instance and card group are stored whenever ErrorCode is 0, whatever _result
    /// is.
    /// </summary>
    private void _OnEnterGuildLevel(WebService.CWebServiceResult rslt)
    {
        Game.EnterGuildLevelMsg msg = _ProcessReceiveMsg(rslt) as Game.EnterGuildLevelMsg;
        if (msg.ErrorCode == 0)
        {
            if (msg._result)
            {
                Game.GameApp.Instance.SelfData.SetStamina(msg.m_Stamina, ServerTime.TimeStamp);
            }
            Game.GameApp.Instance.SelfData.LevelInstance = msg.m_Level;
            Game.GameApp.Instance.SelfData.CurrentGroupID = msg.m_CardGroupID;
            Listener.OnEnterGuildLevel(msg);
        }
        else
        {
            if (HandleErrorByCallback)
                Listener.OnEnterGuildLevel(msg);
            else
                HandleErrors(msg);
        }
    }
    /// <summary>
    /// Reports the outcome of a finished or abandoned level. dropIndexList is nested, with one
    /// inner list of indexes per entry. The reply is handled by _OnLeaveLevel.
    /// </summary>
    public void LeaveLevel(bool completed, List<List<int>> dropIndexList, int dropMoney, int reviveCount, int killCount, int maxCombo, int starCount, int totalDamage)
    {
        Game.LeaveLevelMsg msg = new Game.LeaveLevelMsg();
        msg.m_Completed = completed;
        msg.m_DropIndexList = dropIndexList;
        msg.m_DropMoney = dropMoney;
        msg.reviveCount = reviveCount;
        msg.killCount = killCount;
        msg.maxCombo = maxCombo;
        msg.starCount = starCount;
        msg.totalDamage = totalDamage;

        _SendMsg(msg, _OnLeaveLevel);
    }
    /// <summary>
    /// On success, player state is updated in this order: stamina, attributes from m_Attributes,
    /// the two card lists, the level record, then LevelInstance is cleared and the helper list
    /// emptied. After that, the daily pass count is stored in a place chosen by the level group's
    /// type, and only then is the listener notified.
    /// </summary>
    private void _OnLeaveLevel(WebService.CWebServiceResult rslt)
    {
        Game.LeaveLevelMsg msg = _ProcessReceiveMsg(rslt) as Game.LeaveLevelMsg;
        if (msg.ErrorCode == 0)
        {
            Game.GameApp.Instance.SelfData.SetStamina(msg.m_Stamina, ServerTime.TimeStamp);
            Game.GameApp.Instance.SelfData.DeserializeFromJson(msg.m_Attributes, 1);
            Game.GameApp.Instance.SelfData.AddCards(msg.m_CardList);
            Game.GameApp.Instance.SelfData.AddCards(msg.levelGroupCards);
            Game.GameApp.Instance.SelfData.SetLevelRecord(msg.m_LevelID, msg.m_Status, msg.m_StarCount);
            Game.GameApp.Instance.SelfData.LevelInstance = null;
            Game.GameApp.Instance.SelfData.Helpers.Clear();
            // The level id is mapped to its group so the group table can say whether this is an
            // Activity, King or other level.
            int levelGroupId = Game.LevelInfo.ToLevelGroupID(msg.m_LevelID);
            Game.LevelGroupInfo info = CommonData.Instance.LevelGroupTable.GetInfo(levelGroupId);
            // Activity levels keep their pass count per group, in dailyActivityPassCount keyed by
            // group id. The count is written only when the level has a positive maximum pass count
            // and the server sent a non-negative passCount.
            if (info.Type == Game.LevelGroupType.Activity)
            {
                if (Game.GameApp.Instance.SelfData.GetLevelMaxPassCount(msg.m_LevelID) > 0 && msg.passCount >= 0)
                {
                    Game.GameApp.Instance.SelfData.dailyActivityPassCount[levelGroupId] = msg.passCount;
                }
            }
            else if (info.Type == Game.LevelGroupType.King)
            {
                // King groups are split by integer division of the group id: for example, a group
                // id of 8012 gives 8, so its count is stored, while 7012 gives 7 and is skipped.
                // Unlike the other branches, there is no maximum pass count check here.
                int type = levelGroupId / 1000;
                if (type == 8 && msg.passCount >= 0)
                {
                    Game.GameApp.Instance.SelfData.dailyActivityPassCount[levelGroupId] = msg.passCount;
                }
            }
            else
            {
                // Any other group type stores the pass count per level id in dailyLevelPassCount,
                // under the same positive maximum and non-negative count conditions.
                if (Game.GameApp.Instance.SelfData.GetLevelMaxPassCount(msg.m_LevelID) > 0 && msg.passCount >= 0)
                {
                    Game.GameApp.Instance.SelfData.dailyLevelPassCount[msg.m_LevelID] = msg.passCount;
                }
            }
            Listener.OnLeaveLevel(msg);
        }
        else
        {
            if (HandleErrorByCallback)
                Listener.OnLeaveLevel(msg);
            else
                HandleErrors(msg);
        }
    }
    /// <summary>
    /// Guild counterpart of LeaveLevel. It also sends the level id explicitly, the remaining enemy
    /// HP as nested float lists, and isGiveUp as an int.
    /// </summary>
    public void LeaveGuildLevel(bool completed, List<List<int>> dropIndexList, int levelid, int dropMoney, int reviveCount, int killCount, int maxCombo, int starCount, int totalDamage, List<List<float>> enemyHpList, int isGiveUp)
    {
        Game.LeaveGuildLevelMsg msg = new Game.LeaveGuildLevelMsg();
        msg._levelid = levelid;
        msg.m_Completed = completed;
        msg.m_DropIndexList = dropIndexList;
        msg.m_DropMoney = dropMoney;
        msg.reviveCount = reviveCount;
        msg.killCount = killCount;
        msg.maxCombo = maxCombo;
        msg.starCount = starCount;
        msg.totalDamage = totalDamage;
        msg.m_enemyHpList = enemyHpList;
        msg.isGiveUp = isGiveUp;
        _SendMsg(msg, _OnLeaveGuildLevel);
    }
    /// <summary>
    /// Follows the same update steps as _OnLeaveLevel, with three differences: stamina is not
    /// touched, the top frame is refreshed, and there is no King branch, so King groups fall into
    /// the per-level dailyLevelPassCount branch.
    /// </summary>
    private void _OnLeaveGuildLevel(WebService.CWebServiceResult rslt)
    {
        Game.LeaveGuildLevelMsg msg = _ProcessReceiveMsg(rslt) as Game.LeaveGuildLevelMsg;
        if (msg.ErrorCode == 0)
        {
            Game.GameApp.Instance.SelfData.DeserializeFromJson(msg.m_Attributes, 1);
            Game.GameApp.Instance.SelfData.AddCards(msg.m_CardList);
            Game.GameApp.Instance.SelfData.AddCards(msg.levelGroupCards);
            Game.GameApp.Instance.SelfData.SetLevelRecord(msg.m_LevelID, msg.m_Status, msg.m_StarCount);
            Game.GameApp.Instance.SelfData.LevelInstance = null;
            Game.GameApp.Instance.SelfData.Helpers.Clear();

            // The refresh runs after the attributes and cards are applied, so the top frame shows
            // the values from this reply.
            Main.Instance.topFrame.Refresh();
            int levelGroupId = Game.LevelInfo.ToLevelGroupID(msg.m_LevelID);
            Game.LevelGroupInfo info = CommonData.Instance.LevelGroupTable.GetInfo(levelGroupId);
            if (info.Type == Game.LevelGroupType.Activity)
            {
                if (Game.GameApp.Instance.SelfData.GetLevelMaxPassCount(msg.m_LevelID) > 0 && msg.passCount >= 0)
                {
                    Game.GameApp.Instance.SelfData.dailyActivityPassCount[levelGroupId] = msg.passCount;
                }
            }
            else
            {
                if (Game.GameApp.Instance.SelfData.GetLevelMaxPassCount(msg.m_LevelID) > 0 && msg.passCount >= 0)
                {
                    Game.GameApp.Instance.SelfData.dailyLevelPassCount[msg.m_LevelID] = msg.passCount;
                }

            }
            Listener.OnLeaveGuildLevel(msg);
        }
        else
        {
            if (HandleErrorByCallback)
                Listener.OnLeaveGuildLevel(msg);
            else
                HandleErrors(msg);
        }
    }
    /// <summary>
    /// Sweeps a level a given number of times by posting to the route "level/wipe_out". GroupId
    /// comes from CurrentGroupID, the card group stored by the last successful level entry reply.
    /// The callback receives the result flag, the server message, the level instance and the
    /// rewards, with one card list per reward entry.
    /// </summary>
    public void WipeOut(int levelId, int times, bool spendMoney = false, Action<bool, string, Game.Instance, List<List<Game.Card>>> callback = null)
    {
        Game.PlayerData selfData = Game.PlayerData.Instance;
        Game.GameApp.Instance.MsgHandler.Send("level/wipe_out", new
        {
            LevelId = levelId,
            GroupId = selfData.CurrentGroupID,
            Times = times,
            SpendMoney = spendMoney
        }, json =>
        {
            // These defaults are what the callback or the log receives on failure: a null instance
            // and an empty reward list.
            CJsonValue data = new CJsonValue(json);
            bool result = data.Get<bool>("result");
            string msg = data.Get<string>("msg");
            List<List<Game.Card>> allRewards = new List<List<Game.Card>>();
            Game.Instance instance = null;

            if (result)
            {
                // The returned instance and the "detail" attributes are applied before any reward
                // handling. The detail object is re-serialized to a string so it can be fed
                // through the JSONObject-based DeserializeFromJson.
                instance = Game.MsgHelper.DerializeLevel(data.Get("instance"));
                selfData.DeserializeFromJson(new JSONObject(MiniJSON.Json.Serialize(data.Get("detail")), true), 1);
                // A passCount of -1, which is also the default when the key is absent, leaves the
                // daily counts untouched.
                int passCount = data.Get<int>("passCount", -1);
                if (passCount > -1)
                {
                    // Here the group id is taken as levelId / 100: for example, level 10305 gives
                    // group 103. Activity groups store the count under that group id; every other
                    // type stores it under the level id.
                    Game.LevelGroup lvGroup = new Game.LevelGroup() { Info = CommonData.Instance.LevelGroupTable.GetInfo(levelId / 100), Status = Game.LevelStatus.Enabled };
                    if (lvGroup.Info.Type == Game.LevelGroupType.Activity)
                        selfData.dailyActivityPassCount[levelId / 100] = passCount;
                    else
                        selfData.dailyLevelPassCount[levelId] = passCount;
                }
                // Each inner list of "reward" becomes its own sublist. Every card is added to the
                // player through AddCard, and the card AddCard returns is what gets stored.
                foreach (var x in data.Get("reward") as IList)
                {
                    allRewards.Add(new List<Game.Card>());
                    foreach (var y in x as IList)
                        allRewards[allRewards.Count - 1].Add(selfData.AddCard(Game.MsgHelper.DeserializeCard(y)));
                }
                // Extra reward lists are appended after the normal ones. With 3 reward lists and 1
                // extra list, for example, allRewards holds 4 sublists, and the last one is the
                // extra.
                foreach (var x in data.Get("extraReward") as IList)
                {
                    allRewards.Add(new List<Game.Card>());
                    foreach (var y in x as IList)
                        allRewards[allRewards.Count - 1].Add(selfData.AddCard(Game.MsgHelper.DeserializeCard(y)));
                }
            }
            else
                Debug.LogError(string.Format("WipeOut fail: {0}", msg));

            // Without a callback, the outcome is logged as a JSON-like line. The doubled braces
            // are escaped literal braces for string.Format, not placeholders.
            if (callback != null)
                callback(result, msg, instance, allRewards);
            else
                Debug.Log(string.Format("{{\"result\": {0}, \"msg\": \"{1}\", \"rewards\": {2}}}", result, msg, CommandLine.Flatten(allRewards, false)));
        }, true);
    }
    /// <summary>
    /// Asks the server for the cards already used in legend PVE. The request has no parameters, and
    /// the reply goes straight to the listener with no change to player data.
    /// </summary>
    public void get_legendpve_used_card()
    {
        Game.get_legendpve_used_card msg = new Game.get_legendpve_used_card();
        _SendMsg(msg, this._Onget_legendpve_used_card);
    }

    public void _Onget_legendpve_used_card(WebService.CWebServiceResult rslt)
    {
        var msg = _ProcessReceiveMsg(rslt) as Game.get_legendpve_used_card;
        if (msg.ErrorCode == 0)
        {
            Listener.Onget_legendpve_used_card(msg);
        }
        else
        {
            if (HandleErrorByCallback)
                Listener.Onget_legendpve_used_card(msg);
            else
                HandleErrors(msg);
        }
    }

    /// <summary>
    /// Sends the chosen legend PVE group index. The reply is passed to the listener without
    /// touching local state.
    /// </summary>
    public void set_legendpve_select_group_index(int selectindex)
    {
        Game.set_legendpve_select_group_index msg = new Game.set_legendpve_select_group_index();
        msg._selectindex = selectindex;
        _SendMsg(msg, this._Onset_legendpve_select_group_index);
    }

    public void _Onset_legendpve_select_group_index(WebService.CWebServiceResult rslt)
    {
        var msg = _ProcessReceiveMsg(rslt) as Game.set_legendpve_select_group_index;
        if (msg.ErrorCode == 0)
        {
            Listener.Onset_legendpve_select_group_index(msg);
        }
        else
        {
            if (HandleErrorByCallback)
                Listener.Onset_legendpve_select_group_index(msg);
            else
                HandleErrors(msg);
        }
    }

    /// <summary>
    /// Buys the legend reward for the given level. Replies go to the caller's callback instead of
    /// Listener, and no player data is updated here. The callback is invoked without a null check.
    /// </summary>
    public void buy_LegendReward(int levelid,Action<WebMsg> callback)
    {
        Game.buy_LegendReward msg = new Game.buy_LegendReward();
        msg._levelid = levelid;
        _SendMsg(msg, rslt =>
        {
            var wmsg = _ProcessReceiveMsg(rslt) as Game.buy_LegendReward;
            if (wmsg.ErrorCode == 0)
            {
                callback(wmsg);
            }
            else
            {
                if (HandleErrorByCallback)
                    callback(wmsg);
                else
                    HandleErrors(wmsg);
            }
        });
       
        
    }

    /// <summary>
    /// Fetches the contact list. Friends and Inviters are each replaced only when the reply
    /// contains that collection, so a missing collection keeps the previous local copy.
    /// </summary>
    public void GetContactList(Action<WebMsg> callback)
    {
        Game.GetContactListMsg msg = new Game.GetContactListMsg();
        _SendMsg(msg, rslt =>
        {
            var wmsg = _ProcessReceiveMsg(rslt) as Game.GetContactListMsg;
            if (wmsg.ErrorCode == 0)
            {
                Game.ContactCollection friends = wmsg.ContactInfoListPack.FindCollection(Game.ContactType.Friend);
                if (friends != null)
                    Game.GameApp.Instance.SelfData.Friends = friends;
                Game.ContactCollection inviters = wmsg.ContactInfoListPack.FindCollection(Game.ContactType.Inviter);
                if (inviters != null)
                    Game.GameApp.Instance.SelfData.Inviters = inviters;
                callback(wmsg);
            }
            else
            {
                if (HandleErrorByCallback)
                    callback(wmsg);
                else
                    HandleErrors(wmsg);
            }
        });
    }
    /// <summary>
    /// Looks up a contact by a string that the server treats as either a name or an id. The result
    /// is handed to the listener.
    /// </summary>
    public void SearchContactInfo(string id)
    {
        Game.GetContactInfoMsg msg = new Game.GetContactInfoMsg();
        msg.Parameter = id;
        msg.Type = Game.GetContactInfoType.NameOrId;
        _SendMsg(msg, _OnSearchContactInfo);
    }
    private void _OnSearchContactInfo(WebService.CWebServiceResult rslt)
    {
        Game.GetContactInfoMsg msg = _ProcessReceiveMsg(rslt) as Game.GetContactInfoMsg;
        if (msg.ErrorCode == 0)
        {
            Listener.OnSearchContactInfo(msg);
        }
        else
        {
            if (HandleErrorByCallback)
                Listener.OnSearchContactInfo(msg);
            else
                HandleErrors(msg);
        }
    }
    public void InviteFriend(string who)
    {
        Game.InviteFriendMsg msg = new Game.InviteFriendMsg();
        msg.InviteeID = who;
        _SendMsg(msg, _OnInviteFriend);
    }
    /// <summary>
    /// m_Result is logged before ErrorCode is checked, so it is logged for failed replies too.
    /// </summary>
    private void _OnInviteFriend(WebService.CWebServiceResult rslt)
    {
        Game.InviteFriendMsg msg = _ProcessReceiveMsg(rslt) as Game.InviteFriendMsg;
        Debug.Log("msg result:" + msg.m_Result);
        if (msg.ErrorCode == 0)
        {
            Listener.OnInviteFriend(msg);
        }
        else
        {
            if (HandleErrorByCallback)
                Listener.OnInviteFriend(msg);
            else
                HandleErrors(msg);
        }
    }
    public void ReplyInvitation(string who, bool accept)
    {
        Game.ReplyInvitationMsg msg = new Game.ReplyInvitationMsg();
        msg.InviterID = who;
        msg.Accept = accept;
        _SendMsg(msg, _OnReplayInvatation);
    }
    /// <summary>
    /// The local lists change only when ErrorCode is 0 and Result is Success, but the listener is
    /// notified on any reply with ErrorCode 0. When the invitation is accepted, the inviter's entry
    /// is looked up before it is removed, so the same ContactInfo can be inserted into Friends.
    /// When it is declined, the entry is just dropped from Inviters.
    /// </summary>
    private void _OnReplayInvatation(WebService.CWebServiceResult rslt)
    {
        Game.ReplyInvitationMsg msg = _ProcessReceiveMsg(rslt) as Game.ReplyInvitationMsg;
        if (msg.ErrorCode == 0)
        {
            if (msg.Result == Game.ReplyResult.Success)
            {
                if (msg.Accept)
                {
                    Game.ContactInfo friend = Game.GameApp.Instance.SelfData.Inviters.Find(msg.InviterID);
                    if (friend != null)
                        Game.GameApp.Instance.SelfData.Friends.Insert(friend);
                    Game.GameApp.Instance.SelfData.Inviters.Remove(msg.InviterID);
                }
                else
                {
                    Game.GameApp.Instance.SelfData.Inviters.Remove(msg.InviterID);
                }
            }
            Listener.OnReplyInvitation(msg);
        }
        else
        {
            if (HandleErrorByCallback)
                Listener.OnReplyInvitation(msg);
            else
                HandleErrors(msg);
        }
    }
    public void RemoveFriend(string who)
    {
        Game.RemoveFriendMsg msg = new Game.RemoveFriendMsg();
        msg.FriendID = who;
        _SendMsg(msg, _OnRemoveFriend);
    }
    /// <summary>
    /// The friend is removed locally only when the reply reports Success. The listener is notified
    /// on every reply with ErrorCode 0.
    /// </summary>
    private void _OnRemoveFriend(WebService.CWebServiceResult rslt)
    {
        Game.RemoveFriendMsg msg = _ProcessReceiveMsg(rslt) as Game.RemoveFriendMsg;
        if (msg.ErrorCode == 0)
        {
            if (msg.Success)
            {
                Game.GameApp.Instance.SelfData.Friends.Remove(msg.FriendID);
            }
            Listener.OnRemoveFriend(msg);
        }
        else
        {
            if (HandleErrorByCallback)
                Listener.OnRemoveFriend(msg);
            else
                HandleErrors(msg);
        }
    }
    public void GetHelperList()
    {
        Game.GetHelperListMsg msg = new Game.GetHelperListMsg();
        _SendMsg(msg, _OnGetHelperList);
    }
    /// <summary>
    /// Rebuilds Helpers as a new list with friends first, followed by strangers. The AddRange
    /// therefore has to come after the assignment, or the friends would be overwritten.
    /// </summary>
    private void _OnGetHelperList(WebService.CWebServiceResult rslt)
    {
        Game.GetHelperListMsg msg = _ProcessReceiveMsg(rslt) as Game.GetHelperListMsg;
        if (msg.ErrorCode == 0)
        {
            Game.GameApp.Instance.SelfData.Helpers = msg.ContactInfoListPack.FindCollection(Game.ContactType.Friend).ToList();
            Game.GameApp.Instance.SelfData.Helpers.AddRange(msg.ContactInfoListPack.FindCollection(Game.ContactType.Stranger).ToList());
            Listener.OnGetHelperList(msg);
        }
        else
        {
            if (HandleErrorByCallback)
                Listener.OnGetHelperList(msg);
            else
                HandleErrors(msg);
        }
    }
    public void GetSuggestHelperList()
    {
        Game.GetSuggestHelperListMsg msg = new Game.GetSuggestHelperListMsg();
        _SendMsg(msg, _OnGetSuggestHelperList);
    }
    /// <summary>
    /// Suggested helpers are taken only from the stranger collection of the reply, and they replace
    /// the previous list.
    /// </summary>
    private void _OnGetSuggestHelperList(WebService.CWebServiceResult rslt)
    {
        Game.GetSuggestHelperListMsg msg = _ProcessReceiveMsg(rslt) as Game.GetSuggestHelperListMsg;
        if (msg.ErrorCode == 0)
        {
            Game.GameApp.Instance.SelfData.SuggestHelpers = msg.ContactInfoListPack.FindCollection(Game.ContactType.Stranger).ToList();
            Listener.OnGetSuggestHelperList(msg);
        }
        else
        {
            if (HandleErrorByCallback)
                Listener.OnGetSuggestHelperList(msg);
            else
                HandleErrors(msg);
        }
    }
    /// <summary>
    /// Static: sends a gift to a contact through the "contact/sendGift" route. On success, the
    /// friend's GiftState is raised by 1. The callback receives the friend looked up again after
    /// that change.
    /// </summary>
    public static void SendGift(string contactId, Action<bool, string, Game.ContactInfo> callback = null)
    {
        Game.GameApp.Instance.MsgHandler.Send("contact/sendGift", new
        {
            ContactId = contactId,
        }, (json) =>
        {
            CJsonValue data = new CJsonValue(json);
            bool result = false;
            // The assignment inside the condition stores the server's result flag, so the callback
            // receives the actual outcome and not just the false default.
            if (result = data.Get<bool>("result"))
            {
                Game.ContactInfo friend = Game.GameApp.Instance.SelfData.Friends.Find(contactId);
                friend.GiftState += 1;
            }
            if (callback != null)
                callback(result, data.Get<string>("msg"), Game.GameApp.Instance.SelfData.Friends.Find(contactId));
        }, true);
    }
    /// <summary>
    /// Static: claims one gift, with Type Normal, from a contact. On success, the friend's
    /// GiftState is lowered by 2; for example, a state of 3 becomes 1. The player's attributes are
    /// then refreshed from "detail".
    /// </summary>
    public static void RecvGift(string contactId, Action<bool, string, Game.ContactInfo> callback = null)
    {
        Game.GameApp.Instance.MsgHandler.Send("contact/recvGift", new
        {
            ContactId = contactId,
            Type = (int)Game.GetGlegType.Normal
        }, (json) =>
        {
            CJsonValue data = new CJsonValue(json);
            bool result = false;
            if (result = data.Get<bool>("result"))
            {
                Game.ContactInfo friend = Game.GameApp.Instance.SelfData.Friends.Find(contactId);
                friend.GiftState -= 2;
                Game.PlayerData.Instance.DeserializeFromJson(new JSONObject(MiniJSON.Json.Serialize(data.Get("detail")), true), 1);
                // The server's totalReceivedCount is stored under key 1000000 of dailyGlegCount,
                // the same key RecvAllGift writes.
                Game.GameApp.Instance.SelfData.dailyGlegCount[1000000] = data.Get<int>("totalReceivedCount");
            }
            if (callback != null)
                callback(result, data.Get<string>("msg"), Game.GameApp.Instance.SelfData.Friends.Find(contactId));
        }, true);
    }
    /// <summary>
    /// Static: claims all gifts in one request, with ContactId 0 and Type All. Every id in
    /// "received" has its friend's GiftState lowered by 2, and every id in "sent" has it raised by
    /// 1. The callback count is the number of received ids; for example, received ["a","b"] and
    /// sent ["a"] give a count of 2.
    /// </summary>
    public static void RecvAllGift(Action<bool, string, int> callback = null)
    {
        Game.GameApp.Instance.MsgHandler.Send("contact/recvGift", new
        {
            ContactId = 0,
            Type = (int)Game.GetGlegType.All
        }, (json) =>
        {
            CJsonValue data = new CJsonValue(json);
            bool result = false;
            int count = 0;
            if (result = data.Get<bool>("result"))
            {
                IList recf = data.Get("received") as IList;
                IList sendf = data.Get("sent") as IList;
                for(int i = 0;i<recf.Count;i++)
                {
                    Game.ContactInfo friend = Game.GameApp.Instance.SelfData.Friends.Find(recf[i].ToString());
                    friend.GiftState -= 2;
                }
                for (int i = 0; i < sendf.Count; i++)
                {
                    Game.ContactInfo friend = Game.GameApp.Instance.SelfData.Friends.Find(sendf[i].ToString());
                    friend.GiftState += 1;
                }
                count = recf.Count;
                Game.GameApp.Instance.SelfData.dailyGlegCount[1000000] = data.Get<int>("totalReceivedCount");
                Game.PlayerData.Instance.DeserializeFromJson(new JSONObject(MiniJSON.Json.Serialize(data.Get("detail")), true), 1);
            }
            if (callback != null)
                callback(result, data.Get<string>("msg"), count);
        }, true);
    }
    /// <summary>
    /// Requests surpass equipment for a target id and a surpass id. The reply is passed to the
    /// listener unchanged.
    /// </summary>
    public void getSurpassEquipment(long targetid,string surpassid)
    {
        Game.getSurpassEquipment msg = new Game.getSurpassEquipment();
        msg._targetid = targetid;
        msg._surpassid = surpassid;
        _SendMsg(msg, this._OngetSurpassEquipment);
    }

    public void _OngetSurpassEquipment(WebService.CWebServiceResult rslt)
    {
        var msg = _ProcessReceiveMsg(rslt) as Game.getSurpassEquipment;
        if (msg.ErrorCode == 0)
        {
            Listener.OngetSurpassEquipment(msg);
        }
        else
        {
            if (HandleErrorByCallback)
                Listener.OngetSurpassEquipment(msg);
            else
                HandleErrors(msg);
        }
    }
    /// <summary>
    /// PVP invitation requests share one pattern. The request message is captured by the closure,
    /// so its ActionUrl can label the log line. A successful reply is logged and then handed to the
    /// callback if one was given. A failed reply reaches the callback only when
    /// HandleErrorByCallback is set and a callback exists; otherwise it goes to HandleErrors. This
    /// one asks whether an invitation is waiting and logs the inviter id.
    /// </summary>
    public void AskInvitation(Action<WebMsg> callback = null)
    {
        Game.AskPvpBattleInvitationMsg _msg = new Game.AskPvpBattleInvitationMsg();
        _SendMsg(_msg, rslt =>
        {
            Game.AskPvpBattleInvitationMsg newMsg = _ProcessReceiveMsg(rslt) as Game.AskPvpBattleInvitationMsg;
            if (newMsg.ErrorCode == 0)
            {
                Debug.Log(_msg.ActionUrl + ": result = " + newMsg.m_result + ", invitorId = " + newMsg.m_invitorId + ", msg = " + newMsg.m_msg + ", exception = " + newMsg.m_exception);
                if (callback != null)
                    callback(newMsg);
            }
            else
            {
                if (HandleErrorByCallback && callback != null)
                    callback(newMsg);
                else
                    HandleErrors(newMsg);
            }
        }, false);
    }
    /// <summary>
    /// Sends a PVP battle invitation to the given friend id, using the same logging and error
    /// routing as AskInvitation.
    /// </summary>
    public void SendInvitation(string FriendId, Action<WebMsg> callback = null)
    {
        Game.SendPvpBattleInvitationMsg _msg = new Game.SendPvpBattleInvitationMsg();
        _msg.m_friendId = FriendId;
        _SendMsg(_msg, rslt =>
        {
            Game.SendPvpBattleInvitationMsg newMsg = _ProcessReceiveMsg(rslt) as Game.SendPvpBattleInvitationMsg;
            if (newMsg.ErrorCode == 0)
            {
                Debug.Log(_msg.ActionUrl + ": result = " + newMsg.m_result.ToString() + ", msg = " + newMsg.m_msg + ", exception = " + newMsg.m_exception);
                if (callback != null)
                    callback(newMsg);
            }
            else
            {
                if (HandleErrorByCallback && callback != null)
                    callback(newMsg);
                else
                    HandleErrors(newMsg);
            }
        }, false);
    }
    /// <summary>
    /// Asks for the invited friend's answer to a pending PVP invitation. Like AskInvitation and
    /// SendInvitation, it passes false as the last _SendMsg argument.
    /// </summary>
    public void WaitInviteResponse(string FriendId, Action<WebMsg> callback = null)
    {
        Game.WaitPvpBattleResponseMsg _msg = new Game.WaitPvpBattleResponseMsg();
        _msg.m_friendId = FriendId;
        _SendMsg(_msg, rslt =>
        {
            Game.WaitPvpBattleResponseMsg newMsg = _ProcessReceiveMsg(rslt) as Game.WaitPvpBattleResponseMsg;
            if (newMsg.ErrorCode == 0)
            {
                Debug.Log(_msg.ActionUrl + ": result = " + newMsg.m_result.ToString() + ", msg = " + newMsg.m_msg + ", exception = " + newMsg.m_exception);
                if (callback != null)
                    callback(newMsg);
            }
            else
            {
                if (HandleErrorByCallback && callback != null)
                    callback(newMsg);
                else
                    HandleErrors(newMsg);
            }
        }, false);
    }
    /// <summary>
    /// Cancels a PVP invitation sent to the given friend. Unlike the three methods above, it calls
    /// _SendMsg without the extra false argument.
    /// </summary>
    public void SendInviteCancel(string FriendId, Action<WebMsg> callback = null)
    {
        Game.SendPvpBattleCancelMsg _msg = new Game.SendPvpBattleCancelMsg();
        _msg.m_friendId = FriendId;
        _SendMsg(_msg, rslt =>
        {
            Game.SendPvpBattleCancelMsg newMsg = _ProcessReceiveMsg(rslt) as Game.SendPvpBattleCancelMsg;
            if (newMsg.ErrorCode == 0)
            {
                Debug.Log(_msg.ActionUrl + ": result = " + newMsg.m_result + ", msg = " + newMsg.m_msg + ", exception = " + newMsg.m_exception);
                if (callback != null)
                    callback(newMsg);
            }
            else
            {
                if (HandleErrorByCallback && callback != null)
                    callback(newMsg);
                else
                    HandleErrors(newMsg);
            }
        });
    }
    /// <summary>
    /// Answers an invitation from InvitorId, with BackResponse carried as m_backResponse. Logging
    /// and error routing are the same as the other invitation calls.
    /// </summary>
    public void SendInviteResponse(string InvitorId, bool BackResponse, Action<WebMsg> callback = null)
    {
        Game.SendPvpBattleResponseMsg _msg = new Game.SendPvpBattleResponseMsg();
        _msg.m_invitorId = InvitorId;
        _msg.m_backResponse = BackResponse;
        _SendMsg(_msg, rslt =>
        {
            Game.SendPvpBattleResponseMsg newMsg = _ProcessReceiveMsg(rslt) as Game.SendPvpBattleResponseMsg;
            if (newMsg.ErrorCode == 0)
            {
                Debug.Log(_msg.ActionUrl + ": result = " + newMsg.m_result.ToString() + ", msg = " + newMsg.m_msg + ", exception = " + newMsg.m_exception);
                if (callback != null)
                    callback(newMsg);
            }
            else
            {
                if (HandleErrorByCallback && callback != null)
                    callback(newMsg);
                else
                    HandleErrors(newMsg);
            }
        });
    }
    /// <summary>
    /// Ends the current invitation battle. The request carries no fields, and the reply is logged
    /// and passed on like the other invitation calls.
    /// </summary>
    public void EndInvitationBattle(Action<WebMsg> callback = null)
    {
        Game.EndPvpBattleInvitationMsg _msg = new Game.EndPvpBattleInvitationMsg();
        _SendMsg(_msg, rslt =>
        {
            Game.EndPvpBattleInvitationMsg newMsg = _ProcessReceiveMsg(rslt) as Game.EndPvpBattleInvitationMsg;
            if (newMsg.ErrorCode == 0)
            {
                Debug.Log(_msg.ActionUrl + ": result = " + newMsg.m_result + ", msg = " + newMsg.m_msg + ", exception = " + newMsg.m_exception);
                if (callback != null)
                    callback(newMsg);
            }
            else
            {
                if (HandleErrorByCallback && callback != null)
                    callback(newMsg);
                else
                    HandleErrors(newMsg);
            }
        });
    }
    /// <summary>
    /// Requests the server's current time. The reply goes to the listener; ServerTime is not
    /// updated here.
    /// </summary>
    public void GetTimeNow()
    {
        Game.GetTimeNow msg = new Game.GetTimeNow();
        _SendMsg(msg, _OnGetTimeNonw);
    }
    private void _OnGetTimeNonw(WebService.CWebServiceResult rslt)
    {
        Game.GetTimeNow msg = _ProcessReceiveMsg(rslt) as Game.GetTimeNow;
        if (msg.ErrorCode == 0)
        {
            Listener.OnGetTimeNow(msg);
        }
        else
        {
            if (HandleErrorByCallback)
                Listener.OnGetTimeNow(msg);
            else
                HandleErrors(msg);
        }
    }
    /// <summary>
    /// Claims a promotion gift. The type string is sent in the message's m_Platform field, and the
    /// reply is handed to the listener without local changes.
    /// </summary>
    public void GetPromotionGift(string type)
    {
        Game.GetPromotionGiftMsg msg = new Game.GetPromotionGiftMsg();
        msg.m_Platform = type;
        _SendMsg(msg, _GetPromotionGift);
    }
    private void _GetPromotionGift(WebService.CWebServiceResult rslt)
    {
        Game.GetPromotionGiftMsg msg = _ProcessReceiveMsg(rslt) as Game.GetPromotionGiftMsg;
        if (msg.ErrorCode == 0)
        {
            Listener.OnGetPromotionGift(msg);
        }
        else
        {
            if (HandleErrorByCallback)
                Listener.OnGetPromotionGift(msg);
            else
                HandleErrors(msg);
        }
    }
    #endregion
}
