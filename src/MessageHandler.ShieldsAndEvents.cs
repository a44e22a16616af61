/*
 * Wraps server requests for Facebook invitations, general shields, jobs, ad rewards, marquee
 * messages, red envelopes, playmore purchases, gift bags, fight records, event timing and
 * cross-server PvP. Most requests follow one pattern: a public method fills a request message and
 * hands it to _SendMsg with a completion handler, and the handler turns the CWebServiceResult back
 * into that message type through _ProcessReceiveMsg. A success result goes to the matching
 * Listener delegate. A failure goes to the same delegate when HandleErrorByCallback is set, and to
 * HandleErrors otherwise. Some handlers also update shared player state in PlayerData,
 * GameApp.Instance.SelfData or the top frame before or after notifying, and a few methods call
 * Send with a route string and read the raw JSON reply themselves.
 */
using WebService;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;
using Game;
using MiniJSON;
using GLib;

// use for send a mesage
public partial class MessageHandler
{
    // -------------------------------------------------------
    public void _OnGetFBMainInviter(CWebServiceResult rslt)
    {
        // The listener must check ErrorCode itself, because when HandleErrorByCallback is on it
        // receives failures through this same delegate.
        GetFBMainInviter msg = _ProcessReceiveMsg(rslt) as GetFBMainInviter;
        if (msg.ErrorCode == ErrorCode.None)
        {
            Listener.OnGetFBMainInviter(msg);
        }
        else if (HandleErrorByCallback)
        {
            // With HandleErrorByCallback set, HandleErrors is skipped, so the listener alone
            // decides how the failure is shown.
            Listener.OnGetFBMainInviter(msg);
        }
        else
        {
            HandleErrors(msg);
        }

    }
    // -------------------------------------------------------
    public void GetFBInviter()
    {
        // The request carries no fields; the reply is routed to _OnGetFBInviter.
        GetFBInviter msg = new GetFBInviter();
        // send
        _SendMsg(msg, _OnGetFBInviter);

    }

    /// <summary>
    /// Completes GetFBInviter with the shared three-way outcome rule; it updates no local state, so
    /// whatever the reply holds reaches only Listener.OnGetFBInviter.
    /// </summary>
    public void _OnGetFBInviter(CWebServiceResult rslt)
    {
        GetFBInviter msg = _ProcessReceiveMsg(rslt) as GetFBInviter;
        if (msg.ErrorCode == ErrorCode.None)
        {
            Listener.OnGetFBInviter(msg);
        }
        else if (HandleErrorByCallback)
        {
            Listener.OnGetFBInviter(msg);
        }
        else
        {
            HandleErrors(msg);
        }

    }

    // -------------------------------------------------------
    public void SetFBRespondingInvitations(int gameid, string fbid)
    {
        // The game id and Facebook id are copied onto the request unchanged; nothing here checks
        // for an empty fbid or a nonpositive gameid, so only the server judges them.
        SetFBRespondingInvitations msg = new SetFBRespondingInvitations();
        msg._gameID = gameid;
        msg._fbID = fbid;
        _SendMsg(msg, _OnSetFBRespondingInvitations);

    }

    /// <summary>
    /// Reports the result of SetFBRespondingInvitations without changing local data, so any local
    /// record of the invitation must be updated by the listener.
    /// </summary>
    public void _OnSetFBRespondingInvitations(CWebServiceResult rslt)
    {
        SetFBRespondingInvitations msg = _ProcessReceiveMsg(rslt) as SetFBRespondingInvitations;
        if (msg.ErrorCode == ErrorCode.None)
        {
            Listener.OnSetFBRespondingInvitations(msg);
        }
        else if (HandleErrorByCallback)
        {
            Listener.OnSetFBRespondingInvitations(msg);
        }
        else
        {
            HandleErrors(msg);
        }

    }

    // -------------------------------------------------------
    public void GetFBInviteFriendState()
    {
        // Parameterless request; the state comes back through _OnGetFBInviteFriendState.
        GetFBInviteFriendState msg = new GetFBInviteFriendState();
        // send
        _SendMsg(msg, _OnGetFBInviteFriendState);

    }

    /// <summary>
    /// Follows the shared outcome rule without touching local data.
    /// </summary>
    public void _OnGetFBInviteFriendState(CWebServiceResult rslt)
    {
        GetFBInviteFriendState msg = _ProcessReceiveMsg(rslt) as GetFBInviteFriendState;
        if (msg.ErrorCode == ErrorCode.None)
        {
            Listener.OnGetFBInviteFriendState(msg);
        }
        else if (HandleErrorByCallback)
        {
            Listener.OnGetFBInviteFriendState(msg);
        }
        else
        {
            HandleErrors(msg);
        }

    }

    // -------------------------------------------------------
    public void GetFBFriendInviteReward(int friendid, int rewardid)
    {
        // Both ids go to the server as given; the handler does not apply the reward locally, so
        // the listener must do that.
        GetFBFriendInviteReward msg = new GetFBFriendInviteReward();
        msg._friendID = friendid;
		msg._rewardID = rewardid;
		_SendMsg(msg, _OnGetFBFriendInviteReward);
		
	}
	
