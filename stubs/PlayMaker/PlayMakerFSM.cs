// Stand-in for PlayMaker (plain FSM runtime): the PlayMakerFSM component and PlayMakerGUI.
// See Fsm.cs for the stand-in API that builds an FSM in code.
using System.Collections.Generic;
using HutongGames.PlayMaker;
using UnityEngine;

public class PlayMakerFSM : MonoBehaviour
{
    static readonly List<PlayMakerFSM> active = new List<PlayMakerFSM>();

    Fsm fsm;

    public Fsm Fsm
    {
        get
        {
            // A copy made by Instantiate still points at the original's Fsm: it gets its own copy.
            if (fsm == null) fsm = new Fsm { Owner = this };
            else if (!ReferenceEquals(fsm.Owner, this)) fsm = fsm.CopyFor(this);
            return fsm;
        }
    }

    public FsmVariables FsmVariables => Fsm.Variables;
    public string ActiveStateName => Fsm.ActiveStateName;

    void OnEnable() { if (!active.Contains(this)) active.Add(this); }
    void OnDisable() { active.Remove(this); }
    void OnDestroy() { active.Remove(this); }
    void Start() { Fsm.Start(); }
    void Update() { Fsm.Update(); }

    public void SendEvent(string eventName) { Fsm.Event(eventName); }

    /// <summary>Sends the event to every enabled FSM of an active GameObject, in the order they were enabled.</summary>
    public static void BroadcastEvent(string eventName)
    {
        foreach (var target in active.FindAll(f => f)) target.SendEvent(eventName);
    }
}

public static class PlayMakerGUI
{
    public static bool EnableStateLabels { get; set; } = true;
}
