/*
 * Lobby view for a player who joined someone else's match. It shows the match name and voice
 * indicators, and cancelling goes through the multiplayer setup state.
 */
using GameState.LockedInStates;
using UnityEngine;
using UnityEngine.UI;

public class JoinedMatchPanel : BasePanel
{
	public Text joinedMatchText;
	public Image iAmSpeakingImage;
	public Image opponentSpeakingImage;

	void Start ()
	{
	}

	void Update ()
	{
		// Updated every frame from the sound manager's voice state.
		iAmSpeakingImage.enabled = SoundManager.Instance.isTransmitingVoice();
		opponentSpeakingImage.enabled = SoundManager.Instance.IsPlayingOpponentVoice();		
	}

    public void OnBackButtonClick()
	{
        GameFlowManager.Instance.GetCurrentStateAs<MultiplayerSetupState>().CancelMatchFinding();
    }

	public void OnReadyToggleValueChanged(Toggle isReadyToggle)
	{
        
	}

	public void UpdateMatchName(string name)
	{
		joinedMatchText.text = "Joined " + name;
	}
}
