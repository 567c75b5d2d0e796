using UnityEngine;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;

public class PMClickableProperty : GVR.Entity.InteractableProperty
{
    public override bool OnRemotePressDown()
    {
        SendClickEvent();

        // Returning false skips the default click sound.
        return false; //we want to prevent playing the click sound here, because it will be played by the playmaker action.
    }

    private void SendClickEvent()
    {
        // An FSM on this object receives the OnClick event; without one, an OnClick message goes
        // to the object's scripts.
        PlayMakerFSM fsm = gameObject.GetComponent<PlayMakerFSM>();
        if(fsm)
        {            
            fsm.SendEvent("OnClick");
        }
        else
        {
            gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        }
    }

}
