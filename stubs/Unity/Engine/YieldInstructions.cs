// Stand-in for the Unity engine's coroutine types (Coroutine and the yield instructions), written
// for this project's callers: a coroutine steps once a frame and waits on what it yields.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) => this.predicate = predicate;
        public override bool keepWaiting => !predicate();
    }

    /// <summary>An operation that completes later; `completed` is raised on the main loop.</summary>
    public class AsyncOperation : YieldInstruction
    {
        private Action<AsyncOperation> completedHandlers;
        public bool isDone { get; private set; }
        /// <summary>
        /// Progress here is only 0 until the operation is done and 1 after, unlike Unity, which
        /// reports values in between while the operation runs.
        /// </summary>
        public float progress => isDone ? 1f : 0f;

        public event Action<AsyncOperation> completed
        {
            add
            {
                if (isDone) value(this);
                else completedHandlers += value;
            }
            remove => completedHandlers -= value;
        }

        protected internal void SetDone()
        {
            EngineLoop.Post(() =>
            {
                isDone = true;
                completedHandlers?.Invoke(this);
                completedHandlers = null;
            });
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private readonly MonoBehaviour owner;
        private object waitingOn;
        private float resumeAt;
        internal readonly IEnumerator Routine;
        internal readonly int startFrame = Time.frameCount;

        internal Coroutine(IEnumerator routine, MonoBehaviour owner)
        {
            Routine = routine;
            this.owner = owner;
            stack.Push(routine);
        }

        public bool Finished { get; private set; }

        internal void Stop()
        {
            Finished = true;
            owner?.coroutines.Remove(this);
        }

        private bool Waiting(bool endOfFrame)
        {
            switch (waitingOn)
            {
                case null: return false;
                case WaitForEndOfFrame _: return !endOfFrame;
                case WaitForSeconds _: return Time.time < resumeAt;
                case Coroutine c: return !c.Finished;
                case AsyncOperation op: return !op.isDone;
                case CustomYieldInstruction y: return y.keepWaiting;
                default: return false;
            }
        }

        /// <summary>Advances the routine to its next yield, unless what it waits on is not done.</summary>
        internal void Step(bool endOfFrame)
        {
            if (Finished) return;
            if (owner != null && !owner) { Stop(); return; }
            if (endOfFrame && !(waitingOn is WaitForEndOfFrame)) return;
            if (Waiting(endOfFrame)) return;
            waitingOn = null;
            while (stack.Count > 0)
            {
                var top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (Finished) return;
                if (!more)
                {
                    stack.Pop();
                    continue;
                }
                var current = top.Current;
                if (current is IEnumerator nested && !(current is CustomYieldInstruction))
                {
                    stack.Push(nested);
                    continue;
                }
                waitingOn = current;
                if (current is WaitForSeconds w) resumeAt = Time.time + w.seconds;
                if (current is CustomYieldInstruction y && !y.keepWaiting) waitingOn = null;
                return;
            }
            Stop();
        }
    }
}
