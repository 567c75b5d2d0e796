using UnityEngine;

#region "Menu Creation"

    [CreateAssetMenu(menuName = "Puzzle Difficulties/Boiler")]
    public class PuzzleBoilerDifficultySettings : PuzzleDifficultySettings{
	    /// <summary>
	    /// Default cycle length used when an asset does not override it.
	    /// </summary>
	    public float cyclingTimer = 120;//seconds (set to two minutes)
    }
    #endregion
