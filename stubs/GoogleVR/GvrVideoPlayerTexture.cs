// Stand-in for the Google VR SDK video player (plain stand-in of the device, no decoding):
// ReInitializeVideo with a videoURL makes it Ready; Play() then advances CurrentPosition (ms) with
// the frame time until DurationSeconds (stand-in, host-settable) is reached, and the state is Ended.
using UnityEngine;

public class GvrVideoPlayerTexture : MonoBehaviour
{
    public enum VideoPlayerState { Idle, Preparing, Buffering, Ready, Ended }
    public enum VideoType { Dash, HLS, Other }
    public enum VideoResolution { Lowest, Highest }

    public string videoURL;
    public VideoType videoType;
    public int bufferSize;
    public bool adjustAspectRatio;
    public VideoResolution initialResolution = VideoResolution.Highest;
    /// <summary>Stand-in: how long every video lasts.</summary>
    public float DurationSeconds = 3f;

    bool playing;

    public VideoPlayerState PlayerState { get; private set; } = VideoPlayerState.Idle;
    public long CurrentPosition { get; set; }

    public void ReInitializeVideo()
    {
        playing = false;
        CurrentPosition = 0;
        PlayerState = string.IsNullOrEmpty(videoURL) ? VideoPlayerState.Idle : VideoPlayerState.Ready;
    }

    /// <summary>False when no video has been initialized.</summary>
    public bool Play()
    {
        if (PlayerState == VideoPlayerState.Idle) return false;
        if (PlayerState == VideoPlayerState.Ended) CurrentPosition = 0;
        PlayerState = VideoPlayerState.Ready;
        playing = true;
        return true;
    }

    public void Pause() { playing = false; }

    public void CleanupVideo()
    {
        playing = false;
        CurrentPosition = 0;
        PlayerState = VideoPlayerState.Idle;
    }

    void Update()
    {
        if (!playing) return;
        long duration = (long)(DurationSeconds * 1000f);
        CurrentPosition = System.Math.Min(duration, CurrentPosition + (long)(Time.deltaTime * 1000f));
        if (CurrentPosition >= duration)
        {
            playing = false;
            PlayerState = VideoPlayerState.Ended;
        }
    }
}
