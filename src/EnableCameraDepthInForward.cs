/*
 * Turns on a depth texture for the attached camera at Start.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class EnableCameraDepthInForward : MonoBehaviour
{
    void Start()
    {
        Set();
    }

    void Set()
    {
        // Leaves any mode already set untouched.
        if (GetComponent<Camera>().depthTextureMode == DepthTextureMode.None)
            GetComponent<Camera>().depthTextureMode = DepthTextureMode.Depth;
    }
}
