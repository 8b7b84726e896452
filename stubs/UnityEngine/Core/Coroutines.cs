// Stand-in for Unity's coroutine types: Coroutine, YieldInstruction, WaitForSeconds(Realtime), WaitForEndOfFrame, WaitUntil, CustomYieldInstruction, AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        private int waitFrame;
        private float resumeAt;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            root = routine;
            stack.Push(routine);
        }

        internal bool Ready
        {
            get
            {
                if (wait is Coroutine) return ((Coroutine)wait).done;
                if (wait is AsyncOperation) return ((AsyncOperation)wait).isDone;
                if (wait is WaitForEndOfFrame) return false;
                return Time.frameCount > waitFrame && (!(wait is WaitForSeconds) || Time.time >= resumeAt);
            }
        }

        /// <summary>Resumes until the next yield that waits; a yielded IEnumerator runs nested at once.</summary>
        internal void Step()
        {
            while (!done)
            {
                var top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); more = false; stack.Clear(); }
                if (!more)
                {
                    if (stack.Count > 0) stack.Pop();
                    if (stack.Count == 0) Finish();
                    continue;
                }
                var cur = top.Current;
                if (cur is IEnumerator) { stack.Push((IEnumerator)cur); continue; }
                wait = cur;
                waitFrame = Time.frameCount;
                if (cur is WaitForSeconds) resumeAt = Time.time + ((WaitForSeconds)cur).seconds;
                return;
            }
        }

        private void Finish()
        {
            done = true;
            foreach (var c in EngineLoop.coroutines.ToArray())
            {
                if (c.wait == this && !c.done) c.Step();
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float until;
        public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < until; } }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }

    /// <summary>An operation other stand-ins finish through Report/Finish (on the main loop).</summary>
    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Unity's AsyncOperation also has a completed event and a priority. This stub has neither,
        /// so code that reacts to completion must poll isDone or yield the operation.
        /// </summary>
        public float progress { get; private set; }
        public bool isDone { get; private set; }
        public bool allowSceneActivation { get; set; } = true;

        internal void Report(float value) { progress = value; }

        internal void Finish()
        {
            progress = 1f;
            isDone = true;
        }
    }
}
