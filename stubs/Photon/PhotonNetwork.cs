// Stand-in for Photon PUN 1 (plain stand-in of the game server, in process): PhotonNetwork, the
// local client. Operations go to the in-process server (PhotonServer) and their answers come back
// on a following frame (see NetworkPump), as PUN callbacks sent as messages to every
// MonoBehaviour of the scene: OnConnectedToMaster, OnJoinedLobby, OnReceivedRoomListUpdate,
// OnJoinedRoom, OnPhotonCreateRoomFailed(object[]), OnPhotonJoinRoomFailed(object[]), OnLeftRoom,
// OnPhotonPlayerConnected(PhotonPlayer), OnPhotonPlayerDisconnected(PhotonPlayer),
// OnPhotonCustomRoomPropertiesChanged(Hashtable), OnDisconnectedFromPhoton, and
// OnPhotonInstantiate(PhotonMessageInfo) on instantiated objects.
// After leaving a room the client is back on the master server: OnConnectedToMaster again (or the
// lobby when autoJoinLobby). offlineMode: connected at once, without server; rooms are local, and
// Instantiate and RPCs run locally (also outside a room).
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using UnityEngine;

public static class PhotonNetwork
{
    internal enum ClientState { Disconnected, Connecting, OnMaster, Busy, InRoom }

    public delegate void EventCallback(byte eventCode, object content, int senderId);

    /// <summary>Called for every event raised in the room that reaches this client.</summary>
    public static EventCallback OnEventCall;

    public static bool autoJoinLobby = true;

    internal static ClientState state;
    internal static Room currentRoom;
    internal static bool lobby;
    private static bool offline;
    internal static readonly PhotonPlayer localPlayer = new PhotonPlayer(true, -1, "");

    public static PhotonPlayer player { get { return localPlayer; } }

    public static string playerName
    {
        get { return localPlayer.NickName; }
        set { localPlayer.NickName = value; }
    }

    public static bool connected
    {
        get { return offline || (state != ClientState.Disconnected && state != ClientState.Connecting); }
    }

    /// <summary>Connected and no operation under way (on the master server or in a room).</summary>
    public static bool connectedAndReady
    {
        get { return offline || state == ClientState.OnMaster || state == ClientState.InRoom; }
    }

    public static bool insideLobby { get { return lobby; } }

    public static bool inRoom { get { return currentRoom != null; } }

    public static Room room { get { return currentRoom; } }

    public static bool isMasterClient { get { return localPlayer.isMasterClient; } }

    public static PhotonPlayer[] otherPlayers
    {
        get { return currentRoom != null ? currentRoom.Live.Players.FindAll(p => !p.isLocal).ToArray() : new PhotonPlayer[0]; }
    }

    /// <summary>Server time in seconds (millisecond steps), the same for every player; it follows the engine clock.</summary>
    public static double time
    {
        get { return Math.Floor(Time.realtimeSinceStartup * 1000.0) / 1000.0; }
    }

    public static bool offlineMode
    {
        get { return offline; }
        set
        {
            if (value == offline)
            {
                return;
            }
            if (value && state != ClientState.Disconnected)
            {
                Debug.LogError("PhotonNetwork: can't start offline mode while connected.");
                return;
            }
            offline = value;
            PhotonServer.LeaveOfflineRoom();
            if (offline)
            {
                PhotonServer.Post(() => PhotonServer.Broadcast("OnConnectedToMaster", null));
            }
        }
    }

    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (offline || state != ClientState.Disconnected)
        {
            Debug.LogWarning("PhotonNetwork.ConnectUsingSettings: already connected or offline.");
            return false;
        }
        state = ClientState.Connecting;
        PhotonServer.Post(PhotonServer.CompleteConnect);
        return true;
    }

    public static void Disconnect()
    {
        if (offline)
        {
            offlineMode = false;
            return;
        }
        if (state != ClientState.Disconnected)
        {
            PhotonServer.DropLocal();
        }
    }

    public static bool JoinLobby()
    {
        if (!CanOperate("JoinLobby") || offline)
        {
            return false;
        }
        if (lobby)
        {
            return false;
        }
        state = ClientState.Busy;
        PhotonServer.Post(PhotonServer.EnterLobby);
        return true;
    }

    /// <summary>The lobby's room list (only while in the lobby); each entry shows the lobby properties only.</summary>
    public static RoomInfo[] GetRoomList()
    {
        return lobby ? PhotonServer.LobbyList() : new RoomInfo[0];
    }

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if (!CanOperate("CreateRoom"))
        {
            return false;
        }
        if (string.IsNullOrEmpty(roomName))
        {
            roomName = Guid.NewGuid().ToString();
        }
        RoomOptions options = roomOptions ?? new RoomOptions();
        return Start(() => PhotonServer.CreateRoomNow(roomName, options));
    }

    public static bool JoinRoom(string roomName)
    {
        if (!CanOperate("JoinRoom"))
        {
            return false;
        }
        if (offline)
        {
            return Start(() => PhotonServer.CreateRoomNow(roomName, new RoomOptions()));
        }
        return Start(() => PhotonServer.JoinRoomNow(roomName));
    }

    public static bool LeaveRoom()
    {
        if (currentRoom == null || state != ClientState.InRoom)
        {
            Debug.LogWarning("PhotonNetwork.LeaveRoom() called while not in a room.");
            return false;
        }
        state = ClientState.Busy;
        PhotonServer.Post(PhotonServer.LeaveRoomNow);
        return true;
    }

    /// <summary>
    /// Sends an event to every player in the room (ReceiverGroup.All), this client too, through the
    /// server. What reaches the remote players is logged in PhotonServer.SentEvents.
    /// </summary>
    public static bool RaiseEvent(byte eventCode, object eventContent, bool sendReliable, RaiseEventOptions options)
    {
        if (currentRoom == null || eventCode >= 200)
        {
            Debug.LogError("PhotonNetwork.RaiseEvent(" + eventCode + ") failed: not in a room, or code 200 and up.");
            return false;
        }
        PhotonServer.SendEvent(eventCode, eventContent);
        return true;
    }

    /// <summary>
    /// Makes a networked copy of Resources prefab prefabName (it needs a PhotonView), owned by this
    /// player, with new view ids; OnPhotonInstantiate is sent to it.
    /// </summary>
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group)
    {
        if (currentRoom == null && !offline)
        {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room.");
            return null;
        }
        return PhotonServer.InstantiateFor(localPlayer, prefabName, position, rotation);
    }

    /// <summary>A free view id of this player (actor number * 1000 + n; 0 * 1000 + n outside a room).</summary>
    public static int AllocateViewID()
    {
        return PhotonServer.AllocateViewID(localPlayer.ID);
    }

    private static bool CanOperate(string operation)
    {
        if (offline)
        {
            if (currentRoom != null)
            {
                Debug.LogError("PhotonNetwork." + operation + ": already in an offline room.");
                return false;
            }
            return true;
        }
        if (state != ClientState.OnMaster)
        {
            Debug.LogError("PhotonNetwork." + operation + " is only possible when connected to the master server and not in a room (state: " + state + ").");
            return false;
        }
        return true;
    }

    private static bool Start(Action operation)
    {
        if (!offline)
        {
            state = ClientState.Busy;
        }
        PhotonServer.Post(operation);
        return true;
    }
}
