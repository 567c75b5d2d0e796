/*
 * Forwards a click to the assigned ValvesAndPanels as the panel to open; with none assigned the
 * click is ignored.
 */
using UnityEngine;
using GVR.Entity;

public class Panel : MonoBehaviour {

    public ValvesAndPanels myValvesAndPanels;

    public void OnClick()
    {
        if(myValvesAndPanels)
        {
            myValvesAndPanels.SetPanelToOpen(this);
        }
    }
}
