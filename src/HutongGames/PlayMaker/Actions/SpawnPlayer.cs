/*
 * Finds the objects tagged NavPoint and sends OnClick to the FSM of the first one whose
 * IsSpawnPoint variable is true, then finishes.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Lifeline")]
	[Tooltip("Retrieves the NavPoint that is set as the default one for spawning the player and calls its OnClick event")]
	public class SpawnPlayer : FsmStateAction
	{
		public override void Reset()
		{
		
		}
		
		// Code that runs on entering the state.
		public override void OnEnter()
		{	
			Find();
			Finish();
		}
		
		void Find()
		{
			GameObject[] points = GameObject.FindGameObjectsWithTag("NavPoint");
			
			// Each tagged object needs a PlayMakerFSM with an IsSpawnPoint bool.
			// FindGameObjectsWithTag promises no order, so if several points are flagged, which
			// one fires is not defined.
			foreach ( GameObject o in points)
			{
				PlayMakerFSM fsm = o.GetComponent<PlayMakerFSM>();
				FsmBool isSpawnPoint = fsm.FsmVariables.FindFsmBool("IsSpawnPoint");
				if (isSpawnPoint.Value == true)
				{
					fsm.SendEvent("OnClick");
					return;
				}
			}
			
			// A log appears only when no NavPoints exist. If points exist but none is flagged, the
			// action ends silently.
			if (points.Length == 0)
			{
				Logger.Log("No NavPoints found", Logger.LogMessageType.Normal);
			}
			
				
			return;
		}
	}
}
