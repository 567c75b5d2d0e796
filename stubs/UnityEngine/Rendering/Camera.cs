// Stand-in for UnityEngine (plain stand-in of the engine): Camera, DepthTextureMode.
using System;

namespace UnityEngine
{
    [Flags]
    public enum DepthTextureMode
    {
        None = 0,
        Depth = 1,
        DepthNormals = 2,
        MotionVectors = 4
    }

    public class Camera : Behaviour
    {
        public DepthTextureMode depthTextureMode { get; set; }

        /// <summary>The first active and enabled camera tagged "MainCamera", else the first active and enabled one, else null.</summary>
        public static Camera main
        {
            get
            {
                Camera any = null;
                foreach (Camera c in Object.FindObjectsOfType<Camera>())
                {
                    if (c == null || !c.isActiveAndEnabled)
                    {
                        continue;
                    }
                    if (c.gameObject.CompareTag("MainCamera"))
                    {
                        return c;
                    }
                    if (any == null)
                    {
                        any = c;
                    }
                }
                return any;
            }
        }
    }
}
