// Stand-in for Unity's UnityEngine.UI.CanvasScaler: sets its root canvas's scaleFactor each frame, constant or from the screen against a reference resolution.
namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : EventSystems.UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize }

        [SerializeField] private ScaleMode m_UiScaleMode;
        [SerializeField] private float m_ScaleFactor = 1f;
        [SerializeField] private Vector2 m_ReferenceResolution = new Vector2(800, 600);
        [SerializeField] private float m_MatchWidthOrHeight;

        public ScaleMode uiScaleMode { get { return m_UiScaleMode; } set { m_UiScaleMode = value; } }
        public Vector2 referenceResolution { get { return m_ReferenceResolution; } set { m_ReferenceResolution = value; } }

        protected virtual void Update()
        {
            var canvas = GetComponent<Canvas>();
            if (canvas == null || canvas.rootCanvas != canvas || canvas.renderMode == RenderMode.WorldSpace) return;
            if (m_UiScaleMode == ScaleMode.ConstantPixelSize)
            {
                canvas.scaleFactor = m_ScaleFactor;
                return;
            }
            // Width and height ratios blend in log space, as matchWidthOrHeight goes from 0 (width) to 1 (height).
            double w = System.Math.Log(Screen.width / m_ReferenceResolution.x, 2), h = System.Math.Log(Screen.height / m_ReferenceResolution.y, 2);
            canvas.scaleFactor = (float)System.Math.Pow(2, w + (h - w) * m_MatchWidthOrHeight);
        }
    }
}
