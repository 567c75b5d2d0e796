// Stand-in for Photon PUN 1 (plain stand-in of the game server, in process): the server and the
// host's handle on it (not a PUN type). It keeps the rooms, their players (actor numbers from 1,
// the creator is master, the lowest remaining actor takes over), properties and lobby list. The
// game's code runs once, for the local player; the other players are "remote clients" that the
// host or a test drives with the calls below. Their effects reach the local client on the next
// frame (EngineHost.Frame), as PUN callbacks.
//
// Host / test API:
//   Reset()                          forget rooms, logs, queued deliveries; the local client is
//                                    disconnected without callbacks (offlineMode off, autoJoinLobby on)
//   Reachable                        false: ConnectUsingSettings fails (OnDisconnectedFromPhoton)
//   AddRemoteRoom(name, maxPlayers, customProperties, hostName, propertiesListedInLobby = null)
//                                    a remote player creates a room (lobby shows the listed keys;
//                                    null: all keys); returns the host
//   RemoteJoin(playerName, roomName = null)   a remote player joins that room (null: the local
//                                    player's room) -> OnPhotonPlayerConnected; null when it can't
//   RemoteLeave(player)              -> OnPhotonPlayerDisconnected
//   RemoteSetRoomProperties(player, properties)  -> OnPhotonCustomRoomPropertiesChanged
//   RemoteRaiseEvent(sender, eventCode, content)  -> PhotonNetwork.OnEventCall
//   RemoteRPC(sender, viewID, methodName, args...) -> the [PunRPC] method on the local view
//   RemoteInstantiate(owner, prefabName, position, rotation)  the remote player's networked
//                                    object appears here (OnPhotonInstantiate)
//   RoomProperties(roomName)         the server's copy of a room's properties (what others see)
//   RoomNames                        rooms on the server
//   SentEvents, SentRPCs             what the local player sent to the room: each entry has
//                                    ReceiverIds, the remote actors it reached
using System;
using System.Collections.Generic;
using System.Reflection;
using ExitGames.Client.Photon;
using UnityEngine;
using Object = UnityEngine.Object;

public static class PhotonServer
{
    internal sealed class ServerRoom
    {
        internal string Name;
        internal int MaxPlayers;
        internal bool Offline;
        internal Hashtable Props = new Hashtable();
        internal string[] LobbyProps = new string[0];
        internal readonly List<PhotonPlayer> Players = new List<PhotonPlayer>();
        internal int MasterId;
        internal int NextActor = 1;

        internal bool Full { get { return MaxPlayers > 0 && Players.Count >= MaxPlayers; } }

        internal Hashtable LobbyView()
        {
            Hashtable view = new Hashtable();
            foreach (string key in LobbyProps)
            {
                if (Props.ContainsKey(key))
                {
                    view[key] = Props[key];
                }
            }
            return view;
        }
    }

    public sealed class SentEvent
    {
        public byte Code;
        public object Content;
        public int[] ReceiverIds;
    }

    public sealed class SentRPC
    {
        public string Method;
        public int[] ReceiverIds;
    }

    private const string Owner = "photon";
    private static readonly List<ServerRoom> rooms = new List<ServerRoom>();
    private static readonly HashSet<int> usedViewIds = new HashSet<int>();
    private static bool listUpdatePending;

    public static bool Reachable { get; set; } = true;

    public static readonly List<SentEvent> SentEvents = new List<SentEvent>();
    public static readonly List<SentRPC> SentRPCs = new List<SentRPC>();

    public static string[] RoomNames
    {
        get { return rooms.ConvertAll(r => r.Name).ToArray(); }
    }

    // ---------------------------------------------------------------- host / test API

    public static void Reset()
    {
        NetworkPump.Clear(Owner);
        rooms.Clear();
        usedViewIds.Clear();
        SentEvents.Clear();
        SentRPCs.Clear();
        listUpdatePending = false;
        Reachable = true;
        PhotonNetwork.offlineMode = false;
        PhotonNetwork.autoJoinLobby = true;
        PhotonNetwork.state = PhotonNetwork.ClientState.Disconnected;
        PhotonNetwork.currentRoom = null;
        PhotonNetwork.lobby = false;
        PhotonNetwork.localPlayer.ID = -1;
        PhotonNetwork.localPlayer.room = null;
    }

