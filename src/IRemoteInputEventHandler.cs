using UnityEngine;
using UnityEngine.EventSystems;

namespace IViewController
{
    /// <summary>
    /// Receiver of the controller's events on an object: pointer, click, touchpad and orientation.
    /// Each call reports through handled whether the object took the event.
    /// </summary>
    public interface IRemoteInputEventHandler : IEventSystemHandler
    {
        void OnRemoteOrientation(out bool handled, Transform remote);
        void OnRemotePointEnter(out bool handled);
        void OnRemotePointExit(out bool handled);
        void OnRemotePressDown(out bool handled);
        void OnRemotePressUp(out bool handled);
        void OnRemoteTouchDown(out bool handled, Vector2 touchPos, Transform remote);
        void OnRemoteTouchUp(out bool handled, Vector2 touchPos, Transform remote);
        void OnRemoteTouchDelta(out bool handled, Vector2 touchPos, Transform remote);
    }
}
