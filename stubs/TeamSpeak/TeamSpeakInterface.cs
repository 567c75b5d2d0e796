// Stand-in for the TeamSpeak 3 client SDK (plain stand-in of the client library, in process):
// TeamSpeakInterface, the ts3client_* calls, working on TeamSpeakServer's state. Strings and lists
// come back in unmanaged memory that the caller releases with ts3client_freeMemory (strings: ANSI;
// client lists: ushort arrays ending in 0; channel lists: ulong arrays ending in 0; mode lists:
// string pointers ending in null; a sound device: {name, id} string pointers; device lists:
// pointers to such pairs ending in null). Requests (move, mute) are answered by the server on the
// next frame; a refused request comes back as onServerErrorEvent. The only sound mode is "custom",
// with the devices that ts3client_registerCustomDevice registered. Calls with no effect here
// answer ERROR_ok.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using UnityEngine;
using Connection = TeamSpeakServer.Connection;

public static class TeamSpeakInterface
{
    public enum LogLevel
    {
        LogLevel_CRITICAL = 0,
        LogLevel_ERROR,
        LogLevel_WARNING,
        LogLevel_DEBUG,
        LogLevel_INFO,
        LogLevel_DEVEL
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct TS3_VECTOR
    {
        public float x;
        public float y;
        public float z;
    }

    private const uint OK = Error.ERROR_ok;
    private const string SoundMode = "custom";
    private static readonly List<KeyValuePair<string, string>> devices = new List<KeyValuePair<string, string>>();
    private static readonly Dictionary<ulong, string> waves = new Dictionary<ulong, string>();
    private static readonly Dictionary<ushort, ulong> transferLimits = new Dictionary<ushort, ulong>();
    private static ulong nextWave = 1;
    private static ulong instanceLimitUp;
    private static ulong instanceLimitDown;
    private static LogLevel verbosity = LogLevel.LogLevel_INFO;
    private static float lastDecibel = -100f;

    // ---------------------------------------------------------------- helpers

    private static uint Conn(ulong handler, out Connection c)
    {
        return TeamSpeakServer.connections.TryGetValue(handler, out c) ? OK : Error.ERROR_invalid_server_connection_handler_id;
    }

    private static uint Live(ulong handler, out Connection c)
    {
        uint error = Conn(handler, out c);
        return error != OK ? error : (c.Connected ? OK : Error.ERROR_not_connected);
    }

    private static uint Channel(ulong handler, ulong channelID, out TeamSpeakServer.Channel channel)
    {
        Connection c;
        channel = null;
        uint error = Live(handler, out c);
        if (error != OK)
        {
            return error;
        }
        return TeamSpeakServer.channels.TryGetValue(channelID, out channel) ? OK : Error.ERROR_channel_invalid_id;
    }

    private static uint Client(ulong handler, ushort clientID, out TeamSpeakServer.Client client)
    {
        Connection c;
        client = null;
        uint error = Live(handler, out c);
        if (error != OK)
        {
            return error;
        }
        return TeamSpeakServer.clients.TryGetValue(clientID, out client) ? OK : Error.ERROR_client_invalid_id;
    }

    private static IntPtr Str(string s)
    {
        return Marshal.StringToHGlobalAnsi(s ?? "");
    }

    private static IntPtr Pointers(IList<IntPtr> items)
    {
        IntPtr block = Marshal.AllocHGlobal(IntPtr.Size * (items.Count + 1));
        for (int i = 0; i <= items.Count; i++)
        {
            Marshal.WriteIntPtr(block, i * IntPtr.Size, i < items.Count ? items[i] : IntPtr.Zero);
        }
        return block;
    }

    private static IntPtr ClientIds(IList<ushort> ids)
    {
        IntPtr block = Marshal.AllocHGlobal(2 * (ids.Count + 1));
        for (int i = 0; i <= ids.Count; i++)
        {
            Marshal.WriteInt16(block, 2 * i, i < ids.Count ? (short)ids[i] : (short)0);
        }
        return block;
    }

    private static IntPtr Device(KeyValuePair<string, string> device)
    {
        IntPtr pair = Marshal.AllocHGlobal(2 * IntPtr.Size);
        Marshal.WriteIntPtr(pair, 0, Str(device.Value));
        Marshal.WriteIntPtr(pair, IntPtr.Size, Str(device.Key));
        return pair;
    }

    private static bool HasDevice(string id)
    {
        return devices.Exists(d => d.Key == id);
    }

    private static ulong ParseUInt64(string s)
    {
        ulong value;
        return ulong.TryParse(s, out value) ? value : 0;
    }

    private static int ParseInt(string s)
    {
        int value;
        return int.TryParse(s, out value) ? value : 0;
    }

    private static string Config(Connection c, string key)
    {
        string value;
        return c.Config.TryGetValue(key, out value) ? value : null;
    }

    // ---------------------------------------------------------------- library, handlers, identity

    public static uint ts3client_getClientLibVersion(out IntPtr result)
    {
        result = Str("3.0.4 (stand-in)");
        return OK;
    }

    public static uint ts3client_getClientLibVersionNumber(out ulong result)
    {
        result = 3000400;
        return OK;
    }

    public static uint ts3client_spawnNewServerConnectionHandler(int port, out ulong result)
    {
        result = TeamSpeakServer.nextHandler++;
        TeamSpeakServer.connections[result] = new Connection { Handler = result };
        return OK;
    }

