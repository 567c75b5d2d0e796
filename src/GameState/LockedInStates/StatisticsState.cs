/*
 * Game-flow state for the statistics screen. The constructor keeps the story flag and video index,
 * and Enter copies them onto the StatisticsPanel, switches the UI to it and moves the player
 * towards it. NextState sends the flow to the start scene with a new MainMenuState.
 */
namespace GameState.LockedInStates
{
    /// <summary>
    /// Shows the statistic of the video just played; NextState returns to the start scene and the
    /// main menu.
    /// </summary>
    public class StatisticsState : TORNENORState<GameFlowManager>
    {
        private bool _isStory;
        private int _videoIndex;

        public StatisticsState(bool isStory, int videoIndex) : base()
        {
            _isStory = isStory;
            _videoIndex = videoIndex;
        }

        public override void Enter()
        {
            // The panel is fetched and filled before SwitchToState. When no StatisticsPanel is
            // found, only the filling is skipped and the switch still happens.
            StatisticsPanel statistics = Singleton<UIManager>.Instance.GetPanelForState(UIManager.UIState.Statistics) as StatisticsPanel;
            if (statistics != null)
            {
                statistics.isStory = _isStory;
                statistics.statVideoIndex = _videoIndex;
            }

            BasePanel panel = Singleton<UIManager>.Instance.SwitchToState(UIManager.UIState.Statistics);
            if (panel != null)
            {
                Singleton<LifelinePlayer>.Instance.MoveToUI(panel.transform.position);
            }
        }

        public void NextState()
        {
            GameFlowManager flow = MachineContainer as GameFlowManager;
            flow.ReturnToStartScene(new MainMenuState());
        }
    }
}
