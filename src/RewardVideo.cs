using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using Lifeline.GameRequests.Models;
using Videos;

public class RewardVideo : SpherePanel
{
    public GvrVideoPlayerTexture VPT_sphere;                                   // 360 Video player
    public GvrVideoPlayerTexture VPT_screen;                                   // 2D Video Player
    public GameObject VideoScreen;                                      // Contains the video screens

    private bool done = false;

    private bool hasCalledVideoEnd = false;
    private bool hasAudioStarted = false;

    private int videoIndex = 0;
    private int lastVideoIndex = 0;
    
    private GameObject VPT_sphere_GO;
    private GameObject VPT_screen_GO;
    private GvrVideoPlayerTexture GVPT;
    [HideInInspector]
    public bool isStory = true;


    private void Start()
    {
        VPT_sphere_GO = VPT_sphere.gameObject;
        VPT_screen_GO = VPT_screen.gameObject;
    }

    GvrVideoPlayerTexture GetRightVideoPlayer()
    {
        if(Singleton<GameManager>.Instance.currentLevelIndex == LevelIndex.level_11)
            return VPT_screen;
        else
            return VPT_sphere;
    }

    public void Init()
    {
        Logger.Log("INFO - Initialising Reward Video", Logger.LogMessageType.Normal);
        if(!VPT_sphere)
        {
            VPT_sphere_GO.AddComponent<GvrVideoPlayerTexture>();
            VPT_sphere = VPT_sphere_GO.GetComponent<GvrVideoPlayerTexture>();
        }
        if(!VPT_screen)
        {
            VPT_screen_GO.AddComponent<GvrVideoPlayerTexture>();
            VPT_screen = VPT_screen_GO.GetComponent<GvrVideoPlayerTexture>();
        }
        if(Singleton<GameManager>.Instance.currentLevelIndex == LevelIndex.level_11)
        {
            VideoScreen.SetActive(true);
        }
        else
        {
            VideoScreen.SetActive(false);
        }

        hasCalledVideoEnd = false;
        hasAudioStarted = false;
    }


    private void Update()
    {
        if (GVPT == null)
            return;

        if (GVPT.PlayerState == GvrVideoPlayerTexture.VideoPlayerState.Ready
            && !hasAudioStarted
            && GVPT.CurrentPosition > 0)
        {
            AkSoundEngine.PostEvent(VO_Selection(), gameObject);
            hasAudioStarted = true;
        }

        else if (GVPT.PlayerState == GvrVideoPlayerTexture.VideoPlayerState.Ended && done)
        {
            Logger.Log("VIDEO ENDED", Logger.LogMessageType.Normal);
            GVPT.Pause();
            GVPT.CurrentPosition = 0;
            done = false;
            OnVideoEnded();
            return;
        }

        if (done)
            return;
    }


    public override void Show()
    {
        done = false;

        Init();
        RotateVideo();
        ControllerLogic.Instance.SetControllerVisible(false, false);

        // Disable puzzle manager from parsing input
        GameObject puzzleManager = GameObject.Find("PuzzleManager");
        if (puzzleManager != null)
        {         
            puzzleManager.gameObject.SetActive(false);
        }

        GVPT = GetRightVideoPlayer();
        if (GVPT)
        {
            if(isStory)
                videoIndex = (int)Singleton<GameManager>.Instance.currentLevelIndex;
            // Get the last video played if there was anys
            else
            {
                if (PlayerPrefs.HasKey("LastFailureVideoPlayed"))
                {
                    lastVideoIndex = PlayerPrefs.GetInt("LastFailureVideoPlayed");
                    if (lastVideoIndex >= VideoManager.Failure_videos.Count)
                    {
                        videoIndex = 0;
                        lastVideoIndex = 1;
                    } else
                    {
                        videoIndex = lastVideoIndex++;
                    }
                        
                }
                else
                {
                    videoIndex = 0;
                    lastVideoIndex = 1;
                }
            }
            
            GVPT.videoURL = GenerateLocalURL(VideoSelection());
            GVPT.videoType = GvrVideoPlayerTexture.VideoType.Other;
            GVPT.bufferSize = 3;
            GVPT.adjustAspectRatio = true;
            GVPT.initialResolution = GvrVideoPlayerTexture.VideoResolution.Highest;
            GVPT.ReInitializeVideo();
        }

        StaticCoroutine.DoCoroutine(DelayedPlayback());
    }

    string VideoSelection()
    {
        if (isStory)
            return GetLocalVideoName(VideoManager.GetVideoData(true, videoIndex).VideoHash);
        else
            return GetLocalVideoName(VideoManager.GetVideoData(false, videoIndex).VideoHash);
    }

    string GenerateLocalURL(string videoName)
    {
#if (!UNITY_EDITOR)
		return "jar:file://" + Application.dataPath + "!/assets/Videos/" + videoName;
#else
        return Application.streamingAssetsPath + "/Videos/" + videoName;
#endif
    }

