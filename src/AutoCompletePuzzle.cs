/*
 * On click, punches this object's position and asks the PuzzleManager found by name in Start to
 * auto-complete the puzzle.
 */
using UnityEngine;

public class AutoCompletePuzzle : MonoBehaviour
{
	private void Start()
	{
		GameObject managerObject = GameObject.Find("PuzzleManager");
		if (managerObject)
		{
			this.pManager = managerObject.GetComponent<PuzzleManager>();
		}
	}

	public void OnClick()
	{
		iTween.PunchPosition(base.gameObject, new Vector3(0f, 0f, -0.05f), 2f);
		if (this.pManager)
		{
			this.pManager.OnPuzzleAutoComplete();
		}
	}

	private PuzzleManager pManager;
}
