/*
 * Pause panel whose buttons act on the current PlayerPauseState. Awake wires only the buttons that
 * are set, and each handler looks the state up when clicked.
 */
using UnityEngine.UI;
using GameState.LockedInStates;

/// <summary>
/// Pause menu of a game session: continue, or quit the session.
/// </summary>
public class PausePanel : BasePanel
{
    public Button continueButton;
    public Button quitButton;

    private void Awake()
    {
        if (continueButton != null)
        {
            continueButton.onClick.AddListener(OnContinueButtonClick);
        }
        if (quitButton != null)
        {
            quitButton.onClick.AddListener(OnQuitButtonClick);
        }
    }

    /// <summary>
    /// The handler is public so it can be called directly; while no PlayerPauseState is current it
    /// does nothing.
    /// </summary>
    public void OnContinueButtonClick()
    {
        PlayerPauseState state = GameFlowManager.Instance.GetCurrentStateAs<PlayerPauseState>();
        if (state != null)
        {
            state.ContinueGame();
        }
    }

    public void OnQuitButtonClick()
    {
        PlayerPauseState state = GameFlowManager.Instance.GetCurrentStateAs<PlayerPauseState>();
        if (state != null)
        {
            state.QuitGame();
        }
    }
}
