// Stand-in for the Wwise sound engine and its Unity integration (plain stand-in, no audio):
// AkSoundEngine, AkCallbackType, AkCallbackManager.EventCallback, AkBankManager. PostEvent logs the
// event in PostedEvents, returns a new playing id (counting up from 1) and, when AK_EndOfEvent is
// asked for, calls the callback one frame later (through a hidden coroutine runner); RTPCs,
// switches and the language are kept and readable through the stand-in getters. Banks, suspending
// and rendering have no effect.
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
    /// <summary>Stand-in: an event posted (its id or name) and the object it was posted on.</summary>
    public sealed class PostedEvent
    {
        public object Event;
        public GameObject GameObject;
    }

    public const uint AK_INVALID_PLAYING_ID = 0;

    private static uint lastPlayingId;
    private static readonly Dictionary<string, float> rtpcs = new Dictionary<string, float>();
    private static readonly Dictionary<KeyValuePair<string, GameObject>, string> switches = new Dictionary<KeyValuePair<string, GameObject>, string>();
    private static AkCallbackRunner runner;
    private static string language;

    /// <summary>Stand-in: the events posted so far, oldest first.</summary>
    public static readonly List<PostedEvent> PostedEvents = new List<PostedEvent>();

    public static uint PostEvent(uint eventId, GameObject gameObject)
    {
        return Post(eventId, gameObject, 0, null, null);
    }

    public static uint PostEvent(string eventName, GameObject gameObject)
    {
        return Post(eventName, gameObject, 0, null, null);
    }

    public static uint PostEvent(uint eventId, GameObject gameObject, uint flags, AkCallbackManager.EventCallback callback, object cookie)
    {
        return Post(eventId, gameObject, flags, callback, cookie);
    }

    public static uint PostEvent(string eventName, GameObject gameObject, uint flags, AkCallbackManager.EventCallback callback, object cookie)
    {
        return Post(eventName, gameObject, flags, callback, cookie);
    }

    private static uint Post(object ev, GameObject gameObject, uint flags, AkCallbackManager.EventCallback callback, object cookie)
    {
        PostedEvents.Add(new PostedEvent { Event = ev, GameObject = gameObject });
        uint id = ++lastPlayingId;
        if (callback != null && (flags & (uint)AkCallbackType.AK_EndOfEvent) != 0)
        {
            if (!runner)
            {
                GameObject host = new GameObject("AkCallbackRunner");
                Object.DontDestroyOnLoad(host);
                runner = host.AddComponent<AkCallbackRunner>();
            }
            runner.StartCoroutine(EndNextFrame(callback, cookie));
        }
        return id;
    }

    private static IEnumerator EndNextFrame(AkCallbackManager.EventCallback callback, object cookie)
    {
        yield return null;
        callback(cookie, AkCallbackType.AK_EndOfEvent, null);
    }

    public static void SetRTPCValue(string name, float value)
    {
        rtpcs[name] = value;
    }

    /// <summary>Stand-in getter: the last value set for the RTPC, or 0.</summary>
    public static float GetRTPCValue(string name)
    {
        float value;
        return rtpcs.TryGetValue(name, out value) ? value : 0f;
    }

    public static void SetSwitch(string group, string state, GameObject gameObject)
    {
        switches[new KeyValuePair<string, GameObject>(group, gameObject)] = state;
    }

    public static void SetSwitch(uint group, uint state, GameObject gameObject)
    {
        SetSwitch(group.ToString(), state.ToString(), gameObject);
    }

    /// <summary>Stand-in getter: the state last set for the switch group on the object (ids as decimal text), or null.</summary>
    public static string GetSwitch(string group, GameObject gameObject)
    {
        string state;
        return switches.TryGetValue(new KeyValuePair<string, GameObject>(group, gameObject), out state) ? state : null;
    }

    public static void LoadBank(uint bankId, int memPoolId) { }

    public static void SetCurrentLanguage(string languageName)
    {
        language = languageName;
    }

    /// <summary>Stand-in getter: the language last set, or null.</summary>
    public static string GetCurrentLanguage()
    {
        return language;
    }

    public static void StopAll() { }

    public static void Suspend(bool renderAnyway) { }

    public static void WakeupFromSuspend() { }

    public static void RenderAudio() { }
}

/// <summary>Hidden behaviour that runs the end-of-event callbacks.</summary>
public class AkCallbackRunner : MonoBehaviour { }

public static class AkBankManager
{
    public static void LoadBank(string name, bool decodeBank, bool saveDecodedBank) { }

    public static void UnloadBank(string name) { }
}
