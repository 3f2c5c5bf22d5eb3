using UnityEngine;

namespace DORRATEC
{
    /// <summary>
    /// The category asset a product model belongs to.
    /// </summary>
    public class ProductCategory : ScriptableObject
    {
    }
}
