namespace GameState.LockedInStates
{
    /// <summary>
    /// Pause overlay on a game session: shows the Pause panel and holds the solo timer. The
    /// multiplayer clock is shared Photon time and keeps running.
    /// </summary>
    public class PlayerPauseState : TORNENORState<GameFlowManager>
    {
        private bool movedToUI;

        public PlayerPauseState() : base()
        {
        }

        public override void Enter()
        {
            if (!Singleton<GameManager>.Instance.IsMultiplayerSession)
            {
                Singleton<GameManager>.Instance.timer.PauseTimer();
            }

            BasePanel panel = Singleton<UIManager>.Instance.SwitchToState(UIManager.UIState.Pause);
            movedToUI = (panel != null);
            if (movedToUI)
            {
                Singleton<LifelinePlayer>.Instance.MoveToUI(panel.transform.position);
            }
        }

        /// <summary>
        /// Leaves the pause: the session below is current again, with its Game panel.
        /// </summary>
        public virtual void ContinueGame()
        {
            MachineContainer.PopState();

            if (movedToUI)
            {
                Singleton<LifelinePlayer>.Instance.ResetPlayerPosition();
            }

            Singleton<UIManager>.Instance.SwitchToState(UIManager.UIState.Game);

            if (!Singleton<GameManager>.Instance.IsMultiplayerSession)
            {
                Singleton<GameManager>.Instance.timer.ResumeTimer();
            }
        }

        /// <summary>
        /// Leaves the pause and quits the session, which the session state below handles.
        /// </summary>
        public void QuitGame()
        {
            MachineContainer.PopState();
            Singleton<GameManager>.Instance.QuitGameSession();
        }
    }
}
