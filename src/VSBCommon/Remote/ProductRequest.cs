/*
 * Reads and writes product and series records through the base request methods. Each call follows
 * the same path: build or receive a URI, send a GET, POST or PATCH, and read the full body to a
 * string. It then closes the response, parses the body with Json.NET or Unity's JsonUtility and
 * picks the needed part of the payload. The synchronous methods catch any exception, log it and
 * return null, false or nothing, so callers see failure only as an empty result. The Async methods
 * run them on a thread-pool task.
 */
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using Newtonsoft.Json.Converters;
using VSBCommon.Remote.Types;
using DORRATEC.NetworkService;
using UnityEngine;

namespace VSBCommon.Remote {
  public class ProductRequest : Request {

    /// <summary>
    /// Stores the app id header, named by headerAppId, on the request before any call.
    /// </summary>
    public ProductRequest(String headerAppId, String appID) {
      this.SetRequestHeader(headerAppId, appID);
    }


    /// <summary>
    /// Converts the numeric id to text, so 1234 becomes "1234", and defers to the string overload.
    /// </summary>
    public ProductResult Get(string uri, long productId) {
      return this.Get(uri, productId.ToString());
    }

    /// <summary>
    /// The GET goes to uri as given, and productId appears only in the log, so the uri must already
    /// name the product. Only the first product in the payload is returned; an empty array lands in
    /// the catch and yields null.
    /// </summary>
    public ProductResult Get(String uri, String productId) {
      try {
        Debug.LogFormat("ProductRequest.Get: productId=<color=#CCAAFF>{0}</color>", productId);

        HttpWebResponse response = this.GET(uri);

        Debug.LogFormat("ProductRequest.Get: {0}", response.StatusCode);

        String responseString = new StreamReader(response.GetResponseStream()).ReadToEnd();
        response.Close();

        Debug.Log("response string: " + responseString);

        // Nulls in the reply leave member defaults in place, and HandleDeserializationError lets a
        // bad member be skipped rather than abort the parse.
        var jsonSerializerSettings = new JsonSerializerSettings
        {
          Error = HandleDeserializationError,
          NullValueHandling = NullValueHandling.Ignore,
        };

        ProductGetResponse result = JsonConvert.DeserializeObject<ProductGetResponse>(responseString, jsonSerializerSettings);
        return result.payload.product.product[0];
      }
      catch (Exception exception) {
        Debug.LogFormat("Caught exception in Search");
        Debug.LogException(exception);
      }

      return null;
    }

    public async Task<SeriesResult> GetSeriesAsync(string uri) {

      return await Task.Run<SeriesResult>(() => {
        return this.GetSeries(uri);
      });
    }

    /// <summary>
    /// Same flow as Get but for a series: a null response returns null early, otherwise the first
    /// series in the payload is returned.
    /// </summary>
    public SeriesResult GetSeries(String uri) {
      try {

        Debug.Log(uri);

        HttpWebResponse response = this.GET(uri);

        if (response == null) {
          Debug.LogError("Response not found!");
          return null;
        }
        String responseString = new StreamReader(response.GetResponseStream()).ReadToEnd();
        response.Close();

        Debug.Log("response string: " + responseString);

        var jsonSerializerSettings = new JsonSerializerSettings
        {
          Error = HandleDeserializationError,
          NullValueHandling = NullValueHandling.Ignore,
        };

        ProductGetResponse result = JsonConvert.DeserializeObject<ProductGetResponse>(responseString, jsonSerializerSettings);

        return result.payload.product.series[0];
      }
      catch (Exception exception) {
        Debug.LogFormat("Caught exception in Search");
        Debug.LogException(exception);
      }

      return null;
    }

    /// <summary>
    /// Runs SearchProduct on a thread-pool task so the blocking HTTP call stays off the calling
    /// thread.
    /// </summary>
    public async Task<ProductResult[]> SearchProductAsync(string uri, string query) {
      return await Task<ProductResult[]>.Run(() => {
        return this.SearchProduct(uri, query);
      });
    }

