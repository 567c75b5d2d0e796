using System.Collections.Generic;
using UnityEngine;

namespace GVR.Entity
{
    /// <summary>
    /// Grab and carry: a click picks the object up and it follows the controller's ray at the
    /// distance it was grabbed from; the next click lets it go. Let go inside a trigger zone it
    /// stays there, else it snaps to the nearest snap point within snapDistance, else it goes back
    /// to its original pose.
    /// </summary>
    public class PickupProperty : InteractableProperty
    {
        [Tooltip("World positions the object may be dropped onto.")]
        public List<Vector3> snapList = new List<Vector3>();
        [Tooltip("How near a snap point the object must be let go to snap onto it.")]
        public float snapDistance = 0.1f;

        /// <summary>
        /// Set by trigger zones (the balance scales) while the object is inside one.
        /// </summary>
        [HideInInspector]
        public bool isInTriggerZone;

        private Vector3 originalPosition;
        private Quaternion originalRotation;
        private bool isHeld;
        private bool isSnapped;
        // Distance from the controller to the object, taken on the first step after the grab.
        private float holdDistance = -1f;

        void Start()
        {
            UpdateOriginalTransform();
        }

        /// <summary>
        /// The current pose becomes the one the object returns to.
        /// </summary>
        public void UpdateOriginalTransform()
        {
            originalPosition = transform.position;
            originalRotation = transform.rotation;
        }

        public override bool OnRemotePressDown()
        {
            base.OnRemotePressDown();
            isHeld = true;
            holdDistance = -1f;
            if (isSnapped)
            {
                isSnapped = false;
                gameObject.SendMessage("OnRemoveSnapObject", SendMessageOptions.DontRequireReceiver);
            }
            AkSoundEngine.PostEvent(AK.EVENTS.PLAY_GEN_ITEM_GRAB, gameObject);
            return true;
        }

        public override bool OnRemotePressUp()
        {
            base.OnRemotePressUp();
            TryRelease();
            return true;
        }

        /// <summary>
        /// Keeps the object on the controller's ray while held; reports false once let go.
        /// </summary>
        public override bool OnRemoteOrientation(Transform remoteTransform)
        {
            base.OnRemoteOrientation(remoteTransform);
            if (!isHeld)
            {
                return false;
            }
            if (holdDistance < 0f)
            {
                holdDistance = Vector3.Distance(remoteTransform.position, transform.position);
            }
            transform.position = remoteTransform.position + remoteTransform.forward * holdDistance;
            return true;
        }

        /// <summary>
        /// Lets the object go if it is held.
        /// </summary>
        public void TryRelease()
        {
            if (!isHeld)
            {
                return;
            }
            isHeld = false;

            if (isInTriggerZone)
            {
                AkSoundEngine.PostEvent(AK.EVENTS.PLAY_GEN_ITEM_DROP, gameObject);
                return;
            }

            int nearest = -1;
            float nearestDistance = snapDistance;
            for (int i = 0; i < snapList.Count; i++)
            {
                float distance = Vector3.Distance(transform.position, snapList[i]);
                if (distance <= nearestDistance)
                {
                    nearest = i;
                    nearestDistance = distance;
                }
            }

            if (nearest >= 0)
            {
                transform.position = snapList[nearest];
                isSnapped = true;
                AkSoundEngine.PostEvent(AK.EVENTS.PLAY_GEN_ITEM_DROP, gameObject);
                gameObject.SendMessage("OnSnapObject", SendMessageOptions.DontRequireReceiver);
            }
            else
            {
                transform.position = originalPosition;
                transform.rotation = originalRotation;
                AkSoundEngine.PostEvent(AK.EVENTS.PLAY_GEN_OBJECT_PUT_BACK, gameObject);
            }
        }

        /// <summary>
        /// Called when the controller is reset (pause, failure, teleport) while holding the object.
        /// </summary>
        public void ExternalObjectRelease()
        {
            TryRelease();
        }
    }
}
