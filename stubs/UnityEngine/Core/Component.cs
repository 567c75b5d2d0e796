// Stand-in for UnityEngine (plain stand-in of the engine): Component, Behaviour, MonoBehaviour.
// Unity messages (Awake, Start, Update, OnEnable, ...) are found by reflection (see Messages) and
// sent by EngineHost; coroutines and Invoke timers are run by its frame loop.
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
            owner = constructingOwner;
            constructingOwner = null;
        }

        public GameObject gameObject { get { return owner; } }

        public Transform transform { get { return (object)owner == null ? null : owner.transformComponent; } }

        public string tag
        {
            get { return owner.tag; }
            set { owner.tag = value; }
        }

        public bool CompareTag(string tag) { return owner.CompareTag(tag); }

        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public Component GetComponent(Type type) { return owner.GetComponent(type); }
        public Component GetComponent(string type) { return owner.GetComponent(type); }
        public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
        public Component[] GetComponents(Type type) { return owner.GetComponents(type); }
        public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return owner.GetComponentInChildren<T>(includeInactive); }
        public Component GetComponentInChildren(Type type) { return owner.GetComponentInChildren(type); }
        public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return owner.GetComponentsInChildren<T>(includeInactive); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return owner.GetComponentsInChildren(type, includeInactive); }
        public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }
        public Component GetComponentInParent(Type type) { return owner.GetComponentInParent(type); }
        public T[] GetComponentsInParent<T>(bool includeInactive = false) { return owner.GetComponentsInParent<T>(includeInactive); }

        public void SendMessage(string methodName) { owner.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { owner.SendMessage(methodName, value); }
        public void SendMessage(string methodName, SendMessageOptions options) { owner.SendMessage(methodName, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { owner.SendMessage(methodName, value, options); }
        public void BroadcastMessage(string methodName) { owner.BroadcastMessage(methodName); }
        public void BroadcastMessage(string methodName, object parameter) { owner.BroadcastMessage(methodName, parameter); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { owner.BroadcastMessage(methodName, options); }
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { owner.BroadcastMessage(methodName, parameter, options); }
        public void SendMessageUpwards(string methodName) { owner.SendMessageUpwards(methodName); }
        public void SendMessageUpwards(string methodName, object value) { owner.SendMessageUpwards(methodName, value); }
        public void SendMessageUpwards(string methodName, SendMessageOptions options) { owner.SendMessageUpwards(methodName, options); }
        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { owner.SendMessageUpwards(methodName, value, options); }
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

        public static void print(object message) { Debug.Log(message); }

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
            return EngineHost.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            object r = Messages.Invoke(this, methodName, value, true);
            IEnumerator routine = r as IEnumerator;
            if (routine == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            Coroutine c = StartCoroutine(routine);
            if (c != null)
            {
                c.methodName = methodName;
            }
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                EngineHost.StopCoroutines(this, c => c == routine);
            }
        }

        public void StopCoroutine(IEnumerator routine)
        {
            if (routine != null)
            {
                EngineHost.StopCoroutines(this, c => c.root == routine);
            }
        }

        public void StopCoroutine(string methodName)
        {
            EngineHost.StopCoroutines(this, c => c.methodName == methodName);
        }

        public void StopAllCoroutines()
        {
            EngineHost.StopCoroutines(this, c => true);
        }

        // ---------------------------------------------------------------- invoke

        public void Invoke(string methodName, float time)
        {
            EngineHost.AddInvoke(this, methodName, time, -1f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            EngineHost.AddInvoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke() { EngineHost.CancelInvokes(this, null); }

        public void CancelInvoke(string methodName) { EngineHost.CancelInvokes(this, methodName); }

        public bool IsInvoking() { return EngineHost.IsInvoking(this, null); }

        public bool IsInvoking(string methodName) { return EngineHost.IsInvoking(this, methodName); }
    }
}
