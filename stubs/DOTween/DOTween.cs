// Stand-in for DOTween's DOTween class: the active tweens, global kill/complete, and the player-loop runner.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static bool defaultTimeScaleIndependent;

        private static readonly List<Tween> tweens = new List<Tween>();
        private static GameObject runner;

        static DOTween()
        {
            EngineLoop.OnReset += () => { tweens.Clear(); runner = null; defaultTimeScaleIndependent = false; };
        }

        public static Sequence Sequence() { return new Sequence(); }

        public static void Kill(object targetOrId, bool complete = false)
        {
            // Tweens are matched here only by their target, compared by reference, and nothing is
            // returned. DOTween also matches a tween's id and returns how many tweens it killed.
            foreach (var t in tweens.ToArray()) if (t.target == targetOrId) t.Kill(complete);
        }

        public static void CompleteAll()
        {
            foreach (var t in tweens.ToArray()) t.Complete();
        }

        internal static void Complete(object target, bool withCallbacks)
        {
            foreach (var t in tweens.ToArray()) if (t.target == target) t.Complete(withCallbacks);
        }

        internal static void Add(Tween t)
        {
            if (runner == null)
            {
                runner = new GameObject("[DOTween]");
                runner.AddComponent<DOTweenComponent>();
                Object.DontDestroyOnLoad(runner);
            }
            tweens.Add(t);
        }

        internal static void Remove(Tween t) { tweens.Remove(t); }

        internal static void Update(float deltaTime, float unscaledDeltaTime)
        {
            foreach (var t in tweens.ToArray())
                if (t.active && t.parent == null) t.Goto(t.elapsed + (t.independent ? unscaledDeltaTime : deltaTime), true);
            tweens.RemoveAll(t => !t.active);
        }
    }

    /// <summary>Hidden runner that advances every tween once a frame.</summary>
    internal sealed class DOTweenComponent : MonoBehaviour
    {
        private void Update() { DOTween.Update(Time.deltaTime, Time.unscaledDeltaTime); }
    }
}
