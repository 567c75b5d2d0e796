using UnityEngine;
using System.Collections.Generic;

public class ValvesAndPanels : MonoBehaviour
{
    [HideInInspector]
    public GameObject panelToOpen;                      // Panel to open.
    
    [HideInInspector]
    public GameObject valveToRotate;                    // Valve to rotate.
    
    [HideInInspector]
    public string valveID;                              // Valve ID
    
    public List<Valve> valves = new List<Valve>();      // A list of valves that will need to be aligned.
    
    public TextMesh[] values = new TextMesh[8];         // An array of text meshes to place the valve's current value in. 
    
    public MeshRenderer[] symbols = new MeshRenderer[8];    // An array of objects that will control which sumbols will appear.
    
    public int[] correctValues = new int[4];            // The correct value of each valve.
    
    private bool isPuzzleCompleted;

    // Checks each valve to see which values are different and which ones match.
    // Fires an event when all the valves in this puzzle have the correct value.
    public void CheckIfPuzzleIsCompleted()              
    {
        // valves[i] is paired with correctValues[i], so correctValues needs at least valves.Count
        // entries. An empty list counts as completed.
        for(int i = 0; i < valves.Count; i++)           // Checks the valves in the list.
        {
            if(valves[i].value != correctValues[i])     // Compares each valve's current value to its correct value.
                return;
        }

        PlayMakerFSM fsm = this.GetComponent<PlayMakerFSM>();   // Gets the PlayMakerFSM component.

        // Without an FSM the puzzle is not marked complete and no event fires, even when all
        // values match.
        if( fsm != null)                                // If the FSM component is not empty...
        {
            isPuzzleCompleted = true;                   // Set the boolean to true.
            fsm.SendEvent("onPuzzleEnd");               // Send event in FSM to open the passage.
        }
    }
    
    // Sets the panel to open.
    public void SetPanelToOpen(Panel panel)             
    {
        // panel must not be null.
        panelToOpen = panel.gameObject;
        PlayMakerFSM fsm = this.GetComponent<PlayMakerFSM>();

        if (fsm != null)
        {
            fsm.SendEvent("onPanelClick");
        }
    }
    
    // Sets the valve to be rotated.
    public void SetValveToRotate(Valve valve)           
    {
        // Only records the selection; nothing is rotated here.
        valveToRotate = valve.gameObject;       
    }
    
    // Returns the current value of the valve selected.
    public int GetCurrentValveValue()                   
    {
        if(valveToRotate != null)
        {
            return valveToRotate.GetComponent<Valve>().value;
        }
        // A missing selection returns 0, the same as a valve whose value is 0.
        return 0;
    }
    
    // Returns the ID of the valve selected.
    public string GetCurrentValveID()                   
    {
        if(valveToRotate != null)
            return valveToRotate.name;

        return string.Empty;
    }
}
