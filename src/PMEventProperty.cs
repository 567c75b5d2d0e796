/*
 * On press, if fsmToInvoke is assigned and this component is enabled, sets PlayMaker's shared
 * event data to the FSM object's name and parameter, then sends eventToSend. It logs and returns
 * true whether or not an event was sent.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;

public class PMEventProperty : GVR.Entity.InteractableProperty
{
		public PlayMakerFSM fsmToInvoke;
		public string eventToSend;
		public int parameter;
		
		void Start ()
		{

		}

		void Update ()
		{
	
		}

		public override bool OnRemotePressDown ()
		{
				if (fsmToInvoke && enabled) {
						// The data is set before SendEvent so the receiving state can read it.
						Fsm.EventData = new FsmEventData () {
								StringData = fsmToInvoke.gameObject.name,
								IntData = parameter
						};

						fsmToInvoke.SendEvent (eventToSend);
				}

				Logger.Log ("sending event: " + eventToSend, Logger.LogMessageType.Normal);
				return true;
		}
}
