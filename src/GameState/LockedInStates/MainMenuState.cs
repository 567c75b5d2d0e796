/*
 * Main menu: Enter shows the menu panel, Start fetches video data, and each GoTo method swaps in
 * the state for a menu choice.
 */
using UnityEngine;
using Lifeline.GameRequests;
using Videos;

namespace GameState.LockedInStates
{
    public class MainMenuState : TORNENORState<GameFlowManager>
    {
        public MainMenuState()
            : base()
        {

        }

        public override void Enter()
        {
            Singleton<UIManager>.Instance.SwitchToState(UIManager.UIState.MainMenu);
        }

        public override void Start()
        {
            // Video data is fetched each time the menu starts, so later video states can use it.
            VideoManager.RetrieveVideoData();
        }

        public void GoToStoryCampaignState()
        {
            MachineContainer.SwapToState(new StoryCampaignState());
        }

        public void GoToOptionsState()
        {
            MachineContainer.SwapToState(new OptionsState());
        }

        public void GoToMatchList()
        {
            MachineContainer.SwapToState(new MatchListState());
        }
        public void GoToHostMatchState()
        {
            MachineContainer.SwapToState(new HostMatchState());
        }

        public void GoToFindMatchState()
        {
            // Without an internet connection a popup appears and the menu stays; only random
            // matchmaking is checked here.
            if (!Singleton<BackendManager>.Instance.IsConnectedToInternet)
            {
                // The popup lasts 2 seconds and has no callback, so the current state does not
                // change.
                Singleton<GameFlowManager>.Instance.ShowPopUp("The game requires the permission to function correctly, Multiplayer will not be available", 2.0f);
                return;
            }
            MachineContainer.SwapToState(new FindingMatchState());
        }
    }
}
