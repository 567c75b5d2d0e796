// Stand-in for the Wwise sound engine and its Unity integration (plain stand-in, no audio):
// AkSoundEngine, AkCallbackType, AkCallbackManager.EventCallback, AkBankManager. PostEvent returns a
// new playing id (counting up from 1) and, when AK_EndOfEvent is asked for, calls the callback one
// frame later (through a hidden coroutine runner); RTPCs, switches, banks and the language are kept
// and readable through the stand-in getters.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public enum AkCallbackType : uint
{
    AK_EndOfEvent = 0x0001,
}

public static class AkCallbackManager
{
    public delegate void EventCallback(object in_cookie, AkCallbackType in_type, object in_info);
}

public static class AkSoundEngine
{
    public const uint AK_INVALID_PLAYING_ID = 0;

    static uint lastPlayingId;
    static readonly Dictionary<string, float> rtpcs = new Dictionary<string, float>();
    static readonly Dictionary<(string, GameObject), string> switches = new Dictionary<(string, GameObject), string>();
    static readonly HashSet<uint> banks = new HashSet<uint>();
    static string language = "English(US)";
    static AkCallbackRunner runner;

    /// <summary>Stand-in: the events posted so far (event id or name, game object), oldest first.</summary>
    public static List<(object Event, GameObject GameObject)> PostedEvents { get; } = new List<(object, GameObject)>();
    /// <summary>Stand-in: true between Suspend and WakeupFromSuspend.</summary>
    public static bool IsSuspended { get; private set; }

    public static uint PostEvent(uint eventId, GameObject gameObject) => Post(eventId, gameObject, 0, null, null);
    public static uint PostEvent(string eventName, GameObject gameObject) => Post(eventName, gameObject, 0, null, null);
    public static uint PostEvent(uint eventId, GameObject gameObject, uint flags, AkCallbackManager.EventCallback callback, object cookie)
        => Post(eventId, gameObject, flags, callback, cookie);
    public static uint PostEvent(string eventName, GameObject gameObject, uint flags, AkCallbackManager.EventCallback callback, object cookie)
        => Post(eventName, gameObject, flags, callback, cookie);

    static uint Post(object ev, GameObject gameObject, uint flags, AkCallbackManager.EventCallback callback, object cookie)
    {
        PostedEvents.Add((ev, gameObject));
        uint id = ++lastPlayingId;
        if (callback != null && (flags & (uint)AkCallbackType.AK_EndOfEvent) != 0)
        {
            if (!runner)
            {
                var host = new GameObject("AkCallbackRunner");
                Object.DontDestroyOnLoad(host);
                runner = host.AddComponent<AkCallbackRunner>();
            }
            runner.StartCoroutine(EndNextFrame(callback, cookie));
        }
        return id;
    }

    static IEnumerator EndNextFrame(AkCallbackManager.EventCallback callback, object cookie)
    {
        yield return null;
        callback(cookie, AkCallbackType.AK_EndOfEvent, null);
    }

    public static void SetRTPCValue(string name, float value) { rtpcs[name] = value; }
    /// <summary>Stand-in getter: the last value set for the RTPC, or 0.</summary>
    public static float GetRTPCValue(string name) => rtpcs.TryGetValue(name, out float v) ? v : 0f;

    public static void SetSwitch(string group, string state, GameObject gameObject) { switches[(group, gameObject)] = state; }
    public static void SetSwitch(uint group, uint state, GameObject gameObject) => SetSwitch(group.ToString(), state.ToString(), gameObject);
    /// <summary>Stand-in getter: the state last set for the switch group on the object (ids as decimal text), or null.</summary>
    public static string GetSwitch(string group, GameObject gameObject) => switches.TryGetValue((group, gameObject), out string s) ? s : null;

    public static void LoadBank(uint bankId, int memPoolId) { banks.Add(bankId); }

    public static void SetCurrentLanguage(string languageName) { language = languageName; }

    public static void StopAll() { }
    public static void Suspend(bool renderAnyway) { IsSuspended = true; }
    public static void WakeupFromSuspend() { IsSuspended = false; }
    public static void RenderAudio() { }
}

/// <summary>Hidden behaviour that runs the end-of-event callbacks.</summary>
public class AkCallbackRunner : MonoBehaviour { }

public static class AkBankManager
{
    static readonly HashSet<string> banks = new HashSet<string>();

    public static void LoadBank(string name, bool decodeBank, bool saveDecodedBank) { banks.Add(name); }
    public static void UnloadBank(string name) { banks.Remove(name); }
}
