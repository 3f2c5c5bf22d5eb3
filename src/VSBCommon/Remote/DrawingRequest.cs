/*
 * Reads, updates and checks drawings stored under specs. Each method makes one GET or PATCH
 * through the base class, reads the whole body to a string and closes the response. Reads are then
 * deserialized with Json.NET settings that skip nulls and pass member errors to
 * HandleDeserializationError. The Async methods run the matching blocking method on a thread-pool
 * task. No method here catches exceptions, so network or parse errors reach the caller.
 */
using System;
using System.Net;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using Newtonsoft.Json.Converters;
using VSBCommon.Remote.Types;
using DORRATEC.NetworkService;
using UnityEngine;

namespace VSBCommon.Remote {
  public class DrawingRequest : Request {
    /// <summary>
    /// Stores the app id header, named by headerAppId, on the request before any call is made.
    /// </summary>
    public DrawingRequest(String headerAppId, String appId) {

      this.SetRequestHeader(headerAppId, appId);
    }

    /// <summary>
    /// uri is a format template: with "specs/{0}/drawings/{1}", specID "12" and drawingID "7", the
    /// request goes to "specs/12/drawings/7". Only the first drawing in the reply is returned.
    /// </summary>
    public SpecResult.SpecDrawing GetDrawing(string uri, string specID, string drawingID) {
      Debug.Log("Get Drawing:" + drawingID + " in Spec:" + specID);
      HttpWebResponse response = this.GET(String.Format(uri, specID, drawingID));

      Debug.LogFormat("DrawingRequest.Get: {0}", response.StatusCode);
      
      string responseString = new StreamReader(response.GetResponseStream()).ReadToEnd();
      response.Close();

      // Ignoring nulls keeps member defaults where the JSON holds null, and the error handler lets
      // a malformed member be skipped instead of failing the whole parse.
      var jsonSerializerSettings = new JsonSerializerSettings
      {
        Error = HandleDeserializationError,
        NullValueHandling = NullValueHandling.Ignore,
      };
      DrawingGetResponse result = JsonConvert.DeserializeObject<DrawingGetResponse>(responseString,jsonSerializerSettings);

      return result.payload.spec.drawing[0];
      
    }

		public async Task<string> PatchDrawingAsync(string uri, string contentType, string content) {
      return await Task.Run<string>(() => {
          return this.Patch(uri, contentType, content);
      });
		}
    
    /// <summary>
    /// Sends the body as given and returns the raw reply text unparsed, or null when the base PATCH
    /// gives no response.
    /// </summary>
    public string Patch(string uri, string contentType, string newDrawingResult) {
      HttpWebResponse response = this.PATCH(uri, contentType, newDrawingResult);
      if (response == null)
      {
        return null;
      }

      String responseString = new StreamReader(response.GetResponseStream()).ReadToEnd();
      response.Close();

      Debug.Log("<color=#3399cc>New Response is:</color> " + responseString);
      return responseString;
    }

		public async Task<string> GetDrawingErrorsAsync(string uri) {
      return await Task.Run<string>(() => {
          return this.GetDrawingErrors(uri);
      });
		}

    /// <summary>
    /// Returns only the failed part of the validation reply, serialized back to a JSON string for
    /// the caller to parse.
    /// </summary>
    public string GetDrawingErrors(string uri) {
      HttpWebResponse response = this.GET(uri);

      UnityEngine.Debug.Log(String.Format("ValidateDrawing: {0}", response.StatusCode));

      String responseString = new StreamReader(response.GetResponseStream()).ReadToEnd();
      response.Close();

      UnityEngine.Debug.Log("Validate responseString: " + responseString);

      var jsonSerializerSettings = new JsonSerializerSettings
      {
        Error = HandleDeserializationError,

        // Null is important for this to work, apparently
        NullValueHandling = NullValueHandling.Ignore,
      };

      DrawingValidateResponse result = JsonConvert.DeserializeObject<DrawingValidateResponse>(responseString,jsonSerializerSettings);

      return JsonConvert.SerializeObject(result.payload.spec.failed);  
    }

		public async Task<string> GetConnectableProductsFiltersAsync(string uri) {
      return await Task.Run<string>(() => {
          return this.GetConnectableProductFilters(uri);
      });
		}

    /// <summary>
    /// Reads the drawing's validation result and turns the filters of the first missing entry into
    /// a search filter string via RequestQueries.FormatSearchFilters.
    /// </summary>
    public string GetConnectableProductFilters(string uri) {
      HttpWebResponse response = this.GET(uri);
      if (response == null) {
        Debug.Log("<color=#c16600> Nothing found at " + uri + "! Check if drawing exists</color>");
        return null;
      }
      String responseString = new StreamReader(response.GetResponseStream()).ReadToEnd();
      response.Close();

      Debug.Log("Response string: " + responseString);

      var jsonSerializerSettings = new JsonSerializerSettings
      {
        Error = HandleDeserializationError,

        // Null is important for this to work, apparently
        NullValueHandling = NullValueHandling.Ignore,
      };

      DrawingValidateResponse result = JsonConvert.DeserializeObject<DrawingValidateResponse>(responseString,jsonSerializerSettings);

      // A reply lacking payload, spec or missing gives null, and so does an empty missing list
      // below, which means the drawing lacks nothing.
      if(result == null || result.payload?.spec?.missing == null)
      {
        Debug.Log("<color=#a10000> Something went wrong with deserialization </color>");
        return null;
      }

      if(result.payload.spec.missing.Length == 0)
      {
        Debug.Log("<color=#00AA22> This drawing is a complete drawing! </color>");
        return null;
      }

      Debug.Log("<color=#22AAFF>Json converted to DrawingValidateResponse:</color> " + JsonConvert.SerializeObject(result.payload.spec.missing[0],jsonSerializerSettings));

      return RequestQueries.FormatSearchFilters(result.payload.spec.missing[0].filters);
    }

    /// <summary>
    /// Marking the error handled makes Json.NET drop the failing value and keep reading the rest of
    /// the document.
    /// </summary>
    void HandleDeserializationError(object sender, Newtonsoft.Json.Serialization.ErrorEventArgs errorArgs)
    {
      var currentError = errorArgs.ErrorContext.Error.Message;
      errorArgs.ErrorContext.Handled = true;
    }
  }
}
