using UnityEngine.UI;
using GameState.LockedInStates;

/// <summary>
/// Partner feedback after a match: names the partner, and either goes on or bans the partner.
/// </summary>
public class KarmaSystem : BasePanel
{
    public Text playerNameText;
    public Button nextButton;
    public Button banButton;

    private void Awake()
    {
        nextButton.onClick.AddListener(OnNextButtonClick);
        banButton.onClick.AddListener(OnBanButtonClick);
    }

    /// <summary>
    /// Without the partner's id there is nobody to ban, so the ban button is disabled.
    /// </summary>
    public void SetPlayerData(string playerName, string playerId)
    {
        if (playerNameText != null)
        {
            playerNameText.text = playerName;
        }
        banButton.interactable = !string.IsNullOrEmpty(playerId);
    }

    public void OnNextButtonClick()
    {
        KarmaState state = GameFlowManager.Instance.GetCurrentStateAs<KarmaState>();
        if (state != null)
        {
            state.NextState();
        }
    }

    public void OnBanButtonClick()
    {
        KarmaState state = GameFlowManager.Instance.GetCurrentStateAs<KarmaState>();
        if (state != null)
        {
            state.BanUser();
        }
    }
}