    /// <summary>
    /// Posts a JSON search query and returns the whole product array from the reply, not just its
    /// first entry.
    /// </summary>
    public ProductResult[] SearchProduct(String uri, String query) {
      try {
        Debug.LogFormat("ProductRequest.SearchProducts: url={0}\nquery={1}", uri, query);

        HttpWebResponse response = this.POST(uri,RequestQueries.CONTENT_TYPE_JSON, query);

        String responseString = new StreamReader(response.GetResponseStream()).ReadToEnd();
        response.Close();

        Debug.Log("Search Result:" + responseString);

        var jsonSerializerSettings = new JsonSerializerSettings
        {
          Error = HandleDeserializationError,
          NullValueHandling = NullValueHandling.Ignore,
        };

        ProductSearchResponse result = JsonConvert.DeserializeObject<ProductSearchResponse>(responseString,jsonSerializerSettings);
        return result.payload.product.product;
      }
      catch (Exception exception) {
        Debug.LogFormat("Caught exception in SearchProducts");
        Debug.LogException(exception);
      }
      return null;
    }

    public async Task<SeriesResult[]> SearchSeriesAsync(string uri, string query) {
      return await Task<SeriesResult[]>.Run(() => {
        return this.SearchSeries(uri, query);
      });
    }

    /// <summary>
    /// Same flow as SearchProduct, but returns the series array of the reply.
    /// </summary>
    public SeriesResult[] SearchSeries(String uri, String query) {
      try {
        Debug.LogFormat("ProductRequest.SearchSeries: query={0}", query);

        HttpWebResponse response = this.POST(uri,RequestQueries.CONTENT_TYPE_JSON, query);

        Debug.LogFormat("ProductRequest.SearchSeries: {0}", response.StatusCode);

        String responseString = new StreamReader(response.GetResponseStream()).ReadToEnd();
        response.Close();
        Debug.Log(responseString);
        var jsonSerializerSettings = new JsonSerializerSettings
        {
          Error = HandleDeserializationError,
          NullValueHandling = NullValueHandling.Ignore,
        };
        ProductSearchResponse result = JsonConvert.DeserializeObject<ProductSearchResponse>(responseString,jsonSerializerSettings);
        return result.payload.product.series;
      }
      catch (Exception exception) {
        Debug.LogFormat("Caught exception in SearchSeries");
        Debug.LogException(exception);
      }
      return null;
    }

    /// <summary>
    /// Builds the target from the environment's product URI plus the id and a trailing slash, so
    /// with id 42 the URI ends in "/42/". It then runs the blocking update on a thread-pool task.
    /// </summary>
    public async Task UpdateFileUnityWindowsAsync(ENVIRONMENT env, long id, ProductResult.ProductResultFileUnity fileUnityWindows) {
      await Task.Run(() => {
        UpdateFileUnityWindows(String.Format("{0}/{1}/", AssetPipelineConfig.PRODUCT_PIM_URI(env), id),id, fileUnityWindows);
      });
    }

    /// <summary>
    /// Wraps the Windows data as the unity member of a file record and PATCHes it as JSON written
    /// by JsonUtility. The reply is read and logged but nothing is returned, so a failure shows
    /// only in the log.
    /// </summary>
    public void UpdateFileUnityWindows(String uri, long id, ProductResult.ProductResultFileUnity fileUnityWindows) {
      try {
        Debug.LogFormat("ProductRequest.UpdateFile windows bundle: id=<color=#CCAAFF>{0}</color> initialized", id);

        var productResultFile = new ProductResult.ProductResultFile
        {
           unity = fileUnityWindows
        };

        String query = JsonUtility.ToJson(productResultFile);
        HttpWebResponse response = this.PATCH(uri,RequestQueries.CONTENT_TYPE_JSON, query);
        Debug.LogFormat("ProductRequest.UpdateFile upload complete. Status : {0}", response.StatusCode);

        String responseString = new StreamReader(response.GetResponseStream()).ReadToEnd();
        response.Close();

        ProductGetResponse result = JsonUtility.FromJson<ProductGetResponse>(responseString);
        Debug.Log("UploadWindowsFile responseString: " + responseString);
      }
      catch (Exception exception) {
        Debug.LogFormat("Caught exception in UpdateFile");
        Debug.LogException(exception);
      }
    }
    /// <summary>
    /// Passes uri through unchanged, whereas the Windows variant builds its own URI from the
    /// environment.
    /// </summary>
    public async Task UpdateFileUnityWebGLAsync(string uri, long id, ProductResult.ProductResultFileUnityPlatformWebGL fileUnityWebGL) {
      await Task.Run(() => {
        UpdateFileUnityWebGL(uri, id, fileUnityWebGL);
      });
    }

