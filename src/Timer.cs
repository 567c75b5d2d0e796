/*
 * Runs a level countdown. Single-player sessions add frame time to elapsedTime, while multiplayer
 * sessions recompute it each frame from Photon's shared clock minus a start time taken from room
 * property "TI". When the remaining time reaches zero, the timer stops and either broadcasts a
 * PlayMaker LevelFailed event or fails the multiplayer session. AddTime pauses the timer and
 * raises the countdown in steps through a coroutine. In single player, finishing all puzzles swaps
 * the countdown for a separate end-game timer that ends the session.
 */
using System.Collections;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Timer : MonoBehaviour
{
	private double startTime;

	private bool hasStarted;

	private bool hasStartedEndGameTimer;

	/// <summary>
	/// There are two independent pause flags, this one used by AddTime and isTimerPausedFSM by the
	/// FSM methods. The clock runs only when both are clear.
	/// </summary>
	private bool isTimerPaused;

	private bool isEndTimerStopped;

	private bool hasHeard5MinuteMark;

	private bool hasHeard1MinuteMark;
    
    public double timeToCountdown = 600;

    public double endGameTimerTime = 120;

    public double elapsedTime { get; private set; }

	private bool isTimerPausedFSM;

    public void BeginTimer()
	{
        // Only single player hooks the puzzle manager's completion event, which starts the
        // end-game timer.
        if (!GameManager.Instance.IsMultiplayerSession)
        {
            GameObject puzzleManagerObject = GameObject.Find("PuzzleManager").gameObject;
            if (puzzleManagerObject.GetComponent<PuzzleManager>())
                puzzleManagerObject.GetComponent<PuzzleManager>().OnAllPuzzlesCompleted += StartEndGameTimer;
        }
        hasStarted = true;
		isTimerPaused = false;
        startTime = 0;
		elapsedTime = 0.0;
		hasHeard5MinuteMark = false;
		hasHeard1MinuteMark = false;
	}

	public void ResumeTimer()
	{
		isTimerPaused = false;
	}

	public void PauseTimer()
	{
		isTimerPaused = true;
    }

    public void ResumeTimerFSM()
    {
        isTimerPausedFSM = false;
    }

    public void PauseTimerFSM()
    {
        isTimerPausedFSM = true;
    }

    public void StopTimer()
	{
		hasStarted = false;
		startTime = 0;
		isEndTimerStopped = true;
	}

	public void AddTime(float seconds, bool isExponential, float speed, bool isPulsing)
	{
		PauseTimer();

		if (isPulsing)
		{
			ControllerLogic.Instance.GetTimerDisplay().StartPulsing();
		}

		StartCoroutine(AddTimeCoroutine(seconds, isExponential, speed, isPulsing));
	}

	public void SetTime(double time)
	{
		timeToCountdown = time;
		elapsedTime = 0.0;
	}

	public void OnPhotonCustomRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable propertiesThatChanged)
	{
		if (propertiesThatChanged.ContainsKey("TI"))
		{            
            BeginTimer();
            // Assigned after BeginTimer, which zeroes startTime; in the other order the shared
            // start value would be lost.
            startTime = (double)propertiesThatChanged["TI"];
            
        }
	}

	public void Update()
	{
        // In multiplayer a pause only freezes the reading. On resume, elapsed jumps to network
        // time minus startTime, so the paused seconds still count.
        if (hasStarted && !isTimerPaused && !isTimerPausedFSM)
        {
            if (GameManager.Instance.IsMultiplayerSession)
                elapsedTime = PhotonNetwork.time - startTime;
            else
                elapsedTime += Time.deltaTime;
            
        }

        double remainingTime = timeToCountdown - elapsedTime;

        // StopTimer clears hasStarted, so the timeout fires only once per BeginTimer.
        if (remainingTime <= 0 && hasStarted)
        {
            StopTimer();
            if(!GameManager.Instance.IsMultiplayerSession)
                BroadcastTimeEnded();
            else
                GameManager.Instance.FailGameSession();
        }

        if (GameManager.Instance.IsMultiplayerSession)
		    CheckTimeWarnings();
	}

    void BroadcastTimeEnded()
    {
        PlayMakerFSM.BroadcastEvent("LevelFailed");
    }

	public double GetRemainingTime()
	{
        // Clamped at zero: a 600 s countdown with 601.2 s elapsed gives 0.
        return Mathf.Max((float)timeToCountdown - (float)elapsedTime, 0.0f);
	}

    public double GetElapsedTime()
    {
        return elapsedTime;

    }
    
	private void CheckTimeWarnings()
	{
        if (hasStarted)
        {
            double remainingTime = GetRemainingTime();
            if (remainingTime < 60*5 && !hasHeard5MinuteMark)
            {
                hasHeard5MinuteMark = true;
            }
            if (remainingTime < 60 && !hasHeard1MinuteMark)
            {
                hasHeard1MinuteMark = true;
            }
        }
    }

	private void StartEndGameTimer()
	{
		// StopTimer also sets isEndTimerStopped, so the flag is cleared afterwards; otherwise the
		// end-game loop would exit at once.
		StopTimer();
		isEndTimerStopped = false;
		StartCoroutine(EndGameTimerCoroutine(endGameTimerTime));
	}

    private IEnumerator AddTimeCoroutine(float seconds, bool isExponential, float speed, bool isPulsing)
	{
        // Adds deltaTime every 1/speed seconds, or every 1 s when speed is 0, capped at the target
        // by Math.Min. For 10 s, exponential steps of 1, 2, 3 and 4 reach +10 after four waits,
        // while linear steps take ten. Seconds of zero or less skip the loop and resume at once.
        double targetTime = timeToCountdown + seconds;
        float deltaTime = 1;
		float waitForTime = (speed != 0) ? (1 / speed) : 1;
		while (timeToCountdown < targetTime)
		{
			timeToCountdown = System.Math.Min(timeToCountdown + deltaTime, targetTime);
			if (isExponential)
			{
				deltaTime += 1;
			}
			yield return new WaitForSeconds(waitForTime);
		}        
        ResumeTimer();

		if (isPulsing)
		{
			ControllerLogic.Instance.GetTimerDisplay().StopPulsing();
		}
	}
	
	private IEnumerator EndGameTimerCoroutine(double endTimerTime)
	{
		double remainingTime = endTimerTime;
		double endTimerElapsedTime = 0.0;
		// Counts only frames spent outside the UI pause state. StopTimer sets isEndTimerStopped,
		// which ends the loop early, and in that case the session is not ended.
		while (remainingTime > 0.0 && !isEndTimerStopped)
		{
			if (UIManager.Instance.GetCurrentState() != UIManager.UIState.Pause)
			{
				endTimerElapsedTime += Time.deltaTime;
				remainingTime = endTimerTime - endTimerElapsedTime;
			}
			yield return null;
		}
		if (remainingTime <= 0.0)
		{
			GameManager.Instance.EndGameSession();
		}
		yield break;
	}
}
