/*
 * Sets up and runs a two-panel instruction puzzle. GenerateResult fills a 6x6 occupancy grid,
 * panelArrangement, with randomly chosen module prefabs, once per panel, clearing the grid in
 * between. It collects each panel's controllers into a shuffled list and gives the modules names
 * from a list chosen by the selected level. Locally only the panel matching puzzleControls stays
 * active. The instruction display shows steps taken from the other panel's controller list, while
 * controller callbacks check input against the local panel's list. Progress is tracked by two
 * counters and a turn flag, and a PlayMaker FSM on the same object is told about new puzzles and
 * correct inputs through events.
 */
using UnityEngine;
using System.Collections.Generic;

public class PuzzleInstructionRelay : Puzzle {
	
	/// <summary>
	/// Set to true only by UpdateDisplayWithNewInstruction, once both counters reach
	/// totalOfInstructions; GenerateResult resets it to false.
	/// </summary>
	public bool puzzleCompleted;
	/// <summary>
	/// While true, controller input is ignored and this side may show the next instruction.
	/// GenerateResult starts it true for Player1 and false otherwise, and PlayFeedbackAnimation
	/// flips it.
	/// </summary>
	public bool isMyTurnToShowAnIntruction;
	/// <summary>
	/// Overwritten in GenerateResult by Random.Range(3,5); with int arguments the maximum is
	/// excluded, so the value is 3 or 4.
	/// </summary>
	public int totalOfInstructions = 3;
	
	/// <summary>
	/// Parents of the instantiated modules for panel 1 and panel 2; GenerateResult deactivates the
	/// parent that does not belong to the local puzzleControls.
	/// </summary>
	public Transform puzzleModules1Parent;
	public Transform puzzleModules2Parent;
	public TextMesh IntructionPanelText;
	public Animation correctAnimationFeedback;
	
	/// <summary>
	/// Index of the next controller this side must operate in its own list, advanced by
	/// OnControllerValueChanged on each correct input.
	/// </summary>
	public int myCurrentInstruction;
	/// <summary>
	/// Index into the other panel's list of the next instruction to show, advanced by
	/// UpdateDisplayWithNewInstruction.
	/// </summary>
	public int opponentCurrentInstruction;
	
	/// <summary>
	/// Indexed as [line].rowdata[column] to get the world position of a module whose top-left cell
	/// is that grid cell, so it must cover the 6x6 grid.
	/// </summary>
	public Row[] snapPointsMap;
	
	/// <summary>
	/// Characters allowed per grid column in a module name; a width-2 module accepts names of up to
	/// 14 characters.
	/// </summary>
	protected int _MAX_MODULE_NAME_LINE_SIZE = 7;
	/// <summary>
	/// Instruction text longer than this is split once at a space in
	/// UpdateDisplayWithNewInstruction.
	/// </summary>
	protected int _MAX_DISPLAY_LINE_SIZE = 38;
	
	/// <summary>
	/// All size arrays are merged into one pool and shuffled, so grouping does not affect
	/// placement; a module's footprint comes from its InstructionRelayModule width and height.
	/// </summary>
	public GameObject[] modules1x1;
	public GameObject[] modules2x1;
	public GameObject[] modules3x1;
	public GameObject[] modules4x1;
	public GameObject[] modules5x1;
	public GameObject[] modules6x1;
	public GameObject[] modules2x2;
	public GameObject[] modules3x2;
	public GameObject[] modules4x2;
	public GameObject[] modules5x2;
	public GameObject[] modules6x2;
	public GameObject[] modules3x3;
	public GameObject[] modules4x3;
	public GameObject[] modules1x2;
	public GameObject[] modules1x3;
	public GameObject[] modules1x4;
	public GameObject[] modules1x5;
	public GameObject[] modules1x6;
	public GameObject[] modules2x3;
	public GameObject[] modules2x4;
	public GameObject[] modules2x5;
	public GameObject[] modules2x6;
	public GameObject[] modules3x4;
	
