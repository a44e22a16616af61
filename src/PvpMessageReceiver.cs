using UnityEngine;
using MiniJSON;
using System.Collections.Generic;

/// <summary>
/// Sits on a local character that has a network twin (see PvpNetworkView) and relays the
/// character messages the twin must replay to the other peer through the sync object's
/// "SendSyncMessage" RPC, together with the character's position and facing.
/// </summary>
public class PvpMessageReceiver : MonoBehaviour
{
    /// <summary>
    /// The sync object (with the network view) this character is parented to.
    /// </summary>
    public GameObject syncObj;

    /// <summary>
    /// Tells the other peer whether this character is active.
    /// </summary>
    public void SyncActive()
    {
        Send("SyncActive", Json.Serialize(new List<object> { gameObject.activeSelf }));
    }

    void DidInStage()
    {
        Send("DidInStage", "[]");
    }

    void DidRevive()
    {
        Send("DidRevive", "[]");
    }

    void PlayAttack(int id)
    {
        Send("PlayAttack", Json.Serialize(new List<object> { id }));
    }

    void OnHurtWithEvent(CHurtInfo hurt_info)
    {
        // A hit that itself came over the network is not sent back.
        if (hurt_info == null || hurt_info.fromNetwork)
            return;

        Send("OnHurtWithEvent", hurt_info.JsonDump());
    }

    void Send(string methodName, string json)
    {
        if (!syncObj || Network.peerType == NetworkPeerType.Disconnected)
            return;

        NetworkView view = syncObj.networkView;
        if (!view || !view.isMine)
            return;

        view.RPC("SendSyncMessage", RPCMode.Others, methodName, transform.position, transform.forward, json);
    }
}
