/*
 * Drives the product catalog search panel: it turns search-bar input, category picks and drawing
 * validation into calls on the shared ProductSearch component, then reacts to that component's
 * events to show loading text, results, filter options and error messages. Each search path
 * records the last query, type and category, builds FilterData for the primary breadcrumb, resets
 * filter options and results, and calls StartSearch with a query from RequestQueries plus the
 * default "Has Visuals" filter. Category and drawing paths may first await a remote
 * ValidateDrawing call and swap in the filters it returns. Event handlers are attached in OnEnable
 * and detached in OnDisable, so events raised while this object is disabled are not handled here.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DORRATEC;
using DORRATEC.NetworkService;
using VSBCommon.Remote.Types;
using Debug = UnityEngine.Debug;

public class UIProductSearch : MonoBehaviour
{
    /// <summary>
    /// Every handler in OnEnable and OnDisable is attached to this component, so it must be
    /// assigned before the object is enabled or the subscriptions throw.
    /// </summary>
    public ProductSearch search;

    private CancellationTokenSource cts = new CancellationTokenSource();

    [Header("Search Filters")]
    [Space(10f)]
    public UISearchFilter primarySearchFilter;

    public ContentSizeFitter searchFiltersLayoutGroup;

    public GameObject searchFilterPrefab;

    [Header("Search Bar")]
    [Space(10f)]
    public TMP_InputField inpfSearchBarContents;

    public TMP_Dropdown tmpSearchTypeDropdown;

    public TextMeshProUGUI tmpSearchBarPlaceholder;

    [Header("Display results found")]
    [Space(10f)]
    public TextMeshProUGUI tmpSearchCount;
    /// <summary>
    /// The type of the search that was actually run. It differs from searchType, which is only the
    /// dropdown choice, and it drives the duplicate-input check and RefreshCategorySearch.
    /// </summary>
    private SearchType lastSearchType;
    private string lastSearchedCategory;
    private LayoutElement searchLayoutGroup;
    /// <summary>
    /// Holds the typed text for bar searches, the drawing id after ValidateDrawing, or a query
    /// string after drawing searches. An empty string lets the next non-empty input always start a
    /// search.
    /// </summary>
    private string lastSearchQuery = "";

    [Header("Status Sprites to display")]
    [Space(10f)]
    public List<SpriteStatus> statusSprites;

    public string LastSearchQuery => lastSearchQuery;

    /// <summary>
    /// A value of -1 means there is no category to rerun. RefreshCategorySearch returns early on
    /// any negative value, and DisplayCategoryBrowser sets it back to -1.
    /// </summary>
    private long lastSearchedCategoryId = -1;
    public SearchType LastSearchType => lastSearchType;

    public string LastSearchedCategory => lastSearchedCategory;

    public long LastSearchedCategoryId => lastSearchedCategoryId;

    [System.Serializable]
    public class SpriteStatus
    {
        public string status;
        public Sprite icon;
    }
    /// <summary>
    /// Set only by SearchTypeChanged from the dropdown index. The bar paths in
    /// SearchBarInputChanged branch on it.
    /// </summary>
    private SearchType searchType;

    /// <summary>
    /// Breadcrumb instances created by AddSearchBreadcrumUI. The primary filter is not in this
    /// list, so RemoveAllSearchBreadcrumUI leaves it in place.
    /// </summary>
    private List<UISearchFilter> searchFilters = new List<UISearchFilter>();

    /// <summary>
    /// SearchTypeChanged casts the dropdown index straight to this enum, so the member order must
    /// match the dropdown options: 0 Product, 1 Series, 2 Category, 3 Drawing.
    /// </summary>
    public enum SearchType
    {
        Product,
        Series,
        Category,
        Drawing
    }

    private void OnEnable()
    {
        search.OnNewSearchQued += SetStartSearchUI;
        search.OnSearchResultsEmpty += SearchExceptionNoProducts;
        search.OnSearchResultsFail += SearchExceptionBadConnection;
        search.OnDrawingComplete += SearchExceptionDrawingComplete;
        search.OnProductSearchResultsFound += DisplayProductSearchResults;
        search.OnSeriesSearchResultsFound += DisplaySeriesSearchResults;
        search.OnSearchEnd += EndSearch;
    }
    private void OnDisable()
    {
        search.OnNewSearchQued -= SetStartSearchUI;
        search.OnSearchResultsEmpty -= SearchExceptionNoProducts;
        search.OnSearchResultsFail -= SearchExceptionBadConnection;
        search.OnDrawingComplete -= SearchExceptionDrawingComplete;
        search.OnProductSearchResultsFound -= DisplayProductSearchResults;
        search.OnSeriesSearchResultsFound -= DisplaySeriesSearchResults;
        search.OnSearchEnd -= EndSearch;
    }

    /// <summary>
    /// Starts the primary breadcrumb as an empty "Product Category" filter and caches this object's
    /// LayoutElement. The breadcrumb methods toggle that element to force a relayout, so it must be
    /// present.
    /// </summary>
    private void Awake()
    {
        UISearchFilter.FilterData pcData = new UISearchFilter.FilterData();
        pcData.filterTypeLabel = "Product Category";
        pcData.filterTypeValue = "Category";
        primarySearchFilter.SetText(pcData);
        tmpSearchCount.text = string.Empty;
        searchLayoutGroup = GetComponent<LayoutElement>();
    }

    /// <summary>
    /// Runs a search from the bar text under the current dropdown type. Because the method is async
    /// void, the caller never waits for it, and exceptions after an await are not returned to the
    /// caller. Repeating the same text with the same type does nothing. For example, " 42 " then
    /// "42" under Product starts only one search. When the type is Drawing, no branch matches, so
    /// only the breadcrumb and filter reset at the end run.
    /// </summary>
    public async void SearchBarInputChanged(string searchBarContents)
    {
        // Only space characters are trimmed. Tabs or newlines stay in the query.
        searchBarContents = searchBarContents.Trim(' ');

        // The duplicate check runs before the empty check, so clearing the bar leaves
        // lastSearchQuery unchanged. Retyping the previous text afterwards is still skipped.
        if (lastSearchQuery == searchBarContents && lastSearchType == searchType)
        {
            return;
        }
        if(string.IsNullOrEmpty(searchBarContents)){
            return;
        }

        // The query is recorded before the search starts, so a repeat of it is skipped even if
        // that search later fails.
        lastSearchQuery = searchBarContents;
        lastSearchType = searchType;
        UIManager.Instance.uiProductCatalogManager.SearchResultsController.ResetResults();

        UISearchFilter.FilterData primaryFilterData = new UISearchFilter.FilterData();
        primaryFilterData.selectedFilterLabel = lastSearchQuery;
        primaryFilterData.selectedFilterValue = lastSearchQuery;
        primaryFilterData.filterTypeValue = searchType.ToString();
        if (searchType == SearchType.Product)
        {
            search.StartSearch(lastSearchQuery, SearchType.Product, RequestQueries.ProductSearchByNumber(lastSearchQuery, true), GetDefaultSearchFilters());
            lastSearchedCategory = null;
            primaryFilterData.filterTypeLabel = "Product Number";
            primaryFilterData.filterTypeValue = "Product";
            // The product path passes true as the first Init argument, while the series path below
            // passes false. Both pass no category filters.
            UIManager.Instance.uiProductCatalogManager.SearchFilterOptions.Init(true, null, false);
        }
        else if (searchType == SearchType.Series)
        {
            search.StartSearch(lastSearchQuery, SearchType.Series, RequestQueries.SeriesSearchByName(lastSearchQuery, true), GetDefaultSearchFilters());
            lastSearchedCategory = null;
            primaryFilterData.filterTypeLabel = "Series Name";
            primaryFilterData.filterTypeValue = "Series";
            UIManager.Instance.uiProductCatalogManager.SearchFilterOptions.Init(false, null, false);
        }
        else if (searchType == SearchType.Category)
        {
            // A name may resolve to several category ids, but only the first id is used for the
            // query, the name and lastSearchedCategoryId.
            long[] categoryIDs = UIManager.Instance.uiProductCatalogManager.CategoryBrowseManager.GetCategoryID(searchBarContents);
            primaryFilterData.filterTypeLabel = "Product Category";
            primaryFilterData.filterTypeValue = "Category";
            // With no matching category, no search starts. The loading screen is opened and then
            // closed right away by SetSearchExceptionReporter, which calls EndSearch, leaving the
            // "nocategory" message showing.
            if (categoryIDs.Length == 0)
            {
                SetStartSearchUI($"Searching for products in categories named <color=#0077AD>{searchBarContents}</color>\nWe thank you for your patience", searchType, new List<UISearchFilter.FilterData>());
                SetSearchExceptionReporter("We're Sorry!", $"We can't seem to find any categories that match your search for \"{searchBarContents}\"", "nocategory");
            }
            else
            {
                UIManager.Instance.uiProductCatalogManager.ProductSearchLoadingController.SetLog(2, 4);

                lastSearchedCategory = UIManager.Instance.uiProductCatalogManager.CategoryBrowseManager.GetCategoryName(categoryIDs[0]);
                lastSearchedCategoryId = categoryIDs[0];
                primaryFilterData.selectedFilterValue = lastSearchedCategoryId.ToString();
                var query = RequestQueries.SeriesSearchByCategoryIDs(categoryIDs[0].ToString(), GetDefaultCategorySearchFilters());

                // Inside the drawing editor the open drawing is checked; elsewhere AdaDrawing is
                // used. Either may be null, and null skips validation.
                var drawing = StateManager.Instance.isCurrentState(VSBState.DrawingEditor) ? DORRATEC.DrawingEditorManager.Instance.CurrentDrawing.drawing : DORRATEC.DrawingEditorManager.Instance.AdaDrawing;
                if (drawing != null && drawing.useAccessibilityStandard)
                {
                    // The loading UI is shown before the remote validation is awaited, so the user
                    // sees progress during that call.
                    SetStartSearchUI(lastSearchedCategory, searchType, GetDefaultSearchFilters());
                    var validResult = await UIManager.Instance.remoteDataService.ValidateDrawing(drawing.id, categoryIDs[0].ToString());
                    // If the validation result or its first missing entry's filters are null, the
                    // code falls back to the fixed ADA filter query below instead of the plain
                    // category query.
                    if (validResult?.missing[0]?.filters != null)
                    {
                        query = RequestQueries.CombineValidateFiltersWithCategoryFilters(validResult.missing[0].filters, GetDefaultCategorySearchFilters());
                    }
                    else
                    {
                        query = RequestQueries.ProductSearchByADAFilters("{ \"and\":[{\"category\":{\"eq\":-1}}]}");
                    }
                }

                // In the accessibility case this line runs only after the await completes, with
                // whichever query was chosen.
                search.StartSearch(searchBarContents, SearchType.Category, query, GetDefaultSearchFilters());
                SetCategoryFilters(lastSearchedCategory, false);
            }
        }
        // Runs for every type. For a found category, selectedFilterValue is the category id; when
        // no category matched, it is still the typed text.
        primarySearchFilter.SetText(primaryFilterData);

        UIManager.Instance.uiProductCatalogManager.SearchFilterOptions.ResetFilters();
    }

    /// <summary>
    /// Takes the dropdown index and clears the bar and lastSearchQuery, so the same text can be
    /// searched again under the new type. Index 3 (Drawing) leaves the placeholder unchanged, and
    /// the primary breadcrumb is always reset to an empty "Product Category" filter.
    /// </summary>
    public void SearchTypeChanged(int selectedSearchType)
    {
        searchType = (SearchType)selectedSearchType;
        this.inpfSearchBarContents.text = string.Empty;
        lastSearchQuery = "";
        if (searchType == SearchType.Product)
        {
            this.tmpSearchBarPlaceholder.text = "Search by product title or number";
        }
        else if (searchType == SearchType.Series)
        {
            this.tmpSearchBarPlaceholder.text = "Search by product series or brand";
        }
        else if (searchType == SearchType.Category)
        {
            this.tmpSearchBarPlaceholder.text = "Search by product category";
        }
        UISearchFilter.FilterData pcData = new UISearchFilter.FilterData();
        pcData.filterTypeLabel = "Product Category";
        pcData.filterTypeValue = "Category";
        primarySearchFilter.SetText(pcData);
    }

    /// <summary>
    /// Returns the panel to category browsing. The browser is moved in front, and the count text,
    /// last query and category id are cleared, so RefreshCategorySearch becomes a no-op.
    /// lastSearchType is left as it was. The search-type dropdown is shown again and the Filters
    /// button is hidden.
    /// </summary>
    public void DisplayCategoryBrowser()
    {
        UIManager.Instance.uiProductCatalogManager.CategoryBrowseManager.transform.SetAsLastSibling();
        primarySearchFilter.ClearValue();
        tmpSearchCount.text = string.Empty;
        lastSearchQuery = string.Empty;
        lastSearchedCategoryId = -1;
        tmpSearchTypeDropdown.gameObject.SetActive(true);
        UIManager.Instance.uiProductCatalogManager.FiltersButton.gameObject.SetActive(false);
        UIManager.Instance.uiProductCatalogManager.SearchResultsController.ResetResults();
        if (searchType == SearchType.Product)
        {
            this.tmpSearchBarPlaceholder.text = "Search by product title or number";
        }
        else if (searchType == SearchType.Series)
        {
            this.tmpSearchBarPlaceholder.text = "Search by product series or brand";
        }
        else if (searchType == SearchType.Category)
        {
            this.tmpSearchBarPlaceholder.text = "Search by product category";
        }

        UIManager.Instance.uiProductCatalogManager.productSearchResultDisplay.CloseWindow();
    }
    public void SetProductsAvailable(string productsAvailable)
    {
        // The caller supplies the leading word, for example "No" gives "No Products Available".
        tmpSearchCount.text = productsAvailable + " Products Available";
    }
    /// <summary>
    /// When the result display is visible (alpha exactly 1), sibling index 0 means the filter
    /// options sit behind it, so they are brought to the front; otherwise the display is closed.
    /// When hidden, the display's canvas group is made visible and clickable, the editor camera is
    /// told with false, and the filter options are brought to the front.
    /// </summary>
    public void ToggleSearchFilterPannel()
    {
        if (UIManager.Instance.uiProductCatalogManager.productSearchResultDisplay.canvasGroup.alpha == 1)
        {

            if (UIManager.Instance.uiProductCatalogManager.SearchFilterOptions.transform.GetSiblingIndex() == 0)
            {
                UIManager.Instance.uiProductCatalogManager.SearchFilterOptions.transform.SetAsLastSibling();
            }
            else
            {
                UIManager.Instance.uiProductCatalogManager.productSearchResultDisplay.CloseWindow();
            }
        }
        else
        {
            UIManager.Instance.uiProductCatalogManager.productSearchResultDisplay.canvasGroup.alpha = 1;
            UIManager.Instance.uiProductCatalogManager.productSearchResultDisplay.canvasGroup.interactable = true;
            UIManager.Instance.uiProductCatalogManager.productSearchResultDisplay.canvasGroup.blocksRaycasts = true;
            DORRATEC.DrawingEditorManager.Instance.drawingEditorCamera.RightPannelChanged(false);
            UIManager.Instance.uiProductCatalogManager.SearchFilterOptions.transform.SetAsLastSibling();
        }
    }
    #region Search Filters
    /// <summary>
    /// Adds a breadcrumb unless one with the same filter type value and selected value already
    /// exists. After the prefab is created, the LayoutElement is turned off and back on after the
    /// frame ends so the header lays out again around the new child.
    /// </summary>
    public async void AddSearchBreadcrumUI(UISearchFilter.FilterData filterData)
    {
        if (this.searchFilters.Find(x => x.filterData.filterTypeValue == filterData.filterTypeValue && x.filterData.selectedFilterValue == filterData.selectedFilterValue) != null)
            return;

        UISearchFilter searchBreadcrum = Instantiate(this.searchFilterPrefab, this.searchFiltersLayoutGroup.transform).GetComponent<UISearchFilter>();
        searchBreadcrum.filterData = filterData;
        searchBreadcrum.SetText(filterData);
        searchBreadcrum.SetUpImages();
        this.searchFilters.Add(searchBreadcrum);
        searchLayoutGroup.enabled = false;
        await new WaitForEndOfFrame();
        searchLayoutGroup.enabled = true;

    }

    /// <summary>
    /// Finds the breadcrumb matching both type value and selected value and hands it to the
    /// overload that takes the UISearchFilter. Only the first match is removed. If the bar text
    /// equals the filter's type value, SearchTypeChanged first clears the bar under the current
    /// type.
    /// </summary>
    public void RemoveSearchFilterUI(UISearchFilter.FilterData filterData)
    {
        if (inpfSearchBarContents.text == filterData.filterTypeValue)
        {
            SearchTypeChanged((int)this.searchType);
        }
        for (int i = 0; i < searchFilters.Count; i++)
        {
            if (searchFilters[i].filterData.filterTypeValue == filterData.filterTypeValue && searchFilters[i].filterData.selectedFilterValue == filterData.selectedFilterValue)
            {
                RemoveSearchFilterUI(searchFilters[i]);
                return;
            }
        }
    }
    /// <summary>
    /// Unity's Destroy takes effect later in the frame, so re-enabling the LayoutElement is left to
    /// a coroutine that waits for the frame end.
    /// </summary>
    public void RemoveSearchFilterUI(UISearchFilter filter)
    {
        searchLayoutGroup.enabled = false;
        searchFilters.Remove(filter);
        Destroy(filter.gameObject);
        Debug.Log("Removed filter from productSearc");
        StartCoroutine(refreshSearchFiltersHeader());
    }

    /// <summary>
    /// Each breadcrumb GameObject is destroyed before the list is cleared. Re-enabling the
    /// LayoutElement waits for the frame end, as in single removal.
    /// </summary>
    public void RemoveAllSearchBreadcrumUI()
    {
        searchLayoutGroup.enabled = false;
        for (int i = 0; i < searchFilters.Count; i++)
        {
            Destroy(searchFilters[i].gameObject);
        }
        searchFilters.Clear();
        StartCoroutine(refreshSearchFiltersHeader());
    }

    /// <summary>
    /// Second half of the disable and re-enable pair that forces the breadcrumb header to lay out
    /// again. It waits so the destroyed children are gone first.
    /// </summary>
    private IEnumerator refreshSearchFiltersHeader()
    {
        yield return new WaitForEndOfFrame();
        searchLayoutGroup.enabled = true;
    }
    #endregion
    /// <summary>
    /// Runs a category search by id, for example from the category browser or a refresh. Category
    /// state, the primary breadcrumb, and reset filters and results are set before any await. The
    /// dropdown is hidden and the Filters button is shown. lastSearchQuery is not changed here. The
    /// loading UI is started last, after StartSearch and SetCategoryFilters, and after any remote
    /// validation has been awaited.
    /// </summary>
    public async void SearchCategory(long categoryNumber, string searchDisplay)
    {
        lastSearchedCategoryId = categoryNumber;
        lastSearchType = SearchType.Category;
        lastSearchedCategory = UIManager.Instance.uiProductCatalogManager.CategoryBrowseManager.GetCategoryName(categoryNumber);

        UISearchFilter.FilterData primaryFilterData = new UISearchFilter.FilterData();
        primaryFilterData.selectedFilterLabel = lastSearchedCategory;
        primaryFilterData.selectedFilterValue = lastSearchedCategoryId.ToString();
        primaryFilterData.filterTypeValue = "Category";
        primaryFilterData.filterTypeLabel = "Product Category";
        primarySearchFilter.SetText(primaryFilterData);
        UIManager.Instance.uiProductCatalogManager.SearchFilterOptions.ResetFilters();
        UIManager.Instance.uiProductCatalogManager.SearchResultsController.ResetResults();
        tmpSearchTypeDropdown.gameObject.SetActive(false);
        UIManager.Instance.uiProductCatalogManager.FiltersButton.gameObject.SetActive(true);
        var query = RequestQueries.SeriesSearchByCategoryIDs(categoryNumber.ToString(), GetDefaultCategorySearchFilters());
        // Uses the same drawing choice and accessibility fallback as the category branch of
        // SearchBarInputChanged.
        var drawing = StateManager.Instance.isCurrentState(VSBState.DrawingEditor) ? DORRATEC.DrawingEditorManager.Instance.CurrentDrawing.drawing : DORRATEC.DrawingEditorManager.Instance.AdaDrawing;
        if (drawing != null && drawing.useAccessibilityStandard)
        {
            var validResult = await UIManager.Instance.remoteDataService.ValidateDrawing(drawing.id, categoryNumber.ToString());
            if (validResult?.missing[0]?.filters != null)
            {
                query = RequestQueries.CombineValidateFiltersWithCategoryFilters(validResult.missing[0].filters, GetDefaultCategorySearchFilters());
            }
            else
            {
                query = RequestQueries.ProductSearchByADAFilters("{ \"and\":[{\"category\":{\"eq\":-1}}]}");
            }
        }
        search.StartSearch(lastSearchedCategory, SearchType.Category, query, GetDefaultSearchFilters());
        SetCategoryFilters(lastSearchedCategory, false);

        SetStartSearchUI(lastSearchedCategory, SearchType.Category, GetDefaultSearchFilters());
    }

    /// <summary>
    /// Reruns the last search. A negative id returns at once, for example after
    /// DisplayCategoryBrowser. A Drawing search is redone through ValidateDrawing only while the
    /// drawing editor is the current state. Outside the editor, a Drawing search is rerun as a
    /// plain category search by the stored id.
    /// </summary>
    public void RefreshCategorySearch()
    {
        if (lastSearchedCategoryId < 0)
        {
            return;
        }
        if (lastSearchType == SearchType.Drawing && StateManager.Instance.isCurrentState(VSBState.DrawingEditor))
        {
            ValidateDrawing(DORRATEC.DrawingEditorManager.Instance.CurrentDrawing.drawing);
        }
        else
        {//its a restart of a category search
            SearchCategory(lastSearchedCategoryId, lastSearchedCategory);
        }
    }
    /// <summary>
    /// validates the drawing that is passed in
    /// </summary>
    /// <param name="drawing"></param>
    public void ValidateDrawing(VSBCommon.Remote.Types.SpecResult.SpecDrawing drawing)
    {
        // Guests get no validation and no change to the results.
        if (VsbApplication.IsGuest)
            return;
        UIManager.Instance.uiProductCatalogManager.SearchResultsController.ResetResults();
        if (drawing.products.Length == 0)
        {//if there all products have been removed from the drawing, cancel validation and display the category browser/remove add overlays
            DisplayCategoryBrowser();
            DORRATEC.DrawingEditorManager.Instance.productEditorsUI.RemoveAllAddIcons();
            return;
        }
        // The drawing id serves as the remembered query, the search's display value and the query
        // passed to StartSearch. A later RefreshCategorySearch then goes back through this method.
        lastSearchType = SearchType.Drawing;
        lastSearchQuery = drawing.id;
        UISearchFilter.FilterData primaryFilterData = new UISearchFilter.FilterData();
        primaryFilterData.filterTypeLabel = "Matching Products";
        primaryFilterData.filterTypeValue = "Drawing";
        primaryFilterData.selectedFilterValue = "Drawing " + drawing.name;
        primaryFilterData.selectedFilterLabel = drawing.id;
        primarySearchFilter.SetText(primaryFilterData);
        UIManager.Instance.uiProductCatalogManager.SearchFilterOptions.ResetFilters();

        // Builds the same single "Has Visuals" entry that GetDefaultSearchFilters returns.
        var filterList = new List<UISearchFilter.FilterData>();
        UISearchFilter.FilterData vsbData = (new UISearchFilter.FilterData()
        {
            filterTypeValue = "vsbData",
            filterTypeLabel = "Has Visuals",
            selectedFilterLabel = $"Show only options with visuals",
            selectedFilterValue = $"Show Vsb Data"
        });
        filterList.Add(vsbData);
        search.StartSearch(drawing.id, SearchType.Drawing, drawing.id, filterList);
    }
    /// <summary>
    /// Searches one category for products to add to a drawing. With the accessibility standard on,
    /// the remote validation for categoryId supplies the filters, falling back to the fixed ADA
    /// query. Otherwise the given filters are merged with the default category filter.
    /// lastSearchType becomes Drawing, but StartSearch is given SearchType.Category, so the search
    /// events report Category.
    /// </summary>
    public async void ValidateDrawingSearch(DORRATEC.DrawingObject currentDrawing, DORRATEC.NetworkService.SearchFilters filters, string category, long categoryId)
    {
        string drawingName = currentDrawing.drawing.name;
        string drawingId = currentDrawing.drawing.id;

        UIManager.Instance.uiProductCatalogManager.SearchResultsController.ResetResults();
        UISearchFilter.FilterData primaryFilterData = new UISearchFilter.FilterData();
        primaryFilterData.filterTypeLabel = "Matching Products";
        primaryFilterData.filterTypeValue = "Drawing";
        primaryFilterData.selectedFilterValue = "Drawing " + drawingName;
        primaryFilterData.selectedFilterLabel = drawingId;
        primarySearchFilter.SetText(primaryFilterData);
        UIManager.Instance.uiProductCatalogManager.SearchFilterOptions.ResetFilters();

        string query;
        if (currentDrawing.drawing.useAccessibilityStandard)
        {
            var validResult = await UIManager.Instance.remoteDataService.ValidateDrawing(drawingId, categoryId.ToString());
            if (validResult?.missing[0]?.filters != null)
            {
                query = RequestQueries.CombineValidateFiltersWithCategoryFilters(validResult.missing[0].filters, GetDefaultCategorySearchFilters());
            }
            else
            {
                query = RequestQueries.ProductSearchByADAFilters("{ \"and\":[{\"category\":{\"eq\":-1}}]}");
            }
        }else{
            query = RequestQueries.CombineValidateFiltersWithCategoryFilters(filters, GetDefaultCategorySearchFilters());
        }

        lastSearchType = SearchType.Drawing;
        // The remembered query is built from the passed filters in every case, even when the query
        // actually run came from remote validation.
        lastSearchQuery = RequestQueries.ProductSearchByADAFilters(JsonConvert.SerializeObject(filters, RequestQueries.jsonSerializerSettings));
        search.StartSearch(category, SearchType.Category, query, GetDefaultSearchFilters());
        SetCategoryFilters(category, false);
    }
    /// <summary>
    /// Shows a product search grouped by series number. A null grouping returns before anything
    /// changes, so the old results stay and the Filters button keeps its state. Otherwise product
    /// results are stored, series results cleared, and the grid is sized by series count. For
    /// example, 10 products across 3 series gives PopulateUI(3).
    /// </summary>
    public void DisplayProductSearchResults(string searchValue, SearchType searchType, ProductResult[] productResults, List<UISearchFilter.FilterData> filters)
    {
        Dictionary<string, ProductResult[]> productBySeriesDictionary = UIManager.Instance.remoteDataService.OrganizeProductsBySeriesNumber(productResults);
        if (ReferenceEquals(productBySeriesDictionary, null))
        {
            //There were no products Found
            return;
        }
        Debug.Log($"Found <color=#0077ad>{productResults.Length}</color> products converted into <color=#0077ad>{productBySeriesDictionary.Count}</color> series\nSearch Type: {searchType}");

        UIManager.Instance.uiProductCatalogManager.SearchResultsController.LastProductSearchResult = productBySeriesDictionary;
        UIManager.Instance.uiProductCatalogManager.SearchResultsController.LastSeriesSearchResult = null;
        UIManager.Instance.uiProductCatalogManager.SearchResultsController.PopulateUI(productBySeriesDictionary.Count);
        UIManager.Instance.uiProductCatalogManager.FiltersButton.gameObject.SetActive(true);
        tmpSearchTypeDropdown.gameObject.SetActive(false);
        UIManager.Instance.uiProductCatalogManager.SearchFilterOptions.InitBrandFilters();
    }

    /// <summary>
    /// Shows series results. For a Drawing search the event's query is remembered, and the category
    /// filters are loaded with skipSearch true for the category named by searchValue.
    /// LastProductSearchResult is not cleared here.
    /// </summary>
    public void DisplaySeriesSearchResults(string searchValue, SearchType searchType, SeriesResult[] seriesResults, List<UISearchFilter.FilterData> filters, string query)
    {
        UIManager.Instance.uiProductCatalogManager.SearchResultsController.LastSeriesSearchResult = seriesResults;
        Debug.Log($"Displaying {seriesResults.Length} series from the {searchType}:\"{searchValue}\" search with {filters.Count} filters");
        if (searchType == SearchType.Drawing)
        {
            lastSearchQuery = query;
            SetCategoryFilters(searchValue, true);
        }

        UIManager.Instance.uiProductCatalogManager.SearchResultsController.PopulateUI(seriesResults.Length);
        UIManager.Instance.uiProductCatalogManager.FiltersButton.gameObject.SetActive(true);

        tmpSearchTypeDropdown.gameObject.SetActive(false);
        UIManager.Instance.uiProductCatalogManager.SearchFilterOptions.InitBrandFilters();
    }

    /// <summary>
    /// Loads filter options for every category id matching the name, awaiting each request in turn,
    /// and passes the merged list to SearchFilterOptions.Init with skipSearch. Because the method
    /// is async void, callers carry on before the filters arrive. Only the first id is stored as
    /// lastSearchedCategoryId.
    /// </summary>
    private async void SetCategoryFilters(string categoryName, bool skipSearch)
    {
        UIManager.Instance.uiProductCatalogManager.productSearchResultDisplay.CloseWindow();
        long[] categoryIDs = UIManager.Instance.uiProductCatalogManager.CategoryBrowseManager.GetCategoryID(categoryName);
        lastSearchedCategory = categoryName;
        lastSearchedCategoryId = categoryIDs[0];

        List<CategoryFilterResult> categoryFilterResults = new();
        for (int i = 0; i < categoryIDs.Length; i++)
        {
            var filters = await UIManager.Instance.remoteDataService.GetCategoryFiltersAsync(categoryIDs[i].ToString());
            foreach (CategoryFilterResult filter in filters)
            {
                // Contains uses CategoryFilterResult's equality. That is reference equality unless
                // the type overrides it, in which case equal filters from several categories
                // appear once.
                if (!categoryFilterResults.Contains(filter))
                {
                    categoryFilterResults.Add(filter);
                }
            }
        }
        UIManager.Instance.uiProductCatalogManager.SearchFilterOptions.Init(false, categoryFilterResults.ToArray(), skipSearch);
    }

    public void ForceEndSearch()
    {
        // The token source is cancelled, then disposed and replaced, so later searches get a live
        // token instead of one already cancelled. The running search is cancelled too, so its
        // answer is dropped.
        cts.Cancel();
        search.CancelSearch();
        // After cancelling, the panel returns to the category browser and the primary breadcrumb
        // is reset. EndSearch with an empty list then hides the loading screen and re-enables the
        // bar.
        UIManager.Instance.uiProductCatalogManager.ProductSearch.DisplayCategoryBrowser();
        UISearchFilter.FilterData pcData = new UISearchFilter.FilterData();
        pcData.filterTypeLabel = "Product Category";
        pcData.filterTypeValue = "Category";
        primarySearchFilter.SetText(pcData);
        EndSearch(new List<UISearchFilter.FilterData>());
        cts.Dispose();
        cts = new CancellationTokenSource();
    }
    /// <summary>
    /// Reports an empty result, naming what was searched. Category becomes "Categories", Series and
    /// Drawing become "Series", and anything else "Products". For example, a Category search for
    /// "lamps" says no Categories match "lamps". The reporter ends the search first. A Drawing
    /// search still loads its category filters without searching, and the count then reads "No
    /// Products Available".
    /// </summary>
    public void SearchExceptionNoProducts(string searchValue, SearchType searchType, string query)
    {
        string searchTypeString = "Products";
        switch (searchType)
        {
            case SearchType.Category:
                searchTypeString = "Categories";
                break;
            case SearchType.Series:
                searchTypeString = "Series";
                break;
            case SearchType.Drawing:
                searchTypeString = "Series";
                break;
            default:
                searchTypeString = "Products";
                break;
        }
        SetSearchExceptionReporter("We're Sorry!", $"We can't seem to find any {searchTypeString} that match your search for \"{searchValue}\"", "missingcategory");
        if (searchType == SearchType.Drawing)
        {
            lastSearchQuery = query;
            SetCategoryFilters(searchValue, true);
        }
        SetProductsAvailable("No");
    }
    public void SearchExceptionBadConnection(string searchValue, SearchType searchType)
    {
        // Uses the "nonet" icon. Like the other reports, it ends the search through
        // SetSearchExceptionReporter.
        SetSearchExceptionReporter("We're Sorry!", $"There was a network error searching for \"{searchValue}\"\nCheck your internet connection and verison of VSB", "nonet");
    }
    public void SearchExceptionDrawingComplete(string drawingID, bool isComplete)
    {
        // When isComplete is false, nothing here changes.
        if (isComplete)
        {
            SetSearchExceptionReporter($"Drawing {drawingID} is Complete!", $"This is a complete drawing. Click the check mark to finalize your changes and add it to your spec", "complete");
        }
    }
    /// <summary>
    /// Shows a titled message with a status icon. The reporter panel, the parent of the title, is
    /// moved in front, and EndSearch with an empty filter list hides the loading screen. Every
    /// error and empty-result path goes through here.
    /// </summary>
    private void SetSearchExceptionReporter(string title, string message, string iconResult)
    {

        Sprite statusIcon = ConvertStatus(iconResult);

        UIManager.Instance.uiProductCatalogManager.SearchIconDisplay.sprite = statusIcon ;

        UIManager.Instance.uiProductCatalogManager.SearchExceptionReporterTitle.transform.parent.SetAsLastSibling();
        UIManager.Instance.uiProductCatalogManager.SearchExceptionReporterTitle.text = title;
        UIManager.Instance.uiProductCatalogManager.SearchExceptionReporterDetails.text = message;
        EndSearch(new List<UISearchFilter.FilterData>());
    }

    /// <summary>
    /// Falls back to the first entry, so statusSprites needs at least one item or indexing throws.
    /// The scan does not stop early, so if two entries share a status the last one wins. An unknown
    /// status such as "nonet" with no entry gets the first icon.
    /// </summary>
    private Sprite ConvertStatus(string status){
        Sprite imageToDisplay = statusSprites[0].icon;

        for(int i = 0; i < statusSprites.Count; i++){
            if(status == statusSprites[i].status){
                imageToDisplay = statusSprites[i].icon;
            }
        }
        Debug.Log(" image taken "+ status +" image name "+imageToDisplay.name);
        return imageToDisplay;
    }

    /// <summary>
    /// Clears any previous series results and shows a type-specific loading message. Results are
    /// brought in front of the other panels, the loading screen is shown, and the Filters button is
    /// made non-interactive. Nothing in this class sets the button back to interactable; EndSearch
    /// does not do so.
    /// </summary>
    public void SetStartSearchUI(string searchValue, SearchType searchType, List<UISearchFilter.FilterData> filters)
    {
        Debug.Log($"Initiating <color=#11E883>{searchType}</color> search for <color=#11E883>{searchValue}</color>");
        UIManager.Instance.uiProductCatalogManager.SearchResultsController.LastSeriesSearchResult = null;
        switch (searchType)
        {
            case SearchType.Product:
                UIManager.Instance.uiProductCatalogManager.ProductSearchLoadingController.SetLog($"Searching for products that contain \"{searchValue}\"\nWe thank you for your patience", 1, 5);
                break;
            case SearchType.Series:
                UIManager.Instance.uiProductCatalogManager.ProductSearchLoadingController.SetLog($"Searching for series that contain \"{searchValue}\"\nWe thank you for your patience", 1, 5);
                break;
            case SearchType.Category:
                UIManager.Instance.uiProductCatalogManager.ProductSearchLoadingController.SetLog($"Searching for products in the category \"{searchValue}\"\nWe thank you for your patience", 1, 5);
                break;
            case SearchType.Drawing:
                UIManager.Instance.uiProductCatalogManager.ProductSearchLoadingController.SetLog($"Searching for products to add to the drawing \"{searchValue}\"\nWe thank you for your patience", 1, 5);
                break;
            default:
                break;
        }


        UIManager.Instance.uiProductCatalogManager.SearchResultsController.transform.SetAsLastSibling();

        UIManager.Instance.uiProductCatalogManager.EnableProductSearchLoadingScreen(true);
        UIManager.Instance.uiProductCatalogManager.FiltersButton.interactable = false;
    }

    /// <summary>
    /// Closes out any search, whether it succeeded, failed or was cancelled. The loading screen is
    /// hidden, the bar is made editable, and both the results and the filter options are checked
    /// against the given starting filters. Error paths pass an empty list.
    /// </summary>
    private async void EndSearch(List<UISearchFilter.FilterData> filters)
    {
        Debug.Log("ending search");
        UIManager.Instance.uiProductCatalogManager.ProductSearchLoadingController.SetLog(1, 1);
        UIManager.Instance.uiProductCatalogManager.EnableProductSearchLoadingScreen(false);
        inpfSearchBarContents.interactable = true;

        //   verify valid products based on starting filters
        UIManager.Instance.uiProductCatalogManager.SearchResultsController.ValidateFilters(filters);
        UIManager.Instance.uiProductCatalogManager.SearchFilterOptions.ValidateFilters(filters);
    }
    /// <summary>
    /// Returns a new list on every call, so a caller that changes it does not alter the filters of
    /// other searches. The single entry matches the one in GetDefaultCategorySearchFilters.
    /// </summary>
    public List<UISearchFilter.FilterData> GetDefaultSearchFilters()
    {
        List<UISearchFilter.FilterData> filtersList = new List<UISearchFilter.FilterData>();
        filtersList.Add(new UISearchFilter.FilterData
        {
            filterTypeValue = "vsbData",
            filterTypeLabel = "Has Visuals",
            selectedFilterLabel = $"Show only options with visuals",
            selectedFilterValue = $"Show Vsb Data"
        });
        return filtersList;
    }

   /// <summary>
   /// The same "Has Visuals" filter in the shape RequestQueries expects for category queries: the
   /// type value "vsbData" with one attribute value "Show Vsb Data". It is rebuilt on each call.
   /// </summary>
   public List<CategoryFilterResult> GetDefaultCategorySearchFilters()
        {
            List<CategoryFilterResult> filtersList = new List<CategoryFilterResult>();
            filtersList.Add(new CategoryFilterResult()
            {
                label = "Has Visuals",
                value="vsbData",
                values = new AttributeFilterResult[]{new AttributeFilterResult(){
                    value="Show Vsb Data",
                    label="Show only options with visuals",}
                }
            });
            return filtersList;
        }
}
