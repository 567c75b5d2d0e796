using UnityEngine;
using UnityEngine.UI;
using System.Text;

/// <summary>
/// Victory sphere panel that, when shown, writes the elapsed time of the finished level and its
/// saved best time as minutes:seconds.
/// </summary>
public class VictoryPanel : SpherePanel
{
    public Text CurrentTime;
	public Text BestTime;

    /// <summary>
    /// Shared buffer for building time text; it is emptied after each use so results do not pile up
    /// between calls.
    /// </summary>
    private StringBuilder sBuilder = new StringBuilder(5);

    public override void Show()
    {
		base.Show();

		if(CurrentTime)
        {
            CurrentTime.text = BuildTimerText((float)Singleton<GameManager>.Instance.timer.GetElapsedTime());
		}

		if(BestTime)
        {
			BestTime.text = BuildTimerText(Preferences.GetBestTimeForLevel((int)Singleton<GameManager>.Instance.currentLevelIndex));
        }
    }

    /// <summary>
    /// Floors both parts: 125.7 seconds gives 2:05, with seconds padded to two digits and minutes
    /// unpadded. It reads Value, so a null time throws.
    /// </summary>
    private string BuildTimerText(float? timeInSeconds)
    {
        int minutes = Mathf.FloorToInt(timeInSeconds.Value / 60.0f);
        int seconds = Mathf.FloorToInt(timeInSeconds.Value % 60.0f);

        sBuilder.Append(minutes.ToString());
        sBuilder.Append(":");
		
		string secString = seconds.ToString();

		if(secString.Length < 2)
		{
			secString = "0" + secString;
		}
		
		sBuilder.Append(secString);

        string text = sBuilder.ToString();
        sBuilder.Remove(0, sBuilder.Length);

        return text;
    }
}
