/*
 * Room browser: Enter connects through the base class and shows the room list panel, and JoinMatch
 * joins a named room. When the join succeeds, a client that is not master takes the partner's data
 * and shows the joined-match panel. StartProcess is empty, so the connection step starts nothing
 * and joining is driven by JoinMatch.
 */
using UnityEngine;

namespace GameState.LockedInStates
{
    public class MatchListState : MultiplayerSetupState
    {
        private RoomListPanel panel;
        
        public MatchListState()
            : base()
        {

        }

        public override void Enter()
        {
            base.Enter();

            Singleton<NetworkManager>.Instance.OnGameJoined += NetworkManager_OnGameJoined;
            // Kept so CancelMatchFinding can switch the list panel back in.
            panel = Singleton<UIManager>.Instance.SwitchToState(UIManager.UIState.MatchList) as RoomListPanel;
        }

        public override void Exit()
        {
            base.Exit();
            Singleton<NetworkManager>.Instance.OnGameJoined -= NetworkManager_OnGameJoined;
        }

        /// <summary>
        /// Inside a room, cancelling only returns to the list panel and stays in this state;
        /// outside a room it goes to the main menu. The match is cancelled in both cases.
        /// </summary>
        public override void CancelMatchFinding()
        {
            if (Singleton<NetworkManager>.Instance.IsInRoom)
            {
                panel = Singleton<UIManager>.Instance.SwitchToState(UIManager.UIState.MatchList) as RoomListPanel;
            }
            else
            {
                MachineContainer.SwapToState(new MainMenuState());
            }

            Singleton<NetworkManager>.Instance.CancelMatch();
        }

        public void JoinMatch(string matchName)
        {
            // The result comes back through NetworkManager_OnGameJoined.
            Singleton<NetworkManager>.Instance.JoinGame(matchName);
        }

        private void NetworkManager_OnGameJoined()
        {
            if (!PhotonNetwork.isMasterClient)
            {
                Singleton<NetworkManager>.Instance.SetOtherPlayerData();

                JoinedMatchPanel joinedPanel = Singleton<UIManager>.Instance.SwitchToState(UIManager.UIState.JoinedMatch) as JoinedMatchPanel;
                joinedPanel.UpdateMatchName(PhotonNetwork.room.name);
            }
            else
            {

            }
           
        }

        protected override void StartProcess()
        {
            
        }

    }
}
