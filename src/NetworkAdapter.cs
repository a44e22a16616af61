/*
 * Relays Unity's built-in networking through a UDP proxy, so Unity only ever talks to local
 * loopback ports while the real traffic travels as proxy packets tagged with Guids. Most packets
 * sent to the proxy start with this instance's 16-byte Guid, followed either by a 16-byte target
 * Guid and the payload or by one control byte. InitializeServer opens a main socket, starts
 * Unity's server on a free port and sends a heartbeat every five seconds. Proxy data is then
 * unwrapped, given one loopback socket per remote Guid and handed to Unity, and replies travel
 * back the same way. Connect points Unity's client at a local socket that wraps or unwraps every
 * packet, and Disconnect tears everything down once either coroutine sees Unity's session end.
 */
using UnityEngine;
using System.Net;
using System.Net.Sockets;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;


public class NetworkAdapter : CDaemon<NetworkAdapter>
{
    static string _proxyIP = "203.0.113.10";
    public static string proxyIP 
    {
        get{ return _proxyIP; }
        set
        {
            // Parsing and re-formatting normalises the text; an invalid value throws here, so the
            // previous address is kept and only a red log line appears.
            try
            {
                _proxyIP = IPAddress.Parse(value).ToString();
            }
            catch(Exception e)
            {
                Debug.Log(string.Format("<color=red>{0}</color>", e.Message));
            }
        }
    }

    public static int   proxyPort = 50010;
    static string loopbackIP        = "127.0.0.1";
    /// <summary>
    /// Local Unity port that unwrapped traffic is delivered to: the server's listening port, or the
    /// client's own port when connecting.
    /// </summary>
    static int networkPort          = 0;

    static Guid? _guid = null;
    static public Guid guid
    { 
        // Created on first use and kept until Disconnect clears it, so one session keeps one
        // identity; InitializeServer may preset it.
        get { return _guid.HasValue ? _guid.Value : (_guid = Guid.NewGuid()).Value; }
    }


    static byte[] _guidBytes = null;
    static byte[] guidBytes
    {
        // Cached as the 16-byte header prefix, and cleared together with _guid so the next session
        // does not send a stale prefix.
        get{ return _guidBytes ?? (_guidBytes = guid.ToByteArray()); }
    }

    /// <summary>
    /// Main relay socket for the server or the client; callbacks stop their receive loop when it is
    /// null.
    /// </summary>
    static private UdpClient	socket              = null;
    /// <summary>
    /// Server only: one loopback socket per remote Guid, so Unity sees each remote client as a
    /// separate local port.
    /// </summary>
    static Dictionary<Guid, UdpClient> peers        = new Dictionary<Guid, UdpClient>();


    public static void Test()
    {
        var socket = new UdpClient();
        var data = System.Text.Encoding.UTF8.GetBytes("hello");
        // Frame: own Guid, a freshly generated target Guid, then the payload.
        data = guidBytes.Concat(Guid.NewGuid().ToByteArray()).Concat(data).ToArray();
        socket.Send(data, data.Length, proxyIP, proxyPort);
    }

    public static void Control(int code = 0)
    {
        var socket = new UdpClient();
        // A single raw byte with no Guid header.
        var data = new byte[]{(byte)code};
        socket.Send(data, data.Length, proxyIP, proxyPort);

    }

    /// <summary>
    /// GUIUtility.systemCopyBuffer is reached through reflection; in the editor the server copies
    /// its Guid here and Connect reads it back.
    /// </summary>
    static PropertyInfo clipBoardProperty =  typeof(GUIUtility).GetProperty("systemCopyBuffer", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static);
    static string clipBoard
    {
        get{ return (string)clipBoardProperty.GetValue(null, null); }
        set{ clipBoardProperty.SetValue(null, value, null); }
    }



    static NetworkPeerType peerType = NetworkPeerType.Disconnected;
    public static void Disconnect()
    {
        Network.Disconnect();

        if(socket != null)
        {
            // Own Guid plus control byte 0, the counterpart of the byte 1 heartbeat in
            // ServerRoutine.
            var data = guidBytes.Concat(new byte[]{0}).ToArray();
            socket.Send(data, data.Length, proxyIP, proxyPort);
            socket.Close();
            socket = null;
        }


        foreach(var p in peers)
            p.Value.Close();

        peers.Clear();

        // Because the Guid is forgotten here, InitializeServer must apply a custom Guid after
        // calling Disconnect.
        _guid = null;
        _guidBytes = null;
        peerType = NetworkPeerType.Disconnected;
        Network.useProxy = false;
    }

