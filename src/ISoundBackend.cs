/// <summary>
/// Voice chat backend as SoundManager drives it.
/// </summary>
public interface ISoundBackend
{
    /// <summary>
    /// One-time setup of the voice library.
    /// </summary>
    void Initialize();

    /// <summary>
    /// Joins the voice server and the channel named after the room.
    /// </summary>
    bool ConnectTo(string playerName, string roomName, string serverAddress);

    /// <summary>
    /// Leaves the voice server; returns whether the client is still connected.
    /// </summary>
    bool Disconnect();

    /// <summary>
    /// Microphone on.
    /// </summary>
    bool VoiceEnabled { get; set; }

    bool OpponentMuted { get; set; }

    bool AmITalking { get; }

    bool OpponentTalking { get; }

    /// <summary>
    /// Opponent playback volume, 0..1.
    /// </summary>
    float OpponentVolume { get; set; }
}
