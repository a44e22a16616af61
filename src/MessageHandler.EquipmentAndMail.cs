/*
 * Client-side request wrappers for card, equipment, totem, fragment, mail and level actions, each
 * sending a request and mirroring the server's reply into the shared player state held by
 * GameApp.Instance.SelfData and PlayerData.Instance. Requests built as typed message objects go
 * through _SendMsg; their replies pass through _ProcessReceiveMsg, then either update state and
 * notify Listener or a caller callback, or go to HandleErrors unless HandleErrorByCallback routes
 * errors to that listener or callback. Path-based requests pass an anonymous parameter object to
 * Send and read the JSON reply with CJsonValue, mostly changing local state only when "result" is
 * true, and then call an optional callback. Local deductions use amounts the reply reports, and
 * many handlers expect the cards and fragment entries they touch to already exist locally.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GLib;

using WebService;
using Game;

public partial class MessageHandler
{
	/// <summary>
	/// cardIDs and valueable are parallel lists: the flag at index i applies to the card at index
	/// i. The reply is handled by _OnLockCard.
	/// </summary>
	public void LockCard(List<string> cardIDs, List<bool> valueable)
	{
		LockCardMsg msg = new LockCardMsg();
		msg.m_CardIDList = cardIDs;
		msg.m_CardValueList = valueable;
		this._SendMsg(msg, _OnLockCard);
	}

	/// <summary>
	/// Walks the ID and flag lists carried by the processed reply message and copies each flag onto
	/// the matching album card, then notifies Listener.
	/// </summary>
	private void _OnLockCard(CWebServiceResult rslt)
	{
		LockCardMsg msg = this._ProcessReceiveMsg(rslt) as LockCardMsg;
		if (msg.ErrorCode == ErrorCode.None)
		{
			for (int i = 0; i < msg.m_CardIDList.Count; ++i)
			{
				// IDs that are not in the local album are skipped instead of throwing, so a
				// partial match still updates the cards that are present.
				if (GameApp.Instance.SelfData.CardAlbum.ContainsKey(msg.m_CardIDList[i]))
				{
					GameApp.Instance.SelfData.CardAlbum[msg.m_CardIDList[i]].Valuable = msg.m_CardValueList[i];
				}
			}
			Listener.OnLockCard(msg);
		}
		else
		{
			// Error routing used throughout this file: with HandleErrorByCallback set, the
			// listener receives the failed message and must check ErrorCode itself; otherwise
			// HandleErrors deals with it and the listener is not called.
			if (HandleErrorByCallback)
			{
				Listener.OnLockCard(msg);
			}
			else
			{
				HandleErrors(msg);
			}
		}
	}

	/// <summary>
	/// Static helper that sends one fragment ID. On success it deducts the reported silver and
	/// fragment cost, adds the summoned card, and adds any extra equipment cards from the reply.
	/// The callback receives a null card when the request fails.
	/// </summary>
	public static void FragmentSummon (int fragmentId, System.Action<bool, string, Card> callback = null)
	{
		GameApp.Instance.MsgHandler.Send(
			"card/fragment_summon",
			new { fragment_id = fragmentId },
			(string json) => {
				CJsonValue data = new CJsonValue(json);
				bool result = data.Get<bool>("result");
				string msg = data.Get<string>("msg");
				Card card = null;
				if (result) {
					MessageHandler msgHandler = GameApp.Instance.MsgHandler;
					msgHandler.sendResponse();
					PlayerData playerData = GameApp.Instance.SelfData;
					playerData.SilverCoin -= data.Get<int>("silver");
					// A fragment counted in the fragment table is reduced there. Otherwise the
					// code looks for an album card whose Info.ID equals the fragment ID and treats
					// that card's Amount as the count to reduce.
					if (playerData.fragment.ContainsKey(fragmentId)) {
						playerData.fragment[fragmentId] -= data.Get<int>("fragment");
					} else {
						Card cardInfo = playerData.CardAlbum.Values.FirstOrDefault(item => item.Info.ID == fragmentId);
						if (cardInfo != null)
						{
							int fragmentCount = data.Get<int>("fragment");
							// A stack larger than the cost is reduced; an equal or smaller one is
							// removed. For example, Amount 5 with cost 3 leaves 2, while Amount 3
							// with cost 3 removes the card.
							if (cardInfo.Amount > fragmentCount)
							{
								cardInfo.Amount -= fragmentCount;
							}
							else
							{
								GameApp.Instance.SelfData.RemoveCard(cardInfo.ID);
							}
						}
					}
					card = playerData.AddCard(MsgHelper.DeserializeCard(data.Get("card")));
					// equipCard is optional: when it is absent or not a list, the cast yields null
					// and no extra cards are added.
					IList equipCardList = data.Get("equipCard") as IList;
					if (equipCardList != null) {
						foreach (object item in equipCardList) {
							GameApp.Instance.SelfData.AddCard(MsgHelper.DeserializeCard(item));
						}
					}
				} else {
					Debug.Log(string.Format("fragment summon fail: {0}", msg));
				}
				if (callback != null) {
					callback(result, msg, card);
				}
			},
			true
		);
	}

	/// <summary>
	/// Uses the first album card whose info ID matches, so if several cards share the info ID,
	/// which one is used depends on the album's enumeration order. No callback is passed on.
	/// </summary>
	public static void FragmentSurpass (int cardInfoId)
	{
		Card card = GameApp.Instance.SelfData.CardAlbum.Values.FirstOrDefault(i => i.Info.ID == cardInfoId);
		if (card != null)
		{
			FragmentSurpass(card);
		}
		else
		{
			Debug.Log(string.Format("There is no card with cardInfoId {0}", cardInfoId));
		}
	}

	/// <summary>
	/// Looks up the surpass table before sending anything. With no entry, the callback gets false
	/// and the message, and no request is made. surpassData is captured by the reply handler to
	/// learn which fragment to deduct.
	/// </summary>
	public static void FragmentSurpass (Card card, System.Action<bool, string> callback = null)
	{		
		SurpassData surpassData = CommonData.Instance.SurpassDataTable.GetSurpassData(card.InfoID);
		if (surpassData == null)
		{
			string msgNoSurpassData = string.Format("fragment surpass fail: No surpass data, cardInfoId = {0}", card.InfoID);
			Debug.Log(msgNoSurpassData);
			if (callback != null) {
				callback(false, msgNoSurpassData);
			}
			return;
		}
		GameApp.Instance.MsgHandler.Send(
			"card/fragment_surpass",
			new { cardId = card.ID },
			(string json) => {
				CJsonValue data = new CJsonValue(json);
				bool result = data.Get<bool>("result");
				string msg = data.Get<string>("msg");
				if (result) {
					PlayerData playerData = GameApp.Instance.SelfData;
					int fragmentId = surpassData.FragmentID;
					playerData.SilverCoin -= data.Get<int>("silver");
					// Unlike FragmentSummon there is no ContainsKey check, so an entry for the
					// table's FragmentID is expected to exist in the fragment table.
					playerData.fragment[fragmentId] -= data.Get<int>("fragment");
					playerData.AddCard(MsgHelper.DeserializeCard(data.Get("card")));
				} else {
					Debug.Log(string.Format("fragment surpass fail: {0}", msg));
				}
				if (callback != null) {
					callback(result, msg);
				}
			},
			true
		);
	}

	/// <summary>
	/// Converts fragments of one ID into a fragment of another. The callback receives the new
	/// fragment ID, or 0 when the request fails.
	/// </summary>
	public static void FragmentTransform (int fragmentId, System.Action<bool, string, int> callback = null)
	{
		GameApp.Instance.MsgHandler.Send(
			"card/fragment_transform",
			new { fragment_id = fragmentId },
			(string json) => {
				CJsonValue data = new CJsonValue(json);
				bool result = data.Get<bool>("result");
				string msg = data.Get<string>("msg");
				int newFragmentId = 0;
				if (result) {
					PlayerData playerData = GameApp.Instance.SelfData;
					playerData.SilverCoin -= data.Get<int>("silver");
					playerData.fragment[fragmentId] -= data.Get<int>("fragment");
					// The assignment inside the indexer records the new ID and uses it as the key
					// in the same step. The target always gains exactly one, whatever was
					// consumed: spending 10 of A leaves A reduced by 10 and the new ID raised by
					// 1.
					playerData.fragment[newFragmentId = data.Get<int>("new_fragment")]++;
				} else {
					Debug.Log(string.Format("fragment transform fail: {0}", msg));
				}
				if (callback != null) {
					callback(result, msg, newFragmentId);
				}
			},
			true
		);
	}

	/// <summary>
	/// skillUp is sent as given. On success the card is replaced by the server's copy.
	/// </summary>
	public static void UpgradeSkill (string cardId, int[] skillUp, System.Action<bool, string> callback = null)
	{
		GameApp.Instance.MsgHandler.Send(
			"card/upgrade_skill",
			new { cardId = cardId, skillUp = skillUp },
			(string json) => {
				CJsonValue data = new CJsonValue(json);
				if (data.Get<bool>("result")) {
					PlayerData.Instance.AddCard(MsgHelper.DeserializeCard(data.Get("card")));
				}
				// Runs whether or not the request succeeded, and overwrites the balance rather
				// than subtracting. The current balance is passed as the fallback argument, for
				// when the reply carries no silver.
				PlayerData.Instance.SilverCoin = data.Get<long>("silver", PlayerData.Instance.SilverCoin);
				if (callback != null) {
					callback(data.Get<bool>("result"), data.Get<string>("msg"));
				}
			},
			true
		);
	}

	/// <summary>
	/// In auto mode the server may enhance several times. It reports enhancedCount together with
	/// parallel silverCost and enhancedState arrays, and each step becomes one result entry.
	/// results stays null on failure.
	/// </summary>
	public void EnhanceEquipment(string cardId, bool isEnhanceByAuto, System.Action<bool, string, List<EnhanceEquipmentResult>> callback = null)
	{
		GameApp.Instance.MsgHandler.Send(
			"card/equip_enhance",
			new { cardId = cardId, isEnhanceByAuto = isEnhanceByAuto },
			(string json) => {
				CJsonValue data = new CJsonValue(json);
				bool result = data.Get<bool>("result");
				List<EnhanceEquipmentResult> results = null;
				if (result)
				{
					int rsltCount = data.Get<int>("enhancedCount");
					IList costSilver = data["silverCost"] as IList;
					IList isPerfect = data["enhancedState"] as IList;
					results = new List<EnhanceEquipmentResult>();
					// Both arrays must hold at least enhancedCount entries. For example, count 3
					// with costs [100,120,150] adds three results and lowers silver by 370. A
					// state of 1 marks a perfect step; any other value does not.
					for (int i = 0; i < rsltCount; ++i)
					{
						results.Add(new EnhanceEquipmentResult
						            {
							Perfect = int.Parse(isPerfect[i].ToString()) == 1 ? true : false,
							Cost = int.Parse(costSilver[i].ToString())
						});

						PlayerData.Instance.SilverCoin -= int.Parse(costSilver[i].ToString());
					}
					PlayerData.Instance.AddCard(MsgHelper.DeserializeCard(data.Get("card")));
				}

				if (callback != null)
				{
					callback(data.Get<bool>("result"), data.Get<string>("msg"), results);
				}
			},
			true
		);
	}

	/// <summary>
	/// Convenience overload that performs a single enchant.
	/// </summary>
	public void EnchantEquipment(string cardId, bool isEnchantByGold,  System.Action<bool, string, bool, EnchantEquipmentResult> callback = null)
	{
		EnchantEquipment(cardId,isEnchantByGold,1,callback);
	}

	/// <summary>
	/// On success it replaces the card, charges the reported cost in gold or silver, consumes the
	/// enhance item stack, and reads a saved flag and four enchant values. The callback always
	/// receives an EnchantEquipmentResult, left at its defaults on failure.
	/// </summary>
	public void EnchantEquipment(string cardId, bool isEnchantByGold, int enchantTimes = 1,System.Action<bool, string, bool, EnchantEquipmentResult> callback = null)
	{
		GameApp.Instance.MsgHandler.Send(
			"card/equip_enchant",
			new { cardId = cardId, isEnchantByGold = isEnchantByGold,enchantTimes = enchantTimes},
			(string json) => {
				CJsonValue data = new CJsonValue(json);
				
				bool result = data.Get<bool>("result");
				bool saved  = false;
				EnchantEquipmentResult enchantRlst = new EnchantEquipmentResult();
				if (result)
				{
					PlayerData.Instance.AddCard(MsgHelper.DeserializeCard(data.Get("card")));
					int cost = data.Get<int>("cost");
					// 物品变化：银币、中保“神秘婴儿之血”
					int moneytype = 0;//money
					int bloodtype = 1;//gold
					// The item card is found by the info ID in the game settings and is
					// dereferenced without a null check, so the player is expected to hold it.
					// Items consumed equal the first entry of EquipEnhanceMoney for the chosen
					// type times enchantTimes: 2 per use with 5 times removes 10.
					Card itemCard = GameApp.Instance.SelfData.FindCardByInfoID(CommonData.Instance.GameSettings.EquipEnhanceItem);
					if(isEnchantByGold)
					{
						PlayerData.Instance.GoldCoin -= cost;
						itemCard.Amount -=  CommonData.Instance.GameSettings.EquipEnhanceMoney(bloodtype)[0] * enchantTimes;
					}
					else
					{
						PlayerData.Instance.SilverCoin -= cost;
						itemCard.Amount -=  CommonData.Instance.GameSettings.EquipEnhanceMoney(moneytype)[0] * enchantTimes;
					}
					// A stack at zero or below is removed from the album instead of being kept
					// with a non-positive amount.
					if(itemCard.Amount <= 0)
					{
						GameApp.Instance.SelfData.RemoveCard(itemCard.ID);
					}

					saved = data.Get<bool>("saved");
					IList lightArray = data.Get("equipEnchantPlusValue") as IList;
					// Only the first four entries are copied, so a non-empty array is expected to
					// hold at least four values. An empty array leaves the default values.
					if(lightArray.Count > 0)
					{
						enchantRlst.EnchantValue[0] = System.Convert.ToInt32(lightArray[0]);
						enchantRlst.EnchantValue[1] = System.Convert.ToInt32(lightArray[1]);
						enchantRlst.EnchantValue[2] = System.Convert.ToInt32(lightArray[2]);
						enchantRlst.EnchantValue[3] = System.Convert.ToInt32(lightArray[3]);
					}

				}
				
				if (callback != null)
				{
					callback(data.Get<bool>("result"), data.Get<string>("msg"), saved, enchantRlst);
				}
			},
			true
		);
	}

	/// <summary>
	/// Sends the player's accept or reject flag for a card. On success only the card is replaced;
	/// no currency or items change locally.
	/// </summary>
	public void EnchantEquipReply(string cardId, bool IsAcceptable, System.Action<bool, string> callback = null)
	{
		GameApp.Instance.MsgHandler.Send(
			"card/equip_enchant_reply",
			new { cardId = cardId, IsAcceptable = IsAcceptable },
			(string json) => {
				CJsonValue data = new CJsonValue(json);
				
				bool result = data.Get<bool>("result");
				if (result)
				{
					PlayerData.Instance.AddCard(MsgHelper.DeserializeCard(data.Get("card")));
				}
				
				if (callback != null)
				{
					callback(data.Get<bool>("result"), data.Get<string>("msg"));
				}
			},
			true
		);
	}


	/// <summary>
	/// On success the silver balance is set to the server's absolute value rather than reduced by a
	/// cost.
	/// </summary>
	public void SynthesizeCard(string cardInfoId, System.Action<bool, string> callback = null)
	{
		GameApp.Instance.MsgHandler.Send(
			"card/card_synthesize",
			new {cardInfoId= cardInfoId},
			(string json) => {
				
				CJsonValue data = new CJsonValue(json);
				
				bool result = data.Get<bool>("result");
				if (result)
				{
					PlayerData.Instance.AddCard(MsgHelper.DeserializeCard(data.Get("card")));
					PlayerData.Instance.SilverCoin =  data.Get<int>("silver");
				}
				
				if (callback != null)
				{
					callback(data.Get<bool>("result"), data.Get<string>("msg"));
				}
			},
			true
		);
	} 

	/// <summary>
	/// cardIDs/cardAmounts and fragmentIDs/fragmentAmounts are parallel pairs. Each list is
	/// serialized to a JSON array string, and a null list is sent as an empty array.
	/// </summary>
	public void EnhanceTotem(string targetCardID, List<string> cardIDs, List<int> cardAmounts, List<int> fragmentIDs, List<int> fragmentAmounts, bool IsEnhanceByGold, System.Action<bool, string> callback = null)
	{
		JSONObject jsIDList = new JSONObject(JSONObject.Type.ARRAY);
		if (cardIDs != null)
		{
			cardIDs.ForEach(x=>jsIDList.AddField(x));
		}

		JSONObject jsAmountList = new JSONObject(JSONObject.Type.ARRAY);
		if (cardAmounts != null)
		{
			cardAmounts.ForEach(x=>jsAmountList.AddField(x));
		}

		JSONObject jsFragmentIDList = new JSONObject(JSONObject.Type.ARRAY);
		if (fragmentIDs != null)
		{
			fragmentIDs.ForEach(x=>jsFragmentIDList.AddField(x));
		}
		
		JSONObject jsFragmentAmountList = new JSONObject(JSONObject.Type.ARRAY);
		if (fragmentAmounts != null)
		{
			fragmentAmounts.ForEach(x=>jsFragmentAmountList.AddField(x));
		}
		GameApp.Instance.MsgHandler.Send(
			"card/totem_enhance",
			new {targetCardId = targetCardID, cardIds = jsIDList.ToString(), cardAmounts = jsAmountList.ToString(), fragmentIds = jsFragmentIDList.ToString()
                , fragmentAmounts = jsFragmentAmountList.ToString(), isGold = IsEnhanceByGold},
			(string json) => {
				
				CJsonValue data = new CJsonValue(json);
				
				bool result = data.Get<bool>("result");
				if (result)
				{
					PlayerData.Instance.AddCard(MsgHelper.DeserializeCard(data.Get("card")));
					// The reported cost is charged to gold or silver according to the same flag
					// sent in the request.
					if(IsEnhanceByGold)
					{
						PlayerData.Instance.GoldCoin -= data.Get<int>("cost");
					}
					else
					{
						PlayerData.Instance.SilverCoin -= data.Get<int>("cost");
					}
					// 道具变化：银币、中保“神秘婴儿之血”
					if (!IsEnhanceByGold)
					{
						// Material cards and fragments are consumed locally only in silver mode;
						// gold mode leaves their counts unchanged. The caller's lists are captured
						// by the handler, so they should not be changed before the reply arrives.
						if (cardIDs!=null)
						{
							for(int i = 0; i < cardIDs.Count; ++i)
							{
								// The album indexer expects every listed card to exist locally. A
								// stack at zero or below is removed.
								Card itemCard = GameApp.Instance.SelfData.CardAlbum[cardIDs[i]];
								itemCard.Amount -= cardAmounts[i];
								if(itemCard.Amount <= 0)
								{
									GameApp.Instance.SelfData.RemoveCard(itemCard.ID);
								}
							}
						}
						if (fragmentIDs!=null)
						{
							for(int i = 0; i < fragmentIDs.Count; ++i)
							{
								// Fragment counts are reduced by the paired amount and are not
								// removed when they reach zero.
								GameApp.Instance.SelfData.fragment[fragmentIDs[i]] -= fragmentAmounts[i];
							}
						}

					}
				}
				
				if (callback != null)
				{
					callback(data.Get<bool>("result"), data.Get<string>("msg"));
				}
			},
			true
		);
	}

	/// <summary>
	/// On success it replaces the card, deducts silverCost, and returns the saved flag, skill ID
	/// and skill level. These stay false, 0 and 0 on failure.
	/// </summary>
	public void ResonateTotem(string infoId, ActionT callback = null)
	{
		GameApp.Instance.MsgHandler.Send("card/totem_resonate",
		   new {cardId=infoId},(string json)=>{
			CJsonValue data = new CJsonValue(json);
			bool result = data.Get<bool>("result");
			bool saved = false;
			int skillId = 0;
			int skillLv = 0;
			if(result)
		    {
				PlayerData.Instance.AddCard(MsgHelper.DeserializeCard(data.Get("card")));
				PlayerData.Instance.SilverCoin -= data.Get<int>("silverCost");
				saved = data.Get<bool>("saved");
				skillId = data.Get<int>("skillID");
				skillLv = data.Get<int>("skillLv");
			}
			if(callback != null)
			{
				callback(data.Get<bool>("result"), data.Get<string>("msg"), saved, skillId,skillLv);
			}
		},true
		);
	}
  
	/// <summary>
	/// Sends the accept or reject decision for a resonance. On success only the card is replaced.
	/// </summary>
	public void ResonateTotemReply(string infoId,bool IsAcceptable,System.Action<bool, string> callback = null)
	{
		GameApp.Instance.MsgHandler.Send("card/totem_resonate_reply",
		   new {cardId=infoId,IsAcceptable = IsAcceptable},(string json)=>{
			CJsonValue data = new CJsonValue(json);
			bool result = data.Get<bool>("result");
			if(result)
			{
				PlayerData.Instance.AddCard(MsgHelper.DeserializeCard(data.Get("card")));
			}
			if(callback != null)
			{
				callback(data.Get<bool>("result"), data.Get<string>("msg"));
			}
			},true
			);
	}

	

	/// <summary>
	/// Merges two totem cards into a new one. The new card is added first, so its ID exists before
	/// any owner's slot is pointed at it. Each consumed totem is then unlinked from its owner and
	/// removed.
	/// </summary>
	public void UpgradeTotem(string cardId1, string cardId2, int nextRankInfoID, System.Action<bool, string, Card> callback = null)
	{
		GameApp.Instance.MsgHandler.Send(
			"card/totem_upgrade",
			new { cardId1 = cardId1, cardId2 = cardId2 , nextRankInfoID = nextRankInfoID},
			(string json) => {
				CJsonValue data = new CJsonValue(json);
				bool result = data.Get<bool>("result");
				Card newTotemCard = null;
				if (result)
				{
					newTotemCard = MsgHelper.DeserializeCard(data.Get("card"));
					PlayerData.Instance.AddCard(newTotemCard);
					PlayerData.Instance.SilverCoin -= data.Get<int>("cost");

					string[] rltTotemIDs = {cardId1, cardId2};
					foreach (string id in rltTotemIDs)
					{
						Card totemCard = GameApp.Instance.SelfData.CardAlbum[id];

						// A totem counts as equipped only when OwnerID is neither empty nor "0".
						// The owner card is then read from the album by that ID and is expected to
						// be present.
						if ((totemCard.OwnerID != string.Empty) && (totemCard.OwnerID != "0"))
						{
							Card ownerCard = GameApp.Instance.SelfData.CardAlbum[totemCard.OwnerID];
							// Scans exactly six slots and replaces only the first slot holding the
							// consumed totem's ID. TotemList must therefore have at least six
							// entries.
							for (int i = 0; i != 6; ++i)
							{
								if (ownerCard.TotemList[i] == totemCard.ID)
								{
									ownerCard.TotemList[i] = newTotemCard.ID;
									break;
								}
							}
						}

						GameApp.Instance.SelfData.RemoveCard(totemCard.ID);
					}
				}
				
				if (callback != null)
				{
					callback(data.Get<bool>("result"), data.Get<string>("msg"),newTotemCard);
				}
			},
			true
		);
	}

	/// <summary>
	/// On success the fragment count is set to the server's absolute value. The card with info ID
	/// 810000 then loses feedAmount from its stack and is removed at zero or below.
	/// </summary>
	public void CardToFragment(string cardId, int feedAmount, System.Action<bool, string> callback = null)
	{
		GameApp.Instance.MsgHandler.Send(
			"card/card_to_fragment",
			new {cardId = cardId, feedAmount = feedAmount},
			(string json) => {
				CJsonValue data = new CJsonValue(json);
				bool result = data.Get<bool>("result");
				if (result)
				{
					int fragmentId = data.Get<int>("fragmentId");
					int fragmentCount = data.Get<int>("fragmentCount");
					GameApp.Instance.SelfData.fragment[fragmentId] = fragmentCount;
					Card card = GameApp.Instance.SelfData.FindCardByInfoID(810000);
					card.Amount -= feedAmount;
					if (card.Amount <= 0)
					{
						GameApp.Instance.SelfData.RemoveCard(card.ID);
					}
				}
				if (callback != null)
				{
					callback(data.Get<bool>("result"), data.Get<string>("msg"));
				}
			},
			true
		);
	}

	/// <summary>
	/// Material info IDs and amounts come from the caller's ESurpassMaterial, not from the reply,
	/// and are parallel lists. Silver is overwritten with the server's silverCoin value.
	/// </summary>
	public void EquipSurpass(string cardId, ESurpassMaterial cardSurpassUpData, System.Action<bool, string> callback = null)
	{
		GameApp.Instance.MsgHandler.Send(
			"card/equip_surpass",
			new {cardId = cardId},
			(string json) => {
				CJsonValue data = new CJsonValue(json);
				bool result = data.Get<bool>("result");
				if (result)
				{
					GameApp.Instance.SelfData.AddCard(MsgHelper.DeserializeCard(data.Get("card")));
					GameApp.Instance.SelfData.SilverCoin = data.Get<int>("silverCoin");
					for (int i = 0; i < cardSurpassUpData.Materials.Count; i++)
					{
						// A material ID of 0 marks an unused slot and is skipped. Any other ID is
						// expected to match a card the player holds.
						if (cardSurpassUpData.Materials[i] == 0)
						{
							continue;
						}
						Card card = GameApp.Instance.SelfData.FindCardByInfoID(cardSurpassUpData.Materials[i]);
						card.Amount -= cardSurpassUpData.Amount[i];
						if (card.Amount <= 0)
						{
							GameApp.Instance.SelfData.RemoveCard(card.ID);
						}
					}
				}
				if (callback != null)
				{
					callback(data.Get<bool>("result"), data.Get<string>("msg"));
				}
			},
			true
		);
	}

	/// <summary>
	/// On success it records Time.time as the last fetch time and merges the received mails into
	/// Inbox by MailID. A mail with an existing ID replaces the old entry, and mails missing from
	/// the reply are not removed.
	/// </summary>
	public void GetPersonalInbox(System.Action<WebMsg> callback)
	{
		GetPersonalInboxMsg msg = new GetPersonalInboxMsg();
		this._SendMsg(msg, (CWebServiceResult rslt) => {
			GetPersonalInboxMsg ret = this._ProcessReceiveMsg(rslt) as GetPersonalInboxMsg;
			if (ret.ErrorCode == ErrorCode.None)
			{
				GameApp.Instance.SelfData.MailLastGotTime = Time.time;
				Dictionary<int, Mail> dict = GameApp.Instance.SelfData.Inbox;
				foreach (Mail m in ret.m_List)
				{
					// Each mail's text is refreshed before it is stored, so the Inbox holds mails
					// that are ready to display.
					m.UpdateText();
					dict[m.MailID] = m;
				}
				callback(ret);
			}
			else
			{
				if (HandleErrorByCallback)
				{
					callback(ret);
				}
				else
				{
					HandleErrors(ret);
				}
			}
		});
	}

	/// <summary>
	/// Reply handled by _OnReadMail.
	/// </summary>
	public void ReadMail(int mailID)
	{
		ReadMailMsg msg = new ReadMailMsg();
		msg.m_MailID = mailID;
		this._SendMsg(msg, _OnReadMail);
	}

	/// <summary>
	/// Copies the server's read time onto the local mail. A mail that is not in Inbox is skipped,
	/// and the listener is still notified.
	/// </summary>
	private void _OnReadMail(CWebServiceResult rslt)
	{
		ReadMailMsg msg = this._ProcessReceiveMsg(rslt) as ReadMailMsg;
		if (msg.ErrorCode == ErrorCode.None)
		{
			Mail m;
			if (GameApp.Instance.SelfData.Inbox.TryGetValue(msg.m_MailID, out m))
			{
				m.m_ReadTime = msg.m_Time;
			}
			Listener.OnReadMail(msg);
		}
		else
		{
			if (HandleErrorByCallback)
			{
				Listener.OnReadMail(msg);
			}
			else
			{
				HandleErrors(msg);
			}
		}
	}

	/// <summary>
	/// Appends to the list created with the message. The overload below replaces that list with the
	/// caller's list.
	/// </summary>
	public void DeleteMail(int mailID)
	{
		DeleteMailMsg msg = new DeleteMailMsg();
		msg.m_MailIDList.Add(mailID);
		this._SendMsg(msg, _OnDeleteMail);
	}

	public void DeleteMail(List<int> mailIDList)
	{
		DeleteMailMsg msg = new DeleteMailMsg();
		msg.m_MailIDList = mailIDList;
		this._SendMsg(msg, _OnDeleteMail);
	}

	/// <summary>
	/// Removes each ID the reply lists from Inbox; IDs that are not present are ignored by
	/// Dictionary.Remove.
	/// </summary>
	private void _OnDeleteMail(CWebServiceResult rslt)
	{
		DeleteMailMsg msg = this._ProcessReceiveMsg(rslt) as DeleteMailMsg;
		if (msg.ErrorCode == ErrorCode.None)
		{
			for (int i = 0; i < msg.m_MailIDList.Count; ++i)
			{
				GameApp.Instance.SelfData.Inbox.Remove(msg.m_MailIDList[i]);
			}
			Listener.OnDeleteMail(msg);
		}
		else
		{
			if (HandleErrorByCallback)
			{
				Listener.OnDeleteMail(msg);
			}
			else
			{
				HandleErrors(msg);
			}
		}
	}

	public void GetAttachment(int mailID)
	{
		GetAttachmentMsg msg = new GetAttachmentMsg();
		msg.m_MailID = mailID;
		this._SendMsg(msg, _OnGetAttachment);
	}

	/// <summary>
	/// Applies an attachment only when the server result is OK and the mail is in Inbox. Type and
	/// amount come from the local mail copy, while cards and gift pack items come from the reply.
	/// Point kinds add into pvpPoint at the PVPPoint index. The mail's read time is then set, and
	/// the mail stays in Inbox.
	/// </summary>
	private void _OnGetAttachment(CWebServiceResult rslt)
	{
		GetAttachmentMsg msg = this._ProcessReceiveMsg(rslt) as GetAttachmentMsg;
		if (msg.ErrorCode == ErrorCode.None)
		{
			Mail m = null;
			PlayerData data = GameApp.Instance.SelfData;
			bool inboxMailFound = data.Inbox.TryGetValue(msg.m_MailID, out m);
			if (msg.m_Result == AttachmentResult.OK && inboxMailFound)
			{
				AttachmentKind k = (AttachmentKind) m.m_Attachment.m_Type;
				if (k == AttachmentKind.FriendshipValue)
				{
					data.FriendshipValue += m.m_Attachment.m_Amount;
				}
				else if (k == AttachmentKind.GoldCoin)
				{
					data.GoldCoin += m.m_Attachment.m_Amount;
				}
				else if (k == AttachmentKind.SilverCoin)
				{
					data.SilverCoin += m.m_Attachment.m_Amount;
				}
				else if (k == AttachmentKind.Ticket)
				{
					data.ticket += m.m_Attachment.m_Amount;
				}
				else if (k == AttachmentKind.Card && msg.cards != null)
				{
					foreach (Card card in msg.cards)
					{
						data.AddCard(card);
					}
				}
				else if (k == AttachmentKind.GiftPack)
				{
					data.AddGiftPackItems(msg.giftPackItemsJson);
				}
				else if (k == AttachmentKind.GuildPoint)
				{
					data.pvpPoint[(int)PVPPoint.GameGuildPoint] += m.m_Attachment.m_Amount;
				}
				else if (k == AttachmentKind.Money)
				{
					data.pvpPoint[(int)PVPPoint.GameMoney] += m.m_Attachment.m_Amount;
				}
				else if (k == AttachmentKind.ExpeditionPoint)
				{
					data.pvpPoint[(int)PVPPoint.GameExpeditionPoint] += m.m_Attachment.m_Amount;
				}
				else if (k == AttachmentKind.PVPPoint)
				{
					data.pvpPoint[(int)PVPPoint.GamePVPPoint] += m.m_Attachment.m_Amount;
				}
				else if (k == AttachmentKind.RealtimePoint)
				{
					data.pvpPoint[(int)PVPPoint.GameRealtimePoint] += m.m_Attachment.m_Amount;
				}
				else if (k == AttachmentKind.SilverEscortPoint)
				{
					data.pvpPoint[(int)PVPPoint.GameSilverEscortPoint] += m.m_Attachment.m_Amount;
				}
				else if (k == AttachmentKind.GoldEscortPoint)
				{
					data.pvpPoint[(int)PVPPoint.GameGoldEscortPoint] += m.m_Attachment.m_Amount;
				}
				m.m_ReadTime = msg.m_Time;
			}
			Listener.OnGetAttachment(msg);
		}
		else
		{
			if (HandleErrorByCallback)
			{
				Listener.OnGetAttachment(msg);
			}
			else
			{
				HandleErrors(msg);
			}
		}
	}

	/// <summary>
	/// Same attachment logic as _OnGetAttachment, applied to an already deserialized message for
	/// _OnGetAllAttachment, except that it does not set the mail's read time.
	/// </summary>
	private void _OnGetAttachmentMsg(GetAttachmentMsg msg)
	{
		if (msg.ErrorCode == ErrorCode.None)
		{
			Mail m = null;
			PlayerData data = GameApp.Instance.SelfData;
			bool inboxMailFound = data.Inbox.TryGetValue(msg.m_MailID, out m);
			if (msg.m_Result == AttachmentResult.OK && inboxMailFound)
			{
				AttachmentKind k = (AttachmentKind) m.m_Attachment.m_Type;
				if (k == AttachmentKind.FriendshipValue)
				{
					data.FriendshipValue += m.m_Attachment.m_Amount;
				}
				else if (k == AttachmentKind.GoldCoin)
				{
					data.GoldCoin += m.m_Attachment.m_Amount;
				}
				else if (k == AttachmentKind.SilverCoin)
				{
					data.SilverCoin += m.m_Attachment.m_Amount;
				}
				else if (k == AttachmentKind.Ticket)
				{
					data.ticket += m.m_Attachment.m_Amount;
				}
				else if (k == AttachmentKind.Card && msg.cards != null)
				{
					foreach (Card card in msg.cards)
					{
						data.AddCard(card);
					}
				}
				else if (k == AttachmentKind.GiftPack)
				{
					data.AddGiftPackItems(msg.giftPackItemsJson);
				}
				else if (k == AttachmentKind.GuildPoint)
				{
					data.pvpPoint[(int)PVPPoint.GameGuildPoint] += m.m_Attachment.m_Amount;
				}
				else if (k == AttachmentKind.Money)
				{
					data.pvpPoint[(int)PVPPoint.GameMoney] += m.m_Attachment.m_Amount;
				}
				else if (k == AttachmentKind.ExpeditionPoint)
				{
					data.pvpPoint[(int)PVPPoint.GameExpeditionPoint] += m.m_Attachment.m_Amount;
				}
				else if (k == AttachmentKind.PVPPoint)
				{
					data.pvpPoint[(int)PVPPoint.GamePVPPoint] += m.m_Attachment.m_Amount;
				}
				else if (k == AttachmentKind.RealtimePoint)
				{
					data.pvpPoint[(int)PVPPoint.GameRealtimePoint] += m.m_Attachment.m_Amount;
				}
				else if (k == AttachmentKind.SilverEscortPoint)
				{
					data.pvpPoint[(int)PVPPoint.GameSilverEscortPoint] += m.m_Attachment.m_Amount;
				}
				else if (k == AttachmentKind.GoldEscortPoint)
				{
					data.pvpPoint[(int)PVPPoint.GameGoldEscortPoint] += m.m_Attachment.m_Amount;
				}
			}
			Listener.OnGetAttachment(msg);
		}
		else
		{
			if (HandleErrorByCallback)
			{
				Listener.OnGetAttachment(msg);
			}
			else
			{
				HandleErrors(msg);
			}
		}
	}

	/// <summary>
	/// The reply handler only forwards the result to Listener; no local state changes.
	/// </summary>
	public void SendMail(int id, string name, string content)
	{
		SendMailMsg msg = new SendMailMsg();
		msg.m_ReceiverID = id;
		msg.m_ReceiverName = name;
		msg.m_Content = content;
		this._SendMsg(msg, _OnSendMail);
	}

	private void _OnSendMail(CWebServiceResult rslt)
	{
		SendMailMsg msg = this._ProcessReceiveMsg(rslt) as SendMailMsg;
		if (msg.ErrorCode == ErrorCode.None)
		{
			Listener.OnSendMail(msg);
		}
		else
		{
			if (HandleErrorByCallback)
			{
				Listener.OnSendMail(msg);
			}
			else
			{
				HandleErrors(msg);
			}
		}
	}

	/// <summary>
	/// iMailIndex is already a string, so ToString returns the same value.
	/// </summary>
	public void SendGetAllAttachment(string iMailIndex)
	{
		GetAllAttachmentMsg msg = new GetAllAttachmentMsg();
		msg.m_MailIndex = iMailIndex.ToString();
		this._SendMsg(msg, _OnGetAllAttachment);
	}

	/// <summary>
	/// Skips _ProcessReceiveMsg and treats the reply JSON as an array, each element deserialized
	/// into a GetAttachmentMsg. Each element is applied separately, so OnGetAttachment fires once
	/// per element. OnGetAllAttachment then receives null.
	/// </summary>
	private void _OnGetAllAttachment(CWebServiceResult rslt)
	{
		GetAllAttachmentMsg ret = null;
	
		for (int i = 0; i < rslt.jsonObject.list.Count; ++i)
		{
			GetAttachmentMsg attachmentMsg = new GetAttachmentMsg();
			GUtJsSerializeRead paramRead = new GUtJsSerializeRead(rslt.jsonObject[i]);
			attachmentMsg.Serialize(paramRead);
			_OnGetAttachmentMsg(attachmentMsg);
		}
		Listener.OnGetAllAttachment(ret);
	}

	/// <summary>
	/// On success it stores the returned level in LevelInstance, then passes the reply to the
	/// callback.
	/// </summary>
	public void GetInstance(System.Action<WebMsg> callback)
	{
		GetInstanceMsg msg = new GetInstanceMsg();
		this._SendMsg(msg, (CWebServiceResult rslt) => {
			GetInstanceMsg ret = this._ProcessReceiveMsg(rslt) as GetInstanceMsg;
			if (ret.ErrorCode == ErrorCode.None)
			{
				GameApp.Instance.SelfData.LevelInstance = ret.m_Level;
				callback(ret);
			}
			else
			{
				if (HandleErrorByCallback)
				{
					callback(ret);
				}
				else
				{
					HandleErrors(ret);
				}
			}
		});
	}

	/// <summary>
	/// On success it replaces LevelRecords with the returned records, without merging into the old
	/// value.
	/// </summary>
	public void GetLevelRecord(System.Action<WebMsg> callback)
	{
		GetLevelRecordsMsg msg = new GetLevelRecordsMsg();
		this._SendMsg(msg, (CWebServiceResult rslt) => {
			GetLevelRecordsMsg ret = this._ProcessReceiveMsg(rslt) as GetLevelRecordsMsg;
			if (ret.ErrorCode == ErrorCode.None)
			{
				GameApp.Instance.SelfData.LevelRecords = ret.m_Records;
				callback(ret);
			}
			else
			{
				if (HandleErrorByCallback)
				{
					callback(ret);
				}
				else
				{
					HandleErrors(ret);
				}
			}
		});
	}
}