    public static uint ts3client_destroyServerConnectionHandler(ulong serverConnectionHandlerID)
    {
        Connection c;
        uint error = Conn(serverConnectionHandlerID, out c);
        if (error == OK)
        {
            if (c.Self != null)
            {
                TeamSpeakServer.RemoveClient(c.Self);
            }
            TeamSpeakServer.connections.Remove(serverConnectionHandlerID);
        }
        return error;
    }

    public static uint ts3client_createIdentity(out IntPtr result)
    {
        byte[] key = new byte[48];
        System.Security.Cryptography.RandomNumberGenerator.Fill(key);
        result = Str(Convert.ToBase64String(key));
        return OK;
    }

    public static uint ts3client_freeMemory(IntPtr pointer)
    {
        if (pointer != IntPtr.Zero)
        {
            Marshal.FreeHGlobal(pointer);
        }
        return OK;
    }

    public static uint ts3client_getErrorMessage(uint errorCode, out IntPtr error)
    {
        string message;
        error = Str(Error.Messages.TryGetValue(errorCode, out message) ? message : "unknown error " + errorCode);
        return OK;
    }

    public static uint ts3client_logMessage(string logMessage, LogLevel severity, string channel, ulong logID)
    {
        if (severity <= verbosity)
        {
            Debug.Log("[TS3 " + severity + "] " + channel + " (" + logID + "): " + logMessage);
        }
        return OK;
    }

    public static uint ts3client_setLogVerbosity(LogLevel logVerbosity)
    {
        verbosity = logVerbosity;
        return OK;
    }

    // ---------------------------------------------------------------- connection

    /// <summary>Starts connecting; the status events (CONNECTING ... ESTABLISHED, or DISCONNECTED with the error) follow on the next frame.</summary>
    public static uint ts3client_startConnection(ulong serverConnectionHandlerID, string identity, string ip, uint port, string nickname,
        string[] defaultChannelArray, string defaultChannelPassword, string serverPassword)
    {
        Connection c;
        uint error = Conn(serverConnectionHandlerID, out c);
        if (error != OK)
        {
            return error;
        }
        if (string.IsNullOrEmpty(identity) || string.IsNullOrEmpty(nickname))
        {
            return Error.ERROR_parameter_invalid;
        }
        if (c.Status != PluginConnectStatus.STATUS_DISCONNECTED)
        {
            return Error.ERROR_already_connected;
        }
        List<string> path = new List<string>();
        if (defaultChannelArray != null)
        {
            foreach (string name in defaultChannelArray)
            {
                if (string.IsNullOrEmpty(name))
                {
                    break;
                }
                path.Add(name);
            }
        }
        c.Status = PluginConnectStatus.STATUS_CONNECTING;
        string[] channelPath = path.ToArray();
        TeamSpeakServer.Post(() => TeamSpeakServer.CompleteConnect(c, identity, ip, port, nickname, channelPath, serverPassword));
        return OK;
    }

    public static uint ts3client_stopConnection(ulong serverConnectionHandlerID, string quitMessage)
    {
        Connection c;
        uint error = Conn(serverConnectionHandlerID, out c);
        if (error != OK)
        {
            return error;
        }
        if (c.Status == PluginConnectStatus.STATUS_DISCONNECTED)
        {
            return Error.ERROR_not_connected;
        }
        if (c.Self != null)
        {
            TeamSpeakServer.RemoveClient(c.Self);
            c.Self = null;
        }
        c.Status = PluginConnectStatus.STATUS_DISCONNECTED;
        TeamSpeakServer.Post(() => TeamSpeakServer.Callbacks().onConnectStatusChangeEvent(c.Handler, (int)PluginConnectStatus.STATUS_DISCONNECTED, OK));
        return OK;
    }

    public static uint ts3client_getConnectionStatus(ulong serverConnectionHandlerID, out int result)
    {
        Connection c;
        uint error = Conn(serverConnectionHandlerID, out c);
        result = error == OK ? (int)c.Status : 0;
        return error;
    }

    public static uint ts3client_getClientID(ulong serverConnectionHandlerID, out ushort result)
    {
        Connection c;
        uint error = Live(serverConnectionHandlerID, out c);
        result = error == OK ? c.Self.Id : (ushort)0;
        return error;
    }

    // ---------------------------------------------------------------- server, clients and self

    public static uint ts3client_requestServerVariables(ulong serverConnectionHandlerID)
    {
        Connection c;
        return Live(serverConnectionHandlerID, out c);
    }

    public static uint ts3client_getServerVariableAsString(ulong serverConnectionHandlerID, VirtualServerProperties flag, out IntPtr result)
    {
        Connection c;
        uint error = Live(serverConnectionHandlerID, out c);
        string value = flag == VirtualServerProperties.VIRTUALSERVER_NAME ? TeamSpeakServer.Name : TeamSpeakServer.MaxClients.ToString();
        result = error == OK ? Str(value) : IntPtr.Zero;
        return error;
    }

    public static uint ts3client_getServerVariableAsInt(ulong serverConnectionHandlerID, VirtualServerProperties flag, out int result)
    {
        IntPtr text;
        uint error = ts3client_getServerVariableAsString(serverConnectionHandlerID, flag, out text);
        result = error == OK ? ParseInt(Marshal.PtrToStringAnsi(text)) : 0;
        ts3client_freeMemory(text);
        return error;
    }

    public static uint ts3client_getServerVariableAsUInt64(ulong serverConnectionHandlerID, VirtualServerProperties flag, out ulong result)
    {
        int value;
        uint error = ts3client_getServerVariableAsInt(serverConnectionHandlerID, flag, out value);
        result = (ulong)Math.Max(value, 0);
        return error;
    }

