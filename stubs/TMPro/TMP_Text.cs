// Stand-in for TextMesh Pro (TMPro: TMP_Text, TextMeshProUGUI, TextMeshPro): text values kept, nothing rendered.
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        [SerializeField] protected float m_fontSize = 36f;
        [SerializeField] protected Vector4 m_margin;

        public virtual string text { get => m_text; set => m_text = value ?? ""; }
        public float fontSize { get => m_fontSize; set => m_fontSize = value; }
        /// <summary>The alpha of color.</summary>
        public float alpha { get => color.a; set { var c = color; c.a = value; color = c; } }
        /// <summary>Left, top, right, bottom.</summary>
        public virtual Vector4 margin { get => m_margin; set => m_margin = value; }

        static readonly Regex Breaks = new Regex(@"\n|<br>", RegexOptions.IgnoreCase);
        static readonly Regex Tags = new Regex(@"<[^>]*>");

        /// <summary>
        /// An estimate (no font here): lines of 1.2 x fontSize, with explicit breaks (newline, &lt;br&gt;) and wrapping at an
        /// average glyph width of 0.5 x fontSize inside the RectTransform width less the margins; plus the vertical margins.
        /// </summary>
        public float preferredHeight
        {
            get
            {
                if (string.IsNullOrEmpty(m_text)) return 0f;
                var rt = GetComponent<RectTransform>();
                float width = rt != null ? rt.rect.width - m_margin.x - m_margin.z : 0f;
                float glyph = 0.5f * m_fontSize;
                int lines = 0;
                foreach (var line in Breaks.Split(m_text))
                {
                    int chars = Tags.Replace(line, "").Length;
                    lines += width > glyph && chars > 0 ? (int)System.Math.Ceiling(chars * glyph / width) : 1;
                }
                return lines * 1.2f * m_fontSize + m_margin.y + m_margin.w;
            }
        }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }
}
