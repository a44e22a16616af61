/*
 * Holds leaderboard rows that the RBJsonData readers build from JSON tables. RBMyData keeps the
 * local player's own row for each board. Each reader fills only the fields its board carries, so
 * the other fields keep their defaults.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;

/// <summary>
/// One player's row on a personal leaderboard. Each reader sets rank, AccountID and Name plus its
/// own board's score fields. The remaining numbers stay zero, and the two strings stay empty unless
/// the reader assigns them.
/// </summary>
public class RBPersionalData
{
	public int rank;
	public long AccountID;
	public string Name = string.Empty;
	public int Power;
	public int Level;
	public int MaxCombo;
	public string GuildName = string.Empty;
	public long PvpMoneyBattle;
	public int SurpassCount;
	public int WinCount;
	public int Point;
}

public class RBPlayerData
{	
	public long AccountID;
	public string CardID;
	public int InfoID;
	public int Level;
	public long Exp;
	public int SkillLevel1;
	public int SkillLevel2;
	public int SkillLevel3;
	public int SkillLevel4;
	public bool Valuable;
	public bool NewGot;
	public long SkillExp1;
	public long SkillExp2;
	public string GotTime;
	public string SurpassTimes;
	public int Amount;
	public string Equipment1;
	public string Equipment2;
	public string Equipment3;
	public string Totem1;
	public string Totem2;
	public string Totem3;
	public string Owner;
	public string Totem4;
	public string Totem5;
	public string Totem6;
	public int TotemSkillID;
	public int TotemSkillLv;
	public int TempTotemSkillID;
	public int TempTotemSkillLv;
	/// <summary>
	/// These four lists start empty, but ReadPlayerData replaces them with whatever the table's Get
	/// returns for each row.
	/// </summary>
	public List<string> EquipEnchantValue = new List<string>();
	public List<string> TempEquipEnchantValue = new List<string>();
	public List<string> TotemSkillValue = new List<string>();
	public List<string> TempTotemSkillValue = new List<string>();
}

public class RBGuildLeaderData
{
	public int RankId;
	public long GuildID;
	public string GuildName;
	public long MasterID;
	public string MasterName;
	public long TotalPower;
	public int GuildBuildLevel;
}

public class RBGuildFlagData
{
	public long GuildID;
	public string FlagUp;
	public string FlagMid;
	public string FlagDown;
}

public class RBChallengeData
{
	public string Name;
	public int Power;
	public int Point;
	public int Rank;
	public int PvpClass;
	public int PvpGroup;
	public long AccountID;
}

public class RBCrossPvpData
{
	public string Name;
	public int Power;
	public int Point;//积分
	public int Rank;//排名
	public int PvpClass;
	public int PvpGroup;
	public long AccountID;
	public int WinCount;
	public int LoseCount;
}

/// <summary>
/// Static slots for the local player's own rows, held as pairs of personal and card slots or leader
/// and flag slots per board. A reader writes a slot only when it meets a matching row. When the
/// latest table has no such row, the slot keeps its earlier value, or null if it was never set.
/// </summary>
public class RBMyData
{
	public static RBPersionalData persionPowerData = null;
	public static RBPlayerData playerPowerData;

	public static RBPersionalData persionComboData;
	public static RBPlayerData playerComboData;

	public static RBPersionalData persionWuNumberData;
	public static RBPlayerData playerWuNumberData;

	public static RBPersionalData persionStarData;
	public static RBPlayerData playerStarData;

	public static RBPersionalData persionOneByOneData;
	public static RBPlayerData playerOneByOneData;

	public static RBPersionalData persionMoneyMoneyData;
	public static RBPlayerData playerMoneyMoneyData;

	public static RBPersionalData persionRouleteData;
	public static RBPlayerData playerRouleteData;

	public static RBPersionalData persionData;
	public static RBPlayerData playerData;

	public static RBGuildLeaderData guildLeaderPowerData;
	public static RBGuildFlagData  guildFlagPowerData;

	public static RBGuildLeaderData guildLeaderLevelData;
	public static RBGuildFlagData  guildFlagLevelData;

	public static RBGuildLeaderData guildLeaderData;
	public static RBGuildFlagData  guildFlagData;
}