    public static uint ts3client_getClientList(ulong serverConnectionHandlerID, out IntPtr result)
    {
        Connection c;
        uint error = Live(serverConnectionHandlerID, out c);
        result = error == OK ? ClientIds(new List<ushort>(TeamSpeakServer.clients.Keys)) : IntPtr.Zero;
        return error;
    }

    public static uint ts3client_requestClientVariables(ulong serverConnectionHandlerID, ushort clientID, IntPtr returnCode)
    {
        TeamSpeakServer.Client client;
        return Client(serverConnectionHandlerID, clientID, out client);
    }

    public static uint ts3client_getClientVariableAsString(ulong serverConnectionHandlerID, ushort clientID, ClientProperties flag, out IntPtr result)
    {
        TeamSpeakServer.Client client;
        uint error = Client(serverConnectionHandlerID, clientID, out client);
        result = error == OK ? Str(TeamSpeakServer.Variable(client, flag)) : IntPtr.Zero;
        return error;
    }

    public static uint ts3client_getClientVariableAsInt(ulong serverConnectionHandlerID, ushort clientID, ClientProperties flag, out int result)
    {
        TeamSpeakServer.Client client;
        uint error = Client(serverConnectionHandlerID, clientID, out client);
        result = error == OK ? ParseInt(TeamSpeakServer.Variable(client, flag)) : 0;
        return error;
    }

    public static uint ts3client_getClientVariableAsUInt64(ulong serverConnectionHandlerID, ushort clientID, ClientProperties flag, out ulong result)
    {
        TeamSpeakServer.Client client;
        uint error = Client(serverConnectionHandlerID, clientID, out client);
        result = error == OK ? ParseUInt64(TeamSpeakServer.Variable(client, flag)) : 0;
        return error;
    }

    /// <summary>This client's own value: what was set, even before flushClientSelfUpdates.</summary>
    public static uint ts3client_getClientSelfVariableAsString(ulong serverConnectionHandlerID, ClientProperties flag, out IntPtr result)
    {
        Connection c;
        result = IntPtr.Zero;
        uint error = Conn(serverConnectionHandlerID, out c);
        if (error != OK)
        {
            return error;
        }
        string value;
        if (!c.SelfVars.TryGetValue(flag, out value))
        {
            value = c.Self != null ? TeamSpeakServer.Variable(c.Self, flag) : "";
        }
        result = Str(value);
        return OK;
    }

    public static uint ts3client_getClientSelfVariableAsInt(ulong serverConnectionHandlerID, ClientProperties flag, out int result)
    {
        IntPtr text;
        uint error = ts3client_getClientSelfVariableAsString(serverConnectionHandlerID, flag, out text);
        result = error == OK ? ParseInt(Marshal.PtrToStringAnsi(text)) : 0;
        ts3client_freeMemory(text);
        return error;
    }

    public static uint ts3client_setClientSelfVariableAsString(ulong serverConnectionHandlerID, ClientProperties flag, string value)
    {
        Connection c;
        uint error = Conn(serverConnectionHandlerID, out c);
        if (error == OK)
        {
            c.SelfVars[flag] = value ?? "";
        }
        return error;
    }

    public static uint ts3client_setClientSelfVariableAsInt(ulong serverConnectionHandlerID, ClientProperties flag, int value)
    {
        return ts3client_setClientSelfVariableAsString(serverConnectionHandlerID, flag, value.ToString());
    }

    /// <summary>Publishes the self variables set since the last flush (CLIENT_INPUT_DEACTIVATED takes effect here).</summary>
    public static uint ts3client_flushClientSelfUpdates(ulong serverConnectionHandlerID, IntPtr returnCode)
    {
        Connection c;
        uint error = Live(serverConnectionHandlerID, out c);
        if (error != OK)
        {
            return error;
        }
        foreach (KeyValuePair<ClientProperties, string> pair in c.SelfVars)
        {
            if (pair.Key == ClientProperties.CLIENT_NICKNAME)
            {
                c.Self.Nickname = pair.Value;
            }
            else
            {
                c.Self.Vars[pair.Key] = pair.Value;
            }
        }
        TeamSpeakServer.UpdateOwnTalkStatus(c);
        return OK;
    }

    // ---------------------------------------------------------------- channels and moves

    public static uint ts3client_getChannelIDFromChannelNames(ulong serverConnectionHandlerID, string[] channelNameArray, out ulong result)
    {
        Connection c;
        result = 0;
        uint error = Live(serverConnectionHandlerID, out c);
        if (error != OK)
        {
            return error;
        }
        List<string> path = new List<string>();
        foreach (string name in channelNameArray ?? new string[0])
        {
            if (string.IsNullOrEmpty(name))
            {
                break;
            }
            path.Add(name);
        }
        result = path.Count == 0 ? 0 : TeamSpeakServer.FindPath(path, null);
        return OK;
    }

    public static uint ts3client_getChannelOfClient(ulong serverConnectionHandlerID, ushort clientID, out ulong result)
    {
        TeamSpeakServer.Client client;
        uint error = Client(serverConnectionHandlerID, clientID, out client);
        result = error == OK ? client.Channel : 0;
        return error;
    }

    public static uint ts3client_getChannelList(ulong serverConnectionHandlerID, out IntPtr result)
    {
        Connection c;
        result = IntPtr.Zero;
        uint error = Live(serverConnectionHandlerID, out c);
        if (error != OK)
        {
            return error;
        }
        List<ulong> ids = new List<ulong>(TeamSpeakServer.channels.Keys);
        result = Marshal.AllocHGlobal(8 * (ids.Count + 1));
        for (int i = 0; i <= ids.Count; i++)
        {
            Marshal.WriteInt64(result, 8 * i, i < ids.Count ? (long)ids[i] : 0L);
        }
        return OK;
    }

