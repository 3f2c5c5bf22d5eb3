using Newtonsoft.Json;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;
using VSBCommon.Remote.Types;


namespace DORRATEC.NetworkService
{
    /// <summary>
    /// MonoBehaviour class for managing interactions with drawings.
    /// </summary>
    public class DrawingService : WebService
    {
        /// <summary>
        /// Retrieve the info of a drawing according to specID and drawingID.
        /// </summary>
        /// <param name="authToken"></param>
        /// <param name="specID"></param>
        /// <param name="drawingID"></param>
        /// <returns></returns>
        public async Task<SpecResult.SpecDrawing> GetDrawingAsync(string authToken, string specID, string drawingID)
        {
            // The same URL template serves get, delete and patch; only the HTTP verb differs.
            string url = string.Format(ApiConfig.API_SPEC_DRAWING_GET, specID, drawingID);
            // Headers are set on the shared service before each call, so every method sets its own
            // token and app id rather than relying on a previous call.
            SetRequestHeader(RequestQueries.HEADER_TOKEN, authToken);
            SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
            // Any failure to deserialize, or an empty drawing array, surfaces here as an exception
            // rather than a null return.
            DrawingGetResponse drawingGetResponse = JsonConvert.DeserializeObject<DrawingGetResponse>(await GET(url), RequestQueries.jsonSerializerSettings);
            Debug.Log("The drawing is " + drawingGetResponse.payload.spec.drawing[0].id);
            // Only the first drawing in the payload is returned; the request names one drawing, so
            // any further entries are ignored.
            return drawingGetResponse.payload.spec.drawing[0];
        }

        /// <summary>
        /// Async Task that deletes a drawing according to specID and drawingID.
        /// </summary>
        /// <param name="authToken"></param>
        /// <param name="specID"></param>
        /// <param name="drawingID"></param>
        /// <returns></returns>
        public async Task<string> DeleteDrawingAsync(string authToken, string specID, string drawingID)
        {
            string url = string.Format(ApiConfig.API_SPEC_DRAWING_GET, specID, drawingID);
            SetRequestHeader(RequestQueries.HEADER_TOKEN, authToken);
            SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
            return await DELETE(url);
        }

        /// <summary>
        /// Async Task that creates a new drawing (importer this time) according to specID.
        /// </summary>
        /// <param name="authToken"></param>
        /// <param name="specID"></param>
        /// <returns></returns>
        public async Task<SpecResult.SpecDrawing> CreateDrawingAsync(string authToken, string specID)
        {
            string url = string.Format(ApiConfig.API_SPEC_DRAWING, specID);
            // The body is a fixed placeholder object; the server is left to fill in the new
            // drawing's fields.
            string content = RequestQueries.NewDrawingQuery;
            SetRequestHeader(RequestQueries.HEADER_TOKEN, authToken);
            SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
            SetRequestHeader(RequestQueries.HEADER_CONTENT_TYPE, RequestQueries.CONTENT_TYPE_JSON);
            // The create response has the same shape as a get, so the new drawing is read from the
            // first entry of the drawing array.
            DrawingGetResponse createResponse = JsonConvert.DeserializeObject<DrawingGetResponse>(await POST(url, content), RequestQueries.jsonSerializerSettings);
            Debug.Log("The newly added drawing ID is " + createResponse.payload.spec.drawing[0].id);
            return createResponse.payload.spec.drawing[0];
        }

        /// <summary>
        /// Async Task that updates a drawing according to the specified content.
        /// </summary>
        /// <param name="authToken"></param>
        /// <param name="specID"></param>
        /// <param name="drawingID"></param>
        /// <param name="content"></param>
        /// <returns></returns>
        public async Task<string> PatchDrawingAsync(string authToken, string specID, string drawingID, DrawingPatchResult content)
        {
            SetRequestHeader(RequestQueries.HEADER_CONTENT_TYPE, RequestQueries.CONTENT_TYPE_JSON);
            SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
            SetRequestHeader(RequestQueries.HEADER_TOKEN, authToken);
            string url = string.Format(ApiConfig.API_SPEC_DRAWING_GET, specID, drawingID);
            // The patch body goes through the same serializer settings used for reading, so field
            // naming stays consistent in both directions.
            string jsonContent = JsonConvert.SerializeObject(content, RequestQueries.jsonSerializerSettings);
            Debug.Log(jsonContent);
            return await PATCH(url, jsonContent);
        }

