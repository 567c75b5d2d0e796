/*
 * Passes a click, with this switch's number, to the assigned puzzle lights if one is set.
 */
using UnityEngine;

public class SwitchInteraction : MonoBehaviour
{

    public int switchNumber;
    public PuzzleLights SwitchPanel;

    public void OnClick()
    {   
        if(SwitchPanel)
            SwitchPanel.SwitchActivation(switchNumber);
    }
}
