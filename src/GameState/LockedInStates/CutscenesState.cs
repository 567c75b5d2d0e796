namespace GameState.LockedInStates
{
    /// <summary>
    /// Replays the story video of a completed level, then comes back to the cutscene list.
    /// </summary>
    public class CutscenesState : TORNENORState<GameFlowManager>, IRewardVideoHandler
    {
        public CutscenesState() : base()
        {
        }

        public override void Enter()
        {
            Singleton<UIManager>.Instance.SwitchToState(UIManager.UIState.Cutscenes);
        }

        public void Back()
        {
            MachineContainer.SwapToState(new StoryCampaignState());
        }

        /// <summary>
        /// The story video is chosen by the current level index, so the level is set first.
        /// </summary>
        public void LoadCutscene(LevelIndex level)
        {
            Singleton<GameManager>.Instance.currentLevelIndex = level;
            MachineContainer.PushState(new VideoState(true, this));
        }

        public void OnVideoEnded(int videoIndex)
        {
            Singleton<LifelinePlayer>.Instance.ResetPlayerPosition();
            MachineContainer.SwapToState(new CutscenesState());
        }
    }
}
