using System;
using UnityEngine;

namespace GVR.Entity
{
    /// <summary>
    /// Turns circular swipes on the touchpad into steps: each stepAngle degrees the finger goes
    /// round the pad's centre reports a signed step, positive anticlockwise and negative clockwise.
    /// The object itself is not turned; the listeners do that.
    /// </summary>
    public class TouchSwipeInCircleProperty : TouchRotatableProperty
    {
        [Tooltip("Degrees the finger must go round the touchpad's centre for one step.")]
        public int stepAngle = 30;
        [Tooltip("Touches nearer the centre than this (touchpad units) are ignored.")]
        public float deadZone = 0.15f;

        /// <summary>
        /// Each step, with its signed angle in degrees.
        /// </summary>
        public Action<int> OnRotationChanged;
        public Action OnTouchEnter;
        public Action OnTouchExit;
        public event Action<int, TouchSwipeInCircleProperty> OnRotationChangedOwner;
        public event Action<TouchRotatableProperty> OnTouchExitOwner;

        private bool hasAngle;
        private float previousAngle;
        private float sweptAngle;

        public override bool OnRemoteTouchDown(Vector2 touchPos, Transform remoteTransform)
        {
            base.OnRemoteTouchDown(touchPos, remoteTransform);
            hasAngle = false;
            sweptAngle = 0f;
            if (OnTouchEnter != null)
            {
                OnTouchEnter();
            }
            return true;
        }

        /// <summary>
        /// The touchpad's y runs downwards, so it is flipped to measure angles anticlockwise.
        /// </summary>
        public override bool OnRemoteTouchDelta(Vector2 touchPos, Transform remoteTransform)
        {
            if (!touchActive)
            {
                return true;
            }
            Vector2 fromCentre = new Vector2(touchPos.x - 0.5f, 0.5f - touchPos.y);
            if (fromCentre.magnitude < deadZone)
            {
                hasAngle = false;
                return true;
            }

            float angle = Mathf.Atan2(fromCentre.y, fromCentre.x) * Mathf.Rad2Deg;
            if (hasAngle)
            {
                float delta = angle - previousAngle;
                if (delta > 180f)
                {
                    delta -= 360f;
                }
                else if (delta < -180f)
                {
                    delta += 360f;
                }
                sweptAngle += delta;
            }
            previousAngle = angle;
            hasAngle = true;

            while (stepAngle > 0 && Mathf.Abs(sweptAngle) >= stepAngle)
            {
                int step = sweptAngle > 0f ? stepAngle : -stepAngle;
                sweptAngle -= step;
                if (OnRotationChanged != null)
                {
                    OnRotationChanged(step);
                }
                if (OnRotationChangedOwner != null)
                {
                    OnRotationChangedOwner(step, this);
                }
            }
            return true;
        }

        public override bool OnRemoteTouchUp(Vector2 touchPos, Transform remoteTransform)
        {
            base.OnRemoteTouchUp(touchPos, remoteTransform);
            if (OnTouchExit != null)
            {
                OnTouchExit();
            }
            if (OnTouchExitOwner != null)
            {
                OnTouchExitOwner(this);
            }
            return true;
        }

        /// <summary>
        /// Keeps the object held without turning it.
        /// </summary>
        public override bool OnRemoteOrientation(Transform remoteTransform)
        {
            rollAngle = remoteTransform.eulerAngles.z;
            return true;
        }
    }
}
