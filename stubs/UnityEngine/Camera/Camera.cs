// Stand-in for Unity's UnityEngine.Camera and CameraClearFlags: a perspective or orthographic projection onto the screen (or its target texture); nothing is drawn, but each frame its scripts get OnPostRender and OnRenderImage.
using System.Collections;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public sealed class Camera : Behaviour
    {
        [SerializeField] private float m_FieldOfView = 60f;
        [SerializeField] private bool m_Orthographic;
        [SerializeField] private float m_OrthographicSize = 5f;
        [SerializeField] private float m_NearClipPlane = 0.3f;
        [SerializeField] private Rect m_NormalizedViewPortRect = new Rect(0f, 0f, 1f, 1f);
        [SerializeField] private CameraClearFlags m_ClearFlags = CameraClearFlags.Skybox;
        [SerializeField] private RenderTexture m_TargetTexture;
        private float aspectSet;

        private Camera() { Internal.FrameHook.Ensure(); }

        /// <summary>The first enabled camera of an active object tagged MainCamera.</summary>
        public static Camera main { get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera"); } }

        public float fieldOfView { get { return m_FieldOfView; } set { m_FieldOfView = value; } }
        public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }
        public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
        public float nearClipPlane { get { return m_NearClipPlane; } set { m_NearClipPlane = value; } }
        public Rect rect { get { return m_NormalizedViewPortRect; } set { m_NormalizedViewPortRect = value; } }
        public CameraClearFlags clearFlags { get { return m_ClearFlags; } set { m_ClearFlags = value; } }
        public RenderTexture targetTexture { get { return m_TargetTexture; } set { m_TargetTexture = value; } }

        /// <summary>The viewport rect in pixels of the target texture, or of the screen.</summary>
        public Rect pixelRect
        {
            get
            {
                float w = targetTexture != null ? targetTexture.width : Screen.width, h = targetTexture != null ? targetTexture.height : Screen.height;
                var r = m_NormalizedViewPortRect;
                return new Rect(r.x * w, r.y * h, r.width * w, r.height * h);
            }
        }

        public int pixelWidth { get { return (int)pixelRect.width; } }
        public int pixelHeight { get { return (int)pixelRect.height; } }

        /// <summary>Width over height: the pixel rect's unless set.</summary>
        public float aspect
        {
            get { return aspectSet > 0f ? aspectSet : pixelRect.width / pixelRect.height; }
            set { aspectSet = value; }
        }

        /// <summary>Half the view's height: at one unit of depth (perspective) or throughout (orthographic).</summary>
        private float HalfHeight { get { return orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }

        /// <summary>x, y from 0 to 1 across the view; z is the depth in world units in front of the camera.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = HalfHeight * (orthographic ? 1f : p.z);
            return new Vector3(0.5f + p.x / (2f * h * aspect), 0.5f + p.y / (2f * h), p.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float h = HalfHeight * (orthographic ? 1f : position.z);
            var p = new Vector3((position.x - 0.5f) * 2f * h * aspect, (position.y - 0.5f) * 2f * h, position.z);
            return transform.position + transform.rotation * p;
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            var r = pixelRect;
            return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
        }

        private Vector3 ViewportToScreenPoint(Vector3 position)
        {
            var r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }

        public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

        /// <summary>From the point on the near plane, away from the camera (along its forward when orthographic).</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            var near = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(near, orthographic ? transform.forward : near - transform.position);
        }

        /// <summary>Draws nothing: there is no renderer.</summary>
        public void RenderWithShader(Shader shader, string replacementTag) { }

        /// <summary>The frame of each enabled camera, after LateUpdate: its started scripts get OnPostRender (a coroutine when it returns one), then OnRenderImage from a temporary texture of its size to its target (null: the screen).</summary>
        internal static void RenderAll()
        {
            foreach (var cam in FindObjectsOfType<Camera>().Where(c => c.enabled))
            {
                foreach (var b in cam.gameObject.components.OfType<MonoBehaviour>().ToArray())
                {
                    if (!b.started || !b.isActiveAndEnabled) continue;
                    var routine = EngineLoop.Call(b, "OnPostRender") as IEnumerator;
                    if (routine != null) b.StartCoroutine(routine);
                    var effect = b.GetType().GetMethod("OnRenderImage", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(RenderTexture), typeof(RenderTexture) }, null);
                    if (effect == null) continue;
                    var src = RenderTexture.GetTemporary(cam.pixelWidth, cam.pixelHeight);
                    try { effect.Invoke(b, new object[] { src, cam.targetTexture }); }
                    catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
                    RenderTexture.ReleaseTemporary(src);
                }
            }
        }
    }
}