	/// <summary>
	/// Forwards the reward result unchanged; with HandleErrorByCallback off, failures go to
	/// HandleErrors and the listener is not called.
	/// </summary>
	public void _OnGetFBFriendInviteReward(CWebServiceResult rslt)
	{
		GetFBFriendInviteReward msg = _ProcessReceiveMsg(rslt) as GetFBFriendInviteReward;
		if (msg.ErrorCode == ErrorCode.None)
		{
			Listener.OnGetFBFriendInviteReward(msg);
		}
        else if (HandleErrorByCallback)
        {
            Listener.OnGetFBFriendInviteReward(msg);
        }
        else
		{
			HandleErrors(msg);
		}

	}


	// -------------------------------------------------------
	public void SetGeneralShield(string generalID,string shieldID, int shieldIdx)
    {
        // The slot is identified by general id, shield id and shield index together; all three are
        // copied as given and checked only by the server.
        SetGeneralShield msg = new SetGeneralShield();
        msg._generalid = generalID;
        msg._shieldid = shieldID;
        msg._shieldidx = shieldIdx;
        _SendMsg(msg, _OnSetGeneralShield);

    }

    /// <summary>
    /// Changes nothing locally; the listener decides how to reflect the new shield on the general.
    /// </summary>
    public void _OnSetGeneralShield(CWebServiceResult rslt)
    {
        SetGeneralShield msg = _ProcessReceiveMsg(rslt) as SetGeneralShield;
        if (msg.ErrorCode == ErrorCode.None)
        {
            Listener.OnSetGeneralShield(msg);
        }
        else if (HandleErrorByCallback)
        {
            Listener.OnSetGeneralShield(msg);
        }
        else
        {
            HandleErrors(msg);
        }

    }

    // -------------------------------------------------------
    public void UnloadGeneralShield(string generalID, string shieldID, int shieldIdx)
    {
        // Uses the same three identifiers as SetGeneralShield, so the same slot is addressed for
        // removal.
        UnloadGeneralShield msg = new UnloadGeneralShield();
        msg._generalid = generalID;
        msg._shieldid = shieldID;
        msg._shieldidx = shieldIdx;
        _SendMsg(msg, _OnUnloadGeneralShield);

    }

    /// <summary>
    /// Like _OnSetGeneralShield, this leaves all local data to the listener.
    /// </summary>
    public void _OnUnloadGeneralShield(CWebServiceResult rslt)
    {
        UnloadGeneralShield msg = _ProcessReceiveMsg(rslt) as UnloadGeneralShield;
        if (msg.ErrorCode == ErrorCode.None)
        {
            Listener.OnUnloadGeneralShield(msg);
        }
        else if (HandleErrorByCallback)
        {
            Listener.OnUnloadGeneralShield(msg);
        }
        else
        {
            HandleErrors(msg);
        }

    }

    // -------------------------------------------------------
    public void UpShield(string generalID, string shieldID, int shieldIdx, List<string> selectIDList)
    {
        // The list is assigned by reference, not copied, so later changes the caller makes to it
        // are visible through the request object.
        UpShield msg = new UpShield();
        msg._generalid = generalID;
        msg._shieldid = shieldID;
        msg._shieldidx = shieldIdx;
        msg._selectidlist = selectIDList;
        _SendMsg(msg, _OnUpShield);

    }

    public void _OnUpShield(CWebServiceResult rslt)
    {
        UpShield msg = _ProcessReceiveMsg(rslt) as UpShield;
        // The top frame refresh runs before ErrorCode is checked, so it happens on both success
        // and failure, and before the listener sees the reply.
        Main.Instance.topFrame.Refresh();
        
        if (msg.ErrorCode == ErrorCode.None)
        {
            Listener.OnUpShield(msg);
        }
        else if (HandleErrorByCallback)
        {
            Listener.OnUpShield(msg);
        }
        else
        {
            HandleErrors(msg);
        }

    }

    // -------------------------------------------------------
    public void UpStarShield(string generalID, string shieldID, int shieldIdx, string selectID)
    {
        // Unlike UpShield, this request carries a single selectID instead of a list.
        UpStarShield msg = new UpStarShield();
        msg._generalid = generalID;
        msg._shieldid = shieldID;
        msg._shieldidx = shieldIdx;
        msg._selectID = selectID;
        // send
        _SendMsg(msg, _OnUpStarShield);

    }

    public void _OnUpStarShield(CWebServiceResult rslt)
    {
        UpStarShield msg = _ProcessReceiveMsg(rslt) as UpStarShield;
        // Refreshes the top frame first, as _OnUpShield does, whether or not the request
        // succeeded.
        Main.Instance.topFrame.Refresh();

        if (msg.ErrorCode == ErrorCode.None)
        {
            Listener.OnUpStarShield(msg);
        }
        else if (HandleErrorByCallback)
        {
            Listener.OnUpStarShield(msg);
        }
        else
        {
            HandleErrors(msg);
        }

    }

    // -------------------------------------------------------
    public void GetJob()
    {
        // Parameterless request; its reply is handled by _OnGetJob.
        GetJob msg = new GetJob();
        _SendMsg(msg, _OnGetJob);

    }

