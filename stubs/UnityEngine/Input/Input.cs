// Stand-in for UnityEngine (plain stand-in of the engine): Input, KeyCode. A key that the host
// presses reads down during the frame after the press (or the rest of the current frame when
// pressed inside one) and up after it, as GvrController's one-frame events do.
namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Escape = 27
    }

    /// <summary>Keyboard state that the host sets.</summary>
    public static class Input
    {
        private static KeyCode pressedKey;
        private static int pressedUntilFrame;

        /// <summary>Stand-in: the host presses the key for one frame.</summary>
        public static void PressKey(KeyCode key)
        {
            pressedKey = key;
            pressedUntilFrame = Time.frameCount + 1;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return key == pressedKey && Time.frameCount <= pressedUntilFrame;
        }
    }
}
