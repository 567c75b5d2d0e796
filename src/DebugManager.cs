using UnityEngine;

/// <summary>
/// Debug switches of the game. Auto-complete lets a tester finish puzzles through their
/// AutoCompletePuzzle buttons; it is turned off whenever puzzles initialise.
/// </summary>
public class DebugManager : Singleton<DebugManager>
{
    /// <summary>
    /// Turns auto-complete off: hides every AutoCompletePuzzle button in the scene.
    /// </summary>
    public void DisableAutoCompletePuzzles()
    {
        foreach (AutoCompletePuzzle autoComplete in FindObjectsOfType<AutoCompletePuzzle>())
        {
            autoComplete.gameObject.SetActive(false);
        }
    }
}
