using System;
using UnityEngine;

/// <summary>
/// Photon connection and room layer. It receives the PUN callbacks as messages, raises the
/// connection and room events, and leaves the matchmaking rules to the subclass through the
/// protected hooks.
/// </summary>
public abstract class ConnectionManager<T> : Singleton<T> where T : MonoBehaviour
{
    /// <summary>
    /// Seconds a player waits for a paused or lost partner before the session ends.
    /// </summary>
    public static float ConnectionTimeOut = 30f;

    public static bool IsConnected
    {
        get { return PhotonNetwork.connected; }
    }

    public byte MaxPlayersPerRoom = 2;

    public bool IsInRoom
    {
        get { return PhotonNetwork.inRoom; }
    }

    /// <summary>
    /// Raised once per lobby join, when the lobby's room list has arrived.
    /// </summary>
    public event Action OnConnectionReady;

    /// <summary>
    /// Raised when the connection is lost or could not be made.
    /// </summary>
    public event Action OnDisconnect;

    /// <summary>
    /// Raised when this player joined a room, and (through PlayerConnected) when another player
    /// joined it.
    /// </summary>
    public event Action OnGameJoined;

    public event Action<PhotonPlayer> OnPlayerDisconnected;

    /// <summary>
    /// Set on joining the lobby, cleared when the first room list then arrives.
    /// </summary>
    private bool waitingForRoomList = false;

    /// <summary>
    /// Connects under the player's name, with the build version as game version so only players
    /// of the same build meet. The lobby is joined by Connected.
    /// </summary>
    public void ConnectToServer()
    {
        if (PhotonNetwork.connected)
        {
            return;
        }
        Logger.Log("ConnectionManager: connecting to Photon", Logger.LogMessageType.Normal);
        PhotonNetwork.autoJoinLobby = false;
        PhotonNetwork.playerName = Preferences.PlayerName;
        PhotonNetwork.ConnectUsingSettings(BuildProperties.BuildVersion);
    }

    public void CreateGame(string roomName)
    {
        Logger.Log("ConnectionManager: creating room " + roomName, Logger.LogMessageType.Normal);
        PhotonNetwork.CreateRoom(roomName, CreateRoomOptions(), null);
    }

    public void JoinGame(string roomName)
    {
        Logger.Log("ConnectionManager: joining room " + roomName, Logger.LogMessageType.Normal);
        PhotonNetwork.JoinRoom(roomName);
    }

    public void LeaveGame()
    {
        PhotonNetwork.LeaveRoom();
    }

    #region Hooks

    /// <summary>
    /// Connected to the master server.
    /// </summary>
    protected virtual void Connected()
    {
    }

    protected virtual void RaiseOnGameJoinedEvent()
    {
        if (OnGameJoined != null)
        {
            OnGameJoined();
        }
    }

    /// <summary>
    /// This player left the room.
    /// </summary>
    protected virtual void GameLeft()
    {
    }

    /// <summary>
    /// Another player entered the room.
    /// </summary>
    protected virtual void PlayerConnected(PhotonPlayer player)
    {
    }

    protected virtual RoomOptions CreateRoomOptions()
    {
        RoomOptions options = new RoomOptions();
        options.maxPlayers = MaxPlayersPerRoom;
        return options;
    }

    #endregion

    #region PUN callbacks

    protected void OnConnectedToMaster()
    {
        Connected();
    }

    protected void OnJoinedLobby()
    {
        waitingForRoomList = true;
    }

    protected void OnReceivedRoomListUpdate()
    {
        if (waitingForRoomList)
        {
            waitingForRoomList = false;
            if (OnConnectionReady != null)
            {
                OnConnectionReady();
            }
        }
    }

    protected void OnJoinedRoom()
    {
        Logger.Log("ConnectionManager: joined room " + PhotonNetwork.room.name, Logger.LogMessageType.Normal);
        RaiseOnGameJoinedEvent();
    }

    protected void OnLeftRoom()
    {
        GameLeft();
    }

    protected void OnPhotonPlayerConnected(PhotonPlayer player)
    {
        PlayerConnected(player);
    }

    protected void OnPhotonPlayerDisconnected(PhotonPlayer player)
    {
        Logger.Log("ConnectionManager: player left: " + player.name, Logger.LogMessageType.Normal);
        if (OnPlayerDisconnected != null)
        {
            OnPlayerDisconnected(player);
        }
    }

    protected void OnPhotonCreateRoomFailed(object[] codeAndMsg)
    {
        Logger.Log("ConnectionManager: create room failed: " + string.Join(" ", codeAndMsg), Logger.LogMessageType.Error);
    }

    protected void OnPhotonJoinRoomFailed(object[] codeAndMsg)
    {
        Logger.Log("ConnectionManager: join room failed: " + string.Join(" ", codeAndMsg), Logger.LogMessageType.Error);
    }

    /// <summary>
    /// PUN ends a lost connection and a failed connect with this call.
    /// </summary>
    protected void OnDisconnectedFromPhoton()
    {
        Logger.Log("ConnectionManager: disconnected from Photon", Logger.LogMessageType.Normal);
        waitingForRoomList = false;
        if (OnDisconnect != null)
        {
            OnDisconnect();
        }
    }

    #endregion
}
