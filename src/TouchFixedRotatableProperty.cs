/*
 * Replaces the base class's orientation handling, so the remote's pointing does not turn the
 * object. It only records the roll and, while a swipe timer runs with no touch active, keeps
 * turning the object from the swipe velocity.
 */
using UnityEngine;

public class TouchFixedRotatableProperty : GVR.Entity.TouchRotatableProperty
{
		public override bool OnRemotePressDown ()
		{
				base.OnRemotePressDown();

				return true;
		}
		
		
		public override bool OnRemoteOrientation(Transform remoteTransform)
		{
				rollAngle = remoteTransform.eulerAngles.z;

				if (swipeTimer > 0f && !touchActive)
				{
						// The velocity fades linearly as the timer runs down: at half of
						// SwipeDuration the rotation is half the swipe velocity.
						Vector2 rotationNow = rotationVelocity * (swipeTimer/SwipeDuration);
						// Turns about the remote's up and right axes in world space, using the
						// swipe's x and y.
						transform.Rotate(remoteTransform.up, rotationNow.x * TouchSensitivity * -1f, Space.World);
						transform.Rotate(remoteTransform.right, rotationNow.y * TouchSensitivity * -1f, Space.World);

						swipeTimer -= Time.deltaTime;
				}

				return true;
		}
}
