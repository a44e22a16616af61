/*
 * Client requests for the daily payoff, gleg, lesson, quest and star rewards, real-time rank
 * battles, leaderboards, the military saint level check and escort runs. Each method sends one
 * server message and applies the reply. The first five methods post a named route with anonymous
 * parameters and parse the reply JSON with CJsonValue. They write rewards into PlayerData.Instance
 * and then invoke an optional callback. Most later methods build a typed Game message, send it
 * with _SendMsg and route the decoded reply in a paired _On handler: ErrorCode 0 goes to Listener,
 * a failure goes to Listener when HandleErrorByCallback is set, and otherwise to HandleErrors.
 * Some handlers also update SelfData currencies, cards or points and refresh the top frame before
 * notifying.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Game;
using MiniJSON;

public partial class MessageHandler
{
    /// <summary>
    /// Requests the daily payoff, and the lambda runs on the reply. When "result" is true it resets
    /// the daily-show counters, grants each reward kind the reply carries, and queues popups and
    /// message boxes. Whatever the result, it then calls the callback and clears the challenge
    /// dictionaries and the donate count.
    /// </summary>
    public void GetPayoff(Action<WebMsg> callback = null)
    {
        Send(new WebMsg("player/get_payoff"), (msg) =>
        {
            CJsonValue result = new CJsonValue(msg.resultJson);
            if (result.Get<bool>("result"))
            {

                // Setting these to 0 (or "0") puts the daily announcement, recommend, event gift
                // and first-buy counters back to their starting value once the payoff succeeds.
                OnlineAnnouncement.ToDayShow = 0;
                Recommend.DailyShowRecommend = 0;
                EventGiftListPage.DailyShowEventGift = "0";
                FirstBuyGold.DailyShowFirstBuy = 0;
                int ticket = result.Get<int>("ticket");
                int gold = result.Get<int>("gold");
                // pvpRewards becomes null when the key is missing or is not a list, and soulReward
                // stays null when absent; either null skips its block below.
                IList pvpRewards = result.Get("pvpRewards") as IList;
                int moneyBattleReward = result.Get<int>("moneyBattleReward");
                object soulReward = result.Get("soulReward");


                if (ticket > 0)
                {
                    PlayerData.Instance.ticket += ticket;
                    PlayerData.Instance.PopupQueue.Enqueue(string.Format(MainUIGeneral.FormatString(8000030), ticket));
                }

                if (gold > 0)
                {
                    PlayerData.Instance.GoldCoin += gold;
                    // Reads the deadline of the payable attribute, with DateTimeOffset.MinValue as
                    // the fallback when none is found.
                    DateTimeOffset deadLine = PlayerData.Instance.GetAttrDeadline(PlayerData.PlayerAttr.Kind.payable, 1, DateTimeOffset.MinValue);
                    // Whole days left, truncated and clamped at zero: a deadline 2.7 days away
                    // gives 2, and a past deadline or the MinValue fallback gives 0.
                    int days = Math.Max(0, (int)(deadLine - ServerTime.Now).TotalDays);
                    PlayerData.Instance.PopupQueue.Enqueue(string.Format(MainUIGeneral.FormatString(8000031), days));
                }

                if (soulReward != null)
                {
                    // The soul reward object is serialized back to JSON so the card deserializer
                    // can read it; the message shows the card name twice and then its amount.
                    Card MingJiang = MsgHelper.DeserializeCard(Json.Serialize(result.Get("soulReward")));
                    PlayerData.Instance.AddCard(MingJiang);
                    PlayerData.Instance.MessageQueue.Enqueue(new UIMessageBoxInfo()
                    {
                        title = CommonData.Text(5000256),
                        infomation = string.Format(MainUIGeneral.FormatString(5010025), MingJiang.Info.Name, MingJiang.Info.Name, MingJiang.Amount),
                        okString = CommonData.Text(5000014)
                    });
                }

                if (pvpRewards != null)
                {
                    // Each entry names a point type that indexes pvpPoint, together with that
                    // entry's point, silver, gold, round bonus and worship bonus.
                    foreach (var unit in pvpRewards)
                    {

                        CJsonValue pvpReward = new CJsonValue(unit);
                        int type = pvpReward.Get<int>("type");
                        int point = pvpReward.Get<int>("point");
                        int silver = pvpReward.Get<int>("silver");
                        int _gold = pvpReward.Get<int>("gold");
                        int roundBonus = pvpReward.Get<int>("roundBonus");
                        int worshipBonus = pvpReward.Get<int>("worshipBonus");
                        // The round bonus counts toward the same point total as the base points.
                        int pointAll = point + roundBonus;

                        // Adds only when the sum stays below int.MaxValue and otherwise pins the
                        // total there. With a total of 100 and pointAll 50 the result is 150; with
                        // a total of int.MaxValue - 10 and pointAll 20 the test fails and the
                        // value becomes int.MaxValue.
                        if ((int.MaxValue - pointAll) > PlayerData.Instance.pvpPoint[type])
                        {
                            PlayerData.Instance.pvpPoint[type] += pointAll;
                        }
                        else
                        {
                            PlayerData.Instance.pvpPoint[type] = int.MaxValue;
                        }

                        PlayerData.Instance.SilverCoin += silver;
                        PlayerData.Instance.GoldCoin += _gold;

                        var message = new System.Text.StringBuilder();
                        // When the amount is zero or less the format string is empty, so nothing
                        // is appended; only positive amounts add a line, and all-zero entries
                        // leave the builder empty.
                        message.AppendFormat(point > 0 ? "{0}\n" : string.Empty, string.Format(MainUIGeneral.FormatString(5000257), point));
                        message.AppendFormat(roundBonus > 0 ? "{0}\n" : string.Empty, string.Format(MainUIGeneral.FormatString(5000269), roundBonus));
                        message.AppendFormat(silver > 0 ? "{0}\n" : string.Empty, string.Format(MainUIGeneral.FormatString(5000059), silver));
                        message.AppendFormat(_gold > 0 ? "{0}\n" : string.Empty, string.Format(MainUIGeneral.FormatString(5000060), _gold));

                        // Points and currencies are credited for every type, but the summary box
                        // appears only for the GamePVPPoint type and only when at least one line
                        // was added.
                        if (message.Length > 0 && type == (int)PVPPoint.GamePVPPoint)
                        {
                            PlayerData.Instance.MessageQueue.Enqueue(new UIMessageBoxInfo()
                            {
                                title = CommonData.Text(5000256),
                                infomation = message.ToString().Trim(),
                                okString = CommonData.Text(5000014)
                            });
                        }
                        // The builder is dropped before the separate worship bonus message is
                        // built.
                        message = null;

                        // The worship bonus gets its own box under the same type condition. Its
                        // silver is credited through GameApp.Instance.SelfData, not through
                        // PlayerData.Instance like the other currencies here.
                        var bonusMessage = new System.Text.StringBuilder();
                        bonusMessage.AppendFormat(worshipBonus > 0 ? "{0}\n" : string.Empty, string.Format(MainUIGeneral.FormatString(5120904), worshipBonus));
                        Game.GameApp.Instance.SelfData.SilverCoin += worshipBonus;

                        if (bonusMessage.Length > 0 && type == (int)PVPPoint.GamePVPPoint)
                        {
                            PlayerData.Instance.MessageQueue.Enqueue(new UIMessageBoxInfo()
                            {
                                title = CommonData.Text(5000256),
                                infomation = bonusMessage.ToString().Trim(),
                                okString = CommonData.Text(5000014)
                            });
                        }
                    }
                }

                // The money battle reward goes into pvpPoint slot 3, with the same clamp at
                // int.MaxValue as the per-type points, and then a popup is queued.
                if (moneyBattleReward > 0)
                {
                    if ((int.MaxValue - moneyBattleReward) > PlayerData.Instance.pvpPoint[3])
                    {
                        PlayerData.Instance.pvpPoint[3] += moneyBattleReward;
                    }
                    else
                    {
                        PlayerData.Instance.pvpPoint[3] = int.MaxValue;
                    }
                    PlayerData.Instance.PopupQueue.Enqueue(string.Format(MainUIGeneral.FormatString(5001271), moneyBattleReward));
                }


            }
            // Runs on both success and failure, before the cleanup below, so the callback still
            // sees the challenge dictionaries and donate count as they were.
            if (callback != null) callback(msg);
            // These resets run even when "result" is false.
            Game.GameApp.Instance.MsgHandler.challengeOpenDic.Clear();
            Game.GameApp.Instance.MsgHandler.challengeTimeDic.Clear();
            GuildDonateItem.CanDonateTimes = 0;
            Debug.Log("GuildDonateItem.CanDonateTimes:" + GuildDonateItem.CanDonateTimes);
        }, true);
    }

    /// <summary>
    /// Claims one gleg by id. On success the id is set to 1 in dailyGlegCount, and a positive
    /// "stamina" value is applied with the current server timestamp. The callback receives the
    /// success flag and the server's "msg" text.
    /// </summary>
    public static void GetGleg(int glegId, Action<bool, string> callback = null)
    {
        Game.GameApp.Instance.MsgHandler.Send("player/get_gleg", new { gleg_id = glegId }, (string json) =>
        {
            CJsonValue result = new CJsonValue(json);
            bool success = false;
            // Assigns and tests in one step, so success carries the server's result into the
            // callback whichever branch runs.
            if (success = result.Get<bool>("result"))
            {
                PlayerData.Instance.dailyGlegCount[glegId] = 1;

                int staileUse = result.Get<int>("stamina");
                // A zero or missing stamina value leaves stamina untouched.
                if (staileUse > 0)
                {
                    PlayerData.Instance.SetStamina(staileUse, ServerTime.TimeStamp);
                }
            }
            if (callback != null) callback(success, result.Get<string>("msg"));
        }, true);
    }

    /// <summary>
    /// The id list is sent as one JSON-array string in the lessons field, not as separate
    /// parameters.
    /// </summary>
    public static void CompleteLesson(List<int> lessonIds, Action<bool, string> callback = null)
    {
        Game.GameApp.Instance.MsgHandler.Send("player/complete_lesson", new { lessons = MiniJSON.Json.Serialize(lessonIds) }, (string json) =>
        {
            CJsonValue result = new CJsonValue(json);
            bool success = false;
            if (success = result.Get<bool>("result"))
            {
                // The closure reads lessonIds when the reply arrives, so it marks whatever ids the
                // list holds at that moment as complete, including any the caller added after
                // sending.
                lessonIds.ForEach((lessonId) =>
                {
                    PlayerData.Instance.lesson[lessonId] = 1;
                });
            }
            if (callback != null) callback(success, result.Get<string>("msg"));
        }, true);
    }

    // 任务奖励领取
    public static void GetQuestReward(int questId, Action<bool, string> callback = null)
    {
        // The quest definition is looked up before anything is sent. A null entry ends the call at
        // once with a failure callback and makes no request.
        var qeust = CommonData.Instance.QuestTable[questId];
        if (qeust == null)
        {
            if (callback != null) callback(false, string.Format("No cardInfo {0}", questId));
        }
        else
        {
            // CStart sends the locally stored cumulative start, as a string, alongside the quest
            // id.
            Game.GameApp.Instance.MsgHandler.Send("player/get_quest_reward", new
            {
                Questid = questId,
                CStart = PlayerData.Instance.CumulativeStart.ToString()
            }, (string json) =>
            {
                CJsonValue result = new CJsonValue(json);
                bool success = false;
                if (success = result.Get<bool>("result"))
                {
                    Game.GameApp.Instance.MsgHandler.sendResponse(true);
                    // Sets the quest's entry to 2 in the table for its type. GrowthFund and
                    // IAPGiftBag quests also write into activityAchievement, and any other quest
                    // type gets no state change here.
                    switch (qeust.type)
                    {
                        case Quest.Type.DailyQuest: PlayerData.Instance.dailyQuest[questId] = 2; break;
                        case Quest.Type.Achievement: PlayerData.Instance.achievement[questId] = 2; break;
                        case Quest.Type.ActivityDailyQuest: PlayerData.Instance.activityDailyQuest[questId] = 2; break;
                        case Quest.Type.ActivityAchievement: PlayerData.Instance.activityAchievement[questId] = 2; break;
                        case Quest.Type.GrowthFund: PlayerData.Instance.activityAchievement[questId] = 2; break;
                        case Quest.Type.IAPGiftBag: PlayerData.Instance.activityAchievement[questId] = 2; break;
                    }
                    // The reply's "detail" object is serialized back to JSON and merged into
                    // player data with mode 1, and then each granted card is added.
                    PlayerData.Instance.DeserializeFromJson(new JSONObject(Json.Serialize(result.Get("detail")), true), 1);

                    IList cards = result.Get("cards") as IList;
                    foreach (var card in cards)
                    {
                        PlayerData.Instance.AddCard(MsgHelper.DeserializeCard(card));
                    }

                    // "start" defaults to 0 when absent. Only a non-zero value replaces the
                    // cumulative start and total, so a reply without it leaves both as they were.
                    long cumulativeStart = result.Get<long>("start", 0);
                    if (cumulativeStart != 0)
                    {
                        PlayerData.Instance.CumulativeStart = cumulativeStart;
                        PlayerData.Instance.CumulativeTimes = result.Get<long>("total", 0);
                    }
                }
                if (callback != null) callback(success, result.Get<string>("msg"));
            }, true);
        }
    }

    // 资料片领星
    public static void GetStarReward(int rewardId, Action<bool, string> callback = null)
    {
        // When no reward data is found for the id, the call fails through the callback without
        // contacting the server.
        var reward = CommonData.Instance.StarsRewadrTable.GetStarsRewardData(rewardId);
        if (reward == null)
        {
            if (callback != null) callback(false, string.Format("No rewardInfo {0}", rewardId));
        }
        else
        {
            Game.GameApp.Instance.MsgHandler.Send("player/get_star_reward", new { id = rewardId }, (string json) =>
            {
                CJsonValue result = new CJsonValue(json);
                bool success = false;
                if (success = result.Get<bool>("result"))
                {
                    // Flags this reward id with 1, then merges the reply's detail and cards the
                    // same way as quest rewards.
                    PlayerData.Instance.starReward[rewardId] = 1;
                    PlayerData.Instance.DeserializeFromJson(new JSONObject(Json.Serialize(result.Get("detail")), true), 1);

                    IList cards = result.Get("cards") as IList;
                    foreach (var card in cards)
                    {
                        PlayerData.Instance.AddCard(MsgHelper.DeserializeCard(card));
                    }
                }

                // The callback gets the server's "msg" text on success and on failure.
                if (callback != null) callback(success, result.Get<string>("msg"));
            }, true);
        }
    }





    /// <summary>
    /// Starts the typed-message pattern used by the rest of the file. This request has no fields,
    /// and its reply is routed in _OnGetPvpExpeditionNowLevel.
    /// </summary>
    public void GetPvpExpeditionNowLevel()
    {
        Game.GetPvpExpeditionNowLevel msg = new Game.GetPvpExpeditionNowLevel();
        // Every _SendMsg call in this file passes true as the last argument.
        _SendMsg(msg, _OnGetPvpExpeditionNowLevel, true);
    }

    /// <summary>
    /// Routes the decoded reply three ways. ErrorCode 0 goes to the listener. A failure also goes
    /// to the listener when HandleErrorByCallback is set, so listener code must check ErrorCode
    /// itself. Otherwise HandleErrors takes the message. Later handlers use the same routing unless
    /// noted.
    /// </summary>
    public void _OnGetPvpExpeditionNowLevel(WebService.CWebServiceResult rslt)
    {
        var msg = _ProcessReceiveMsg(rslt) as Game.GetPvpExpeditionNowLevel;
        if (msg.ErrorCode == 0)
        {
            Listener.OnGetPvpExpeditionNowLevel(msg);
        }
        else if (HandleErrorByCallback)
        {
            Listener.OnGetPvpExpeditionNowLevel(msg);
        }
        else
        {
            HandleErrors(msg);
        }
    }

    /// <summary>
    /// Sends an empty request for the current PVP state; _OnGetPvpNowState routes the reply.
    /// </summary>
    public void GetPvpNowState()
    {
        Game.GetPvpNowState msg = new Game.GetPvpNowState();
        _SendMsg(msg, _OnGetPvpNowState, true);
    }

    public void _OnGetPvpNowState(WebService.CWebServiceResult rslt)
    {
        var msg = _ProcessReceiveMsg(rslt) as Game.GetPvpNowState;
        if (msg.ErrorCode == 0)
        {
            Listener.OnGetPvpNowState(msg);
        }
        else if (HandleErrorByCallback)
        {
            Listener.OnGetPvpNowState(msg);

        }
        else
        {
            HandleErrors(msg);
        }
    }
    /// <summary>
    /// Sends the target player id and the north value of the worship request.
    /// </summary>
    public void rank_battle_worshiper(long targetid, int north)
    {
        Game.rank_battle_worshiper msg = new Game.rank_battle_worshiper();
        msg._targetid = targetid;
        msg._north = north;
        _SendMsg(msg, _Onrank_battle_worshiper, true);
    }

    public void _Onrank_battle_worshiper(WebService.CWebServiceResult rslt)
    {
        var msg = _ProcessReceiveMsg(rslt) as Game.rank_battle_worshiper;
        // The daily worship counter is keyed by 100000 plus north, so north 2 is counted under key
        // 100002.
        int key = 100000 + msg._north;
        Game.GameApp.Instance.SelfData.dailypvpWorshipCount[key]++;
        if (msg.ErrorCode == 0)
        {
            Listener.Onrank_battle_worshiper(msg);
        }
        else if (HandleErrorByCallback)
        {
            Listener.Onrank_battle_worshiper(msg);
        }
        else
        {
            HandleErrors(msg);
        }
    }

    /// <summary>
    /// Claims the real-time rank battle rewards; the reply carries currency amounts, per-kind point
    /// amounts and a card list.
    /// </summary>
    public void rank_battle_getreward_realtime()
    {
        Game.rank_battle_getreward_realtime msg = new Game.rank_battle_getreward_realtime();
        _SendMsg(msg, _Onrank_battle_getreward_realtime, true);
    }

    public void _Onrank_battle_getreward_realtime(WebService.CWebServiceResult rslt)
    {
        var msg = _ProcessReceiveMsg(rslt) as Game.rank_battle_getreward_realtime;
        // Each currency and point amount from the reply is added to its own slot in SelfData.
        // Reward cards are then added and the top frame refreshed, all before the listener is
        // notified.
        Game.GameApp.Instance.SelfData.GoldCoin += msg._goldcoin;
        Game.GameApp.Instance.SelfData.SilverCoin += msg._silvercoin;
        Game.GameApp.Instance.SelfData.pvpPoint[(int)PVPPoint.GamePVPPoint] += msg._PVPPoint;
        Game.GameApp.Instance.SelfData.pvpPoint[(int)PVPPoint.GameExpeditionPoint] += msg._ExperditionPoint;
        Game.GameApp.Instance.SelfData.pvpPoint[(int)PVPPoint.GameMoney] += msg._MoneyPoint;
        Game.GameApp.Instance.SelfData.pvpPoint[(int)PVPPoint.GameRealtimePoint] += msg._RealtimeCoin;
        for (int i = 0; i < msg._rewardlist.Count; i++)
        {
            Game.GameApp.Instance.SelfData.AddCard(msg._rewardlist[i]);
        }
        Main.Instance.topFrame.Refresh();
        if (msg.ErrorCode == 0)
        {
            Listener.Onrank_battle_getreward_realtime(msg);
        }
        else if (HandleErrorByCallback)
        {
            Listener.Onrank_battle_getreward_realtime(msg);
        }
        else
        {
            HandleErrors(msg);
        }
    }

    /// <summary>
    /// Sends the give-up request for the real-time battle with no fields.
    /// </summary>
    public void rank_battle_giveup_realtime()
    {
        Game.rank_battle_giveup_realtime msg = new Game.rank_battle_giveup_realtime();
        _SendMsg(msg, _Onrank_battle_giveup_realtime, true);
    }

    public void _Onrank_battle_giveup_realtime(WebService.CWebServiceResult rslt)
    {
        var msg = _ProcessReceiveMsg(rslt) as Game.rank_battle_giveup_realtime;
        if (msg.ErrorCode == 0)
        {
            Listener.Onrank_battle_giveup_realtime(msg);
        }
        else if (HandleErrorByCallback)
        {
            Listener.Onrank_battle_giveup_realtime(msg);
        }
        else
        {
            HandleErrors(msg);
        }
    }

    /// <summary>
    /// Fetches the real-time battle record with an empty request.
    /// </summary>
    public void rank_battle_record_realtime()
    {
        Game.rank_battle_record_realtime msg = new Game.rank_battle_record_realtime();
        _SendMsg(msg, _Onrank_battle_record_realtime, true);
    }

    public void _Onrank_battle_record_realtime(WebService.CWebServiceResult rslt)
    {
        var msg = _ProcessReceiveMsg(rslt) as Game.rank_battle_record_realtime;
        if (msg.ErrorCode == 0)
        {
            Listener.Onrank_battle_record_realtime(msg);
        }
        else if (HandleErrorByCallback)
        {
            Listener.Onrank_battle_record_realtime(msg);
        }
        else
        {
            HandleErrors(msg);
        }
    }

    /// <summary>
    /// win is forwarded unchanged as an int.
    /// </summary>
    public void rank_battle_result_realtime(int win)
    {
        Game.rank_battle_result_realtime msg = new Game.rank_battle_result_realtime();
        msg._win = win;
        _SendMsg(msg, _Onrank_battle_result_realtime, true);
    }

    public void _Onrank_battle_result_realtime(WebService.CWebServiceResult rslt)
    {
        var msg = _ProcessReceiveMsg(rslt) as Game.rank_battle_result_realtime;
        if (msg.ErrorCode == 0)
        {
            Listener.Onrank_battle_result_realtime(msg);
        }
        else if (HandleErrorByCallback)
        {
            Listener.Onrank_battle_result_realtime(msg);
        }
        else
        {
            HandleErrors(msg);
        }
    }

    /// <summary>
    /// Sends the real-time reset request with no fields; the handler only routes the reply.
    /// </summary>
    public void rank_battle_reset_realtime()
    {
        Game.rank_battle_reset_realtime msg = new Game.rank_battle_reset_realtime();
        _SendMsg(msg, _Onrank_battle_reset_realtime, true);
    }

    public void _Onrank_battle_reset_realtime(WebService.CWebServiceResult rslt)
    {
        var msg = _ProcessReceiveMsg(rslt) as Game.rank_battle_reset_realtime;
        if (msg.ErrorCode == 0)
        {
            Listener.Onrank_battle_reset_realtime(msg);
        }
        else if (HandleErrorByCallback)
        {
            Listener.Onrank_battle_reset_realtime(msg);
        }
        else
        {
            HandleErrors(msg);
        }
    }

    /// <summary>
    /// Requests the real-time battle data with an empty message.
    /// </summary>
    public void rank_battle_data_realtime()
    {
        Game.rank_battle_data_realtime msg = new Game.rank_battle_data_realtime();
        _SendMsg(msg, _Onrank_battle_data_realtime, true);
    }

    public void _Onrank_battle_data_realtime(WebService.CWebServiceResult rslt)
    {
        var msg = _ProcessReceiveMsg(rslt) as Game.rank_battle_data_realtime;
        if (msg.ErrorCode == 0)
        {
            Listener.Onrank_battle_data_realtime(msg);
        }
        else if (HandleErrorByCallback)
        {
            Listener.Onrank_battle_data_realtime(msg);
        }
        else
        {
            HandleErrors(msg);
        }
    }

    /// <summary>
    /// spendmoney is forwarded as given; on success the reply reports the resulting gold balance in
    /// _nowGold.
    /// </summary>
    public void rank_battle_buytick_realtime(int spendmoney)
    {
        Game.rank_battle_buytick_realtime msg = new Game.rank_battle_buytick_realtime();
        msg._spendmoney = spendmoney;
        _SendMsg(msg, _Onrank_battle_buytick_realtime, true);
    }

    public void _Onrank_battle_buytick_realtime(WebService.CWebServiceResult rslt)
    {
        var msg = _ProcessReceiveMsg(rslt) as Game.rank_battle_buytick_realtime;
        if (msg.ErrorCode == 0)
        {
            // Gold is overwritten with the server's balance rather than adjusted, so the client
            // total matches the server after the purchase, and the top frame is refreshed before
            // the listener runs.
            Game.GameApp.Instance.SelfData.GoldCoin = msg._nowGold;
            Main.Instance.topFrame.Refresh();
            Listener.Onrank_battle_buytick_realtime(msg);
        }
        else if (HandleErrorByCallback)
        {
            Listener.Onrank_battle_buytick_realtime(msg);
        }
        else
        {
            HandleErrors(msg);
        }
    }

    /// <summary>
    /// Uses SendMsg rather than _SendMsg and passes false as the last argument.
    /// </summary>
    public void checknetwork()
    {
        Game.checknetwork msg = new Game.checknetwork();
        SendMsg(msg, _Onchecknetwork, false);
    }
    public void _Onchecknetwork(WebService.CWebServiceResult rslt)
    {
        var msg = _ProcessReceiveMsg(rslt) as Game.checknetwork;
        if (msg.ErrorCode == 0)
        {
            Listener.Onchecknetwork(msg);
        }
        else if (HandleErrorByCallback)
        {
            Listener.Onchecknetwork(msg);
        }
        else
        {
            // Without HandleErrorByCallback, a failed check goes to OnchecknetworkFail instead of
            // HandleErrors, so the listener hears about every outcome.
            Listener.OnchecknetworkFail(msg);
        }
    }

    /// <summary>
    /// type is forwarded unchanged to select the leaderboard.
    /// </summary>
    public void rank_battle_leaderboard_realtime(int type)
    {
        Game.rank_battle_leaderboard_realtime msg = new Game.rank_battle_leaderboard_realtime();
        msg._type = type;
        _SendMsg(msg, _Onrank_battle_leaderboard_realtime, true);
    }

    public void _Onrank_battle_leaderboard_realtime(WebService.CWebServiceResult rslt)
    {
        var msg = _ProcessReceiveMsg(rslt) as Game.rank_battle_leaderboard_realtime;
        if (msg.ErrorCode == 0)
        {
            Listener.Onrank_battle_leaderboard_realtime(msg);
        }
        else if (HandleErrorByCallback)
        {
            Listener.Onrank_battle_leaderboard_realtime(msg);
        }
        else
        {
            HandleErrors(msg);
        }
    }

    /// <summary>
    /// Requests the season data with an empty message.
    /// </summary>
    public void rank_battle_seasondata_realtime()
    {
        Game.rank_battle_seasondata_realtime msg = new Game.rank_battle_seasondata_realtime();
        _SendMsg(msg, _Onrank_battle_seasondata_realtime, true);
    }

    public void _Onrank_battle_seasondata_realtime(WebService.CWebServiceResult rslt)
    {
        var msg = _ProcessReceiveMsg(rslt) as Game.rank_battle_seasondata_realtime;
        if (msg.ErrorCode == 0)
        {
            Listener.Onrank_battle_seasondata_realtime(msg);
        }
        else if (HandleErrorByCallback)
        {
            Listener.Onrank_battle_seasondata_realtime(msg);
        }
        else
        {
            HandleErrors(msg);
        }
    }

    /// <summary>
    /// Sends a player-versus-player challenge against the given opponent id.
    /// </summary>
    public void rank_battle_challenge_realtime_player_vs_player(long opponent_id)
    {
        Game.rank_battle_challenge_realtime_player_vs_player msg = new Game.rank_battle_challenge_realtime_player_vs_player();
        msg._opponent_id = opponent_id;
        _SendMsg(msg, _Onrank_battle_challenge_realtime_player_vs_player, true);
    }

    public void _Onrank_battle_challenge_realtime_player_vs_player(WebService.CWebServiceResult rslt)
    {
        var msg = _ProcessReceiveMsg(rslt) as Game.rank_battle_challenge_realtime_player_vs_player;
        if (msg.ErrorCode == 0)
        {
            Listener.Onrank_battle_challenge_realtime_player_vs_player(msg);
        }
        else if (HandleErrorByCallback)
        {
            Listener.Onrank_battle_challenge_realtime_player_vs_player(msg);
        }
        else
        {
            HandleErrors(msg);
        }
    }

    /// <summary>
    /// type is forwarded unchanged; the handler only routes the reply.
    /// </summary>
    public void get_player_leaderboard_data(int type)
    {
        Game.get_player_leaderboard_data msg = new Game.get_player_leaderboard_data();
        msg._type = type;
        _SendMsg(msg, _Onget_player_leaderboard_data, true);
    }

    public void _Onget_player_leaderboard_data(WebService.CWebServiceResult rslt)
    {
        var msg = _ProcessReceiveMsg(rslt) as Game.get_player_leaderboard_data;
        if (msg.ErrorCode == 0)
        {
            Listener.Onget_player_leaderboard_data(msg);
        }
        else if (HandleErrorByCallback)
        {
            Listener.Onget_player_leaderboard_data(msg);
        }
        else
        {
            HandleErrors(msg);
        }
    }

    /// <summary>
    /// pvp_type is forwarded unchanged to select which PVP leaderboard is returned.
    /// </summary>
    public void get_pvp_leaderboard_data(int pvp_type)
    {
        Game.get_pvp_leaderboard_data msg = new Game.get_pvp_leaderboard_data();
        msg._pvp_type = pvp_type;
        _SendMsg(msg, _Onget_pvp_leaderboard_data, true);
    }

    public void _Onget_pvp_leaderboard_data(WebService.CWebServiceResult rslt)
    {
        var msg = _ProcessReceiveMsg(rslt) as Game.get_pvp_leaderboard_data;
        if (msg.ErrorCode == 0)
        {
            Listener.Onget_pvp_leaderboard_data(msg);
        }
        else if (HandleErrorByCallback)
        {
            Listener.Onget_pvp_leaderboard_data(msg);
        }
        else
        {
            HandleErrors(msg);
        }
    }



    /// <summary>
    /// Sends both the guild id and the leaderboard type.
    /// </summary>
    public void get_guild_leaderboard_data(int guild_id, int type)
    {
        Game.get_guild_leaderboard_data msg = new Game.get_guild_leaderboard_data();
        msg._guild_id = guild_id;
        msg._type = type;
        _SendMsg(msg, _Onget_guild_leaderboard_data, true);
    }

    public void _Onget_guild_leaderboard_data(WebService.CWebServiceResult rslt)
    {
        var msg = _ProcessReceiveMsg(rslt) as Game.get_guild_leaderboard_data;
        if (msg.ErrorCode == 0)
        {
            Listener.Onget_guild_leaderboard_data(msg);
        }
        else if (HandleErrorByCallback)
        {
            Listener.Onget_guild_leaderboard_data(msg);
        }
        else
        {
            HandleErrors(msg);
        }
    }
    /// <summary>
    /// Requests the real-time battle restriction data with an empty message.
    /// </summary>
    public void get_pvp_realtime_battle_restrict()
    {
        Game.get_pvp_realtime_battle_restrict msg = new Game.get_pvp_realtime_battle_restrict();
        _SendMsg(msg, _Onget_pvp_realtime_battle_restrict, true);
    }

    public void _Onget_pvp_realtime_battle_restrict(WebService.CWebServiceResult rslt)
    {
        var msg = _ProcessReceiveMsg(rslt) as Game.get_pvp_realtime_battle_restrict;
        if (msg.ErrorCode == 0)
        {
            Listener.Onget_pvp_realtime_battle_restrict(msg);
        }
        else if (HandleErrorByCallback)
        {
            Listener.Onget_pvp_realtime_battle_restrict(msg);
        }
        else
        {
            HandleErrors(msg);
        }
    }

    /// <summary>
    /// Sends exp, the saint level and the one-key flag. This method takes a callback instead of
    /// using Listener: on ErrorCode 0 it may update MilitarySaintLevel and then invokes the
    /// callback. On failure the callback runs only when HandleErrorByCallback is set; otherwise
    /// HandleErrors runs and the callback is skipped.
    /// </summary>
    public void CheckMilitarySaintLevel(int exp, int sLevel, bool oneKey, Action<Game.CheckMilitarySaintLevelUpMsg> callback = null)
    {
        Game.CheckMilitarySaintLevelUpMsg msg = new Game.CheckMilitarySaintLevelUpMsg();
        msg.m_exp = exp;
        msg.m_saintLevel = sLevel;
        msg.m_onekey = oneKey;
        _SendMsg(msg, (WebService.CWebServiceResult rslt) =>
            {
                var m = _ProcessReceiveMsg(rslt) as Game.CheckMilitarySaintLevelUpMsg;
                if (m.ErrorCode == 0)
                {
                    if (msg.m_Result)
                    {
                        Game.GameApp.Instance.SelfData.MilitarySaintLevel = msg.m_afterLevel;
                    }
                    if (callback != null)
                        callback.Invoke(m);
                }
                else if (HandleErrorByCallback)
                {
                    if (callback != null)
                        callback.Invoke(m);
                }
                else
                {
                    HandleErrors(m);
                }
            }, true);
    }


    /// <summary>
    /// Requests the escort data with an empty message.
    /// </summary>
    public void get_escort_data()
    {
        Game.get_escort_data msg = new Game.get_escort_data();
        _SendMsg(msg, _Onget_escort_data, true);
    }

    public void _Onget_escort_data(WebService.CWebServiceResult rslt)
    {
        var msg = _ProcessReceiveMsg(rslt) as Game.get_escort_data;
        if (msg.ErrorCode == 0)
        {
            Listener.Onget_escort_data(msg);
        }
        else if (HandleErrorByCallback)
        {
            Listener.Onget_escort_data(msg);
        }
        else
        {
            HandleErrors(msg);
        }
    }

    /// <summary>
    /// Requests a random escort car; the reply is routed unchanged to the listener.
    /// </summary>
    public void get_escort_randomcar()
    {
        Game.get_escort_randomcar msg = new Game.get_escort_randomcar();
        _SendMsg(msg, _Onget_escort_randomcar, true);
    }

    public void _Onget_escort_randomcar(WebService.CWebServiceResult rslt)
    {
        var msg = _ProcessReceiveMsg(rslt) as Game.get_escort_randomcar;
        if (msg.ErrorCode == 0)
        {
            Listener.Onget_escort_randomcar(msg);
        }
        else if (HandleErrorByCallback)
        {
            Listener.Onget_escort_randomcar(msg);
        }
        else
        {
            HandleErrors(msg);
        }
    }

    /// <summary>
    /// The sp count is sent as a string.
    /// </summary>
    public void set_escort_sp(string spcount)
    {
        Game.set_escort_sp msg = new Game.set_escort_sp();
        msg._spcount = spcount;
        _SendMsg(msg, _Onset_escort_sp, true);
    }

    public void _Onset_escort_sp(WebService.CWebServiceResult rslt)
    {
        var msg = _ProcessReceiveMsg(rslt) as Game.set_escort_sp;
        if (msg.ErrorCode == 0)
        {
            Listener.Onset_escort_sp(msg);
        }
        else if (HandleErrorByCallback)
        {
            Listener.Onset_escort_sp(msg);
        }
        else
        {
            HandleErrors(msg);
        }
    }

    /// <summary>
    /// Sends the group id, card ids, sp counts and a power value. The power is computed on the
    /// client by FightingFormula.CardGroupPower at send time, so it reflects the group as it is
    /// when the call is made.
    /// </summary>
    public void set_escort_start(int groupID, List<string> cardIDs, List<int> spCount)
    {
        Game.set_escort_start msg = new Game.set_escort_start();
        msg.m_GroupID = groupID;
        msg._Power = FightingFormula.CardGroupPower(groupID);
        msg.m_CardIDs = cardIDs;
        msg.m_spCount = spCount;
        _SendMsg(msg, _Onset_escort_start, true);
    }

    public void _Onset_escort_start(WebService.CWebServiceResult rslt)
    {
        var msg = _ProcessReceiveMsg(rslt) as Game.set_escort_start;
        if (msg.ErrorCode == 0)
        {
            Listener.Onset_escort_start(msg);
        }
        else if (HandleErrorByCallback)
        {
            Listener.Onset_escort_start(msg);
        }
        else
        {
            HandleErrors(msg);
        }
    }

    public void get_escort_car_reward()
    {
        Game.get_escort_car_reward msg = new Game.get_escort_car_reward();
        _SendMsg(msg, _Onget_escort_car_reward, true);
    }

    public void _Onget_escort_car_reward(WebService.CWebServiceResult rslt)
    {
        var msg = _ProcessReceiveMsg(rslt) as Game.get_escort_car_reward;
        if (msg.ErrorCode == 0)
        {
            // cards may be null when the reply grants none. Silver is added and the top frame
            // refreshed in either case, before the listener runs.
            if (msg.cards != null)
            {
                foreach (Game.Card card in msg.cards)
                {
                    Game.GameApp.Instance.SelfData.AddCard(card);
                }
            }
            Game.GameApp.Instance.SelfData.SilverCoin += msg._reward_silvercoin;
            Main.Instance.topFrame.Refresh();
            Listener.Onget_escort_car_reward(msg);
        }
        else if (HandleErrorByCallback)
        {
            Listener.Onget_escort_car_reward(msg);
        }
        else
        {
            HandleErrors(msg);
        }
    }

    /// <summary>
    /// Sends the target id and three member strings as given.
    /// </summary>
    public void set_escort_challenge(long targetid, string member0, string member1, string member2)
    {
        Game.set_escort_challenge msg = new Game.set_escort_challenge();
        msg._targetid = targetid;
        msg._member0 = member0;
        msg._member1 = member1;
        msg._member2 = member2;
        _SendMsg(msg, _Onset_escort_challenge, true);
    }

    public void _Onset_escort_challenge(WebService.CWebServiceResult rslt)
    {
        var msg = _ProcessReceiveMsg(rslt) as Game.set_escort_challenge;
        if (msg.ErrorCode == 0)
        {
            Listener.Onset_escort_challenge(msg);
        }
        else if (HandleErrorByCallback)
        {
            Listener.Onset_escort_challenge(msg);
        }
        else
        {
            HandleErrors(msg);
        }
    }
}