    public void _OnGetJob(CWebServiceResult rslt)
    {
        GetJob msg = _ProcessReceiveMsg(rslt) as GetJob;
        if (msg.ErrorCode == ErrorCode.None)
        {
            Listener.OnGetJob(msg);
        }
        else if (HandleErrorByCallback)
        {
            Listener.OnGetJob(msg);
        }
        else
        {
            HandleErrors(msg);
        }

    }
    // -------------------------------------------------	跑視訊取得免費代幣
    public void ShowUnityAdsResult(int enterPageIdx = 0)
    {
        ShowUnityAdsResult msg = new ShowUnityAdsResult();
        // enterPageIdx is 0 when the caller passes nothing, and it is sent with the request
        // unchanged.
        msg._enterPageIdx = enterPageIdx;
        _SendMsg(msg, _OnShowUnityAdsResult);
    }

    public void _OnShowUnityAdsResult(CWebServiceResult rslt)
    {
        ShowUnityAdsResult msg = _ProcessReceiveMsg(rslt) as ShowUnityAdsResult;
        // The refresh runs before the error check, so it happens even when the reward is refused.
        Main.Instance.topFrame.Refresh();

        if (msg.ErrorCode == ErrorCode.None)
        {
            // A reward card is added to SelfData before the listener runs, so the listener already
            // sees it among the player's cards; a reply without a card adds nothing.
            if (msg._rewardCard != null)
            {
                GameApp.Instance.SelfData.AddCard(msg._rewardCard);
            }
            Listener.OnShowUnityAdsResult(msg);
        }
        else if (HandleErrorByCallback)
        {
            Listener.OnShowUnityAdsResult(msg);
        }
        else
        {
            HandleErrors(msg);
        }
    }

    // -------------------------------------------------
    public void GetMarqueeId(Action<WebMsg> callback = null)
    {
        GetMarqueeIdMsg msg = new GetMarqueeIdMsg();
        // Passes false as the last _SendMsg argument, as GetMarquee does, while the other
        // lambda-based requests here pass true.
        _SendMsg(msg, (CWebServiceResult rslt) =>
        {
            GetMarqueeIdMsg res = _ProcessReceiveMsg(rslt) as GetMarqueeIdMsg;
            if (res.ErrorCode == ErrorCode.None)
            {
                // The id is stored before the callback runs; GetMarquee later sends this value as
                // its request id.
                PlayerData.Instance.lastMarqueeID = res.m_iD;
                // The callback is optional; when it is null, success only records the id and a
                // failure under HandleErrorByCallback has no visible effect.
                if (callback != null)
                {
                    callback(res);
                }
            }
            else if(HandleErrorByCallback)
            {
                if (callback != null)
                {
                    callback(res);
                }
            }
            else
            {
                HandleErrors(res);
            }
        }
        , false);
    }
    public void GetShareSnapShot(Action<WebMsg> callback = null)
    {
        // Sends no parameters and changes no local state; the whole reply goes to the optional
        // callback.
        GetShareSnapShotMsg msg = new GetShareSnapShotMsg();
        _SendMsg(msg, (CWebServiceResult rslt) =>
        {
            GetShareSnapShotMsg res = _ProcessReceiveMsg(rslt) as GetShareSnapShotMsg;
            if (res.ErrorCode == ErrorCode.None)
            {
                if (callback != null)
                {
                    callback(res);
                }
            }
            else if (HandleErrorByCallback)
            {
                if (callback != null)
                {
                    callback(res);
                }
            }
            else
            {
                HandleErrors(res);
            }
        }
        ,  true);
    }

    public void GetRedEnvelopse(Action<WebMsg> callback = null)
    {
        GetRedEnvelopesMsg msg = new GetRedEnvelopesMsg();
        // Same shape as GetShareSnapShot: the reply is passed to the callback and nothing local
        // changes.
        _SendMsg(msg, (CWebServiceResult rslt) =>
        {
            GetRedEnvelopesMsg res = _ProcessReceiveMsg(rslt) as GetRedEnvelopesMsg;
            if (res.ErrorCode == ErrorCode.None)
            {
                if (callback != null)
                {
                    callback(res);
                }
            }
            else if (HandleErrorByCallback)
            {
                if (callback != null)
                {
                    callback(res);
                }
            }
            else
            {
                HandleErrors(res);
            }
        }
        , true);
    }

    public void GetRedGold(Action<WebMsg> callback = null)
    {
        GetRedGoldMsg msg = new GetRedGoldMsg();
        _SendMsg(msg, (CWebServiceResult rslt) =>
        {
            GetRedGoldMsg res = _ProcessReceiveMsg(rslt) as GetRedGoldMsg;
            if (res.ErrorCode == ErrorCode.None)
            {
                // On success the callback runs first, and the red packet deadline, gold and top
                // frame change afterward, so the callback sees the gold from before this reward.
                if (callback != null)
                {
                    callback(res);
                }
                // The deadline length is RedBox01 from the game settings times 10; for example, a
                // setting of 6 passes 60 to SetDeadline together with the get time.
                PlayerData.Instance.setRedPackets.SetDeadline(CommonData.Instance.GameSettings.RedBox01 * 10, msg.m_gettime);
                // The gold in the reply is added to the current coin count, not assigned.
                GameApp.Instance.SelfData.GoldCoin += res.m_gold;
                Main.Instance.topFrame.Refresh();
            }
            else if (HandleErrorByCallback)
            {
                if (callback != null)
                {
                    callback(res);
                }
            }
            else
            {
                HandleErrors(res);
            }
        }
        , true);
    }

