// Stand-in for the TeamSpeak 3 client SDK (Unity layer): the enums and small types the game uses —
// ClientProperties, VirtualServerProperties, ChannelProperties, TalkStatus, PluginConnectStatus,
// the error codes (Error), the SDK's TeamSpeakClient class (its nested types) and
// TeamSpeakAndroidEventHandler (does nothing off Android).
using System.Collections.Generic;
using UnityEngine;

public enum ClientProperties
{
    CLIENT_UNIQUE_IDENTIFIER,
    CLIENT_NICKNAME,
    CLIENT_INPUT_DEACTIVATED,
    CLIENT_META_DATA
}

public enum VirtualServerProperties
{
    VIRTUALSERVER_NAME,
    VIRTUALSERVER_MAXCLIENTS
}

public enum ChannelProperties
{
    CHANNEL_NAME
}

public enum TalkStatus
{
    STATUS_NOT_TALKING = 0,
    STATUS_TALKING = 1,
    STATUS_TALKING_WHILE_DISABLED = 2
}

public enum PluginConnectStatus
{
    STATUS_DISCONNECTED = 0,
    STATUS_CONNECTING,
    STATUS_CONNECTED,
    STATUS_CONNECTION_ESTABLISHING,
    STATUS_CONNECTION_ESTABLISHED
}

/// <summary>Return codes of the ts3client_* calls; TeamSpeakInterface.ts3client_getErrorMessage gives their text.</summary>
public static class Error
{
    public const uint ERROR_ok = 0x0000;
    public const uint ERROR_parameter_invalid = 0x0002;
    public const uint ERROR_client_invalid_id = 0x0200;
    public const uint ERROR_channel_invalid_id = 0x0300;
    public const uint ERROR_channel_already_in = 0x0301;
    public const uint ERROR_server_invalid_password = 0x0400;
    public const uint ERROR_not_connected = 0x0500;
    public const uint ERROR_already_connected = 0x0501;
    public const uint ERROR_failed_connection_initialisation = 0x0502;
    public const uint ERROR_invalid_server_connection_handler_id = 0x0503;
    public const uint ERROR_connection_lost = 0x0504;

    internal static readonly Dictionary<uint, string> Messages = new Dictionary<uint, string>
    {
        { ERROR_ok, "ok" },
        { ERROR_parameter_invalid, "invalid parameter" },
        { ERROR_client_invalid_id, "invalid clientID" },
        { ERROR_channel_invalid_id, "invalid channelID" },
        { ERROR_channel_already_in, "already member of channel" },
        { ERROR_server_invalid_password, "invalid server password" },
        { ERROR_not_connected, "not connected" },
        { ERROR_already_connected, "already connected" },
        { ERROR_failed_connection_initialisation, "failed connection initialization" },
        { ERROR_invalid_server_connection_handler_id, "invalid serverconnectionhandlerID" },
        { ERROR_connection_lost, "connection lost" }
    };
}

/// <summary>The SDK's sample client class; the game uses its nested types.</summary>
public class TeamSpeakClient
{
    public class TeamSpeakError
    {
        public readonly uint errorCode;
        public readonly string errorMessage;

        public TeamSpeakError(uint errorCode, string errorMessage)
        {
            this.errorCode = errorCode;
            this.errorMessage = errorMessage;
        }

        public override string ToString()
        {
            return "TeamSpeak error " + errorCode + ": " + errorMessage;
        }
    }

    public class TeamSpeakSoundDevice
    {
        public string deviceName;
        public string deviceID;

        public TeamSpeakSoundDevice(string deviceName, string deviceID)
        {
            this.deviceName = deviceName;
            this.deviceID = deviceID;
        }
    }

    public enum EncodeConfig { name, quality, bitrate }

    public enum PlaybackConfig { volume_modifier, volume_factor_wave }

    public enum PreProcessorConfig { denoise, vad, voiceactivation_level, agc }

    public enum PreProcessorInfo { decibel_last_period }
}

/// <summary>On Android it forwards the app's pause to the audio; off Android there is nothing to do.</summary>
public class TeamSpeakAndroidEventHandler : MonoBehaviour
{
}
