/*
 * Turns the rows of a JsonTable into leaderboard records, appends each one to a caller's list, and
 * copies the local player's record into the matching RBMyData slot. Each personal reader sets the
 * shared fields plus its own score columns, while ReadPlayerData and the two guild readers pick
 * the slot from a board-type argument. A row matches when its AccountID equals the local account
 * ID parsed to long, or when its GuildID equals the local guild ID. Readers never clear the list
 * or reset RBMyData first, so callers that reuse a list, or need a stale slot cleared, must handle
 * that themselves.
 */
using UnityEngine;
using Game;
using System.Collections.Generic;

public class RBJsonData
{
	/// <summary>
	/// Selects which guild slots in RBMyData a guild reader writes.
	/// </summary>
	public enum guildType
	{
		power,
		level,
	}
	/// <summary>
	/// Selects which card slot in RBMyData ReadPlayerData writes. Each value has its own case.
	/// </summary>
	public enum playerType
	{
		power,
		combo,
		wuNumber,
		star,
		OneByOne,
		MoneyMoney,
		Roulete
	}

	/// <summary>
	/// Reads a power board: each row gives rank from the rankId column, the identity fields, Power
	/// and GuildName. Rows are appended in table order, so a three-row table adds three entries
	/// after any the list already held.
	/// </summary>
	public static void ReadPersionalDataByPower(JsonTable jTable,ref List<RBPersionalData> dataList)
	{
		for(int i=0;i<jTable.Count;i++)
		{
			RBPersionalData data = new RBPersionalData()
			{
				rank = 		jTable.Get<int>(i,"rankId"),
				AccountID = jTable.Get<long>(i,"AccountID"),
				Name = 		jTable.Get<string>(i,"Name"),
				Power = 	jTable.Get<int>(i,"Power"),
				GuildName = jTable.Get<string>(i,"GuildName"),			
			};
			dataList.Add(data);
			// The local account ID is parsed to long once per row. long.Parse throws if it is null
			// or not numeric, which stops the loop with the earlier rows already added. If several
			// rows match, the last one wins.
			if(data.AccountID == long.Parse(GameApp.Instance.SelfData.AccountID)){
				RBMyData.persionPowerData = data;
			}
		}
	}

	public static void ReadPersionalDataByCombo(JsonTable jTable,ref List<RBPersionalData> dataList)
	{
		for(int i=0;i<jTable.Count;i++)
		{
			RBPersionalData data = new RBPersionalData()
			{
				rank = 		jTable.Get<int>(i,"rankId"),
				AccountID = jTable.Get<long>(i,"AccountID"),
				Name = 		jTable.Get<string>(i,"Name"),
				MaxCombo = jTable.Get<int>(i,"MaxCombo"),
				GuildName = jTable.Get<string>(i,"GuildName"),			
			};
			dataList.Add(data);
			if(data.AccountID == long.Parse(GameApp.Instance.SelfData.AccountID)){
				RBMyData.persionComboData = data;
			}
		}
	}

	/// <summary>
	/// Reads the SurpassCount column for the board whose local row goes to persionWuNumberData.
	/// </summary>
	public static void ReadPersionalDataByWuNumber(JsonTable jTable,ref List<RBPersionalData> dataList)
	{
		for(int i=0;i<jTable.Count;i++)
		{
			RBPersionalData data = new RBPersionalData()
			{
				rank = 		jTable.Get<int>(i,"rankId"),
				AccountID = jTable.Get<long>(i,"AccountID"),
				Name = 		jTable.Get<string>(i,"Name"),
				SurpassCount= jTable.Get<int>(i,"SurpassCount"),
				GuildName = jTable.Get<string>(i,"GuildName"),			
			};
			dataList.Add(data);
			if(data.AccountID == long.Parse(GameApp.Instance.SelfData.AccountID)){
				RBMyData.persionWuNumberData = data;
			}
		}
	}

	/// <summary>
	/// Fills the same columns as ReadPersionalDataByWuNumber, including SurpassCount, but stores
	/// the local row in persionStarData.
	/// </summary>
	public static void ReadPersionalDataByStar(JsonTable jTable,ref List<RBPersionalData> dataList)
	{
		for(int i=0;i<jTable.Count;i++)
		{
			RBPersionalData data = new RBPersionalData()
			{
				rank = 		jTable.Get<int>(i,"rankId"),
				AccountID = jTable.Get<long>(i,"AccountID"),
				Name = 		jTable.Get<string>(i,"Name"),
				SurpassCount= jTable.Get<int>(i,"SurpassCount"),
				GuildName = jTable.Get<string>(i,"GuildName"),			
			};
			dataList.Add(data);
			if(data.AccountID == long.Parse(GameApp.Instance.SelfData.AccountID)){
				RBMyData.persionStarData = data;
			}
		}
	}

