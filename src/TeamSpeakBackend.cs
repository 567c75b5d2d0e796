/*
 * Runs TeamSpeak voice chat for a Unity match through a client object shared by all instances. It
 * connects the player to a server and puts them in a channel named after the room, then tracks who
 * is talking and controls the microphone, the opponent's mute and the opponent's volume. Awake
 * fetches the client and subscribes to SDK callbacks, and Initialize has to run before Connect.
 * Once the connection is up, the connect-status callback stores this client's id, turns input off
 * and calls ProcessUserChannel. The join finishes either there or in the move callback, which
 * turns voice on and clears the opponent id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TeamSpeakBackend : MonoBehaviour, ISoundBackend
{
    public string serverAddress = "localhost";
    public int serverPort = 9987;
    public string serverPassword = "secret";
    /// <summary>
    /// Static, so every instance drives the same client; each Awake assigns it again from
    /// GetInstance.
    /// </summary>
    private static TeamSpeakClientLifeline ts3_client;
    private string playerName = null;
    private string channelName = null;
    private bool voiceEnabled = false;
    private bool opponentMuted = false;
    private float opponentVolume = 1.0f;
    private bool isEventHandlerPresent = false;
    /// <summary>
    /// Maps a client id to whether that client is talking right now. onTalkStatusChangeEvent fills
    /// it and nothing here removes entries, so ids from earlier matches stay in it.
    /// </summary>
    private Dictionary<ushort, bool> voiceStatus = new Dictionary<ushort, bool>();
    /// <summary>
    /// Set by Connect to the room name followed by an empty string. It is passed by ref to the SDK
    /// connect call and later used to look up the channel id.
    /// </summary>
    private string[] channelNames = null;
    /// <summary>
    /// This client's id, read when the connection is established; 0 until then.
    /// </summary>
    private UInt16 tsClientId = 0;
    /// <summary>
    /// 0 means no opponent chosen yet. The next talk event from any client other than tsClientId
    /// fills it.
    /// </summary>
    private UInt16 opClientId = 0;

    //*** start properties
    public bool OpponentTalking
    {
        get
        {
            // Unknown ids read as not talking, so this is false until the opponent has sent a talk
            // event.
            if (voiceStatus.ContainsKey(opClientId))
            {
                return voiceStatus[opClientId];
            }

            return false;
        }
    }

    public bool AmITalking
    {
        get
        {
            if (voiceStatus.ContainsKey(tsClientId))
            {
                return voiceStatus[tsClientId];
            }

            return false;
        }
    }

    public bool VoiceEnabled
    {
        get
        {
            return voiceEnabled;
        }
        set
        {
            voiceEnabled = value;
            // CLIENT_INPUT_DEACTIVATED 0 turns capture on and 1 turns it off. The flush is needed
            // to send the self-variable change to the server.
            if (voiceEnabled)
            {
                ts3_client.SetClientSelfVariableAsInt(ClientProperties.CLIENT_INPUT_DEACTIVATED, 0);
                ts3_client.FlushClientSelfUpdates();
            }
            else
            {
                ts3_client.SetClientSelfVariableAsInt(ClientProperties.CLIENT_INPUT_DEACTIVATED, 1);
                ts3_client.FlushClientSelfUpdates();
            }
        }
    } //turn on the voice
        
    public bool OpponentMuted
    {
        get
        {
            return opponentMuted;
        }
        set
        {
            // The field is stored before the request, so the getter returns the requested state
            // whatever the server does.
            opponentMuted = value;
            if (opponentMuted)
            {
                // Targets whichever client the talk events picked as opponent.
                ts3_client.RequestMuteClients(new ushort[] {opClientId});
            }
            else
            {
                ts3_client.RequestUnmuteClients(new ushort[] {opClientId});
            }
        }
    } //mute/unmute opponent

    public float OpponentVolume
    {
        get
        {
            return opponentVolume;
        }
        set
        {
            // The range is mapped linearly, for example 0 gives -8, 0.5 gives 0 and 1 gives 8. An
            // input of 1.7 is clamped to 1 and gives 8.
            opponentVolume = UnityEngine.Mathf.Clamp (value, 0f, 1f);//input should be 0..1 but in TS is defined from -8 to 8
            var targetLinearVal = -8f + 16f * opponentVolume;
            ts3_client.SetClientVolumeModifier(opClientId, targetLinearVal);
        }
    }
    //*** end properties

    private void Awake()
    {
        // The client has to be fetched here, before any property setter or Initialize touches
        // ts3_client.
        ts3_client = TeamSpeakClientLifeline.GetInstance();

        // These are static events, so OnDestroy has to remove the same handlers or they will keep
        // firing on a destroyed component.
        TeamSpeakCallbacks.onTalkStatusChangeEvent += onTalkStatusChangeEvent;
        TeamSpeakCallbacks.onConnectStatusChangeEvent += TeamSpeakCallbacks_onConnectStatusChangeEvent;
        TeamSpeakCallbacks.onNewChannelCreatedEvent += TeamSpeakCallbacks_onNewChannelCreatedEvent;
        TeamSpeakCallbacks.onClientMoveMovedEvent += TeamSpeakCallbacks_onClientMoveMovedEvent;
        TeamSpeakCallbacks.onServerErrorEvent += TeamSpeakCallbacks_onServerErrorEvent;

        TeamSpeakClientLifeline.logErrors = true;
    }

    /**
     * Performs one time initialization for team speak.
     */
    public void Initialize()
    {
        Logger.Log("Performing one time initialization for team speak instance");
        // InitClient has to succeed before CreateNewConnection. On failure the method only logs,
        // so callers cannot see the result.
        if (ts3_client.InitClient())
        {
            Logger.Log("Team Speak Instance Correctly Initialized, creating connection handler");
            if (ts3_client.CreateNewConnection())
            {
                Logger.Log("Connection resources correctly created, client ready to connect to servers");
 
                // GameObject.Find keeps separate backends from creating two handlers.
                // DontDestroyOnLoad keeps the handler across scene loads.
                if (!isEventHandlerPresent)
                {
                    Logger.Log("Creating Android Event handlers");
                    var androidEventHandler = GameObject.Find("TeamSpeakAndroidEventHandler");
                    if (androidEventHandler == null)
                    {
                        androidEventHandler = new GameObject("TeamSpeakAndroidEventHandler");
                        androidEventHandler.AddComponent<TeamSpeakAndroidEventHandler>();
                        DontDestroyOnLoad(androidEventHandler);
                    }
                    isEventHandlerPresent = true;
                }
            }
            else
            {
                Logger.LogErrorFormat("There was an error allocating the resources for the server connection");
            }
        }
        else
        {
            Logger.LogErrorFormat("There was an error initializing team speak");
        }
    }

    private void OnDestroy()
    {
        TeamSpeakCallbacks.onTalkStatusChangeEvent -= onTalkStatusChangeEvent;
        TeamSpeakCallbacks.onConnectStatusChangeEvent -= TeamSpeakCallbacks_onConnectStatusChangeEvent;
        TeamSpeakCallbacks.onNewChannelCreatedEvent -= TeamSpeakCallbacks_onNewChannelCreatedEvent;
        TeamSpeakCallbacks.onClientMoveMovedEvent -= TeamSpeakCallbacks_onClientMoveMovedEvent;
        TeamSpeakCallbacks.onServerErrorEvent -= TeamSpeakCallbacks_onServerErrorEvent;

        // Stops the shared client, which any other instance is also using.
        ts3_client.StopClient();
    }

    public bool Connect(string playerName, string roomName)
    {
        Logger.Log(string.Format("Starting Team Speak Server Connection, Server: {0}, Port: {1}, Client Name: {2}, Channel Name: {3}",
                                 serverAddress, serverPort, playerName, roomName));
        
        this.playerName = playerName;
        this.channelName = roomName;
        // The path array has to be built before the try block, because both the SDK connect call
        // and ProcessUserChannel read it.
        channelNames = new[] { channelName, string.Empty };
        
        try
        {
            Logger.Log(string.Format("Setting Player Metadata as {0}", channelName));
            // The room name is stored as this client's metadata before connecting.
            ts3_client.SetClientSelfVariableAsString(ClientProperties.CLIENT_META_DATA, channelName);
            
            // Any exception from setup or connect is logged and reported as false, not rethrown.
            return ts3_client.Connect(serverAddress, (UInt32) serverPort, serverPassword, playerName,
                                      ref channelNames, string.Empty);
        }
        catch (Exception e)
        {
            Logger.Log(string.Format("Team Speak Server Connection Failed: {0}", e.ToString()));
            return false;
        }
    }

    public bool ConnectTo(string playerName, string roomName, string server)
    {
        // The new address stays in place, so later Connect calls and the address sent to
        // NetworkManager use it too.
        this.serverAddress = server;
        return Connect(playerName, roomName);
    }

    public bool Disconnect()
    {
        Logger.Log("Disconnecting from voice server");

        ts3_client.Disconnect();
        
        // Returns the connected flag read straight after the request. The STATUS_DISCONNECTED
        // callback clears that flag later.
        return ts3_client.IsConnected;
    }

    /// <summary>
    /// Logs client, server, channel and device details, plus one SDK log message. On platforms
    /// other than Android it also plays a wave file from streaming assets and pauses it later
    /// through a coroutine.
    /// </summary>
    public void DebugTest()
    { 
        Logger.Log("Client nickname: " + ts3_client.GetClientSelfVariableAsString(ClientProperties.CLIENT_NICKNAME));
        Logger.Log("Client version: " + ts3_client.GetClientLibVersion());
        Logger.Log("Server name: " + ts3_client.GetServerVariableAsString(VirtualServerProperties.VIRTUALSERVER_NAME));
        Logger.Log("Max number of clients" + ts3_client.GetServerVariableAsInt(VirtualServerProperties.VIRTUALSERVER_MAXCLIENTS));

        UInt16 myClientId = ts3_client.GetClientID();
        UInt64 myChannelId = ts3_client.GetChannelOfClient(myClientId);
        Logger.Log("Channel name: " + ts3_client.GetChannelVariableAsString(myChannelId, ChannelProperties.CHANNEL_NAME));

        List<UInt16> clientList = ts3_client.GetChannelClientList(myChannelId);
        // A null client list is skipped, while the capture lists below are iterated without a null
        // check.
        if (clientList != null)
        {
            foreach (UInt16 clientId in clientList)
            {
                Logger.Log("Client id in channel: " + clientId);
            }
        }
        
        ts3_client.SetLogVerbosity(TeamSpeakInterface.LogLevel.LogLevel_INFO);

        List<string> captureModes = ts3_client.GetCaptureModeList();
        foreach (string captureMode in captureModes)
        {
            Logger.Log("available capture mode: " + captureMode);
        }

        string defaultCapture = ts3_client.GetDefaultCaptureMode();
        Logger.Log("default capture mode: " + defaultCapture);

        List<TeamSpeakClient.TeamSpeakSoundDevice> captureList =
            ts3_client.GetCaptureDeviceList(defaultCapture);
        foreach (TeamSpeakClient.TeamSpeakSoundDevice soundDevice in captureList)
        {
            Logger.Log("Capture Device: " + soundDevice.deviceID + "->" + soundDevice.deviceName);
        }

        TeamSpeakClient.TeamSpeakSoundDevice defaultCaptureDevice =
            ts3_client.GetDefaultCaptureDevice(defaultCapture);
        Logger.Log("Default capture device: " + defaultCaptureDevice.deviceID + "->" + defaultCaptureDevice.deviceName);

        string encodeBitrate = ts3_client.GetEncodeConfigValue(TeamSpeakClient.EncodeConfig.bitrate);
        Logger.Log("Encode bitrate: " + encodeBitrate);
        
        ts3_client.LogMessage("Test log message", TeamSpeakInterface.LogLevel.LogLevel_INFO, "client",
                              ts3_client.GetServerConnectionHandlerID());

        if (Application.platform != RuntimePlatform.Android)
        {
            string wavFilePath = Application.streamingAssetsPath;
            wavFilePath = System.IO.Path.Combine(wavFilePath, "wavExample.wav");
            ulong waveHandle;
            ts3_client.PlayWaveFileHandle(wavFilePath, true, out waveHandle);
            StartCoroutine(PauseWaveHandleIn5Seconds(waveHandle));
        }
    }
                
    protected void ProcessUserChannel()
    {
        Logger.Log("Starting processing of user channel");

        // Both 0 and UInt64.MaxValue count as no matching channel. In that case nothing is
        // requested here, and onNewChannelCreatedEvent handles the move for a channel this client
        // creates.
        var channelId = ts3_client.GetChannelIDFromChannelNames(channelNames);
      
        if (channelId == 0 || channelId == UInt64.MaxValue) 
        {
            Logger.Log(string.Format("Channel Name: {0} doesn't exist, Server will create the channel for us the Channel", channelName));
        }
        else
        {
            Logger.Log(string.Format("Channel Name: {0} exists, Check User Channel", channelName));
            
            ulong myChannelId = ts3_client.GetChannelOfClient(ts3_client.GetClientID());
            if (myChannelId == channelId)
            {
                Debug.Log(string.Format("User is already in Channel {0}", channelName));
                VoiceEnabled = true;
                // Clearing the opponent lets the first talker other than this client in the new
                // channel become the opponent.
                opClientId = 0;
                Logger.Log("Setting Room property for server address");
                // Passes the voice server address to NetworkManager once the user is in the room's
                // channel.
                NetworkManager.Instance.SetVoiceServerAddress(this.serverAddress);
            }
            else
            {
                Logger.Log(string.Format("User is in different Channel request move", channelName));
                // Uses tsClientId, which is why the connect callback stores it before calling this
                // method.
                ts3_client.RequestClientMove(tsClientId, channelId, string.Empty);
            }
        }
    }

    private void onTalkStatusChangeEvent(ulong serverConnectionHandlerID, int status, int isReceivedWhisper, UInt16 clientID)
    {
        // Any status other than STATUS_TALKING is stored as false.
        voiceStatus[clientID] = (status == (int)TalkStatus.STATUS_TALKING); //only one opponent is possible
        
        //when match is starting we will check if the connectionStatusEvent arrives first to determine if this client id is the right opponent's
        if (opClientId == 0 && clientID != tsClientId)
        {
            // Example: after a join, with tsClientId 5, a talk event from client 7 makes 7 the
            // opponent. A later event from client 9 leaves it at 7.
            opClientId = clientID;
        }

    }

    private void TeamSpeakCallbacks_onClientMoveEvent(ulong serverConnectionHandlerID, ushort clientID, ulong oldChannelID, ulong newChannelID, int visibility, string moveMessage)
    {
        Logger.Log("Client joined the channel");
    }

    private void TeamSpeakCallbacks_onNewChannelCreatedEvent(ulong serverConnectionHandlerID, ulong channelID, ulong channelParentID, ushort invokerID, string invokerName,
        string invokerUniqueIdentifier)
    {
        ushort myId = ts3_client.GetClientID();
        // Only channels created by this client cause a move. Events for channels created by others
        // are only logged.
        if (invokerID == myId)
        {
            Logger.Log(string.Format(
                "User {2} my id {3} Created channel Name {0} with ID: {1}, Moving the user to the channel",
                channelName, channelID, invokerID, myId));
            ts3_client.RequestClientMove(tsClientId, channelID, string.Empty);            
        }
        else
        {
            Logger.Log(string.Format("Received a User {0} Created channel event for another user, my ID {1}", invokerID, myId));
        }
    }

    private void TeamSpeakCallbacks_onConnectStatusChangeEvent(ulong serverConnectionHandlerID, int newStatus, uint errorNumber)
    {
        if (newStatus == (int)PluginConnectStatus.STATUS_CONNECTION_ESTABLISHED)
        {
            Logger.Log("Connection to server finished and successfully established");
            // The id has to be read before ProcessUserChannel, because the move request there uses
            // tsClientId. Input stays off until the join into the room channel completes.
            tsClientId = ts3_client.GetClientID();
            VoiceEnabled = false;
            
            ProcessUserChannel();
        }

        if (newStatus == (int) PluginConnectStatus.STATUS_DISCONNECTED)
        {
            // A disconnect reported by the SDK marks the client disconnected (StopClient marks it
            // itself).
            ts3_client.IsConnected = false;
        }
    }

    private void TeamSpeakCallbacks_onClientMoveMovedEvent(ulong serverConnectionHandlerID, ushort clientID, ulong oldChannelID, ulong newChannelID, int visibility,
        ushort moverID, string moverName, string moverUniqueIdentifier, string moveMessage)
    {
        ushort myId = ts3_client.GetClientID();
        // Only moves of this client finish the join. That means voice on, opponent reset and the
        // server address published, the same as the already-in-channel case.
        if (clientID == myId)
        {
            Logger.Log(string.Format("Client joined the channel {0} successfully, from channel {1} moved by client {2}-{4} my id {3} and message {5}",
                                     newChannelID, oldChannelID, moverName, clientID, moverID, moveMessage));
            VoiceEnabled = true;
            opClientId = 0;
            Logger.Log("Setting Room property for server address");
            NetworkManager.Instance.SetVoiceServerAddress(this.serverAddress);
        }
        else
        {
            Logger.Log("Received event for a different user moved to a channel");
        }
    }

    private void TeamSpeakCallbacks_onServerErrorEvent(ulong serverConnectionHandlerID, string errorMessage, uint error, string returnCode,
        string extraMessage)
    {
        // Server errors are only logged and change no state.
        Logger.Log ("Received error from server: " + errorMessage, Logger.LogMessageType.Error);
    }

    private IEnumerator PauseWaveHandleIn5Seconds(ulong waveHandle)
    {
        // Waits 2 seconds, moves the wave source to (10,10,10), then pauses it after 3 more
        // seconds, 5 seconds after it started.
        yield return new WaitForSeconds(2);
        ts3_client.Set3DWaveAttributes(waveHandle, new Vector3(10, 10, 10));
        yield return new WaitForSeconds(3);
        ts3_client.PauseWaveFileHandle(waveHandle, true);
    }
}
