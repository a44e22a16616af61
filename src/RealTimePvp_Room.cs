/*
 * Represents one advertised PvP host. Room wraps Unity's HostData, starts a ping to its first
 * address, and reads the owner player from the JSON held in the host comment. ToString reports the
 * ping, the creation time, the host data and the owner as one JSON object. HostDataHelper converts
 * HostData to and from JSON with the same ten field names, so text written by ToJson can be read
 * back by JsonToHostData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Room
{
    private DateTime updatedDataTime;

    public Room(HostData hostData)
    {
        this.hostData = hostData;
        // Requires at least one address in hostData.ip; the ping runs on its own, and ToString
        // shows its result once it is done.
        this.ping     = new Ping(hostData.ip[0]);

        // Parse Owner
        CJsonValue json  = CJsonValue.Parse(hostData.comment);
        object     owner = json.Get("owner");
        // A comment without an "owner" key leaves owner null, and ToString then writes a null
        // owner.
        if (owner != null)
        {
            // The parsed owner object is serialized back into a JSON string because Pvp.Player
            // reads from JSON text.
            this.owner = new Pvp.Player().FromJson(MiniJSON.Json.Serialize(owner));
        }

        // Init Value
        this.updatedTime    = Time.realtimeSinceStartup;
        this.updatedDataTime = DateTime.Now;
    }

    public HostData hostData { get; private set; }

    public Ping ping { get; private set; }

    public Pvp.Player owner { get; private set; }

    public float updatedTime;

    public string id
    {
        get
        {
            return this.hostData.guid;
        }
    }

    public override string ToString()
    {
        // The ping shows "-" while pending, "<1ms" below 1, and otherwise a value such as "23ms".
        // Host data and owner are parsed back into objects so they nest as JSON rather than as
        // quoted strings.
        return MiniJSON.Json.Serialize(new Dictionary<string, object>()
        {
            { "ping", (this.ping.isDone ? (this.ping.time < 1 ? "<1ms" : this.ping.time.ToString("#ms")) : "-") },
            { "updatedTime" , this.updatedDataTime },
            { "hostData"    , MiniJSON.Json.Deserialize(this.hostData.ToJson()) },
            { "owner"       , (this.owner != null ? MiniJSON.Json.Deserialize(this.owner.ToJson()) : null) },
        });
    }
}

public static class HostDataHelper
{
    /// <summary>
    /// The ip array is copied into a list so the serializer writes it as a JSON array.
    /// </summary>
    public static string ToJson(this HostData hostData)
    {
        return MiniJSON.Json.Serialize(new Dictionary<string, object>
        {
            { "comment"         , hostData.comment          },
            { "connectedPlayers", hostData.connectedPlayers },
            { "gameName"        , hostData.gameName         },
            { "gameType"        , hostData.gameType         },
            { "guid"            , hostData.guid             },
            { "ip"              , hostData.ip.ToList()          },
            { "passwordProtected", hostData.passwordProtected   },
            { "playerLimit"     , hostData.playerLimit      },
            { "port"            , hostData.port             },
            { "useNat"          , hostData.useNat           },
        });
    }

    /// <summary>
    /// Returns null for null or empty input. The "ip" entry must be a JSON list, and each of its
    /// elements is turned into a string.
    /// </summary>
    public static HostData JsonToHostData(string json)
    {
        if (string.IsNullOrEmpty(json))
            return null;

        CJsonValue cJsonValue = CJsonValue.Parse(json);

        return new HostData()
        {
            comment             = cJsonValue.Get<string>("comment"),
            connectedPlayers    = cJsonValue.Get<int>("connectedPlayers"),
            gameName            = cJsonValue.Get<string>("gameName"),
            gameType            = cJsonValue.Get<string>("gameType"),
            guid                = cJsonValue.Get<string>("guid"),
            ip                  = (cJsonValue.Get("ip") as List<object>).Select(x => x.ToString()).ToArray(),
            passwordProtected   = cJsonValue.Get<bool>("passwordProtected"),
            playerLimit         = cJsonValue.Get<int>("playerLimit"),
            port                = cJsonValue.Get<int>("port"),
            useNat              = cJsonValue.Get<bool>("useNat"),
        };
    }
}
