// Stands in for the engine's legacy Network and MasterServer. A server listens on TCP (127.0.0.1, the port asked
// for); clients connect to it. Each peer's messages (its index on joining, RPCs, leaving) travel as lines of
// text; a receive thread hands each to the main loop, and the engine's messages (OnServerInitialized,
// OnPlayerConnected, OnConnectedToServer, OnFailedToConnect, OnPlayerDisconnected, OnDisconnectedFromServer) go
// to every object of the scene there. The server runs the RPCs meant for it and passes the others on; buffered
// ones are kept for the clients that join later. Instantiate makes the object on every peer with one view id (its
// maker's: isMine there only), buffered as an RPC is; Destroy ends it on every peer.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace UnityEngine
{
	public sealed class Network
	{
		static readonly Stopwatch clock = Stopwatch.StartNew();

		// one connection: on the server each client, on a client the server
		sealed class Peer
		{
			public TcpClient Client;
			public StreamWriter Writer;
			public int Index;
		}

		static readonly object s_Lock = new object();
		static NetworkPeerType s_PeerType = NetworkPeerType.Disconnected;
		static TcpListener s_Listener;
		static readonly List<Peer> s_Peers = new List<Peer>();
		static readonly List<string> s_Buffered = new List<string>();
		static int s_Index, s_NextIndex, s_Port;
		// a new start (EngineLoop.Reset) or Disconnect ends what the threads of the old session still hand on
		static int s_Session;

		public static NetworkPeerType peerType { get { return s_PeerType; } }
		public static bool isServer { get { return s_PeerType == NetworkPeerType.Server; } }
		public static bool isClient { get { return s_PeerType == NetworkPeerType.Client; } }
		public static NetworkPlayer player { get { return new NetworkPlayer { index = s_Index, listenPort = isServer ? s_Port : 0 }; } }
		public static double time { get { return clock.Elapsed.TotalSeconds; } }

		public static NetworkPlayer[] connections
		{
			get
			{
				lock (s_Lock)
				{
					if (s_PeerType != NetworkPeerType.Server && s_PeerType != NetworkPeerType.Client)
						return new NetworkPlayer[0];
					return s_Peers.ConvertAll(p => new NetworkPlayer { index = p.Index }).ToArray();
				}
			}
		}

		public static int maxConnections { get; set; }
		public static string incomingPassword { get; set; } = string.Empty;
		public static bool useProxy { get; set; }
		public static string proxyIP { get; set; } = string.Empty;
		public static int proxyPort { get; set; }
		public static string proxyPassword { get; set; } = string.Empty;
		public static string natFacilitatorIP { get; set; } = string.Empty;
		public static int natFacilitatorPort { get; set; }

		// everything here is on this machine: no public address
		public static bool HavePublicAddress() { return false; }

		public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
		{
			if (s_PeerType != NetworkPeerType.Disconnected)
				return NetworkConnectionError.CreateSocketOrThreadFailure;
			TcpListener listener = new TcpListener(IPAddress.Loopback, listenPort);
			try
			{
				listener.Start();
			}
			catch (SocketException)
			{
				return NetworkConnectionError.CreateSocketOrThreadFailure;
			}
			int session;
			lock (s_Lock)
			{
				session = ++s_Session;
				maxConnections = connections;
				s_Listener = listener;
				s_Port = ((IPEndPoint)listener.LocalEndpoint).Port;
				s_Index = 0;
				s_NextIndex = 0;
				s_Buffered.Clear();
				s_PeerType = NetworkPeerType.Server;
			}
			new Thread(() => Accept(listener, session)) { IsBackground = true, Name = "network accept" }.Start();
			EngineLoop.Post(() => { if (session == s_Session) SendToAll("OnServerInitialized", null); });
			return NetworkConnectionError.NoError;
		}

		static void Accept(TcpListener listener, int session)
		{
			while (true)
			{
				TcpClient client;
				try
				{
					client = listener.AcceptTcpClient();
				}
				catch (Exception)
				{
					return;
				}
				Peer peer = new Peer { Client = client, Writer = new StreamWriter(client.GetStream(), new UTF8Encoding(false)) { AutoFlush = true } };
				lock (s_Lock)
				{
					if (session != s_Session || s_Peers.Count >= maxConnections)
					{
						client.Close();
						continue;
					}
					peer.Index = ++s_NextIndex;
					s_Peers.Add(peer);
					Write(peer, "HELLO\t" + peer.Index);
					foreach (string line in s_Buffered)
						Write(peer, line);
				}
				new Thread(() => Receive(peer, session)) { IsBackground = true, Name = "network receive" }.Start();
				NetworkPlayer joined = new NetworkPlayer { index = peer.Index };
				EngineLoop.Post(() => { if (session == s_Session) SendToAll("OnPlayerConnected", joined); });
			}
		}

		public static NetworkConnectionError Connect(HostData hostData)
		{
			if (hostData == null || hostData.ip == null || hostData.ip.Length == 0)
				return NetworkConnectionError.ConnectionFailed;
			return Connect(hostData.ip[0], hostData.port);
		}

		// a connection by GUID needs the engine's facilitator, which is not here
		public static NetworkConnectionError Connect(string guid) { return NetworkConnectionError.ConnectionFailed; }

		public static NetworkConnectionError Connect(string ip, int remotePort, string password) { return Connect(ip, remotePort); }

		public static NetworkConnectionError Connect(string ip, int remotePort)
		{
			if (s_PeerType != NetworkPeerType.Disconnected)
				return NetworkConnectionError.ConnectionFailed;
			int session;
			lock (s_Lock)
			{
				session = ++s_Session;
				s_PeerType = NetworkPeerType.Connecting;
			}
			new Thread(() =>
			{
				Peer server = new Peer { Client = new TcpClient(), Index = 0 };
				try
				{
					server.Client.Connect(ip, remotePort);
					server.Writer = new StreamWriter(server.Client.GetStream(), new UTF8Encoding(false)) { AutoFlush = true };
				}
				catch (Exception)
				{
					server.Client.Close();
					EngineLoop.Post(() =>
					{
						if (session != s_Session)
							return;
						s_PeerType = NetworkPeerType.Disconnected;
						SendToAll("OnFailedToConnect", NetworkConnectionError.ConnectionFailed);
					});
					return;
				}
				lock (s_Lock)
				{
					if (session != s_Session)
					{
						server.Client.Close();
						return;
					}
					s_Peers.Add(server);
				}
				Receive(server, session);
			}) { IsBackground = true, Name = "network connect" }.Start();
			return NetworkConnectionError.NoError;
		}

		// Reads a peer's lines until it goes; each is handled on the main loop.
		static void Receive(Peer peer, int session)
		{
			try
			{
				StreamReader reader = new StreamReader(peer.Client.GetStream(), Encoding.UTF8);
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					string received = line;
					EngineLoop.Post(() => { if (session == s_Session) Handle(peer, received); });
				}
			}
			catch (Exception)
			{
			}
			EngineLoop.Post(() => { if (session == s_Session) Lost(peer, NetworkDisconnection.LostConnection); });
		}

		static void Handle(Peer from, string line)
		{
			string[] f = line.Split('\t');
			switch (f[0])
			{
				case "HELLO":
					s_Index = int.Parse(f[1]);
					s_PeerType = NetworkPeerType.Client;
					SendToAll("OnConnectedToServer", null);
					break;
				case "BYE":
					Lost(from, NetworkDisconnection.Disconnected);
					break;
				case "RPC":
					NetworkView.Receive(f, line);
					break;
				case "INST":
					Made(f);
					if (s_PeerType == NetworkPeerType.Server)
						Send(line, RPCMode.OthersBuffered, -1, from.Index);
					break;
				case "DESTROY":
					Destroyed(int.Parse(f[1]));
					if (s_PeerType == NetworkPeerType.Server)
						Send(line, RPCMode.Others, -1, from.Index);
					break;
			}
		}

		// the peer is gone: on the server one client less, on a client the connection is over
		static void Lost(Peer peer, NetworkDisconnection how)
		{
			lock (s_Lock)
			{
				if (!s_Peers.Remove(peer))
					return;
			}
			peer.Client.Close();
			if (s_PeerType == NetworkPeerType.Server)
			{
				SendToAll("OnPlayerDisconnected", new NetworkPlayer { index = peer.Index });
			}
			else
			{
				s_Session++;
				s_PeerType = NetworkPeerType.Disconnected;
				SendToAll("OnDisconnectedFromServer", how);
			}
		}

		public static void Disconnect()
		{
			NetworkPeerType was = s_PeerType;
			Close(true);
			if (was == NetworkPeerType.Server || was == NetworkPeerType.Client)
				SendToAll("OnDisconnectedFromServer", NetworkDisconnection.Disconnected);
		}

		// Ends the session: the peers are told (bye) when asked, the sockets closed.
		static void Close(bool bye)
		{
			lock (s_Lock)
			{
				s_Session++;
				foreach (Peer p in s_Peers)
				{
					if (bye)
						Write(p, "BYE");
					p.Client.Close();
				}
				s_Peers.Clear();
				s_Buffered.Clear();
				if (s_Listener != null)
					s_Listener.Stop();
				s_Listener = null;
				s_PeerType = NetworkPeerType.Disconnected;
				s_Index = 0;
				s_Port = 0;
			}
		}

		// a new start of the engine (EngineLoop.Reset): the old session ends without a word
		internal static void Reset()
		{
			Close(false);
		}

		public static void CloseConnection(NetworkPlayer target, bool sendDisconnectionNotification)
		{
			Peer peer;
			lock (s_Lock)
				peer = s_Peers.Find(p => p.Index == target.index);
			if (peer == null)
				return;
			if (sendDisconnectionNotification)
				Write(peer, "BYE");
			Lost(peer, NetworkDisconnection.Disconnected);
		}

		// the time a line takes is not measured
		public static int GetAveragePing(NetworkPlayer player) { return -1; }

		// the server's buffered RPCs from that player, or of that view, are dropped
		public static void RemoveRPCs(NetworkPlayer player)
		{
			lock (s_Lock)
				s_Buffered.RemoveAll(l => l.Split('\t')[4] == player.index.ToString());
		}

		public static void RemoveRPCs(NetworkViewID viewID)
		{
			lock (s_Lock)
				s_Buffered.RemoveAll(l => l.Split('\t')[1] == viewID.id.ToString());
		}

		// the objects that player made by Instantiate, on every peer
		public static void DestroyPlayerObjects(NetworkPlayer playerID)
		{
			foreach (NetworkView view in NetworkView.MadeBy(playerID.index))
				Destroy(view.viewID);
		}

		public static void Destroy(NetworkViewID viewID)
		{
			Destroyed(viewID.id);
			if (isServer || isClient)
				Send("DESTROY\t" + viewID.id, RPCMode.Others, -1, -1);
		}

		static void Destroyed(int id)
		{
			NetworkView view = NetworkView.Find(new NetworkViewID { id = id });
			if (view != null)
			{
				Object.Destroy(view.gameObject);
			}
		}

		// Made here; when connected, its view takes an id of this peer's own (NetworkViewID) and the other peers make it
		// too, loading the prefab by its name from the top of Resources. The line (INST, view id, prefab, group,
		// sender, position, rotation) is buffered as an RPC line is.
		public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group)
		{
			Object made = Object.Instantiate(prefab, position, rotation);
			GameObject go = made as GameObject;
			if (go != null && go.GetComponent<NetworkView>() != null)
			{
				NetworkView view = go.GetComponent<NetworkView>();
				view.group = group;
				if (isServer || isClient)
				{
					view.viewID = NetworkViewID.Allocate(s_Index);
					Send(string.Join("\t", "INST", view.viewID.id, NetworkView.Arg(prefab.name), group, s_Index, NetworkView.Arg(position), NetworkView.Arg(rotation)),
						RPCMode.OthersBuffered, -1, -1);
				}
			}
			return made;
		}

		// another peer's Instantiate
		static void Made(string[] f)
		{
			string name = (string)NetworkView.Unarg(f[2]);
			GameObject prefab = Resources.Load(name) as GameObject;
			if (prefab == null)
			{
				Debug.LogWarning("Network.Instantiate: no prefab " + name);
				return;
			}
			GameObject go = (GameObject)Object.Instantiate(prefab, (Vector3)NetworkView.Unarg(f[5]), (Quaternion)NetworkView.Unarg(f[6]));
			NetworkView view = go.GetComponent<NetworkView>();
			view.viewID = new NetworkViewID { id = int.Parse(f[1]) };
			view.group = int.Parse(f[3]);
		}

		// ---- sending ----

		static void Write(Peer peer, string line)
		{
			try
			{
				lock (peer)
					peer.Writer.WriteLine(line);
			}
			catch (Exception)
			{
				// the receive thread finds the peer gone
			}
		}

		// An RPC line of this peer or passed on by the server: to the peers it is meant for; the server keeps
		// the buffered ones. target: a peer's index, or -1 for the mode's peers.
		internal static void Send(string line, RPCMode mode, int target, int from)
		{
			lock (s_Lock)
			{
				foreach (Peer p in s_Peers)
				{
					if (p.Index == from)
						continue;
					if (target >= 0 ? (p.Index == target || (s_PeerType == NetworkPeerType.Client && p.Index == 0)) : (s_PeerType == NetworkPeerType.Client || mode != RPCMode.Server))
						Write(p, line);
				}
				if (s_PeerType == NetworkPeerType.Server && target < 0 && (mode == RPCMode.AllBuffered || mode == RPCMode.OthersBuffered))
					s_Buffered.Add(line);
			}
		}

		// the engine's message to every object of the scene
		static void SendToAll(string message, object value)
		{
			foreach (GameObject go in EngineLoop.AllSceneObjects(false))
				if (!go.m_Destroyed)
					go.SendMessage(message, value, SendMessageOptions.DontRequireReceiver);
		}
	}

	public sealed class MasterServer
	{
		// the engine refreshes a registered host every 60 seconds
		public static int updateRate { get; set; } = 60;
		public static bool dedicatedServer { get; set; }
	}
}
