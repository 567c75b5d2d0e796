using UnityEngine;
using System.Collections;using System.Collections.Generic;


#region PlaymakerRemove
#if UNITY_WP8
    using PlaymakerRemove = PlayMakerFSM; 
#endif
#endregion

public class PuzzleBoiler : Puzzle{
	
	#region Variables
	PuzzleBoilerDifficultySettings selectedDifficultySettings;

    //keypad dependent
    [Tooltip("The lights on the Boiler are only activated when the light-switch level is completed.")]
    [Header("Single Player Configuration")]
    public bool puzzleLightsDependence;
    [Tooltip("The lights on the Boiler are only activated when the keypad level is completed.")]
    public bool puzzleKeypadDependence;
    //scavenger dependence
    public bool useScavengerObjects;
    public bool needAllScavengerObjects;
    public int totalOfScavengeredObjects;
    //crossOverPuzzle dependent
    public bool enableCrossPuzzleWithKeypad;
    public Transform[] frameEmblemPositions;
    public Transform frameKeypadPosition;
    protected PuzzleKeypad pKeypadScr;


    //configuration
    [Tooltip("index table {0 = red, 1 = blue, 2 = chrome, 3 = black}")]
	[Header("Puzzle Current Values")]
	public int[] valvesSolutionValues = new int[4];
	protected ValveControl[] valveControls;
    public List<PuzzleKeypadDifficultySettings.SymbolSetType> symbomSetsSupported = new List<PuzzleKeypadDifficultySettings.SymbolSetType>();

    //GameObjects and Components
    [Header("Puzzle Objects")]
	public GameObject sandTimer, sandGlassGO, sandGlasSupportGO;
	public GameObject[] valves;
	public GameObject[] boxLights;
	public BoilerLampNumberSelect[] boxLightsText;
	public GameObject[] pullOfEmblems;
	public GameObject[] boxes;
	public Transform[] boxPositions;
    public Transform[] valvesPositions = new Transform[4];
    public Transform[] emblemPositions_Boilers;
    public Transform[] emblemPositions_Boxes;

    [Header("Playmaker Dependence")]
    public string fsmData;
    protected PlayMakerFSM pFSM;
    [Header("Debug Mode")]
    public bool UpdateDebugMode;
	public bool puzzleCompleted;
    protected bool allPlayersFinishedLoadingLevel;
    protected bool startPuzzleInitialized;
    protected Coroutine valueUpdateTimer;
    #endregion


    #region UnityMethods

    // Use this for initialization
    void Start () {
        pFSM = gameObject.GetComponent<PlayMakerFSM>();

        GameManager.Instance.OnPlayersLoadedLevel += OnPlayersFinishedLoadingLevel;

        if (useScavengerObjects && boxes.Length > 0)
        {
            //scavenger configuration
            foreach (GameObject box in boxes)
            {
                PuzzleScavengerObject pScavengerScr = box.GetComponent<PuzzleScavengerObject>();
                if (pScavengerScr)
                {
                    pScavengerScr.OnScavengerObject = OnScavengerObject;
                    totalOfScavengeredObjects = 0;
                }
            }

            if (enableCrossPuzzleWithKeypad)
            {
                enableCrossPuzzleWithKeypad = false;
                Logger.Log("Puzzle Boiler : scavanger object are not allowed with keypad crossover puzzle (disabling cross over option)!", Logger.LogMessageType.Error);
            }
        }
        else
        {//scavenger objects are disabled
         //can't select boxes since its scavenge dependent
            foreach (GameObject box in boxes)
            {
                box.GetComponent<Collider>().enabled = false;
            }
        }
    }
    #endregion


    #region Events
    //puzzle dependent
    public void OnPuzzleKeypadComplete()
    {

        EnableBoilerLights(true);

        //update the puzzle UI in single play
        if (!enableCrossPuzzleWithKeypad)
        {
            foreach (GameObject box in boxes)
            {
                box.SetActive(true);
            }
        }

        //never start puzzle while its crossover with keypad
        if (selectedDifficultySettings &&
            selectedDifficultySettings.Difficulty != DifficultyType.Easy
            && !enableCrossPuzzleWithKeypad)
        {
            //start "time-bomb" logic once, whichever puzzle completes first
            if (valueUpdateTimer == null) valueUpdateTimer = StartCoroutine(StartValueUpdateTimer());
        }
    }

