// Stands in for TextMesh Pro (namespace TMPro): the UI text component the scripts use, with a plain size model instead of rendering.
using System;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        private string m_Text = "";

        public string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }

        public float fontSize { get; set; } = 36f;

        // Plain model, not rendering: each character is half a font size wide, each line 1.2 font
        // sizes high, and a line longer than the rect's width wraps onto further lines.
        public float preferredHeight
        {
            get
            {
                if (m_Text.Length == 0)
                {
                    return 0f;
                }
                float width = rectTransform != null ? rectTransform.rect.width : 0f;
                int perLine = Math.Max(1, (int)(width / (fontSize * 0.5f)));
                int lines = 0;
                foreach (string line in m_Text.Split('\n'))
                {
                    if (width <= 0f || line.Length == 0)
                    {
                        lines += 1;
                    }
                    else
                    {
                        lines += (line.Length + perLine - 1) / perLine;
                    }
                }
                return lines * fontSize * 1.2f;
            }
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
