// Stand-in for Unity's UnityEngine.Canvas and RenderMode: a root screen-space canvas spans the screen (in pixels, scaled by scaleFactor), or fills its camera's view at planeDistance; maps its world points to screen points, through the camera for camera and world canvases.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        private static readonly List<Canvas> all = new List<Canvas>();

        static Canvas() { EngineLoop.OnReset += all.Clear; }

        public Canvas()
        {
            all.Add(this);
            Internal.FrameHook.Ensure();
        }

        [SerializeField] private RenderMode m_RenderMode;
        [SerializeField] private int m_SortingOrder;
        [SerializeField] private float m_PlaneDistance = 100f;
        [SerializeField] private Camera m_Camera;
        private float m_ScaleFactor = 1f;

        public RenderMode renderMode { get { return m_RenderMode; } set { m_RenderMode = value; } }
        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
        public float scaleFactor { get { return m_ScaleFactor; } set { m_ScaleFactor = Mathf.Max(0.01f, value); } }
        public Camera worldCamera { get { return m_Camera; } set { m_Camera = value; } }

        private Camera EventCamera
        {
            get
            {
                if (m_RenderMode == RenderMode.ScreenSpaceOverlay) return null;
                return m_RenderMode == RenderMode.ScreenSpaceCamera ? m_Camera : (m_Camera != null ? m_Camera : Camera.main);
            }
        }

        /// <summary>The outermost enabled canvas this one sits in (itself when none).</summary>
        internal Canvas rootCanvas
        {
            get
            {
                var root = this;
                for (var t = transform.parent; t != null; t = t.parent)
                {
                    var c = t.GetComponent<Canvas>();
                    if (c != null && c.isActiveAndEnabled) root = c;
                }
                return root;
            }
        }

        /// <summary>Sizes a root screen-space canvas to the screen, centred on it (or in front of its camera, at planeDistance).</summary>
        private void Fit()
        {
            if (m_RenderMode == RenderMode.WorldSpace || rootCanvas != this) return;
            var rt = (RectTransform)transform;
            rt.anchorMin = rt.anchorMax = rt.pivot = new Vector2(0.5f, 0.5f);
            var screen = new Vector2(Screen.width, Screen.height);
            rt.sizeDelta = screen / m_ScaleFactor;
            var cam = EventCamera;
            if (cam != null)
            {
                float viewHeight = cam.orthographic ? 2f * cam.orthographicSize : 2f * m_PlaneDistance * Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad);
                rt.localScale = Vector3.one * (viewHeight * m_ScaleFactor / screen.y);
                rt.rotation = cam.transform.rotation;
                rt.position = cam.transform.position + cam.transform.forward * m_PlaneDistance;
                return;
            }
            rt.localScale = Vector3.one * m_ScaleFactor;
            rt.rotation = Quaternion.identity;
            rt.position = screen / 2f;
        }

        internal Vector2 ToScreen(Vector3 world)
        {
            var cam = rootCanvas.EventCamera;
            return cam != null ? (Vector2)cam.WorldToScreenPoint(world) : (Vector2)world;
        }

        internal Vector3 ToWorld(Vector2 screen)
        {
            var root = rootCanvas;
            var world = new Vector3(screen.x, screen.y, root.transform.position.z);
            var cam = root.EventCamera;
            if (cam == null) return world;
            var ray = cam.ScreenPointToRay(screen);
            var normal = root.transform.forward;
            float along = Vector3.Dot(normal, ray.direction);
            return Mathf.Abs(along) > 1e-6f ? ray.origin + ray.direction * (Vector3.Dot(normal, root.transform.position - ray.origin) / along) : world;
        }

        /// <summary>The screen rect (pixels) that a RectTransform covers, through the canvas it sits in.</summary>
        internal static Rect ScreenRect(RectTransform rt)
        {
            if (rt == null) return default(Rect);
            var canvas = rt.GetComponentInParent<Canvas>();
            var corners = new Vector3[4];
            rt.GetWorldCorners(corners);
            float x0 = float.MaxValue, y0 = float.MaxValue, x1 = float.MinValue, y1 = float.MinValue;
            foreach (var c in corners)
            {
                var p = canvas != null ? canvas.ToScreen(c) : (Vector2)c;
                x0 = Mathf.Min(x0, p.x); y0 = Mathf.Min(y0, p.y);
                x1 = Mathf.Max(x1, p.x); y1 = Mathf.Max(y1, p.y);
            }
            return new Rect(x0, y0, x1 - x0, y1 - y0);
        }

        /// <summary>Sizes the root canvases and lays out what changed; the engine hook calls it at the end of every frame.</summary>
        public static void ForceUpdateCanvases()
        {
            all.RemoveAll(c => c == null);
            foreach (var c in all.ToArray())
            {
                if (c.isActiveAndEnabled) c.Fit();
            }
            UI.LayoutRebuilder.RebuildChanged();
        }
    }
}
