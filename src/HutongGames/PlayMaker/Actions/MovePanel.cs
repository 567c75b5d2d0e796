/*
 * Passes one panel move (index and direction) to the PuzzleFlowPanels component on the target
 * object, reads the light-state grid back afterward, and finishes in the same frame.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Lifeline")]
	public class MovePanel : FsmStateAction
	{
		[RequiredField]
		[Tooltip("The index of which panel to move")]
		public FsmInt panelIndex;
		
		[RequiredField]
		[Tooltip("The was the panel moved up or down")]
		public FsmBool moveUp;
		
		[RequiredField]
		[Tooltip("The GameObject of the Puzzle itself.")]
		public FsmOwnerDefault gameObject;
		
		public override void OnEnter()
		{
			MovePanels();     
			Finish();
		}
		
		public void MovePanels()
		{
			GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
			
			PuzzleFlowPanels puzzleScript = go.GetComponent<PuzzleFlowPanels>();	
			// How the index and the up/down flag are read is decided entirely by
			// PuzzleFlowPanels.MovePanel.
			puzzleScript.MovePanel(panelIndex.Value, moveUp.Value);
			bool[,] states = puzzleScript.getLightState();
			System.Text.StringBuilder str = new System.Text.StringBuilder();
			
			for (int j = 0; j < states.GetLength(0); j++) //j : y pos 
			{
				str.Append(":" + (states[j,0] ? "ON": "OFF")); 
			} 
		}
	}
}
