// Stand-in for UnityEngine.TextAsset (Unity engine), written for this project's callers: the
// contents of a file loaded by Resources.Load, as text (UTF-8) and as bytes.
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] content;

        public TextAsset() : this("")
        {
        }

        public TextAsset(string text)
        {
            content = Encoding.UTF8.GetBytes(text ?? "");
        }

        internal TextAsset(byte[] bytes)
        {
            content = bytes ?? new byte[0];
        }

        public string text => new UTF8Encoding(false).GetString(content).TrimStart('\uFEFF');

        public byte[] bytes => (byte[])content.Clone();

        public override string ToString() => text;
    }
}