        /// <summary>
        /// Async Task that gets a reference to all possible products and series compatible with a valid drawing.
        /// Can fetch combined series &amp; product results based on a category filter before returning.
        /// </summary>
        /// <param name="authToken"></param>
        /// <param name="specID"></param>
        /// <param name="drawingID"></param>
        /// <param name="ct"></param>
        /// <param name="categoryId"></param>
        /// <returns>A tuple array containing: 
        /// 1. An array of all valid insertion possibilities;
        /// 2. The drawing validation response.</returns>
        public async Task<(SeriesResult[], DrawingSpecValidateResponse)> GetAllConnectableProductsInDrawingAsync(string authToken, string specID,
            string drawingID, CancellationToken ct, string categoryId = "")
        {
            // A null validation means either a deserialization failure or a complete drawing; both
            // end the search with a pair of nulls.
            DrawingSpecValidateResponse missing = await ValidateDrawingAsync(authToken, specID, drawingID, categoryId);
            if (missing == null) return (null, null);

            // Search querystring for wall compatibility
            string filterString = RequestQueries.FormatSearchFilters(missing.missing[0].filters);
            // A null filter string means no usable filters, so no search is made.
            if (filterString is null) return (null, null);
            Debug.Log($"Validated drawing {drawingID}, resulting filterstring is {filterString}");
            SeriesResult[] searchResults = await RemoteDataService.Instance.SearchSeriesAsync(filterString, ct);
            // An empty result is still returned with the validation, so callers can tell "no
            // match" apart from the null pair returned on failure.
            if (searchResults.Length == 0)
            {
                Debug.LogWarning($"Drawing {drawingID} is incomplete! Search results found no compatible products.");
            }
            return (searchResults, missing);
        }

        /// <summary>
        /// Async Task that gets a reference to all possible products and series compatible with a valid drawing.
        /// Can fetch combined series &amp; product results based on a category filter before returning.
        /// </summary>
        /// <param name="authToken"></param>
        /// <param name="specID"></param>
        /// <param name="drawingID"></param>
        /// <param name="ct"></param>
        /// <param name="categoryId"></param>
        /// <returns>A tuple array containing: 
        /// 1. An array of all valid insertion possibilities;
        /// 2. The drawing validation response.</returns>
        public async Task<(SeriesResult[], DrawingSpecValidateResponse)> GetAllConnectableSeriesInDrawingAsync(string authToken, string specID,
            string drawingID, CancellationToken ct, string categoryId = "")
        {
            // This body matches the product variant above line for line, so a change to one should
            // be made to both.
            DrawingSpecValidateResponse missing = await ValidateDrawingAsync(authToken, specID, drawingID, categoryId);
            if (missing == null) return (null, null);

            // Search querystring for wall compatibility
            string filterString = RequestQueries.FormatSearchFilters(missing.missing[0].filters);
            if (filterString is null) return (null, null);
            Debug.Log($"Validated drawing {drawingID}, resulting filterstring is {filterString}");
            SeriesResult[] searchResults = await RemoteDataService.Instance.SearchSeriesAsync(filterString, ct);
            if (searchResults.Length == 0)
            {
                Debug.LogWarning($"Drawing {drawingID} is incomplete! Search results found no compatible products.");
            }
            return (searchResults, missing);
        }


        /// <summary>
        /// For a given draft, returns the missing filters without combining anything.
        /// </summary>
        /// <param name="token"></param>
        /// <param name="specID"></param>
        /// <param name="drawingID"></param>
        /// <param name="categoryId"></param>
        /// <returns>DrawingValidate object containing validated missing constructs per draft</returns>
        public async Task<DrawingSpecValidateResponse> ValidateDrawingAsync(
            string token, string specID, string drawingID, string categoryId = "")
        {
            SetRequestHeader(RequestQueries.HEADER_CONTENT_TYPE, RequestQueries.CONTENT_TYPE_JSON);
            SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
            SetRequestHeader(RequestQueries.HEADER_TOKEN, token);
            string url = string.Format(ApiConfig.API_SPEC_DRAWING_VALIDATE, specID, drawingID);
            // The category filter is appended only when given, so an empty or null id validates
            // against all categories.
            if (!string.IsNullOrEmpty(categoryId))
            {
                url += "?categoryId=" + categoryId;
            }
            DrawingValidateResponse response = JsonConvert.DeserializeObject<DrawingValidateResponse>(await GET(url), RequestQueries.jsonSerializerSettings);
            // A null response, and a missing payload, spec or missing array, are treated as a failed
            // parse and give null.
            if (response == null || response.payload?.spec?.missing == null)
            {
                Debug.Log("<color=#a10000> Something went wrong with deserialization </color>");
                return null;
            }
            // An empty missing array means nothing is left to fill, which also returns null, so
            // callers cannot tell this from a parse failure by the return value alone.
            if (response.payload.spec.missing.Length == 0)
            {
                // Drawings passed in here should already be verified to be incomplete, so this should never trigger
                Debug.Log("<color=#00AA22> This drawing is a complete drawing! </color>");
                return null;
            }
            Debug.Log("<color=#22AAFF>Json converted to DrawingValidateResponse:</color> " + JsonConvert.SerializeObject(response.payload.spec.missing[0], RequestQueries.jsonSerializerSettings));
            // The whole spec is returned, not just the first missing entry that is logged.
            return response.payload.spec;
        }
    }
}
