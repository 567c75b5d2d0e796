/*
 * Hosts a match: Enter subscribes to join and disconnect events and shows the hosting panel, and
 * the base class later calls StartProcess to create the match. Every join or leave refreshes the
 * panel's player count, and a client that is not master also takes the partner's data and switches
 * to the joined-match panel. The session begins only when StartGameSession is called with a level.
 */
using UnityEngine;

namespace GameState.LockedInStates
{
    public class HostMatchState : MultiplayerSetupState
    {
        private bool isHosting;

        private HostingMatchPanel panel;

        public HostMatchState()
            : base()
        {

        }

        public override void Enter()
        {
            base.Enter();

            Singleton<NetworkManager>.Instance.OnGameJoined += NetworkManager_OnGameJoined;
            Singleton<NetworkManager>.Instance.OnPlayerDisconnected += NetworkManager_OnPlayerDisconnected;

            // Kept so the event handlers can update the player count.
            panel = Singleton<UIManager>.Instance.SwitchToState(UIManager.UIState.HostingMatch) as HostingMatchPanel;
        }

        public override void Exit()
        {
            base.Exit();

            Singleton<NetworkManager>.Instance.OnGameJoined -= NetworkManager_OnGameJoined;
            Singleton<NetworkManager>.Instance.OnPlayerDisconnected -= NetworkManager_OnPlayerDisconnected;

        }

        /// <summary>
        /// Nothing in this state calls this; it is reached from outside with the chosen level.
        /// </summary>
        public void StartGameSession(LevelParams lp)
        {
            MachineContainer.SwapToState(new MultiplayerSessionState(lp));
        }

        private void NetworkManager_OnGameJoined()
        {
            // Shows current and maximum players, for example 1 of 2 right after hosting.
            panel.UpdateOnlinePlayers(PhotonNetwork.room.playerCount, PhotonNetwork.room.maxPlayers);

            if (!PhotonNetwork.isMasterClient)
            {
                Singleton<NetworkManager>.Instance.SetOtherPlayerData();

                JoinedMatchPanel joinedPanel = Singleton<UIManager>.Instance.SwitchToState(UIManager.UIState.JoinedMatch) as JoinedMatchPanel;
                joinedPanel.UpdateMatchName(PhotonNetwork.room.name);
            }
        }

        private void NetworkManager_OnPlayerDisconnected(PhotonPlayer player)
        {
            // Refreshes the count after a player leaves, so the panel falls back, for example from
            // 2 of 2 to 1 of 2.
            panel.UpdateOnlinePlayers(PhotonNetwork.room.playerCount, PhotonNetwork.room.maxPlayers);
        }
       
        protected override void StartProcess()
        {
            // Called by the base class's WaitForRooms after the connection is ready.
            Singleton<NetworkManager>.Instance.HostMatch();
        }
    }
}