	/// <summary>
	/// Shuffled copy of the level's name list, shared by both panels. AddModuleNames overwrites
	/// each assigned entry with "USED", so a name is not given twice across the two panels.
	/// </summary>
	protected string[] moduleNames;
	
	/// <summary>
	/// Default names, used unless the selected level is OperationTheater or HotelLibrary.
	/// </summary>
	public static readonly List<string> InstructionRelayModulesNameListElectric = new List<string>{
		"Air Discharge",
		"Gamma Compensation",
		"Gamma Correction",
		"Gaussian Frequency Shift",
		"2nd Harmonic Distorsion",
		"Accelerometer",
		"Auto Shutdown",
		"Battery Fuel Guage",
		"Bi-Phase Modulation",
		"Capacitive Crosstalk",
		"Clock Jitter",
		"Crowbar Circuit",
		"Daisy Chain",
		"Delta-Sigma Converter",
		"Debouncing",
		"Energy Harvesting",
		"Extended Superframe",
		"Field-Effect Transistor",
		"Harmonic Distortion",
		"High-Z",
		"Inductive Kickback",
		"InfiniBand",
		"Junction Diode Sensor",
		"Laser Diode Driver",
		"Logarithmic Potentiometer",
		"MegaBaud",
		"Murphy's Law",
		"Noxious Fumes",
		"Orthogonal Frequency Division Multiplexing",
		"Phase-Shift Keying",
		"Plesiochronous Digital Hierarchy",
		"Pulse-Frequency Modulation",
		"Quadriphase Phase Shift",
		"Resonant Circuit",
		"Ripple Rejection",
		"Schottky Barrier Diode",
		"Superheterodyne Receiver",
		"Tachometer",
		"Thermochron",
		"Uninterruptible Power Supply",
		"Vacuum Fluorescent Display",
		"Voltage Controlled Crystal Oscillator",
		"Watchdog Time-Out",
		"Xmitter",
		"Yttrium-Iron-Garnet",
		"Zerner Diode",
		"Zero Insertion Force",
		"3GPP2",
		"ADPCM",
		"GaAsP",
		"QS-9000",
		"RAID",
		"HotSwap",
		"Scuzzy",
		"Chroma",
		"Kilobit",
		"Li-Ion",
		"TCXO",
		"ULTRA64",
		"VCTCXO"
	};
	
	public static readonly List<string> InstructionRelayModulesNameListOperationTheater = new List<string>{
		"Blood Suckers",
		"Bug Juice",
		"Gorillacillin",
		"Dihydrogen Monoxide",
		"Lasofloxalbuterol",
		"Vitamin X",
		"BLS",
		"Blood Pressure",
		"Capillary Refill",
		"CAT Scan",
		"Champagne Tap",
		"Chem 7",
		"Defibrillation",
		"Epidural",
		"Fluoroscope",
		"Hemoperfusion",
		"IntraVenous",
		"Myosis",
		"Nasogastric Tube",
		"Oriented X3",
		"PO2",
		"Renogram",
		"Saline",
		"Spinal Tap",
		"Stasis",
		"Systolic",
		"Tox Screen",
		"Ultrasound",
		"GOMER",
		"SFU Dose",
		"Amoxicillin",
		"Deadness",
        "Kill", 
        "UnDead",
		"Heart Rate", 
        "Thing that goes - Beep!",
		"Shock Therapy", 
        "Lobotomize", 
        "Code Brown", 
        "Feel Better",
		"The Good Stuff", 
        "Cure Patient",
		"Out of Body Experience",
        "Blood",
        "Gore",
        "Stakes",
		"C-Spine", 
        "DNR", 
        "DOA",
		"FHT", 
        "Hypoxia",
		"LFT",
        "MRI", 
        "NPO", 
        "O Neg", 
        "PQRST",
        "Triage", 
        "V-Fib"
	};
	
