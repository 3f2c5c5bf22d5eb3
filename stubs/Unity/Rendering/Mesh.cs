// Stand-in for UnityEngine.Mesh (Unity engine), written for this project's callers: the bounds
// that renderers measure. Nothing is drawn.
namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        /// <summary>The local axis-aligned box around the vertices.</summary>
        public Bounds bounds { get; set; }
    }
}
