// Stand-in for Unity's UnityEngine.UI.Text: the string and its font settings; its layout size is estimated from the font size, as no glyphs are drawn.
using System;
using System.Linq;

namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        [SerializeField] private string m_Text = "";
        [SerializeField] private Font m_Font;
        [SerializeField] private int m_FontSize = 14;
        [SerializeField] private TextAnchor m_Alignment;
        [SerializeField] private bool m_BestFit;
        [SerializeField] private int m_MinSize = 10;
        [SerializeField] private int m_MaxSize = 40;

        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public Font font { get { return m_Font; } set { m_Font = value; } }
        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
        public TextAnchor alignment { get { return m_Alignment; } set { m_Alignment = value; } }
        public bool resizeTextForBestFit { get { return m_BestFit; } set { m_BestFit = value; } }
        public int resizeTextMinSize { get { return m_MinSize; } set { m_MinSize = value; } }
        public int resizeTextMaxSize { get { return m_MaxSize; } set { m_MaxSize = value; } }

        private string[] Lines { get { return m_Text.Split('\n'); } }

        /// <summary>Glyphs are taken as half the font size wide.</summary>
        internal float preferredWidth { get { return Lines.Max(l => l.Length) * m_FontSize * 0.5f; } }

        /// <summary>Lines 1.2 font sizes apart, wrapped at the rect's width.</summary>
        internal float preferredHeight
        {
            get
            {
                float width = rectTransform.rect.width;
                int lines = Lines.Sum(l => width > 0 ? Math.Max(1, (int)Math.Ceiling(l.Length * m_FontSize * 0.5f / width)) : 1);
                return lines * m_FontSize * 1.2f;
            }
        }
    }
}
