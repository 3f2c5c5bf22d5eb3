// Stand-in for UnityEngine.BoxCollider (Unity engine), written for this project's callers:
// a box given in the object's local space, placed in the world by its transform
// (position, rotation and lossy scale).
using System;

namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        [SerializeField]
        private Vector3 m_Center = Vector3.zero;
        [SerializeField]
        private Vector3 m_Size = Vector3.one;

        public Vector3 center
        {
            get { return m_Center; }
            set { m_Center = value; }
        }

        public Vector3 size
        {
            get { return m_Size; }
            set { m_Size = value; }
        }

        /// <summary>
        /// This box is worked out whether or not the collider is enabled, whereas Unity gives an
        /// empty box when the collider is disabled or its object is inactive.
        /// </summary>
        public override Bounds bounds
        {
            get
            {
                Vector3 half = m_Size * 0.5f;
                Bounds result = new Bounds(transform.TransformPoint(m_Center - half), Vector3.zero);
                for (int i = 1; i < 8; i++)
                {
                    Vector3 corner = new Vector3((i & 1) != 0 ? half.x : -half.x, (i & 2) != 0 ? half.y : -half.y, (i & 4) != 0 ? half.z : -half.z);
                    result.Encapsulate(transform.TransformPoint(m_Center + corner));
                }
                return result;
            }
        }

        /// <summary>
        /// Slab test in the box's local space. The ray is carried there through the transform, so
        /// its parameter stays the world distance.
        /// </summary>
        internal override bool IntersectRay(Ray ray, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            Vector3 origin = transform.InverseTransformPoint(ray.origin);
            Vector3 direction = transform.InverseTransformPoint(ray.origin + ray.direction) - origin;
            Vector3 half = new Vector3(Math.Abs(m_Size.x), Math.Abs(m_Size.y), Math.Abs(m_Size.z)) * 0.5f;
            Vector3 lo = m_Center - half;
            Vector3 hi = m_Center + half;
            float tEnter = float.NegativeInfinity;
            float tExit = float.PositiveInfinity;
            int enterAxis = -1;
            float enterSign = 0f;
            for (int axis = 0; axis < 3; axis++)
            {
                float o = Axis(origin, axis);
                float d = Axis(direction, axis);
                float min = Axis(lo, axis);
                float max = Axis(hi, axis);
                if (Math.Abs(d) < 1e-12f)
                {
                    if (o < min || o > max)
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (min - o) / d;
                float t2 = (max - o) / d;
                float sign = -1f;
                if (t1 > t2)
                {
                    (t1, t2) = (t2, t1);
                    sign = 1f;
                }
                if (t1 > tEnter)
                {
                    tEnter = t1;
                    enterAxis = axis;
                    enterSign = sign;
                }
                tExit = Math.Min(tExit, t2);
            }
            if (enterAxis < 0 || tEnter < 0f || tEnter > tExit)
            {
                return false;
            }
            Vector3 scale = transform.lossyScale;
            Vector3 local = Vector3.zero;
            if (enterAxis == 0) local.x = enterSign * Math.Sign(scale.x == 0f ? 1f : scale.x);
            if (enterAxis == 1) local.y = enterSign * Math.Sign(scale.y == 0f ? 1f : scale.y);
            if (enterAxis == 2) local.z = enterSign * Math.Sign(scale.z == 0f ? 1f : scale.z);
            distance = tEnter;
            normal = transform.TransformDirection(local).normalized;
            return true;
        }

        private static float Axis(Vector3 v, int axis) => axis == 0 ? v.x : axis == 1 ? v.y : v.z;
    }
}
