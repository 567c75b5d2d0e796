/*
 * Reparents the target under the scene object named "PickupAnchor" and tweens it over half a
 * second to local position (0, 0.1, 0), just above the anchor's origin. If no such object is
 * found, nothing is moved and the action still finishes.
 */
using UnityEngine;
using System.Collections;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Lifeline")]
	public class MoveToPickupAnchor : FsmStateAction
	{
		[RequiredField]
		[Tooltip("The GameObject to activate/deactivate the collider.")]
		public FsmOwnerDefault gameObject;
		
		public override void OnEnter()
		{
			GameObject anchor = FindPickupAnchor();
			if (anchor)
			{
				MoveTo(anchor);
			}
			Finish();
		}
		
		GameObject FindPickupAnchor()
		{
			return GameObject.Find("PickupAnchor");
		}
		
		void MoveTo(GameObject newParent)
		{
			GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
			// Reparenting comes before the tween so that the islocal target is measured in the
			// anchor's space. Setting transform.parent keeps the world position, so the tween
			// starts from where the object was.
			go.transform.parent = newParent.transform;
		
			Hashtable args = new Hashtable();
			args.Add("time", .5);
			args.Add("position", new Vector3(0,0.1f,0));
			args.Add("islocal", true);
			iTween.MoveTo(go, args);
		}
	}
}
