/*
 * Plays a timed dissolve, either appearing or disappearing, on every TransitionHelper under the
 * target object and its children. OnEnter collects and initialises the helpers. Each frame after
 * that, the elapsed time grows and is passed to all helpers along with the duration. Once the
 * duration is reached, every helper is finalised with the same Appear flag and the action
 * finishes.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Lifeline")]
    public class Dissolve : FsmStateAction
    {
        private float totalTime = 0f;
        private TransitionHelper[] objectsToTransition;

        [RequiredField]
        [Tooltip("The GameObject that will use the dissolve shader (and children)")]
        public FsmGameObject objectToDissolve;

        [RequiredField]
        [HasFloatSlider(0.01f, 4)]
        [Tooltip("Time to dissolve in")]
        public FsmFloat timeToDissolve;

        [RequiredField]
        [Tooltip("If the shader should use the 'for_floor' field")]
        public FsmBool forFloor;

        [RequiredField]
        [Tooltip("If the dissolve effect is to dissappear or appear")]
        public FsmBool Appear;

        [RequiredField]
        [Tooltip("If the material needs to be copied (only for issues with shared shader (wave / dissolve)")]
        public FsmBool copyMaterial;

        public override void OnEnter()
        {
            // With no target the error is logged and the action finishes at once, without
            // collecting or initialising any helpers.
            if (objectToDissolve.Value == null)
            {
                Logger.Log("Error: dissolve animation with no target ", Logger.LogMessageType.Error);
                Finish();
                return;
            }
            objectsToTransition = objectToDissolve.Value.GetComponentsInChildren<TransitionHelper>();

            // Resetting the timer makes re-entering the state restart the effect from zero instead
            // of resuming the previous run's time.
            totalTime = 0f;
            InitDissolve();
        }

        public override void OnUpdate()
        {
            UpdateDissolve();
        }

        void UpdateDissolve()
        {
            totalTime += Time.deltaTime;

            foreach (TransitionHelper helper in objectsToTransition)
            {
                helper.UpdateTransition(Appear.Value, totalTime, timeToDissolve.Value, false);
            }

            // With a duration of 1 second at 60 frames per second, about 60 updates pass before
            // this holds. Finalising happens only once, in the same frame the action finishes.
            if (totalTime >= timeToDissolve.Value)
            {
                foreach (TransitionHelper helper in objectsToTransition)
                {
                    helper.Finalize(Appear.Value);
                }
                Finish();
            }
        }

        void InitDissolve()
        {
            foreach (TransitionHelper helper in objectsToTransition)
            {
                helper.Initialize(Appear.Value, forFloor.Value, false, copyMaterial.Value, 0f);
            }
        }

    }
}