    public void GetMilkStamina(Action<WebMsg> callback = null)
    {
        GetMilkMsg msg = new GetMilkMsg();
        _SendMsg(msg, (CWebServiceResult rslt) =>
        {
            GetMilkMsg res = _ProcessReceiveMsg(rslt) as GetMilkMsg;
            if (res.ErrorCode == ErrorCode.None)
            {
                // The milk deadline and attribute are set before the callback runs, unlike in
                // GetRedGold, so the callback already sees them.
                PlayerData.Instance.setMilk.SetDeadline(10, msg.m_gettime);
                PlayerData.Instance.SetAttrValue(
                    PlayerData.PlayerAttr.Kind.Milk, 10, msg.m_value);
                if (callback != null)
                {
                    callback(res);
                }
                // Stamina is set only when the reply carries a positive value; zero or a negative
                // value leaves it unchanged and skips the top frame refresh.
                if (res.m_stamina > 0)
                {
                    // The server's stamina is stored together with the current server timestamp.
                    PlayerData.Instance.SetStamina(res.m_stamina, ServerTime.TimeStamp);
                    Main.Instance.topFrame.Refresh();
                }
            }
            else if (HandleErrorByCallback)
            {
                if (callback != null)
                {
                    callback(res);
                }
            }
            else
            {
                HandleErrors(res);
            }
        }
        , true);
    }

    public void GetActPlaymore(int groupId, Action<WebMsg> callback = null)
    {
        GetActPlaymoreMsg msg = new GetActPlaymoreMsg();
        msg.GroupID = groupId;
        _SendMsg(msg, (CWebServiceResult rslt) =>
        {
            GetActPlaymoreMsg res = _ProcessReceiveMsg(rslt) as GetActPlaymoreMsg;
            if (res.ErrorCode == ErrorCode.None)
            {
                // On success the purchase count for groupId goes up by one and the daily pass
                // count goes down by one before the gold cost is taken; both collections are
                // indexed by groupId, which must already be present in them.
                GameApp.Instance.SelfData.buyPvpchallenge[groupId]++;
                GameApp.Instance.SelfData.dailyActivityPassCount[groupId]--;
                // The cost comes from the MoreNumTable row for the key shown, at the index of the
                // purchase count read from PlayerData.Instance after the increment; for example, a
                // count that was 0 becomes 1, and gold drops by entry 1 of that row.
                GameApp.Instance.SelfData.GoldCoin -= CommonData.Instance.MoreNumTable.GetMoreNumData(100013)[PlayerData.Instance.buyPvpchallenge[groupId]];
                if (callback != null)
                {
                    callback(res);
                }
            }
            else if (HandleErrorByCallback)
            {
                if (callback != null)
                {
                    callback(res);
                }
            }
            else
            {
                HandleErrors(res);
            }
        }
        , true);
    }

    public void GetKingPlaymore(int groupId, Action<WebMsg> callback = null)
    {
        // Identical to GetActPlaymore, including the GetActPlaymoreMsg request type, except for
        // the MoreNumTable key used to price the purchase.
        GetActPlaymoreMsg msg = new GetActPlaymoreMsg();
        msg.GroupID = groupId;
        _SendMsg(msg, (CWebServiceResult rslt) =>
        {
            GetActPlaymoreMsg res = _ProcessReceiveMsg(rslt) as GetActPlaymoreMsg;
            if (res.ErrorCode == ErrorCode.None)
            {
                GameApp.Instance.SelfData.buyPvpchallenge[groupId]++;
                GameApp.Instance.SelfData.dailyActivityPassCount[groupId]--;
                GameApp.Instance.SelfData.GoldCoin -= CommonData.Instance.MoreNumTable.GetMoreNumData(800001)[PlayerData.Instance.buyPvpchallenge[groupId]];
                if (callback != null)
                {
                    callback(res);
                }
            }
            else if (HandleErrorByCallback)
            {
                if (callback != null)
                {
                    callback(res);
                }
            }
            else
            {
                HandleErrors(res);
            }
        }
        , true);
    }

