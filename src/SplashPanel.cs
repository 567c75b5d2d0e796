using UnityEngine.UI;
using GameState.LockedInStates;

/// <summary>
/// Splash screen; its button leaves LoadingState for the tutorial or the main menu.
/// </summary>
public class SplashPanel : BasePanel
{
    public Button startButton;

    private void Awake()
    {
        if (startButton != null)
        {
            startButton.onClick.AddListener(OnStartButtonClick);
        }
    }

    public void OnStartButtonClick()
    {
        LoadingState state = GameFlowManager.Instance.GetCurrentStateAs<LoadingState>();
        if (state != null)
        {
            state.NextState();
        }
    }
}
