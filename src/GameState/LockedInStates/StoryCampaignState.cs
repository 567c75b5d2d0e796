namespace GameState.LockedInStates
{
    /// <summary>
    /// Story level select: starts a single-player session of the chosen level, or goes to the
    /// cutscenes or back to the main menu.
    /// </summary>
    public class StoryCampaignState : TORNENORState<GameFlowManager>
    {
        public StoryCampaignState() : base()
        {
        }

        public override void Enter()
        {
            Singleton<UIManager>.Instance.SwitchToState(UIManager.UIState.StoryCampaign);
        }

        public void Back()
        {
            MachineContainer.SwapToState(new MainMenuState());
        }

        public void GoToCutscenesState()
        {
            MachineContainer.SwapToState(new CutscenesState());
        }

        public void LoadGame(LevelParams levelParams, LevelIndex levelIndex)
        {
            Singleton<GameManager>.Instance.currentLevelIndex = levelIndex;
            MachineContainer.SwapToState(new SinglePlayerSessionState(levelParams));
        }
    }
}
