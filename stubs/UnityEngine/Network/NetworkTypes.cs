// Stands in for the engine's legacy network values: NetworkPeerType, NetworkConnectionError, NetworkDisconnection, RPCMode, NetworkStateSynchronization, MasterServerEvent, NetworkPlayer, NetworkViewID, NetworkMessageInfo and HostData.
namespace UnityEngine
{
	public enum NetworkPeerType
	{
		Disconnected = 0,
		Server = 1,
		Client = 2,
		Connecting = 3,
	}

	public enum NetworkConnectionError
	{
		CreateSocketOrThreadFailure = -1,
		NoError = 0,
		ConnectionFailed = 15,
		NATPunchthroughFailed = 73,
	}

	public enum NetworkDisconnection
	{
		LostConnection = 20,
		Disconnected = 19,
	}

	public enum RPCMode
	{
		Server = 0,
		Others = 1,
		OthersBuffered = 5,
		All = 2,
		AllBuffered = 6,
	}

	public enum NetworkStateSynchronization
	{
		Off = 0,
		ReliableDeltaCompressed = 1,
		Unreliable = 2,
	}

	public enum MasterServerEvent
	{
		RegistrationFailedGameName = 0,
		RegistrationFailedGameType = 1,
		RegistrationFailedNoServer = 2,
		RegistrationSucceeded = 3,
		HostListReceived = 4,
	}

	/// <summary>A peer, by its index (the server is 0, clients 1, 2, ... in joining order); all are on this machine.</summary>
	public struct NetworkPlayer
	{
		internal int index;
		// the port a server listens on (Network.player of a server)
		internal int listenPort;

		public string ipAddress { get { return "127.0.0.1"; } }
		public int port { get { return listenPort; } }
		public string externalIP { get { return "UNASSIGNED_SYSTEM_ADDRESS"; } }
		public int externalPort { get { return 65535; } }
		// a server's own guid is its address, so hosts told apart on the master server
		public string guid { get { return listenPort > 0 ? ipAddress + ":" + listenPort : index.ToString(); } }

		public static bool operator ==(NetworkPlayer lhs, NetworkPlayer rhs) { return lhs.index == rhs.index; }
		public static bool operator !=(NetworkPlayer lhs, NetworkPlayer rhs) { return lhs.index != rhs.index; }
		public override bool Equals(object other) { return other is NetworkPlayer && ((NetworkPlayer)other).index == index; }
		public override int GetHashCode() { return index; }
		public override string ToString() { return index.ToString(); }
	}

	// A view's own number on this peer; a view made by Network.Instantiate takes one of its maker's (the maker's index
	// + 1 above bit 20), the same on every peer, and is the maker's own (isMine) there only.
	public struct NetworkViewID
	{
		internal int id;
		static int s_Allocated;

		internal int maker { get { return (id >> 20) - 1; } }

		internal static NetworkViewID Allocate(int player)
		{
			return new NetworkViewID { id = ((player + 1) << 20) | ++s_Allocated };
		}

		public bool isMine { get { return maker < 0 || maker == Network.player.index; } }
		public NetworkPlayer owner { get { return maker < 0 ? Network.player : new NetworkPlayer { index = maker }; } }
		public override string ToString() { return string.Format("AllocatedID: {0}", id); }
	}

	public struct NetworkMessageInfo
	{
		public double timestamp { get; set; }
		public NetworkPlayer sender { get; set; }
		public NetworkView networkView { get; set; }
	}

	public sealed class HostData
	{
		public bool useNat { get; set; }
		public string gameType { get; set; }
		public string gameName { get; set; }
		public int connectedPlayers { get; set; }
		public int playerLimit { get; set; }
		public string[] ip { get; set; }
		public int port { get; set; }
		public bool passwordProtected { get; set; }
		public string comment { get; set; }
		public string guid { get; set; }
	}
}
