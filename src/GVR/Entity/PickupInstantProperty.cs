using UnityEngine;

namespace GVR.Entity
{
    /// <summary>
    /// Instant pickup: a click brings the object at once to carryDistance along the controller's
    /// ray, where it stays while held; letting go puts it straight back where it was taken from.
    /// </summary>
    public class PickupInstantProperty : InteractableProperty
    {
        [Tooltip("Distance along the controller's ray at which the object is carried.")]
        public float carryDistance = 0.5f;

        private Vector3 originalPosition;
        private Quaternion originalRotation;
        private bool isHeld;

        public override bool OnRemotePressDown()
        {
            base.OnRemotePressDown();
            originalPosition = transform.position;
            originalRotation = transform.rotation;
            isHeld = true;
            AkSoundEngine.PostEvent(AK.EVENTS.PLAY_GEN_OBJECT_TAKE, gameObject);
            return true;
        }

        public override bool OnRemotePressUp()
        {
            base.OnRemotePressUp();
            ExternalObjectRelease();
            return true;
        }

        public override bool OnRemoteOrientation(Transform remoteTransform)
        {
            base.OnRemoteOrientation(remoteTransform);
            if (isHeld)
            {
                transform.position = remoteTransform.position + remoteTransform.forward * carryDistance;
            }
            return isHeld;
        }

        /// <summary>
        /// Puts the object back if it is held.
        /// </summary>
        public void ExternalObjectRelease()
        {
            if (!isHeld)
            {
                return;
            }
            isHeld = false;
            transform.position = originalPosition;
            transform.rotation = originalRotation;
            AkSoundEngine.PostEvent(AK.EVENTS.PLAY_GEN_OBJECT_PUT_BACK, gameObject);
        }
    }
}
