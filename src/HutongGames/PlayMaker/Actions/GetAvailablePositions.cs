/*
 * Reads the chosen direction from an enum variable and asks the PuzzleSlidingBlocks on the owner
 * target how many positions are free that way. The count is stored in an int variable before the
 * action finishes.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Lifeline")]
	public class GetAvailablePositions : FsmStateAction
	{
		[RequiredField]
		[Tooltip("The GameObject of the Puzzle itself.")]
		public FsmOwnerDefault gameObject;

		[RequiredField]
		public FsmEnum directionToCheck;

		[RequiredField]
		[UIHint(UIHint.Variable)]
		[Tooltip("Store the amount.")]
		public FsmInt storeResult;

		public override void OnEnter()
		{
			GameObject go = base.Fsm.GetOwnerDefaultTarget (this.gameObject);

			PuzzleSlidingBlocks puzzle = go.GetComponent<PuzzleSlidingBlocks> ();

			// The raw enum value is cast to the puzzle's Directions type. A value that matches
			// none of the four cases leaves storeResult unchanged.
			switch((PuzzleSlidingBlocks.Directions)directionToCheck.RawValue)
			{
			case PuzzleSlidingBlocks.Directions.Up:
				storeResult.Value = puzzle.AvailablePositionsUp ();
				break;
			case PuzzleSlidingBlocks.Directions.Right:
				storeResult.Value = puzzle.AvailablePositionsRight ();
				break;
			case PuzzleSlidingBlocks.Directions.Down:
				storeResult.Value = puzzle.AvailablePositionsDown ();
				break;
			case PuzzleSlidingBlocks.Directions.Left:
				storeResult.Value = puzzle.AvailablePositionsLeft ();
				break;
			}

			Finish ();
		}
	}
}
