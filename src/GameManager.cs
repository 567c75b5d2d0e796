using System;
using System.Collections.Generic;
using UnityEngine;
using GameState.LockedInStates;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// Runs a game session: which level is played, the session timer, and the session events that the
/// session states and puzzles listen to. In multiplayer both players' "level loaded" events
/// (Photon event 199) are counted before the session starts, and the master publishes the level
/// and the shared start time ("TI") as room properties that the partner follows.
/// </summary>
public class GameManager : Singleton<GameManager>
{
    /// <summary>
    /// Raised by MultiplayerSessionState.GameSceneLoaded on every client, to all clients.
    /// </summary>
    public const byte PlayerLoadedLevelEvent = 199;
    public const byte PlayerLeftEvent = 198;
    public const byte PlayerPausedEvent = 197;

    /// <summary>
    /// Room property with the master's level index, so both players set up the same transitions.
    /// </summary>
    public const string LEVEL_INDEX_PROPERTY = "LI";

    private const int PlayersPerSession = 2;

    public event Action OnPlayersLoadedLevel;
    public event Action<float> OnGameSessionSuccess;
    public event Action OnGameSessionFail;
    public event Action OnGameSessionQuit;
    public event Action OnGameSessionStart;

    public bool IsMultiplayerSession { get; set; }

    public LevelIndex currentLevelIndex;
    public LevelStateTag currentLevelStage;
    public LevelParams lParams;

    /// <summary>
    /// Session countdown; taken from this object (added when missing) if the prefab leaves it
    /// empty.
    /// </summary>
    public Timer timer;

    public string StartScene = Constants.LIMBO_SCENE;

    /// <summary>
    /// The maps a random match chooses from (maps A to D of the host panel).
    /// </summary>
    private static readonly LevelSelection[] MultiplayerLevels =
    {
        LevelSelection.AdvertisingComplex,
        LevelSelection.ChildrensDrawing,
        LevelSelection.PoliceState,
        LevelSelection.DestroyedBuilding
    };

    private readonly HashSet<int> playersLoaded = new HashSet<int>();
    private double countdownTime;

    private void Awake()
    {
        countdownTime = timer.timeToCountdown;

        PhotonNetwork.OnEventCall += OnPhotonEvent;
    }

    protected override void OnDestroy()
    {
        PhotonNetwork.OnEventCall -= OnPhotonEvent;
        base.OnDestroy();
    }

    /// <summary>
    /// Random-match level: one of the multiplayer maps that neither player played last, chosen at
    /// random (any map when both exclusions cover them all).
    /// </summary>
    public LevelParams SelectLevel(int masterLastLevel, int partnerLastLevel)
    {
        List<LevelSelection> levels = new List<LevelSelection>(MultiplayerLevels);
        levels.RemoveAll(level => (int)level == masterLastLevel || (int)level == partnerLastLevel);
        if (levels.Count == 0)
        {
            levels.AddRange(MultiplayerLevels);
        }

        LevelSelection selected = levels[UnityEngine.Random.Range(0, levels.Count)];
        Logger.Log("GameManager: selected level " + selected, Logger.LogMessageType.Normal);
        return new LevelParams(selected, PhotonNetwork.player.ID);
    }

    /// <summary>
    /// Starts a session of the level through the current GameSessionState, which loads the scene.
    /// The multiplayer master also publishes the level, so the partner follows.
    /// </summary>
    public void StartGameSession(LevelParams levelParams, bool isMultiplayer)
    {
        lParams = levelParams;
        IsMultiplayerSession = isMultiplayer;
        currentLevelStage = LevelStateTag.Default;
        timer.StopTimer();
        timer.SetTime(countdownTime);

        if (isMultiplayer && PhotonNetwork.isMasterClient)
        {
            Hashtable properties = levelParams.getHashTable();
            properties[Constants.GAMEBEGUN_PROPERTY] = "1";
            properties[LEVEL_INDEX_PROPERTY] = (int)currentLevelIndex;
            PhotonNetwork.room.SetCustomProperties(properties);
        }

        GameSessionState session = Singleton<GameFlowManager>.Instance.GetCurrentStateAs<GameSessionState>();
        if (session == null)
        {
            Logger.Log("GameManager: StartGameSession outside a game session state", Logger.LogMessageType.Error);
            return;
        }

        session.LoadGameScene(levelParams.selectedLevel.LevelEnumToString());
    }

    /// <summary>
    /// Single player: the level scene has loaded, so the player is spawned and the session and its
    /// timer start.
    /// </summary>
    public void LevelLoaded()
    {
        Raise(OnPlayersLoadedLevel);

        // The solo timer hooks the scene's PuzzleManager for the end-game countdown.
        if (GameObject.Find("PuzzleManager") != null)
        {
            timer.BeginTimer();
        }
        else
        {
            Logger.Log("GameManager: no PuzzleManager in the level, timer not started", Logger.LogMessageType.Error);
        }

        Raise(OnGameSessionStart);
    }

