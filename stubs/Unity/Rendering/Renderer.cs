// Stand-in for UnityEngine.Renderer and MeshRenderer (Unity engine), written for this project's
// callers: materials (reading .material gives this renderer its own copy, as in the engine) and
// world bounds from the mesh and the transform. Nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField]
        private bool m_Enabled = true;
        [SerializeField]
        private Material[] m_Materials = new Material[0];

        private readonly HashSet<Material> ownCopies = new HashSet<Material>();
        private Bounds? boundsOverride;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { SetFirst(value); }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = value != null ? (Material[])value.Clone() : new Material[0]; }
        }

        /// <summary>This renderer's own copy of its first material, made on first read.</summary>
        public Material material
        {
            get { return m_Materials.Length > 0 ? OwnCopy(0) : null; }
            set { SetFirst(value); }
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_Materials.Length; i++)
                {
                    OwnCopy(i);
                }
                return (Material[])m_Materials.Clone();
            }
            set { sharedMaterials = value; }
        }

        /// <summary>The world axis-aligned box of the mesh as placed by the transform; setting it overrides that.</summary>
        public Bounds bounds
        {
            get
            {
                if (boundsOverride.HasValue)
                {
                    return boundsOverride.Value;
                }
                Bounds? local = LocalMeshBounds();
                if (!local.HasValue)
                {
                    return new Bounds(transform.position, Vector3.zero);
                }
                Vector3 center = local.Value.center;
                Vector3 half = local.Value.extents;
                Bounds result = new Bounds(transform.TransformPoint(center - half), Vector3.zero);
                for (int i = 1; i < 8; i++)
                {
                    Vector3 corner = new Vector3((i & 1) != 0 ? half.x : -half.x, (i & 2) != 0 ? half.y : -half.y, (i & 4) != 0 ? half.z : -half.z);
                    result.Encapsulate(transform.TransformPoint(center + corner));
                }
                return result;
            }
            // Once set, the override is kept for good: this stub has no ResetBounds, which in
            // Unity returns the renderer to its computed bounds.
            set { boundsOverride = value; }
        }

        internal virtual Bounds? LocalMeshBounds() => null;

        private void SetFirst(Material value)
        {
            if (m_Materials.Length == 0)
            {
                m_Materials = new Material[1];
            }
            m_Materials[0] = value;
        }

        private Material OwnCopy(int index)
        {
            Material shared = m_Materials[index];
            if (shared == null || ownCopies.Contains(shared))
            {
                return shared;
            }
            Material copy = new Material(shared);
            copy.name = shared.name + " (Instance)";
            ownCopies.Add(copy);
            m_Materials[index] = copy;
            return copy;
        }
    }

    public class MeshRenderer : Renderer
    {
        internal override Bounds? LocalMeshBounds()
        {
            MeshFilter filter = GetComponent<MeshFilter>();
            if (filter == null || filter.sharedMesh == null)
            {
                return null;
            }
            return filter.sharedMesh.bounds;
        }
    }
}
