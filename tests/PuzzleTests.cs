// Issue 7: the puzzle framework (level setup, stage progression, lifecycle), Balance, Boiler,
// Keypad and X-ray, through PuzzleManager and the calls that input, FSMs and RPCs make.
using System;
using System.Collections.Generic;
using System.Linq;
using GVR.Entity;
using HutongGames.PlayMaker;
using UnityEngine;
using Xunit;
using Random = UnityEngine.Random;

/// <summary>
/// The World collection keeps these tests from running in parallel with each other. They share the
/// GameManager singleton (timer, stage, multiplayer flag), the static
/// ControllerLogic.InteractionType and PhotonServer's list of sent RPCs, so tests running side by
/// side would see each other's state.
/// </summary>
[Collection("World")]
public class PuzzleTests
{
    /// <summary>
    /// Every test reads and writes stage, timer and session mode through this one shared instance.
    /// A value set here, such as IsMultiplayerSession, stays set until something writes it again.
    /// </summary>
    static GameManager Game { get { return Singleton<GameManager>.Instance; } }

    /// <summary>The controller's click: the clickable property hands OnClick to the object.</summary>
    static void Click(Component c) { c.GetComponent<PMClickableProperty>().OnRemotePressDown(); }

    /// <summary>
    /// Only the name matters: later assertions identify blink and viewer materials by comparing
    /// names such as "Failure" or "On".
    /// </summary>
    static Material Mat(string name) { return new Material((Shader)null) { name = name }; }

    // ------------------------------------------------------------------ level and stages

    [Theory]
    [InlineData(LevelIndex.level_2, 0)]
    [InlineData(LevelIndex.level_5, 1)]
    [InlineData(LevelIndex.level_9, 2)]
    public void LevelSetup_KeepsTheLevelsTransitionSet_AndStartsEveryPuzzle(LevelIndex index, int kept)
    {
        // Each case pairs a level with the one transition-set slot it should keep. For example,
        // level_5 keeps slot 1, and slots 0 and 2 must be null after Spawn.
        using var level = new PuzzleLevel(level: index);
        // The second puzzle belongs to the Progress1 stage. It is still expected to get its own
        // PuzzleStart broadcast, so all puzzles start at level setup whatever their stage.
        var puzzles = new[] { level.Puzzle<Puzzle>("PuzzleA", Puzzles.Jigsaw), level.Puzzle<Puzzle>("PuzzleB", Puzzles.FlowPanels, LevelStateTag.Progress1) };
        // A free position node is added so the test can check that Spawn removes every
        // PuzzlePositionNode under the root, inactive ones included.
        level.Node();
        GameObject autoCompleteButton = level.Add("AutoCompleteButton");
        autoCompleteButton.AddComponent<AutoCompletePuzzle>();

        level.Spawn();

        // Exactly one of the three slots may be non-null, the one at index kept. The loop checks
        // the other two are null as well, not just that the kept one exists.
        for (int i = 0; i < 3; i++)
            Assert.Equal(i == kept, level.TransitionSets[i] != null);
        Assert.True(level.TransitionSets[kept].activeSelf);
        // The tuple comparison checks the manager link and the single-player controls together for
        // each puzzle.
        Assert.All(puzzles, p => Assert.Equal((level.Manager, Puzzle.PuzzleControls.Singleplayer), (p.pManager, p.puzzleControls)));
        Assert.Equal(2, level.Broadcasts.Count("PuzzleStart"));
        Assert.Empty(level.Root.GetComponentsInChildren<PuzzlePositionNode>(true));
        Assert.False(autoCompleteButton.activeSelf); // debug auto-complete is off at level start
    }

    /// <summary>A puzzle ends, or the debug auto-complete button is clicked.</summary>
    static void Complete(PuzzleLevel level, Puzzle p, bool autoComplete)
    {
        // Without auto-complete, the puzzle is ended directly, as the puzzle's own logic would on
        // a solve.
        if (!autoComplete)
        {
            p.EndPuzzle();
            return;
        }
        // The auto-complete button is created after Spawn, so it is not hidden by the level-start
        // setup that the first test checks.
        GameObject button = level.Add("AutoComplete").With(typeof(PMClickableProperty), typeof(AutoCompletePuzzle));
        // One frame runs before the click so that the freshly added clickable and auto-complete
        // components have had a frame to initialise.
        EngineHost.Frame();
        Click(button.transform);
    }

    /// <summary>
    /// There are three cases: a manual end with time left, an auto-complete with time left, and a
    /// manual end with the timer at zero. Only the zero-time case keeps the stage at Default and
    /// launches no transition.
    /// </summary>
    [Theory]
    [InlineData(false, 600, true)]
    [InlineData(true, 600, true)]
    [InlineData(false, 0, false)]
    public void Completion_SinglePlayer_AdvancesTheStageAtOnce_WhileTimeIsLeft(bool autoComplete, double timeLeft, bool advances)
    {
        using var level = new PuzzleLevel();
        Puzzle a = level.Puzzle<Puzzle>("PuzzleA", Puzzles.Jigsaw);
        Puzzle b = level.Puzzle<Puzzle>("PuzzleB", Puzzles.FlowPanels, LevelStateTag.Progress1);
        level.Spawn();
        // Counts OnAllPuzzlesCompleted raises. It must stay 0 after the first puzzle and reach 1
        // only after the second.
        int all = 0;
        level.Manager.OnAllPuzzlesCompleted += () => all++;
        // The static is set to puzzle interaction beforehand, so the later check can see whether
        // completion hands control back to Default_Interaction after the delay.
        ControllerLogic.InteractionType = InteractionType.Puzzle_Interaction;
        Game.timer.SetTime(timeLeft);

        Complete(level, a, autoComplete);
        // With time left, ending PuzzleA (Default stage) moves the level to Progress1 at once,
        // without waiting for a frame.
        Assert.Equal(advances ? LevelStateTag.Progress1 : LevelStateTag.Default, Game.currentLevelStage);
        Assert.Equal((advances ? 1 : 0, 0), (level.Broadcasts.Count("LaunchTransition1"), all));
        // The run of 0.6 s covers the delay before interaction returns to default. At zero time it
        // stays on puzzle interaction.
        EngineHost.RunSeconds(0.6f);
        Assert.Equal(advances ? InteractionType.Default_Interaction : InteractionType.Puzzle_Interaction, ControllerLogic.InteractionType);

        // PuzzleB is the Progress1 puzzle. Ending it moves on to Progress2 when time is left. The
        // all-completed event fires once in every case, including the zero-time one.
        b.EndPuzzle();
        Assert.Equal(advances ? LevelStateTag.Progress2 : LevelStateTag.Default, Game.currentLevelStage);
        Assert.Equal((advances ? 1 : 0, 1), (level.Broadcasts.Count("LaunchTransition2"), all));
        // This restores the shared static so later tests do not start in puzzle interaction.
        ControllerLogic.InteractionType = InteractionType.Default_Interaction;
    }

    /// <summary>
    /// On the master side, completion only notifies the manager's FSM with the event named per
    /// path. The stage moves only when the FSM answers, which the test plays by calling
    /// OnNotifyPuzzleCompleted itself.
    /// </summary>
    [Theory]
    [InlineData(false, "OnNotifyPuzzleCompleted")]
    [InlineData(true, "OnPuzzleAutoCompleted")]
    public void Completion_Multiplayer_AdvancesOnlyWhenTheManagersFsmSaysSo(bool autoComplete, string fsmEvent)
    {
        using var level = new PuzzleLevel(side: Side.Master);
        Puzzle a = level.Puzzle<Puzzle>("PuzzleA", Puzzles.Jigsaw);
        level.Spawn();

        Complete(level, a, autoComplete);
        Assert.Equal(1, level.ManagerFsm.Count(fsmEvent));
        // Before the FSM's answer, the stage is still Default and no transition has been launched.
        Assert.Equal((LevelStateTag.Default, 0), (Game.currentLevelStage, level.Broadcasts.Count("LaunchTransition1")));

        // This stands in the FSM's call back into the manager. Only now do the stage and
        // LaunchTransition1 advance.
        level.Manager.OnNotifyPuzzleCompleted();
        Assert.Equal((LevelStateTag.Progress1, 1), (Game.currentLevelStage, level.Broadcasts.Count("LaunchTransition1")));
    }

    [Fact]
    public void GetListOfPositions_KeepsFreeNodesOfTheStage_AwayFromExcludedSurfacesAndPuzzles()
    {
        using var level = new PuzzleLevel();
        // Two nodes should be kept: an untagged Default floor node and a floor node tagged only
        // with Boiler, a puzzle that is not excluded.
        var kept = new[] { level.Node(LevelStateTag.Default, PuzzleSurfaces.Floor), level.Node(LevelStateTag.Default, PuzzleSurfaces.Floor, Puzzles.Boiler) };
        // Each following node fails one rule. This one has the wrong stage, then one has an
        // excluded surface, then one is tagged with Keypad (dropped even though it also carries
        // Boiler), and the last is not available.
        level.Node(LevelStateTag.Progress1, PuzzleSurfaces.Floor);
        level.Node(LevelStateTag.Default, PuzzleSurfaces.Wall);
        level.Node(LevelStateTag.Default, PuzzleSurfaces.Floor, Puzzles.Boiler, Puzzles.Keypad);
        level.Node(LevelStateTag.Default, PuzzleSurfaces.Floor).isAvailable = false;

        // The query excludes Keypad puzzles and wall surfaces in the Default stage.
        var found = level.Manager.GetListOfPositions(new[] { Puzzles.Keypad }, LevelStateTag.Default, new[] { PuzzleSurfaces.Wall });

        // Both lists are sorted by instance id so the comparison ignores the order in which the
        // manager returns nodes.
        Assert.Equal(kept.OrderBy(n => n.GetInstanceID()), found.OrderBy(n => n.GetInstanceID()));
    }

