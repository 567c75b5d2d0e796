/*
 * Sphere panel that, when shown, reads the statistic text of one video and displays the English or
 * French part according to the language preference. It then plays a voice-over event chosen from
 * that video's hash. Show reads statVideoIndex at the moment it runs, so the index must be set
 * before the panel is shown. The button handler passes control on through the current statistics
 * state.
 */
using UnityEngine;
using UnityEngine.UI;
using Videos;
using GameState.LockedInStates;

public class StatisticsPanel : SpherePanel {

    /// <summary>
    /// Passed with the index to VideoManager.GetVideoData to choose which video set the lookup
    /// uses.
    /// </summary>
    public bool isStory;

    private int StatVideoIndex;
    /// <summary>
    /// Setting this property stores the index and writes a log line. VO_Selection reads the backing
    /// field directly, which holds the same value.
    /// </summary>
    public int statVideoIndex
    {
        get
        {
            return StatVideoIndex;
        }
        set
        {
            StatVideoIndex = value;
            Logger.Log("StatVideo changed to:" + StatVideoIndex, Logger.LogMessageType.Normal);
        }
    }

    public override void Show()
    {
        base.Show();
        // Statistic holds the English and French text separated by ';'. For example, "A;B" gives
        // textEN "A" and textFR "B". With no ';' the French text is empty.
        string[] stat = VideoManager.GetVideoData(isStory, statVideoIndex).Statistic.Split(';');
        string textEN = stat[0];
        string textFR;

        textFR = (stat.Length > 1) ? stat[1] : string.Empty;
        // Only these two exact language strings change the label. Any other value leaves the
        // previous text in place.
        switch (Preferences.Language)
        {
            case "English(US)":
                // Writes to the first Text found on this object or its children.
                gameObject.GetComponentInChildren<Text>().text = textEN;
                break;
            case "French(Canada)":
                gameObject.GetComponentInChildren<Text>().text = textFR;
                break;
        }
        // Posts the chosen voice-over event on this panel's GameObject.
        AkSoundEngine.PostEvent(VO_Selection(), this.gameObject);
    }

    public void OnButtonClick()
    {
        // Advances the flow from the current StatisticsState.
        GameFlowManager.Instance.GetCurrentStateAs<StatisticsState>().NextState();
    }

    /// <summary>
    /// Maps the video hash to a voice-over event. Hashes 001 to 013 play the glitch line, 101 to
    /// 113 each play a listed line, and any other hash falls back to the default set first.
    /// </summary>
    private uint VO_Selection()
    {
        uint eventID = AK.EVENTS.PLAY_VO_VID_60;

        switch (VideoManager.GetVideoData(isStory, StatVideoIndex).VideoHash)
        {
            case "001":
                eventID = AK.EVENTS.PLAY_VO_GLITCH_RDM;
                break;
            case "002":
                eventID = AK.EVENTS.PLAY_VO_GLITCH_RDM;
                break;
            case "003":
                eventID = AK.EVENTS.PLAY_VO_GLITCH_RDM;
                break;
            case "004":
                eventID = AK.EVENTS.PLAY_VO_GLITCH_RDM;
                break;
            case "005":
                eventID = AK.EVENTS.PLAY_VO_GLITCH_RDM;
                break;
            case "006":
                eventID = AK.EVENTS.PLAY_VO_GLITCH_RDM;
                break;
            case "007":
                eventID = AK.EVENTS.PLAY_VO_GLITCH_RDM;
                break;
            case "008":
                eventID = AK.EVENTS.PLAY_VO_GLITCH_RDM;
                break;
            case "009":
                eventID = AK.EVENTS.PLAY_VO_GLITCH_RDM;
                break;
            case "010":
                eventID = AK.EVENTS.PLAY_VO_GLITCH_RDM;
                break;
            case "011":
                eventID = AK.EVENTS.PLAY_VO_GLITCH_RDM;
                break;
            case "012":
                eventID = AK.EVENTS.PLAY_VO_GLITCH_RDM;
                break;
            case "013":
                eventID = AK.EVENTS.PLAY_VO_GLITCH_RDM;
                break;
            case "101":
                eventID = AK.EVENTS.PLAY_VO_VID_07;
                break;
            case "102":
                eventID = AK.EVENTS.PLAY_VO_VID_08;
                break;
            case "103":
                eventID = AK.EVENTS.PLAY_VO_VID_03;
                break;
            case "104":
                eventID = AK.EVENTS.PLAY_VO_VID_10;
                break;
            case "105":
                eventID = AK.EVENTS.PLAY_VO_VID_02;
                break;
            case "106":
                eventID = AK.EVENTS.PLAY_VO_VID_07;
                break;
            case "107":
                eventID = AK.EVENTS.PLAY_VO_VID_08;
                break;
            case "108":
                eventID = AK.EVENTS.PLAY_VO_VID_01;
                break;
            case "109":
                eventID = AK.EVENTS.PLAY_VO_VID_08;
                break;
            case "110":
                eventID = AK.EVENTS.PLAY_VO_VID_09;
                break;
            case "111":
                eventID = AK.EVENTS.PLAY_VO_VID_10;
                break;
            case "112":
                eventID = AK.EVENTS.PLAY_VO_VID_04;
                break;
            case "113":
                eventID = AK.EVENTS.PLAY_VO_VID_60;
                break;

        }

        return eventID;
    }

}