    /// <summary>
    /// Tells the partner that this player quit the session.
    /// </summary>
    public void OtherPlayerLeft()
    {
        SendToRoom(PlayerLeftEvent, PhotonNetwork.player.name);
    }

    /// <summary>
    /// Tells the partner that this player's application paused or resumed.
    /// </summary>
    public void NotifyPauseStatus(bool paused)
    {
        SendToRoom(PlayerPausedEvent, new object[] { PhotonNetwork.player.name, paused });
    }

    public void FailGameSession()
    {
        Logger.Log("GameManager: session failed", Logger.LogMessageType.Normal);
        timer.StopTimer();
        Raise(OnGameSessionFail);
    }

    /// <summary>
    /// Level won; the listeners get the time the level took.
    /// </summary>
    public void EndGameSession()
    {
        timer.StopTimer();
        float elapsed = (float)timer.GetElapsedTime();
        Logger.Log("GameManager: session won in " + elapsed, Logger.LogMessageType.Normal);
        if (OnGameSessionSuccess != null)
        {
            OnGameSessionSuccess(elapsed);
        }
    }

    public void QuitGameSession()
    {
        Logger.Log("GameManager: session quit", Logger.LogMessageType.Normal);
        timer.StopTimer();
        Raise(OnGameSessionQuit);
    }

    private void OnPhotonEvent(byte eventCode, object content, int senderId)
    {
        switch (eventCode)
        {
            case PlayerLoadedLevelEvent:
                playersLoaded.Add(senderId);
                if (playersLoaded.Count >= PlayersPerSession)
                {
                    playersLoaded.Clear();
                    Raise(OnPlayersLoadedLevel);

                    // The master stamps the shared start; every Timer begins from it.
                    if (PhotonNetwork.isMasterClient)
                    {
                        Hashtable start = new Hashtable();
                        start[Constants.TIME_PROPERTY] = PhotonNetwork.time;
                        PhotonNetwork.room.SetCustomProperties(start);
                    }
                }
                break;

            case PlayerLeftEvent:
                if (senderId != PhotonNetwork.player.ID)
                {
                    Singleton<GameFlowManager>.Instance.OtherPlayerLeft((string)content);
                }
                break;

            case PlayerPausedEvent:
                if (senderId != PhotonNetwork.player.ID)
                {
                    object[] data = (object[])content;
                    Singleton<GameFlowManager>.Instance.WaitForPlayer((string)data[0], (bool)data[1]);
                }
                break;
        }
    }

    private void OnPhotonCustomRoomPropertiesChanged(Hashtable propertiesThatChanged)
    {
        if (propertiesThatChanged.ContainsKey(Constants.TIME_PROPERTY) && IsMultiplayerSession)
        {
            Raise(OnGameSessionStart);
        }

        if (propertiesThatChanged.ContainsKey(Constants.LEVEL) && !PhotonNetwork.isMasterClient)
        {
            FollowMaster();
        }
    }

    /// <summary>
    /// The master started the level: a partner still in a setup state (hosted or listed room)
    /// enters the multiplayer session, and the session loads the master's level.
    /// </summary>
    private void FollowMaster()
    {
        // Already in the master's session.
        if (IsMultiplayerSession)
        {
            return;
        }

        GameFlowManager flow = Singleton<GameFlowManager>.Instance;
        if (flow.IsInState<MultiplayerSetupState>())
        {
            flow.SwapToState(new MultiplayerSessionState(null));
        }

        if (!flow.IsInState<MultiplayerSessionState>())
        {
            return;
        }

        Hashtable properties = PhotonNetwork.room.customProperties;
        if (properties.ContainsKey(LEVEL_INDEX_PROPERTY))
        {
            currentLevelIndex = (LevelIndex)(int)properties[LEVEL_INDEX_PROPERTY];
        }

        StartGameSession(new LevelParams(properties), true);
    }

    private void OnLeftRoom()
    {
        playersLoaded.Clear();
    }

    /// <summary>
    /// Sends to everyone in the room; receivers skip their own event.
    /// </summary>
    private void SendToRoom(byte eventCode, object content)
    {
        if (!PhotonNetwork.inRoom)
        {
            return;
        }

        RaiseEventOptions options = RaiseEventOptions.Default;
        options.Receivers = ReceiverGroup.All;
        PhotonNetwork.RaiseEvent(eventCode, content, true, options);
    }

    private static void Raise(Action sessionEvent)
    {
        if (sessionEvent != null)
        {
            sessionEvent();
        }
    }
}
