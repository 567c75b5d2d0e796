// Stand-in for UnityEngine (plain stand-in of the engine): Component, Behaviour, MonoBehaviour.
// Unity messages (Awake, Start, Update, OnEnable, ...) are found by reflection (see Messages) and
// sent by EngineHost; coroutines are run by its frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        [ThreadStatic] internal static GameObject constructingOwner;
        internal GameObject owner;

        public Component()
        {
            // Without a constructingOwner, as for a component made with plain new, owner stays
            // null and no warning is logged. Unity warns when a MonoBehaviour is created with new.
            owner = constructingOwner;
            constructingOwner = null;
        }

        public GameObject gameObject { get { return owner; } }

        public Transform transform { get { return (object)owner == null ? null : owner.transformComponent; } }

        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public Component GetComponent(Type type) { return owner.GetComponent(type); }
        public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return owner.GetComponentsInChildren<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true;

        /// <summary>Enabling sends OnEnable (and queues Start), disabling sends OnDisable, when the object is active.</summary>
        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (enabledFlag == value)
                {
                    return;
                }
                enabledFlag = value;
                EngineHost.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled { get { return enabledFlag && (object)owner != null && owner.IsLive; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        // ---------------------------------------------------------------- coroutines

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if ((object)owner == null || !owner.IsLive || destroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return EngineHost.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                EngineHost.StopCoroutines(this, c => c == routine);
            }
        }
    }
}
