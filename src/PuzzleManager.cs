/*
 * Sets up the puzzles of a level and turns puzzle completions into stage transitions.
 * EnableTransitionActions seeds UnityEngine.Random with the game seed and keeps only the
 * transition set that matches the level index. It then collects every Puzzle in the scene,
 * configures and starts each one, and destroys the position markers. Each completion or
 * auto-completion raises a shared counter, fires OnAllPuzzlesCompleted once the counter reaches
 * the list size, and then either sends an event to the multiplayer state machine or advances the
 * stage locally. The remaining methods choose puzzles and placements from position nodes, the
 * puzzle enum, exclusion lists and surface support.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;
using System.Linq;
using UnityEngine.Analytics;

public class PuzzleManager : MonoBehaviour
{
    /// <summary>
    /// State machine on this same GameObject; Start caches it, and in multiplayer sessions the
    /// completion handlers send their events to it.
    /// </summary>
    PlayMakerFSM PMMultiplayerStates;
    public delegate void AllPuzzlesCompleted();
    public AllPuzzlesCompleted OnAllPuzzlesCompleted;

    public List<Puzzle> puzzleInstancesList = new List<Puzzle>();
    /// <summary>
    /// Shared by both completion handlers and compared with puzzleInstancesList.Count using &gt;=;
    /// with 3 puzzles the third completion fires OnAllPuzzlesCompleted, and every later completion
    /// fires it again.
    /// </summary>
    int puzzleCompletedCount = 0;

    public GameObject transitionActionsEasy;
    public GameObject transitionActionsMedium;
    public GameObject transitionActionsHard;

    [Header("MULTIPLAYER")]
    public Puzzles[] levelExclusionList;
    public Puzzles[] stateDefaultExclusionList;
    public Puzzles[] stateProgress1ExclusionList;
    public Puzzles[] stateProgress2ExclusionList;

    [Header("DEBUG")]
    public bool debugPuzzles = false;
    public Puzzles stateDefaultPuzzle = Puzzles.None;
    public Puzzles stateProgress1Puzzle = Puzzles.None;
    public Puzzles stateProgress2Puzzle = Puzzles.None;

    void Start()
    {
        PMMultiplayerStates = gameObject.GetComponent<PlayMakerFSM>();
    }

    #region Puzzles Init

    public void EnableTransitionActions()
    {
        // All three references must be present before anything changes, because one set is
        // activated and the other two are destroyed.
        if(transitionActionsEasy == null || transitionActionsMedium == null || transitionActionsHard == null)
        {
            Logger.Log("Transition Actions (Easy / Medium / Hard ) reference is missing", Logger.LogMessageType.Error);
            return;
        }

        transitionActionsEasy.SetActive(false);
        transitionActionsMedium.SetActive(false);
        transitionActionsHard.SetActive(false);     
        
        // Seeding happens before any puzzle generates its result, so the random draws made during
        // generation follow a sequence fixed by GameSeed.
        UnityEngine.Random.InitState(Singleton<GameManager>.Instance.lParams.GameSeed);
        Logger.Log("PuzzleManager: Seed: " + Singleton<GameManager>.Instance.lParams.GameSeed, Logger.LogMessageType.Normal);
        
        // Levels 0 to 3 use the easy set, 4 to 7 the medium set and 8 to 11 the hard set; any
        // other index leaves all three inactive and destroys none.
        switch (Singleton<GameManager>.Instance.currentLevelIndex)
        {
            case LevelIndex.level_0:
            case LevelIndex.level_1:
            case LevelIndex.level_2:
            case LevelIndex.level_3:
                transitionActionsEasy.SetActive(true);
                DestroyImmediate(transitionActionsMedium);
                DestroyImmediate(transitionActionsHard);
                // With two references set to null, a second call to this method hits the
                // missing-reference check and returns early.
                transitionActionsMedium = null;
                transitionActionsHard = null;
                break;
            case LevelIndex.level_4:
            case LevelIndex.level_5:
            case LevelIndex.level_6:
            case LevelIndex.level_7:
                transitionActionsMedium.SetActive(true);
                DestroyImmediate(transitionActionsEasy);
                DestroyImmediate(transitionActionsHard);
                transitionActionsEasy = null;
                transitionActionsHard = null;
                break;
            case LevelIndex.level_8:
            case LevelIndex.level_9:
            case LevelIndex.level_10:
            case LevelIndex.level_11:
                transitionActionsHard.SetActive(true);
                DestroyImmediate(transitionActionsEasy);
                DestroyImmediate(transitionActionsMedium);
                transitionActionsEasy = null;
                transitionActionsMedium = null;
                break;
        }
        
        // AddRange appends, so the list ends up with every Puzzle found in the scene, each then
        // configured with its own singlePlayerDifficulty.
        puzzleInstancesList.AddRange(FindObjectsOfType<Puzzle>());
        foreach (Puzzle puzzle in puzzleInstancesList)
        {
            puzzle.pManager = this;
            puzzle.ConfigureDifficulty(puzzle.singlePlayerDifficulty);
        }

        // Results are generated and puzzles started only after every puzzle has been configured in
        // the first pass.
        foreach (Puzzle puzzle in puzzleInstancesList)
        {
            puzzle.GenerateResult();
            puzzle.StartPuzzle();
            // The completion handler is added with += here; EnableNextPuzzle later assigns it with
            // =, which replaces any other handlers on that puzzle.
            puzzle.OnPuzzleCompleted += OnPuzzleCompleted;
        }


        // Position markers are destroyed only after the puzzles are set up; after this runs,
        // GetListOfPositions and the stage helpers find no nodes.
        RemoveAllPuzzleStagePositions();

        // Force the garbage collector to collect
        System.GC.Collect();

        //always disable autoComplete when puzzles are initializing
        //since the default value is expected to be FALSE.
        Singleton<DebugManager>.Instance.DisableAutoCompletePuzzles();
        
    }

    protected void RemoveAllPuzzleStagePositions()
    {
        PuzzlePositionNode[] stagesPositionList = FindObjectsOfType<PuzzlePositionNode>();
        for (int i = 0; i < stagesPositionList.Length; i++)
        {
            // The marker's whole GameObject is destroyed at once, not only the component.
            DestroyImmediate((stagesPositionList[i].gameObject));
            stagesPositionList[i] = null;
        }
    }

    #endregion

    public void EnableNextPuzzle()
    {
        Logger.Log("EnableNextPuzzle for stage: " + Singleton<GameManager>.Instance.currentLevelStage, Logger.LogMessageType.Normal);
        // Restarts each puzzle whose levelStage equals the current stage, which
        // NotifyTransitionManager advances after each transition.
        foreach(Puzzle puzzle in puzzleInstancesList)
        {
            if(puzzle.levelStage == Singleton<GameManager>.Instance.currentLevelStage)
            {
                puzzle.StartPuzzle();
                puzzle.OnPuzzleCompleted = new Puzzle.PuzzleCompleted(this.OnPuzzleCompleted);
            }
        }
    }

    #region Event Delegates Methods

    void NotifyTransitionManager()
    {
        // Once the timer has run out nothing happens: no broadcast, no stage change and no
        // interaction reset.
        if(Singleton<GameManager>.Instance.timer.GetRemainingTime() > 0)
        {
            Singleton<LifelinePlayer>.Instance.EnableAdjacentNavPoints(true);
            // Each stage maps to its own broadcast event; a stage past Progress2 sends nothing but
            // is still incremented below.
            switch (Singleton<GameManager>.Instance.currentLevelStage)
            {
                case LevelStateTag.Default:
                    PlayMakerFSM.BroadcastEvent("LaunchTransition1");
                    break;

                case LevelStateTag.Progress1:
                    PlayMakerFSM.BroadcastEvent("LaunchTransition2");
                    break;

                case LevelStateTag.Progress2:
                    PlayMakerFSM.BroadcastEvent("LaunchTransition3");
                    break;
            }
            // The stage advances right after the broadcast, so a later EnableNextPuzzle starts the
            // puzzles of the next stage.
            Singleton<GameManager>.Instance.currentLevelStage++;
            //resets the interaction after puzzle transition is triggered
            StartCoroutine(ResetInteractionType(0.5f));
        }
    }

    IEnumerator ResetInteractionType(float time)
    {
        // Waits the given time, 0.5 seconds from NotifyTransitionManager, before the controller
        // interaction is reset.
        yield return new WaitForSeconds(time);
        ControllerLogic.Instance.ResetInteractionType();
    }

    public void OnNotifyPuzzleCompleted()
    {
        NotifyTransitionManager();
    }

    public void OnPuzzleCompleted(Puzzle pCompleted)
    {
        // Counting happens before the session check, so the all-completed callback fires in both
        // single-player and multiplayer sessions.
        puzzleCompletedCount++;
        if (puzzleCompletedCount >= puzzleInstancesList.Count)
        {
            if(OnAllPuzzlesCompleted != null)
            {
                OnAllPuzzlesCompleted();
            }
        }

        // In multiplayer the state machine gets the event and no transition runs here; in
        // single-player the transition runs at once.
        if (Singleton<GameManager>.Instance.IsMultiplayerSession)
        {
            PMMultiplayerStates.SendEvent("OnNotifyPuzzleCompleted");
        }
        else
        {
            NotifyTransitionManager();
        }
    }

    public void OnPuzzleAutoComplete()
    {
        // Same counting and branching as OnPuzzleCompleted, but a different event name goes to the
        // state machine.
        puzzleCompletedCount++;
        if (puzzleCompletedCount >= puzzleInstancesList.Count)
        {
            if(OnAllPuzzlesCompleted != null)
            {
                OnAllPuzzlesCompleted();
            }
        }

        Logger.Log("PuzzleManager - Auto Complete Puzzle", Logger.LogMessageType.Normal);

        if (Singleton<GameManager>.Instance.IsMultiplayerSession)
        {
            PMMultiplayerStates.SendEvent("OnPuzzleAutoCompleted");
        }
        else
        {
            NotifyTransitionManager();
        }
    }
    #endregion
    
    #region Module Deprecated

    void AddPuzzlesForStages()
    {
        // Names of the puzzles created, joined into the analytics event at the end.
        List<String> puzzlesInstatiated = new List<String>();

        List<LevelStateTag> lstageTags = LifelineLibrary.GetEnumList<LevelStateTag>();
        PuzzlePositionNode[] stagesPositionList = FindObjectsOfType<PuzzlePositionNode>();
        // The nodes are shuffled once, so the index-based picks below change from run to run.
        LifelineLibrary.ShuffleArray<PuzzlePositionNode>(stagesPositionList);
        foreach (LevelStateTag lstageTag in lstageTags)
        {
            // get position and puzzle for level stage
            int puzzleCounter = 0;
            PuzzlePositionNode positionNode = null;
            Puzzles puzzleTag = Puzzles.None;
            // Walks the stage's available nodes by index until one yields a puzzle, bounded by the
            // total node count; with 5 nodes, 2 of them for this stage, indices 2 to 4 return null
            // and the loop ends at 5.
            do
            {
                positionNode = GetPositionForStage(lstageTag, stagesPositionList, puzzleCounter);
                if (positionNode != null)
                {
                    puzzleTag = GetPuzzleForStageAndSurface(lstageTag, positionNode);
                }
                puzzleCounter++;
            }
            while (puzzleTag == Puzzles.None && puzzleCounter < stagesPositionList.Length);

            // A stage with no node or no fitting puzzle gets no puzzle and is skipped.
            if (positionNode == null || puzzleTag == Puzzles.None)
            {
                continue;
            }

            // instiate the stage puzzle
            string puzzleName = puzzleTag.PuzzleEnumToString();
            puzzlesInstatiated.Add(puzzleName);

            // The prefab is loaded from Resources under the enum's string name, so an asset with
            // that name must exist.
            GameObject puzzleObj = Instantiate(Resources.Load(puzzleName, typeof(GameObject))) as GameObject;
            if (puzzleObj)
            {
                puzzleObj.name = puzzleName;
                puzzleObj.transform.parent = positionNode.gameObject.transform;
                // Marking the node as taken keeps GetPositionForStage and GetListOfPositions from
                // offering it again.
                positionNode.isAvailable = false;
                puzzleObj.transform.position = positionNode.gameObject.transform.position;
                puzzleObj.transform.rotation = positionNode.gameObject.transform.rotation;

                Puzzle puzzleComponent = puzzleObj.GetComponent<Puzzle>();
                if (puzzleComponent)
                {
                    puzzleComponent.pManager = this;
                    puzzleComponent.levelStage = lstageTag;
                    // Each stage takes its difficulty from the level parameters; any other stage
                    // tag falls back to Easy.
                    switch (lstageTag)
                    {
                        case LevelStateTag.Default:
                            puzzleComponent.ConfigureDifficulty(Singleton<GameManager>.Instance.lParams.difficultyPuzzle1);
                            break;

                        case LevelStateTag.Progress1:
                            puzzleComponent.ConfigureDifficulty(Singleton<GameManager>.Instance.lParams.difficultyPuzzle2);
                            break;

                        case LevelStateTag.Progress2:
                            puzzleComponent.ConfigureDifficulty(Singleton<GameManager>.Instance.lParams.difficultyPuzzle3);
                            break;

                        default:
                            puzzleComponent.ConfigureDifficulty(DifficultyType.Easy);
                            break;
                    }

                    puzzleComponent.GenerateResult();
                    // Added to the list only when it has a Puzzle component, so
                    // GetPuzzleForStageAndSurface excludes this type for the stages that follow.
                    puzzleInstancesList.Add(puzzleComponent);
                }
                else
                {
                    Logger.Log(puzzleName + " does not have a puzzle component", Logger.LogMessageType.Error);
                }
            }
            else
            {
                Logger.Log("PuzzleManager::AddSelectedPuzzlesOnRoom - Puzzle " + puzzleName + " not created. Check if it exists inside Resource folder!", Logger.LogMessageType.Error);
            }
        }

        String puzzles = string.Join(",", puzzlesInstatiated.ToArray());
        // Sends the level name and the names of the created puzzles as one string separated by
        // commas.
        Analytics.CustomEvent("PuzzlesPlayedOnRoom", new Dictionary<string, object>
            {
                { "RoomName", Singleton<GameManager>.Instance.lParams.selectedLevel.LevelEnumToString() },
                { "PuzzlesPlayed", puzzles }
            }
        );
    }

    PuzzlePositionNode GetPositionForStage(LevelStateTag lstageTag, PuzzlePositionNode[] positionNodeList, int nextAvailableIndex)
    {
        // Filters to the available nodes of the stage and returns the one at nextAvailableIndex in
        // that filtered list, or null when the index is past its end.
        List<PuzzlePositionNode> tmpPositionNodeList = new List<PuzzlePositionNode>();
        foreach (PuzzlePositionNode positionNode in positionNodeList)
        {
            if (positionNode.levelState == lstageTag && positionNode.isAvailable == true)
            {
                tmpPositionNodeList.Add(positionNode);
            }
        }

        if (tmpPositionNodeList.Count > 0 && nextAvailableIndex < tmpPositionNodeList.Count)
        {
            return tmpPositionNodeList[nextAvailableIndex];
        }

        return null;
    }

    public List<PuzzlePositionNode> GetListOfPositions(Puzzles[] exclusionTags, LevelStateTag lstageTag, PuzzleSurfaces[] surfaceExclusionTags)
    {
        // Scans every node in the scene on each call and keeps the available nodes of the stage
        // whose surface is not excluded and whose own exclusion list shares no entry with
        // exclusionTags; an empty exclusionTags passes all such nodes.
        PuzzlePositionNode[] positionNodeList = FindObjectsOfType<PuzzlePositionNode>();
        List<PuzzlePositionNode> returnArray = new List<PuzzlePositionNode>();

        foreach (PuzzlePositionNode ppNode in positionNodeList)
        {
            if (ppNode.isAvailable == false) { continue; }

            if (ppNode.levelState != lstageTag) { continue; }

            if (Array.Exists(surfaceExclusionTags, tag => tag == ppNode.surface))
            { continue; }

            List<Puzzles> exclusionListForNode = new List<Puzzles>(ppNode.puzzleExclusionList);
            bool allclear = true;
            foreach (Puzzles exclusion in exclusionTags)
            {
                if (exclusionListForNode.Contains(exclusion))
                {
                    allclear = false;
                    break;
                }
            }

            if (true == allclear)
            {
                returnArray.Add(ppNode);
            }
        }

        return returnArray;
    }

    Puzzles GetPuzzleForStageAndSurface(LevelStateTag lstageTag, PuzzlePositionNode positionNode)
    {
        List<Puzzles> availablePuzzles = LifelineLibrary.GetEnumList<Puzzles>();
        List<Puzzles> exclusionList = new List<Puzzles>();
        // The exclusions combine the level list, the node's own list, the stage list and every
        // puzzle type already in puzzleInstancesList, so a type already placed is not chosen
        // again.
        exclusionList.AddRange(levelExclusionList);
        exclusionList.AddRange(positionNode.puzzleExclusionList);

        // A stage other than these three adds no stage list but still goes through the normal pick
        // below.
        switch (lstageTag)
        {
            case LevelStateTag.Default:
                if (debugPuzzles)
                {
                    return stateDefaultPuzzle;
                }
                else
                {
                    exclusionList.AddRange(stateDefaultExclusionList);
                }
                break;

            case LevelStateTag.Progress1:
                if (debugPuzzles)
                {
                    return stateProgress1Puzzle;
                }
                 else
                {
                    exclusionList.AddRange(stateProgress1ExclusionList);
                }
                break;

            case LevelStateTag.Progress2:
                if (debugPuzzles)
                {
                    return stateProgress2Puzzle;
                }
                else
                {
                    exclusionList.AddRange(stateProgress2ExclusionList);
                }
                break;
        }

        foreach (Puzzle puzzle in puzzleInstancesList)
        {
            exclusionList.Add(puzzle.puzzleType);
        }

        // remove exclusion puzzles from availablePuzzles
        if (exclusionList.Count > 0)
        {
            foreach (Puzzles exclusion in exclusionList)
            {
                if (availablePuzzles.Contains(exclusion))
                {
                    availablePuzzles.Remove(exclusion);
                }
            }
        }

        // The loop below walks this shuffled copy, so any fitting puzzle can be chosen.
        Puzzles[] puzzlesList = availablePuzzles.ToArray();
        LifelineLibrary.ShuffleArray<Puzzles>(puzzlesList);

        // With nothing left after the exclusions, None is returned and the caller goes on to its
        // next node.
        if (availablePuzzles.Count == 0)
        {
            Logger.Log("No Puzzle available for state:" + lstageTag, Logger.LogMessageType.Normal);
            return Puzzles.None;
        }

        foreach (var pt in puzzlesList)
        {
            // A puzzle qualifies only if an entry in Constants.PuzzleXSurfaceList names it and
            // supports the node's surface; if no entry does, None is returned.
            foreach (Constants.PuzzleXSurface pX in Constants.PuzzleXSurfaceList)
            {
                if (pX.puzzle == pt && true == pX.SuportedSurface(positionNode.surface))
                {
                    return pt;
                }
            }
        }
        return Puzzles.None;
    }

    #endregion
}