    static public int GetFreePort()
    {
        // Port 0 lets the OS choose an unused port, which is read back and released so Unity can
        // listen on it.
        UdpClient udpClient = new UdpClient(new IPEndPoint(IPAddress.Any, 0));
        int port = udpClient.GetPort();
        udpClient.Close();
        return port;
    }

    static bool IsFromProxy(IPEndPoint remoteEP)
    {
        IPAddress proxyAddress;
        // Only the address is compared; the sender's port is ignored.
        return IPAddress.TryParse(proxyIP, out proxyAddress) && proxyAddress.Equals(remoteEP.Address);
    }



    static public void InitializeServer(int connections = 1, string customGuid = null)
    {
        // Disconnect runs first because it resets the Guid; a malformed customGuid is logged and
        // the method returns with nothing started.
        Disconnect();

        if(customGuid != null)
        {
            try{ _guid = new Guid(customGuid); }
            catch(Exception e) { Debug.LogError(e.Message); return;}
        }

        socket = new UdpClient(new IPEndPoint(IPAddress.Any, 0));
        socket.BeginReceive(ServerCallback, null);
        // networkPort is stored so PeerCallback can tell Unity's packets from relayed ones.
        Network.InitializeServer(connections, networkPort = GetFreePort(), false);
        Instance.StartCoroutine(ServerRoutine());

        Debug.Log("GUID: " + NetworkAdapter.guid);

        if(Application.isEditor)
            clipBoard = NetworkAdapter.guid.ToString();
    }

    static IEnumerator ServerRoutine()
    {
        peerType = NetworkPeerType.Server;
        float timeToRefresh = 0;
        float interval = 5;

        while(Network.isServer)
        {

            // 讓 Server 在客戶端看的到
            if(Time.realtimeSinceStartup > timeToRefresh)
            {
                // timeToRefresh starts at 0, so the first heartbeat goes out on the first frame
                // and then every 5 seconds of real time.
                timeToRefresh = Time.realtimeSinceStartup + interval;
                var data    = guidBytes.Concat(new byte[]{1}).ToArray();
                socket.Send(data, data.Length, proxyIP, proxyPort);
            }

            yield return null;
        }
        
        Disconnect();
    }


    static void ServerCallback(IAsyncResult result)
    {
        if(socket == null)
            return;

        try
        {
            var remoteEP = new IPEndPoint(IPAddress.Any, 0);
            var data = socket.EndReceive(result, ref remoteEP);

            // 回傳到 Server
            if(IPAddress.IsLoopback(remoteEP.Address))
            {
                // Loopback packets come from a per-peer socket, found by matching its local port
                // to the sender port; unknown ports are dropped.
                var peer = peers.FirstOrDefault((x)=>x.Value.GetPort() == remoteEP.Port);
                if(peer.Value != null)
                {
                    data = guidBytes.Concat(peer.Key.ToByteArray()).Concat(data).ToArray();
                    socket.Send(data, data.Length, proxyIP, proxyPort);
                }
            }
            // 傳送到 Peer
            else if(data.Length > 32 && IsFromProxy(remoteEP))
            {
                // Proxy packets need more than the 32-byte header; the first 16 bytes key the
                // peer, and a 40-byte packet leaves an 8-byte payload after Skip(32).
                var guid = new Guid(data.Take(16).ToArray());
                // 產生一個對應 Peer 的 Socket
                if(!peers.ContainsKey(guid))
                {
                    // The socket itself is passed as AsyncState, so PeerCallback knows which
                    // socket fired.
                    var peer = new UdpClient(new IPEndPoint(IPAddress.Any, 0));
                    peers[guid] = peer;
                    // 用來配送到 Server
                    peer.BeginReceive(PeerCallback, peers[guid]);
                }

                data = data.Skip(32).ToArray();

                socket.Send(data, data.Length, loopbackIP, peers[guid].GetPort());
            }


        }
        catch(Exception e)
        {
            // After Disconnect closes the socket, EndReceive throws and returning here ends the
            // loop without re-arming.
            if(e is ObjectDisposedException || e is SocketException)
                return;

            Debug.LogException(e);
        }
        
        socket.BeginReceive(ServerCallback, result.AsyncState);
    }