    // ------------------------------------------------------------------ puzzle lifecycle

    [Fact]
    public void StartAndEnd_DissolveThePuzzle_BroadcastTheirData_ReportTheTime_AndMoveTheMusicOn()
    {
        using var level = new PuzzleLevel();
        Puzzle p = level.Puzzle<Puzzle>("PuzzleDissolve", Puzzles.Jigsaw);
        // A half-second dissolve makes the checkpoints below land mid-way (0.25 s) and past the
        // end (0.6 s).
        p.timeToDissolve = 0.5f;
        // This plain body renderer has no TransitionHelper. It is expected to be hidden during the
        // dissolve and shown once it ends.
        MeshRenderer plain = Build.Renderer(level.Add("Body", p.gameObject));
        BoxCollider collider = plain.gameObject.AddComponent<BoxCollider>();
        GameObject sparks = level.Add("Sparks", p.gameObject).With(typeof(ParticleSystem));
        MeshRenderer faded = Build.Renderer(level.Add("Faded", p.gameObject));
        // The helper swaps the faded renderer from its transition material to its appeared
        // material when the dissolve finishes.
        TransitionHelper helper = faded.gameObject.AddComponent<TransitionHelper>();
        Material dissolving = Mat("Dissolving"), appeared = Mat("Appeared");
        helper.rendererComponent = faded;
        helper.materialsForTransition = new List<Material> { dissolving };
        helper.materialsOnceAppeared = new List<Material> { appeared };
        var completed = new List<Puzzle>();
        p.OnPuzzleCompleted += completed.Add;

        level.Spawn();
        // Right after Spawn, the plain renderer is off while the puzzle dissolves in.
        Assert.False(plain.enabled);
        FsmEventData start = level.Broadcasts.Last("PuzzleStart");
        // PuzzleStart carries the puzzle name "Jigsaw" as its string and true as its bool.
        Assert.Equal(("Jigsaw", true), (start.StringData, start.BoolData));
        EngineHost.RunSeconds(0.25f);
        // At 0.25 s of a 0.5 s dissolve, the shader amount must sit around half way. The 0.3 to
        // 0.7 window allows for frame steps.
        Assert.InRange(dissolving.GetFloat("_Dissolve_Amount"), 0.3f, 0.7f);
        // By 0.6 s in total the dissolve is over: the plain body shows again and the faded
        // renderer holds the appeared material.
        EngineHost.RunSeconds(0.35f);
        Assert.True(plain.enabled);
        Assert.Same(appeared, faded.sharedMaterial);

        // The timer value feeds the TimeToComplete field of the analytics line checked next.
        Game.timer.SetTime(475);
        p.PuzzleCompleteData();
        Assert.Contains("Analytics event PuzzlesCompleted: Name=" + Constants.PUZZLEJIGSAW + ", TimeToComplete=2:5, TotalOfInteractions=0", level.Log);

        // Ending the puzzle raises OnPuzzleCompleted exactly once with the puzzle itself. It also
        // turns off the body collider and the particle object.
        p.EndPuzzle();
        Assert.Equal(new[] { p }, completed);
        Assert.False(collider.enabled || sparks.activeSelf);
        FsmEventData end = level.Broadcasts.Last("PuzzleEnd");
        Assert.Equal(("Jigsaw", true), (end.StringData, end.BoolData));
        // Completion also moves the music-progression switch on the LifelinePlayer object to PZ2.
        Assert.Equal(AK.SWITCHES.MUSIC_PROGRESSION.SWITCH.PZ2.ToString(), AkSoundEngine.GetSwitch(AK.SWITCHES.MUSIC_PROGRESSION.GROUP.ToString(), LifelinePlayer.Instance.gameObject));
        // After another dissolve's length, both renderers are off, so the end dissolves the puzzle
        // out.
        EngineHost.RunSeconds(0.6f);
        Assert.False(plain.enabled || faded.enabled);
    }

    /// <summary>
    /// The bool in Build.Settings picks the session mode. Single player Hard resolves to entry 2,
    /// multiplayer Hard to entry 1, and Medium, with no matching entry, to null.
    /// </summary>
    [Theory]
    [InlineData(false, DifficultyType.Hard, 2)]
    [InlineData(true, DifficultyType.Hard, 1)]
    [InlineData(false, DifficultyType.Medium, -1)]
    public void ConfigureDifficulty_PicksSettingsOfTheDifficultyAndSessionMode(bool multiplayer, DifficultyType wanted, int expected)
    {
        using var level = new PuzzleLevel();
        // This flag is set on the shared singleton before the keypad is built, so the difficulty
        // lookup sees the chosen session mode.
        Game.IsMultiplayerSession = multiplayer;
        PuzzleDifficultySettings[] settings =
        {
            Build.Settings<PuzzleKeypadDifficultySettings>(DifficultyType.Easy, true),
            Build.Settings<PuzzleKeypadDifficultySettings>(DifficultyType.Hard, false),
            Build.Settings<PuzzleKeypadDifficultySettings>(DifficultyType.Hard, true)
        };
        PuzzleKeypad keypad = level.Puzzle<PuzzleKeypad>("PuzzleKeypad", Puzzles.Keypad, settings: settings);

        keypad.ConfigureDifficulty(wanted);

        // An expected index of -1 stands for no matching settings, so the selected settings must
        // be null.
        Assert.Same(expected < 0 ? null : settings[expected], keypad.selectedDifficultySettings);
    }

    // ------------------------------------------------------------------ balance

    static PuzzleBalance Balance(PuzzleLevel level, out FsmListener fsm)
    {
        // Both session modes get Easy settings, so the balance finds settings whichever mode the
        // level runs in.
        var b = level.Puzzle<PuzzleBalance>(Constants.PUZZLEBALANCE, Puzzles.Balance, settings: Build.BothModes<PuzzleBalanceDifficultySettings>(DifficultyType.Easy));
        // Records the balance FSM's events, so tests can count result, completion and
        // weight-change notifications.
        fsm = FsmListener.On(b.gameObject, "OnNewPuzzleResult", "PuzzleBalanceCompleted", "OnScaleWeightChanged");
        b.scaleLeft = Pan(level, b, "ScaleLeft", PuzzleBalance_ScaleSide.Left);
        b.scaleRight = Pan(level, b, "ScaleRight", PuzzleBalance_ScaleSide.Right);
        GameObject shelf = level.Add("Shelf", b.gameObject);
        b.leftWeightStartSpawnPosition = level.Add("LeftStart", shelf).transform;
        b.rightWeightStartSpawnPosition = level.Add("RightStart", shelf).transform;
        // Each indicator is assigned to the field named after it plus "Indicator", for example
        // topLeftBarRedIndicator, which the tests read later.
        foreach (string name in new[] { "centerBarGreen", "centerBarOrange", "topCenterBarGreen", "topCenterBarOrange", "topCenterBarRed", "topLeftBarRed", "topRightBarRed" })
            b.Set(name + "Indicator", level.Add(name, b.gameObject));
        // Weight prefabs are built as assets with a collider, pickup and container, so the balance
        // can spawn them onto the shelf positions.
        b.weightBasePrefabList = new[] { 1, 2, 4, 8, 16 }.Select(w => Build.Asset("Tests/Weight" + w).With(typeof(BoxCollider), typeof(PickupProperty), typeof(WeightContainer))).ToArray();
        b.centralBar = level.Add("CentralBar", b.gameObject).transform;
        b.resultIndicator = level.Add("Indicator", b.gameObject).AddComponent<BalanceResultIndicator>();
        // The needle's limit is set here. The balance test then expects the needle at -w / (2 ×
        // target) for weight w on the left.
        b.resultIndicator.maximumPosition = -2f;
        return b;
    }

    /// <summary>A pan: its trigger zone with four slots in each group (multiplayer and single player).</summary>
    static GameObject Pan(PuzzleLevel level, PuzzleBalance b, string name, PuzzleBalance_ScaleSide side)
    {
        // The pan's BoxCollider is the trigger zone that Drop fires by hand. The pan turns it off
        // when the puzzle is solved.
        GameObject pan = level.Add(name, b.gameObject).With(typeof(BoxCollider));
        ScaleTriggerZone zone = pan.AddComponent<ScaleTriggerZone>();
        zone.scaleSide = side;
        // The first three groups are the multiplayer slot groups and the last three the
        // single-player ones. Each gets four slots, 24 in all.
        List<Transform>[] groups = { zone.positionRestriction1, zone.positionRestriction2, zone.positionRestriction3, zone.positionSPRestriction1, zone.positionSPRestriction2, zone.positionSPRestriction3 };
        for (int g = 0; g < groups.Length; g++)
            for (int i = 0; i < 4; i++)
            {
                Transform slot = level.Add(name + "Slot" + g + i, pan).transform;
                // Slots are spread 0.1 apart along x within a group and along z between groups, so
                // each slot has a position of its own that tests can compare.
                slot.localPosition = new Vector3(0.1f * i, 0f, 0.1f * g);
                groups[g].Add(slot);
            }
        return pan;
    }

