// Stand-in for UnityEngine.ColorUtility (Unity engine), written for this project's callers:
// the palette's "#RGB", "#RGBA", "#RRGGBB" and "#RRGGBBAA" strings.
using System;
using System.Globalization;

namespace UnityEngine
{
    public static class ColorUtility
    {
        /// <summary>Parses an html colour; on failure returns false and a colour of zeros.</summary>
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = new Color();
            if (string.IsNullOrEmpty(htmlString) || htmlString[0] != '#')
            {
                return false;
            }
            string hex = htmlString.Substring(1);
            if (hex.Length == 3 || hex.Length == 4)
            {
                string wide = "";
                foreach (char c in hex)
                {
                    wide += new string(c, 2);
                }
                hex = wide;
            }
            if (hex.Length != 6 && hex.Length != 8)
            {
                return false;
            }
            if (!uint.TryParse(hex, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out uint value))
            {
                return false;
            }
            if (hex.Length == 6)
            {
                value = (value << 8) | 0xFF;
            }
            color = new Color(((value >> 24) & 0xFF) / 255f, ((value >> 16) & 0xFF) / 255f, ((value >> 8) & 0xFF) / 255f, (value & 0xFF) / 255f);
            return true;
        }
    }
}