    public static uint ts3client_getChannelClientList(ulong serverConnectionHandlerID, ulong channelID, out IntPtr result)
    {
        TeamSpeakServer.Channel channel;
        result = IntPtr.Zero;
        uint error = Channel(serverConnectionHandlerID, channelID, out channel);
        if (error != OK)
        {
            return error;
        }
        List<ushort> ids = new List<ushort>();
        foreach (TeamSpeakServer.Client client in TeamSpeakServer.clients.Values)
        {
            if (client.Channel == channelID)
            {
                ids.Add(client.Id);
            }
        }
        result = ClientIds(ids);
        return OK;
    }

    public static uint ts3client_getParentChannelOfChannel(ulong serverConnectionHandlerID, ulong channelID, out ulong result)
    {
        TeamSpeakServer.Channel channel;
        uint error = Channel(serverConnectionHandlerID, channelID, out channel);
        result = error == OK ? channel.Parent : 0;
        return error;
    }

    /// <summary>Seconds since the last client left the channel (0 while someone is in it).</summary>
    public static uint ts3client_getChannelEmptySecs(ulong serverConnectionHandlerID, ulong channelID, out int result)
    {
        TeamSpeakServer.Channel channel;
        result = 0;
        uint error = Channel(serverConnectionHandlerID, channelID, out channel);
        if (error != OK)
        {
            return error;
        }
        foreach (TeamSpeakServer.Client client in TeamSpeakServer.clients.Values)
        {
            if (client.Channel == channelID)
            {
                return OK;
            }
        }
        result = (int)(Time.realtimeSinceStartup - channel.LastLeft);
        return OK;
    }

    public static uint ts3client_getChannelVariableAsString(ulong serverConnectionHandlerID, ulong channelID, ChannelProperties flag, out IntPtr result)
    {
        TeamSpeakServer.Channel channel;
        uint error = Channel(serverConnectionHandlerID, channelID, out channel);
        string value;
        if (flag == ChannelProperties.CHANNEL_NAME || channel == null || !channel.Vars.TryGetValue(flag, out value))
        {
            value = flag == ChannelProperties.CHANNEL_NAME && channel != null ? channel.Name : "";
        }
        result = error == OK ? Str(value) : IntPtr.Zero;
        return error;
    }

    public static uint ts3client_getChannelVariableAsInt(ulong serverConnectionHandlerID, ulong channelID, ChannelProperties flag, out int result)
    {
        IntPtr text;
        uint error = ts3client_getChannelVariableAsString(serverConnectionHandlerID, channelID, flag, out text);
        result = error == OK ? ParseInt(Marshal.PtrToStringAnsi(text)) : 0;
        ts3client_freeMemory(text);
        return error;
    }

    public static uint ts3client_getChannelVariableAsUInt64(ulong serverConnectionHandlerID, ulong channelID, ChannelProperties flag, out ulong result)
    {
        IntPtr text;
        uint error = ts3client_getChannelVariableAsString(serverConnectionHandlerID, channelID, flag, out text);
        result = error == OK ? ParseUInt64(Marshal.PtrToStringAnsi(text)) : 0;
        ts3client_freeMemory(text);
        return error;
    }

    /// <summary>Channel 0 collects the variables of a channel that ts3client_flushChannelCreation makes.</summary>
    public static uint ts3client_setChannelVariableAsString(ulong serverConnectionHandlerID, ulong channelID, ChannelProperties flag, string value)
    {
        Connection c;
        uint error = Live(serverConnectionHandlerID, out c);
        if (error != OK)
        {
            return error;
        }
        if (channelID == 0)
        {
            c.NewChannelVars[flag] = value ?? "";
            return OK;
        }
        TeamSpeakServer.Channel channel;
        if (!TeamSpeakServer.channels.TryGetValue(channelID, out channel))
        {
            return Error.ERROR_channel_invalid_id;
        }
        if (flag == ChannelProperties.CHANNEL_NAME)
        {
            channel.Name = value ?? "";
        }
        else
        {
            channel.Vars[flag] = value ?? "";
        }
        return OK;
    }

    public static uint ts3client_setChannelVariableAsInt(ulong serverConnectionHandlerID, ulong channelID, ChannelProperties flag, int value)
    {
        return ts3client_setChannelVariableAsString(serverConnectionHandlerID, channelID, flag, value.ToString());
    }

    public static uint ts3client_setChannelVariableAsUInt64(ulong serverConnectionHandlerID, ulong channelID, ChannelProperties flag, ulong value)
    {
        return ts3client_setChannelVariableAsString(serverConnectionHandlerID, channelID, flag, value.ToString());
    }

    public static uint ts3client_flushChannelUpdates(ulong serverConnectionHandlerID, ulong channelID, IntPtr returnCode)
    {
        TeamSpeakServer.Channel channel;
        return Channel(serverConnectionHandlerID, channelID, out channel);
    }

