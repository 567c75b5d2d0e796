using UnityEngine;

namespace GameState.LockedInStates
{
    /// <summary>
    /// Overlays a multiplayer session while the partner is paused. A fresh WaitingForPlayerPanel
    /// counts down the connection time-out and quits the session when it runs out; the overlay
    /// leaves when the partner resumes.
    /// </summary>
    public class WaitingForPlayerState : TORNENORState<GameFlowManager>
    {
        /// <summary>
        /// Resources path of the countdown prefab. The panel initialises its countdown in Awake, so
        /// each wait instantiates a new one.
        /// </summary>
        public const string PanelPrefabPath = "UI/WaitingForPlayerPanel";

        private string _playerName;
        private GameObject panelObject;

        public WaitingForPlayerState(string playerName) : base()
        {
            _playerName = playerName;
        }

        public override void Enter()
        {
            GameObject prefab = Resources.Load<GameObject>(PanelPrefabPath);
            panelObject = Object.Instantiate(prefab);
            panelObject.transform.SetParent(Singleton<UIManager>.Instance.PanelHolder, false);
            panelObject.SetActive(true);

            WaitingForPlayerPanel panel = panelObject.GetComponent<WaitingForPlayerPanel>();
            if (panel != null && panel.lblwaitingForPlayerTitle != null)
            {
                panel.lblwaitingForPlayerTitle.text = "Waiting for " + _playerName;
            }
        }

        public override void Exit()
        {
            if (panelObject != null)
            {
                Object.Destroy(panelObject);
            }
        }

        /// <summary>
        /// The partner resumed: the session below becomes current again.
        /// </summary>
        public void SetPauseState(bool pauseStatus)
        {
            if (!pauseStatus)
            {
                MachineContainer.PopState();
            }
        }

        /// <summary>
        /// The partner stayed away too long: the session is quit.
        /// </summary>
        public void QuitGameSession()
        {
            Singleton<GameManager>.Instance.QuitGameSession();
        }
    }
}
