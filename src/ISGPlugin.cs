/*
 * Bridges game code to a native Android Java object that handles account data, web pages and event
 * tracking. Each Save method first stores its value in PlayerPrefs through ISGUserInfo, then
 * forwards it by method name if the Java object exists. Instance finds or creates a persistent
 * "#Daemon" GameObject and adds this component, and its Awake builds the Java object. OnDestroy
 * flushes the stored values. ShowServiceReport reads those stored values back to decide whether
 * the report may open, so the Save calls must come first.
 */
using System;
using UnityEngine;

public class ISGPlugin : MonoBehaviour
{
	/// <summary>
	/// Built once in Awake. Every native call goes through _CheckPlugin, so while this is null the
	/// calls do nothing and AfGetConversionData returns an empty string.
	/// </summary>
	private AndroidJavaObject m_Plugin;

	/// <summary>
	/// Gates Log only and is false by default. SetDebug logs before it assigns, so enabling prints
	/// nothing for that call, while disabling does print its message.
	/// </summary>
	private bool m_bEnableDebug = false;

	private static ISGPlugin _inst = null;

	public static ISGPlugin Instance
	{
		get
		{
			if (_inst == null)
			{
				GameObject holder = GameObject.Find("#Daemon");
				if (holder == null)
				{
					holder = new GameObject("#Daemon");
				}
				// Unity runs Awake inside AddComponent when the holder is active, as a newly
				// created one is, so m_Plugin already exists when Instance returns.
				_inst = holder.AddComponent<ISGPlugin>();
				// Keeps the holder across scene loads, so the singleton and its Java object last
				// for the whole session.
				UnityEngine.Object.DontDestroyOnLoad(holder);
			}
			return _inst;
		}
	}

	private void OnDestroy()
	{
		// PlayerPrefs setters only change memory; this flush writes every value saved through the
		// Save methods to disk when the component goes away.
		ISGUserInfo.Save();
	}

	private void Awake()
	{
		if (m_Plugin == null)
		{
			m_Plugin = new AndroidJavaObject("com.qualeza.sdk.unity_plugin_lite.PelvoNoLite");
		}
	}

	private void Log(string msg)
	{
		if (m_bEnableDebug)
		{
			Debug.Log(msg);
		}
	}

	public void SaveGameVersion(string gameVersion)
	{
		Log("ISGPlugin: SaveGameVersion: " + gameVersion);
		// The value is stored before the plugin check, so it persists locally and counts for
		// ShowServiceReport even when the Java object is missing.
		ISGUserInfo.gameVersion = gameVersion;
		if (!_CheckPlugin())
		{
			return;
		}
		m_Plugin.Call("saveGameVersion", gameVersion);
	}

	public void SaveGameBuild(string gameBuild)
	{
		Log("ISGPlugin: SaveGameBuild: " + gameBuild);
		ISGUserInfo.gameBuild = gameBuild;
		if (!_CheckPlugin())
		{
			return;
		}
		m_Plugin.Call("saveGameBuild", gameBuild);
	}

	public void SaveClientId(string clientId)
	{
		Log("ISGPlugin: SaveClientId: " + clientId);
		ISGUserInfo.clientId = clientId;
		if (!_CheckPlugin())
		{
			return;
		}
		m_Plugin.Call("saveClientId", clientId);
	}

	public void SavePelvonoUid(string pelvonoUid)
	{
		Log("ISGPlugin: SavePelvonoUid: " + pelvonoUid);
		ISGUserInfo.pelvonoUid = pelvonoUid;
		if (!_CheckPlugin())
		{
			return;
		}
		m_Plugin.Call("savePelvoNoUid", pelvonoUid);
	}

	public void SaveLoginPlatform(string loginPlatform)
	{
		Log("ISGPlugin: SaveLoginPlatform: " + loginPlatform);
		ISGUserInfo.loginPlatform = loginPlatform;
		if (!_CheckPlugin())
		{
			return;
		}
		m_Plugin.Call("saveLoginPlatform", loginPlatform);
	}

	public void SaveLoginUid(string loginUid)
	{
		Log("ISGPlugin: SaveLoginUid: " + loginUid);
		ISGUserInfo.loginUid = loginUid;
		if (!_CheckPlugin())
		{
			return;
		}
		m_Plugin.Call("saveLoginUid", loginUid);
	}

	public void SaveGameUid(string gameUid)
	{
		Log("ISGPlugin: SaveGameUid: " + gameUid);
		ISGUserInfo.gameUid = gameUid;
		if (!_CheckPlugin())
		{
			return;
		}
		m_Plugin.Call("saveGameUid", gameUid);
	}

	public void SaveNickname(string nickname)
	{
		Log("ISGPlugin: SaveNickname: " + nickname);
		ISGUserInfo.nickname = nickname;
		if (!_CheckPlugin())
		{
			return;
		}
		m_Plugin.Call("saveNickname", nickname);
	}

	public void SaveAreaId(string areaId)
	{
		Log("ISGPlugin: SaveAreaId: " + areaId);
		ISGUserInfo.areaId = areaId;
		if (!_CheckPlugin())
		{
			return;
		}
		m_Plugin.Call("saveAreaId", areaId);
	}

	public void SaveAreaName(string areaName)
	{
		Log("ISGPlugin: SaveAreaName: " + areaName);
		ISGUserInfo.areaName = areaName;
		if (!_CheckPlugin())
		{
			return;
		}
		m_Plugin.Call("saveAreaName", areaName);
	}

