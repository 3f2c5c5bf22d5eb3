using System.Collections.Generic;
using UnityEngine;

namespace DORRATEC
{
    /// <summary>
    /// The materials smart assets can take, by name.
    /// </summary>
    public class MaterialsDB : ScriptableObject
    {
        public List<MaterialEntry> materialLists = new List<MaterialEntry>();

        [System.Serializable]
        public class MaterialEntry
        {
            public string materialName;
            public Material material;
        }
    }
}
