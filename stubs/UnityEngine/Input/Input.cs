// Stand-in for UnityEngine (plain stand-in of the engine): Input, KeyCode.
namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Escape = 27
    }

    /// <summary>Keyboard state (there is no keyboard here).</summary>
    public static class Input
    {
        /// <summary>No key is ever pressed here.</summary>
        public static bool GetKeyDown(KeyCode key) { return false; }
    }
}