    public void OnPuzzleLightsComplete(Puzzle pCompleted)
    {
        EnableBoilerLights(true);

        if (selectedDifficultySettings &&
            selectedDifficultySettings.Difficulty != DifficultyType.Easy
            && !enableCrossPuzzleWithKeypad)
        {
            //start "time-bomb" logic once, whichever puzzle completes first
            if (valueUpdateTimer == null) valueUpdateTimer = StartCoroutine(StartValueUpdateTimer());
        }
    }

    //multiplayer control
    public void OnPlayersFinishedLoadingLevel()
    {
        allPlayersFinishedLoadingLevel = true;

        if (startPuzzleInitialized)
        {
            StartPuzzle();
        }
    }

    protected void OnScavengerObject(GameObject gObject)
    {
        totalOfScavengeredObjects++;

        if (needAllScavengerObjects)
        {
            if (totalOfScavengeredObjects == valveControls.Length)
            {
                for (int i = 0; i < valves.Length; i++)
                {
                    valveControls[i].gameObject.GetComponent<Collider>().enabled = true;
                }
            }
        }
    }

    protected void PuzzleKeypadSolutionFound(int[]pSolution)
    {
        valvesSolutionValues = pSolution.Length > 4 ? new int[4] : (int[])pSolution.Clone();
        if(pSolution.Length > 4)
        {
            Logger.Log("PuzzleBoiler:: enableCrossPuzzleWithKeypad turned off since PuzzleKeypad solution is bigger than boiler solution!");
            enableCrossPuzzleWithKeypad = false;
            DisableCrossOverFrame();
            RandomizeValveValues();
        }
        else
        {
            //robot dependency for keypad in this case
            ConfigureCrossovePuzzle();
        }

    }
    #endregion


    #region CoreMethods
    /// <summary>
    /// generates the first values for the valves - this method can be override to inject custom messages
    /// </summary>
    /// <returns></returns>
    IEnumerator GenerateFirstBoxValues(bool createNewValues)
    {
        yield return new WaitForSeconds(0.5f);

        if (createNewValues)
        {
            RandomizeValveValues();
        }
        else
        {
            UpdateValveNumbers();
        }
    }

    IEnumerator StartValueUpdateTimer()
    {
        float sandTimerRotationSpeed = 3f;
        Renderer sandGlassRender = sandGlassGO.GetComponent<Renderer>();
        bool reverseValue = false;

        while (!puzzleCompleted)
        {
            //cycle length in seconds
            float remainingTime = 300f;
            if (selectedDifficultySettings) remainingTime = selectedDifficultySettings.cyclingTimer;

            sandGlassRender.material.SetFloat("_SandInterpolation", 0f);

            while (remainingTime > 0)
            {
                yield return new WaitForSeconds(1f);

                float sandInterpolation = 1f - remainingTime / 300f;
                if (selectedDifficultySettings) sandInterpolation = 1f - remainingTime / selectedDifficultySettings.cyclingTimer;

                sandGlassRender.material.SetFloat("_SandInterpolation", sandInterpolation);
                remainingTime--;
            }

            //flip the sand glass
            Hashtable ht = new Hashtable();
            ht.Add("time", sandTimerRotationSpeed);
            ht.Add("x", 180);
            ht.Add("islocal", true);
            iTween.RotateAdd(sandTimer, ht);

            if (!reverseValue)
            {
                sandGlassRender.material.SetFloat("_Reverse_On", 1f);
            }
            else
            {
                sandGlassRender.material.SetFloat("_Reverse_On", 0f);
            }
            reverseValue = !reverseValue;

            //new values for the next cycle
            RandomizeValveValues();
        }
    }

    public override void StartPuzzle()
    {
        base.StartPuzzle();
        if (puzzleControls != PuzzleControls.Singleplayer)
        {
            if (!allPlayersFinishedLoadingLevel)
            {
                startPuzzleInitialized = true;
            }
            StartCoroutine(GenerateFirstBoxValues(true));
        }
        else
        {
            if (selectedDifficultySettings &&
                selectedDifficultySettings.Difficulty == DifficultyType.Easy
                || enableCrossPuzzleWithKeypad)
            {
                //disable sand glass since there is no reason to show it
                sandTimer.SetActive(false);
                sandGlasSupportGO.SetActive(false);
            }
            else if (!puzzleLightsDependence && !puzzleKeypadDependence)
            {
                //starting boiler in a normal manner (not puzzle keypad or puzzle light dependent)
                StartCoroutine(StartValueUpdateTimer());
            }

            if (!enableCrossPuzzleWithKeypad)
            {
                StartCoroutine(GenerateFirstBoxValues(true));
            }
        }
    }

