/*
 * Starts or stops the ParticleSystem on the resolved GameObject once, when the state is entered,
 * then finishes the action.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.Particle)]
	[Tooltip("Active / Desactive Particle System")]
	public class ActiveParticle : FsmStateAction
	{
		[RequiredField]
		[Tooltip("The GameObject to activate/deactivate the particle system.")]
		public FsmOwnerDefault gameObject;

		[RequiredField]
		[Tooltip("Check to activate, uncheck to deactivate the particle emition system.")]
		public FsmBool activate;

		public override void OnEnter()
		{
			var go = Fsm.GetOwnerDefaultTarget(gameObject);
			// With no target, this returns before Finish is called.
			if (go == null)
			{
				return;
			}
			
			var emitter = go.GetComponent<ParticleSystem>();
			// A GameObject without a ParticleSystem is skipped, but the action still finishes.
			if(emitter)
			{
				if(activate.Value)
					emitter.Play();
				else
					emitter.Stop();
			}

			Finish();
		}
	}
}
