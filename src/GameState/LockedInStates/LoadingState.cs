/*
 * Starting state: after a one-second coroutine it starts menu music and shows the splash screen.
 * NextState is called from outside and goes to the main menu once the tutorial is finished,
 * otherwise to onboarding.
 */
using UnityEngine;
using System.Collections;

namespace GameState.LockedInStates
{
    /// <summary>
    /// Handles loading to splash screen or wherever needed
    /// </summary>
    public class LoadingState : TORNENORState<GameFlowManager>
    {
        public LoadingState() : base()
        {

        }

        public override void Enter()
        {
            // The coroutine runs on MachineContainer, which owns the timing; the delay is one
            // second.
            MachineContainer.StartCoroutine(ShowSplashScreenAfter(1.0f));
        }

        private IEnumerator ShowSplashScreenAfter(float sec)
        {
            yield return new WaitForSeconds(sec);

            Singleton<SoundManager>.Instance.StartMusic(true);
            Singleton<UIManager>.Instance.SwitchToState(UIManager.UIState.Splash);
        }

        public void NextState()
        {
            // The stored tutorial flag is set by GameFlowManager.TutorialFinished, so onboarding
            // shows only until it completes.
            if (Preferences.GetHasFinishedTutorial())
            {
                MachineContainer.SwapToState(new MainMenuState());
            }
            else
            {
                MachineContainer.SwapToState(new OnboardingState());
            }
        }  
    }
}