    /// <summary>
    /// Wraps the WebGL data in UpdateProductFileUnityWebGLRequest, giving a body of the form
    /// {"unity": {...}}, and PATCHes it to uri.
    /// </summary>
    public void UpdateFileUnityWebGL(String uri, long id, ProductResult.ProductResultFileUnityPlatformWebGL fileUnityWebGL) {
      try {
        Debug.LogFormat("ProductRequest.UpdateFile webgl bundle: id=<color=#CCAAFF>{0}</color> initialized", id);

        UpdateProductFileUnityWebGLRequest updateProductFileUnityWebGLRequest = new UpdateProductFileUnityWebGLRequest();
        updateProductFileUnityWebGLRequest.unity = fileUnityWebGL;

        String query = JsonUtility.ToJson(updateProductFileUnityWebGLRequest);
        HttpWebResponse response = this.PATCH(uri,RequestQueries.CONTENT_TYPE_JSON, query);

        Debug.LogFormat("ProductRequest.UpdateFile: {0}", response.StatusCode);

        String responseString = new StreamReader(response.GetResponseStream()).ReadToEnd();
        response.Close();

        ProductGetResponse result = JsonUtility.FromJson<ProductGetResponse>(responseString);

        Debug.Log("Upload Webgl File responseString: " + responseString);
      }
      catch (Exception exception) {
        Debug.LogFormat("Caught exception in UpdateFile");
        Debug.LogException(exception);
      }

    }

    /// <summary>
    /// Unlike the other updates, the content type comes from the caller. The query and the status
    /// code are logged together to tie each request to its reply.
    /// </summary>
    public void UpdateFileUnityMountingOffsets(String uri, String contentType, long productId, ProductResult.ProductResultFileUnityMountingOffsets fileUnityMountingOffsets) {
      try {
        Debug.LogFormat("ProductRequest.UpdateFile mounting offsets : productId=<color=black><b>{0}</b></color>", productId);

        var updateUnityFile = new UpdateProductFileUnityMountingOffsetsRequest();
        updateUnityFile.unity = fileUnityMountingOffsets;

        var query = JsonUtility.ToJson(updateUnityFile);
        var response = this.PATCH(uri, contentType, query);
        
        Debug.LogFormat("ProductRequest.UpdateFileUnityMountingOffsets: request: {0}, response: {1}", query, response.StatusCode);

        var responseString = new StreamReader(response.GetResponseStream()).ReadToEnd();
        response.Close();

        var result = JsonUtility.FromJson<ProductGetResponse>(responseString);
        Debug.LogFormat("ProductRequest.UpdateFileUnityMountingOffsets: response: {0}", result);
      }
      catch (Exception exception) {
        Debug.LogFormat("Caught exception in UpdateFileUnityMountingOffsets");
        Debug.LogException(exception);
      }
    }

    public async Task UpdateSeriesFileUnityAsync(String uri, long id, SeriesResult seriesResult) {
      await Task.Run(() => {
        UpdateSeriesFileUnity(uri, id, seriesResult);
      });
    }

    /// <summary>
    /// Sends the whole series record, serialized with the shared RequestQueries settings, rather
    /// than only its unity part.
    /// </summary>
    public void UpdateSeriesFileUnity(String uri, long id, SeriesResult seriesResult) {
      try {
        string query = JsonConvert.SerializeObject(seriesResult, RequestQueries.jsonSerializerSettings);
        Debug.LogFormat("ProductRequest.UpdateFile for series : id=<color=#CCAAFF>{0}</color> initialized\n{1}", id, query);


        HttpWebResponse response = this.PATCH(uri, RequestQueries.CONTENT_TYPE_JSON, query);

        Debug.LogFormat("ProductRequest.UpdateFile upload complete. Status : {0}", response.StatusCode);

        String responseString = new StreamReader(response.GetResponseStream()).ReadToEnd();
        response.Close();

        ProductGetResponse result = JsonConvert.DeserializeObject<ProductGetResponse>(responseString);
        Debug.Log("UploadWindowsFile responseString: " + responseString);
      }
      catch (Exception exception) {
        Debug.LogFormat("Caught exception in UpdateFile");
        Debug.LogException(exception);
      }
    }

    /// <summary>
    /// Marking the error handled makes Json.NET skip the failing value and continue with the rest
    /// of the reply.
    /// </summary>
    void HandleDeserializationError(object sender, Newtonsoft.Json.Serialization.ErrorEventArgs errorArgs)
    {
      var currentError = errorArgs.ErrorContext.Error.Message;
      errorArgs.ErrorContext.Handled = true;
    }

