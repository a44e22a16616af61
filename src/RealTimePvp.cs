/*
 * Sets up and runs real-time two-player network matches. A peer either hosts or joins. To find a
 * host, it sends a UDP broadcast on the local network or reads the master server host list, in
 * some cases after fetching a relay proxy from the game server. When no suitable host is found, it
 * falls back to another search or hosts itself. A lobby mode keeps broadcasting to collect rooms
 * and lets a host accept or reject each guest. Once connected, one coroutine swaps battle data
 * with the opponent and drives the rounds through JSON remote messages until one side has three
 * round wins. Static flags such as manualMatch, deathmatch and opponentEntered are shared by all
 * these paths, and they also end the discovery and advertising loops.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using QualeZa.Extensions;

/// <summary>
/// A single daemon instance that owns the matchmaking coroutines. Most state is static, so it
/// outlives scene loads and is shared with the static coroutines below.
/// </summary>
public class RealTimePvp : CDaemon<RealTimePvp> {
	public static bool udpMatch = true;
	public static bool manualMatch = false;
	/// <summary>
	/// Set once battle data from the opponent has arrived. Setting it stops UDP advertising and
	/// unregisters the host from the master server.
	/// </summary>
	public static bool opponentEntered = false;
	public static bool allowInternet = false;
	public static float characterBornOffsetX = 0.3f;
	public static int timeLimit = 99;
	public static int levelId = 100110;
	public static bool deathmatch = true;
	public static Pvp.Player owner = null;
	/// <summary>
	/// Round wins indexed by peer role: 0 is the server and 1 is the client, on both machines.
	/// </summary>
	public static int[] score = new int[2];

	/// <summary>
	/// Discovery requests must match this text, with prefix in front, for an advertiser to answer.
	/// </summary>
	private static string udpMagicWord = string.Format("Is there any {0} PVP server?", "com.QualeZa.AceKungFu");
	/// <summary>
	/// Rooms found in lobby mode, keyed by host guid. Each new reply from the same host replaces
	/// the old entry.
	/// </summary>
	private static Dictionary<string, Room> roomList;
	private static string hostOption;
	private ServerFilter serverFilter;
	private Action serverNotFound;
	private bool goingToPvp;

	public delegate bool ServerFilter(HostData hostData);

	public static Dictionary<string, Room> RoomList {
		get {
			float now = Time.realtimeSinceStartup;
			// Returns a filtered copy with only rooms heard from in the last 10 seconds. For
			// example, a room updated at 100 s is listed at 109 s and dropped at 111 s.
			return roomList.Where(x => (now - x.Value.updatedTime) < 10f).ToDictionary(x => x.Key, y => y.Value);
		}
	}

	public RealTimePvp()
	{}

	private static string prefix {
		get {
			// Makes the mode part of the request text, so hosts only answer searchers in the same
			// mode. Deathmatch without manual search gives "[Deathmatch] ", and with neither flag
			// the prefix is a single space.
			return string.Format("{0}{1} ", (RealTimePvp.deathmatch ? "[Deathmatch]" : string.Empty), (RealTimePvp.manualMatch ? "[Search]" : string.Empty));
		}
	}

	private static int udpPort {
		get {
			// Lobby search and quick match use separate ports, both chosen from manualMatch, so
			// the two modes never hear each other.
			return RealTimePvp.manualMatch ? 8888 : 8889;
		}
	}

	/// <summary>
	/// UntilCall handles made by RealTimePvpRoutine. StopPvpCoroutine cancels them so a restarted
	/// match does not react to the previous connection.
	/// </summary>
	private static List<Coroutine> daemonCalls = new List<Coroutine>();

	/// <summary>
	/// Back to quick deathmatch defaults. Runs on Awake and again after every scene load.
	/// </summary>
	private void Reset()
	{
		RealTimePvp.manualMatch = false;
		RealTimePvp.deathmatch = true;
		RealTimePvp.hostOption = null;
		RealTimePvp.owner = null;
	}

	private void Awake()
	{
		roomList = new Dictionary<string, Room>();
		Reset();
	}

	private void OnLevelWasLoaded()
	{
		Reset();
	}

	/// <summary>
	/// Asks the game server for relay proxies, then runs callback in every branch. With no message
	/// handler, the callback runs at once and allowInternet keeps its previous value.
	/// </summary>
	private static void GetProxyFromServer(Action callback)
	{
		if (Game.GameApp.Instance.MsgHandler == null) {
			if (callback != null) callback();
			return;
		}

		NetworkAdapter.proxyIP = "0.0.0.0";
		allowInternet = false;
		Game.GameApp.Instance.MsgHandler.Send("match/request_proxy", null, (string json) => {
			var proxyMsg = CJsonValue.Parse(json);
			if (proxyMsg.Get<bool>("result")) {
				var proxies = new JsonTable(proxyMsg.Get("proxies") as List<object>);
				if (proxies.Count > 0) {
					// Random.Range with ints excludes the upper bound, so with 3 proxies the index
					// is 0, 1 or 2. This spreads clients over the relays.
					var id = UnityEngine.Random.Range(0, proxies.Count);
					NetworkAdapter.proxyIP   = proxies.Get<string>(id, "host");
					NetworkAdapter.proxyPort = proxies.Get<int>(id, "port");
				}
			}
			allowInternet = (NetworkAdapter.proxyIP != "0.0.0.0");
			if (callback != null) callback();
		}, true);
	}

	/// <summary>
	/// Quick-match search: sends one broadcast and takes the first reply that arrives within 1.5
	/// seconds.
	/// </summary>
	private static IEnumerator UdpDiscovery(Action<HostData> onDiscoveryResult)
	{
		var udpClient = new UdpClient();
		var requestData = Encoding.UTF8.GetBytes(prefix + udpMagicWord);
		var serverEndPoint = new IPEndPoint(IPAddress.Any, 0);

		udpClient.EnableBroadcast = true;
		udpClient.Send(requestData, requestData.Length, new IPEndPoint(IPAddress.Broadcast, udpPort));

		byte[] responseData = null;
		var expiredTime = Time.realtimeSinceStartup + 1.5f;
		// The receive callback runs on a socket thread and only sets responseData; the coroutine
		// polls it on the main thread until it arrives or 1.5 seconds pass. A receive ended by the
		// socket's close sets nothing.
		udpClient.BeginReceive(result => { try { responseData = udpClient.EndReceive(result, ref serverEndPoint); } catch (ObjectDisposedException) { } catch (SocketException) { } }, null);
		while ((responseData == null) && (Time.realtimeSinceStartup < expiredTime)) yield return null; 

		var response = string.Empty;
		if (responseData != null) {
			response = Encoding.UTF8.GetString(responseData);
			if (!manualMatch) {
				Debug.Log(string.Format("[UDP Server] {0} => {1}", serverEndPoint, response));
			}
		}

		var hostData = HostDataHelper.JsonToHostData(response);
		// The callback runs even when nothing answered, so the join flow always reaches
		// OnDiscoveryResult. Closing the client afterwards ends any receive that is still pending.
		if (onDiscoveryResult != null) onDiscoveryResult(hostData);
		udpClient.Close();
	}

	/// <summary>
	/// Lobby search. While manualMatch stays true, it re-broadcasts every 5 seconds and passes
	/// every reply to onDiscoveryResult. A nonzero port overrides udpPort.
	/// </summary>
	private static IEnumerator UdpPersistDiscovery(Action<HostData> onDiscoveryResult, int port = 0)
	{
		port = (port > 0) ? port : udpPort;
		var socket = new UdpClient();
		var sendData = Encoding.UTF8.GetBytes(prefix + udpMagicWord);
		var interval = 5f;
		// Starting at 0 makes the first broadcast go out on the first WhileCall tick.
		var nextInterval = 0f;

		CDaemon.WhileCall(() => manualMatch, () => {
			if (Time.realtimeSinceStartup > nextInterval) {
				nextInterval = Time.realtimeSinceStartup + interval;
				socket.Send(sendData, sendData.Length, new IPEndPoint(IPAddress.Broadcast, port));
			}
		});

		// Each pass arms one receive and polls until data arrives or manualMatch turns false.
		// Clearing manualMatch therefore ends both this loop and the broadcaster above.
		while (manualMatch) {
			byte[] recvData = null;
			var serverEndPoint = new IPEndPoint(IPAddress.Any, 0);
			socket.BeginReceive(result => { try { recvData = socket.EndReceive(result, ref serverEndPoint); } catch (ObjectDisposedException) { } catch (SocketException) { } }, null);
			while ((recvData == null) && (manualMatch)) yield return null;

			if (recvData != null) {
				var json = Encoding.UTF8.GetString(recvData);
				var hostData = HostDataHelper.JsonToHostData(json);
				if (onDiscoveryResult != null) onDiscoveryResult(hostData);
			}
		}
		socket.Close();
	}

	/// <summary>
	/// Host side of UDP discovery. Answers each matching request with this host's connection data
	/// until the peer stops being a server or an opponent has entered, then runs onClose.
	/// </summary>
	private static IEnumerator UdpAdvertising(Action onClose = null)
	{
		// The comment field carries JSON with pvp, option and owner for the searcher to read.
		// connectedPlayers counts the host itself unless a dedicated server is used.
		var hostData = new HostData() {
			comment = MiniJSON.Json.Serialize(new Dictionary<string, object>() {
				{ "pvp", TELRIRELMainController.pvp },
				{ "option", MiniJSON.Json.Deserialize(hostOption) },
				{ "owner", (owner == null) ? null : MiniJSON.Json.Deserialize(owner.ToJson()) },
			}),
			connectedPlayers = Network.connections.Length + (WebService.MasterServer.dedicatedServer ? 0 : 1),
			gameName = Game.PlayerData.Instance.Name,
			gameType = NetworkController.gameType,
			guid = Network.player.guid,
			ip = new string[] { Network.player.ipAddress },
			passwordProtected = false,
			playerLimit = 2,
			port = Network.player.port,
			useNat = false,
		};

		var magicWord = prefix + udpMagicWord;
		UdpClient udpServer = null;
		try {
			udpServer = new UdpClient(udpPort);
		} catch (SocketException e) {
			if (Application.isEditor) {
				// In the editor, a busy port falls back to port + 10. This lets the editor and a
				// build on the same machine both advertise, and JoinLobby also listens on that
				// port in the editor.
				udpServer = new UdpClient(udpPort + 10);
			} else {
				throw e;
			}
		}
		
		// Serialized once, so the reply keeps the values from when advertising started.
		var responseData = Encoding.UTF8.GetBytes(HostDataHelper.ToJson(hostData));

		while (Network.isServer && !opponentEntered) {
			var clientEndPoint = new IPEndPoint(IPAddress.Any, 0);
			byte[] clientRequestData = null;
			udpServer.BeginReceive(result => { try { clientRequestData = udpServer.EndReceive(result, ref clientEndPoint); } catch (ObjectDisposedException) { } catch (SocketException) { } }, null);
			while ((clientRequestData == null) && (Network.isServer && !opponentEntered)) yield return null;

			if (clientRequestData != null) {
				var clientRequest = Encoding.UTF8.GetString(clientRequestData);
				if (!manualMatch) {
					Debug.Log(string.Format("[UDP Client] {0} => {1}", clientEndPoint, clientRequest));
				}
				// Only an exact match, prefix included, gets a reply. Searches in another mode are
				// ignored.
				if (clientRequest == magicWord) {
					udpServer.Send(responseData, responseData.Length, clientEndPoint);
				}
			}
		}
		udpServer.Close();
		if (onClose != null) onClose();
	}

	/// <summary>
	/// Hosts a match. With internet set, a proxy is fetched first so _OnDiscoveryResult can decide
	/// whether to register with the master server.
	/// </summary>
	public void CreateGame(bool pvp = true, bool internet = true, string option = null)
	{
		if (internet) {
			GetProxyFromServer(() => _CreateGame(pvp, internet, option));
		} else {
			_CreateGame(pvp, internet, option);
		}
	}

	public void _CreateGame(bool pvp = true, bool internet = true, string option = null)
	{
		opponentEntered = false;
		TELRIRELMainController.pvp = pvp;
		hostOption = option;
		this.LoadPvpController();
		// A null server makes _OnDiscoveryResult take the hosting path.
		_OnDiscoveryResult(null, internet);
	}

	/// <summary>
	/// Searches the local network first. When that finds nothing, the serverNotFound callback
	/// repeats the join over the internet, passing no fallback, so that attempt ends by hosting.
	/// </summary>
	public void JoinGame(ServerFilter serverFilter = null, string option = null)
	{
		CDaemon<RealTimePvp>.Instance.JoinGame(true, false, serverFilter, () => {
			CDaemon<RealTimePvp>.Instance.JoinGame(true, true, serverFilter, null, option);
		}, option);
	}

	public void JoinGame(bool pvp, bool internet, ServerFilter serverFilter = null, Action serverNotFound = null, string option = null)
	{
		if (internet) {
			GetProxyFromServer(() => _JoinGame(pvp, internet, serverFilter, serverNotFound, option));
		} else {
			_JoinGame(pvp, internet, serverFilter, serverNotFound, option);
		}
	}

	private void _JoinGame(bool pvp, bool internet, ServerFilter serverFilter = null, Action serverNotFound = null, string option = null)
	{
		// goingToPvp blocks a second search until OnDiscoveryResult clears it.
		if (goingToPvp) return;
		manualMatch = false;
		opponentEntered = false;
		TELRIRELMainController.pvp = pvp;
		this.serverFilter = serverFilter;
		this.serverNotFound = serverNotFound;
		hostOption = option;
		goingToPvp = true;
		// UDP is used unless both internet was requested and a proxy made it allowed. The master
		// server path reports back through OnMasterServerEvent.
		if (udpMatch && (!allowInternet || !internet)) {
			this.StartCoroutine(UdpDiscovery(OnDiscoveryResult));
		} else {
			WebService.MasterServer.ClearHostList();
			WebService.MasterServer.RequestHostList(NetworkController.gameType);
		}
	}

	/// <summary>
	/// Enters lobby mode. Passing guestJoinRoom makes this peer host a room and decide on each
	/// guest. Without it, the peer only collects rooms for JoinRoom.
	/// </summary>
	public void JoinLobby(Action<Pvp.Player, Action<bool>> guestJoinRoom = null)
	{
		if (manualMatch) return;
		manualMatch = true;
		opponentEntered = false;
		TELRIRELMainController.pvp = true;
		roomList.Clear();
		// The first player is kept across calls. power comes from the first card of the current
		// group, and with no groups an array of 7 null cards stands in.
		owner = owner ?? new Pvp.Player() {
			name = Game.PlayerData.Instance.Name,
			accountId = Game.PlayerData.Instance.Account,
			power = (Game.PlayerData.Instance.CardGroupDataList.Count > 0) ? FightingFormula.CardPower(Game.PlayerData.Instance.CardGroupDataList[Game.PlayerData.Instance.CurrentGroupID][0], 1) : 0,
			cards = (Game.PlayerData.Instance.CardGroupDataList.Count > 0) ? Game.PlayerData.Instance.CardGroupDataList[Game.PlayerData.Instance.CurrentGroupID].ToArray() : new Game.Card[7]
		};

		this.LoadPvpController();
		if (guestJoinRoom != null) {
			// A host receiving requestToJoinRoom hands the guest to guestJoinRoom. The answer it
			// returns is sent back only to the requesting peer.
			PvpController.Instance.remoteMessageHandler += (string json, NetworkMessageInfo networkMessageInfo) => {
				var node = CJsonValue.Parse(json);
				if (Network.isServer && node.Get<bool>("requestToJoinRoom")) {
					var q = MiniJSON.Json.Serialize(node.Get("quest"));
					guestJoinRoom(new Pvp.Player().FromJson(q), accept => {
						var msg = new Dictionary<string, object>() {
							{ "responseToJoinRoom", accept }
						};
						PvpController.Instance.SendRemoteMessage(MiniJSON.Json.Serialize(msg), networkMessageInfo.sender);
					});
				}
			};

			PvpController.Instance.orgLoadedLevel = -1;
			NetworkController.Instance.registerHost = false;
			NetworkController.Instance.InitializeServer(Game.PlayerData.Instance.Name, TELRIRELMainController.pvp, 1, NetworkAdapter.GetFreePort());
			// When advertising ends, manualMatch is cleared, which also stops the discovery loops.
			this.StartCoroutine(UdpAdvertising(() => manualMatch = false));
		}
		// Discovery runs for hosts too, so a host's room list includes other rooms.
		this.StartCoroutine(UdpPersistDiscovery(OnFoundRoom));
		if (Application.isEditor) {
			this.StartCoroutine(UdpPersistDiscovery(OnFoundRoom, udpPort+10));
		}
	}

	private void OnFoundRoom(HostData hostData)
	{
		roomList[hostData.guid] = new Room(hostData);
	}

	public void JoinRoom(string roomId, Action<bool> result)
	{
		// A null id is looked up as the key "null". An unknown room only logs and never calls
		// result.
		roomId = roomId ?? "null";
		if (!roomList.ContainsKey(roomId)) {
			Debug.Log(string.Format("Room [{0}] not found", roomId));
			return;
		}

		var room = roomList[roomId];
		// Clearing manualMatch stops lobby discovery before connecting.
		manualMatch = false;
		NetworkController.Instance.ConnectToServer(room.hostData);
		this.StartCoroutine(_JoinRoom(result));
	}

	/// <summary>
	/// Waits for the connection attempt to finish, sends the owner as "quest", and passes the
	/// host's accept or reject to result. The handler stays attached while the peer is a client and
	/// is removed afterwards.
	/// </summary>
	private IEnumerator _JoinRoom(Action<bool> result)
	{
		while (NetworkController.Instance.connecting) yield return null;

		var msg = new Dictionary<string, object>() {
			{ "requestToJoinRoom", true },
			{ "quest", MiniJSON.Json.Deserialize(owner.ToJson()) },
		};
		PvpController.Instance.SendRemoteMessage(MiniJSON.Json.Serialize(msg), RPCMode.Server);

		Action<string, NetworkMessageInfo> remoteMsgHandler = (string json, NetworkMessageInfo networkMessageInfo) => {
			var node = CJsonValue.Parse(json);
			if (node.Contains("responseToJoinRoom") && result != null)
				result(node.Get<bool>("responseToJoinRoom"));
		};
		PvpController.Instance.remoteMessageHandler += remoteMsgHandler;

		while (Network.isClient) yield return null;

		if (PvpController.Instance) {
			PvpController.Instance.remoteMessageHandler -= remoteMsgHandler;
		}
	}

	/// <summary>
	/// Takes the first listed host that is not this peer, has exactly one player and passes the
	/// filter. null is passed on when none qualifies.
	/// </summary>
	private void OnMasterServerEvent(MasterServerEvent msEvent)
	{
		if (goingToPvp && (msEvent == MasterServerEvent.HostListReceived)) {
			HostData server = null;
			foreach (var hostData in WebService.MasterServer.PollHostList()) {
				if ((hostData.guid != Network.player.guid) && (hostData.connectedPlayers == 1)) {
					if ((serverFilter == null) || serverFilter(hostData)) {
						server = hostData;
						break;
					}
				}
			}
			OnDiscoveryResult(server);
		}
	}

	/// <summary>
	/// Clears the pending search and re-applies the filter, since UDP replies were not filtered.
	/// With no server, the serverNotFound fallback runs once and is cleared. Otherwise this peer
	/// connects, or hosts when server is null.
	/// </summary>
	private void OnDiscoveryResult(HostData server)
	{
		goingToPvp = false;
		if ((server != null) && (serverFilter != null) && !serverFilter(server)) {
			server = null;
		}

		if ((server == null) && (serverNotFound != null)) {
			serverNotFound();
			serverNotFound = null;
		} else {
			this.LoadPvpController();
			_OnDiscoveryResult(server); 
		}
	}

	private void _OnDiscoveryResult(HostData server, bool internet = true)
	{
		if (server != null) {
			// Deathmatch moves to the fighting scene when the game starts. Other modes only set a
			// loading texture.
			if (deathmatch) {
				PvpController.Instance.onStartGame += LoadFightingPage;
			} else {
				PvpController.Instance.onStartGame += () => {
					CommonData.SetLoadingTexture(CameraFadeInOut.Instance.AddFightingPage);
				};
			}
			var node = CJsonValue.Parse(server.comment);
			// A guid in the comment means the host is reached through the relay named in that same
			// comment. Otherwise a direct connection to the host data is made.
			var guid = node.Get<string>("guid", string.Empty);
			if (guid == string.Empty) {
				NetworkController.Instance.ConnectToServer(server);
			} else {
				NetworkController.Instance.connecting = true;
				NetworkAdapter.proxyIP = node.Get<string>("udpProxyIP");
				NetworkAdapter.proxyPort = node.Get<int>("udpProxyPort");
				NetworkAdapter.Connect(guid);
			}
		} else {
			if (deathmatch) {
				// The host goes to the fighting scene as soon as its server is up, before any
				// opponent arrives.
				PvpController.Instance.onServerInitialized += LoadFightingPage;
			}
			if (internet && allowInternet) {
				NetworkController.registerHostOption = hostOption;
				NetworkController.gameName = Game.PlayerData.Instance.Name;
				NetworkController.pvp = TELRIRELMainController.pvp;
				NetworkController.Instance.registerHost = true;
				NetworkAdapter.InitializeServer(1, null);
				// The master server listing is removed once an opponent enters or this peer stops
				// serving, so no second player finds a full room.
				CDaemon.UntilCall(() => (opponentEntered || !Network.isServer), WebService.MasterServer.UnregisterHost);
				Debug.Log(string.Format("Initialize server named \"{0}\" in {1} mode", NetworkController.gameName, NetworkController.pvp ? "PvP" : "PvE"));
			} else {
				NetworkController.Instance.registerHost = false;
				NetworkController.Instance.InitializeServer(Game.PlayerData.Instance.Name, TELRIRELMainController.pvp, 1, NetworkAdapter.GetFreePort());
			}
			if (udpMatch) {
				this.StartCoroutine(UdpAdvertising());
			}
		}

		if (deathmatch) StartPvpCoroutine();
	}

	/// <summary>
	/// Keeps PvpController alive across the level load. Its object is parented to a
	/// DontDestroyOnLoad holder, then detached after the load and the holder destroyed.
	/// </summary>
	public void LoadFightingPage()
	{
		GameObject crossSceneObj = new GameObject("_CrossSceneObj_");
		GameObject.DontDestroyOnLoad(crossSceneObj);
		PvpController.Instance.transform.parent = crossSceneObj.transform;
		var loaded = false;

		Action onLevelWasLoaded = null;
		onLevelWasLoaded = () => {
			loaded = true;
			PvpController.Instance.transform.parent = null;
			GameObject.DestroyImmediate(crossSceneObj);
		};
		CDaemon.onLevelWasLoaded += onLevelWasLoaded;
		// The load handler is removed after it has run once.
		CDaemon.UntilCall(() => loaded, () => CDaemon.onLevelWasLoaded -= onLevelWasLoaded);

		CommonData.SetLoadingTexture(() => {
			CameraFadeInOut.Instance.FadeOut(() => Application.LoadLevel("FightingPage"));
		});
	}

	/// <summary>
	/// NetworkController and PvpController are created together on one object, and only when none
	/// exists.
	/// </summary>
	private void LoadPvpController()
	{
		if (!PvpController.Instance) {
			new GameObject("PvpController", typeof(NetworkController), typeof(PvpController));
		}
	}

	/// <summary>
	/// Does nothing unless a PvpController exists or the main page is already loaded.
	/// </summary>
	private static void BackToMainPage()
	{
		if (PvpController.Instance || Application.loadedLevelName == "MainPage") {
			FightingFinish.LeaveBattleStageID = 8;
			CommonData.SetLoadingTexture(() => CameraFadeInOut.Instance.FadeOut(() => Application.LoadLevel("MainPage")));
		}
	}

	private static Texture2D mask = null;

	/// <summary>
	/// Builds an overlay UI with cancel and help buttons while a host waits alone. It disables the
	/// normal UI camera and removes the overlay once a client connects.
	/// </summary>
	private static void CreateCancelButton()
	{
		var charLayer = LayerMask.NameToLayer("Character");
		var orgCameraCullingMask = NGUITools.FindActive<Camera>().ToDictionary(x => x, x => x.cullingMask);
		var orgUICamera = GameObject.FindGameObjectWithTag("UICamera").GetComponent<UICamera>();
		var orgUIRoot = orgUICamera.GetComponentInParent<UIRoot>();
		var newUI  = NGUITools.CreateUI(false);
		var newUICamera = newUI.GetComponentInChildren<Camera>();

		// Culling masks captured before CreateUI are written back, so the existing cameras keep
		// the masks they had.
		foreach (var kvp in orgCameraCullingMask) kvp.Key.cullingMask = kvp.Value;
		orgUICamera.enabled = false;

		newUI.name = "UI Root (PvP)";
		newUI.depth = -1;
		newUICamera.clearFlags = CameraClearFlags.Depth;
		newUICamera.cullingMask = 0;
		// & 31 keeps the shift in 0..31. A missing layer (-1) would therefore map to bit 31.
		newUICamera.cullingMask |= (1 << (charLayer & 31));
		if (orgUIRoot) {
			newUI.transform.localPosition = orgUIRoot.transform.localPosition;
			var uiRoot = newUI.GetComponent<UIRoot>();
			uiRoot.scalingStyle = orgUIRoot.scalingStyle;
			uiRoot.fitWidth = orgUIRoot.fitWidth;
			uiRoot.fitHeight = orgUIRoot.fitHeight;
			uiRoot.manualWidth = orgUIRoot.manualWidth;
			uiRoot.manualHeight = orgUIRoot.manualHeight;
		}

		var anchor = NGUITools.AddChild<UIAnchor>(newUICamera.gameObject);
		var cancelButton = NGUITools.AddChild<UIButton>(anchor.gameObject);
		var sprite = NGUITools.AddChild<UISprite>(cancelButton.gameObject);
		anchor.name = "TopLeft";
		anchor.runOnlyOnce = false;
		anchor.side = UIAnchor.Side.TopLeft;
		cancelButton.name = "CancelButton";
		cancelButton.transform.localPosition = new Vector3(70f, -70f, 0f);
		sprite.atlas = Resources.FindObjectsOfTypeAll<UIAtlas>().FirstOrDefault(x => x.ToString() == "n1_Common (UIAtlas)");
		sprite.width = sprite.height = 90;
		cancelButton.tweenTarget = sprite.gameObject;
		cancelButton.normalSprite = "kf_n1_p002";
		cancelButton.hover = cancelButton.pressed = new Color(150f / 255f, 150f / 255f, 150f / 255f);

		// The help button is a copy of the cancel anchor and button, re-pointed to the top-right
		// corner with its own sprite.
		var anchor2 = NGUITools.AddChild(newUICamera.gameObject, anchor.gameObject).GetComponent<UIAnchor>();
		var help = anchor2.transform.GetComponentInChildren<UIButton>();
		var helpIcon = help.transform.GetComponentInChildren<UISprite>();
		anchor2.name = "TopRight";
		anchor2.side = UIAnchor.Side.TopRight;
		help.name = "HelpButton";
		help.normalSprite = "kf_k06_p02";
		help.transform.localPosition = new Vector3(-60, -60, 0);
		helpIcon.color = Color.white;
		helpIcon.width = 58;
		helpIcon.height = 48;

		NGUITools.AddWidgetCollider(cancelButton.gameObject);
		NGUITools.AddWidgetCollider(help.gameObject);

		cancelButton.onClick.Add(new EventDelegate(BackToMainPage));
		help.onClick.Add(new EventDelegate(() => {
			var qaInfoObj = NGUITools.AddChild(newUICamera.gameObject, Resources.Load("UILocal/Prefabs/PageQAInfo") as GameObject);
			var blurObj = qaInfoObj.GetComponentInChildren<BlurObj>();
			var qaInfo = qaInfoObj.GetComponent<PageQAInfo>();
			blurObj.IsMessageBox = true;
			qaInfo.ShowInfo(507022, false);
			qaInfoObj.gameObject.layer = charLayer;
			foreach (var item in qaInfoObj.GetComponentsInChildren<Transform>(true)) item.gameObject.layer = charLayer;
		}));
		// The help button is shown only when its text entry exists.
		help.gameObject.SetActive(CommonData.ContainsText(507022));

		// Escape leaves the match for as long as the cancel button object exists.
		CDaemon.WhileCall(() => cancelButton, () => {
			if (Input.GetKeyDown(KeyCode.Escape)) BackToMainPage();
		});

		newUI.gameObject.layer = charLayer;
		// Every overlay object is moved to the Character layer, the only layer the new camera
		// renders.
		foreach (var item in newUI.GetComponentsInChildren<Transform>(true)) item.gameObject.layer = charLayer;
		CDaemon.UntilCall(() => Network.connections.Length > 0, () => {
			orgUICamera.enabled = true;
			GameObject.Destroy(newUI.gameObject);
		});
	}

	/// <summary>
	/// Stops any earlier match routine and its watchers first, so only one runs.
	/// </summary>
	public void StartPvpCoroutine()
	{
		StopPvpCoroutine();
		pvpCoroutine = this.StartCoroutine(RealTimePvpRoutine());
	}

	public void StopPvpCoroutine()
	{
		if (pvpCoroutine != null) {
			this.StopCoroutine(pvpCoroutine);
			pvpCoroutine = null;
		}
		if (daemonCalls.Count > 0) {
			foreach (var t in daemonCalls) CDaemon.CancelCall(t);
		}
		daemonCalls.Clear();
	}

	private static Coroutine pvpCoroutine;

	/// <summary>
	/// Match flow in one coroutine. It waits for the connection and scene, swaps battle data,
	/// builds score markers, and reacts to remote messages until the game is over or the controller
	/// is gone.
	/// </summary>
	private static IEnumerator RealTimePvpRoutine()
	{
		score[0] = score[1] = 0;
		var round = 2;
		var pelvoNoOver = false;
		BattleInputData opponentData = null;
		// Fills opponentData when the other peer's battle data arrives. The routine waits on this
		// below.
		PvpController.Instance.remoteMessageHandler += (json, networkMessageInfo) => {
			var node = CJsonValue.Parse(json);
			if (node.Contains("opponentData")) {
				opponentData = BattleInputData.JsonLoad(node.Get<string>("opponentData"));
			}
		};

		while (NetworkController.Instance.connecting && !Network.isClient) yield return null;

		// A disconnect before the game is over returns to the main page.
		daemonCalls.Add(CDaemon.UntilCall(() => (Network.peerType == NetworkPeerType.Disconnected), () => {
			if (!pelvoNoOver) BackToMainPage();
		}));
		// On the host, once a client has connected, the server shuts down when all clients have
		// left.
		if (Network.isServer) daemonCalls.Add(CDaemon.UntilCall(() => (Network.connections.Length > 0), () => {
			CDaemon.UntilCall(() => (Network.connections.Length == 0), Network.Disconnect);
		}));

		while ((!TELRIRELMainController.Instance) || (!TELRIRELLoadingState.Instance.IsLoadSceneCompleted)) yield return null;

		// A host with no client yet gets the cancel overlay.
		if (Network.isServer && (Network.connections.Length == 0)) {
			CreateCancelButton();
		}
		var data = new Dictionary<string, object>() {
			{ "opponentData", TELRIRELMainController.Instance.BattleData.JsonDump() }
		};
		// Buffered, so a client that connects later still receives the host's data.
		PvpController.Instance.SendRemoteMessage(MiniJSON.Json.Serialize(data), RPCMode.OthersBuffered);

		while (opponentData == null) yield return null;
		TELRIRELMainController.Instance.pvpBattleData = opponentData;
		TELRIRELMainController.Instance.SendMessage("_PreloadPC", opponentData, SendMessageOptions.DontRequireReceiver);
		opponentEntered = true;

		PauseController.Instance.PauseInput(true);
		if (GameObject.Find("HUD_MissionInfo")) {
			GameObject.Find("HUD_MissionInfo").SetActive(false);
		}

		var hudObj = new GameObject[] {
			GameObject.Find("HUD_PlayerStats"),
			GameObject.Find("HUD_EnemyPlayerStats"),
		};
		var surpassPoint = new[] {
			new SurpassPoint[3],
			new SurpassPoint[3],
		};
		// Each side gets three markers under its win3 sprite. Their position is flattened to z,
		// then offset along x: left by scale·i plus right by 90 for side 0, mirrored for side 1.
		// With scale.x 20 and i = 2, side 0 ends at x = -40 + 90 = 50.
		for (var index = 0; index < score.Length; index++) {
			var background = hudObj[index].GetComponentsInChildren<UISprite>().LastOrDefault(x => x.name == "win3").gameObject;
			for (var i = 0; i < surpassPoint[index].Length; i++) {
				surpassPoint[index][i] = NGUITools.AddChild(background, Resources.Load("UILocal/Prefabs/SurpassPoint") as GameObject).GetComponent<SurpassPoint>();
				surpassPoint[index][i].Setup(SurpassPoint.Type.Empty, false);
				surpassPoint[index][i].point.transform.localPosition = Vector3.Scale(surpassPoint[index][i].point.transform.localPosition, Vector3.forward);
				surpassPoint[index][i].background.transform.localPosition = Vector3.Scale(surpassPoint[index][i].background.transform.localPosition, Vector3.forward);
				var t = surpassPoint[index][i].transform;
				t.localPosition += (index == 0 ? -1 : 1) * Vector3.right * (surpassPoint[index][i].point.transform.localScale.x * i) + (index == 0 ? 1 : -1) * Vector3.right * 90;
			}
		}

		hudObj[1].GetComponent<UIPanel>().enabled = true;
		var hudPlayerState = hudObj[0].GetComponent<HUDPlayerState>();
		// HUD slots 3 to 5 show the opponent's three cards. Empty cards are shown as absent.
		for (var index = 0; index < 3; index++) {
			var card = TELRIRELMainController.Instance.pvpBattleData.Characters[index];
			if (card != null) {
				hudPlayerState.ShowCharState(true, ABAssetModel.MergePath("Texture/Icon/", card.Info.Appearance.HUDHeadIcon), card.Info.Camp, card.Info.QualityValue, index + 3);
			} else {
				hudPlayerState.ShowCharState(false, string.Empty, Campaign.NOCAMP, 0, index + 3);
			}
		}

		var rapidFire = hudPlayerState.GetComponentsInChildren<HUDPadRapidFire>();
		foreach (var clone in rapidFire) clone.enabled = false;

		while (!TELRIRELFightingState.Instance) yield return null;
		PvpController.Instance.remoteMessageHandler += (json, networkMessageInfo) => {
			var node = CJsonValue.Parse(json);
			var timesUp = node.Get<bool>("timesUp");
			var killed = node.Get<int>("killed", -1);
			// killed names the side that died (0 server, 1 client), so the other side scores. If
			// the client dies, score[0] rises. Only the server decides what follows: GameOver at
			// three wins, else StartRound numbered by rounds played plus one, so 1–1 gives round
			// 3.
			if (killed >= 0 && killed < score.Length) {
				TELRIRELFightingState.Instance.LockRoundTimer(true);
				if (timesUp) TELRIRELFightingState.Instance.Timer = 0;
				if (++score[1 - killed] >= 3 && Network.isServer) {
					PvpController.Instance.SendRemoteMessage(MiniJSON.Json.Serialize(new Dictionary<string, object>() {
						{ "GameOver", true },
						{ "timesUp", timesUp },
					}), RPCMode.All);
				} else if (Network.isServer) {
					PvpController.Instance.SendRemoteMessage(MiniJSON.Json.Serialize(new Dictionary<string, object>() {
						{ "StartRound", score[0] + score[1] + 1 },
						{ "timesUp", timesUp },
					}), RPCMode.All);
				}
				for (int index = 0; index < score.Length; index++) {
					for (int i = 0; i < surpassPoint[index].Length; i++) {
						// Markers in slot 0 show this peer's own score, so the client reads the
						// scores swapped. On a client, slot 0 shows score[1].
						surpassPoint[index][i].point.enabled = score[Network.isServer ? index : 1 - index] > i;
					}
				}
			} else if (node.Get<bool>("StartFighting")) {
				TELRIRELMainController.Instance.ShowRoundFightAni();
			} else if (node.Get<int>("StartRound") > 0) {
				CDaemon<CDaemon>.Instance.StartCoroutine<bool>(StartRound(node.Get<int>("StartRound"), timesUp));
			} else if (node.Get<bool>("GameOver")) {
				pelvoNoOver = true;
				// The game is over: both peers leave the battle on purpose, so a dropped connection
				// no longer sends play back.
				PvpController.Instance.orgLoadedLevel = -1;
				if (timesUp) {
					TELRIRELMainController.Instance.ShowTimesUp();
					CDaemon.DelayCall(2f, TELRIRELMainController.Instance.DestroyFightObj);
				} else {
					GameSoundManager.Instance.PlayOneShot("Sound/UI/UI_KO", null);
					var koSFX = Resources.Load("UILocal/SFX/fight_ko") as GameObject;
					NGUITools.AddChild(TELRIRELMainController.Instance.UIHUDCamera.gameObject, koSFX);
				}

				PauseController.Instance.MissionClearStart(() => {
					// A tie goes to side 0, the server.
					var winner = (score[0] >= score[1]) ? 0 : 1;
					var player = Network.isServer ? 0 : 1;
					if (player == winner) {
						TELRIRELMainController.Instance.MissionClear = true;
						TELRIRELMainController.Instance.QuitFighting(true);
						CDaemon.DelayCall(10f, BackToMainPage);
					} else {
						TELRIRELMainController.Instance.MissionFailed = true;
						CDaemon.DelayCall(1f, () => TELRIRELFightingState.Instance.PlayGameOver());
						CDaemon.DelayCall(5f, BackToMainPage);
						if (Camera.main.GetComponent<Camera_ColorInvert>()) {
							Camera.main.GetComponent<Camera_ColorInvert>().enabled = true;
						}
					}
					foreach (var item in GameObject.FindGameObjectsWithTag("player")) {
						// Sync from the opponent's character is stopped so the result screen stays
						// still.
						if (item.transform.root.GetComponent<PvpNetworkView>() && !item.transform.root.networkView.isMine) {
							item.transform.root.GetComponent<PvpNetworkView>().enabled = false;
						}
					}
					PauseController.Instance.PauseInput(true);
				});
			} else if (node.Get<int>("ChangePlayer") > 0) {
				hudPlayerState.ChangePlayer(false, node.Get<int>("ChangePlayer"), false);
			} else if (node.Get<int>("timer", -1) >= 0) {
				TELRIRELFightingState.Instance.Timer = node.Get<int>("timer");
			}
				
			// HP, SP and DS updates each carry three values, one per character.
			var hps = node.Get("CharHP") as IList;
			if (hps != null) hudPlayerState.CharHP(Convert.ToInt32(hps[0]), Convert.ToInt32(hps[1]), Convert.ToInt32(hps[2]), false);
			var sps = node.Get("CharSP") as IList;
			if (sps != null) hudPlayerState.CharSP(Convert.ToInt32(sps[0]), Convert.ToInt32(sps[1]), Convert.ToInt32(sps[2]), false);
			var dss = node.Get("CharDS") as IList;
			if (dss != null) hudPlayerState.CharDS(Convert.ToInt32(dss[0]), Convert.ToInt32(dss[1]), Convert.ToInt32(dss[2]), false);
		};
		// Reports this peer's death to both peers, marked timesUp when the timer has reached 0.
		TELRIRELFightingState.Instance.onPlayerDead += () => {
			var msg = new Dictionary<string, object>() {
				{ "killed", (Network.isServer ? 0 : 1) },
				{ "timesUp", (TELRIRELFightingState.Instance.Timer == 0) },
			};
			PvpController.Instance.SendRemoteMessage(MiniJSON.Json.Serialize(msg), RPCMode.All);
			round--;
			return true;
		};
		TELRIRELFightingState.Instance.onTimeUp += () => {
			TELRIRELFightingState.Instance.LockRoundTimer(true);
			TELRIRELFightingState.Instance.Timer = 0;
			// At time up, each peer sums its three HP ratios against the opponent's. The lower
			// side kills its own character, and on a tie the client does. For example, 1.2 against
			// 1.5 makes this peer die.
			var ownHPRatio = hudPlayerState.GetCharHPRatio(0) + hudPlayerState.GetCharHPRatio(1) + hudPlayerState.GetCharHPRatio(2);
			var opponentHPRatio = hudPlayerState.GetCharHPRatio(3) + hudPlayerState.GetCharHPRatio(4) + hudPlayerState.GetCharHPRatio(5);
			if ((ownHPRatio < opponentHPRatio) || ((ownHPRatio == opponentHPRatio) && Network.isClient)) {
				TELRIRELMainController.Instance.MainPC.SendMessage("OnKillOneself", SendMessageOptions.DontRequireReceiver);
			}
		};
		while (TELRIRELLoadingState.Instance && !TELRIRELLoadingState.Instance.pvpReady) yield return null;
		// Only the host starts round 1.
		if (Network.isServer) PvpController.Instance.SendRemoteMessage("{\"StartRound\":1}", RPCMode.All);

		var timerActionThreshold = 5f;
		var timerAction = 0f;
		while (!pelvoNoOver && PvpController.Instance) {
			if (Network.isServer) {
				// The host re-sends its timer every 5 seconds so the client's clock stays aligned.
				if ((timerAction += Time.deltaTime) > timerActionThreshold) {
					timerAction = 0f;
					if (TELRIRELFightingState.Instance) {
						PvpController.Instance.SendRemoteMessage(string.Format("{{\"timer\":{0}}}", TELRIRELFightingState.Instance.Timer), RPCMode.All);
					}
				}
			}
			yield return null;
		}
		yield break;
	}

	/// <summary>
	/// Runs _StartRound and, if reading its result throws, clears drawMask so the screen fade stops
	/// drawing.
	/// </summary>
	private static IEnumerator StartRound(int round, bool timesUp)
	{
		var routine = CDaemon<CDaemon>.Instance.StartCoroutine<bool>(_StartRound(round, timesUp));
		yield return routine.coroutine;

		try {
			var result = routine.Value;
		} catch {
			drawMask = false;
		}
	}

	/// <summary>
	/// Round transition. It shows the result of the last round, fades to black, resets both
	/// characters to their start positions with a close camera, fades back and announces the round.
	/// Input and the round timer are unlocked only at the end.
	/// </summary>
	private static IEnumerator _StartRound(int round, bool timesUp)
	{
		PauseController.Instance.PauseInput(true);
		if (!mask) {
			mask = new Texture2D(1, 1);
		}

		GameObject koSFX = null;
		if (timesUp) {
			// After a time-up, win or lose is chosen by whether this peer's character is dead.
			TELRIRELMainController.Instance.ShowTimesUp();
			yield return new WaitForSeconds(2f);
			if (TELRIRELMainController.Instance.MainPC.GetComponent<HealthController>().isDead) {
				TELRIRELMainController.Instance.ShowYouLose();
			} else {
				TELRIRELMainController.Instance.ShowYouWin();
			}
			yield return new WaitForSeconds(3f);
			TELRIRELMainController.Instance.DestroyFightObj();
		} else if (round > 1) {
			GameSoundManager.Instance.PlayOneShot("Sound/UI/UI_KO", null);
			koSFX = Instantiate(Resources.Load("UILocal/SFX/fight_ko")) as GameObject;
			koSFX.transform.parent = TELRIRELMainController.Instance.UIHUDCamera.transform;
			koSFX.transform.localScale = Vector3.one;
			koSFX.transform.localPosition = new Vector3(0, 0, 250);
			yield return new WaitForSeconds(2f);
		}
		var rect = new Rect(0f, 0f, 1f, 1f);
		// Round 1 has no fade: with drawMask false, both fade loops skip and nothing is drawn.
		drawMask = round > 1;
		mask.SetPixel(1, 1, new Color(0f, 0f, 0f, 0f));
		mask.Apply();
		// The mask is drawn full-screen at every frame end while drawMask is true, so its alpha
		// sets the fade.
		CDaemon.WhileCallOnFrameEnd(() => drawMask, () => {
			GL.PushMatrix();
			GL.LoadOrtho();
			Graphics.DrawTexture(rect, mask);
			GL.PopMatrix();
		});
		var duration = 0.5f;
		{
			var timePassed = 0f;
			while (drawMask && (timePassed < duration)) {
				mask.SetPixel(1, 1, new Color(0f, 0f, 0f, Mathf.Lerp(0f, 1f, timePassed / duration)));
				mask.Apply();
				yield return null;
				timePassed += Time.deltaTime;
			}
		}

		mask.SetPixel(1, 1, new Color(0f, 0f, 0f, 1f));
		mask.Apply();
		var orgCameraOffset = SmoothFollow.Instance.targetOffset;
		var orgCameraDistance = SmoothFollow.Instance.distance;
		var orgCameraHight = SmoothFollow.Instance.height;
		// Mirrored positions: the server starts at +0.3 facing left and the client at -0.3 facing
		// right, with the camera offset on the opposite side.
		SmoothFollow.Instance.targetOffset.x = ((Network.isServer ? -1 : 1) * characterBornOffsetX);
		SmoothFollow.Instance.distance = 1f;
		SmoothFollow.Instance.height = 0.2f;
		TELRIRELFightingState.Instance.ResetPvpTime();

		var pc = TELRIRELMainController.Instance.MainPC;
		var bornPos = new Vector3((Network.isServer ? 1 : -1) * characterBornOffsetX, pc.transform.position.y, 0);
		pc.transform.position = bornPos;
		pc.GetComponent<CharController>().SetMoveDirection(Vector3.right * (Network.isServer ? -1 : 1));
		TELRIRELFightingState.Instance.Revive(pc.GetComponent<HealthController>().isDead);
		yield return new WaitForSeconds(0.5f);
		// Position is set again after the revive wait and synced, so both peers see the start
		// spot.
		pc.transform.position = bornPos;
		pc.SendMessage("SyncPosition", SendMessageOptions.DontRequireReceiver);

		TELRIRELFightingState.Instance.LockRoundTimer(true);
		TELRIRELFightingState.Instance.Timer = timeLimit;
		duration = 0.5f;
		{
			var timePassed = 0f;
			while (drawMask && (timePassed < duration)) {
				mask.SetPixel(1, 1, new Color(0f, 0f, 0f, Mathf.Lerp(1f, 0f, timePassed / duration)));
				mask.Apply();
				yield return null;
				timePassed += Time.deltaTime;
			}
		}

		mask.SetPixel(1, 1, new Color(0f, 0f, 0f, 0f));
		mask.Apply();
		yield return new WaitForSeconds(0.5f);
		var roundSFX = Instantiate(Resources.Load(string.Format("UILocal/SFX/fight_round_{0}", round))) as GameObject;
		roundSFX.transform.parent = TELRIRELMainController.Instance.UIHUDCamera.transform;
		roundSFX.transform.localScale = Vector3.one;
		roundSFX.transform.localPosition = new Vector3(0, 0, 250);
		GameSoundManager.Instance.PlayOneShot("Sound/UI/UI_round", null);
		yield return new WaitForSeconds(0.5f);
		GameSoundManager.Instance.PlayOneShot(string.Format("Sound/UI/UI_round{0}", round), null);
		yield return new WaitForSeconds(0.5f);
		if (TELRIRELMainController.Instance) {
			TELRIRELMainController.Instance.ShowRoundFightAni();
		}
		yield return new WaitForSeconds(0.5f);

		PauseController.Instance.PauseInput(false);
		TELRIRELFightingState.Instance.LockRoundTimer(false);
		TELRIRELFightingState.Instance.m_pHUDLevelInfo.TimeCountDown(true);
		drawMask = false;
		Destroy(koSFX);
		Destroy(roundSFX);
		SmoothFollow.Instance.distance = orgCameraDistance;
		SmoothFollow.Instance.height = orgCameraHight;
		{
			var timePassed = 0f;
			while (SmoothFollow.Instance.targetOffset != orgCameraOffset) {
				// The Lerp factor grows with time, so after 0.5 s it reaches 1, the offset equals
				// the original and the loop ends. At 0.25 s the factor is 0.5.
				SmoothFollow.Instance.targetOffset = Vector3.Lerp(SmoothFollow.Instance.targetOffset, orgCameraOffset, timePassed / duration);
				yield return null;
				timePassed += Time.deltaTime;
			}
		}
	}

	/// <summary>
	/// Shared by StartRound and _StartRound. It controls the frame-end mask drawing and cuts the
	/// fades short.
	/// </summary>
	private static bool drawMask;
}
