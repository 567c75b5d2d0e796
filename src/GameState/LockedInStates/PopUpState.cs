using System;
using System.Collections;
using UnityEngine;

namespace GameState.LockedInStates
{
    /// <summary>
    /// Timed message outside the state stack: shows the PopUpPanel with the message, and after the
    /// given time restores the previous panel and calls back.
    /// </summary>
    public class PopUpState : TORNENORState<GameFlowManager>
    {
        private string _message;
        private float _time;
        private Action _callback;

        public PopUpState(string message, float time = 1.0f, Action callback = null) : base()
        {
            _message = message;
            _time = time;
            _callback = callback;
        }

        public override void Enter()
        {
            BasePanel panel = Singleton<UIManager>.Instance.SwitchToState(UIManager.UIState.PopUpPanel);
            if (panel != null)
            {
                panel.ShowMessage(_message);
            }

            MachineContainer.StartCoroutine(CloseAfter(_time));
        }

        private IEnumerator CloseAfter(float time)
        {
            yield return new WaitForSeconds(time);

            // The previous panel comes back only when nothing replaced the popup meanwhile.
            if (Singleton<UIManager>.Instance.GetCurrentState() == UIManager.UIState.PopUpPanel)
            {
                Singleton<UIManager>.Instance.Back();
            }

            if (_callback != null)
            {
                _callback();
            }
        }
    }
}
