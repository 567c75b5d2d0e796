/*
 * Searches the objects tagged NavPoint for the first one whose PlayMaker FSM has IsSpawnPoint set,
 * then stores that FSM's TeleportPosVector in the output vector before finishing.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[Tooltip("Retrieves the NavPoint that is set as the default one for spawning the player")]
	[ActionCategory("Lifeline")]
	public class FindSpawnNavPoint : FsmStateAction
	{
		[RequiredField]
		[UIHint(UIHint.Variable)]
		[Tooltip("Store the result in a Vector variable.")]
		public FsmVector3 store;

		public override void Reset()
		{
			store = null;
		}

		// Code that runs on entering the state.
		public override void OnEnter()
		{
			Find();
			Finish();
		}

		private void Find()
		{
			GameObject[] navpoints = GameObject.FindGameObjectsWithTag("NavPoint");
			foreach (GameObject np in navpoints)
			{
				PlayMakerFSM fsm = np.GetComponent<PlayMakerFSM>();
				FsmBool fIsSpawnPoint = fsm.FsmVariables.FindFsmBool("IsSpawnPoint");
				// The first match wins, in the order FindGameObjectsWithTag returns the objects.
				if (fIsSpawnPoint.Value == true)
				{
					FsmVector3 tpos = fsm.FsmVariables.FindFsmVector3("TeleportPosVector");
					store.Value = tpos.Value;
					return;
				}
			}
			// If no object is tagged, or none is marked as a spawn point, the origin is stored.
			store.Value = Vector3.zero;
		}
	}
}