	/// <summary>
	/// Reads both Power and Point for each row, plus GuildName.
	/// </summary>
	public static void ReadPersionalDataByRoulete(JsonTable jTable,ref List<RBPersionalData> dataList)
	{
		for(int i=0;i<jTable.Count;i++)
		{
			RBPersionalData data = new RBPersionalData()
			{
				rank = 		jTable.Get<int>(i,"rankId"),
				AccountID = jTable.Get<long>(i,"AccountID"),
				Name = 		jTable.Get<string>(i,"Name"),
				Power = 	jTable.Get<int>(i,"Power"),
				Point= jTable.Get<int>(i,"Point"),
				GuildName = jTable.Get<string>(i,"GuildName"),			
			};
			dataList.Add(data);
			if(data.AccountID == long.Parse(GameApp.Instance.SelfData.AccountID)){
				RBMyData.persionRouleteData = data;
			}
		}
	}

	/// <summary>
	/// Reads WinCount and Power but not GuildName, so GuildName stays empty for these rows.
	/// </summary>
	public static void ReadOneByOneData(JsonTable jTable,ref List<RBPersionalData> dataList)
	{
		for(int i=0;i<jTable.Count;i++)
		{
			RBPersionalData data = new RBPersionalData()
			{
				rank = 		jTable.Get<int>(i,"rankId"),
				AccountID = jTable.Get<long>(i,"AccountID"),
				Name = 		jTable.Get<string>(i,"Name"),
				Power = 	jTable.Get<int>(i,"Power"),
				WinCount = jTable.Get<int>(i,"WinCount"),			
			};
			dataList.Add(data);
			if(data.AccountID == long.Parse(GameApp.Instance.SelfData.AccountID)){
                Debug.Log("==================== get ReadMoneyMoneyData myself ===================");
				RBMyData.persionOneByOneData = data;
			}
		}
	}

	/// <summary>
	/// Reads Point and Power but not GuildName, so GuildName stays empty. The local row goes to
	/// persionMoneyMoneyData.
	/// </summary>
	public static void ReadMoneyMoneyData(JsonTable jTable,ref List<RBPersionalData> dataList)
	{
		for(int i=0;i<jTable.Count;i++)
		{
			RBPersionalData data = new RBPersionalData()
			{
				rank = 		jTable.Get<int>(i,"rankId"),
				AccountID = jTable.Get<long>(i,"AccountID"),
				Name = 		jTable.Get<string>(i,"Name"),
				Power = 	jTable.Get<int>(i,"Power"),
				Point   = jTable.Get<int>(i,"Point"),			
			};
			dataList.Add(data);
			if(data.AccountID == long.Parse(GameApp.Instance.SelfData.AccountID)){
				Debug.Log("==================== get ReadMoneyMoneyData myself ===================");
				RBMyData.persionMoneyMoneyData = data;
			}
		}
	}

