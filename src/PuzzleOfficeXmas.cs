/*
 * Runs a five-dial fraction puzzle in which each dial gets a distinct fraction, a multiplier and a
 * digit count and is tied by position to a tree light set. OnConfigure supplies the settings
 * before GenerateResult builds the fractions, places the tree and projector in multiplayer, then
 * fills the projector slides and configures the dials. StartPuzzle and EndPuzzle forward to the
 * dials and the controller. Dial order is shared state: dial i uses fraction i, light set i,
 * symbol index i and the i-th non-filler slide. When the last dial finishes blinking solved, the
 * puzzle ends half a second later.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text;
using System.Linq;
using GVR.Entity;
using GVR.Entity.FSM;
using GVR.Audio;
using TMPro;

public class PuzzleOfficeXmas : Puzzle
{
	/// <summary>
	/// Fixed count tying together the fractions kept, the dials expected, the five light cases in
	/// ConfigureController and the setup slides. Changing it needs matching dials and light cases.
	/// </summary>
	const int nbSolutions = 5;

	[SerializeField]
	private XmasTreeHelper treeHelper;
	[SerializeField]
	private XmasControllerHelper controllerHelper;
	[SerializeField]
	private XmasProjectorHelper projectorHelper;
	[SerializeField]
	private XmasProjectorScreen projectorScreenHelper;

	/// <summary>
	/// Exclusion filters passed to the position query when choosing the tree's node; the projector
	/// pair below does the same for the projector.
	/// </summary>
	[SerializeField]
	private Puzzles[] treePuzzleExclusionTags;
	[SerializeField]
	private PuzzleSurfaces[] treeSurfaceExclusionTags;

	[SerializeField]
	private Puzzles[] projectorPuzzleExclusionTags;
	[SerializeField]
	private PuzzleSurfaces[] projectorSurfaceExclusionTags;

	[SerializeField]
	GameObject photonViewPrefab;
	public PhotonView photonView;

	[SerializeField]
	public List<XmasSlide> standaloneSlides;

	private PuzzleOfficeXmasDifficultySettings selectedDifficultySettings;
	/// <summary>
	/// Order matters: position i selects the light set, the lock symbol, the fraction slide and the
	/// symbol index for that dial.
	/// </summary>
	public List<RuntimeDial> runtimeDials;

	private List<XmasSlide> slides;
	private int selectedSlideIndex;

    private bool canInteract = true;

	public bool UpdateDebugMode = false;

	void OnEnable()
	{
		Singleton<GameManager>.Instance.OnPlayersLoadedLevel += OnPlayersFinishedLoadingLevel;
	}

    void OnDisable()
    {
        foreach(RuntimeDial dial in runtimeDials)
        {
            dial.StopAnimations();
        }
        canInteract = true;

        // Skips unsubscribing when the manager instance is null or already destroyed; Unity's
        // object truth test catches both.
        if(Singleton<GameManager>.Instance)
        {
            Singleton<GameManager>.Instance.OnPlayersLoadedLevel -= OnPlayersFinishedLoadingLevel;
        }
    }

	#region Debug

	/// <summary>
	/// Debug path: setting UpdateDebugMode builds Easy, single-player settings in code. It clears
	/// the flag so this runs once, then generates and starts the puzzle without going through
	/// OnConfigure.
	/// </summary>
	public void Update()
	{
		if(UpdateDebugMode)
		{	
			selectedDifficultySettings = ScriptableObject.CreateInstance<PuzzleOfficeXmasDifficultySettings>();
			selectedDifficultySettings.Difficulty = DifficultyType.Easy;
			selectedDifficultySettings.isSinglePlayer = true;
			selectedDifficultySettings.dialNumbers = PuzzleOfficeXmasDifficultySettings.DialNumbers.Random;
			selectedDifficultySettings.dialNumbersSixProbability = 0.5f;
			selectedDifficultySettings.maxFractionElementExclusive = 10;
			selectedDifficultySettings.minFractionElementInclusive = 2;
			selectedDifficultySettings.multipliers = new int[]{1,2,3,4};
			selectedDifficultySettings.nbSlides = 5;
			selectedDifficultySettings.percentageOfPartySlides = 0.0f;
			selectedDifficultySettings.symbolToLock = PuzzleOfficeXmasDifficultySettings.SymbolToLock.Penguin;
			selectedDifficultySettings.useAllDials = true;

			UpdateDebugMode = false;
			GenerateResult();
			StartPuzzle();
		}
	}

	#endregion

	public override void StartPuzzle()
	{
		base.StartPuzzle();

        foreach(RuntimeDial dial in runtimeDials)
        {
            dial.StartPuzzleHook();
        }

        controllerHelper.StartPuzzleHook();
	}

    public override void EndPuzzle()
    {
        base.EndPuzzle();
        controllerHelper.EndPuzzleHook();

        foreach(RuntimeDial dial in runtimeDials)
        {
            dial.EndPuzzleHook();
        }
    }
    
	public override void GenerateResult()
	{
		base.GenerateResult();

		StringBuilder debugSB = new StringBuilder();

        // Generate all possible fractions
        List<Vector2> fractions = GeneratePossibleFractions();

        // Randomize them
        LifelineLibrary.ShuffleArray(fractions);

        // Remove the extra ones
        fractions.RemoveRange(0, fractions.Count - nbSolutions);

		// Only the last five shuffled fractions remain, so each dial gets a distinct value. The
		// default range 1 to 5 yields exactly five fractions.
		int index = 0;
		foreach(RuntimeDial dial in runtimeDials)
		{
            Vector2 fraction = fractions[index];
			int multiplier = GetMultiplier();
            int numbers = GetNumbersPerDial();
			dial.AssignData(fraction, multiplier, numbers);

			// Removing before adding keeps a single subscription when GenerateResult runs again,
			// for example through the debug path.
			dial.OnBlinkingEndedCallback -= OnBlinkingHasEnded;
			dial.OnBlinkingEndedCallback += OnBlinkingHasEnded;
			index++;
		}

		if(runtimeDials.Count != nbSolutions)
		{
			Logger.LogErrorFormat("Not enough runtime dials");
			return;
		}

        // In single player the tree and projector keep their scene placement; otherwise both move
        // to random position nodes.
        if(puzzleControls != PuzzleControls.Singleplayer)
        {
            SpawnProjector();
            SpawnTree();
        }
        
        // The projector is configured first; it reads each dial's originalFraction after
        // AssignData has run above.
        ConfigureProjector();
		ConfigureController();

		Logger.Log(debugSB.ToString(), Logger.LogMessageType.Normal);
	}

	/// <summary>
	/// Binds dial i to light set i (gingerbread, penguin, santa, sombrero, megalodon) and refreshes
	/// its lights, texts and alignment. It can also pick which screen the dial shows, and
	/// pre-solves the dial whose position equals symbolToLock.
	/// </summary>
	void ConfigureController()
	{
		int index = 0;
		foreach(RuntimeDial dial in runtimeDials)
		{
			switch(index)
			{
			case 0:
				dial.treeLights = treeHelper.gingerbreadLights;
				break;
                
			case 1:
				dial.treeLights = treeHelper.penguinLights;
				break;

			case 2:
				dial.treeLights = treeHelper.santaLights;
				break;
                
			case 3:
				dial.treeLights = treeHelper.sombreroLights;
				break;

			case 4:
				dial.treeLights = treeHelper.megalodonLights;
				break;
                
			default:
                Logger.LogErrorFormat("PuzzleOfficeXmas: No corresponding lights for light Index {0}", index);
                break;
			}

            dial.UpdateLights(index);
			dial.UpdateDialTexts();
			dial.UpdateDialAlignment();

            // In single player without useAllDials, each dial's screen shows its numerator or its
            // denominator with even odds.
            if(!selectedDifficultySettings.useAllDials && puzzleControls == PuzzleControls.Singleplayer)
            {
                bool useNumerator = UnityEngine.Random.value > 0.5;
                dial.EnableScreen(useNumerator);
            }

            // SymbolToLock values 0 to 4 line up with these positions. For example, Penguin (1)
            // solves the second dial, which uses the penguin lights.
            if(selectedDifficultySettings.symbolToLock != PuzzleOfficeXmasDifficultySettings.SymbolToLock.None && (int) selectedDifficultySettings.symbolToLock == index)
            {
                dial.Solve();
            }

			index++;
		}
	}

	/// <summary>
	/// Picks one configured multiplier uniformly, since integer Random.Range excludes its upper
	/// bound; for {1,2,3,4} each has a 1 in 4 chance. An empty array yields 1.
	/// </summary>
	int GetMultiplier()
	{
        int mult = 1;
		if(selectedDifficultySettings.multipliers.Length > 0)
        {
            mult = selectedDifficultySettings.multipliers[UnityEngine.Random.Range(0, selectedDifficultySettings.multipliers.Length)];
        }
        else
        {
            Logger.LogWarningFormat("No multiplier set in difficulty {0}. Will default to 1", selectedDifficultySettings.name);
        }

        return mult;
	}

	/// <summary>
	/// Re-subscribes the slide buttons without duplicates and builds the slide list. It then walks
	/// the list so that the n-th non-filler slide describes dial n.
	/// </summary>
	void ConfigureProjector()
	{
		projectorHelper.previousButton.OnButtonPressed -= OnProjectorPreviousSlide;
		projectorHelper.nextButton.OnButtonPressed -= OnProjectorNextSlide;
		projectorHelper.previousButton.OnButtonPressed += OnProjectorPreviousSlide;
		projectorHelper.nextButton.OnButtonPressed += OnProjectorNextSlide;

        slides = GetSlidesToUse();

        int index = 0;
		foreach(XmasSlide slide in slides)
		{
            if(slide.isFiller)
            {
                slide.DisableFractionDisplay();
            }
            else
            {
                // We already verified that we had exactly 5
                // runtimeDials if we reach here
                
                bool showFractionDisplay = true;
                bool showSymbolDisplay = true;

                // Single player and Easy show both fraction and symbol on every setup slide.
                // Otherwise the halves alternate by position and are flipped for Player1: on slide
                // index 2, Player1 sees only the symbol and the other player only the fraction.
                if(puzzleControls != PuzzleControls.Singleplayer && selectedDifficultySettings.Difficulty != DifficultyType.Easy)
                {
                    showFractionDisplay = (index % 2) == 0;
                    showSymbolDisplay = (index % 2) == 1;

                    if(puzzleControls == PuzzleControls.Singleplayer || puzzleControls == PuzzleControls.Player1)
                    {
                        showFractionDisplay = !showFractionDisplay;
                        showSymbolDisplay = !showSymbolDisplay;
                    }
                }
                
                RuntimeDial relatedDial = runtimeDials[index];
                
                if(showFractionDisplay)
                {
                    slide.UpdateFractionDisplay(relatedDial.originalFraction);
                }

                if(showSymbolDisplay)
                {
                    slide.UpdateSymbolDisplay(index);
                }

                index++;
            }
		}

        // Starts on the first slide.
        selectedSlideIndex = 0;
        // Requires a non-empty slide list.
        slides[0].Show();
	}

    /// <summary>
    /// Returns one setup slide per dial mixed with filler slides in random order. Setup slides come
    /// from fraction slides on Easy, party slides on Medium and a random mix on Hard. Fillers come
    /// from party slides on Easy and from what is left in both pools otherwise.
    /// </summary>
    List<XmasSlide> GetSlidesToUse()
    {
        // Standalone path: after shuffling, the first five slides become setup slides with indexes
        // 0 to 4. The whole list is returned, and extra slides keep their own isFiller value.
        if(standaloneSlides.Count > 0)
        {
            LifelineLibrary.ShuffleArray(standaloneSlides);
            for(int i=0; i<nbSolutions; i++)
            {
                standaloneSlides[i].SetFraction(Vector2.zero, i);
                standaloneSlides[i].isFiller = false;
            }
            return standaloneSlides;
        }

        List<XmasSlide> finalSlides = new List<XmasSlide>();
        
        List<XmasSlide> difficultySlides = null;
        switch(selectedDifficultySettings.Difficulty)
        {
        case DifficultyType.Easy:
            difficultySlides = projectorScreenHelper.easySlides;
            break;
        case DifficultyType.Medium:
            difficultySlides = projectorScreenHelper.mediumSlides;
            break;
        case DifficultyType.Hard:
            difficultySlides = projectorScreenHelper.hardSlides;
            break;
        default:
            Logger.LogErrorFormat("Unknown difficulty: {0}", selectedDifficultySettings.Difficulty);
            difficultySlides = projectorScreenHelper.easySlides;
            break;
        }

        List<XmasSlide> partySlides = difficultySlides.Where(s => s.isPartySlide).ToList();
        List<XmasSlide> fractionSlides = difficultySlides.Where(s => !s.isPartySlide).ToList();

        // Splits nbSlides between the two kinds; 10 slides at 0.5 gives 5 party and 5 fraction
        // slides. Each shuffled pool is trimmed to its share only when it holds enough.
        int partyNumbers = Mathf.RoundToInt(selectedDifficultySettings.nbSlides * selectedDifficultySettings.percentageOfPartySlides);
        int fractionNumbers = Mathf.RoundToInt(selectedDifficultySettings.nbSlides * (1.0f - selectedDifficultySettings.percentageOfPartySlides));

        LifelineLibrary.ShuffleArray(partySlides);
        LifelineLibrary.ShuffleArray(fractionSlides);

        if(partySlides.Count >= partyNumbers)
        {
            partySlides.RemoveRange(partyNumbers, partySlides.Count - partyNumbers);
        }

        if(fractionSlides.Count >= fractionNumbers)
        {
            fractionSlides.RemoveRange(fractionNumbers, fractionSlides.Count - fractionNumbers);
        }

        List<XmasSlide> setupSlides = new List<XmasSlide>();
        List<XmasSlide> fillerSlides = new List<XmasSlide>();

        // Example, Easy with 10 slides at 0.5: all five fraction slides become setup slides,
        // emptying the fraction pool, and the five party slides become the fillers.
        if(selectedDifficultySettings.Difficulty == DifficultyType.Easy)
        {
            setupSlides = new List<XmasSlide>(fractionSlides);
            setupSlides.RemoveRange(nbSolutions, setupSlides.Count - nbSolutions);

            fractionSlides.RemoveRange(0, nbSolutions);
        }

        if(selectedDifficultySettings.Difficulty == DifficultyType.Medium)
        {
            setupSlides = new List<XmasSlide>(partySlides);
            setupSlides.RemoveRange(nbSolutions, setupSlides.Count - nbSolutions);

            partySlides.RemoveRange(0, nbSolutions);
        }

        if(selectedDifficultySettings.Difficulty == DifficultyType.Hard)
        {
            setupSlides = new List<XmasSlide>(nbSolutions);
            // RandomDivider removes what it takes, so the filler draw below cannot reuse a setup
            // slide.
            RandomDivider(ref fractionSlides, ref partySlides, nbSolutions, ref setupSlides);
        }

        int fillerCount = selectedDifficultySettings.nbSlides - nbSolutions;
        if(selectedDifficultySettings.Difficulty == DifficultyType.Easy)
        {
            fillerSlides = new List<XmasSlide>(partySlides);
            fillerSlides.RemoveRange(fillerCount, fillerSlides.Count - fillerCount);
        }
        else
        {
            fillerSlides = new List<XmasSlide>(fillerCount);
            RandomDivider(ref fractionSlides, ref partySlides, fillerCount, ref fillerSlides);
        }

        // Setup slides start with a zero fraction; ConfigureProjector later fills in the fraction
        // or symbol they display.
        for(int i=0; i<setupSlides.Count; i++)
        {
            setupSlides[i].SetFraction(Vector2.zero, 0);
        }

        finalSlides.AddRange(setupSlides);
        finalSlides.AddRange(fillerSlides);

        LifelineLibrary.ShuffleArray(finalSlides);

        return finalSlides;
    }

	/// <summary>
	/// Places the tree on a random node allowed for this level stage and marks that node
	/// unavailable.
	/// </summary>
	void SpawnTree()
	{
		List<PuzzlePositionNode> pos = this.pManager.GetListOfPositions(this.treePuzzleExclusionTags, this.levelStage, this.treeSurfaceExclusionTags);
		int index = UnityEngine.Random.Range(0, pos.Count);
		PuzzlePositionNode node = pos[index];

		node.isAvailable = false;
		treeHelper.transform.position = node.transform.position;
		treeHelper.transform.rotation = node.transform.rotation;
	}

	/// <summary>
	/// Places the projector the same way as the tree, then moves the screen to the node's linked
	/// transform. Without a linked transform an error is logged and the screen stays where it was.
	/// </summary>
	void SpawnProjector()
	{
		List<PuzzlePositionNode> pos = this.pManager.GetListOfPositions(this.projectorPuzzleExclusionTags, this.levelStage, this.projectorSurfaceExclusionTags);
		int index = UnityEngine.Random.Range(0, pos.Count);
		PuzzlePositionNode node = pos[index];

		node.isAvailable = false;
		projectorHelper.transform.position = node.transform.position;
		projectorHelper.transform.rotation = node.transform.rotation;

		Transform screenPos = node.optionalLinkedPosition;
		if(screenPos != null)
		{
			projectorScreenHelper.transform.position = screenPos.position;
            projectorScreenHelper.transform.rotation = screenPos.rotation;
		}
		else
		{
			Logger.LogErrorFormat("No optional LinkedPosition for projector puzzle position node: {0}.", node.name);
		}
	}

	/// <summary>
	/// Accepts only this puzzle's settings type. Anything else is logged and replaced by a new
	/// default settings object, so later steps always have settings to read.
	/// </summary>
	protected override void OnConfigure(PuzzleDifficultySettings chosenDifficultySettings)
	{
		this.selectedDifficultySettings = chosenDifficultySettings as PuzzleOfficeXmasDifficultySettings;
		if (this.selectedDifficultySettings == null)
		{
			Logger.Log("Difficulty settings incompatible with puzzle", Logger.LogMessageType.Error);
			this.selectedDifficultySettings = ScriptableObject.CreateInstance(typeof(PuzzleOfficeXmasDifficultySettings)) as PuzzleOfficeXmasDifficultySettings;
		}
	}

	/// <summary>
	/// Only Player1 calls PhotonNetwork.Instantiate, which replicates the object to the other
	/// clients in the room.
	/// </summary>
	private void OnPlayersFinishedLoadingLevel()
	{
		if(puzzleControls != PuzzleControls.Player1)
		{
			return;
		}

		PhotonNetwork.Instantiate("PuzzleOfficeXmasPhotonView", Vector3.zero, Quaternion.identity, 0);
	}

    /// <summary>
    /// Draws nbItems slides, flipping a coin each time. Heads takes the next slide from firstSource
    /// while any remain; otherwise secondSource is used while it has slides, then firstSource.
    /// Consumed slides are then removed from the front of both sources. Example: first [A,B],
    /// second [X], 3 items, flips heads, tails, tails gives A, X, then B.
    /// </summary>
    private void RandomDivider(ref List<XmasSlide> firstSource, ref List<XmasSlide> secondSource, int nbItems, ref List<XmasSlide> result)
    {
        int fi = 0;
        int si = 0;

        for(int i=0; i<nbItems; i++)
        {
            bool takeFromFirst = UnityEngine.Random.value > 0.5f;

            if(takeFromFirst && fi < firstSource.Count)
            {
                result.Add(firstSource[fi++]);
            }
            else if(si >= secondSource.Count)
            {
                result.Add(firstSource[fi++]);
            }
            else
            {
                result.Add(secondSource[si++]);
            }
        }

        firstSource.RemoveRange(0, fi);
        secondSource.RemoveRange(0, si);
    }

	/// <summary>
	/// Steps back with wraparound: from slide 0 of 10 it goes to slide 9. The old slide is hidden
	/// before the new one is shown.
	/// </summary>
	void OnProjectorPreviousSlide(ClickableButton button)
	{
		int idx = selectedSlideIndex;
		XmasSlide oldSlide = slides[idx];
		oldSlide.Hide();

		selectedSlideIndex = selectedSlideIndex == 0 ? slides.Count - 1 : selectedSlideIndex - 1;
		idx = selectedSlideIndex;
		XmasSlide newslide = slides[idx];
		newslide.Show();

		AkSoundEngine.PostEvent(AK.EVENTS.PLAY_PZ1_KP_BUTTON_PRESS, button.gameObject);
	}

	/// <summary>
	/// Steps forward with wraparound by modulo: from slide 9 of 10 it returns to 0.
	/// </summary>
	void OnProjectorNextSlide(ClickableButton button)
	{
		int idx = selectedSlideIndex;
		XmasSlide oldSlide = slides[idx];
		oldSlide.Hide();

		selectedSlideIndex = (selectedSlideIndex + 1) % (slides.Count);
		idx = selectedSlideIndex;
		XmasSlide newslide = slides[idx];
		newslide.Show();

		AkSoundEngine.PostEvent(AK.EVENTS.PLAY_PZ1_KP_BUTTON_PRESS, button.gameObject);
	}

    /// <summary>
    /// Euclid's algorithm: gcd(12, 8) goes to (8, 4), then (4, 0), and returns 4.
    /// </summary>
    int GreatestCommonDivisor(int a, int b)
    {
        while(b != 0) 
        {
            int temp = b; 
            b = a % b; 
            a = temp; 
        }

        return a; 
    }

    /// <summary>
    /// Lists fractions whose terms both lie in [min, max) with the numerator below the denominator.
    /// Of equal values it keeps only the first, and since denominators rise that is the one with
    /// the smallest denominator. Example, range 1 to 5: 1/2, 1/3, 2/3, 1/4, 3/4, with 2/4 skipped
    /// as equal to 1/2.
    /// </summary>
    List<Vector2> GeneratePossibleFractions()
    {
        // First we generate all possible fractions
        List<Vector2> allFractions = new List<Vector2>();

        for(int denominator = selectedDifficultySettings.minFractionElementInclusive; 
                denominator < selectedDifficultySettings.maxFractionElementExclusive;
                denominator++)
        {
            for(int numerator = selectedDifficultySettings.minFractionElementInclusive;
                    numerator < denominator;
                    numerator++)
            {
                float currentFraction = (float) numerator / (float) denominator;

                bool foundEquivalent = false;
                for(int i=0; i<allFractions.Count; i++)
                {
                    float fraction = allFractions[i].x / allFractions[i].y;
                    if(Mathf.Approximately(currentFraction, fraction))
                    {
                        foundEquivalent = true;
                        break;
                    }
                }

                if(foundEquivalent)
                {
                    continue;
                }

                allFractions.Add(new Vector2(numerator, denominator));
            }
        }

        return allFractions;
    }

    int GetNumbersPerDial()
    {
        int numbers = 4;
        switch(selectedDifficultySettings.dialNumbers)
        {
        case PuzzleOfficeXmasDifficultySettings.DialNumbers.Four:
            numbers = 4;
            break;

        case PuzzleOfficeXmasDifficultySettings.DialNumbers.Six:
            numbers = 6;
            break;

        case PuzzleOfficeXmasDifficultySettings.DialNumbers.Random:
            // Six numbers are chosen when the roll falls below dialNumbersSixProbability, so a
            // higher value means more six-number dials.
            if(UnityEngine.Random.value < selectedDifficultySettings.dialNumbersSixProbability)
            {
                numbers = 6;
            }
            else
            {
                numbers = 4;
            }
            break;

        default:
            Logger.LogErrorFormat("Unknown Dial Number type: {0}", selectedDifficultySettings.dialNumbers);
            break;
        }

        return numbers;
    }
    
	/// <summary>
	/// Called by each dial when its blinking finishes. It re-enables interaction, and once every
	/// dial reports solved the puzzle ends after a half-second delay; otherwise nothing else
	/// happens.
	/// </summary>
	public void OnBlinkingHasEnded()
	{
		canInteract = true;

		bool isEnded = true;
		foreach(RuntimeDial dial in runtimeDials)
		{
			if(!dial.IsSolved())
			{
				isEnded = false;
				break;
			}
		}

		if(isEnded)
		{
            StartCoroutine(EndSoon());
		}
	}

    IEnumerator EndSoon()
    {
        yield return new WaitForSeconds(0.5f);
        EndPuzzle();
    }
}
