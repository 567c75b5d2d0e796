namespace GameState.LockedInStates
{
    /// <summary>
    /// Overlays a multiplayer session while the application is suspended. The partner is told of
    /// each pause change, and the overlay removes itself when the application resumes.
    /// </summary>
    public class ApplicationPauseState : TORNENORState<GameFlowManager>
    {
        private bool _pauseStatus;

        public ApplicationPauseState(bool pauseStatus) : base()
        {
            _pauseStatus = pauseStatus;
        }

        public override void Enter()
        {
            Logger.Log("ApplicationPauseState: application paused: " + _pauseStatus, Logger.LogMessageType.Normal);
        }

        public void SetPauseState(bool pauseStatus)
        {
            _pauseStatus = pauseStatus;
            Singleton<GameManager>.Instance.NotifyPauseStatus(pauseStatus);

            if (!pauseStatus)
            {
                MachineContainer.PopState();
            }
        }
    }
}
