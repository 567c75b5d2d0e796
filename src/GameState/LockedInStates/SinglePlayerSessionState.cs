namespace GameState.LockedInStates
{
    /// <summary>
    /// Solo session: starts the level on Start and tells GameManager when the scene has loaded.
    /// Success goes to SuccessState, failure to game over, quitting back to the level select.
    /// </summary>
    public class SinglePlayerSessionState : GameSessionState
    {
        private LevelParams _levelInfo;

        public SinglePlayerSessionState(LevelParams levelInfo) : base()
        {
            _levelInfo = levelInfo;
        }

        public override void Start()
        {
            // Solo puzzles still instantiate their network views and send RPCs: PUN's offline
            // mode runs them locally, once a connection left from a match is closed.
            PhotonNetwork.Disconnect();
            PhotonNetwork.offlineMode = true;
            Singleton<GameManager>.Instance.StartGameSession(_levelInfo, false);
        }

        public override void Exit()
        {
            base.Exit();
            PhotonNetwork.offlineMode = false;
        }

        public override void GameSceneLoaded()
        {
            base.GameSceneLoaded();
            Singleton<GameManager>.Instance.LevelLoaded();
        }

        protected override void GameManager_OnGameSessionSuccess(float elapsedTime)
        {
            base.GameManager_OnGameSessionSuccess(elapsedTime);
            MachineContainer.SwapToState(new SuccessState(false, (int)Singleton<GameManager>.Instance.currentLevelIndex));
        }

        protected override void GameManager_OnGameSessionFail()
        {
            base.GameManager_OnGameSessionFail();
            MachineContainer.SwapToState(new GameOverState(false));
        }

        protected override void GameManager_OnGameSessionQuit()
        {
            base.GameManager_OnGameSessionQuit();
            GameFlowManager flow = MachineContainer as GameFlowManager;
            flow.ReturnToStartScene(new StoryCampaignState());
        }

        public override void PauseGame()
        {
            if (allowPause)
            {
                MachineContainer.PushState(new PlayerPauseState());
            }
        }
    }
}
