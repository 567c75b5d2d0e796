// Stand-in for the Google VR SDK controller API (GVR 1.x static GvrController; plain stand-in of the
// device): an input state that the host sets. The one-frame events (TouchDown, TouchUp,
// ClickButtonUp, AppButtonDown, Recentered) read true during the frame after the host set them
// (or the rest of the current frame when set inside one) and false after it.
using UnityEngine;

public enum GvrConnectionState { Error, Disconnected, Scanning, Connecting, Connected }

public static class GvrController
{
    struct FrameEvent
    {
        int frame;
        public bool Value
        {
            get => frame > 0 && Time.frameCount <= frame;
            set => frame = value ? Time.frameCount + 1 : 0;
        }
    }

    static FrameEvent touchDown, touchUp, clickButtonUp, appButtonDown, recentered;

    public static GvrConnectionState State { get; set; } = GvrConnectionState.Connected;
    public static Quaternion Orientation { get; set; } = Quaternion.identity;
    public static bool IsTouching { get; set; }
    /// <summary>Touch position on the pad, (0,0) top-left to (1,1) bottom-right.</summary>
    public static Vector2 TouchPos { get; set; }
    public static bool AppButton { get; set; }

    public static bool TouchDown { get => touchDown.Value; set => touchDown.Value = value; }
    public static bool TouchUp { get => touchUp.Value; set => touchUp.Value = value; }
    public static bool ClickButtonUp { get => clickButtonUp.Value; set => clickButtonUp.Value = value; }
    public static bool AppButtonDown { get => appButtonDown.Value; set => appButtonDown.Value = value; }
    public static bool Recentered { get => recentered.Value; set => recentered.Value = value; }
}
