/*
 * Fronts voice chat and Wwise audio as a singleton. Voice calls go to the backend picked by
 * SelectedSoundBackend; Connect stores the player and room names, which are used once a voice
 * server address arrives, either from a backend request (main client, retried with growing delays)
 * or by polling NetworkManager. Voice-over lines pass through a queue whose index 0 is the line
 * playing, and each line's end-of-event callback removes it and posts the next. Start applies the
 * preferred language, volumes and banks, and music methods post events on the local player or the
 * Gramophone object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Lifeline.GameRequests;
using Lifeline.GameRequests.Models;
using LifelineGame;
using UnityEngine;

public class SoundManager : Singleton<SoundManager>
{
    //store NetworkManager request parameters
    private string _playerName;
    private string _roomName;
    /// <summary>
    /// Delay in seconds before the next backend retry; RetryRequestAddress doubles it after each
    /// wait.
    /// </summary>
    private float waitTime = 1f;
    /// <summary>
    /// Pending voice-over event names; index 0 is the line currently posted, and later entries wait
    /// their turn.
    /// </summary>
    private List<string> voiceOverList = new List<string>();
    /// <summary>
    /// Cookie of the line at index 0; only that line's end advances the queue.
    /// </summary>
    private object voiceOverCookie;

    public SoundBackendOptions SelectedSoundBackend = SoundBackendOptions.TeamSpeak;

    /// <summary>
    /// Both the matched case and the fallback return the TeamSpeakBackend component on the
    /// NetworkManager instance, so every option resolves to that backend.
    /// </summary>
    public ISoundBackend CurrentSoundBackend
    {
        get
        {
            switch (SelectedSoundBackend)
            {
                case SoundBackendOptions.TeamSpeak:
                    return NetworkManager.Instance.GetComponent<TeamSpeakBackend>();
            }

            return NetworkManager.Instance.GetComponent<TeamSpeakBackend>();
        }
    }

    // Use this for initialization
    public void Start()
    {
        switchLanguage(Preferences.Language);
        UpdateVolumes();
        //load banks here
        LoadSoundBanks();
    }


    // Update is called once per frame
    public void Update()
    {
    }

    public void Initialize()
    {
        CurrentSoundBackend.Initialize();
    }

    /// <summary>
    /// Returns false and stores nothing when no microphone is present; otherwise the names are kept
    /// for the later ConnectTo call and true is returned before any connection exists.
    /// </summary>
    public bool Connect(string playerName, string roomName, bool isMainClient)
    {
        var micDevices = Microphone.devices;
        if (micDevices.Length > 0)
        {
            _playerName = playerName;
            _roomName = roomName;

            // The main client asks the backend for a server; other clients wait for an address
            // that NetworkManager holds.
            if (isMainClient)
            {
                RequestServerAddress();
                return true;
            }

            StartCoroutine(GetServerAddress());
            return true;
        }

        return false;
    }

    /// <summary>
    /// Polls every 0.5 s of unscaled time until NetworkManager has a non-empty address, then
    /// connects once and clears the stored address.
    /// </summary>
    private IEnumerator GetServerAddress()
    {
        //wait until the voice address is requested and available
        string serverAdress = null;
        do
        {
            Logger.Log("Checking if Server address is available", Logger.LogMessageType.Normal);
            serverAdress = NetworkManager.Instance.GetVoiceServerAddress();

            if (!string.IsNullOrEmpty(serverAdress))
            {
                Logger.Log("Found Server address connecting", Logger.LogMessageType.Normal);
                CurrentSoundBackend.ConnectTo(_playerName, _roomName, serverAdress);
                NetworkManager.Instance.RemoveVoiceServerAddress();
            }
            else
            {
                yield return new WaitForSecondsRealtime(0.5f);
            }
        } while (string.IsNullOrEmpty(serverAdress));
    }

    IEnumerator RetryRequestAddress()
    {
        yield return new WaitForSecondsRealtime(waitTime);
        // The first retry waits 1 s, the second 2 s, the third 4 s; the value is not reset on
        // success.
        waitTime *= 2; //double the delay.
        RequestServerAddress();
    }

    /// <summary>
    /// Each call builds a new request and subscribes these handlers, so a success connects and an
    /// error schedules another attempt through RetryRequestAddress.
    /// </summary>
    private void RequestServerAddress()
    {
        Logger.Log("Request an available Voice Server from the Backend", Logger.LogMessageType.Normal);
        GetVoiceServer voiceServerRequest = new GetVoiceServer();
        voiceServerRequest.OnComplete += Request_OnComplete;
        voiceServerRequest.OnError += Request_OnError;
        PlayerRequest request = new PlayerRequest
        {
            Operation = PlayerOperation.GET_VOICE_SERVER,
            UserId = Preferences.PlayerID,
        };
        voiceServerRequest.Send(request);
    }

    void Request_OnError(string err)
    {
        Logger.Log("There was an error requesting an available server from the backend: " + err, Logger.LogMessageType.Error);
            
        StartCoroutine(RetryRequestAddress());
    }

    void Request_OnComplete(ServerInfo info)
    {
        // Uses the names stored by Connect together with the address the backend returned.
        CurrentSoundBackend.ConnectTo(_playerName, _roomName, info.Address);
    }

    public void Disconnect()
    {
        // Mirrors Connect: with no microphone no connection was made, so the backend is not told
        // to disconnect.
        var micDevices = Microphone.devices;
        if (micDevices.Length > 0)
        {
            CurrentSoundBackend.Disconnect();
        }
    }

    public void ToggleMicrophone(bool enabled)
    {
        CurrentSoundBackend.VoiceEnabled = enabled;
    }

    public void EnableOpponentVoice(bool enabled)
    {
        CurrentSoundBackend.OpponentMuted = !enabled;
    }

    public bool isOpponentMuted()
    {
        return CurrentSoundBackend.OpponentMuted;
    }

    public bool amIMuted()
    {
        return !CurrentSoundBackend.VoiceEnabled;
    }

    public bool isTransmitingVoice()
    {
        return (CurrentSoundBackend.AmITalking);
    }

    /// <summary>
    /// Static route to the singleton instance for callers that hold no reference.
    /// </summary>
    public static bool isTransmitingVoiceStatic()
    {
        return Instance.isTransmitingVoice();
    }

    public bool IsPlayingOpponentVoice()
    {
        return (CurrentSoundBackend.OpponentTalking);
    }


    public void UpdateVolumes()
    {
        // Preferences are scaled by 100 for the RTPCs, so a stored 0.75 is sent as 75.
        AkSoundEngine.SetRTPCValue("SFX_Vol_Control", Preferences.SFXVolume * 100);
        AkSoundEngine.SetRTPCValue("Music_Vol_Control", Preferences.MusicVolume * 100);
        AkSoundEngine.SetRTPCValue("VO_Vol_Control", Preferences.VOVolume * 100);
    }

    public float OtherPlayerVolume
    {
        get { return CurrentSoundBackend.OpponentVolume; }
        set { CurrentSoundBackend.OpponentVolume = value; }
    }

    //From 0.0F to 1.0F
    public void SetPlayerVoice(float value)
    {
    }

    //voice over functions:
    public void PlayVO(string wwiseId, bool append = true, bool interrupt = false)
    {
        // append is checked first, so append=true ignores interrupt. Appending to a non-empty
        // queue only enqueues; the line plays when earlier ones end. On an empty queue it becomes
        // index 0 and starts at once.
        if (append == true)
        {
            if (voiceOverList.Count > 0)
            {
                voiceOverList.Add(wwiseId);
            }
            else
            {
                voiceOverList.Add(wwiseId);
                VOStart(wwiseId);
            }
        }
        else if (interrupt)
        {
            // Keeps the playing line at index 0, drops everything queued behind it, and puts the
            // new line next: queue [A, B, C] plus D becomes [A, D], so D plays when A ends.
            if (voiceOverList.Count > 0)
            {
                string playingLine = voiceOverList[0];
                voiceOverList.Clear();
                voiceOverList.Add(playingLine);
                voiceOverList.Add(wwiseId);
            }
            else
            {
                voiceOverList.Add(wwiseId);
                VOStart(wwiseId);
            }
        }
        else
        {
            // Neither append nor interrupt: the queue is replaced and the new line is posted at
            // once. The old line's end event carries the old cookie and finds a non-empty queue,
            // so it does not advance the new one.
            Logger.Log("cleared vo list:" + wwiseId, Logger.LogMessageType.Normal);
            voiceOverList.Clear();
            voiceOverList.Add(wwiseId);
            VOStart(wwiseId);
        }
    }

    /// <summary>
    /// Plays outside the queue; its end callback leaves a non-empty queue alone.
    /// </summary>
    public void PlayVO(uint voiceOverWWiseId)
    {
        SetPlayerVoice(0.5f);
        // Posted with this as the cookie, which never matches voiceOverCookie, so its end only
        // calls VOEnded when the queue is empty.
        var playingId = AkSoundEngine.PostEvent(voiceOverWWiseId, this.gameObject, (uint)(AkCallbackType.AK_EndOfEvent),
            this.wwiseAudioCallback, this);

        // If posting fails no end callback will come, so SetPlayerVoice gets 1 right away.
        if (playingId == AkSoundEngine.AK_INVALID_PLAYING_ID)
        {
            SetPlayerVoice(1f);
        }
    }

    public void wwiseAudioCallback(System.Object in_cookie, AkCallbackType in_type, System.Object in_info)
    {
        // Only end-of-event advances the queue, matching the callback flag used when posting. The
        // end of any line but the one at index 0 leaves a non-empty queue alone.
        if (in_type == AkCallbackType.AK_EndOfEvent && (in_cookie == voiceOverCookie || voiceOverList.Count == 0))
            VOEnded();
    }

    private void VOStart(string wwiseId)
    {
        SetPlayerVoice(0.5f);
        // A fresh cookie per posted line lets wwiseAudioCallback tell the current line's end from
        // ends of lines replaced earlier.
        voiceOverCookie = new object();
        var playingId = AkSoundEngine.PostEvent(wwiseId, this.gameObject, (uint) (AkCallbackType.AK_EndOfEvent),
            this.wwiseAudioCallback, voiceOverCookie);
        if (playingId == AkSoundEngine.AK_INVALID_PLAYING_ID)
        {
            // A failed post is treated as an immediate end: the line is removed and the next one
            // starts, so several failing lines are skipped in one call chain.
            VOEnded();
        }
    }

    private void VOEnded()
    {
        // The guard is needed because wwiseAudioCallback also calls this with an empty queue.
        if (voiceOverList.Count > 0)
            voiceOverList.RemoveAt(0);
        // After removal index 0 is the next line; e.g. [A, B] becomes [B] and B is posted, while
        // [A] becomes empty and SetPlayerVoice gets 1.
        if (voiceOverList.Count > 0)
        {
            VOStart(voiceOverList[0]);
        }
        else
        {
            SetPlayerVoice(1f);
        }
    }

    public void LoadSoundBanks()
    {
        // Loads the SFX, MUS and VO banks synchronously; Start calls this after switchLanguage has
        // already begun.
        AkSoundEngine.LoadBank(AK.BANKS.SFX, 0);
        AkSoundEngine.LoadBank(AK.BANKS.MUS, 0);
        AkSoundEngine.LoadBank(AK.BANKS.VO, 0);
    }

    public void switchLanguage(string language)
    {
        StartCoroutine(unloadSoundBanksAndSwitchLanguage(language));
    }

    /// <summary>
    /// Runs up to the wait synchronously, so when called from Start the VO bank is unloaded and the
    /// language set before LoadSoundBanks runs; the second VO load happens one second of scaled
    /// time later.
    /// </summary>
    private IEnumerator unloadSoundBanksAndSwitchLanguage(string language)
    {
        AkBankManager.UnloadBank("VO"); //unload the current VO
        AkSoundEngine.SetCurrentLanguage(language);

        //next line may not be neccesary but its here for safety.
        yield return new WaitForSeconds(1.0f); //wait a sec before loading the new language VO.
        AkBankManager.LoadBank("VO", false, false);
    }

    public void UpdateMusicState(LevelStateTag desiredLevelState)
    {
        // States not listed in the switch keep this starting value, PZ1.
        uint desiredState = AK.SWITCHES.MUSIC_PROGRESSION.SWITCH.PZ1;

        switch (desiredLevelState)
        {
            case LevelStateTag.Default:
                desiredState = AK.SWITCHES.MUSIC_PROGRESSION.SWITCH.PZ1;
                break;
            case LevelStateTag.Progress1:
                desiredState = AK.SWITCHES.MUSIC_PROGRESSION.SWITCH.PZ2;
                break;
            case LevelStateTag.Progress2:
                desiredState = AK.SWITCHES.MUSIC_PROGRESSION.SWITCH.PZ3;
                break;
            case LevelStateTag.End:
                desiredState = AK.SWITCHES.MUSIC_PROGRESSION.SWITCH.RED_BUTTON;
                break;
        }

        var localPlayer = LifelinePlayer.Instance.gameObject;
        // Unity's object test skips the switch when the local player object is missing or
        // destroyed.
        if (localPlayer)
        {
            AkSoundEngine.SetSwitch(AK.SWITCHES.MUSIC_PROGRESSION.GROUP, desiredState, localPlayer);
        }
    }

    public void StartMusic(bool limbo)
    {
        // Limbo music plays on the Gramophone object only if one exists in the scene; if not,
        // nothing is stopped or started.
        if (limbo)
        {
            var gramophone = GameObject.Find("Gramophone");
            if (gramophone)
            {
                // Stops both in-game and limbo music first so the two tracks do not overlap.
                StopMusic();
                Debug.Log("playing music");
                AkSoundEngine.PostEvent(AK.EVENTS.PLAY_LIMBO_MUSIC, gramophone);
            }
        }
        else
        {
            var localPlayer = LifelinePlayer.Instance.gameObject;
            if (localPlayer)
            {
                // The progression switch is reset to PZ1 before posting, so in-game music starts
                // from the first stage whatever state was set earlier.
                AkSoundEngine.SetSwitch(AK.SWITCHES.MUSIC_PROGRESSION.GROUP, AK.SWITCHES.MUSIC_PROGRESSION.SWITCH.PZ1,
                    localPlayer);
                AkSoundEngine.PostEvent(AK.EVENTS.PLAY_INGAME_MUSIC, localPlayer);
            }
        }
    }

    public void StopMusic()
    {
        var localPlayer = LifelinePlayer.Instance.gameObject;
        if (localPlayer)
        {
            AkSoundEngine.PostEvent(AK.EVENTS.STOP_INGAME_MUSIC, localPlayer);
        }

        var gramophone = GameObject.Find("Gramophone");
        if (gramophone)
        {
            AkSoundEngine.PostEvent(AK.EVENTS.STOP_LIMBO_MUSIC, gramophone);
        }
    }

    public void StopAllSound()
    {
        Logger.Log("Stop All Sounds", Logger.LogMessageType.Normal);
        StopMusic();
        // Posts the STOP_ALL event with no game object and then stops every sound in the engine as
        // well.
        AkSoundEngine.PostEvent(AK.EVENTS.STOP_ALL, null);
        AkSoundEngine.StopAll();
    }

    public void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            Debug.Log("******** ON APPLICATION PAUSE: stopping sound");
            // The sound engine is suspended while the app is paused and woken again when it
            // resumes.
            AkSoundEngine.Suspend(false);
        }
        else
        {
            Debug.Log("******** ON APPLICATION PAUSE: resuming sound");
            // Wakes the engine and then renders audio right away.
            AkSoundEngine.WakeupFromSuspend();
            AkSoundEngine.RenderAudio();
        }
    }
}