    static void PeerCallback(IAsyncResult result)
    {
        var socket = result.AsyncState as UdpClient;
        if(socket == null)
            return;
        
        try
        {
            var remoteEP = new IPEndPoint(IPAddress.Any, 0);
            var data = socket.EndReceive(result, ref remoteEP);

            // Packets from Unity's server port go back to the main socket to be wrapped; anything
            // else is an unwrapped payload for Unity.
            if(remoteEP.Port == networkPort)
            {
                socket.Send(data, data.Length, loopbackIP, NetworkAdapter.socket.GetPort());
            }
            else
            {
                socket.Send(data, data.Length, loopbackIP, networkPort);
            }

        }
        catch(Exception e)
        {
            if(e is ObjectDisposedException || e is SocketException)
                return;

            Debug.LogException(e);
        }

        socket.BeginReceive(PeerCallback, result.AsyncState);
    }


    public static void Connect(string serverGuid = null)
    {
        // In the editor a null Guid falls back to the clipboard; a null or malformed string makes
        // the Guid constructor throw, and only a log entry follows.
        if(serverGuid == null && Application.isEditor)
            serverGuid = clipBoard;

        try{ Connect(new Guid(serverGuid)); }
        catch(Exception e) { Debug.LogException(e); }
    }

    public static void Connect(Guid serverGuid)
    {
        Disconnect();

        int localPort = GetFreePort();

        NetworkAdapter.socket = new UdpClient(localPort);

        // The server's Guid bytes ride along as AsyncState and become the target Guid in every
        // outgoing header.
        NetworkAdapter.socket.BeginReceive(ClientCallback, serverGuid.ToByteArray());

        // Unity's client connects to the relay socket's own port, so the socket sees Unity's
        // traffic as loopback packets.
        Network.Connect(loopbackIP, localPort);
        networkPort = Network.player.port;

        Instance.StartCoroutine(ClientRoutine());

        Debug.Log("Server GUID: " + serverGuid);
        Debug.Log("Cleint GUID: " + NetworkAdapter.guid);
    }

    static IEnumerator ClientRoutine()
    {
        peerType = NetworkPeerType.Connecting;

        float timeout = Time.realtimeSinceStartup + 30;
        // Waits up to 30 seconds; OnFailedToConnect ends the wait early by setting Disconnected.
        while(!Network.isClient && peerType == NetworkPeerType.Connecting && Time.realtimeSinceStartup < timeout)
            yield return null;
        
        // The state becomes Client even after a timeout or failure; Network.isClient is then
        // false, so the next loop exits and Disconnect runs.
        peerType = NetworkPeerType.Client;

        while(Network.isClient)
            yield return null;

        Disconnect();
    }

    static void ClientCallback(IAsyncResult result)
    {
        if(NetworkAdapter.socket == null)
            return;
        
        try
        {
            var remoteEP = new IPEndPoint(IPAddress.Any, 0);
            var data = NetworkAdapter.socket.EndReceive(result, ref remoteEP);
            
            // 回傳到 Server
            if(IPAddress.IsLoopback(remoteEP.Address))
            {
                data = guidBytes.Concat((byte[])result.AsyncState).Concat(data).ToArray();
                NetworkAdapter.socket.Send(data, data.Length, proxyIP, proxyPort);
            }
            // 回到 Client
            else if(IsFromProxy(remoteEP))
            {
                // The 32-byte header is dropped without checking its Guids or the packet length.
                data = data.Skip(32).ToArray();
                NetworkAdapter.socket.Send(data, data.Length, loopbackIP, networkPort);
            }
        }
        catch(Exception e)
        {
            if(e is ObjectDisposedException || e is SocketException)
                return;
            
            Debug.LogException(e);
        }

        NetworkAdapter.socket.BeginReceive(ClientCallback, result.AsyncState);
    }

    void OnFailedToConnect(NetworkConnectionError error)
    {
        peerType = NetworkPeerType.Disconnected;
    }

    void OnApplicationQuit()
    {
        // Sends the leave byte and closes the sockets if the app quits mid-session.
        if(peerType != NetworkPeerType.Disconnected)
            Disconnect();
    }
}

#region Extension
public static class UdpClientExt
{
    public static int GetPort(this UdpClient udpClient)
    {
        var localEndPoint = udpClient.Client.LocalEndPoint as IPEndPoint;

        // Returns 0 when the socket has no bound IP endpoint.
        return localEndPoint == null ? 0 : localEndPoint.Port;
    }
}
#endregion