    /// <summary>
    /// Sets testStatus on the caller's product to "VSB Ready" before sending, so the object stays
    /// changed even when the request fails. The target is always the DataQA environment.
    /// </summary>
    public bool SetProductTestStatus(ProductResult product) {
      try {
        // Kept only so the log can show the old status next to the new one.
        string initialTestStatus = product.testStatus;

        product.testStatus = "VSB Ready";
        string uri = AssetPipelineConfig.PRODUCT_PIM_URI(ENVIRONMENT.DataQA) + "/" + product.id;
        string query = JsonConvert.SerializeObject(product,RequestQueries.jsonSerializerSettings);
        Debug.Log("ProductRequest.SetProductTestStatus from " + initialTestStatus + " to VSB Ready\nurl=" + uri + "\nquery:"+query);
        
        HttpWebResponse response = this.PATCH(uri, RequestQueries.CONTENT_TYPE_JSON, query);

        String responseString = new StreamReader(response.GetResponseStream()).ReadToEnd();
        response.Close();

        Debug.Log("Response String:" + responseString);
        PimGetResponse result = JsonConvert.DeserializeObject<PimGetResponse>(responseString,RequestQueries.jsonSerializerSettings);
        // True only when the first product echoed by the server carries the status just set. A
        // reply without products throws and ends in false.
        return result.payload.pim.product[0].testStatus == product.testStatus;
      }
      catch (Exception exception) {
        Debug.LogFormat("Caught exception in Set Product Test Status");
        Debug.LogException(exception);
      }

      return false;
    }

    /// <summary>
    /// Series counterpart of SetProductTestStatus. It changes series.testStatus in place and always
    /// targets DataQA through the series URI. It returns true only if the first series in the reply
    /// carries the new status.
    /// </summary>
    public bool SetSeriesTestStatus(SeriesResult series) {
      try {
        string initialTestStatus = series.testStatus;

        series.testStatus = "VSB Ready";
        string uri = AssetPipelineConfig.SERIES_PIM_URI(ENVIRONMENT.DataQA) + "/" + series.id;
        string query = JsonConvert.SerializeObject(series,RequestQueries.jsonSerializerSettings);

        Debug.Log("ProductRequest.SetSeriesTestStatus from " + initialTestStatus + " to VSB Ready\nurl=" + uri + "\nquery:"+query);
        
        HttpWebResponse response = this.PATCH(uri, RequestQueries.CONTENT_TYPE_JSON, query);

        String responseString = new StreamReader(response.GetResponseStream()).ReadToEnd();
        response.Close();

        Debug.Log("Response String:" + responseString);
        PimGetResponse result = JsonConvert.DeserializeObject<PimGetResponse>(responseString,RequestQueries.jsonSerializerSettings);
        return result.payload.pim.series[0].testStatus == series.testStatus;
      }
      catch (Exception exception) {
        Debug.LogFormat("Caught exception in Set Series Test Status");
        Debug.LogException(exception);
      }

      return false;
    }

    /// <summary>
    /// Sends a PATCH with no body, since the environment, platform and file id all travel in the
    /// URI built by AssetPipelineConfig. The reply's asset bundle list is returned.
    /// </summary>
    public MaterialAssetBundle[] SetMaterialAssetBundle(ENVIRONMENT env, string platform, string fileID) {
      try {

        string uri = AssetPipelineConfig.PRODUCT_MATERIAL_UPLOAD_URI(env, platform, fileID);
        Debug.LogFormat("ProductRequest.SetMaterialAssetBundle: url=" + uri);
        HttpWebResponse response = this.PATCH(uri);

        String responseString = new StreamReader(response.GetResponseStream()).ReadToEnd();
        response.Close();

        Debug.Log("Materials Update Result:" + responseString);
        ProductMaterialBundleResponse result = JsonConvert.DeserializeObject<ProductMaterialBundleResponse>(responseString, RequestQueries.jsonSerializerSettings);
        return result.payload.product.assetBundle;
      }
      catch (Exception exception) {
        Debug.LogFormat("Caught exception in SearchProducts");
        Debug.LogException(exception);
      }

      return null;
    }

    /// <summary>
    /// Each request body holds one public unity field, so JsonUtility writes the platform data
    /// under a unity key.
    /// </summary>
    public class UpdateProductFileUnityWindowsRequest {
      public ProductResult.ProductResultFileUnityPlatformWindows unity;
    }

    public class UpdateProductFileUnityWebGLRequest {
      public ProductResult.ProductResultFileUnityPlatformWebGL unity;
    }

    /// <summary>
    /// Body for UpdateFileUnityMountingOffsets, carrying the offsets under the same unity key.
    /// </summary>
    public class UpdateProductFileUnityMountingOffsetsRequest{
      public ProductResult.ProductResultFileUnityMountingOffsets unity;
    }

  }
}