	public static readonly List<string> InstructionRelayModulesNameListHotelLibrary = new List<string>{
		"Aerostat",
		"Analytical Engine",
		"Gas Pipes",
		"Ballast",
		"Big Hook",
		"Boomer",
		"Gramophone",
		"Chimney Flue",
		"Dead Mans Throttle",
		"Electric Owl",
		"General",
		"Boiler",
		"Steam Pipes",
		"Coal Chute",
		"Tea Kettle",
		"Merry-Go-Round",
		"Lamp Oil",
		"Rivet Buster",
		"Whale Oil",
		"Iron Lung",
		"Praxinoscope",
		"Filmo",
		"Automatic Smoker",
		"Stamp Licker",
		"Rolling Bridge",
		"Mechanical Horse Brush",
		"Writing Stabilizer",
		"Diplograph",
		"Sperical Velocipide",
		"Clockwork Orange",
		"Clockwork Locks",
		"Hat Ventillation",
		"Ether",
		"Electropathy",
		"Hydrotherapy",
		"Zeppelin Call",
		"Terraqueous Machine",
		"Fireplace Turntable",
		"Trap Door",
		"Trick Wall",
		"Sliding Bookshelf",
		"Hidden Safe",
		"Beamish",
		"Gyre",
		"Gimble",
		"Mimsy",
		"Vorpal",
		"Snark",
		"Brine",
		"Banshee",
		"Bumper",
		"Doxy",
		"Filibeg",
		"Fizgig",
		"Gadzook",
		"Periapt",
		"Rover",
		"Sables",
		"Tapster",
		"Turnkey"
	};
	
	/// <summary>
	/// Indexed [column, line]; true where a placed module covers the cell. The helper methods take
	/// line first and swap the order when indexing.
	/// </summary>
	protected bool[,] panelArrangement = new bool[6, 6];
	
	/// <summary>
	/// Placed modules per panel, in placement order; AddModuleNames reads them to assign names.
	/// </summary>
	private List<InstructionRelayModule> ActiveModuleList1 = new List<InstructionRelayModule>();
	private List<InstructionRelayModule> ActiveModuleList2 = new List<InstructionRelayModule>();
	
	/// <summary>
	/// Controllers per panel; once shuffled in GenerateResult, their order is the sequence of
	/// instructions.
	/// </summary>
	private List<PuzzleInteractableController> controllerResultList1 = new List<PuzzleInteractableController>();
	private List<PuzzleInteractableController> controllerResultList2 = new List<PuzzleInteractableController>();
	
	private void ClearPanelArragement()
	{
		// GetUpperBound gives the last index (5 for size 6), hence the <= in the loops.
		int collumns = panelArrangement.GetUpperBound(0);
		int lines = panelArrangement.GetUpperBound(1);
		
		for(int column = 0; column <= collumns; column++)
		{
			for(int line = 0; line <= lines; line++)
			{
				panelArrangement[column, line] = false;
			}
		}
	}
	
