// Stand-in for UnityEngine (plain stand-in of the engine): the message dispatch behind Unity's
// magic methods and SendMessage. Methods are found by name on the component's type and its base
// types, at any access level; an exception thrown by a message is logged, as Unity does.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        internal static readonly object NotFound = new object();

        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();

        /// <summary>Methods of that name, most derived type first.</summary>
        internal static MethodInfo[] Find(Type type, string name)
        {
            MethodInfo[] found;
            if (!cache.TryGetValue((type, name), out found))
            {
                List<MethodInfo> list = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(Flags))
                    {
                        if (m.Name == name && !m.IsGenericMethodDefinition)
                        {
                            list.Add(m);
                        }
                    }
                }
                found = list.ToArray();
                cache[(type, name)] = found;
            }
            return found;
        }

        internal static bool Has(Type type, string name)
        {
            return Find(type, name).Length > 0;
        }

        private static MethodInfo Pick(MethodInfo[] methods, object arg, bool passArg, out bool withArg)
        {
            withArg = false;
            MethodInfo noArg = null;
            foreach (MethodInfo m in methods)
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0)
                {
                    if (noArg == null)
                    {
                        noArg = m;
                    }
                }
                else if (ps.Length == 1 && passArg)
                {
                    Type pt = ps[0].ParameterType;
                    bool fits = arg == null ? (!pt.IsValueType || Nullable.GetUnderlyingType(pt) != null) : pt.IsInstanceOfType(arg);
                    if (fits)
                    {
                        withArg = true;
                        return m;
                    }
                }
            }
            return noArg;
        }

        /// <summary>Calls the named method; returns NotFound when there is none. Exceptions propagate.</summary>
        internal static object Invoke(object target, string name, object arg, bool passArg)
        {
            bool withArg;
            MethodInfo m = Pick(Find(target.GetType(), name), arg, passArg || arg != null, out withArg);
            if (m == null)
            {
                return NotFound;
            }
            try
            {
                return m.Invoke(target, withArg ? new[] { arg } : null);
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        /// <summary>Sends a message to one component; logs exceptions. True when it had the method.</summary>
        internal static bool Send(object target, string name, object arg, bool passArg, out object result)
        {
            result = null;
            try
            {
                result = Invoke(target, name, arg, passArg);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return true;
            }
            return result != NotFound;
        }

        internal static object Call(object target, string name)
        {
            object result;
            Send(target, name, null, false, out result);
            return result;
        }

        internal static bool SendToComponent(MonoBehaviour mb, string name, object arg)
        {
            object result;
            return Send(mb, name, arg, true, out result);
        }

        /// <summary>SendMessage: every MonoBehaviour on an active scene object.</summary>
        internal static bool SendToObject(GameObject go, string name, object arg)
        {
            if (Object.IsNull(go) || !go.IsLive)
            {
                return false;
            }
            bool received = false;
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.destroyed)
                {
                    received |= SendToComponent(mb, name, arg);
                }
            }
            return received;
        }
    }
}
