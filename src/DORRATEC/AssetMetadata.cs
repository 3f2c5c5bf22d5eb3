using System.Collections.Generic;
using UnityEngine;

namespace DORRATEC
{
    /// <summary>
    /// What a product model's asset says about itself: its category, and for a smart asset the
    /// configurations that switch its models, materials and offsets by attribute.
    /// </summary>
    public class AssetMetadata : MonoBehaviour
    {
        public ProductCategory productCategory;
        public SmartAssets smartAssets;

        [System.Serializable]
        public class SmartAssets
        {
            public List<SeriesConfiguration> configurations = new List<SeriesConfiguration>();
        }
    }
}