    /// <summary>A weight let go over a pan: the pan's trigger, then the weight's FSM adds it.</summary>
    static void Drop(WeightContainer w, GameObject pan)
    {
        // This calls the trigger callback directly instead of relying on physics, so the pan
        // reserves a slot for the weight at once.
        pan.SendMessage("OnTriggerEnter", w.GetComponent<Collider>());
        // The weight then adds itself to the balance, as its FSM would when the player lets go.
        w.AddOnBalance(false);
    }

    /// <summary>count weights of the side that sum to target, or null.</summary>
    static List<WeightContainer> Subset(PuzzleBalance b, PuzzleBalance_ScaleSide side, int count, int target)
    {
        // Only the weights spawned for one side are considered. The balance marks each with the
        // side that owns it.
        var weights = b.GetComponentsInChildren<WeightContainer>().Where(w => w.scaleOwner == side).ToList();
        // This is a brute-force search over every subset as a bit mask. For example, with values
        // 1, 2 and 4, count 2 and target 3, mask 0b011 picks 1 and 2. The first match in mask
        // order is returned. The cost grows as 2^n, which is fine for a few weights.
        for (int mask = 0; mask < 1 << weights.Count; mask++)
        {
            var pick = weights.Where((w, i) => (mask >> i & 1) == 1).ToList();
            if (pick.Count == count && pick.Sum(w => w.WeightValue) == target)
                return pick;
        }
        return null;
    }

    /// <summary>The target and the spawned weights of each side.</summary>
    static string Weights(PuzzleBalance b)
    {
        // This fingerprint, such as "6:Left2,Left4,Right1", lets two runs with the same seed be
        // compared for identical targets and weights.
        return b.weightFinalResult + ":" + string.Join(",", b.GetComponentsInChildren<WeightContainer>().Select(w => w.scaleOwner + "" + w.WeightValue));
    }

    [Fact]
    public void Balance_SameSeedSameWeights_OnThePansTheyTiltTheBar_MoveTheNeedle_AndSolveAtTheTarget()
    {
        string earlier;
        // A first level with seed 11 is built, spawned and disposed only to record its weights.
        // The second level must reproduce them, so the draw depends on the seed alone.
        using (var before = new PuzzleLevel(seed: 11))
        {
            PuzzleBalance first = Balance(before, out _);
            before.Spawn();
            earlier = Weights(first);
        }
        using var level = new PuzzleLevel(seed: 11);
        PuzzleBalance b = Balance(level, out FsmListener fsm);
        // A pulley whose anchor sits 1 unit along the bar. The test later expects the pulley to
        // follow the anchor once the bar tilts.
        BalancePulley pulley = level.Add("Pulley").AddComponent<BalancePulley>();
        pulley.barPulletAnchor = level.Add("Anchor", b.centralBar.gameObject).transform;
        pulley.barPulletAnchor.localPosition = new Vector3(1f, 0f, 0f);
        level.Spawn();
        int target = b.weightFinalResult;
        Assert.Equal(earlier, Weights(b));
        // The target must be neither a multiple of 4 nor a power of two: t & (t - 1) is 0 only for
        // powers of two. For example, 6 passes, while 8 (8 & 7 = 0) and 12 (a multiple of 4) fail.
        Assert.True(target % 4 != 0 && (target & (target - 1)) != 0, "target " + target);
        Assert.Equal(1, fsm.Count("OnNewPuzzleResult"));
        // Each side must be able to reach the target with exactly totalOfWeightsNeeded of its own
        // weights. Otherwise the puzzle could not be solved.
        var left = Subset(b, PuzzleBalance_ScaleSide.Left, b.totalOfWeightsNeeded, target);
        var right = Subset(b, PuzzleBalance_ScaleSide.Right, b.totalOfWeightsNeeded, target);
        Assert.True(left != null && right != null);

        // right[0] belongs to the right side. One frame is run before it is picked up, so its
        // pickup property is ready for the press.
        PickupProperty refused = right[0].GetComponent<PickupProperty>();
        EngineHost.Frame();
        refused.OnRemotePressDown();
        // A right-side weight entering the left pan is refused: it gets no slot.
        b.scaleLeft.SendMessage("OnTriggerEnter", right[0].GetComponent<Collider>());
        Assert.Null(right[0].targetPosition);
        // Released while refused, the weight goes straight back to its shelf position.
        refused.OnRemotePressUp();
        Assert.Equal(right[0].shelfPosition, right[0].transform.position);
        Drop(left[0], b.scaleLeft);
        // 2.1 s gives the bar, needle and pulley time to settle. For example, with a weight of 2
        // and a target of 6, the bar must sit at -2 degrees about z and the needle at y ≈ -0.167.
        EngineHost.RunSeconds(2.1f);
        int w = left[0].WeightValue;
        Assert.Equal(w, b.weightOnLeft);
        Assert.Equal(0f, Quaternion.Angle(Quaternion.Euler(0f, 0f, -w), b.centralBar.localRotation), 1);
        Assert.Equal(-(float)w / (2 * target), b.resultIndicator.transform.localPosition.y, 3);
        // A lone weight on the left lights the top-left red indicator, showing the scale is tipped
        // that way.
        Assert.True(b.topLeftBarRedIndicator.activeSelf);
        Assert.Equal(pulley.barPulletAnchor.position, pulley.transform.position);
        Assert.Equal(left[0].targetPosition.position, left[0].transform.position);

        // All but right[0] go on the pans first, so the test can check the puzzle is not solved
        // one weight short.
        foreach (WeightContainer weight in left.Skip(1))
            Drop(weight, b.scaleLeft);
        foreach (WeightContainer weight in right.Skip(1))
            Drop(weight, b.scaleRight);
        Assert.False(b.puzzleCompleted);
        // The last right weight brings both sides to the target. Completion follows at once,
        // without waiting for a frame, with the green top-centre indicator on.
        Drop(right[0], b.scaleRight);
        Assert.True(b.puzzleCompleted && b.topCenterBarGreenIndicator.activeSelf);
        // Both pan triggers are switched off after the solve, so no weight can change the result
        // afterwards.
        Assert.False(b.scaleLeft.GetComponent<Collider>().enabled || b.scaleRight.GetComponent<Collider>().enabled);
        // The completion FSM event and the level's PuzzleEnd broadcast each fire once.
        Assert.Equal((1, 1), (fsm.Count("PuzzleBalanceCompleted"), level.Broadcasts.Count("PuzzleEnd")));
    }

    [Fact]
    public void Balance_MasterSide_RelaysItsRightWeights_AndTakesThePartnersLeftOnes()
    {
        using var level = new PuzzleLevel(seed: 11, side: Side.Master);
        PuzzleBalance b = Balance(level, out FsmListener fsm);
        level.Spawn();
        WeightContainer[] weights = b.GetComponentsInChildren<WeightContainer>();
        WeightContainer mine = weights.First(w => w.scaleOwner == PuzzleBalance_ScaleSide.Right);
        WeightContainer theirs = weights.First(w => w.scaleOwner == PuzzleBalance_ScaleSide.Left);
        // The master plays the right pan. The left pan's trigger and the partner's left weights
        // have their colliders off, while its own right weights keep theirs.
        Assert.False(b.scaleLeft.GetComponent<Collider>().enabled || theirs.GetComponent<Collider>().enabled);
        Assert.True(mine.GetComponent<Collider>().enabled);

        Drop(mine, b.scaleRight);
        // A local drop is relayed once through OnScaleWeightChanged. fsmData carries
        // "weight=slot=pan".
        Assert.Equal(1, fsm.Count("OnScaleWeightChanged"));
        Assert.Equal(mine.name + "=" + mine.targetPosition.name + "=ScaleRight", b.fsmData);
        ScaleTriggerZone zone = b.scaleRight.GetComponent<ScaleTriggerZone>();
        // Counts free slots across the three multiplayer groups of the right pan, which hold
        // twelve slots in all.
        Func<int> free = () => zone.availablePositionRestriction1.Count + zone.availablePositionRestriction2.Count + zone.availablePositionRestriction3.Count;
        // A second enter for a weight already on the pan leaves exactly one slot taken, so no
        // second slot is reserved.
        b.scaleRight.SendMessage("OnTriggerEnter", mine.GetComponent<Collider>());
        Assert.Equal(11, free());
        // Exit frees the slot and clears the weight's target position.
        b.scaleRight.SendMessage("OnTriggerExit", mine.GetComponent<Collider>());
        Assert.Equal((12, null), (free(), mine.targetPosition));

        Transform slot = b.scaleLeft.GetComponent<ScaleTriggerZone>().positionRestriction3[0];
        // The partner's message places its left weight in the named slot. After a frame, its value
        // counts on the left and it stands at that slot.
        b.UpdateBalanceWithWeightReceived(theirs.name + "=" + slot.name + "=ScaleLeft");
        EngineHost.Frame();
        Assert.Equal((theirs.WeightValue, slot.position), (b.weightOnLeft, theirs.transform.position));
        // A slot name of "null" removes the weight. After a frame, the left total is back to 0 and
        // the weight is on its shelf.
        b.UpdateBalanceWithWeightReceived(theirs.name + "=null=ScaleLeft");
        EngineHost.Frame();
        Assert.Equal((0, theirs.shelfPosition), (b.weightOnLeft, theirs.transform.position));
        // Still only one change event: applying the partner's updates and the trigger exit are not
        // relayed back.
        Assert.Equal(1, fsm.Count("OnScaleWeightChanged"));
    }

