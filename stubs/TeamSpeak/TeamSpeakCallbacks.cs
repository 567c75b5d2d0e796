// Stand-in for the TeamSpeak 3 client SDK (Unity layer): TeamSpeakCallbacks and the callback
// tables. Init fills the table with functions that raise the static events; the client library
// (TeamSpeakInterface / TeamSpeakServer) calls only a registered table, so before Init no event is
// raised. Events are raised on the frame loop (see TeamSpeakServer).
using System;

public struct ClientUIFunctions
{
    public Action<ulong, int, uint> onConnectStatusChangeEvent;
    public Action<ulong, int, int, ushort> onTalkStatusChangeEvent;
    public Action<ulong, ulong, ulong, ushort, string, string> onNewChannelCreatedEvent;
    public Action<ulong, ushort, ulong, ulong, int, string> onClientMoveEvent;
    public Action<ulong, ushort, ulong, ulong, int, ushort, string, string, string> onClientMoveMovedEvent;
    public Action<ulong, string, uint, string, string> onServerErrorEvent;
}

public struct ClientUIFunctionsRare
{
}

public static class TeamSpeakCallbacks
{
    /// <summary>(serverConnectionHandlerID, newStatus: PluginConnectStatus, errorNumber)</summary>
    public static event Action<ulong, int, uint> onConnectStatusChangeEvent;

    /// <summary>(serverConnectionHandlerID, status: TalkStatus, isReceivedWhisper, clientID)</summary>
    public static event Action<ulong, int, int, ushort> onTalkStatusChangeEvent;

    /// <summary>(serverConnectionHandlerID, channelID, channelParentID, invokerID, invokerName, invokerUniqueIdentifier)</summary>
    public static event Action<ulong, ulong, ulong, ushort, string, string> onNewChannelCreatedEvent;

    /// <summary>A client entered (visibility 0), changed (1) or left (2, new channel 0) channels by itself.</summary>
    public static event Action<ulong, ushort, ulong, ulong, int, string> onClientMoveEvent;

    /// <summary>(handler, clientID, oldChannelID, newChannelID, visibility, moverID, moverName, moverUniqueIdentifier, moveMessage)</summary>
    public static event Action<ulong, ushort, ulong, ulong, int, ushort, string, string, string> onClientMoveMovedEvent;

    /// <summary>(handler, errorMessage, error, returnCode, extraMessage): a request the server refused.</summary>
    public static event Action<ulong, string, uint, string, string> onServerErrorEvent;

    /// <summary>The table the client library calls (set by Init).</summary>
    internal static ClientUIFunctions? Registered;

    public static void Init(ref ClientUIFunctions cbs)
    {
        cbs.onConnectStatusChangeEvent = (h, s, e) => { if (onConnectStatusChangeEvent != null) onConnectStatusChangeEvent(h, s, e); };
        cbs.onTalkStatusChangeEvent = (h, s, w, c) => { if (onTalkStatusChangeEvent != null) onTalkStatusChangeEvent(h, s, w, c); };
        cbs.onNewChannelCreatedEvent = (h, c, p, i, n, u) => { if (onNewChannelCreatedEvent != null) onNewChannelCreatedEvent(h, c, p, i, n, u); };
        cbs.onClientMoveEvent = (h, c, o, n, v, m) => { if (onClientMoveEvent != null) onClientMoveEvent(h, c, o, n, v, m); };
        cbs.onClientMoveMovedEvent = (h, c, o, n, v, mi, mn, mu, m) => { if (onClientMoveMovedEvent != null) onClientMoveMovedEvent(h, c, o, n, v, mi, mn, mu, m); };
        cbs.onServerErrorEvent = (h, m, e, r, x) => { if (onServerErrorEvent != null) onServerErrorEvent(h, m, e, r, x); };
        Registered = cbs;
    }
}
