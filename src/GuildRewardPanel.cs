/*
 * Builds the guild reward slot list from a server reply. SetUp binds OnGetApplicationGift and
 * requests the gift data. The reply handler destroys the old slots, works out which gifts the
 * current group's opened rounds drop, and creates one slot for each such gift, using that gift's
 * quantity and applicants from the reply, or quantity 0 when the reply has no entry for it. Slot
 * button events pass through this panel's three delegates to whoever set them. m_SlotList holds
 * the live slots in display order, and its count sets each new slot's position and name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Game;
 
public class GuildRewardPanel : MonoBehaviour 
{
	public GameObject m_SlotPrefab;
	public GameObject m_SlotBasePos;
	public UILabel m_TitleLabel;
	public UILabel m_TitleBarLabel;
	
	private List<GuildRewardSlot> m_SlotList = new List<GuildRewardSlot>();
	
	public delegate void EventDetailButtonClick(GuildRewardSlot slot);
	public EventDetailButtonClick m_EventDetailButtonClick;
	
	public delegate void EventApplyButtonClick(GuildRewardSlot slot);
	public EventApplyButtonClick m_EventApplyButtonClick;
	
	public delegate void EventNotApplyButtonClick(GuildRewardSlot slot);
	public EventNotApplyButtonClick m_EventNotApplyButtonClick;
	
	/// <summary>
	/// Each slot sits 120 units below the one before it; for example, the third slot (count 2) goes
	/// at y -240 and is named Slot2. If Instantiate returns null, nothing is added.
	/// </summary>
	public void AddSlot(int itemID, int itemAmount, Dictionary<int, float> memberList, bool isApply)
	{
		GameObject _slotObj = GameObject.Instantiate(m_SlotPrefab) as GameObject;
		if (_slotObj == null)
		{
			return;
		}
		_slotObj.transform.parent = m_SlotBasePos.transform;
		_slotObj.transform.localPosition = new Vector3(0, -120 * m_SlotList.Count, 0);
		_slotObj.transform.localRotation = new Quaternion(0, 0, 0, 1);
		_slotObj.transform.localScale = new Vector3(1, 1, 1);
		_slotObj.name = "Slot" + m_SlotList.Count;
		GuildRewardSlot _slot = _slotObj.GetComponent<GuildRewardSlot>();
		_slot.parent = gameObject;
		_slot.SetUp(itemID, itemAmount, memberList, isApply);
		_slot.m_CardButton.parent = gameObject;
		_slot.m_EventDetailButtonClick = OnSlotDetailButtonClick;
		_slot.m_EventApplyButtonClick = OnSlotApplyButtonClick;
		_slot.m_EventNotApplyButtonClick = OnSlotNotApplyButtonClick;
		
		if (_slot != null)
		{
			m_SlotList.Add(_slot);
		}
	}
	/// <summary>
	/// Adds each round whose ID divided by 10000 equals targetId; for example, round 1230005
	/// belongs to group 123. Keys already present are kept.
	/// </summary>
	void GetGuildChallengeRoundDic(int targetId, Dictionary<int, RoundInfo> tagDic)
	{
		foreach(KeyValuePair<int, RoundInfo> kvp in CommonData.Instance.RoundTable.Data)
		{
			int eqURoundId = kvp.Key / 10000;
			if (eqURoundId == targetId && !tagDic.ContainsKey(kvp.Key))
			{
				tagDic.Add(kvp.Key, kvp.Value);
			}
		}
	}
	/// <summary>
	/// Keys the result by the round's enemy group ID, not by round ID, and only for groups present
	/// in challengeOpenDic; the first round with a given enemy group wins.
	/// </summary>
	void CheckPassLevel(LevelGroupInfo data,Dictionary<int, RoundInfo> guildChallengeRoundDic,Dictionary<int, RoundInfo> tagDic)
	{
		foreach(KeyValuePair<int, RoundInfo> kvp in guildChallengeRoundDic)
		{
			int guildChallengeRoundId = kvp.Key / 10000;
			if(guildChallengeRoundId == data.m_ID
				&&GameApp.Instance.MsgHandler.challengeOpenDic.ContainsKey(guildChallengeRoundId) 
				&&!tagDic.ContainsKey(kvp.Value.m_EnemyGroupID))
			{
				tagDic.Add(kvp.Value.m_EnemyGroupID, kvp.Value);
			}
		}
	}
	/// <summary>
	/// Does nothing when _result is false, so the old slots stay in place.
	/// </summary>
	private void OnGetApplicationGift(WebMsg msg)
	{
		GetApplicationGift rMsg = msg as GetApplicationGift;
		if (rMsg._result == true)
		{
			for (int i = 0; i < m_SlotList.Count; i++)
			{
				GameObject.DestroyObject(m_SlotList[i].gameObject);
			}
			m_SlotList.Clear();
			
			Dictionary<int,LevelGroupInfo> curTitanLevelGroupDic = new Dictionary<int, LevelGroupInfo>();
			//获得当前副本Gourp ID
			foreach(KeyValuePair<int, LevelGroupInfo> kvp in CommonData.Instance.LevelGroupTable.Data)
			{
				// Keeps only level groups whose Type is 4 and whose ID equals
				// Main.Instance.CurrentGroupID.
				if (kvp.Value.Type == 4 && Main.Instance.CurrentGroupID == kvp.Value.m_ID)
				{
					if (!curTitanLevelGroupDic.ContainsKey(kvp.Key))
					{
						curTitanLevelGroupDic.Add(kvp.Key, kvp.Value);
					}
				}
			}
			//获得当前副本Gourp ID 的 关卡个数
			Dictionary<int, RoundInfo> guildChallengeRoundDic = new Dictionary<int, RoundInfo>();
			foreach (KeyValuePair<int,LevelGroupInfo> kvp in curTitanLevelGroupDic)
			{
				GetGuildChallengeRoundDic(kvp.Key,guildChallengeRoundDic);
			}
			//获得已经通关的关卡个数
			Dictionary<int, RoundInfo> passLevelCount = new Dictionary<int, RoundInfo>();
			foreach(KeyValuePair<int,LevelGroupInfo> kvp in curTitanLevelGroupDic)
			{
				CheckPassLevel(kvp.Value,guildChallengeRoundDic,passLevelCount);
			}
			Dictionary<int, RoundInfo> cardNullDic = new Dictionary<int, RoundInfo>();
			// Each enemy group ID must be a DropDataTable key, or the indexer throws. Its
			// GeneralId becomes a gift ID, and when several rounds share a gift, the first one is
			// kept.
			foreach(KeyValuePair<int ,RoundInfo> kvp in passLevelCount)
			{
				int guildChanllengeRoundId = CommonData.Instance.DropDataTable.Data[kvp.Key].GeneralId;
				if(!cardNullDic.ContainsKey(guildChanllengeRoundId))
				{
					cardNullDic.Add(guildChanllengeRoundId, kvp.Value);
				}
			}				
			
			CJsonValue json = new CJsonValue(rMsg.resultJson);
			List<GuildApplyGift> giftList = new List<GuildApplyGift>();
			IList datasList = json["applicationgiftlist"] as IList;
			Guild.ReadGuildApplyGiftList(new JsonTable(datasList as List<object>), ref giftList);
			
			List<GuildApplyMember> memberList = new List<GuildApplyMember>();
			IList membersList = json["applicationmemberlist"] as IList;
			Guild.ReadGuildApplyMemberList(new JsonTable(membersList as List<object>), ref memberList);
			
			m_SlotList.Clear();
			
			List<SlotInfo> slotList = new List<SlotInfo>();
			
			// For each gift in the reply, applicants are gathered as account ID to ApplyTime.
			// hasApply is only ever set true here, never reset.
			for(int i = 0; i < giftList.Count; i++)
			{
				SlotInfo slotInfo = new SlotInfo();
				slotInfo.m_GiftID = giftList[i].GiftId;
				slotInfo.m_Amount = giftList[i].Quantity;
				for (int j = 0; j < memberList.Count; j++)
				{
					if (memberList[j].GiftId != giftList[i].GiftId)
					{
						continue;
					}
					// A member may appear only once per gift, since Dictionary.Add throws on a
					// repeated key.
					slotInfo.m_ApplyMemberList.Add((int)(memberList[j].ApplyMember), memberList[j].ApplyTime);
					if (Game.GameApp.Instance.SelfData.AccountID == memberList[j].ApplyMember.ToString())
					{
						slotInfo.m_IsApply = true;
						Game.GameApp.Instance.SelfData.GuildData.hasApply = true;
					}
				}
				slotList.Add(slotInfo);
			}
			
			// Slots follow cardNullDic's enumeration order, not the reply's order, and gifts in
			// the reply that no passed round drops get no slot.
			foreach(KeyValuePair<int ,RoundInfo> kvp in cardNullDic)
			{
				int index = -1;
				for(int i = 0;i<slotList.Count;++i)
				{
					if(slotList[i].m_GiftID == kvp.Key)
					{
						index = i;
						break;
					}
					
				}
				if(index >= 0)
				{
					AddSlot(slotList[index].m_GiftID, slotList[index].m_Amount, slotList[index].m_ApplyMemberList, slotList[index].m_IsApply);
				}
				else
				{
					// A droppable gift absent from the reply gets amount 0, with its applicants
					// gathered from memberList the same way.
					bool isApply = false;
					Dictionary<int, float> _applyMemberList = new Dictionary<int, float>();
					for (int j = 0; j < memberList.Count; j++)
					{
						if (memberList[j].GiftId != kvp.Key)
						{
							continue;
						}
						_applyMemberList.Add((int)(memberList[j].ApplyMember), memberList[j].ApplyTime);
						if (Game.GameApp.Instance.SelfData.AccountID == memberList[j].ApplyMember.ToString())
						{
							isApply = true;
							Game.GameApp.Instance.SelfData.GuildData.hasApply = true;
						}
					}
					AddSlot(kvp.Key, 0, _applyMemberList, isApply);
				}
			}
		}
	}
	
	/// <summary>
	/// These forwarders are assigned to every slot in AddSlot and call the page's handlers only
	/// when those are set.
	/// </summary>
	private void OnSlotDetailButtonClick(GuildRewardSlot slot)
	{
		if (m_EventDetailButtonClick != null)
		{
			m_EventDetailButtonClick(slot);
		}
	}
	
	private void OnSlotApplyButtonClick(GuildRewardSlot slot)
	{
		if (m_EventApplyButtonClick != null)
		{
			m_EventApplyButtonClick(slot);
		}
	}
	
	private void OnSlotNotApplyButtonClick(GuildRewardSlot slot)
	{
		if (m_EventNotApplyButtonClick != null)
		{
			m_EventNotApplyButtonClick(slot);
		}
	}
	
	/// <summary>
	/// The reply arrives asynchronously, so the slots appear only once OnGetApplicationGift runs.
	/// </summary>
	public void SetUp()
	{
		GameApp.Instance.MsgHandler.Listener.OnGetApplicationGift = OnGetApplicationGift;
		GameApp.Instance.MsgHandler.GetApplicationGift();
	}
	
	// Use this for initialization
	void Start() {
		m_TitleLabel.text = CommonData.Instance.TranslatedString(5061139);
		m_TitleBarLabel.text = CommonData.Instance.TranslatedString(5061140);
	}
	
	// Update is called once per frame
	void Update() 
	{
	
	}
	
	/// <summary>
	/// Per-gift data collected from the reply before any slot is created.
	/// </summary>
	private class SlotInfo
	{
		public int m_GiftID;
		public int m_Amount;
		public bool m_IsApply;
		public Dictionary<int, float> m_ApplyMemberList = new Dictionary<int, float>();
	}
}
