using UnityEngine;
using System.Collections.Generic;
using GVR.Entity;

/// <summary>
/// Data-only component: the selected book, swap direction, icons and book list carry no logic here.
/// </summary>
public class PuzzleBookshelves : MonoBehaviour {
	public enum SwapDirections
	{
		left,	 
		right,   
	}

	[HideInInspector]
	public GameObject SelectedBook;
	[HideInInspector]
	public SwapDirections SwapDirection;
	public GameObject Icons;   
	
	public List<GameObject> Books = new List<GameObject>();

    // allow to set different puzzles for each player
    // by default the master client is the one that control the puzzle
    public bool isMasterClient = true;
}
