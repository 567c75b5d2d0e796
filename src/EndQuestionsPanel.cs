/*
 * Shows an end-of-video question on a sphere panel in the chosen language and plays its voice-over
 * through Wwise. The question text and the voice event both come from the video data selected by
 * isStory and videoIndex. In the chained case a fixed intro event plays first. Its end-of-event
 * callback posts the per-video event, whose own callback sets VO_Over. WaitForVO polls that flag
 * to advance the questions state, while a button click advances it directly.
 */
using GameState.LockedInStates;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class EndQuestionsPanel : SpherePanel
{
    /// <summary>
    /// Together with videoIndex, picks the video-manager entry that supplies the text, order and
    /// hash.
    /// </summary>
    public bool isStory;
    public int videoIndex;

    /// <summary>
    /// Set only by the second voice callback. WaitForVO clears it again after advancing, so a later
    /// wait starts fresh.
    /// </summary>
    private bool VO_Over;
    protected static int counterButtonClick = 0;
    public void OnButtonClick()
    {
        GameFlowManager.Instance.GetCurrentStateAs<QuestionsState>().NextState();
    }

    /// <summary>
    /// Yields every frame until the second voice part has ended, then advances the questions state
    /// once.
    /// </summary>
    private IEnumerator WaitForVO()
    {
        while (!VO_Over)
        {
            yield return null;
        }
        GameFlowManager.Instance.GetCurrentStateAs<QuestionsState>().NextState();
        VO_Over = false;
    }

    /// <summary>
    /// Wwise callback for the intro event. Only the end-of-event notification chains to the
    /// per-video event, and it passes this panel as the cookie.
    /// </summary>
    public void First_VO_Part_Ended(System.Object in_cookie, AkCallbackType in_type, System.Object in_info)
    {
        if (in_type == AkCallbackType.AK_EndOfEvent)
        {
            AkSoundEngine.PostEvent(VO_Selection(), gameObject, (uint)AkCallbackType.AK_EndOfEvent, Second_VO_Part_Ended, this);
        }
    }

    /// <summary>
    /// Marks the whole voice sequence as finished when the per-video event ends.
    /// </summary>
    public void Second_VO_Part_Ended(System.Object in_cookie, AkCallbackType in_type, System.Object in_info)
    {
        if (in_type == AkCallbackType.AK_EndOfEvent)
        {
            VO_Over = true;
        }
    }

    public override void Show()
    {
        base.Show();
        
        // Question holds the English text, optionally followed by ';' and the French text.
        // "Hi;Salut" splits into two parts, while text with no ';' leaves French empty.
        string[] questionSplit = Videos.VideoManager.GetVideoData(isStory, videoIndex).Question.Split(';');

        string EnglishQuestion = questionSplit[0];
        string FrenchQuestion = "";
        if (questionSplit.Length > 1)
        {
            FrenchQuestion = questionSplit[1];
        }

        // Any other language value leaves the Text unchanged. The first Text found among the
        // children receives the question.
        switch (Preferences.Language)
        {
            case "English(US)":
                base.gameObject.GetComponentInChildren<Text>().text = EnglishQuestion;
                break;
            case "French(Canada)":
                base.gameObject.GetComponentInChildren<Text>().text = FrenchQuestion;
                break;
        }

        // Story videos whose Order is not 1 play only their own event, with no callbacks, so this
        // path doesn't set VO_Over. All other videos, including every non-story one, get the
        // intro-then-selection chain.
        if (isStory && Videos.VideoManager.GetVideoData(isStory, videoIndex).Order != 1)
        {
            AkSoundEngine.PostEvent(VO_Selection(), this.gameObject);
        }
        else
        {
            uint playingID = AkSoundEngine.PostEvent(AK.EVENTS.PLAY_VO_VID_11, gameObject, (uint)AkCallbackType.AK_EndOfEvent, First_VO_Part_Ended, this);
            // PostEvent returns 0 when the event couldn't start. The per-video event is then
            // posted alone, so no callback chain runs.
            if (playingID == 0)
            {
                AkSoundEngine.PostEvent(VO_Selection(), this.gameObject);
            }
        }
    }

    /// <summary>
    /// Maps the video's hash to a voice event. The first story's listed hashes, the last
    /// second-story entry and any unlisted hash all give the random glitch event, which is also the
    /// starting value.
    /// </summary>
    uint VO_Selection()
    {
        uint eventID = AK.EVENTS.PLAY_VO_GLITCH_RDM;

        switch (Videos.VideoManager.GetVideoData(isStory, videoIndex).VideoHash)
        {
            //FIRST STORY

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

            //SECOND STORY

            case "101":
                eventID = AK.EVENTS.PLAY_VO_VID_34;
                break;
            case "102":
                eventID = AK.EVENTS.PLAY_VO_VID_32;
                break;
            case "103":
                eventID = AK.EVENTS.PLAY_VO_VID_27;
                break;
            case "104":
                eventID = AK.EVENTS.PLAY_VO_VID_29;
                break;
            case "105":
                eventID = AK.EVENTS.PLAY_VO_VID_20;
                break;
            case "106":
                eventID = AK.EVENTS.PLAY_VO_VID_19;
                break;
            case "107":
                eventID = AK.EVENTS.PLAY_VO_VID_35;
                break;
            case "108":
                eventID = AK.EVENTS.PLAY_VO_VID_16;
                break;
            case "109":
                eventID = AK.EVENTS.PLAY_VO_VID_44;
                break;
            case "110":
                eventID = AK.EVENTS.PLAY_VO_VID_14;
                break;
            case "111":
                eventID = AK.EVENTS.PLAY_VO_VID_28;
                break;
            case "112":
                eventID = AK.EVENTS.PLAY_VO_VID_12;
                break;
            case "113":
                eventID = AK.EVENTS.PLAY_VO_GLITCH_RDM;
                break;
        }

        return eventID;
    }
}
