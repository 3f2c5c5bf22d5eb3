using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using UnityEngine;
using DORRATEC;
using DORRATEC.NetworkService;
using VSBCommon.Remote.Types;
using SearchType = UIProductSearch.SearchType;
using FilterData = UISearchFilter.FilterData;

/// <summary>
/// Runs the catalogue searches against the API and tells the screens through its events: queued,
/// found, empty or failed, then ended. Product searches answer products; series, category and
/// drawing searches answer series. A new search, or CancelSearch, drops the answer of the one
/// still running.
/// </summary>
public class ProductSearch : MonoBehaviour
{
    public static ProductSearch Instance;

    public event Action<string, SearchType, List<FilterData>> OnNewSearchQued;
    public event Action<string, SearchType, string> OnSearchResultsEmpty;
    public event Action<string, SearchType> OnSearchResultsFail;
    public event Action<string, bool> OnDrawingComplete;
    public event Action<string, SearchType, ProductResult[], List<FilterData>> OnProductSearchResultsFound;
    public event Action<string, SearchType, SeriesResult[], List<FilterData>, string> OnSeriesSearchResultsFound;
    public event Action<List<FilterData>> OnSearchEnd;
    public event Action<string, DrawingSpecValidateResponse> OnDrawingValidate;

    private CancellationTokenSource cts = new CancellationTokenSource();

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// For a Drawing search the query is the drawing id: the drawing is validated and its first
    /// missing part, with the filters given, becomes the series query; the answer then names the
    /// missing part's category and carries the missing part as JSON.
    /// </summary>
    public async void StartSearch(string value, SearchType searchType, string query, List<FilterData> filters)
    {
        CancelSearch();
        CancellationToken ct = cts.Token;
        OnNewSearchQued?.Invoke(value, searchType, filters);
        RemoteDataService remote = UIManager.Instance.remoteDataService;

        if (searchType == SearchType.Product)
        {
            ProductResult[] products = await remote.SearchProductsAsync(query, ct);
            if (ct.IsCancellationRequested) return;
            if (products == null) OnSearchResultsFail?.Invoke(value, searchType);
            else if (products.Length == 0) OnSearchResultsEmpty?.Invoke(value, searchType, query);
            else OnProductSearchResultsFound?.Invoke(value, searchType, products, filters);
            OnSearchEnd?.Invoke(filters);
            return;
        }

        string seriesQuery = query;
        if (searchType == SearchType.Drawing)
        {
            DrawingSpecValidateResponse validation = await remote.ValidateDrawing(query);
            if (ct.IsCancellationRequested) return;
            OnDrawingValidate?.Invoke(query, validation);
            if (validation == null || validation.missing == null || validation.missing.Length == 0)
            {
                OnDrawingComplete?.Invoke(query, true);
                OnSearchEnd?.Invoke(filters);
                return;
            }
            MissingResponse missing = validation.missing[0];
            long categoryId = missing.filters.and.Select(f => (long?)f.SelectToken("category.eq")).FirstOrDefault(id => id != null) ?? -1;
            value = UIManager.Instance.uiProductCatalogManager.CategoryBrowseManager.GetCategoryName(categoryId);
            seriesQuery = RequestQueries.CombineValidateFiltersWithCategoryFilters(missing.filters, UIManager.Instance.uiProductCatalogManager.SearchResultsController.SortFiltersIntoOrGroups(filters));
            query = JsonConvert.SerializeObject(missing, RequestQueries.jsonSerializerSettings);
        }

        SeriesResult[] series = await remote.SearchSeriesAsync(seriesQuery, ct);
        if (ct.IsCancellationRequested) return;
        if (series == null) OnSearchResultsFail?.Invoke(value, searchType);
        else if (series.Length == 0) OnSearchResultsEmpty?.Invoke(value, searchType, query);
        else OnSeriesSearchResultsFound?.Invoke(value, searchType, series, filters, query);
        OnSearchEnd?.Invoke(filters);
    }

    /// <summary>
    /// The search still running ends without an answer.
    /// </summary>
    public void CancelSearch()
    {
        cts.Cancel();
        cts.Dispose();
        cts = new CancellationTokenSource();
    }
}
