/*
 * Reads the enum field as a PuzzleSlidingBlocks.Directions and calls the matching move on the
 * target's PuzzleSlidingBlocks component, storing the bool it returns in storeResult. The idle
 * value makes no move and only logs how many positions are open in each direction. The action
 * always finishes on entry.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Lifeline")]
	public class MoveSlidingBlock : FsmStateAction
	{
		[RequiredField]
		public FsmEnum directionToMove;
		
		[RequiredField]
		[Tooltip("The GameObject of the Puzzle itself.")]
		public FsmOwnerDefault gameObject;
		
		[UIHint(UIHint.Variable)]
		[RequiredField]
		[Tooltip("Has the sliding block reached the target position")]
		public FsmBool storeResult;
		
		public override void OnEnter()
		{
			GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
			
			PuzzleSlidingBlocks puzzleScript = go.GetComponent<PuzzleSlidingBlocks>();	
			
			// The FsmEnum must hold a PuzzleSlidingBlocks.Directions value. Any value outside the
			// listed cases falls through with no call.
			switch(((PuzzleSlidingBlocks.Directions)directionToMove.RawValue))
			{
				// The idle case does not write storeResult, so the variable keeps its earlier
				// value.
				case PuzzleSlidingBlocks.Directions.idle:
				Logger.Log("Positions Up:" + puzzleScript.AvailablePositionsUp(), Logger.LogMessageType.Normal);
				Logger.Log("Positions Right:" + puzzleScript.AvailablePositionsRight(), Logger.LogMessageType.Normal);
				Logger.Log("Positions Down:" + puzzleScript.AvailablePositionsDown(), Logger.LogMessageType.Normal);
				Logger.Log("Positions Left:" + puzzleScript.AvailablePositionsLeft(), Logger.LogMessageType.Normal);
				break;
				
				case PuzzleSlidingBlocks.Directions.Up:
				// Each move result overwrites storeResult, so only the latest move's outcome is
				// kept.
				storeResult.Value = puzzleScript.MoveUp();
				break;
				
				case PuzzleSlidingBlocks.Directions.Right:
				storeResult.Value = puzzleScript.MoveRight();
				break;
				
				case PuzzleSlidingBlocks.Directions.Down:
				storeResult.Value = puzzleScript.MoveDown();
				break;
				
				case PuzzleSlidingBlocks.Directions.Left:
				storeResult.Value = puzzleScript.MoveLeft();
				break;
			}
			Finish();
		}
	}
}
