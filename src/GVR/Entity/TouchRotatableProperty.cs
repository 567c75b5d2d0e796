using UnityEngine;

namespace GVR.Entity
{
    /// <summary>
    /// Held with a click and turned by swiping on the touchpad: while the finger moves the object
    /// follows it (sideways swipes turn it about the controller's up, vertical ones about its
    /// right), and when the finger lifts the last swipe keeps turning it, slowing to a stop over
    /// SwipeDuration seconds.
    /// </summary>
    public class TouchRotatableProperty : InteractableProperty
    {
        [Tooltip("Seconds a fling lasts after the finger lifts.")]
        public float SwipeDuration = 1f;
        [Tooltip("Degrees of turn for a swipe across the whole touchpad.")]
        public float TouchSensitivity = 100f;

        /// <summary>
        /// The controller's roll at the last orientation update.
        /// </summary>
        protected float rollAngle;
        /// <summary>
        /// Seconds left of the fling.
        /// </summary>
        protected float swipeTimer;
        protected bool touchActive;
        /// <summary>
        /// The finger's last move on the touchpad, in touchpad units per frame.
        /// </summary>
        protected Vector2 rotationVelocity;

        protected Vector2 lastTouchPos;
        // Finger travel not yet applied to the object.
        private Vector2 pendingTouchTravel;

        public override bool OnRemotePressDown()
        {
            base.OnRemotePressDown();
            swipeTimer = 0f;
            rotationVelocity = Vector2.zero;
            return true;
        }

        /// <summary>
        /// Letting go with the finger still down ends the touch as if it had lifted.
        /// </summary>
        public override bool OnRemotePressUp()
        {
            base.OnRemotePressUp();
            if (touchActive)
            {
                OnRemoteTouchUp(lastTouchPos, null);
            }
            return true;
        }

        public override bool OnRemoteTouchDown(Vector2 touchPos, Transform remoteTransform)
        {
            base.OnRemoteTouchDown(touchPos, remoteTransform);
            touchActive = true;
            lastTouchPos = touchPos;
            pendingTouchTravel = Vector2.zero;
            rotationVelocity = Vector2.zero;
            swipeTimer = 0f;
            return true;
        }

        public override bool OnRemoteTouchDelta(Vector2 touchPos, Transform remoteTransform)
        {
            base.OnRemoteTouchDelta(touchPos, remoteTransform);
            if (touchActive)
            {
                rotationVelocity = touchPos - lastTouchPos;
                pendingTouchTravel += rotationVelocity;
                lastTouchPos = touchPos;
            }
            return true;
        }

        /// <summary>
        /// Starts the fling with the finger's last move.
        /// </summary>
        public override bool OnRemoteTouchUp(Vector2 touchPos, Transform remoteTransform)
        {
            base.OnRemoteTouchUp(touchPos, remoteTransform);
            touchActive = false;
            swipeTimer = SwipeDuration;
            return true;
        }

        public override bool OnRemoteOrientation(Transform remoteTransform)
        {
            base.OnRemoteOrientation(remoteTransform);
            rollAngle = remoteTransform.eulerAngles.z;

            if (touchActive)
            {
                Turn(remoteTransform, pendingTouchTravel);
                pendingTouchTravel = Vector2.zero;
            }
            else if (swipeTimer > 0f)
            {
                Turn(remoteTransform, rotationVelocity * (swipeTimer / SwipeDuration));
                swipeTimer -= Time.deltaTime;
            }
            return true;
        }

        private void Turn(Transform remoteTransform, Vector2 touchTravel)
        {
            transform.Rotate(remoteTransform.up, touchTravel.x * TouchSensitivity * -1f, Space.World);
            transform.Rotate(remoteTransform.right, touchTravel.y * TouchSensitivity * -1f, Space.World);
        }
    }
}
