/*
 * Sets a Wwise switch group to the given state on the target object in a single call, then
 * finishes in the same frame.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Lifeline")]
	public class SwitchWWise : FsmStateAction
	{
		[RequiredField]
		[Tooltip("Switch Group")]
		public FsmString switchGroup;
		
		[Tooltip("Switch to")]
		[RequiredField]
		public FsmString switchTo;
		
		[Tooltip("The GameObject to switch the sound")]
		[RequiredField]
		public FsmOwnerDefault gameObject;
		
		public override void OnEnter()
		{
			GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
			// The switch applies per game object, so other emitters keep their own state for this
			// group.
			AkSoundEngine.SetSwitch(switchGroup.Value, switchTo.Value, go);
			Finish();
		}
	}
}
