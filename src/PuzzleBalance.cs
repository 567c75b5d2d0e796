/*
 * Runs a two-plate balance puzzle: it picks a target sum, sets out weights of 1, 2, 4, 8 and 16
 * for each plate, and completes when each plate on its own holds exactly that sum. OnConfigure has
 * to run first, because it stores the difficulty settings and builds the candidate right-side
 * sets. GenerateResult then either reads hand-placed weights from a pool (single player scavenger
 * or crossover setups) or starts GenerateBalanceWeights, which searches random left sets and
 * spawns the chosen weights. AddWeight and RemoveWeight keep the plate sums, tilt the bar and
 * check the solution, and in networked modes they relay each change as a name=target=scale string
 * through a PlayMakerFSM event. On completion with a crossover, the weights on the plates are
 * labelled with keypad digits or crest icons taken from another puzzle.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using GVR.Entity;

public class PuzzleBalance : Puzzle
{
    /// <summary>
    /// Assigned in OnConfigure, which falls back to a default instance when the cast fails. It is
    /// read by GenerateCombinationRangeValues, SpawnWeights and GenerateBalanceWeights, so
    /// generation depends on OnConfigure having run.
    /// </summary>
    private PuzzleBalanceDifficultySettings selectedDifficultySettings;
    /// <summary>
    /// Pool for left-side weights: GenerateBalanceWeights draws from these five values with
    /// repeats. They are also the values InstantiateWeight maps to a prefab slot.
    /// </summary>
    private static int[] inputData = { 1, 2, 4, 8, 16 };
    /// <summary>
    /// A common sum found in this list, or one divisible by 4, is skipped as a target in
    /// GenerateBalanceWeights. For example, 1, 2, 4, 8 and 12 are skipped, while 3, 5, 6, 7 and 9
    /// can be chosen.
    /// </summary>
    private static int[] bitValueRule = { 1, 2, 4, 8, 16,32,64,128 };

    /// <summary>
    /// Fourteen values: the five weights twice, then 1, 2, 4 and 8 again.
    /// GenerateCombinationRangeValues shuffles them and takes every subset of
    /// TotalOfWeightsAvailable members as a candidate right-side set. Equal values repeat, so the
    /// same multiset can appear as several candidates.
    /// </summary>
    private static int[] solutionListData = { 1, 2, 4, 8,16 ,1,2,4,8,16, 1,2,4,8 };

    /// <summary>
    /// Selects which other puzzle in the scene supplies symbols for the weights once the balance is
    /// solved. OnValidate keeps this at None exactly when enableCrossPuzzle is off, and at Keypad
    /// if crossover is turned on while it was None.
    /// </summary>
    public enum PuzzleBalanceCrossPuzzle
    {
        None = 0,
        Keypad = 1,
        ChestAndCrest = 2,
    }


    #region public vars
    #region Puzzle Debug
    [Header("Debug Mode")]
    public bool UpdateDebugMode = false;

    /// <summary>
    /// it's set to true when a solution is found
    /// </summary>
	public bool solutionFound = false;
    /// <summary>
    /// These four counters are recomputed for each candidate target in GenerateBalanceWeights. For
    /// the right and left sides they hold the number of size-matched subsets whose sum equals the
    /// target exactly. GenerateBalanceWeights also loops only while solutionFound is false, so a
    /// value already true when it starts skips the search and respawns the current lists.
    /// </summary>
    public int totalOfSolutionsRightScale = 0;
    public int totalOfSolutionsLeftScale = 0;
    /// <summary>
    /// Set by CheckSolution once both plates reach the target, and reset by GenerateResult. While
    /// it is true, AddWeight and RemoveWeight ignore every change and UpdateBalanceScales no longer
    /// calls CheckSolution.
    /// </summary>
    public bool puzzleCompleted = false;
    #endregion

    #region singleplayer option
    /// <summary>
    /// In single player mode, GenerateResult takes the SetupSPBalance path when this is on.
    /// OnValidate forces it on whenever fixedWeightPositionOnPlates is set.
    /// </summary>
    [Header("Single Player Configuration")]
    /// <summary>
    /// it is used when you need to use the balanca as a single player puzzle.
    /// its necessary to set a solution weight that will never change. 
    /// </summary>
    [Tooltip("You must set the solution weight if it's true")]
    public bool useScavengerObjects;

    /// <summary>
    /// this value must be set in the case you use scavenger objects
    /// </summary>
    [Tooltip("it must be set in the case you use scavenger objects")]
    public int fixedSolutionWeight;

    /// <summary>
    /// this option if enabled make the weight have a defined position to be putted
    /// </summary>
    [Tooltip("The Weights will always to the same position on the plate. Warning: The crossover with Keypad and Boiler are disable when this option is enable!")]
    [HideInInspector]
    public bool fixedWeightPositionOnPlates;

    /// <summary>
    /// Parent of the hand-placed weights and their scavenger wrappers. Single player setup reads
    /// its children, and GenerateResult hides it whenever weights are generated and spawned
    /// instead.
    /// </summary>
    public GameObject weightPool;
    /// <summary>
    /// Its children's local positions are permuted among themselves by
    /// ShuffeScavengerTargetPosition.
    /// </summary>
    public GameObject weightScavengerTargetPositions;

    /// <summary>
    /// this option when enabled will change the scavenger objects for the crossover with another puzzle. if this option is enabled you must set up the crossoverpuzzle var
    /// </summary>
    public bool enableCrossPuzzle;

    /// <summary>
    /// Read by SetCrossOverPuzzle once the balance is solved. The None case only logs an error.
    /// </summary>
    public PuzzleBalanceCrossPuzzle crossPuzzle;
    #region hideTags on singleplayer
    /// <summary>
    /// Shown on both plates by GenerateResult only in single player mode with the ChestAndCrest
    /// crossover.
    /// </summary>
    public GameObject leftScaleCrossPuzzleTag;
    public GameObject rightScaleCrossPuzzleTag;
    #endregion
    /// <summary>
    /// Found by the object name PuzzleKeypad in SetCrossOverPuzzle. GetKeypadKeySymbol searches its
    /// key children for a matching digit.
    /// </summary>
    [HideInInspector]
    public PuzzleKeypad pKeypad;

    [HideInInspector]
    public PuzzleChestCrests pChestCrests;
    /// <summary>
    /// keypadSolution holds the keypad's digits in order; crestsSolution must hold exactly two
    /// crest objects, one per plate, for LinkChestCrestSolution to proceed.
    /// </summary>
    protected int[] keypadSolution;
    protected List<GameObject> crestsSolution;
    /// <summary>
    /// When set, it replaces the renderer material of every crest icon moved onto a weight.
    /// </summary>
    public Material crestIconMaterial;

    #region Single Player Solution values
    /// <summary>
    /// Per candidate target, these count the subset sums on each side that fall just above the
    /// target, within nearestCombinationDelta. They are compared with MaximumNearestCombinations.
    /// </summary>
    public int totalOfNearestCombinationsOnRightSet = 0;
    public int totalOfNearestCombinationsOnLeftSet = 0;
    #endregion
    #endregion
    /// <summary>
    /// Redrawn on every attempt in GenerateBalanceWeights from QuantityNeededRange. It is the exact
    /// number of weights a plate must hold in each counted combination.
    /// </summary>
    [Header("Generate Values")]
    public int totalOfWeightsNeeded = 1;
    /// <summary>
    /// Defines the near-miss window: a subset sum s counts as near when target &lt; s &lt;= target
    /// + delta. With target 6 and delta 4, sums 7 to 10 count, but 6 and 11 do not.
    /// </summary>
    public int nearestCombinationDelta = 4;

    /// <summary>
    /// Base scale that contains x weights on the left
    /// </summary>
    public List<int> leftScaleWeightList = new List<int>();
    /// <summary>
    /// List in case you need to have different weight scimulation on the scene
    /// </summary>
    protected List<int> leftScaleWeightSumValuesList = new List<int>();
    /// <summary>
    /// Strings in the form "4+2+1" produced by GetAllPossibleSolutions. The matching sum lists hold
    /// the totals at the same indices.
    /// </summary>
    protected List<string> leftScaleWeightCombinationsValuesList = new List<string>();
    protected List<string> rightScaleWeightCombinationsValuesList = new List<string>();
    /// <summary>
    /// Base scale that contains x weights on the rigth
    /// </summary>
    public List<int> rightScaleWeightList = new List<int>();
    /// <summary>
    /// List in case you need to have different weight scimulation on the scene
    /// </summary>
    protected List<int> rightScaleWeightSumValuesList = new List<int>();
    /// <summary>
    /// Scratch list that GenerateBalanceWeights reuses for two different intersections: shared
    /// weight values, then shared subset sums.
    /// </summary>
    protected List<int> commonValues = new List<int>();

    /// <summary>
    /// to check the combinations to the right with weights not on the left
    /// </summary>
    protected List<string> possibleCombinationsForTheRightScale = new List<string>();

    /// <summary>
    /// Spawned weight objects. SpawnWeights destroys them before a respawn, and EndPuzzle clears
    /// their trigger-zone flag.
    /// </summary>
    protected List<GameObject> newWeightGOList = new List<GameObject>();
    #endregion

    #region GameObjects and References
    /// <summary>
    /// Each plate carries a Collider and a ScaleTriggerZone. Its GameObject name is compared with
    /// WeightContainer.scaleName to decide which sum a weight changes.
    /// </summary>
    [Header("Puzzle Objects")]
    public GameObject scaleLeft;
    public GameObject scaleRight;
    /// <summary>
    /// Start of each shelf row. Left weights run toward +x from leftWeightStartSpawnPosition, and
    /// right weights run toward -x from rightWeightStartSpawnPosition.
    /// </summary>
    public Transform leftWeightStartSpawnPosition;
    public Transform rightWeightStartSpawnPosition;

    /// <summary>
    /// Toggled only by UpdateBalanceIndicatorFeedback, which turns all seven off before enabling
    /// the ones that match the current sums.
    /// </summary>
    [Header("Puzzle Feedback Indicator")]
    public GameObject centerBarGreenIndicator;
    public GameObject centerBarOrangeIndicator;

    public GameObject topCenterBarGreenIndicator;
    public GameObject topCenterBarOrangeIndicator;
    public GameObject topCenterBarRedIndicator;
    public GameObject topLeftBarRedIndicator;
    public GameObject topRightBarRedIndicator;

    /// <summary>
    /// 1 - 2 - 4 - 8 - 16
    /// </summary>
    [Space() ]
    public GameObject[] weightBasePrefabList;
    /// <summary>
    /// Cloned by InstantiateWeight when weightBasePrefabList does not have exactly five entries.
    /// </summary>
    public GameObject baseWeight;
    /// <summary>
    /// Rotated about its local z axis by UpdateBalanceScales to show the imbalance.
    /// </summary>
    public Transform centralBar;
    /// <summary>
    /// Optional. It is initialised in GenerateResult and fed a fill percentage in
    /// UpdateBalanceScales.
    /// </summary>
    public BalanceResultIndicator resultIndicator;
    #endregion

    #region Bolts feedback relative variables
    /// <summary>
    /// Fetched in Start. GenerateBalanceWeights looks it up again if it is still unset when a
    /// result is found.
    /// </summary>
    protected PlayMakerFSM pFSM;
    /// <summary>
    /// weight info to send to the pFSM controller their param's
    /// </summary>
    public string fsmData = "";
    #endregion

    #region weight balance control
    #region puzzle current values
    /// <summary>
    /// weightFinalResult is the sum each plate must hold on its own, not the combined sum. It is -1
    /// during a search and fixedSolutionWeight in scavenger mode.
    /// </summary>
    [Header("Puzzle Current Values")]
    /// <summary>
    /// Final Weight value for both scales
    /// </summary>
    public int weightFinalResult = 0; 
    /// <summary>
    /// value sum of the weights on left
    /// </summary>
    public int weightOnLeft = 0; 
    /// <summary>
    /// value sum of the weights on right
    /// </summary>
    public int weightOnRight = 0; 
    /// <summary>
    /// Weights currently on either plate, added and removed by AddWeight and RemoveWeight. After a
    /// solve, SortWeightDistanceToLeft reorders it, and the crossover links follow that order.
    /// </summary>
    public List<WeightContainer> weightsOnBalance = new List<WeightContainer>(); 
    #region Scale Sound
	/// <summary>
	/// Played when one of the weights have been locked. 
	/// </summary>
	[Header("Puzzle Scale sounds")]
	public string balanceDialLockInPlaceSound = "Play_PZ3_B_Balance_Dial_Lock_In_Place";
	/// <summary>
	/// Played when a weight moves across the scale. 
	/// </summary>
	public string balanceMoveSound = "Play_PZ3_B_Balance_Move";
	#endregion
	#endregion
	#endregion
    #region public functions
    /// <summary>
    /// Caches the PlayMakerFSM used for every event this class sends.
    /// </summary>
    void Start ()
    {
        pFSM = base.gameObject.GetComponent<PlayMakerFSM>();
    }

    /// <summary>
    /// Editor-time consistency rules: fixed plate positions force scavenger mode and turn crossover
    /// off. With crossover on, the crossPuzzle setting cannot stay None; with it off, crossPuzzle
    /// is reset to None.
    /// </summary>
    void OnValidate()
    {
        if (fixedWeightPositionOnPlates)
        {
            enableCrossPuzzle = false;
            useScavengerObjects = true;
        }

        if (enableCrossPuzzle)
        {
            if (crossPuzzle == PuzzleBalanceCrossPuzzle.None)
            {
                crossPuzzle = PuzzleBalanceCrossPuzzle.Keypad;
            }
        }
        else
        {
            crossPuzzle = PuzzleBalanceCrossPuzzle.None;
        }
    }

    public override void StartPuzzle()
    {
        base.StartPuzzle();
        // Empties the on-balance list for a new round; the plate sums are not touched here.
        weightsOnBalance.Clear();
    }

    /// <summary>
    /// Completes the puzzle
    /// </summary>
    public override void EndPuzzle()
    {
        // Clears the trigger-zone flag on each spawned weight before the completion event goes
        // out. Hand-placed pool weights are not in this list.
        foreach (GameObject item in newWeightGOList)
        {
            PickupProperty pickUpProp = item.GetComponent<PickupProperty>();
            pickUpProp.isInTriggerZone = false;
        }
          

        this.pFSM.SendEvent("PuzzleBalanceCompleted");
        base.EndPuzzle();
    }

    /// <summary>
    /// Generates the weights the user must balance in order to produce the correct sum
    /// </summary>
    public override void GenerateResult()
    {
        // Resets completion, then chooses how weights are produced: from the pool in single player
        // scavenger or crossover setups, or through the random search otherwise.
        base.GenerateResult();
        
        this.puzzleCompleted = false;


        if (this.puzzleControls == PuzzleControls.Singleplayer)
        { 
            // The crest tags are shown before the scavenger check, so they appear whenever single
            // player mode uses the ChestAndCrest crossover.
            if (crossPuzzle == PuzzleBalanceCrossPuzzle.ChestAndCrest)
            {
                leftScaleCrossPuzzleTag.SetActive(true);
                rightScaleCrossPuzzleTag.SetActive(true);
            }

            if (this.useScavengerObjects)
            {
                SetupSPBalance();
            }
            else if (enableCrossPuzzle)
            {
                // Crossover without scavenging strips the scavenger wrappers first, so the weights
                // lie loose in the pool before SetupSPBalance reads their values.
                RemoveScavengerComponents();
                SetupSPBalance();
            }
            else
            {
                if (weightPool != null)
                    weightPool.SetActive(false);

                StartCoroutine(GenerateBalanceWeights());
            }
        }
        else
        {
            if (weightPool != null)
                weightPool.SetActive(false);

            // In networked play each side works one plate: the Master loses its left plate
            // collider, and OpponentIsMaster loses its right one. SpawnWeights disables the
            // matching weights' colliders in the same way.
            if (puzzleControls == PuzzleControls.Master)
            {
                Collider leftScaleB = this.scaleLeft.GetComponent<Collider>();
                leftScaleB.enabled = false;
            }
            else if (puzzleControls == PuzzleControls.OpponentIsMaster)
            {
                Collider rightScaleB = this.scaleRight.GetComponent<Collider>();
                rightScaleB.enabled = false;
            }
            
            StartCoroutine(GenerateBalanceWeights());
        }

        // Runs after both paths. The coroutine path may still be searching at this point only if
        // it has yielded, and its search loop has no yield.
        if (resultIndicator)
        {
            resultIndicator.InitIndicator();
        }
    }

    /// <summary>
    /// This function sets the balance information to be able to run the puzzle in singleplayer mode. 
    /// </summary>
    protected void SetupSPBalance()
    {
        // Puts both plates into single player mode: any weight may go on either plate, positions
        // are free unless fixedWeightPositionOnPlates is set, and the target comes from the
        // inspector.
        ScaleTriggerZone scaleLeftTriggerZone = this.scaleLeft.GetComponent<ScaleTriggerZone>();
        ScaleTriggerZone scaleRightTriggerZone = this.scaleRight.GetComponent<ScaleTriggerZone>();

        scaleLeftTriggerZone.isSinglePlayer = true;
        scaleRightTriggerZone.isSinglePlayer = true;

        scaleLeftTriggerZone.useFixedPositions = false;
        scaleRightTriggerZone.useFixedPositions = false;

        scaleLeftTriggerZone.weightOnAllScale = true;
        scaleRightTriggerZone.weightOnAllScale = true;

        // A zero target is logged as an error but still used, so the puzzle would be solved by two
        // empty plates.
        if (fixedSolutionWeight == 0)
        {
            Logger.Log("Puzzle Balance: Scavanger objects option must have a fixed solution weight defined", Logger.LogMessageType.Error);
        }

        weightFinalResult = fixedSolutionWeight;

        // Rebuilds the left and right value lists from the pool and hooks each scavenger object's
        // pickup callback.
        PopulateSinglePlayerWeightSets();

        if (fixedWeightPositionOnPlates)
        {
            scaleLeftTriggerZone.useFixedPositions = true;
            scaleRightTriggerZone.useFixedPositions = true;
            // Fixed slots are turned on only after the pool has been read, then the pool's slot
            // setup is validated.
            CheckWeighsFixedPosition();
        }
    }
    /// <summary>
    /// Check for the weight position, and make sure we don't have a bug setup on the editor
    /// </summary>
    protected void CheckWeighsFixedPosition()
    {
        // Checks every direct pool child with a WeightContainer and logs an error for each weight
        // whose slot is None. It also logs one for each weight that reuses a slot already taken on
        // the same side. Any side other than Left is treated as Right.
        List<WeightContainer.PuzzleBalanceFixedWeightPosition> leftWPositions = new List<WeightContainer.PuzzleBalanceFixedWeightPosition>();
        List<WeightContainer.PuzzleBalanceFixedWeightPosition> rightWPositions = new List<WeightContainer.PuzzleBalanceFixedWeightPosition>();

        foreach (Transform child in this.weightPool.transform)
        {
            WeightContainer wContainer = child.GetComponentInChildren<WeightContainer>();
            if (wContainer)
            {
                if (wContainer.fixedSPPosition == WeightContainer.PuzzleBalanceFixedWeightPosition.None)
                {
                    Logger.Log("PuzzleBalance is using fixed weight position, but the " + wContainer.gameObject.name + " has it set to none!", Logger.LogMessageType.Error);
                }
                else if(wContainer.scaleOwner == PuzzleBalance_ScaleSide.Left)
                {
                    if (!leftWPositions.Contains(wContainer.fixedSPPosition))
                    {
                        leftWPositions.Add(wContainer.fixedSPPosition);
                        // A first use of a slot is recorded and skips the duplicate error below.
                        continue;
                    }

                    Logger.Log("PuzzleBalance is using fixed weight position and there are multiple weights on the Left using the position: " + wContainer.fixedSPPosition, Logger.LogMessageType.Error);
                }
                else 
                {
                    if (!rightWPositions.Contains(wContainer.fixedSPPosition))
                    {
                        rightWPositions.Add(wContainer.fixedSPPosition);
                        continue;
                    }

                    Logger.Log("PuzzleBalance is using fixed weight position and there are multiple weights on the Right using the position: " + wContainer.fixedSPPosition, Logger.LogMessageType.Error);
                }
            }
        }
    }

    /// <summary>
    /// if the option Enable Cross Puzzle is enabled you must configure the solution of the puzzle's weights with they keypad key or the flipstority crest symbols
    /// </summary>
    protected void SetCrossOverPuzzle()
    {
        // Looks up the partner puzzle by exact GameObject name. It links only when that puzzle
        // already holds a solution; otherwise it does nothing further and logs nothing.
        GameObject puzzleKeypadGO = null;
        switch (crossPuzzle)
        {
            case PuzzleBalanceCrossPuzzle.Keypad:
                // Keypad path: copies the keypad's current digits, then labels the weights in
                // weightsOnBalance order.
                puzzleKeypadGO = GameObject.Find("PuzzleKeypad");
                if (puzzleKeypadGO)
                {
                    pKeypad = puzzleKeypadGO.GetComponent<PuzzleKeypad>();
                    if (pKeypad.solutionFound)
                    {
                        keypadSolution = pKeypad.GetCurrentSolution();
                        LinkKeypadSolution();
                    }
                }
                else
                {
                    Logger.Log("Puzzle Balance: keypad crossover defined but there is no keypad puzzle on scene!", Logger.LogMessageType.Error);
                }

                break;
            case PuzzleBalanceCrossPuzzle.ChestAndCrest:
                
                // Chest-and-crest path: takes the two crests that make up the single player
                // solution.
                puzzleKeypadGO = GameObject.Find("PuzzleChestCrests");
                if (puzzleKeypadGO)
                {
                    pChestCrests = puzzleKeypadGO.GetComponent<PuzzleChestCrests>();
                    if (pChestCrests.resultsWereGenerated)
                    {
                        crestsSolution = pChestCrests.SinglePlayerSolutionCrests;
                        LinkChestCrestSolution();
                    }
                }
                else
                {
                    Logger.Log("Puzzle Balance: ChestCrests crossover defined but there is no ChestCrests puzzle on scene!", Logger.LogMessageType.Error);
                }

                break;
            case PuzzleBalanceCrossPuzzle.None:
                Logger.Log("Puzzle Balance: crossover option is enabled and Crosspuzzle is set to none!", Logger.LogMessageType.Error);
                break;
        }
    }

    /// <summary>
    /// Finds the first keypad key whose value matches and returns that key's first child, which is
    /// used as the symbol to clone. It returns null when the keypad is unset or no key matches.
    /// </summary>
    protected GameObject GetKeypadKeySymbol(int keyValue)
    {
        if (this.pKeypad != null)
        {
            KeypadKeys[] keypadKeysChildrens = this.pKeypad.GetComponentsInChildren<KeypadKeys>();

            foreach (KeypadKeys item in keypadKeysChildrens)
            {
                if (item.myKeyValue == keyValue)
                {
                    return item.gameObject.transform.GetChild(0).gameObject;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Gives the weights on the plates, in list order, one keypad digit each, and stops once the
    /// digits run out. With digits [3,1,4] and five weights, the first three get 3, 1 and 4, and
    /// the last two get nothing. It requires no more digits than weights on the balance.
    /// </summary>
    protected void LinkKeypadSolution()
    {
        if (keypadSolution.Length <= weightsOnBalance.Count)
        {
            int keypadCounter= 0;
            for (int i = 0; i < weightsOnBalance.Count; i++)
            {
                WeightContainer wC = weightsOnBalance[i];
                wC.crossoverIntValue = keypadSolution[keypadCounter];

                GameObject keyKeypadGo = GetKeypadKeySymbol(wC.crossoverIntValue);

                if (keyKeypadGo != null)
                {
                    // Places a clone of the key's symbol at the weight's icon anchor, with a 180
                    // degree turn about y and a 0.02 scale.
                    GameObject crossSymbol = Instantiate(keyKeypadGo);
                    crossSymbol.transform.parent=wC.crossOverCrestIconPosition.parent;
                    crossSymbol.transform.position = wC.crossOverCrestIconPosition.position;
                    crossSymbol.transform.localEulerAngles = new Vector3(0, 180, 0);
                    crossSymbol.transform.localScale = new Vector3(0.02f, 0.02f, 0.02f);
                }


                keypadCounter++;
                if (keypadCounter >= keypadSolution.Length)
                {
                    break;
                }
            }
        }
        else
        {
            Logger.Log("Puzzle Balance - Keypad solution has more numbers than the number of weights necessary for the solution!", Logger.LogMessageType.Error);
        
        }
    }
    /// <summary>
    /// This function just link the crests to the weights but it will not determine that you can only put the crests parents on the scales.
    /// the check for the crests parent is made on the Active method.
    /// </summary>
    protected void LinkChestCrestSolution()
    {
        // Requires exactly two crests and at least eight weights on the plates. The first crest's
        // icons go to Left-owned weights and the second's go to Right-owned weights, in list
        // order. Each crest's motto at index 1 moves to its plate's label position, and then both
        // crest objects are hidden.
        if (crestsSolution.Count == 2)
        {
            if (weightsOnBalance.Count >= 8)
            {
                CrestHelper cHelper = crestsSolution[0].GetComponent<CrestHelper>();

                ScaleTriggerZone scaleLeftTriggerZone = this.scaleLeft.GetComponent<ScaleTriggerZone>();

                PuzzleBalance_ScaleSide scaleSide = PuzzleBalance_ScaleSide.Left;
                int crestCounter = 0;
                for (int i = 0; i < weightsOnBalance.Count; i++)
                {
                    WeightContainer wC = weightsOnBalance[i];
                    // The side test uses the weight's owner side, not the plate it sits on.
                    if (wC.scaleOwner == scaleSide)
                    {
                        // The counter advances for every weight on this side, so weights beyond
                        // the crest's icon count get no icon.
                        if (crestCounter < cHelper.IconsMeshFilters.Count)
                        {
                            // The icon objects themselves are reparented onto the weight, not
                            // copied, so they leave the crest before it is hidden.
                            cHelper.IconsMeshFilters[crestCounter].gameObject.transform.parent = wC.crossOverCrestIconPosition.parent;
                            cHelper.IconsMeshFilters[crestCounter].gameObject.transform.position = wC.crossOverCrestIconPosition.position;
                            cHelper.IconsMeshFilters[crestCounter].gameObject.transform.localEulerAngles = new Vector3(-90, 180, 0);

                            if (crestIconMaterial != null)
                            {
                                cHelper.IconsMeshFilters[crestCounter].gameObject.GetComponent<MeshRenderer>().material = crestIconMaterial;
                            }
                        }

                        crestCounter++;
                    }
                }

                cHelper.MottosMeshFilter[1].gameObject.SetActive(true);
                cHelper.MottosMeshFilter[1].gameObject.transform.parent = scaleLeftTriggerZone.singlePlayerCrestCrossoverLabelPosition.parent;
                cHelper.MottosMeshFilter[1].gameObject.transform.position = scaleLeftTriggerZone.singlePlayerCrestCrossoverLabelPosition.position;
                cHelper.MottosMeshFilter[1].gameObject.transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);
                cHelper.MottosMeshFilter[1].gameObject.transform.localEulerAngles =new Vector3(0, 0, 0);
                crestCounter = 0;
                scaleSide = PuzzleBalance_ScaleSide.Right;
                // The variable is reused for the right plate's trigger zone, so the second motto
                // goes to the right plate's label position.
                scaleLeftTriggerZone = this.scaleRight.GetComponent<ScaleTriggerZone>();

                cHelper = crestsSolution[1].GetComponent<CrestHelper>();
                for (int i = 0; i < weightsOnBalance.Count; i++)
                {
                    WeightContainer wC = weightsOnBalance[i];
                    if (wC.scaleOwner == scaleSide)
                    {
                        if (crestCounter < cHelper.IconsMeshFilters.Count)
                        {
                            cHelper.IconsMeshFilters[crestCounter].gameObject.transform.parent = wC.crossOverCrestIconPosition.parent;
                            cHelper.IconsMeshFilters[crestCounter].gameObject.transform.position = wC.crossOverCrestIconPosition.position;
                            cHelper.IconsMeshFilters[crestCounter].gameObject.transform.localEulerAngles = new Vector3(-90, 180, 0);

                            if (crestIconMaterial != null)
                            {
                                cHelper.IconsMeshFilters[crestCounter].gameObject.GetComponent<MeshRenderer>().material = crestIconMaterial;
                            }
                        }

                        crestCounter++;
                    }
                }

                cHelper.MottosMeshFilter[1].gameObject.SetActive(true);
                cHelper.MottosMeshFilter[1].gameObject.transform.parent = scaleLeftTriggerZone.singlePlayerCrestCrossoverLabelPosition.parent;
                cHelper.MottosMeshFilter[1].gameObject.transform.position = scaleLeftTriggerZone.singlePlayerCrestCrossoverLabelPosition.position;
                cHelper.MottosMeshFilter[1].gameObject.transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);
                cHelper.MottosMeshFilter[1].gameObject.transform.localEulerAngles =new Vector3(0, 0, 0);


                // Both crests are hidden only after their icons and mottos have been moved out
                // from under them.
                crestsSolution[0].gameObject.SetActive(false);
                crestsSolution[1].gameObject.SetActive(false);
            }
            else
            {
                Logger.Log("Puzzle Balance: The current balance solution does not support the ChestCrest puzzle crossover! It must have a solution equal or bigger then 4 for each balance side", Logger.LogMessageType.Error);
            }
        }
        else
        {
            Logger.Log("Puzzle Balance: Crest does not have the right number of solutions to be able to do the crossover!", Logger.LogMessageType.Error);
        }
    }

    /// <summary>
    /// Returns the first direct pool child on the given side with the given value and no target
    /// position yet, or null when none qualifies.
    /// </summary>
    protected WeightContainer GetWeightContainerWithValue(int weightIntValue, PuzzleBalance_ScaleSide scaleSide)
    {
        foreach (Transform child in this.weightPool.transform)
        {
            WeightContainer wContainer = child.GetComponentInChildren<WeightContainer>();
            if (wContainer && wContainer.scaleOwner == scaleSide && wContainer.WeightValue == weightIntValue && (wContainer.targetPosition == null))
            {
                return wContainer;
            }
        }

        return null;
    }

    /// <summary>
    /// Works in two passes over active pool children. The first pass moves each child's weight up
    /// to sit directly under the pool. The second pass hides every child that carries a
    /// PuzzleScavengerObject. Moving the weights first keeps them visible when their wrappers are
    /// hidden.
    /// </summary>
    protected void RemoveScavengerComponents()
    {
        foreach (Transform child in this.weightPool.transform)
        {
            if (child.gameObject.GetActive() == false)
            {
                continue;
            }

            WeightContainer wContainer = child.GetComponentInChildren<WeightContainer>();
            if (wContainer)
            {
                wContainer.gameObject.transform.parent = this.weightPool.transform;
            }
        }

        foreach (Transform child in this.weightPool.transform)
        {
            if (child.gameObject.GetActive() == false)
            {
                continue;
            }

            PuzzleScavengerObject scavengerObject = child.GetComponent<PuzzleScavengerObject>();
            if (scavengerObject)
            {
                scavengerObject.gameObject.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Rebuilds both value lists from the WeightContainers in the pool. GetComponentsInChildren
    /// skips inactive objects here, so hidden weights are not counted. Every owner other than Left
    /// adds to the right list.
    /// </summary>
    protected void PopulateSinglePlayerWeightSets()
    {
        leftScaleWeightList.Clear();
        rightScaleWeightList.Clear();

        PuzzleScavengerObject[] pScavengerObjects = weightPool.GetComponentsInChildren<PuzzleScavengerObject>();

        foreach (PuzzleScavengerObject pScavObject in pScavengerObjects)
        {
            // Each scavenger object reports a pickup through OnScavengerObject.
            pScavObject.OnScavengerObject = OnScavengerObject;
        }

        WeightContainer[] weightContainers = weightPool.GetComponentsInChildren<WeightContainer>();

        foreach (WeightContainer wContainer in weightContainers)
        {
            if (wContainer.scaleOwner == PuzzleBalance_ScaleSide.Left)
                leftScaleWeightList.Add(wContainer.WeightValue);
            else//PuzzleBalance_ScaleSide.Right
                rightScaleWeightList.Add(wContainer.WeightValue);

            // With crossover enabled, each weight's icon base is shown so it can receive a digit
            // or crest icon later.
            if (enableCrossPuzzle && wContainer.crossOverIconBase)
            {
                wContainer.crossOverIconBase.SetActive(true);
            }

        }
    }
    /// <summary>
    /// Collects the children's local positions, shuffles them, and writes them back in child order,
    /// so the same set of spots is permuted among the targets.
    /// </summary>
    protected void ShuffeScavengerTargetPosition()
    {
        List<Vector3> scavengerTempPosArray = new List<Vector3>();
       
        foreach (Transform child in this.weightScavengerTargetPositions.transform)
        {
            scavengerTempPosArray.Add(child.localPosition);
        }

        LifelineLibrary.ShuffleArray(scavengerTempPosArray);

        int counter = 0;
        foreach (Transform child in this.weightScavengerTargetPositions.transform)
        {
            child.localPosition = scavengerTempPosArray[counter];
            counter += 1;
        }
    }

    /// <summary>
    /// When a scavenger object is found, its pickup weight is moved under the pool, and the wrapper
    /// is hidden. The weight's current transform is then recorded as its original.
    /// </summary>
    protected void OnScavengerObject(GameObject gObject)
    {
        PickupProperty pickupProp= gObject.GetComponentInChildren<PickupProperty>();

        if (pickupProp)
        {
            pickupProp.gameObject.transform.parent = weightPool.transform;
            gObject.SetActive(false);
            pickupProp.UpdateOriginalTransform();
        }
    }

    /// <summary>
    /// this function generate a list of possible results for the input values (based on the inputIntValues)
    /// with a determined amount of values per combination (based on the qtyNeeded variable)
    /// </summary>
    public void GenerateCombinationRangeValues()
    {
        // Seeding from the game seed makes the shuffle, and the Random draws that follow in
        // GenerateBalanceWeights, repeat for the same seed, provided nothing else draws from
        // Random in between.
        UnityEngine.Random.InitState(Singleton<GameManager>.Instance.lParams.GameSeed);

        List<int> shuffledSolutionData = new List<int>(solutionListData);

        LifelineLibrary.ShuffleArray(shuffledSolutionData);

        possibleCombinationsForTheRightScale.Clear();//generates to the right 

        // Builds every TotalOfWeightsAvailable-sized subset of the 14 shuffled values as a "a+b+c"
        // string. With 10 available that is C(14,10) = 1001 strings, found by scanning 16383 bit
        // masks.
        GetAllPossibleSolutions(shuffledSolutionData, selectedDifficultySettings.TotalOfWeightsAvailable, -1, out possibleCombinationsForTheRightScale);
    }

    /// <summary>
    /// Maps a weight value to its prefab slot, from 1 to index 0 through 16 to index 4. The clone
    /// is tracked in newWeightGOList so SpawnWeights can destroy it later. The baseWeight fallback
    /// clone is returned without being tracked.
    /// </summary>
    protected GameObject InstantiateWeight(int weight)
    {
        if (weightBasePrefabList.Count() != 5)
        {
            Logger.Log("weightBasePrefabList must have 5 weights prefab", Logger.LogMessageType.Error);
            return Instantiate(baseWeight);
        }
        GameObject weightPrefab = null;
        switch (weight)
        {
            case 1:
                weightPrefab = Instantiate(weightBasePrefabList[0]);
                break;
            case 2:
                weightPrefab = Instantiate(weightBasePrefabList[1]);
                break;
            case 4:
                weightPrefab = Instantiate(weightBasePrefabList[2]);
                break;
            case 8:
                weightPrefab = Instantiate(weightBasePrefabList[3]);
                break;
            case 16:
                weightPrefab = Instantiate(weightBasePrefabList[4]);
                break;
        }

        newWeightGOList.Add(weightPrefab);

        return weightPrefab;
    }
    /// <summary>
    /// Destroys the previous spawn, then lays each side's weights out on its shelf, largest first.
    /// A value that occurs once sits one depth back. A pair of equal values puts the first at the
    /// front and the second one depth further back and a fifth of a width along. A third equal
    /// value starts a new column.
    /// </summary>
    protected void SpawnWeights()
    {
        ScaleTriggerZone scaleLeftTriggerZone = this.scaleLeft.GetComponent<ScaleTriggerZone>();
        ScaleTriggerZone scaleRightTriggerZone = this.scaleRight.GetComponent<ScaleTriggerZone>();

        // Difficulty decides whether a weight may go on either plate or only on its own side.
        scaleLeftTriggerZone.weightOnAllScale = selectedDifficultySettings.WeightOnAllScales;
        scaleRightTriggerZone.weightOnAllScale = selectedDifficultySettings.WeightOnAllScales;

        for (int i = 0; i < newWeightGOList.Count; i++)
        {
            // DestroyImmediate removes the old objects at once, before the new ones are created.
            DestroyImmediate(newWeightGOList[i]);
        }

        newWeightGOList.Clear();

        float lastWidth = -1;
        float lastdepth = -1;
        int lastWeightValue = -1;

        bool repeted = false;
        float offsetWidth = 0;
        float offsetDepth=0;
        float offsetRep=0;

        // Sorting descending groups equal values, which the pairing layout below relies on.
        leftScaleWeightList.Sort();
        leftScaleWeightList.Reverse();

        for (int i = 0; i < leftScaleWeightList.Count; i++)
        {
            GameObject newWeight = InstantiateWeight(leftScaleWeightList[i]);
            newWeight.name= "newWeightLeft" + i;
            newWeight.transform.parent = leftWeightStartSpawnPosition.gameObject.transform.parent;

            WeightContainer wContainer = newWeight.GetComponent<WeightContainer>();
            wContainer.WeightValue = leftScaleWeightList[i];
            wContainer.scaleOwner = PuzzleBalance_ScaleSide.Left;
            wContainer.pBalance = this;
            
            // The Master cannot pick up left-side weights, which matches its disabled left plate
            // collider.
            if (puzzleControls == PuzzleControls.Master)
            {
                Collider weightCollider = newWeight.GetComponent<Collider>();
                weightCollider.enabled = false;
            }

            // First weight: it stays at the row start and moves one depth back unless the next
            // value equals it.
            if (lastWeightValue == -1)
            {

                if (leftScaleWeightList[i] != leftScaleWeightList[i+1])
                {
                    offsetDepth = wContainer.depth;
                }

                lastWidth = wContainer.width;
                lastdepth = wContainer.depth;
                lastWeightValue = leftScaleWeightList[i];

            }
            else if (lastWeightValue == leftScaleWeightList[i])
            {
                if (repeted)
                {
                    repeted = false;
                    offsetDepth = 0;
                    // Third equal in a run: it moves a full width along, minus the fifth-width
                    // shift the pair added, and returns to the front.
                    offsetWidth += lastWidth / 2 + wContainer.width / 2 - offsetRep;
                    offsetRep = 0;

                    lastWidth = wContainer.width;
                    lastdepth = wContainer.depth;
                    lastWeightValue = leftScaleWeightList[i];
                }
                else
                {
                    // Second of a pair: it goes behind the first, half of each depth apart, with a
                    // fifth-width shift kept in offsetRep.
                    repeted = true;
                    offsetDepth += lastdepth / 2 + wContainer.depth / 2;
                    offsetWidth += offsetRep = wContainer.width / 5;

                    lastWidth = wContainer.width;
                    lastdepth = wContainer.depth;
                    lastWeightValue = leftScaleWeightList[i];
                }
            }
            else
            {
                // A new value advances half of the previous width plus half of its own. It sits at
                // the front if the next value pairs with it, and one depth back otherwise.
                if (i + 1 < leftScaleWeightList.Count)
                {
                    if (leftScaleWeightList[i] != leftScaleWeightList[i + 1])
                    {
                        offsetDepth = wContainer.depth;
                    }
                    else
                    {
                        offsetDepth = 0;
                    }
                }
                else
                {
                    offsetDepth = wContainer.depth;
                }

                repeted = false;
                offsetWidth += lastWidth / 2 + wContainer.width / 2;
                lastWidth = wContainer.width;
                lastdepth = wContainer.depth;
                lastWeightValue = leftScaleWeightList[i];
            }
            newWeight.transform.localPosition = new Vector3(leftWeightStartSpawnPosition.localPosition.x + offsetWidth, leftWeightStartSpawnPosition.localPosition.y, leftWeightStartSpawnPosition.localPosition.z + offsetDepth);
            newWeight.transform.localRotation = leftWeightStartSpawnPosition.localRotation;
            // Remembered in world space, so UpdateBalanceWithWeightReceived can put a removed
            // weight back here.
            wContainer.shelfPosition = newWeight.transform.position;
        }

        // The layout state is reset so the right shelf starts from its own origin.
        offsetWidth = 0;
        offsetDepth = 0;
        lastWidth = -1;
        lastdepth = -1;
        lastWeightValue = -1;
        offsetRep = 0;
        repeted = false;

        rightScaleWeightList.Sort();
        rightScaleWeightList.Reverse();

        for (int i = 0; i < rightScaleWeightList.Count; i++)
        {
            GameObject newWeight = InstantiateWeight(rightScaleWeightList[i]);
            newWeight.name = "newWeightRight" + i;
            newWeight.transform.parent = rightWeightStartSpawnPosition.gameObject.transform.parent;

            WeightContainer wContainer = newWeight.GetComponent<WeightContainer>();
            wContainer.WeightValue = rightScaleWeightList[i];
            wContainer.scaleOwner = PuzzleBalance_ScaleSide.Right;
            wContainer.pBalance = this;

            // OpponentIsMaster cannot pick up right-side weights, which matches its disabled right
            // plate collider.
            if (puzzleControls == PuzzleControls.OpponentIsMaster)
            {
                Collider weightCollider = newWeight.GetComponent<Collider>();
                weightCollider.enabled = false;
            }

            if (lastWeightValue == -1)
            {
                if (rightScaleWeightList[i] != rightScaleWeightList[i + 1])
                {
                    // Depth offsets on this side are negated and then subtracted in the position,
                    // so back rows still land at +z like on the left. Only the x direction is
                    // mirrored.
                    offsetDepth = wContainer.depth*-1;
                }

                lastWidth = wContainer.width;
                lastdepth = wContainer.depth;
                lastWeightValue = rightScaleWeightList[i];

            }
            else if (lastWeightValue == rightScaleWeightList[i])
            {
                if (repeted)
                {
                    repeted = false;
                    offsetDepth = 0;
                    offsetWidth += lastWidth / 2 + wContainer.width / 2 - offsetRep;
                    offsetRep = 0;

                    lastWidth = wContainer.width;
                    lastdepth = wContainer.depth;
                    lastWeightValue = rightScaleWeightList[i];
                }
                else
                {
                    repeted = true;
                    
                    offsetDepth -= lastdepth / 2 + wContainer.depth / 2;
                    offsetWidth += offsetRep = wContainer.width / 5;

                    lastWidth = wContainer.width;
                    lastdepth = wContainer.depth;
                    lastWeightValue = rightScaleWeightList[i];
                }
            }
            else
            {
                if (i + 1 < rightScaleWeightList.Count)
                {
                    if (rightScaleWeightList[i] != rightScaleWeightList[i + 1])
                    {
                        offsetDepth = wContainer.depth*-1;
                    }
                    else
                    {
                        offsetDepth = 0;
                    }
                }
                else
                {
                    offsetDepth = wContainer.depth*-1;
                }

                repeted = false;
                offsetWidth += lastWidth / 2 + wContainer.width / 2;
                lastWidth = wContainer.width;
                lastdepth = wContainer.depth;
                lastWeightValue = rightScaleWeightList[i];
            }

            // Subtracting offsetWidth runs the right row toward -x from its start point.
            newWeight.transform.localPosition = new Vector3(rightWeightStartSpawnPosition.localPosition.x - offsetWidth, rightWeightStartSpawnPosition.localPosition.y, rightWeightStartSpawnPosition.localPosition.z - offsetDepth);
            newWeight.transform.localRotation = rightWeightStartSpawnPosition.localRotation;
            wContainer.shelfPosition = newWeight.transform.position;
        }
    }

    /// <summary>
    /// checks if the weights will allow you to balance in an easy way
    /// </summary>
    protected bool IsValidWeightSet(List<int> weightSetToEvaluate)
    {
        // Rejects sets that are lopsided in the heavy values: more than two 16s fails. The 8s are
        // capped at 6 minus the gap between the 16 and 4 counts, and the 4s at 6 minus the gap
        // between the 16 and 8 counts. For [16,16,8,8,8,4], the 8s pass (3 <= 5) and the 4s pass
        // (1 <= 5). Seven 8s with no 16s or 4s fail (7 > 6).
        int num16 = weightSetToEvaluate.Where(x => x == 16).Count();
        int num8 = weightSetToEvaluate.Where(x => x == 8).Count();
        int num4 = weightSetToEvaluate.Where(x => x == 4).Count();

        if (num16 > 2)
        {
            return false;
        }

        if (num8 > 6 - Mathf.Abs(num16 - num4))
        {
            return false;
        }

        if (num4 > 6 - Mathf.Abs(num16 - num8))
        {
            return false;
        }

        return true;
    }


    /// <summary>
    /// Repeats until a target is accepted. Each pass draws a left set, computes all its subset sums
    /// of the needed size, and scans the precomputed right candidates for a sum shared with the
    /// left. The loop never yields, so the whole search finishes in the frame that starts the
    /// coroutine. Only then are the weights spawned.
    /// </summary>
    IEnumerator GenerateBalanceWeights()
    {
        while (!solutionFound)
        {
            leftScaleWeightList.Clear();
            leftScaleWeightSumValuesList.Clear();
            rightScaleWeightList.Clear();
            rightScaleWeightSumValuesList.Clear();
            leftScaleWeightCombinationsValuesList.Clear();

            //generates the number of weights that the player must use
            totalOfWeightsNeeded = UnityEngine.Random.Range(Mathf.RoundToInt(selectedDifficultySettings.QuantityNeededRange.x), Mathf.RoundToInt(selectedDifficultySettings.QuantityNeededRange.y) + 1);

            //reset solution value
            weightFinalResult = -1;

            //generates all the weights on the left
            List<int> weightValues = new List<int>();
            // Each left weight is the first element after a fresh shuffle of the five values, so
            // values repeat freely. A set of 8 could be [4,4,16,1,8,2,2,8].
            weightValues.AddRange(inputData);

            while (leftScaleWeightList.Count < selectedDifficultySettings.TotalOfWeightsAvailable)
            {
                LifelineLibrary.ShuffleArray(weightValues);

                leftScaleWeightList.Add(weightValues[0]);
            }

            // An unbalanced left set discards the whole attempt, including the needed count, and
            // the loop draws again.
            if (!IsValidWeightSet(leftScaleWeightList))
            {
                continue;
            }

            // Sums of every subset of exactly totalOfWeightsNeeded left weights, with duplicates
            // kept so equal sums can be counted.
            leftScaleWeightSumValuesList = GetAllPossibleSolutions(leftScaleWeightList, totalOfWeightsNeeded, -1, out leftScaleWeightCombinationsValuesList);

            solutionFound = false;

            foreach (string strValues in possibleCombinationsForTheRightScale)
            {
                // Candidate strings come from GetAllPossibleSolutions, so each part parses as an
                // int.
                string[] strSplittedValues = strValues.Split('+');
                List<int> intValues = new List<int>();

                foreach (string item in strSplittedValues)
                {
                    intValues.Add(int.Parse(item));
                }

                commonValues.Clear();
                // Intersect yields distinct shared values, so this counts shared weight types, at
                // most five. With 8 weights available at most 3 types may be shared; with 5
                // available, at most 2.
                commonValues.AddRange(leftScaleWeightList.Intersect(intValues));

                if (commonValues.Count > selectedDifficultySettings.TotalOfWeightsAvailable - (selectedDifficultySettings.TotalOfWeightsAvailable > 5 ? 5 : 3))
                {
                    continue;
                }


                if (!IsValidWeightSet(intValues))
                {
                    continue;
                }

                //generates additional possible weights that can be used on the right to generate solutions
                List<string> rightCombinations;
                // Overwritten per candidate; after a successful break it holds the chosen right
                // set's sums.
                rightScaleWeightSumValuesList = GetAllPossibleSolutions(intValues, totalOfWeightsNeeded, -1, out rightCombinations);

                commonValues.Clear();
                // Distinct sums reachable on both sides with the same number of weights; each one
                // is a possible target.
                commonValues.AddRange(leftScaleWeightSumValuesList.Intersect(rightScaleWeightSumValuesList));

                if (commonValues.Count > 0)
                {
                    foreach (int i in commonValues)
                    {
                        // Targets that are multiples of 4, or that appear in bitValueRule, are
                        // passed over.
                        if (i % 4 == 0 || i % 8 == 0 || i % 16 == 0 || Extensions.Contains(bitValueRule, i))
                        {
                            continue;
                        }

                        totalOfNearestCombinationsOnLeftSet = 0;
                        totalOfNearestCombinationsOnRightSet = 0;
                        totalOfSolutionsRightScale = 0;
                        totalOfSolutionsLeftScale = 0;

                        // Example: target 6, delta 4, and right sums 6, 6, 7, 9, 11 give two exact
                        // solutions and two near sums (7 and 9, since 11 lies beyond 10).
                        foreach (int rightValue in rightScaleWeightSumValuesList)
                        {
                            //count the nearest combination on the right
                            if (rightValue > i && rightValue <= i + nearestCombinationDelta)
                            {
                                totalOfNearestCombinationsOnRightSet += 1;
                            }

                            //count the solutions on the right
                            if (rightValue == i)
                            {
                                totalOfSolutionsRightScale += 1;
                            }
                        }

                        foreach (int leftValue in leftScaleWeightSumValuesList)
                        {
                            //count the nearest combination on the left
                            if (leftValue > i && leftValue <= i + nearestCombinationDelta)
                            {
                                totalOfNearestCombinationsOnLeftSet += 1;
                            }

                            //count the solutions on the left
                            if (leftValue == i)
                            {
                                totalOfSolutionsLeftScale += 1;
                            }
                        }

                        // MaximumNumberOfSolutions of -1 removes the limit on exact solutions,
                        // leaving only the near-miss limit.
                        if (selectedDifficultySettings.MaximumNumberOfSolutions == -1)
                        {
                            if (totalOfNearestCombinationsOnLeftSet <= selectedDifficultySettings.MaximumNearestCombinations && totalOfNearestCombinationsOnRightSet <= selectedDifficultySettings.MaximumNearestCombinations)
                            {
                                // The candidate's list becomes the right shelf set, and i becomes
                                // the target for both plates.
                                rightScaleWeightList = intValues;

                                weightFinalResult = i;
                                solutionFound = true;
                                break;
                            }
                        }
                        else if ((totalOfSolutionsLeftScale <= selectedDifficultySettings.MaximumNumberOfSolutions && totalOfSolutionsRightScale <= selectedDifficultySettings.MaximumNumberOfSolutions) &&
                          (totalOfNearestCombinationsOnLeftSet <= selectedDifficultySettings.MaximumNearestCombinations && totalOfNearestCombinationsOnRightSet <= selectedDifficultySettings.MaximumNearestCombinations))
                        {
                            rightScaleWeightList = intValues;

                            weightFinalResult = i;
                            solutionFound = true;
                            break;
                        }
                    }
                }

                if (solutionFound)
                {
                    Logger.Log("Solution Found: " + weightFinalResult, Logger.LogMessageType.Normal);
                    if (pFSM)
                        pFSM.SendEvent("OnNewPuzzleResult");
                    else
                    {
                        this.pFSM= this.gameObject.GetComponent<PlayMakerFSM>();
                        this.pFSM.SendEvent("OnNewPuzzleResult");
                    }
                    // Leaves the candidate scan. The outer while then ends because solutionFound
                    // is true.
                    break;
                }
            }
        }

        this.SpawnWeights();
        yield return null;
    }

    /// <summary>
    /// Enumerates masks 1 to 2^n - 1 as n-digit binary strings. The j-th digit from the left
    /// selects inputValues[j], and only masks with exactly targetSize ones are kept. For [4,2,1]
    /// and size 2, masks 011, 101 and 110 give "2+1", "4+1", "4+2" with sums 3, 5, 6. With
    /// targetValue above -1, only subsets of that total are kept. Cost grows as 2^n.
    /// </summary>
    protected List<int> GetAllPossibleSolutions(List<int> inputValues, int targetSize, int targetValue, out List<string> valuesCombinations)
    {
        List<int> sumCheckList = new List<int>();
        valuesCombinations = new List<string>();

        int maxValue = (int)Mathf.Pow(2, inputValues.Count) - 1;

        // PadLeft keeps every string n characters long, so digit positions line up with list
        // indices.
        var combinations = Enumerable.Range(1, maxValue).Select(i => System.Convert.ToString(i, 2).PadLeft(inputValues.Count, '0')).ToArray();

        foreach (string combination in combinations)
        {
            if (combination.Count(x => x == '1') == targetSize)
            {
                var result = inputValues.Where((c, i) => combination[i] == '1').ToArray();

                if (targetValue > -1)
                {
                    int sum = result.Sum();
                    if (sum == targetValue)
                    {
                        valuesCombinations.Add(string.Format("{0}", string.Join("+", result.Select(c => c.ToString()).ToArray())));
                        sumCheckList.Add(sum);
                    }
                }
                else
                {
                    valuesCombinations.Add(string.Format("{0}", string.Join("+", result.Select(c => c.ToString()).ToArray())));
                    sumCheckList.Add(result.Sum());
                }
            }
        }

        return sumCheckList;
    }

    /// <summary>
    /// Takes the balance-specific settings, or a default instance after logging a type mismatch. It
    /// then builds the right-side candidate list that GenerateBalanceWeights scans.
    /// </summary>
    protected override void OnConfigure(PuzzleDifficultySettings chosenDifficultySettings)
    {
        selectedDifficultySettings = chosenDifficultySettings as PuzzleBalanceDifficultySettings;

        if (selectedDifficultySettings == null)
        {
            Logger.Log("Difficulty settings incompatible with puzzle", Logger.LogMessageType.Error);
            selectedDifficultySettings = ScriptableObject.CreateInstance(typeof(PuzzleBalanceDifficultySettings)) as PuzzleBalanceDifficultySettings;
        }
        //this configures the weights that will be on the left and right before attempting to do a weight balance			
        GenerateCombinationRangeValues();
    }

    /// <summary>
    /// Ignores changes after completion and weights with no plate name. A weight counts on the left
    /// only when scaleName equals the left plate's name; any other name adds to the right. Local
    /// changes in networked play are relayed only for the weights this player owns: right-owned for
    /// the Master, left-owned otherwise.
    /// </summary>
    public void AddWeight(WeightContainer newWeight, bool fromOpponent)
    {

        if (!puzzleCompleted)
        {
            if (newWeight.scaleName.Length == 0)
                return;

            if (newWeight.scaleName.Equals(scaleLeft.name))
            {
                weightOnLeft += newWeight.WeightValue;
            }
            else
            {
                weightOnRight += newWeight.WeightValue;
            }

            weightsOnBalance.Add(newWeight);

            UpdateBalanceScales();

            // fromOpponent marks a change that arrived over the network, so it is applied but not
            // sent back.
            if (puzzleControls != PuzzleControls.Singleplayer && !fromOpponent)
            {
                if (puzzleControls == PuzzleControls.Master)
                {
                    if (newWeight.scaleOwner == PuzzleBalance_ScaleSide.Right)
                    {
                        // The target transform's name is sent so the receiver can find the same
                        // slot by name.
                        fsmData = newWeight.gameObject.name + "=" + newWeight.targetPosition.gameObject.name + "=" + newWeight.scaleName;
                        pFSM.SendEvent("OnScaleWeightChanged");
                    }
                }
                else if (newWeight.scaleOwner == PuzzleBalance_ScaleSide.Left)
                {
                    fsmData = newWeight.gameObject.name + "=" + newWeight.targetPosition.gameObject.name + "=" + newWeight.scaleName;
                    pFSM.SendEvent("OnScaleWeightChanged");
                }
            }
        }
    }

    /// <summary>
    /// Mirrors AddWeight, but every local removal in networked play is relayed whatever the owner.
    /// The literal null target name makes the receiver's lookup find nothing unless an object has
    /// that name, which sends it down the removal path.
    /// </summary>
    public void RemoveWeight(WeightContainer removedWeight, bool fromOpponent)
    {
        if (!puzzleCompleted)
        {
            if (removedWeight.scaleName.Length == 0)
                return;

            if (removedWeight.scaleName.Equals(scaleLeft.name))
            {
                weightOnLeft -= removedWeight.WeightValue;
            }
            else
            {
                weightOnRight -= removedWeight.WeightValue;
            }

            weightsOnBalance.Remove(removedWeight);


            UpdateBalanceScales();

            if (puzzleControls != PuzzleControls.Singleplayer && !fromOpponent)
            {
                if (puzzleControls == PuzzleControls.Master)
                {
                    fsmData = removedWeight.gameObject.name + "=null=" + removedWeight.scaleName;
                }
                else
                {
                    fsmData = removedWeight.gameObject.name + "=null=" + removedWeight.scaleName;
                }
                pFSM.SendEvent("OnScaleWeightChanged");
            }
        }
    }

    /// <summary>
    /// This function receive the information from another player when the weight is placed in the balance by him.
    /// </summary>
    /// <param name="fsmData">"string must be GameObjectweight=GameObjectTargetTransform=ScaleName"</param>
    public void UpdateBalanceWithWeightReceived(string fsmData)
    {
        // Parses "weight=target=scale", finds both objects by name, and sets the weight's plate
        // name. It places the weight on the target, or returns it to its shelf position and
        // removes it when the target is not found. Names must match on both ends, as
        // SpawnWeights's newWeightLeft and newWeightRight names do. AddWeight and RemoveWeight
        // relay only when fromOpponent is false, and the weight's methods are called here with
        // true.
        if (puzzleControls != PuzzleControls.Singleplayer)
        {
            string[] splittedData = fsmData.Split('=');
            if (splittedData.Length == 3)
            {
                GameObject gObject = GameObject.Find(splittedData[0]);
                GameObject gTargetPos = GameObject.Find(splittedData[1]);
                WeightContainer wContainer = gObject.gameObject.GetComponent<WeightContainer>();
                wContainer.scaleName = splittedData[2];

                if (gTargetPos)
                {
                    wContainer.targetPosition = gTargetPos.transform;
                    wContainer.AddOnBalance(true);
                }
                else
                {
                    wContainer.targetPosition = null;
                    gObject.transform.position = wContainer.shelfPosition;
                    wContainer.RemoveFromBalance(true);
                }
            }
        }
    }

    /// <summary>
    /// This function updates the balance indicator feedback and spin the scales according with the weight on each scale.
    /// </summary>
    public void UpdateBalanceScales()
    {
		// Tilt equals the sum difference in degrees, clamped to ±35. Right 20 and left 6 give 14
		// degrees; right 50 and left 0 give 35.
		float angle = weightOnRight - weightOnLeft;

        //prevent too much weight on one side.
        if(angle > 35.0f){
			angle = 35.0f;
		}else if(angle < -35.0f){
			angle = -35.0f;
		}
		
		Hashtable args = new Hashtable();
        
        // iTween eases the bar to the local z rotation over two seconds; a newer call starts a new
        // rotation toward the latest angle.
        args.Add("time", 2.0);
        args.Add("rotation", new Vector3(0, 0, angle));
		args.Add("islocal", true);

        iTween.RotateTo(this.centralBar.gameObject, args);

        // Combined load as a percentage of both targets. With target 11, left 11 and right 5 give
        // 100 × 16 / 22 ≈ 72.7, and overloaded plates go past 100.
        float percentage = 100.0f * (weightOnRight+weightOnLeft) / (weightFinalResult * 2);
        if (resultIndicator)
        {
            resultIndicator.UpdateIndicator(percentage);
        }
        
		if(balanceMoveSound != string.Empty)
		{
			AkSoundEngine.PostEvent(balanceMoveSound, this.gameObject);
		}

        // Checking stops once completed, so the completion steps run once.
        if (!puzzleCompleted)
        {
            CheckSolution();
        }
    }

    /// <summary>
    /// This function updates the scale (indicator) feedback.
    /// </summary>
    protected void UpdateBalanceIndicatorFeedback()
    {
        // Every indicator is turned off first, so only the states matching the current sums stay
        // lit.
        this.centerBarGreenIndicator.SetActive(false);
        this.centerBarOrangeIndicator.SetActive(false);

        this.topCenterBarGreenIndicator.SetActive(false);
        this.topCenterBarOrangeIndicator.SetActive(false);
        this.topCenterBarRedIndicator.SetActive(false);
        this.topLeftBarRedIndicator.SetActive(false);
        this.topRightBarRedIndicator.SetActive(false);

        // Green only when each plate holds the target. Orange in the middle means the combined
        // total is right but split unevenly.
        if (this.weightOnLeft == weightFinalResult && this.weightOnRight == weightFinalResult)
        {
            this.topCenterBarGreenIndicator.SetActive(true);
            this.centerBarGreenIndicator.SetActive(true);
        }
        else
        {
            if (this.weightOnLeft + this.weightOnRight == (2 * weightFinalResult))
            {
                this.centerBarOrangeIndicator.SetActive(true);
            }

            // The top indicators show the tilt: orange when level, and red on the heavier side
            // plus red in the centre otherwise.
            if (this.weightOnLeft == this.weightOnRight)
            {
                this.topCenterBarOrangeIndicator.SetActive(true);
            }
            else if (this.weightOnLeft > this.weightOnRight)
            {
                this.topLeftBarRedIndicator.SetActive(true);
                this.topCenterBarRedIndicator.SetActive(true);
            }
            else
            {
                this.topRightBarRedIndicator.SetActive(true);
                this.topCenterBarRedIndicator.SetActive(true);
            }
        }
    }
    /// <summary>
    /// This function check the scale (indicator) for the final solution when the puzzle type is Balance
    /// </summary>
    protected void CheckSolution()
    {
        // Refreshes the indicators and then tests for the solve. A solve locks both plate
        // colliders, runs the crossover links if enabled, plays the lock sound and ends the
        // puzzle.
        UpdateBalanceIndicatorFeedback();

        if (this.weightOnRight == weightFinalResult && this.weightOnLeft == weightFinalResult)
        {
            this.puzzleCompleted = true;
            Collider leftScaleB = this.scaleLeft.GetComponent<Collider>();
            Collider rightScaleB = this.scaleRight.GetComponent<Collider>();
            leftScaleB.enabled = false;
            rightScaleB.enabled = false;

            if (enableCrossPuzzle)
            {
                // Ordering has to come before SetCrossOverPuzzle because the keypad digits are
                // assigned in list order.
                SortWeightDistanceToLeft();
                SetCrossOverPuzzle();//check the balance solution for the crossOver puzzle 

                // Only direct pool children carrying a WeightContainer are checked. Weights on the
                // plates keep their current transform as the original, and the rest are hidden.
                foreach (Transform child in weightPool.transform)
                {
                    WeightContainer wContainer = child.gameObject.GetComponent<WeightContainer>();
                    if (wContainer)
                    {
                        if (weightsOnBalance.Contains(wContainer))
                        {
                            PickupProperty pickUpProp = child.gameObject.GetComponent<PickupProperty>();
                            pickUpProp.UpdateOriginalTransform();
                        }
                        else
                        {
                            child.gameObject.SetActive(false);
                        }
                    }
                }
            }

			if (balanceDialLockInPlaceSound != string.Empty)
			{
				AkSoundEngine.PostEvent(balanceDialLockInPlaceSound, this.gameObject);
			}

            
            EndPuzzle();

        }
    }

    /// <summary>
    /// Orders the weights on the balance by descending distanceOrder and logs the resulting order.
    /// </summary>
    protected void SortWeightDistanceToLeft()
    {
        weightsOnBalance = weightsOnBalance.OrderByDescending(o => o.distanceOrder).ToList();

        for (int i = 0; i < weightsOnBalance.Count; i++)
        {
            Logger.Log("weight order: " + weightsOnBalance[i].gameObject.name + " with distance:" + weightsOnBalance[i].distanceOrder, Logger.LogMessageType.Normal);
        }
    }
    #endregion
}
