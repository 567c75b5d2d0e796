/*
 * Draws the shared timer's remaining time as m:ss each frame, switching to a warning colour near
 * the end and pulsing the text's alpha. A pulse is started either by Update when time runs low or
 * by Timer.AddTime, and isLowTimePulse records which. Update only stops the low-time kind.
 * PulsingCoroutine fades the alpha toward 0 or 1 in cycles until isTimerPulsing clears, then fades
 * back to full.
 */
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class TimerDisplay : MonoBehaviour
{
	public Text timerText;

	public int colorChangeTimeLeftInSec = 10;

	public int pulsingTimeLeftInSec = 5;

	public float pulsingSpeed = 2f;

	public Color timerRunningOutColor;

	private Timer timeControl;

	private Color defaultTimerColor;

	private bool hasColorChanged;

	private bool isTimerPulsing;

	private bool isLowTimePulse;

	private Coroutine pulsingCoroutine;

	private int lastSecValue;

    private StringBuilder sBuilder = new StringBuilder(5);
    
    void Start ()
    {
		if (timerText == null)
		{
			timerText = GetComponentInChildren<Text>();
		}

        // Reads the timer from GameManager once; without it, Update draws nothing.
        timeControl = GameManager.Instance.timer;

        defaultTimerColor = timerText.color;
	}
    
    private void Update()
    {
		if (timeControl)
		{
			float timeLeft = (float)timeControl.GetRemainingTime();

			// Thresholds compare floored seconds, so with 10 the colour changes once 10.9 s
			// remain. Above the threshold the default colour is written back every frame.
			if (Mathf.FloorToInt(timeLeft) <= colorChangeTimeLeftInSec)
			{
				if (!hasColorChanged)
				{
					timerText.color = timerRunningOutColor;
					hasColorChanged = true;
				}
			}
			else
			{
				timerText.color = defaultTimerColor;
				hasColorChanged = false;
			}

			if (Mathf.FloorToInt(timeLeft) <= pulsingTimeLeftInSec)
			{
				if (!isTimerPulsing)
				{
					// StartPulsing clears isLowTimePulse, so the flag is set after the call to
					// mark this pulse as low-time.
					StartPulsing();
                    isTimerPulsing = true;
					isLowTimePulse = true;
				}
			}
			else if (isLowTimePulse)
			{
				// Only clears the flag; the running pulse then fades back to full alpha. A pulse that
				// AddTime asked for runs until the added time is in.
				StopPulsing();
                isTimerPulsing = false;
			}

			// 75.9 s shows "1:15" and 5.3 s shows "0:05". The builder is emptied after each use so
			// it can be reused next frame.
			int minutes = Mathf.FloorToInt(timeLeft / 60F);
			int seconds = Mathf.FloorToInt(timeLeft % 60F);

			lastSecValue = seconds;

			if (timerText)
			{
                sBuilder.Append (minutes.ToString());
                sBuilder.Append (":");
                string secondStr = seconds.ToString();
                if(secondStr.Length < 2)
                {
                    secondStr = "0" + secondStr;
                }
                sBuilder.Append (secondStr);
                timerText.text = sBuilder.ToString ();
                sBuilder.Remove (0, sBuilder.Length);
			}
		}
	}

	public void StartPulsing()
	{
		isTimerPulsing = true;
		isLowTimePulse = false;
		// Only one pulse coroutine runs at a time; a new start replaces the running one.
		if (pulsingCoroutine != null)
		{
			StopCoroutine(pulsingCoroutine);
		}
        pulsingCoroutine = StartCoroutine(PulsingCoroutine());
	}

	public void StopPulsing()
	{
		isTimerPulsing = false;
		isLowTimePulse = false;
	}

	private IEnumerator PulsingCoroutine()
	{
		Color timerColor = new Color();
		float target;
		while (isTimerPulsing)
		{
			timerColor = ControllerLogic.Instance.GetTimerDisplay().timerText.color;
			// Each cycle heads to whichever end the current alpha is further from and takes
			// 1/pulsingSpeed seconds, which is 0.5 s at the default of 2.
			target = (timerColor.a < 0.5f) ? 1 : 0;

			for (float t = 0f; t < 1f; t += Time.deltaTime * pulsingSpeed)
			{
				Color newColor = new Color(timerColor.r, timerColor.g, timerColor.b, Mathf.Lerp(timerColor.a, target, t));
				ControllerLogic.Instance.GetTimerDisplay().timerText.color = newColor;
				yield return null;
			}

			target = (target == 1f) ? 0 : 1;
		}

		// Once pulsing stops, fades from the last cycle's captured colour back to full alpha.
		for (float t = 0f; t < 1f; t += Time.deltaTime * pulsingSpeed)
		{
			Color newColor = new Color(timerColor.r, timerColor.g, timerColor.b, Mathf.Lerp(timerColor.a, 1, t));
			ControllerLogic.Instance.GetTimerDisplay().timerText.color = newColor;
			yield return null;
		}
	}
}
