// Stand-in for Unity's UnityEngine.UI.Text (no rendering): the string, font, size, style and
// alignment, and a plain measure of the text for preferredWidth/preferredHeight.
using System.Text.RegularExpressions;
using UnityEngine;

namespace UnityEngine.UI
{
    public class Text : MaskableGraphic, ILayoutElement
    {
        private static readonly Regex s_RichTextTag = new Regex("</?(b|i|size|color|material|quad)(=[^>]*)?>");

        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] private Font m_Font;
        [SerializeField] private int m_FontSize = 14;
        [SerializeField] private FontStyle m_FontStyle = FontStyle.Normal;
        [SerializeField] private TextAnchor m_Alignment = TextAnchor.UpperLeft;
        [SerializeField] private float m_LineSpacing = 1f;
        [SerializeField] private bool m_RichText = true;
        [SerializeField] private HorizontalWrapMode m_HorizontalOverflow = HorizontalWrapMode.Wrap;

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }

        public Font font
        {
            get { return m_Font; }
            set { m_Font = value; }
        }

        public int fontSize
        {
            get { return m_FontSize; }
            set { m_FontSize = value; }
        }

        public FontStyle fontStyle
        {
            get { return m_FontStyle; }
            set { m_FontStyle = value; }
        }

        public TextAnchor alignment
        {
            get { return m_Alignment; }
            set { m_Alignment = value; }
        }

        public virtual float minWidth { get { return 0f; } }

        /// <summary>The widest line, unwrapped.</summary>
        public virtual float preferredWidth
        {
            get
            {
                float widest = 0f;
                foreach (string line in VisibleText().Split('\n'))
                {
                    widest = Mathf.Max(widest, LineWidth(line));
                }
                return widest;
            }
        }

        public virtual float minHeight { get { return 0f; } }

        /// <summary>
        /// The lines times the line height, lines wrapping at the RectTransform's width when the
        /// horizontal overflow wraps.
        /// </summary>
        public virtual float preferredHeight
        {
            get
            {
                float width = rectTransform != null ? rectTransform.rect.width : 0f;
                bool wrap = m_HorizontalOverflow == HorizontalWrapMode.Wrap && width > 0f;
                int lines = 0;
                foreach (string line in VisibleText().Split('\n'))
                {
                    lines += wrap ? Mathf.Max(1, Mathf.CeilToInt(LineWidth(line) / width)) : 1;
                }
                return lines * m_FontSize * m_LineSpacing;
            }
        }

        private string VisibleText()
        {
            return m_RichText ? s_RichTextTag.Replace(m_Text, string.Empty) : m_Text;
        }

        /// <summary>
        /// A plain glyph measure with no font metrics: wide (CJK, Hangul) characters take the full
        /// font size, others half of it.
        /// </summary>
        private float LineWidth(string line)
        {
            float width = 0f;
            foreach (char c in line)
            {
                width += c >= '\u1100' ? m_FontSize : m_FontSize * 0.5f;
            }
            return width;
        }
    }
}