	public override void GenerateResult()
	{
		base.GenerateResult();
		
		puzzleCompleted = false;
		ClearPanelArragement();
		
		// Random.Range with int arguments excludes the maximum, so this yields 3 or 4.
		totalOfInstructions = UnityEngine.Random.Range(3,5);
		
		List<GameObject> totalModuleList = new List<GameObject>();
		totalModuleList.AddRange(modules1x1);
		totalModuleList.AddRange(modules2x1);
		totalModuleList.AddRange(modules3x1);
		totalModuleList.AddRange(modules4x1);
		totalModuleList.AddRange(modules5x1);
		totalModuleList.AddRange(modules6x1);
		totalModuleList.AddRange(modules2x2);
		totalModuleList.AddRange(modules3x2);
		totalModuleList.AddRange(modules4x2);
		totalModuleList.AddRange(modules5x2);
		totalModuleList.AddRange(modules6x2);		
		totalModuleList.AddRange(modules3x3);
		totalModuleList.AddRange(modules4x3);
		totalModuleList.AddRange(modules1x2);
		totalModuleList.AddRange(modules1x3);
		totalModuleList.AddRange(modules1x4);
		totalModuleList.AddRange(modules1x5);
		totalModuleList.AddRange(modules1x6);
		totalModuleList.AddRange(modules2x3);
		totalModuleList.AddRange(modules2x4);
		totalModuleList.AddRange(modules2x5);
		totalModuleList.AddRange(modules2x6);
		totalModuleList.AddRange(modules3x4);
		
		// Starts with the electric names and switches to another list only for the two matching
		// levels.
		moduleNames = InstructionRelayModulesNameListElectric.ToArray();
		
		if(Singleton<GameManager>.Instance.lParams.selectedLevel.Equals(LevelSelection.OperationTheater))
		{
			moduleNames = InstructionRelayModulesNameListOperationTheater.ToArray();
		}
		else if(Singleton<GameManager>.Instance.lParams.selectedLevel.Equals(LevelSelection.HotelLibrary))
		{
			moduleNames = InstructionRelayModulesNameListHotelLibrary.ToArray();
		}
		
		// Shuffled so the first-fit search in AddModuleNames picks different names each time.
		LifelineLibrary.ShuffleArray(moduleNames);
		
		// ToArray copies the pool before shuffling, so the same unshuffled list can be copied and
		// shuffled again for panel 2.
		GameObject[] totalModuleArray = totalModuleList.ToArray();
		LifelineLibrary.ShuffleArray(totalModuleArray);
		
		// Each prefab is tried at most once, in shuffled order. A prefab that fits nowhere is
		// skipped because AddModuleToPanel returns false, and the loop stops once no cell is free.
		for(int i = 0; i < totalModuleArray.Length; i++)
		{
			AddModuleToPanel(totalModuleArray[i], 1);
			
			if(!hasFreeModuleSpace())
			{
				break;
			}
		}
		
		// Reshuffles the controllers so the instruction order does not follow the placement order.
		PuzzleInteractableController[] controllerArray = controllerResultList1.ToArray();
		controllerResultList1.Clear();
		LifelineLibrary.ShuffleArray(controllerArray);
		controllerResultList1.AddRange(controllerArray);
		
		AddModuleNames(1);
		
		// Empties the grid so panel 2 is laid out from scratch; moduleNames is not reset, so panel
		// 2 only gets names left unused by panel 1.
		ClearPanelArragement();
		
		totalModuleArray = totalModuleList.ToArray();
		LifelineLibrary.ShuffleArray(totalModuleArray);
		
		for(int i = 0; i < totalModuleArray.Length; i++)
		{
			AddModuleToPanel(totalModuleArray[i], 2);
			
			if(!hasFreeModuleSpace())
			{
				break;
			}
		}
		
		controllerArray = controllerResultList2.ToArray();
		controllerResultList2.Clear();
		LifelineLibrary.ShuffleArray(controllerArray);
		controllerResultList2.AddRange(controllerArray);
		
		AddModuleNames(2);
		
		if(puzzleControls == PuzzleControls.Player1)
		{
			isMyTurnToShowAnIntruction = true;
			
			puzzleModules2Parent.gameObject.SetActive(false);
		}
		else
		{
			isMyTurnToShowAnIntruction = false;
			
			puzzleModules1Parent.gameObject.SetActive(false);
		}
		
		PlayMakerFSM puzzlePlayFSM = base.gameObject.GetComponent<PlayMakerFSM>();
		if(puzzlePlayFSM)
		{
			puzzlePlayFSM.SendEvent("OnNewPuzzleResult");
		}
	}
	
