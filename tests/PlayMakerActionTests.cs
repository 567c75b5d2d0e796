/*
 * Exercises the game's PlayMaker actions by building a small PlayMakerFSM per case, sending GO and
 * stepping the engine through EngineHost. It then asserts on what the action leaves behind:
 * TransitionHelper materials and shader floats, AkSoundEngine's recorded events, RTPCs and
 * switches, particle playback, transforms, and stored FSM variables. Every GameObject comes from
 * Make so Dispose can destroy it after each test, and cameras listed in switchedOff are turned
 * back on. The timing assertions imply EngineHost frames of 1/60 s: six frames equal 0.1 s, thirty
 * frames equal 0.5 s.
 */
using System;
using System.Collections.Generic;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The game's PlayMaker actions, each run in a PlayMakerFSM built as the FSM asset would hold it:
/// Idle --GO--> Run (the action) --FINISHED--> Done. TransitionHelper is driven by Dissolve and Wave.
/// </summary>
[Collection("World")]
public class PlayMakerActionTests : IDisposable
{
    /// <summary>
    /// Every GameObject created through Make, in creation order; Dispose destroys them all, so a
    /// test must not create scene objects any other way or they leak into later tests of the World
    /// collection.
    /// </summary>
    private readonly List<GameObject> made = new List<GameObject>();
    /// <summary>
    /// Handed to FoundationTests.MakeMainCamera; Dispose sets every camera in it back to enabled.
    /// </summary>
    private readonly List<Camera> switchedOff = new List<Camera>();

    /// <summary>
    /// Materials and components are not tracked here; only the GameObject is, and destroying it
    /// takes its components with it.
    /// </summary>
    private GameObject Make(string name)
    {
        GameObject go = new GameObject(name);
        made.Add(go);
        return go;
    }

    public void Dispose()
    {
        foreach (GameObject go in made)
        {
            // Unity's overloaded equality makes an already destroyed object compare equal to null,
            // for example a Helper child destroyed along with its parent earlier in the loop, so
            // it is skipped rather than destroyed twice.
            if (go != null)
            {
                Object.DestroyImmediate(go);
            }
        }
        // Runs after the destruction loop, so cameras come back only once the test's own camera
        // object is gone.
        switchedOff.ForEach(c => c.enabled = true);
    }

    /// <summary>
    /// Builds Idle -&gt; Run -&gt; Done, where every passed action runs together in Run and the
    /// FINISHED event leads to Done. One frame is stepped before GO so the FSM has started in Idle
    /// before the event arrives. Tests assert entry effects right after this returns, so the
    /// actions' entry work has already happened by then. A second call on the same owner adds a
    /// further PlayMakerFSM rather than reusing the first.
    /// </summary>
    private static PlayMakerFSM Run(GameObject owner, params FsmStateAction[] actions)
    {
        PlayMakerFSM fsm = owner.AddComponent<PlayMakerFSM>();
        fsm.Fsm.AddState("Idle");
        fsm.Fsm.AddState("Run", actions);
        fsm.Fsm.AddState("Done");
        fsm.Fsm.AddTransition("Idle", "GO", "Run");
        fsm.Fsm.AddTransition("Run", FsmEvent.Finished.Name, "Done");
        EngineHost.Frame();
        fsm.SendEvent("GO");
        return fsm;
    }

    /// <summary>
    /// Explicitly names the target; Target(null) therefore gives a specified but empty target,
    /// unlike new FsmOwnerDefault(), which the tests use to mean the FSM's own object.
    /// </summary>
    private static FsmOwnerDefault Target(GameObject go)
    {
        return new FsmOwnerDefault { OwnerOption = OwnerDefaultOption.SpecifyGameObject, GameObject = go };
    }

    /// <summary>
    /// Parents with worldPositionStays false, so the child sits at the parent's origin, and gives
    /// it exactly one transition and one final material so sharedMaterials can be compared as
    /// one-element arrays.
    /// </summary>
    private TransitionHelper Helper(GameObject parent, string name, Material transition, Material final)
    {
        GameObject child = Make(name);
        child.transform.SetParent(parent.transform, false);
        TransitionHelper helper = child.AddComponent<TransitionHelper>();
        helper.rendererComponent = child.AddComponent<MeshRenderer>();
        helper.materialsForTransition = new List<Material> { transition };
        helper.materialsOnceAppeared = new List<Material> { final };
        return helper;
    }