    public override void EndPuzzle()
    {
        if (pFSM) pFSM.SendEvent("PuzzleBoilerCompleted");

        base.EndPuzzle();

        //this is the default close effect
        if (endPuzzleWithDissolveEffect) EnableBoilerLights(false);
    }

    protected override void OnConfigure(PuzzleDifficultySettings chosenDifficultySettings)
    {
        selectedDifficultySettings = chosenDifficultySettings as PuzzleBoilerDifficultySettings;
        if (selectedDifficultySettings == null)
        {//choosen incorrect difficulty, use default to puzzle
            Logger.Log("Difficulty settings incompatible with puzzle", Logger.LogMessageType.Error);
            selectedDifficultySettings = ScriptableObject.CreateInstance(typeof(PuzzleBoilerDifficultySettings)) as PuzzleBoilerDifficultySettings;
        }
    }

    //puzzle depedent
    protected void SetCrossOverPuzzle()
    {
        if (pKeypadScr == null)
        {
            GameObject pComp = GameObject.Find("PuzzleKeypad");
            if (pComp) pKeypadScr = pComp.GetComponent<PuzzleKeypad>();
        }

        if (pKeypadScr)
        {
            if (pKeypadScr.selectedDifficultySettings == null
                || !symbomSetsSupported.Contains(pKeypadScr.selectedDifficultySettings.SymbolSet))
            {
                enableCrossPuzzleWithKeypad = false;
                DisableCrossOverFrame();
                Logger.Log("PuzzleBoiler:: enableCrossPuzzleWithKeypad turned off since the selected keypad symbol set is not supported!", Logger.LogMessageType.Error);
            }
            else
            {
                if (pKeypadScr.solutionFound)
                {
                    int[] keypadSolution = pKeypadScr.GetCurrentSolution();
                    valvesSolutionValues = keypadSolution.Length > 4 ? new int[4] : (int[])keypadSolution.Clone();
                    if (keypadSolution.Length > 4)
                    {
                        Logger.Log("PuzzleBoiler:: enableCrossPuzzleWithKeypad turned off since PuzzleKeypad solution is bigger than boiler solution!", Logger.LogMessageType.Error);
                        enableCrossPuzzleWithKeypad = false;
                        DisableCrossOverFrame();
                        RandomizeValveValues();
                    }
                    else
                    {
                        ConfigureCrossovePuzzle();
                    }
                }
                else
                {//wait for solution
                    pKeypadScr.OnPuzzleSolutionFound = PuzzleKeypadSolutionFound;
                }
            }
        }
        else
        {
            enableCrossPuzzleWithKeypad = false;
            DisableCrossOverFrame();
            Logger.Log("PuzzleBoiler:: enableCrossPuzzleWithKeypad turned off since there is not PuzzleKeypad on the scene", Logger.LogMessageType.Normal);
        }
    }

    protected void ConfigureCrossovePuzzle()
    {
        /*puzzle only boxes*/
        foreach (GameObject box in boxes)
        {//disable boxes
            box.SetActive(false);
        }

        /*puzzle only boilers*/
        foreach (ValveControl valveScr in valveControls)
        {//change value lights
            valveScr.UpdateSymbolTexture(pKeypadScr.selectedDifficultySettings.SymbolSet);
        }
    }

