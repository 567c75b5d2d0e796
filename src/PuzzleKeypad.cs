/*
 * Runs a symbol code-entry puzzle. SetupPuzzle picks a digit solution, spreads its positions over
 * infopads that each reveal a few digits as symbols, and builds keypads whose display shows the
 * entered code. StartPuzzle starts coroutines that quarter-turn random symbols, and EndPuzzle
 * stops them and releases focus and pickups on the spawned objects. Key presses arrive through
 * AddKey, which writes into currentValue and refreshes every keypad display; in singleplayer each
 * action runs locally, otherwise it goes out as a Photon RPC to all clients. SetupPuzzle must run
 * before any input, since it sizes currentValue and the display slots to the solution length.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class PuzzleKeypad : Puzzle
{
	/// <summary>
	/// Settings that drive the layout and generation. OnConfigure fills this, or OnEnable does when
	/// tutorial settings are present, and SetupPuzzle reads it throughout.
	/// </summary>
	public PuzzleKeypadDifficultySettings selectedDifficultySettings;

    [SerializeField]
    PuzzleKeypadDifficultySettings tutorialDifficultySettings;

    public bool UpdateDebugMode;

	/// <summary>
	/// Signature of the callback that GenerateResult raises with the finished solution digits.
	/// </summary>
	public delegate void PuzzleSolutionFound (int [] pSolution);

	[System.Serializable]
	public struct SymbolSetData
	{
		public PuzzleKeypadDifficultySettings.SymbolSetType Type;
		public List<Sprite> Sprites;
	}
	[SerializeField]
	private List<SymbolSetData> symbolSets;

    /// <summary>
    /// Input gate. DoCorrectSequenceEntered clears it so later presses are ignored, and
    /// ClearSequence sets it again.
    /// </summary>
    public bool canEnterSequence = true;

    [SerializeField] 
    private GameObject photonViewPrefab;

    public PhotonView photonView;

    [Header("Setup")]
    [SerializeField]
    private GameObject infoPadPrefab;

    public bool solutionFound = false;

    public int[] currentValue;

    /// <summary>
    /// Sprite index used for a hidden or not yet entered digit, one past the digit values 0 to 9.
    /// It also fills unentered slots of currentValue.
    /// </summary>
    private int infoPadHiddenCharacterIndex = 10;

    /// <summary>
    /// Slot where the next key press is written. It changes only through DoUpdateCurrentDisplay, so
    /// in multiplayer every client moves it when the RPC arrives.
    /// </summary>
    private int currentValueIndex;

    [SerializeField]
    private GameObject keyPadPrefab;

    [SerializeField]
    private GameObject infopadSymbolPrefab;

    public GameObject lastKeyPressed;

    [SerializeField]
    private Puzzles[] infopadExclusionTags;

    [SerializeField]
    private PuzzleSurfaces[] infopadSurfacesExclusionTags;

    [SerializeField]
    public List<PuzzleKeypadKeypadHelper> spawnedKeypads = new List<PuzzleKeypadKeypadHelper>();
    [SerializeField]
    private List<PuzzleKeypadInfopadHelper> spawnedInfopads = new List<PuzzleKeypadInfopadHelper>();

    private List<Sprite> currentSymbolSet;

    private Coroutine keyRotation;
    private Coroutine infopadRotation;
    /// <summary>
    /// While this handle is non-null, AddKey ignores presses. ShuffleKeypadKeysCoroutine clears it
    /// when it finishes.
    /// </summary>
    private Coroutine shuffleKeypadCoroutine;

    public PuzzleSolutionFound OnPuzzleSolutionFound;
    /// <summary>
    /// Busy flag like shuffleKeypadCoroutine. BlinkDisplayCoroutine clears it after its last blink.
    /// </summary>
    private Coroutine blinkDisplayCoroutine;

    /// <summary>
    /// One entry per code position, each 0 to 9 when built from a digit string. SetupPuzzle sets
    /// it, ConfigureInfopadText reveals it, and isSequenceCorrect compares against it.
    /// </summary>
    private int[] solutionValue;
    [Header("Blink")]
    [SerializeField]
    private int nbBlinks = 5;
    [SerializeField]
    private float blinkDuration = 0.25f;
    [SerializeField]
    private Material blinkMaterialSuccess;
    [SerializeField]
    private Material blinkMaterialFailure;
    [HideInInspector]
    public PuzzleBoiler pBoilerDependent;

    /// <summary>
    /// Editor-only check. It just logs warnings about missing prefabs, and only while the object is
    /// active in the hierarchy.
    /// </summary>
    private void OnValidate ()
    {
        if ( !gameObject.activeInHierarchy )
            return;

        if ( infoPadPrefab == null )
            Logger.LogWarningFormat ("No infopad prefab set in PuzzleKeyPad");
        if(keyPadPrefab == null)
            Logger.LogWarningFormat("No keypad prefab set in PuzzleKeyPad");
    }

    void OnEnable ()
    {
        // Tutorial mode configures and builds right away as singleplayer. The subscription below
        // still happens, but OnPlayersFinishedLoadingLevel spawns only for Player1.
        if(tutorialDifficultySettings != null)
        {
            puzzleControls = Puzzle.PuzzleControls.Singleplayer;
            OnConfigure(tutorialDifficultySettings);
            SetupPuzzle();
        }
        Singleton<GameManager>.Instance.OnPlayersLoadedLevel += OnPlayersFinishedLoadingLevel;
    }
    void OnDisable ()
    {
        // Unsubscribes only while the GameManager instance still tests as present.
        if ( Singleton<GameManager>.Instance )
            Singleton<GameManager>.Instance.OnPlayersLoadedLevel -= OnPlayersFinishedLoadingLevel;
    }

    protected override void OnConfigure (PuzzleDifficultySettings chosenDifficultySettings)
    {
        // A settings object of any other type makes the cast return null. The fallback is a fresh
        // default instance, so later reads of selectedDifficultySettings never hit null.
        selectedDifficultySettings = chosenDifficultySettings as PuzzleKeypadDifficultySettings;
        if(selectedDifficultySettings == null)
        {
            Logger.LogErrorFormat("Difficulty settings incompatible with puzzle");
            selectedDifficultySettings = ScriptableObject.CreateInstance(typeof(PuzzleKeypadDifficultySettings)) as PuzzleKeypadDifficultySettings;
        }
    }

    public override void StartPuzzle ()
    {
        base.StartPuzzle ();
        if ( puzzleControls == Puzzle.PuzzleControls.Singleplayer )
        {
            // In singleplayer the network view object is created here. In multiplayer, Player1
            // creates it in OnPlayersFinishedLoadingLevel instead.
            PhotonNetwork.Instantiate("PuzzleKeypadPhotonView", Vector3.zero, Quaternion.identity, 0);
        }
        if(selectedDifficultySettings.percentSymbolsRotatingForKeypads > 0f)
        {
            // One list of rotatable key objects per keypad. RotateRandomSymbolsCoroutine shuffles
            // and rotates each list on its own.
            List<List<GameObject>> rotatingKeypadSymbols = new List<List<GameObject>>();
            foreach ( PuzzleKeypadKeypadHelper keypad in spawnedKeypads )
            {
                rotatingKeypadSymbols.Add ( keypad.Keys.FindAll ( (KeypadKeys k) => { return k.canRotate; } ).ConvertAll<GameObject> ( (KeypadKeys k) => { return k.gameObject; } ) );
            }
            // The count of rotating keys is the fraction times 9. For example, 0.3 gives
            // RoundToInt(2.7) = 3 keys per keypad each cycle.
            int nbRotatingKeyGO = Mathf.RoundToInt ( selectedDifficultySettings.percentSymbolsRotatingForKeypads * (10 - 1) ); // 10 is always the number of keypad keys
            keyRotation = StartCoroutine ( RotateRandomSymbolsCoroutine ( rotatingKeypadSymbols, nbRotatingKeyGO, selectedDifficultySettings.rotationSpeedDegreePerSecForKeypads, selectedDifficultySettings.rotationIntervalSecForKeypads ) );
        }
        if ( selectedDifficultySettings.percentSymbolsRotatingForInfopads > 0f  )
        {
            List<List<GameObject>> rotatingInfopadSymbols = new List<List<GameObject>> ();
            foreach ( PuzzleKeypadInfopadHelper infopad in spawnedInfopads )
            {
                rotatingInfopadSymbols.Add ( infopad.Symbols.FindAll ( (InfopadSymbol k) => { return k.canRotate; } ).ConvertAll<GameObject> ( (InfopadSymbol k) => { return k.gameObject; } ) );
            }
            // Scales by digits per infopad. For example, 0.5 with 4 digits gives 2 symbols per
            // infopad each cycle.
            int nbRotatingInfopadSymbolsGO = Mathf.RoundToInt ( selectedDifficultySettings.percentSymbolsRotatingForInfopads * selectedDifficultySettings.nbDigitsPerInfopads );
            infopadRotation = StartCoroutine (RotateRandomSymbolsCoroutine(rotatingInfopadSymbols, nbRotatingInfopadSymbolsGO, selectedDifficultySettings.rotationSpeedDegreePerSecForInfopads, selectedDifficultySettings.rotationIntervalSecForInfopads));
        }
    }
    public override void EndPuzzle ()
    {
        base.EndPuzzle ();
        // The rotation coroutines loop forever, so stopping them here is the only thing that ends
        // them.
        if ( keyRotation != null )
            StopCoroutine ( keyRotation );
        if ( infopadRotation != null )
            StopCoroutine ( infopadRotation );
        foreach ( PuzzleKeypadKeypadHelper helper in spawnedKeypads )
        {
            helper.GetComponent<FocusableProperty> ().TryUnfocus ();

            Collider[] colliders = helper.GetComponents<Collider>();
            foreach(Collider collider in colliders)
            {
                // With a boiler attached the colliders stay enabled; otherwise each collider on
                // the keypad is turned off.
                if ( !pBoilerDependent )
                {
                    collider.enabled = false;
                }
            }
        }
        foreach ( PuzzleKeypadInfopadHelper helper in spawnedInfopads )
        {
            InspectableProperty iProperty = helper.GetComponent<InspectableProperty> ();
            if ( iProperty )
                iProperty.TryUnfocus ();
            GVR.Entity.PickupProperty pProperty = helper.GetComponent<GVR.Entity.PickupProperty>();
            if ( pProperty )
                pProperty.TryRelease ();
        }
        if(pBoilerDependent)
        {
            pBoilerDependent.OnPuzzleKeypadComplete();
        }
    }

    public override void GenerateResult ()
    {
        // solutionFound stays false while SetupPuzzle rebuilds everything. It becomes true only
        // once solutionValue is ready for the callback.
        solutionFound = false;
        base.GenerateResult ();
        SetupPuzzle();
        solutionFound = true;
        if ( OnPuzzleSolutionFound != null )
            OnPuzzleSolutionFound ( solutionValue );
    }

    public int [] GetCurrentSolution ()
    {
        return solutionValue;
    }

    /// <summary>
    /// Player1 alone instantiates the shared network view object once all players have loaded.
    /// Every other control mode returns early.
    /// </summary>
    private void OnPlayersFinishedLoadingLevel ()
    {
        if ( puzzleControls != Puzzle.PuzzleControls.Player1 )
            return;
        PhotonNetwork.Instantiate("PuzzleKeypadPhotonView", Vector3.zero, Quaternion.identity, 0);
    }

    /// <summary>
    /// Endless loop, stopped only by StopCoroutine in EndPuzzle. Each cycle shuffles every list,
    /// quarter-turns its first nbSymbolsRotating entries, waits one interval, then snaps those
    /// objects to exact multiples of 90 degrees.
    /// </summary>
    IEnumerator RotateRandomSymbolsCoroutine ( List<List<GameObject>> symbolSetsToRotate, int nbSymbolsRotating, float rotationSpeedDegreePerSec, float rotationIntervalSec )
    {
        float rotationAngle = 90; // degrees
        // A full quarter turn at the given speed, capped by the interval so the tween ends before
        // the next cycle. For example, 45 deg/s gives 2 s, and a 1.5 s interval caps it at 1.5 s.
        float rotationDuration = rotationAngle / rotationSpeedDegreePerSec;

        rotationDuration = Mathf.Min ( rotationDuration, rotationIntervalSec );

        while( true )
        {
            int nbSymbolsToRotate = 0;
            for ( int setIndex = 0; setIndex < symbolSetsToRotate.Count; setIndex++ )
            {
                List<GameObject> symbolSetToRotate = symbolSetsToRotate[setIndex];
                // Shuffling before picking the first N entries chooses a fresh random subset of
                // symbols for each cycle.
                LifelineLibrary.ShuffleArray ( symbolSetToRotate );

			    nbSymbolsToRotate = Mathf.Min ( symbolSetToRotate.Count, nbSymbolsRotating );

			    for ( int rotatingIndex = 0; rotatingIndex < nbSymbolsToRotate; rotatingIndex++ )
			    {
					// iTween.RotateBy takes amounts in full turns, so 90/360 = 0.25 on the z axis
					// is a quarter turn.
					Vector3 rotationEuler = ((rotationAngle)/360f)*Vector3.forward;
					iTween.RotateBy ( symbolSetToRotate[rotatingIndex], rotationEuler, rotationDuration );
			    }
            }
			yield return new WaitForSeconds(rotationIntervalSec);

            // This pass reuses nbSymbolsToRotate as it stood after the first pass over the sets.
            for ( int setIndex = 0; setIndex < symbolSetsToRotate.Count; setIndex++ )
            {
                List<GameObject> symbolSetToRotate = symbolSetsToRotate[setIndex];

			    for ( int rotatingIndex = 0; rotatingIndex < nbSymbolsToRotate; rotatingIndex++ )
			    {
				    Transform symbolTransform = symbolSetToRotate[rotatingIndex].transform;
				    Vector3 eulerRotation = symbolTransform.localRotation.eulerAngles;
				    // Dividing by 90, rounding, and multiplying back snaps each axis to the
				    // nearest quarter turn. For example, z = 178.6 becomes 90 * round(1.98) = 180,
				    // which keeps tween drift from building up across cycles.
				    eulerRotation /= rotationAngle;
				    symbolTransform.localRotation = Quaternion.Euler ( rotationAngle * Mathf.Round(eulerRotation.x), rotationAngle * Mathf.Round(eulerRotation.y), rotationAngle * Mathf.Round(eulerRotation.z) );
			    }
            }
        }
	}
	/// <summary>
	/// Draws random decimal digits 0 to 9 and keeps a digit only while it appears fewer than twice
	/// so far, so no digit occurs more than twice. The string is then parsed as an int, which drops
	/// leading zeros: "0731" parses to 731.
	/// </summary>
	protected int GenerateNumberSolution ( int nbdigitsTotal )
	{
		int digitIdCurrent = 0;
		string csNumber = string.Empty;

		while ( digitIdCurrent < nbdigitsTotal )
		{
			int num = Random.Range ( 0, 10 );
			char[] charNumber = num.ToString().ToCharArray();
			if ( csNumber.Count ( x => x == charNumber[0] ) < 2 )
			{
				csNumber += num;
				digitIdCurrent++;
			}
		}
		return int.Parse ( csNumber );
	}

    private void SetupPuzzle ()
	{
		// These defaults stay in place if the switch below hits the default case.
		int nbPlayers = 2;
		int playerID = 0;
        // In singleplayer the lists are kept, so the branches below reuse the existing keypads and
        // infopads instead of spawning new ones.
        if ( puzzleControls != PuzzleControls.Singleplayer )
        {
            // clear everything in multiplayer. Too complicated to restore previous settings
            spawnedKeypads.Clear();
            spawnedInfopads.Clear();
        }
        switch ( puzzleControls )
        {
            case PuzzleControls.Singleplayer:
                nbPlayers = 1;
                playerID = 0;
                break;
            case PuzzleControls.LocalIsMaster:
                nbPlayers = 2;
                playerID = 0;
                break;
            case PuzzleControls.OpponentIsMaster:
                nbPlayers = 2;
                playerID = 1;
                break;
            default:
                Logger.LogErrorFormat("Unknown puzzle control: {0}", puzzleControls);
                break;
        }
		// Total code length. For example, 2 players with 2 infopads each and 2 digits per infopad
		// gives 8 digits.
		int nbDigitsTotal = nbPlayers * selectedDifficultySettings.nbInfopadsPerPlayer * selectedDifficultySettings.nbDigitsPerInfopads;

        int nbKeypadKeys = 0;
        if ( spawnedKeypads.Count > 0 )
        {
            // Counts the keys flagged isSolutionKey. When nothing is spawned yet, the keypad
            // prefab is counted instead.
            nbKeypadKeys = spawnedKeypads[0].Keys.FindAll(k => k.isSolutionKey).Count;

            //Check that all keypads have the same solutionKeys
            for ( int i = 0; i < spawnedKeypads.Count; i++ )
            {
                PuzzleKeypadKeypadHelper kHelper = spawnedKeypads[i];
                if ( kHelper.Keys.FindAll ( k => k.isSolutionKey ).Count != nbKeypadKeys )
                {
                    Logger.LogErrorFormat ( "Existing keypads have a different number keys for the solution. Make sure that all keypads have the same number of keys with the flag isSolutionKey." );
                }
            }
        }
        else
        {
            nbKeypadKeys = keyPadPrefab.GetComponent<PuzzleKeypadKeypadHelper> ().Keys.FindAll ( k => k.isSolutionKey ).Count;
        }
        if ( selectedDifficultySettings.ForcedSolutionValue == PuzzleKeypadDifficultySettings.NoForcedSolution )
        {
            // Only reported in the log line below. It plays no part in generation.
            int csMax = Mathf.Min(Mathf.FloorToInt(Mathf.Pow(nbKeypadKeys, nbDigitsTotal)) - 1, Int32.MaxValue - 1);
            int csNumber = 0;

            bool shouldGenerateDuplicateSymbols = false;
            if ( nbDigitsTotal > nbKeypadKeys ) 
            {
                Logger.LogWarningFormat( "Unable to find a solution as the number of digits ({0}) for the solution is higher than the number of symbols ({2}) and the current difficulty settings don't allow duplicate symbols. Will allow duplicate symbols for now. Please fix the difficulty settings {1}.", nbDigitsTotal, selectedDifficultySettings.name, nbKeypadKeys);
                shouldGenerateDuplicateSymbols = true;
            }

            bool isSolutionValid = true;
            // Smallest value with nbDigitsTotal digits in base nbKeypadKeys. With 10 keys and 4
            // digits this is 1000.
            int minLeadingValue = Mathf.FloorToInt(Mathf.Pow(nbKeypadKeys, nbDigitsTotal - 1));
            do
            {
                // Retries until a candidate passes. A continue inside this do-while jumps to the
                // condition, which is false, so another number is drawn.
                csNumber = GenerateNumberSolution ( nbDigitsTotal );
                isSolutionValid = true;

                if ( shouldGenerateDuplicateSymbols == false && !selectedDifficultySettings.allowDuplicateSymbolsInSolution )
                {
                    // Rejects a candidate that needs leading zeros to fill nbDigitsTotal places.
                    // For example, 731 is below 1000 for a 4-digit code.
                    if ( csNumber < minLeadingValue )
                    {
                        Logger.LogWarningFormat("Generated a solution {0:D"+nbDigitsTotal+"} for {1} digits that has leading zeroes", csNumber, nbDigitsTotal);
                        isSolutionValid = false;
                        continue;
                    }
                    int tempSolution = csNumber;
                    bool[] isPresentArr = new bool[nbKeypadKeys];
                    int digitCheckIndex = 0;
                    int valDuplicate = -1;
                    // Peels off nbDigitsTotal digits in base nbKeypadKeys, lowest first, and stops
                    // at the first repeat. For example, 7313 in base 10 yields 3, 1, then 3 again,
                    // so it is rejected with valDuplicate = 3.
                    while ( digitCheckIndex < nbDigitsTotal )
                    {
                        int currVal = tempSolution % nbKeypadKeys;
                        tempSolution /= nbKeypadKeys;

                        if ( isPresentArr[currVal] == true ) //duplicate found
                        {
                            valDuplicate = currVal;
                            break;
                        }
                        isPresentArr[currVal] = true;
                        digitCheckIndex++;
                    }
                    if ( valDuplicate != -1 )
                    {
                        Logger.LogWarningFormat("Generated a solution {0:D" + nbDigitsTotal + "} for {1} digits that has duplicate digits {2}", csNumber, nbDigitsTotal, valDuplicate);
                        isSolutionValid = false;
                        continue;
                    }
                }
                
            }while(isSolutionValid == false);

            // Zero-pads to the full length and turns each character into its digit. For example,
            // 731 with 4 digits becomes "0731", giving {0,7,3,1}.
            string solutionString = csNumber.ToString("D" + nbDigitsTotal);
            solutionValue = Array.ConvertAll<char, int>(solutionString.ToCharArray(), c => (int)c - (int)'0');
            Logger.LogFormat("NbDigits:{0} SolutionMax:{1} PuzzleSolution:{2} CorrectValue{3}", nbDigitsTotal, csMax, csNumber, solutionValue);
        }
        else
        {
            int forceValue = -1;
            if ( int.TryParse ( selectedDifficultySettings.ForcedSolutionValue, out forceValue ) )
            {
                // Pads to the full length, then keeps only the first nbDigitsTotal characters. For
                // example, "12345" with 4 digits keeps "1234".
                string forceValueString = forceValue.ToString("D" + nbDigitsTotal);
                forceValueString = forceValueString.Substring(0, nbDigitsTotal);
                solutionValue = Array.ConvertAll<char, int>(forceValueString.ToCharArray(), c => (int)c - (int)'0');
            }
            else
            {
                // On a parse failure solutionValue is left as it was before this call.
                Logger.LogErrorFormat ( "Could not set force value {0} as it doesn't parse to an integer value", selectedDifficultySettings.ForcedSolutionValue );
            }
        }
		// List.Find on a struct list returns a default SymbolSetData when no type matches, and its
		// Sprites is null.
		currentSymbolSet = symbolSets.Find(d => d.Type == selectedDifficultySettings.SymbolSet ).Sprites;

        // The entry buffer starts with every slot set to the hidden index, which the keypad
        // displays draw as the hidden symbol.
        currentValue = new int[nbDigitsTotal];
        for(int i = 0; i < nbDigitsTotal; i++)
        {
            currentValue[i] = infoPadHiddenCharacterIndex;
        }
        currentValueIndex = 0;

        // Integer division. For example, 8 digits with 2 players and 2 infopads gives 4 per player
        // and 2 per infopad. Any remainder is dropped, and the warning below reports that case.
        int nbDigitsPerPlayer = nbDigitsTotal/nbPlayers;
        int nbDigitsPerInfoPads = nbDigitsPerPlayer / selectedDifficultySettings.nbInfopadsPerPlayer;
        if ( nbDigitsTotal % nbPlayers != 0 || (nbDigitsTotal/nbPlayers) % selectedDifficultySettings.nbInfopadsPerPlayer != 0)
        {
            Logger.LogWarningFormat("Not enough digits {0} to divide between players {1} and infoPads {2}.", nbDigitsTotal, nbPlayers, selectedDifficultySettings.nbInfopadsPerPlayer);
        }

        // Holds, for each player and infopad, the code positions that infopad reveals. It starts
        // filled in order: player 0 pad 0 gets {0,1}, pad 1 gets {2,3}, player 1 pad 0 gets {4,5},
        // and so on.
        int[, , ] digitsIndexPerInfopadsPerPlayer = new int[nbPlayers, selectedDifficultySettings.nbInfopadsPerPlayer, nbDigitsPerInfoPads];

        int digitIndexCurrent = 0;
        for ( int playerIndex = 0; playerIndex < nbPlayers; playerIndex++ )
        {
            for ( int infopadIndex = 0; infopadIndex < selectedDifficultySettings.nbInfopadsPerPlayer; infopadIndex++ )
            {
                for ( int digitInfoPadIndex = 0; digitInfoPadIndex < nbDigitsPerInfoPads; digitInfoPadIndex++ )
                {
                    digitsIndexPerInfopadsPerPlayer[playerIndex, infopadIndex, digitInfoPadIndex] = digitIndexCurrent;
                    digitIndexCurrent++;
                }
            }
        }

        // Random swaps between any two cells scatter the positions over players and infopads.
        // Since swaps only permute the cells, each position still sits in exactly one cell. For
        // example, 8 digits at 2 per pad gives 40 swaps.
        int nbIterations = 10 * nbDigitsTotal / nbDigitsPerInfoPads;
        for(int iteration = 0; iteration < nbIterations; iteration++)
        {
            int playerIndexA = UnityEngine.Random.Range ( 0, nbPlayers );
            int playerIndexB = UnityEngine.Random.Range ( 0, nbPlayers );
            int infoPadA = UnityEngine.Random.Range(0, selectedDifficultySettings.nbInfopadsPerPlayer);
            int infoPadB = UnityEngine.Random.Range(0, selectedDifficultySettings.nbInfopadsPerPlayer);
            int digitA = UnityEngine.Random.Range(0, nbDigitsPerInfoPads);
            int digitB = UnityEngine.Random.Range(0, nbDigitsPerInfoPads);

            // swap digits around
            int temp = digitsIndexPerInfopadsPerPlayer[playerIndexA, infoPadA, digitA];
            digitsIndexPerInfopadsPerPlayer[playerIndexA, infoPadA, digitA] = digitsIndexPerInfopadsPerPlayer[playerIndexB, infoPadB, digitB];
            digitsIndexPerInfopadsPerPlayer[playerIndexB, infoPadB, digitB] = temp;
        }

        // New infopads are spawned on first setup and on every multiplayer setup. A later
        // singleplayer setup refills the existing ones in the else branch.
        if ( spawnedInfopads.Count == 0 || puzzleControls != PuzzleControls.Singleplayer )
        {
            // Fetch position nodes
            List<PuzzlePositionNode> positionNodes = pManager.GetListOfPositions ( infopadExclusionTags, levelStage, infopadSurfacesExclusionTags );
            // Shuffled so the infopads land on random nodes. The list is then cut to one node per
            // infopad, and those nodes are marked unavailable.
            LifelineLibrary.ShuffleArray ( positionNodes );
            if ( positionNodes.Count < nbPlayers * selectedDifficultySettings.nbInfopadsPerPlayer )
            {
                Logger.LogErrorFormat("Not enough info pad spawn points {0} to spawn all info pads {1}", positionNodes.Count, nbPlayers*selectedDifficultySettings.nbInfopadsPerPlayer);
            }

            int nbPositions = nbPlayers*selectedDifficultySettings.nbInfopadsPerPlayer;
            positionNodes.RemoveRange(nbPositions, positionNodes.Count - nbPositions);

            positionNodes.ForEach ( pn => { pn.isAvailable = false; } );

            int[] infoPadContent = new int[nbDigitsTotal];
            for ( int playerIndex = 0; playerIndex < nbPlayers; playerIndex++ )
            {
                // Only the local player's infopads are built. The other player's share stays out
                // of this client's scene.
                if ( playerIndex != playerID )
                    continue;
                for ( int infoPadIndex = 0; infoPadIndex < selectedDifficultySettings.nbInfopadsPerPlayer; infoPadIndex++ )
                {
                    // Node slots are laid out player by player, so player p, pad i uses node p *
                    // nbInfopadsPerPlayer + i.
                    Transform t = positionNodes[(playerIndex * selectedDifficultySettings.nbInfopadsPerPlayer) + infoPadIndex].transform;

                    // Turns the infopad half a turn about the vertical axis relative to the node
                    // it spawns on.
                    var rot = t.rotation * Quaternion.AngleAxis ( 180f, Vector3.up );
                    GameObject instantiatedInfoPad = Object.Instantiate ( infoPadPrefab, t.position, rot);
                    Transform instantiatedInfoPadTransform = instantiatedInfoPad.transform;
                    instantiatedInfoPadTransform.SetParent ( transform, true );

                    PuzzleKeypadInfopadHelper instantiatedPuzzleKeypadHelper = instantiatedInfoPadTransform.GetComponent<PuzzleKeypadInfopadHelper> ();

                    ConfigureInfopadText(instantiatedPuzzleKeypadHelper, currentSymbolSet, nbDigitsTotal, nbDigitsPerInfoPads, playerIndex, nbPlayers, infoPadIndex, digitsIndexPerInfopadsPerPlayer, infoPadContent);

                    instantiatedInfoPad.SetActive ( true );

                    spawnedInfopads.Add ( instantiatedPuzzleKeypadHelper );
                }
            }

        }
        else
        {
            int[] infoPadContent = new int[nbDigitsTotal];
            for ( int playerIndex = 0; playerIndex < nbPlayers; playerIndex++ )
            {
                if ( playerIndex != playerID )
                    continue;
                for ( int infoPadIndex = 0; infoPadIndex < selectedDifficultySettings.nbInfopadsPerPlayer; infoPadIndex++ )
                {
                    // Reuses the infopad at the same player-major index that the spawn branch
                    // used.
                    PuzzleKeypadInfopadHelper helper = spawnedInfopads[(playerIndex * selectedDifficultySettings.nbInfopadsPerPlayer) + infoPadIndex];

                    ConfigureInfopadText(helper, currentSymbolSet, nbDigitsTotal, nbDigitsPerInfoPads, playerIndex, nbPlayers, infoPadIndex, digitsIndexPerInfopadsPerPlayer, infoPadContent);

                    if ( !helper.gameObject.activeSelf )
                        helper.gameObject.SetActive(true);
                }
            }

        }

        // Spawns one keypad for the local player at this object's transform. Singleplayer reuses
        // existing keypads on later setups.
        if ( spawnedKeypads.Count == 0 || puzzleControls != PuzzleControls.Singleplayer )
        {
            for ( int playerIndex = 0; playerIndex < nbPlayers; playerIndex++ )
            {
                if ( playerID != playerIndex )
                    continue;
                Transform t = transform;

                GameObject instantiatedKeyPad = Instantiate ( keyPadPrefab, t.position, t.rotation );
                Transform instantiatedKeyPadTransform = instantiatedKeyPad.transform;
                instantiatedKeyPadTransform.SetParent ( transform, true );

                instantiatedKeyPad.SetActive ( true );

                PuzzleKeypadKeypadHelper instantiatedKeypadHelper = instantiatedKeyPadTransform.GetComponent<PuzzleKeypadKeypadHelper> ();
                spawnedKeypads.Add ( instantiatedKeypadHelper );
            }

        }

        foreach ( PuzzleKeypadKeypadHelper keypad in spawnedKeypads )
        {
            if(!keypad.gameObject.activeSelf)
            {
                keypad.gameObject.SetActive(true);
            }

            // One display slot per code digit, each starting on the hidden symbol. A reused keypad
            // drops the slots of its previous setup first.
            foreach ( InfopadSymbol oldSymbol in keypad.DisplaySymbols )
                Destroy ( oldSymbol.gameObject );
            keypad.DisplaySymbols.Clear ();
            // These slots are what DoUpdateCurrentDisplay and BlinkDisplayCoroutine index by code
            // position, so their count must equal nbDigitsTotal.
            for ( int i = 0; i < nbDigitsTotal; i++ )
            {
				GameObject instantiatedInfopadSymbol = GameObject.Instantiate(infopadSymbolPrefab);
				InfopadSymbol symbolLink = instantiatedInfopadSymbol.GetComponent<InfopadSymbol>();
				symbolLink.canRotate = false;
				symbolLink.Image.sprite = currentSymbolSet[infoPadHiddenCharacterIndex];
                instantiatedInfopadSymbol.transform.SetParent(keypad.SymbolsParent, false);
				keypad.DisplaySymbols.Add(symbolLink);
            }

            foreach(KeypadKeys key in keypad.Keys)
            {
				// Each key shows the sprite for its own value, so changing the symbol set also
				// changes the key faces.
				key.GetComponentInChildren<SpriteRenderer>().sprite = currentSymbolSet[key.myKeyValue];
            }
        }

        // Half-keys mode splits the solution keys between players. IDs are handed out round robin
        // and then shuffled; for example, 10 keys with 2 players gives five 0s and five 1s. In
        // singleplayer every ID is 0, so no key is hidden.
        if ( selectedDifficultySettings.shouldHaveHalfKeys )
        {
            int [] keyPlayerIDs = new int[nbKeypadKeys];
            int currentPlayerID = 0;
            for ( int i = 0; i < nbKeypadKeys; i++ )
            {
                keyPlayerIDs[i] = currentPlayerID;
                currentPlayerID = (currentPlayerID + 1)%nbPlayers;
            }

            LifelineLibrary.ShuffleArray ( keyPlayerIDs );

            foreach(PuzzleKeypadKeypadHelper helper in spawnedKeypads)
            {
                int keySeedIndex = 0;
                foreach ( KeypadKeys key in helper.Keys.FindAll( k => k.isSolutionKey ) )
                {
                    // Solution keys are matched to IDs in list order. A key owned by the other
                    // player is deactivated here.
                    if ( keyPlayerIDs[keySeedIndex] != playerID )
                    {
                        key.gameObject.SetActive(false);
                    }
                    keySeedIndex++;
                }
            }
        }
    }
    /// <summary>
    /// Adds one symbol per code position to the infopad. A position listed for this infopad shows
    /// its solution digit and may rotate; every other position shows the hidden symbol. For
    /// example, a pad holding positions {5,2} of 8 reveals positions 2 and 5 only.
    /// </summary>
    private void ConfigureInfopadText(PuzzleKeypadInfopadHelper infopadHelper, List<Sprite> symbolSet, int nbDigitsTotal, int nbDigitsPerInfoPads, int playerIndex, int nbPlayers, int infoPadIndex, int [,,] digitsIndexPerInfopadsPerPlayer, int [] infoPadContent)
    {
        for ( int i = 0; i < nbDigitsTotal; i++ )
        {
            bool shouldDisplayValue = false;
            for ( int digitInfoPadIndex = 0; digitInfoPadIndex < nbDigitsPerInfoPads; digitInfoPadIndex++ )
            {
                int digitIndex = digitsIndexPerInfopadsPerPlayer[playerIndex, infoPadIndex, digitInfoPadIndex];
                if(i == digitIndex)
                {
                    shouldDisplayValue = true;
                    break;
                }
            }
            int symbolIndex;
            if ( shouldDisplayValue )
            {
                symbolIndex = solutionValue[i];
            }
            else
            {
                symbolIndex = infoPadHiddenCharacterIndex;
            }

            GameObject instantiatedInfopadSymbol = GameObject.Instantiate(infopadSymbolPrefab);
            InfopadSymbol symbolLink = instantiatedInfopadSymbol.GetComponent<InfopadSymbol>();
            symbolLink.canRotate = shouldDisplayValue;
            symbolLink.Image.sprite = symbolSet[symbolIndex];
            instantiatedInfopadSymbol.transform.SetParent(infopadHelper.symbolsParent, false);
            infopadHelper.Symbols.Add(symbolLink);
        }
    }

    /// <summary>
    /// Gathers the local positions of active, shuffleable keys, shuffles those positions, and
    /// tweens the same keys onto them in list order, so they swap places over 0.5 s. Inactive or
    /// locked keys keep their spots.
    /// </summary>
    private IEnumerator ShuffleKeypadKeysCoroutine()
    {
        List<Vector3> keypadKeyLocalPositions = new List<Vector3>(10);
        foreach ( PuzzleKeypadKeypadHelper keypad in spawnedKeypads )
        {
            keypadKeyLocalPositions.Clear ();
            keypadKeyLocalPositions.AddRange ( keypad.Keys.FindAll ( (KeypadKeys k) => { return (k.gameObject.activeInHierarchy && k.canBeShuffled); } ).ConvertAll<Vector3> ( (KeypadKeys k) => { return k.transform.localPosition; } ) );

            // Randomize the positions
            LifelineLibrary.ShuffleArray ( keypadKeyLocalPositions );

            int keyPositionIndex = 0;
            foreach ( KeypadKeys key in keypad.Keys )
            {
                if ( key.gameObject.activeInHierarchy && key.canBeShuffled )
                {
                    iTween.MoveTo ( key.gameObject, iTween.Hash ( "isLocal",true, "time", 0.5f, "position", keypadKeyLocalPositions[keyPositionIndex] ) );
                    keyPositionIndex++;
                }
            }
        }
        // Clearing the handle only after the wait keeps AddKey blocked until every tween has
        // finished.
        yield return new WaitForSeconds ( 0.5f ); // Some leeway to make sure the animation stopped
        shuffleKeypadCoroutine = null;
    }

    /// <summary>
    /// Entry point for a key press. Input is dropped while entry is locked or a shuffle or blink is
    /// running.
    /// </summary>
    public void AddKey ( KeypadKeys newKey)
    {
        if ( !canEnterSequence )    //This is a second press for a solution
            return;
        if ( shuffleKeypadCoroutine != null )
            return;
        if(blinkDisplayCoroutine != null )
            return;
        lastKeyPressed = newKey.gameObject;
        // A key flagged isCECKey writes no digit, but it still sends KeyPressed to every keypad
        // below.
        if ( !newKey.isCECKey )
        {
            if(selectedDifficultySettings.shouldRandomizeSymbolsOnInput)
            {
                ShuffleKeypadKeys();
            }
            // The write goes into the local array; the index moves forward only when
            // UpdateCurrentDisplay applies currentValueIndex + 1 on every client.
            currentValue[currentValueIndex] = newKey.myKeyValue;
            UpdateCurrentDisplay(currentValue, currentValueIndex+1);
        }
        foreach(PuzzleKeypadKeypadHelper helper in spawnedKeypads)
        {
            // Every keypad's FSM gets the event, including keypads other than the one that was
            // pressed.
            helper.FSM.SendEvent("KeyPressed");
        }
    }
    /// <summary>
    /// Resets every slot to the hidden index and the cursor to 0, and re-opens entry after a
    /// correct sequence locked it.
    /// </summary>
    public void ClearSequence()
    {
        canEnterSequence = true;
        for(int i = 0; i < currentValue.Length; i++)
        {
            currentValue[i] = infoPadHiddenCharacterIndex;
        }
        UpdateCurrentDisplay(currentValue, 0);
    }
    IEnumerator BlinkDisplayCoroutine(Material blinkMaterial)
    {
        // The material of the first display slot on the first keypad is what every slot goes back
        // to between blinks.
        var prevMaterial = spawnedKeypads[0].DisplaySymbols[0].Image.material;
        int blinkCount = 0;
        // Each blink is on for blinkDuration, then off for blinkDuration. With the defaults, 5
        // blinks of 0.25 s last 2.5 s in total.
        while ( blinkCount < nbBlinks )
        {
            foreach(PuzzleKeypadKeypadHelper keypadHelper in spawnedKeypads)
            {
                for(int i = 0; i < currentValue.Length; i++)
                {
                    keypadHelper.DisplaySymbols[i].Image.material = blinkMaterial;
                }
            }
            yield return new WaitForSeconds(blinkDuration);
            foreach (PuzzleKeypadKeypadHelper keypadHelper in spawnedKeypads)
            {
                for (int i = 0; i < currentValue.Length; i++)
                {
                    keypadHelper.DisplaySymbols[i].Image.material = prevMaterial;
                }
            }
            yield return new WaitForSeconds( blinkDuration );
            ++blinkCount;
        }
        blinkDisplayCoroutine = null;
    }
    /// <summary>
    /// Compares slot by slot up to currentValue's length and stops at the first mismatch. Slots not
    /// yet entered still hold the hidden index 10.
    /// </summary>
    public bool isSequenceCorrect()
    {
        bool isSequenceCorrect = true;
        for(int valueIndex = 0; valueIndex < currentValue.Length; valueIndex++)
        {
            if(currentValue[valueIndex] != solutionValue[valueIndex])
            {
                isSequenceCorrect = false;
                break;
            }
        }
        return isSequenceCorrect;
    }
    public bool isSequenceComplete()
    {
        // Complete once the cursor has moved past the last slot. An empty code never counts as
        // complete.
        if(currentValueIndex == currentValue.Length && currentValue.Length > 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// In multiplayer the RPC is sent by method name to all clients, including this one, so every
    /// client locks input and ends the puzzle.
    /// </summary>
    public void CorrectSequenceEntered ()
    {
        if ( puzzleControls == PuzzleControls.Singleplayer )
        {
            DoCorrectSequenceEntered ();
        }
        else
        {
            photonView.RPC("CorrectSequenceEnteredRPC", PhotonTargets.All );
        }
    }
    public void DoCorrectSequenceEntered ()
	{
		// Entry is locked before EndPuzzle runs, so any press that arrives during teardown is
		// ignored.
		canEnterSequence = false;
		EndPuzzle();
	}

    void ShuffleKeypadKeys ()
    {
        if(puzzleControls == PuzzleControls.Singleplayer)
        {
            DoShuffleKeypadKeys();
        }
        else
        {
            photonView.RPC("ShuffleKeypadKeysRPC", PhotonTargets.All);
        }
    }
    public void DoShuffleKeypadKeys ()
    {
        // A shuffle request that comes while one is running is dropped, not queued.
        if ( shuffleKeypadCoroutine == null )
        {
            shuffleKeypadCoroutine = StartCoroutine ( ShuffleKeypadKeysCoroutine () );
        }
    }

    void UpdateCurrentDisplay ( int [] newValue, int newCurrentValueIndex )
    {
        if ( puzzleControls == PuzzleControls.Singleplayer )
        {
            DoUpdateCurrentDisplay ( newValue, newCurrentValueIndex );
        }
        else
        {
            // The whole array and the new cursor are sent, so each client replaces its state
            // rather than replaying a single key.
            photonView.RPC ( "UpdateCurrentDisplayRPC", PhotonTargets.All, newValue, newCurrentValueIndex );
        }
    }

    public void DoUpdateCurrentDisplay(int[] newDisplayText, int newCurrentValueIndex)
    {
        // The array reference is replaced, not copied. Every keypad's display slot i then shows
        // the sprite for currentValue[i], which needs at least currentValue.Length display slots.
        currentValue = newDisplayText;
        currentValueIndex = newCurrentValueIndex;
        foreach(PuzzleKeypadKeypadHelper keypadHelper in spawnedKeypads)
        {
            for(int i = 0; i < currentValue.Length; i++)
            {
				keypadHelper.DisplaySymbols[i].Image.sprite = currentSymbolSet[currentValue[i]];
			}
        }
    }

    public void BlinkDisplay (bool isSuccess)
    {
        if ( puzzleControls == PuzzleControls.Singleplayer )
        {
            // In singleplayer the RPC method is called directly, so both paths run the same code.
            BlinkDisplayRPC ( isSuccess );
        }
        else
        {
            photonView.RPC ( "BlinkDisplayRPC", PhotonTargets.All, isSuccess );
        }
    }

    public void BlinkDisplayRPC(bool isSuccess)
    {
        Material blinkMaterial = isSuccess ? blinkMaterialSuccess : blinkMaterialFailure;
        // The handle is overwritten even if a blink is already running. AddKey stays blocked until
        // the most recent blink finishes.
        blinkDisplayCoroutine = StartCoroutine(BlinkDisplayCoroutine(blinkMaterial));
    }
}
