/*
 * Holds the controller light renderers, focus components and blink settings that RuntimeDial
 * reads. While the controller has focus its box collider is turned off, and it is turned back on
 * when focus exit starts.
 */
using System.Collections.Generic;

using UnityEngine;

[ExecuteInEditMode]
public class XmasControllerHelper : MonoBehaviour
{
    public List<MeshRenderer> lights;

    //GameObject Components
    public FocusableProperty Focusable;
    public BoxCollider FocusableBoxCollider;

    /// <summary>
    /// These four materials give the on and off looks that RuntimeDial swaps during blinks, solves
    /// and resets.
    /// </summary>
    [SerializeField]
    public Material controllerLightOnMaterial, controllerLightOffMaterial,
        treeLightOnMaterial, treeLightOffMaterial;

    [SerializeField]
    [Header("Blinking")]
    public float blinkDelay = 0.25f;
    [SerializeField]
    public int nbBlinks = 3;

    public void StartPuzzleHook()
    {
        // The handlers are added without removing them first, so calling this twice subscribes
        // them twice.
        Focusable.OnFocusEnter += OnControllerEnterFocus;
        Focusable.OnFocusExitStart += OnControllerExitFocus;
    }

    public void EndPuzzleHook()
    {
        // Unfocus is requested while the handlers are still attached, before they are removed.
        Focusable.TryUnfocus();
        Focusable.OnFocusEnter -= OnControllerEnterFocus;
        Focusable.OnFocusExitStart -= OnControllerExitFocus;
    }

    private void OnControllerEnterFocus()
    {
        FocusableBoxCollider.enabled = false;
    }

    private void OnControllerExitFocus()
    {
        FocusableBoxCollider.enabled = true;
    }
}
