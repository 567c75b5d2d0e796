// Stand-in for UnityEngine (plain stand-in of the engine): GameObject, SendMessageOptions.
// A GameObject holds its components (the Transform first). Scene objects are listed by EngineHost;
// prefab assets (isAsset) are not in the scene: never found, never ticked, never sent messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform transformComponent;
        internal bool activeFlag = true;
        internal bool isAsset;
        internal bool keepOnLoad;
        private string tagName = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false)
        {
            EngineHost.AddSceneObject(this);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components)
            {
                AddComponent(t);
            }
        }

        /// <summary>Bare object with only a Transform; not registered in the scene.</summary>
        internal GameObject(string name, bool rectTransform)
        {
            this.name = name;
            Component.constructingOwner = this;
            transformComponent = rectTransform ? new RectTransform() : new Transform();
            transformComponent.owner = this;
            this.components.Add(transformComponent);
        }

        /// <summary>Empty copy of another object's flags (no components); used by Instantiate.</summary>
        internal GameObject(GameObject source)
        {
            name = source.name;
            activeFlag = source.activeFlag;
            tagName = source.tagName;
            layer = source.layer;
            hideFlags = source.hideFlags;
        }

        public Transform transform { get { return transformComponent; } }

        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return activeFlag; } }

        public bool activeInHierarchy
        {
            get
            {
                if (!activeFlag || destroyed)
                {
                    return false;
                }
                Transform p = transformComponent.parentTransform;
                return (object)p == null || p.owner.activeInHierarchy;
            }
        }

        /// <summary>Active in the scene: receives messages, is ticked and found.</summary>
        internal bool IsLive { get { return !isAsset && activeInHierarchy && !transformComponent.root.owner.isAsset; } }

        public void SetActive(bool value)
        {
            // Calling SetActive on a destroyed object does nothing in this stub. Unity throws a
            // MissingReferenceException instead.
            if (activeFlag == value || destroyed)
            {
                return;
            }
            bool was = IsLive;
            activeFlag = value;
            EngineHost.LiveChanged(this, was);
        }

        public string tag
        {
            get { return tagName; }
            // This stub accepts any tag string and stores null or empty as "Untagged". Unity
            // reports an error for a tag that is not defined in the Tag Manager.
            set { tagName = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        }

        public bool CompareTag(string tag) { return tagName == tag; }

        /// <summary>
        /// This stub stores any int. Unity accepts only layers 0 to 31 and logs an error for any
        /// other value.
        /// </summary>
        public int layer { get; set; }

        // ---------------------------------------------------------------- components

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(transformComponent is RectTransform))
                {
                    transformComponent.ReplaceWithRect();
                }
                return transformComponent;
            }
            // This stub does not check DisallowMultipleComponent, so a second copy of such a
            // component is added. Unity refuses the second copy.
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (t != null && GetComponent(t) == null)
                    {
                        AddComponent(t);
                    }
                }
            }
            Component.constructingOwner = this;
            Component c = (Component)Activator.CreateInstance(componentType, true);
            Component.constructingOwner = null;
            c.owner = this;
            components.Add(c);
            EngineHost.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>()
        {
            object c = GetComponent(typeof(T));
            return c == null ? default(T) : (T)c;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (!c.destroyed && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> result = new List<T>();
            Collect(typeof(T), result);
            return result.ToArray();
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            object c = GetComponentInChildren(typeof(T), includeInactive);
            return c == null ? default(T) : (T)c;
        }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            List<Component> result = new List<Component>();
            CollectChildren(type, includeInactive, result, true);
            return result.Count > 0 ? result[0] : null;
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> result = new List<T>();
            CollectChildren(typeof(T), includeInactive, result, false);
            return result.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            object c = GetComponentInParent(typeof(T));
            return c == null ? default(T) : (T)c;
        }

        public Component GetComponentInParent(Type type)
        {
            for (Transform t = transformComponent; (object)t != null; t = t.parentTransform)
            {
                if (t.owner.activeInHierarchy)
                {
                    Component c = t.owner.GetComponent(type);
                    if (c != null)
                    {
                        return c;
                    }
                }
            }
            return null;
        }

        private void Collect<T>(Type type, List<T> result)
        {
            foreach (Component c in components)
            {
                if (!c.destroyed && type.IsInstanceOfType(c))
                {
                    result.Add((T)(object)c);
                }
            }
        }

        /// <summary>Depth-first, this object first, children in sibling order.</summary>
        private void CollectChildren<T>(Type type, bool includeInactive, List<T> result, bool firstOnly)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return;
            }
            Collect(type, result);
            if (firstOnly && result.Count > 0)
            {
                return;
            }
            foreach (Transform child in transformComponent.children.ToArray())
            {
                child.owner.CollectChildren(type, includeInactive, result, firstOnly);
                if (firstOnly && result.Count > 0)
                {
                    return;
                }
            }
        }

        // ---------------------------------------------------------------- find

        /// <summary>First active scene object with this name; "a/b" walks the hierarchy from a root "a".</summary>
        public static GameObject Find(string name)
        {
            if (name == null)
            {
                return null;
            }
            int slash = name.IndexOf('/');
            if (slash >= 0)
            {
                string path = name.TrimStart('/');
                slash = path.IndexOf('/');
                string rootName = slash < 0 ? path : path.Substring(0, slash);
                foreach (GameObject go in EngineHost.LiveObjects())
                {
                    if ((object)go.transformComponent.parentTransform == null && go.name == rootName)
                    {
                        if (slash < 0)
                        {
                            return go;
                        }
                        Transform t = go.transformComponent.Find(path.Substring(slash + 1));
                        if (t != null && t.owner.activeInHierarchy)
                        {
                            return t.owner;
                        }
                    }
                }
                return null;
            }
            foreach (GameObject go in EngineHost.LiveObjects())
            {
                if (go.name == name)
                {
                    return go;
                }
            }
            return null;
        }

        /// <summary>
        /// A tag that is not defined gives an empty array in this stub. Unity throws a
        /// UnityException for it.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> result = new List<GameObject>();
            foreach (GameObject go in EngineHost.LiveObjects())
            {
                if (go.tagName == tag)
                {
                    result.Add(go);
                }
            }
            return result.ToArray();
        }

        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }

        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = Messages.SendToObject(this, methodName, value);
            ReportUnreceived(received, methodName, options);
        }

        private void ReportUnreceived(bool received, string methodName, SendMessageOptions options)
        {
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver! (" + name + ")");
            }
        }
    }
}
