/*
 * Builds each puzzle's scene objects in code inside a seeded PuzzleLevel, gives them PlayMaker
 * FSMs whose events run test callbacks, then drives the puzzles through remote input calls and
 * asserts on the resulting state. Every event an Fsm helper graph takes is logged as "owner:event"
 * in heard, so tests can count how often the puzzle raised it. Two-player puzzles are built twice
 * from the same seed: the partner side runs normally, and the master side runs inside AsMaster.
 * FSM handlers pass values from one instance to the other. The order each test keeps is to build
 * objects, attach FSMs (which start at once), configure difficulty, generate the result and then
 * send input; Dispose undoes the per-test state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GVR.Entity;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using Xunit;
using PuzzleControls = Puzzle.PuzzleControls;

/// <summary>
/// Puzzles of issue 8: instruction relay, jigsaw, lights, holiday fraction dials, pipes, flow panels,
/// scavenger objects and the auto-complete button, each built in a PuzzleLevel as its prefab holds
/// it. The FSM graphs (engine assets) are built in code with the calls the game's FSMs make. Where
/// two players take part, both sides run here from the shared seed, the test carrying what the
/// network would; the master side is this client in Photon's offline mode (its master client).
/// </summary>
[Collection("World")]
public class PuzzleRoomTests : IDisposable
{
    /// <summary>
    /// The fixed seed makes every generated result repeat from run to run; xUnit creates a new
    /// instance of this class per test, so each test gets a fresh level.
    /// </summary>
    private readonly PuzzleLevel level = new PuzzleLevel(4242);
    /// <summary>
    /// Filled only by the Fsm helper, one "owner:event" entry each time an event's state is
    /// entered; tests take counts before and after an action to show an event did or did not fire.
    /// </summary>
    private readonly List<string> heard = new List<string>();
    /// <summary>
    /// Run in insertion order by Dispose before the level goes, for undoing changes made to objects
    /// that outlive the test, such as handlers added to the GameManager singleton.
    /// </summary>
    private readonly List<Action> cleanUp = new List<Action>();
    /// <summary>
    /// The singleton is shared by all tests; several set IsMultiplayerSession on it first, and the
    /// class's World collection keeps xUnit from running these tests in parallel with others that
    /// touch it.
    /// </summary>
    private readonly GameManager game = Singleton<GameManager>.Instance;

    public void Dispose()
    {
        // Clean-up actions run before the level is disposed, so they can still reach the level's
        // objects.
        cleanUp.ForEach(a => a());
        level.Dispose();
    }

    // ------------------------------------------------------------------ building

    private GameObject Make(string name, GameObject parent = null)
    {
        // Every builder below creates its objects through this, so all of them belong to the one
        // PuzzleLevel that Dispose disposes; a null parent is passed on unchanged.
        return level.Add(name, parent);
    }

    /// <summary>
    /// Returns the new component rather than its GameObject; callers reach the object through
    /// .gameObject when they need it.
    /// </summary>
    private T Add<T>(string name, GameObject parent) where T : Component
    {
        return Make(name, parent).AddComponent<T>();
    }

    /// <summary>
    /// The shader is irrelevant here: the tests only compare these materials by reference
    /// (Assert.Same) or read properties set on them.
    /// </summary>
    private static Material Mat(string name)
    {
        return new Material((Shader)null) { name = name };
    }

    /// <summary>
    /// FSM action that runs the test's delegate on entry and then calls Finish, which raises
    /// FINISHED so the state's transition back to Idle is taken at once and the same event can be
    /// sent again.
    /// </summary>
    private sealed class Call : FsmStateAction
    {
        /// <summary>
        /// Set by Fsm to a wrapper that logs the event and then calls the handler; the wrapper
        /// itself is never null.
        /// </summary>
        public Action run;
        public override void OnEnter() { run(); Finish(); }
    }

    /// <summary>
    /// The FSM a prefab holds: each event (taken from any state) runs its handler, recorded in heard.
    /// </summary>
    private PlayMakerFSM Fsm(GameObject owner, params (string ev, Action run)[] handlers)
    {
        // The graph has Idle plus one state per handled event, each state named after its event; a
        // global transition lets the event enter it from any state.
        PlayMakerFSM pm = owner.AddComponent<PlayMakerFSM>();
        pm.Fsm.AddState("Idle");
        foreach ((string ev, Action run) in handlers)
        {
            // The entry is recorded before the handler runs, so heard keeps the event's order even
            // when a handler raises further FSM events; a null handler only records the event.
            pm.Fsm.AddState(ev, new Call { run = () => { heard.Add(owner.name + ":" + ev); run?.Invoke(); } });
            // Because the transition is global, sending the event while another handler state is
            // active still enters this state.
            pm.Fsm.AddGlobalTransition(ev, ev);
            pm.Fsm.AddTransition(ev, FsmEvent.Finished.Name, "Idle");
        }
        // Started here, so the FSM already takes events when the puzzle under test first sends
        // one.
        pm.Fsm.Start();
        return pm;
    }

    /// <summary>Runs the call as this client's Photon master (offline mode), then leaves Photon as booted.</summary>
    private static void AsMaster(Action call)
    {
        // Both sides of the call reset Photon to the same state; the offline mode set between them
        // makes this client the master of an offline room for the duration of the call.
        PhotonServer.Reset();
        PhotonNetwork.offlineMode = true;
        try
        {
            call();
        }
        finally
        {
            // In finally, so the next side of a two-player test runs as a non-master client even
            // when the master call throws.
            PhotonServer.Reset();
        }
    }

    /// <summary>
    /// A one-unit quad in the XY plane: vertices go round from the origin, the two triangles 0-1-2
    /// and 0-2-3 cover it, and each UV equals its vertex's XY corner.
    /// </summary>
    private static Mesh Quad()
    {
        return new Mesh
        {
            vertices = new[] { Vector3.zero, Vector3.up, new Vector3(1, 1, 0), Vector3.right },
            uv = new[] { Vector2.zero, Vector2.up, Vector2.one, Vector2.right },
            triangles = new[] { 0, 1, 2, 0, 2, 3 }
        };
    }

    // ------------------------------------------------------------------ instruction relay

    private static GameObject RelayModule(string path, Action<GameObject> control)
    {
        // The module is 2 wide to match the modules2x1 list that Relay fills; its interactable
        // parts live on a child named Control, which the control callback sets up.
        GameObject module = Build.Asset(path);
        module.AddComponent<InstructionRelayModule>().width = 2;
        control(Build.Child(module, "Control"));
        return module;
    }

    /// <summary>
    /// One prefab of each control kind. Obey reads the target position as the last word of the
    /// instruction, so the dial and slider templates end with their position placeholder.
    /// </summary>
    private static GameObject[] RelayModules()
    {
        return new[]
        {
            RelayModule("Tests/Relay/Button", c =>
            {
                c.AddComponent<PMClickableProperty>();
                c.AddComponent<PuzzleInteractableButton>().controllerInstruction = "Press MODULENAME";
            }),
            RelayModule("Tests/Relay/Toggle", c =>
            {
                c.AddComponent<PMClickableProperty>();
                PuzzleInteractableButton b = c.AddComponent<PuzzleInteractableButton>();
                b.isToggle = true;
                b.controllerInstruction = "Turn ON MODULENAME";
            }),
            RelayModule("Tests/Relay/Dial", c =>
            {
                // Eight divisions give the dial eight positions for instructions to name.
                c.AddComponent<HoldRotationProperty>().numberOfDivisions = 8;
                c.AddComponent<PuzzleInteractableDialController>().controllerInstruction = "Change MODULENAME position to DIALPOSITION";
            }),
            RelayModule("Tests/Relay/Slider", c =>
            {
                c.AddComponent<SliderProperty>();
                PuzzleInteractableSliderController s = c.AddComponent<PuzzleInteractableSliderController>();
                s.controllerInstruction = "Change MODULENAME position to SLIDEPOSITION";
                s.startPos = Build.Child(c, "Start").transform;
                s.endPos = Build.Child(c, "End").transform;
                // Start and End are 0.2 apart along local x, which gives the slider its travel.
                s.endPos.localPosition = new Vector3(0.2f, 0f, 0f);
            })
        };
    }

    /// <summary>
    /// Both sides of the relay test receive the same module prefab array, so with the same seed
    /// they lay out matching panels.
    /// </summary>
    private PuzzleInstructionRelay Relay(string name, GameObject[] modules)
    {
        GameObject root = Make(name);
        PuzzleInstructionRelay relay = root.AddComponent<PuzzleInstructionRelay>();
        // Every public GameObject[] field is first set to an empty array, so modules2x1 is the
        // only non-empty module list the relay can draw from.
        foreach (FieldInfo f in typeof(PuzzleInstructionRelay).GetFields().Where(f => f.FieldType == typeof(GameObject[])))
        {
            f.SetValue(relay, new GameObject[0]);
        }
        relay.modules2x1 = modules;
        relay.puzzleModules1Parent = Make("Panel1", root).transform;
        relay.puzzleModules2Parent = Make("Panel2", root).transform;
        relay.IntructionPanelText = Add<TextMesh>("Display", root);
        // A 6 by 6 grid of snap points spaced 0.1 apart, columns going right along x and rows
        // going down along -y; for example, Snap23 sits at (0.3, -0.2, 0).
        relay.snapPointsMap = new Row[6];
        for (int line = 0; line < 6; line++)
        {
            relay.snapPointsMap[line] = new Row { rowdata = new Transform[6] };
            for (int column = 0; column < 6; column++)
            {
                Transform snap = Make("Snap" + line + column, root).transform;
                snap.localPosition = new Vector3(column * 0.1f, -line * 0.1f, 0f);
                relay.snapPointsMap[line].rowdata[column] = snap;
            }
        }
        return relay;
    }

    /// <summary>
    /// The doer acts on the instruction read out by the partner: the named module's control, set
    /// first to a wrong position (dials, sliders), after the other modules' buttons were pressed.
    /// </summary>
    private static void Obey(PuzzleInstructionRelay doer, Transform panel, string instruction)
    {
        // The panel holds the doer's own modules; the instruction came from the other side's
        // display.
        InstructionRelayModule[] modules = panel.GetComponentsInChildren<InstructionRelayModule>();
        // If one module's name is contained in another's, both match, so the longest match is
        // taken; First throws when no module on the panel is named, failing the test.
        InstructionRelayModule module = modules.Where(m => instruction.Contains(m.moduleName)).OrderByDescending(m => m.moduleName.Length).First();
        int before = doer.myCurrentInstruction;
        // Pressing every other module's button first checks that wrong presses do not advance the
        // doer's instruction count, which the asserts below confirm.
        foreach (InstructionRelayModule other in modules.Where(m => m != module))
        {
            PMClickableProperty otherButton = other.GetComponentInChildren<PMClickableProperty>();
            if (otherButton != null)
            {
                otherButton.OnRemotePressDown();
            }
        }
        // Toggle modules also carry PuzzleInteractableButton, so they take this branch and are
        // operated with one press.
        PuzzleInteractableController control = module.GetListOfInteractableControllers()[0];
        if (control is PuzzleInteractableButton)
        {
            Assert.Equal(before, doer.myCurrentInstruction);
            control.GetComponent<PMClickableProperty>().OnRemotePressDown();
            return;
        }
        // The position is the number after the instruction's last space.
        int value = int.Parse(instruction.Substring(instruction.LastIndexOf(' ') + 1));
        HoldRotationProperty dial = control.GetComponent<HoldRotationProperty>();
        SliderProperty slider = control.GetComponent<SliderProperty>();
        // The wrong index set first is value - 1, or 2 when value is 1; for example, value 5 sets
        // 4 and then 5, and value 1 sets 2 and then 1. The assert on the second pass shows that
        // the wrong position did not count.
        foreach (int index in new[] { value == 1 ? 2 : value - 1, value })
        {
            Assert.Equal(before, doer.myCurrentInstruction);
            if (dial != null)
            {
                dial.currentIndex = index;
                dial.OnRemotePressUp();
            }
            else
            {
                slider.currentIndex = index;
                slider.OnRemotePressUp();
            }
        }
    }

    /// <summary>
    /// Both relays are built from the same modules, the partner generating first and the master
    /// inside AsMaster. Each side then obeys the instruction on the other side's display, one round
    /// per instruction, until both report completion.
    /// </summary>
    [Fact]
    public void InstructionRelay_EachSideReadsThePartnersNextInstruction_AndBothFinish()
    {
        game.IsMultiplayerSession = true;
        GameObject[] modules = RelayModules();
        PuzzleInstructionRelay partner = Relay("RelayPartner", modules);
        PuzzleInstructionRelay master = Relay("RelayMaster", modules);
        // The turn is played on both clients (the FSM's RPC).
        Action turn = () =>
        {
            // Either side's OnControllerTrigger updates both sides in the same order, in the way
            // an RPC sent to all clients would.
            foreach (PuzzleInstructionRelay side in new[] { master, partner })
            {
                side.PlayFeedbackAnimation();
                side.UpdateDisplayWithNewInstruction();
            }
        };
        // The same handlers are wired on both sides, so the flow does not depend on which side
        // raises the event.
        Fsm(master.gameObject, ("OnNewPuzzleResult", master.UpdateDisplayWithNewInstruction), ("OnControllerTrigger", turn));
        Fsm(partner.gameObject, ("OnNewPuzzleResult", partner.UpdateDisplayWithNewInstruction), ("OnControllerTrigger", turn));

        partner.GenerateResult();
        AsMaster(master.GenerateResult);

        // The side that generated inside AsMaster is LocalIsMaster; the other side sees the
        // opponent as master.
        Assert.Equal(PuzzleControls.LocalIsMaster, master.puzzleControls);
        Assert.Equal(PuzzleControls.OpponentIsMaster, partner.puzzleControls);
        // Each side shows only one of the two panels: the master keeps panel 1 and the partner
        // keeps panel 2.
        Assert.False(master.puzzleModules2Parent.gameObject.activeSelf);
        Assert.False(partner.puzzleModules1Parent.gameObject.activeSelf);
        // Same seed: the same two panels of four modules, every name used once, from the level's list.
        string[] names = master.GetComponentsInChildren<InstructionRelayModule>(true).Select(m => m.moduleName).ToArray();
        // Eight distinct names, four per panel; the true flag includes the hidden panel's modules.
        Assert.Equal(8, names.Distinct().Count());
        Assert.All(names, n => Assert.Contains(n, PuzzleInstructionRelay.InstructionRelayModulesNameListElectric));
        Assert.Equal(names, partner.GetComponentsInChildren<InstructionRelayModule>(true).Select(m => m.moduleName));
        Assert.Equal(master.totalOfInstructions, partner.totalOfInstructions);
        // Both sides hold the same instruction total, between 3 and 4, for the loop below.
        Assert.InRange(master.totalOfInstructions, 3, 4);
        // Only the master reads first.
        Assert.Equal("", partner.IntructionPanelText.text ?? "");
        // The master's first instruction names a module on the partner's visible panel, so the
        // partner is the first to act.
        Assert.Contains(partner.puzzleModules2Parent.GetComponentsInChildren<InstructionRelayModule>(), m => master.IntructionPanelText.text.Contains(m.moduleName));

        // Each round the partner obeys the master's display, which moves the partner's count on
        // and puts an instruction for the master's panel on the partner's display; the master then
        // obeys that.
        for (int round = 0; round < master.totalOfInstructions; round++)
        {
            Assert.False(master.puzzleCompleted);
            Obey(partner, partner.puzzleModules2Parent, master.IntructionPanelText.text);
            Assert.Equal(round + 1, partner.myCurrentInstruction);
            Assert.Contains(master.puzzleModules1Parent.GetComponentsInChildren<InstructionRelayModule>(), m => partner.IntructionPanelText.text.Contains(m.moduleName));
            Obey(master, master.puzzleModules1Parent, partner.IntructionPanelText.text);
            Assert.Equal(round + 1, master.myCurrentInstruction);
        }

        // After the last round both sides are complete and both displays show the same completion
        // text.
        Assert.True(master.puzzleCompleted);
        Assert.True(partner.puzzleCompleted);
        Assert.Equal("COMPLETED", master.IntructionPanelText.text);
        Assert.Equal("COMPLETED", partner.IntructionPanelText.text);
    }

    // ------------------------------------------------------------------ jigsaw

    private PuzzleJigsaw Jigsaw(string name)
    {
        // The picture list holds one material, so the puzzle has only one picture to choose from.
        GameObject root = Make(name);
        PuzzleJigsaw jigsaw = root.AddComponent<PuzzleJigsaw>();
        jigsaw.materialPicturesList.Add(Mat("Picture"));
        jigsaw.jigsawPictureParent = Make("Frame", root);
        // Four pieces in a row, 0.5 apart at height 1, each tilted -90 degrees about x; the tests
        // take these positions and this rotation as each piece's home in the frame.
        for (int i = 0; i < 4; i++)
        {
            GameObject piece = Make("Piece" + i, jigsaw.jigsawPictureParent);
            piece.transform.position = new Vector3(i * 0.5f, 1f, 0f);
            piece.transform.rotation = Quaternion.Euler(-90f, 0f, 0f);
            piece.AddComponent<MeshRenderer>();
            piece.AddComponent<PhotonView>();
            // The piece's look-at behaviour is off, which keeps its rotation under the puzzle's
            // control.
            piece.AddComponent<LookAtCamera>().isLacActive = false;
            piece.AddComponent<SnapListener>().masterPuzzle = root;
            piece.AddComponent<PickupProperty>();
            piece.AddComponent<PMClickableProperty>();
            piece.AddComponent<InteractableObject>();
        }
        // Two stack positions on the board at (0,0,2) and (1,0,2), where AssertOnStacks expects
        // the shuffled pieces to land.
        jigsaw.jigsawBoard = Make("Board", root);
        for (int s = 0; s < 2; s++)
        {
            Add<JigsawStackPosition>("Stack" + s, jigsaw.jigsawBoard).transform.position = new Vector3(s, 0f, 2f);
        }
        // The reset button sits under a Lever object, so the lever's rotation is read through the
        // button's parent.
        jigsaw.resetButton = Add<PuzzleInteractableButton>("ResetButton", Make("Lever", root));
        // Removes this jigsaw's OnPlayersFinishedLoadingLevel from the singleton's
        // OnPlayersLoadedLevel after the test, so a later test's load event does not reach this
        // destroyed jigsaw.
        cleanUp.Add(() => game.OnPlayersLoadedLevel -= jigsaw.OnPlayersFinishedLoadingLevel);
        return jigsaw;
    }

    /// <summary>
    /// Expects all four pieces spread over the stacks, at most three per stack, each raised 0.004
    /// per stack level (level 2 sits 0.008 above its stack), and each turned a whole number of
    /// quarter turns about the frame's axis from the home tilt.
    /// </summary>
    private static void AssertOnStacks(PuzzleJigsaw jigsaw)
    {
        JigsawStackPosition[] stacks = jigsaw.jigsawBoard.GetComponentsInChildren<JigsawStackPosition>();
        Assert.Equal(4, stacks.Sum(s => s.stackList.Count));
        foreach (JigsawStackPosition stack in stacks)
        {
            // Two stacks holding four pieces at most three deep means that no stack can take all
            // of them.
            Assert.InRange(stack.stackList.Count, 0, 3);
            for (int level = 0; level < stack.stackList.Count; level++)
            {
                Transform piece = stack.stackList[level].transform;
                Assert.True(Vector3.Distance(stack.transform.position + new Vector3(0f, 0.004f * level, 0f), piece.position) < 1e-4f);
                float turn = piece.GetComponent<LookAtCamera>().zPlusRotation;
                Assert.Equal(0f, turn % 90f);
                Assert.True(Quaternion.Angle(Quaternion.Euler(-90f, turn, 0f), piece.rotation) < 0.1f);
            }
        }
    }

    /// <summary>
    /// The master places pieces and the partner turns them. The FSM handlers carry view ids, snaps
    /// and turns between the two instances, and the lever's reset shuffles the pieces back onto the
    /// stacks.
    /// </summary>
    [Fact]
    public void Jigsaw_MasterSnapsPieces_PartnerTurnsThem_CompletedWhenAllInPlace_LeverReshuffles()
    {
        game.IsMultiplayerSession = true;
        PuzzleJigsaw partner = Jigsaw("JigsawPartner");
        PuzzleJigsaw master = Jigsaw("JigsawMaster");
        // What the FSMs carry between the players (the view ids go to both, as an RPC to all).
        Fsm(master.gameObject,
            ("OnNewPuzzleResult", () =>
            {
                // The master's view ids are applied to both sides, in the way an RPC sent to all
                // would be, so both sides map ids to the same pieces.
                master.SetJigsawPiecesViewID(master.jigsawPiecesViewIDList);
                partner.SetJigsawPiecesViewID(master.jigsawPiecesViewIDList);
            }),
            ("OnSnapPieceToFrame", () => partner.OnEnablePieceRotation(master.snapedViewIDPiece)),
            ("OnPlayLeverAnimation", master.PlayLeverAnimation));
        // A turn the partner asks for is applied on both sides, so the two frames keep the same
        // rotations.
        Fsm(partner.gameObject, ("OnRotatePieceOnFrame", () =>
        {
            master.RotatePiece(partner.rotateViewIDPiece);
            partner.RotatePiece(partner.rotateViewIDPiece);
        }));
        // One frame runs first, so the home positions and rotation are read after the pieces' own
        // setup.
        EngineHost.Frame();
        Transform[] pieces = master.jigsawPictureParent.GetComponentsInChildren<Transform>().Where(t => t.name.StartsWith("Piece")).ToArray();
        Transform[] partnerPieces = partner.jigsawPictureParent.GetComponentsInChildren<Transform>().Where(t => t.name.StartsWith("Piece")).ToArray();
        Vector3[] homes = pieces.Select(p => p.position).ToArray();
        Quaternion home = pieces[0].rotation;

        // Generated only once every player has loaded the level.
        master.GenerateResult();
        // A result generated before the players have loaded leaves every piece where it was.
        Assert.Equal(homes, pieces.Select(p => p.position));
        partner.OnPlayersFinishedLoadingLevel();
        // The partner handles the loaded-level call as a normal client and the master inside
        // AsMaster; afterwards both sides show the same shuffle.
        AsMaster(master.OnPlayersFinishedLoadingLevel);

        AssertOnStacks(master);
        Assert.Equal(pieces.Select(p => p.position), partnerPieces.Select(p => p.position));
        // Four distinct non-zero view ids, the same on both sides, let the id strings sent by the
        // FSMs name the same piece on either client.
        Assert.Equal(4, pieces.Select(p => p.GetComponent<PhotonView>().viewID).Where(id => id != 0).Distinct().Count());
        Assert.Equal(pieces.Select(p => p.GetComponent<PhotonView>().viewID), partnerPieces.Select(p => p.GetComponent<PhotonView>().viewID));
        // The master's pieces can only be picked up and the partner's can only be clicked, which
        // splits placing from turning between the players.
        Assert.All(pieces, p => Assert.Equal(new[] { typeof(PickupProperty) }, p.GetComponent<InteractableObject>().Properties.Select(x => x.GetType())));
        Assert.All(partnerPieces, p => Assert.Equal(new[] { typeof(PMClickableProperty) }, p.GetComponent<InteractableObject>().Properties.Select(x => x.GetType())));

        Transform hand = Make("Hand").transform;
        for (int i = 0; i < pieces.Length; i++)
        {
            Assert.False(master.isPuzzleCompleted);
            // The partner can't turn a piece that is not in the frame.
            int turned = heard.Count;
            partnerPieces[i].GetComponent<InteractableObject>().OnRemotePressDown(out bool _);
            Assert.Equal(turned, heard.Count);

            InteractableObject grab = pieces[i].GetComponent<InteractableObject>();
            grab.OnRemotePressDown(out bool _);
            // The hand grabs one unit in front of the piece and is then moved to just off the
            // piece's home (0.03 along x, one unit out along -z); releasing there snaps the piece
            // exactly onto home.
            hand.position = pieces[i].position - Vector3.forward;
            grab.OnRemoteOrientation(out bool _, hand);
            hand.position = homes[i] + new Vector3(0.03f, 0f, -1f);
            grab.OnRemoteOrientation(out bool _, hand);
            grab.OnRemotePressUp(out bool _);
            Assert.Equal(homes[i], pieces[i].position);
            // The snap reaches the partner through OnSnapPieceToFrame, which marks the partner's
            // copy of the piece as snapped.
            Assert.True(partnerPieces[i].GetComponent<SnapListener>().snapedPiece);

            // The partner clicks until the piece is within a degree of home; four quarter turns
            // cover every start, so a fifth click fails the test.
            for (int turns = 0; Quaternion.Angle(home, pieces[i].rotation) > 1f; turns++)
            {
                Assert.True(turns < 4);
                partnerPieces[i].GetComponent<InteractableObject>().OnRemotePressDown(out bool _);
            }
            Assert.True(Quaternion.Angle(home, partnerPieces[i].rotation) < 1f);
        }
        Assert.True(master.isPuzzleCompleted);

        // The lever's rotation is stored before the reset; after a few frames the lever-animation
        // event must have fired and the lever must have moved more than a degree.
        Quaternion lever = master.resetButton.transform.parent.rotation;
        master.resetButton.OnClick();
        AssertOnStacks(master);
        EngineHost.Frames(5);
        Assert.Contains("JigsawMaster:OnPlayLeverAnimation", heard);
        Assert.True(Quaternion.Angle(lever, master.resetButton.transform.parent.rotation) > 1f);
    }

    /// <summary>
    /// The frame is turned 90 degrees to face a side wall and tilted back by 10 degrees. Only one
    /// instance is used, and the snap and turn calls are made on it directly to show that home
    /// detection works in that pose.
    /// </summary>
    [Fact]
    public void Jigsaw_OnAFrameLeaningBackOnASideWall_PiecesTurnedHome_Complete()
    {
        game.IsMultiplayerSession = true;
        PuzzleJigsaw jigsaw = Jigsaw("JigsawLeaning");
        jigsaw.jigsawPictureParent.transform.rotation = Quaternion.Euler(10f, 90f, 0f);
        EngineHost.Frame();
        Transform[] pieces = jigsaw.jigsawPictureParent.GetComponentsInChildren<Transform>().Where(t => t.name.StartsWith("Piece")).ToArray();
        Vector3[] homes = pieces.Select(p => p.position).ToArray();
        Quaternion home = pieces[0].rotation;
        AsMaster(jigsaw.OnPlayersFinishedLoadingLevel);
        // No FSM passes view ids on in this test, so they are applied by hand before the snaps are
        // sent.
        jigsaw.SetJigsawPiecesViewID(jigsaw.jigsawPiecesViewIDList);

        for (int i = 0; i < pieces.Length; i++)
        {
            string id = pieces[i].GetComponent<PhotonView>().viewID.ToString();
            pieces[i].position = homes[i];
            // The snap message is the piece's view id followed by "=true".
            jigsaw.OnSnapObject(id + "=true");
            for (int turns = 0; Quaternion.Angle(home, pieces[i].rotation) > 1f; turns++)
            {
                Assert.True(turns < 4);
                jigsaw.RotatePiece(id);
            }
        }
        Assert.True(jigsaw.isPuzzleCompleted);
    }

    // ------------------------------------------------------------------ lights

    private PuzzleLights Lights(bool singlePlayer, params int[] mapping)
    {
        // Six bulbs in a row at x = 0..5, height 2; the broken-bulb asset starts hidden and is
        // shown only when a bulb is broken.
        GameObject root = Make("PuzzleLights");
        PuzzleLights lights = root.AddComponent<PuzzleLights>();
        lights.Lights = Make("Lights", root);
        lights.lightsScript = lights.Lights.AddComponent<LightsLogic>();
        for (int i = 0; i < 6; i++)
        {
            lights.lightsScript.lights[i] = Add<RedLight>("Bulb" + i, lights.Lights).gameObject;
            lights.lightsScript.lights[i].transform.position = new Vector3(i, 2f, 0f);
        }
        lights.BrokenLightAsset = Make("BrokenBulb", root);
        lights.BrokenLightAsset.SetActive(false);
        lights.Switches = Make("Switches", root);
        lights.switches = new GameObject[6];
        for (int i = 0; i < 6; i++)
        {
            // Each switch has its own Plate parent, because the multiplayer test reads which
            // plates are active to see which switches a player got.
            GameObject s = Make("Switch" + i, Make("Plate" + i, lights.Switches));
            SwitchContainer container = s.AddComponent<SwitchContainer>();
            container.onLight = Make("On", s);
            // A switch starts with its Off light shown and its On light hidden.
            container.onLight.SetActive(false);
            container.offLight = Make("Off", s);
            SwitchInteraction click = s.AddComponent<SwitchInteraction>();
            click.switchNumber = i;
            click.SwitchPanel = lights;
            lights.switches[i] = s;
        }
        LightsMapping map = ScriptableObject.CreateInstance<LightsMapping>();
        map.Mapping = mapping;
        // One easy setting, for either single or multiplayer, that holds this one mapping; the
        // mapping integers are used as given.
        lights.difficultySettings = new PuzzleDifficultySettings[] { Build.Settings<PuzzleLightsDifficultySettings>(DifficultyType.Easy, singlePlayer, x => x.Mappings.Add(map)) };
        return lights;
    }

    /// <summary>
    /// Each mapping entry has one bit set, so a switch lights only its own bulb and 63 means all
    /// six are lit. The eight clicks in the test (two on switch 0, then one on each switch) give
    /// eight CallUpdateLights events.
    /// </summary>
    [Fact]
    public void Lights_SwitchTogglesItsLights_SolvedWhenAllSixAreOn()
    {
        PuzzleLights lights = Lights(true, 1, 2, 4, 8, 16, 32);
        Fsm(lights.Switches, ("CallUpdateLights", null));
        Fsm(lights.Lights, ("PuzzleLightsInteracted", null));
        lights.ConfigureDifficulty(DifficultyType.Easy);
        lights.GenerateResult();
        SwitchInteraction[] switches = lights.switches.Select(s => s.GetComponent<SwitchInteraction>()).ToArray();
        SwitchContainer first = lights.switches[0].GetComponent<SwitchContainer>();

        switches[0].OnClick();
        Assert.Equal(1, lights.eventData.Count(c => c == '1'));
        // eventData is LightStates written in binary and padded to six characters, one character
        // per light.
        Assert.Equal(Convert.ToString(lights.LightStates, 2).PadLeft(6, '0'), lights.eventData);
        Assert.Equal(SwitchContainer.SwitchStates.on, first.switchState);
        Assert.True(first.onLight.activeSelf && !first.offLight.activeSelf);
        switches[0].OnClick();
        Assert.Equal(0, lights.LightStates);
        Assert.Equal("000000", lights.eventData);
        Assert.Equal(SwitchContainer.SwitchStates.off, first.switchState);
        Assert.True(!first.onLight.activeSelf && first.offLight.activeSelf);

        // The settings' mapping (one light each) is used, not the built-in fallback.
        for (int i = 0; i < 6; i++)
        {
            Assert.False(lights.isPuzzleOver);
            switches[i].OnClick();
        }
        Assert.Equal(63, lights.LightStates);
        Assert.True(lights.isPuzzleOver);
        // The Lights FSM's event fired once over all eight clicks.
        Assert.Equal(8, heard.Count(h => h == "Switches:CallUpdateLights"));
        Assert.Equal(1, heard.Count(h => h == "Lights:PuzzleLightsInteracted"));
    }

    /// <summary>
    /// At the Progress2 stage the master sees only the first three switch plates. Exactly one bulb
    /// is marked broken: it is hidden and the broken-bulb asset is moved to its place.
    /// </summary>
    [Fact]
    public void Lights_MultiplayerLastStage_MasterGetsHalfTheSwitchesAndABrokenLight()
    {
        game.IsMultiplayerSession = true;
        PuzzleLights lights = Lights(false, 6, 56, 7, 13, 48, 28);
        lights.levelStage = LevelStateTag.Progress2;
        lights.ConfigureDifficulty(DifficultyType.Easy);
        AsMaster(lights.GenerateResult);

        Assert.Equal(new[] { true, true, true, false, false, false }, lights.switches.Select(s => s.transform.parent.gameObject.activeSelf));
        RedLight broken = Assert.Single(lights.lightsScript.lights.Select(l => l.GetComponent<RedLight>()), l => l.isBroken);
        Assert.Same(broken.gameObject, lights.brokenLight);
        Assert.False(broken.gameObject.activeSelf);
        Assert.True(lights.BrokenLightAsset.activeSelf);
        Assert.Equal(broken.transform.position, lights.BrokenLightAsset.transform.position);
    }

    // ------------------------------------------------------------------ holiday fraction dials

    private GameObject DialLabels(string name, GameObject dial, int count)
    {
        // The labels are placed round a circle of radius 0.1 about the dial, going clockwise from
        // the top: with count 4 the angles are 90, 0, -90 and -180 degrees (top, right, bottom,
        // left).
        GameObject group = Make(name, dial.transform.parent.gameObject);
        group.transform.position = dial.transform.position;
        for (int i = 0; i < count; i++)
        {
            float angle = (90f - i * 360f / count) * Mathf.Deg2Rad;
            Add<TextMesh>("Label" + i, group).transform.localPosition = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0f) * 0.1f;
        }
        // Hidden at build time; the test expects the 4-label or 6-label group to be shown to match
        // the dial's value count.
        group.SetActive(false);
        return group;
    }

    private PuzzleOfficeXmas Xmas(XmasControllerHelper[] helperOut = null)
    {
        // Both dissolve effects are off, so start and end take no extra time in the timed asserts.
        GameObject root = Make("PuzzleOfficeXmas");
        PuzzleOfficeXmas xmas = root.AddComponent<PuzzleOfficeXmas>();
        xmas.startPuzzleWithDissolveEffect = false;
        xmas.endPuzzleWithDissolveEffect = false;
        xmas.standaloneSlides = new List<XmasSlide>();

        XmasTreeHelper tree = Add<XmasTreeHelper>("Tree", root);
        // One light per tree group; the test later reads dials' treeLights, which it never sets
        // itself.
        foreach (List<MeshRenderer> lights in new[] { tree.gingerbreadLights, tree.penguinLights, tree.santaLights, tree.sombreroLights, tree.megalodonLights })
        {
            lights.Add(Add<MeshRenderer>("TreeLight", tree.gameObject));
        }
        XmasControllerHelper controller = Add<XmasControllerHelper>("Controller", root);
        controller.Focusable = controller.gameObject.AddComponent<FocusableProperty>();
        controller.FocusableBoxCollider = controller.gameObject.AddComponent<BoxCollider>();
        controller.controllerLightOnMaterial = Mat("ControllerOn");
        controller.controllerLightOffMaterial = Mat("ControllerOff");
        controller.treeLightOnMaterial = Mat("TreeOn");
        controller.treeLightOffMaterial = Mat("TreeOff");
        XmasProjectorHelper projector = Add<XmasProjectorHelper>("Projector", root);
        projector.previousButton = Add<ClickableButton>("Previous", projector.gameObject);
        projector.nextButton = Add<ClickableButton>("Next", projector.gameObject);
        XmasProjectorScreen screen = Add<XmasProjectorScreen>("Screen", root);
        screen.easySlides = new List<XmasSlide>();
        screen.mediumSlides = new List<XmasSlide>();
        screen.hardSlides = new List<XmasSlide>();
        // Five inactive easy slides, one per dial fraction; each has a text mesh for the fraction
        // and a quad for its symbol.
        for (int i = 0; i < 5; i++)
        {
            XmasSlide slide = Add<XmasSlide>("Slide" + i, screen.gameObject);
            slide.projectorScreenMaterial = Mat("Screen");
            slide.fractionTextMesh = Add<TextMesh>("Fraction", slide.gameObject);
            slide.fractionTextMesh.gameObject.AddComponent<MeshRenderer>().sharedMaterial = Mat("Text");
            slide.symbolMeshFilter = Add<MeshFilter>("Symbol", slide.gameObject);
            slide.symbolMeshFilter.mesh = Quad();
            slide.symbolMeshFilter.gameObject.AddComponent<MeshRenderer>();
            slide.gameObject.SetActive(false);
            screen.easySlides.Add(slide);
        }
        // These members are set by name through Set rather than assigned; the exclusion tag lists
        // are empty.
        xmas.Set("treeHelper", tree);
        xmas.Set("controllerHelper", controller);
        xmas.Set("projectorHelper", projector);
        xmas.Set("projectorScreenHelper", screen);
        xmas.Set("treePuzzleExclusionTags", new Puzzles[0]);
        xmas.Set("treeSurfaceExclusionTags", new PuzzleSurfaces[0]);
        xmas.Set("projectorPuzzleExclusionTags", new Puzzles[0]);
        xmas.Set("projectorSurfaceExclusionTags", new PuzzleSurfaces[0]);

        // Five dials at x = 0..4, each with numerator and denominator touch dials, the numerator
        // 0.2 above, and label groups for 4 and 6 values.
        xmas.runtimeDials = new List<RuntimeDial>();
        for (int d = 0; d < 5; d++)
        {
            RuntimeDial dial = Add<RuntimeDial>("Dial" + d, root);
            dial.transform.position = new Vector3(d, 1f, 0f);
            dial.controllerHelper = controller;
            dial.numeratorDial = Add<TouchSwipeInCircleProperty>("Numerator", dial.gameObject).gameObject;
            dial.numeratorDial.transform.localPosition = new Vector3(0f, 0.2f, 0f);
            dial.denominatorDial = Add<TouchSwipeInCircleProperty>("Denominator", dial.gameObject).gameObject;
            dial.numerator4Dials = DialLabels("Numbers4", dial.numeratorDial, 4);
            dial.numerator6Dials = DialLabels("Numbers6", dial.numeratorDial, 6);
            dial.denominator4Dials = DialLabels("Denominators4", dial.denominatorDial, 4);
            dial.denominator6Dials = DialLabels("Denominators6", dial.denominatorDial, 6);
            dial.controllerLight = Add<MeshRenderer>("Light", dial.gameObject);
            dial.controllerLight.gameObject.AddComponent<MeshFilter>().sharedMesh = Quad();
            xmas.runtimeDials.Add(dial);
        }

        // The single-player flag is read from the game here, so tests must set
        // IsMultiplayerSession before calling Xmas.
        PuzzleOfficeXmasDifficultySettings settings = Build.Settings<PuzzleOfficeXmasDifficultySettings>(DifficultyType.Easy, !game.IsMultiplayerSession);
        // Multipliers 2 and 3 scale each fraction on its dial; all five dials are used, with five
        // slides and no party slides.
        settings.multipliers = new[] { 2, 3 };
        settings.symbolToLock = PuzzleOfficeXmasDifficultySettings.SymbolToLock.None;
        settings.dialNumbers = PuzzleOfficeXmasDifficultySettings.DialNumbers.Random;
        settings.useAllDials = true;
        settings.nbSlides = 5;
        settings.percentageOfPartySlides = 0f;
        xmas.difficultySettings = new PuzzleDifficultySettings[] { settings };
        return xmas;
    }

    /// <summary>
    /// Maps an angle to a touchpad point in 0..1 on a circle of radius 0.4 round the centre; Pad(0)
    /// is (0.9, 0.5), and negative angles raise y, for example Pad(-31) is about (0.843, 0.706).
    /// </summary>
    private static Vector2 Pad(float degrees)
    {
        float r = degrees * Mathf.Deg2Rad;
        return new Vector2(0.5f + 0.4f * Mathf.Cos(r), 0.5f - 0.4f * Mathf.Sin(r));
    }

    /// <summary>A clockwise swipe round the touchpad, one step per 31 degrees, then the finger lifts.</summary>
    private static void Swipe(GameObject dial, int steps)
    {
        // Touch-down is at 0 degrees, followed by steps + 1 deltas from 0 to -31 * steps degrees
        // and a lift at the last point; with 0 steps the finger is pressed and lifted in place.
        TouchSwipeInCircleProperty pad = dial.GetComponent<TouchSwipeInCircleProperty>();
        pad.OnRemoteTouchDown(Pad(0f), null);
        for (int k = 0; k <= steps; k++)
        {
            pad.OnRemoteTouchDelta(Pad(-31f * k), null);
        }
        pad.OnRemoteTouchUp(Pad(-31f * steps), null);
    }

    /// <summary>
    /// Each dial is swiped forward by the distance from its current index to its solution, modulo
    /// the value count: with 6 values, current 4 and solution 1, that is (1 - 4 + 6) % 6 = 3 steps.
    /// </summary>
    private static void SolveBySwipes(RuntimeDial dial)
    {
        int n = dial.fractionValues.Count;
        Swipe(dial.numeratorDial, (dial.solutionNumeratorIndex - dial.currentNumeratorIndex + n) % n);
        // A right numerator alone must leave the dial unsolved.
        Assert.False(dial.IsSolved());
        Swipe(dial.denominatorDial, (dial.solutionDenumeratorIndex - dial.currentDenumeratorIndex + n) % n);
        Assert.True(dial.IsSolved());
    }

    /// <summary>
    /// The five dials take five distinct fractions, and each is shown on a slide. After four dials
    /// are solved nothing ends; the fifth ends the puzzle once its lights have blinked, and
    /// releasing it again during the blink delays the end.
    /// </summary>
    [Fact]
    public void OfficeXmas_FiveFractionsOnDialsAndSlides_SwipedToSolution_EndsAfterAllBlink()
    {
        PuzzleOfficeXmas xmas = Xmas();
        List<RuntimeDial> dials = xmas.runtimeDials;
        XmasControllerHelper controller = xmas.GetComponentInChildren<XmasControllerHelper>();
        XmasProjectorHelper projector = xmas.GetComponentInChildren<XmasProjectorHelper>();
        List<XmasSlide> slides = xmas.GetComponentInChildren<XmasProjectorScreen>().easySlides;
        int completed = 0;
        xmas.OnPuzzleCompleted += p => completed++;

        xmas.ConfigureDifficulty(DifficultyType.Easy);
        xmas.GenerateResult();
        xmas.StartPuzzle();

        // Five distinct proper fractions from 1..4 (1/2 1/3 2/3 1/4 3/4), each scaled on its dial.
        string[] fractions = dials.Select(d => (int)d.originalFraction.x + "/" + (int)d.originalFraction.y).ToArray();
        // Sorted as strings, the five fractions are all the proper fractions whose parts lie in
        // 1..4.
        Assert.Equal(new[] { "1/2", "1/3", "1/4", "2/3", "3/4" }, fractions.OrderBy(f => f));
        Assert.Equal(fractions.OrderBy(f => f), slides.Select(s => s.fractionTextMesh.text).OrderBy(f => f));
        foreach (RuntimeDial dial in dials)
        {
            Assert.Contains(dial.fractionValues.Count, new[] { 4, 6 });
            // The values picked at the solution indices rebuild the original fraction times the
            // dial's multiplier; for example, 2/3 with multiplier 3 needs numerator 6 and
            // denominator 9.
            Assert.Equal(dial.originalFraction * dial.multiplier, new Vector2(dial.fractionValues[dial.solutionNumeratorIndex].x, dial.fractionValues[dial.solutionDenumeratorIndex].y));
            GameObject numbers = dial.fractionValues.Count == 4 ? dial.numerator4Dials : dial.numerator6Dials;
            Assert.True(numbers.activeSelf);
            // The active label group shows each value's numerator as two digits, for example "06".
            Assert.Equal(dial.fractionValues.Select(v => ((int)v.x).ToString("00")), numbers.GetComponentsInChildren<TextMesh>().Select(t => t.text));
            Assert.False(dial.IsSolved());
        }

        // The projector's buttons step through the deck, one slide shown at a time.
        XmasSlide shown = Assert.Single(slides, s => s.gameObject.activeSelf);
        HashSet<XmasSlide> seen = new HashSet<XmasSlide>();
        // Pressing Next once per slide shows every slide exactly once and wraps back to the first
        // one shown; Next followed by Previous returns to it as well.
        for (int i = 0; i < slides.Count; i++)
        {
            projector.nextButton.OnRemotePressDown();
            seen.Add(Assert.Single(slides, s => s.gameObject.activeSelf));
        }
        Assert.Equal(slides.Count, seen.Count);
        Assert.Same(shown, Assert.Single(slides, s => s.gameObject.activeSelf));
        projector.nextButton.OnRemotePressDown();
        projector.previousButton.OnRemotePressDown();
        Assert.Same(shown, Assert.Single(slides, s => s.gameObject.activeSelf));

        // Focusing the controller turns its box collider off.
        Assert.True(controller.FocusableBoxCollider.enabled);
        controller.Focusable.OnRemotePressDown();
        Assert.False(controller.FocusableBoxCollider.enabled);

        // Four dials are solved, then three seconds pass with no completion while the solved
        // dial's controller and tree lights use the on materials.
        for (int d = 0; d < 4; d++)
        {
            SolveBySwipes(dials[d]);
        }
        EngineHost.RunSeconds(3f);
        Assert.Equal(0, completed);
        Assert.Same(controller.controllerLightOnMaterial, dials[0].controllerLight.sharedMaterial);
        Assert.Same(controller.treeLightOnMaterial, dials[0].treeLights[0].sharedMaterial);

        SolveBySwipes(dials[4]);
        // Released again while its lights still blink: the blink starts over, the puzzle ends once.
        Swipe(dials[4].denominatorDial, 0);
        EngineHost.RunSeconds(1.5f);
        Assert.Equal(0, completed);
        EngineHost.RunSeconds(1f);
        Assert.Equal(1, completed);
        // After the end the controller's box collider is enabled again.
        Assert.True(controller.FocusableBoxCollider.enabled);
    }

    /// <summary>
    /// Under AsMaster the result, the level-loaded call and one frame place the tree and projector
    /// on the two free nodes. The screen goes to the projector node's linked point, and a network
    /// view object carrying the proxy is created under the puzzle.
    /// </summary>
    [Fact]
    public void OfficeXmas_Multiplayer_PlacesTreeAndProjectorOnFreeNodes_MasterSpawnsTheNetworkView()
    {
        game.IsMultiplayerSession = true;
        PuzzleOfficeXmas xmas = Xmas();
        xmas.pManager = level.Manager;
        // The view prefab is built as an asset with this name, and the test expects an object with
        // its proxy under the puzzle afterwards.
        GameObject viewPrefab = Build.Asset("PuzzleOfficeXmasPhotonView");
        viewPrefab.AddComponent<PhotonView>();
        viewPrefab.AddComponent<PuzzleOfficeXmasPhotonViewProxy>();
        PuzzlePositionNode[] nodes = new PuzzlePositionNode[2];
        for (int i = 0; i < 2; i++)
        {
            nodes[i] = level.Node();
            // The nodes are turned 0 and 90 degrees, and each linked point sits 2 up and 1 forward
            // from its node.
            nodes[i].transform.rotation = Quaternion.Euler(0f, 90f * i, 0f);
            nodes[i].optionalLinkedPosition = Make("Wall" + i, nodes[i].gameObject).transform;
            nodes[i].optionalLinkedPosition.localPosition = new Vector3(0f, 2f, 1f);
        }

        xmas.ConfigureDifficulty(DifficultyType.Easy);
        AsMaster(() =>
        {
            xmas.GenerateResult();
            game.LevelLoaded();
            EngineHost.Frame();
        });

        Assert.Equal(PuzzleControls.Player1, xmas.puzzleControls);
        Assert.All(nodes, n => Assert.False(n.isAvailable));
        Transform tree = xmas.GetComponentInChildren<XmasTreeHelper>().transform;
        Transform projector = xmas.GetComponentInChildren<XmasProjectorHelper>().transform;
        // The positions are compared in ascending x, which requires level.Node to hand out nodes
        // in ascending x.
        Assert.Equal(new[] { tree.position, projector.position }.OrderBy(p => p.x), nodes.Select(n => n.transform.position));
        PuzzlePositionNode projectorNode = nodes.First(n => n.transform.position == projector.position);
        Assert.Equal(projectorNode.optionalLinkedPosition.position, xmas.GetComponentInChildren<XmasProjectorScreen>().transform.position);
        Assert.NotNull(xmas.photonView);
        Assert.Same(xmas.transform, xmas.photonView.transform.parent);
        Assert.NotNull(xmas.photonView.GetComponent<PuzzleOfficeXmasPhotonViewProxy>());
    }

    [Fact]
    public void OfficeXmasSettings_InvalidRange_IsLoggedNotThrown()
    {
        // A range whose inclusive minimum 6 lies above its exclusive maximum 3 must produce a
        // warning in the level's log.
        PuzzleOfficeXmasDifficultySettings settings = ScriptableObject.CreateInstance<PuzzleOfficeXmasDifficultySettings>();
        settings.name = "Broken";
        settings.multipliers = new[] { 2 };
        settings.minFractionElementInclusive = 6;
        settings.maxFractionElementExclusive = 3;
        // OnValidate is non-public, so it is called through reflection; an exception thrown inside
        // would surface as TargetInvocationException and fail the test.
        typeof(PuzzleOfficeXmasDifficultySettings).GetMethod("OnValidate", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(settings, null);
        Assert.Contains("[Warning] Invalid range 6-3 for fraction elements in Broken", level.Log);
    }

    /// <summary>
    /// A projector without the puzzle steps through its own three slides, which share one screen
    /// material. A tree light is off at start, flashes while trying, and then settles on its on or
    /// off glow.
    /// </summary>
    [Fact]
    public void XmasDecor_StandaloneProjectorCyclesItsSlidesOnTheScreen_TreeLightFlickersThenSettles()
    {
        XmasProjectorHelper projector = Add<XmasProjectorHelper>("Projector", null);
        projector.previousButton = Add<ClickableButton>("Previous", projector.gameObject);
        projector.nextButton = Add<ClickableButton>("Next", projector.gameObject);
        XmasProjectorScreen screen = Add<XmasProjectorScreen>("Screen", null);
        Material display = Mat("Screen");
        screen.easySlides = Enumerable.Range(0, 3).Select(i =>
        {
            XmasSlide slide = Add<XmasSlide>("Slide" + i, screen.gameObject);
            slide.isFiller = false;
            slide.projectorScreenMaterial = display;
            // Texture indices 3, 4 and 5 choose tiles on the shared screen material.
            slide.slideIndexForTexture = i + 3;
            slide.gameObject.SetActive(false);
            return slide;
        }).ToList();
        // The standalone projector is given the helper and screen by name; the frame below starts
        // it.
        StandaloneProjector standalone = projector.gameObject.AddComponent<StandaloneProjector>();
        standalone.Set("projectorHelper", projector);
        standalone.Set("projectorScreenHelper", screen);
        MeshRenderer bulb = Add<MeshRenderer>("Bulb", null);
        bulb.sharedMaterial = Mat("Bulb");
        ChrismasTreeLights lights = bulb.gameObject.AddComponent<ChrismasTreeLights>();
        // The emissive intensity is set to 1.5 before the first frame, and the test later expects
        // 1.5 as the settled on glow.
        bulb.sharedMaterial.SetFloat("_EmissiveIntensity", 1.5f);
        EngineHost.Frame();

        // Start shows the first slide; the buttons step and wrap, the screen showing the slide's tile.
        foreach ((ClickableButton press, int shown) in new[] { (null, 0), (projector.nextButton, 1), (projector.previousButton, 0), (projector.previousButton, 2), (projector.nextButton, 0) })
        {
            press?.OnRemotePressDown();
            Assert.Same(screen.easySlides[shown], Assert.Single(screen.easySlides, s => s.gameObject.activeSelf));
            // The expected offset puts texture index t at x = (t % 2) * 0.5 and y = (t / 2) * 0.25
            // with integer division: slide 0 (t = 3) gives (0.5, 0.25), slide 1 gives (0, 0.5),
            // and slide 2 gives (0.5, 0.5).
            Assert.Equal(new Vector2((shown + 3) % 2 * 0.5f, (shown + 3) / 2 * 0.25f), display.mainTextureOffset);
        }

        // Off at start; the FSM's try flashes it, then it settles to its on or off glow.
        Assert.Equal(0f, bulb.sharedMaterial.GetFloat("_EmissiveIntensity"));
        foreach (bool on in new[] { true, false })
        {
            // Each pass sets both flags, checks the flash value of 1 after one frame, and then
            // lets 1.2 seconds pass before checking the settled glow and that Trying has been
            // cleared.
            lights.lightOn = lights.Trying = true;
            EngineHost.Frame();
            Assert.Equal(1f, bulb.sharedMaterial.GetFloat("_EmissiveIntensity"));
            lights.lightOn = on;
            EngineHost.RunSeconds(1.2f);
            Assert.Equal(on ? 1.5f : 0f, bulb.sharedMaterial.GetFloat("_EmissiveIntensity"));
            Assert.False(lights.Trying);
        }
    }

    // ------------------------------------------------------------------ pipes

    [Fact]
    public void Pipes_ValuesGenerated_PanelOpened_ValvesTurned_EndsWhenAllMatch()
    {
        // Four valves and one panel share the board. The board FSM runs CheckIfPuzzleIsCompleted
        // on valve rotation, which raises onPuzzleEnd only when every valve matches its correct
        // value.
        GameObject root = Make("PuzzlePipes");
        PuzzlePipes pipes = root.AddComponent<PuzzlePipes>();
        pipes.PipesandGauges = Make("PipesAndGauges", root);
        pipes.ValvesandPanels = Make("ValvesAndPanels", root);
        ValvesAndPanels board = pipes.ValvesandPanels.AddComponent<ValvesAndPanels>();
        Fsm(pipes.PipesandGauges, ("OnNewPuzzleResult", null));
        Fsm(pipes.ValvesandPanels, ("OnNewPuzzleResult", null), ("onPanelClick", null), ("onValveRotation", board.CheckIfPuzzleIsCompleted), ("onPuzzleEnd", null));
        // Five colours and eight symbols, from which four of each are drawn.
        pipes.poolOfColors = new List<Color> { Color.red, Color.blue, Color.green, Color.yellow, Color.white };
        pipes.poolOfSymbols = Enumerable.Range(0, 8).Select(i => (Texture)new Texture2D(4, 4) { name = "Symbol" + i }).ToList();
        Valve[] valves = new Valve[4];
        for (int i = 0; i < 4; i++)
        {
            valves[i] = Add<Valve>("Valve" + i, pipes.ValvesandPanels);
            valves[i].myValvesAndPanels = board;
            board.valves.Add(valves[i]);
        }
        Panel panel = Add<Panel>("Panel", pipes.ValvesandPanels);
        panel.myValvesAndPanels = board;

        pipes.GenerateResult();
        // GenerateResult sends OnNewPuzzleResult to both FSMs, one time each.
        Assert.Equal(2, heard.Count(h => h.EndsWith(":OnNewPuzzleResult")));
        Assert.Equal(4, pipes.colors.Distinct().Count());
        Assert.Equal(4, pipes.symbols.Select(s => s.name).Distinct().Count());
        Assert.All(pipes.allValues, v => Assert.InRange(v, 1, 10));
        for (int i = 0; i < 4; i++)
        {
            // A valve's correct value is the value paired with its chosen symbol, found by that
            // symbol's index in allSymbols.
            Assert.Equal(pipes.allValues[Array.IndexOf(pipes.allSymbols, pipes.symbols[i])], board.correctValues[i]);
        }

        panel.OnClick();
        Assert.Same(panel.gameObject, board.panelToOpen);
        Assert.Contains("ValvesAndPanels:onPanelClick", heard);
        valves[2].OnClick();
        // The current valve id is the clicked valve's object name.
        Assert.Equal("Valve2", board.GetCurrentValveID());

        for (int i = 0; i < 4; i++)
        {
            // Valve 3 gets correct % 10 + 1, which is always a different value in 1..10 (10
            // becomes 1, and 4 becomes 5), so the puzzle must stay open.
            valves[i].UpdateValue(i == 3 ? board.correctValues[i] % 10 + 1 : board.correctValues[i]);
        }
        // Setting values does not change the selection, so the current value is still valve 2's.
        Assert.Equal(board.correctValues[2], board.GetCurrentValveValue());
        Assert.DoesNotContain("ValvesAndPanels:onPuzzleEnd", heard);
        valves[3].UpdateValue(board.correctValues[3]);
        Assert.Equal(1, heard.Count(h => h == "ValvesAndPanels:onPuzzleEnd"));
    }

    // ------------------------------------------------------------------ flow panels

    private PuzzleFlowPanels FlowPanels()
    {
        // Eight buttons, which the theory below treats as pairs of up and down buttons, one pair
        // per panel.
        GameObject root = Make("PuzzleFlowPanels");
        PuzzleFlowPanels flow = root.AddComponent<PuzzleFlowPanels>();
        flow.buttons = Enumerable.Range(0, 8).Select(i => Make("Button" + i, root)).ToArray();
        return flow;
    }

    [Fact]
    public void FlowPanels_MovedToTheOnlySolution_AllThreeColoursReachTheEnd_AndStayLit()
    {
        PuzzleFlowPanels flow = FlowPanels();
        GameObject root = flow.gameObject;
        Material on = Mat("On"), off = Mat("Off");
        // Each edge light gets its own renderer and material; the returned GameObject is converted
        // to an FsmGameObject for the action fields.
        FsmGameObject Edge(string name)
        {
            MeshRenderer r = Add<MeshRenderer>(name, root);
            r.sharedMaterial = Mat(name);
            return r.gameObject;
        }
        MeshRenderer cylinder = Add<MeshRenderer>("Cylinder", root);
        cylinder.sharedMaterials = Enumerable.Range(0, 5).Select(i => Mat("Cylinder" + i)).ToArray();
        // n debug text objects wrapped in an FsmArray, one per line the action writes.
        FsmArray Texts(int n)
        {
            return new FsmArray { Values = Enumerable.Range(0, n).Select(i => (object)Add<TextMesh>("Debug" + i, root).gameObject).ToArray() };
        }
        // The same lights action instance runs in the draw state and after every move, so the
        // end-light checks reflect each step.
        UpdateFlowPanelLights lightsAction = new UpdateFlowPanelLights
        {
            pinkLightStart = Edge("PinkStart"), pinkLightEnd = Edge("PinkEnd"), blueLightStart = Edge("BlueStart"),
            blueLightEnd = Edge("BlueEnd"), greenLightStart = Edge("GreenStart"), greenLightEnd = Edge("GreenEnd"),
            pinkLightMaterialOn = on, pinkLightMaterialOff = off, blueLightMaterialOn = on, blueLightMaterialOff = off,
            greenLightMaterialOn = on, greenLightMaterialOff = off,
            debugTextMeshes = Texts(4), cylinder = cylinder.gameObject, gameObject = new FsmOwnerDefault()
        };
        // The draw state runs the textures action before the lights action on
        // FlowPanelsInitialized; an empty FsmOwnerDefault targets the FSM's owner.
        UpdateFlowPanelTextures texturesAction = new UpdateFlowPanelTextures { debugTextMeshes = Texts(24), cylinder = cylinder.gameObject, gameObject = new FsmOwnerDefault() };
        PlayMakerFSM fsm = root.AddComponent<PlayMakerFSM>();
        fsm.Fsm.AddState("Idle");
        fsm.Fsm.AddState("Draw", texturesAction, lightsAction);
        fsm.Fsm.AddGlobalTransition("FlowPanelsInitialized", "Draw");
        fsm.Fsm.AddTransition("Draw", FsmEvent.Finished.Name, "Idle");
        // Only three moves are wired: panel 1 up, panel 1 down and panel 2 up, each a global event
        // that returns to Idle.
        foreach ((int panel, bool up) in new[] { (1, true), (1, false), (2, true) })
        {
            string name = "Move" + panel + (up ? "Up" : "Down");
            fsm.Fsm.AddState(name, new MovePanel { panelIndex = panel, moveUp = up, gameObject = new FsmOwnerDefault() }, lightsAction);
            fsm.Fsm.AddGlobalTransition(name, name);
            fsm.Fsm.AddTransition(name, FsmEvent.Finished.Name, "Idle");
        }
        fsm.Fsm.Start();
        MeshRenderer[] ends = { lightsAction.pinkLightEnd.Value.GetComponent<MeshRenderer>(), lightsAction.blueLightEnd.Value.GetComponent<MeshRenderer>(), lightsAction.greenLightEnd.Value.GetComponent<MeshRenderer>() };

        // At start every panel is at 0, only the first two rows of colour 0 are lit, and only the
        // pink start light is on.
        flow.GenerateResult();
        Assert.Equal("[0]:0---[1]:0---[2]:0---[3]:0---", flow.PanelRows());
        Assert.Equal(new[] { true, true, false, false, false, false }, Enumerable.Range(0, 6).Select(row => flow.getLightState()[row, 0]));
        Assert.All(ends, r => Assert.Same(off, r.sharedMaterials[1]));
        Assert.Same(on, lightsAction.pinkLightStart.Value.GetComponent<MeshRenderer>().sharedMaterials[1]);
        // materials returns per-renderer material instances, which is where the texture scales,
        // offsets and floats are read.
        Material[] cylinderMaterials = cylinder.materials;
        Assert.Equal(new Vector2(1f, 1f), cylinderMaterials[4].GetTextureScale("_Main_texture"));
        Assert.Equal(new Vector2(-1f, 1f), cylinderMaterials[3].GetTextureScale("_Mask"));
        Assert.Equal(new Vector2(-1f, 1f), cylinderMaterials[2].GetTextureScale("_Main_texture"));
        Assert.NotNull(cylinderMaterials[0].GetTexture("_Main_texture"));

        // One step on panel 1 and one on panel 2 do not yet connect any colour to its end.
        foreach (string move in new[] { "Move1Up", "Move2Up" })
        {
            fsm.SendEvent(move);
            Assert.All(ends, r => Assert.Same(off, r.sharedMaterials[1]));
        }
        // A second step on panel 2 gives positions 1 and 2, the state in which all six rows of all
        // three colours are lit.
        fsm.SendEvent("Move2Up");
        Assert.Equal("[0]:0---[1]:1---[2]:2---[3]:0---", flow.PanelRows());
        for (int colour = 0; colour < 3; colour++)
        {
            Assert.All(Enumerable.Range(0, 6), row => Assert.True(flow.getLightState()[row, colour]));
        }
        Assert.All(ends, r => Assert.Same(on, r.sharedMaterials[1]));
        // The four debug texts show each panel's position.
        Assert.Equal(new[] { "0", "1", "2", "0" }, ((object[])lightsAction.debugTextMeshes.Values).Select(o => ((GameObject)o).GetComponent<TextMesh>().text));
        Assert.Equal(new Vector2(0f, 0f), cylinder.materials[3].GetTextureOffset("_Main_texture"));
        Assert.Equal(1f, cylinder.materials[0].GetFloat("_Green_On"));

        // Moving away breaks the flow at the end, but the end lights stay on.
        fsm.SendEvent("Move1Down");
        Assert.False(flow.getLightState()[4, 0] || flow.getLightState()[4, 1] || flow.getLightState()[4, 2]);
        Assert.All(ends, r => Assert.Same(on, r.sharedMaterials[1]));
    }

    /// <summary>
    /// Single player shows all eight buttons. In multiplayer the master gets buttons 0-1 and 4-5
    /// and the other side gets 2-3 and 6-7, so the two players hold complementary pairs.
    /// </summary>
    [Theory]
    [InlineData(false, false, new[] { true, true, true, true, true, true, true, true })]
    [InlineData(true, true, new[] { true, true, false, false, true, true, false, false })]
    [InlineData(true, false, new[] { false, false, true, true, false, false, true, true })]
    public void FlowPanels_EachPlayerGetsTheUpDownButtonsOfTheirPanels(bool multiplayer, bool master, bool[] shown)
    {
        game.IsMultiplayerSession = multiplayer;
        PuzzleFlowPanels flow = FlowPanels();
        Fsm(flow.gameObject, ("FlowPanelsInitialized", null));
        // With multiplayer on and master false, GenerateResult runs as a normal client.
        if (master)
            AsMaster(flow.GenerateResult);
        else
            flow.GenerateResult();
        Assert.Equal(shown, flow.buttons.Select(b => b.activeSelf));
        Assert.Contains("PuzzleFlowPanels:FlowPanelsInitialized", heard);
    }

    // ------------------------------------------------------------------ scavenger objects, auto-complete

    [Fact]
    public void ScavengerObject_ClickedMovesToItsPlace_ThenTellsTheBoiler()
    {
        // The box carries only a collider and the scavenger script, yet after the first frame the
        // test expects a PMClickableProperty on it. One click moves the box to its shelf over
        // movementSpeed seconds, after which the boiler's count goes up.
        GameObject root = Make("PuzzleBoiler");
        PuzzleBoiler boiler = root.AddComponent<PuzzleBoiler>();
        boiler.useScavengerObjects = true;
        GameObject box = Make("Box", root);
        BoxCollider collider = box.AddComponent<BoxCollider>();
        PuzzleScavengerObject scavenger = box.AddComponent<PuzzleScavengerObject>();
        scavenger.discoveredPosition = Make("Shelf", root).transform;
        scavenger.discoveredPosition.position = new Vector3(1f, 2f, 3f);
        scavenger.discoveredPosition.localEulerAngles = new Vector3(0f, 90f, 0f);
        boiler.boxes = new[] { box };
        EngineHost.Frame();

        box.GetComponent<PMClickableProperty>().OnRemotePressDown();
        // Halfway through, the box has not been counted and can still be clicked.
        EngineHost.RunSeconds(scavenger.movementSpeed / 2f);
        Assert.Equal(0, boiler.totalOfScavengeredObjects);
        Assert.True(collider.enabled);
        // After a further full movementSpeed seconds the box is counted once, its collider is off,
        // and it sits at the shelf's position and rotation.
        EngineHost.RunSeconds(scavenger.movementSpeed);
        Assert.Equal(1, boiler.totalOfScavengeredObjects);
        Assert.False(collider.enabled);
        Assert.True(Vector3.Distance(new Vector3(1f, 2f, 3f), box.transform.position) < 1e-4f);
        Assert.True(Quaternion.Angle(Quaternion.Euler(0f, 90f, 0f), box.transform.localRotation) < 0.1f);
    }

    /// <summary>
    /// One click on the auto-complete button raises OnAllPuzzlesCompleted once and moves the stage
    /// to Progress1. A further second then runs with nothing asserted.
    /// </summary>
    [Fact]
    public void AutoCompleteButton_CountsTheStageAsCompleted_AndAdvancesIt()
    {
        PuzzleManager manager = level.Manager;
        int allCompleted = 0;
        manager.OnAllPuzzlesCompleted += () => allCompleted++;
        GameObject button = Make("AutoComplete");
        button.AddComponent<AutoCompletePuzzle>();
        PMClickableProperty click = button.AddComponent<PMClickableProperty>();
        EngineHost.Frame();

        click.OnRemotePressDown();
        Assert.Equal(1, allCompleted);
        Assert.Equal(LevelStateTag.Progress1, game.currentLevelStage);
        EngineHost.RunSeconds(1f);
    }
}
