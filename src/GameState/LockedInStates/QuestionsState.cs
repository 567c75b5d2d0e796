namespace GameState.LockedInStates
{
    /// <summary>
    /// Shows the end question of the video just played, then its statistic.
    /// </summary>
    public class QuestionsState : TORNENORState<GameFlowManager>
    {
        private bool _isStory;
        private int _videoIndex;

        public QuestionsState(bool isStory, int videoIndex) : base()
        {
            _isStory = isStory;
            _videoIndex = videoIndex;
        }

        public override void Enter()
        {
            // The panel reads the video in Show, so it is told which one before the switch.
            EndQuestionsPanel questions = Singleton<UIManager>.Instance.GetPanelForState(UIManager.UIState.Questions) as EndQuestionsPanel;
            if (questions != null)
            {
                questions.isStory = _isStory;
                questions.videoIndex = _videoIndex;
            }

            BasePanel panel = Singleton<UIManager>.Instance.SwitchToState(UIManager.UIState.Questions);
            if (panel != null)
            {
                Singleton<LifelinePlayer>.Instance.MoveToUI(panel.transform.position);
            }
        }

        public void NextState()
        {
            MachineContainer.SwapToState(new StatisticsState(_isStory, _videoIndex));
        }
    }
}
