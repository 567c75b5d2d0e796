/*
 * Copies the puzzleControls setting from the Puzzle component on the owner target into an enum
 * variable, then finishes in the same frame. The target must have a Puzzle component for the read
 * to succeed.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Lifeline")]
    public class GetPuzzleControls : FsmStateAction
    {
        [RequiredField]
        [Tooltip("The GameObject of the Puzzle itself.")]
        public FsmOwnerDefault gameObject;

        [RequiredField]
        [UIHint(UIHint.Variable)]
        [Tooltip("Store the result in an enum variable.")]
        public FsmEnum store;

        public override void OnEnter()
        {
            GameObject go = base.Fsm.GetOwnerDefaultTarget(this.gameObject);
            Puzzle puzzle = go.GetComponent<Puzzle>();
            store.Value = puzzle.puzzleControls;
            Finish();
        }
    }
}
