using UnityEngine;
using System.Text;

public class PuzzleFlowPanels : Puzzle
{
    public GameObject[] buttons;

	bool hasFinishedRedBefore = false;
	bool hasFinishedBlueBefore = false;
	bool hasFinishedGreenBefore = false;


	/// <summary>
	/// Index 0 is the leftmost panel and 3 the rightmost. The neighbour links and the lights rows
	/// follow this order.
	/// </summary>
	FlowPanel[] panels = new FlowPanel[4]; //to hold onto the flowpanels.
	bool[] lightUpRed = new bool[6];

	//holds the flags that determine what animator parameters should be.
	bool[,] lights = new bool[6,3];

	public void Start ()
    {

	}

	/// <summary>
	/// Builds the four panels from the fixed configurations, flips the middle ones
	/// and links each panel to its neighbours.
	/// </summary>
	public override void GenerateResult()
    {
		base.GenerateResult();
		// Panels 0 and 2 come from configuration 1, and panels 1 and 3 from configuration 2. Each
		// is copied before the middle two are flipped.
		panels[0] = FlowPanel.DeepCopy(FlowPanel.getConfiguration1());
		panels[1] = FlowPanel.DeepCopy(FlowPanel.getConfiguration2());
		panels[2] = FlowPanel.DeepCopy(FlowPanel.getConfiguration1());
		panels[3] = FlowPanel.DeepCopy(FlowPanel.getConfiguration2());

		//flip the panels.
		panels[1].FlipHorizontally ();
		panels[2].FlipHorizontally ();

		panels[0].name = "LeftMostPanel";
		panels[1].name = "Panel1";
		panels[2].name = "Panel2";
		panels[3].name = "RightMostPanel";
		// The end panels get null on their outer side.
		panels[0].SetAdjacentPanels(null, panels[1]);
		panels[1].SetAdjacentPanels(panels[0], panels[2]);
		panels[2].SetAdjacentPanels(panels[1], panels[3]);
		panels[3].SetAdjacentPanels(panels[2], null);


        SetupInteraction();

		// Lights are computed before the FSM hears that initialization finished, so listeners read
		// the current state.
		UpdateFlags (); //set the initial light state
		base.GetComponent<PlayMakerFSM>().SendEvent ("FlowPanelsInitialized");
	}

    /// <summary>
    /// Debug string of current rows, e.g. "[0]:2---[1]:0---[2]:1---[3]:0---".
    /// </summary>
    public string PanelRows()
    {
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < panels.Length; i++)
        {
            sb.Append("[" + i + "]:" + panels[i].currentRow + "---");
        }
        return sb.ToString();
    }

    //this function sets up the buttons on every panel to allow to move up or down.
    void SetupInteraction()
    {
        int counter = 0;
        // Buttons come in up/down pairs, so buttons.Length / 2 pairs are walked. For example, 8
        // buttons give 4 pairs.
        for(int i=0;i< buttons.Length / 2; i++)
        {
            if(i%2 == 0)
            {
                buttons[counter].SetActive((puzzleControls == PuzzleControls.LocalIsMaster || puzzleControls == PuzzleControls.Singleplayer)); buttons[counter + 1].SetActive((puzzleControls == PuzzleControls.LocalIsMaster) || puzzleControls == PuzzleControls.Singleplayer);
            } else
            {
                buttons[counter].SetActive(puzzleControls == PuzzleControls.OpponentIsMaster || puzzleControls == PuzzleControls.Singleplayer); buttons[counter + 1].SetActive((puzzleControls == PuzzleControls.OpponentIsMaster) || puzzleControls == PuzzleControls.Singleplayer);
            }   
            counter = counter + 2;
        }
    }

	/// <summary>
	/// Out-of-range indices are logged and ignored. Lights refresh after every valid move.
	/// </summary>
	public void MovePanel(int panelIndex, bool moveUp)
    {
		if (panelIndex >= 0 && panelIndex < panels.Length) {
			panels [panelIndex].Move (moveUp);
			UpdateFlags ();
		}
		else {
			Logger.Log ("Panel Index out of bounds");
		}
	}

	//Update the current flags.
	//when moving the panels, the currentRow values change. So immediately update the flags 
	//so that the state of the system isn't out of sync.
	void UpdateFlags()
	{
		lights[0,0] = panels [0].hasPower (FlowPanelColors.Red);
		lights[1,0] = panels [1].hasPower (FlowPanelColors.Red);
		lights[2,0] = panels [2].hasPower (FlowPanelColors.Red);
		lights[3,0] = panels [3].hasPower (FlowPanelColors.Red);
		// Row 4 is on only when the rightmost panel has power and its output for the colour is not
		// -1000.
		lights [4,0] = panels [3].hasPower (FlowPanelColors.Red) && (panels [3].powerOutput (FlowPanelColors.Red) != FlowPanel.Blocked);
		// Row 5 latches: once a colour has reached row 4, it stays on even after later moves.
		lights [5,0] = hasFinishedRedBefore || lights [4,0];
		if (lights [5,0]) {
			hasFinishedRedBefore = true;
		}
			
		lights[0,1] = panels [0].hasPower (FlowPanelColors.Blue);
		lights[1,1] = panels [1].hasPower (FlowPanelColors.Blue);
		lights[2,1] = panels [2].hasPower (FlowPanelColors.Blue);
		lights[3,1] = panels [3].hasPower (FlowPanelColors.Blue);
		lights [4,1] = panels [3].hasPower (FlowPanelColors.Blue) && (panels [3].powerOutput (FlowPanelColors.Blue) != FlowPanel.Blocked);
		lights [5,1] = hasFinishedBlueBefore || lights [4,1];
		if (lights [5,1]) {
			hasFinishedBlueBefore = true;
		}

		lights[0,2] = panels [0].hasPower (FlowPanelColors.Green);
		lights[1,2] = panels [1].hasPower (FlowPanelColors.Green);
		lights[2,2] = panels [2].hasPower (FlowPanelColors.Green);
		lights[3,2] = panels [3].hasPower (FlowPanelColors.Green);
		lights [4,2] = panels [3].hasPower (FlowPanelColors.Green) && (panels [3].powerOutput (FlowPanelColors.Green) != FlowPanel.Blocked);
		lights [5,2] = hasFinishedGreenBefore || lights [4,2];
		if (lights [5,2]) {
			hasFinishedGreenBefore = true;
		}
	}

	//Should be used to access the flowpanels that the manager is holding.
	public FlowPanel GetPanel(int index)
    {
		if (index >= 0 && index < this.panels.Length) {
			return panels [index];
		}
		return null;
	}

	/// <summary>
	/// Returns the live array, not a copy. Callers see later updates, and their writes change this
	/// state.
	/// </summary>
	public bool[,] getLightState()
    {
		return lights;
	}
}
/// <summary>
/// Row class. Holds the positions of one 'Row' in a 'FlowPanel'.
/// </summary>
[System.Serializable]
public class Row
{
	public Transform[] rowdata; //rowdata is the list of positions in ONE row.
}
