// Stand-in for UnityEngine (plain stand-in of the engine): Input, KeyCode.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Escape = 27
    }

    /// <summary>Keyboard state, set by the host (there is no keyboard here).</summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();

        /// <summary>Whether the host marked the key as pressed this frame.</summary>
        public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }

        /// <summary>Stand-in only: the host marks a key pressed this frame, and clears it after the frame.</summary>
        public static void SetKeyDown(KeyCode key, bool down)
        {
            if (down)
            {
                s_Down.Add(key);
            }
            else
            {
                s_Down.Remove(key);
            }
        }
    }
}
