/*
 * Base for the multiplayer setup states. Enter prepares sound and subscribes to connection events,
 * then connects or, if already connected, runs the ready handler at once. The ready handler starts
 * a half-second coroutine that calls the subclass's StartProcess. Exit unsubscribes and stops that
 * coroutine, and a disconnect shows a popup and then returns to the main menu.
 */
using UnityEngine;
using System.Collections;

namespace GameState.LockedInStates
{
    public abstract class MultiplayerSetupState : TORNENORState<GameFlowManager>
    {
        /// <summary>
        /// Held so Exit can stop a pending StartProcess when the state is left within the half
        /// second.
        /// </summary>
        private Coroutine waitForRooms;

        protected MultiplayerSetupState()
            : base()
        {

        }

        public override void Enter()
        {
            Singleton<SoundManager>.Instance.Initialize();

            Singleton<NetworkManager>.Instance.OnConnectionReady += NetworkManager_OnConnectionReady;
            Singleton<NetworkManager>.Instance.OnDisconnect += NetworkManager_OnDisconnect;

            // If the client is already connected no ready event will come, so the handler is
            // called directly.
            if (!PhotonNetwork.connectedAndReady)
            {
                Singleton<NetworkManager>.Instance.ConnectToServer();
            }
            else
            {
                NetworkManager_OnConnectionReady();
            }
        }

        public override void Exit()
        {
            Singleton<NetworkManager>.Instance.OnConnectionReady -= NetworkManager_OnConnectionReady;
            Singleton<NetworkManager>.Instance.OnDisconnect -= NetworkManager_OnDisconnect;
            if (waitForRooms != null)
            {
                // Stopping the coroutine stops StartProcess from running after this state has been
                // left.
                MachineContainer.StopCoroutine(waitForRooms);
            }
        }

        private void NetworkManager_OnDisconnect()
        {
            Singleton<GameFlowManager>.Instance.ShowPopUp("The game was disconnected from the server", 2.0f, () =>
            {
                // The swap runs only after the popup ends, 2 seconds later.
                MachineContainer.SwapToState(new MainMenuState());
            });
        }

        private void NetworkManager_OnConnectionReady()
        {
            waitForRooms = MachineContainer.StartCoroutine(WaitForRooms());
        }

        private IEnumerator WaitForRooms()
        {
            // The half-second wait comes between the connection being ready and StartProcess.
            yield return new WaitForSeconds(0.5f);
            StartProcess();
        }

        protected abstract void StartProcess();

        /// <summary>
        /// Subclasses may override this; MatchListState stays in the list while inside a room.
        /// </summary>
        public virtual void CancelMatchFinding()
        {
            Singleton<NetworkManager>.Instance.CancelMatch();
            MachineContainer.SwapToState(new MainMenuState());
        }
    }
}
