using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using GameState.LockedInStates;

/// <summary>
/// Counts down from the connection timeout, showing the whole seconds left, and once the countdown
/// reaches zero waits one second and quits the waiting-for-player session.
/// </summary>
public class WaitingForPlayerPanel : MonoBehaviour
{
    public Text lblwaitingForPlayerTitle;
    public Text lblTimeLeft;

    public float timeLeft;
    public bool quiting;

    void Awake()
    {
        timeLeft = ConnectionManager<NetworkManager>.ConnectionTimeOut;
    }

    void Update()
    {
		timeLeft -= Time.deltaTime;

		if(!quiting)
			lblTimeLeft.text = ((int)timeLeft).ToString();
		
		// The quiting flag makes the quit fire only once and stops further label updates.
		if(timeLeft <= 0 && !quiting)
		{
			quiting = true;
			GoToMainMenu();
		}
		
    }

    public void GoToMainMenu()
    {
        StaticCoroutine.DoCoroutine(Delayed());
    }

    IEnumerator Delayed()
	{
		// The one-second pause runs before the state's QuitGameSession is called.
		yield return new WaitForSeconds(1);
		GameFlowManager.Instance.GetCurrentStateAs<GameState.LockedInStates.WaitingForPlayerState>().QuitGameSession();
	}
}
