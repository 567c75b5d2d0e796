/*
 * Applies a received flag,index string to the owner's PuzzleUsernamePassword. A flag of exactly
 * "true" sets the password index and any other flag sets the username index. A string with other
 * than one comma is only logged.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Lifeline")]
	public class UpdateUsernamePassword : FsmStateAction
	{
		[Tooltip("The GameObject of the Puzzle itself.")]
		[RequiredField]
		public FsmOwnerDefault gameObject;
		
		[Tooltip("Photon Event data: isvalueAPassword , index")]
		[RequiredField]
		[UIHint(UIHint.Variable)]
		public FsmString eventData;
		
		public override void OnEnter()
		{ 
			GameObject self = Fsm.GetOwnerDefaultTarget(gameObject);
			PuzzleUsernamePassword pup = self.GetComponent <PuzzleUsernamePassword> ();
			string eventContent = eventData.Value;
			string[]split = eventContent.Split (new char[]{ ',' });
			Logger.Log ("Update username and password:" + eventContent);
			
			if (split.Length == 2) {
				if (split [0].Equals ("true")) {
					// For a password, isMaster is false only under LocalIsMaster; "true,3" under
					// any other setting calls SetCurrentPasswordIndex(3, true). int.Parse throws
					// if the index is not an integer.
					bool isMaster = (pup.puzzleControls == Puzzle.PuzzleControls.LocalIsMaster) ? false : true;
					int index = int.Parse (split [1]);
					
					pup.SetCurrentPasswordIndex (index, isMaster);
				} else {
					// For a username, the test that gives false is OpponentIsMaster.
					bool isMaster = (pup.puzzleControls == Puzzle.PuzzleControls.OpponentIsMaster) ? false : true;
					int index = int.Parse (split [1]);
					
					pup.SetCurrentUsernameIndex(index, isMaster);
				}
			} else {
				Logger.Log ("something went wrong");
			}
			
			Finish();
		}
		
	}
}
