using UnityEngine;

namespace DORRATEC
{
    /// <summary>
    /// Holds the parts of the product catalogue screen: search, results, filters and loading.
    /// </summary>
    public class UIProductCatalogManager : MonoBehaviour
    {
        public UIProductSearchLoadingController ProductSearchLoadingController;
    }
}
