using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Networking;
using UnityEngine;
using System;
using System.Globalization;
using VSBCommon.Remote.Types;
using System.Reflection;

namespace DORRATEC
{
    public class WhiteLabelConfig
    {
        // ReSharper disable once FieldCanBeMadeReadOnly.Local
        /// <summary>
        /// The name that must be replaced by the reseller name. This is the property that must be updated if, on the future, we need to add some name to be replaced
        /// </summary>
        static string[] vsbNames = { "GALVEFEN VSB", "VSB", "Visual Spec Builder", "GALVEFEN" };
        public static string SupportEmail = System.String.Empty;

        // Properties
        public static bool ColorPaletteExists => colorPalette != null;

        public static string Title => theme?.titleProps;
        public static string FooterCopyright => theme?.footerCopyright;
        public static string FooterHomeLink => theme?.footerHomeLink;
        public static string FooterPrivacyLink => theme?.footerPrivacyLink;
        public static string FooterTermsLink => theme?.footerTermsLink;

        private static WhiteLabel theme;
        private static ColorPaletteResult colorTheme;
        private static ColorPaletteResult defaultColorTheme;
        private static Dictionary<(string, string), Color> colorPalette;

        public static System.Action OnColorPalletePopulated;

        /// <summary>
        /// Replacing the theme clears the colour cache and then notifies listeners, so they re-read
        /// colours only after the cache is reset.
        /// </summary>
        public static void PopulateColorPalette(WhiteLabel theme, ColorPaletteResult defaultTheme)
        {
            WhiteLabelConfig.theme = theme;
            // A null theme leaves colorTheme null, so every lookup falls back to the default
            // theme.
            WhiteLabelConfig.colorTheme = theme != null ? theme.theme.palette : null;
            WhiteLabelConfig.defaultColorTheme = defaultTheme;

            colorPalette = new Dictionary<(string, string), Color>();
            Debug.Log("<color=cyan>Color palette Set</color>");

            OnColorPalletePopulated?.Invoke();
        }

        public static Color GetColor(PaletteColor color)
        {
            return GetColor((color.ColorCategory, color.ColorName));
        }

        /// <summary>
        /// Results are cached per (category, name) pair, including the fallbacks, so a later theme
        /// change needs PopulateColorPalette to take effect.
        /// </summary>
        public static Color GetColor((string, string) colorRef)
        {
            if (!ColorPaletteExists)
            {
                return new Color();
            }

            if (colorPalette.ContainsKey(colorRef))
            {
                return colorPalette[colorRef];
            }

            Color color;

            // Any failure, such as a missing field or colour, falls back to the default theme. A
            // failure there propagates to the caller.
            try
            {
                color = GetColorStringFromTheme(colorRef, colorTheme);
            }
            catch
            {
                color = GetColorStringFromTheme(colorRef, defaultColorTheme);
            }

            colorPalette.Add(colorRef, color);

            return color;
        }

        /// <summary>
        /// Based on a list of words valid to be replaced, we take the updated reseller name from WhiteLabelConfig.Title and put it in place of those words
        /// </summary>
        /// <param name="originalText">text that will be checked for words that need to be replaced</param>
        /// <returns>The text replaced, if necessary</returns>
        public static string SetWhiteLabelName(string originalText)
        {
            if(string.IsNullOrEmpty(Title))
            {
                return originalText;
            }

            string replacedString = originalText;

            // Go through all the names to be replaced...
            for (int nameIndex = 0; nameIndex < vsbNames.Length; nameIndex++)
            {
                // ... and replace it by the reseller name!
                replacedString = replacedString.Replace(vsbNames[nameIndex], Title);
            }

            return replacedString;
        }

        private static Color GetColorStringFromTheme((string, string) colorRef, ColorPaletteResult theme)
        {
            string category = colorRef.Item1;
            string colorName = colorRef.Item2;

            Type resultType = typeof(ColorPaletteResult);
            // The category must be the exact name of a public field on ColorPaletteResult that
            // holds a JObject.
            FieldInfo valueField = resultType.GetField(category);
            JObject colors = (JObject) valueField.GetValue(theme);

            return stringToColor((string)colors[colorName]);
        }

        //
        //This will turn the string format from your palette to a real color!
        //
        private static Color stringToColor(string s)
        {
            // Hex strings are parsed by Unity, and a failed parse throws, so GetColor falls back to
            // the default theme. rgb values go from 0-255 to the 0 to 1 that Color expects; an
            // rgba alpha is already 0 to 1.
            if (s.Contains("#"))
            {
                if (!ColorUtility.TryParseHtmlString(s, out Color color))
                    throw new FormatException("Not a colour: " + s);

                return color;
            }
            else if (s.Contains("rgb"))
            {
                int index = s.IndexOf('(') + 1;

                // Takes the text between "(" and the final character, so "rgb(1,0,0)" gives
                // "1,0,0". Any other number of parts yields a zero colour.
                string[] rawValues = s.Substring(index, s.Length - (index + 1)).Split(',');

                Color color = new Color();

                if (rawValues.Length == 4)
                {
                    // Parsed in the invariant culture, so a decimal point reads the same under
                    // comma-decimal locales.
                    color = new Color(float.Parse(rawValues[0], CultureInfo.InvariantCulture) / 255f, float.Parse(rawValues[1], CultureInfo.InvariantCulture) / 255f, float.Parse(rawValues[2], CultureInfo.InvariantCulture) / 255f, float.Parse(rawValues[3], CultureInfo.InvariantCulture));

                }
                else if (rawValues.Length == 3)
                {
                    color = new Color(float.Parse(rawValues[0], CultureInfo.InvariantCulture) / 255f, float.Parse(rawValues[1], CultureInfo.InvariantCulture) / 255f, float.Parse(rawValues[2], CultureInfo.InvariantCulture) / 255f);
                }

                return color;
            }

            // it's not a valid color
            return new Color();
        }

        #region White Label Images
            public static Texture2D logo;
        #endregion
    }
}
