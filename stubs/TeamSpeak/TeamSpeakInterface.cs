// Stand-in for the TeamSpeak 3 client SDK (plain stand-in of the client library, in process):
// TeamSpeakInterface, the ts3client_* calls. The calls TeamSpeakBackend makes work on
// TeamSpeakServer's state: handlers, identity, connect and disconnect, own client id, self
// variables, channel lookup by names, moves, mute and volume. A move is made by the server on the
// next frame; a refused move or mute comes back as onServerErrorEvent. Strings come back as ANSI
// in unmanaged memory that the caller releases with ts3client_freeMemory. Every other call has no
// effect here: it checks the connection handler when it takes one and answers ERROR_ok with empty
// out-values (null pointers, 0).
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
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

    // ---------------------------------------------------------------- helpers

    private static uint Handle(ulong handler)
    {
        return TeamSpeakServer.connections.ContainsKey(handler) ? OK : Error.ERROR_invalid_server_connection_handler_id;
    }

    private static uint Conn(ulong handler, out Connection c)
    {
        return TeamSpeakServer.connections.TryGetValue(handler, out c) ? OK : Error.ERROR_invalid_server_connection_handler_id;
    }

    private static uint Live(ulong handler, out Connection c)
    {
        uint error = Conn(handler, out c);
        return error != OK ? error : (c.Connected ? OK : Error.ERROR_not_connected);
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

    /// <summary>
    /// Strings are written in the ANSI code page, while the SDK hands out UTF-8, so non-ASCII names
    /// can differ here. Each string comes from Marshal's HGlobal allocator, so ts3client_freeMemory
    /// is the one release that pairs with it.
    /// </summary>
    private static IntPtr Str(string s)
    {
        return Marshal.StringToHGlobalAnsi(s ?? "");
    }

    // ---------------------------------------------------------------- handlers, identity, errors

    public static uint ts3client_spawnNewServerConnectionHandler(int port, out ulong result)
    {
        // The port argument is ignored. Handler ids count up from TeamSpeakServer.nextHandler.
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
                TeamSpeakServer.clients.Remove(c.Self.Id);
            }
            TeamSpeakServer.connections.Remove(serverConnectionHandlerID);
        }
        return error;
    }

    public static uint ts3client_createIdentity(out IntPtr result)
    {
        // The result is 48 random bytes in Base64, not an SDK identity with a key pair.
        // startConnection here only checks that the identity is non-empty, so any such string
        // connects.
        byte[] key = new byte[48];
        System.Security.Cryptography.RandomNumberGenerator.Fill(key);
        result = Str(Convert.ToBase64String(key));
        return OK;
    }

    public static uint ts3client_freeMemory(IntPtr pointer)
    {
        if (pointer != IntPtr.Zero)
        {
            // FreeHGlobal pairs with the allocation in Str. A pointer that Str did not allocate
            // must not be passed here.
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

    // ---------------------------------------------------------------- connection and self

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
        // Only a non-empty identity and nickname are checked. defaultChannelPassword is never
        // passed on, so channel passwords have no effect in this stub.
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
        // quitMessage is ignored. The own client leaves the shared client table at once, before
        // the posted DISCONNECTED event runs on the next frame.
        if (c.Status == PluginConnectStatus.STATUS_DISCONNECTED)
        {
            return Error.ERROR_not_connected;
        }
        if (c.Self != null)
        {
            TeamSpeakServer.clients.Remove(c.Self.Id);
            c.Self = null;
        }
        c.Status = PluginConnectStatus.STATUS_DISCONNECTED;
        TeamSpeakServer.Post(() => TeamSpeakServer.Callbacks().onConnectStatusChangeEvent(c.Handler, (int)PluginConnectStatus.STATUS_DISCONNECTED, OK));
        return OK;
    }

    public static uint ts3client_getClientID(ulong serverConnectionHandlerID, out ushort result)
    {
        Connection c;
        uint error = Live(serverConnectionHandlerID, out c);
        result = error == OK ? c.Self.Id : (ushort)0;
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
        // returnCode is ignored, so no error event carries it back. Every stored self variable is
        // applied again on each flush: the nickname goes to Nickname and the rest to Vars.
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

    // ---------------------------------------------------------------- channels, moves, mute, volume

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

    /// <summary>The server moves the client on the next frame (onClientMoveMovedEvent), or refuses (onServerErrorEvent).</summary>
    public static uint ts3client_requestClientMove(ulong serverConnectionHandlerID, ushort clientID, ulong newChannelID, string password, IntPtr returnCode)
    {
        Connection c;
        uint error = Live(serverConnectionHandlerID, out c);
        if (error != OK)
        {
            return error;
        }
        // password and returnCode are ignored, and no permission is checked. The mover is the own
        // client as it is at the request, while the checks run on the next frame against the
        // tables as they are then.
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
                TeamSpeakServer.ToLocals(l => TeamSpeakServer.Callbacks().onClientMoveMovedEvent(l.Handler, clientID, old, newChannelID, 1, mover.Id, mover.Nickname, mover.UniqueId, ""));
            }
        });
        return OK;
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
        // returnCode is ignored. An unknown id raises a server error for that id, the loop goes on
        // with the remaining ids, and the call still returns ERROR_ok.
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

    // ---------------------------------------------------------------- no effect here: ERROR_ok, out-values empty

    public static uint ts3client_getClientLibVersion(out IntPtr result)
    {
        // The SDK returns its version string here, but this stub returns a null pointer, which
        // ts3client_freeMemory accepts.
        result = IntPtr.Zero;
        return OK;
    }

    public static uint ts3client_getClientLibVersionNumber(out ulong result)
    {
        result = 0;
        return OK;
    }

    public static uint ts3client_logMessage(string logMessage, LogLevel severity, string channel, ulong logID)
    {
        return OK;
    }

    public static uint ts3client_setLogVerbosity(LogLevel logVerbosity)
    {
        return OK;
    }

    public static uint ts3client_getConnectionStatus(ulong serverConnectionHandlerID, out int result)
    {
        // The result is always 0 whatever c.Status holds, while the SDK reports the handler's
        // current status. Here status changes are seen only through onConnectStatusChangeEvent.
        result = 0;
        return Handle(serverConnectionHandlerID);
    }

    public static uint ts3client_requestServerVariables(ulong serverConnectionHandlerID)
    {
        return Handle(serverConnectionHandlerID);
    }

    public static uint ts3client_getServerVariableAsString(ulong serverConnectionHandlerID, VirtualServerProperties flag, out IntPtr result)
    {
        result = IntPtr.Zero;
        return Handle(serverConnectionHandlerID);
    }

    public static uint ts3client_getServerVariableAsInt(ulong serverConnectionHandlerID, VirtualServerProperties flag, out int result)
    {
        result = 0;
        return Handle(serverConnectionHandlerID);
    }

    public static uint ts3client_getServerVariableAsUInt64(ulong serverConnectionHandlerID, VirtualServerProperties flag, out ulong result)
    {
        result = 0;
        return Handle(serverConnectionHandlerID);
    }

    public static uint ts3client_getClientList(ulong serverConnectionHandlerID, out IntPtr result)
    {
        // The SDK returns a zero-terminated array here, as it also does for the channel and
        // channel-client lists. This stub gives a null pointer instead, so a caller walking the
        // array gets nothing to read.
        result = IntPtr.Zero;
        return Handle(serverConnectionHandlerID);
    }

    public static uint ts3client_requestClientVariables(ulong serverConnectionHandlerID, ushort clientID, IntPtr returnCode)
    {
        return Handle(serverConnectionHandlerID);
    }

    public static uint ts3client_getClientVariableAsString(ulong serverConnectionHandlerID, ushort clientID, ClientProperties flag, out IntPtr result)
    {
        result = IntPtr.Zero;
        return Handle(serverConnectionHandlerID);
    }

    public static uint ts3client_getClientVariableAsInt(ulong serverConnectionHandlerID, ushort clientID, ClientProperties flag, out int result)
    {
        result = 0;
        return Handle(serverConnectionHandlerID);
    }

    public static uint ts3client_getClientVariableAsUInt64(ulong serverConnectionHandlerID, ushort clientID, ClientProperties flag, out ulong result)
    {
        result = 0;
        return Handle(serverConnectionHandlerID);
    }

    public static uint ts3client_getClientSelfVariableAsString(ulong serverConnectionHandlerID, ClientProperties flag, out IntPtr result)
    {
        result = IntPtr.Zero;
        return Handle(serverConnectionHandlerID);
    }

    public static uint ts3client_getClientSelfVariableAsInt(ulong serverConnectionHandlerID, ClientProperties flag, out int result)
    {
        result = 0;
        return Handle(serverConnectionHandlerID);
    }

    public static uint ts3client_getChannelList(ulong serverConnectionHandlerID, out IntPtr result)
    {
        result = IntPtr.Zero;
        return Handle(serverConnectionHandlerID);
    }

    public static uint ts3client_getChannelClientList(ulong serverConnectionHandlerID, ulong channelID, out IntPtr result)
    {
        result = IntPtr.Zero;
        return Handle(serverConnectionHandlerID);
    }

    public static uint ts3client_getParentChannelOfChannel(ulong serverConnectionHandlerID, ulong channelID, out ulong result)
    {
        result = 0;
        return Handle(serverConnectionHandlerID);
    }

    public static uint ts3client_getChannelEmptySecs(ulong serverConnectionHandlerID, ulong channelID, out int result)
    {
        result = 0;
        return Handle(serverConnectionHandlerID);
    }

    public static uint ts3client_getChannelVariableAsString(ulong serverConnectionHandlerID, ulong channelID, ChannelProperties flag, out IntPtr result)
    {
        result = IntPtr.Zero;
        return Handle(serverConnectionHandlerID);
    }

    public static uint ts3client_getChannelVariableAsInt(ulong serverConnectionHandlerID, ulong channelID, ChannelProperties flag, out int result)
    {
        result = 0;
        return Handle(serverConnectionHandlerID);
    }

    public static uint ts3client_getChannelVariableAsUInt64(ulong serverConnectionHandlerID, ulong channelID, ChannelProperties flag, out ulong result)
    {
        result = 0;
        return Handle(serverConnectionHandlerID);
    }

    public static uint ts3client_setChannelVariableAsString(ulong serverConnectionHandlerID, ulong channelID, ChannelProperties flag, string value)
    {
        return Handle(serverConnectionHandlerID);
    }

    public static uint ts3client_setChannelVariableAsInt(ulong serverConnectionHandlerID, ulong channelID, ChannelProperties flag, int value)
    {
        return Handle(serverConnectionHandlerID);
    }

    public static uint ts3client_setChannelVariableAsUInt64(ulong serverConnectionHandlerID, ulong channelID, ChannelProperties flag, ulong value)
    {
        return Handle(serverConnectionHandlerID);
    }

    public static uint ts3client_flushChannelUpdates(ulong serverConnectionHandlerID, ulong channelID, IntPtr returnCode)
    {
        return Handle(serverConnectionHandlerID);
    }

    public static uint ts3client_flushChannelCreation(ulong serverConnectionHandlerID, ulong channelParentID, IntPtr returnCode)
    {
        return Handle(serverConnectionHandlerID);
    }

    public static uint ts3client_requestChannelDescription(ulong serverConnectionHandlerID, ulong channelID, IntPtr returnCode)
    {
        return Handle(serverConnectionHandlerID);
    }

    public static uint ts3client_requestChannelSubscribe(ulong serverConnectionHandlerID, ulong[] channelIDArray, IntPtr returnCode)
    {
        return Handle(serverConnectionHandlerID);
    }

    public static uint ts3client_requestChannelUnsubscribe(ulong serverConnectionHandlerID, ulong[] channelIDArray, IntPtr returnCode)
    {
        return Handle(serverConnectionHandlerID);
    }

    public static uint ts3client_requestChannelSubscribeAll(ulong serverConnectionHandlerID, IntPtr returnCode)
    {
        return Handle(serverConnectionHandlerID);
    }

    public static uint ts3client_requestChannelUnsubscribeAll(ulong serverConnectionHandlerID, IntPtr returnCode)
    {
        return Handle(serverConnectionHandlerID);
    }

    public static uint ts3client_requestClientKickFromChannel(ulong serverConnectionHandlerID, ushort clientID, string kickReason, IntPtr returnCode)
    {
        return Handle(serverConnectionHandlerID);
    }

    public static uint ts3client_requestClientKickFromServer(ulong serverConnectionHandlerID, ushort clientID, string kickReason, IntPtr returnCode)
    {
        return Handle(serverConnectionHandlerID);
    }

    public static uint ts3client_allowWhispersFrom(ulong serverConnectionHandlerID, ushort clID)
    {
        return Handle(serverConnectionHandlerID);
    }

    public static uint ts3client_removeFromAllowedWhispersFrom(ulong serverConnectionHandlerID, ushort clID)
    {
        return Handle(serverConnectionHandlerID);
    }

    public static uint ts3client_requestClientSetWhisperList(ulong serverConnectionHandlerID, ushort clientID, ulong[] targetChannelIDArray, ushort[] targetClientIDArray, IntPtr returnCode)
    {
        return Handle(serverConnectionHandlerID);
    }

    public static uint ts3client_requestSendChannelTextMsg(ulong serverConnectionHandlerID, string message, ulong targetChannelID, IntPtr returnCode)
    {
        return Handle(serverConnectionHandlerID);
    }

    public static uint ts3client_requestSendServerTextMsg(ulong serverConnectionHandlerID, string message, IntPtr returnCode)
    {
        return Handle(serverConnectionHandlerID);
    }

    public static uint ts3client_requestSendPrivateTextMsg(ulong serverConnectionHandlerID, string message, ushort targetClientID, IntPtr returnCode)
    {
        return Handle(serverConnectionHandlerID);
    }

    public static uint ts3client_registerCustomDevice(string deviceID, string deviceDisplayName, int capFrequency, int capChannels, int playFrequency, int playChannels)
    {
        return OK;
    }

    public static uint ts3client_unregisterCustomDevice(string deviceID)
    {
        return OK;
    }

    public static uint ts3client_getDefaultCaptureMode(out IntPtr result)
    {
        result = IntPtr.Zero;
        return OK;
    }

    public static uint ts3client_getDefaultPlayBackMode(out IntPtr result)
    {
        result = IntPtr.Zero;
        return OK;
    }

    public static uint ts3client_getCaptureModeList(out IntPtr result)
    {
        result = IntPtr.Zero;
        return OK;
    }

    public static uint ts3client_getPlaybackModeList(out IntPtr result)
    {
        result = IntPtr.Zero;
        return OK;
    }

    public static uint ts3client_getDefaultCaptureDevice(string modeID, out IntPtr result)
    {
        result = IntPtr.Zero;
        return OK;
    }

    public static uint ts3client_getDefaultPlaybackDevice(string modeID, out IntPtr result)
    {
        result = IntPtr.Zero;
        return OK;
    }

    public static uint ts3client_getCaptureDeviceList(string modeID, out IntPtr result)
    {
        result = IntPtr.Zero;
        return OK;
    }

    public static uint ts3client_getPlaybackDeviceList(string modeID, out IntPtr result)
    {
        result = IntPtr.Zero;
        return OK;
    }

    public static uint ts3client_openCaptureDevice(ulong serverConnectionHandlerID, string modeID, string captureDevice)
    {
        return Handle(serverConnectionHandlerID);
    }

    public static uint ts3client_openPlaybackDevice(ulong serverConnectionHandlerID, string modeID, string playbackDevice)
    {
        return Handle(serverConnectionHandlerID);
    }

    public static uint ts3client_activateCaptureDevice(ulong serverConnectionHandlerID)
    {
        return Handle(serverConnectionHandlerID);
    }

    public static uint ts3client_closeCaptureDevice(ulong serverConnectionHandlerID)
    {
        return Handle(serverConnectionHandlerID);
    }

    public static uint ts3client_closePlaybackDevice(ulong serverConnectionHandlerID)
    {
        return Handle(serverConnectionHandlerID);
    }

    public static uint ts3client_initiateGracefulPlaybackShutdown(ulong serverConnectionHandlerID)
    {
        return Handle(serverConnectionHandlerID);
    }

    public static uint ts3client_getCurrentCaptureDeviceName(ulong serverConnectionHandlerID, out IntPtr result, out int isDefault)
    {
        result = IntPtr.Zero;
        isDefault = 0;
        return Handle(serverConnectionHandlerID);
    }

    public static uint ts3client_getCurrentPlaybackDeviceName(ulong serverConnectionHandlerID, out IntPtr result, out int isDefault)
    {
        result = IntPtr.Zero;
        isDefault = 0;
        return Handle(serverConnectionHandlerID);
    }

    public static uint ts3client_getCurrentCaptureMode(ulong serverConnectionHandlerID, out IntPtr result)
    {
        result = IntPtr.Zero;
        return Handle(serverConnectionHandlerID);
    }

    public static uint ts3client_getCurrentPlayBackMode(ulong serverConnectionHandlerID, out IntPtr result)
    {
        result = IntPtr.Zero;
        return Handle(serverConnectionHandlerID);
    }

    public static uint ts3client_processCustomCaptureData(string deviceName, short[] buffer, int samples)
    {
        return OK;
    }

    public static uint ts3client_acquireCustomPlaybackData(string deviceName, short[] buffer, int samples)
    {
        // The SDK fills buffer with mixed playback samples. Here the buffer is left as the caller
        // passed it, and the same holds for captured data, which is dropped.
        return OK;
    }

    public static uint ts3client_getEncodeConfigValue(ulong serverConnectionHandlerID, string ident, out IntPtr result)
    {
        result = IntPtr.Zero;
        return Handle(serverConnectionHandlerID);
    }

    public static uint ts3client_getPlaybackConfigValueAsFloat(ulong serverConnectionHandlerID, string ident, out float result)
    {
        result = 0;
        return Handle(serverConnectionHandlerID);
    }

    public static uint ts3client_setPlaybackConfigValue(ulong serverConnectionHandlerID, string ident, string value)
    {
        return Handle(serverConnectionHandlerID);
    }

    public static uint ts3client_getPreProcessorConfigValue(ulong serverConnectionHandlerID, string ident, out IntPtr result)
    {
        result = IntPtr.Zero;
        return Handle(serverConnectionHandlerID);
    }

    public static uint ts3client_setPreProcessorConfigValue(ulong serverConnectionHandlerID, string ident, string value)
    {
        return Handle(serverConnectionHandlerID);
    }

    public static uint ts3client_getPreProcessorInfoValueFloat(ulong serverConnectionHandlerID, string ident, out float result)
    {
        result = 0;
        return Handle(serverConnectionHandlerID);
    }

    public static uint ts3client_setLocalTestMode(ulong serverConnectionHandlerID, int status)
    {
        return Handle(serverConnectionHandlerID);
    }

    public static uint ts3client_startVoiceRecording(ulong serverConnectionHandlerID)
    {
        return Handle(serverConnectionHandlerID);
    }

    public static uint ts3client_stopVoiceRecording(ulong serverConnectionHandlerID)
    {
        return Handle(serverConnectionHandlerID);
    }

    public static uint ts3client_playWaveFile(ulong serverConnectionHandlerID, string path)
    {
        return Handle(serverConnectionHandlerID);
    }

    public static uint ts3client_playWaveFileHandle(ulong serverConnectionHandlerID, string path, int loop, out ulong waveHandle)
    {
        waveHandle = 0;
        return Handle(serverConnectionHandlerID);
    }

    public static uint ts3client_pauseWaveFileHandle(ulong serverConnectionHandlerID, ulong waveHandle, int pause)
    {
        return Handle(serverConnectionHandlerID);
    }

    public static uint ts3client_closeWaveFileHandle(ulong serverConnectionHandlerID, ulong waveHandle)
    {
        return Handle(serverConnectionHandlerID);
    }

    public static uint ts3client_set3DWaveAttributes(ulong serverConnectionHandlerID, ulong waveHandle, out TS3_VECTOR position)
    {
        // The SDK reads this vector as input. The out parameter here overwrites the caller's
        // vector with zeros, and the listener and client 3D calls below do the same.
        position = new TS3_VECTOR();
        return Handle(serverConnectionHandlerID);
    }

    public static uint ts3client_systemset3DListenerAttributes(ulong serverConnectionHandlerID, out TS3_VECTOR position, out TS3_VECTOR forward, out TS3_VECTOR up)
    {
        position = new TS3_VECTOR();
        forward = new TS3_VECTOR();
        up = new TS3_VECTOR();
        return Handle(serverConnectionHandlerID);
    }

    public static uint ts3client_systemset3DSettings(ulong serverConnectionHandlerID, float distanceFactor, float rolloffScale)
    {
        return Handle(serverConnectionHandlerID);
    }

    public static uint ts3client_channelset3DAttributes(ulong serverConnectionHandlerID, ushort clientID, out TS3_VECTOR position)
    {
        position = new TS3_VECTOR();
        return Handle(serverConnectionHandlerID);
    }

    public static uint ts3client_getInstanceSpeedLimitUp(out ulong limit)
    {
        limit = 0;
        return OK;
    }

    public static uint ts3client_getInstanceSpeedLimitDown(out ulong limit)
    {
        limit = 0;
        return OK;
    }

    public static uint ts3client_setInstanceSpeedLimitUp(ulong newLimit)
    {
        return OK;
    }

    public static uint ts3client_setInstanceSpeedLimitDown(ulong newLimit)
    {
        return OK;
    }

    public static uint ts3client_getServerConnectionHandlerSpeedLimitUp(ulong serverConnectionHandlerID, out ulong limit)
    {
        limit = 0;
        return Handle(serverConnectionHandlerID);
    }

    public static uint ts3client_getServerConnectionHandlerSpeedLimitDown(ulong serverConnectionHandlerID, out ulong limit)
    {
        limit = 0;
        return Handle(serverConnectionHandlerID);
    }

    public static uint ts3client_setServerConnectionHandlerSpeedLimitUp(ulong serverConnectionHandlerID, ulong newLimit)
    {
        return Handle(serverConnectionHandlerID);
    }

    public static uint ts3client_setServerConnectionHandlerSpeedLimitDown(ulong serverConnectionHandlerID, ulong newLimit)
    {
        return Handle(serverConnectionHandlerID);
    }

    public static uint ts3client_getTransferSpeedLimit(ushort transferID, out ulong limit)
    {
        limit = 0;
        return OK;
    }

    public static uint ts3client_setTransferSpeedLimit(ushort transferID, ulong newLimit)
    {
        return OK;
    }
}
