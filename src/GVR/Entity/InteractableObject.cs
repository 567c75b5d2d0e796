using System;
using System.Collections.Generic;
using UnityEngine;
using IViewController;

namespace GVR.Entity
{
    /// <summary>
    /// Marks an object the controller can target, and hands each controller event to the
    /// InteractableProperty components on it. An event counts as handled when any property took
    /// it; every property still gets it.
    /// </summary>
    public class InteractableObject : MonoBehaviour, IRemoteInputEventHandler
    {
        /// <summary>
        /// Filled at Awake with the object's properties; puzzles remove entries to switch a
        /// behaviour off for this object.
        /// </summary>
        public List<InteractableProperty> Properties = new List<InteractableProperty>();

        void Awake()
        {
            Properties.Clear();
            Properties.AddRange(GetComponents<InteractableProperty>());
        }

        /// <summary>
        /// A press that some property took plays the default click sound.
        /// </summary>
        public void OnRemotePressDown(out bool handled)
        {
            handled = Send(p => p.OnRemotePressDown());
            if (handled)
            {
                AkSoundEngine.PostEvent(AK.EVENTS.PLAY_GENERAL_UI_BUTTON, gameObject);
            }
        }

        public void OnRemotePressUp(out bool handled)
        {
            handled = Send(p => p.OnRemotePressUp());
        }

        public void OnRemoteOrientation(out bool handled, Transform remote)
        {
            handled = Send(p => p.OnRemoteOrientation(remote));
        }

        public void OnRemotePointEnter(out bool handled)
        {
            handled = Send(p => p.OnRemotePointEnter());
        }

        public void OnRemotePointExit(out bool handled)
        {
            handled = Send(p => p.OnRemotePointExit());
        }

        public void OnRemoteTouchDown(out bool handled, Vector2 touchPos, Transform remote)
        {
            handled = Send(p => p.OnRemoteTouchDown(touchPos, remote));
        }

        public void OnRemoteTouchUp(out bool handled, Vector2 touchPos, Transform remote)
        {
            handled = Send(p => p.OnRemoteTouchUp(touchPos, remote));
        }

        public void OnRemoteTouchDelta(out bool handled, Vector2 touchPos, Transform remote)
        {
            handled = Send(p => p.OnRemoteTouchDelta(touchPos, remote));
        }

        /// <summary>
        /// Works on a copy, so a property may change the list while the event goes round.
        /// Destroyed properties are skipped.
        /// </summary>
        private bool Send(Func<InteractableProperty, bool> call)
        {
            bool handled = false;
            foreach (InteractableProperty property in Properties.ToArray())
            {
                if (property && call(property))
                {
                    handled = true;
                }
            }
            return handled;
        }
    }
}
