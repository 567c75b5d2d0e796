namespace GameState.LockedInStates
{
    /// <summary>
    /// Scrolling credits, reached from the options; Back returns there.
    /// </summary>
    public class CreditsState : TORNENORState<GameFlowManager>
    {
        public CreditsState() : base()
        {
        }

        public override void Enter()
        {
            Singleton<UIManager>.Instance.SwitchToState(UIManager.UIState.Credits);
        }

        public void Back()
        {
            MachineContainer.SwapToState(new OptionsState());
        }
    }
}
