/// <summary>
/// Voice chat backends SoundManager can route through.
/// </summary>
public enum SoundBackendOptions
{
    TeamSpeak
}