	/// <summary>
	/// Names are assigned in order of module width from 1 to 6, so narrow modules choose first, and
	/// a module wider than 6 is never named. Each module takes the first unused name no longer than
	/// width*7 characters: for width 1, "Saline" (6) fits and "Epidural" (8) does not. If no name
	/// fits, a second pass splits the first unused name containing a space at its last space,
	/// provided the first part is shorter than the limit ("Spinal Tap" becomes "Spinal\nTap"); the
	/// second part is not measured. If both passes fail, the module's name is left unchanged.
	/// </summary>
	private void AddModuleNames(int playerList)
	{
		List<InstructionRelayModule> moduleList;
		if(playerList == 1)
		{
			moduleList = ActiveModuleList1;
		}
		else
		{
			moduleList = ActiveModuleList2;
		}
		
		bool lineBreak = false;
		
		for(int moduleWidth = 1; moduleWidth <= 6; moduleWidth++)
		{
			foreach(InstructionRelayModule irModule in moduleList)
			{
				if(irModule.width == moduleWidth)
				{
					int moduleLineSize = irModule.width * _MAX_MODULE_NAME_LINE_SIZE;
					
					int select = -1;
					for(int i = 0; i < moduleNames.Length; i++)
					{
						if(!moduleNames[i].Equals("USED"))
						{
							if(moduleNames[i].Length <= moduleLineSize)
							{
								select = i;
								break;
							}
						}
					}
					
					// Reset for each module so the newline prefix below depends only on this
					// module's choice.
					lineBreak = false;
					
					if(select == -1)
					{
						for(int i = 0; i < moduleNames.Length; i++)
						{
							if(!moduleNames[i].Equals("USED"))
							{
								string temp = moduleNames[i];
								
								int lastIndexOfSpace = temp.LastIndexOf(" ");
								if(lastIndexOfSpace > -1)
								{
									string temp1 = temp.Substring(0, lastIndexOfSpace);
									
									if(temp1.Length < moduleLineSize)
									{
										lineBreak = true;
										
										temp1 = temp1 + "\n" +  temp.Substring(lastIndexOfSpace + 1);
										
										moduleNames[i] = temp1;
										
										select = i;
										break;
									}
								}
							}
						}
					}
					
					if(select != -1)
					{
						irModule.moduleName = moduleNames[select];
						
						// The "USED" marker takes the slot out of both searches for later modules.
						moduleNames[select] = "USED";
						
						if(irModule.moduleDisplay != null)
						{
							if(lineBreak)
							{
								irModule.moduleDisplay.text = irModule.moduleName;
							}
							else
							{
								// Names without an inserted break get a leading newline, so every
								// displayed name spans two lines.
								irModule.moduleDisplay.text = "\n" + irModule.moduleName;
							}
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Subscribed to every placed controller in AddModuleToPanel. Input is ignored during this
	/// side's display turn or after all steps are done. Only the controller at myCurrentInstruction
	/// in this side's own list counts; a button matches on its ID alone, while a dial or slider
	/// must also have currentValue equal to finalValue. Any other input changes nothing.
	/// </summary>
	void OnControllerValueChanged(int buttonID)
	{
		if(isMyTurnToShowAnIntruction)
		{
			return;
		}
		
		if(myCurrentInstruction >= totalOfInstructions)
		{
			return;
		}

		PlayMakerFSM puzzlePlayFSM = base.gameObject.GetComponent<PlayMakerFSM>();
			
		bool correctMatch = false;
		// The own list follows puzzleControls; UpdateDisplayWithNewInstruction reads the opposite
		// list.
		List<PuzzleInteractableController> localList = (puzzleControls == PuzzleControls.Player1 ? controllerResultList1 : controllerResultList2);
		
		if(myCurrentInstruction < localList.Count && buttonID == localList[myCurrentInstruction].controllerID)
		{
			PuzzleInteractableController instructionController = localList[myCurrentInstruction].GetComponent<PuzzleInteractableController>();
			switch(instructionController.controlType)
			{
			case(PuzzleInteractableControls.Button):
				correctMatch = true;
				break;
			case(PuzzleInteractableControls.Dial):
				if(((PuzzleInteractableDialController)instructionController).currentValue == ((PuzzleInteractableDialController)instructionController).finalValue)
				{
					correctMatch = true;
				}
				break;
			case(PuzzleInteractableControls.Slider):
				if(((PuzzleInteractableSliderController)instructionController).currentValue == ((PuzzleInteractableSliderController)instructionController).finalValue)
				{
					correctMatch = true;
				}
				break;
			}
		}
		
		// On a match the step counter advances and the FSM receives OnControllerTrigger.
		if(correctMatch)
		{
			myCurrentInstruction++;
			
			if(puzzlePlayFSM)
			{
				puzzlePlayFSM.SendEvent("OnControllerTrigger");
			}
		}
	}
	
	/// <summary>
	/// Each call flips the turn flag; Rewind restarts the clip from its start even if it is already
	/// playing.
	/// </summary>
	public void PlayFeedbackAnimation()
	{
		isMyTurnToShowAnIntruction = !isMyTurnToShowAnIntruction;
		
		if(correctAnimationFeedback)
		{
			correctAnimationFeedback.Rewind();
			correctAnimationFeedback.Play("InstructionRelayFeedBack");
		}
	}
	
	/// <summary>
	/// The completion check comes before the turn check, so "COMPLETED" is shown on either side
	/// regardless of whose turn it is. Otherwise the instruction at opponentCurrentInstruction in
	/// the other panel's list is turned into display text: placeholders are filled, verbs are
	/// varied and long text is wrapped.
	/// </summary>
	public void UpdateDisplayWithNewInstruction()
	{
		if( (myCurrentInstruction >= totalOfInstructions) && (opponentCurrentInstruction >= totalOfInstructions))
		{
			puzzleCompleted = true;
			
			IntructionPanelText.text = "COMPLETED";
			return;
		}

		if(!isMyTurnToShowAnIntruction)
		{
			return;
		}
		
		List<PuzzleInteractableController> instructionList = 
			(puzzleControls == PuzzleControls.Player1 ? controllerResultList2 : controllerResultList1);
		
		if(IntructionPanelText != null && instructionList.Count > 0)
		{
			// MODULENAME is replaced by the name AddModuleNames assigned to the controller's
			// module.
			string textModified = instructionList[opponentCurrentInstruction].controllerInstruction;
			textModified = textModified.Replace("MODULENAME", instructionList[opponentCurrentInstruction].parentModule.moduleName);

			// "\\r\\n" in C# source is a literal backslash-r-backslash-n in the text, not a real
			// line break; it becomes ": ".
			textModified = textModified.Replace("\\r\\n", ": ");

			switch(instructionList[opponentCurrentInstruction].controlType)
			{
			case(PuzzleInteractableControls.Button):
				if(((PuzzleInteractableButton)instructionList[opponentCurrentInstruction]).isToggle)
				{
					// Shuffling the whole array and taking element 0 picks a random synonym, which
					// replaces "Turn ON" for toggles or "Press" otherwise.
					string[] actions = {"Switch", "flip", "Activate", "Turn On", "Prime"};
					LifelineLibrary.ShuffleArray(actions);
				
					textModified = textModified.Replace("Turn ON", actions[0]);
				}
				else
				{
					string[] actions = {"Push", "Press", "Hit", "Touch"};
					LifelineLibrary.ShuffleArray(actions);
				
					textModified = textModified.Replace("Press", actions[0]);
				}
				break;
			case(PuzzleInteractableControls.Dial):
				// The dial and slider templates have " position " removed, "Change" replaced by a
				// random verb and their placeholder replaced by the finalValue the player must
				// reach.
				textModified = textModified.Replace(" position ", " ");
				
				string[] dialActions = {"Set", "Move", "Dial", "Turn", "Rotate"};
				LifelineLibrary.ShuffleArray(dialActions);
				
				textModified = textModified.Replace("Change", dialActions[0]);
				
				int dialPosition = ((PuzzleInteractableDialController)instructionList[opponentCurrentInstruction]).finalValue;
				textModified = textModified.Replace("DIALPOSITION", dialPosition.ToString());
				break;
			case(PuzzleInteractableControls.Slider):
				textModified = textModified.Replace(" position ", " ");

				string[] sliderActions = {"Set", "Slide", "Move", "Place"};
				LifelineLibrary.ShuffleArray(sliderActions);

				textModified = textModified.Replace("Change", sliderActions[0]);

				int slidePosition = ((PuzzleInteractableSliderController)instructionList[opponentCurrentInstruction]).finalValue;
				textModified = textModified.Replace("SLIDEPOSITION", slidePosition.ToString());
				break;
			}
			
			// Moves back through spaces until the prefix is shorter than 38 characters, then
			// inserts one break there. Example: 45 characters with spaces at 20 and 40 — the cut
			// at 40 leaves 40 characters, so the search continues in that prefix, finds 20 and
			// stops, giving 20 characters, a newline, and the text after position 20. Only one
			// break is added, so the second line can still be longer than 38.
			if(textModified.Length > _MAX_DISPLAY_LINE_SIZE)
			{
				string firstLine = textModified;
				
				int lastIndexOf = firstLine.LastIndexOf(" ");
				// Each search runs on firstLine, which keeps shrinking, but the cut is always
				// taken from the full textModified string.
				while(lastIndexOf > 0)
				{
					firstLine = textModified.Substring(0, lastIndexOf);
					
					if(firstLine.Length < _MAX_DISPLAY_LINE_SIZE)
					{
						break;
					}
					
					lastIndexOf = firstLine.LastIndexOf(" ");
				}
				// If the text has no space, lastIndexOf is -1: Max makes firstLine empty, and
				// Remove(0, 0) keeps the whole text, so the output only gains a leading newline.
				firstLine = textModified.Substring(0, Mathf.Max(lastIndexOf, 0));
				
				textModified = textModified.Remove(0, lastIndexOf + 1);
				
				textModified = firstLine + "\n" + textModified;
			}
			
			IntructionPanelText.text = textModified;
		}
		
		// Advances after a display attempt, even when the text field is null or the list is empty,
		// but not on the completed or not-my-turn returns above.
		opponentCurrentInstruction++;
	}

	/// <summary>
	/// Adds the module to panel.
	/// </summary>
	/// <returns><c>true</c>, if module to panel was added, <c>false</c> otherwise.</returns>
	/// <param name="newModule">New module prefab.</param>
	/// <param name="playerList">Player list the module belongs to.</param>
	private bool AddModuleToPanel(GameObject newModule, int playerList)
	{
		InstructionRelayModule module = newModule.GetComponent<InstructionRelayModule>();
		Vector2 arrangement = Vector2.zero;

		int columns = panelArrangement.GetUpperBound(0);
		int lines = panelArrangement.GetUpperBound(1);

		for(int line = 0; line <= lines; line++)
		{
			for(int column = 0; column <= columns; column++)
			{
				// Counts the contiguous free cells from this column to the right edge, so a run of
				// at least width means the module crosses neither a busy cell nor the edge.
				int freeSpace = GetLineFreeSpaceWidht(line, column);

				if(freeSpace >= module.width)
				{
					bool modulePositionFree = true;

					arrangement.x = column;
					arrangement.y = line;

					for(int height = 1; height < module.height; height++)
					{
						freeSpace = 0;

						if(line + height <= lines)
						{
							freeSpace = GetLineFreeSpaceWidht(line + height, column);
						}
						
						if(freeSpace < module.width)
						{
							modulePositionFree = false;
							arrangement = Vector2.zero;
							
							break;
						}
					}

					if(modulePositionFree)
					{
						// The helper takes line before column, which is why y comes first here.
						SetPanelArrangementPositionToBusy((int)arrangement.y, (int)arrangement.x, module.width, module.height);

						// The snap point of the top-left covered cell places the instance.
						Transform tempSnapTransform = snapPointsMap[((int)arrangement.y)].rowdata[((int)arrangement.x)];
					
						GameObject newModuleInstance = GameObject.Instantiate(newModule);
						if(playerList == 1)
						{
							newModuleInstance.transform.parent = puzzleModules1Parent;
						}
						else
						{
							newModuleInstance.transform.parent = puzzleModules2Parent;
						}
						newModuleInstance.name = newModule.name;
						newModuleInstance.transform.position = tempSnapTransform.position;
						newModuleInstance.transform.rotation = new Quaternion(0,0,0,0);
						newModuleInstance.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
						
						InstructionRelayModule irModule = newModuleInstance.GetComponent<InstructionRelayModule>();
						irModule.UpdateModuleName();
						
						if(playerList == 1)
						{
							ActiveModuleList1.Add(irModule);
						}
						else
						{
							ActiveModuleList2.Add(irModule);
						}
						
						// Each controller of the copy gets the relay's callback added to its
						// delegate and joins this panel's result list; a null list adds nothing.
						PuzzleInteractableController[] controllerList = irModule.GetListOfInteractableControllers();
						
						if(controllerList != null)
						{
							for(int i = 0; i < controllerList.Length; i++)
							{
								controllerList[i].OnControllerValueChanged += OnControllerValueChanged;
								
								if(playerList == 1)
								{
									controllerResultList1.Add(controllerList[i]);
								}
								else
								{
									controllerResultList2.Add(controllerList[i]);
								}
							}
						}
						
						return true;
					}
				}
			}
		}

		return false;
	}
	
	/// <summary>
	/// Marks a width x height block starting at (line, column) as busy, clipped to the grid bounds.
	/// </summary>
	private void SetPanelArrangementPositionToBusy(int line, int column, int widht, int height)
	{
		int columns = panelArrangement.GetUpperBound(0);
		int lines = panelArrangement.GetUpperBound(1);
		
		for(int mColumn = column; (mColumn <= columns) && (mColumn < column + widht); mColumn++)
		{
			for(int mLine = line; (mLine <= lines) && (mLine < line + height); mLine++)
			{
				panelArrangement[mColumn, mLine] = true;
			}
		}
	}

	/// <summary>
	/// Gets the free space in the line, starting from the column provided, and counting units until it finds a busy space.
	/// </summary>
	/// <returns>The line free space widht.</returns>
	/// <param name="line">Line.</param>
	/// <param name="columnStart">Column start.</param>
	private int GetLineFreeSpaceWidht(int line, int columnStart)
	{
		int freeSpaceWidht = 0;
		int columns = panelArrangement.GetUpperBound(0);
		
		for(int column = columnStart; (column <= columns); column++)
		{
			try
			{
				// An out-of-range line would throw here on every column; the catch only logs, so
				// such a line would count as having no free space.
				if(!panelArrangement[column, line])
				{
					freeSpaceWidht += 1;
				}
				else
				{
					break;
				}
			}
			catch(System.Exception e)
			{
				Logger.Log("I got the exception: " + e.ToString(), Logger.LogMessageType.Normal);
			}
		}
		
		return freeSpaceWidht;
	}
	
	/// <summary>
	/// True if any single cell is free, so the placement loop keeps trying prefabs while even one
	/// cell remains open.
	/// </summary>
	private bool hasFreeModuleSpace()
	{
		int collumns = panelArrangement.GetUpperBound(0);
		int lines = panelArrangement.GetUpperBound(1);
		
		for(int column = 0; column <= collumns; column++)
		{
			for(int line = 0; line <= lines; line++)
			{
				if(!panelArrangement[column, line])
				{
					return true;
				}
			}
		}
		
		return false;
	}
}
