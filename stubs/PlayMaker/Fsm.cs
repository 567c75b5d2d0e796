// Stand-in for PlayMaker (plain FSM runtime): Fsm, FsmState, FsmStateAction, FsmEvent, FsmEventData.
//
// Building an FSM in code (stand-in API; the FSM graphs are engine assets):
//   var pm = go.AddComponent<PlayMakerFSM>();
//   pm.Fsm.AddState("Idle");                                  // the first state added is the start state
//   pm.Fsm.AddState("Check", new MyAction { ... }, new Other());
//   pm.Fsm.AddTransition("Idle", "OnClick", "Check");         // event name -> target state
//   pm.Fsm.AddTransition("Check", FsmEvent.Finished.Name, "Idle");
//   pm.Fsm.AddGlobalTransition("LevelFailed", "Idle");        // taken from any state
//   pm.FsmVariables.Add(new FsmBool("IsSpawnPoint") { Value = true });
//   pm.Fsm.StartState = "Idle";                               // optional
// A copy made by Instantiate gets its own copy of the graph, the variables and the actions (FsmGameObject
// values still name the original objects).
// The component's Start (or pm.Fsm.Start()) enters the start state. SendEvent follows the active
// state's transition: OnExit of its actions, then OnEnter of the new state's actions; unfinished
// actions get OnUpdate each frame; when every action of the state has finished, FINISHED is sent.
// An event sent while the FSM is inside an action callback is taken once that callback returns
// (the rest of the state's actions are skipped).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    public class FsmEventData
    {
        public bool BoolData;
        public int IntData;
        public string StringData;
    }

    public class FsmEvent
    {
        public static readonly FsmEvent Finished = new FsmEvent("FINISHED");
        public string Name { get; private set; }
        public FsmEvent(string name) { Name = name; }
    }

    public class FsmState
    {
        public string Name { get; private set; }
        public Fsm Fsm { get; private set; }
        public List<FsmStateAction> Actions { get; } = new List<FsmStateAction>();
        /// <summary>Event name -> target state name.</summary>
        public Dictionary<string, string> Transitions { get; } = new Dictionary<string, string>();

        public FsmState(Fsm fsm, string name) { Fsm = fsm; Name = name; }
    }

    public class FsmStateAction
    {
        public Fsm Fsm { get; internal set; }
        public FsmState State { get; internal set; }
        public GameObject Owner => Fsm?.GameObject;
        public bool Finished { get; internal set; }
        public bool Enabled { get; set; } = true;

        public virtual void Reset() { }
        public virtual void OnEnter() { }
        public virtual void OnUpdate() { }
        public virtual void OnExit() { }

        public void Finish() { Finished = true; }

        /// <summary>A copy whose FSM-variable fields point at <paramref name="map"/>'s copies (other variables are copied).</summary>
        internal FsmStateAction CopyWith(Dictionary<object, object> map)
        {
            var copy = (FsmStateAction)MemberwiseClone();
            for (Type t = GetType(); t != typeof(FsmStateAction); t = t.BaseType)
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = field.GetValue(this);
                    if (value is NamedVariable || value is FsmOwnerDefault)
                        field.SetValue(copy, map.TryGetValue(value, out object mapped) ? mapped : Fsm.CopyOf(value));
                }
            return copy;
        }
    }

    public class Fsm
    {
        public static FsmEventData EventData { get; set; } = new FsmEventData();

        readonly List<FsmState> states = new List<FsmState>();
        readonly Dictionary<string, string> globalTransitions = new Dictionary<string, string>();
        bool busy;
        FsmState pending;

        public string Name { get; set; } = "FSM";
        public MonoBehaviour Owner { get; set; }
        public GameObject GameObject => Owner ? Owner.gameObject : null;
        public FsmVariables Variables { get; set; } = new FsmVariables();
        public IList<FsmState> States => states;
        public string StartState { get; set; }
        public bool Started { get; private set; }
        public FsmState ActiveState { get; private set; }
        public string ActiveStateName => ActiveState?.Name ?? "";

        public FsmState AddState(string name, params FsmStateAction[] actions)
        {
            var state = new FsmState(this, name);
            foreach (var action in actions)
            {
                action.Fsm = this;
                action.State = state;
                state.Actions.Add(action);
            }
            states.Add(state);
            if (StartState == null) StartState = name;
            return state;
        }

        public void AddTransition(string fromState, string eventName, string toState)
        {
            GetState(fromState).Transitions[eventName] = toState;
        }

        public void AddGlobalTransition(string eventName, string toState) { globalTransitions[eventName] = toState; }

        public FsmState GetState(string name)
        {
            return states.Find(s => s.Name == name) ?? throw new ArgumentException("No FSM state " + name);
        }

        internal static object CopyOf(object variable) => typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(variable, null);

        /// <summary>A fresh (not started) copy of the graph and variables for an instantiated component.</summary>
        internal Fsm CopyFor(MonoBehaviour owner)
        {
            var copy = new Fsm { Owner = owner, Name = Name, StartState = StartState };
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            foreach (var variable in Variables.All) map[variable] = copy.Variables.Add((NamedVariable)CopyOf(variable));
            foreach (var state in states)
            {
                var s = copy.AddState(state.Name, state.Actions.ConvertAll(a => a.CopyWith(map)).ToArray());
                foreach (var t in state.Transitions) s.Transitions[t.Key] = t.Value;
            }
            foreach (var t in globalTransitions) copy.globalTransitions[t.Key] = t.Value;
            return copy;
        }

        /// <summary>Enters the start state once.</summary>
        public void Start()
        {
            if (Started) return;
            Started = true;
            if (StartState != null) Enter(GetState(StartState));
        }

        public GameObject GetOwnerDefaultTarget(FsmOwnerDefault ownerDefault)
        {
            if (ownerDefault == null || ownerDefault.OwnerOption == OwnerDefaultOption.UseOwner) return GameObject;
            return ownerDefault.GameObject?.Value;
        }

        public void Event(FsmEvent fsmEvent) { if (fsmEvent != null) Event(fsmEvent.Name); }

        public void Event(string eventName)
        {
            FsmState target = Target(eventName);
            if (target == null) return;
            if (busy) pending ??= target;
            else Enter(target);
        }

        FsmState Target(string eventName)
        {
            if (!Started || eventName == null) return null;
            string name = null;
            if (ActiveState == null || !ActiveState.Transitions.TryGetValue(eventName, out name))
                globalTransitions.TryGetValue(eventName, out name);
            return name == null ? null : GetState(name);
        }

        bool AllFinished(FsmState state) => state.Actions.TrueForAll(a => a.Finished || !a.Enabled);

        void Enter(FsmState state)
        {
            busy = true;
            try
            {
                for (int guard = 0; state != null; guard++)
                {
                    if (guard > 1000) throw new InvalidOperationException("FSM " + Name + " loops between states");
                    if (ActiveState != null)
                        foreach (var action in ActiveState.Actions) if (action.Enabled) action.OnExit();
                    pending = null;
                    ActiveState = state;
                    foreach (var action in state.Actions) action.Finished = false;
                    foreach (var action in state.Actions)
                    {
                        if (!action.Enabled) continue;
                        action.OnEnter();
                        if (pending != null) break;
                    }
                    state = pending ?? (AllFinished(ActiveState) ? Target(FsmEvent.Finished.Name) : null);
                }
            }
            finally { busy = false; pending = null; }
        }

        /// <summary>One frame: OnUpdate of the active state's unfinished actions (PlayMakerFSM.Update).</summary>
        public void Update()
        {
            if (ActiveState == null || busy) return;
            FsmState next;
            busy = true;
            try
            {
                foreach (var action in ActiveState.Actions)
                {
                    if (!action.Enabled || action.Finished) continue;
                    action.OnUpdate();
                    if (pending != null) break;
                }
                next = pending ?? (AllFinished(ActiveState) ? Target(FsmEvent.Finished.Name) : null);
            }
            finally { busy = false; pending = null; }
            if (next != null) Enter(next);
        }
    }
}
