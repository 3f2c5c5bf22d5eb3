using System;
using System.Threading.Tasks;
using System.Net.Http;
using DORRATEC.NetworkService;
using UnityEngine;

/// <summary>
/// Tells whether the web API can be reached. Callers read isConnected right after
/// CheckInternetConnection, so the check blocks (for at most a few seconds).
/// </summary>
public class ConnectivityChecker : MonoBehaviour
{
	public static ConnectivityChecker Instance;

	public bool isConnected;

	static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(3) };

	private void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// Any answer, even an error status, means the API is reachable.
	/// </summary>
	public void CheckInternetConnection()
	{
		try
		{
			using (client.Send(new HttpRequestMessage(HttpMethod.Head, ApiConfig.BASE_URL))) { }
			isConnected = true;
		}
		catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException)
		{
			Debug.LogWarning("No connection to " + ApiConfig.BASE_URL + ": " + e.Message);
			isConnected = false;
		}
	}
}
