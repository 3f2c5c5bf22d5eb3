/*
 * Fetches a configuration record. The constructor stores an app id header on the request, and
 * GetConfig POSTs a JSON query. It deserializes the reply with Json.NET and returns the auth part
 * of its payload, or null once an exception has been logged.
 */
using System;
using System.IO;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using VSBCommon.Remote.Types;
using DORRATEC.NetworkService;
using UnityEngine;
	
namespace VSBCommon.Remote {
  public class ConfigRequest : Request {
    public ConfigRequest(String headerAppId, String appId) {
      this.SetRequestHeader(headerAppId, appId);
    }

    public ConfigResult GetConfig(string url, string query) {
      Debug.Log("Trying to get a config part 1");
      // An empty url or query is only logged here; the request still goes ahead with it.
      if (String.IsNullOrEmpty(url)) {
        UnityEngine.Debug.LogError("GetConfig is Missing a URL!");
      }
      if (String.IsNullOrEmpty(query)) {
        UnityEngine.Debug.LogError("GetConfig is Missing a query!");
      }

      try {
        Debug.Log("Trying to get a config part 2");
        HttpWebResponse response = this.POST(url, RequestQueries.CONTENT_TYPE_JSON, query);
        if(response == null) {
          UnityEngine.Debug.LogWarning("No response");
        }
        string responseString = new StreamReader(response.GetResponseStream()).ReadToEnd();
        response.Close();

        Debug.Log("Response string: " + responseString);

        ConfigResponse result = JsonConvert.DeserializeObject<ConfigResponse>(responseString);
        // A reply without payload or auth throws at this point, and the catch below turns that
        // into a null result.
        return result.payload.auth;
      }
      catch(Exception exception) {
        Debug.LogFormat("Caught exception in GetConfig");
        Debug.LogException(exception);
      }
      return null;
    }
  }
}
