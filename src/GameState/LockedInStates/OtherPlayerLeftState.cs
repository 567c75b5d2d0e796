using System.Collections;
using UnityEngine;

namespace GameState.LockedInStates
{
    /// <summary>
    /// The partner quit the session: the timer and controls stop, the OtherPlayerLeftGame panel
    /// names the partner, and after a few seconds the player goes on to partner feedback, which
    /// leaves the room and returns to the menu.
    /// </summary>
    public class OtherPlayerLeftState : TORNENORState<GameFlowManager>
    {
        private const float MessageTime = 3.0f;

        private string _playerName;

        public OtherPlayerLeftState(string playerName) : base()
        {
            _playerName = playerName;
        }

        public override void Enter()
        {
            Singleton<GameManager>.Instance.timer.StopTimer();
            ControllerLogic.Instance.DisableGameControls();

            BasePanel panel = Singleton<UIManager>.Instance.SwitchToState(UIManager.UIState.OtherPlayerLeftGame);
            if (panel != null)
            {
                panel.ShowMessage(_playerName + " left the game");
                Singleton<LifelinePlayer>.Instance.MoveToUI(panel.transform.position);
            }
        }

        public override void Start()
        {
            MachineContainer.StartCoroutine(GoToFeedback());
        }

        private IEnumerator GoToFeedback()
        {
            yield return new WaitForSeconds(MessageTime);

            if (MachineContainer.GetCurrentStateAs<OtherPlayerLeftState>() == this)
            {
                MachineContainer.SwapToState(new KarmaState());
            }
        }
    }
}
