// Stand-in for the TeamSpeak 3 client SDK (plain stand-in of the voice server, in process): the
// server's channels and clients, the local connections, and the host's handle on them (not an SDK
// type). The server answers at the addresses in Addresses on Port; channel "Default Channel" always
// exists; a channel path named at connect is created when missing, and the client lands in it.
// Events reach the game on the next frame (EngineHost.Frame) through the table registered by
// TeamSpeakCallbacks.Init.
//
// Host / test API:
//   Reset()                               the server restarts: only the default channel, no
//                                         clients; connected local clients get STATUS_DISCONNECTED
//                                         (ERROR_connection_lost) next frame; their handlers stay
//   Addresses, Port, Password (null: none asked), MaxClients   the server's settings
//   RemoteClientJoins(nickname, channelName) -> clientID   another player's client connects into
//                                         that channel (created when missing)
//   RemoteClientTalks(clientID, talking)  talk status to the local clients in its channel that
//                                         have not muted it
//   LocalClientTalks(talking)             the local microphone hears the player: own talk status
//                                         (TALKING, or TALKING_WHILE_DISABLED with input off)
//   IsMutedLocally(clientID), VolumeModifier(clientID), ClientVariable(clientID, property)
//   ClientsIn(channelName) -> client ids
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

public static class TeamSpeakServer
{
    internal sealed class Channel
    {
        internal ulong Id;
        internal ulong Parent;
        internal string Name;
    }

    internal sealed class Client
    {
        internal ushort Id;
        internal string Nickname;
        internal string UniqueId;
        internal ulong Channel;
        internal Connection Local;
        internal readonly Dictionary<ClientProperties, string> Vars = new Dictionary<ClientProperties, string>();
    }

    /// <summary>One server connection handler of the local client library.</summary>
    internal sealed class Connection
    {
        internal ulong Handler;
        internal PluginConnectStatus Status;
        internal Client Self;
        internal int OwnTalkStatus;
        internal readonly Dictionary<ClientProperties, string> SelfVars = new Dictionary<ClientProperties, string>();
        internal readonly HashSet<ushort> Muted = new HashSet<ushort>();
        internal readonly Dictionary<ushort, float> Volumes = new Dictionary<ushort, float>();

        internal bool Connected { get { return Self != null && Status == PluginConnectStatus.STATUS_CONNECTION_ESTABLISHED; } }
    }

    private const string Owner = "teamspeak";
    internal const ulong DefaultChannelId = 1;
    internal static readonly Dictionary<ulong, Channel> channels = new Dictionary<ulong, Channel>();
    internal static readonly Dictionary<ushort, Client> clients = new Dictionary<ushort, Client>();
    internal static readonly Dictionary<ulong, Connection> connections = new Dictionary<ulong, Connection>();
    internal static ulong nextHandler = 1;
    private static ulong nextChannel;
    private static ushort nextClient;
    private static bool localTalking;

    public static readonly HashSet<string> Addresses = new HashSet<string> { "127.0.0.1", "localhost" };
    public static uint Port = 9987;
    public static string Password;
    public static int MaxClients = 32;

    static TeamSpeakServer()
    {
        Reset();
    }

    // ---------------------------------------------------------------- host / test API

    public static void Reset()
    {
        NetworkPump.Clear(Owner);
        channels.Clear();
        clients.Clear();
        channels[DefaultChannelId] = new Channel { Id = DefaultChannelId, Name = "Default Channel" };
        nextChannel = DefaultChannelId + 1;
        nextClient = 1;
        localTalking = false;
        Password = null;
        foreach (Connection c in connections.Values)
        {
            c.Muted.Clear();
            c.Volumes.Clear();
            if (c.Status != PluginConnectStatus.STATUS_DISCONNECTED)
            {
                c.Status = PluginConnectStatus.STATUS_DISCONNECTED;
                c.Self = null;
                Post(() => Callbacks().onConnectStatusChangeEvent(c.Handler, (int)PluginConnectStatus.STATUS_DISCONNECTED, Error.ERROR_connection_lost));
            }
        }
    }

