using UnityEngine;

namespace GVR.Entity
{
    /// <summary>
    /// One behaviour of an InteractableObject. The object hands each controller event to its
    /// properties; a property returns true when it took the event. The base takes nothing.
    /// </summary>
    public class InteractableProperty : MonoBehaviour
    {
        /// <summary>
        /// A true return makes the object the held one (it then gets orientation and touch events);
        /// false also skips the default click sound.
        /// </summary>
        public virtual bool OnRemotePressDown()
        {
            return false;
        }

        public virtual bool OnRemotePressUp()
        {
            return false;
        }

        /// <summary>
        /// Sent every physics step while the object is held; the object is let go as soon as no
        /// property returns true.
        /// </summary>
        public virtual bool OnRemoteOrientation(Transform remoteTransform)
        {
            return false;
        }

        public virtual bool OnRemotePointEnter()
        {
            return false;
        }

        public virtual bool OnRemotePointExit()
        {
            return false;
        }

        public virtual bool OnRemoteTouchDown(Vector2 touchPos, Transform remoteTransform)
        {
            return false;
        }

        public virtual bool OnRemoteTouchUp(Vector2 touchPos, Transform remoteTransform)
        {
            return false;
        }

        /// <summary>
        /// Sent every frame while the object is held, with the finger's position on the touchpad.
        /// </summary>
        public virtual bool OnRemoteTouchDelta(Vector2 touchPos, Transform remoteTransform)
        {
            return false;
        }
    }
}