    public override void GenerateResult(){
        base.GenerateResult();

		//randomize valve positions
		LifelineLibrary.ShuffleArray<Transform>(valvesPositions);

		int[] indexesForRandomizingValvePositions = {0, 1, 2, 3 };
		LifelineLibrary.ShuffleArray(indexesForRandomizingValvePositions);

		valveControls = new ValveControl[valves.Length];

		for (int i = 0; i < valves.Length; i++){
            valves[indexesForRandomizingValvePositions[i]].transform.position = valvesPositions[indexesForRandomizingValvePositions[i]].position;
			valveControls[indexesForRandomizingValvePositions[i]] = valves[indexesForRandomizingValvePositions[i]].GetComponentInChildren<ValveControl>();
			valveControls[indexesForRandomizingValvePositions[i]].maxValveValue = 9;
			valveControls[indexesForRandomizingValvePositions[i]].InitValve();
			valveControls[indexesForRandomizingValvePositions[i]].OnValveValueChanged = ValveValueUpdated;
		}
        
        //configure properly puzzles depencies
        if (puzzleControls != PuzzleControls.Singleplayer)
        {//remove some valves to make it playable in multiplayer
            enableCrossPuzzleWithKeypad = false;
            DisableCrossOverFrame();
            if (puzzleControls == PuzzleControls.Team_0_and_1)
            {//disable two of the valves
                valves[indexesForRandomizingValvePositions[2]].SetActive(false);
                valves[indexesForRandomizingValvePositions[3]].SetActive(false);
            }
            else
            {//disable the other two valves
                valves[indexesForRandomizingValvePositions[0]].SetActive(false);
                valves[indexesForRandomizingValvePositions[1]].SetActive(false);
            }
        }
        else
        {//single player configuration
            if (needAllScavengerObjects)
            {//disable all valve colliders
                for (int i = 0; i < valves.Length; i++)
                {
                    valveControls[indexesForRandomizingValvePositions[i]].gameObject.GetComponent<Collider>().enabled = false;
                }
            }

            if (puzzleLightsDependence)
            {//the puzzle boiler is dependent on the LightSwitch puzzle
                if (enableCrossPuzzleWithKeypad)
                {
                    enableCrossPuzzleWithKeypad = false;
                    DisableCrossOverFrame();
                    Logger.Log("Puzzle Boiler : puzzle Lights Dependence are not allowed with keypad crossover puzzle (disabling cross over option)!", Logger.LogMessageType.Error);
                }

                GameObject pSwitch = GameObject.Find("PuzzleLights");
                if (pSwitch)
                {
                    Puzzle pswitchScr = pSwitch.GetComponent<Puzzle>();
                    pswitchScr.OnPuzzleCompleted += OnPuzzleLightsComplete;

                    //disable lights since the puzzle requires puzzle "outside ajustments"
                    EnableBoilerLights(false);
                }
                else
                {
                    puzzleLightsDependence = false;
                    Logger.Log("PuzzleBoiler:: puzzleLightsDependece turned off since there is not PuzzleLights on the scene");
                }
            }

            if (puzzleKeypadDependence)
            {
                GameObject pKeypad = GameObject.Find("PuzzleKeypad");
                if (pKeypad) pKeypadScr = pKeypad.GetComponent<PuzzleKeypad>();
                if (pKeypadScr)
                {
                    pKeypadScr.pBoilerDependent = this;

                    //disable lights since the puzzle requires puzzle "outside ajustments"
                    EnableBoilerLights(false);
                }
                else
                {
                    puzzleKeypadDependence = false;
                    Logger.Log("PuzzleBoiler:: puzzleKeypadDependence turned off since there is not PuzzleKeypad on the scene");
                }
            }

            if (enableCrossPuzzleWithKeypad)
            {//crossover with the keypad
             //boiler should get the keypad solution as its solution

                SetCrossOverPuzzle();
            }
            else
            {
                DisableCrossOverFrame();
            }
        }

		//randomize emblems in the pill box positions
		LifelineLibrary.ShuffleArray<GameObject>(pullOfEmblems);
		for(int i = 0; i < emblemPositions_Boxes.Length; i++){
			pullOfEmblems[i].transform.parent = emblemPositions_Boilers[i];
			pullOfEmblems[i].transform.localPosition = Vector3.zero;
			pullOfEmblems[i].transform.localRotation = Quaternion.identity;
		}

        //duplicate emblem in box
        for(int i = 0; i < emblemPositions_Boxes.Length; i++){
            GameObject emblemObj = Instantiate (pullOfEmblems[i]); 
            emblemObj.transform.parent = enableCrossPuzzleWithKeypad ? frameEmblemPositions[i]  : emblemPositions_Boxes[i];
            emblemObj.transform.localPosition = Vector3.zero;
            emblemObj.transform.localRotation = Quaternion.identity;
        }

		//randomize box positions
		RandomizeBoxPositions();

        //do playmaker generations
        if (pFSM)
        {
            pFSM.SendEvent("OnNewPuzzleResult");
        }
        else
        {
            pFSM = gameObject.GetComponent<PlayMakerFSM>();
            pFSM.SendEvent("OnNewPuzzleResult");
        }
    }
	#endregion

