/*
 * Drives the booted player rig through its input path by writing GvrController's static input
 * fields and stepping frames through EngineHost, then checks what ControllerLogic, ControllerView,
 * the player and the interactable properties did. The constructor captures the player's pose,
 * zeroes its rotation and frees the controller; Dispose destroys the objects built here, clears
 * input, shrinks the focus sphere if a test grew it and puts the player back. Objects are built on
 * the controller's ray by Make or placed freely by New, and they need a physics step before the
 * ray can hit them, hence the Aim, Click and Turn helpers. Listener builds a PlayMaker FSM that
 * logs incoming event data through CaptureEventData, and InteractionRecorder logs the messages
 * that properties send to an object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameState.LockedInStates;
using GVR.Entity;
using HutongGames.PlayMaker;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The player's input path: GvrController state → ControllerLogic (ray, clicks, touchpad) →
/// InteractableObject → its properties; the controller's modes, the player rig and teleport points.
/// Objects are built on the ray of the booted rig's controller.
/// </summary>
[Collection("World")]
public class InteractionTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new class instance per test, so these fields are read fresh for each test
    /// from the rig the engine host booted.
    /// </summary>
    private readonly ControllerLogic ctrl = ControllerLogic.Instance;
    private readonly ControllerView view;
    private readonly LifelinePlayer player = Singleton<LifelinePlayer>.Instance;
    private readonly List<GameObject> made = new List<GameObject>();
    /// <summary>
    /// The player's pose before the test; Dispose puts it back so each test starts where the rig
    /// spawned.
    /// </summary>
    private readonly Vector3 playerPosition;
    private readonly Quaternion playerRotation;

    public InteractionTests()
    {
        view = ctrl.GetComponent<ControllerView>();
        playerPosition = player.transform.position;
        playerRotation = player.transform.rotation;
        // Yaw is zeroed so turn angles and ray directions are measured from identity.
        player.transform.rotation = Quaternion.identity;
        FreeController();
    }

    public void Dispose()
    {
        // Unity's bool conversion skips objects already destroyed; Object.Destroy is deferred, and
        // the frames at the end let it take effect.
        made.Where(go => go).ToList().ForEach(Object.Destroy);
        GvrController.IsTouching = false;
        GvrController.Orientation = Quaternion.identity;
        ctrl.transform.localRotation = Quaternion.identity;
        FreeController();
        // At rest the sphere's x scale is −2 × PointerDistance; if a test left it grown, it is
        // shrunk and given 0.3 s to settle.
        if (Sphere.localScale.x != -2f * ctrl.PointerDistance)
        {
            player.ToggleFocusCollision(false, 0f);
            EngineHost.RunSeconds(0.3f);
        }
        player.transform.position = playerPosition;
        player.transform.rotation = playerRotation;
        // Two frames let the deferred destroys run and let physics see the restored position.
        EngineHost.Frames(2);
    }

    private void FreeController()
    {
        // All three object slots are cleared before the mode is reset, so no test inherits a held,
        // targeted or focused object.
        ctrl.InteractedObject = ctrl.TargetedObject = ctrl.FocusedObject = null;
        ctrl.ResetInteractionType();
        ctrl.SetControllerVisible(true, true);
        view.DisableIcons();
    }

    private Transform Sphere => player.transform.Find("FocusCollisionSphere");

    private Vector3 Ahead(float distance) => ctrl.transform.position + ctrl.transform.forward * distance;

    private GameObject New(string name, Vector3 position)
    {
        GameObject go = new GameObject(name);
        made.Add(go);
        go.transform.position = position;
        return go;
    }

    /// <summary>A 0.2 m box on the ray; its properties are added before InteractableObject collects them.</summary>
    private GameObject Make(string name, float distance, params Type[] components)
    {
        GameObject go = New(name, Ahead(distance));
        // With the controller facing straight ahead, the box's near face is 0.1 m short of its
        // centre, so a box made at distance 1 is hit at 0.9.
        go.AddComponent<BoxCollider>().size = Vector3.one * 0.2f;
        foreach (Type type in components)
        {
            go.AddComponent(type);
        }
        go.AddComponent<InteractableObject>();
        return go;
    }

    /// <summary>Frames enough for a physics step's ray.</summary>
    private static void Aim() => EngineHost.Frames(3);

    /// <summary>A click: a finger on the touchpad (centre by default) and the button released.</summary>
    private static void Click(float x = 0.5f)
    {
        GvrController.IsTouching = true;
        GvrController.TouchPos = new Vector2(x, 0.5f);
        // Released on the same frame as the touch, so the touch position picks which zone of the
        // pad the click lands in.
        GvrController.ClickButtonUp = true;
        EngineHost.Frame();
        // The finger is lifted afterwards, so later frames see no touch.
        GvrController.IsTouching = false;
    }

    /// <summary>Turns the controller (as its pose tracking would) and lets physics steps see it.</summary>
    private void Turn(float x, float y, float z)
    {
        // The controller transform is turned directly instead of through
        // GvrController.Orientation, and three frames let the physics ray follow.
        ctrl.transform.localRotation = Quaternion.Euler(x, y, z);
        EngineHost.Frames(3);
    }

    /// <summary>
    /// Signed difference from a to b in [−180, 180): for a = 0 and b = 315, (315 + 540) % 360 =
    /// 135, and 135 − 180 = −45.
    /// </summary>
    private static float DeltaAngle(float a, float b) => ((b - a) % 360f + 540f) % 360f - 180f;

    private static void Near(Vector3 expected, Vector3 actual, float tolerance = 1e-3f)
    {
        Assert.True(Vector3.Distance(expected, actual) < tolerance, "expected " + expected + " got " + actual);
    }

    private static PlayMakerFSM Listener(GameObject go, string eventName, List<string> log)
    {
        PlayMakerFSM fsm = go.AddComponent<PlayMakerFSM>();
        // Idle waits for the event; Got logs the event data and finishes, and the FINISHED
        // transition returns to Idle, so repeated events are all logged.
        fsm.Fsm.AddState("Idle");
        fsm.Fsm.AddState("Got", new CaptureEventData { Log = log });
        fsm.Fsm.AddTransition("Idle", eventName, "Got");
        fsm.Fsm.AddTransition("Got", FsmEvent.Finished.Name, "Idle");
        fsm.Fsm.Start();
        return fsm;
    }

    private NavigationPointProperty NavPoint(string name, Vector3 position, float yaw, params LevelStateTag[] stages)
    {
        GameObject go = New(name, position);
        go.AddComponent<BoxCollider>().size = Vector3.one * 0.2f;
        // The property is added before InteractableObject, in the same order Make uses.
        NavigationPointProperty nav = go.AddComponent<NavigationPointProperty>();
        go.AddComponent<InteractableObject>();
        nav.NavigationPointId = name;
        // The teleport target and footstep icon are children of the point, so they are destroyed
        // with it in Dispose.
        nav.teleportPosition = new GameObject("TeleportPosition").transform;
        nav.teleportPosition.SetParent(go.transform, false);
        nav.teleportPosition.localRotation = Quaternion.Euler(0f, yaw, 0f);
        nav.footStepIcon = new GameObject("FootStepIcon");
        nav.footStepIcon.transform.SetParent(go.transform, false);
        // Stages in which this point may be shown as a neighbour.
        nav.levelStateSupported.AddRange(stages);
        return nav;
    }

    /// <summary>
    /// Counts only the general UI button sound posted on this object, so sounds from other objects
    /// do not count.
    /// </summary>
    private static int ClickSounds(GameObject go) => AkSoundEngine.PostedEvents.Count(e => Equals(e.Event, AK.EVENTS.PLAY_GENERAL_UI_BUTTON) && e.GameObject == go);

    /// <summary>
    /// Linq's First throws if no point is occupied, so the player is expected to be standing on
    /// one.
    /// </summary>
    private static NavigationPointProperty CurrentNavPoint() => Object.FindObjectsOfType<NavigationPointProperty>().First(n => n.isOccupied);

    // ------------------------------------------------------------------ pointing, click, touch

    [Fact]
    public void Pointing_TargetsObjectOnRay_OutlinesIt_LaserEndsOnIt_ExitWhenItLeaves()
    {
        GameObject box = Make("Box", 1f, typeof(MeshRenderer), typeof(TargetableProperty));
        Material outline = Object.FindObjectOfType<OutlineFX>().outlineMaterial;
        LineRenderer line = view.laser.GetComponent<LineRenderer>();
        Aim();

        Assert.Same(box, ctrl.TargetedObject);
        Assert.Equal(view.laser.targetColorStart, line.startColor);
        Assert.Contains(outline, box.GetComponent<MeshRenderer>().sharedMaterials);
        // The ray enters the 0.2 m box 0.1 m before its centre.
        Vector3 hit = Ahead(0.9f);
        Near(hit, view.reticle.transform.position);
        Near(hit, line.GetPosition(1));
        // The reticle is scaled by 0.01 per metre of distance from the head, so it keeps the same
        // apparent size.
        Assert.Equal(0.01f * Vector3.Distance(hit, Camera.main.transform.position), view.reticle.transform.localScale.x, 4);

        // One metre to the side takes the box off the ray.
        box.transform.position += Vector3.right;
        Aim();
        Assert.Null(ctrl.TargetedObject);
        Assert.Equal(view.laser.colorStart, line.startColor);
        Assert.DoesNotContain(outline, box.GetComponent<MeshRenderer>().sharedMaterials);
        // Nothing interactable: the laser reaches the focus sphere around the player.
        Assert.True(Vector3.Distance(ctrl.transform.position, view.reticle.transform.position) > 5f);
    }

    [Theory]
    [InlineData("snap")]
    [InlineData("home")]
    [InlineData("zone")]
    public void Click_GrabsPickupAtFixedRotation_ReleaseSnapsToNearPoint_ElseReturnsHome_OrStaysInZone(string drop)
    {
        GameObject piece = Make("Piece", 1f, typeof(PickupProperty), typeof(PickupRotationProperty), typeof(SnapListener), typeof(PhotonView));
        piece.GetComponent<PickupRotationProperty>().pickupRotation = new Vector3(0f, 90f, 0f);
        GameObject master = New("Jigsaw", Vector3.zero);
        List<string> calls = master.AddComponent<InteractionRecorder>().Calls;
        piece.GetComponent<SnapListener>().masterPuzzle = master;
        // The view ID shows up in the snap messages as "7001".
        piece.GetComponent<PhotonView>().viewID = 7001;
        PickupProperty pickup = piece.GetComponent<PickupProperty>();
        Vector3 home = piece.transform.position;
        Aim();
        Click();
        Assert.Same(piece, ctrl.InteractedObject);

        // Carried on the ray at its grab distance, held at its fixed pickup rotation.
        piece.transform.rotation = Quaternion.Euler(0f, 0f, 45f);
        // The controller yaws 30°, and the piece follows the ray at its 1 m grab distance.
        Turn(0f, 30f, 0f);
        Vector3 carried = Ahead(1f);
        Near(carried, piece.transform.position);
        Quaternion held = Quaternion.Euler(0f, 90f, 0f);
        Assert.True(Quaternion.Angle(held, piece.transform.rotation) < 0.01f);
        Vector3 snapPoint = carried + Vector3.up * 0.05f;
        // A snap point 0.5 m away is always present and never chosen, so a drop only snaps to a
        // point nearby, such as the 0.05 m one in the snap case.
        pickup.snapList.Add(carried + Vector3.up * 0.5f);
        if (drop == "snap")
        {
            pickup.snapList.Add(snapPoint);
        }
        // In a trigger zone the piece stays where it was let go instead of going home.
        pickup.isInTriggerZone = drop == "zone";
        Click();

        Assert.Null(ctrl.InteractedObject);
        Near(drop == "snap" ? snapPoint : drop == "home" ? home : carried, piece.transform.position);
        // Only the home return restores the original identity rotation; a snapped or zoned piece
        // keeps the pickup rotation.
        Assert.True(Quaternion.Angle(drop == "home" ? Quaternion.identity : held, piece.transform.rotation) < 0.01f);
        Assert.Equal(drop == "snap" ? new[] { "OnSnapObject 7001=true" } : new string[0], calls);
        if (drop == "snap")
        {
            // Taking a snapped piece off its point unsnaps it.
            Aim();
            // The snapped piece is still on the ray, so this click picks it up again.
            Click();
            Assert.Equal("OnSnapObject 7001=false", calls.Last());
        }
    }

    [Fact]
    public void Touch_HeldObjectGetsTouchDownDeltasUp_CircularSwipeGivesSignedSteps()
    {
        GameObject knob = Make("Knob", 1f, typeof(TouchSwipeInCircleProperty));
        TouchSwipeInCircleProperty swipe = knob.GetComponent<TouchSwipeInCircleProperty>();
        List<string> log = new List<string>();
        swipe.OnTouchEnter = () => log.Add("enter");
        swipe.OnRotationChanged = step => log.Add(step.ToString());
        swipe.OnTouchExitOwner += owner => log.Add("exit");
        Aim();
        Click();
        // A single click holds the knob; the log is cleared so only touch events remain.
        Assert.Same(knob, ctrl.InteractedObject);
        log.Clear();

        GvrController.IsTouching = true;
        // TouchDown starts the touch; the held object gets the enter before any rotation step.
        GvrController.TouchDown = true;
        // Round the rim anticlockwise from 0° to 200°, across the pad's left side, then back to 20°.
        IEnumerable<float> angles = Enumerable.Range(0, 11).Select(i => i * 20f).Concat(Enumerable.Range(1, 9).Select(i => 200f - i * 20f));
        // An extra 0° sample comes first, so the first movement is measured from a known start.
        foreach (float angle in new[] { 0f }.Concat(angles))
        {
            // A point on a circle of radius 0.3 around the pad's centre (0.5, 0.5).
            GvrController.TouchPos = new Vector2(0.5f + 0.3f * Mathf.Cos(angle * Mathf.Deg2Rad), 0.5f - 0.3f * Mathf.Sin(angle * Mathf.Deg2Rad));
            EngineHost.Frame();
        }
        // Lifting the finger ends the touch with the exit callback.
        GvrController.TouchUp = true;
        EngineHost.Frame();

        // 200°: six 30° steps (20° left over); 180° back: five -30° steps.
        Assert.Equal(new[] { "enter", "30", "30", "30", "30", "30", "30", "-30", "-30", "-30", "-30", "-30", "exit" }, log);
    }

    // ------------------------------------------------------------------ snap turning, modes

    [Theory]
    [InlineData(0.05f, InteractionType.Default_Interaction, -45f)]
    [InlineData(0.95f, InteractionType.Default_Interaction, 45f)]
    [InlineData(0.05f, InteractionType.World_Interaction, 0f)]
    public void SnapTurn_EdgeClickTurnsPlayer45InPlace_OnlyInDefaultMode_AndIsNoPress(float x, InteractionType mode, float turn)
    {
        GameObject button = Make("Button", 1f, typeof(ClickableButton));
        int presses = 0;
        button.GetComponent<ClickableButton>().OnButtonPressed += b => presses++;
        Aim();
        ctrl.SetInteractionType(mode);
        Vector3 position = player.transform.position;

        GvrController.IsTouching = true;
        GvrController.TouchPos = new Vector2(x, 0.5f);
        // Three frames for the edge zone to take over the pointer.
        EngineHost.Frames(3);
        if (turn != 0f)
        {
            // The edge zone shows its arrow instead of the laser, and a hidden laser targets nothing.
            Assert.True((x < 0.5f ? view.LeftIcon : view.RightIcon).activeSelf);
            Assert.False(view.isLaserVisible);
            Assert.Null(ctrl.TargetedObject);
        }
        GvrController.ClickButtonUp = true;
        EngineHost.Frame();

        // The constructor zeroed the yaw, so the turn is measured from 0.
        Assert.Equal(turn, DeltaAngle(0f, player.transform.eulerAngles.y), 3);
        Near(position, player.transform.position);
        // A snap turn uses up the click: the button is pressed, with its click sound, only when no
        // turn happened.
        Assert.Equal(turn == 0f ? 1 : 0, presses);
        Assert.Equal(presses, ClickSounds(button));
    }

    [Fact]
    public void Mode_SetAndReset_Visibility_GameControlsWithTalkingBars()
    {
        GameObject a = New("A", Vector3.zero), b = New("B", Vector3.zero);
        ctrl.SetInteractionType(InteractionType.Puzzle_Interaction, a);
        // The second Puzzle call and the later World call leave the first focused object, a, in
        // place.
        ctrl.SetInteractionType(InteractionType.Puzzle_Interaction, b);
        ctrl.SetInteractionType(InteractionType.World_Interaction, b);
        Assert.Same(a, ctrl.FocusedObject);
        Assert.Equal(InteractionType.World_Interaction, ControllerLogic.InteractionType);
        ctrl.ResetInteractionType();
        Assert.Equal(InteractionType.Default_Interaction, ControllerLogic.InteractionType);

        // As the checks show, the first flag drives the laser and reticle and the second drives
        // the controller model.
        ctrl.SetControllerVisible(false, true);
        Assert.False(view.laser.gameObject.activeSelf || view.reticle.activeSelf);
        Assert.True(view.ControllerModel.activeSelf);
        ctrl.SetControllerVisible(true, false);
        Assert.True(view.laser.gameObject.activeSelf && !view.ControllerModel.activeSelf);

        // Session controls: the timer, and in multiplayer the voice gauges whose bars follow the voice.
        SoundManager sound = Singleton<SoundManager>.Instance;
        sound.Initialize();
        // A voice connection to the local server lets the session controls show their gauges.
        sound.CurrentSoundBackend.ConnectTo("InteractionTester", "InteractionRoom", "127.0.0.1");
        try
        {
            // Five frames for the connection to come up.
            EngineHost.Frames(5);
            ctrl.EnableGameControls(true);
            Assert.True(view.gameTimer.gameObject.activeSelf && view.localPlayerGauge.activeSelf && view.remotePlayerGauge.activeSelf);
            TeamSpeakServer.LocalClientTalks(true);
            // 1.1 s gives the talking bars time to follow the voice state.
            EngineHost.RunSeconds(1.1f);
            Assert.True(view.localPlayerBar.activeSelf && !view.remotePlayerBar.activeSelf);
            TeamSpeakServer.LocalClientTalks(false);
            EngineHost.RunSeconds(1.1f);
            Assert.False(view.localPlayerBar.activeSelf);

            ctrl.DisableGameControls();
            Assert.False(view.gameTimer.gameObject.activeSelf || view.localPlayerGauge.activeSelf);
            TeamSpeakServer.LocalClientTalks(true);
            EngineHost.RunSeconds(1.1f);
            // Once controls are disabled, talking no longer brings up the bar.
            Assert.False(view.localPlayerBar.activeSelf);

            ctrl.EnableGameControls(false);
            Assert.True(view.gameTimer.gameObject.activeSelf && !view.localPlayerGauge.activeSelf);
        }
        finally
        {
            // The voice state, controls and connection are reset even if an assertion failed, so
            // later tests start offline.
            TeamSpeakServer.LocalClientTalks(false);
            ctrl.DisableGameControls();
            sound.Disconnect();
            EngineHost.Frames(2);
        }
    }

    [Fact]
    public void Session_SpawnsShowsTimer_PauseResetsControllerMovesToUI_ContinueComesBack()
    {
        GameFlowManager flow = Singleton<GameFlowManager>.Instance;
        // Starts a single-player session on the Sandbox level.
        flow.SwapToState(new SinglePlayerSessionState(new LevelParams(LevelSelection.Sandbox, 0)));
        try
        {
            // Two seconds for the session to load and spawn the player.
            EngineHost.RunSeconds(2f);
            Assert.True(flow.IsInState<SinglePlayerSessionState>());
            Assert.True(view.gameTimer.gameObject.activeSelf && !view.localPlayerGauge.activeSelf);
            Vector3 spawned = player.transform.position;
            Near(GameObject.Find("SpawnPoint").GetComponent<NavigationPointProperty>().teleportPosition.position, spawned);

            GameObject cup = Make("Cup", 1f, typeof(PickupInstantProperty));
            Vector3 home = cup.transform.position;
            Aim();
            // The cup is picked up and held while the pause comes in.
            Click();
            Aim();
            // The controller is hidden first, so the check below proves pausing shows it again.
            ctrl.SetControllerVisible(false, false);
            // The app button pauses the session.
            GvrController.AppButtonDown = true;
            EngineHost.Frame();

            Assert.True(flow.IsInState<PlayerPauseState>());
            // Pausing drops the held cup back at its home position.
            Near(home, cup.transform.position);
            Assert.True(ctrl.InteractedObject == null && view.laser.gameObject.activeSelf && view.ControllerModel.activeSelf);
            PausePanel pause = (PausePanel)Singleton<UIManager>.Instance.GetPanelForState(UIManager.UIState.Pause);
            // The player is moved to the pause panel.
            Near(pause.transform.position, player.transform.position);

            pause.continueButton.onClick.Invoke();
            Assert.True(flow.IsInState<SinglePlayerSessionState>());
            // Continuing puts the player back where it spawned.
            Near(spawned, player.transform.position);
        }
        finally
        {
            // The session is ended in finally, and two seconds let the state change finish before
            // the checks below.
            Singleton<GameManager>.Instance.QuitGameSession();
            EngineHost.RunSeconds(2f);
        }
        Assert.False(view.gameTimer.gameObject.activeSelf);
        // Quitting returns to the story campaign state and hides the timer.
        Assert.True(flow.IsInState<StoryCampaignState>());
    }

    // ------------------------------------------------------------------ teleport, player rig

    [Fact]
    public void Teleport_ClickMovesPlayer_ShowsNeighboursOfThisStage_BroadcastsPointReached()
    {
        // The starting point is kept so the player can be sent back there in finally.
        NavigationPointProperty home = CurrentNavPoint();
        LevelStateTag stage = Singleton<GameManager>.Instance.currentLevelStage;
        LevelStateTag other = ((LevelStateTag[])Enum.GetValues(typeof(LevelStateTag))).First(s => s != stage);
        GameObject managerObject = New("PuzzleManager", Vector3.zero);
        // The manager is added to an inactive object, so its Awake and Start do not run.
        managerObject.SetActive(false);
        PuzzleManager manager = managerObject.AddComponent<PuzzleManager>();
        NavigationPointProperty target = NavPoint("Target", Ahead(1f), 0f, stage);
        // The player lands 1 m below and 2 m beyond the point, not on the point itself.
        target.teleportPosition.localPosition = new Vector3(0f, -1f, 2f);
        NavigationPointProperty shown = NavPoint("Shown", new Vector3(5f, 0f, 5f), 0f, stage, other);
        NavigationPointProperty hidden = NavPoint("Hidden", new Vector3(-5f, 0f, 5f), 0f, other);
        target.pManager = shown.pManager = hidden.pManager = manager;
        target.adjacentNavigationPoints.AddRange(new[] { shown, hidden });
        List<string> reached = new List<string>();
        // The level listener logs the event's string and int data, expected as "Target:0".
        Listener(New("Level", Vector3.zero), "OnNavigationPointReached", reached);
        // Teleport clicks are given in World mode; after the teleport the mode is back to Default.
        ctrl.SetInteractionType(InteractionType.World_Interaction);
        Aim();
        try
        {
            Click();
            // 0.3 s for the teleport to finish.
            EngineHost.RunSeconds(0.3f);

            Near(target.teleportPosition.position, player.transform.position);
            Assert.Equal(InteractionType.Default_Interaction, ControllerLogic.InteractionType);
            Assert.False(home.gameObject.activeSelf);
            // The occupied point stays visible but hides its own footstep icon.
            Assert.True(target.isOccupied && target.gameObject.activeSelf && !target.footStepIcon.activeSelf);
            Assert.True(shown.gameObject.activeSelf && shown.footStepIcon.activeSelf);
            // A neighbour that does not list the current stage stays hidden.
            Assert.False(hidden.gameObject.activeSelf);
            Assert.Equal(new[] { "Target:0" }, reached);
        }
        finally
        {
            // The player goes back to its starting point even if an assertion failed, which hides
            // the target again.
            home.MoveToNavigationPoint(false, true);
        }
        Assert.True(home.gameObject.activeSelf && !target.gameObject.activeSelf);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void Rig_SpawnsAtTutorialPointUntilTutorialDone_ThenAtNormalPoint_FacingIt(bool finishedTutorial)
    {
        NavigationPointProperty home = GameObject.Find("SpawnPoint").GetComponent<NavigationPointProperty>();
        // Starts from the usual spawn point so every run of this theory begins the same way.
        home.MoveToNavigationPoint(false, true);
        NavigationPointProperty tutorial = NavPoint("TutorialSpawn", new Vector3(3f, 0f, 3f), 90f);
        // The two yaws differ (90° and 200°), so the facing check below tells which point was
        // used.
        NavigationPointProperty normal = NavPoint("Spawn", new Vector3(-3f, 0f, 3f), 200f);
        tutorial.isTutorialSpawnPoint = true;
        normal.isSpawnPoint = true;
        // The player leaves its point for one that then goes away, so it has none, as after a scene load.
        NavigationPointProperty gone = NavPoint("Gone", new Vector3(0f, 0f, 9f), 0f);
        // The player moves to a point and that point is destroyed, so no point is occupied; a
        // frame lets the destroy happen.
        gone.MoveToNavigationPoint(false, true);
        Object.Destroy(gone.gameObject);
        EngineHost.Frame();
        // The tutorial flag is a stored preference, so it is restored in finally.
        bool wasFinished = Preferences.GetHasFinishedTutorial();
        Preferences.SetHasFinishedTutorial(finishedTutorial);
        try
        {
            player.SpawnPlayer();

            NavigationPointProperty chosen = finishedTutorial ? normal : tutorial;
            Near(chosen.teleportPosition.position, player.transform.position);
            // The player also takes the chosen point's yaw.
            Assert.Equal(0f, DeltaAngle(chosen.teleportPosition.eulerAngles.y, player.transform.eulerAngles.y), 2);
            Assert.True(chosen.isOccupied && chosen.gameObject.activeSelf);
            // The spawn point that was not used is hidden.
            Assert.False((finishedTutorial ? tutorial : normal).gameObject.activeSelf);
        }
        finally
        {
            Preferences.SetHasFinishedTutorial(wasFinished);
            home.MoveToNavigationPoint(false, true);
        }
    }

    [Fact]
    public void Rig_FadesBlackAndWhite_FocusSphereGrowsAndShrinks()
    {
        Image fade = player.GetComponentInChildren<UI_Fade>().fadeImage;
        player.FadeToBlack();
        // Halfway through the fade the alpha sits between 0.3 and 0.7, and it is fully black after
        // 1.1 s in all.
        EngineHost.RunSeconds(0.5f);
        Assert.InRange(fade.color.a, 0.3f, 0.7f);
        EngineHost.RunSeconds(0.6f);
        Assert.Equal(Color.black, fade.color);
        player.FadeBlackOut();
        EngineHost.RunSeconds(1.1f);
        // Fading out turns the image off entirely rather than leaving it transparent.
        Assert.False(fade.enabled);
        player.FadeToWhite();
        EngineHost.RunSeconds(1.1f);
        Assert.Equal(Color.white, fade.color);
        player.FadeWhiteOut();
        EngineHost.RunSeconds(1.1f);
        Assert.False(fade.enabled);
        // After fading out of white the alpha is back to 0.
        Assert.Equal(0f, fade.color.a);

        // Grows the focus sphere for radius 1.5; after 0.1 s it is part way out.
        player.ToggleFocusCollision(true, 1.5f);
        EngineHost.RunSeconds(0.1f);
        Assert.InRange(Sphere.localScale.x, -2f * ctrl.PointerDistance + 0.1f, -3.3f);
        EngineHost.RunSeconds(0.2f);
        // After 0.3 s in all the sphere has settled at −3.25.
        Assert.Equal(-3.25f, Sphere.localScale.x, 4);
        player.ToggleFocusCollision(false, 0f);
        EngineHost.RunSeconds(0.3f);
        // Turning focus collision off returns the sphere to its rest scale of −2 ×
        // PointerDistance.
        Assert.Equal(-2f * ctrl.PointerDistance, Sphere.localScale.x, 4);
    }

    // ------------------------------------------------------------------ held controls

    [Fact]
    public void Dial_RollWhileHeldSendsSegmentIndex_ReleaseAsksControllerForVictoryCheck()
    {
        GameObject dial = Make("Dial", 1f, typeof(HoldRotationProperty), typeof(PuzzleInteractableDialController), typeof(InteractionRecorder));
        HoldRotationProperty hold = dial.GetComponent<HoldRotationProperty>();
        hold.minAngle = 0f;
        hold.maxAngle = 90f;
        hold.numberOfDivisions = 9;
        hold.rotationSensitivity = 1f;
        PuzzleInteractableDialController puzzleControl = dial.GetComponent<PuzzleInteractableDialController>();
        // The controller must be initialised before its value callback is set.
        puzzleControl.InitializeController();
        List<int> checkedValues = new List<int>();
        puzzleControl.OnControllerValueChanged = id => checkedValues.Add(puzzleControl.currentValue);
        Aim();
        Click();
        Aim();
        // Holding the dial switches to World mode; the release below switches back to Default.
        Assert.Equal(InteractionType.World_Interaction, ControllerLogic.InteractionType);

        // 10° segments; a roll under minDeltaRot is a jitter; beyond maxAngle counts as maxAngle.
        Turn(0f, 0f, 35f);
        // A 0.5° change is below the jitter threshold, so no new value is sent.
        Turn(0f, 0f, 35.5f);
        Turn(0f, 0f, 62f);
        Assert.Equal(60f, dial.transform.localEulerAngles.z, 3);
        // A roll of 120° counts as 90°, which shows as the last segment, index 8, at 80°.
        Turn(0f, 0f, 120f);
        Assert.Equal(80f, dial.transform.localEulerAngles.z, 3);
        // Rolled below minAngle (350 is -10°) counts as minAngle, so rolling back up turns it again.
        Turn(0f, 0f, 350f);
        Turn(0f, 0f, 20f);
        Assert.Equal(20f, dial.transform.localEulerAngles.z, 3);
        // The log starts with OnClick from the grab, then one index each time the segment changed.
        Assert.Equal(new[] { "OnClick", "UpdateValue 3", "UpdateValue 6", "UpdateValue 8", "UpdateValue 0", "UpdateValue 2" }, dial.GetComponent<InteractionRecorder>().Calls);

        Click();
        // The release reports the final segment, 2, once to the puzzle controller.
        Assert.Equal(new[] { 2 }, checkedValues);
        Assert.Equal(InteractionType.Default_Interaction, ControllerLogic.InteractionType);
    }

    [Fact]
    public void Dial_NewMode_ClampedToEitherEndReportsTheEndSegment()
    {
        GameObject dial = Make("Dial", 1f, typeof(HoldRotationProperty), typeof(InteractionRecorder));
        HoldRotationProperty hold = dial.GetComponent<HoldRotationProperty>();
        // The newer rotation mode uses finalAngle in place of the min and max angles.
        hold.useNewRotationIteration = true;
        hold.finalAngle = 90f;
        hold.numberOfDivisions = 9;
        hold.rotationSensitivity = 1f;
        Aim();
        Click();
        // The roll is folded with its sign flipped: 335 is +25°, 250 is +110° (past 90), then 40 is -40°.
        Turn(0f, 0f, 335f);
        Turn(0f, 0f, 250f);
        Assert.Equal(90f, dial.transform.localEulerAngles.z, 3);
        Turn(0f, 0f, 40f);
        // The test expects segment 3 at +25°, 9 at the upper clamp and 1 at the lower clamp.
        Assert.Equal(new[] { "OnClick", "UpdateValue 3", "UpdateValue 9", "UpdateValue 1" }, dial.GetComponent<InteractionRecorder>().Calls);
    }

    [Fact]
    public void Slider_SmallYawStepsMoveHandle_JumpsIgnored_ReleaseReportsIndex()
    {
        Vector3 start = Ahead(1f);
        GameObject handle = Make("Handle", 1f, typeof(SliderProperty), typeof(PuzzleInteractableSliderController));
        SliderProperty slider = handle.GetComponent<SliderProperty>();
        PuzzleInteractableSliderController puzzleControl = handle.GetComponent<PuzzleInteractableSliderController>();
        puzzleControl.startPos = New("Start", start).transform;
        // The track is 0.5 m long, so each of its 5 divisions moves the handle 0.1 m.
        puzzleControl.endPos = New("End", start + Vector3.right * 0.5f).transform;
        puzzleControl.InitializeController();
        List<int> checkedValues = new List<int>();
        puzzleControl.OnControllerValueChanged = id => checkedValues.Add(puzzleControl.currentValue);
        Aim();
        Click();
        Aim();

        // 45° of motion over 5 divisions: 9° a step; 21° in 1.5° steps is two steps.
        for (int i = 1; i <= 14; i++)
        {
            Turn(0f, 1.5f * i, 0f);
        }
        Assert.Equal(2, slider.currentIndex);
        // Index 2 is 2 × 0.1 = 0.2 m along the track.
        Near(start + Vector3.right * 0.2f, handle.transform.position);
        // A jump from 21° to 40° in one move is ignored, so the index stays at 2.
        Turn(0f, 40f, 0f);
        Assert.Equal(2, slider.currentIndex);

        Click();
        Assert.Equal(new[] { 2 }, checkedValues);
    }

    [Fact]
    public void Inspect_ClickBringsItBeforeCamera_HidesController_YawSpinsIt_ClickPutsItBack()
    {
        GameObject pad = Make("Infopad", 1f, typeof(InspectableProperty));
        InspectableProperty inspect = pad.GetComponent<InspectableProperty>();
        // The pad spins about its up axis while inspected.
        inspect.localAxisOfRotation = InspectableProperty.AxisOfRotation.Up;
        Vector3 home = pad.transform.position;
        Transform head = Camera.main.transform;
        Aim();
        Click();
        // The controller model disappears at once on the click, before the move finishes.
        Assert.False(view.ControllerModel.activeSelf);
        // 0.7 s for the pad to travel to the camera.
        EngineHost.RunSeconds(0.7f);

        Assert.True(inspect.isFocused);
        Assert.Equal(InteractionType.Inspect_Interaction, ControllerLogic.InteractionType);
        Assert.Same(pad, ctrl.InteractedObject);
        // The pad sits focusDistance ahead of the head, measured along the head's horizontal
        // facing.
        Near(head.position + new Vector3(head.forward.x, 0f, head.forward.z).normalized * inspect.focusDistance, pad.transform.position);
        float facing = pad.transform.eulerAngles.y;
        GvrController.Orientation = Quaternion.Euler(0f, 10f, 0f);
        Aim();
        // A 10° controller yaw spins the pad by −50°.
        Assert.Equal(-50f, DeltaAngle(facing, pad.transform.eulerAngles.y), 2);

        Click();
        EngineHost.RunSeconds(0.7f);
        Assert.False(inspect.isFocused);
        // The second click sends the pad home, and the controller model and default mode come
        // back.
        Near(home, pad.transform.position);
        Assert.True(view.ControllerModel.activeSelf);
        Assert.Equal(InteractionType.Default_Interaction, ControllerLogic.InteractionType);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void Focus_ClickFocuses_FocusedItemIsNoTarget_ClickOnFocusSphereOrSessionFailSendsItBack(bool sessionFails)
    {
        GameObject chest = Make("Chest", 1f, typeof(FocusableProperty));
        FocusableProperty focusable = chest.GetComponent<FocusableProperty>();
        Vector3 home = chest.transform.position;
        Aim();
        Click();
        // Clicking a focusable sets Puzzle mode and makes the chest the focused object before it
        // arrives.
        Assert.Equal(InteractionType.Puzzle_Interaction, ControllerLogic.InteractionType);
        Assert.Same(chest, ctrl.FocusedObject);
        EngineHost.RunSeconds(0.7f);
        Assert.True(focusable.isFocused);
        // Arrived: the pointer is free again, and the focused item itself is never a target.
        Assert.Null(ctrl.InteractedObject);
        // The controller is aimed straight at the chest, which still must not become the target.
        ctrl.transform.rotation = Quaternion.LookRotation(chest.transform.position - ctrl.transform.position);
        Aim();
        Assert.Null(ctrl.TargetedObject);
        // The reticle ends within 0.2 m of the chest's centre, even though the chest is not
        // targeted.
        Assert.True(Vector3.Distance(chest.transform.position, view.reticle.transform.position) < 0.2f);

        Turn(0f, 0f, 0f);
        // The controller is hidden first, so the check in the fail case proves a failing session
        // shows it again.
        ctrl.SetControllerVisible(false, false);
        if (sessionFails)
        {
            Singleton<GameManager>.Instance.FailGameSession();
            Assert.True(view.laser.gameObject.activeSelf && view.ControllerModel.activeSelf);
        }
        else
        {
            Click();
        }
        Assert.Null(ctrl.FocusedObject);
        Assert.Equal(InteractionType.Default_Interaction, ControllerLogic.InteractionType);
        EngineHost.RunSeconds(0.7f);
        // isTranstitioning is false once the chest is back home.
        Assert.False(focusable.isTranstitioning);
        Near(home, chest.transform.position);
    }

    [Fact]
    public void SlideRotation_ClickFocuses_RollStepsObjectAndZone_ReleaseReportsFinalZone()
    {
        GameObject wheel = Make("Wheel", 1f, typeof(MeshRenderer), typeof(TargetableProperty), typeof(SlideRotationProperty));
        // A dedicated outline material, so the final check can tell that it was removed from the
        // wheel.
        Material outline = new Material((Shader)null);
        wheel.GetComponent<TargetableProperty>().outlineMaterial = outline;
        SlideRotationProperty slide = wheel.GetComponent<SlideRotationProperty>();
        slide.snapDivisionSizes = 1f;
        slide.rotateOnAxis = RotationAxis.Z;
        List<string> zones = new List<string>();
        // Each zone change is logged, with " unfocus" added when the change came from leaving
        // focus.
        slide.OnRotationZoneChanged = (zone, unfocus) => zones.Add(zone + (unfocus ? " unfocus" : ""));
        Aim();
        Click();
        Assert.Equal(InteractionType.Puzzle_Interaction, ControllerLogic.InteractionType);

        Turn(0f, 0f, 10f);
        Turn(0f, 0f, 12f);
        Turn(0f, 0f, 20f);
        Turn(0f, 0f, 12f);
        // The four rolls give zones 1, 2 and back to 1, and the wheel ends at 2° on Z.
        Assert.Equal(new[] { "1", "2", "1" }, zones);
        Assert.Equal(2f, wheel.transform.localEulerAngles.z, 2);
        // The laser stays hidden while the wheel is focused.
        Assert.False(view.laser.gameObject.activeSelf);

        Click();
        Assert.Equal("1 unfocus", zones.Last());
        Assert.Null(ControllerLogic.Instance.FocusedObject);
        Assert.Equal(InteractionType.Default_Interaction, ControllerLogic.InteractionType);
        Assert.True(view.laser.gameObject.activeSelf);
        // Unfocusing also removes the outline and shows the laser again.
        Assert.DoesNotContain(outline, wheel.GetComponent<MeshRenderer>().sharedMaterials);
    }

    [Fact]
    public void SlideRotation_FocusTakesTheRollAsBaseline_RollingBackAcrossZeroStepsBack()
    {
        GameObject wheel = Make("Wheel", 1f, typeof(MeshRenderer), typeof(TargetableProperty), typeof(SlideRotationProperty));
        wheel.GetComponent<TargetableProperty>().outlineMaterial = new Material((Shader)null);
        SlideRotationProperty slide = wheel.GetComponent<SlideRotationProperty>();
        slide.snapDivisionSizes = 1f;
        // Starts in the middle division instead of at one end.
        slide.startSnapPosition = SlideRotationProperty.RotationSnapStartPosition.MiddleDivision;
        List<int> zones = new List<int>();
        slide.OnRotationZoneChanged = (zone, unfocus) => zones.Add(zone);
        // Facing 40° aside with the controller level: focusing and holding still changes nothing.
        GvrController.Orientation = Quaternion.Euler(0f, 40f, 0f);
        Aim();
        Click();
        Aim();
        // Focusing at a 40° yaw with no roll reports no zone, so the roll at focus time becomes
        // the baseline.
        Assert.Empty(zones);

        Turn(0f, 0f, 10f);
        Turn(0f, 0f, 350f);
        // A 10° roll goes to zone 6, and rolling back across zero to 350° (−10°) steps back to 5.
        Assert.Equal(new[] { 6, 5 }, zones);
    }

    [Fact]
    public void SwipeFling_TurnsOnlyAfterFingerLifts_SlowingToAStop()
    {
        GameObject globe = Make("Globe", 1f, typeof(TouchFixedRotatableProperty));
        Aim();
        Click();
        GvrController.IsTouching = true;
        // While the finger is still down, the swipe turns nothing.
        GvrController.TouchPos = new Vector2(0.55f, 0.5f);
        Aim();
        Assert.Equal(Quaternion.identity, globe.transform.rotation);

        GvrController.TouchPos = new Vector2(0.6f, 0.5f);
        // The finger lifts after moving 0.05 to the right, which starts the fling.
        GvrController.TouchUp = true;
        EngineHost.Frame();
        GvrController.IsTouching = false;
        EngineHost.RunSeconds(0.5f);
        float firstHalf = DeltaAngle(0f, globe.transform.eulerAngles.y);
        EngineHost.RunSeconds(1f);
        float whole = DeltaAngle(0f, globe.transform.eulerAngles.y);
        EngineHost.RunSeconds(0.5f);

        // A rightward swipe spins it about the controller's up, against the swipe, fading out.
        Assert.True(firstHalf < -20f, "first half " + firstHalf);
        // The second second adds less than half of what the first half second turned, so the spin
        // is slowing down.
        Assert.True(Mathf.Abs(whole - firstHalf) < Mathf.Abs(firstHalf) / 2f, "whole " + whole);
        // The last half second adds nothing, so the globe has stopped.
        Assert.Equal(whole, DeltaAngle(0f, globe.transform.eulerAngles.y), 3);
    }

    // ------------------------------------------------------------------ click relays

    [Fact]
    public void ClickRelays_PlayMakerClick_Event_SnapRotate_UIButtonAfterPunch()
    {
        // PlayMaker click: the FSM gets OnClick; no default click sound, nothing held.
        List<string> fsmLog = new List<string>();
        GameObject lever = Make("Lever", 1f, typeof(PMClickableProperty));
        Listener(lever, "OnClick", fsmLog);
        Aim();
        Click();
        Assert.Single(fsmLog);
        // PlayMaker clicks post no general click sound and leave nothing held.
        Assert.Equal(0, ClickSounds(lever));
        Assert.Null(ctrl.InteractedObject);
        // Every object here is built on the same ray, so each one is deactivated before the next
        // is made.
        lever.SetActive(false);

        // Without an FSM it is an OnClick message: a snapped jigsaw piece asks to be rotated.
        GameObject piece = Make("Piece", 1f, typeof(PMClickableProperty), typeof(SnapListener), typeof(PhotonView));
        GameObject master = New("Jigsaw", Vector3.zero);
        List<string> masterCalls = master.AddComponent<InteractionRecorder>().Calls;
        SnapListener snap = piece.GetComponent<SnapListener>();
        snap.masterPuzzle = master;
        piece.GetComponent<PhotonView>().viewID = 7002;
        Aim();
        // A click on an unsnapped piece sends nothing; only the click after snapedPiece is set
        // sends OnRotatePiece.
        Click();
        snap.snapedPiece = true;
        Click();
        Assert.Equal(new[] { "OnRotatePiece 7002" }, masterCalls);
        piece.SetActive(false);

        // PMEventProperty: the set event, with the FSM's object name and the parameter; none while disabled.
        List<string> eventLog = new List<string>();
        PMEventProperty relay = Make("Valve", 1f, typeof(PMEventProperty)).GetComponent<PMEventProperty>();
        relay.fsmToInvoke = Listener(New("ValvePanel", Vector3.zero), "Turn", eventLog);
        relay.eventToSend = "Turn";
        relay.parameter = 3;
        Aim();
        Click();
        // The logged event data is the FSM object's name and the parameter, "ValvePanel:3".
        Assert.Equal(new[] { "ValvePanel:3" }, eventLog);
        relay.enabled = false;
        Aim();
        Click();
        // A disabled relay sends no event, so the log still holds one entry.
        Assert.Single(eventLog);
        relay.gameObject.SetActive(false);

        // UIButtonProperty: grows under the pointer; onClick once the punch is over, once, while interactable.
        GameObject uiButton = New("UIButton", Vector3.zero);
        uiButton.AddComponent<RectTransform>().position = Ahead(1f);
        uiButton.AddComponent<BoxCollider>().size = Vector3.one * 0.2f;
        Button ui = uiButton.AddComponent<Button>();
        uiButton.AddComponent<UIButtonProperty>();
        uiButton.AddComponent<InteractableObject>();
        int clicks = 0;
        ui.onClick.AddListener(() => clicks++);
        // 0.3 s under the pointer grows the button to 1.1 times its size.
        EngineHost.RunSeconds(0.3f);
        Assert.Equal(1.1f, uiButton.transform.localScale.x, 3);
        Click();
        EngineHost.RunSeconds(0.2f);
        // A second click during the punch is ignored.
        Click();
        Assert.Equal(0, clicks);
        EngineHost.RunSeconds(0.4f);
        // onClick runs once, after the punch is over.
        Assert.Equal(1, clicks);
        ui.interactable = false;
        Click();
        EngineHost.RunSeconds(0.6f);
        // A button that is not interactable gets no click.
        Assert.Equal(1, clicks);
    }

    [Fact]
    public void SelectionLetGo_TweensBackThenCallsBack_ResetsMode()
    {
        GameObject tool = New("Tool", new Vector3(1f, 1f, 1f));
        SelectionProperties selection = tool.AddComponent<SelectionProperties>();
        List<string> calls = tool.AddComponent<InteractionRecorder>().Calls;
        ctrl.SetInteractionType(InteractionType.World_Interaction);
        selection.LetGoOfObject(new Vector3(2f, 1f, 1f), Quaternion.Euler(0f, 90f, 0f), "OnClick");
        // Letting go resets the mode at once, before the tween ends.
        Assert.Equal(InteractionType.Default_Interaction, ControllerLogic.InteractionType);
        // 1.1 s for the tween to reach the given position and rotation, after which OnClick is
        // sent once.
        EngineHost.RunSeconds(1.1f);
        Near(new Vector3(2f, 1f, 1f), tool.transform.position);
        Assert.Equal(90f, tool.transform.eulerAngles.y, 2);
        Assert.Equal(new[] { "OnClick" }, calls);
    }

    [Fact]
    public void LightSwitch_ClickFlipsSwitchOnPuzzle_DisablerLocksSwitchesOncePuzzleIsOver()
    {
        PuzzleLights lights = New("PuzzleLights", Vector3.zero).AddComponent<PuzzleLights>();
        lights.Switches = New("Switches", Vector3.zero);
        GameObject lever = Make("Switch0", 1f, typeof(PMClickableProperty), typeof(SwitchInteraction), typeof(SwitchContainer));
        SwitchContainer state = lever.GetComponent<SwitchContainer>();
        state.onLight = New("On", Vector3.zero);
        state.offLight = New("Off", Vector3.zero);
        lights.switches = new[] { lever };
        lever.GetComponent<SwitchInteraction>().SwitchPanel = lights;
        New("Disabler", Vector3.zero).AddComponent<SwitchDisabler>().Switches.Add(lever);
        Aim();
        Click();
        // The first click turns the switch on and shows only the on light.
        Assert.Equal(SwitchContainer.SwitchStates.on, state.switchState);
        Assert.True(state.onLight.activeSelf && !state.offLight.activeSelf);
        Click();
        Assert.Equal(SwitchContainer.SwitchStates.off, state.switchState);
        Assert.True(state.offLight.activeSelf);

        // The flag is static, so it is set back to false in finally so it does not reach other
        // tests.
        SwitchDisabler.isPuzzle2Over = true;
        try
        {
            Aim();
            // Once the puzzle is over, the disabler turns off the switch's collider, so the ray
            // cannot target it and clicks no longer flip it.
            Assert.False(lever.GetComponent<Collider>().enabled);
            Assert.Null(ctrl.TargetedObject);
            Click();
            Assert.Equal(SwitchContainer.SwitchStates.off, state.switchState);
        }
        finally
        {
            SwitchDisabler.isPuzzle2Over = false;
        }
    }

    // ------------------------------------------------------------------ hint, sandboxes

    [Fact]
    public void ControllerDetection_ShowsConnectionStateUntilConnected()
    {
        GameObject hint = New("ControllerHint", Vector3.zero);
        Text text = hint.AddComponent<Text>();
        hint.AddComponent<ControllerDetection>();
        GvrController.State = GvrConnectionState.Connecting;
        try
        {
            EngineHost.Frames(2);
            // The hint shows the connection state by name while not connected.
            Assert.Equal("Connecting", text.text);
            Assert.True(hint.activeSelf);
            GvrController.State = GvrConnectionState.Connected;
            EngineHost.Frame();
            // Once connected, the hint object is turned off.
            Assert.False(hint.activeSelf);
        }
        finally
        {
            // The connection state is global input, so it is set back to Connected even on
            // failure.
            GvrController.State = GvrConnectionState.Connected;
        }
    }

    [Fact]
    public void Sandboxes_TouchFlies_AppButtonPlacesAhead_ClicksOpenTheRoom()
    {
        GameObject flyer = New("MoveCamera", Vector3.zero);
        flyer.AddComponent<MoveCamera>();
        Transform head = Camera.main.transform;
        Vector3 start = player.transform.position, forward = head.forward;
        GvrController.IsTouching = true;
        GvrController.TouchPos = new Vector2(0.5f, 0.5f);
        // Touching the pad's centre for 0.5 s flies the player about 0.5 m along the head's
        // forward (within 5 cm).
        EngineHost.RunSeconds(0.5f);
        GvrController.IsTouching = false;
        Aim();
        Near(start + forward * 0.5f, player.transform.position, 0.05f);
        // The flyer is turned off so it does not move the player during the later steps.
        flyer.SetActive(false);

        GameObject toMove = New("Placed", new Vector3(5f, 0f, 5f));
        SandboxTest placer = New("SandboxTest", Vector3.zero).AddComponent<SandboxTest>();
        placer.toMove = toMove;
        placer.rotateTo = new Vector3(0f, 30f, 0f);
        EngineHost.Frame();
        GvrController.AppButtonDown = true;
        // The app button places the object, and 0.6 s lets the move finish.
        EngineHost.RunSeconds(0.6f);
        Vector3 flat = new Vector3(head.forward.x, 0f, head.forward.z).normalized;
        // The object lands 1 m ahead of the head on the horizontal plane.
        Near(head.position + flat, toMove.transform.position);
        // It faces back toward the head, atan2(−x, −z) of the flat forward, plus the 30° rotateTo
        // yaw.
        Assert.Equal(0f, DeltaAngle(Mathf.Atan2(-flat.x, -flat.z) * Mathf.Rad2Deg + 30f, toMove.transform.eulerAngles.y), 2);

        WwiseGvrAudioRoom room = New("AudioRoom", Vector3.zero).AddComponent<WwiseGvrAudioRoom>();
        room.size = new Vector3(10f, 4f, 10f);
        RoomTransitionsSandbox sandbox = Make("RoomButton", 1f, typeof(PMClickableProperty), typeof(RoomTransitionsSandbox)).GetComponent<RoomTransitionsSandbox>();
        sandbox.WWaudioRoom = room;
        sandbox.floor = New("Floor", Vector3.zero);
        sandbox.rightWall = New("RightWall", new Vector3(5f, 0f, 0f));
        sandbox.backWall = New("BackWall", new Vector3(0f, 0f, -5f));
        Aim();
        // Five clicks: four room changes and a fifth that changes nothing.
        for (int i = 0; i < 5; i++)
        {
            Click();
        }
        // 4.1 s lets every queued room change finish.
        EngineHost.RunSeconds(4.1f);

        // Floor down 7, right wall out 1.3 then to 7 and gone, back wall out 7; the fifth click does nothing.
        Assert.Equal(5, sandbox.interactionIndex);
        // Each axis of the 10 × 4 × 10 room grew by 7 m.
        Near(new Vector3(17f, 11f, 17f), room.size);
        // The room's centre moved half of that 7 m on each axis, to (3.5, −3.5, 3.5).
        Near(new Vector3(3.5f, -3.5f, 3.5f), room.transform.position);
        Assert.True(new[] { room.floor, room.rightWall, room.backWall }.All(m => m == WwiseGvrAudioRoom.SurfaceMaterial.Transparent));
        Assert.False(sandbox.rightWall.activeSelf);
        Near(new Vector3(0f, -7f, 0f), sandbox.floor.transform.position);
    }
}

/// <summary>Receives the messages that properties and listeners send to an object.</summary>
public class InteractionRecorder : MonoBehaviour
{
    /// <summary>
    /// Messages in arrival order, written as the method name plus its argument so tests can compare
    /// whole sequences.
    /// </summary>
    public readonly List<string> Calls = new List<string>();

    public void OnClick() { Calls.Add("OnClick"); }
    public void UpdateValue(int index) { Calls.Add("UpdateValue " + index); }
    public void OnSnapObject(string state) { Calls.Add("OnSnapObject " + state); }
    public void OnRotatePiece(int viewId) { Calls.Add("OnRotatePiece " + viewId); }
}

/// <summary>FSM action that notes the event data the FSM was entered with.</summary>
public class CaptureEventData : FsmStateAction
{
    public List<string> Log;

    public override void OnEnter()
    {
        // Logs the string and int data of the event that entered the state, then Finish sends
        // FINISHED so the FSM goes back to Idle for the next event.
        Log.Add(HutongGames.PlayMaker.Fsm.EventData.StringData + ":" + HutongGames.PlayMaker.Fsm.EventData.IntData);
        Finish();
    }
}
