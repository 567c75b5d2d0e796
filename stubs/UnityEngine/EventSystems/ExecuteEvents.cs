// Stand-in for UnityEngine.EventSystems (plain stand-in of the engine): IEventSystemHandler, UIBehaviour, BaseEventData, ExecuteEvents.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    /// <summary>Marks an interface whose methods ExecuteEvents can call on components.</summary>
    public interface IEventSystemHandler
    {
    }

    public abstract class UIBehaviour : MonoBehaviour
    {
    }

    public class BaseEventData
    {
    }

    /// <summary>Sends an event to the handler components of an object or of the nearest parent that has one.</summary>
    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        /// <summary>
        /// Calls functor on every component of target that implements T and, when it is a Behaviour,
        /// is active and enabled. Returns whether there was any. An exception in a handler is logged
        /// and the others still run.
        /// </summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            List<T> handlers = GetHandlers<T>(target);
            foreach (T handler in handlers)
            {
                try
                {
                    functor(handler, eventData);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            return handlers.Count > 0;
        }

        /// <summary>Executes on root, then on its parents in turn; returns the first object that handled it, or null.</summary>
        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            for (Transform t = root == null ? null : root.transform; t != null; t = t.parent)
            {
                if (Execute(t.gameObject, eventData, callbackFunction))
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        private static List<T> GetHandlers<T>(GameObject target)
        {
            List<T> handlers = new List<T>();
            if (target == null)
            {
                return handlers;
            }
            foreach (Component c in target.GetComponents<Component>())
            {
                Behaviour behaviour = c as Behaviour;
                if (c is T && (behaviour == null || behaviour.isActiveAndEnabled))
                {
                    handlers.Add((T)(object)c);
                }
            }
            return handlers;
        }
    }
}
