/*
 * Sets a global Wwise RTPC on entry. With everyFrame the action keeps running, and each update
 * raises the value and sends it again.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Lifeline")]
	public class SetWWiseRTPC : FsmStateAction
	{
		[Tooltip("RTPC Name")]
		[RequiredField]
		public FsmString rtpcName;

		[Tooltip("RTPC Value")]
		[RequiredField]
		public FsmFloat rtpcValue;

		public bool everyFrame;
		
		public override void OnEnter()
		{
			AkSoundEngine.SetRTPCValue(rtpcName.Value, rtpcValue.Value);
			if (!everyFrame)
			{
				Finish();
			}
		}
		
		public override void OnUpdate() 
		{
			// Increment the RTPC Value
			rtpcValue.Value = rtpcValue.Value + 0.1f*Time.deltaTime;
			AkSoundEngine.SetRTPCValue(rtpcName.Value, rtpcValue.Value);	
		}
	}
}
