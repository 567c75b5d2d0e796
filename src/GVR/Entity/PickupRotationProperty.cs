/*
 * Holds an object at a fixed world rotation built in Start from the pickupRotation Euler angles.
 * Every orientation update and every press sets that rotation again, so the remote's movement
 * never turns the object.
 */
using UnityEngine;

namespace GVR.Entity {
		public class PickupRotationProperty : InteractableProperty {
				/// <summary>
				/// Hidden in the inspector because Start overwrites it from pickupRotation.
				/// </summary>
				[HideInInspector]
				public Quaternion pickupQRotation;
				public Vector3 pickupRotation;

				// Use this for initialization
				void Start () {
						pickupQRotation = Quaternion.Euler(pickupRotation);
				}

						
				public override bool OnRemoteOrientation (Transform remoteTransform)
				{
						gameObject.transform.rotation = pickupQRotation;
						return true;
				}
				
				public override bool OnRemotePressDown() 
				{
						base.OnRemotePressDown();
						
						gameObject.transform.rotation = pickupQRotation;

						return true;
				}

		}
}
