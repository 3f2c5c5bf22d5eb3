// PNG reading and writing for the Texture2D stand-in (Unity engine's image import/export),
// written for this project: reads non-interlaced PNGs (grey, grey+alpha, RGB, RGBA at 8 or 16 bits,
// palette and grey at 1, 2, 4 or 8 bits, tRNS transparency) and writes 8-bit RGBA. Pixels are
// kept bottom row first, as the engine keeps them, so rows are flipped on the way in and out.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    internal static class Png
    {
        private static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
        private static readonly uint[] CrcTable = MakeCrcTable();

        public static bool TryDecode(byte[] data, out int width, out int height, out Color32[] pixels)
        {
            width = height = 0;
            pixels = null;
            if (data == null || data.Length < Signature.Length) return false;
            for (int i = 0; i < Signature.Length; i++)
            {
                if (data[i] != Signature[i]) return false;
            }
            try
            {
                return Decode(data, out width, out height, out pixels);
            }
            catch (Exception e) when (e is InvalidDataException || e is IndexOutOfRangeException || e is ArgumentException || e is OverflowException)
            {
                return false;
            }
        }

        private static bool Decode(byte[] data, out int width, out int height, out Color32[] pixels)
        {
            width = height = 0;
            pixels = null;
            int bitDepth = 0, colorType = 0, interlace = 0;
            byte[] palette = null, paletteAlpha = null, transparentKey = null;
            var compressed = new MemoryStream();
            int pos = Signature.Length;
            bool ended = false;
            while (!ended && pos + 8 <= data.Length)
            {
                int length = ReadInt(data, pos);
                string type = System.Text.Encoding.ASCII.GetString(data, pos + 4, 4);
                int start = pos + 8;
                if (length < 0 || start + length > data.Length) return false;
                switch (type)
                {
                    case "IHDR":
                        width = ReadInt(data, start);
                        height = ReadInt(data, start + 4);
                        bitDepth = data[start + 8];
                        colorType = data[start + 9];
                        interlace = data[start + 12];
                        break;
                    case "PLTE":
                        palette = Slice(data, start, length);
                        break;
                    case "tRNS":
                        if (colorType == 3) paletteAlpha = Slice(data, start, length);
                        else transparentKey = Slice(data, start, length);
                        break;
                    case "IDAT":
                        compressed.Write(data, start, length);
                        break;
                    case "IEND":
                        ended = true;
                        break;
                }
                pos = start + length + 4;
            }
            // Interlaced images are always rejected here, so loading one fails in this stub,
            // unlike Unity's image loading, which accepts them.
            if (width <= 0 || height <= 0 || (long)width * height > (1L << 28) || interlace != 0) return false;
            int channels;
            switch (colorType)
            {
                case 0: channels = 1; break;
                case 2: channels = 3; break;
                case 3: channels = 1; break;
                case 4: channels = 2; break;
                case 6: channels = 4; break;
                default: return false;
            }
            bool depthOk = colorType == 0 || colorType == 3
                ? bitDepth == 1 || bitDepth == 2 || bitDepth == 4 || bitDepth == 8 || (colorType == 0 && bitDepth == 16)
                : bitDepth == 8 || bitDepth == 16;
            if (!depthOk || (colorType == 3 && palette == null)) return false;

            int bitsPerPixel = channels * bitDepth;
            int stride = (width * bitsPerPixel + 7) / 8;
            int bytesPerPixel = Math.Max(1, bitsPerPixel / 8);
            byte[] raw = Inflate(compressed.ToArray(), (stride + 1) * height);
            if (raw == null) return false;

            pixels = new Color32[width * height];
            var previous = new byte[stride];
            var row = new byte[stride];
            for (int y = 0; y < height; y++)
            {
                int offset = y * (stride + 1);
                int filter = raw[offset];
                Array.Copy(raw, offset + 1, row, 0, stride);
                if (!Unfilter(filter, row, previous, bytesPerPixel)) return false;
                int target = (height - 1 - y) * width;
                for (int x = 0; x < width; x++)
                {
                    pixels[target + x] = ReadPixel(row, x, colorType, bitDepth, channels, palette, paletteAlpha, transparentKey);
                }
                var swap = previous;
                previous = row;
                row = swap;
            }
            return true;
        }

        private static byte[] Inflate(byte[] compressed, int expected)
        {
            var output = new byte[expected];
            using (var zlib = new ZLibStream(new MemoryStream(compressed), CompressionMode.Decompress))
            {
                int read = 0;
                while (read < expected)
                {
                    int n = zlib.Read(output, read, expected - read);
                    if (n == 0) return null;
                    read += n;
                }
            }
            return output;
        }

        private static bool Unfilter(int filter, byte[] row, byte[] previous, int bpp)
        {
            for (int i = 0; i < row.Length; i++)
            {
                int left = i >= bpp ? row[i - bpp] : 0;
                int up = previous[i];
                int upLeft = i >= bpp ? previous[i - bpp] : 0;
                switch (filter)
                {
                    case 0: break;
                    case 1: row[i] = (byte)(row[i] + left); break;
                    case 2: row[i] = (byte)(row[i] + up); break;
                    case 3: row[i] = (byte)(row[i] + ((left + up) >> 1)); break;
                    case 4: row[i] = (byte)(row[i] + Paeth(left, up, upLeft)); break;
                    default: return false;
                }
            }
            return true;
        }

        private static int Paeth(int a, int b, int c)
        {
            int p = a + b - c;
            int pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
            if (pa <= pb && pa <= pc) return a;
            return pb <= pc ? b : c;
        }

        /// <summary>Sample number `index` of a row (scaled to 8 bits for grey at low depths, high byte at 16 bits).</summary>
        private static int Sample(byte[] row, int index, int bitDepth)
        {
            switch (bitDepth)
            {
                case 8: return row[index];
                case 16: return row[index * 2];
                default:
                    int bit = index * bitDepth;
                    int value = (row[bit / 8] >> (8 - bitDepth - bit % 8)) & ((1 << bitDepth) - 1);
                    return value;
            }
        }

        private static int Sample16(byte[] row, int index) => (row[index * 2] << 8) | row[index * 2 + 1];

        private static Color32 ReadPixel(byte[] row, int x, int colorType, int bitDepth, int channels, byte[] palette, byte[] paletteAlpha, byte[] key)
        {
            int first = x * channels;
            switch (colorType)
            {
                case 3:
                {
                    int index = Sample(row, x, bitDepth);
                    if (index * 3 + 2 >= palette.Length) return new Color32(0, 0, 0, 255);
                    byte alpha = paletteAlpha != null && index < paletteAlpha.Length ? paletteAlpha[index] : (byte)255;
                    return new Color32(palette[index * 3], palette[index * 3 + 1], palette[index * 3 + 2], alpha);
                }
                case 0:
                {
                    int raw = bitDepth == 16 ? Sample16(row, x) : Sample(row, x, bitDepth);
                    byte grey = (byte)(bitDepth == 16 ? raw >> 8 : raw * 255 / ((1 << bitDepth) - 1));
                    bool transparent = key != null && key.Length >= 2 && raw == ((key[0] << 8) | key[1]);
                    return new Color32(grey, grey, grey, transparent ? (byte)0 : (byte)255);
                }
                case 4:
                {
                    byte grey = (byte)Sample(row, first, bitDepth);
                    return new Color32(grey, grey, grey, (byte)Sample(row, first + 1, bitDepth));
                }
                case 2:
                {
                    byte r = (byte)Sample(row, first, bitDepth), g = (byte)Sample(row, first + 1, bitDepth), b = (byte)Sample(row, first + 2, bitDepth);
                    bool transparent = key != null && key.Length >= 6 && (bitDepth == 16
                        ? Sample16(row, first) == ((key[0] << 8) | key[1]) && Sample16(row, first + 1) == ((key[2] << 8) | key[3]) && Sample16(row, first + 2) == ((key[4] << 8) | key[5])
                        : r == key[1] && g == key[3] && b == key[5]);
                    return new Color32(r, g, b, transparent ? (byte)0 : (byte)255);
                }
                default:
                    return new Color32((byte)Sample(row, first, bitDepth), (byte)Sample(row, first + 1, bitDepth), (byte)Sample(row, first + 2, bitDepth), (byte)Sample(row, first + 3, bitDepth));
            }
        }

        /// <summary>An 8-bit RGBA PNG of the pixels (bottom row first in the array, top row first in the file).</summary>
        public static byte[] Encode(int width, int height, Color32[] pixels)
        {
            var raw = new byte[(width * 4 + 1) * height];
            int i = 0;
            for (int y = height - 1; y >= 0; y--)
            {
                raw[i++] = 0;
                for (int x = 0; x < width; x++)
                {
                    var p = pixels[y * width + x];
                    raw[i++] = p.r;
                    raw[i++] = p.g;
                    raw[i++] = p.b;
                    raw[i++] = p.a;
                }
            }
            var compressed = new MemoryStream();
            using (var zlib = new ZLibStream(compressed, CompressionLevel.Optimal, true))
            {
                zlib.Write(raw, 0, raw.Length);
            }
            var header = new byte[13];
            WriteInt(header, 0, width);
            WriteInt(header, 4, height);
            header[8] = 8;
            header[9] = 6;
            var file = new MemoryStream();
            file.Write(Signature, 0, Signature.Length);
            WriteChunk(file, "IHDR", header);
            WriteChunk(file, "IDAT", compressed.ToArray());
            WriteChunk(file, "IEND", Array.Empty<byte>());
            return file.ToArray();
        }

        private static void WriteChunk(Stream stream, string type, byte[] body)
        {
            var bytes = new byte[12 + body.Length];
            WriteInt(bytes, 0, body.Length);
            System.Text.Encoding.ASCII.GetBytes(type, 0, 4, bytes, 4);
            Array.Copy(body, 0, bytes, 8, body.Length);
            WriteInt(bytes, 8 + body.Length, (int)Crc(bytes, 4, body.Length + 4));
            stream.Write(bytes, 0, bytes.Length);
        }

        private static uint[] MakeCrcTable()
        {
            var table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                table[n] = c;
            }
            return table;
        }

        private static uint Crc(byte[] data, int start, int length)
        {
            uint c = 0xFFFFFFFFu;
            for (int i = start; i < start + length; i++) c = CrcTable[(c ^ data[i]) & 0xFF] ^ (c >> 8);
            return c ^ 0xFFFFFFFFu;
        }

        private static int ReadInt(byte[] data, int at) => (data[at] << 24) | (data[at + 1] << 16) | (data[at + 2] << 8) | data[at + 3];

        private static void WriteInt(byte[] data, int at, int value)
        {
            data[at] = (byte)(value >> 24);
            data[at + 1] = (byte)(value >> 16);
            data[at + 2] = (byte)(value >> 8);
            data[at + 3] = (byte)value;
        }

        private static byte[] Slice(byte[] data, int start, int length)
        {
            var result = new byte[length];
            Array.Copy(data, start, result, 0, length);
            return result;
        }
    }
}
