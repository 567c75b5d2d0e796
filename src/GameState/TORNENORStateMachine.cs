using System.Collections.Generic;
using UnityEngine;

namespace GameState
{
    /// <summary>
    /// Singleton MonoBehaviour holding a stack of states. The top of the stack is the current state;
    /// pushed states overlay the ones below, and only the current state is ticked.
    /// </summary>
    public class TORNENORStateMachine<T> : Singleton<T> where T : MonoBehaviour
    {
        private readonly List<TORNENORState<T>> states = new List<TORNENORState<T>>();

        /// <summary>
        /// The top of the stack, or null when the stack is empty.
        /// </summary>
        public TORNENORState<T> CurrentState
        {
            get
            {
                return (states.Count > 0) ? states[states.Count - 1] : null;
            }
        }

        public virtual void Start()
        {
        }

        public virtual void Update()
        {
            TORNENORState<T> current = CurrentState;
            if (current != null)
            {
                current.Update();
            }
        }

        /// <summary>
        /// Overlays the state on the current one. Start is skipped when Enter already replaced the
        /// state.
        /// </summary>
        public void PushState(TORNENORState<T> state)
        {
            Logger.Log("StateMachine: Push " + state.GetType().Name, Logger.LogMessageType.Normal);
            states.Add(state);
            state.Owner = transform;
            state.MachineContainer = this;
            state.Enter();

            if (states.Contains(state))
            {
                state.Start();
            }
        }

        /// <summary>
        /// Removes the current state, which gets Exit; the state below becomes current again.
        /// </summary>
        public void PopState()
        {
            TORNENORState<T> current = CurrentState;
            if (current == null)
            {
                return;
            }

            states.RemoveAt(states.Count - 1);
            Logger.Log("StateMachine: Pop " + current.GetType().Name, Logger.LogMessageType.Normal);
            current.Exit();
        }

        /// <summary>
        /// Leaves the current state, together with every overlay and state below it, and enters the
        /// new one. A state below an overlay (a session under its pause) can swap this way.
        /// </summary>
        public void SwapToState(TORNENORState<T> state)
        {
            while (states.Count > 0)
            {
                PopState();
            }

            PushState(state);
        }

        /// <summary>
        /// Replaces only the top state; the states below it stay.
        /// </summary>
        public void SwapTopState(TORNENORState<T> state)
        {
            PopState();
            PushState(state);
        }

        /// <summary>
        /// True when the current state is an S, subclasses included.
        /// </summary>
        public bool IsInState<S>()
        {
            return CurrentState is S;
        }

        /// <summary>
        /// The current state as an S, or null when it is not one.
        /// </summary>
        public S GetCurrentStateAs<S>() where S : class
        {
            return CurrentState as S;
        }
    }
}
