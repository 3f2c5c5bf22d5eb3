// Stand-in for UnityEngine.Mesh (Unity engine), written for this project's callers: vertex data
// and the bounds that renderers measure. Nothing is drawn.
namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        private Vector3[] m_Vertices = new Vector3[0];

        public Vector3[] vertices
        {
            get { return (Vector3[])m_Vertices.Clone(); }
            set
            {
                m_Vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0];
                RecalculateBounds();
            }
        }

        public int[] triangles { get; set; } = new int[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Vector3[] normals { get; set; } = new Vector3[0];

        /// <summary>The local axis-aligned box around the vertices.</summary>
        public Bounds bounds { get; set; }

        public void Clear()
        {
            m_Vertices = new Vector3[0];
            triangles = new int[0];
            uv = new Vector2[0];
            normals = new Vector3[0];
            bounds = default;
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0)
            {
                bounds = default;
                return;
            }
            Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (Vector3 v in m_Vertices)
            {
                b.Encapsulate(v);
            }
            bounds = b;
        }
    }
}
