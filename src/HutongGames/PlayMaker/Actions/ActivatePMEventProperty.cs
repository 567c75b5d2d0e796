/*
 * Turns the PMEventProperty component on the owner target on or off to match the activate flag,
 * then finishes in the same frame.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Lifeline")]
    public class ActivatePMEventProperty : FsmStateAction
    {
        public FsmBool activate;

        [RequiredField]
        [Tooltip("The GameObject that has the PMEventProperty.")]
        public FsmOwnerDefault gameObject;

        public override void OnEnter()
        {
            GameObject go = base.Fsm.GetOwnerDefaultTarget(this.gameObject);

            // The target must carry a PMEventProperty: true enables it and false disables it.
            go.GetComponent<PMEventProperty>().enabled = activate.Value;

            Finish();
        }
    }
}
