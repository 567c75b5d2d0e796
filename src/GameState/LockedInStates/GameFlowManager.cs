/*
 * Root state machine for game flow. Start pushes LoadingState, Update turns the controller's app
 * button into a pause request before the base machine updates, and OnApplicationPause pushes
 * ApplicationPauseState over a running multiplayer session. Other code reaches it through
 * Singleton<GameFlowManager> to show popups, report a paused or departed partner, finish the
 * tutorial or return to the start scene. Most of these entry points act only when the current
 * state is of a given type and otherwise do nothing.
 */
using UnityEngine;

namespace GameState.LockedInStates
{
    /// <summary>
    /// Controls game flow to and from scenes and states
    /// </summary>
    public class GameFlowManager : TORNENORStateMachine<GameFlowManager>
    {
        public delegate void OnPauseDelegate();
        /// <summary>
        /// Static, so listeners can subscribe without the instance; raised only from GamePaused,
        /// before the session state pauses.
        /// </summary>
        public static event OnPauseDelegate OnPause;

        public override void Start()
        {
            PushState(new LoadingState());
        }

        public override void Update()
        {
            // The button check runs before base.Update, so the pause is requested during the same
            // frame the press is seen.
            if (GvrController.AppButtonDown)
            {
                GamePaused();
            }

            base.Update();
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            // Only a pause, not a resume, pushes the pause state, and only over a multiplayer
            // session.
            if (IsInState<MultiplayerSessionState>() && pauseStatus)
            {
                PushState(new ApplicationPauseState(pauseStatus));
            }
            
            // This check runs after the push above, so a resume (false) reaches the
            // ApplicationPauseState pushed at the earlier pause.
            if (IsInState<ApplicationPauseState>())
            {
                GetCurrentStateAs<ApplicationPauseState>().SetPauseState(pauseStatus);
            }
        }

        /// <summary>
        /// The popup is neither pushed nor swapped in, so the current state stays active; Owner and
        /// MachineContainer are set by hand and Enter is called directly.
        /// </summary>
        public void ShowPopUp(string message, float time = 1.0f, System.Action callback = null)
        {
            PopUpState popUpState = new PopUpState(message, time, callback);
            popUpState.Owner = transform;
            popUpState.MachineContainer = this;

            popUpState.Enter();
        }
        
        private void GamePaused()
        {
            // Pausing only applies while a GameSessionState subclass is current; the base
            // PauseGame does nothing, and MultiplayerSessionState pushes a pause state.
            if (IsInState<GameSessionState>())
            {
                if (OnPause != null)
                {
                    OnPause();
                }

                GetCurrentStateAs<GameSessionState>().PauseGame();
            }
        }

        /// <summary>
        /// Same pattern as OnApplicationPause: a pause over a multiplayer session pushes the
        /// waiting state through the session, and any current WaitingForPlayerState gets the new
        /// status.
        /// </summary>
        public void WaitForPlayer(string playerName, bool pauseStatus)
        {
            if (IsInState<MultiplayerSessionState>() && pauseStatus)
            {
                GetCurrentStateAs<MultiplayerSessionState>().WaitForOtherPlayer(playerName);
            }

            if (IsInState<WaitingForPlayerState>())
            {
                GetCurrentStateAs<WaitingForPlayerState>().SetPauseState(pauseStatus);
            }
        }

        public void OtherPlayerLeft(string playerName)
        {
            // A departure outside a multiplayer session is ignored.
            if (IsInState<MultiplayerSessionState>())
            {
                PushState(new OtherPlayerLeftState(playerName));
            }
        }
        
        /// <summary>
        /// Static and null-checked so it can be called when no GameFlowManager exists; a false
        /// argument, or any state other than OnboardingState, changes nothing.
        /// </summary>
        public static void TutorialFinished(bool finished)
        {
            if (finished)
            {
                if ((Singleton<GameFlowManager>.Instance != null) && Singleton<GameFlowManager>.Instance.IsInState<OnboardingState>())
                {
                    Preferences.SetHasFinishedTutorial(true);
                    Singleton<GameFlowManager>.Instance.SwapToState(new MainMenuState());
                }                
            }
        }

        /// <summary>
        /// The callback runs once the start scene has loaded: it restarts menu music, swaps to
        /// nextState, then spawns the player.
        /// </summary>
        public void ReturnToStartScene(TORNENORState<GameFlowManager> nextState)
        {
            Singleton<UIManager>.Instance.GoToLoadingScene(Singleton<GameManager>.Instance.StartScene, () =>
            {
                Singleton<SoundManager>.Instance.StartMusic(true);
                Singleton<GameFlowManager>.Instance.SwapToState(nextState);
                Singleton<LifelinePlayer>.Instance.SpawnPlayer();
            });
        }
    }
}
