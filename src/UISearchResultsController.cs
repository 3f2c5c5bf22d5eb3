/*
 * Shows search results on the result cards under one container, one page at a time, and starts new
 * searches when the filters change. Init must run first, because cardCount and every paging method
 * read the card array it fills. Results arrive either as a product dictionary keyed by name or as
 * a series array, and the series list is shown whenever LastSeriesSearchResult is non-null.
 * PopulateUI, SortByBrand and the page buttons set the shared page field and call
 * PopulateContainers, which fills the cards and sets which buttons work. Filter edits change
 * activeFilters, SortFiltersIntoOrGroups groups them, and FilterResults starts a new search
 * through the UI manager.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DORRATEC;
using TMPro;
using Newtonsoft.Json;
using UnityEngine.UI;
using VSBCommon;
using VSBCommon.Remote.Types;
using RequestQueries = DORRATEC.NetworkService.RequestQueries;


/// <summary>
/// Displays search results on UISearchResultCards and handles paging and filtering of the results.
/// </summary>
public class UISearchResultsController : MonoBehaviour
{
    #region Product Search Prefab
    public Texture2D PlaceHolderImage;   //The default image to use if there is no product image associated with the product
    /// <summary>
    /// Filled once by Init from the container's children, and its length is the page size.
    /// </summary>
    private UISearchResultCard[] SearchResultsCards;
   
    #endregion

    //Holds the result in the format 'Type' - 'Result'
    public Dictionary<string, ProductResult[]> LastProductSearchResult = new Dictionary<string, ProductResult[]>();
    /// <summary>
    /// When non-null, the paging and display methods show series instead of product keys, and
    /// ResetResults sets it back to null.
    /// </summary>
    public SeriesResult[] LastSeriesSearchResult;
    /// <summary>
    /// The page size equals the number of cards, so Init must have run before any paging.
    /// </summary>
    private int cardCount { get { return SearchResultsCards.Length; } }
    /// <summary>
    /// Keys of LastProductSearchResult that are shown, either all of them or those kept by
    /// SortByBrand.
    /// </summary>
    private List<string> ProductsToDisplay = new List<string>();
    /// <summary>
    /// Series that are shown, copied from LastSeriesSearchResult or narrowed by brand in
    /// SortByBrand.
    /// </summary>
    private List<SeriesResult> SeriesToDisplay = new List<SeriesResult>();

    /// <summary>
    /// Filters the user has chosen, kept as a flat list and grouped by type only when a query is
    /// built.
    /// </summary>
    private List<UISearchFilter.FilterData> activeFilters = new List<UISearchFilter.FilterData>();

    #region Page Nav
    [Header("Page Navigation")]
    public Button BtnNextPage;
    public Button BtnPreviousPage;
    public Button BtnFinalPage;
    public Button BtnFirstPage;
    public TextMeshProUGUI pageDisplay;
    /// <summary>
    /// Zero-based page index shared by the page buttons, set to 0 for each new result set.
    /// </summary>
    private int page;
    #endregion

    /// <summary>
    /// Kept so the highlight can be applied again after the cards are refilled with other results.
    /// </summary>
    private string selectedSeriesID;

    public void Init(GameObject productSearchResultContainer)
    {
        // GetComponentsInChildren skips inactive objects by default, so only cards active at this
        // moment are collected.
        SearchResultsCards = productSearchResultContainer.GetComponentsInChildren<UISearchResultCard>();
        foreach (UISearchResultCard card in SearchResultsCards)
        {
            card.Init(); //Initialize the card button
        }
    }

    #region Populate UI
    /// <summary>
    /// Called after last product search completed to populate the UI
    /// </summary>
    public void PopulateUI(int searchResults)
    {
        // New results always open on the first page.
        page = 0;
        // The series list is refreshed only when a series result exists, and while
        // LastSeriesSearchResult is null the old list is not read.
        if (LastSeriesSearchResult != null)
        {
            SeriesToDisplay = new List<SeriesResult>(LastSeriesSearchResult);
        }
        ProductsToDisplay = new List<string>(LastProductSearchResult.Keys);

        PopulateContainers(page);

        // The available-count label is set only when the primary filter has a selected value.
        if(!string.IsNullOrEmpty(UIManager.Instance.uiProductCatalogManager.ProductSearch.primarySearchFilter.filterData.selectedFilterValue))
        {
            UIManager.Instance.uiProductCatalogManager.ProductSearch.SetProductsAvailable(searchResults.ToString());
        }

        UIManager.Instance.uiProductCatalogManager.FiltersButton.interactable = true;
    }
    #endregion

    #region Browse Products
    /// <summary>
    /// Called when user presses final page button
    /// </summary>
    public void FinalPage()
    {
        int results;
        if(LastSeriesSearchResult == null)
        {
            results = ProductsToDisplay.Count;
        }
        else
        {
            results = SeriesToDisplay.Count;
        }

        // Integer division gives the last zero-based page, for example 25 results on 10 cards
        // gives 24 / 10 = 2, the page showing 21-25. With 0 results, -1 / 10 truncates to 0.
        page = ((results-1) / cardCount); //Page is the total number of products divided by cards
        Debug.Log(string.Format("{0} results fits on {1} pages of {2} cards", results, page, cardCount));
        PopulateContainers(page);
    }

    /// <summary>
    /// Called when user presses next page button
    /// </summary>
    public void NextPage()
    {
        // There is no bounds check here, because PopulateContainers disables this button on the
        // last page.
        page++;
        PopulateContainers(page);
    }

    /// <summary>
    /// Called when user presses previous page
    /// </summary>
    public void PreviousPage()
    {
        // Relies on the button being disabled on the first page, so page does not normally drop
        // below 0.
        page--;
        PopulateContainers(page);
    }

    /// <summary>
    /// Called when user presses first page
    /// </summary>
    public void FirstPage()
    {
        page = 0;
        PopulateContainers(page);
    }

    /// <summary>
    /// Populates all containers with their according product. Called when either user clicks next page button or previous page button
    /// </summary>
    /// <param name="page">the current page</param>
    public void PopulateContainers(int page)
    {
        // Counts the list that is shown, which is series when a series result exists and product
        // keys otherwise.
        int results;
        if (LastSeriesSearchResult == null)
        {
            results = ProductsToDisplay.Count;
        }
        else
        {
            results = SeriesToDisplay.Count;
        }

        //Deactivate all the cards
        for (int i = 0; i < SearchResultsCards.Length; i++)
        {
            // Every card is hidden first, so cards past the last result stay hidden on a short
            // page.
            SearchResultsCards[i].gameObject.SetActive(false);
        }

        // When the requested page starts past the results, the first page is drawn instead, for
        // example 15 results on 10 cards at page 2 starts at 20 and draws page 0.
        if (results < (page * cardCount))
        {
            Debug.LogWarning(string.Format("Not enough product results for {0} pages! resetting page number", page));
            page = 0;
        }

        //Update Button Interactability
        if (page == 0)
        {
            BtnPreviousPage.interactable = false;
            BtnFirstPage.interactable = false;
        }
        else
        {
            BtnPreviousPage.interactable = true;
            BtnFirstPage.interactable = true;
        }
        
        // start is the index of the first result on this page, and numOfCards is how many results
        // remain from there.
        int start = (page * cardCount);	//The start index to begin collecting search results to display
        int numOfCards = (results - start);	//Number of cards to use

        // More results remain than cards, so every card is filled and the forward buttons are
        // enabled. For example, 25 results on 10 cards at page 1 gives start 10, 15 remaining, and
        // the label "11-20 of 25".
        if (cardCount < numOfCards)
        {
            numOfCards = cardCount;
            BtnNextPage.interactable = true;
            BtnFinalPage.interactable = true;
            pageDisplay.text = string.Format("{0}-{1} of {2}", start + 1, start + cardCount, results);
        }
        else
        {
            BtnNextPage.interactable = false;
            BtnFinalPage.interactable = false;
            // On the last page the count is ((results-1) % cardCount) + 1, so 25 results on 10
            // cards gives 5 and "21-25 of 25", while an exact multiple such as 20 gives 10 rather
            // than 0.
            pageDisplay.text = string.Format("{0}-{1} of {2}", start + 1, start + (((results-1)%cardCount)+1), results);
        }
        
        // resultIndex walks the list from 0, skips entries before start, and stops once numOfCards
        // cards are filled.
        int resultIndex = 0;
        if (LastSeriesSearchResult == null)
        {
            foreach (string seriesName in ProductsToDisplay)
            {
                if (resultIndex < start)
                {
                    //Hasn't reached the first card to display
                }
                else
                {
                    int cardIndex = (resultIndex - start);
                    if (cardIndex < numOfCards)
                    {
                        SearchResultsCards[cardIndex].gameObject.SetActive(true); //reactivate the card to show product info
                        // A product card receives the key together with every ProductResult stored
                        // under it.
                        SearchResultsCards[cardIndex].PopulateCard(seriesName, LastProductSearchResult[seriesName]);
                    }
                    else
                    {
                        //done drawing all the cards
                        break;
                    }
                }
                resultIndex++;
            }
        }
        else
        {
            foreach (SeriesResult series in SeriesToDisplay)
            {
                if (resultIndex < start)
                {
                    //Hasn't reached the first card to display
                }
                else
                {
                    int cardIndex = (resultIndex - start);
                    if (cardIndex < numOfCards)
                    {
                        SearchResultsCards[cardIndex].gameObject.SetActive(true); //reactivate the card to show product info
                        // A series card receives the whole SeriesResult instead of a key.
                        SearchResultsCards[cardIndex].PopulateCard(series);
                        Debug.Log(string.Format("Displaying series {0}:{1} | vsb data : {2}", series.id, series.name, ProductUtils.hasUnityData(series)));
                    }
                    else
                    {
                        //done drawing all the cards
                        break;
                    }
                }
                resultIndex++;
            }
        }


        //update selected series
        UpdateSelectedCard(selectedSeriesID);
    }
    #endregion

    #region Filters
    /// <summary>
    /// The list is assigned by reference, so later Add or Remove calls on activeFilters also change
    /// the caller's list. Breadcrumbs are cleared first and then one is added for each filter, so
    /// they match the list.
    /// </summary>
    public void ValidateFilters(List<UISearchFilter.FilterData> filters)
    {
        UIManager.Instance.uiProductCatalogManager.ProductSearch.RemoveAllSearchBreadcrumUI();

        activeFilters = filters;
        for(int i = 0; i < activeFilters.Count; i++)
        {
            UIManager.Instance.uiProductCatalogManager.ProductSearch.AddSearchBreadcrumUI(activeFilters[i]);
        }
    }

    public void AddFilter(UISearchFilter.FilterData filterData)
    {
        // No filter is added while the primary filter has no selected value.
        if (string.IsNullOrEmpty(UIManager.Instance.uiProductCatalogManager.ProductSearch.primarySearchFilter.filterData.selectedFilterValue))
        {
            return;
        }

        // A filter whose type and value are already active is not added twice, but the search
        // still runs again below.
        if(activeFilters.Find(x => x.filterTypeValue == filterData.filterTypeValue && x.selectedFilterValue == filterData.selectedFilterValue) == null)
        {
            activeFilters.Add(filterData);
        }

        Debug.Log("Added filter: " + filterData.filterTypeValue + ":" + filterData.selectedFilterValue);
        FilterResults();
    }

    public void RemoveFilter(UISearchFilter.FilterData filterData)
    {
        Debug.Log("<color=red>Removing Filter:</color> " + filterData.filterTypeValue + " <color=red>:</color> " + filterData.selectedFilterValue);
        // Matches on type and value rather than reference, so an equal FilterData object removes
        // the stored one. A filter that is not found only logs a warning, and the search still
        // runs again.
        UISearchFilter.FilterData filter = activeFilters.Find(x => x.filterTypeValue == filterData.filterTypeValue && x.selectedFilterValue == filterData.selectedFilterValue);
        if (filter != null)
        {

            activeFilters.Remove(filter);
        }
        else
        {
            Debug.LogWarning("<color=red>Filter Not Found</color>");
        }

        Debug.Log("Removed filter: " + filterData.filterTypeValue + ":" + filterData.selectedFilterValue);
        FilterResults();
    }

    /// <summary>
    /// Clears every filter and starts with only the visuals filter, whose type value "vsbData" is
    /// the one FilterResults checks for isVSBFilterActive.
    /// </summary>
    public void SetDefaultFilters()
    {
        activeFilters.Clear();

        //Add 'Has Visuals' Filter
        activeFilters.Add(new UISearchFilter.FilterData()
        {
            filterTypeValue = "vsbData",
            filterTypeLabel = "Has Visuals",
            selectedFilterLabel = "Show only options with visuals",
            selectedFilterValue = "Show Vsb Data"
        });

        FilterResults();
    }

    /// <summary>
    /// Because it is async void, callers cannot await it and it returns to them at the first await.
    /// It picks one of four searches: a drawing search, a category search, a series name search or
    /// a product number search.
    /// </summary>
    public async void FilterResults()
    {
        UISearchFilter primaryFilter = UIManager.Instance.uiProductCatalogManager.ProductSearch.primarySearchFilter;
        List<CategoryFilterResult> filtersSelected = SortFiltersIntoOrGroups();

        // Grouping uses the filter type as the group value, so this finds the visuals filter,
        // which is passed as a flag to the name and number searches.
        bool isVSBFilterActive = filtersSelected.Find(x => x.value == "vsbData") != null;
        string lastSearchedQuery = UIManager.Instance.uiProductCatalogManager.ProductSearch.LastSearchQuery;
        string lastSearchedCategory = UIManager.Instance.uiProductCatalogManager.ProductSearch.LastSearchedCategory;

        if (UIManager.Instance.uiProductCatalogManager.ProductSearch.LastSearchType == UIProductSearch.SearchType.Drawing)
        {
            // For drawing searches LastSearchQuery holds JSON for a MissingResponse, whose filters
            // are merged with the selected groups and run as a category search.
            MissingResponse missingResponse = JsonConvert.DeserializeObject<MissingResponse>(lastSearchedQuery, RequestQueries.jsonSerializerSettings);
            if (missingResponse != null)
            {
                string query = RequestQueries.CombineValidateFiltersWithCategoryFilters(missingResponse.filters, filtersSelected);
                UIManager.Instance.uiProductCatalogManager.ProductSearch.search.StartSearch(lastSearchedCategory, UIProductSearch.SearchType.Category, query, activeFilters);
            }
            else
            {
                Debug.LogWarning(string.Format("No valid filters found for {0}", missingResponse));
            }
        }
        else
        {
            if (primaryFilter.filterData.filterTypeValue != "Product")
            {
                if (!string.IsNullOrEmpty(lastSearchedCategory))
                {
                    // The drawing comes from the open editor in the drawing editor state, and from
                    // AdaDrawing otherwise.
                    SpecResult.SpecDrawing drawing;
                    if(StateManager.Instance.isCurrentState(VSBState.DrawingEditor))
                    {
                        drawing = DrawingEditorManager.Instance.CurrentDrawing.drawing;
                    }
                    else
                    {
                        drawing = DrawingEditorManager.Instance.AdaDrawing;
                    }

                    // Default query built from the category ID and the grouped filters, replaced
                    // below only when the drawing uses an accessibility standard.
                    string query = RequestQueries.SeriesSearchByCategoryIDs(UIManager.Instance.uiProductCatalogManager.ProductSearch.LastSearchedCategoryId.ToString(), filtersSelected);
                    if (drawing != null)
                    {
                        if (drawing.useAccessibilityStandard)
                        {
                            // The drawing is validated against the last category, and only the
                            // filters of the first missing entry are used.
                            DrawingSpecValidateResponse result = await UIManager.Instance.remoteDataService.ValidateDrawing(drawing.id, UIManager.Instance.uiProductCatalogManager.ProductSearch.LastSearchedCategoryId.ToString());
                            // The ?. operators cover a null response or a null first entry, and
                            // both lead to the fallback query.
                            if (result?.missing[0]?.filters != null)
                            {
                                query = RequestQueries.CombineValidateFiltersWithCategoryFilters(result.missing[0].filters, filtersSelected);
                                Debug.Log("Searching using ada filters: " + query);

                            }
                            else
                            {
                                //No valid filters. 
                                query = RequestQueries.ProductSearchByADAFilters("{ \"and\":[{\"category\":{\"eq\":-1}}]}");
                            }
                        }
                        else
                        {
                            Debug.Log("no accessibility standard on");
                        }
                    }
                    else
                    {
                        Debug.Log("no drawing");
                    }

                    // The search and the search UI receive the category name, while the query
                    // carries the category ID.
                    UIManager.Instance.uiProductCatalogManager.ProductSearch.search.StartSearch(lastSearchedCategory, UIProductSearch.SearchType.Category, query, activeFilters);
                    UIManager.Instance.uiProductCatalogManager.ProductSearch.SetStartSearchUI(lastSearchedCategory, UIProductSearch.SearchType.Category, activeFilters);
                }
                else
                {
                    // No category was searched, so the last query text is searched as a series
                    // name.
                    UIManager.Instance.uiProductCatalogManager.ProductSearch.search.StartSearch(lastSearchedCategory, UIProductSearch.SearchType.Series, RequestQueries.SeriesSearchByName(lastSearchedQuery, isVSBFilterActive), activeFilters);
                    UIManager.Instance.uiProductCatalogManager.ProductSearch.SetStartSearchUI(lastSearchedQuery, UIProductSearch.SearchType.Series, activeFilters);
                }
            }
            else
            {
                // A "Product" primary filter means the last query text is searched as a product
                // number.
                UIManager.Instance.uiProductCatalogManager.ProductSearch.search.StartSearch(lastSearchedCategory, UIProductSearch.SearchType.Product, RequestQueries.ProductSearchByNumber(lastSearchedQuery, isVSBFilterActive), activeFilters);
                UIManager.Instance.uiProductCatalogManager.ProductSearch.SetStartSearchUI(lastSearchedQuery, UIProductSearch.SearchType.Product, activeFilters);
            }
        }
    }

    /// <summary>
    /// Narrows the shown list to results whose brand matches any brand filter value, then redraws
    /// page 0 and updates the filter panels. Given a series array, it filters that array and stores
    /// it as LastSeriesSearchResult. Otherwise it keeps each product key that has any product of a
    /// listed brand. It returns with no change when no brand group exists. For example, brands A
    /// and B with series of brands A, C and B keeps the first and third.
    /// </summary>
    public void SortByBrand(SeriesResult[] seriesSearch = null)
    {
        // searchCount is the total in the "Showing x/y" label, which is the product key count or,
        // for a series search, the array length.
        int searchCount = LastProductSearchResult.Count;
        if (seriesSearch != null)
        {
            searchCount = seriesSearch.Length;
        }

        List<CategoryFilterResult> brandFilter = SortFiltersIntoOrGroups().FindAll(x => x.value == "brand");
        if (brandFilter.Count == 0) { return; } // no brands filter, stop
        // Brand values are collected once each, even when several groups repeat them.
        List<string> filteredBrands = new List<string>();
        for (int i = 0; i < brandFilter.Count; i++)
        {
            for (int j = 0; j < brandFilter[i].values.Length; j++)
            {
                if (!filteredBrands.Contains(brandFilter[i].values[j].value))
                    filteredBrands.Add(brandFilter[i].values[j].value);

            }
        }

        if (seriesSearch != null)
        {
            //sort series
            SeriesToDisplay = new List<SeriesResult>();
            for (int i = 0; i < seriesSearch.Length; i++)
            {
                for (int j = 0; j < filteredBrands.Count; j++)
                {
                    // Kept series follow the order of the search array, not the order of the brand
                    // list.
                    if (seriesSearch[i].brand == filteredBrands[j] && !SeriesToDisplay.Contains(seriesSearch[i]))
                    {
                        SeriesToDisplay.Add(seriesSearch[i]);
                    }
                }
            }

            Debug.Log(string.Format("Set to display {0}/{1} series sorted by {2} brands", SeriesToDisplay.Count, searchCount, filteredBrands.Count));
            // Stored after filtering so that PopulateContainers takes the series path.
            LastSeriesSearchResult = seriesSearch;
        }
        else
        {
            //sort products
            ProductsToDisplay = new List<string>();
            foreach (KeyValuePair<string, ProductResult[]> kvPair in LastProductSearchResult)
            {
                for (int i = 0; i < kvPair.Value.Length; i++)
                {
                    for (int j = 0; j < filteredBrands.Count; j++)
                    {
                        // Contains keeps each key once, even when several of its products match.
                        if (kvPair.Value[i].brand == filteredBrands[j] && !ProductsToDisplay.Contains(kvPair.Key))
                        {
                            ProductsToDisplay.Add(kvPair.Key);
                        }
                    }
                }
            }
            Debug.Log(string.Format("Set to display {0}/{1} products sorted by {2} brands", ProductsToDisplay.Count, searchCount, filteredBrands.Count));
        }


        // A narrowed list always opens on the first page.
        page = 0;

        // Only the display list just sorted is counted; the other may hold leftovers from the
        // other search type.
        UIManager.Instance.uiProductCatalogManager.ProductSearch.SetProductsAvailable(string.Format("Showing {0}/{1}", seriesSearch != null ? SeriesToDisplay.Count : ProductsToDisplay.Count, searchCount));
        // Cards are redrawn first, then the filter options panel and the breadcrumbs are synced to
        // activeFilters.
        PopulateContainers(page);
        UIManager.Instance.uiProductCatalogManager.SearchFilterOptions.ValidateFilters(activeFilters);
        ValidateFilters(activeFilters);
    }

    /// <summary>
    /// Filters with the same type value, ignoring case, are merged into one group, in the order
    /// each type first comes; for example brand:A, vsbData:X, brand:B gives brand[A,B] and
    /// vsbData[X].
    /// </summary>
    public List<CategoryFilterResult> SortFiltersIntoOrGroups(List<UISearchFilter.FilterData> filtersToSort = null)
    {
        List<CategoryFilterResult> result = new List<CategoryFilterResult>();
        // With no argument, the active filters are grouped.
        List<UISearchFilter.FilterData> filters = (filtersToSort == null) ? activeFilters : filtersToSort;
        // GroupBy keeps the order in which each type first appears and the original order within
        // each group, so this only reorders the list so that equal types sit together.
        filters = filters.GroupBy(x => x.filterTypeValue, System.StringComparer.OrdinalIgnoreCase).SelectMany(x => x).ToList();

        // An empty prevFilter marks that no group has started yet.
        string prevFilter = string.Empty;
        List<AttributeFilterResult> groupValues = new List<AttributeFilterResult>();

        for (int i = 0; i < filters.Count; i++)
        {
            // Equal types, ignoring case, are next to each other now, so a filter of the previous
            // type joins its group.
            if (string.Equals(prevFilter, filters[i].filterTypeValue, System.StringComparison.OrdinalIgnoreCase)) //Filter is not new
            {
                AttributeFilterResult filterValue = new AttributeFilterResult
                {
                    value = filters[i].selectedFilterValue
                };

                groupValues.Add(filterValue);
            }
            else
            {
                //new filter not same as previous or previous is empty
                //Check if this is the first filter
                if (prevFilter != string.Empty)
                {
                    //There's still another filter, wrap up current values into another filter
                    CategoryFilterResult cFilter = new CategoryFilterResult
                    {
                        value = prevFilter,
                        values = groupValues.ToArray()
                    };

                    result.Add(cFilter);
                }

                //Start of a new filter group
                prevFilter = filters[i].filterTypeValue;
                // groupValues is reused, and ToArray above copied the finished group's values
                // before this Clear, so that group keeps them.
                groupValues.Clear();
                AttributeFilterResult filterValue = new AttributeFilterResult
                {
                    value = filters[i].selectedFilterValue
                };
                groupValues.Add(filterValue);
                
            }
        }

        // Closes the last open group, and with no filters the result stays empty.
        if(prevFilter != string.Empty)
        {
            CategoryFilterResult cFilter = new CategoryFilterResult
            {
                value = prevFilter,
                values = groupValues.ToArray()
            };
            result.Add(cFilter);
        }

        return result;
    }

    #endregion

    #region Display
    /// <summary>
    /// Clears the selection and the stored results and puts the placeholder image on every card.
    /// The display lists and card visibility are left for the next PopulateUI.
    /// </summary>
    public void ResetResults()
    {
        UpdateSelectedCard(null);
        LastProductSearchResult.Clear();
        LastSeriesSearchResult = null;

        for(  int i = 0; i < SearchResultsCards.Length; i++)
        {
            SearchResultsCards[i].SetImageToPlaceholder();
        }
        
    }

    /// <summary>
    /// Stores the ID so PopulateContainers can apply it again, and passes it to each card's
    /// SetSelected. ResetResults passes null.
    /// </summary>
    public void UpdateSelectedCard(string seriesID)
    {
        selectedSeriesID = seriesID;
        for (int i = 0; i < SearchResultsCards.Length; i++)
        {
            SearchResultsCards[i].SetSelected(selectedSeriesID);
        }
    }
    #endregion
}
