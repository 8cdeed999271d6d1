// Stand-in for Unity's coroutines and yield instructions: nested IEnumerators, Coroutine, waits, AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        private readonly MonoBehaviour owner;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private object waitingOn;
        private double waitUntilTime;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            Root = routine;
            stack.Push(routine);
            Engine.coroutines.Add(this);
        }

        internal IEnumerator Root { get; }
        internal MonoBehaviour Owner { get { return owner; } }

        internal void Stop()
        {
            if (done) return;
            done = true;
            stack.Clear();
            owner.coroutines.Remove(this);
            Engine.coroutines.Remove(this);
        }

        internal bool Ready(bool endOfFrame)
        {
            switch (waitingOn)
            {
                case null: return !endOfFrame;
                case WaitForEndOfFrame _: return endOfFrame;
                case WaitForSeconds _: return !endOfFrame && Time.timeAsDouble >= waitUntilTime;
                case CustomYieldInstruction c: return !endOfFrame && !c.keepWaiting;
                case Coroutine co: return !endOfFrame && co.done;
                case AsyncOperation op: return !endOfFrame && op.isDone;
                case System.Threading.Tasks.Task t: return !endOfFrame && t.IsCompleted;
                default: return !endOfFrame;
            }
        }

        internal void Step()
        {
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (done) return;
                if (!moved)
                {
                    stack.Pop();
                    if (stack.Count == 0)
                    {
                        Stop();
                        return;
                    }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                waitingOn = current;
                if (current is WaitForSeconds w) waitUntilTime = Time.timeAsDouble + w.seconds;
                return;
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>
    /// Ready has no case for this type, so it resumes in the ordinary pass after Update, not after
    /// FixedUpdate as in Unity.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private double until = -1;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (until < 0) until = Time.realtimeSinceStartupAsDouble + waitTime;
                return Time.realtimeSinceStartupAsDouble < until;
            }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        private bool finished;
        public virtual bool isDone { get { return finished; } }
        /// <summary>
        /// Progress jumps from 0 to 1 here; Unity reports values in between.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
        /// <summary>
        /// Never read, so setting it false does not hold the operation back as it does in Unity.
        /// </summary>
        public bool allowSceneActivation { get; set; } = true;
        public event Action<AsyncOperation> completed;

        protected internal void Finish()
        {
            finished = true;
            completed?.Invoke(this);
        }
    }
}
