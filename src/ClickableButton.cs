/*
 * Turns a remote press into an OnButtonPressed event that carries the button itself, and always
 * reports the press as handled by returning true.
 */
using UnityEngine;
using UnityEngine.UI;
using GVR.Entity;
using GVR.Entity.FSM;
using GVR.Audio;
using TMPro;

public class ClickableButton : InteractableProperty
{
    public delegate void OnButtonPressedDelegate(ClickableButton button);

    public event OnButtonPressedDelegate OnButtonPressed = null;

    public override bool OnRemotePressDown()
    {
        if(OnButtonPressed != null)
        {
            OnButtonPressed(this);
        }

        return true;
    }
}
