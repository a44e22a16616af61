// Stands in for the engine's legacy Network and MasterServer: settings kept, never connected; Instantiate makes the object locally.
using System.Diagnostics;

namespace UnityEngine
{
	public sealed class Network
	{
		static readonly Stopwatch clock = Stopwatch.StartNew();

		public static NetworkPeerType peerType { get { return NetworkPeerType.Disconnected; } }
		public static bool isServer { get { return false; } }
		public static bool isClient { get { return false; } }
		public static NetworkPlayer player { get { return new NetworkPlayer(); } }
		public static NetworkPlayer[] connections { get { return new NetworkPlayer[0]; } }
		public static double time { get { return clock.Elapsed.TotalSeconds; } }

		public static int maxConnections { get; set; }
		public static string incomingPassword { get; set; } = string.Empty;
		public static bool useProxy { get; set; }
		public static string proxyIP { get; set; } = string.Empty;
		public static int proxyPort { get; set; }
		public static string proxyPassword { get; set; } = string.Empty;
		public static string natFacilitatorIP { get; set; } = string.Empty;
		public static int natFacilitatorPort { get; set; }

		public static bool HavePublicAddress() { return false; }

		public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
		{
			maxConnections = connections;
			return NetworkConnectionError.CreateSocketOrThreadFailure;
		}

		public static NetworkConnectionError Connect(HostData hostData) { return NetworkConnectionError.ConnectionFailed; }
		public static NetworkConnectionError Connect(string guid) { return NetworkConnectionError.ConnectionFailed; }
		public static NetworkConnectionError Connect(string ip, int remotePort) { return NetworkConnectionError.ConnectionFailed; }
		public static NetworkConnectionError Connect(string ip, int remotePort, string password) { return NetworkConnectionError.ConnectionFailed; }

		public static void Disconnect() { }
		public static void CloseConnection(NetworkPlayer target, bool sendDisconnectionNotification) { }
		public static int GetAveragePing(NetworkPlayer player) { return -1; }
		public static void RemoveRPCs(NetworkPlayer player) { }
		public static void RemoveRPCs(NetworkViewID viewID) { }
		public static void DestroyPlayerObjects(NetworkPlayer playerID) { }

		public static void Destroy(NetworkViewID viewID)
		{
			NetworkView view = NetworkView.Find(viewID);
			if (view != null)
			{
				Object.Destroy(view.gameObject);
			}
		}

		public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group)
		{
			Object made = Object.Instantiate(prefab, position, rotation);
			GameObject go = made as GameObject;
			if (go != null && go.GetComponent<NetworkView>() != null)
			{
				go.GetComponent<NetworkView>().group = group;
			}
			return made;
		}
	}

	public sealed class MasterServer
	{
		// the engine refreshes a registered host every 60 seconds
		public static int updateRate { get; set; } = 60;
		public static bool dedicatedServer { get; set; }
	}
}