    private static Material NewMaterial(string name)
    {
        // The Lifeline/Dissolve shader must be findable or the material has no _Dissolve_Amount,
        // _Wave_ON and related properties to read back.
        return new Material(Shader.Find("Lifeline/Dissolve")) { name = name };
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void Dissolve_DrivesTransitionHelpersToTheirEndState(bool appear)
    {
        GameObject target = Make("Door");
        Material transition = NewMaterial("Dissolve"), final = NewMaterial("Wood");
        TransitionHelper helper = Helper(target, "Panel", transition, final);

        PlayMakerFSM fsm = Run(Make("DoorFsm"), new Dissolve
        {
            objectToDissolve = target, timeToDissolve = 0.5f, forFloor = true, Appear = appear, copyMaterial = false
        });
        // On entry the helper's renderer shows the transition material, the amount starts at 1
        // when appearing and 0 when disappearing, and forFloor sets _for_Floor to 1.
        Assert.Equal(new[] { transition }, helper.rendererComponent.sharedMaterials);
        Assert.Equal(appear ? 1f : 0f, transition.GetFloat("_Dissolve_Amount"));
        Assert.Equal(1f, transition.GetFloat("_for_Floor"));
        Assert.Contains(AkSoundEngine.PostedEvents, e => Equals(e.Event, AK.EVENTS.PLAY_DISSOLVE) && e.GameObject == helper.gameObject);

        // Six frames are 0.1 s of a 0.5 s dissolve, so the amount has moved 0.1 / 0.5 = 0.2: from
        // 1 down to 0.8 when appearing, or from 0 up to 0.2 when disappearing.
        EngineHost.Frames(6);
        Assert.Equal(appear ? 0.8f : 0.2f, transition.GetFloat("_Dissolve_Amount"), 3);
        Assert.Equal("Run", fsm.ActiveStateName);

        // Passing the full duration finishes the action. The renderer stays enabled only when
        // appearing, and only then is the final material swapped in.
        EngineHost.RunSeconds(0.5f);
        Assert.Equal("Done", fsm.ActiveStateName);
        Assert.Equal(appear, helper.rendererComponent.enabled);
        if (appear)
        {
            Assert.Equal(new[] { final }, helper.rendererComponent.sharedMaterials);
        }
    }

    /// <summary>
    /// With copyMaterial, two helpers sharing one material each get their own instance. After 30
    /// frames (0.5 s of 1 s) both instances read 0.5, while the shared original still reads 0.
    /// </summary>
    [Fact]
    public void Dissolve_CopyMaterial_AnimatesEachObjectsOwnInstance()
    {
        GameObject target = Make("Wall");
        Material shared = NewMaterial("Dissolve"), final = NewMaterial("Brick");
        TransitionHelper a = Helper(target, "A", shared, final);
        TransitionHelper b = Helper(target, "B", shared, final);

        Run(Make("WallFsm"), new Dissolve
        {
            objectToDissolve = target, timeToDissolve = 1f, forFloor = false, Appear = false, copyMaterial = true
        });
        EngineHost.Frames(30);

        // Read back from sharedMaterials because the instances replace the material held by each
        // renderer.
        Material ownA = a.rendererComponent.sharedMaterials[0], ownB = b.rendererComponent.sharedMaterials[0];
        Assert.NotSame(shared, ownA);
        Assert.NotSame(ownA, ownB);
        Assert.Equal(0.5f, ownA.GetFloat("_Dissolve_Amount"), 2);
        Assert.Equal(0.5f, ownB.GetFloat("_Dissolve_Amount"), 2);
        Assert.Equal(0f, shared.GetFloat("_Dissolve_Amount"));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void Wave_RunsTheWaveAndFinalizesOnlyWhenStopOnExit(bool stopOnExit)
    {
        GameObject target = Make("Portal");
        Material transition = NewMaterial("Wave"), final = NewMaterial("Glass");
        TransitionHelper helper = Helper(target, "Surface", transition, final);

        PlayMakerFSM fsm = Run(Make("PortalFsm"), new Wave
        {
            objectToWave = target, timeToWave = 0.3f, waveSpeed = 0.4f, stopOnExit = stopOnExit, copyMaterial = false
        });
        // On entry the wave is switched on with the configured speed and the dissolve amount is
        // reset to 0.
        Assert.Equal(1f, transition.GetFloat("_Wave_ON"));
        Assert.Equal(0.4f, transition.GetFloat("_Wave_Speed"));
        Assert.Equal(0f, transition.GetFloat("_Dissolve_Amount"));

        // 0.4 s outlasts timeToWave of 0.3 s, so the state has finished and _Wave_Interpolation
        // has reached at least 1; only stopOnExit swaps the final material back in.
        EngineHost.RunSeconds(0.4f);
        Assert.Equal("Done", fsm.ActiveStateName);
        Assert.True(transition.GetFloat("_Wave_Interpolation") >= 1f);
        Assert.Equal(new[] { stopOnExit ? final : transition }, helper.rendererComponent.sharedMaterials);
    }

    /// <summary>
    /// An empty FsmGameObject gives each action nothing to animate, and both still reach Done
    /// within one extra frame.
    /// </summary>
    [Fact]
    public void DissolveAndWave_WithoutTarget_FinishAtOnce()
    {
        PlayMakerFSM dissolve = Run(Make("A"), new Dissolve { objectToDissolve = new FsmGameObject(), timeToDissolve = 1f, forFloor = false, Appear = true, copyMaterial = false });
        PlayMakerFSM wave = Run(Make("B"), new Wave { objectToWave = new FsmGameObject(), timeToWave = 1f, waveSpeed = 0.1f, stopOnExit = true, copyMaterial = false });
        EngineHost.Frame();
        Assert.Equal("Done", dissolve.ActiveStateName);
        Assert.Equal("Done", wave.ActiveStateName);
    }

    [Fact]
    public void SetWWiseRTPC_SetsOnce_OrRampsEveryFrame()
    {
        // Without everyFrame the value is set once and the state finishes.
        PlayMakerFSM once = Run(Make("Once"), new SetWWiseRTPC { rtpcName = "Test_Once", rtpcValue = 0.25f });
        Assert.Equal(0.25f, AkSoundEngine.GetRTPCValue("Test_Once"));
        Assert.Equal("Done", once.ActiveStateName);

        // With everyFrame the initial value is applied at once and the state never finishes; the
        // asserted 0.6 after 60 frames means the RTPC rose by 0.1 over that second.
        PlayMakerFSM ramp = Run(Make("Ramp"), new SetWWiseRTPC { rtpcName = "Test_Ramp", rtpcValue = 0.5f, everyFrame = true });
        Assert.Equal(0.5f, AkSoundEngine.GetRTPCValue("Test_Ramp"));
        EngineHost.Frames(60);
        Assert.Equal(0.6f, AkSoundEngine.GetRTPCValue("Test_Ramp"), 3);
        Assert.Equal("Run", ramp.ActiveStateName);
    }

    [Fact]
    public void SwitchWWise_SetsTheSwitchOnTheOwnerOnly()
    {
        GameObject owner = Make("Footsteps"), other = Make("Other");
        // A default FsmOwnerDefault resolves to the FSM's owner, so the switch is recorded against
        // owner and never against other.
        PlayMakerFSM fsm = Run(owner, new SwitchWWise { switchGroup = "Test_Surface", switchTo = "Metal", gameObject = new FsmOwnerDefault() });
        Assert.Equal("Metal", AkSoundEngine.GetSwitch("Test_Surface", owner));
        Assert.Null(AkSoundEngine.GetSwitch("Test_Surface", other));
        Assert.Equal("Done", fsm.ActiveStateName);
    }

    [Fact]
    public void ActiveParticle_PlaysAndStopsTheTargetsEmitter()
    {
        GameObject fire = Make("Fire"), sparks = Make("Sparks");
        sparks.transform.SetParent(fire.transform, false);
        ParticleSystem emitter = fire.AddComponent<ParticleSystem>();
        ParticleSystem child = sparks.AddComponent<ParticleSystem>();

        // Activating plays the emitter on the target and on its child, and deactivating stops
        // both.
        Run(Make("On"), new ActiveParticle { gameObject = Target(fire), activate = true });
        Assert.True(emitter.isPlaying && child.isPlaying);
        Run(Make("Off"), new ActiveParticle { gameObject = Target(fire), activate = false });
        Assert.False(emitter.isPlaying || child.isPlaying);

        // No emitter: still finishes; no target: stays unfinished.
        Assert.Equal("Done", Run(Make("Bare"), new ActiveParticle { gameObject = new FsmOwnerDefault(), activate = true }).ActiveStateName);
        // An object without a ParticleSystem still reaches Done, but a specified null target
        // leaves the state in Run.
        Assert.Equal("Run", Run(Make("None"), new ActiveParticle { gameObject = Target(null), activate = true }).ActiveStateName);
    }

    [Fact]
    public void MoveInFrontOfCamera_PlacesTheObjectLevelAheadOfTheCamera_ThenBackWhereItWas()
    {
        // Camera at (1, 1.6, 2) with yaw 90 looks along +x and is pitched down 30 degrees.
        GameObject cam = Make("TestCamera");
        cam.transform.position = new Vector3(1f, 1.6f, 2f);
        cam.transform.rotation = Quaternion.Euler(30f, 90f, 0f);
        FoundationTests.MakeMainCamera(cam, switchedOff);

        GameObject note = Make("Note");
        note.transform.position = new Vector3(0f, 1f, 0f);
        PlayMakerFSM fsm = Run(note, new MoveInFrontOfCamera
        {
            gameObject = new FsmOwnerDefault(), moveInFrontOfCamera = true, distance = 2f, rotateTo = new Vector3(0f, 90f, 0f)
        });
        // Faces the camera (-x), then turned 90 degrees about y.
        Assert.True(Vector3.Distance(new Vector3(0f, 0f, 1f), note.transform.forward) < 1e-3f);

        EngineHost.RunSeconds(0.6f);
        // Two units ahead along the level +x direction at the camera's own height gives (3, 1.6,
        // 2); the pitch does not lower the point.
        Assert.True(Vector3.Distance(new Vector3(3f, 1.6f, 2f), note.transform.position) < 1e-3f);
        Assert.Equal("Done", fsm.ActiveStateName);

        // Adds a second FSM to note; the first is already in Done. Moving back returns the note to
        // the position and rotation it had before the first move, (0, 1, 0) and identity.
        Run(note, new MoveInFrontOfCamera { gameObject = new FsmOwnerDefault(), moveInFrontOfCamera = false });
        EngineHost.RunSeconds(0.6f);
        Assert.Equal((new Vector3(0f, 1f, 0f), Quaternion.identity), (note.transform.position, note.transform.rotation));
    }

    [Fact]
    public void MoveToPickupAnchor_ParentsUnderTheAnchorJustAboveIt()
    {
        // With no object named PickupAnchor in the scene, the action neither reparents nor moves
        // the object.
        GameObject loose = Make("Loose");
        loose.transform.position = new Vector3(2f, 0f, 0f);
        Run(loose, new MoveToPickupAnchor { gameObject = new FsmOwnerDefault() });
        EngineHost.RunSeconds(0.6f);
        Assert.Null(loose.transform.parent);
        Assert.Equal(new Vector3(2f, 0f, 0f), loose.transform.position);

        GameObject anchor = Make("PickupAnchor");
        anchor.transform.position = new Vector3(5f, 1f, 0f);
        GameObject key = Make("Key");
        PlayMakerFSM fsm = Run(key, new MoveToPickupAnchor { gameObject = new FsmOwnerDefault() });
        EngineHost.RunSeconds(0.6f);

        Assert.Same(anchor.transform, key.transform.parent);
        // Once an anchor exists at (5, 1, 0), the key ends up as its child at 0.1 above it.
        Assert.True(Vector3.Distance(new Vector3(5f, 1.1f, 0f), key.transform.position) < 1e-4f);
        Assert.Equal("Done", fsm.ActiveStateName);
    }

    [Fact]
    public void ActivatePMEventProperty_SwitchesWhetherThePropertySendsItsEvent()
    {
        GameObject door = Make("Door");
        PlayMakerFSM doorFsm = door.AddComponent<PlayMakerFSM>();
        doorFsm.Fsm.AddState("Closed");
        doorFsm.Fsm.AddState("Opened");
        doorFsm.Fsm.AddTransition("Closed", "Open", "Opened");

        GameObject button = Make("Button");
        PMEventProperty property = button.AddComponent<PMEventProperty>();
        property.fsmToInvoke = doorFsm;
        property.eventToSend = "Open";
        property.parameter = 3;

        // Deactivating disables the PMEventProperty component, and a press on the disabled
        // property leaves the door FSM in Closed.
        Run(button, new ActivatePMEventProperty { gameObject = new FsmOwnerDefault(), activate = false });
        Assert.False(property.enabled);
        property.OnRemotePressDown();
        Assert.Equal("Closed", doorFsm.ActiveStateName);

        Run(button, new ActivatePMEventProperty { gameObject = new FsmOwnerDefault(), activate = true });
        Assert.True(property.enabled);
        property.OnRemotePressDown();
        Assert.Equal("Opened", doorFsm.ActiveStateName);
        // The sent event carries the property's parameter as IntData and, as StringData, Door, the
        // name of the object holding doorFsm.
        Assert.Equal(3, Fsm.EventData.IntData);
        Assert.Equal("Door", Fsm.EventData.StringData);
    }

    /// <summary>
    /// Nav points are found by the NavPoint tag and read through their IsSpawnPoint and
    /// TeleportPosVector variables; OnClick is the event that moves one from Idle to Teleport.
    /// </summary>
    private PlayMakerFSM NavPoint(string name, bool isSpawnPoint, Vector3 teleport)
    {
        GameObject point = Make(name);
        point.tag = "NavPoint";
        PlayMakerFSM fsm = point.AddComponent<PlayMakerFSM>();
        fsm.FsmVariables.Add(new FsmBool("IsSpawnPoint") { Value = isSpawnPoint });
        fsm.FsmVariables.Add(new FsmVector3("TeleportPosVector") { Value = teleport });
        fsm.Fsm.AddState("Idle");
        fsm.Fsm.AddState("Teleport");
        fsm.Fsm.AddTransition("Idle", "OnClick", "Teleport");
        return fsm;
    }

    [Fact]
    public void FindSpawnNavPoint_StoresTheSpawnPointsTeleportPosition_OrOrigin()
    {
        NavPoint("Hall", false, new Vector3(1f, 0f, 0f));
        PlayMakerFSM spawn = NavPoint("Start", true, new Vector3(4f, 0f, 2f));
        // Preset to (9, 9, 9) so both assertions prove the action overwrote it.
        FsmVector3 store = new FsmVector3 { Value = new Vector3(9f, 9f, 9f) };

        Run(Make("Player"), new FindSpawnNavPoint { store = store });
        Assert.Equal(new Vector3(4f, 0f, 2f), store.Value);

        // With no spawn point left, the action stores Vector3.zero instead of leaving the old
        // value.
        spawn.FsmVariables.FindFsmBool("IsSpawnPoint").Value = false;
        Run(Make("Player2"), new FindSpawnNavPoint { store = store });
        Assert.Equal(Vector3.zero, store.Value);
    }

    [Fact]
    public void SpawnPlayer_ClicksOnlyTheSpawnNavPoint()
    {
        PlayMakerFSM hall = NavPoint("Hall", false, Vector3.zero);
        PlayMakerFSM start = NavPoint("Start", true, Vector3.one);

        PlayMakerFSM fsm = Run(Make("Player"), new SpawnPlayer());

        // Only the nav point flagged as spawn point received OnClick.
        Assert.Equal("Teleport", start.ActiveStateName);
        Assert.Equal("Idle", hall.ActiveStateName);
        Assert.Equal("Done", fsm.ActiveStateName);
    }

    [Theory]
    [InlineData("Limbo_Reboot", true)]
    [InlineData("LobbyDev", true)]
    [InlineData("Test_Sandbox_Room", true)]
    [InlineData("Limbo_Reboot_2", false)]
    [InlineData("sandbox", false)]
    public void GetIsSceneLimbo_ByActiveSceneName_GetIsPlatformEditor_FalseOutsideEditor(string scene, bool limbo)
    {
        string previous = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
        // Both stores start at the opposite of the expected result, so each assertion shows the
        // action wrote the value.
        FsmBool isLimbo = new FsmBool { Value = !limbo }, isEditor = new FsmBool { Value = true };
        try
        {
            // A non-additive LoadScene completes on the next frame, which Run's frame before GO
            // provides, so the actions see the new active scene. The cases show that only exact
            // names match: Limbo_Reboot_2 and lowercase sandbox do not count.
            UnityEngine.SceneManagement.SceneManager.LoadScene(scene);
            PlayMakerFSM fsm = Run(Make("Checks"), new GetIsSceneLimbo { store = isLimbo }, new GetIsPlatformEditor { store = isEditor });
            Assert.Equal(limbo, isLimbo.Value);
            Assert.False(isEditor.Value);
            Assert.Equal("Done", fsm.ActiveStateName);
        }
        finally
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(previous);
            // Lets the reload of the previous scene complete before the next test starts.
            EngineHost.Frame();
        }
    }
}