    #region VisualMethods
    protected void EnableBoilerLights(bool enableLights)
    {
        foreach (BoilerLampNumberSelect boxText in boxLightsText)
        {//disable text in lights
            boxText.gameObject.SetActive(enableLights);
        }
        foreach (ValveControl boilerScr in valveControls)
        {//disable text in lights
            boilerScr.boilerText.gameObject.SetActive(enableLights);

            if (enableLights)
            {//update keypad symbols
                StartCoroutine(UpdateAllBoilersTextSimbols());
            }
        }

        
    }

    IEnumerator UpdateAllBoilersTextSimbols()
    {
        yield return new WaitForSeconds(0.05f);

        foreach (ValveControl valveScr in valveControls)
        {
            if (pKeypadScr && pKeypadScr.selectedDifficultySettings)
            {
                valveScr.UpdateSymbolTexture(pKeypadScr.selectedDifficultySettings.SymbolSet);
            }
            valveScr.boilerText.ChangeNumber(0);
        }
    }

    protected void DisableCrossOverFrame()
    {
        if (frameKeypadPosition)
        {
            frameKeypadPosition.parent.gameObject.SetActive(false);
        }
    }
    #endregion

    #region SolutionCreation

    public void RandomizeBoxPositions(){
		List<Vector3> randomPositions = new List<Vector3>();
		for(int i = 0; i < boxPositions.Length; i++){
			randomPositions.Add(boxPositions[i].position);
		}
		LifelineLibrary.ShuffleArray<Vector3>(randomPositions);

		for(int i = 0; i < boxPositions.Length; i++){
			boxPositions[i].position = randomPositions[i];
		}
	}

    public void RandomizeValveValues()
    {
        //randomize valves values
        int[] pullIndexs = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 };
        LifelineLibrary.ShuffleArray(pullIndexs);

        valvesSolutionValues[0] = pullIndexs[0];
        valvesSolutionValues[1] = pullIndexs[1];
        valvesSolutionValues[2] = pullIndexs[2];
        valvesSolutionValues[3] = pullIndexs[3];

        //update visual
        UpdateValveNumbers();
    }

    protected void UpdateValveNumbers()
    {
        //update visual
        boxLightsText[0].ChangeNumber(valvesSolutionValues[0]);
        boxLightsText[1].ChangeNumber(valvesSolutionValues[1]);
        boxLightsText[2].ChangeNumber(valvesSolutionValues[2]);
        boxLightsText[3].ChangeNumber(valvesSolutionValues[3]);
    }


    void CheckPuzzleCompleted()
    {
        if (puzzleCompleted)
        {
            return;
        }
        bool puzzleDone = true;
        for (int i = 0; i < valvesSolutionValues.Length; i++)
        {
            if (valvesSolutionValues[i] == valveControls[i].valveValue)
            {
                Logger.Log("valve solution:" + valvesSolutionValues[i] + " valve value:" + valveControls[i].valveValue );
            }
            else
            {
                Logger.Log("NOT EQUAL :: valve solution:" + valvesSolutionValues[i] + " valve value:" + valveControls[i].valveValue);
                puzzleDone = false;
                break;
            }
        }
        puzzleCompleted = puzzleDone;

        if (puzzleCompleted)EndPuzzle();
    }

    #endregion
    #region multiplayer
    public void ValveValueUpdated(ValveControl.ValveID vID, int valveValue)
    {
        CheckPuzzleCompleted();

        if (puzzleControls != PuzzleControls.Singleplayer && pFSM != null)
        {//send property data
            fsmData = vID.ToString() + "=" + valveValue.ToString();
            pFSM.SendEvent("OnValveValueChanged");
        }
    }

    public void UpdateValvesValueWithData()
    {
        string[] separatedData = fsmData.Split('='); //convert string to string list
        if (separatedData.Length == 2)
        {
            ValveControl.ValveID vID = (ValveControl.ValveID)System.Enum.Parse(typeof(ValveControl.ValveID), separatedData[0]);
            int valueUpdate = int.Parse(separatedData[1]);
            foreach (ValveControl valveScr in valveControls)
            {//update valve with correct data
                if (vID == valveScr.valveID)
                {
                    valveScr.ProcessNewRotation(valueUpdate);
                    break;
                }
            }
            CheckPuzzleCompleted();
        }
    }
    #endregion
	
}
