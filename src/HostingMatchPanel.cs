/*
 * Host-side lobby showing the player count, opponent and host names, live voice indicators, and
 * three difficulty choices that cycle on click. Once the room is full, any of four map buttons can
 * start a session. Each builds LevelParams from its map, the host's Photon player ID and the three
 * difficulties, then asks the current HostMatchState to start it. UpdateOnlinePlayers refreshes
 * the count, button gating and opponent name whenever it is called with new room numbers.
 */
using GameState.LockedInStates;
using UnityEngine;
using UnityEngine.UI;

public class HostingMatchPanel : BasePanel
{	
	public Text playerCountText;
	public Text opponentNameText;
	public Text hostNameText;

	public Button beginAButton;
	public Button beginBButton;
	public Button beginCButton;
	public Button beginDButton;
		
	public Image iAmSpeakingImage;
	public Image opponentSpeakingImage;

    /// <summary>
    /// These hold the enum's default value until clicked. Each label changes only when its own
    /// button is clicked.
    /// </summary>
    private DifficultyType difficulty1;
    private DifficultyType difficulty2;
    private DifficultyType difficulty3;

    public Text difficulty1Text;
    public Text difficulty2Text;
    public Text difficulty3Text;

    void Start ()
	{
		hostNameText.text = "Host: " + Preferences.PlayerName;
		iAmSpeakingImage.enabled = false;
		opponentSpeakingImage.enabled = false;
	}

	void Update ()
	{
		// Polled every frame so the speaking icons follow the voice transmit and playback state.
		iAmSpeakingImage.enabled = SoundManager.Instance.isTransmitingVoice();
		opponentSpeakingImage.enabled = SoundManager.Instance.IsPlayingOpponentVoice();		
	}

    public void OnDifficulty1Click()
	{
        IncrementDifficulty(ref difficulty1);
        difficulty1Text.text = difficulty1.ToString();
    }

    public void OnDifficulty2Click()
    {
        IncrementDifficulty(ref difficulty2);
        difficulty2Text.text = difficulty2.ToString();
    }

    public void OnDifficulty3Click()
    {
        IncrementDifficulty(ref difficulty3);
        difficulty3Text.text = difficulty3.ToString();
    }
    
    /// <summary>
    /// Moves to the next enum value and wraps from Hard back to Easy, so repeated clicks cycle the
    /// choices. This relies on Easy through Hard being consecutive values.
    /// </summary>
    void IncrementDifficulty(ref DifficultyType diff)
    {
        diff++;
        
        if(diff > DifficultyType.Hard)
        {
            diff = DifficultyType.Easy;
        }

    }

    public void OnCancelButtonClick()
	{
        GameFlowManager.Instance.GetCurrentStateAs<HostMatchState>().CancelMatchFinding();
    }

	/// <summary>
	/// The four map handlers differ only in the LevelSelection they pass. The difficulties go in
	/// slot order 1, 2, 3.
	/// </summary>
	public void OnBeginMapAButtonClick()
	{
        LevelParams levelParam = new LevelParams(
            LevelSelection.AdvertisingComplex, 
            PhotonNetwork.player.ID, 
            difficulty1, 
            difficulty2,
            difficulty3);

        GameFlowManager.Instance.GetCurrentStateAs<HostMatchState>().StartGameSession(levelParam);
    }

    public void OnBeginMapBButtonClick()
    {
        LevelParams levelParam = new LevelParams(
            LevelSelection.ChildrensDrawing,
            PhotonNetwork.player.ID,
            difficulty1,
            difficulty2,
            difficulty3);

        GameFlowManager.Instance.GetCurrentStateAs<HostMatchState>().StartGameSession(levelParam);
    }

    public void OnBeginMapCButtonClick()
	{
        LevelParams levelParam = new LevelParams(
            LevelSelection.PoliceState,
            PhotonNetwork.player.ID,
            difficulty1,
            difficulty2,
            difficulty3);

        GameFlowManager.Instance.GetCurrentStateAs<HostMatchState>().StartGameSession(levelParam);
    }

    public void OnBeginMapDButtonClick()
	{
        LevelParams levelParam = new LevelParams(
            LevelSelection.DestroyedBuilding,
            PhotonNetwork.player.ID,
            difficulty1,
            difficulty2,
            difficulty3);

        GameFlowManager.Instance.GetCurrentStateAs<HostMatchState>().StartGameSession(levelParam);
    }

    public void UpdateOnlinePlayers(int count, int max)
	{
		playerCountText.text = count.ToString() + " / " + max.ToString();
		// Maps can start only when the room is exactly full: "1 / 2" keeps them disabled, while "2
		// / 2" enables all four.
		beginAButton.interactable = (count == max);
		beginBButton.interactable = (count == max);
		beginCButton.interactable = (count == max);
		beginDButton.interactable = (count == max);

		// From two players on, the opponent's name comes from the network manager; below that the
		// label is cleared.
		if (count >= 2)
		{
            opponentNameText.text = "Playing against:" + NetworkManager.Instance.GetOpponentName();
		}
		else
		{
			opponentNameText.text = string.Empty;
		}
	}
}