    public static ushort RemoteClientJoins(string nickname, string channelName)
    {
        Client client = NewClient(nickname, "remote:" + nickname + ":" + nextClient, null);
        List<Channel> created = new List<Channel>();
        client.Channel = FindPath(new[] { channelName }, created);
        Post(() =>
        {
            foreach (Channel channel in created)
            {
                ToLocals(c => Callbacks().onNewChannelCreatedEvent(c.Handler, channel.Id, channel.Parent, client.Id, client.Nickname, client.UniqueId));
            }
            ToLocals(c => Callbacks().onClientMoveEvent(c.Handler, client.Id, 0, client.Channel, 0, ""));
        });
        return client.Id;
    }

    public static void RemoteClientTalks(ushort clientID, bool talking)
    {
        Client client;
        if (!clients.TryGetValue(clientID, out client) || client.Local != null)
        {
            throw new ArgumentException("No remote client " + clientID);
        }
        Post(() =>
        {
            ToLocals(c =>
            {
                if (c.Self.Channel == client.Channel && !c.Muted.Contains(clientID) && clients.ContainsKey(clientID))
                {
                    Callbacks().onTalkStatusChangeEvent(c.Handler, talking ? (int)TalkStatus.STATUS_TALKING : (int)TalkStatus.STATUS_NOT_TALKING, 0, clientID);
                }
            });
        });
    }

    public static void LocalClientTalks(bool talking)
    {
        localTalking = talking;
        foreach (Connection c in connections.Values)
        {
            UpdateOwnTalkStatus(c);
        }
    }

