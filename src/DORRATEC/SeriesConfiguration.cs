using System.Collections.Generic;
using UnityEngine;
using VSBCommon.Remote.Types;

namespace DORRATEC
{
    /// <summary>
    /// One value of a smart asset's attribute: the models it shows, their material and, if it has
    /// one, its mounting offset. A configuration that is no option always applies.
    /// </summary>
    [System.Serializable]
    public class SeriesConfiguration
    {
        public bool isOption;
        public string attributeKey;
        public string attributesName;
        public List<GameObject> FBX = new List<GameObject>();
        public string selectedMaterial;
        public bool hasMountingOffset;
        public ProductResult.FileUnityMountingOffsets selectedOffset;
    }
}