    /// <summary>Creates the channel described on channel 0 under the parent; onNewChannelCreatedEvent follows, with this client as invoker.</summary>
    public static uint ts3client_flushChannelCreation(ulong serverConnectionHandlerID, ulong channelParentID, IntPtr returnCode)
    {
        Connection c;
        uint error = Live(serverConnectionHandlerID, out c);
        if (error != OK)
        {
            return error;
        }
        string name;
        if (!c.NewChannelVars.TryGetValue(ChannelProperties.CHANNEL_NAME, out name) || (channelParentID != 0 && !TeamSpeakServer.channels.ContainsKey(channelParentID)))
        {
            return Error.ERROR_parameter_invalid;
        }
        c.NewChannelVars.Clear();
        TeamSpeakServer.Channel channel = TeamSpeakServer.NewChannel(name, channelParentID);
        TeamSpeakServer.Client invoker = c.Self;
        TeamSpeakServer.Post(() => TeamSpeakServer.ToLocals(l => TeamSpeakServer.Callbacks().onNewChannelCreatedEvent(l.Handler, channel.Id, channel.Parent, invoker.Id, invoker.Nickname, invoker.UniqueId)));
        return OK;
    }

    public static uint ts3client_requestChannelDescription(ulong serverConnectionHandlerID, ulong channelID, IntPtr returnCode)
    {
        TeamSpeakServer.Channel channel;
        return Channel(serverConnectionHandlerID, channelID, out channel);
    }

    public static uint ts3client_requestChannelSubscribe(ulong serverConnectionHandlerID, ulong[] channelIDArray, IntPtr returnCode)
    {
        Connection c;
        return Live(serverConnectionHandlerID, out c);
    }

    public static uint ts3client_requestChannelUnsubscribe(ulong serverConnectionHandlerID, ulong[] channelIDArray, IntPtr returnCode)
    {
        Connection c;
        return Live(serverConnectionHandlerID, out c);
    }

    public static uint ts3client_requestChannelSubscribeAll(ulong serverConnectionHandlerID, IntPtr returnCode)
    {
        Connection c;
        return Live(serverConnectionHandlerID, out c);
    }

    public static uint ts3client_requestChannelUnsubscribeAll(ulong serverConnectionHandlerID, IntPtr returnCode)
    {
        Connection c;
        return Live(serverConnectionHandlerID, out c);
    }

    /// <summary>The server moves the client on the next frame (onClientMoveMovedEvent), or refuses (onServerErrorEvent).</summary>
    public static uint ts3client_requestClientMove(ulong serverConnectionHandlerID, ushort clientID, ulong newChannelID, string password, IntPtr returnCode)
    {
        Connection c;
        uint error = Live(serverConnectionHandlerID, out c);
        if (error != OK)
        {
            return error;
        }
        TeamSpeakServer.Client mover = c.Self;
        TeamSpeakServer.Post(() =>
        {
            TeamSpeakServer.Client client;
            if (!TeamSpeakServer.clients.TryGetValue(clientID, out client))
            {
                TeamSpeakServer.ServerError(c, Error.ERROR_client_invalid_id);
            }
            else if (!TeamSpeakServer.channels.ContainsKey(newChannelID))
            {
                TeamSpeakServer.ServerError(c, Error.ERROR_channel_invalid_id);
            }
            else if (client.Channel == newChannelID)
            {
                TeamSpeakServer.ServerError(c, Error.ERROR_channel_already_in);
            }
            else
            {
                ulong old = client.Channel;
                client.Channel = newChannelID;
                TeamSpeakServer.channels[old].LastLeft = Time.realtimeSinceStartup;
                TeamSpeakServer.ToLocals(l => TeamSpeakServer.Callbacks().onClientMoveMovedEvent(l.Handler, clientID, old, newChannelID, 1, mover.Id, mover.Nickname, mover.UniqueId, ""));
            }
        });
        return OK;
    }

    public static uint ts3client_requestClientKickFromChannel(ulong serverConnectionHandlerID, ushort clientID, string kickReason, IntPtr returnCode)
    {
        TeamSpeakServer.Client client;
        return Client(serverConnectionHandlerID, clientID, out client);
    }

    public static uint ts3client_requestClientKickFromServer(ulong serverConnectionHandlerID, ushort clientID, string kickReason, IntPtr returnCode)
    {
        TeamSpeakServer.Client client;
        return Client(serverConnectionHandlerID, clientID, out client);
    }

    /// <summary>Muted clients' voice (and talk status) no longer reaches this client.</summary>
    public static uint ts3client_requestMuteClients(ulong serverConnectionHandlerID, ushort[] clientIDArray, IntPtr returnCode)
    {
        return Mute(serverConnectionHandlerID, clientIDArray, true);
    }

    public static uint ts3client_requestUnmuteClients(ulong serverConnectionHandlerID, ushort[] clientIDArray, IntPtr returnCode)
    {
        return Mute(serverConnectionHandlerID, clientIDArray, false);
    }

    private static uint Mute(ulong handler, ushort[] ids, bool mute)
    {
        Connection c;
        uint error = Live(handler, out c);
        if (error != OK)
        {
            return error;
        }
        foreach (ushort id in ids ?? new ushort[0])
        {
            if (!TeamSpeakServer.clients.ContainsKey(id))
            {
                TeamSpeakServer.ServerError(c, Error.ERROR_client_invalid_id);
            }
            else if (mute)
            {
                c.Muted.Add(id);
            }
            else
            {
                c.Muted.Remove(id);
            }
        }
        return OK;
    }

    public static uint ts3client_setClientVolumeModifier(ulong serverConnectionHandlerID, ushort clientID, float value)
    {
        Connection c;
        uint error = Conn(serverConnectionHandlerID, out c);
        if (error == OK)
        {
            c.Volumes[clientID] = value;
        }
        return error;
    }

    public static uint ts3client_allowWhispersFrom(ulong serverConnectionHandlerID, ushort clID)
    {
        Connection c;
        return Conn(serverConnectionHandlerID, out c);
    }

