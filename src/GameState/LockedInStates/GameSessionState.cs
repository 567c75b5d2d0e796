/*
 * Base for a game session. Enter subscribes five GameManager events and Exit removes the same
 * five, so a subclass that overrides either must call base. Loading a scene goes through UIManager
 * and ends in GameSceneLoaded, which restarts music, records the level and fades in. The
 * players-loaded event allows pausing, spawns the player and shows the game UI. Success, fail and
 * quit disable controls, and quit also blocks pausing. Subclasses override the handlers to pick
 * the next state and PauseGame to act on a pause.
 */
using UnityEngine;

namespace GameState.LockedInStates
{
    public abstract class GameSessionState : TORNENORState<GameFlowManager>
    {
        /// <summary>
        /// Set true once the players have loaded the level and false on quit; subclasses check it
        /// before pausing.
        /// </summary>
        protected bool allowPause;
     
        protected GameSessionState() : base()
        {
        }

        public override void Enter()
        {
            Singleton<GameManager>.Instance.OnPlayersLoadedLevel += GameManager_OnPlayersLoadedLevel;
            Singleton<GameManager>.Instance.OnGameSessionSuccess += GameManager_OnGameSessionSuccess;
            Singleton<GameManager>.Instance.OnGameSessionFail += GameManager_OnGameSessionFail;
            Singleton<GameManager>.Instance.OnGameSessionQuit += GameManager_OnGameSessionQuit;
            Singleton<GameManager>.Instance.OnGameSessionStart += GameManager_OnGameSessionStart;
        }

        public override void Exit()
        {
            Singleton<GameManager>.Instance.OnPlayersLoadedLevel -= GameManager_OnPlayersLoadedLevel;
            Singleton<GameManager>.Instance.OnGameSessionSuccess -= GameManager_OnGameSessionSuccess;
            Singleton<GameManager>.Instance.OnGameSessionFail -= GameManager_OnGameSessionFail;
            Singleton<GameManager>.Instance.OnGameSessionQuit -= GameManager_OnGameSessionQuit;
            Singleton<GameManager>.Instance.OnGameSessionStart -= GameManager_OnGameSessionStart;
        }
        
        public void LoadGameScene(string sceneName)
        {
            // GameSceneLoaded runs only after the scene has loaded, through the loading-scene
            // callback.
            Singleton<UIManager>.Instance.GoToLoadingScene(sceneName, () =>
            {
                GameSceneLoaded();
            });
        }

        public virtual void GameSceneLoaded()
        {
            Singleton<SoundManager>.Instance.StartMusic(false);
            // Stored as a byte, so a level index above 255 would wrap, for example 256 becomes 0.
            Preferences.LastPlayedLevel = (byte)Singleton<GameManager>.Instance.lParams.selectedLevel;
            Singleton<LifelinePlayer>.Instance.FadeBlackOut();
        }

        protected virtual void GameManager_OnPlayersLoadedLevel()
        {
            allowPause = true;

            Singleton<LifelinePlayer>.Instance.SpawnPlayer();           
            Singleton<UIManager>.Instance.SwitchToState(UIManager.UIState.Game);
        }

        /// <summary>
        /// Only disables controls; subclasses add the move to a result state.
        /// </summary>
        protected virtual void GameManager_OnGameSessionSuccess(float elapsedTime)
        {
            ControllerLogic.Instance.DisableGameControls();
        }

        protected virtual void GameManager_OnGameSessionFail()
        {
            ControllerLogic.Instance.DisableGameControls();
        }

        protected virtual void GameManager_OnGameSessionQuit()
        {
            allowPause = false;
            ControllerLogic.Instance.DisableGameControls();
        }

        protected virtual void GameManager_OnGameSessionStart()
        {
            // False here, while the multiplayer override passes true.
            ControllerLogic.Instance.EnableGameControls(false);
        }

      

        /// <summary>
        /// No-op by default, so a pause request does nothing unless a subclass overrides this.
        /// </summary>
        public virtual void PauseGame()
        {

        }




    }
}
