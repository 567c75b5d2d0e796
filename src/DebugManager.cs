using UnityEngine;

/// <summary>
/// Debug switches of the game. Auto-complete lets a tester finish puzzles through their
/// AutoCompletePuzzle buttons; it is off by default and turned off whenever puzzles initialise.
/// </summary>
public class DebugManager : Singleton<DebugManager>
{
    public bool autoCompletePuzzles = false;

    /// <summary>
    /// Turns auto-complete off and hides every AutoCompletePuzzle button in the scene.
    /// </summary>
    public void DisableAutoCompletePuzzles()
    {
        autoCompletePuzzles = false;

        foreach (AutoCompletePuzzle autoComplete in FindObjectsOfType<AutoCompletePuzzle>())
        {
            autoComplete.gameObject.SetActive(false);
        }
    }
}