    public static uint ts3client_removeFromAllowedWhispersFrom(ulong serverConnectionHandlerID, ushort clID)
    {
        Connection c;
        return Conn(serverConnectionHandlerID, out c);
    }

    public static uint ts3client_requestClientSetWhisperList(ulong serverConnectionHandlerID, ushort clientID, ulong[] targetChannelIDArray, ushort[] targetClientIDArray, IntPtr returnCode)
    {
        Connection c;
        return Live(serverConnectionHandlerID, out c);
    }

    public static uint ts3client_requestSendChannelTextMsg(ulong serverConnectionHandlerID, string message, ulong targetChannelID, IntPtr returnCode)
    {
        TeamSpeakServer.Channel channel;
        return Channel(serverConnectionHandlerID, targetChannelID, out channel);
    }

    public static uint ts3client_requestSendServerTextMsg(ulong serverConnectionHandlerID, string message, IntPtr returnCode)
    {
        Connection c;
        return Live(serverConnectionHandlerID, out c);
    }

    public static uint ts3client_requestSendPrivateTextMsg(ulong serverConnectionHandlerID, string message, ushort targetClientID, IntPtr returnCode)
    {
        TeamSpeakServer.Client client;
        return Client(serverConnectionHandlerID, targetClientID, out client);
    }

    // ---------------------------------------------------------------- sound devices

    public static uint ts3client_registerCustomDevice(string deviceID, string deviceDisplayName, int capFrequency, int capChannels, int playFrequency, int playChannels)
    {
        if (string.IsNullOrEmpty(deviceID) || capFrequency <= 0 || playFrequency <= 0)
        {
            return Error.ERROR_parameter_invalid;
        }
        devices.RemoveAll(d => d.Key == deviceID);
        devices.Add(new KeyValuePair<string, string>(deviceID, deviceDisplayName ?? deviceID));
        return OK;
    }

    public static uint ts3client_unregisterCustomDevice(string deviceID)
    {
        return devices.RemoveAll(d => d.Key == deviceID) > 0 ? OK : Error.ERROR_sound_invalid_device;
    }

    public static uint ts3client_getDefaultCaptureMode(out IntPtr result)
    {
        result = Str(SoundMode);
        return OK;
    }

    public static uint ts3client_getDefaultPlayBackMode(out IntPtr result)
    {
        result = Str(SoundMode);
        return OK;
    }

    public static uint ts3client_getCaptureModeList(out IntPtr result)
    {
        result = Pointers(new[] { Str(SoundMode) });
        return OK;
    }

    public static uint ts3client_getPlaybackModeList(out IntPtr result)
    {
        result = Pointers(new[] { Str(SoundMode) });
        return OK;
    }

    public static uint ts3client_getDefaultCaptureDevice(string modeID, out IntPtr result)
    {
        result = IntPtr.Zero;
        if (modeID != SoundMode)
        {
            return Error.ERROR_sound_invalid_mode;
        }
        if (devices.Count == 0)
        {
            return Error.ERROR_sound_no_device;
        }
        result = Device(devices[0]);
        return OK;
    }

    public static uint ts3client_getDefaultPlaybackDevice(string modeID, out IntPtr result)
    {
        return ts3client_getDefaultCaptureDevice(modeID, out result);
    }

    public static uint ts3client_getCaptureDeviceList(string modeID, out IntPtr result)
    {
        result = IntPtr.Zero;
        if (modeID != SoundMode)
        {
            return Error.ERROR_sound_invalid_mode;
        }
        result = Pointers(devices.ConvertAll(Device));
        return OK;
    }

    public static uint ts3client_getPlaybackDeviceList(string modeID, out IntPtr result)
    {
        return ts3client_getCaptureDeviceList(modeID, out result);
    }

    /// <summary>An empty device id opens the default (first registered) device.</summary>
    public static uint ts3client_openCaptureDevice(ulong serverConnectionHandlerID, string modeID, string captureDevice)
    {
        Connection c;
        string device;
        uint error = OpenCheck(serverConnectionHandlerID, modeID, captureDevice, out c, out device);
        if (error == OK)
        {
            c.CaptureMode = SoundMode;
            c.CaptureDevice = device;
        }
        return error;
    }

    public static uint ts3client_openPlaybackDevice(ulong serverConnectionHandlerID, string modeID, string playbackDevice)
    {
        Connection c;
        string device;
        uint error = OpenCheck(serverConnectionHandlerID, modeID, playbackDevice, out c, out device);
        if (error == OK)
        {
            c.PlaybackMode = SoundMode;
            c.PlaybackDevice = device;
        }
        return error;
    }

    private static uint OpenCheck(ulong handler, string mode, string device, out Connection c, out string chosen)
    {
        chosen = string.IsNullOrEmpty(device) && devices.Count > 0 ? devices[0].Key : device;
        uint error = Conn(handler, out c);
        if (error != OK)
        {
            return error;
        }
        if (!string.IsNullOrEmpty(mode) && mode != SoundMode)
        {
            return Error.ERROR_sound_invalid_mode;
        }
        return HasDevice(chosen) ? OK : Error.ERROR_sound_invalid_device;
    }

    public static uint ts3client_activateCaptureDevice(ulong serverConnectionHandlerID)
    {
        Connection c;
        uint error = Conn(serverConnectionHandlerID, out c);
        return error != OK ? error : (c.CaptureDevice != null ? OK : Error.ERROR_sound_no_device);
    }

