/*
 * Shows the local player's name while a match search runs, green when this player is hosting and
 * black otherwise. Cancelling the search goes through the multiplayer setup state.
 */
using UnityEngine;
using UnityEngine.UI;
using GameState.LockedInStates;

public class FindingMatchPanel : BasePanel
{
	public Text userNameText;

    /// <summary>
    /// Resets the colour to black so an earlier hosting colour doesn't carry over.
    /// </summary>
    public override void Show()
    {
        base.Show();
        userNameText.color = Color.black;
    }

    public void OnCancelButtonClick()
	{
        GameFlowManager.Instance.GetCurrentStateAs<MultiplayerSetupState>().CancelMatchFinding();		
	}

    public void UpdateFindingMatch(bool isHosting)
    {
        if (isHosting)
        {
            userNameText.color = Color.green;
        }
        else
        {
            userNameText.color = Color.black;
        }

        userNameText.text = Preferences.PlayerName;
    }

}
