/*
 * Per-switch data: its off/on state, the two light objects, and the lastSwitchRotation flag.
 */
using UnityEngine;

public class SwitchContainer : MonoBehaviour
{

    public SwitchStates switchState;
    public GameObject offLight;
    public GameObject onLight;
    public bool lastSwitchRotation;

    public enum SwitchStates
    {
        off = 0,
        on = 1
    }
}
