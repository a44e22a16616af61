/*
 * Runs the peer-to-peer multiplayer lobby on Unity's legacy networking: it polls a master server
 * for hosts, starts a server and registers it, and connects to a host by list entry, address or
 * GUID. Awake wires console commands and a log watcher. Update refreshes the host list while
 * disconnected. Unity's network callbacks update the shared state: lastHost, guiHandler and
 * connecting. A failed join falls back from direct connect to facilitator GUID to proxy. Once the
 * peer is server or client, SyncFighters hooks character creation so spawned fighters get network
 * views. OnGUI draws a debug lobby only when test is on, with guiHandler drawing one modal overlay
 * on top.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;

public class NetworkController : MonoBehaviour
{
    /// <summary>
    /// gameType filters master server list requests and registrations, and refreshTime is the
    /// number of real-time seconds between automatic list refreshes.
    /// </summary>
    public static string gameType = "kfpvp";
    public static string defaultIp = "127.0.0.1";
    public static int defaultPort = 25000;
    public static float refreshTime = 10;

    static string address = defaultIp;
    /// <summary>
    /// Starting at minus refreshTime makes the first Update refresh at once: at 0.5 s, 0.5 - (-10)
    /// = 10.5 is greater than 10.
    /// </summary>
    float lastUpdateTime = -refreshTime;
    List<HostData> hostList = new List<HostData>();
    /// <summary>
    /// Parallel to hostList by index, and both are rebuilt together when a host list arrives.
    /// </summary>
    List<Ping> hostPing = new List<Ping>();

    /// <summary>
    /// Kept from ConnectToServer so OnFailedToConnect can retry the same host by other routes, and
    /// cleared on success or when routes run out.
    /// </summary>
    HostData lastHost;
    /// <summary>
    /// Static text buffer shared by the open prompt's text field and its OK callback.
    /// </summary>
    static string input;
    Rect windowRect = new Rect(10, 10, 300, 100);
    Texture2D background;
    /// <summary>
    /// The current modal overlay, or null when there is none, invoked at the end of OnGUI so it
    /// draws above the lobby.
    /// </summary>
    Action guiHandler;
    Matrix4x4 guiMatrix = Matrix4x4.identity;
    public bool test;

    public static bool debug;
    public static bool printHostList;
    public static bool detail;
    public static string gameName = "New Game";
    public static bool pvp = false;
    public static bool forceProxy = false;
    public static bool allowNat = false;
    public bool registerHost = true;

    /// <summary>
    /// JSON text placed under "option" in the registered host comment, then reset to null after one
    /// registration.
    /// </summary>
    public static string registerHostOption;

    public IList<HostData> hostDataList
    {
        get { return hostList.AsReadOnly(); }
    }

    public static NetworkController Instance { get; private set; }

    public Matrix4x4 GuiMatrix
    {
        get { return guiMatrix; }
    }

    public bool connecting { get; set; }

    void Awake()
    {
        Instance = this;
        Network.natFacilitatorIP = "203.0.113.10";
        Network.natFacilitatorPort = 50005;
        Network.proxyIP = "203.0.113.10";
        Network.proxyPort = 10746;
        // A 1x1 half-transparent black texture, stretched over the whole screen behind modal
        // windows.
        background = new Texture2D(1, 1);
        background.SetPixel(0, 0, new Color(0, 0, 0, 0.5f));
        background.Apply();

        CommandLine.commandHandler += CommandHandler;
        CommandLine.logHandler += LogHandler;
    }

    /// <summary>
    /// Returns true when the console command belongs to this class, and false so other handlers may
    /// try it.
    /// </summary>
    bool CommandHandler(string[] cmd)
    {
        switch (cmd[0].ToLower())
        {
            case "listhost":
                printHostList = true;
                WebService.MasterServer.ClearHostList();
                // Any extra words are joined with spaces and used as the game type, so "listhost
                // my game" requests "my game".
                WebService.MasterServer.RequestHostList(cmd.Length > 1 ? string.Join(" ", cmd.Skip(1).ToArray()) : gameType);
                Debug.Log("requesting host list...");
                // With no live instance, a temporary "temp" object is made to receive the list
                // event. Its lastUpdateTime is set to now so its Update does not send a second
                // request right away.
                if (!Instance)
                    new GameObject("temp", typeof(NetworkController)).GetComponent<NetworkController>().lastUpdateTime = Time.realtimeSinceStartup;
                break;

            case "initserver":
                // The optional third argument turns on PvP when it is "true", "1" or "t" in any
                // case, so "initserver Arena T" starts a PvP server.
                InitializeServer(cmd.Length > 1 ? cmd[1] : gameName, cmd.Length > 2 ? new[] { "true", "1", "t" }.Contains(cmd[2].ToLower()) : false);
                break;

            case "nettest":
                Debug.Log(string.Format("NetworkController test {0}", (test = !test) ? "on" : "off"));
                break;

            case "netdebug":
                Debug.Log(string.Format("NetworkController debug {0}", (debug = !debug) ? "on" : "off"));
                break;

            default:
                return false;
        }

        return true;
    }

    void LogHandler(string logString, string stackTrace, LogType logType)
    {
        if (logType == LogType.Error && false)
            return;
        // A logged incoming NAT punchthrough attempt is treated as a failed connect one frame
        // later, which drives the fallback chain in OnFailedToConnect.
        if (logType == LogType.Log && logString.StartsWith("Receiving NAT punchthrough attempt from target"))
        {
            CDaemon.CallAfterOneFrame(() => OnFailedToConnect(NetworkConnectionError.NATPunchthroughFailed));
        }
    }

    void OnDestroy()
    {
        CommandLine.logHandler -= LogHandler;
        // Tears down the master server registration, the connection and the fighter hooks before
        // the controller goes away.
        WebService.MasterServer.UnregisterHost();
        WebService.MasterServer.ClearHostList();
        Network.Disconnect();
        SyncFighters(false);
        if (Instance == this)
            Instance = null;
    }

    /// <summary>
    /// While this peer is in a network game, each fighter it makes (hero, monster, summon) is put under a
    /// network sync object (PvpNetworkView) that makes its twin on the other peers.
    /// </summary>
    static void SyncFighters(bool connected)
    {
        // Handlers are removed before being re-added, so repeated calls with true never subscribe
        // twice, and removing a delegate that is not subscribed does nothing.
        CharacterMaker.onPlayerCreated -= PvpNetworkView.CreateLocalPlayer;
        CharacterMaker.onNpcCreated -= PvpNetworkView.CreateLocalNpc;
        CharacterMaker.onNpcReset -= PvpNetworkView.ResetLocalNpc;
        CharacterMaker.onSummonCreated -= PvpNetworkView.CreateLocalSummon;
        if (connected)
        {
            CharacterMaker.onPlayerCreated += PvpNetworkView.CreateLocalPlayer;
            CharacterMaker.onNpcCreated += PvpNetworkView.CreateLocalNpc;
            CharacterMaker.onNpcReset += PvpNetworkView.ResetLocalNpc;
            CharacterMaker.onSummonCreated += PvpNetworkView.CreateLocalSummon;
        }
    }

    void Start()
    {
        var scale = CommandLineUI.GuiScale;
        // Scales GUI only on x and y, and the modal blockers reset this matrix to cover the real
        // screen.
        guiMatrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(scale, scale, 1));
    }

    void Update()
    {
        // Polls only while disconnected, so a running game sends no list requests.
        if (Network.peerType == NetworkPeerType.Disconnected && Time.realtimeSinceStartup - lastUpdateTime > refreshTime)
        {
            lastUpdateTime = Time.realtimeSinceStartup;
            WebService.MasterServer.ClearHostList();
            WebService.MasterServer.RequestHostList(gameType);
        }
    }

    public void InitializeServer(string gameName, bool pvp, int connections = 15, int port = 25000)
    {
        NetworkController.gameName = gameName;
        NetworkController.pvp = pvp;
        // First works out whether a proxy is needed, with no public address or on mobile data.
        Network.useProxy = !Network.HavePublicAddress() || Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork;
        // The final flag is allowNat && (needed || forceProxy), and it is stored and passed in one
        // step: with allowNat false no proxy is used, and with allowNat true a public Wi-Fi host
        // uses one only if forceProxy is set.
        Network.InitializeServer(connections, port, Network.useProxy = allowNat && (Network.useProxy || forceProxy));
        Debug.Log(string.Format("Initialize server named \"{0}\" in {1} mode", gameName, pvp ? "PvP" : "PvE"));
    }

    public void ConnectToServer(HostData hostData)
    {
        connecting = true;
        // Remembers the host before connecting so a failure can retry it.
        Network.Connect(lastHost = hostData);
    }

    void OnGUI()
    {
        // The lobby GUI is debug-only and shows just while the nettest toggle is on.
        if (!test)
            return;

        GUI.matrix = guiMatrix;

        // main title
        if (Network.peerType == NetworkPeerType.Disconnected)
        {
            if (GUILayout.Button("Create a Game", GUILayout.Width(120)))
            {
                Prompt("Enter your game name and type",
                    gameName,
                    input => InitializeServer(input, pvp),
                    delegate
                    {
                        GUILayout.Space(5);
                        GUILayout.BeginHorizontal();
                        if (GUILayout.Toggle(!pvp, " PvE"))
                            pvp = false;
                        if (GUILayout.Toggle(pvp, " PvP"))
                            pvp = true;
                        GUILayout.EndHorizontal();
                    });
            }

            if (GUILayout.Button("Join a Game", GUILayout.Width(120)))
                Prompt("Enter IP address or GUID", address, ConnectToAddress);

            OnHostListGUI();
        }
        else
        {
            GUILayout.BeginHorizontal();
            if (GUILayout.Button("Exit", GUILayout.Width(100)))
            {
                WebService.MasterServer.UnregisterHost();
                Network.Disconnect();
            }

            if (GUILayout.Button(detail ? "<< Less" : "More >>", GUILayout.Width(100)))
                detail = !detail;

            GUILayout.EndHorizontal();

            if (detail)
            {
                GUILayout.BeginVertical("box");
                {
                    OnNetworkPlayerGUI(Network.player);

                    foreach (var player in Network.connections)
                        OnNetworkPlayerGUI(player);
                }
                GUILayout.EndVertical();
            }
        }

        if (guiHandler != null)
            guiHandler();
    }

    void Prompt(string title, string defaultValue, Action<string> callback, Action customGui = null)
    {
        input = defaultValue;
        // Replaces any open overlay. The callback runs one frame later through CDaemon, so it acts
        // outside the GUI event. Enter or Escape on KeyUp work like OK or Cancel.
        guiHandler = () =>
        {
            windowRect = GUI.ModalWindow(0, windowRect, id =>
            {
                GUILayout.Space(10);
                input = GUILayout.TextField(input);
                if (customGui != null)
                    customGui();
                GUILayout.Space(10);

                GUILayout.BeginHorizontal();
                bool hasEvent = Event.current.type == EventType.KeyUp;
                if (GUILayout.Button("OK") || hasEvent && Event.current.keyCode == KeyCode.Return)
                {
                    guiHandler = null;
                    if (callback != null)
                        CDaemon.CallAfterOneFrame(() => callback(input));
                }
                GUILayout.Space(20);
                if (GUILayout.Button("Cancel") || hasEvent && Event.current.keyCode == KeyCode.Escape)
                {
                    guiHandler = null;
                }
                GUILayout.EndHorizontal();

                if (Event.current.type == EventType.Repaint)
                    windowRect.yMax = GUILayoutUtility.GetLastRect().yMax + 20;
            }, title);

            // window blocker
            GUI.matrix = Matrix4x4.identity;
            GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), background);
        };
    }

    void OnNetworkPlayerGUI(NetworkPlayer player)
    {
        GUILayout.BeginHorizontal();
        GUILayout.Space(5);

        GUILayout.Label(string.Format("{0}:{1}", player.ipAddress, player.port), GUILayout.Width(160));
        // The server and the local player show the GUID, and other peers show their external
        // endpoint instead.
        if (Network.isServer || player == Network.player)
            GUILayout.Label(string.Format("GUID: {0}", player.guid), GUILayout.Width(200));
        else
            GUILayout.Label(string.Format("{0}:{1}", player.externalIP, player.externalPort), GUILayout.Width(200));

        if (player == Network.player)
            GUILayout.Label(Network.isServer ? "Server" : "Client", GUILayout.Width(60));
        else
        {
            GUILayout.Label(string.Format("{0} ms", Network.GetAveragePing(player)), GUILayout.Width(60));
            if (Network.isServer && GUILayout.Button("Kick", GUILayout.Width(60)))
                Network.CloseConnection(player, true);
        }

        GUILayout.EndHorizontal();
    }

    void OnHostListGUI()
    {
        if (hostList.Count == 0)
            return;

        GUILayout.BeginVertical("box");
        GUILayout.Space(5);

        var index = 0;
        foreach (var hostData in hostList)
        {
            // Indexes hostPing in the same order as hostList, since both lists were filled
            // together.
            var ping = hostPing[index++];
            // The host comment is the JSON built in OnServerInitialized.
            var pvp = CJsonValue.Parse(hostData.comment).Get<bool>("pvp");

            GUILayout.BeginHorizontal();
            GUILayout.Label(string.Format("<b>{0}</b> ({1})", hostData.gameName, pvp ? "PvP" : "PvE"));
            GUILayout.Space(10);

            GUILayout.FlexibleSpace();
            GUILayout.Label(string.Format("{0}/{1}", hostData.connectedPlayers, hostData.playerLimit), GUILayout.Width(50));
            GUILayout.Label(string.Format("{0}:{1}", hostData.ip[0], hostData.port), GUILayout.Width(160));
            // Shows "-" until the ping finishes, and times under 1 ms as "<1 ms".
            GUILayout.Label(ping.isDone ? (ping.time < 1 ? "<1 ms" : ping.time.ToString("# ms")) : "-", GUILayout.Width(50));

            // The "proxy" value is "host:port" when the server used a proxy and empty otherwise,
            // so splitting the empty string gives one part and hides the Proxy button.
            var proxy = CJsonValue.Parse(hostData.comment).Get<string>("proxy").Split(':');

            bool join = !Network.isServer && GUILayout.Button("Join", GUILayout.Width(60));
            bool connectProxy = !Network.isServer && proxy.Length == 2 && GUILayout.Button("Proxy", GUILayout.Width(60));
            if (join || connectProxy)
            {
                // Clients connect without the proxy flag, and the proxy route passes its address
                // and port explicitly.
                Network.useProxy = false;
                Debug.Log(string.Format("Connecting via {0}...", join ? "HostData" : "proxy"));

                if (join)
                    ConnectToServer(hostData);
                else
                    Network.Connect(proxy[0], Convert.ToInt32(proxy[1]), Network.proxyPassword);

                guiHandler = () =>
                {
                    // Shows zero to three dots from whole seconds mod 4, so at 6.7 s there are two
                    // dots.
                    var ellipsis = string.Empty.PadLeft((int)Time.realtimeSinceStartup % 4, '.');
                    GUI.ModalWindow(0, windowRect, id =>
                    {
                        GUILayout.Label(string.Format("\tConnecting {0}", ellipsis));
                        var current = Event.current;
                        if (GUILayout.Button("Cancel") || current.type == EventType.KeyUp && current.keyCode == KeyCode.Escape)
                        {
                            Network.Disconnect();
                            guiHandler = null;
                        }

                        if (current.type == EventType.Repaint)
                            windowRect.yMax = GUILayoutUtility.GetLastRect().yMax + 20;
                    }, string.Empty);
                    // window blocker
                    GUI.matrix = Matrix4x4.identity;
                    GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), background);
                };
            }
            GUILayout.EndHorizontal();
            GUILayout.Space(5);
        }

        GUILayout.EndVertical();
    }

    void OnServerInitialized(NetworkPlayer player)
    {
        // Fills the host comment that clients read: the pvp flag, the proxy endpoint (empty when
        // the proxy is off), the adapter GUID, the UDP proxy settings and the one-shot option.
        guiHandler = null;
        var comment = new Dictionary<string, object>
        {
            { "pvp", pvp },
            { "proxy", string.Format(Network.useProxy ? "{0}:{1}" : string.Empty, player.ipAddress, player.port) },
            { "guid", NetworkAdapter.guid.ToString() },
            { "udpProxyIP", NetworkAdapter.proxyIP },
            { "udpProxyPort", NetworkAdapter.proxyPort },
            { "option", Json.Deserialize(registerHostOption) }
        };
        registerHostOption = null;
        // With registerHost false the server runs unlisted, joinable only by address or GUID.
        if (registerHost)
            WebService.MasterServer.RegisterHost(gameType, gameName, Json.Serialize(comment), allowNat);
        SyncFighters(true);
    }

    void OnConnectedToServer()
    {
        Debug.Log("Connected to server");
        guiHandler = null;
        lastHost = null;
        // On success the retry state is cleared and fighters start syncing.
        connecting = false;
        SyncFighters(true);
    }

    void OnDisconnectedFromServer(NetworkDisconnection info)
    {
        Debug.Log(string.Format("Disconnected from server: {0}", info));
        guiHandler = null;
        lastHost = null;
        SyncFighters(false);
    }

    void OnPlayerDisconnected(NetworkPlayer player)
    {
        Debug.Log(string.Format("Clean up after player {0} disconnected", player));
        // Drops the leaving player's buffered RPCs and the objects it instantiated over the
        // network.
        Network.RemoveRPCs(player);
        Network.DestroyPlayerObjects(player);
    }

    void OnFailedToConnect(NetworkConnectionError error)
    {
        Debug.Log(string.Format("NetworkConnectionError: {0}", error));
        // The fallback chain runs in order: direct connect, then facilitator GUID, then the proxy
        // from the host comment. Each route's field is emptied once tried, so later failures move
        // on, and the overlay closes only when no route is left.
        if (lastHost != null && error != NetworkConnectionError.NoError)
        {
            var proxy = new CJsonValue(lastHost.comment).Get<string>("proxy", string.Empty).Split(':');
            if (!string.IsNullOrEmpty(lastHost.guid))
            {
                Debug.Log("Connecting via GUID (facilitator)...");
                Network.Connect(lastHost.guid);
                lastHost.guid = string.Empty;
            }
            else if (proxy.Length == 2)
            {
                Debug.Log("Connecting via proxy...");
                Network.Connect(proxy[0], Convert.ToInt32(proxy[1]), Network.proxyPassword);
                lastHost.comment = string.Empty;
            }
            else
            {
                lastHost = null;
                guiHandler = null;
            }
        }
        else
        {
            guiHandler = null;
        }
        // Cleared even while a retry connect is still in flight.
        connecting = false;
    }

    void OnFailedToConnectToMasterServer(NetworkConnectionError error)
    {
        Debug.Log(string.Format("MasterServer NetworkConnectionError: {0}", error));
    }

    void OnMasterServerEvent(MasterServerEvent msEvent)
    {
        if (debug)
            Debug.Log(string.Format("MasterServerEvent: {0}", msEvent));

        if (msEvent == MasterServerEvent.HostListReceived)
        {
            // The host list and its pings are replaced together to keep the indexes aligned.
            hostList = WebService.MasterServer.PollHostList().ToList();

            hostPing.Clear();
            foreach (var hostData in hostList)
                hostPing.Add(new Ping(hostData.ip[0]));

            if (printHostList)
            {
                printHostList = false;
                // Printing waits 2 seconds so the pings have time to finish, and the temporary
                // listhost object destroys itself afterwards.
                CDaemon.DelayCall(2, () =>
                {
                    var index = 0;
                    var output = new StringBuilder();
                    foreach (var hostData in WebService.MasterServer.PollHostList())
                    {
                        var ping = hostPing[index++];
                        output.AppendFormat("<b>{0}</b> ({6}) {1}/{2} [{3}]:{4} {5}\n", hostData.gameName, hostData.connectedPlayers, hostData.playerLimit, string.Join(", ", hostData.ip), hostData.port, ping.isDone ? (ping.time < 1 ? "<1ms" : ping.time.ToString("#ms")) : "-", hostData.comment);
                    }
                    Debug.Log(output.Length == 0 ? "No game hosts found" : output.ToString());

                    if (name == "temp")
                        Destroy(gameObject);
                });
            }
        }
    }

    void ConnectToAddress(string input)
    {
        address = input;
        // Input with a dot is treated as an IP with an optional ":port", so "a.b:7777" goes to a.b
        // port 7777 and "a.b" uses defaultPort 25000. Other input is passed on as a GUID.
        if (address.Contains('.'))
        {
            int port = address.Contains(':') ? Convert.ToInt32(address.Split(':')[1]) : defaultPort;
            Network.Connect(address.Split(':')[0], port);
        }
        else
        {
            Network.Connect(address);
        }

        guiHandler = null;
    }
}