    string GetLocalVideoName(string videoID)
    {
        string result = "pev_name";
        switch(videoID)
        {
            case "001":
                result = "MEM_Crib_Mom_Dad.mp4";
                break;
            case "002":
                result = "MEM_Class_Bullies_Girl.mp4";
                break;
            case "003":
                result = "MEM_Class_Teacher.mp4";
                break;
            case "004":
                result = "MEM_Garage_Got_It.mp4";
                break;
            case "005":
                result = "MEM_Lab_Birth.mp4";
                break;
            case "006":
                result = "MEM_Lab_Rorschach_Sun.mp4";
                break;
            case "007":
                result = "MEM_Lab_Lonely.mp4";
                break;
            case "008":
                result = "MEM_Lab_Rorschach_Hope.mp4";
                break;
            case "009":
                result = "MEM_Lab_Escape.mp4";
                break;
            case "010":
                result = "MEM_Garage_Timelapse.mp4";
                break;
            case "011":
                result = "End_Game_Video.mp4";
                break;
            case "101":
                result = "AFF_How_Could_Avery.mp4";
                break;
            case "102":
                result = "AFF_Beautiful_Blake.mp4";
                break;
            case "103":
                result = "AFF_How_Could_Casey.mp4";
                break;
            case "104":
                result = "Aff_How_Could_Dana.mp4";
                break;
            case "105":
                result = "AFF_Beautiful_Ellis.mp4";
                break;
            case "106":
                result = "AFF_Love_Avery.mp4";
                break;
            case "107":
                result = "AFF_How_Could_Ellis.mp4";
                break;
            case "108":
                result = "AFF_Love_Finley.mp4";
                break;
            case "109":
                result = "SONG_Twinkle_Blake.mp4";
                break;
            case "110":
                result = "AFF_Miss_Dana.mp4";
                break;
            case "111":
                result = "SONG_Spider_Gale.mp4";
                break;
            case "112":
                result = "SONG_Bday_Harper.mp4";
                break;         
        }

        return result;
    }

    void RotateVideo()
    {
        // Cancelling out Camera's x and z axis
        Vector3 playerForward = Camera.main.transform.forward;
        playerForward.y = 0;
        playerForward.Normalize();

        Quaternion playerRotation = Quaternion.LookRotation(-playerForward, Vector3.up);
        gameObject.transform.rotation = playerRotation;
    }

    public void OnVideoEnded()
    {
        GetRightVideoPlayer().CleanupVideo();

        Destroy(VPT_sphere);
        Destroy(VPT_screen);
        ControllerLogic.Instance.SetControllerVisible(true, true);

        // Resume Game music
        Singleton<SoundManager>.Instance.StartMusic(true);

        if (!isStory)
            PlayerPrefs.SetInt("LastFailureVideoPlayed", lastVideoIndex++);

        StartCoroutine(BackToMenu());
    }

    // Play the video after a short delay
    IEnumerator DelayedPlayback()
    {
        yield return new WaitForSeconds(2);
        Singleton<SoundManager>.Instance.StopAllSound();
        bool success = GetRightVideoPlayer().Play();
        done = true;
        if(!success)
        {
            Logger.Log("Playback failed, continuing", Logger.LogMessageType.Normal);
            OnVideoEnded();
        }

    }

    uint VO_Selection()
    {
        uint key = AK.EVENTS.PLAY_VO_VID_60;
        string vID = VideoManager.GetVideoData(isStory, videoIndex).VideoHash;
        switch (vID)
        {
            case "001":
                key = AK.EVENTS.PLAY_MEM_CRIB_MOM_DAD;
                break;
            case "002":
                key = AK.EVENTS.PLAY_MEM_CLASS_BULLIES_GIRL;
                break;
            case "003":
                key = AK.EVENTS.PLAY_MEM_CLASS_TEACHER;
                break;
            case "004":
                key = AK.EVENTS.PLAY_MEM_GARAGE_GOT_IT;
                break;
            case "005":
                key = AK.EVENTS.PLAY_MEM_LAB_BIRTH;
                break;
            case "006":
                key = AK.EVENTS.PLAY_MEM_LAB_RORSCHACH_SUN;
                break;
            case "007":
                key = AK.EVENTS.PLAY_MEM_LAB_LONELY;
                break;
            case "008":
                key = AK.EVENTS.PLAY_MEM_RORSCHACH_HOPE;
                break;
            case "009":
                key = AK.EVENTS.PLAY_MEM_LAB_ESCAPE;
                break;
            case "010":
                key = AK.EVENTS.PLAY_MEM_GARAGE_TIMELAPSE;
                break;
            case "011":
                key = AK.EVENTS.VID2D_ENDING;
                break;
            case "101":
                key = AK.EVENTS.PLAY_AFF_HOW_COULD_DENYA;
                break;
            case "102":
                key = AK.EVENTS.PLAY_AFF_BEAUTIFUL_JONATHAN;
                break;
            case "103":
                key = AK.EVENTS.PLAY_AFF_HOW_COULD_KAREN;
                break;
            case "104":
                key = AK.EVENTS.PLAY_AFF_HOW_COULD_LIDIA;
                break;
            case "105":
                key = AK.EVENTS.PLAY_AFF_BEAUTIFUL_PENELOPE;
                break;
            case "106":
                key = AK.EVENTS.PLAY_AFF_LOVE_DENYA;
                break;
            case "107":
                key = AK.EVENTS.PLAY_AFF_HOW_COULD_PENELOPE;
                break;
            case "108":
                key = AK.EVENTS.PLAY_AFF_LOVE_JORDAN;
                break;
            case "109":
                key = AK.EVENTS.PLAY_SONG_TWINKLE_JONATHAN;
                break;
            case "110":
                key = AK.EVENTS.PLAY_AFF_MISS_LIDIA;
                break;
            case "111":
                key = AK.EVENTS.PLAY_SONG_SPIDER_SEBREE;
                break;
            case "112":
                key = AK.EVENTS.PLAY_SONG_MEGAN;
                break;
        }

        return key;
    }

    IEnumerator BackToMenu()
    {
        yield return new WaitForSeconds(2);
        
        // Capture this game state
        Singleton<GameState.LockedInStates.GameFlowManager>.Instance.GetCurrentStateAs<GameState.LockedInStates.VideoState>().OnVideoEnded(videoIndex);
        }
}
