// Stand-in for UnityEngine.Camera (Unity engine), written for this project's callers: a plain
// pinhole (or orthographic) projection from the camera's position and rotation onto a screen of
// pixelWidth x pixelHeight pixels, origin at the bottom left. Nothing is drawn.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        [SerializeField]
        private float m_FieldOfView = 60f;
        [SerializeField]
        private bool m_Orthographic;
        [SerializeField]
        private float m_OrthographicSize = 5f;
        [SerializeField]
        private float m_NearClipPlane = 0.3f;
        [SerializeField]
        private float m_FarClipPlane = 1000f;
        [SerializeField]
        private Color m_BackgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        [SerializeField]
        private RenderTexture m_TargetTexture;

        /// <summary>The first enabled camera tagged "MainCamera", or else the first enabled camera.</summary>
        public static Camera main
        {
            get
            {
                Camera[] cameras = FindObjectsOfType<Camera>();
                foreach (Camera camera in cameras)
                {
                    if (camera.CompareTag("MainCamera"))
                    {
                        return camera;
                    }
                }
                return cameras.Length > 0 ? cameras[0] : null;
            }
        }

        /// <summary>The vertical field of view in degrees.</summary>
        public float fieldOfView
        {
            get { return m_FieldOfView; }
            set { m_FieldOfView = value; }
        }

        public bool orthographic
        {
            get { return m_Orthographic; }
            set { m_Orthographic = value; }
        }

        /// <summary>Half the height of the orthographic view, in world units.</summary>
        public float orthographicSize
        {
            get { return m_OrthographicSize; }
            set { m_OrthographicSize = value; }
        }

        public float nearClipPlane
        {
            get { return m_NearClipPlane; }
            set { m_NearClipPlane = value; }
        }

        public float farClipPlane
        {
            get { return m_FarClipPlane; }
            set { m_FarClipPlane = value; }
        }

        public Color backgroundColor
        {
            get { return m_BackgroundColor; }
            set { m_BackgroundColor = value; }
        }

        public RenderTexture targetTexture
        {
            get { return m_TargetTexture; }
            set { m_TargetTexture = value; }
        }

        public int pixelWidth => m_TargetTexture != null ? m_TargetTexture.width : Screen.width;
        public int pixelHeight => m_TargetTexture != null ? m_TargetTexture.height : Screen.height;
        public float aspect => pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f;

        /// <summary>Nothing is drawn.</summary>
        public void Render()
        {
        }

        /// <summary>Screen pixels of a world point; z is its depth in front of the camera, in world units.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfHeight;
            if (m_Orthographic)
            {
                halfHeight = m_OrthographicSize;
            }
            else
            {
                float depth = Math.Abs(local.z) < 1e-7f ? 1e-7f : local.z;
                halfHeight = depth * TanHalfFov();
            }
            float halfWidth = halfHeight * aspect;
            return new Vector3((local.x / halfWidth + 1f) * 0.5f * pixelWidth, (local.y / halfHeight + 1f) * 0.5f * pixelHeight, local.z);
        }

        /// <summary>The world point at screen pixels (x, y) and depth z in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float halfHeight = m_Orthographic ? m_OrthographicSize : position.z * TanHalfFov();
            float halfWidth = halfHeight * aspect;
            float nx = pixelWidth > 0 ? position.x / pixelWidth * 2f - 1f : 0f;
            float ny = pixelHeight > 0 ? position.y / pixelHeight * 2f - 1f : 0f;
            Vector3 local = new Vector3(nx * halfWidth, ny * halfHeight, position.z);
            return transform.position + transform.rotation * local;
        }

        /// <summary>A ray from the near plane through the screen point (along the view for an orthographic camera).</summary>
        public Ray ScreenPointToRay(Vector3 pos)
        {
            Vector3 origin = ScreenToWorldPoint(new Vector3(pos.x, pos.y, m_NearClipPlane));
            Vector3 direction = m_Orthographic ? transform.rotation * Vector3.forward : origin - transform.position;
            return new Ray(origin, direction);
        }

        private float TanHalfFov() => (float)Math.Tan(m_FieldOfView * Mathf.Deg2Rad * 0.5f);
    }
}
