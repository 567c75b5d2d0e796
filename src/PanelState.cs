/*
 * Holds only a flag recording whether a panel is open and has no behaviour of its own.
 */
using UnityEngine;
using GVR.Entity;

public class PanelState : MonoBehaviour {

    public bool isOpened;
}