    public void GetMarquee()
    {
        GetMarqueeMsg msg = new GetMarqueeMsg();
        // Sends the last marquee id recorded by GetMarqueeId or by an earlier GetMarquee.
        msg.m_iD = PlayerData.Instance.lastMarqueeID;

        _SendMsg(msg, (CWebServiceResult rslt) =>
        {
            GetMarqueeMsg res = _ProcessReceiveMsg(rslt) as GetMarqueeMsg;
            if (res.ErrorCode == ErrorCode.None)
            {
                // The box is created on first use, so the first reply starts a new list and later
                // replies append to it.
                if(PlayerData.Instance.MarqueeBox == null)
                {
                    PlayerData.Instance.MarqueeBox = new List<Marquee>();
                }
                // Entries are appended, not replaced, and lastMarqueeID is then overwritten with
                // the m_iD field.
                PlayerData.Instance.MarqueeBox.AddRange(msg.m_AllMarquee);
                PlayerData.Instance.lastMarqueeID = msg.m_iD;
                // The top frame is found by the name of its instantiated object; if that object or
                // its TopFrame component is missing, the new entries stay in MarqueeBox and the
                // display flag is not set.
                GameObject marqueeStatic = GameObject.Find("TopFrame(Clone)");
                if (null != marqueeStatic)
                {
                    TopFrame panel = marqueeStatic.GetComponent<TopFrame>();
                    if (null != panel)
                    {
                        panel.marquee.m_doAddMessage = true;
                    }
                }
                Listener.OnGetMarquee(res);
            }
            else if (HandleErrorByCallback)
            {
                Listener.OnGetMarquee(res);
            }
            else
            {
                // Unlike the other handlers, a failure without HandleErrorByCallback is only
                // logged and never reaches HandleErrors.
                Debug.Log(string.Format("GetMarquee error {0}!!", res.ErrorCode.ToString()));
            }
        }
        , false);
    }

    public void GetStamina_item(int id, Action<bool> callback = null)
    {
        // Goes through MsgHandler.Send with a route and an anonymous object carrying the id, and
        // parses the raw JSON reply itself instead of using a message class.
        GameApp.Instance.MsgHandler.Send(
            "card/get_stamina",
            new { id = id },
            new Action<string>(
                (json) =>
                {
                    CJsonValue res = new CJsonValue(json);
                    // The result flag decides the outcome; msg is read only for the failure log.
                    bool ok = res.Get<bool>("result");
                    string msg = res.Get<string>("msg");
                    if (ok)
                    {
                        GameApp.Instance.MsgHandler.sendResponse(true); //紀錄目前封包返回值為true
                        int stamina = res.Get<int>("stamina");
                        var sd = GameApp.Instance.SelfData;
                        // A stamina of zero or below is treated as no change.
                        if (stamina > 0)
                        {
                            sd.SetStamina(stamina, ServerTime.TimeStamp);
                        }
                    }
                    else
                    {
                        Debug.Log(string.Format("Get stamina fail: {0}", msg));
                    }

                    // The callback runs on both success and failure and receives only the result
                    // flag.
                    if (callback != null)
                    {
                        callback(ok);
                    }
                }),
                true);
    }

    public void GetVipExp_item(int id, Action<bool> callback = null)
    {
        // Same flow as GetStamina_item, on the vip exp route.
        GameApp.Instance.MsgHandler.Send(
            "card/get_vipexp",
            new { id = id },
            new Action<string>(
                (json) =>
                {
                    CJsonValue res = new CJsonValue(json);
                    bool ok = res.Get<bool>("result");
                    string msg = res.Get<string>("msg");
                    if (ok)
                    {
                        GameApp.Instance.MsgHandler.sendResponse(true); //紀錄目前封包返回值為true
                        int vipexp = res.Get<int>("exp");
                        var sd = GameApp.Instance.SelfData;
                        if (vipexp > 0)
                        {
                            // The reply's exp replaces accumulatedVipExp instead of being added to
                            // it, while the gift bag handler adds VIP exp.
                            sd.accumulatedVipExp = vipexp;
                        }
                    }
                    else
                    {
                        Debug.Log(string.Format("Get exp fail: {0}", msg));                        
                    }

                    if (callback != null)
                    {
                        callback(ok);
                    }
                }),
                true);
    }

    public void GetGiftBagList(int giftBagID, string giftBagCardID, int amount, int heroCardID = 0)
    {
        GetGiftBagListMsg msg = new GetGiftBagListMsg();
        msg.m_giftBagID = giftBagID;
        msg.m_amount = amount;
        msg.m_giftBagCardID = giftBagCardID;
        msg.m_heroCardID = heroCardID;
        // The bag id, card id, amount and hero card id go out together; heroCardID is 0 when the
        // caller omits it.
        _SendMsg(msg, _OnGiftBagList);
    }

