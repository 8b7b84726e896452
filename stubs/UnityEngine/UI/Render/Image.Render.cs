// Stand-in for Unity's UnityEngine.UI.Image sprite.
namespace UnityEngine.UI
{
    public partial class Image
    {
        [SerializeField] private Sprite m_Sprite;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
    }
}
