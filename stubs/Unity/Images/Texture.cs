// Stand-in for UnityEngine.Texture, Texture2D and TextureFormat (Unity engine), written for this
// project's callers: a Texture2D keeps its pixels (Color32, bottom row first, as in the engine),
// LoadImage reads a PNG and EncodeToPNG writes one; nothing is uploaded to a GPU, so Apply and
// ReadPixels (the screen is never drawn) do nothing.
using System;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4,
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        private Color32[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            SetSize(width, height, new Color32[Math.Max(0, width) * Math.Max(0, height)]);
        }

        internal Texture2D(int width, int height, Color32[] pixels)
        {
            SetSize(width, height, pixels);
        }

        private void SetSize(int w, int h, Color32[] data)
        {
            base.width = w;
            base.height = h;
            pixels = data;
        }

        public override int width
        {
            get => base.width;
            set => throw new NotSupportedException("Texture2D size cannot be set directly.");
        }

        public override int height
        {
            get => base.height;
            set => throw new NotSupportedException("Texture2D size cannot be set directly.");
        }

        /// <summary>The engine uploads the pixels to the GPU here; there is none.</summary>
        public void Apply()
        {
        }

        /// <summary>The engine copies the screen (or the active RenderTexture) here; nothing is drawn, so the pixels stay as they are.</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
        }

        /// <summary>Replaces the size and pixels with those of a PNG image; false (texture unchanged) when the data is not a readable PNG.</summary>
        public bool LoadImage(byte[] data)
        {
            if (!Png.TryDecode(data, out int w, out int h, out Color32[] decoded)) return false;
            SetSize(w, h, decoded);
            return true;
        }

        /// <summary>A PNG file (8-bit RGBA) of the pixels.</summary>
        public byte[] EncodeToPNG() => Png.Encode(width, height, pixels);

        /// <summary>Writes PNG bytes, not JPEG: no JPEG encoder is shipped, and every reader of these bytes (LoadImage, browsers, the server) accepts a PNG.</summary>
        public byte[] EncodeToJPG() => EncodeToPNG();
    }
}
