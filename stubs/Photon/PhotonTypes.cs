// Stand-in for Photon PUN 1 (plain stand-in of the game server, in process): the small types —
// PhotonPlayer, RoomInfo, Room, RoomOptions, TypedLobby, RaiseEventOptions, ReceiverGroup,
// PhotonTargets, PhotonMessageInfo, PunRPC, and the extensions the game calls. The game only sends
// to All, so ReceiverGroup and PhotonTargets have that one value.
// A Room reads its players, master and limit live from the server (PhotonServer); its
// customProperties is this client's cached copy, as in PUN.
using System;
using DictionaryEntry = System.Collections.DictionaryEntry;
using ExitGames.Client.Photon;
using UnityEngine;

public class PhotonPlayer
{
    public readonly bool isLocal;
    private string nickName;

    /// <summary>The server room this player is in (null outside).</summary>
    internal PhotonServer.ServerRoom room;

    internal PhotonPlayer(bool isLocal, int id, string nickName)
    {
        this.isLocal = isLocal;
        ID = id;
        this.nickName = nickName ?? "";
    }

    /// <summary>Actor number in the room (-1 for the local player outside a room).</summary>
    public int ID { get; internal set; }

    public string NickName
    {
        get { return nickName; }
        set { nickName = value ?? ""; }
    }

    public string name { get { return NickName; } }

    public bool isMasterClient
    {
        get
        {
            if (room != null)
            {
                return room.MasterId == ID;
            }
            return isLocal && PhotonNetwork.offlineMode;
        }
    }

    public override string ToString()
    {
        return "#" + ID.ToString("00") + " '" + nickName + "'";
    }
}

public class RoomInfo
{
    protected string nameField;
    protected int maxPlayersField;
    protected int playerCountField;
    protected Hashtable customPropertiesField = new Hashtable();

    /// <summary>Set for the room the local player is in: counts and flags are read from the server.</summary>
    internal PhotonServer.ServerRoom Live;

    /// <summary>Keeps the string keys of properties (the custom properties), as PUN does.</summary>
    public RoomInfo(string roomName, Hashtable properties)
    {
        nameField = roomName;
        if (properties != null)
        {
            foreach (DictionaryEntry entry in properties)
            {
                if (entry.Key is string)
                {
                    customPropertiesField[entry.Key] = entry.Value;
                }
            }
        }
    }

    /// <summary>A copy of the server's room as the lobby lists it (lobby properties only).</summary>
    internal RoomInfo(PhotonServer.ServerRoom room) : this(room.Name, room.LobbyView())
    {
        maxPlayersField = room.MaxPlayers;
        playerCountField = room.Players.Count;
    }

    public string name { get { return Live != null ? Live.Name : nameField; } }

    public int playerCount { get { return Live != null ? Live.Players.Count : playerCountField; } }

    public int maxPlayers { get { return Live != null ? Live.MaxPlayers : maxPlayersField; } }

    public Hashtable customProperties { get { return customPropertiesField; } }

    public override string ToString()
    {
        return "Room: '" + name + "' " + playerCount + "/" + maxPlayers + " " + customProperties;
    }
}

/// <summary>The room the local player is in (PhotonNetwork.room).</summary>
public class Room : RoomInfo
{
    internal Room(PhotonServer.ServerRoom live) : base(live.Name, live.Props)
    {
        Live = live;
    }

    /// <summary>
    /// Merges the string keys into the room's properties (a null value removes the key), here at
    /// once and on the server; every player then gets OnPhotonCustomRoomPropertiesChanged.
    /// </summary>
    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        if (propertiesToSet == null)
        {
            return;
        }
        Hashtable changes = (Hashtable)propertiesToSet.Clone();
        PhotonServer.Merge(customPropertiesField, changes);
        PhotonServer.SetRoomProperties(Live, changes, PhotonNetwork.player);
    }

    internal void MergeFromServer(Hashtable changes)
    {
        PhotonServer.Merge(customPropertiesField, changes);
    }
}

public class RoomOptions
{
    /// <summary>0 means no limit.</summary>
    public byte maxPlayers;
    public Hashtable customRoomProperties;
    /// <summary>Keys of customRoomProperties that the lobby's room list shows (and matchmaking filters on).</summary>
    public string[] customRoomPropertiesForLobby = new string[0];
}

public class TypedLobby
{
}

public enum ReceiverGroup
{
    All
}

public class RaiseEventOptions
{
    /// <summary>One shared instance, as in PUN.</summary>
    public static readonly RaiseEventOptions Default = new RaiseEventOptions();

    public ReceiverGroup Receivers;
}

public enum PhotonTargets
{
    All
}

public struct PhotonMessageInfo
{
    public readonly PhotonPlayer sender;
    public readonly double timestamp;
    public readonly PhotonView photonView;

    internal PhotonMessageInfo(PhotonPlayer sender, double timestamp, PhotonView view)
    {
        this.sender = sender;
        this.timestamp = timestamp;
        photonView = view;
    }

    public override string ToString()
    {
        return "[PhotonMessageInfo: Sender='" + sender + "' Timestamp=" + timestamp + "]";
    }
}

/// <summary>Marks a method that PhotonView.RPC may call.</summary>
[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

/// <summary>PUN's extension methods (also called as Extensions.X).</summary>
public static class Extensions
{
    public static bool Contains(this int[] target, int nr)
    {
        return target != null && Array.IndexOf(target, nr) >= 0;
    }

    public static bool AlmostEquals(this float target, float second, float floatDiff)
    {
        return Mathf.Abs(target - second) < floatDiff;
    }

    public static bool GetActive(this GameObject target)
    {
        return target.activeInHierarchy;
    }
}
