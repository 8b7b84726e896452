// Stand-in for Unity's UnityEngine.UI.Image: colour and fill amount (0 to 1); the sprite lives in Image.Render.cs.
namespace UnityEngine.UI
{
    public partial class Image : MaskableGraphic
    {
        [SerializeField] private float m_FillAmount = 1f;

        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
    }
}
