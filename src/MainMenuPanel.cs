/*
 * Forwards each main-menu button to the active MainMenuState. Awake attaches one listener per
 * button through Wire, and each listener reads the game flow's current state only when it is
 * clicked.
 */
using System;
using UnityEngine.UI;
using GameState.LockedInStates;

/// <summary>
/// Main menu; each button calls the MainMenuState method of the same name.
/// </summary>
public class MainMenuPanel : BasePanel
{
    public Button storyCampaignButton;
    public Button optionsButton;
    public Button findMatchButton;
    public Button hostMatchButton;
    public Button matchListButton;

    private void Awake()
    {
        Wire(storyCampaignButton, state => state.GoToStoryCampaignState());
        Wire(optionsButton, state => state.GoToOptionsState());
        Wire(findMatchButton, state => state.GoToFindMatchState());
        Wire(hostMatchButton, state => state.GoToHostMatchState());
        Wire(matchListButton, state => state.GoToMatchList());
    }

    /// <summary>
    /// A null button is skipped. A click while the current state is not a MainMenuState does
    /// nothing.
    /// </summary>
    private void Wire(Button button, Action<MainMenuState> call)
    {
        if (button == null)
        {
            return;
        }

        button.onClick.AddListener(() =>
        {
            MainMenuState state = GameFlowManager.Instance.GetCurrentStateAs<MainMenuState>();
            if (state != null)
            {
                call(state);
            }
        });
    }
}