    public static uint ts3client_closeCaptureDevice(ulong serverConnectionHandlerID)
    {
        Connection c;
        uint error = Conn(serverConnectionHandlerID, out c);
        if (error == OK)
        {
            c.CaptureDevice = null;
            c.CaptureMode = null;
        }
        return error;
    }

    public static uint ts3client_closePlaybackDevice(ulong serverConnectionHandlerID)
    {
        Connection c;
        uint error = Conn(serverConnectionHandlerID, out c);
        if (error == OK)
        {
            c.PlaybackDevice = null;
            c.PlaybackMode = null;
        }
        return error;
    }

    public static uint ts3client_initiateGracefulPlaybackShutdown(ulong serverConnectionHandlerID)
    {
        return ts3client_closePlaybackDevice(serverConnectionHandlerID);
    }

    public static uint ts3client_getCurrentCaptureDeviceName(ulong serverConnectionHandlerID, out IntPtr result, out int isDefault)
    {
        Connection c;
        uint error = Conn(serverConnectionHandlerID, out c);
        return Current(error, c != null ? c.CaptureDevice : null, out result, out isDefault);
    }

    public static uint ts3client_getCurrentPlaybackDeviceName(ulong serverConnectionHandlerID, out IntPtr result, out int isDefault)
    {
        Connection c;
        uint error = Conn(serverConnectionHandlerID, out c);
        return Current(error, c != null ? c.PlaybackDevice : null, out result, out isDefault);
    }

    private static uint Current(uint error, string device, out IntPtr result, out int isDefault)
    {
        result = IntPtr.Zero;
        isDefault = 0;
        if (error == OK && device == null)
        {
            error = Error.ERROR_sound_no_device;
        }
        if (error == OK)
        {
            result = Str(device);
            isDefault = devices.Count > 0 && devices[0].Key == device ? 1 : 0;
        }
        return error;
    }

    public static uint ts3client_getCurrentCaptureMode(ulong serverConnectionHandlerID, out IntPtr result)
    {
        Connection c;
        uint error = Conn(serverConnectionHandlerID, out c);
        int unused;
        return Current(error, c != null ? c.CaptureMode : null, out result, out unused);
    }

    public static uint ts3client_getCurrentPlayBackMode(ulong serverConnectionHandlerID, out IntPtr result)
    {
        Connection c;
        uint error = Conn(serverConnectionHandlerID, out c);
        int unused;
        return Current(error, c != null ? c.PlaybackMode : null, out result, out unused);
    }

    /// <summary>The app's microphone samples for the custom device; their level is decibel_last_period.</summary>
    public static uint ts3client_processCustomCaptureData(string deviceName, short[] buffer, int samples)
    {
        if (!HasDevice(deviceName) || buffer == null || samples > buffer.Length)
        {
            return Error.ERROR_parameter_invalid;
        }
        double sum = 0;
        for (int i = 0; i < samples; i++)
        {
            sum += (double)buffer[i] * buffer[i];
        }
        double rms = samples > 0 ? Math.Sqrt(sum / samples) / short.MaxValue : 0;
        lastDecibel = rms > 0 ? (float)(20 * Math.Log10(rms)) : -100f;
        return OK;
    }

    /// <summary>Fills the playback buffer; the voices are not mixed here, so it is silence.</summary>
    public static uint ts3client_acquireCustomPlaybackData(string deviceName, short[] buffer, int samples)
    {
        if (!HasDevice(deviceName) || buffer == null || samples > buffer.Length)
        {
            return Error.ERROR_parameter_invalid;
        }
        Array.Clear(buffer, 0, samples);
        return OK;
    }

    // ---------------------------------------------------------------- configuration

    public static uint ts3client_getEncodeConfigValue(ulong serverConnectionHandlerID, string ident, out IntPtr result)
    {
        Connection c;
        result = IntPtr.Zero;
        uint error = Live(serverConnectionHandlerID, out c);
        if (error != OK)
        {
            return error;
        }
        switch (ident)
        {
            case "name": result = Str("Opus Voice"); return OK;
            case "quality": result = Str("7"); return OK;
            case "bitrate": result = Str("24000"); return OK;
        }
        return Error.ERROR_parameter_invalid;
    }

    public static uint ts3client_getPlaybackConfigValueAsFloat(ulong serverConnectionHandlerID, string ident, out float result)
    {
        Connection c;
        result = 0f;
        uint error = Conn(serverConnectionHandlerID, out c);
        if (error == OK)
        {
            float.TryParse(Config(c, "playback:" + ident), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out result);
        }
        return error;
    }

    public static uint ts3client_setPlaybackConfigValue(ulong serverConnectionHandlerID, string ident, string value)
    {
        Connection c;
        uint error = Conn(serverConnectionHandlerID, out c);
        if (error == OK)
        {
            c.Config["playback:" + ident] = value;
        }
        return error;
    }

    public static uint ts3client_getPreProcessorConfigValue(ulong serverConnectionHandlerID, string ident, out IntPtr result)
    {
        Connection c;
        uint error = Conn(serverConnectionHandlerID, out c);
        result = error == OK ? Str(Config(c, "preprocessor:" + ident)) : IntPtr.Zero;
        return error;
    }

    public static uint ts3client_setPreProcessorConfigValue(ulong serverConnectionHandlerID, string ident, string value)
    {
        Connection c;
        uint error = Conn(serverConnectionHandlerID, out c);
        if (error == OK)
        {
            c.Config["preprocessor:" + ident] = value;
        }
        return error;
    }

