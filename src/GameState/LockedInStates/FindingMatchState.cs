/*
 * Runs random matchmaking: Enter subscribes to join and disconnect events and shows the
 * finding-game panel, and the base class later calls StartProcess to request a random match. Each
 * join updates the panel with this client's master role, and a non-master client also copies the
 * partner's data and switches to the joined-match panel. Once the room is full, both clients swap
 * to MultiplayerSessionState, and only the master hands over the chosen level. A disconnect seen
 * by the master cancels the match and returns to the main menu after a popup.
 */
using UnityEngine;

namespace GameState.LockedInStates
{
    public class FindingMatchState : MultiplayerSetupState
    {
        private bool isHosting;

        private FindingMatchPanel panel;

        public FindingMatchState()
            : base()
        {

        }

        public override void Enter()
        {
            base.Enter();

            Singleton<NetworkManager>.Instance.OnGameJoined += NetworkManager_OnGameJoined;
            Singleton<NetworkManager>.Instance.OnPlayerDisconnected += NetworkManager_OnPlayerDisconnected;

            panel = Singleton<UIManager>.Instance.SwitchToState(UIManager.UIState.FindingGame) as FindingMatchPanel;
            // Starts the panel in its non-master form; each join then passes the real
            // PhotonNetwork.isMasterClient value.
            panel.UpdateFindingMatch(false);
        }

        public override void Exit()
        {
            base.Exit();

            // Removes exactly the two handlers added in Enter, so a later state's events no longer
            // reach this one.
            Singleton<NetworkManager>.Instance.OnGameJoined -= NetworkManager_OnGameJoined;
            Singleton<NetworkManager>.Instance.OnPlayerDisconnected -= NetworkManager_OnPlayerDisconnected;
        }
        
        private void NetworkManager_OnGameJoined()
        {
            panel.UpdateFindingMatch(PhotonNetwork.isMasterClient);

            // Only the joining client takes the partner's data and changes panels here; the master
            // keeps the finding-game panel.
            if (!PhotonNetwork.isMasterClient)
            {
                Singleton<NetworkManager>.Instance.SetOtherPlayerData();

                JoinedMatchPanel joinedPanel = Singleton<UIManager>.Instance.SwitchToState(UIManager.UIState.JoinedMatch) as JoinedMatchPanel;
                joinedPanel.UpdateMatchName(PhotonNetwork.room.name);
            }

            // The session starts only on the join that fills the room, for example playerCount 2
            // with maxPlayers 2; an earlier join with playerCount 1 only updates the panels.
            if (PhotonNetwork.room.playerCount == PhotonNetwork.room.maxPlayers)
            {
                // Both clients compute the level from the two players' last levels, but only the
                // master passes it on.
                LevelParams levelInfo = Singleton<GameManager>.Instance.SelectLevel(Singleton<NetworkManager>.Instance.GetMasterLastLevel(), Singleton<NetworkManager>.Instance.GetPartnerLastLevel());

                if (PhotonNetwork.isMasterClient)
                {
                    MachineContainer.SwapToState(new MultiplayerSessionState(levelInfo));
                }
                else
                {
                    // Passing null makes MultiplayerSessionState.Start skip StartGameSession, so
                    // only the master starts the game session.
                    MachineContainer.SwapToState(new MultiplayerSessionState(null));
                }
            }
        }
        private void NetworkManager_OnPlayerDisconnected(PhotonPlayer player)
        {
            // A non-master client ignores the disconnect here.
            if (PhotonNetwork.isMasterClient)
            {
                Singleton<NetworkManager>.Instance.CancelMatch();
                Singleton<GameFlowManager>.Instance.ShowPopUp("Player canceled server hosting...", 2.0f, () =>
                {
                    MachineContainer.SwapToState(new MainMenuState());
                });
            }
        }
       
        /// <summary>
        /// Called by the base class's WaitForRooms half a second after the connection is ready.
        /// </summary>
        protected override void StartProcess()
        {
            Singleton<NetworkManager>.Instance.FindRandomMatch();
        }
    }
}
