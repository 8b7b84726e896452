// Stand-in for Unity's UnityEngine.Canvas camera: a screen-space-camera canvas fills its camera's view at planeDistance; camera and world canvases map points through the camera.
namespace UnityEngine
{
    public sealed partial class Canvas
    {
        [SerializeField] private Camera m_Camera;

        public Camera worldCamera { get { return m_Camera; } set { m_Camera = value; } }

        private Camera EventCamera
        {
            get
            {
                if (m_RenderMode == RenderMode.ScreenSpaceOverlay) return null;
                return m_RenderMode == RenderMode.ScreenSpaceCamera ? m_Camera : (m_Camera != null ? m_Camera : Camera.main);
            }
        }

        partial void PlaceBeforeCamera(Vector2 screen, ref bool placed)
        {
            var cam = EventCamera;
            if (cam == null) return;
            var rt = (RectTransform)transform;
            float viewHeight = cam.orthographic ? 2f * cam.orthographicSize : 2f * m_PlaneDistance * Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad);
            rt.localScale = Vector3.one * (viewHeight * m_ScaleFactor / screen.y);
            rt.rotation = cam.transform.rotation;
            rt.position = cam.transform.position + cam.transform.forward * m_PlaneDistance;
            placed = true;
        }

        partial void CameraToScreen(Vector3 world, ref Vector2 screen)
        {
            var cam = EventCamera;
            if (cam != null) screen = cam.WorldToScreenPoint(world);
        }

        partial void CameraToWorld(Vector2 screen, ref Vector3 world)
        {
            var cam = EventCamera;
            if (cam == null) return;
            var ray = cam.ScreenPointToRay(screen);
            var normal = transform.forward;
            float along = Vector3.Dot(normal, ray.direction);
            if (Mathf.Abs(along) > 1e-6f) world = ray.origin + ray.direction * (Vector3.Dot(normal, transform.position - ray.origin) / along);
        }
    }
}
