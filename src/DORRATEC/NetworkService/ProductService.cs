/*
 * Wraps the product catalogue endpoints of the remote API. Each async method sets the
 * content-type, app-id and token headers through the inherited SetRequestHeader, sends a GET or
 * POST through the inherited helpers, and turns the JSON text into a response object with
 * Newtonsoft.Json and the shared RequestQueries settings. The wanted array or item is then read
 * from payload.product. A null response text, and for GET calls an empty one as well, makes a
 * method return null. OrganizeProductsBySeriesResultAsync ties the pieces together: it groups
 * search results by series in memory, then calls GetSeriesAsync once per group, one after another,
 * while updating the catalogue loading UI.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using VSBCommon.Remote.Types;

namespace DORRATEC.NetworkService
{
    public class ProductService : WebService
    {
        /// <summary>
        /// Reports 1, 33 and 80 to progress as it passes header setup, the request and the
        /// response, and progress may be null. Cancellation is checked only before starting, so
        /// cancelling during the request does not stop it. Returns null when cancelled, when no
        /// text comes back or when the payload is missing.
        /// </summary>
        public async Task<ProductResult[]> SearchProductsAsync(string token, string query, CancellationToken ct, IProgress<int> progress)
        {
            if (ct.IsCancellationRequested)
                return null;
            if (progress != null)
                progress.Report(1);
            SetRequestHeader(RequestQueries.HEADER_CONTENT_TYPE,  RequestQueries.CONTENT_TYPE_JSON);
            SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
            SetRequestHeader(RequestQueries.HEADER_TOKEN, token);
            
            if (progress != null)
                progress.Report(33);

            var responseJsonText = await POST(ApiConfig.API_PRODUCT_SEARCH_URI, query);
            Debug.Log($"Product search response: {responseJsonText}");
            if (progress != null)
                progress.Report(80);
            
            // Defers the rest of the method until the end of the current Unity frame, after the
            // response has arrived.
            await new WaitForEndOfFrame();

            if (responseJsonText == null)
                return null;
            
            #region Manual Deserialize
            var responseObj = JsonConvert.DeserializeObject<ProductSearchResponse>(responseJsonText, RequestQueries.jsonSerializerSettings);
            // Only payload is copied into a fresh response object and the deserialized one is
            // dropped, so any other fields it carried are not kept.
            var response = new ProductSearchResponse();
            response.payload = responseObj.payload;
            responseObj = null;
            #endregion Manual Deserialize
            
            // A null payload means the JSON had no payload member or it was null; the warning is
            // tinted through Unity rich-text color tags.
            if (response.payload == null)
            {
                Debug.LogWarning("<color=orange>Something went wrong with deserializing</color>");
                return null;
            }
            else
                Debug.Log($"Found {response.payload.product.product.Length} products");
            return response.payload.product.product;
        }

        /// <summary>
        /// Same request shape as SearchProductsAsync but against the series search URI and without
        /// progress. ct is accepted but never checked, and only a null text, not an empty one,
        /// returns null early.
        /// </summary>
        public async Task<SeriesResult[]> SearchSeriesAsync(string token, string query, CancellationToken ct)
        {
            SetRequestHeader(RequestQueries.HEADER_CONTENT_TYPE,  RequestQueries.CONTENT_TYPE_JSON);
            SetRequestHeader(RequestQueries.HEADER_APP_ID,        ApiConfig.APP_ID);
            SetRequestHeader(RequestQueries.HEADER_TOKEN,         token);
            
            var responseJsonText = await POST(ApiConfig.API_PRODUCT_SERIES_SEARCH_URI, query);
            if (responseJsonText == null)
                return null;
            var response = JsonConvert.DeserializeObject<ProductSearchResponse>(responseJsonText, RequestQueries.jsonSerializerSettings);
            return response.payload.product.series;
        }

        /// <summary>
        /// Puts seriesName into the API_PRODUCT_SERIES format string and returns only the first
        /// element of the series array in the reply.
        /// </summary>
        public async Task<SeriesResult> GetSeriesAsync(string token, string seriesName, CancellationToken ct)
        {
            if (ct.IsCancellationRequested)
                return null;
            SetRequestHeader(RequestQueries.HEADER_CONTENT_TYPE,  RequestQueries.CONTENT_TYPE_JSON);
            SetRequestHeader(RequestQueries.HEADER_APP_ID,        ApiConfig.APP_ID);
            SetRequestHeader(RequestQueries.HEADER_TOKEN,         token);
            
            var responseJsonText = await GET(string.Format(ApiConfig.API_PRODUCT_SERIES,seriesName));
            if (string.IsNullOrEmpty(responseJsonText))
                return null;
            var response = JsonConvert.DeserializeObject<ProductGetResponse>(responseJsonText, RequestQueries.jsonSerializerSettings);
            return response.payload.product.series[0];
        }
        /// <summary>
        /// Resolves each series group to its server-side SeriesResult and maps it to that group's
        /// products. Lookups run one at a time, in the grouping's order.
        /// </summary>
        public async Task<Dictionary<SeriesResult, ProductResult[]>> OrganizeProductsBySeriesResultAsync(string token, ProductResult[] products, CancellationToken ct)
        {
            var ProductsSortedBySeries = OrganizeProductsBySeriesNumber(products);
            var series = new Dictionary<SeriesResult, ProductResult[]>();
            var index=0;
            foreach (var productGroup in ProductsSortedBySeries)
            {
                // Checked before each lookup; cancelling part way returns null and discards the
                // groups already resolved.
                if (ct.IsCancellationRequested)
                    return null;
                index++;
                var result = await GetSeriesAsync(token, productGroup.Key, ct);
                // Groups whose series the server does not return are logged and left out, so the
                // result can have fewer entries than the grouping.
                if (result != null)
                    series.Add(result, productGroup.Value);
                else
                    Debug.LogWarning($"Series {productGroup.Key} with {productGroup.Value.Length} products doesn't exist on server! ");
                // index is raised before the lookup, so with 3 groups the log reads 1/3, 2/3, then
                // 3/3.
                UIManager.Instance.uiProductCatalogManager.ProductSearchLoadingController.SetLog($"Getting customization options for products \n" +
                $"<color=#0077AD>{index}</color>/{ProductsSortedBySeries.Count}\n" +
                $"We thank you for your patience");
            }

            return series;
        }

        /// <summary>
        /// Groups products by their series value, keyed by series.ToString(), keeping array order
        /// inside each group. For series [A, B, A], index 0 collects p0 and p2 under "A", index 1
        /// collects p1 under "B", and index 2 collects p2 again but is skipped because "A" exists.
        /// An empty array gives an empty dictionary.
        /// </summary>
        public Dictionary<string, ProductResult[]> OrganizeProductsBySeriesNumber(ProductResult[] products)
        {
            var Result = new Dictionary<string, ProductResult[]>();
            for (var index = 0; index < products.Length; index++)
            {
                var list = new List<ProductResult>();
                for (var index2 = index; index2 < products.Length; index2++)
                {
                    if (products[index].series == products[index2].series)
                        list.Add(products[index2]);
                }
                // Only the first occurrence of a series adds an entry. Because its inner scan
                // started at that first index, its list already holds every product of the series,
                // and later occurrences build shorter lists that are discarded.
                if(!Result.ContainsKey(products[index].series.ToString()))
                    Result.Add(products[index].series.ToString(),list.ToArray());
            }
            return Result;
        }
        /// <summary>
        /// seriesId fills the match URI template and query is posted as the body. ct is checked
        /// only before the request.
        /// </summary>
        public async Task<MatchProductResult> MatchProductAsync(string seriesId, string token, string query, CancellationToken ct)
        {
            if (ct.IsCancellationRequested)
                return null;
            SetRequestHeader(RequestQueries.HEADER_CONTENT_TYPE,  RequestQueries.CONTENT_TYPE_JSON);
            SetRequestHeader(RequestQueries.HEADER_APP_ID,        ApiConfig.APP_ID);
            SetRequestHeader(RequestQueries.HEADER_TOKEN,         token);
            
            var responseJsonText = await POST(string.Format(ApiConfig.API_MATCH_PRODUCT, seriesId), query);
            await new WaitForEndOfFrame();
            if (responseJsonText == null)
                return null;
            var response = JsonConvert.DeserializeObject<MatchProductResponse>(responseJsonText, RequestQueries.jsonSerializerSettings);
            return response.payload.product;
        }

        /// <summary>
        /// Takes no cancellation token; null or empty text gives null, otherwise the
        /// productCategories array of the payload.
        /// </summary>
        public async Task<CategoryResult[]> GetCategoriesAsync(string token)
        {
            SetRequestHeader(RequestQueries.HEADER_CONTENT_TYPE,  RequestQueries.CONTENT_TYPE_JSON);
            SetRequestHeader(RequestQueries.HEADER_APP_ID,        ApiConfig.APP_ID);
            SetRequestHeader(RequestQueries.HEADER_TOKEN,         token);
            
            var responseJsonText = await GET(ApiConfig.API_PRODUCT_CATEGORIES_URI);
            if (string.IsNullOrEmpty(responseJsonText))
                return null;
            var response = JsonConvert.DeserializeObject<ProductGetResponse>(responseJsonText, RequestQueries.jsonSerializerSettings);
            return response.payload.product.productCategories;
        }

        /// <summary>
        /// categoryID fills the filter URI template, and the payload's attributes array is returned
        /// as the filter list.
        /// </summary>
        public async Task<CategoryFilterResult[]> GetCategoryFilters(string token, string categoryID)
        {
            SetRequestHeader(RequestQueries.HEADER_CONTENT_TYPE, RequestQueries.CONTENT_TYPE_JSON);
            SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
            SetRequestHeader(RequestQueries.HEADER_TOKEN, token);

            var responseJsonText = await GET(string.Format(ApiConfig.API_PRODUCT_SPEC_PRODUCT_FILTERS,categoryID));
            if (string.IsNullOrEmpty(responseJsonText))
                return null;
            var response = JsonConvert.DeserializeObject<ProductGetResponse>(responseJsonText, RequestQueries.jsonSerializerSettings);
            return response.payload.product.attributes;
        }


    }
}
