using UnityEngine;
using VSBCommon.Remote.Types;

namespace DORRATEC
{
    /// <summary>
    /// Holds the spec being edited in the room.
    /// </summary>
    public class SpecBuilder : MonoBehaviour
    {
        public static SpecBuilder Instance;

        public SpecResult currentSpec;

        private void Awake()
        {
            Instance = this;
        }
    }
}
