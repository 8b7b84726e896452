// Stand-in for Unity's UnityEngine.UI.Text font.
namespace UnityEngine.UI
{
    public partial class Text
    {
        [SerializeField] private Font m_Font;

        public Font font { get { return m_Font; } set { m_Font = value; } }
    }
}
