// Stand-in for DOTween's Tween, Tweener, Sequence and their settings: playhead, delay, loops, ease, callbacks, nesting.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Imitates DOTween's tweens: Goto moves a playhead through delay and loops and fires
    /// onComplete at the end, Tweener maps the eased fraction through a setter, and Sequence plays
    /// its nested tweens and callbacks from the last position it reached.
    /// </summary>
    public delegate void TweenCallback();

    /// <summary>
    /// Only Restart and Yoyo exist in this stub; DOTween also has Incremental.
    /// </summary>
    public enum LoopType { Restart, Yoyo }

    /// <summary>
    /// Only Fast exists in this stub; DOTween's RotateMode also has FastBeyond360, WorldAxisAdd and
    /// LocalAxisAdd.
    /// </summary>
    public enum RotateMode { Fast }

    public abstract class Tween
    {
        internal object target;
        internal float duration, delay, elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease;
        internal AnimationCurve curve;
        internal bool active = true, started, isComplete, independent = DOTween.defaultTimeScaleIndependent;
        internal Sequence parent;
        internal TweenCallback onComplete;

        /// <summary>Delay plus all loops (an infinite tween counts one loop, as inside a sequence).</summary>
        internal float FullDuration { get { return delay + duration * (loops < 0 ? 1 : loops); } }

        private bool TargetDestroyed { get { return target is UnityEngine.Object o && o == null; } }

        /// <summary>Moves the playhead to the given time since start (delay included), applying values and firing what it crosses.</summary>
        internal void Goto(float to, bool callbacks)
        {
            if (TargetDestroyed) active = false;
            if (!active) return;
            elapsed = to;
            float t = to - delay;
            if (t < 0f) return;
            bool done = loops >= 0 && t >= duration * loops;
            int loop = done ? Math.Max(loops, 1) - 1 : duration > 0f ? (int)(t / duration) : 0;
            if (!started) { started = true; Startup(); }
            Evaluate(loop, done ? duration : t - loop * duration, callbacks);
            if (!done || !active || isComplete) return;
            isComplete = true;
            onComplete?.Invoke();
            if (parent == null) active = false;
        }

        internal virtual void Startup() { }

        internal abstract void Evaluate(int loop, float position, bool callbacks);

        /// <summary>Back to the start values, for a sequence that loops.</summary>
        internal virtual void Rewind()
        {
            if (!started || !active || TargetDestroyed) return;
            isComplete = false;
            Evaluate(0, 0f, false);
        }

        /// <summary>Jumps to the end (not for infinite loops); withCallbacks also fires a sequence's inner callbacks.</summary>
        public void Complete(bool withCallbacks = false)
        {
            if (parent == null && active && loops >= 0) Goto(FullDuration, withCallbacks);
        }

        /// <summary>
        /// Does nothing in this stub, which has no pausing; in DOTween, Play resumes a paused
        /// tween.
        /// </summary>
        public Tween Play() { return this; }

        public bool IsComplete() { return isComplete; }

        public float Duration() { return loops < 0 ? float.PositiveInfinity : duration * loops; }
    }

    public class Tweener : Tween
    {
        private readonly Action startup;
        private readonly Action<float> apply;

        internal Tweener(object target, float duration, Action startup, Action<float> apply)
        {
            this.target = target;
            this.duration = duration;
            this.startup = startup;
            this.apply = apply;
            DOTween.Add(this);
        }

        /// <summary>A tween from the getter's value at start to end, applied through the setter.</summary>
        internal static Tweener To<T>(object target, Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp)
        {
            T start = default(T);
            return new Tweener(target, duration, () => start = get(), e => set(lerp(start, end, e)));
        }

        internal override void Startup() { startup(); }

        internal override void Evaluate(int loop, float position, bool callbacks)
        {
            float p = duration > 0f ? position / duration : 1f;
            if (loopType == LoopType.Yoyo && loop % 2 == 1) p = 1f - p;
            apply(curve != null ? curve.Evaluate(p) : EaseCurves.Evaluate(ease, p));
        }
    }

    public sealed class Sequence : Tween
    {
        private struct Item
        {
            public float at;
            public Tween tween;
            public TweenCallback callback;
        }

        private readonly List<Item> items = new List<Item>();
        private float lastInsert, lastPosition = -1f;
        private int currentLoop;

        internal Sequence() { DOTween.Add(this); }

        public Sequence Append(Tween t) { return Insert(duration, t); }

        public Sequence Join(Tween t) { return Insert(lastInsert, t); }

        public Sequence AppendInterval(float interval)
        {
            duration += interval;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            items.Add(new Item { at = duration, callback = callback });
            return this;
        }

        private Sequence Insert(float at, Tween t)
        {
            DOTween.Remove(t);
            t.parent = this;
            items.Add(new Item { at = at, tween = t });
            lastInsert = at;
            duration = Math.Max(duration, at + t.FullDuration);
            return this;
        }

        internal override void Evaluate(int loop, float position, bool callbacks)
        {
            if (loop != currentLoop)
            {
                Advance(duration, callbacks);
                Rewind();
                currentLoop = loop;
            }
            Advance(position, callbacks);
        }

        internal override void Rewind()
        {
            for (int i = items.Count - 1; i >= 0; i--) items[i].tween?.Rewind();
            lastPosition = -1f;
            isComplete = false;
        }

        /// <summary>Plays forward from the last position: tweens whose span is touched, callbacks passed.</summary>
        private void Advance(float position, bool callbacks)
        {
            for (int i = 0; i < items.Count && active; i++)
            {
                var item = items[i];
                if (position < item.at || lastPosition >= item.at + (item.tween != null ? item.tween.FullDuration : 0f)) continue;
                if (item.tween != null) item.tween.Goto(position - item.at, callbacks);
                else if (callbacks) item.callback();
            }
            lastPosition = position;
        }
    }

    public static class TweenExtensions
    {
        /// <summary>An extension, as in DOTween, so that killing a tween that was never made does nothing.</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || t.parent != null) return;
            if (complete) t.Complete();
            t.active = false;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }

        public static T SetEase<T>(this T t, AnimationCurve curve) where T : Tween { t.curve = curve; return t; }

        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.independent = isIndependentUpdate; return t; }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }
}
