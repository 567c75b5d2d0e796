using UnityEngine;

namespace GameState
{
    /// <summary>
    /// One state of a TORNENORStateMachine. The machine sets Owner and MachineContainer, then calls
    /// Enter and Start when the state is pushed, Update every frame while it is the current state,
    /// and Exit when it leaves the stack.
    /// </summary>
    public abstract class TORNENORState<T> where T : MonoBehaviour
    {
        /// <summary>
        /// Transform of the machine's GameObject.
        /// </summary>
        public Transform Owner { get; set; }

        public TORNENORStateMachine<T> MachineContainer { get; set; }

        protected TORNENORState()
        {
        }

        /// <summary>
        /// Called first when the state becomes current.
        /// </summary>
        public virtual void Enter()
        {
        }

        /// <summary>
        /// Called right after Enter, for the work that follows entering.
        /// </summary>
        public virtual void Start()
        {
        }

        public virtual void Update()
        {
        }

        public virtual void Exit()
        {
        }
    }
}
