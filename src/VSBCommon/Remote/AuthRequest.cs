/*
 * Logs in against an authentication endpoint. It sends the app id header and a form-encoded
 * username and password by POST, then reads the JSON reply with Unity's JsonUtility. It returns
 * the token inside that reply, or null after logging any exception.
 */
using System;
using System.Net;
using System.IO;
using UnityEngine;
using VSBCommon.Remote.Types;
using DORRATEC.NetworkService;

namespace VSBCommon.Remote {
	public class AuthRequest : Request {
		public String GetToken(String uri, String username, String password) {
			try {
        SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);

				// Null credentials become empty strings, and escaping keeps reserved characters
				// from splitting the form fields, so a password "a&b" is sent as "a%26b".
				String query = "username=" + Uri.EscapeDataString(username ?? "") + "&password=" + Uri.EscapeDataString(password ?? "");

        UnityEngine.Debug.Log("<color=#FF2222>MAKING A LOGIN CALL!</color>");
				HttpWebResponse response = this.POST(uri, RequestQueries.CONTENT_TYPE_FORM_URLENCODED, query);

				Debug.LogFormat("GetAccessToken: status={0}\nURI: {1}", response.StatusCode, uri);

				String responseString = new StreamReader(response.GetResponseStream()).ReadToEnd();
				response.Close();

				LoginResponse result = JsonUtility.FromJson<LoginResponse>(responseString);

				return result.payload.auth.token;
			}
			catch(Exception exception) {
				Debug.LogFormat("Caught exception in GetAccessToken");
				Debug.LogException(exception);
			}

			return null;
		}
	}
}
