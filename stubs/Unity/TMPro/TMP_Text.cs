// Stand-in for TMPro.TMP_Text, TextMeshProUGUI and FontStyles (TextMeshPro package), written for this
// project's callers: plain holders of the text and its style; nothing is drawn.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    [Flags]
    public enum FontStyles
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        Underline = 4
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] private string m_text = "";
        [SerializeField] private FontStyles m_fontStyle = FontStyles.Normal;

        public string text
        {
            get => m_text;
            set => m_text = value ?? "";
        }

        public FontStyles fontStyle
        {
            get => m_fontStyle;
            set => m_fontStyle = value;
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
