/*
 * Shows the onboarding panel; leaving it is handled by GameFlowManager.TutorialFinished.
 */
using UnityEngine;

namespace GameState.LockedInStates
{
    public class OnboardingState : TORNENORState<GameFlowManager>
    {
        public OnboardingState() : base()
        {

        }

        public override void Enter()
        {
            Singleton<UIManager>.Instance.SwitchToState(UIManager.UIState.Onboarding);
        }
    }
}
