// The stand-in's own player loop (not Unity's API): runs frames, the lifecycle calls and coroutines, and resets state for tests.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static bool quitting;
        private static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        private static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

        /// <summary>Raised by Reset so stand-ins clear their static state.</summary>
        public static event Action OnReset;

        /// <summary>Runs one frame: time, posted work, Start, Update, coroutines, LateUpdate, end-of-frame coroutines, destruction.</summary>
        public static void Frame(float deltaTime)
        {
            Time.Advance(deltaTime);
            Action work;
            while (posted.TryDequeue(out work)) Guard(work);
            SceneManagement.SceneManager.Pump();
            List<MonoBehaviour> fresh;
            while ((fresh = behaviours.Where(b => !b.started && b.awoken && b.isActiveAndEnabled).ToList()).Count > 0)
            {
                foreach (var b in fresh)
                {
                    b.started = true;
                    Call(b, "Start");
                }
            }
            // No FixedUpdate or physics step runs in these frames, unlike Unity's player loop.
            Send("Update");
            Resume(false);
            Send("LateUpdate");
            Resume(true);
            while (pendingDestroy.Count > 0)
            {
                var batch = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (var o in batch) o.DestroyNow();
            }
        }

        public static bool Run(Func<bool> until, float deltaTime = 1f / 60f, int maxFrames = 100000)
        {
            for (int i = 0; i < maxFrames && !until() && !quitting; i++) Frame(deltaTime);
            return until();
        }

        /// <summary>Runs frames paced at Application.targetFrameRate (30 when unset) on the machine's clock.</summary>
        public static void RunRealtime(Func<bool> until)
        {
            var clock = Stopwatch.StartNew();
            double last = 0;
            while (!until() && !quitting)
            {
                double next = last + 1.0 / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30);
                double wait = next - clock.Elapsed.TotalSeconds;
                if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
                double now = clock.Elapsed.TotalSeconds;
                Frame((float)(now - last));
                last = now;
            }
        }

        /// <summary>Queues work from any thread for the start of the next frame.</summary>
        public static void Post(Action work) { posted.Enqueue(work); }

        /// <summary>Drops every object (no callbacks), scenes, pending work and stand-in state; time starts again.</summary>
        public static void Reset()
        {
            foreach (var o in objects.ToArray()) o.destroyed = true;
            foreach (var b in behaviours) b.destroyed = true;
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            pendingDestroy.Clear();
            Action ignored;
            while (posted.TryDequeue(out ignored)) { }
            quitting = false;
            Time.Reset();
            Application.Reset();
            PlayerPrefs.Reset();
            Debug.TestDevelopmentBuild = false;
            SceneManagement.SceneManager.Reset();
            OnReset?.Invoke();
        }

        private static void Send(string method)
        {
            foreach (var b in behaviours.ToArray())
            {
                if (b.started && !b.destroyed && b.isActiveAndEnabled) Call(b, method);
            }
        }

        internal static void SendAll(string method)
        {
            foreach (var b in behaviours.ToArray())
            {
                if (!b.destroyed && b.gameObject.activeInHierarchy) Call(b, method);
            }
        }

        private static void Resume(bool endOfFrame)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) co.done = true;
                else if (endOfFrame ? co.wait is WaitForEndOfFrame : co.Ready) co.Step();
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void Awaken(MonoBehaviour b)
        {
            b.awoken = true;
            Call(b, "Awake");
            if (!b.destroyed && b.isActiveAndEnabled) SetEnabled(b, true);
        }

        internal static void SetEnabled(MonoBehaviour b, bool on)
        {
            if (b.enabledCalled == on) return;
            b.enabledCalled = on;
            Call(b, on ? "OnEnable" : "OnDisable");
        }

        /// <summary>Awake/OnEnable through a subtree that has just become live.</summary>
        internal static void Activate(GameObject go)
        {
            foreach (var g in go.Subtree(false))
            {
                foreach (var b in g.components.OfType<MonoBehaviour>().ToList())
                {
                    if (b.destroyed || !g.activeInHierarchy) continue;
                    if (!b.awoken) Awaken(b);
                    else if (b.enabled) SetEnabled(b, true);
                }
            }
        }

        /// <summary>OnDisable and coroutine stop through a subtree that is no longer live.</summary>
        internal static void Deactivate(GameObject go)
        {
            foreach (var b in go.components.OfType<MonoBehaviour>().ToList())
            {
                b.StopAllCoroutines();
                SetEnabled(b, false);
            }
            foreach (var child in go.transform.children.ToList())
            {
                if (child.gameObject.activeSelf) Deactivate(child.gameObject);
            }
        }

        internal static void Retire(MonoBehaviour b)
        {
            b.StopAllCoroutines();
            SetEnabled(b, false);
            if (b.awoken) Call(b, "OnDestroy");
            behaviours.Remove(b);
        }

        /// <summary>Calls a parameterless method the object's class declares (any access, inherited too); exceptions are logged.</summary>
        internal static object Call(object target, string method)
        {
            var key = new KeyValuePair<Type, string>(target.GetType(), method);
            MethodInfo m;
            if (!methods.TryGetValue(key, out m))
            {
                for (var t = key.Key; m == null && t != null; t = t.BaseType)
                {
                    m = t.GetMethod(method, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                }
                methods[key] = m;
            }
            if (m == null) return null;
            try { return m.Invoke(target, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        private static void Guard(Action work)
        {
            try { work(); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }
}