    void _OnGiftBagList(CWebServiceResult rslt)
    {
        GetGiftBagListMsg msg = _ProcessReceiveMsg(rslt) as GetGiftBagListMsg;
        if (msg.ErrorCode == ErrorCode.None)
        {
            PlayerData pd = GameApp.Instance.SelfData;
            // m_Result gates all local changes; when it is false, the card and currency updates
            // are skipped but the listener is still notified.
            if (msg.m_Result)
            {
                // Consumes the opened bag cards: if more are owned than were opened, the amount
                // drops; otherwise the card is removed. For example, owning 3 and opening 1 leaves
                // 2, while owning 1 and opening 1 removes the entry.
                if(pd.CardAlbum[msg.m_giftBagCardID].Amount > msg.m_amount)
                {
                    pd.CardAlbum[msg.m_giftBagCardID].Amount -= msg.m_amount;
                }
                else
                {
                    pd.RemoveCard(msg.m_giftBagCardID);
                }

                // Every card in the reply is added through one AddCard call each.
                foreach (Card c in msg.cards)
                {
                    pd.AddCard(c);
                }

                // Each non-card reward is a list of ints keyed by Quest.Reward; single-value
                // rewards use entry 0, and a missing key leaves that currency unchanged.
                if (msg.nonCardss.ContainsKey(Quest.Reward.Silver))
                {
                    pd.SilverCoin += msg.nonCardss[Quest.Reward.Silver][0];
                }
                if (msg.nonCardss.ContainsKey(Quest.Reward.Gold))
                {
                    pd.GoldCoin += msg.nonCardss[Quest.Reward.Gold][0];
                }
                if (msg.nonCardss.ContainsKey(Quest.Reward.Exp))
                {
                    // Exp is applied only when it is nonzero, so IncreaseExp never runs with zero.
                    if(msg.nonCardss[Quest.Reward.Exp][0] != 0)
                    {
                        pd.IncreaseExp(msg.nonCardss[Quest.Reward.Exp][0]);
                    }                    
                }
                if (msg.nonCardss.ContainsKey(Quest.Reward.Ticket))
                {
                    pd.ticket += msg.nonCardss[Quest.Reward.Ticket][0];
                }
                if (msg.nonCardss.ContainsKey(Quest.Reward.Pvp))
                {
                    // The Pvp reward list maps positions 0 to 3 onto the rank battle, expedition, money
                    // and real-time point pools in that order, so the list must have at least four
                    // entries. Zero entries leave their pool untouched.
                    List<int> reward = msg.nonCardss[Quest.Reward.Pvp];
                    if (reward[0] != 0)
                    {
                        pd.pvpPoint[(int)PVPPoint.GamePVPPoint] += reward[0];
                    }                        
                    if (reward[1] != 0)
                    {
                        pd.pvpPoint[(int)PVPPoint.GameExpeditionPoint] += reward[1];
                    }                        
                    if (reward[2] != 0)
                    {
                        pd.pvpPoint[(int)PVPPoint.GameMoney] += reward[2];
                    }                       
                    if (reward[3] != 0)
                    {
                        pd.pvpPoint[(int)PVPPoint.GameRealtimePoint] += reward[3];
                    }
                }
                if (msg.nonCardss.ContainsKey(Quest.Reward.Guild))
                {
                    // Guild points use entry 0 only, added to the guild slot of pvpPoint.
                    pd.pvpPoint[(int)PVPPoint.GameGuildPoint] += msg.nonCardss[Quest.Reward.Guild][0];
                }
                if (msg.nonCardss.ContainsKey(Quest.Reward.Escort))
                {
                    // The Escort reward list maps position 0 to silver and position 1 to gold, so it
                    // needs at least two entries.
                    List<int> reward = msg.nonCardss[Quest.Reward.Escort];
                    if (reward[0] != 0)
                    {
                        pd.pvpPoint[(int)PVPPoint.GameSilverEscortPoint] += reward[0];
                    }
                    if (reward[1] != 0)
                    {
                        pd.pvpPoint[(int)PVPPoint.GameGoldEscortPoint] += reward[1];
                    }
                }
                if (msg.nonCardss.ContainsKey(Quest.Reward.VipExp))
                {
                    // VIP exp is added to the accumulated total.
                    pd.accumulatedVipExp += msg.nonCardss[Quest.Reward.VipExp][0];
                }
            }

            if (Listener.OnGiftBagList != null)
            {
                Listener.OnGiftBagList(msg);
            }
            // Success returns here, so the branches below run only for a nonzero ErrorCode.
            return;
        }

        if (HandleErrorByCallback)
        {
            Listener.OnGiftBagList(msg);
            return;
        }

        HandleErrors(msg);
    }

    public void getFightingRecord(Game.FightingRecord.RoundKey rk, Action<GetFightingRecord> callback = null)
    {
        GetFightingRecord msg = new GetFightingRecord();
        // Copies the round number, round type, PvP round number, both player ids and the lock time
        // from the RoundKey onto the request.
        msg.m_round = rk.roundNumber;
        msg.m_rule = rk.roundType;
        msg.m_pvpRound = rk.pvpRoundNumber;

        msg.m_player_id = rk.playerID;
        msg.m_opponent_id = rk.opponentID;
        msg.m_lTime = rk.lockTime;

       
        _SendMsg(msg, (CWebServiceResult rslt) =>
        {
            GetFightingRecord res = _ProcessReceiveMsg(rslt) as GetFightingRecord;
            // With no callback, success and callback-handled failure both end with no effect; only
            // the HandleErrors path does anything when callback is null.
            if (res.ErrorCode == ErrorCode.None)
            {
                if (callback != null)
                {
                    callback(res);
                    return;
                }
                return;
            }

            if (HandleErrorByCallback)
            {
                if (callback != null)
                {
                    callback(res);
                    return;
                }
                return;
            }

            HandleErrors(res);
        }
        , true);
    }

    // -------------------------------------------------
    public void GetKingBeFallData()
    {
        // Parameterless request whose reply is handled by _OnGetKingBeFallData.
        GetKingBeFallDataMsg msg = new GetKingBeFallDataMsg();
        _SendMsg(msg, _OnGetKingBeFallData);
    }