    [Fact]
    public void Balance_SinglePlayerScavengerWeights_ReachTheFixedTarget_AndCarryTheKeypadCode()
    {
        using var level = new PuzzleLevel(seed: 3);
        // The keypad is built first, so the balance's keypad crossover can take its code.
        PuzzleKeypad k = Keypad(level, pads: 1, digits: 4, nodes: 1);
        PuzzleBalance b = Balance(level, out _);
        b.useScavengerObjects = b.enableCrossPuzzle = true;
        b.crossPuzzle = PuzzleBalance.PuzzleBalanceCrossPuzzle.Keypad;
        // With a fixed solution of 5, the weights 4 and 1 on each pan solve it, while the weight
        // of 2 stays unused.
        b.fixedSolutionWeight = 5;
        b.weightPool = level.Add("Pool", b.gameObject);
        // Each weight sits inside a scavenger wrapper under the pool. It starts hidden from play
        // until its wrapper is clicked.
        var weights = new[] { 4, 1, 4, 1, 2 }.Select((value, i) =>
        {
            GameObject found = level.Add("Wrap" + i, b.weightPool).With(typeof(BoxCollider), typeof(PMClickableProperty), typeof(PuzzleScavengerObject));
            found.GetComponent<PuzzleScavengerObject>().movementSpeed = 0.2f;
            found.GetComponent<PuzzleScavengerObject>().discoveredPosition = level.Add("Found" + i).transform;
            GameObject weight = level.Add("PoolWeight" + i, found).With(typeof(BoxCollider), typeof(PickupProperty), typeof(WeightContainer));
            WeightContainer w = weight.GetComponent<WeightContainer>();
            w.WeightValue = value;
            w.pBalance = b;
            w.crossOverCrestIconPosition = level.Add("Icon", weight).transform;
            return w;
        }).ToList();
        level.Spawn();

        // Clicking each wrapper discovers its weight. After 0.3 s every weight must hang directly
        // under the pool, out of its wrapper.
        foreach (WeightContainer w in weights)
            Click(w.transform.parent);
        EngineHost.RunSeconds(0.3f);
        Assert.All(weights, w => Assert.Same(b.weightPool.transform, w.transform.parent));
        Drop(weights[0], b.scaleLeft);
        Drop(weights[1], b.scaleLeft);
        Drop(weights[2], b.scaleRight);
        // Three weights give 5 on the left but only 4 on the right, so the puzzle must not be
        // solved yet.
        Assert.False(b.puzzleCompleted);
        Drop(weights[3], b.scaleRight);

        Assert.True(b.puzzleCompleted);
        // The crossover values of the weights on the balance, in their order there, must spell the
        // keypad's current code, one digit per weight.
        Assert.Equal(k.GetCurrentSolution(), b.weightsOnBalance.Select(w => w.crossoverIntValue));
        // Each weight on the balance gets an instantiated symbol child, found by its clone name.
        Assert.All(b.weightsOnBalance, w => Assert.NotNull(w.transform.Find("Symbol(Clone)")));
        // The weight of 2, left off the balance, is hidden once the puzzle is solved.
        Assert.False(weights[4].gameObject.activeSelf);
    }

    [Fact]
    public void Balance_SolvedWithTheCrestCrossover_HangsTheChestCrestIconsOnTheFarthestWeights_AndTheMottoOnEachPan()
    {
        using var level = new PuzzleLevel(seed: 3);
        PuzzleBalance b = Balance(level, out _);
        b.useScavengerObjects = b.enableCrossPuzzle = true;
        b.crossPuzzle = PuzzleBalance.PuzzleBalanceCrossPuzzle.ChestAndCrest;
        b.leftScaleCrossPuzzleTag = level.Add("LeftTag", b.gameObject);
        b.rightScaleCrossPuzzleTag = level.Add("RightTag", b.gameObject);
        // Eight weights of value 1 with a target of 4 means four weights on each pan.
        b.fixedSolutionWeight = 4;
        b.resultIndicator = null; // this room's balance has no needle
        b.weightPool = level.Add("Pool", b.gameObject);
        var weights = Enumerable.Range(0, 8).Select(i =>
        {
            WeightContainer w = level.Add("PoolWeight" + i, b.weightPool).With(typeof(BoxCollider), typeof(PickupProperty), typeof(WeightContainer)).GetComponent<WeightContainer>();
            w.WeightValue = 1;
            w.pBalance = b;
            w.crossOverCrestIconPosition = level.Add("Icon", w.gameObject).transform;
            return w;
        }).ToList();
        GameObject[] pans = { b.scaleLeft, b.scaleRight };
        // Each pan gets a label position, where the test expects the crest's motto label to be
        // moved.
        foreach (GameObject pan in pans)
            pan.GetComponent<ScaleTriggerZone>().singlePlayerCrestCrossoverLabelPosition = level.Add("Label", pan).transform;
        level.Spawn();
        // The chest puzzle's solved crests: one per pan, two icons and a hidden motto label each.
        PuzzleChestCrests chest = level.Add("PuzzleChestCrests").AddComponent<PuzzleChestCrests>();
        CrestHelper[] crests = pans.Select(p =>
        {
            CrestHelper c = level.Add("Crest", chest.gameObject).AddComponent<CrestHelper>();
            foreach (string part in new[] { "IconA", "IconB" })
                c.IconsMeshFilters.Add(level.Add(part, c.gameObject).AddComponent<MeshFilter>());
            foreach (string part in new[] { "Motto", "MottoLabel" })
                c.MottosMeshFilter.Add(level.Add(part, c.gameObject).AddComponent<MeshFilter>());
            // The motto label starts hidden, so the test can see the balance show it.
            c.MottosMeshFilter[1].gameObject.SetActive(false);
            chest.SinglePlayerSolutionCrests.Add(c.gameObject);
            return c;
        }).ToArray();
        // The chest's results are marked as generated before any weight lands.
        chest.resultsWereGenerated = true;

        // i / 4 sends weights 0 to 3 to the left pan and 4 to 7 to the right.
        for (int i = 0; i < 8; i++)
            Drop(weights[i], pans[i / 4]);

        Assert.True(b.puzzleCompleted);
        for (int p = 0; p < 2; p++)
        {
            // Slots further out sort first: the pan's last two weights carry its crest's icons.
            Assert.Equal(new[] { weights[4 * p + 3].transform, weights[4 * p + 2].transform }, crests[p].IconsMeshFilters.Select(f => f.transform.parent));
            // The second motto filter is the label. It must end up under its pan and active, while
            // the crest object itself is hidden.
            Transform motto = crests[p].MottosMeshFilter[1].transform;
            Assert.True(motto.parent == pans[p].transform && motto.gameObject.activeSelf);
            Assert.False(crests[p].gameObject.activeSelf);
        }
    }

    // ------------------------------------------------------------------ keypad

    static readonly Sprite[] Numerals = Enumerable.Range(0, 11).Select(i => new Sprite { name = "Numeral" + i }).ToArray();

    /// <summary>The keypad FSM's check of a full entry: right ends the puzzle, wrong blinks and clears.</summary>
    sealed class CheckEntry : FsmStateAction
    {
        public override void OnEnter()
        {
            // The action finds the keypad puzzle above the FSM's owner, so one action class serves
            // any spawned keypad.
            PuzzleKeypad k = Owner.GetComponentInParent<PuzzleKeypad>();
            // Nothing happens until every digit is entered. A partial entry just returns to Idle.
            if (k.isSequenceComplete())
            {
                bool right = k.isSequenceCorrect();
                // The display blinks with success or failure first. Then a right code ends the
                // puzzle and a wrong one is cleared.
                k.BlinkDisplay(right);
                if (right)
                    k.CorrectSequenceEntered();
                else
                    k.ClearSequence();
            }
            // Finish always runs, so the Finished transition sends the FSM back to Idle, ready for
            // the next KeyPressed.
            Finish();
        }
    }

