/*
 * Reads whether the game manager reports a multiplayer session, stores the inverse in a bool
 * variable, and sends one of two optional events on state entry.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("GameManager")]
    [Tooltip("Check if the game is in single player")]
    public class GetIsSinglePlayer : FsmStateAction
    {
        [Tooltip("True if the game is in single player mode.")]
        [UIHint(UIHint.Variable)]
        public FsmBool isSinglePlayer;
        [Tooltip("Send this event if the game is in single player mode.")]
        public FsmEvent isSinglePlayerEvent;
        [Tooltip("Send this event if the game is NOT in single player mode.")]
        public FsmEvent isNotSinglePlayerEvent;

        public override void Reset()
        {
            isSinglePlayer = null;
            isSinglePlayerEvent = null;
            isNotSinglePlayerEvent = null;
        }

        public override void OnEnter()
        {
            // The assignment inside the condition writes the negated flag to isSinglePlayer and
            // uses that same value to choose the branch.
            if (isSinglePlayer.Value = !Singleton<GameManager>.Instance.IsMultiplayerSession)
            {
                if (isSinglePlayerEvent != null)
                {
                    Fsm.Event(isSinglePlayerEvent);
                }
            }
            else if (isNotSinglePlayerEvent != null)
            {
                Fsm.Event(isNotSinglePlayerEvent);
            }

            // Finishing unconditionally makes this a one-shot check per state entry, with no
            // per-frame polling.
            Finish();
        }
    }
}
