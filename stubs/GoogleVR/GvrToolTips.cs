// Stand-in for the Google VR SDK controller tooltips (plain stand-in of the device UI).
using UnityEngine;

public class GvrToolTips : MonoBehaviour
{
    /// <summary>The tooltips show while the controller is turned back toward the user.</summary>
    public bool IsVisible()
    {
        return enabled && gameObject.activeInHierarchy
            && Vector3.Dot(GvrController.Orientation * Vector3.forward, Vector3.forward) < 0f;
    }
}
