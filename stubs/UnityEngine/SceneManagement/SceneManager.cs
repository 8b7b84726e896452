// Stand-in for Unity's UnityEngine.SceneManagement (SceneManager, Scene, LoadSceneMode): a scene loads by name as an empty scene holding the objects made while it is active.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    internal sealed class SceneData
    {
        internal readonly string name;
        internal SceneData(string name) { this.name = name; }
    }

    public struct Scene
    {
        internal SceneData data;
        public string name { get { return data == null ? null : data.name; } }
    }

    public static class SceneManager
    {
        private sealed class Request
        {
            internal AsyncOperation op;
            internal string name;
            internal LoadSceneMode mode;
            internal bool unload;
        }

        private static readonly List<SceneData> loaded = new List<SceneData>();
        private static readonly List<Request> requests = new List<Request>();
        private static SceneData active;
        internal static readonly SceneData DontDestroyScene = new SceneData("DontDestroyOnLoad");

        internal static SceneData ActiveData
        {
            get
            {
                if (active == null) loaded.Add(active = new SceneData(""));
                return active;
            }
        }

        public static Scene GetActiveScene() { return new Scene { data = ActiveData }; }

        /// <summary>Loads at the start of the next frame.</summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { LoadSceneAsync(sceneName, mode); }

        /// <summary>Reaches progress 0.9 at the next frame, and loads then or, while allowSceneActivation is false, later.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var r = new Request { op = new AsyncOperation(), name = sceneName, mode = mode };
            requests.Add(r);
            return r.op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            if (!loaded.Any(s => s.name == sceneName)) return null;
            var r = new Request { op = new AsyncOperation(), name = sceneName, unload = true };
            requests.Add(r);
            return r.op;
        }

        /// <summary>Advances the queued operations in order; one held back from activation holds those behind it.</summary>
        internal static void Pump()
        {
            while (requests.Count > 0)
            {
                var r = requests[0];
                if (r.op.progress < 0.9f) r.op.Report(0.9f);
                if (!r.op.allowSceneActivation) return;
                requests.RemoveAt(0);
                if (r.unload) Unload(loaded.FirstOrDefault(s => s.name == r.name));
                else
                {
                    if (r.mode == LoadSceneMode.Single) foreach (var s in loaded.ToList()) Unload(s);
                    // Any name loads as a new empty scene, with no check that such a scene exists.
                    // Unity instead logs an error and loads nothing for a scene that is not in the
                    // build.
                    var scene = new SceneData(r.name);
                    loaded.Add(scene);
                    if (r.mode == LoadSceneMode.Single) active = scene;
                }
                r.op.Finish();
            }
        }

        private static void Unload(SceneData scene)
        {
            if (scene == null) return;
            foreach (var go in EngineLoop.objects.Where(g => g.transform.parent == null && g.sceneData == scene).ToList()) go.DestroyNow();
            loaded.Remove(scene);
            if (active == scene) active = loaded.FirstOrDefault();
        }

        internal static void Reset()
        {
            loaded.Clear();
            requests.Clear();
            active = null;
        }
    }
}
