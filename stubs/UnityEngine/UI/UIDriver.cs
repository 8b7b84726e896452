// The stand-in's own hidden driver (not Unity's API): brings canvases and layouts up to date after every frame's LateUpdate, as Unity does before drawing.
namespace UnityEngine.UI
{
    internal sealed class UIDriver : MonoBehaviour
    {
        private static UIDriver instance;

        internal static void Ensure()
        {
            if (instance != null) return;
            var go = new GameObject("UI Driver");
            DontDestroyOnLoad(go);
            instance = go.AddComponent<UIDriver>();
        }

        private void LateUpdate() { Canvas.ForceUpdateCanvases(); }
    }
}