    /// <summary>The keypad puzzle as its prefab holds it (ten keys, display, FSM, infopads, the
    /// numeric symbol set), with position nodes for the infopads.</summary>
    static PuzzleKeypad Keypad(PuzzleLevel level, int pads, int digits, int nodes, Action<PuzzleKeypadDifficultySettings> set = null)
    {
        // Both session modes get Easy keypad settings, with pads and digits per player from the
        // arguments.
        var k = level.Puzzle<PuzzleKeypad>(Constants.PUZZLEKEYPAD, Puzzles.Keypad, settings: Build.BothModes<PuzzleKeypadDifficultySettings>(DifficultyType.Easy, s =>
        {
            // No forced solution, so the code comes from the level's seeded random draw.
            s.ForcedSolutionValue = PuzzleKeypadDifficultySettings.NoForcedSolution;
            s.nbInfopadsPerPlayer = pads;
            s.nbDigitsPerInfopads = digits;
            // Runs last, so a test's own settings override the defaults above.
            set?.Invoke(s);
        }));
        // A single numeric symbol set whose sprites are the eleven Numerals. Index 10 is the one
        // the display shows in an empty slot.
        k.Set("symbolSets", new List<PuzzleKeypad.SymbolSetData> { new PuzzleKeypad.SymbolSetData { Type = PuzzleKeypadDifficultySettings.SymbolSetType.Numeric, Sprites = Numerals.ToList() } });
        // Empty exclusion lists, so no puzzle tag or surface keeps an infopad off a node.
        k.Set("infopadExclusionTags", new Puzzles[0]);
        k.Set("infopadSurfacesExclusionTags", new PuzzleSurfaces[0]);
        k.Set("blinkMaterialSuccess", Mat("Success"));
        k.Set("blinkMaterialFailure", Mat("Failure"));
        GameObject symbol = Build.Asset("Tests/InfopadSymbol");
        symbol.AddComponent<InfopadSymbol>().Image = symbol.AddComponent<UnityEngine.UI.Image>();
        k.Set("infopadSymbolPrefab", symbol);
        GameObject pad = Build.Asset("Tests/Infopad");
        var padHelper = pad.AddComponent<PuzzleKeypadInfopadHelper>();
        padHelper.symbolsParent = Build.Child(pad, "Symbols").AddComponent<RectTransform>();
        padHelper.Symbols = new List<InfopadSymbol>();
        k.Set("infoPadPrefab", pad);

        GameObject keypad = Build.Asset("Tests/Keypad").With(typeof(BoxCollider), typeof(FocusableProperty));
        var helper = keypad.AddComponent<PuzzleKeypadKeypadHelper>();
        helper.SymbolsParent = Build.Child(keypad, "Display").AddComponent<RectTransform>();
        helper.DisplaySymbols = new List<InfopadSymbol>();
        helper.Keys = Enumerable.Range(0, 10).Select(i =>
        {
            GameObject key = Build.Child(keypad, "Key" + i).With(typeof(PMClickableProperty));
            // Keys are laid out on a three-wide grid: key 7 sits at (1, 2). The shuffle test
            // compares the set of these positions before and after input.
            key.transform.localPosition = new Vector3(i % 3, i / 3, 0f);
            Build.Child(key, "Symbol").AddComponent<SpriteRenderer>();
            KeypadKeys keypadKey = key.AddComponent<KeypadKeys>();
            keypadKey.myKeyValue = i;
            keypadKey.myKeypad = k;
            return keypadKey;
        }).ToList();
        // The FSM has two states. KeyPressed moves Idle to Check, where CheckEntry runs, and
        // Finished moves it back.
        helper.FSM = keypad.AddComponent<PlayMakerFSM>();
        helper.FSM.Fsm.AddState("Idle");
        helper.FSM.Fsm.AddState("Check", new CheckEntry());
        helper.FSM.Fsm.AddTransition("Idle", "KeyPressed", "Check");
        helper.FSM.Fsm.AddTransition("Check", FsmEvent.Finished.Name, "Idle");
        k.Set("keyPadPrefab", keypad);
        // One free node per infopad the test expects to be placed.
        for (int i = 0; i < nodes; i++)
            level.Node();
        return k;
    }

    /// <summary>
    /// Keys are found by value, not by list index, because key positions can be shuffled on input.
    /// </summary>
    static void Press(PuzzleKeypad k, int digit) { Click(k.spawnedKeypads[0].Keys.First(key => key.myKeyValue == digit)); }

    /// <summary>The digit each code position shows on the infopads (-1: hidden on all), failing
    /// when one shows on two pads.</summary>
    static int[] Revealed(PuzzleKeypad k)
    {
        // One entry per code digit, -1 until a pad reveals that position.
        int[] shown = Enumerable.Repeat(-1, k.GetCurrentSolution().Length).ToArray();
        foreach (PuzzleKeypadInfopadHelper pad in k.GetComponentsInChildren<PuzzleKeypadInfopadHelper>())
            for (int i = 0; i < shown.Length; i++)
                if (pad.Symbols[i].canRotate)
                {
                    Assert.Equal(-1, shown[i]);
                    // The digit is the sprite's index in Numerals. For example, Numerals[7] reads
                    // back as 7.
                    shown[i] = Array.IndexOf(Numerals, pad.Symbols[i].Image.sprite);
                }
        return shown;
    }

    [Fact]
    public void Keypad_SinglePlayer_CodeOnTheInfopads_WrongEntryBlinksAndClears_RightEntryEndsIt()
    {
        int[] earlier;
        // The same seed is spawned twice: the second keypad must draw the same code as the first.
        using (var before = new PuzzleLevel(seed: 3))
        {
            PuzzleKeypad first = Keypad(before, 2, 2, 2);
            before.Spawn();
            earlier = first.GetCurrentSolution();
        }
        using var level = new PuzzleLevel(seed: 3);
        PuzzleKeypad k = Keypad(level, pads: 2, digits: 2, nodes: 2);
        // Node positions are read before Spawn, because Spawn removes the nodes.
        var nodes = level.Root.GetComponentsInChildren<PuzzlePositionNode>().Select(n => n.transform.position).ToArray();
        level.Spawn();
        EngineHost.Frame();

        int[] code = k.GetCurrentSolution();
        Assert.Equal(earlier, code);
        // With 2 pads × 2 digits there are four digits, all different, and the first is never 0.
        Assert.Equal(4, code.Distinct().Count());
        Assert.NotEqual(0, code[0]);
        // Every position is revealed on exactly one pad, with the right digit.
        Assert.Equal(code, Revealed(k));
        // Infopads stand at the node positions. Both lists are sorted by x to ignore order.
        Assert.Equal(nodes.OrderBy(p => p.x), k.GetComponentsInChildren<PuzzleKeypadInfopadHelper>().Select(p => p.transform.position).OrderBy(p => p.x));

        var display = k.spawnedKeypads[0].DisplaySymbols;
        // The reversed code is always wrong: it has four distinct digits, so reversing changes it.
        int[] wrong = code.Reverse().ToArray();
        foreach (int d in wrong.Take(3))
            Press(k, d);
        // After three presses, display slot 1 shows the second digit entered.
        Assert.Same(Numerals[wrong[1]], display[1].Image.sprite);
        // The fourth press completes a wrong entry. The display blinks with the failure material
        // and every slot goes blank (Numerals[10]).
        Press(k, wrong[3]);
        Assert.Equal("Failure", display[0].Image.material.name);
        Assert.All(display, s => Assert.Same(Numerals[10], s.Image.sprite));
        // A digit outside the code is pressed during the blink. Slot 0 must stay blank, so the
        // press is not recorded.
        Press(k, Enumerable.Range(0, 10).First(d => !code.Contains(d)));
        Assert.Same(Numerals[10], display[0].Image.sprite);
        // After 2.6 s the blink material is gone.
        EngineHost.RunSeconds(2.6f);
        Assert.Null(display[0].Image.material);

        foreach (int d in code)
            Press(k, d);
        // The right code closes input and turns off the keypad's collider.
        Assert.False(k.canEnterSequence || k.spawnedKeypads[0].GetComponent<Collider>().enabled);
        // The keypad is the stage's only puzzle, so its end also moves the level to Progress1.
        Assert.Equal((1, LevelStateTag.Progress1), (level.Broadcasts.Count("PuzzleEnd"), Game.currentLevelStage));
    }

    [Fact]
    public void Keypad_RotatesRevealedSymbols_AndShufflesTheKeysOnInput()
    {
        using var level = new PuzzleLevel(seed: 3);
        PuzzleKeypad k = Keypad(level, 1, 4, 1, s =>
        {
            // With half of the four revealed symbols rotating at 180 degrees per second, two
            // symbols should have turned more than 45 degrees after 0.6 s (up to 108 degrees).
            s.percentSymbolsRotatingForInfopads = 0.5f;
            s.rotationSpeedDegreePerSecForInfopads = 180f;
            s.rotationIntervalSecForInfopads = 1f;
            s.shouldRandomizeSymbolsOnInput = true;
        });
        level.Spawn();
        EngineHost.Frame();
        var symbols = k.GetComponentInChildren<PuzzleKeypadInfopadHelper>().Symbols;
        EngineHost.RunSeconds(0.6f);
        var turned = symbols.Where(s => Quaternion.Angle(Quaternion.identity, s.transform.localRotation) > 45f).ToList();
        Assert.Equal(2, turned.Count);
        Assert.All(turned, s => Assert.True(s.canRotate));

        var keys = k.spawnedKeypads[0].Keys;
        var before = keys.Select(key => key.transform.localPosition).ToList();
        // Two presses in a row. After the 0.6 s run the keys have moved, but only to each other's
        // places.
        Press(k, 7);
        Press(k, 8);
        EngineHost.RunSeconds(0.6f);
        var after = keys.Select(key => key.transform.localPosition).ToList();
        Assert.NotEqual(before, after);
        // The positions, sorted, are the same before and after, so the shuffle is a permutation of
        // the grid.
        Assert.Equal(before.OrderBy(p => p.x).ThenBy(p => p.y), after.OrderBy(p => p.x).ThenBy(p => p.y));
        // Only the first press registers. The second slot still holds 10, the blank value.
        Assert.Equal(new[] { 7, 10 }, k.currentValue.Take(2));
    }

