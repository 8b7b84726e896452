// The stand-in's own hook (not Unity's API): a hidden behaviour giving engine parts that have no script their per-frame work (video playback; canvases and layouts brought up to date, then camera frames, after LateUpdate, as Unity does before drawing).
namespace UnityEngine.Internal
{
    internal sealed class FrameHook : MonoBehaviour
    {
        private static FrameHook instance;

        internal static void Ensure()
        {
            if (instance != null) return;
            var go = new GameObject("[Engine]");
            instance = go.AddComponent<FrameHook>();
            DontDestroyOnLoad(go);
        }

        private void Update() { Video.VideoPlayer.Advance(); }

        private void LateUpdate()
        {
            Canvas.ForceUpdateCanvases();
            Camera.RenderAll();
        }
    }
}