    public static bool IsMutedLocally(ushort clientID)
    {
        foreach (Connection c in connections.Values)
        {
            if (c.Muted.Contains(clientID))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>The volume modifier a local client set for that client (0 when none).</summary>
    public static float VolumeModifier(ushort clientID)
    {
        float value;
        foreach (Connection c in connections.Values)
        {
            if (c.Volumes.TryGetValue(clientID, out value))
            {
                return value;
            }
        }
        return 0f;
    }

    /// <summary>A client's variable as the server has it (a local client's after flushClientSelfUpdates).</summary>
    public static string ClientVariable(ushort clientID, ClientProperties property)
    {
        Client client;
        return clients.TryGetValue(clientID, out client) ? Variable(client, property) : null;
    }

    public static ushort[] ClientsIn(string channelName)
    {
        List<ushort> ids = new List<ushort>();
        foreach (Client client in clients.Values)
        {
            if (channels[client.Channel].Name == channelName)
            {
                ids.Add(client.Id);
            }
        }
        return ids.ToArray();
    }

    // ---------------------------------------------------------------- used by TeamSpeakInterface

    internal static void Post(Action action)
    {
        NetworkPump.Post(Owner, action);
    }

    /// <summary>The registered callback table (an empty one before TeamSpeakCallbacks.Init: nothing is called).</summary>
    internal static ClientUIFunctions Callbacks()
    {
        if (TeamSpeakCallbacks.Registered.HasValue)
        {
            return TeamSpeakCallbacks.Registered.Value;
        }
        return new ClientUIFunctions
        {
            onConnectStatusChangeEvent = (a, b, c) => { },
            onTalkStatusChangeEvent = (a, b, c, d) => { },
            onNewChannelCreatedEvent = (a, b, c, d, e, f) => { },
            onClientMoveEvent = (a, b, c, d, e, f) => { },
            onClientMoveMovedEvent = (a, b, c, d, e, f, g, h, i) => { },
            onServerErrorEvent = (a, b, c, d, e) => { }
        };
    }

    /// <summary>Calls the action for each local connection that is connected.</summary>
    internal static void ToLocals(Action<Connection> action)
    {
        foreach (Connection c in new List<Connection>(connections.Values))
        {
            if (c.Connected)
            {
                action(c);
            }
        }
    }

    internal static void ServerError(Connection c, uint error)
    {
        Post(() => Callbacks().onServerErrorEvent(c.Handler, Error.Messages[error], error, "", ""));
    }

    internal static Client NewClient(string nickname, string identity, Connection local)
    {
        while (clients.ContainsKey(nextClient) || nextClient == 0)
        {
            nextClient++;
        }
        Client client = new Client
        {
            Id = nextClient++,
            Nickname = nickname,
            UniqueId = Convert.ToBase64String(SHA1.HashData(Encoding.UTF8.GetBytes(identity))),
            Channel = DefaultChannelId,
            Local = local
        };
        clients[client.Id] = client;
        return client;
    }

    /// <summary>The channel at the path of names (from the top); 0 when missing, unless created is given: then the missing channels are made and added to it.</summary>
    internal static ulong FindPath(IList<string> names, List<Channel> created)
    {
        ulong parent = 0;
        foreach (string name in names)
        {
            Channel found = null;
            foreach (Channel channel in channels.Values)
            {
                if (channel.Parent == parent && channel.Name == name)
                {
                    found = channel;
                    break;
                }
            }
            if (found == null)
            {
                if (created == null)
                {
                    return 0;
                }
                found = new Channel { Id = nextChannel++, Parent = parent, Name = name };
                channels[found.Id] = found;
                created.Add(found);
            }
            parent = found.Id;
        }
        return parent;
    }

    internal static string Variable(Client client, ClientProperties property)
    {
        if (property == ClientProperties.CLIENT_NICKNAME)
        {
            return client.Nickname;
        }
        if (property == ClientProperties.CLIENT_UNIQUE_IDENTIFIER)
        {
            return client.UniqueId;
        }
        string value;
        return client.Vars.TryGetValue(property, out value) ? value : "";
    }

    /// <summary>Second step of startConnection: the server's answer.</summary>
    internal static void CompleteConnect(Connection c, string identity, string address, uint port, string nickname, string[] path, string serverPassword)
    {
        if (c.Status != PluginConnectStatus.STATUS_CONNECTING || !connections.ContainsKey(c.Handler))
        {
            return;
        }
        ClientUIFunctions cb = Callbacks();
        cb.onConnectStatusChangeEvent(c.Handler, (int)PluginConnectStatus.STATUS_CONNECTING, Error.ERROR_ok);
        uint refusal = Error.ERROR_ok;
        if (!Addresses.Contains(address ?? "") || port != Port || clients.Count >= MaxClients)
        {
            refusal = Error.ERROR_failed_connection_initialisation;
        }
        else if (Password != null && serverPassword != Password)
        {
            refusal = Error.ERROR_server_invalid_password;
        }
        if (refusal != Error.ERROR_ok)
        {
            c.Status = PluginConnectStatus.STATUS_DISCONNECTED;
            cb.onConnectStatusChangeEvent(c.Handler, (int)PluginConnectStatus.STATUS_DISCONNECTED, refusal);
            return;
        }
        Client self = NewClient(nickname, identity, c);
        foreach (KeyValuePair<ClientProperties, string> pair in c.SelfVars)
        {
            self.Vars[pair.Key] = pair.Value;
        }
        self.Channel = path.Length > 0 ? FindPath(path, new List<Channel>()) : DefaultChannelId;
        c.Self = self;
        c.OwnTalkStatus = 0;
        foreach (PluginConnectStatus status in new[] { PluginConnectStatus.STATUS_CONNECTED, PluginConnectStatus.STATUS_CONNECTION_ESTABLISHING, PluginConnectStatus.STATUS_CONNECTION_ESTABLISHED })
        {
            c.Status = status;
            cb.onConnectStatusChangeEvent(c.Handler, (int)status, Error.ERROR_ok);
        }
        UpdateOwnTalkStatus(c);
    }

    /// <summary>Own talk status from the microphone and CLIENT_INPUT_DEACTIVATED; an event when it changes.</summary>
    internal static void UpdateOwnTalkStatus(Connection c)
    {
        if (!c.Connected)
        {
            return;
        }
        int status = (int)TalkStatus.STATUS_NOT_TALKING;
        if (localTalking)
        {
            status = Variable(c.Self, ClientProperties.CLIENT_INPUT_DEACTIVATED) == "1" ? (int)TalkStatus.STATUS_TALKING_WHILE_DISABLED : (int)TalkStatus.STATUS_TALKING;
        }
        if (status != c.OwnTalkStatus)
        {
            c.OwnTalkStatus = status;
            ushort id = c.Self.Id;
            Post(() =>
            {
                if (c.Connected && c.Self.Id == id)
                {
                    Callbacks().onTalkStatusChangeEvent(c.Handler, status, 0, id);
                }
            });
        }
    }
}
