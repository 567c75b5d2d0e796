/*
 * Turns input from the handheld GVR controller into events for scene objects and into player
 * rotation. Each FixedUpdate, the pointer raycasts along the controller's forward axis and sends
 * point-enter and point-exit to IRemoteInputEventHandler components, tracking the hovered object
 * in TargetedObject. Each Update reads the touchpad: a click on a side zone rotates the player,
 * and a click release can capture the target as InteractedObject, which then gets touch,
 * orientation and press events while raycasting pauses. LateUpdate resizes the reticle. One
 * instance is kept in a static field, and ResetController clears interaction state on pause,
 * session failure or a navigation move.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;
using IViewController;
using GVR.Entity;
using GameState.LockedInStates;

/// <summary>
/// Handles all logic for the handheld VR controller.
/// Controls pointer, settings, actives, and disables.
/// </summary>
[RequireComponent(typeof(ControllerView))]
public class ControllerLogic : MonoBehaviour
{
    #region Members

    /// <summary>
    /// LateUpdate multiplies this by the reticle's distance from the main camera: at 3 units the
    /// scale is 0.03, and at 10 units it is 0.1.
    /// </summary>
    private const float RETICLE_SIZE = 0.01f;


    /// <summary>
    /// Touches with x below this fraction count as left, and above 1 minus it as right. With 0.16,
    /// x = 0.1 is left, x = 0.9 is right (above 0.84) and x = 0.5 is center.
    /// </summary>
    [Tooltip("Percentage of the touchpad that the left and right sides should occupy for rotating the player. Default value is 0.2")]
    public float rotationMargin = 0.16f;

    /// <summary>
    /// Also sets where the laser ends when the raycast hits nothing.
    /// </summary>
    [Tooltip("The max distance to raycast for interactable objects.")]
    public float PointerDistance;

    // The controller view, driven from the same object this is on.
    private ControllerView controllerView;

    /// <summary>
    /// Set by the first Awake; any later instance disables itself and is never assigned here.
    /// </summary>
    private static ControllerLogic instance;
    /// <summary>
    /// Not reset when the finger lifts, so a click release uses the zone from the last touched
    /// frame.
    /// </summary>
    private FingerPositions fingerPosition;

    // Current and previous InteractionTypes.
    private InteractionType previousInteractionType;
    private InteractionType interactionType;

    // The target in the controller's forward direction that's always raycasting.
    private Ray pointerRay;
    private RaycastHit pointerHit;

    // While the click is down keep track so that even when things lose focus
    // the click will stil lotifiy the same target, as is typical of UI buttoin behaviour
    private bool clickActive;

    // To prevent game pausing when trying to put an item down
    private bool isPointingAtFocusSphere;

    #endregion

    #region Properties

    /// <summary>
    /// TargetedObject is the hovered interactable, InteractedObject is the object captured by a
    /// click, and FocusedObject is the object passed when entering puzzle interaction.
    /// </summary>
    public GameObject TargetedObject { get; set; }
    public GameObject InteractedObject { get; set; }
    public GameObject FocusedObject { get; set; }
    public static ControllerLogic Instance
    {
        get
        {
            return instance;
        }
    }

    /// <summary>
    /// The getter falls back to Default_Interaction when no instance exists. The setter needs an
    /// instance and writes the field directly, so unlike SetInteractionType it leaves
    /// previousInteractionType and FocusedObject untouched.
    /// </summary>
    public static InteractionType InteractionType
    {
        get
        {
            return instance != null ? instance.interactionType : global::InteractionType.Default_Interaction;
        }
        set
        {
            instance.interactionType = value;
        }
    }

    #endregion

    #region Methods

    void Awake()
    {
        if (instance != null)
        {
            enabled = false;
            return;
        }
        instance = this;
    }

    // Use this for initialization.
    public void Start()
    {
        // Event subscriptions are made here rather than in Awake, so a reset raised before this
        // Start does not reach the controller.
        ListenToExternalCalls();
        controllerView = GetComponent<ControllerView>();
    }

    // Update is called once per frame.
    private void Update()
    {
        // Touchpad handling runs before the lost-reference check, so a captured object deactivated
        // this frame can still receive touch events before it is dropped.
        ProcessTouchPad();
        UpdateLostReference();
    }

    private void FixedUpdate()
    {
        // The pointer runs at the physics rate, so Update reads TargetedObject and pointerHit from
        // the latest FixedUpdate, which may belong to an earlier frame.
        UpdatePointer();
    }

    private void LateUpdate()
    {
        float dist = (controllerView.reticle.transform.position - Camera.main.transform.position).magnitude;
        float s = RETICLE_SIZE * dist;
        controllerView.reticle.transform.localScale = new Vector3(s, s, s);
    }

    /// <summary>
    /// Releases a captured object once it or any parent is deactivated, and clears the view's
    /// target highlight.
    /// </summary>
    private void UpdateLostReference()
    {
        if (InteractedObject && !InteractedObject.activeInHierarchy)
        {
            InteractedObject = null;
            controllerView.SetHasTarget(false);
        }
    }

    void UpdatePointer()
    {
        // Starts true, so the capture is kept when no handler in the hierarchy receives the
        // orientation event.
        bool handled = true;

        if (InteractedObject != null)
        {
            ExecuteEvents.ExecuteHierarchy<IRemoteInputEventHandler>(InteractedObject, null,
                (x, y) => x.OnRemoteOrientation(out handled, transform));
            // A handler reporting not handled, or the object deactivating itself, ends the
            // capture; raycasting still waits for the next FixedUpdate because of the return
            // below.
            if (!handled || !InteractedObject.activeSelf)
            {
                InteractedObject = null;
            }
            // Relies on TargetedObject still being set: a capture only starts while a target
            // exists, and the raycast that could clear it is skipped during a capture.
            controllerView.SetLaserEndPosition(TargetedObject.transform.position);

            return;
        }

        DoRaycast();
    }

    private void DoRaycast()
    {
        bool handled = true;

        // Raycast for focused objects.
        pointerRay = new Ray(transform.position, transform.forward);
        // A hit counts only while the laser is visible; with the laser hidden, the else branch
        // drops any target as if nothing were hit.
        if (Physics.Raycast(pointerRay, out pointerHit, PointerDistance) && controllerView.isLaserVisible)
        {
            isPointingAtFocusSphere = pointerHit.collider.gameObject.CompareTag("FocusCollisionSphere") ? true : false;

            // Pointing at the focused object, or at a non-interactable child of a focusable
            // parent, counts as pointing at no target: the old target gets a point-exit, and the
            // hit object itself also gets one.
            if (isAlreadyFocused(pointerHit.collider.gameObject))
            {
                if (TargetedObject)
                {
                    ExecuteEvents.Execute<IRemoteInputEventHandler>(TargetedObject, null,
                        (x, y) => x.OnRemotePointExit(out handled));
                    TargetedObject = null;
                }
                controllerView.SetHasTarget(false);
                controllerView.SetLaserEndPosition(pointerHit.point);
                ExecuteEvents.Execute<IRemoteInputEventHandler>(pointerHit.collider.gameObject, null,
                        (x, y) => x.OnRemotePointExit(out handled));
            }
            else
            {
                // When switching targets, the old one always gets a point-exit and stops being the
                // target. The new one becomes the target only if it is an InteractableObject and
                // some handler in its hierarchy received the point-enter.
                if (TargetedObject != null && !TargetedObject.Equals(pointerHit.collider.gameObject))
                {
                    ExecuteEvents.Execute<IRemoteInputEventHandler>(TargetedObject, null,
                      (x, y) => x.OnRemotePointExit(out handled));
                    controllerView.SetHasTarget(false);
                    TargetedObject = null;

                    if (pointerHit.collider.gameObject.GetComponent<InteractableObject>())
                    {
                        // ExecuteHierarchy returns the object whose handler took the event, or
                        // null. The target is therefore set only when the hit object or an
                        // ancestor has a handler, and the handled value is not checked.
                        if (ExecuteEvents.ExecuteHierarchy<IRemoteInputEventHandler>(pointerHit.collider.gameObject, null,
                            (x, y) => x.OnRemotePointEnter(out handled)))
                        {
                            TargetedObject = pointerHit.collider.gameObject;
                            controllerView.SetHasTarget(true);
                        }
                    }
                    else 
                    {
                        controllerView.SetHasTarget(false);
                        TargetedObject = null;
                    }
                }
                else if(TargetedObject == null && pointerHit.collider.gameObject.GetComponent<InteractableObject>())
                {
                    if (ExecuteEvents.ExecuteHierarchy<IRemoteInputEventHandler>(pointerHit.collider.gameObject, null,
                        (x, y) => x.OnRemotePointEnter(out handled)))
                    {
                        TargetedObject = pointerHit.collider.gameObject;
                        controllerView.SetHasTarget(true);
                    }
                }

                controllerView.SetLaserEndPosition(pointerHit.point);
            }
        }
        else
        {
            controllerView.SetHasTarget(false);

            // On a miss the laser runs its full length, for example 10 units ahead when
            // PointerDistance is 10, and the old target gets a point-exit through its hierarchy.
            controllerView.SetLaserEndPosition((transform.position + transform.forward * PointerDistance));

            if (TargetedObject != null)
            {
                ExecuteEvents.ExecuteHierarchy<IRemoteInputEventHandler>(TargetedObject, null,
                    (x, y) => x.OnRemotePointExit(out handled));
                TargetedObject = null;
            }
        }
    }

    void ProcessTouchPad()
    {
        bool handled = true;

        // Process the rotation first as only the rotation has to happen in limbo, due to not being
        // to change the player's specific position as much as in-Unity objects
        if (interactionType == global::InteractionType.Default_Interaction)
        {
            // A click on a left or right zone rotates the player and returns, so that click is
            // never passed on as a press.
            if (ProcessPlayerRotation())
            {
                return;
            }
        }

        if(GvrController.Recentered && Time.timeSinceLevelLoad > 1f)
        {
            // Added 1f to provide bypass of playing a recenter sound when loading into the level.
            AkSoundEngine.PostEvent(AK.EVENTS.PLAY_GEN_CAMERA_RESET_CENTER, gameObject);
        }

        if (clickActive)
        {
            // While a click is active, the captured object receives the touch position every
            // frame.
            ExecuteEvents.ExecuteHierarchy<IRemoteInputEventHandler>(InteractedObject, null,
                 (x, y) => x.OnRemoteTouchDelta(out handled, GvrController.TouchPos, transform));
        }

        if (GvrController.ClickButtonUp)
        {
            // The focused item is dropped only when the last raycast hit the focus sphere, so a
            // release pointed elsewhere keeps focus.
            if (FocusedObject && isPointingAtFocusSphere)
            {
                DropFocusedItem();
            }

            // Click releases toggle capture. With no capture and a target, the object under the
            // pointer gets a press-down; if a handler accepts it, it becomes InteractedObject and
            // gets a touch-down. The next release sends press-up and lets it go.
            if(InteractedObject == null && TargetedObject != null)
            {
                if (ExecuteEvents.ExecuteHierarchy<IRemoteInputEventHandler>(pointerHit.collider.gameObject, null,
                    (x, y) => x.OnRemotePressDown(out handled)))
                {
                    if (handled)
                    {
                        // The object has accepted our touch.
                        // Point everything to it.
                        InteractedObject = pointerHit.collider.gameObject;

                         ExecuteEvents.ExecuteHierarchy<IRemoteInputEventHandler>(InteractedObject, null,
                            (x, y) => x.OnRemoteTouchDown(out handled, GvrController.TouchPos, transform));
                    }
                }
                clickActive = true;
            }
            else if (InteractedObject != null)
            {
                ExecuteEvents.ExecuteHierarchy<IRemoteInputEventHandler>(InteractedObject, null,
                    (x, y) => x.OnRemotePressUp(out handled));
                InteractedObject = null;
                clickActive = false;
            }

        }

        // Raw touch down and touch up on the pad are forwarded only while an object is captured,
        // using the pad's 0 to 1 positions that the margin test also assumes.
        if (GvrController.TouchDown)
        {
            if (InteractedObject != null)
            {
                ExecuteEvents.ExecuteHierarchy<IRemoteInputEventHandler>(InteractedObject, null,
                    (x, y) => x.OnRemoteTouchDown(out handled, GvrController.TouchPos, transform));
            }
        }

        if (GvrController.TouchUp)
        {
            if (InteractedObject != null)
            {
               ExecuteEvents.ExecuteHierarchy<IRemoteInputEventHandler>(InteractedObject, null,
                   (x, y) => x.OnRemoteTouchUp(out handled, GvrController.TouchPos, transform));
            }
        }
    }

    /// <summary>
    /// Returns true only on the frame a left or right click rotates the player. While touching, it
    /// shows the icon for the current zone, and it hides the icons otherwise. A center click
    /// rotates nothing and returns false.
    /// </summary>
    bool ProcessPlayerRotation()
    {
        bool didRotateThisFrame = false;

        if (GvrController.IsTouching)
        {
            if (GvrController.TouchPos.x < rotationMargin)
            {
                fingerPosition = FingerPositions.left;
                controllerView.EnableLeftIcon();
            }
            else if (GvrController.TouchPos.x > (1 - rotationMargin))
            {
                fingerPosition = FingerPositions.right;
                controllerView.EnableRightIcon();
            }
            else
            {
                fingerPosition = FingerPositions.center;
                controllerView.EnableCenterIcon();
            }
        }
        else
        {
            controllerView.DisableIcons();
        }

        if (GvrController.ClickButtonUp)
        {
            switch (fingerPosition)
            {
                case FingerPositions.left:
                    Singleton<LifelinePlayer>.Instance.RotateLeft();
                    didRotateThisFrame = true;
                    AkSoundEngine.PostEvent(AK.EVENTS.PLAY_GEN_CAMERA_ROTATE, gameObject);
                    break;
                case FingerPositions.right:
                    Singleton<LifelinePlayer>.Instance.RotateRight();
                    didRotateThisFrame = true;
                    AkSoundEngine.PostEvent(AK.EVENTS.PLAY_GEN_CAMERA_ROTATE, gameObject);
                    break;
            }
        }
        return didRotateThisFrame;
    }

    /// <summary>
    /// Changes the interactions of the controller to different state.
    /// </summary>
    /// <param name="newType">The new (to be current) IntearctionType.</param>
    /// <param name="focusedOn">The object currently in focus; optional.</param>
	public void SetInteractionType(InteractionType newType, GameObject focusedOn = null)
    {
        // Setting the current type again does nothing. Only Puzzle_Interaction writes
        // FocusedObject, so entering it without an object clears focus, while switching to any
        // other type leaves the focused object as it was.
        if (newType != interactionType)
        {
            previousInteractionType = interactionType;
            interactionType = newType;

            if (newType == global::InteractionType.Puzzle_Interaction)
            {
                FocusedObject = focusedOn;
            }
        }
    }

    /// <summary>
    /// Order matters: DropPickUpItem reads InteractedObject, so that field is cleared only after
    /// the release. The pause, session-fail and move events each call this.
    /// </summary>
    public void ResetController()
    {
        ResetInteractionType();
        controllerView.SetControllerVisible(true, true);
        DropFocusedItem();
        DropPickUpItem();
        InteractedObject = null;
    }

    /// <summary>
    /// Writes the field directly, so previousInteractionType keeps its old value and FocusedObject
    /// is not cleared.
    /// </summary>
    public void ResetInteractionType()
    {
        interactionType = global::InteractionType.Default_Interaction;
    }

    public void SetControllerVisible(bool laserVisible, bool contModelVisible)
    {
        controllerView.SetControllerVisible(laserVisible, contModelVisible);
    }

    public void DisableGameControls()
    {
        Logger.Log("[ControllerLogic::DisableGameControls] Game session ending, updating controller", Logger.LogMessageType.Normal);
        controllerView.SetTimerState(false);
        controllerView.SetMultiplayerIconsEnabled(false);
    }

    public void EnableGameControls(bool isMultiplayer)
    {
        Logger.Log("[ControllerLogic::EnableGameControls] Game session started, updating controller", Logger.LogMessageType.Normal);
        // Multiplayer icons are shown only for a multiplayer session, while the timer is started
        // in either case.
        controllerView.SetMultiplayerIconsEnabled(isMultiplayer);
        controllerView.SetTimerState(true);
    }

    public TimerDisplay GetTimerDisplay()
    {
        return controllerView.gameTimer;
    }
    #endregion

    #region Helper Methods

    /// <summary>
    /// The DropFocusedItem() checks for first focusable parent etc. This method is for comparing focusable objects
    /// as GameObject.Equals() would not be enough.
    /// </summary>
    private bool isAlreadyFocused(GameObject go)
    {
        // Null gives false. The second test does not check that the parent is FocusedObject, so
        // any non-interactable child of an object with FocusableProperty counts as focused.
        if (go)
        {
            if (go == FocusedObject)
            {
                return true;
            }
            if(go.transform.parent && go.transform.parent.GetComponent<FocusableProperty>() && !go.GetComponent<GVR.Entity.InteractableObject>())
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// If an object is picked up this will cause it to be released.
    /// </summary>
    private void DropPickUpItem()
    {
        // At most one release runs, with PickupProperty taking precedence over
        // PickupInstantProperty; InteractedObject itself is not cleared here.
        if (InteractedObject)
        {
            PickupProperty pickupProperty = InteractedObject.GetComponent<PickupProperty>();
            if(pickupProperty)
            {
                pickupProperty.ExternalObjectRelease();
            }
            else
            {
                PickupInstantProperty instantProperty = InteractedObject.GetComponent<PickupInstantProperty>();
                if(instantProperty)
                {
                    instantProperty.ExternalObjectRelease();
                }
            }
        }
    }

    /// <summary>
    /// If in focus mode this will un-focus an item.
    /// </summary>
    private void DropFocusedItem()
    {
        // FocusedObject is cleared only when it has a FocusableProperty; an object without one
        // stays assigned.
        if (FocusedObject)
        {
            FocusableProperty focusable = FocusedObject.GetComponent<FocusableProperty>();
            if (focusable)
            {
                FocusedObject.GetComponent<FocusableProperty>().Unfocus();
                FocusedObject = null;
            }
        }
    }

    /// <summary>
    /// These subscriptions make ResetController the common response to leaving normal play.
    /// </summary>
    private void ListenToExternalCalls()
    {
        // Controller turns off when pausing.
        GameFlowManager.OnPause += ResetController;

        // Controller turns off when failing.
        Singleton<GameManager>.Instance.OnGameSessionFail += ResetController;

        // Controller turns off when entering an elevator.
        NavigationPointProperty.OnMove += ResetController;
    }
    #endregion
}
