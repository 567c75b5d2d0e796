namespace GameState.LockedInStates
{
    /// <summary>
    /// Options menu; leads back to the main menu or on to the credits.
    /// </summary>
    public class OptionsState : TORNENORState<GameFlowManager>
    {
        public OptionsState() : base()
        {
        }

        public override void Enter()
        {
            Singleton<UIManager>.Instance.SwitchToState(UIManager.UIState.Options);
        }

        public void Back()
        {
            MachineContainer.SwapToState(new MainMenuState());
        }

        public void GoToCreditsState()
        {
            MachineContainer.SwapToState(new CreditsState());
        }
    }
}