	public void SaveServerId(string serverId)
	{
		Log("ISGPlugin: SaveServerId: " + serverId);
		ISGUserInfo.serverId = serverId;
		if (!_CheckPlugin())
		{
			return;
		}
		m_Plugin.Call("saveServerId", serverId);
	}

	public void SaveServerName(string serverName)
	{
		Log("ISGPlugin: SaveServerName: " + serverName);
		ISGUserInfo.serverName = serverName;
		if (!_CheckPlugin())
		{
			return;
		}
		m_Plugin.Call("saveServerName", serverName);
	}

	public void SaveLocalize(string localize)
	{
		Log("ISGPlugin: SaveLocalize: " + localize);
		ISGUserInfo.localize = localize;
		if (!_CheckPlugin())
		{
			return;
		}
		// The local field is called localize, but the native method called here is saveLocale.
		m_Plugin.Call("saveLocale", localize);
	}

	public void SaveOrientation(bool portrait)
	{
		Log("ISGPlugin: SaveOrientation");
	}

	public void ShowGameNews(string url)
	{
		Log("ISGPlugin: ShowGameNews: " + url);
		if (!_CheckPlugin())
		{
			return;
		}
		m_Plugin.Call("showNews", url);
	}

	public void ShowGameActivity(string url)
	{
		Log("ISGPlugin: ShowGameActivity: " + url);
		if (!_CheckPlugin())
		{
			return;
		}
		m_Plugin.Call("showActivity", url);
	}

	/// <summary>
	/// The report opens only when every listed field is non-empty; pelvonoUid, loginPlatform,
	/// loginUid, gameBuild and localize are not required.
	/// </summary>
	public void ShowServiceReport(string url, string note)
	{
		Log("ISGPlugin: ShowServiceReport: " + url);
		// Uses &= rather than && so every check runs and logs its own missing field. With clientId
		// and nickname both empty, both are logged and the report does not open.
		bool allFieldsSet = true;
		allFieldsSet &= _CheckGameVersion();
		allFieldsSet &= _CheckClientId();
		allFieldsSet &= _CheckGameUid();
		allFieldsSet &= _CheckNickname();
		allFieldsSet &= _CheckAreaId();
		allFieldsSet &= _CheckAreaName();
		allFieldsSet &= _CheckServerId();
		allFieldsSet &= _CheckServerName();
		if (!allFieldsSet)
		{
			return;
		}
		if (!_CheckPlugin())
		{
			return;
		}
		m_Plugin.Call("showReport", url, note);
	}

	public void AfInitial()
	{
		Log("ISGPlugin: AfInitial");
		if (!_CheckPlugin())
		{
			return;
		}
		m_Plugin.Call("init");
	}

	public void AfTrackEvent(string eventName, string values)
	{
		Log("ISGPlugin: AfTrackEvent: " + eventName);
		if (!_CheckPlugin())
		{
			return;
		}
		m_Plugin.Call("AF_trackEvent", eventName, values);
	}

	public string AfGetConversionData()
	{
		Log("ISGPlugin: AfGetConversionData");
		if (!_CheckPlugin())
		{
			return string.Empty;
		}
		return m_Plugin.Call<string>("AF_getConversionData");
	}

	public void Logout()
	{
		Log("ISGPlugin: Logout");
		// Clears only the locally stored fields. No native call is made, so values already passed
		// to the Java object stay as they were.
		ISGUserInfo.DeleteAll();
	}

	public void SetDebug(bool debug)
	{
		Log("ISGPlugin: SetDebug");
		m_bEnableDebug = debug;
	}

	private bool _CheckPlugin()
	{
		if (m_Plugin == null)
		{
			Log("m_Plugin is null");
			return false;
		}
		return true;
	}

	/// <summary>
	/// Each _Check helper compares the stored value with string.Empty. ISGUserInfo returns an empty
	/// string for an absent key, so a field that was never saved fails the check just like one
	/// saved as empty.
	/// </summary>
	private bool _CheckGameVersion()
	{
		if (ISGUserInfo.gameVersion == string.Empty)
		{
			Log("gameVersion is null");
			return false;
		}
		return true;
	}

	private bool _CheckClientId()
	{
		if (ISGUserInfo.clientId == string.Empty)
		{
			Log("clientId is null");
			return false;
		}
		return true;
	}

	private bool _CheckPelvonoUid()
	{
		if (ISGUserInfo.pelvonoUid == string.Empty)
		{
			Log("pelvonoUid is null");
			return false;
		}
		return true;
	}

	private bool _CheckGameUid()
	{
		if (ISGUserInfo.gameUid == string.Empty)
		{
			Log("gameUid is null");
			return false;
		}
		return true;
	}

	private bool _CheckNickname()
	{
		if (ISGUserInfo.nickname == string.Empty)
		{
			Log("nickname is null");
			return false;
		}
		return true;
	}

	private bool _CheckAreaId()
	{
		if (ISGUserInfo.areaId == string.Empty)
		{
			Log("areaId is null");
			return false;
		}
		return true;
	}

	private bool _CheckAreaName()
	{
		if (ISGUserInfo.areaName == string.Empty)
		{
			Log("areaName is null");
			return false;
		}
		return true;
	}

	private bool _CheckServerId()
	{
		if (ISGUserInfo.serverId == string.Empty)
		{
			Log("serverId is null");
			return false;
		}
		return true;
	}

	private bool _CheckServerName()
	{
		if (ISGUserInfo.serverName == string.Empty)
		{
			Log("serverName is null");
			return false;
		}
		return true;
	}
}
