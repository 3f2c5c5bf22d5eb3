using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DORRATEC
{
    /// <summary>
    /// Holds the parts of the product catalogue screen: search, results, filters and loading.
    /// </summary>
    public class UIProductCatalogManager : MonoBehaviour
    {
        public UIProductSearch ProductSearch;
        public UISearchResultsController SearchResultsController;
        /// <summary>
        /// The object whose UISearchResultCards show a page of results.
        /// </summary>
        public GameObject productSearchResultContainer;
        public UIFilterOptionManager SearchFilterOptions;
        public Button FiltersButton;
        public CategoryBrowseManager CategoryBrowseManager;
        public UIRightProductResultDisplay productSearchResultDisplay;
        public UIProductSearchLoadingController ProductSearchLoadingController;

        [Header("Search exception report")]
        public Image SearchIconDisplay;
        public TextMeshProUGUI SearchExceptionReporterTitle;
        public TextMeshProUGUI SearchExceptionReporterDetails;

        private void Awake()
        {
            SearchResultsController.Init(productSearchResultContainer);
        }

        /// <summary>
        /// The loading screen covers the results while a search runs.
        /// </summary>
        public void EnableProductSearchLoadingScreen(bool isEnabled)
        {
            ProductSearchLoadingController.gameObject.SetActive(isEnabled);
        }
    }
}
