/*
 * Plays a timed wave shader transition on a GameObject and its children through their
 * TransitionHelper components. OnEnter collects and initializes the helpers, and OnUpdate advances
 * all of them with the elapsed time every frame. Once timeToWave has passed, the action finishes,
 * and it finalizes the helpers first when stopOnExit is set.
 */
using UnityEngine;
namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Lifeline")]
	public class Wave : FsmStateAction
	{
		[Tooltip("The GameObject that will use the dissolve shader (and children)")]
		[RequiredField]
		public FsmGameObject objectToWave;
		
		[Tooltip("Time to dissolve in")]
		[RequiredField]
		[HasFloatSlider(0.01f, 4f)]
		public FsmFloat timeToWave;
		
		[Tooltip("Wave animation speed")]
		[RequiredField]
		[HasFloatSlider(0.01f, 1f)]
		public FsmFloat waveSpeed;
		
		[Tooltip("Stop shader animation on exit")]
		[RequiredField]
		public FsmBool stopOnExit;

		[Tooltip("If the material needs to be copied (only for issues with shared shader (wave / dissolve)")]
		[RequiredField]
		public FsmBool copyMaterial;
		
		private float totalTime;
		private TransitionHelper[] objectsToTransition;
		
		public override void OnEnter()
		{
			// Without a target, the error is logged and the action finishes before any helpers are
			// collected.
			if (objectToWave.Value == null) {
				Logger.Log("Error: wave animation with no target " , Logger.LogMessageType.Error);
				Finish ();
				return;
			}
			
			objectsToTransition = objectToWave.Value.GetComponentsInChildren<TransitionHelper>();
			// Elapsed time is reset on every entry, so the transition starts again from zero.
			totalTime = 0;
			InitWave ();
		}
		
		public override void OnUpdate()
		{
			UpdateWave ();
		}

		private void UpdateWave(){
			
			totalTime += Time.deltaTime;
			
			foreach (TransitionHelper th in objectsToTransition) {
				th.UpdateTransition(true, totalTime, timeToWave.Value, true);
			}
			
			// With timeToWave at 2, the frame that brings totalTime to 2 or more still updates the
			// helpers with that time before the action finishes.
			if (totalTime >= timeToWave.Value) {
				
				if(stopOnExit.Value){
					foreach (TransitionHelper th in objectsToTransition) {
						th.Finalize(true);
					}
				}
				
				
				Finish();	
			}
		}
		
		private void InitWave(){
			foreach (TransitionHelper th in objectsToTransition) {
				th.Initialize(true, false, true, copyMaterial.Value, waveSpeed.Value);
			}
		}
	}
}