    [Fact]
    public void Keypad_TutorialEnabledAgain_ReusesItsKeypad_WithOneDisplaySlotPerDigit()
    {
        using var level = new PuzzleLevel(seed: 3);
        PuzzleKeypad k = Keypad(level, 1, 4, 1);
        level.Spawn();
        // The tutorial settings are set to the selected ones, then the object is disabled and
        // enabled again to run the keypad's set-up a second time.
        k.Set("tutorialDifficultySettings", k.selectedDifficultySettings);
        k.gameObject.SetActive(false);
        k.gameObject.SetActive(true);
        EngineHost.Frame();
        // The second set-up keeps the one spawned keypad and four display slots, with no duplicate
        // symbols under SymbolsParent.
        Assert.Single(k.spawnedKeypads);
        Assert.Equal(4, k.spawnedKeypads[0].DisplaySymbols.Count);
        Assert.Equal(4, k.spawnedKeypads[0].SymbolsParent.childCount);
    }

    [Fact]
    public void Keypad_Multiplayer_MasterSpawnsTheView_GuestBuildsItsOwnPadAndHalfTheKeys_AndEndsOnThePartnersRpc()
    {
        // The PhotonView asset must exist before either side looks it up.
        Build.Asset("PuzzleKeypadPhotonView").With(typeof(PhotonView), typeof(PuzzleKeypadPhotonViewProxy));
        // The master side is run first only to check that a key press there sends the display RPC.
        using (var master = new PuzzleLevel(seed: 3, side: Side.Master))
        {
            PuzzleKeypad mk = Keypad(master, pads: 1, digits: 2, nodes: 2, s => s.shouldHaveHalfKeys = true);
            master.Spawn();
            // Marks the level as loaded, so the master side goes ahead with its networked set-up
            // before the frame.
            Game.LevelLoaded();
            EngineHost.Frame();
            Click(mk.spawnedKeypads[0].Keys.First(key => key.gameObject.activeSelf));
            Assert.Equal("UpdateCurrentDisplayRPC", PhotonServer.SentRPCs.Last().Method);
        }
        using var level = new PuzzleLevel(seed: 3, side: Side.Guest);
        PuzzleKeypad k = Keypad(level, pads: 1, digits: 2, nodes: 2, s => s.shouldHaveHalfKeys = true);
        level.Spawn();
        EngineHost.Frame();

        int[] code = k.GetCurrentSolution();
        // On the guest side the keypad is controlled from the master.
        Assert.Equal(Puzzle.PuzzleControls.OpponentIsMaster, k.puzzleControls);
        Assert.Single(k.GetComponentsInChildren<PuzzleKeypadInfopadHelper>());
        int[] shown = Revealed(k);
        // Each player has 1 pad × 2 digits, so the guest sees two of the four positions, and each
        // shows the right digit.
        Assert.Equal(2, shown.Count(d => d >= 0));
        Assert.All(Enumerable.Range(0, 4).Where(i => shown[i] >= 0), i => Assert.Equal(code[i], shown[i]));
        var visible = k.spawnedKeypads[0].Keys.Where(key => key.gameObject.activeSelf).ToList();
        // With half keys, five of the ten keys are active on this side.
        Assert.Equal(5, visible.Count);

        // The partner creates the networked view. After a frame it hangs under the keypad puzzle
        // and is the puzzle's photonView.
        PhotonServer.RemoteInstantiate(level.Partner, "PuzzleKeypadPhotonView", Vector3.zero, Quaternion.identity);
        EngineHost.Frame();
        Assert.Same(k.transform, k.photonView.transform.parent);
        // A local press is recorded in currentValue[0] and sent only to the partner.
        Click(visible[0]);
        PhotonServer.SentRPC sent = PhotonServer.SentRPCs.Last();
        Assert.Equal(("UpdateCurrentDisplayRPC", level.Partner.ID), (sent.Method, sent.ReceiverIds.Single()));
        Assert.Equal(visible[0].myKeyValue, k.currentValue[0]);

        // The partner sends the full display and then the correct-sequence RPC. After a frame, the
        // display shows the code, input is closed, and PuzzleEnd is broadcast once.
        PhotonServer.RemoteRPC(level.Partner, k.photonView.viewID, "UpdateCurrentDisplayRPC", code.ToArray(), code.Length);
        PhotonServer.RemoteRPC(level.Partner, k.photonView.viewID, "CorrectSequenceEnteredRPC");
        EngineHost.Frame();
        Assert.Equal(code.Select(d => Numerals[d]), k.spawnedKeypads[0].DisplaySymbols.Select(s => s.Image.sprite));
        Assert.False(k.canEnterSequence);
        Assert.Equal(1, level.Broadcasts.Count("PuzzleEnd"));
    }

    // ------------------------------------------------------------------ boiler

    static PuzzleBoiler Boiler(PuzzleLevel level, out FsmListener fsm, DifficultyType difficulty = DifficultyType.Easy, LevelStateTag stage = LevelStateTag.Default)
    {
        // A three-second cycle timer. The harder-level test expects the digits to be redrawn by
        // 4.1 s and not yet at 2.6 s.
        var b = level.Puzzle<PuzzleBoiler>(Constants.PUZZLEBOILER, Puzzles.Boiler, stage, Build.BothModes<PuzzleBoilerDifficultySettings>(difficulty, s => s.cyclingTimer = 3f));
        fsm = FsmListener.On(b.gameObject, "OnNewPuzzleResult", "PuzzleBoilerCompleted", "OnValveValueChanged");
        GameObject g = b.gameObject;
        // Makes four child transforms named name0 to name3 under the boiler.
        Func<string, Transform[]> spots = name => Enumerable.Range(0, 4).Select(i => level.Add(name + i, g).transform).ToArray();
        b.valvesPositions = spots("ValvePosition");
        b.boxPositions = spots("BoxPosition");
        b.emblemPositions_Boilers = spots("BoilerEmblem");
        b.emblemPositions_Boxes = spots("BoxEmblem");
        b.frameEmblemPositions = spots("FrameEmblem");
        b.pullOfEmblems = spots("Emblem").Select(t => t.gameObject).ToArray();
        b.boxes = spots("Box").Select(t => t.gameObject.With(typeof(BoxCollider))).ToArray();
        b.boxLightsText = spots("BoxLamp").Select(t => Lamp(t.gameObject)).ToArray();
        b.valves = spots("Valve").Select(t => t.gameObject).ToArray();
        for (int i = 0; i < 4; i++)
        {
            b.valvesPositions[i].position = new Vector3(i, 1f, 0f);
            GameObject handle = level.Add("Handle", b.valves[i]).With(typeof(BoxCollider), typeof(TouchSwipeInCircleProperty));
            ValveControl valve = handle.AddComponent<ValveControl>();
            // Valve ids follow slot order, so valve i holds id i.
            valve.valveID = (ValveControl.ValveID)i;
            valve.boilerText = Lamp(level.Add("ValveText", handle));
            GameObject fire = level.Add("Fire", handle).With(typeof(ParticleSystem));
            // Guarded so a second particle renderer is not added when one already exists.
            if (!fire.GetComponent<ParticleSystemRenderer>())
                fire.AddComponent<ParticleSystemRenderer>();
            valve.boilerFire = fire.AddComponent<Flame_Intensity>();
            valve.boilerSteamParticle = level.Add("Steam", handle).AddComponent<ParticleSystem>();
        }
        b.sandTimer = level.Add("SandTimer", g);
        b.sandGlassGO = level.Add("SandGlass", b.sandTimer);
        Build.Renderer(b.sandGlassGO);
        b.sandGlasSupportGO = level.Add("SandSupport", g);
        b.frameKeypadPosition = level.Add("KeypadFrame", level.Add("Frame", g)).transform;
        // The boiler accepts numeric symbol sets, which the keypad crossover relies on.
        b.symbomSetsSupported.Add(PuzzleKeypadDifficultySettings.SymbolSetType.Numeric);
        return b;
    }

    static BoilerLampNumberSelect Lamp(GameObject go)
    {
        Build.Renderer(go);
        var lamp = go.AddComponent<BoilerLampNumberSelect>();
        // Three 1 × 1 textures fill the lamp's texture list. Only the offset and scale of the
        // material are checked.
        lamp.symbolTextures = new Texture[] { new Texture2D(1, 1), new Texture2D(1, 1), new Texture2D(1, 1) };
        return lamp;
    }

    /// <summary>
    /// includeInactive finds handles under valves hidden on a multiplayer side as well.
    /// </summary>
    static ValveControl[] Valves(PuzzleBoiler b) { return b.valves.Select(v => v.GetComponentInChildren<ValveControl>(true)).ToArray(); }

    /// <summary>The cell of each digit on the lamps' 3 x 3 sheet (5 is 9's cell, mirrored).</summary>
    static readonly int[] CellX = { 0, 1, 2, 0, 1, 2, 2, 0, 1, 2 }, CellY = { 2, 2, 2, 1, 1, 0, 1, 0, 0, 0 };

    static void AssertShows(BoilerLampNumberSelect lamp, int digit)
    {
        // offset = 0.333 × cell. For example, digit 3 at cell (0, 1) gives (0, 0.333), and digit 5
        // takes 9's cell (2, 0) with its y scale flipped to -0.333.
        Material m = lamp.GetComponent<Renderer>().material;
        Assert.Equal(new Vector2(0.333f * CellX[digit], 0.333f * CellY[digit]), m.GetTextureOffset("_MainTex"));
        Assert.Equal(digit == 5 ? -0.333f : 0.333f, m.GetTextureScale("_MainTex").y, 3);
    }

