// Stand-in for Unity's UnityEngine.Sprite: a rectangle of a texture with a pivot, sized in world units by its pixels per unit.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        [SerializeField] private Texture2D m_Texture;
        [SerializeField] private Rect m_Rect;
        [SerializeField] private Vector2 m_Pivot;
        [SerializeField] private float m_PixelsPerUnit = 100f;

        private Sprite() { }

        /// <summary>pivot is relative to the rect (0 to 1).</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite { m_Texture = texture, m_Rect = rect, m_Pivot = Vector2.Scale(pivot, rect.size), m_PixelsPerUnit = pixelsPerUnit, name = "" };
        }

        public Texture2D texture { get { return m_Texture; } }
        public Rect rect { get { return m_Rect; } }

        /// <summary>In pixels from the rect's bottom-left corner.</summary>
        public Vector2 pivot { get { return m_Pivot; } }

        /// <summary>In world units, around the pivot.</summary>
        public Bounds bounds
        {
            get
            {
                var size = m_Rect.size / m_PixelsPerUnit;
                return new Bounds(size * 0.5f - m_Pivot / m_PixelsPerUnit, size);
            }
        }
    }
}