    public static PhotonPlayer AddRemoteRoom(string roomName, int maxPlayers, Hashtable customProperties, string hostName, string[] propertiesListedInLobby = null)
    {
        if (rooms.Exists(r => r.Name == roomName))
        {
            throw new ArgumentException("A room named " + roomName + " exists already.");
        }
        ServerRoom room = new ServerRoom { Name = roomName, MaxPlayers = maxPlayers };
        if (customProperties != null)
        {
            Merge(room.Props, customProperties);
        }
        List<string> listed = new List<string>();
        foreach (object key in room.Props.Keys)
        {
            listed.Add((string)key);
        }
        room.LobbyProps = propertiesListedInLobby ?? listed.ToArray();
        PhotonPlayer host = AddPlayer(room, new PhotonPlayer(false, 0, hostName));
        room.MasterId = host.ID;
        rooms.Add(room);
        LobbyChanged();
        return host;
    }

    public static PhotonPlayer RemoteJoin(string playerName, string roomName = null)
    {
        ServerRoom room = roomName == null
            ? (PhotonNetwork.currentRoom != null ? PhotonNetwork.currentRoom.Live : null)
            : rooms.Find(r => r.Name == roomName);
        if (room == null || room.Offline || room.Full)
        {
            Debug.LogWarning("PhotonServer.RemoteJoin: no open room with a free place (" + (roomName ?? "local room") + ").");
            return null;
        }
        PhotonPlayer player = AddPlayer(room, new PhotonPlayer(false, 0, playerName));
        Post(() =>
        {
            if (IsLocalRoom(room) && player.room == room)
            {
                Broadcast("OnPhotonPlayerConnected", player);
            }
        });
        LobbyChanged();
        return player;
    }

    public static void RemoteLeave(PhotonPlayer player)
    {
        ServerRoom room = player.room;
        if (room == null || player.isLocal)
        {
            return;
        }
        RemovePlayer(room, player);
        Post(() =>
        {
            if (IsLocalRoom(room))
            {
                Broadcast("OnPhotonPlayerDisconnected", player);
            }
        });
        LobbyChanged();
    }

    public static void RemoteSetRoomProperties(PhotonPlayer player, Hashtable properties)
    {
        if (player.room != null)
        {
            SetRoomProperties(player.room, (Hashtable)properties.Clone(), player);
        }
    }

    public static void RemoteRaiseEvent(PhotonPlayer sender, byte eventCode, object content)
    {
        ServerRoom room = sender.room;
        if (room != null)
        {
            Post(() => DeliverEvent(room, eventCode, content, sender.ID));
        }
    }

    public static void RemoteRPC(PhotonPlayer sender, int viewID, string methodName, params object[] args)
    {
        Post(() =>
        {
            if (sender.room == null || !IsLocalRoom(sender.room))
            {
                return;
            }
            PhotonView view = PhotonView.Find(viewID);
            if (view == null)
            {
                Debug.LogWarning("Received RPC \"" + methodName + "\" for view ID " + viewID + " but this PhotonView does not exist.");
                return;
            }
            ExecuteRpc(view, methodName, args);
        });
    }

    public static void RemoteInstantiate(PhotonPlayer owner, string prefabName, Vector3 position, Quaternion rotation)
    {
        Post(() =>
        {
            if (owner.room != null && IsLocalRoom(owner.room))
            {
                InstantiateFor(owner, prefabName, position, rotation);
            }
        });
    }

    public static Hashtable RoomProperties(string roomName)
    {
        ServerRoom room = rooms.Find(r => r.Name == roomName);
        return room == null ? null : (Hashtable)room.Props.Clone();
    }

    // ---------------------------------------------------------------- local client's operations

    internal static void Post(Action action)
    {
        NetworkPump.Post(Owner, action);
    }

