// Stand-in for UnityEngine.Material (Unity engine), written for this project's callers: a shader
// and named properties kept in dictionaries. Nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, Vector2> textureScales = new Dictionary<string, Vector2>();

        protected Material()
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
            colors["_Color"] = Color.white;
        }

        /// <summary>A copy of the source's shader, name and properties.</summary>
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
            textureScales = new Dictionary<string, Vector2>(source.textureScales);
        }

        public Shader shader { get; set; }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public void SetColor(string name, Color value) => colors[name] = value;

        public Color GetColor(string name) => colors.TryGetValue(name, out Color value) ? value : default;

        public void SetTextureScale(string name, Vector2 value) => textureScales[name] = value;
    }
}
