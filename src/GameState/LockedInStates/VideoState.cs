namespace GameState.LockedInStates
{
    /// <summary>
    /// Plays a story or failure video on the Video panel (RewardVideo) and passes its end to the
    /// handler that asked for it.
    /// </summary>
    public class VideoState : TORNENORState<GameFlowManager>
    {
        private bool _isStory;
        private IRewardVideoHandler _handler;

        public VideoState(bool isStory, IRewardVideoHandler handler) : base()
        {
            _isStory = isStory;
            _handler = handler;
        }

        public override void Enter()
        {
            // RewardVideo reads isStory in Show, which SwitchToState calls, so it is set first.
            RewardVideo video = Singleton<UIManager>.Instance.GetPanelForState(UIManager.UIState.Video) as RewardVideo;
            if (video != null)
            {
                video.isStory = _isStory;
            }

            BasePanel panel = Singleton<UIManager>.Instance.SwitchToState(UIManager.UIState.Video);
            if (panel != null)
            {
                Singleton<LifelinePlayer>.Instance.MoveToUI(panel.transform.position);
            }
        }

        /// <summary>
        /// Called by RewardVideo once the video has ended (or failed to play).
        /// </summary>
        public void OnVideoEnded(int videoIndex)
        {
            if (_handler != null)
            {
                _handler.OnVideoEnded(videoIndex);
            }
            else
            {
                MachineContainer.PopState();
            }
        }
    }
}