    /// <summary>Sends a PUN callback to every active GameObject that has a MonoBehaviour.</summary>
    internal static void Broadcast(string message, object arg)
    {
        HashSet<GameObject> seen = new HashSet<GameObject>();
        List<GameObject> targets = new List<GameObject>();
        foreach (MonoBehaviour mb in Object.FindObjectsOfType<MonoBehaviour>())
        {
            if (seen.Add(mb.gameObject))
            {
                targets.Add(mb.gameObject);
            }
        }
        foreach (GameObject go in targets)
        {
            if (go != null)
            {
                go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    internal static void CompleteConnect()
    {
        if (PhotonNetwork.state != PhotonNetwork.ClientState.Connecting)
        {
            return;
        }
        if (!Reachable)
        {
            PhotonNetwork.state = PhotonNetwork.ClientState.Disconnected;
            Broadcast("OnDisconnectedFromPhoton", null);
            return;
        }
        BackOnMaster();
    }

    private static void BackOnMaster()
    {
        if (PhotonNetwork.autoJoinLobby)
        {
            PhotonNetwork.state = PhotonNetwork.ClientState.Busy;
            Post(EnterLobby);
        }
        else
        {
            PhotonNetwork.state = PhotonNetwork.ClientState.OnMaster;
            Broadcast("OnConnectedToMaster", null);
        }
    }

    internal static void EnterLobby()
    {
        if (PhotonNetwork.state != PhotonNetwork.ClientState.Busy)
        {
            return;
        }
        PhotonNetwork.state = PhotonNetwork.ClientState.OnMaster;
        PhotonNetwork.lobby = true;
        Broadcast("OnJoinedLobby", null);
        listUpdatePending = false;
        LobbyChanged();
    }

    /// <summary>The lobby's list changed: the local client (in the lobby) gets OnReceivedRoomListUpdate next frame.</summary>
    internal static void LobbyChanged()
    {
        if (!PhotonNetwork.lobby || listUpdatePending)
        {
            return;
        }
        listUpdatePending = true;
        Post(() =>
        {
            listUpdatePending = false;
            if (PhotonNetwork.lobby)
            {
                Broadcast("OnReceivedRoomListUpdate", null);
            }
        });
    }

    internal static RoomInfo[] LobbyList()
    {
        List<RoomInfo> list = new List<RoomInfo>();
        foreach (ServerRoom room in rooms)
        {
            // Rooms here have no visibility flag, so every room with players is listed. The Photon
            // lobby leaves out rooms created as not visible.
            if (room.Players.Count > 0)
            {
                list.Add(new RoomInfo(room));
            }
        }
        return list.ToArray();
    }

    private static bool OperationPending()
    {
        return PhotonNetwork.offlineMode ? PhotonNetwork.currentRoom == null : PhotonNetwork.state == PhotonNetwork.ClientState.Busy;
    }

    internal static void CreateRoomNow(string roomName, RoomOptions options)
    {
        if (!OperationPending())
        {
            return;
        }
        if (!PhotonNetwork.offlineMode && rooms.Exists(r => r.Name == roomName))
        {
            Fail("OnPhotonCreateRoomFailed", 32766, "A game with the specified id already exist.");
            return;
        }
        ServerRoom room = new ServerRoom
        {
            Name = roomName ?? "OfflineRoom",
            MaxPlayers = options.maxPlayers,
            Offline = PhotonNetwork.offlineMode,
            LobbyProps = options.customRoomPropertiesForLobby ?? new string[0]
        };
        if (options.customRoomProperties != null)
        {
            Merge(room.Props, options.customRoomProperties);
        }
        if (!room.Offline)
        {
            rooms.Add(room);
        }
        Enter(room, true);
    }

    internal static void JoinRoomNow(string roomName)
    {
        if (!OperationPending())
        {
            return;
        }
        // Rooms here have no open or closed flag, so a join fails only for a missing or full room.
        // The Photon server also refuses a closed room, with error 32764.
        ServerRoom room = rooms.Find(r => r.Name == roomName);
        if (room == null)
        {
            Fail("OnPhotonJoinRoomFailed", 32758, "Game does not exist");
        }
        else if (room.Full)
        {
            Fail("OnPhotonJoinRoomFailed", 32765, "Game full");
        }
        else
        {
            Enter(room, false);
        }
    }

    private static void Fail(string callback, short code, string message)
    {
        PhotonNetwork.state = PhotonNetwork.ClientState.OnMaster;
        Broadcast(callback, new object[] { code, message });
    }

    private static void Enter(ServerRoom room, bool created)
    {
        PhotonPlayer local = AddPlayer(room, PhotonNetwork.localPlayer);
        if (created)
        {
            room.MasterId = local.ID;
        }
        PhotonNetwork.currentRoom = new Room(room);
        PhotonNetwork.lobby = false;
        if (!room.Offline)
        {
            PhotonNetwork.state = PhotonNetwork.ClientState.InRoom;
        }
        Broadcast("OnJoinedRoom", null);
        LobbyChanged();
    }

    internal static void LeaveRoomNow()
    {
        Room current = PhotonNetwork.currentRoom;
        if (current == null || PhotonNetwork.state != PhotonNetwork.ClientState.Busy)
        {
            return;
        }
        RemovePlayer(current.Live, PhotonNetwork.localPlayer);
        PhotonNetwork.currentRoom = null;
        Broadcast("OnLeftRoom", null);
        LobbyChanged();
        Post(() =>
        {
            if (PhotonNetwork.state == PhotonNetwork.ClientState.Busy && PhotonNetwork.currentRoom == null)
            {
                BackOnMaster();
            }
        });
    }

    internal static void LeaveOfflineRoom()
    {
        if (PhotonNetwork.currentRoom != null && PhotonNetwork.currentRoom.Live.Offline)
        {
            RemovePlayer(PhotonNetwork.currentRoom.Live, PhotonNetwork.localPlayer);
            PhotonNetwork.currentRoom = null;
        }
    }

    internal static void DropLocal()
    {
        bool wasInRoom = PhotonNetwork.currentRoom != null;
        if (wasInRoom)
        {
            RemovePlayer(PhotonNetwork.currentRoom.Live, PhotonNetwork.localPlayer);
        }
        PhotonNetwork.currentRoom = null;
        PhotonNetwork.lobby = false;
        PhotonNetwork.state = PhotonNetwork.ClientState.Disconnected;
        Post(() =>
        {
            if (wasInRoom)
            {
                Broadcast("OnLeftRoom", null);
            }
            Broadcast("OnDisconnectedFromPhoton", null);
        });
    }

    private static PhotonPlayer AddPlayer(ServerRoom room, PhotonPlayer player)
    {
        player.ID = room.NextActor++;
        player.room = room;
        room.Players.Add(player);
        return player;
    }

    /// <summary>Takes the player out; an empty room closes; the lowest remaining actor takes over as master.</summary>
    private static void RemovePlayer(ServerRoom room, PhotonPlayer player)
    {
        int id = player.ID;
        room.Players.Remove(player);
        player.room = null;
        if (player.isLocal)
        {
            player.ID = -1;
        }
        if (room.Players.Count == 0)
        {
            rooms.Remove(room);
        }
        else if (room.MasterId == id)
        {
            // The new master is chosen as PUN does, by the lowest actor number. No
            // OnMasterClientSwitched callback is broadcast here, while PUN calls it on the
            // clients.
            int lowest = int.MaxValue;
            foreach (PhotonPlayer p in room.Players)
            {
                lowest = Math.Min(lowest, p.ID);
            }
            room.MasterId = lowest;
        }
    }

    private static bool IsLocalRoom(ServerRoom room)
    {
        return PhotonNetwork.currentRoom != null && PhotonNetwork.currentRoom.Live == room;
    }

    // ---------------------------------------------------------------- properties, events, RPCs

    /// <summary>String keys only; a null value removes the key.</summary>
    internal static void Merge(Hashtable target, Hashtable changes)
    {
        foreach (KeyValuePair<object, object> pair in (Dictionary<object, object>)changes)
        {
            string key = pair.Key as string;
            if (key == null)
            {
                continue;
            }
            if (pair.Value == null)
            {
                target.Remove(key);
            }
            else
            {
                target[key] = pair.Value;
            }
        }
    }

    internal static void SetRoomProperties(ServerRoom room, Hashtable changes, PhotonPlayer sender)
    {
        Merge(room.Props, changes);
        Post(() =>
        {
            if (IsLocalRoom(room))
            {
                if (!sender.isLocal)
                {
                    PhotonNetwork.currentRoom.MergeFromServer(changes);
                }
                Broadcast("OnPhotonCustomRoomPropertiesChanged", changes);
            }
        });
        LobbyChanged();
    }

    /// <summary>ReceiverGroup.All: every player in the room, this client on the next frame.</summary>
    internal static void SendEvent(byte code, object content)
    {
        ServerRoom room = PhotonNetwork.currentRoom.Live;
        if (!room.Offline)
        {
            SentEvents.Add(new SentEvent { Code = code, Content = content, ReceiverIds = RemoteIds(room.Players) });
        }
        int sender = PhotonNetwork.localPlayer.ID;
        Post(() => DeliverEvent(room, code, content, sender));
    }

    private static void DeliverEvent(ServerRoom room, byte code, object content, int senderId)
    {
        if (IsLocalRoom(room) && PhotonNetwork.OnEventCall != null)
        {
            PhotonNetwork.OnEventCall(code, content, senderId);
        }
    }

    private static int[] RemoteIds(List<PhotonPlayer> players)
    {
        return players.FindAll(p => !p.isLocal).ConvertAll(p => p.ID).ToArray();
    }

    /// <summary>PhotonTargets.All: the method runs here at once; the other players in the room are logged as receivers.</summary>
    internal static void SendRpc(PhotonView view, string method, object[] args)
    {
        Room current = PhotonNetwork.currentRoom;
        if (current == null && !PhotonNetwork.offlineMode)
        {
            Debug.LogError("PhotonView.RPC(\"" + method + "\") not sent: the client is not in a room.");
            return;
        }
        if (current != null && !current.Live.Offline)
        {
            SentRPCs.Add(new SentRPC { Method = method, ReceiverIds = RemoteIds(current.Live.Players) });
        }
        ExecuteRpc(view, method, args);
    }

    /// <summary>Calls the [PunRPC] method of that name on each component of the view's object whose parameters fit.</summary>
    internal static void ExecuteRpc(PhotonView view, string method, object[] args)
    {
        if (view == null)
        {
            return;
        }
        args = args ?? new object[0];
        bool found = false;
        foreach (MonoBehaviour mb in view.gameObject.GetComponents<MonoBehaviour>())
        {
            MethodInfo target = null;
            for (Type t = mb.GetType(); target == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == method && m.IsDefined(typeof(PunRPC), true) && Fits(m.GetParameters(), args))
                    {
                        target = m;
                        break;
                    }
                }
            }
            if (target == null)
            {
                continue;
            }
            found = true;
            try
            {
                target.Invoke(mb, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }
        if (!found)
        {
            Debug.LogError("PhotonView with ID " + view.viewID + " has no method \"" + method + "\" marked with the [PunRPC] attribute that takes " + args.Length + " argument(s).");
        }
    }

    private static bool Fits(ParameterInfo[] ps, object[] args)
    {
        if (ps.Length != args.Length)
        {
            return false;
        }
        for (int i = 0; i < args.Length; i++)
        {
            Type pt = ps[i].ParameterType;
            if (args[i] == null ? pt.IsValueType : !pt.IsInstanceOfType(args[i]))
            {
                return false;
            }
        }
        return true;
    }

    // ---------------------------------------------------------------- instantiation and view ids

    internal static GameObject InstantiateFor(PhotonPlayer owner, string prefabName, Vector3 position, Quaternion rotation)
    {
        GameObject prefab = Resources.Load<GameObject>(prefabName);
        if (prefab == null)
        {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Verify the Prefab is in a Resources folder.");
            return null;
        }
        if (prefab.GetComponent<PhotonView>() == null)
        {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". The prefab must have a PhotonView component.");
            return null;
        }
        GameObject go = (GameObject)Object.Instantiate(prefab, position, rotation);
        PhotonView[] views = go.GetComponentsInChildren<PhotonView>(true);
        foreach (PhotonView view in views)
        {
            view.viewID = AllocateViewID(owner.ID);
        }
        go.SendMessage("OnPhotonInstantiate", new PhotonMessageInfo(owner, PhotonNetwork.time, views[0]), SendMessageOptions.DontRequireReceiver);
        return go;
    }

    internal static int AllocateViewID(int actor)
    {
        int owner = Math.Max(actor, 0);
        for (int n = 1; n < 1000; n++)
        {
            int id = owner * 1000 + n;
            if (!usedViewIds.Contains(id) && PhotonView.Find(id) == null)
            {
                usedViewIds.Add(id);
                return id;
            }
        }
        // When all 999 ids of an actor are taken, this logs an error and returns 0; PUN throws an
        // exception instead.
        Debug.LogError("AllocateViewID: no free view id left for actor " + owner + ".");
        return 0;
    }
}