    static Vector2 PadPoint(float degrees)
    {
        // A point on a circle of radius 0.4 around the pad centre. 0 degrees gives (0.9, 0.5) and
        // 90 degrees gives (0.5, 0.1), since y is subtracted.
        return new Vector2(0.5f + 0.4f * Mathf.Cos(degrees * Mathf.Deg2Rad), 0.5f - 0.4f * Mathf.Sin(degrees * Mathf.Deg2Rad));
    }

    /// <summary>A circular swipe on the touchpad, a little at a time, until the valve reads value.</summary>
    static void Turn(ValveControl valve, int value)
    {
        var pad = valve.GetComponent<TouchSwipeInCircleProperty>();
        // The touch starts at 0 degrees. Each step moves 10 degrees forward while the value is
        // below the target and back while it is above.
        float angle = 0f;
        pad.OnRemoteTouchDown(PadPoint(angle), valve.transform);
        // The guard caps the swipe at 500 steps. The final assert then fails if the valve never
        // reached the value.
        for (int guard = 0; valve.valveValue != value && guard < 500; guard++)
        {
            angle += valve.valveValue < value ? 10f : -10f;
            pad.OnRemoteTouchDelta(PadPoint(angle), valve.transform);
        }
        pad.OnRemoteTouchUp(PadPoint(angle), valve.transform);
        Assert.Equal(value, valve.valveValue);
    }

    [Fact]
    public void Boiler_SinglePlayer_LampsShowTheDigits_ValvesTurnedToThemSolveIt()
    {
        using var level = new PuzzleLevel(seed: 5);
        PuzzleBoiler b = Boiler(level, out FsmListener fsm);
        level.Spawn();
        EngineHost.RunSeconds(0.6f);
        int[] digits = b.valvesSolutionValues.ToArray();
        // Four distinct digits, one per lamp in slot order.
        Assert.Equal(4, digits.Distinct().Count());
        for (int i = 0; i < 4; i++)
            AssertShows(b.boxLightsText[i], digits[i]);
        // On Easy the sand timer is hidden and the boxes cannot be clicked.
        Assert.False(b.sandTimer.activeSelf);
        Assert.All(b.boxes, box => Assert.False(box.GetComponent<Collider>().enabled));
        ValveControl[] valves = Valves(b);

        // At 9 the valve plays steam. At 5 it stops, and its text shows 5 with the mirrored cell.
        Turn(valves[0], 9);
        Assert.True(valves[0].boilerSteamParticle.isPlaying);
        Turn(valves[0], 5);
        Assert.False(valves[0].boilerSteamParticle.isPlaying);
        AssertShows(valves[0].boilerText, 5);
        // At value 5 the fire's start lifetime must be 1.5 + 4 × 0.16 = 2.14.
        Assert.Equal(1.5f + 4 * 0.16f, valves[0].boilerFire.GetComponent<ParticleSystem>().startLifetime, 4);
        // Valve 0 goes back to 0 before the solve starts.
        Turn(valves[0], 0);

        // Valves whose digit is 0 come first (false sorts before true). The last turn then
        // actually moves a valve, and the check before each turn still sees an unsolved boiler.
        foreach (int i in Enumerable.Range(0, 4).OrderBy(i => digits[i] != 0))
        {
            Assert.False(b.puzzleCompleted);
            Turn(valves[i], digits[i]);
        }
        Assert.True(b.puzzleCompleted);
        // Turning again after the solve must not raise completion or PuzzleEnd a second time.
        Turn(valves[0], digits[0]);
        Assert.Equal((1, 1), (fsm.Count("PuzzleBoilerCompleted"), level.Broadcasts.Count("PuzzleEnd")));
        Assert.All(b.boxLightsText, lamp => Assert.False(lamp.gameObject.activeSelf));
    }

