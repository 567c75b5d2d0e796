using UnityEngine;

public class Valve : MonoBehaviour
{
    public ValvesAndPanels myValvesAndPanels;           // Reference to the ValvesAndPanels object in the scene.
    public int value;                                   // This valve's current value.
    
    [HideInInspector]   
    public bool isActive;                               // Determines if this valve can be clicked on.

    
    private float rotationValue;                        // This valve's current rotation angle.
    
    // Sets the valve to be rotated by calling the method in the ValvesAndPanels class.
    public void OnClick()                               
    {
        // Without a ValvesAndPanels link, the click is ignored.
        if(myValvesAndPanels)
            myValvesAndPanels.SetValveToRotate(this);
    }
    
    //  Sets the value of this valve and send the event to check the valves.
    public void UpdateValue(int i)                      
    {
        value = i;                                      // Updates this value to a new public value.
        // Unlike OnClick, this needs myValvesAndPanels set and carrying a PlayMakerFSM.
        myValvesAndPanels.GetComponent<PlayMakerFSM>().SendEvent("onValveRotation");    // Sends an event to FSM.

    }
}