	/// <summary>
	/// Reads full card records for a board's players. Every column is read for every row; pType
	/// only decides which RBMyData card slot takes the local row.
	/// </summary>
	public static void ReadPlayerData(JsonTable jTable,ref List<RBPlayerData> dataList,playerType pType)
	{
		for(int i=0;i<jTable.Count;i++)
		{
			RBPlayerData data = new RBPlayerData()
			{
				AccountID = jTable.Get<long>(i,"AccountID"),
				CardID 	  = jTable.Get<string>(i,"CardID"),
				InfoID    = jTable.Get<int>(i,"InfoID"),
				Level	  = jTable.Get<int>(i,"Level"),
				Exp       = jTable.Get<long>(i,"Exp"),
				SkillLevel1	  = jTable.Get<int>(i,"SkillLevel1"),
				SkillLevel2	  = jTable.Get<int>(i,"SkillLevel2"),
				SkillLevel3	  = jTable.Get<int>(i,"SkillLevel3"),
				SkillLevel4	  = jTable.Get<int>(i,"SkillLevel4"),
				Valuable = jTable.Get<bool>(i,"Valuable"),
				NewGot   = jTable.Get<bool>(i,"NewGot"),
				SkillExp1	  = jTable.Get<long>(i,"SkillExp1"),
				SkillExp2	  = jTable.Get<long>(i,"SkillExp2"),
				GotTime   = jTable.Get<string>(i,"GotTime"),
				SurpassTimes   = jTable.Get<string>(i,"SurpassTimes"),
				Amount   = jTable.Get<int>(i,"Amount"),
				Equipment1   = jTable.Get<string>(i,"Equipment1"),
				Equipment2   = jTable.Get<string>(i,"Equipment2"),
				Equipment3   = jTable.Get<string>(i,"Equipment3"),
				Totem1   = jTable.Get<string>(i,"Totem1"),
				Totem2   = jTable.Get<string>(i,"Totem2"),
				Totem3   = jTable.Get<string>(i,"Totem3"),
				Owner = jTable.Get<string>(i,"Owner"),
				Totem4   = jTable.Get<string>(i,"Totem4"),
				Totem5   = jTable.Get<string>(i,"Totem5"),
				Totem6   = jTable.Get<string>(i,"Totem6"),
				TotemSkillID = jTable.Get<int>(i,"TotemSkillID"),
				TotemSkillLv = jTable.Get<int>(i,"TotemSkillLv"),
				TempTotemSkillID = jTable.Get<int>(i,"TempTotemSkillID"),
				TempTotemSkillLv = jTable.Get<int>(i,"TempTotemSkillLv"),
				EquipEnchantValue = jTable.Get<List<string>>(i,"EquipEnchantValue"),
				TempEquipEnchantValue = jTable.Get<List<string>>(i,"TempEquipEnchantValue"),
				TotemSkillValue = jTable.Get<List<string>>(i,"TotemSkillValue"),
				TempTotemSkillValue = jTable.Get<List<string>>(i,"TempTotemSkillValue"),
			};
			dataList.Add(data);
			if(data.AccountID == long.Parse(GameApp.Instance.SelfData.AccountID)){
                Debug.Log("==================== get ReadPlayerData myself ===================");
				// Each playerType has a case. A value outside the enum matches none and leaves
				// every slot as it was.
				switch(pType){
				case playerType.power:
					RBMyData.playerPowerData = data;
					break;
				case playerType.combo:
					RBMyData.playerComboData = data;
					break;
				case playerType.wuNumber:
					RBMyData.playerWuNumberData = data;
					break;
				case playerType.star:
					RBMyData.playerStarData = data;
					break;
				case playerType.OneByOne:
					RBMyData.playerOneByOneData = data;
					break;
				case playerType.MoneyMoney:
					RBMyData.playerMoneyMoneyData = data;
					break;
				case playerType.Roulete:
					RBMyData.playerRouleteData = data;
					break;
				}
			}
		}
	}

	/// <summary>
	/// Reads guild ranking rows. Unlike the personal readers, the rank column here is RankId, and
	/// the local row is found by guild ID rather than by account ID.
	/// </summary>
	public static void ReadGuildLeaderData(JsonTable jTable,ref List<RBGuildLeaderData> dataList,guildType gType)
	{
		for(int i=0;i<jTable.Count;i++)
		{
			RBGuildLeaderData data = new RBGuildLeaderData()
			{
				RankId = 		jTable.Get<int>(i,"RankId"),
				GuildID = 		jTable.Get<long>(i,"GuildID"),
				GuildName = 	jTable.Get<string>(i,"GuildName"),
				MasterID = 		jTable.Get<long>(i,"MasterID"),
				MasterName = 	jTable.Get<string>(i,"MasterName"),
				TotalPower = 	jTable.Get<long>(i,"TotalPower"),
				GuildBuildLevel=jTable.Get<int>(i,"GuildBuildLevel"),
			};
			dataList.Add(data);
			// Compares each row's GuildID with the local guild's ID. gType then picks the power or
			// level slot, and a value outside the enum writes neither.
			if(data.GuildID == GameApp.Instance.SelfData.GuildData.GetID){
				switch(gType){
				case guildType.power:
					RBMyData.guildLeaderPowerData = data;
					break;
				case guildType.level:
					RBMyData.guildLeaderLevelData = data;
					break;
				}
			}
		}
	}

	/// <summary>
	/// Reads three flag strings per guild and stores the local guild's row in the flag slot that
	/// gType selects, using the same slot choice as ReadGuildLeaderData.
	/// </summary>
	public static void ReadGuildFlagData(JsonTable jTable,ref List<RBGuildFlagData> dataList,guildType gType)
	{
		for(int i=0;i<jTable.Count;i++)
		{
			RBGuildFlagData data = new RBGuildFlagData()
			{
				GuildID = 		jTable.Get<long>(i,"GuildID"),
				FlagUp = 		jTable.Get<string>(i,"FlagUp"),
				FlagMid = 		jTable.Get<string>(i,"FlagMid"),
				FlagDown = 	jTable.Get<string>(i,"FlagDown"),
			};
			dataList.Add(data);
			if(data.GuildID == GameApp.Instance.SelfData.GuildData.GetID){
				switch(gType){
				case guildType.power:
					RBMyData.guildFlagPowerData = data;
					break;
				case guildType.level:
					RBMyData.guildFlagLevelData = data;
					break;
				}
			}
		}
	}
}
