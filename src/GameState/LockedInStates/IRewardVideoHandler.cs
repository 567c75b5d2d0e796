namespace GameState.LockedInStates
{
    /// <summary>
    /// Receives the end of a video that a VideoState played.
    /// </summary>
    public interface IRewardVideoHandler
    {
        void OnVideoEnded(int videoIndex);
    }
}
