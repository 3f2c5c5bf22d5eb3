/*
 * Static helpers cover several jobs: converting between inches, feet and metres, comparing angles
 * within a tolerance, and tiling textures on mesh materials. They also capture and save textures,
 * look up quality levels by name, and truncate, compare, replace and escape characters in strings.
 * A stored UTC offset shifts times. The only state the helpers keep is the escape character list
 * and that offset, which stays zero until SetUTCOffset runs.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;

namespace DORRATEC
{
    public static class Utils
    {
        public enum VsbSupportedImageFormat { PNG, JPG, TIFF, PDF };

        public static readonly Vector3 VECTOR3_MAX = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);

        /// <summary>
        /// Treshold for determining if 2 angles are same
        /// </summary>
        private static readonly float ANGLE_EQUAL_TRESHOLD = 0.001f;

        /// <summary>
        /// Backslash comes before the quote so the backslashes added in front of quotes are not
        /// escaped again. For example, a"b\ becomes a\"b\\, where the reverse order would give
        /// a\\"b\\.
        /// </summary>
        static char[] incompatibleChars = { '\\', '"' };
        static string replaceIncompatiblecharsPlaceholderString = "&#)##^(%$";


        /// <summary>
        /// 0.0254 is metres per inch, so 10 inches gives 0.254.
        /// </summary>
        public static float InchToMetre(float inches)
        {
            return inches * 0.0254f;
        }

        public static float InchToFeet(float inches)
        {
            // 0.083333 approximates 1/12, so 18 inches gives about 1.5 feet.
            return inches * 0.083333f;
        }

        public static float FootToMetre(float feet)
        {
            return feet * 0.3048f;
        }

        public static void MetreToFootAndInch(float metres, out int inches, out int feet)
        {
            // 39.37 is inches per metre. The value is rounded to whole inches before it is split,
            // so 1 metre gives 39 inches: inches = 3 and feet = 3. Negative input gives a negative
            // remainder, so both parts come out negative.
            int totalInches = Mathf.RoundToInt(metres * 39.37f);
            inches = totalInches % 12;
            feet = (totalInches - inches) / 12;
        }

        public static float FootAndInchToMetre(float feet, float inches)
        {
            return inches * 0.0254f + feet * 0.3048f;
        }

        //
        // Returns if angle1 and angle2 are approx. equal on each axis
        //
        public static bool AnglesAreEqual(Vector3 angle1, Vector3 angle2)
        {
            // Each axis is compared directly with no wraparound, so 0 and 360 degrees count as
            // different.
            return Mathf.Abs(angle1.x - angle2.x) < ANGLE_EQUAL_TRESHOLD
                && Mathf.Abs(angle1.y - angle2.y) < ANGLE_EQUAL_TRESHOLD
                && Mathf.Abs(angle1.z - angle2.z) < ANGLE_EQUAL_TRESHOLD;
        }

        //
        // Fits texture on quad material by setting its scale to quad's scale
        //
        public static bool FitQuadTextureScale(GameObject quad)
        {
            if (quad == null)
            {
                return false;
            }

            MeshRenderer renderer = quad.GetComponent<MeshRenderer>();
            if (renderer == null)
            {
                return false;
            }

            // The Vector3 is narrowed to x and y, so a quad scaled 3 by 2 tiles its texture 3 by 2
            // times and z is ignored. Reading renderer.material gives this renderer its own
            // material instance, so other objects sharing the material keep their tiling.
            Vector2 scale =  quad.transform.localScale;
            renderer.material.SetTextureScale("_MainTex", scale);
            renderer.material.SetTextureScale("_DetailAlbedoMap", scale);

            return true;
        }

        public static bool SetRendererMaterialTileScale(GameObject go, Vector2 tileScale)
        {
            if (go == null)
            {
                return false;
            }

            MeshRenderer renderer = go.GetComponent<MeshRenderer>();
            if (renderer == null)
            {
                return false;
            }

            // These property names differ from the _MainTex used by FitQuadTextureScale, so the
            // two helpers target different material layouts.
            renderer.material.SetTextureScale("_BaseColorMap", tileScale);
            renderer.material.SetTextureScale("_DetailAlbedoMap", tileScale);

            return true;
        }

        public static string TruncateString(string str, int maxLength)
        {
            // Null, empty and short strings come back unchanged. Otherwise the result is maxLength
            // + 3 characters, so "abcdef" with 3 gives "abc...". A negative maxLength makes
            // Substring throw.
            if (string.IsNullOrEmpty(str) || str.Length <= maxLength)
            {
                return str;
            }

            return str.Substring(0, maxLength) + "...";
        }

        public static void SaveTextureToFile(Texture2D texture, string fullpath, VsbSupportedImageFormat format = VsbSupportedImageFormat.PNG)
        {
            byte[] bytes;
            string extention;
            // Only JPG or PNG supported at the moment
            if (format == VsbSupportedImageFormat.JPG)
            {
                bytes = texture.EncodeToJPG();
                extention = ".jpg";
            }
            else
            {
                // Every format other than JPG, TIFF and PDF included, is encoded as PNG.
                bytes = texture.EncodeToPNG();
                extention = ".png";
            }
            
            try
            {
                // The extension is appended here, so fullpath should not already carry one. Write
                // errors such as a missing folder are only logged, while encoding errors above are
                // not caught. EnsureDirectoryExists can create the folder beforehand.
                File.WriteAllBytes(fullpath + extention, bytes);
            }
            catch (Exception e)
            {
                Debug.LogWarning(e);
            }
        }

        /// <summary>
        /// CreateDirectory also creates any missing parent folders.
        /// </summary>
        public static void EnsureDirectoryExists(string directory)
        {
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
        }

        public static void SetQualityByName(string levelName)
        {
            string[] names = QualitySettings.names;
            for (int i = 0; i < names.Length; i++)
            {
                if (levelName == names[i])
                {
                    // The match is exact and case-sensitive, and the first match wins. Passing
                    // true applies the expensive changes of the level as well.
                    QualitySettings.SetQualityLevel(i, true);
                    return;
                }
            }
            Debug.LogWarning("<color=red> Specified quality level doesn't exist!</color>");
        }

        public static string GetQualityName(int qLevel)
        {
            string[] names = QualitySettings.names;
            // The loop returns names[qLevel] only when qLevel is between 0 and names.Length - 1.
            // Any other value logs a warning and returns null.
            for (int i = 0; i < names.Length; i++)
            {
                if (qLevel == i)
                {
                    return names[i];
                }
            }

            Debug.LogWarning("<color=red> Specified quality level doesn't exist!</color>");
            return null; 
        }

        public static Texture2D ToTexture2D(RenderTexture renderTexture)
        {
            // RGB24 drops alpha, and no mipmaps are made. The caller owns the new texture.
            Texture2D texture = new Texture2D(renderTexture.width, renderTexture.height, TextureFormat.RGB24, false);
            RenderTexture currentActiveRT = RenderTexture.active;
            // ReadPixels reads from whichever render texture is active. The target is made active
            // only for the read, and the previous one is restored afterwards so global render
            // state is left as it was found.
            RenderTexture.active = renderTexture;
            texture.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);
            texture.Apply();
            RenderTexture.active = currentActiveRT;
            return texture;
        }

        public static bool CompareStrings(string s1, string s2, string charsToTreatAsSame)
        {
            // Every character after the first is folded into the first: with "-_ ", both "a_b" and
            // "a b" become "a-b". Lowercasing happens inside the loop, so with fewer than two
            // characters the comparison stays case-sensitive. Null arguments throw.
            var chs = charsToTreatAsSame.ToCharArray();

            for(int i = 1; i < chs.Length; i++)
            {
                s1 = s1.Replace(chs[i], chs[0]).ToLowerInvariant();
                s2 = s2.Replace(chs[i], chs[0]).ToLowerInvariant();
            }

            return s1 == s2;
    }

        /// <summary>
        /// Replaces the oldChar with the newChar at its <i>nthOccurrence</i> occurrence. If <i>nthOccurrence</i> is negative,
        /// searches for the occurrences from the end of the string
        /// </summary>
        /// <param name="mainString">The string to be altered</param>
        /// <param name="oldChar">The character that is to be replaced</param>
        /// <param name="newChar">The character that is to replace <i>oldChar</i></param>
        /// <param name="nthOccurrence">The nth occurrence of <i>oldChar</i> n indexes from back of the string</param>
        /// <param name="alteredString">The final string after replacing</param>
        /// <returns> True if the repalcement takes place, false otherwise</returns>
        public static bool ReplaceChar(string mainString, char oldChar, char newChar, int nthOccurrence, out string alteredString) 
        {
            bool isReplaced = false;
            int length = mainString.Length;
            char[] mainCharArray = mainString.ToCharArray();

            int occurrenceTracker = 0;
            // For each position this holds the zero-based ordinal of oldChar there, or -1 for any
            // other character. For example, "a.b.c" with '.' gives [-1,0,-1,1,-1].
            int[] occurrenceIndex = new int [length];

            /* Marking */
            for (int i = 0; i < length; i++)
            {
                /* Oldchar found*/
                if(mainString[i] == oldChar)
                    occurrenceIndex[i] = occurrenceTracker++;
                else
                    occurrenceIndex[i] = -1;
            }

            /* Error check */
            if (occurrenceTracker == 0)
            {
                alteredString = mainString;
                return false;
            }
            else if ((nthOccurrence < -occurrenceTracker) || (nthOccurrence > occurrenceTracker-1))
            {
                // Valid n runs from -count to count - 1. Out of range gives a null string, while
                // the no-occurrence case above returns the input.
                alteredString = null;

                return false;
            }
            else
            {
                // This maps a negative n to its ordinal counted from the end and leaves a
                // non-negative n unchanged. With 2 dots, -1 becomes (2 - 1) % 2 = 1, so "a.b.c"
                // with '_' turns into "a.b_c", and 0 stays (2 + 0) % 2 = 0.
                nthOccurrence = (occurrenceTracker + nthOccurrence) % occurrenceTracker;

                for (int i = 0; i < length; i++)
                {
                    /* Replace */
                    if (occurrenceIndex[i] == nthOccurrence)
                    {
                        mainCharArray[i] = newChar;
                        isReplaced = true;
                    }
                }

                alteredString = new string(mainCharArray);

                return isReplaced;
            }
        }

        public static string FixIncompatibleChars(string originalString)
        {
            string result = originalString;

            for (int i = 0; i < incompatibleChars.Length; i++)
            {
                // Escapes each backslash, then each quote, with a backslash, so that the string
                // reads back as it was given.
                if (originalString.Contains(incompatibleChars[i].ToString()))
                {
                    result = result.Replace(incompatibleChars[i].ToString(), @"\" + incompatibleChars[i].ToString());
                }
            }

            return result;
        }

        /// <summary>
        /// Stays zero until SetUTCOffset has been called; until then conversion leaves times
        /// unchanged.
        /// </summary>
        private static TimeSpan utcOffset;

        /// <summary>
        /// Set the local UTC offset
        /// </summary>
        public static void SetUTCOffset()
        {
            // The offset is taken at the moment of the call, so a daylight-saving change
            // afterwards is not reflected until this is called again.
            utcOffset = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now);
        }

        /// <summary>
        /// Converts Gmt time to local time
        /// </summary>
        /// <param name="timeToConvert">Reference gmt time</param>
        /// <returns> Local time</returns>
        public static DateTime ConvertGMTTimeToLocal(DateTime timeToConvert)
        {
            // The stored offset is added without changing the DateTime's Kind, so an offset of +2
            // hours turns 10:00 into 12:00.
            return timeToConvert.Add(utcOffset);
        }
    }
}
