/*
 * Multiplayer game session. Start connects voice chat and, on the master only, starts the session
 * with the chosen level. When the scene loads it shows the spawning panel and sends a loaded-level
 * event to every client, itself included. Success moves to SuccessState, while fail and quit move
 * to GameOverState. Pausing pushes MultiplayerPauseState only after the players have loaded, and a
 * paused partner pushes WaitingForPlayerState.
 */
using UnityEngine;
using GameState.LockedInStates;

namespace GameState.LockedInStates
{
    public class MultiplayerSessionState : GameSessionState
    {
        /// <summary>
        /// Null on the client that is not master, which then starts no session itself.
        /// </summary>
        LevelParams _levelInfo;

        public MultiplayerSessionState(LevelParams levelInfo) : base()
        {
            _levelInfo = levelInfo;
        }

        public override void Exit()
        {
            base.Exit();
            // Clears the multiplayer flag on every exit, whichever state follows.
            Singleton<GameManager>.Instance.IsMultiplayerSession = false;
        }

        public override void Start()
        {
            bool status = Singleton<SoundManager>.Instance.Connect(PhotonNetwork.player.name, PhotonNetwork.room.name, PhotonNetwork.isMasterClient);

            // A failed voice connection is only logged; the session continues without voice.
            if (!status)
            {
                Logger.Log("Connection to voice server unsuccessful, user provided the app permissions?", Logger.LogMessageType.Normal);
            }

            if (_levelInfo != null)
            {            
                Singleton<GameManager>.Instance.StartGameSession(_levelInfo, true);
            }        
        }
        

        public override void GameSceneLoaded()
        {
            base.GameSceneLoaded();

            BasePanel panel = Singleton<UIManager>.Instance.SwitchToState(UIManager.UIState.SpawningUser);
            Singleton<LifelinePlayer>.Instance.MoveToUI(panel.transform.position);
      
            RaiseEventOptions raiseEventOptions = RaiseEventOptions.Default;
            raiseEventOptions.Receivers = ReceiverGroup.All;
            // Receivers set to All also delivers the event to the sender, so each client counts
            // its own load.
            PhotonNetwork.RaiseEvent(GameManager.PlayerLoadedLevelEvent, null, true, raiseEventOptions);
        }

        protected override void GameManager_OnGameSessionSuccess(float elapsedTime)
        {
            base.GameManager_OnGameSessionSuccess(elapsedTime);
            // The current level index is passed on as an int.
            MachineContainer.SwapToState(new SuccessState(true, (int)Singleton<GameManager>.Instance.currentLevelIndex));
        }

        protected override void GameManager_OnGameSessionQuit()
        {
            base.GameManager_OnGameSessionQuit();
            // Tells GameManager the partner is gone before showing game over.
            Singleton<GameManager>.Instance.OtherPlayerLeft();
            MachineContainer.SwapToState(new GameOverState(true));
        }

        protected override void GameManager_OnGameSessionFail()
        {
            base.GameManager_OnGameSessionFail();
            MachineContainer.SwapToState(new GameOverState(true));
        }

        protected override void GameManager_OnGameSessionStart()
        {
            // Replaces the base handler instead of calling it, so controls are enabled with true
            // instead of false.
            ControllerLogic.Instance.EnableGameControls(true);
        }
        

        public override void PauseGame()
        {
            // Ignored until GameManager_OnPlayersLoadedLevel sets allowPause, and again after a
            // quit.
            if (allowPause)
            {
                MachineContainer.PushState(new MultiplayerPauseState());
            }        
        }

        public void WaitForOtherPlayer(string playerName)
        {
            // Pushed, not swapped, so this session stays underneath while waiting.
            MachineContainer.PushState(new WaitingForPlayerState(playerName));
        }
    }
}
