// Stand-in for UnityEngine.ReflectionProbe (Unity engine), written for this project's callers:
// a holder for the probe box. Nothing is rendered.
namespace UnityEngine
{
    public class ReflectionProbe : Behaviour
    {
        private static int renders;

        [SerializeField]
        private Vector3 m_BoxOffset;
        [SerializeField]
        private Vector3 m_BoxSize = new Vector3(10f, 10f, 10f);

        /// <summary>The box centre, relative to the probe's position.</summary>
        public Vector3 center
        {
            get { return m_BoxOffset; }
            set { m_BoxOffset = value; }
        }

        public Vector3 size
        {
            get { return m_BoxSize; }
            set { m_BoxSize = value; }
        }

        /// <summary>Asks for a refresh of the probe; returns the id of that render.</summary>
        public int RenderProbe()
        {
            return ++renders;
        }
    }
}
