/*
 * PlayMaker action that either glides the target object over half a second to a point in front of
 * the main camera and turns it toward the camera, or glides it back to the pose it had before. The
 * pose is saved in a static dictionary keyed by GameObject and shared by every instance of this
 * action. A return therefore restores something only if a move on the same object ran before it.
 * The action finishes on entry and the tween carries on by itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.Transform)]
	[Tooltip("Move a gameobject in front of camera")]
	public class MoveInFrontOfCamera : FsmStateAction
	{
		[RequiredField]
		[Tooltip("The GameObject to activate/deactivate the collider.")]
		public FsmOwnerDefault gameObject;
		
		[RequiredField]
		[Tooltip("Move the object to front of camera, or return it to the original position")]
		public FsmBool moveInFrontOfCamera;
		
		[Tooltip("The Distance to the camera to place the object")]
		public FsmFloat distance;
		[Tooltip("The rotation the object will have 'toward' the camera")]
		public FsmVector3 rotateTo;

		// The return runs in another state's action, so the pose each object had before it was
		// moved in front is kept here.
		static readonly Dictionary<GameObject, KeyValuePair<Vector3, Quaternion>> originalPoses = new Dictionary<GameObject, KeyValuePair<Vector3, Quaternion>>();
		
		public override void OnEnter()
		{
			if(moveInFrontOfCamera.Value)
			{
				DoMoveInFrontOfCamera();
			}
			else
			{
				ReturnToOriginalPosition();
			}
			Finish();
		}
		
		void DoMoveInFrontOfCamera()
		{
			GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
			if (go == null)
			{
				return;
			}
			
			// The pose is saved before the tween starts. A second move without a return in between
			// overwrites it with the current pose, which is already in front of the camera.
			originalPoses[go] = new KeyValuePair<Vector3, Quaternion>(go.transform.position, go.transform.rotation);

			//calculate target position
			Vector3 camForward = Camera.main.transform.forward;
			// Flattening the camera's forward keeps the target level with the camera when it looks
			// up or down. For example, forward (0,-0.6,0.8) becomes (0,0,1), so a distance of 2
			// puts the object 2 units straight ahead at camera height.
			camForward.y = 0.0f;
			camForward.Normalize();
			Vector3 targetPosition = Camera.main.transform.position + camForward * distance.Value;
			
			//move
			Hashtable args = new Hashtable();
			args.Add("time", .5);
			args.Add("position", targetPosition);
			args.Add("islocal", false);
			iTween.MoveTo(go, args);
			
			//rotate
			Quaternion lookRotation = Quaternion.LookRotation(-camForward, Vector3.up);
			// rotateTo is applied as a local Euler offset after facing the camera. The rotation is
			// set at once, while the position still tweens.
			lookRotation = lookRotation * Quaternion.Euler(rotateTo.Value);
			go.transform.rotation = lookRotation;
		}
		
		void ReturnToOriginalPosition()
		{
			GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
			KeyValuePair<Vector3, Quaternion> pose;
			if (go == null || !originalPoses.TryGetValue(go, out pose))
			{
				return;
			}
			// Removing the entry makes a second return on the same object do nothing.
			originalPoses.Remove(go);

			Hashtable args = new Hashtable();
			args.Add("time", .5);
			args.Add("position", pose.Key);
			args.Add("islocal", false);
			iTween.MoveTo(go, args);
			go.transform.rotation = pose.Value;
		}
	}
}