    public void _OnGetKingBeFallData(CWebServiceResult rslt)
    {
        GetKingBeFallDataMsg ret = _ProcessReceiveMsg(rslt) as GetKingBeFallDataMsg;
        if (ret.ErrorCode == ErrorCode.None)
        {
            Listener.OnGetKingBeFallData(ret);
        }
        else if (HandleErrorByCallback)
        {
            Listener.OnGetKingBeFallData(ret);
        }
        else
        {
            HandleErrors(ret);
        }
    }

    /// <summary>
    /// GetSpecialTimeBoss
    /// </summary>
    /// <param name="callback"></param>
    public void GetSpecialTimeBoss(Action<WebMsg> callback = null)
    {
        // Uses Send with the activity route and no body, and reads the JSON reply directly instead
        // of through a typed message.
        this.Send(new WebMsg("activity/get_kingbefall_data",null), (WebMsg msg) =>
        {
            var json = new CJsonValue(msg.resultJson);
            bool ok = json.Get<bool>("result");   
            if (ok)  // 開啟Event條件
            {
                // kingList is cleared only on success, so a failed reply leaves the previous list
                // and the open time tables in place.
                kingList.Clear();
                // The kingbefall_event value is serialized back to text with MiniJSON and reparsed
                // as a JSONObject so it can be iterated; that text is also stored in
                // King.KingDataList.
                JSONObject _json = new JSONObject(Json.Serialize(json.Get("kingbefall_event")), true);
                King.KingDataList = _json.ToString();
                // An empty text skips the loop and leaves kingList empty.
                if(_json.ToString() != string.Empty)
                {
                    foreach(JSONObject _sJson in _json.list)
                    {
                        KingData _kd = new KingData(_sJson);
                        // StopAction is cleared on each new KingData before it joins the list.
                        _kd.StopAction = null;
                        kingList.Add(_kd);
                    }
                }
                // Runs after kingList is rebuilt, because the open time tables are computed from
                // it.
                GetOpenTimeDicUseMsgData();
                King.KingTime = ServerTime.Now.DateTime.ToString();
            }           
            if (callback != null)
            {
                // The callback runs whether or not result was true, and receives the raw reply.
                callback(msg);
            }
        }, true);
    }

    private void GetOpenTimeDicUseMsgData()
    {
        // FindShowLevelGroupData runs before the open time check; CheckCanOpenTimeUseMsgData then
        // fills OpenTimeLevelGroupList and OpenTimeDic by ref from kingList, and both are
        // published to MainPage.
        King.FindShowLevelGroupData();
        King.CheckCanOpenTimeUseMsgData(kingList, ref OpenTimeLevelGroupList, ref OpenTimeDic);
        MainPage.OpenTimeDic = OpenTimeDic;
        MainPage.OpenTimeLevelGroupList = OpenTimeLevelGroupList;
    }

    /// <summary>
    /// GetRouletteTime()
    /// </summary>
    /// <param name="callback"></param>
    public void GetRouletteTime(Action<WebMsg> callback = null)
    {
        Send(new WebMsg("activity/get_luckyroulette_data",null), (WebMsg msg) =>
        {
            var json = new CJsonValue(msg.resultJson);
            var ok = json.Get<bool>("result");

            if(ok)
            {
                // The event object is turned into a JSONObject and read by key through
                // GUtJsSerializeRead.
                JSONObject _json = new JSONObject(Json.Serialize(json.Get("luckyroulette_event")), true);
                GUtJsSerializeRead _read = new GUtJsSerializeRead(_json);
                // One string is reused for both keys.
                string   timeString = string.Empty;

                _read.Serialize("StartTime", ref timeString);
                // TryParse writes straight into SelfData; text that cannot be parsed sets the
                // field to DateTimeOffset.MinValue and raises no error.
                DateTimeOffset.TryParse(timeString, out GameApp.Instance.SelfData.RouletteStartTime);

                _read.Serialize("EndTime", ref timeString);
                DateTimeOffset.TryParse(timeString, out GameApp.Instance.SelfData.RouletteEndTime);

                
            }
           
            // The callback runs whether or not result was true.
            if (callback != null)
            {
                callback(msg);
            }
        }, true);
    }

    public void GetLuckyrouletteData()
    {
        GetLuckyRouletteDataMsg msg = new GetLuckyRouletteDataMsg();
        // Parameterless request; the roulette data reaches Onget_luckyroulette_data through
        // OngetLuckyrouletteData.
        _SendMsg(msg, OngetLuckyrouletteData);
    }


    public void OngetLuckyrouletteData(CWebServiceResult rslt)
    {
        GetLuckyRouletteDataMsg ret = _ProcessReceiveMsg(rslt) as GetLuckyRouletteDataMsg;
        if (ret.ErrorCode == ErrorCode.None)
        {
            Listener.Onget_luckyroulette_data(ret);
        }
        else if (HandleErrorByCallback)
        {
            Listener.Onget_luckyroulette_data(ret);
        }
        else
        {
            HandleErrors(ret);
        }
    }

