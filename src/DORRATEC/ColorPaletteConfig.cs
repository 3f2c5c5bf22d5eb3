/*
 * Resolves named theme colours to Unity Colors. PopulateColorPalette must run first: it stores the
 * active and default themes and empties the cache, and until then GetColor returns a zeroed Color.
 * Each lookup reads the field named by the category from the theme by reflection, takes that JSON
 * object's colorName entry as a string and parses it. If anything in that chain throws for the
 * active theme, the default theme is tried instead. Results are cached per category and name until
 * the next population.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using VSBCommon.Remote.Types;
using Newtonsoft.Json.Linq;

namespace DORRATEC
{
    public class ColorPaletteConfig
    {
        /// <summary>
        /// True once PopulateColorPalette has run, since only it assigns the cache.
        /// </summary>
        public static bool ColorPaletteExists { get { return colorPalette != null; } }

        private static ColorPaletteResult colorTheme;
        private static ColorPaletteResult defaultTheme;
        private static Dictionary<(string category, string colorName), Color> colorPalette;

        public static Action OnColorPalletePopulated;
        public static Texture2D logo;

        public static void PopulateColorPalette(ColorPaletteResult theme, ColorPaletteResult defaultTheme)
        {
            ColorPaletteConfig.colorTheme = theme;
            ColorPaletteConfig.defaultTheme = defaultTheme;
            // A fresh dictionary drops colours cached from the previous themes, so later lookups
            // read the new ones.
            colorPalette = new Dictionary<(string category, string colorName), Color>();
            Debug.Log($"<color=cyan>Color palette Set</color>");
            // Subscribers are notified after the themes and cache are in place, so they can call
            // GetColor straight away.
            OnColorPalletePopulated?.Invoke();
        }

        public static Color GetColor(PaletteColor color)
        {
            return GetColor((category: color.ColorCategory, colorName: color.ColorName));
        }

        public static Color GetColor((string category, string colorName) colorRef)
        {
            if (!ColorPaletteExists)
                return new Color();

            if (colorPalette.ContainsKey(colorRef)) return colorPalette[colorRef];

            Color col;

            try
            {
                col = GetColorStringFromTheme(colorRef, colorTheme);
            }
            catch
            {
                // If the default theme also throws, the exception leaves GetColor and nothing is
                // cached for this key.
                col = GetColorStringFromTheme(colorRef, defaultTheme);
            }

            // Only reached when parsing succeeded, so each key is added once and repeat calls
            // return through the ContainsKey check above.
            colorPalette.Add(colorRef, col);
            return col;
        }

        private static Color GetColorStringFromTheme((string category, string colorName) colorRef, ColorPaletteResult theme)
        {
            string category = colorRef.category;
            string colorName = colorRef.colorName;
            // A missing field, a value that is not a JObject, or an absent entry ends in an
            // exception here or in stringToColor, which GetColor turns into the fallback.
            string colorString = (string)((JObject)typeof(ColorPaletteResult).GetField(category).GetValue(theme))[colorName];

            return stringToColor(colorString);
        }

        private static Color stringToColor(string s)
        {
            if (s.Contains("#"))
            {
                // A malformed hex throws, so GetColor falls back to the default theme.
                if (!ColorUtility.TryParseHtmlString(s, out Color newCol))
                    throw new FormatException("Not a colour: " + s);
                return newCol;
            } 
            else if (s.Contains("rgb"))
            {
                int index = s.IndexOf('(')+1;
                // Takes the text between '(' and the last character, so "rgba(255,0,0,0.5)" yields
                // four values; red, green and blue go from 0-255 to 0-1, alpha is already 0-1.
                string[] values = s.Substring(index, s.Length-(index+1)).Split(',');

                Color parseRGB = new Color();
                // With four values alpha is taken as given, and with three the Color constructor
                // sets alpha to 1. Any other count leaves the zeroed Color, and a value
                // float.Parse rejects throws.
                if (values.Length == 4)
                {
                    parseRGB = new Color(float.Parse(values[0], CultureInfo.InvariantCulture) / 255f, float.Parse(values[1], CultureInfo.InvariantCulture) / 255f, float.Parse(values[2], CultureInfo.InvariantCulture) / 255f, float.Parse(values[3], CultureInfo.InvariantCulture));
                }
                else if (values.Length == 3)
                {
                    parseRGB = new Color(float.Parse(values[0], CultureInfo.InvariantCulture) / 255f, float.Parse(values[1], CultureInfo.InvariantCulture) / 255f, float.Parse(values[2], CultureInfo.InvariantCulture) / 255f);
                }

                return parseRGB;
            }        
        // Strings with neither '#' nor "rgb" give a zeroed, fully transparent Color rather than an
        // exception, so they get no fallback and are cached as is.
        return new Color();
        }
    }
}
