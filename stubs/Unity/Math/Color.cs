// Stand-in for UnityEngine.Color (Unity engine), written for this project's callers.
using System;
using System.Globalization;
using Newtonsoft.Json;

namespace UnityEngine
{
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public struct Color : IEquatable<Color>
    {
        [JsonProperty] public float r;
        [JsonProperty] public float g;
        [JsonProperty] public float b;
        [JsonProperty] public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public Color(float r, float g, float b) : this(r, g, b, 1f)
        {
        }

        public static Color white => new Color(1f, 1f, 1f, 1f);
        public static Color clear => new Color(0f, 0f, 0f, 0f);
        public static Color magenta => new Color(1f, 0f, 1f, 1f);

        public static Color Lerp(Color a, Color b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        public static Color operator -(Color a, Color b) => new Color(a.r - b.r, a.g - b.g, a.b - b.b, a.a - b.a);

        /// <summary>Equal when the four channels are within 1e-5 of each other, as the engine compares colours.</summary>
        public static bool operator ==(Color x, Color y)
        {
            Color d = x - y;
            return d.r * d.r + d.g * d.g + d.b * d.b + d.a * d.a < 9.99999944E-11f;
        }

        public static bool operator !=(Color x, Color y) => !(x == y);

        public bool Equals(Color other) => r.Equals(other.r) && g.Equals(other.g) && b.Equals(other.b) && a.Equals(other.a);
        public override bool Equals(object obj) => obj is Color other && Equals(other);
        /// <summary>
        /// HashCode.Combine is seeded afresh in each process, so this hash changes from run to run,
        /// unlike Unity, where a colour's hash comes from its channel values alone and stays fixed.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(r, g, b, a);

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
        }
    }
}
