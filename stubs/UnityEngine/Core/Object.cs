// Stand-in for UnityEngine (plain stand-in of the engine): Object, HideFlags.
// Unity's null rules: a destroyed Object compares equal to null and is false as a bool.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1,
        HideInInspector = 2,
        DontSaveInEditor = 4,
        NotEditable = 8,
        DontSaveInBuild = 16,
        DontUnloadUnusedAsset = 32,
        DontSave = 52,
        HideAndDontSave = 61
    }

    public class Object
    {
        private static int nextId;
        private int instanceId = ++nextId;
        private string objectName = "";
        internal bool destroyed;

        public HideFlags hideFlags { get; set; }

        public string name
        {
            get
            {
                Component c = this as Component;
                if (c != null && (object)c.gameObject != null)
                {
                    return c.gameObject.name;
                }
                return objectName;
            }
            set
            {
                Component c = this as Component;
                if (c != null && (object)c.gameObject != null)
                {
                    c.gameObject.name = value;
                }
                else
                {
                    objectName = value ?? "";
                }
            }
        }

        public int GetInstanceID() { return instanceId; }

        internal void NewIdentity() { instanceId = ++nextId; destroyed = false; }

        internal static bool IsNull(Object o) { return (object)o == null || o.destroyed; }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn)
            {
                return an && bn;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object))
            {
                return false;
            }
            return this == (Object)other;
        }

        public override int GetHashCode() { return instanceId; }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        /// <summary>Shallow copy used by Instantiate for objects that are not GameObjects/Components.</summary>
        internal Object CloneShallow()
        {
            Object copy = (Object)MemberwiseClone();
            copy.NewIdentity();
            return copy;
        }

        // ---------------------------------------------------------------- Instantiate

        public static Object Instantiate(Object original)
        {
            return Cloner.Clone(original, null, false, null, null);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Cloner.Clone(original, null, true, position, rotation);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation);
        }

        // ---------------------------------------------------------------- Destroy

        /// <summary>Destroys at the end of the current (or next) frame.</summary>
        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj))
            {
                return;
            }
            EngineHost.QueueDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }

        /// <summary>
        /// allowDestroyingAssets is ignored in this stub, so an asset is destroyed like any other
        /// object. Unity refuses to destroy an asset unless this argument is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (IsNull(obj))
            {
                return;
            }
            EngineHost.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            Component c = target as Component;
            if ((object)go == null && (object)c != null)
            {
                go = c.gameObject;
            }
            if (!IsNull(go))
            {
                go.transform.root.gameObject.keepOnLoad = true;
            }
        }

        // ---------------------------------------------------------------- Find

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> result = new List<T>();
            foreach (Object o in EngineHost.FindLive(typeof(T), true))
            {
                result.Add((T)o);
            }
            return result.ToArray();
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in EngineHost.FindLive(type, false))
            {
                return o;
            }
            return null;
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            return new List<Object>(EngineHost.FindLive(type, true)).ToArray();
        }
    }
}