    public static uint ts3client_getPreProcessorInfoValueFloat(ulong serverConnectionHandlerID, string ident, out float result)
    {
        Connection c;
        uint error = Conn(serverConnectionHandlerID, out c);
        result = error == OK && ident == "decibel_last_period" ? lastDecibel : 0f;
        return error == OK && ident != "decibel_last_period" ? Error.ERROR_parameter_invalid : error;
    }

    public static uint ts3client_setLocalTestMode(ulong serverConnectionHandlerID, int status)
    {
        Connection c;
        return Conn(serverConnectionHandlerID, out c);
    }

    public static uint ts3client_startVoiceRecording(ulong serverConnectionHandlerID)
    {
        Connection c;
        return Live(serverConnectionHandlerID, out c);
    }

    public static uint ts3client_stopVoiceRecording(ulong serverConnectionHandlerID)
    {
        Connection c;
        return Live(serverConnectionHandlerID, out c);
    }

    // ---------------------------------------------------------------- wave files and 3D

    public static uint ts3client_playWaveFile(ulong serverConnectionHandlerID, string path)
    {
        ulong handle;
        uint error = ts3client_playWaveFileHandle(serverConnectionHandlerID, path, 0, out handle);
        waves.Remove(handle);
        return error;
    }

    public static uint ts3client_playWaveFileHandle(ulong serverConnectionHandlerID, string path, int loop, out ulong waveHandle)
    {
        Connection c;
        waveHandle = 0;
        uint error = Conn(serverConnectionHandlerID, out c);
        if (error != OK)
        {
            return error;
        }
        if (!File.Exists(path))
        {
            return Error.ERROR_file_not_found;
        }
        waveHandle = nextWave++;
        waves[waveHandle] = path;
        return OK;
    }

    public static uint ts3client_pauseWaveFileHandle(ulong serverConnectionHandlerID, ulong waveHandle, int pause)
    {
        return waves.ContainsKey(waveHandle) ? OK : Error.ERROR_wave_handle_invalid;
    }

    public static uint ts3client_closeWaveFileHandle(ulong serverConnectionHandlerID, ulong waveHandle)
    {
        return waves.Remove(waveHandle) ? OK : Error.ERROR_wave_handle_invalid;
    }

    public static uint ts3client_set3DWaveAttributes(ulong serverConnectionHandlerID, ulong waveHandle, out TS3_VECTOR position)
    {
        position = new TS3_VECTOR();
        return waves.ContainsKey(waveHandle) ? OK : Error.ERROR_wave_handle_invalid;
    }

    public static uint ts3client_systemset3DListenerAttributes(ulong serverConnectionHandlerID, out TS3_VECTOR position, out TS3_VECTOR forward, out TS3_VECTOR up)
    {
        position = new TS3_VECTOR();
        forward = new TS3_VECTOR();
        up = new TS3_VECTOR();
        Connection c;
        return Conn(serverConnectionHandlerID, out c);
    }

    public static uint ts3client_systemset3DSettings(ulong serverConnectionHandlerID, float distanceFactor, float rolloffScale)
    {
        Connection c;
        return Conn(serverConnectionHandlerID, out c);
    }

    public static uint ts3client_channelset3DAttributes(ulong serverConnectionHandlerID, ushort clientID, out TS3_VECTOR position)
    {
        position = new TS3_VECTOR();
        TeamSpeakServer.Client client;
        return Client(serverConnectionHandlerID, clientID, out client);
    }

    // ---------------------------------------------------------------- speed limits

    public static uint ts3client_getInstanceSpeedLimitUp(out ulong limit)
    {
        limit = instanceLimitUp;
        return OK;
    }

    public static uint ts3client_getInstanceSpeedLimitDown(out ulong limit)
    {
        limit = instanceLimitDown;
        return OK;
    }

    public static uint ts3client_setInstanceSpeedLimitUp(ulong newLimit)
    {
        instanceLimitUp = newLimit;
        return OK;
    }

    public static uint ts3client_setInstanceSpeedLimitDown(ulong newLimit)
    {
        instanceLimitDown = newLimit;
        return OK;
    }

    public static uint ts3client_getServerConnectionHandlerSpeedLimitUp(ulong serverConnectionHandlerID, out ulong limit)
    {
        Connection c;
        uint error = Conn(serverConnectionHandlerID, out c);
        limit = error == OK ? c.SpeedLimitUp : 0;
        return error;
    }

    public static uint ts3client_getServerConnectionHandlerSpeedLimitDown(ulong serverConnectionHandlerID, out ulong limit)
    {
        Connection c;
        uint error = Conn(serverConnectionHandlerID, out c);
        limit = error == OK ? c.SpeedLimitDown : 0;
        return error;
    }

    public static uint ts3client_setServerConnectionHandlerSpeedLimitUp(ulong serverConnectionHandlerID, ulong newLimit)
    {
        Connection c;
        uint error = Conn(serverConnectionHandlerID, out c);
        if (error == OK)
        {
            c.SpeedLimitUp = newLimit;
        }
        return error;
    }

    public static uint ts3client_setServerConnectionHandlerSpeedLimitDown(ulong serverConnectionHandlerID, ulong newLimit)
    {
        Connection c;
        uint error = Conn(serverConnectionHandlerID, out c);
        if (error == OK)
        {
            c.SpeedLimitDown = newLimit;
        }
        return error;
    }

    public static uint ts3client_getTransferSpeedLimit(ushort transferID, out ulong limit)
    {
        transferLimits.TryGetValue(transferID, out limit);
        return OK;
    }

    public static uint ts3client_setTransferSpeedLimit(ushort transferID, ulong newLimit)
    {
        transferLimits[transferID] = newLimit;
        return OK;
    }
}
