/*
 * Runs three puzzles and several PlayMaker actions end to end inside a shared engine host. Each
 * test builds its scene through the level fixture and sets the seed in the GameManager's level
 * parameters. The level's PuzzleManager then starts every puzzle on the next frame. Input arrives
 * the way players produce it: touchpad swipes on the chest arrows, FSM events carrying strings for
 * the terminals, and FSM action states for the sliding block. Multiplayer goes through a fake
 * Photon server, whose sent RPCs are inspected and whose remote RPCs are injected. The helpers at
 * the end compute expected answers independently of the puzzles, such as ring offsets and a
 * breadth-first maze solution.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GVR.Entity;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Issue 9: the chest crests, sliding blocks and username/password puzzles, started by the level's
/// PuzzleManager from the shared seed and played through their arrows' touch input, their FSM
/// actions and Photon RPCs; and the PlayMaker actions that query the game.
/// </summary>
[Collection("World")]
public class PuzzleClassTests : IDisposable
{
    /// <summary>
    /// Tests read and write this one singleton, for the seed and the multiplayer flag, so they
    /// belong to a collection whose tests do not run in parallel with each other.
    /// </summary>
    private static GameManager Game { get { return Singleton<GameManager>.Instance; } }

    /// <summary>
    /// xUnit makes a new class instance per test, so each test gets its own level and its own
    /// completion counter.
    /// </summary>
    private readonly PuzzleLevel level = new PuzzleLevel();
    /// <summary>
    /// Incremented by the handler StartLevel attaches to OnAllPuzzlesCompleted; asserting it equals
    /// 1 shows completion fired exactly once.
    /// </summary>
    private int allCompleted;

    public void Dispose()
    {
        // Only a test that joined a room leaves one; three frames run before the fake server is
        // reset, so the next test starts outside any room.
        if (PhotonNetwork.inRoom)
        {
            Singleton<NetworkManager>.Instance.LeaveGame();
            EngineHost.Frames(3);
            PhotonServer.Reset();
        }
        level.Dispose();
    }

    // ------------------------------------------------------------------ chest crests

    [Fact]
    public void ChestCrests_ArrowsTurnedToTheCrestsPairs_SolveEachRing_AWrongSlotDoesNot()
    {
        // The chest is built before StartLevel, because the manager sets up the puzzles already in
        // the scene on the frame StartLevel runs.
        PuzzleChestCrests chest = Chest();
        StartLevel(1234);
        // In single player the solution crests are all shown, since this one player must read
        // them.
        Assert.True(chest.resultsWereGenerated);
        Assert.Equal(2, chest.SinglePlayerSolutionCrests.Count);
        Assert.All(chest.SinglePlayerSolutionCrests, c => Assert.True(c.activeSelf));

        Arrow first = ArrowOf(chest, 0);
        int needed = SlotsToSolution(chest, 0);
        // The wrong turn is one slot, or two when one would solve it; for example, needed 1 gives
        // wrong 2.
        int wrong = needed == 1 ? 2 : 1;
        Swipe(first, wrong);
        Assert.False(chest.ringsSolved[0]);
        // The remaining turn is taken modulo 4 so the total equals needed; for example, needed 1
        // after wrong 2 swipes (1-2+4)%4 = 3 more.
        Swipe(first, (needed - wrong + 4) % 4);
        Assert.True(chest.ringsSolved[0]);
        // Solving a ring disables its arrow's collider, and the next swipe shows the arrow stays
        // on its slot.
        Assert.False(first.GetComponent<Collider>().enabled);
        int locked = first.IndexOnRing;
        Swipe(first, 1);
        Assert.Equal(locked, first.IndexOnRing);
        Assert.False(chest.puzzleCompleted);

        // A clockwise turn of 4 minus the anticlockwise distance reaches the same pair; for
        // example, distance 1 swipes -3 slots.
        Swipe(ArrowOf(chest, 1), -(4 - SlotsToSolution(chest, 1)));
        Assert.True(chest.puzzleCompleted);
        // The first ring alone leaves the puzzle open; the second completes it, and the manager's
        // event fires once.
        Assert.Equal(1, allCompleted);
    }

    [Fact]
    public void ChestCrests_SameSeedGivesTheSameRingsAndCrests()
    {
        PuzzleChestCrests chest = Chest();
        // GenerateResult is called without the manager here, so the difficulty is configured by
        // hand first.
        chest.ConfigureDifficulty(DifficultyType.Easy);
        Game.lParams = Params(77);
        chest.GenerateResult();
        string[] shown = Shown(chest);
        // A different seed must change at least one mesh, visibility or arrow slot, and seed 77
        // again must reproduce the first layout element by element.
        Game.lParams = Params(78);
        chest.GenerateResult();
        Assert.NotEqual(shown, Shown(chest));
        Game.lParams = Params(77);
        chest.GenerateResult();
        Assert.Equal(shown, Shown(chest));
    }

    [Fact]
    public void ChestCrests_Multiplayer_RingsSolvedOnBothClientsThroughTheProxyRpc()
    {
        // The prefab carries a PhotonView and the crests proxy, and is registered under the name
        // the remote instantiate below uses.
        GameObject proxyPrefab = new GameObject("PuzzleChestCrestsPhotonView");
        EngineHost.RegisterPrefab("PuzzleChestCrestsPhotonView", proxyPrefab);
        proxyPrefab.AddComponent<PhotonView>();
        proxyPrefab.AddComponent<PuzzleChestCrestsPhotonViewProxy>();

        NetworkManager net = Singleton<NetworkManager>.Instance;
        PhotonServer.Reset();
        PhotonPlayer master = PhotonServer.AddRemoteRoom("CrestsRoom", 2, null, "Master");
        net.ConnectToServer();
        // Waits at most 100 frames for the client to reach the lobby, then joins the room the fake
        // server created with the master in it.
        for (int i = 0; i < 100 && !PhotonNetwork.insideLobby; i++)
        {
            EngineHost.Frame();
        }
        net.JoinGame("CrestsRoom");
        EngineHost.Frames(3);
        Assert.True(net.IsInRoom);
        Game.IsMultiplayerSession = true;

        PuzzleChestCrests chest = Chest();
        StartLevel(4321);
        // The remote player is master, so this client's controls are OpponentIsMaster and its
        // solution crests stay hidden.
        Assert.Equal(Puzzle.PuzzleControls.OpponentIsMaster, chest.puzzleControls);
        Assert.All(chest.SinglePlayerSolutionCrests, c => Assert.False(c.activeSelf));
        // The master's copy of the puzzle spawns the view for both.
        PhotonServer.RemoteInstantiate(master, "PuzzleChestCrestsPhotonView", Vector3.zero, Quaternion.identity);
        EngineHost.Frame();
        // Spawning the proxy gives the chest its photonView, which the RPCs below go through.
        Assert.NotNull(chest.photonView);

        // This player turns ring 1 from what the master reads on the crests.
        Swipe(ArrowOf(chest, 1), SlotsToSolution(chest, 1));
        Assert.True(chest.ringsSolved[1]);
        // The local solve is sent as RingSolvedRPC to the master only.
        PhotonServer.SentRPC sent = PhotonServer.SentRPCs.Last();
        Assert.Equal("RingSolvedRPC", sent.Method);
        Assert.Equal(new[] { master.ID }, sent.ReceiverIds);

        // The master's RPC for ring 0 completes the puzzle although ring 0 was never turned here,
        // and the manager's FSM receives exactly one OnNotifyPuzzleCompleted.
        PhotonServer.RemoteRPC(master, chest.photonView.viewID, "RingSolvedRPC", 0);
        EngineHost.Frame();
        Assert.True(chest.puzzleCompleted);
        Assert.Equal(new[] { "OnNotifyPuzzleCompleted" }, level.ManagerFsm.Events);
    }

    // ------------------------------------------------------------------ sliding blocks

    [Fact]
    public void SlidingBlocks_MazeBuilt_BlockSlidByTheFsmAlongTheShortestPathToTheExit()
    {
        // The maze builder loads these three prefabs, for walls, the exit and the block, from
        // PuzzleComponents.
        foreach (string part in new[] { "SlidingBlockWall", "SlidingBlockExit", "SlidingBlock" })
        {
            EngineHost.RegisterPrefab("PuzzleComponents/" + part, new GameObject(part));
        }
        GameObject go = Make("PuzzleSlidingBlocks");
        PuzzleSlidingBlocks puzzle = Prepare(go.AddComponent<PuzzleSlidingBlocks>(), Puzzles.SlidingBlocks);
        GameObject maze = Make("Maze");
        maze.transform.SetParent(go.transform);
        // FSM variables shared with the actions: Block receives the spawned block, Direction is
        // set by the test before each Slide, and Positions and Reached are outputs.
        FsmGameObject block = new FsmGameObject("Block");
        FsmEnum direction = new FsmEnum("Direction");
        FsmInt positions = new FsmInt("Positions");
        FsmBool reached = new FsmBool("Reached");
        PlayMakerFSM fsm = go.AddComponent<PlayMakerFSM>();
        fsm.Fsm.AddState("Idle");
        fsm.Fsm.AddState("Build", new BuildSlidingMaze { gameObject = new FsmOwnerDefault(), maze = new FsmGameObject { Value = maze }, blockGameObject = block });
        fsm.Fsm.AddState("Ready");
        fsm.Fsm.AddState("Slide",
            new GetAvailablePositions { gameObject = new FsmOwnerDefault(), directionToCheck = direction, storeResult = positions },
            new MoveSlidingBlock { gameObject = new FsmOwnerDefault(), directionToMove = direction, storeResult = reached });
        // OnNewPuzzleResult from the manager builds the maze. Each Slide runs
        // GetAvailablePositions before MoveSlidingBlock, so Positions holds the length of the move
        // then made.
        fsm.Fsm.AddTransition("Idle", "OnNewPuzzleResult", "Build");
        fsm.Fsm.AddTransition("Build", FsmEvent.Finished.Name, "Ready");
        fsm.Fsm.AddTransition("Ready", "Slide", "Slide");
        fsm.Fsm.AddTransition("Slide", FsmEvent.Finished.Name, "Ready");
        // One frame lets the FSM enter Idle before StartLevel sends the result event.
        EngineHost.Frame();
        StartLevel(3);

        Assert.Equal("Ready", fsm.Fsm.ActiveStateName);
        // The maze holds one child per wall plus the exit and the block.
        Assert.Equal(puzzle.walls.Length + 2, maze.transform.childCount);
        // The spawned block sits at the start cell's local position, within 1e-5.
        Assert.True(Vector3.Distance(CellPosition(puzzle.currentPosition), block.Value.transform.localPosition) < 1e-5f);
        Vector2 start = puzzle.currentPosition;

        // A slide that crosses the exit stops on it.
        Vector2 exit = puzzle.targetPosition;
        // Directions are used as values 1 to 4 (Up, Right, Down, Left), so the first enum value is
        // skipped. The chosen direction has free cells on both sides of the exit, so a slide from
        // one cell before the exit would otherwise pass it.
        PuzzleSlidingBlocks.Directions across = Enum.GetValues(typeof(PuzzleSlidingBlocks.Directions)).Cast<PuzzleSlidingBlocks.Directions>()
            .Skip(1).First(d => Free(puzzle, exit - Step(d)) && Free(puzzle, exit + Step(d)));
        puzzle.currentPosition = exit - Step(across);
        Assert.Equal(1, Slides(puzzle)[(int)across - 1]);
        puzzle.currentPosition = start;

        // The BFS asks the puzzle for slide lengths and puts the block back afterwards, which the
        // next line checks.
        List<PuzzleSlidingBlocks.Directions> path = ShortestPath(puzzle);
        Assert.Equal(start, puzzle.currentPosition);
        // The puzzle logs its own solution length, so the BFS path must match that move count.
        Assert.Contains(" in " + path.Count + " moves", level.Log);
        Vector2 expected = start;
        // Each move slides Positions cells along Step; for example, 3 cells Right from (2,4) ends
        // on (2,7).
        foreach (PuzzleSlidingBlocks.Directions move in path)
        {
            Assert.False(reached.Value);
            direction.Value = move;
            fsm.SendEvent("Slide");
            expected += Step(move) * positions.Value;
            Assert.True(positions.Value > 0);
            Assert.Equal(expected, puzzle.currentPosition);
        }
        Assert.True(reached.Value);
        Assert.Equal(puzzle.targetPosition, puzzle.currentPosition);
        Assert.True(puzzle.puzzleCompleted);
        Assert.Equal(1, allCompleted);

        // Solved: the block no longer slides, even back the way it came.
        direction.Value = (PuzzleSlidingBlocks.Directions)(((int)path.Last() + 1) % 4 + 1);
        fsm.SendEvent("Slide");
        // Once the puzzle is solved, the available positions are 0 in any direction, so the block
        // stays on the exit.
        Assert.Equal(0, positions.Value);
        Assert.Equal(puzzle.targetPosition, puzzle.currentPosition);
    }

    // ------------------------------------------------------------------ username and password

    [Fact]
    public void UsernamePassword_EventStringsSetTheTerminal_LoggedInOnTheCluesCredentials()
    {
        // Terminal 0's clue holds the username and password on two lines; their indices are looked
        // up in the puzzle's lists.
        PuzzleUsernamePassword puzzle = Terminals(out FsmString eventData, out PlayMakerFSM fsm);
        StartLevel(5);
        string[] clue = puzzle.credentialClues[0].text.Split('\n');
        int user = Array.IndexOf(puzzle.usernames, clue[0]);
        int pass = Array.IndexOf(puzzle.passwords, clue[1]);

        // Indices past the end of a list wrap round.
        Send(fsm, eventData, "true," + (pass + 5));
        Assert.Equal(puzzle.passwords[(pass + 1) % 4], puzzle.passwordDisplays[0].text);
        // The password is set back to the clue's, and the username is set one off, so the puzzle
        // stays unsolved.
        Send(fsm, eventData, "true," + pass);
        Send(fsm, eventData, "false," + (user + 1) % 4);
        Assert.Equal(puzzle.usernames[(user + 1) % 4], puzzle.usernameDisplays[0].text);
        Assert.Equal(clue[1], puzzle.passwordDisplays[0].text);
        Assert.False(puzzle.puzzleCompleted);

        // Both credentials now match the clue, so the puzzle completes once and the FSM returns to
        // Idle on FINISHED.
        Send(fsm, eventData, "false," + user);
        Assert.True(puzzle.puzzleCompleted);
        Assert.Equal(1, allCompleted);
        Assert.Equal("Idle", fsm.Fsm.ActiveStateName);
    }

    /// <summary>
    /// The other player's choice lands on the terminal its side owns; a malformed string is ignored.
    /// </summary>
    [Theory]
    [InlineData(Puzzle.PuzzleControls.LocalIsMaster, "true,2", 1, true)]
    [InlineData(Puzzle.PuzzleControls.OpponentIsMaster, "false,2", 1, false)]
    [InlineData(Puzzle.PuzzleControls.Singleplayer, "2", -1, false)]
    public void UsernamePassword_EventSetsTheTerminalOfTheSideThatChose(Puzzle.PuzzleControls controls, string data, int terminal, bool password)
    {
        PuzzleUsernamePassword puzzle = Terminals(out FsmString eventData, out PlayMakerFSM fsm);
        StartLevel(6);
        // The controls are overridden after start, so the event is read as the chosen side.
        puzzle.puzzleControls = controls;
        Send(fsm, eventData, data);
        for (int t = 0; t < 2; t++)
        {
            Assert.Equal(t == terminal && password ? 2 : -1, puzzle.currentPasswordIndex[t]);
            Assert.Equal(t == terminal && !password ? 2 : -1, puzzle.currentUsernameIndex[t]);
        }
        Assert.Equal("Idle", fsm.Fsm.ActiveStateName);
    }

    // ------------------------------------------------------------------ actions that query the game

    [Theory]
    [InlineData(false, Puzzle.PuzzleControls.Singleplayer, "Solo")]
    [InlineData(true, Puzzle.PuzzleControls.OpponentIsMaster, "Duo")]
    public void GetPuzzleControlsAndGetIsSinglePlayer_ReadTheSession(bool multiplayer, Puzzle.PuzzleControls controls, string branch)
    {
        PuzzleUsernamePassword puzzle = Terminals(out _, out PlayMakerFSM fsm);
        Game.lParams = Params(8);
        Game.IsMultiplayerSession = multiplayer;
        // GenerateResult sets puzzleControls from IsMultiplayerSession; with no room joined, the
        // multiplayer case gives OpponentIsMaster.
        puzzle.GenerateResult();
        FsmEnum stored = new FsmEnum("Controls");
        // Single starts as the opposite of the expected answer, so the assertion shows
        // GetIsSinglePlayer wrote it.
        FsmBool single = new FsmBool("Single") { Value = multiplayer };
        fsm.Fsm.AddState("Query",
            new GetPuzzleControls { gameObject = new FsmOwnerDefault(), store = stored },
            new GetIsSinglePlayer { isSinglePlayer = single, isSinglePlayerEvent = new FsmEvent("SOLO"), isNotSinglePlayerEvent = new FsmEvent("DUO") });
        fsm.Fsm.AddState("Solo");
        fsm.Fsm.AddState("Duo");
        fsm.Fsm.AddTransition("Idle", "QUERY", "Query");
        fsm.Fsm.AddTransition("Query", "SOLO", "Solo");
        fsm.Fsm.AddTransition("Query", "DUO", "Duo");
        fsm.SendEvent("QUERY");
        Assert.Equal(controls, stored.Value);
        Assert.Equal(!multiplayer, single.Value);
        Assert.Equal(branch, fsm.Fsm.ActiveStateName);
    }

    /// <summary>
    /// A voice over with a replacement plays once; later entries play the replacement, or nothing
    /// for "[NONE]"; one without a replacement plays every time.
    /// </summary>
    [Theory]
    [InlineData("", true)]
    [InlineData("VO_Replacement", false)]
    [InlineData("[NONE]", false)]
    public void PlayWwiseSound_VoiceOverPlaysOnce_ThenItsReplacement(string replacedBy, bool playsAgain)
    {
        // A fresh line name means no played flag stored in Preferences by an earlier run can
        // affect the first play.
        string line = "VO_Line_" + Guid.NewGuid().ToString("N");
        GameObject owner = Make("Narrator");
        PlayMakerFSM fsm = owner.AddComponent<PlayMakerFSM>();
        fsm.Fsm.AddState("Idle");
        fsm.Fsm.AddState("Play", new PlayWwiseSound { eventToPlay = line, gameObject = new FsmOwnerDefault(), isVoiceOver = true, append = false, isReplacedBy = replacedBy });
        fsm.Fsm.AddTransition("Idle", "PLAY", "Play");
        fsm.Fsm.AddTransition("Play", FsmEvent.Finished.Name, "Idle");
        EngineHost.Frame();
        GameObject sound = Singleton<SoundManager>.Instance.gameObject;
        // Only events posted after this count, and only those on the SoundManager's object, are
        // compared.
        int before = AkSoundEngine.PostedEvents.Count;

        fsm.SendEvent("PLAY");
        fsm.SendEvent("PLAY");
        List<object> played = AkSoundEngine.PostedEvents.Skip(before).Where(e => e.GameObject == sound).Select(e => e.Event).ToList();
        List<object> expected = new List<object> { line };
        // The first play is always the line. The second play is the line again when there is no
        // replacement, the replacement when one is named, and nothing for "[NONE]".
        if (playsAgain || replacedBy != "[NONE]")
        {
            expected.Add(playsAgain ? line : replacedBy);
        }
        Assert.Equal(expected, played);
        // A played flag is recorded only for a voice over that has a replacement.
        Assert.Equal(replacedBy != string.Empty, Preferences.GetAudioHasPlayed(line));
    }

    // ------------------------------------------------------------------ building the scene

    private GameObject Make(string name)
    {
        // Objects are created through the level fixture, which Dispose tears down.
        return level.Add(name);
    }

    private static LevelParams Params(int seed)
    {
        // Every test uses the same level and difficulty number; only the seed varies.
        LevelParams levelParams = new LevelParams(LevelSelection.HotelLibrary, 1);
        levelParams.GameSeed = seed;
        return levelParams;
    }

    private static T Prepare<T>(T puzzle, Puzzles type) where T : Puzzle
    {
        puzzle.puzzleType = type;
        puzzle.startPuzzleWithDissolveEffect = false;
        puzzle.endPuzzleWithDissolveEffect = false;
        return puzzle;
    }

    /// <summary>
    /// The level's PuzzleManager (with its multiplayer FSM) sets up every puzzle in the scene from
    /// the seed, as when the level starts.
    /// </summary>
    private PuzzleManager StartLevel(int seed)
    {
        // The seed is set before the frame in which the manager starts the puzzles.
        Game.lParams = Params(seed);
        level.Manager.OnAllPuzzlesCompleted += () => allCompleted++;
        EngineHost.Frame();
        // Transition actions are enabled only after that first frame has set the puzzles up.
        level.Manager.EnableTransitionActions();
        return level.Manager;
    }

    /// <summary>
    /// The chest: two rings of eight icon slots with a motto, each with its arrow (swipe property,
    /// Arrow, collider), three crests, and a mesh per icon and per motto.
    /// </summary>
    private PuzzleChestCrests Chest()
    {
        GameObject go = Make("PuzzleChestCrests");
        PuzzleChestCrests chest = Prepare(go.AddComponent<PuzzleChestCrests>(), Puzzles.ChestCrests);
        // The icon and motto meshes are named by index, so the helpers can match and sort them by
        // name.
        chest.difficultySettings = Build.BothModes<PuzzleChestCrestsDifficultySettings>(DifficultyType.Easy);
        chest.iconMeshes = Enumerable.Range(0, 12).Select(i => new Mesh { name = "Icon" + i }).ToArray();
        chest.mottoMeshes = Enumerable.Range(0, 8).Select(i => new Mesh { name = "Motto" + i }).ToArray();
        chest.rings = new RingHelper[2];
        for (int r = 0; r < 2; r++)
        {
            RingHelper ring = Child(go, "Ring" + r).AddComponent<RingHelper>();
            for (int s = 0; s < 8; s++)
            {
                ring.IconsMeshFilters.Add(Child(ring.gameObject, "Slot" + s).AddComponent<MeshFilter>());
            }
            ring.MottosMeshFilter.Add(Child(ring.gameObject, "Motto").AddComponent<MeshFilter>());
            GameObject arrow = Child(ring.gameObject, "Arrow");
            // A step angle of 45 degrees is 360 divided by the ring's eight slots, so one step
            // moves the arrow one slot.
            arrow.AddComponent<TouchSwipeInCircleProperty>().stepAngle = 45;
            arrow.AddComponent<Arrow>();
            arrow.AddComponent<BoxCollider>();
            ring.Arrow = arrow.transform;
            chest.rings[r] = ring;
        }
        chest.crests = new CrestHelper[3];
        for (int c = 0; c < 3; c++)
        {
            CrestHelper crest = Child(go, "Crest" + c).AddComponent<CrestHelper>();
            crest.IconsMeshFilters.Add(Child(crest.gameObject, "IconA").AddComponent<MeshFilter>());
            crest.IconsMeshFilters.Add(Child(crest.gameObject, "IconB").AddComponent<MeshFilter>());
            crest.MottosMeshFilter.Add(Child(crest.gameObject, "Motto").AddComponent<MeshFilter>());
            chest.crests[c] = crest;
        }
        // One frame lets the new components initialise before the level starts.
        EngineHost.Frame();
        return chest;
    }

    private static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        // Passing false keeps the child's local transform at identity under its parent.
        child.transform.SetParent(parent.transform, false);
        return child;
    }

    private static Arrow ArrowOf(PuzzleChestCrests chest, int ring)
    {
        return chest.rings[ring].Arrow.GetComponent<Arrow>();
    }

    /// <summary>
    /// Slots the arrow must turn anticlockwise to face the icon pair that the ring's crest (the one
    /// with the ring's motto) shows.
    /// </summary>
    private static int SlotsToSolution(PuzzleChestCrests chest, int ring)
    {
        RingHelper helper = chest.rings[ring];
        // The ring's crest is the one whose motto mesh is the same as the ring's motto mesh.
        CrestHelper crest = chest.crests.Single(c => c.MottosMeshFilter[0].mesh == helper.MottosMeshFilter[0].mesh);
        Mesh[] pair = crest.IconsMeshFilters.Select(f => f.mesh).OrderBy(m => m.name).ToArray();
        // A pair occupies opposite slots s and s+4, and sorting by name makes the match
        // independent of order; exactly one of the four pairs must match.
        int slot = Enumerable.Range(0, 4).Single(s =>
            pair.SequenceEqual(new[] { helper.IconsMeshFilters[s].mesh, helper.IconsMeshFilters[s + 4].mesh }.OrderBy(m => m.name)));
        // Anticlockwise distance modulo 4; for example, solution slot 1 with the arrow on slot 6
        // gives 6%4 = 2, then (1-2+4)%4 = 3.
        return (slot - ArrowOf(chest, ring).IndexOnRing % 4 + 4) % 4;
    }

    /// <summary>
    /// A finger on the touchpad going round its centre, 46° per step (anticlockwise for positive
    /// slots), then lifted.
    /// </summary>
    private static void Swipe(Arrow arrow, int slots)
    {
        TouchSwipeInCircleProperty touch = arrow.GetComponent<TouchSwipeInCircleProperty>();
        // The down and the first delta at 0 degrees set the reference; each further delta is 46
        // degrees past the last, just beyond the 45-degree step, so each one counts as a slot.
        touch.OnRemoteTouchDown(TouchAt(0f), null);
        touch.OnRemoteTouchDelta(TouchAt(0f), null);
        for (int i = 1; i <= Math.Abs(slots); i++)
        {
            touch.OnRemoteTouchDelta(TouchAt(Math.Sign(slots) * 46f * i), null);
        }
        touch.OnRemoteTouchUp(TouchAt(Math.Sign(slots) * 46f * Math.Abs(slots)), null);
    }

    private static Vector2 TouchAt(float degrees)
    {
        float rad = degrees * Mathf.Deg2Rad;
        // A point on a circle of radius 0.4 about (0.5, 0.5); for example, 90 degrees gives (0.5,
        // 0.1).
        return new Vector2(0.5f + 0.4f * Mathf.Cos(rad), 0.5f - 0.4f * Mathf.Sin(rad));
    }

    /// <summary>What the player sees: every slot's and crest's mesh, crest visibility, arrow slots.</summary>
    private static string[] Shown(PuzzleChestCrests chest)
    {
        // Fixed order: ring slots and mottos, then crest icons and mottos, then crest visibility,
        // then arrow slots, so two arrays compare element by element.
        IEnumerable<MeshFilter> filters = chest.rings.SelectMany(r => r.IconsMeshFilters.Concat(r.MottosMeshFilter))
            .Concat(chest.crests.SelectMany(c => c.IconsMeshFilters.Concat(c.MottosMeshFilter)));
        return filters.Select(f => f.mesh.name)
            .Concat(chest.crests.Select(c => c.gameObject.activeSelf.ToString()))
            .Concat(chest.rings.Select(r => r.Arrow.GetComponent<Arrow>().IndexOnRing.ToString())).ToArray();
    }

    private static Vector2 Step(PuzzleSlidingBlocks.Directions direction)
    {
        switch (direction)
        {
            // x is the line and y the column, so Up decreases x.
            case PuzzleSlidingBlocks.Directions.Up: return new Vector2(-1, 0);
            case PuzzleSlidingBlocks.Directions.Right: return new Vector2(0, 1);
            case PuzzleSlidingBlocks.Directions.Down: return new Vector2(1, 0);
            default: return new Vector2(0, -1);
        }
    }

    /// <summary>Where BuildSlidingMaze puts a cell: 5 cm cells, line x downwards, column y rightwards.</summary>
    private static Vector3 CellPosition(Vector2 cell)
    {
        // Cell (0,0) maps to (-0.225, 0.225) and cell (9,9) to (0.225, -0.225), so the 10 by 10
        // grid is centred on the maze.
        return new Vector3(-0.225f + 0.05f * cell.y, 0.225f - 0.05f * cell.x, 0f);
    }

    private static int[] Slides(PuzzleSlidingBlocks puzzle)
    {
        // The order matches directions 1 to 4, so index d belongs to direction d+1.
        return new[] { puzzle.AvailablePositionsUp(), puzzle.AvailablePositionsRight(), puzzle.AvailablePositionsDown(), puzzle.AvailablePositionsLeft() };
    }

    private static bool Free(PuzzleSlidingBlocks puzzle, Vector2 cell)
    {
        // A free cell lies inside the 10 by 10 grid and is not a wall.
        return cell.x >= 0 && cell.x < 10 && cell.y >= 0 && cell.y < 10 && !puzzle.walls.Contains(cell);
    }

    /// <summary>
    /// Breadth-first search over the stops, asking the puzzle how far the block slides from each;
    /// the block is put back at its start.
    /// </summary>
    private static List<PuzzleSlidingBlocks.Directions> ShortestPath(PuzzleSlidingBlocks puzzle)
    {
        Vector2 start = puzzle.currentPosition;
        var from = new Dictionary<Vector2, KeyValuePair<Vector2, PuzzleSlidingBlocks.Directions>>();
        var open = new Queue<Vector2>(new[] { start });
        // The start's default entry marks the root at which the walk back stops.
        from[start] = default;
        // The search stops as soon as the exit is reached. A slide of 0 stops on the cell itself,
        // which is already recorded, so it is never queued.
        while (open.Count > 0 && !from.ContainsKey(puzzle.targetPosition))
        {
            Vector2 cell = open.Dequeue();
            puzzle.currentPosition = cell;
            int[] slides = Slides(puzzle);
            for (int d = 0; d < 4; d++)
            {
                var direction = (PuzzleSlidingBlocks.Directions)(d + 1);
                Vector2 stop = cell + Step(direction) * slides[d];
                if (!from.ContainsKey(stop))
                {
                    from[stop] = new KeyValuePair<Vector2, PuzzleSlidingBlocks.Directions>(cell, direction);
                    open.Enqueue(stop);
                }
            }
        }
        // The block goes back to its start before any assertion, so a failure leaves the puzzle
        // where it began.
        puzzle.currentPosition = start;
        Assert.True(from.ContainsKey(puzzle.targetPosition), "exit unreachable");
        var path = new List<PuzzleSlidingBlocks.Directions>();
        // Walks the recorded predecessors from the exit back to the start, putting each move in
        // front.
        for (Vector2 at = puzzle.targetPosition; at != start; at = from[at].Key)
        {
            path.Insert(0, from[at].Value);
        }
        return path;
    }

    /// <summary>
    /// The login terminals: four usernames and passwords, displays and clues for both terminals,
    /// and the FSM that applies the event string: Idle --UPDATE--> Update --FINISHED--> Idle.
    /// </summary>
    private PuzzleUsernamePassword Terminals(out FsmString eventData, out PlayMakerFSM fsm)
    {
        GameObject go = Make("PuzzleUsernamePassword");
        PuzzleUsernamePassword puzzle = Prepare(go.AddComponent<PuzzleUsernamePassword>(), Puzzles.UsernamePassword);
        // Four of each, so the tests' indices wrap modulo 4.
        puzzle.usernames = new[] { "ada", "bob", "cyd", "dee" };
        puzzle.passwords = new[] { "apple", "berry", "cherry", "damson" };
        for (int t = 0; t < 2; t++)
        {
            puzzle.usernameDisplays[t] = Child(go, "User" + t).AddComponent<TextMesh>();
            puzzle.passwordDisplays[t] = Child(go, "Pass" + t).AddComponent<TextMesh>();
            puzzle.credentialClues[t] = Child(go, "Clue" + t).AddComponent<TextMesh>();
        }
        eventData = new FsmString("EventData");
        fsm = go.AddComponent<PlayMakerFSM>();
        fsm.Fsm.AddState("Idle");
        // Entering Update runs the action, which reads the EventData variable; FINISHED returns
        // the FSM to Idle.
        fsm.Fsm.AddState("Update", new UpdateUsernamePassword { gameObject = new FsmOwnerDefault(), eventData = eventData });
        fsm.Fsm.AddTransition("Idle", "UPDATE", "Update");
        fsm.Fsm.AddTransition("Update", FsmEvent.Finished.Name, "Idle");
        EngineHost.Frame();
        return puzzle;
    }

    /// <summary>The FSM receives the choice's event with its string, stored in the event data variable.</summary>
    private static void Send(PlayMakerFSM fsm, FsmString eventData, string data)
    {
        // The value is set before the event, because the action reads it when the Update state is
        // entered.
        eventData.Value = data;
        fsm.SendEvent("UPDATE");
    }
}
