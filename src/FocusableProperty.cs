using System;
using UnityEngine;

/// <summary>
/// An object that a press brings in front of the player. While focused the controller is in
/// Puzzle_Interaction with this object as FocusedObject; clicking the focus sphere around the
/// player (or Unfocus) sends it back to where it was.
/// </summary>
public class FocusableProperty : GVR.Entity.InteractableProperty
{
    private const string TweenName = "FocusTween";

    [Tooltip("Distance in front of the camera where the focused object is held.")]
    public float focusDistance = 0.5f;
    [Tooltip("Seconds the move into and out of focus takes.")]
    public float focusTime = 0.5f;
    [Tooltip("Euler rotation applied on top of facing the camera.")]
    public Vector3 focusRotation;

    [HideInInspector]
    public bool isFocused;
    /// <summary>
    /// True while the object moves into or out of focus.
    /// </summary>
    [HideInInspector]
    public bool isTranstitioning;
    [HideInInspector]
    public Vector3 originalPosition;
    /// <summary>
    /// Euler angles of the pose before focus.
    /// </summary>
    [HideInInspector]
    public Vector3 originalRotation;

    /// <summary>
    /// Raised when the move into focus starts.
    /// </summary>
    public event Action OnFocusEnter;
    /// <summary>
    /// Raised when the move out of focus starts.
    /// </summary>
    public event Action OnFocusExitStart;

    // True from Focus until the object has arrived or is sent back.
    private bool isEntering;

    /// <summary>
    /// Focuses the object unless it is already focused or moving; the press is always taken, so
    /// the object stays held while it moves.
    /// </summary>
    public override bool OnRemotePressDown()
    {
        base.OnRemotePressDown();
        if (!isFocused && !isTranstitioning)
        {
            Focus();
        }
        return true;
    }

    /// <summary>
    /// Held only while moving; once focused the pointer is free to aim at the object's parts.
    /// </summary>
    public override bool OnRemoteOrientation(Transform remoteTransform)
    {
        base.OnRemoteOrientation(remoteTransform);
        return isTranstitioning;
    }

    /// <summary>
    /// Stores the pose, enlarges the focus sphere and moves the object to focusDistance ahead of
    /// the camera on the horizontal, turned to face it; OnFocusEnterCompleted follows on arrival.
    /// </summary>
    public virtual void Focus()
    {
        originalPosition = transform.position;
        originalRotation = transform.eulerAngles;
        isTranstitioning = true;
        isEntering = true;

        ControllerLogic.Instance.SetInteractionType(InteractionType.Puzzle_Interaction, gameObject);
        Singleton<LifelinePlayer>.Instance.ToggleFocusCollision(true, focusDistance);
        if (OnFocusEnter != null)
        {
            OnFocusEnter();
        }

        Transform view = Camera.main.transform;
        Vector3 ahead = view.forward;
        ahead.y = 0f;
        ahead.Normalize();
        Quaternion facing = Quaternion.LookRotation(-ahead, Vector3.up) * Quaternion.Euler(focusRotation);
        MoveTo(view.position + ahead * focusDistance, facing.eulerAngles, "OnFocusEnterCompleted");
    }

    /// <summary>
    /// Sends the object back to its original pose, hands the controller back to default
    /// interaction and shrinks the focus sphere; OnFocusExitCompleted follows on arrival.
    /// </summary>
    public virtual void Unfocus()
    {
        isFocused = false;
        isEntering = false;
        isTranstitioning = true;
        if (OnFocusExitStart != null)
        {
            OnFocusExitStart();
        }

        if (ControllerLogic.Instance.FocusedObject == gameObject)
        {
            ControllerLogic.Instance.FocusedObject = null;
        }
        ControllerLogic.Instance.ResetInteractionType();
        Singleton<LifelinePlayer>.Instance.ToggleFocusCollision(false, 0f);

        MoveTo(originalPosition, originalRotation, "OnFocusExitCompleted");
    }

    /// <summary>
    /// Unfocuses only when focused or on the way in.
    /// </summary>
    public void TryUnfocus()
    {
        if (isFocused || isEntering)
        {
            Unfocus();
        }
    }

    public virtual void OnFocusEnterCompleted()
    {
        isEntering = false;
        isTranstitioning = false;
        isFocused = true;
    }

    public virtual void OnFocusExitCompleted()
    {
        isTranstitioning = false;
    }

    /// <summary>
    /// Replaces any focus move under way.
    /// </summary>
    private void MoveTo(Vector3 position, Vector3 eulerAngles, string oncomplete)
    {
        iTween.StopByName(gameObject, TweenName);
        iTween.MoveTo(gameObject, iTween.Hash("name", TweenName, "position", position, "time", focusTime, "oncomplete", oncomplete));
        iTween.RotateTo(gameObject, iTween.Hash("name", TweenName, "rotation", eulerAngles, "time", focusTime));
    }
}
