/*
 * Handles matchmaking on top of the generic connection base class: it hosts a room, joins a random
 * room that has one player, or creates a room when none fits, and it can cancel a pending join. A
 * cancel asked for before a room is entered is kept in a flag and handled when the join event
 * arrives, which then leaves the room instead of raising the event. Room custom properties carry
 * the host's and the partner's data. A voice server address passed to SetVoiceServerAddress is
 * only queued, and Update writes it to the room on the next frame.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

using ExitGames.Client.Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class NetworkManager : ConnectionManager<NetworkManager>{
    /// <summary>
    /// Set when CancelMatch runs before a room is entered; hosting, finding and leaving a game
    /// clear it, and RaiseOnGameJoinedEvent uses it up.
    /// </summary>
    bool hasCanceledJoin = false;
    bool findingRandomMatch = false;
    /// <summary>
    /// Pending voice address: SetVoiceServerAddress fills these two fields, and Update writes the
    /// address to the room and then clears both.
    /// </summary>
    bool setAddress = false;
    string address = null;

	protected void Update()
	{
        if (setAddress)
        {
            _SetVoiceServerAddress();
            setAddress = false;
            address = null;
        }
    }

    #region Manage connection and Rooms

    public void CancelMatch()
    {
        // Inside a room the game is left at once; otherwise a join may still be under way, so only
        // the flag is set and the room is left as soon as it is joined.
        if (IsInRoom)
        {
            LeaveGame();
        }
        else
        {
            hasCanceledJoin = true;
        }
    }

    public void HostMatch()
    {
        hasCanceledJoin = false;
        findingRandomMatch = false;
        CreateGame(Preferences.PlayerName);
    }

    public void FindRandomMatch()
    {
        hasCanceledJoin = false;

        findingRandomMatch = true;

        Hashtable expectedCustomRoomProperties = new Hashtable();
        expectedCustomRoomProperties.Add("PR", "0");
        expectedCustomRoomProperties.Add("KP", Preferences.KarmaPoints);
        expectedCustomRoomProperties.Add("MN", Preferences.PlayerName);
        expectedCustomRoomProperties.Add("MI", Preferences.PlayerID);

        JoinRandomMatch(expectedCustomRoomProperties);
    }

    protected override void Connected()
    {
        base.Connected();

        Logger.Log("NetworkManager: Connected to server:" + PhotonNetwork.playerName, Logger.LogMessageType.Normal);

        // Joining the lobby fills the room list that JoinRandomMatch reads through
        // PhotonNetwork.GetRoomList.
        PhotonNetwork.JoinLobby();

    }

    protected override void RaiseOnGameJoinedEvent()
    {
        // A cancel that came in during the join is handled here: both flags are reset and the room
        // is left, so subscribers never see the join.
        if (hasCanceledJoin)
        {
            hasCanceledJoin = false;
            findingRandomMatch = false;
            LeaveGame();
        }
        else
        {
            base.RaiseOnGameJoinedEvent();
        }
    }

    protected override void GameLeft()
    {
        Logger.Log("NetworkManager: Player have left the game", Logger.LogMessageType.Normal);
        hasCanceledJoin = false;
        Singleton<SoundManager>.Instance.Disconnect();
    }

    protected override void PlayerConnected(PhotonPlayer player)
    {
        Logger.Log("NetworkManager: OnPhotonPlayerConnected:" + player.name, Logger.LogMessageType.Normal);
        // A second player arriving goes through the same path as a join, so the cancel check
        // applies to it too.
        RaiseOnGameJoinedEvent();
    }

    public string GetOpponentName()
    {
        // With no room, or nobody else in it, a fixed placeholder string is returned instead of
        // null.
        if (IsInRoom && (PhotonNetwork.otherPlayers.Length > 0))
        {
            return PhotonNetwork.otherPlayers[0].name;
        }
        return "No Opponent";
    }
    protected override RoomOptions CreateRoomOptions()
    {
        RoomOptions ro = new RoomOptions();

        // Only Windows editor and player builds set DEV to "1"; every other platform sets "0".
        bool isDev = Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer;

        Hashtable customProps = new Hashtable();
        customProps.Add("PR", "0");
        customProps.Add("DEV", (isDev) ? "1" : "0");
        customProps.Add("ST", "0");
        customProps.Add("MN", Preferences.PlayerName);
        customProps.Add("MLL", Preferences.LastPlayedLevel);        
		customProps.Add("MI", Preferences.PlayerID);

        ro.customRoomProperties = customProps;
        // Only the keys listed here can be seen by clients browsing the lobby, and all six set
        // above are listed.
        ro.customRoomPropertiesForLobby = new string[] {
            "PR",
            "DEV",
            "ST",
            "MN",
            "MI",
            "MLL"
        };

        ro.maxPlayers = MaxPlayersPerRoom;

        return ro;
    }

    public int GetMasterLastLevel()
    {
        // Returns -1 when the key is absent; the room sets MLL at creation.
        Hashtable roomProperties = PhotonNetwork.room.customProperties;
        if (roomProperties.ContainsKey("MLL"))
        {
            return (int)roomProperties["MLL"];
        }
        return -1;
    }

    public int GetPartnerLastLevel()
    {
        Hashtable roomProperties = PhotonNetwork.room.customProperties;
        if (roomProperties.ContainsKey("PLL"))
        {
            return (int)roomProperties["PLL"];
        }
        return -1;
    }

    public void SetOtherPlayerData()
    {
        // Writes this player's name, hash and last level under the partner keys;
        // GetPartnerLastLevel later reads PLL.
        LifelineLibrary.UpdateRoomProperty("PN", Preferences.MyUser.UserName);
        LifelineLibrary.UpdateRoomProperty("PI", Preferences.MyUser.UserHash);
        LifelineLibrary.UpdateRoomProperty("PLL", Preferences.LastPlayedLevel);
    }

    #region voice server room properties

    public void SetVoiceServerAddress(string serverAddress)
    {
        // Only queues the address; Update performs the room write on its next frame.
        setAddress = true;
        address = serverAddress;
    }

    private void _SetVoiceServerAddress()
    {
        LifelineLibrary.UpdateRoomProperty("VSA", address);
    }

    public void RemoveVoiceServerAddress()
    {
        Logger.Log("Remove Server Address from Room", Logger.LogMessageType.Normal);
        Hashtable customProps = PhotonNetwork.room.customProperties;
        if (customProps.ContainsKey("VSA"))
        {
            // Removes the key from the locally held table and then sends it to the room with a
            // null value, which is how a property update deletes a key.
            customProps.Remove("VSA");
            PhotonNetwork.room.SetCustomProperties(new Hashtable { { "VSA", null } });
        }

    }

    public string GetVoiceServerAddress()
    {
        Hashtable roomProperties = PhotonNetwork.room.customProperties;
        // Returns null when the room has no address, either because none was set yet or because
        // RemoveVoiceServerAddress deleted it.
        if (false == roomProperties.ContainsKey("VSA"))
        {
            return null;
        }

        return (string)roomProperties["VSA"];
    }
    #endregion

    public static int GetMaxPlayersPerRoom(){
        return Singleton<NetworkManager>.Instance.MaxPlayersPerRoom;
    }

    protected void JoinRandomMatch(Hashtable searchProperties)
    {
        RoomInfo[] rooms = PhotonNetwork.GetRoomList();
        // With an empty lobby list this client creates its own room, passing its player ID to
        // CreateGame.
        if (rooms.Length == 0)
        {
            CreateGame(Preferences.PlayerID);
        }
        else
        {
            // A null or empty result means no room qualified, which also leads to creating a room.
            string roomName = FindSuitableRoom(searchProperties, rooms);
            if (false == string.IsNullOrEmpty(roomName))
            {
                JoinGame(roomName);
            }
            else
            {
                CreateGame(Preferences.PlayerID);
            }
        }
    }

    private bool IsInBlackList(string userId)
    {
        // Either list may be null; a match in either list, users banned by this player or users
        // who banned this player, excludes the ID.
        if(Preferences.MyUser.BannedUserList != null && Preferences.MyUser.BannedUserList.Contains(userId))
        {
            return true;
        }
        
        if(Preferences.MyUser.BannedMeUserList != null && Preferences.MyUser.BannedMeUserList.Contains(userId))
        {
            return true;
        }
        return false;
    }


    private string FindSuitableRoom(Hashtable searchProperties, RoomInfo[] roomList)
    {
        Logger.Log("NetworkManager::FindSuitableRoom", Logger.LogMessageType.Normal);
        List<string> candidateRooms = new List<string>();
        for (int i = 0; i < roomList.Length; i++)
        {
            // Only rooms holding exactly one player are candidates, and each room's name is
            // checked against the ban lists.
            if(roomList[i].playerCount == 1 && false == IsInBlackList(roomList[i].name))
            {
                candidateRooms.Add(roomList[i].name);
            }
        }

        if (candidateRooms.Count == 0)
        {
            Logger.Log("Random Match Making: there is no rooms available", Logger.LogMessageType.Normal);
            return null;
        }

        // A separate System.Random is used, so this pick draws nothing from UnityEngine.Random,
        // which PuzzleManager seeds with the game seed; Next(0, 3) gives 0, 1 or 2.
        System.Random rand = new System.Random();
        int roomIndex = rand.Next(0, candidateRooms.Count);
        Logger.Log(string.Format("Random Match Making: found {0} possible rooms, picking room {1}", candidateRooms.Count, roomIndex), Logger.LogMessageType.Normal);
        return candidateRooms[roomIndex];
    }
    #endregion
}
