// Stand-in for UnityEngine (plain stand-in of the engine): UnityEvent and the UnityAction delegate.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    /// <summary>
    /// Listeners, called in order. Serializable so that Instantiate gives a copy its own list, with
    /// listeners on components of the copied hierarchy pointed at their copies.
    /// </summary>
    [Serializable]
    public class UnityEvent
    {
        private readonly List<UnityAction> m_Calls = new List<UnityAction>();

        public void AddListener(UnityAction call) { m_Calls.Add(call); }

        public void Invoke()
        {
            foreach (UnityAction call in m_Calls.ToArray())
            {
                call();
            }
        }
    }
}
