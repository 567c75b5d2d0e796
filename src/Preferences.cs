using System;
using UnityEngine;
using Lifeline.GameRequests.Models;
using Newtonsoft.Json;

/// <summary>
/// The player's stored settings and progress, kept in PlayerPrefs. Setters do not save; callers
/// call PlayerPrefs.Save when the value must survive at once.
/// </summary>
public static class Preferences
{
    private const string PLAYER_NAME = "PlayerName";
    private const string PLAYER_ID = "PlayerID";
    private const string LANGUAGE = "Language";
    private const string RANDOM_SEED = "RandomSeed";
    private const string RANDOMIZE_SEED = "RandomizeSeed";
    private const string KARMA_POINTS = "KarmaPoints";
    private const string LAST_PLAYED_LEVEL = "LastPlayedLevel";
    private const string LAST_LEVEL_UNLOCKED = "LastLevelUnlocked";
    private const string MY_USER = "MyUser";
    private const string FINISHED_TUTORIAL = "HasFinishedTutorial";
    private const string BEST_TIME = "BestTime_";
    private const string AUDIO_PLAYED = "AudioPlayed_";
    private const string SFX_VOLUME = "SFXVolume";
    private const string MUSIC_VOLUME = "MusicVolume";
    private const string VO_VOLUME = "VOVolume";

    /// <summary>
    /// Defaults to "Player", which Startup treats as a default name.
    /// </summary>
    public static string PlayerName
    {
        get { return PlayerPrefs.GetString(PLAYER_NAME, "Player"); }
        set { PlayerPrefs.SetString(PLAYER_NAME, value); }
    }

    /// <summary>
    /// This install's user id (room name when matchmaking, user id at the backend). Generated and
    /// saved on first read.
    /// </summary>
    public static string PlayerID
    {
        get
        {
            string id = PlayerPrefs.GetString(PLAYER_ID, string.Empty);
            if (string.IsNullOrEmpty(id))
            {
                id = Guid.NewGuid().ToString("N");
                PlayerPrefs.SetString(PLAYER_ID, id);
                PlayerPrefs.Save();
            }
            return id;
        }
    }

    /// <summary>
    /// I2 language name; empty until Constants.InitializeLanguage picks one.
    /// </summary>
    public static string Language
    {
        get { return PlayerPrefs.GetString(LANGUAGE, string.Empty); }
        set { PlayerPrefs.SetString(LANGUAGE, value); }
    }

    /// <summary>
    /// Seed for the level's puzzles; kept as text since PlayerPrefs has no long.
    /// </summary>
    public static long RandomSeed
    {
        get
        {
            long seed;
            return long.TryParse(PlayerPrefs.GetString(RANDOM_SEED, "0"), out seed) ? seed : 0;
        }
        set { PlayerPrefs.SetString(RANDOM_SEED, value.ToString()); }
    }

    /// <summary>
    /// On by default: Startup draws a new seed on each launch.
    /// </summary>
    public static bool RandomizeSeed
    {
        get { return PlayerPrefs.GetInt(RANDOMIZE_SEED, 1) != 0; }
    }

    public static int KarmaPoints
    {
        get { return PlayerPrefs.GetInt(KARMA_POINTS, 0); }
    }

    /// <summary>
    /// The LevelSelection value of the last map played, -1 before the first one. An int, since
    /// NetworkManager reads it back from the room as int.
    /// </summary>
    public static int LastPlayedLevel
    {
        get { return PlayerPrefs.GetInt(LAST_PLAYED_LEVEL, -1); }
        set { PlayerPrefs.SetInt(LAST_PLAYED_LEVEL, value); }
    }

    /// <summary>
    /// Story levels 0..LastLevelUnlocked can be played.
    /// </summary>
    public static int LastLevelUnlocked
    {
        get { return PlayerPrefs.GetInt(LAST_LEVEL_UNLOCKED, 0); }
        set { PlayerPrefs.SetInt(LAST_LEVEL_UNLOCKED, value); }
    }

    /// <summary>
    /// The backend's record of this player, stored as JSON. Until the backend has sent one it is
    /// this install's id and name with empty ban lists.
    /// </summary>
    public static LockedInUser MyUser
    {
        get
        {
            string json = PlayerPrefs.GetString(MY_USER, string.Empty);
            if (string.IsNullOrEmpty(json))
            {
                return new LockedInUser { UserHash = PlayerID, UserName = PlayerName };
            }
            return JsonConvert.DeserializeObject<LockedInUser>(json);
        }
        set { PlayerPrefs.SetString(MY_USER, value == null ? string.Empty : JsonConvert.SerializeObject(value)); }
    }

    public static bool GetHasFinishedTutorial()
    {
        return PlayerPrefs.GetInt(FINISHED_TUTORIAL, 0) != 0;
    }

    public static void SetHasFinishedTutorial(bool finished)
    {
        PlayerPrefs.SetInt(FINISHED_TUTORIAL, finished ? 1 : 0);
    }

    /// <summary>
    /// Best time in seconds for a story level, or null if it was never finished.
    /// </summary>
    public static float? GetBestTimeForLevel(int level)
    {
        string key = BEST_TIME + level;
        if (!PlayerPrefs.HasKey(key))
        {
            return null;
        }
        return PlayerPrefs.GetFloat(key);
    }

    /// <summary>
    /// Keeps the time only when it beats the stored one.
    /// </summary>
    public static void SetBestTimeForLevel(int level, float time)
    {
        float? best = GetBestTimeForLevel(level);
        if (!best.HasValue || time < best.Value)
        {
            PlayerPrefs.SetFloat(BEST_TIME + level, time);
        }
    }

    /// <summary>
    /// Whether a play-once voice-over event has already been heard.
    /// </summary>
    public static bool GetAudioHasPlayed(string eventName)
    {
        return PlayerPrefs.GetInt(AUDIO_PLAYED + eventName, 0) != 0;
    }

    public static void SetAudioHasPlayed(string eventName, bool played)
    {
        PlayerPrefs.SetInt(AUDIO_PLAYED + eventName, played ? 1 : 0);
    }

    /// <summary>
    /// Volumes run 0..1, 1 by default.
    /// </summary>
    public static float SFXVolume
    {
        get { return PlayerPrefs.GetFloat(SFX_VOLUME, 1f); }
    }

    public static float MusicVolume
    {
        get { return PlayerPrefs.GetFloat(MUSIC_VOLUME, 1f); }
    }

    public static float VOVolume
    {
        get { return PlayerPrefs.GetFloat(VO_VOLUME, 1f); }
    }
}
