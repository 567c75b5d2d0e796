// Stand-in for UnityEngine (plain stand-in of the engine): what Object.Instantiate does.
// A GameObject is copied with its children and all components. Component fields are copied
// shallow, except that references to objects of the copied hierarchy (GameObjects, components,
// also inside arrays, List<T> and [Serializable] classes of the game or stand-ins, and delegate
// targets) point at the copies; arrays, lists and [Serializable] classes are copied (Unity
// serialises them), so the copy does not share them with the original.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        private static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (Object.IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject;
            if ((object)source == null && original is Component)
            {
                source = ((Component)original).owner;
            }
            if ((object)source == null)
            {
                Object copy = original.CloneShallow();
                copy.name = original.name + "(Clone)";
                RemapFields(copy, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
                return copy;
            }

            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root = CopyStructure(source, map);
            root.name = source.name + "(Clone)";
            foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
            {
                if (pair.Key is Component)
                {
                    RemapFields(pair.Value, map);
                }
            }

            Transform rt = root.transformComponent;
            Transform st = source.transformComponent;
            if ((object)parent != null && Object.IsNull(parent))
            {
                parent = null;
            }
            if ((object)parent != null)
            {
                rt.parentTransform = parent;
                parent.children.Add(rt);
                if (position.HasValue)
                {
                    rt.position = position.Value;
                    rt.rotation = rotation.Value;
                }
                else if (worldSpace)
                {
                    rt.position = st.position;
                    rt.rotation = st.rotation;
                }
            }
            else if (position.HasValue)
            {
                rt.localPos = position.Value;
                rt.localRot = rotation.Value;
            }
            else
            {
                rt.localPos = st.position;
                rt.localRot = st.rotation;
            }

            EngineHost.AddClonedTree(root);
            object result;
            return map.TryGetValue(original, out result) ? (Object)result : root;
        }

        private static GameObject CopyStructure(GameObject src, Dictionary<object, object> map)
        {
            GameObject dst = new GameObject(src);
            map[src] = dst;
            foreach (Component c in src.components)
            {
                if (c.destroyed)
                {
                    continue;
                }
                Component copy = (Component)c.CloneShallow();
                copy.owner = dst;
                Transform t = copy as Transform;
                if (t != null)
                {
                    t.children = new List<Transform>();
                    t.parentTransform = null;
                    dst.transformComponent = t;
                }
                MonoBehaviour mb = copy as MonoBehaviour;
                if (mb != null)
                {
                    mb.awoken = false;
                    mb.started = false;
                }
                dst.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in src.transformComponent.children)
            {
                if (child.destroyed)
                {
                    continue;
                }
                GameObject childCopy = CopyStructure(child.owner, map);
                childCopy.transformComponent.parentTransform = dst.transformComponent;
                dst.transformComponent.children.Add(childCopy.transformComponent);
            }
            return dst;
        }

        private static FieldInfo[] FieldsOf(Type type)
        {
            FieldInfo[] fields;
            if (!fieldCache.TryGetValue(type, out fields))
            {
                List<FieldInfo> list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    // the engine's own bookkeeping fields are set up by CopyStructure
                    if (t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
                        || t == typeof(Transform) || t == typeof(RectTransform))
                    {
                        continue;
                    }
                    foreach (FieldInfo f in t.GetFields(Flags))
                    {
                        Type ft = f.FieldType;
                        // Every reference field other than strings is visited, private and
                        // [NonSerialized] ones too, and later kept or remapped. Unity copies only
                        // serialized fields, so such fields would not carry over in a Unity copy.
                        if (!ft.IsValueType && ft != typeof(string))
                        {
                            list.Add(f);
                        }
                    }
                }
                fields = list.ToArray();
                fieldCache[type] = fields;
            }
            return fields;
        }

        private static void RemapFields(object target, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in FieldsOf(target.GetType()))
            {
                object value = f.GetValue(target);
                object copy = CopyValue(value, map);
                if (!ReferenceEquals(value, copy))
                {
                    f.SetValue(target, copy);
                }
            }
        }

        private static bool IsCopiedClass(Type t)
        {
            return t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
                && t.Assembly != typeof(object).Assembly && (t.Namespace == null || !t.Namespace.StartsWith("System"));
        }

        private static object CopyValue(object value, Dictionary<object, object> map)
        {
            if (value == null || value is string || value.GetType().IsValueType)
            {
                return value;
            }
            object mapped;
            if (map.TryGetValue(value, out mapped))
            {
                return mapped;
            }
            if (value is Object)
            {
                return value;
            }
            Delegate d = value as Delegate;
            if (d != null)
            {
                Delegate result = null;
                foreach (Delegate single in d.GetInvocationList())
                {
                    object target;
                    Delegate part = single;
                    // Unity does not serialize plain C# delegates, so its copy would not carry
                    // them. Here each part whose target is a copied Object is rebuilt on that
                    // copy, and other parts are kept as they are.
                    if (single.Target is Object && map.TryGetValue(single.Target, out target))
                    {
                        part = Delegate.CreateDelegate(single.GetType(), target, single.Method);
                    }
                    result = Delegate.Combine(result, part);
                }
                return result;
            }
            Type type = value.GetType();
            Array array = value as Array;
            if (array != null)
            {
                Array copy = (Array)array.Clone();
                map[value] = copy;
                Type et = type.GetElementType();
                if (!et.IsPrimitive && !et.IsEnum && et != typeof(string))
                {
                    for (int i = 0; i < copy.Length; i++)
                    {
                        copy.SetValue(CopyValue(copy.GetValue(i), map), i);
                    }
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(type);
                map[value] = copy;
                foreach (object item in (IList)value)
                {
                    copy.Add(CopyValue(item, map));
                }
                return copy;
            }
            if (IsCopiedClass(type))
            {
                object copy = memberwiseClone.Invoke(value, null);
                map[value] = copy;
                RemapFields(copy, map);
                return copy;
            }
            // Anything else, such as a dictionary or a class without [Serializable], stays shared
            // with the original. Unity does not carry such values into the copy at all.
            return value;
        }
    }
}
