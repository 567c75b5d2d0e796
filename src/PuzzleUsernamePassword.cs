using UnityEngine;

/// <summary>
/// Username and password puzzle. Each player has a login terminal (index 0 is the master's, the
/// only one in single player, index 1 the other player's): its password is picked by its owner
/// and its username by the partner. A terminal's credentials are shown on its clue; the puzzle is
/// solved when every terminal in play shows its own username and password.
/// </summary>
public class PuzzleUsernamePassword : Puzzle
{
    public string[] usernames;
    public string[] passwords;

    [Header("Per terminal: 0 master, 1 other player")]
    public TextMesh[] usernameDisplays = new TextMesh[2];
    public TextMesh[] passwordDisplays = new TextMesh[2];
    public TextMesh[] credentialClues = new TextMesh[2];

    [HideInInspector]
    public int[] currentUsernameIndex = new int[2];
    [HideInInspector]
    public int[] currentPasswordIndex = new int[2];
    [HideInInspector]
    public int[] solutionUsernameIndex = new int[2];
    [HideInInspector]
    public int[] solutionPasswordIndex = new int[2];
    [HideInInspector]
    public bool puzzleCompleted;

    private int nbTerminals = 1;

    /// <summary>
    /// Draws distinct credentials for each terminal, clears the fields and shows each player the
    /// clue of their own terminal.
    /// </summary>
    public override void GenerateResult()
    {
        base.GenerateResult();
        puzzleCompleted = false;
        nbTerminals = puzzleControls == PuzzleControls.Singleplayer ? 1 : 2;
        // The clue of a terminal is only in its owner's room.
        int ownTerminal = puzzleControls == PuzzleControls.OpponentIsMaster ? 1 : 0;

        for (int t = 0; t < 2; t++)
        {
            do
            {
                solutionUsernameIndex[t] = Random.Range(0, usernames.Length);
                solutionPasswordIndex[t] = Random.Range(0, passwords.Length);
            }
            while (t == 1 && usernames.Length > 1 && solutionUsernameIndex[1] == solutionUsernameIndex[0]);
            currentUsernameIndex[t] = -1;
            currentPasswordIndex[t] = -1;
            ShowText(usernameDisplays, t, string.Empty);
            ShowText(passwordDisplays, t, string.Empty);
            ShowText(credentialClues, t, usernames[solutionUsernameIndex[t]] + "\n" + passwords[solutionPasswordIndex[t]]);
            if (t < credentialClues.Length && credentialClues[t] != null)
            {
                credentialClues[t].gameObject.SetActive(t == ownTerminal);
            }
        }

        PlayMakerFSM puzzleFSM = GetComponent<PlayMakerFSM>();
        if (puzzleFSM)
        {
            puzzleFSM.SendEvent("OnNewPuzzleResult");
        }
    }

    /// <summary>
    /// Sets the password of the master's terminal (isMaster) or of the other player's.
    /// </summary>
    public void SetCurrentPasswordIndex(int index, bool isMaster)
    {
        int t = isMaster ? 0 : 1;
        currentPasswordIndex[t] = Wrap(index, passwords.Length);
        ShowText(passwordDisplays, t, passwords[currentPasswordIndex[t]]);
        CheckSolution();
    }

    /// <summary>
    /// Sets the username of the master's terminal (isMaster) or of the other player's.
    /// </summary>
    public void SetCurrentUsernameIndex(int index, bool isMaster)
    {
        int t = isMaster ? 0 : 1;
        currentUsernameIndex[t] = Wrap(index, usernames.Length);
        ShowText(usernameDisplays, t, usernames[currentUsernameIndex[t]]);
        CheckSolution();
    }

    private void CheckSolution()
    {
        if (puzzleCompleted)
        {
            return;
        }
        for (int t = 0; t < nbTerminals; t++)
        {
            if (currentUsernameIndex[t] != solutionUsernameIndex[t] || currentPasswordIndex[t] != solutionPasswordIndex[t])
            {
                return;
            }
        }
        puzzleCompleted = true;
        Logger.Log("PuzzleUsernamePassword - logged in", Logger.LogMessageType.Normal);
        EndPuzzle();
    }

    /// <summary>
    /// The selectors step through the lists, so an index past either end wraps round.
    /// </summary>
    private static int Wrap(int index, int count)
    {
        return ((index % count) + count) % count;
    }

    private static void ShowText(TextMesh[] displays, int terminal, string text)
    {
        if (terminal < displays.Length && displays[terminal] != null)
        {
            displays[terminal].text = text;
        }
    }
}
