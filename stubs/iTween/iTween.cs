// Stand-in for iTween (small working replacement of the tween library): each tween is an iTween
// component added to the target and stepped in its Update; the pose follows a linear curve (every
// EaseType), the end pose is exact, punches return to the start pose. A new tween of the same kind
// (move, rotate, scale, punch position, punch rotation) replaces a running one on that object.
// Hashtable keys are case-insensitive; numbers may be int, float or double. "oncomplete" is sent
// (SendMessage) to the target, or to "oncompletetarget", with "oncompleteparams".
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { linear, easeInBounce }

    enum Kind { MoveTo, MoveAdd, RotateTo, RotateAdd, ScaleTo, PunchPosition, PunchRotation }

    Kind kind;
    Hashtable args;
    string tweenName, onComplete;
    GameObject onCompleteTarget;
    object onCompleteParams;
    float duration, elapsed;
    bool local, begun, stopped;
    Vector3 from, to, amount;
    Quaternion startRotation;

    public static Hashtable Hash(params object[] keysAndValues)
    {
        if (keysAndValues.Length % 2 != 0) throw new ArgumentException("iTween.Hash needs key/value pairs");
        var hash = new Hashtable();
        for (int i = 0; i < keysAndValues.Length; i += 2) hash[keysAndValues[i]] = keysAndValues[i + 1];
        return hash;
    }

    public static void MoveTo(GameObject target, Vector3 position, float time) => MoveTo(target, Hash("position", position, "time", time));
    public static void MoveTo(GameObject target, Hashtable args) => Launch(target, Kind.MoveTo, args);
    public static void MoveAdd(GameObject target, Vector3 amount, float time) => Launch(target, Kind.MoveAdd, Hash("amount", amount, "time", time));
    public static void RotateTo(GameObject target, Vector3 rotation, float time) => RotateTo(target, Hash("rotation", rotation, "time", time));
    public static void RotateTo(GameObject target, Hashtable args) => Launch(target, Kind.RotateTo, args);
    public static void RotateAdd(GameObject target, Hashtable args) => Launch(target, Kind.RotateAdd, args);
    /// <summary>Amount in full turns (0.25 = 90 degrees), in the object's own axes.</summary>
    public static void RotateBy(GameObject target, Vector3 amount, float time) => Launch(target, Kind.RotateAdd, Hash("amount", amount * 360f, "time", time));
    public static void ScaleTo(GameObject target, Hashtable args) => Launch(target, Kind.ScaleTo, args);
    public static void PunchPosition(GameObject target, Vector3 amount, float time) => PunchPosition(target, Hash("amount", amount, "time", time));
    public static void PunchPosition(GameObject target, Hashtable args) => Launch(target, Kind.PunchPosition, args);
    public static void PunchRotation(GameObject target, Vector3 amount, float time) => Launch(target, Kind.PunchRotation, Hash("amount", amount, "time", time));

    /// <summary>Stops the tweens named <paramref name="name"/> ("name" key) on the target where they are.</summary>
    public static void StopByName(GameObject target, string name)
    {
        foreach (var tween in target.GetComponents<iTween>())
            if (tween.tweenName == name) tween.Stop();
    }

    static void Launch(GameObject target, Kind kind, Hashtable input)
    {
        var args = new Hashtable(StringComparer.OrdinalIgnoreCase);
        foreach (DictionaryEntry entry in input) args[entry.Key.ToString()] = entry.Value;

        foreach (var running in target.GetComponents<iTween>())
            if (Group(running.kind) == Group(kind)) running.Stop();

        var tween = target.AddComponent<iTween>();
        tween.kind = kind;
        tween.args = args;
        tween.tweenName = args["name"] as string;
        tween.duration = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
        tween.local = args.ContainsKey("islocal") && Convert.ToBoolean(args["islocal"]);
        tween.onComplete = args["oncomplete"] as string;
        tween.onCompleteTarget = args["oncompletetarget"] as GameObject;
        tween.onCompleteParams = args["oncompleteparams"];
    }

    static int Group(Kind kind) => kind == Kind.MoveAdd ? (int)Kind.MoveTo : kind == Kind.RotateAdd ? (int)Kind.RotateTo : (int)kind;

    /// <summary>The value under <paramref name="key"/> (or <paramref name="current"/>), with "x", "y", "z" overriding single axes.</summary>
    Vector3 Axes(string key, Vector3 current)
    {
        Vector3 v = args.ContainsKey(key) ? (Vector3)args[key] : current;
        if (args.ContainsKey("x")) v.x = Convert.ToSingle(args["x"]);
        if (args.ContainsKey("y")) v.y = Convert.ToSingle(args["y"]);
        if (args.ContainsKey("z")) v.z = Convert.ToSingle(args["z"]);
        return v;
    }

    void Stop()
    {
        stopped = true;
        Destroy(this);
    }

    void Begin()
    {
        Transform t = transform;
        amount = Axes("amount", Vector3.zero);
        switch (kind)
        {
            case Kind.MoveTo: from = local ? t.localPosition : t.position; to = Axes("position", from); break;
            case Kind.MoveAdd: local = false; from = t.position; to = from + t.rotation * amount; break;
            case Kind.RotateTo: from = local ? t.localEulerAngles : t.eulerAngles; to = Axes("rotation", from); break;
            case Kind.ScaleTo: from = t.localScale; to = Axes("scale", from); break;
            case Kind.PunchPosition: from = t.localPosition; break;
            default: startRotation = t.localRotation; break;
        }
    }

    static float Angle(float a, float b, float t) => a + (((b - a) % 360f + 540f) % 360f - 180f) * t;

    /// <summary>A decaying shake that starts and ends at 0.</summary>
    static float Punch(float t) => Mathf.Sin(t * Mathf.PI * 4f) * (1f - t);

    void Apply(float t)
    {
        Transform tr = transform;
        switch (kind)
        {
            case Kind.MoveTo:
            case Kind.MoveAdd:
                Vector3 p = t >= 1f ? to : from + (to - from) * t;
                if (local) tr.localPosition = p; else tr.position = p;
                break;
            case Kind.RotateTo:
                Quaternion q = Quaternion.Euler(t >= 1f ? to : new Vector3(Angle(from.x, to.x, t), Angle(from.y, to.y, t), Angle(from.z, to.z, t)));
                if (local) tr.localRotation = q; else tr.rotation = q;
                break;
            case Kind.RotateAdd: tr.localRotation = startRotation * Quaternion.Euler(amount * Mathf.Min(t, 1f)); break;
            case Kind.ScaleTo: tr.localScale = t >= 1f ? to : from + (to - from) * t; break;
            case Kind.PunchPosition: tr.localPosition = t >= 1f ? from : from + (tr.localRotation * amount) * Punch(t); break;
            case Kind.PunchRotation: tr.localRotation = t >= 1f ? startRotation : startRotation * Quaternion.Euler(amount * Punch(t)); break;
        }
    }

    void Update()
    {
        if (stopped || args == null) return;
        if (!begun) { begun = true; Begin(); }
        elapsed += Time.deltaTime;
        float t = duration <= 0f ? 1f : Mathf.Clamp01(elapsed / duration);
        Apply(t);
        if (t < 1f) return;
        Stop();
        if (string.IsNullOrEmpty(onComplete)) return;
        GameObject receiver = onCompleteTarget ? onCompleteTarget : gameObject;
        receiver.SendMessage(onComplete, onCompleteParams, SendMessageOptions.DontRequireReceiver);
    }
}
