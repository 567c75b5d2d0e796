/*
 * Builds the visible pieces of a sliding-block puzzle under the maze object, using grid data from
 * the PuzzleSlidingBlocks on the owner target. It creates one wall prefab for each entry in walls,
 * then one exit at targetPosition and one moving block at currentPosition. All three kinds use the
 * same mapping from grid cell to local position. The spawned block is written back to an FSM
 * variable so later states can reach it.
 */
using System;
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Lifeline")]
	public class BuildSlidingMaze : FsmStateAction
	{
		const float itemWidth = 0.05f;
		const int rows = 10;

		[RequiredField]
		[Tooltip("The GameObject of the Puzzle itself.")]
		public FsmOwnerDefault gameObject;

		[RequiredField]
		[Tooltip("The GameObject of the maze.")]
		public FsmGameObject maze;

		[RequiredField]
		[UIHint(UIHint.Variable)]
		[Tooltip("The block that moves.")]
		public FsmGameObject blockGameObject;

		public override void OnEnter()
		{
			GameObject go = base.Fsm.GetOwnerDefaultTarget (this.gameObject);

			PuzzleSlidingBlocks puzzle = go.GetComponent<PuzzleSlidingBlocks> ();
			GameObject parent = maze.Value;
				
			for (int i = 0; i < puzzle.walls.Length; i++)
			{
				GameObject wall = UnityEngine.Object.Instantiate (Resources.Load ("PuzzleComponents/SlidingBlockWall", typeof(GameObject))) as GameObject;

				// Grid x is the row and y is the column. Column y maps to local X, starting from
				// the left edge at -0.25. Row x maps downward from 0.25. Each cell is 0.05 wide
				// and the piece is shifted half a cell to the cell's centre, so row 0, column 0
				// lands at (-0.225, 0.225) and row 9, column 9 at (0.225, -0.225).
				float wallX = -0.25f + (itemWidth * puzzle.walls [i].y) + (itemWidth / 2);
				float wallY = (0.25f) - (itemWidth * (puzzle.walls [i].x + 1)) + (itemWidth / 2);

				wall.transform.SetParent (parent.transform);
				wall.name = "Wall[" + puzzle.walls [i].x.ToString () + "," + puzzle.walls [i].y.ToString () + "]";
				wall.transform.localPosition = new Vector3 (wallX, wallY, 0f);
			}

			GameObject exit = UnityEngine.Object.Instantiate (Resources.Load ("PuzzleComponents/SlidingBlockExit", typeof(GameObject))) as GameObject;

			float exitX = -0.25f + (itemWidth * puzzle.targetPosition.y) + (itemWidth / 2);
			float exitY = (0.25f) - (itemWidth * (puzzle.targetPosition.x + 1)) + (itemWidth / 2);
			exit.transform.SetParent (parent.transform);
			exit.transform.localPosition = new Vector3 (exitX, exitY, 0f);

			GameObject block = UnityEngine.Object.Instantiate (Resources.Load ("PuzzleComponents/SlidingBlock", typeof(GameObject))) as GameObject;

			float blockX = -0.25f + (itemWidth * puzzle.currentPosition.y) + (itemWidth / 2);
			float blockY = (0.25f) - (itemWidth * (puzzle.currentPosition.x + 1)) + (itemWidth / 2);
			block.transform.SetParent (parent.transform);
			block.transform.localPosition = new Vector3 (blockX, blockY, 0f);

			blockGameObject.Value = block;

			Finish ();
		}
	}
}
