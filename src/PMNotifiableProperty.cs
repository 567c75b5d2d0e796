/*
 * Base class for properties that notify an FSM. Notify puts this object's name and parameter into
 * PlayMaker's event data and sends the named event; with no FSM assigned it does nothing.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;

public class PMNotifiableProperty : GVR.Entity.InteractableProperty
{
		public PlayMakerFSM fsmToInvoke;
		public int parameter;	
		
		protected void Notify (string eventName)
		{
				if (fsmToInvoke) {
						Fsm.EventData = new FsmEventData () {
								StringData = gameObject.name,
								IntData = parameter
						};
						
						fsmToInvoke.SendEvent (eventName);
				}
		}
}