    public void GetLuckyrouletteReward(int activityid,int randomcount)
    {
        GetLuckyRouletteRewardMsg msg = new GetLuckyRouletteRewardMsg();
        // activityid and randomcount go to the server as given; the reward outcome reaches
        // Onget_luckyroulette_reward without any local change.
        msg._activityid = activityid;
        msg._randomcount = randomcount;
        _SendMsg(msg, OnGetLuckyrouletteReward);
    }

    public void OnGetLuckyrouletteReward(CWebServiceResult rslt)
    {
        GetLuckyRouletteRewardMsg ret = _ProcessReceiveMsg(rslt) as GetLuckyRouletteRewardMsg;
        if (ret.ErrorCode == ErrorCode.None)
        {
            Listener.Onget_luckyroulette_reward(ret);
        }
        else if (HandleErrorByCallback)
        {
            Listener.Onget_luckyroulette_reward(ret);
        }
        else
        {
            HandleErrors(ret);
        }
    }

    public void GetActivityLeaderboardData(int activity_type)
    {
        // The type is written with the Game namespace to select that message class.
        Game.GetActivityLeaderboardData msg = new GetActivityLeaderboardData();
        msg._activity_type = activity_type;
        _SendMsg(msg, OnGetActivityLeaderboardData);
    }

    public void OnGetActivityLeaderboardData(CWebServiceResult rslt)
    {
        Game.GetActivityLeaderboardData ret = _ProcessReceiveMsg(rslt) as Game.GetActivityLeaderboardData;
        if (ret.ErrorCode == ErrorCode.None)
        {
            Listener.Onget_activity_leaderboard_data(ret);
        }
        else if (HandleErrorByCallback)
        {
            Listener.Onget_activity_leaderboard_data(ret);
        }
        else
        {
            HandleErrors(ret);
        }
    }

	// -------------------------------------------------
	public void cross_pvp_get_data()
	{
		cross_pvp_get_data msg = new cross_pvp_get_data();
		// Parameterless request; the reply is forwarded to OnCrossPvpGetData with no local change.
		_SendMsg(msg, _Oncross_pvp_get_data);
	}

	private void _Oncross_pvp_get_data(CWebServiceResult rslt)
	{
		cross_pvp_get_data msg = _ProcessReceiveMsg(rslt) as cross_pvp_get_data;
		if (msg.ErrorCode == ErrorCode.None)
        {
            Listener.OnCrossPvpGetData(msg);
        }
        else if (HandleErrorByCallback)
        {
            Listener.OnCrossPvpGetData(msg);
        }
		else
		{
			HandleErrors(msg);
		}
		
	}

	//cross pvp save group -----------
	public void cross_pvp_save_group(List<string> for_ids, List<string> rea_ids, long power)
	{
		cross_pvp_save_group msg = new cross_pvp_save_group();
		// Both id lists are assigned by reference, not copied, and power is sent as a long.
		msg.for_card_ids    = for_ids;
		msg.rea_card_ids    = rea_ids;
		msg.power           = power;
		_SendMsg(msg, _Oncross_pvp_save_group);
	}

	private void _Oncross_pvp_save_group(CWebServiceResult rslt)
	{
		cross_pvp_save_group msg = _ProcessReceiveMsg(rslt) as cross_pvp_save_group;
        if (msg.ErrorCode == ErrorCode.None)
        {
            Listener.OnCrossPvpSaveGroup(msg);
        }
        else if (HandleErrorByCallback)
		{
				Listener.OnCrossPvpSaveGroup(msg);				
		}
		else
		{
			HandleErrors(msg);
		}		
	}
	//cross pvp challenge -----------
	public void cross_pvp_challenge(int updatePower)
	{
		cross_pvp_challenge msg = new cross_pvp_challenge();
		// update_power is an int here, while cross_pvp_save_group takes power as a long.
		msg.update_power      =  updatePower;
		_SendMsg(msg, _Oncross_pvp_challenge);
	}

	private void _Oncross_pvp_challenge(CWebServiceResult rslt)
	{
		cross_pvp_challenge msg = _ProcessReceiveMsg(rslt) as cross_pvp_challenge;
        if (msg.ErrorCode == ErrorCode.None)
        {
            Listener.OnCrossPvpChallenge(msg);
        }
        else if (HandleErrorByCallback)
        {
            Listener.OnCrossPvpChallenge(msg);
        }
        else
		{
			HandleErrors(msg);
		}		
	}

	//cross pvp  result
	public void cross_pvp_result(int win)
	{
		cross_pvp_result msg = new cross_pvp_result();
		// win is sent as given; nothing here checks its range.
		msg.win           = win;
		_SendMsg(msg, _Oncross_pvp_result);
	}

	private void _Oncross_pvp_result(CWebServiceResult rslt)
	{
		// Like the other cross PvP handlers, this forwards the result and leaves all local updates
		// to the listener.
		cross_pvp_result msg = _ProcessReceiveMsg(rslt) as cross_pvp_result;
        if (msg.ErrorCode == ErrorCode.None)
		{
			Listener.OnCrossPvpResult(msg);
		}
		else if (HandleErrorByCallback)
		{
			Listener.OnCrossPvpResult(msg);
		}
		else
		{
			HandleErrors(msg);
		}		
	}

}