    [Fact]
    public void Boiler_HarderLevels_FillAndFlipTheSandGlass_AndRedrawTheDigitsEachCycle()
    {
        using var level = new PuzzleLevel(seed: 5);
        PuzzleBoiler b = Boiler(level, out _, DifficultyType.Medium);
        level.Spawn();
        EngineHost.RunSeconds(0.6f);
        // On Medium the sand timer shows.
        Assert.True(b.sandTimer.activeSelf);
        Material sand = b.sandGlassGO.GetComponent<Renderer>().material;
        // At 2.6 s in total, the sand shader's fill sits around half way.
        EngineHost.RunSeconds(2f);
        Assert.InRange(sand.GetFloat("_SandInterpolation"), 0.3f, 0.7f);
        int[] before = b.valvesSolutionValues.ToArray();

        // At 4.1 s the first three-second cycle is over: the glass is flipped (_Reverse_On is 1)
        // and a new set of digits is shown.
        EngineHost.RunSeconds(1.5f);
        Assert.Equal(1f, sand.GetFloat("_Reverse_On"));
        Assert.NotEqual(before, b.valvesSolutionValues);
        AssertShows(b.boxLightsText[0], b.valvesSolutionValues[0]);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void Boiler_LampsWaitForTheLightsOrKeypadPuzzle(bool keypad)
    {
        using var level = new PuzzleLevel(seed: 5);
        // The other puzzle is in the Default stage, while the boiler waits in Progress1.
        Puzzle other = keypad ? Keypad(level, 1, 4, 1) : level.Puzzle<Puzzle>(Constants.PUZZLELIGHTS, Puzzles.LightSwitches);
        PuzzleBoiler b = Boiler(level, out _, stage: LevelStateTag.Progress1);
        b.puzzleLightsDependence = !keypad;
        b.puzzleKeypadDependence = keypad;
        level.Spawn();
        EngineHost.RunSeconds(0.6f);
        // While the puzzle it depends on is unsolved, the boiler's lamps stay hidden.
        Assert.All(b.boxLightsText, lamp => Assert.False(lamp.gameObject.activeSelf));

        // Ending the other puzzle shows the box lamps and each valve's text.
        other.EndPuzzle();

        Assert.All(b.boxLightsText, lamp => Assert.True(lamp.gameObject.activeSelf));
        Assert.All(Valves(b), v => Assert.True(v.boilerText.gameObject.activeSelf));
    }

    [Theory]
    [InlineData(4, true)]
    [InlineData(4, false)]
    [InlineData(5, true)]
    [InlineData(5, false)]
    public void Boiler_KeypadCrossover_TakesAFourDigitCode_AndLeavesALongerCodeIntact(int digits, bool keypadFirst)
    {
        using var level = new PuzzleLevel(seed: 5);
        // The keypad is built either before or after the boiler, so the result must not depend on
        // creation order.
        PuzzleKeypad k = keypadFirst ? Keypad(level, 1, digits, 1) : null;
        PuzzleBoiler b = Boiler(level, out _);
        k = k ?? Keypad(level, 1, digits, 1);
        b.enableCrossPuzzleWithKeypad = true;
        level.Spawn();
        EngineHost.RunSeconds(0.6f);

        int[] code = k.GetCurrentSolution();
        Assert.Equal(code, Revealed(k));
        Assert.Equal(4, b.valvesSolutionValues.Length);
        // The boiler keeps its own array, not the keypad's, even when the digits match.
        Assert.NotSame(code, b.valvesSolutionValues);
        // A four-digit code is copied onto the valves and the crossover stays on. A five-digit
        // code leaves the boiler's own digits and turns the crossover off.
        Assert.Equal(digits == 4, code.SequenceEqual(b.valvesSolutionValues));
        Assert.Equal(digits == 4, b.enableCrossPuzzleWithKeypad);
        // With the crossover on, the boxes are hidden and the keypad frame is shown. With it off,
        // the reverse holds.
        Assert.All(b.boxes, box => Assert.Equal(digits != 4, box.activeSelf));
        Assert.Equal(digits == 4, b.frameKeypadPosition.parent.gameObject.activeSelf);
        // In both cases valve 0 can still be turned to its digit.
        Turn(Valves(b)[0], b.valvesSolutionValues[0]);
    }

    [Fact]
    public void Boiler_ScavengerBoxes_UnlockTheValvesOnceAllAreFound()
    {
        using var level = new PuzzleLevel(seed: 5);
        PuzzleBoiler b = Boiler(level, out _);
        // All scavenger boxes are needed before the valves work.
        b.useScavengerObjects = b.needAllScavengerObjects = true;
        for (int i = 0; i < 4; i++)
        {
            // Each box becomes a discoverable object with a clickable property and a spot to move
            // to.
            var found = b.boxes[i].With(typeof(PMClickableProperty)).AddComponent<PuzzleScavengerObject>();
            found.movementSpeed = 0.2f;
            found.discoveredPosition = level.Add("Found" + i).transform;
        }
        level.Spawn();
        var valves = Valves(b).Select(v => v.GetComponent<Collider>()).ToArray();
        Assert.All(valves, c => Assert.False(c.enabled));

        // Three boxes found is not enough: the valve colliders stay off.
        foreach (GameObject box in b.boxes.Take(3))
            Click(box.transform);
        EngineHost.RunSeconds(0.3f);
        Assert.All(valves, c => Assert.False(c.enabled));
        // The fourth box unlocks all four valves once its 0.3 s move is done.
        Click(b.boxes[3].transform);
        EngineHost.RunSeconds(0.3f);
        Assert.All(valves, c => Assert.True(c.enabled));
    }

    [Fact]
    public void Boiler_Multiplayer_EachSideTurnsTwoValves_AndTakesThePartnersTwoByRelay()
    {
        bool[] masterValves;
        // The master's active valves are recorded in a separate level with the same seed.
        using (var master = new PuzzleLevel(seed: 5, side: Side.Master))
        {
            PuzzleBoiler mb = Boiler(master, out _);
            master.Spawn();
            masterValves = mb.valves.Select(v => v.activeSelf).ToArray();
        }
        using var level = new PuzzleLevel(seed: 5, side: Side.Guest);
        PuzzleBoiler b = Boiler(level, out FsmListener fsm);
        level.Spawn();
        EngineHost.RunSeconds(0.6f);
        bool[] mine = b.valves.Select(v => v.activeSelf).ToArray();
        // The guest gets exactly two valves, the ones the master does not have.
        Assert.Equal(2, mine.Count(a => a));
        Assert.Equal(masterValves.Select(a => !a), mine);
        // The keypad frame is hidden in multiplayer.
        Assert.False(b.frameKeypadPosition.parent.gameObject.activeSelf);

        ValveControl[] valves = Valves(b);
        int[] digits = b.valvesSolutionValues.ToArray();
        for (int i = 0; i < 4; i++)
        {
            Assert.False(b.puzzleCompleted);
            if (mine[i])
            {
                // Own valves are turned by touch. Each turn relays "valveID=digit" through
                // fsmData.
                Turn(valves[i], digits[i]);
                Assert.Equal(valves[i].valveID + "=" + digits[i], b.fsmData);
            }
            else
            {
                // Partner valves are set the way a relay would set them: fsmData first, then the
                // update call that reads it.
                b.fsmData = valves[i].valveID + "=" + digits[i];
                b.UpdateValvesValueWithData();
                Assert.Equal(digits[i], valves[i].valveValue);
            }
        }
        // Only the two local turns raise the change event, not the applied relays.
        Assert.Equal(2, fsm.Count("OnValveValueChanged"));
        Assert.True(b.puzzleCompleted);
    }

    [Fact]
    public void ValveBox_LidOpensAndClosesByClicks_IgnoringClicksWhileItMoves()
    {
        using var level = new PuzzleLevel();
        GameObject lid = level.Add("Lid");
        // The rotation is set before the components are added, and this rotation is the closed
        // pose.
        lid.transform.localEulerAngles = new Vector3(350f, 0f, 0f);
        Quaternion closed = lid.transform.localRotation;
        lid.With(typeof(PMClickableProperty), typeof(ValveBoxOpenAnimation));
        EngineHost.Frame();

        // The first click starts opening. The click at 1 s comes while the lid is still moving and
        // must be ignored.
        Click(lid.transform);
        EngineHost.RunSeconds(1f);
        Click(lid.transform);
        EngineHost.RunSeconds(1.1f);
        // After the opening finishes, the lid stands 80 degrees from closed.
        Assert.Equal(80f, Quaternion.Angle(closed, lid.transform.localRotation), 1);
        // Once the lid is at rest, a click closes it again within 2.1 s.
        Click(lid.transform);
        EngineHost.RunSeconds(2.1f);
        Assert.Equal(0f, Quaternion.Angle(closed, lid.transform.localRotation), 1);
    }

    // ------------------------------------------------------------------ x-ray

    static PuzzleXRay XRay(PuzzleLevel level, out FsmListener fsm)
    {
        var x = level.Puzzle<PuzzleXRay>(Constants.PUZZLEXRAY, Puzzles.XRay);
        fsm = FsmListener.On(x.gameObject, "OnNewPuzzleResult", "OnXRayLayoutchanged", "OnOpponentRibButtonPressed");
        // Eight rib buttons and the reset button. Each is assigned to the field named after it
        // plus "Button".
        foreach (string name in new[] { "LeftRib1", "LeftRib2", "LeftRib3", "LeftRib4", "RightRib1", "RightRib2", "RightRib3", "RightRib4", "reset" })
            x.Set(name + "Button", level.Add(name, x.gameObject).With(typeof(PMClickableProperty)).AddComponent<PuzzleInteractableButton>());
        x.xRayViewerSwitch = level.Add("ViewerSwitch", x.gameObject).With(typeof(PMClickableProperty)).AddComponent<PuzzleInteractableButton>();
        x.xRayViewerSwitch.isToggle = true;
        // Nine joints with a PhotonView each. The master lists their view ids and the guest
        // receives them.
        foreach (string joint in new[] { "SkullJaw", "ShoulderLeft", "ShoulderRight", "ElbowLeft", "ElbowRight", "HipLeft", "HipRight", "KneeLeft", "KneeRight" })
            x.Set(joint, level.Add(joint, x.gameObject).With(typeof(PhotonView)));
        x.xRayViewerRender = Build.Renderer(level.Add("Viewer", x.gameObject));
        // Material 0 is Off and 1 is On. The viewer switch toggles between them.
        x.xRayMaterialOnOff = new[] { Mat("Off"), Mat("On") };
        return x;
    }

    /// <summary>A seed whose first draw picks layout 1 (an X-ray without slides draws nothing before).</summary>
    static int SeedForLayout01()
    {
        // Starts at seed 1 and re-seeds until the first Range(1, 11) draw, an integer from 1 to
        // 10, comes out as 1.
        int seed = 1;
        for (Random.InitState(seed); Random.Range(1, 11) != 1; Random.InitState(++seed))
        {
        }
        return seed;
    }

    [Fact]
    public void XRay_MasterSide_RibButtonsMoveTheJointsUntilTheLayoutMatches_ResetZeroesThem()
    {
        using var level = new PuzzleLevel(seed: SeedForLayout01(), side: Side.Master);
        PuzzleXRay x = XRay(level, out FsmListener fsm);
        level.Spawn();
        // The players-loaded call starts the networked set-up, including the layout choice and, on
        // the master, the view-id list.
        x.OnPlayersFinishedLoadingLevel();

        Assert.IsType<PuzzleXRayLayout01>(x.currentLayout);
        Assert.Equal(Puzzle.PuzzleControls.LocalIsMaster, x.puzzleControls);
        // The list reads "joint=id,..." with nine distinct ids.
        Assert.Equal(9, x.jigsawPiecesViewIDList.Split(',').Select(p => p.Split('=')[1]).Distinct().Count());
        // The press sequence is LeftRib4 three times, LeftRib2 once and RightRib3 twice. The
        // layout must not match until after the sixth press.
        foreach (var button in new[] { x.LeftRib4Button, x.LeftRib4Button, x.LeftRib4Button, x.LeftRib2Button, x.RightRib3Button, x.RightRib3Button })
        {
            Assert.False(x.isLayoutCompleted);
            Click(button);
        }
        Assert.True(x.isLayoutCompleted);
        // Each press on the master relays one layout-change event.
        Assert.Equal(6, fsm.Count("OnXRayLayoutchanged"));
        EngineHost.RunSeconds(2.1f);
        // After 2.1 s the left shoulder has turned to (90, 115, 0).
        Assert.Equal(0f, Quaternion.Angle(Quaternion.Euler(90f, 115f, 0f), x.ShoulderLeft.transform.localRotation), 1);

        // Reset brings the four layout counters to a sum of zero, and the shoulder back to (90, 0,
        // 0).
        Click(x.resetButton);
        EngineHost.RunSeconds(2.1f);
        Assert.Equal(0, x.currentLayout.LS + x.currentLayout.LH + x.currentLayout.RE + x.currentLayout.RK);
        Assert.Equal(0f, Quaternion.Angle(Quaternion.Euler(90f, 0f, 0f), x.ShoulderLeft.transform.localRotation), 1);
    }

    [Fact]
    public void XRay_GuestSide_RelaysItsPresses_AppliesTheMastersPressesAndViewIds_SwitchesTheViewer()
    {
        using var level = new PuzzleLevel(seed: SeedForLayout01(), side: Side.Guest);
        PuzzleXRay x = XRay(level, out FsmListener fsm);
        level.Spawn();
        x.OnPlayersFinishedLoadingLevel();
        // The guest starts with no view-id list of its own.
        Assert.True(string.IsNullOrEmpty(x.jigsawPiecesViewIDList));

        Click(x.LeftRib4Button);
        // A guest press records the button's id and raises one opponent event, but leaves the
        // local layout unchanged (LS stays 0).
        Assert.Equal(("LeftRibButton4Pressed", 0, 1), (x.ribButtonIDPressed, x.currentLayout.LS, fsm.Count("OnOpponentRibButtonPressed")));
        // Applying the master's echo of that press sets both LS and RK to 3.
        x.OpponentPressedButton("LeftRibButton4Pressed");
        Assert.Equal((3, 3), (x.currentLayout.LS, x.currentLayout.RK));
        // Reset on the guest only records its id. LS stays 3 until the master's answer arrives.
        Click(x.resetButton);
        Assert.Equal(("ResetRibOrientation", 3), (x.ribButtonIDPressed, x.currentLayout.LS));

        // The "joint=id" pairs are applied to the named joints' PhotonViews.
        x.SetPiecesViewID("ShoulderLeft=1005,SkullJaw=1009");
        Assert.Equal((1005, 1009), (x.ShoulderLeft.GetComponent<PhotonView>().viewID, x.SkullJaw.GetComponent<PhotonView>().viewID));
        // The toggle switch turns the viewer's material to On, then back to Off.
        Click(x.xRayViewerSwitch);
        Assert.Equal("On", x.xRayViewerRender.sharedMaterial.name);
        Click(x.xRayViewerSwitch);
        Assert.Equal("Off", x.xRayViewerRender.sharedMaterial.name);
    }
}
