using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the opponent's name and a speaking animation while the opponent's voice is playing. When
/// no network connection exists at start, the object named PlayerSpeaking is deactivated.
/// </summary>
public class UI_OtherPlayerSpeaking : MonoBehaviour
{
    public Image opponentSpeakingImage;
    public Animator PlayerSpeaking;
    public Text PlayerName;

    private void Start()
    {
        if (ConnectionManager<NetworkManager>.IsConnected)
        {
            PlayerName.text = NetworkManager.Instance.GetOpponentName();
        }
        else
        {
            // GameObject.Find only finds active objects, so this needs an active object with
            // exactly that name in the scene.
            GameObject.Find("PlayerSpeaking").SetActive(false);
        }
    }

    // Update is called once per frame
    void Update ()
    {
	    // Polled every frame, so the matching animator state is replayed each frame while the
	    // condition holds.
	    if(SoundManager.Instance.IsPlayingOpponentVoice())
        {
            opponentSpeakingImage.enabled = true;
            PlayerSpeaking.Play("OtherPlayerSpeakingOn");
            PlayerName.enabled = true;
        }
        else
        {
            PlayerSpeaking.Play("OtherPlayerSpeakingOff");
            PlayerName.enabled = false;
        }
	}
}
