using UnityEngine;

namespace DORRATEC
{
    /// <summary>
    /// What the placement ray hit: whether it is part of the room or a product (a drawing may rest
    /// on those), its tag, the object, the hit itself and its point.
    /// </summary>
    public class RayHitMetadata
    {
        public bool isWorldHit;
        public string worldTag;
        public GameObject worldElementHit;
        public RaycastHit worldHitInfo;
        public Vector3 worldHitPosition;
    }
}
