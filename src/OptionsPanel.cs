/*
 * Options panel whose two buttons act on the current OptionsState. Awake attaches listeners only
 * to buttons that are set, and each handler looks the state up at click time.
 */
using UnityEngine.UI;
using GameState.LockedInStates;

/// <summary>
/// Options menu: back to the main menu, or on to the credits.
/// </summary>
public class OptionsPanel : BasePanel
{
    public Button backButton;
    public Button creditsButton;

    private void Awake()
    {
        if (backButton != null)
        {
            backButton.onClick.AddListener(OnBackButtonClick);
        }
        if (creditsButton != null)
        {
            creditsButton.onClick.AddListener(OnCreditsButtonClick);
        }
    }

    /// <summary>
    /// The handler is public so it can be called directly as well; while another state is active
    /// the call does nothing.
    /// </summary>
    public void OnBackButtonClick()
    {
        OptionsState state = GameFlowManager.Instance.GetCurrentStateAs<OptionsState>();
        if (state != null)
        {
            state.Back();
        }
    }

    public void OnCreditsButtonClick()
    {
        OptionsState state = GameFlowManager.Instance.GetCurrentStateAs<OptionsState>();
        if (state != null)
        {
            state.GoToCreditsState();
        }
    }
}
