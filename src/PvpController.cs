using UnityEngine;
using System;

/// <summary>
/// Message channel of a real-time PvP match. Lives on the "PvpController" object next to
/// NetworkController: SendRemoteMessage sends a JSON text to the chosen peers through the
/// "RemoteMessage" RPC, and every text received is handed to remoteMessageHandler. It also tells
/// when the match can start: on the host when its server is up, on the client once connected.
/// </summary>
public class PvpController : MonoBehaviour
{
	public static PvpController Instance { get; private set; }

	/// <summary>
	/// Called with each JSON text from a peer (including this one for RPCMode.All).
	/// </summary>
	public Action<string, NetworkMessageInfo> remoteMessageHandler;

	/// <summary>
	/// Called on the client once it is connected to the host.
	/// </summary>
	public Action onStartGame;

	/// <summary>
	/// Called on the host once its server is initialized.
	/// </summary>
	public Action onServerInitialized;

	/// <summary>
	/// The scene the match was set up in. When the connection drops, play goes back there;
	/// callers set -1 before they end the connection on purpose or leave that scene.
	/// </summary>
	public int orgLoadedLevel = -1;

	void Awake()
	{
		if (Instance && Instance != this)
		{
			Destroy(this);
			return;
		}
		Instance = this;
		orgLoadedLevel = Application.loadedLevel;

		if (!networkView)
		{
			gameObject.AddComponent<NetworkView>();
		}
	}

	void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
		remoteMessageHandler = null;
		onStartGame = null;
		onServerInitialized = null;
	}

	void OnDisconnectedFromServer(NetworkDisconnection info)
	{
		_OnConnectionLost();
	}

	void OnPlayerDisconnected(NetworkPlayer player)
	{
		_OnConnectionLost();
	}

	void _OnConnectionLost()
	{
		if (orgLoadedLevel < 0)
		{
			return;
		}

		int level = orgLoadedLevel;
		orgLoadedLevel = -1;
		Destroy(gameObject);
		if (Application.loadedLevel != level)
		{
			Application.LoadLevel(level);
		}
	}

	public void SendRemoteMessage(string json, RPCMode mode)
	{
		networkView.RPC("RemoteMessage", mode, json);
	}

	public void SendRemoteMessage(string json, NetworkPlayer target)
	{
		networkView.RPC("RemoteMessage", target, json);
	}

	[RPC]
	void RemoteMessage(string json, NetworkMessageInfo info)
	{
		if (remoteMessageHandler != null)
		{
			remoteMessageHandler(json, info);
		}
	}

	void OnServerInitialized()
	{
		if (onServerInitialized != null)
		{
			onServerInitialized();
		}
	}

	void OnConnectedToServer()
	{
		if (onStartGame != null)
		{
			onStartGame();
		}
	}
}
