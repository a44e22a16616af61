/*
 * Stores user and session fields in PlayerPrefs under fixed string keys, with one static property
 * per field, for ISGPlugin to save and check. Getters read PlayerPrefs on every access with no
 * caching, so a set is visible to the next get at once. Setters change PlayerPrefs in memory. Save
 * flushes them, and DeleteAll removes all thirteen keys and then flushes.
 */
using UnityEngine;

/// <summary>
/// Static wrapper over PlayerPrefs; every key carries the "PelvoNo_" prefix and reads default to an
/// empty string when the key is absent.
/// </summary>
public class ISGUserInfo
{
	public static string gameVersion
	{
		get
		{
			return PlayerPrefs.GetString("PelvoNo_GameVersion", string.Empty);
		}
		set
		{
			// PlayerPrefs keeps the new value in memory until PlayerPrefs.Save runs or the
			// application quits normally, so calling ISGUserInfo.Save makes it durable sooner.
			PlayerPrefs.SetString("PelvoNo_GameVersion", value);
		}
	}

	public static string gameBuild
	{
		get
		{
			return PlayerPrefs.GetString("PelvoNo_GameBuild", string.Empty);
		}
		set
		{
			PlayerPrefs.SetString("PelvoNo_GameBuild", value);
		}
	}

	public static string clientId
	{
		get
		{
			return PlayerPrefs.GetString("PelvoNo_ClientId", string.Empty);
		}
		set
		{
			PlayerPrefs.SetString("PelvoNo_ClientId", value);
		}
	}

	public static string pelvonoUid
	{
		get
		{
			return PlayerPrefs.GetString("PelvoNo_PelvonoUid", string.Empty);
		}
		set
		{
			PlayerPrefs.SetString("PelvoNo_PelvonoUid", value);
		}
	}

	public static string loginPlatform
	{
		get
		{
			return PlayerPrefs.GetString("PelvoNo_LoginPlatform", string.Empty);
		}
		set
		{
			PlayerPrefs.SetString("PelvoNo_LoginPlatform", value);
		}
	}

	public static string loginUid
	{
		get
		{
			return PlayerPrefs.GetString("PelvoNo_LoginUid", string.Empty);
		}
		set
		{
			PlayerPrefs.SetString("PelvoNo_LoginUid", value);
		}
	}

	public static string gameUid
	{
		get
		{
			return PlayerPrefs.GetString("PelvoNo_GameUid", string.Empty);
		}
		set
		{
			PlayerPrefs.SetString("PelvoNo_GameUid", value);
		}
	}

	public static string nickname
	{
		get
		{
			return PlayerPrefs.GetString("PelvoNo_Nickname", string.Empty);
		}
		set
		{
			PlayerPrefs.SetString("PelvoNo_Nickname", value);
		}
	}

	public static string areaId
	{
		get
		{
			return PlayerPrefs.GetString("PelvoNo_AreaId", string.Empty);
		}
		set
		{
			PlayerPrefs.SetString("PelvoNo_AreaId", value);
		}
	}

	public static string areaName
	{
		get
		{
			return PlayerPrefs.GetString("PelvoNo_AreaName", string.Empty);
		}
		set
		{
			PlayerPrefs.SetString("PelvoNo_AreaName", value);
		}
	}

	public static string serverId
	{
		get
		{
			return PlayerPrefs.GetString("PelvoNo_ServerId", string.Empty);
		}
		set
		{
			PlayerPrefs.SetString("PelvoNo_ServerId", value);
		}
	}

	public static string serverName
	{
		get
		{
			return PlayerPrefs.GetString("PelvoNo_ServerName", string.Empty);
		}
		set
		{
			PlayerPrefs.SetString("PelvoNo_ServerName", value);
		}
	}

	public static string localize
	{
		get
		{
			return PlayerPrefs.GetString("PelvoNo_Localize", string.Empty);
		}
		set
		{
			PlayerPrefs.SetString("PelvoNo_Localize", value);
		}
	}

	/// <summary>
	/// Called from ISGPlugin.OnDestroy and from DeleteAll. It flushes all of PlayerPrefs, not only
	/// these keys.
	/// </summary>
	public static void Save()
	{
		PlayerPrefs.Save();
	}

	public static void DeleteAll()
	{
		// Removes exactly the keys read by the properties above and no others. Afterwards every
		// getter returns an empty string, so ShowServiceReport stays closed until the required
		// fields are saved again.
		PlayerPrefs.DeleteKey("PelvoNo_GameVersion");
		PlayerPrefs.DeleteKey("PelvoNo_GameBuild");
		PlayerPrefs.DeleteKey("PelvoNo_ClientId");
		PlayerPrefs.DeleteKey("PelvoNo_PelvonoUid");
		PlayerPrefs.DeleteKey("PelvoNo_LoginPlatform");
		PlayerPrefs.DeleteKey("PelvoNo_LoginUid");
		PlayerPrefs.DeleteKey("PelvoNo_GameUid");
		PlayerPrefs.DeleteKey("PelvoNo_Nickname");
		PlayerPrefs.DeleteKey("PelvoNo_AreaId");
		PlayerPrefs.DeleteKey("PelvoNo_AreaName");
		PlayerPrefs.DeleteKey("PelvoNo_ServerId");
		PlayerPrefs.DeleteKey("PelvoNo_ServerName");
		PlayerPrefs.DeleteKey("PelvoNo_Localize");
		// Flushing here makes the removal stick even if the process ends without a normal quit.
		Save();
	}
}
