/*
 * Sends card, card-group, selling, equipment, wakeup, rank-up, gacha, gift-event and escort
 * requests to the server and applies each reply to the player's local data. Each request method
 * builds a message object, copies its arguments into fields and hands it to _SendMsg together with
 * a completion handler. The handler decodes the reply with _ProcessReceiveMsg and, on
 * ErrorCode.None, mostly updates the shared GameApp.Instance.SelfData (cards, coins, fragments,
 * cooldowns) and then notifies Listener or a caller-supplied callback. On failure, if
 * HandleErrorByCallback is set, the same listener or callback receives the failed message;
 * otherwise HandleErrors takes over and no listener is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game;
using WebService;


public partial class MessageHandler
{
    /// <summary>
    /// Requests the escort challenge reward for a target. It passes the three member strings, the
    /// damage and the buff count, and the reply is handled by _Onget_escort_challenge_reward.
    /// </summary>
    public void get_escort_challenge_reward(long targetid, string member0, string member1, string member2, int damage, int buffCount)
    {
        get_escort_challenge_reward get_escort_challenge_reward = new Game.get_escort_challenge_reward();
        get_escort_challenge_reward._targetid = targetid;
        get_escort_challenge_reward._member0 = member0;
        get_escort_challenge_reward._member1 = member1;
        get_escort_challenge_reward._member2 = member2;
        get_escort_challenge_reward._damage = damage;
        get_escort_challenge_reward._buffCount = buffCount;
        _SendMsg(get_escort_challenge_reward, _Onget_escort_challenge_reward, true); 
    }

    public void _Onget_escort_challenge_reward(CWebServiceResult rslt)
    {
        Game.get_escort_challenge_reward get_escort_challenge_reward = _ProcessReceiveMsg(rslt) as Game.get_escort_challenge_reward;
        if (get_escort_challenge_reward.ErrorCode == ErrorCode.None)
        {
            // The listener runs before the reward cards are added, so a listener that reads
            // SelfData during this call will not yet see them.
            Listener.Onget_escort_challenge_reward(get_escort_challenge_reward);
            // The reply may carry no card list, in which case nothing is added to the album.
            if (get_escort_challenge_reward.cards != null)
            {
                foreach (var item in get_escort_challenge_reward.cards)
                {
                    GameApp.Instance.SelfData.AddCard(item);
                }
            }
        }
        else if (HandleErrorByCallback)
        {
            // With HandleErrorByCallback set, the listener gets the failed message and must check
            // ErrorCode itself; no cards are added on this path.
            Listener.Onget_escort_challenge_reward(get_escort_challenge_reward);
        }
        else
        {
            // Without callback error handling, failures go to HandleErrors and the listener is not
            // told.
            HandleErrors(get_escort_challenge_reward);
        }
    }
    /// <summary>
    /// Asks for the escort challenge record of one target; the handler only forwards the reply to
    /// the listener.
    /// </summary>
    public void get_escort_challenge_record(long targetid)
    {
        get_escort_challenge_record get_escort_challenge_record = new Game.get_escort_challenge_record();
        get_escort_challenge_record._targetid = targetid;
        _SendMsg(get_escort_challenge_record, _Onget_escort_challenge_record, true);
    }
    public void _Onget_escort_challenge_record(CWebServiceResult rslt)
    {
        Game.get_escort_challenge_record get_escort_challenge_record = _ProcessReceiveMsg(rslt) as Game.get_escort_challenge_record;
        if (get_escort_challenge_record.ErrorCode == ErrorCode.None)
        {
            Listener.Onget_escort_challenge_record(get_escort_challenge_record);
        }
        else if (HandleErrorByCallback)
        {
            Listener.Onget_escort_challenge_record(get_escort_challenge_record);
        }
        else
        {
            HandleErrors(get_escort_challenge_record);
        }
    }
    /// <summary>
    /// Takes no arguments. The handler changes no local state and only passes the reply to the
    /// listener.
    /// </summary>
    public void get_escort_attack_card_state()
    {
        get_escort_attack_card_state get_escort_attack_card_state = new Game.get_escort_attack_card_state();
        _SendMsg(get_escort_attack_card_state, _Onget_escort_attack_card_state, true);
    }
    public void _Onget_escort_attack_card_state(CWebServiceResult rslt)
    {
        Game.get_escort_attack_card_state get_escort_attack_card_state = _ProcessReceiveMsg(rslt) as Game.get_escort_attack_card_state;
        if (get_escort_attack_card_state.ErrorCode == ErrorCode.None)
        {
            Listener.Onget_escort_attack_card_state(get_escort_attack_card_state);
        }
        else if (HandleErrorByCallback)
        {
            Listener.Onget_escort_attack_card_state(get_escort_attack_card_state);
        }
        else
        {
            HandleErrors(get_escort_attack_card_state);
        }
    }
    /// <summary>
    /// Defence-side counterpart of get_escort_attack_card_state, with the same forward-only
    /// handler.
    /// </summary>
    public void get_escort_def_card_state()
    {
        get_escort_def_card_state get_escort_def_card_state = new Game.get_escort_def_card_state();
        _SendMsg(get_escort_def_card_state, _Onget_escort_def_card_state, true);
    }
    public void _Onget_escort_def_card_state(CWebServiceResult rslt)
    {
        Game.get_escort_def_card_state get_escort_def_card_state = _ProcessReceiveMsg(rslt) as Game.get_escort_def_card_state;
        if (get_escort_def_card_state.ErrorCode == ErrorCode.None)
        {
            Listener.Onget_escort_def_card_state(get_escort_def_card_state);
        }
        else if (HandleErrorByCallback)
        {
            Listener.Onget_escort_def_card_state(get_escort_def_card_state);
        }
        else
        {
            HandleErrors(get_escort_def_card_state);
        }
    }
    /// <summary>
    /// Sends the buff request with no fields set. Any resulting state reaches callers only through
    /// Listener.Onset_escort_buff.
    /// </summary>
    public void set_escort_buff()
    {
        set_escort_buff set_escort_buff = new Game.set_escort_buff();
        _SendMsg(set_escort_buff, _Onset_escort_buff, true);
    }
    public void _Onset_escort_buff(CWebServiceResult rslt)
    {
        Game.set_escort_buff set_escort_buff = _ProcessReceiveMsg(rslt) as Game.set_escort_buff;
        if (set_escort_buff.ErrorCode == ErrorCode.None)
        {
            Listener.Onset_escort_buff(set_escort_buff);
        }
        else if (HandleErrorByCallback)
        {
            Listener.Onset_escort_buff(set_escort_buff);
        }
        else
        {
            HandleErrors(set_escort_buff);
        }
    }
    /// <summary>
    /// Fetches the escort buff record; the reply is forwarded without touching SelfData.
    /// </summary>
    public void get_escort_buff_record()
    {
        Game.get_escort_buff_record get_escort_buff_record = new Game.get_escort_buff_record();
        _SendMsg(get_escort_buff_record, _Onget_escort_buff_record, true);
    }
    public void _Onget_escort_buff_record(CWebServiceResult rslt)
    {
        Game.get_escort_buff_record get_escort_buff_record = _ProcessReceiveMsg(rslt) as Game.get_escort_buff_record;
        if (get_escort_buff_record.ErrorCode == ErrorCode.None)
        {
            Listener.Onget_escort_buff_record(get_escort_buff_record);
        }
        else if (HandleErrorByCallback)
        {
            Listener.Onget_escort_buff_record(get_escort_buff_record);
        }
        else
        {
            HandleErrors(get_escort_buff_record);
        }
    }
    /// <summary>
    /// Reports the result to the supplied callback instead of to Listener, and rebuilds the
    /// gift-package event table from the reply.
    /// </summary>
    public void get_giftevent_data(Action<WebMsg> callback)
    {
        get_giftevent_data request = new Game.get_giftevent_data();
        _SendMsg(request, (rslt) =>
        {
            // The table is cleared before the ErrorCode check, so a failed reply leaves it empty
            // unless that reply still carries _serverdata rows.
            CommonData.Instance.GiftPackageEvent.ClearData();
            Game.get_giftevent_data msg= _ProcessReceiveMsg(rslt) as Game.get_giftevent_data;
            if (msg._serverdata != null)
                for (int i = 0; i < msg._serverdata.Count;i++)
                {
                    // Each _serverdata entry is cast to List<object> and passed to UpdateTable as
                    // one row. For example, three entries mean three UpdateTable calls, made in
                    // order.
                    List<object> list = msg._serverdata[i] as List<object>;
                    CommonData.Instance.GiftPackageEvent.UpdateTable(list);
                }
            
            // The table is already rebuilt by the time the callback runs, on both the success and
            // the callback-error paths.
            if (msg.ErrorCode == ErrorCode.None)
            {
                callback(msg);
            }
            else if (HandleErrorByCallback)
            {
                callback(msg);
            }
            else
            {
                HandleErrors(msg);
            }
        }, true);
    }
    /// <summary>
    /// Loads the whole card album and merges it into SelfData through AddCards before the callback
    /// sees the message.
    /// </summary>
    public void GetCardAlbum(Action<WebMsg> callback)
    {
        _SendMsg(new GetCardAlbumMsg(), (rslt) =>
        {
            GetCardAlbumMsg msg = _ProcessReceiveMsg(rslt) as GetCardAlbumMsg;

            if (msg.ErrorCode == ErrorCode.None)
            {
                GameApp.Instance.SelfData.AddCards(msg.m_CardList);

                callback(msg);
            }
            else if (HandleErrorByCallback)
            {
                callback(msg);
            }
            else
            {
                HandleErrors(msg);
            }
        },true);
    }

    /// <summary>
    /// Fetches the card groups. On success SelfData.CardGroupList is replaced by the reply's list
    /// object rather than merged into it.
    /// </summary>
    public void GetCardGroup(Action<WebMsg> callback)
    {
        GetCardGroupMsg msg = new GetCardGroupMsg();

        _SendMsg(msg, (rslt) =>
        {
            GetCardGroupMsg _msg = _ProcessReceiveMsg(rslt) as GetCardGroupMsg;

            if (_msg.ErrorCode == ErrorCode.None)
            {
                GameApp.Instance.SelfData.CardGroupList = _msg.m_CardGroupList;

                callback(_msg);
            }
            else if (HandleErrorByCallback)
            {
                callback(_msg);
            }
            else
            {
                HandleErrors(_msg);
            }
        },true);
    }

    /// <summary>
    /// Fetches card records, which likewise replace SelfData.CardRecords wholesale on success.
    /// </summary>
    public void GetCardRecords(Action<WebMsg> callback)
    {
        GetCardRecordsMsg msg = new GetCardRecordsMsg();

        _SendMsg(msg, (rslt) =>
        {
            GetCardRecordsMsg _msg = _ProcessReceiveMsg(rslt) as GetCardRecordsMsg;

            if (_msg.ErrorCode == ErrorCode.None)
            {
                GameApp.Instance.SelfData.CardRecords = _msg.m_Records;

                callback(_msg);
            }
            else if (HandleErrorByCallback)
            {
                callback(_msg);
            }
            else
            {
                HandleErrors(_msg);
            }
        },true);
    }
    /// <summary>
    /// Returns false without sending only when the list is non-empty and its first id is null or
    /// empty; later ids are not checked. An empty list passes the check and is sent.
    /// </summary>
    public bool FormCardGroup(int groupID, List<string> cardIDs)
    {
        if (cardIDs.Count != 0 && string.IsNullOrEmpty(cardIDs[0]))
        {
            UnityEngine.Debug.Log("string null or empty");
            return false;
        }
        FormCardGroupMsg msg = new FormCardGroupMsg();
        msg.m_GroupID = groupID;
        // The power comes from FightingFormula.CardGroupPower given only groupID; cardIDs are not
        // passed to it.
        msg._Power = FightingFormula.CardGroupPower(groupID);
        msg.m_CardIDs = cardIDs;

        _SendMsg(msg, _OnFormCardGroup,true);
        // True means the request was queued, not that the server accepted it. The outcome arrives
        // later in _OnFormCardGroup.
        return true;
    }

    /// <summary>
    /// Same request, but the caller supplies the power value and no card-id check is made.
    /// </summary>
    public bool FormCardGroup(int groupID, List<string> cardIDs,int power)
    {
        FormCardGroupMsg msg = new FormCardGroupMsg();
        msg.m_GroupID = groupID;
        msg._Power = power;
        msg.m_CardIDs = cardIDs;

        _SendMsg(msg, _OnFormCardGroup, true);
        return true;
    }



    /// <summary>
    /// Sends several groups in one message. One power value is computed per dictionary entry, in
    /// the order the dictionary enumerates them, so _PowerList[i] belongs to the i-th enumerated
    /// key. For example, keys 1 and 2 give [CardGroupPower(1), CardGroupPower(2)].
    /// </summary>
    public bool FormCardGroup(int groupID, Dictionary<int, List<string>> groupData)
    {
        var msg = new FormCardGroupMsg();
        msg.m_GroupID = groupID;
        List<int> powers = new List<int>();
        foreach (var item in groupData)
        {
            int power = FightingFormula.CardGroupPower(item.Key);
            powers.Add(power);

        }
        msg._PowerList = powers;
        msg.m_GroupData = groupData;

        _SendMsg(msg, _OnFormCardGroup, true);
        return true;
    }

    /// <summary>
    /// 客户端不能修改战力值（可以发包前重算战力值，也可以发server战力值）
    /// </summary>
    public bool FormCardGroup(int groupID, Dictionary<int, List<string>> groupData,List<int> powerlist)
    {
        // powerlist is sent as given. Its order must match the enumeration order of groupData's
        // keys, and the code does not compare the lengths.
        var msg = new FormCardGroupMsg();
        msg.m_GroupID = groupID;
        msg._PowerList = powerlist;
        msg.m_GroupData = groupData;

        _SendMsg(msg, _OnFormCardGroup, true);
        return true;
    }

    /// <summary>
    /// Shared reply handler for all four FormCardGroup overloads.
    /// </summary>
    private void _OnFormCardGroup(CWebServiceResult rslt)
    {
        var msg = _ProcessReceiveMsg(rslt) as FormCardGroupMsg;

        if (msg.ErrorCode == ErrorCode.None)
        {
            Listener.OnFormCardGroup(msg);
            // The list-based overloads leave m_GroupData null, so only m_GroupID is reported as
            // changed; the dictionary overloads report every key in m_GroupData.
            GameApp.Instance.SelfData.FireCardGroupChangedEvent
                (msg.m_GroupData == null? new[] { msg.m_GroupID } : msg.m_GroupData.Keys.ToArray());
        }
        else if (HandleErrorByCallback)
        {
            Listener.OnFormCardGroup(msg);
        }
        else
        {
            HandleErrors(msg);
        }
    }

    /// <summary>
    /// Sells whole cards by id. On success the handler removes every listed card, whatever its
    /// amount.
    /// </summary>
    public void SellCard(List<string> cardIDs)
    {
        var msg = new SellCardMsg();
        msg.m_CardIDs = cardIDs;

        _SendMsg(msg, _OnSellCard, true);
    }

    private void _OnSellCard(CWebServiceResult rslt)
    {
        var msg = _ProcessReceiveMsg(rslt) as SellCardMsg;

        if (msg.ErrorCode == ErrorCode.None)
        {
            // The card ids and price are read from the reply message. Silver is credited only
            // after the cards are removed.
            GameApp.Instance.SelfData.RemoveCards(msg.m_CardIDs);
            GameApp.Instance.SelfData.SilverCoin += msg.m_TotalSalePrice;
            if (msg.m_RewardCardList.Count > 0)
            {
                GameApp.Instance.SelfData.AddCards(msg.m_RewardCardList);
            }
            // The top frame is refreshed so the new silver total shows before the listener runs.
            Main.Instance.topFrame.Refresh();
            Listener.OnSellCard(msg);
        }
        else if (HandleErrorByCallback)
        {
            Listener.OnSellCard(msg);
        }
        else
        {
            HandleErrors(msg);
        }
    }
    /// <summary>
    /// cardIDs and cardAmounts are parallel lists, where cardAmounts[i] is how many of cardIDs[i]
    /// to sell. With isFragment set, the ids are numeric fragment keys instead of album ids.
    /// </summary>
    public void SellCard(List<string> cardIDs, List<int> cardAmounts,bool isBreakMode = false,bool isFragment = false)
    {
        var msg = new SoldCardWithAmountMsg();
        msg.m_CardIDs = cardIDs;
        msg.m_CardAmounts = cardAmounts;
        msg.m_IsBreakMode = isBreakMode;
        msg.m_IsFragment = isFragment;
        _SendMsg(msg, _OnSoldCardWithAmount, true);
    }

    private void _OnSoldCardWithAmount(CWebServiceResult rslt)
    {
        var msg = _ProcessReceiveMsg(rslt) as SoldCardWithAmountMsg;
        if (msg.ErrorCode == ErrorCode.None)
        {
            // When m_Result is false, no local data changes, but the frame is still refreshed and
            // the listener still called.
            if (msg.m_Result)//是否成功
            {
                GameApp.Instance.MsgHandler.sendResponse(true);
                for (int i = 0; i < msg.m_CardIDs.Count; i++)
                {

                    if (!msg.m_IsFragment)
                    {
                    #region 同步判断，出售卡牌
                        // If more are held than sold, the amount is reduced; otherwise the card is
                        // removed, so no entry is left at zero. For example, holding 5 and selling
                        // 2 leaves 3, while holding 2 and selling 2 removes the card.
                        if (GameApp.Instance.SelfData.CardAlbum[msg.m_CardIDs[i]].Amount > msg.m_CardAmounts[i])
                            GameApp.Instance.SelfData.CardAlbum[msg.m_CardIDs[i]].Amount -= msg.m_CardAmounts[i];
                        else
                          GameApp.Instance.SelfData.RemoveCard(msg.m_CardIDs[i]);

                    #endregion
                    }
                    else
                    {

                        #region 同步判断(碎片)
                        // The id is parsed as an int fragment key and decremented. Convert.ToInt32
                        // throws on a non-numeric id, and the entry is not removed when it reaches
                        // zero.
                        GameApp.Instance.SelfData.fragment[Convert.ToInt32(msg.m_CardIDs[i])] -= msg.m_CardAmounts[i];
                    #endregion
                    }
                    

                }
                // Sale price and reward cards are applied only in the m_Result branch, after all
                // quantities are deducted.
                GameApp.Instance.SelfData.SilverCoin += msg.m_TotalSalePrice;
                if (msg.m_RewardCardList.Count > 0)
                {
                    GameApp.Instance.SelfData.AddCards(msg.m_RewardCardList);
                }
            }
            Main.Instance.topFrame.Refresh();
            Listener.OnSoldCardWithAmount(msg);
        }
        else if (HandleErrorByCallback)
        {
            Listener.OnSoldCardWithAmount(msg);
        }
        else
        {
            HandleErrors(msg);
        }
    }

    /// <summary>
    /// The boolean becomes the literal type string "GoldCoin" or "SilverCoin" sent to the server.
    /// </summary>
    public void FeedCard(string targetCardID, List<string> cardIDs, bool useGoldCoin)
    {
        var msg = new FeedCardMsg();
        msg.m_TargetCardID = targetCardID;
        msg.m_FeedCardIDs = cardIDs;
        msg.m_Type = useGoldCoin ? "GoldCoin" : "SilverCoin";
        _SendMsg(msg, _OnFeedCard, true);
    }

    private void _OnFeedCard(CWebServiceResult rslt)
    {
        var msg = _ProcessReceiveMsg(rslt) as FeedCardMsg;

        if (msg.ErrorCode == ErrorCode.None)
        {
            // Fed cards are removed first, and then the target card from the reply is added back
            // with its new state.
            GameApp.Instance.SelfData.RemoveCards(msg.m_FeedCardIDs);
            GameApp.Instance.SelfData.AddCard(msg.m_TargetCard);
            // Both fees are subtracted whichever currency was chosen, so the reply's fee fields
            // decide the actual cost.
            GameApp.Instance.SelfData.SilverCoin -= msg.m_SilverFee;
            GameApp.Instance.SelfData.GoldCoin -= msg.m_GoldFee;
            Listener.OnFeedCard(msg);
        }
        else if (HandleErrorByCallback)
        {
            Listener.OnFeedCard(msg);
        }
        else
        {
            HandleErrors(msg);
        }
    }

    /// <summary>
    /// Version-0 use: one card is consumed amount times on the target, and the reply is handled by
    /// _OnUseCard.
    /// </summary>
    public void UseCard(string targetCardID, string usedCardID, int amount)
    {
        var msg = new UseCardMsg();
        msg.m_ApiVersion = 0;
        msg.m_TargetCardID = targetCardID;
        msg.m_UsedCardID = usedCardID;
        msg.m_Amount = amount;
        msg.m_CardType = CardType.None;

        _SendMsg(msg, _OnUseCard, true);
    }
    //名将点化道具
    public void UseCard(string targetCardID, int iAmount1, int iAmount2, int iAmount3, int iAmount4)
    {
        var msg = new UseCardMsg();
        msg.m_ApiVersion = 1;
        msg.m_TargetCardID = targetCardID;
        // Position i pairs with the i-th code in _templ_code_list_ inside _OnUseCardEx, so this
        // order must stay in step with that array.
        msg.m_UsedAmountList = new int[4] { iAmount1,iAmount2, iAmount3, iAmount4 };
        msg.m_CardType = CardType.None;
        _SendMsg(msg, _OnUseCardEx, true);
    }

    private void _OnUseCard(CWebServiceResult rslt)
    {
        var msg = _ProcessReceiveMsg(rslt) as UseCardMsg;

        if (msg.ErrorCode == ErrorCode.None)
        {
            GameApp.Instance.SelfData.AddCard(msg.m_TargetCard);
            // Same deduct-or-remove rule as selling: the used card is removed once the consumed
            // amount reaches or exceeds what is held.
            if (GameApp.Instance.SelfData.CardAlbum[msg.m_UsedCardID].Amount > msg.m_Amount)
                GameApp.Instance.SelfData.CardAlbum[msg.m_UsedCardID].Amount -= msg.m_Amount;
            else
                GameApp.Instance.SelfData.RemoveCard(msg.m_UsedCardID);
            Listener.OnUseCard(msg);
        }
        else if (HandleErrorByCallback)
        {
            Listener.OnUseCard(msg);
        }
        else
        {
            HandleErrors(msg);
        }
    }


    //名将点化道具
    private void _OnUseCardEx(CWebServiceResult rslt)
    {
        var msg = _ProcessReceiveMsg(rslt) as UseCardMsg;

        if (msg.ErrorCode == ErrorCode.None)
        {
            if (msg.m_Result)//使用成功
            {
                GameApp.Instance.SelfData.AddCard(msg.m_TargetCard);

                // Fixed item codes. Entry i is the code whose held card loses m_UsedAmountList[i].
                int[] _templ_code_list_ = new int[4] { 810113, 810112, 810111, 810110 };
                GameApp.Instance.MsgHandler.sendResponse(true);
                for (int i = 0; i < msg.m_UsedAmountList.Length; i++)
                {
                    // Zero amounts are skipped, so unused slots never touch the album.
                    if (msg.m_UsedAmountList[i] == 0)
                        continue;
                    // The held card is located by its info id, since the request carried amounts
                    // but no card ids.
                    Card card = GameApp.Instance.SelfData.FindCardByInfoID(_templ_code_list_[i]);
                    // If no card with that code is held, the deduction is silently skipped.
                    if (card != null)
                    {
                        if (GameApp.Instance.SelfData.CardAlbum[card.ID].Amount > msg.m_UsedAmountList[i])
                            GameApp.Instance.SelfData.CardAlbum[card.ID].Amount -= msg.m_UsedAmountList[i];
                        else
                            GameApp.Instance.SelfData.RemoveCard(card.ID);
                    }
                   
                }
            }
            // The listener is called even when m_Result is false, in which case nothing local
            // changed.
            Listener.OnUseCard(msg);
        }
        else if (HandleErrorByCallback)
        {
            Listener.OnUseCard(msg);
        }
        else
        {
            HandleErrors(msg);
        }
    }

    //还不支持有物品消耗
    public void FeedCardWithItem(List<string> targetCardIDs, List<string> cardIDs, List<string> amounts)
    {
    }

    /// <summary>
    /// Requests an opponent's card-group data by account id.
    /// </summary>
    public void OpponentData(long accontid)
    {
        GetOpponentGroupDataMsg msg = new GetOpponentGroupDataMsg();
        msg.m_opponentid = accontid;
        _SendMsg(msg, _OnGetOpponentData, true);

    }
    public void _OnGetOpponentData(CWebServiceResult rslt)
    {
        var msg = _ProcessReceiveMsg(rslt) as GetOpponentGroupDataMsg;
        // Only the success path is handled here; any other ErrorCode makes this handler do
        // nothing.
        if (msg.ErrorCode == ErrorCode.None)
        {
           
            Listener.OnopponentGroupData(msg);
            
        }
    }
    /// <summary>
    /// equipCardId names the card to put into equipSlot on targetCardId. An empty id or "0" means
    /// taking the slot's item off.
    /// </summary>
    public void EquipCard(string targetCardId,int equipSlot,string equipCardId)
    {
        EquipCardMsg msg = new EquipCardMsg();
        msg.m_targetCardId = targetCardId;
        msg.m_equipSlot = equipSlot;
        msg.m_equipCardId = equipCardId;
        _SendMsg(msg, _OnEquipCard, true); 
    }
    public void _OnEquipCard(CWebServiceResult rslt)
    {
        var msg = _ProcessReceiveMsg(rslt) as EquipCardMsg;
        if (msg.ErrorCode == ErrorCode.None)
        {
            Card targetCard=null;
            // The reply's m_Card is merged before the album lookups below, so those lookups see
            // the server's version of that card.
            GameApp.Instance.SelfData.AddCard(msg.m_Card);
            // Both "" and "0" mean no equipment card, so equipCard stays null.
            Card equipCard = msg.m_equipCardId != string.Empty && msg.m_equipCardId != "0" ? GameApp.Instance.SelfData.CardAlbum[msg.m_equipCardId] : null;
            if (equipCard != null)
            {
                // targetCard is whichever other card currently wears equipCard; an OwnerID of ""
                // or "0" means none.
                targetCard = equipCard.OwnerID != string.Empty && equipCard.OwnerID != "0" ? GameApp.Instance.SelfData.CardAlbum[equipCard.OwnerID] : null;
            }
            Card card = GameApp.Instance.SelfData.CardAlbum[msg.m_targetCardId];
            // preCard is the item this card had in the slot before the change, read before any
            // SetWeapon call alters it.
            Card preCard = card.GetWeapon(msg.m_equipSlot) != string.Empty && card.GetWeapon(msg.m_equipSlot) != "0" ? GameApp.Instance.SelfData.CardAlbum[card.GetWeapon(msg.m_equipSlot)] : null;
            if (targetCard == null)//没有其他卡在装备这张卡
            {
                if (equipCard != null)//换上新装备
                {
                    card.SetWeapon(equipCard.ID, msg.m_equipSlot);
                    equipCard.OwnerID = card.ID;
                }
                else//脱下装备
                {
                    card.SetWeapon(string.Empty, msg.m_equipSlot);
                }
            }
            else
            {
                if (equipCard != null)//换上新装备
                {
                    card.SetWeapon(equipCard.ID, msg.m_equipSlot);
                    equipCard.OwnerID = card.ID;
                }
                else//脱下装备
                {
                    card.SetWeapon(string.Empty, msg.m_equipSlot);
                }
                // The previous wearer gets "0" in the same slot index.
                targetCard.SetWeapon("0", msg.m_equipSlot);//那张装备这张装备的卡脱下这个装备。

                card.SetWeapon(equipCard.ID, msg.m_equipSlot);
                equipCard.OwnerID = card.ID;
            }

            // For slots up to 3, the replaced item goes back to the album unowned (OwnerID "0");
            // for higher slots it is removed. For example, replacing in slot 2 frees the old item,
            // while replacing in slot 5 deletes it.
            if (preCard != null)
            {
                if (msg.m_equipSlot <= 3)
                {
                    preCard.OwnerID = "0";
                }
                else
                {
                    GameApp.Instance.SelfData.RemoveCard(preCard.ID);
                }
            }
            // The reward list is null-checked because the reply may omit it.
            if (msg.m_RewardCardList != null && msg.m_RewardCardList.Count != 0)
            {
                GameApp.Instance.SelfData.AddCards(msg.m_RewardCardList);
            }
            Listener.OnEquipCard(msg);
        }
        else if (HandleErrorByCallback)
        {
            Listener.OnEquipCard(msg);
        }
        else
        {
            HandleErrors(msg);
        }
    
    }

    /// <summary>
    /// Wakes up a card, consuming the listed material cards. The handler also takes fragments
    /// according to the wakeup table.
    /// </summary>
    public void CardWakeup(string targetCardID, List<string> cardIDs)
    {
        var msg = new CardWakeupMsg();
        msg.m_WakeupCardID = targetCardID;
        msg.m_MaterialIDs = cardIDs;

        _SendMsg(msg, _OnCardWakeup, true);
    }

    private void _OnCardWakeup(CWebServiceResult rslt)
    {
        var msg = _ProcessReceiveMsg(rslt) as CardWakeupMsg;

        if (msg.ErrorCode == ErrorCode.None)
        {
            if (msg.m_Result)
            {
                // The card is read from the album before the reply is merged, so its Wakeup value
                // is the level before this upgrade.
                Card wakeupCard = GameApp.Instance.SelfData.CardAlbum[msg.m_WakeupCard.ID];
                // The table key is InfoID rounded down to the hundreds plus the current wakeup
                // level. For example, InfoID 12345 at wakeup 2 gives 12300 + 2 = 12302.
                int wakeupLevel = wakeupCard.InfoID / 100 * 100 + wakeupCard.Wakeup;
                var wakeupData = CommonData.Instance.WakeupDataTable.GetWakeupData(wakeupLevel);

                // The card is removed from FirstTimeGainCards, which clears its first-time-gain
                // entry after the upgrade.
                GameApp.Instance.SelfData.FirstTimeGainCards.Remove(msg.m_WakeupCard.ID);

                GameApp.Instance.SelfData.AddCard(msg.m_WakeupCard);
                GameApp.Instance.SelfData.SilverCoin -= msg.m_SilverFee;
                GameApp.Instance.SelfData.GoldCoin -= msg.m_GoldFee;

                // The increment is applied to the Card object fetched at the start, after the
                // reply's card has been added.
                ++wakeupCard.Wakeup;
                if (msg.m_hadSurpass)
                    ++wakeupCard.SurpassTimes;

                //消耗武将碎片。
                GameApp.Instance.SelfData.fragment[wakeupData.m_Materials[0]] -= wakeupData.m_Amount[0];

                // For each material, the entry in m_Materials that matches the card's InfoID picks
                // the amount to deduct. If none matches, index stays 0. For example, with
                // materials [A,B] and amounts [10,2], holding 3 of B leaves 1.
                foreach (string id in msg.m_MaterialIDs)
                {
                    int index = 0;
                    for (int i = 0; i < wakeupData.m_Materials.Count; ++i)
                    {
                        if (wakeupData.m_Materials[i] == GameApp.Instance.SelfData.CardAlbum[id].InfoID)
                        {
                            index = i;
                            break;
                        }
                    }
                    GameApp.Instance.SelfData.CardAlbum[id].Amount -= wakeupData.m_Amount[index];
                    // A count at or below zero removes the card.
                    if (GameApp.Instance.SelfData.CardAlbum[id].Amount <= 0)
                        GameApp.Instance.SelfData.RemoveCard(id);
                }
            }
            // The listener is called on success whether or not m_Result was true.
            Listener.OnCardWakeup(msg);
        }
        else if (HandleErrorByCallback)
        {
            Listener.OnCardWakeup(msg);
        }
        else
        {
            HandleErrors(msg);
        }
    }

    /// <summary>
    /// Ranks a card up toward nextRankInfoID using material cards and either gold or silver.
    /// </summary>
    public void CardRankup(string targetCardID, List<string> cardIDs, int nextRankInfoID, bool useGoldCoin)
    {
        var msg = new CardRankupMsg();
        msg.m_RankupCardID = targetCardID;
        msg.m_NextRankInfoID = nextRankInfoID;
        msg.m_MaterialIDs = cardIDs;
        msg.m_UseGoldCoin = useGoldCoin;

        _SendMsg(msg, _OnCardRankup, true);
    }

    private void _OnCardRankup(CWebServiceResult rslt)
    {
        var msg = _ProcessReceiveMsg(rslt) as CardRankupMsg;

        if (msg.ErrorCode == ErrorCode.None)
        {
            if (msg.m_Result)
            {
                Card rankCard = GameApp.Instance.SelfData.CardAlbum[msg.m_RankupCardID];
                // Rank data is looked up by the card's InfoID before the reply card is merged, so
                // it describes the rank being left.
                var rankData = CommonData.Instance.RankupDataTable.GetFirstRankupData(rankCard.InfoID);

                GameApp.Instance.SelfData.FirstTimeGainCards.Remove(msg.m_RankupCard.ID);

                GameApp.Instance.SelfData.AddCard(msg.m_RankupCard);
                // Extra cards from the reply are added next to the ranked-up card.
                GameApp.Instance.SelfData.AddCards(msg.m_extraCards);
                GameApp.Instance.SelfData.SilverCoin -= msg.m_SilverFee;
                GameApp.Instance.SelfData.GoldCoin -= msg.m_GoldFee;


                // Materials are matched and deducted as in _OnCardWakeup. Here no fragments are
                // consumed and index defaults to 0.
                foreach (string id in msg.m_MaterialIDs)
                {
                    int index = 0;
                    for (int i = 0; i < rankData.m_Materials.Count; ++i)
                    {
                        if (rankData.m_Materials[i] == GameApp.Instance.SelfData.CardAlbum[id].InfoID)
                        {
                            index = i;
                            break;
                        }
                    }

                    GameApp.Instance.SelfData.CardAlbum[id].Amount -= rankData.m_Amount[index];
                    if (GameApp.Instance.SelfData.CardAlbum[id].Amount <= 0)
                        GameApp.Instance.SelfData.RemoveCard(id);
                }
            }
            Listener.OnCardRankup(msg);
        }
        else if (HandleErrorByCallback)
        {
            Listener.OnCardRankup(msg);
        }
        else
        {
            HandleErrors(msg);
        }
    }

    /// <summary>
    /// Clears the "new" flag for these cards on the server. The reply handler changes no local
    /// data.
    /// </summary>
    public void RemoveNewCardState(List<string> cardsID)
    {
        var msg = new RemoveNewCardState();
        msg.m_CardIDs = cardsID;

        _SendMsg(msg, _OnRemoveNewCardState, true);
    }

    /// <summary>
    /// Both non-failure branches are empty; only the last branch reports errors, through
    /// HandleErrors.
    /// </summary>
    private void _OnRemoveNewCardState(CWebServiceResult rslt)
    {
        var msg = _ProcessReceiveMsg(rslt) as RemoveNewCardState;

        if (msg.ErrorCode == ErrorCode.None)
        {
        }
        else if (HandleErrorByCallback)
        {
        }
        else
        {
            HandleErrors(msg);
        }
    }

    // Gacha
    public void BuyGacha(GachaType type, int drawCount, bool free = false)
    {
        // The gacha type is sent as its int value, and _OnBuyGacha branches on that same number.
        var msg = new BuyGachaMsg();
        msg.m_GachaType = (int)type;
        msg.m_Num = drawCount;
        msg.free = free;
        _SendMsg(msg, _OnBuyGacha, true);
    }

    private void _OnBuyGacha(CWebServiceResult rslt)
    {
        var msg = _ProcessReceiveMsg(rslt) as BuyGachaMsg;
        // The gacha timer refresh runs before the ErrorCode check, so it also happens on failed
        // purchases.
        Main.Instance.RefreshGachaTime();
        if (msg.ErrorCode == ErrorCode.None)
        {
            GameApp.Instance.SelfData.AddCards(msg.m_CardList);
            GameApp.Instance.SelfData.AddCards(msg.m_EquipCardList);

            // The cooldown is stored under the purchased type, and type 3 also writes type 2's
            // cooldown so both show the same wait.
            GameApp.Instance.SelfData.gachaCooldown[msg.m_GachaType] = msg.cooldown;
            if (msg.m_GachaType == 3)
                GameApp.Instance.SelfData.gachaCooldown[2] = msg.cooldown;


            // Which currency pays depends on the type. Type 0 uses FriendshipValue, type 6 uses
            // SilverCoin, and every other type uses GoldCoin.
            if (msg.m_GachaType == 0)//crystal
            {
                GameApp.Instance.SelfData.FriendshipValue -= msg.m_Charge;
            }
            else if (msg.m_GachaType == 1)//gold 钻石
            {
                GameApp.Instance.SelfData.GoldCoin -= msg.m_Charge;
            }
            else if (msg.m_GachaType == 2)
            {
                GameApp.Instance.SelfData.GoldCoin -= msg.m_Charge;

                //多抽完抽取数目清0
                if (msg.m_Num == 1)
                {
                    // The counter changes only for single draws and wraps at 10. For example, a
                    // count of 9 plus one single draw becomes 10 and is reset to 0.
                    GameApp.Instance.SelfData.gachaCount[2]++;
                    if (GameApp.Instance.SelfData.gachaCount[2] >= 10)
                    {
                        GameApp.Instance.SelfData.gachaCount[2] = 0;
                    }
                }
            }
            else if (msg.m_GachaType == 6)
            {
                GameApp.Instance.SelfData.SilverCoin -= msg.m_Charge;

                //多抽完抽取数目清0
                if (msg.m_Num == 1)
                {
                    GameApp.Instance.SelfData.gachaCount[6]++;
                    if (GameApp.Instance.SelfData.gachaCount[6] >= 10)
                    {
                        GameApp.Instance.SelfData.gachaCount[6] = 0;
                    }
                }
            }
            else
            {
                // Types not matched above also pay in gold. Types 3 and 4 additionally mark their
                // newbie gacha records as used.
                GameApp.Instance.SelfData.GoldCoin -= msg.m_Charge;

                if (msg.m_GachaType == 3)
                    GameApp.Instance.SelfData.NewbieGachaRecord = true;
                else if (msg.m_GachaType == 4)
                    GameApp.Instance.SelfData.NewbieGachaRecord_10 = true;
            }
            //无间隙中文提示：
            CDaemon<SyncOnlineTimes>.Instance.syncMarqueeNow();
            // The marquee sync runs before the listener on the success path.
            Listener.OnBuyGacha(msg);
        }
        else if (HandleErrorByCallback)
        {
            Listener.OnBuyGacha(msg);
        }
        else
        {
            HandleErrors(msg);
        }
    }

    /// <summary>
    /// Loads both newbie gacha flags into SelfData before the callback is called.
    /// </summary>
    public void GetNewbieGachaRecord(Action<WebMsg> callback)
    {
        var msg = new NewbieGachaRecord();

        _SendMsg(msg, (rslt) =>
        {
            NewbieGachaRecord _msg = _ProcessReceiveMsg(rslt) as NewbieGachaRecord;

            if (_msg.ErrorCode == ErrorCode.None)
            {
                GameApp.Instance.SelfData.NewbieGachaRecord = _msg.m_HasData;
                GameApp.Instance.SelfData.NewbieGachaRecord_10 = _msg.m_HasData_10;

                callback(_msg);
            }
            else if (HandleErrorByCallback)
            {
                callback(_msg);
            }
            else
            {
                HandleErrors(_msg);
            }
        },true);
    }

    /// <summary>
    /// Surpasses a target card by consuming one material card. The handler charges only silver.
    /// </summary>
    public void SurpassCard(string targetCardID, string materialID)
    {
        var msg = new SurpassCardMsg();
        msg.m_TargetCardID = targetCardID;
        msg.m_MaterialID = materialID;

        _SendMsg(msg, _OnSurpassCard, true);
    }

    private void _OnSurpassCard(CWebServiceResult rslt)
    {
        var msg = _ProcessReceiveMsg(rslt) as SurpassCardMsg;

        if (msg.ErrorCode == ErrorCode.None)
        {
            // The single material id is wrapped in a list so it can go through RemoveCards, before
            // the updated target card is added.
            GameApp.Instance.SelfData.RemoveCards(new List<string> { msg.m_MaterialID });
            GameApp.Instance.SelfData.AddCard(msg.m_TargetCard);
            GameApp.Instance.SelfData.SilverCoin -= msg.m_SilverFee;

            Listener.OnSurpassCard(msg);
        }
        else if (HandleErrorByCallback)
        {
            Listener.OnSurpassCard(msg);
        }
        else
        {
            HandleErrors(msg);
        }
    }

}
