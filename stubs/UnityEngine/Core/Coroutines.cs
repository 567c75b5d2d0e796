// Stand-in for UnityEngine (plain stand-in of the engine): Coroutine, YieldInstruction,
// WaitForSeconds, WaitForSecondsRealtime, CustomYieldInstruction, AsyncOperation.
// A coroutine is a stack of IEnumerators stepped by EngineHost's frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingFor;
        internal int yieldFrame;
        internal double resumeTime;
        internal bool done;

        internal Coroutine() { }
    }

    /// <summary>Waits in scaled game time (Time.time).</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>Yielded like an IEnumerator: the coroutine waits while keepWaiting is true.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current { get { return null; } }

        public bool MoveNext() { return keepWaiting; }

        public virtual void Reset() { }
    }

    /// <summary>Waits in unscaled time (Time.realtimeSinceStartup, which follows the host's frames).</summary>
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float waitUntil;

        public WaitForSecondsRealtime(float time) { waitUntil = Time.realtimeSinceStartup + time; }

        public override bool keepWaiting { get { return Time.realtimeSinceStartup < waitUntil - 1e-5f; } }
    }

    /// <summary>A scene load in progress; done on a frame after the one that started it.</summary>
    public class AsyncOperation : YieldInstruction
    {
        internal bool finished;
        internal int startFrame;
        internal Action completion;
        private bool allowActivation = true;

        public bool isDone { get { return finished; } }

        public bool allowSceneActivation
        {
            get { return allowActivation; }
            set { allowActivation = value; }
        }

        public event Action<AsyncOperation> completed;

        internal void Finish()
        {
            finished = true;
            if (completed != null)
            {
                completed(this);
            }
        }
    }
}
