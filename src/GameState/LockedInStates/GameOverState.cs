/*
 * Shows the game-over panel, moves the player to it, and after a 2.5 second delay moves on.
 * Single-player games push a VideoState that reports back through OnVideoEnded and lead to
 * QuestionsState; multiplayer games swap straight to KarmaState.
 */
using UnityEngine;
using System.Collections;
using Lifeline.GameRequests;

namespace GameState.LockedInStates
{
    public class GameOverState : TORNENORState<GameFlowManager>, IRewardVideoHandler
    {
        private bool _isMultiplayer;

        public GameOverState(bool isMultiplayer)
        {
            _isMultiplayer = isMultiplayer;
        }

        public override void Enter()
        {
            BasePanel panel = Singleton<UIManager>.Instance.SwitchToState(UIManager.UIState.GameOver);
            Singleton<LifelinePlayer>.Instance.MoveToUI(panel.transform.position);
        }

        public override void Start()
        {
            // The coroutine runs on MachineContainer because the state itself cannot start
            // coroutines.
            MachineContainer.StartCoroutine(DelayedExit());
        }

        public IEnumerator DelayedExit()
        {
            yield return new WaitForSeconds(2.5f);

            if (!_isMultiplayer)
            {
                // Passing this as the handler makes VideoState call OnVideoEnded, and pushing
                // keeps this state underneath.
                MachineContainer.PushState(new VideoState(false, this));
            }
            else
            {
                MachineContainer.SwapToState(new KarmaState());
            }
        }

        /// <summary>
        /// Video callback when in single player mode
        /// </summary>
        public void OnVideoEnded(int videoIndex)
        {
            // The index of the video that played is handed on to the questions.
            MachineContainer.SwapToState(new QuestionsState(false, videoIndex));
        }
    }
}
