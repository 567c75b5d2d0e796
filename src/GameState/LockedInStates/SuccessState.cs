using System.Collections;
using UnityEngine;

namespace GameState.LockedInStates
{
    /// <summary>
    /// Level won: the best time is stored, a solo win unlocks the next level, and the Victory panel
    /// shows both times. Single player then plays the level's story video and its question;
    /// multiplayer goes on to partner feedback.
    /// </summary>
    public class SuccessState : TORNENORState<GameFlowManager>, IRewardVideoHandler
    {
        private const float VictoryTime = 2.5f;

        private bool _isMultiplayer;
        private int _levelIndex;

        public SuccessState(bool isMultiplayer, int levelIndex) : base()
        {
            _isMultiplayer = isMultiplayer;
            _levelIndex = levelIndex;
        }

        public override void Enter()
        {
            // Stored before the panel shows, because VictoryPanel reads the best time in Show.
            // SetBestTimeForLevel keeps the lower of the stored and the new time.
            Preferences.SetBestTimeForLevel(_levelIndex, (float)Singleton<GameManager>.Instance.timer.GetElapsedTime());

            // Winning level N unlocks level N + 1 (and N's cutscene); replays never lower it.
            if (!_isMultiplayer && Preferences.LastLevelUnlocked < _levelIndex + 1)
            {
                Preferences.LastLevelUnlocked = _levelIndex + 1;
            }

            BasePanel panel = Singleton<UIManager>.Instance.SwitchToState(UIManager.UIState.Success);
            if (panel != null)
            {
                Singleton<LifelinePlayer>.Instance.MoveToUI(panel.transform.position);
            }
        }

        public override void Start()
        {
            MachineContainer.StartCoroutine(DelayedExit());
        }

        private IEnumerator DelayedExit()
        {
            yield return new WaitForSeconds(VictoryTime);

            // Pushed so this state stays below as the video handler.
            if (!_isMultiplayer)
            {
                MachineContainer.PushState(new VideoState(true, this));
            }
            else
            {
                MachineContainer.SwapToState(new KarmaState());
            }
        }

        public void OnVideoEnded(int videoIndex)
        {
            MachineContainer.SwapToState(new QuestionsState(true, videoIndex));
        }
    }
}
