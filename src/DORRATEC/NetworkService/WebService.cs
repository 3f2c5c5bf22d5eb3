using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;

namespace DORRATEC.NetworkService
{
    /// <summary>
    /// Base of the services that talk to the web API. Headers set on a service stay set and go with
    /// every later request of that service. Each call answers the body text, or null when the
    /// request failed (no connection or an error status).
    /// </summary>
    public class WebService : MonoBehaviour
    {
        // Cancelled when the service goes, so downloads still running stop.
        protected CancellationTokenSource cts = new CancellationTokenSource();

        private readonly Dictionary<string, string> headers = new Dictionary<string, string>();

        /// <summary>
        /// A null value removes the header, e.g. the token before anyone has logged in.
        /// </summary>
        public void SetRequestHeader(string name, string value)
        {
            if (value == null)
                headers.Remove(name);
            else
                headers[name] = value;
        }

        public Task<string> GET(string url)
        {
            return Send(new UnityWebRequest(url, "GET", new DownloadHandlerBuffer(), null));
        }

        public Task<string> POST(string url, string body)
        {
            return Send(WithBody(url, "POST", body));
        }

        /// <summary>
        /// Sends the form; the bytes are already in it, so they are not sent a second time.
        /// </summary>
        public Task<string> POST(string url, WWWForm form, byte[] bytes)
        {
            return Send(UnityWebRequest.Post(url, form));
        }

        public Task<string> PATCH(string url, string body)
        {
            return Send(WithBody(url, "PATCH", body));
        }

        public Task<string> DELETE(string url)
        {
            return Send(new UnityWebRequest(url, "DELETE", new DownloadHandlerBuffer(), null));
        }

        // The body goes as it is (UnityWebRequest.Post would URL-escape it); its type is the
        // Content-Type header the service has set.
        private static UnityWebRequest WithBody(string url, string method, string body)
        {
            return new UnityWebRequest(url, method, new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes(body)));
        }

        private async Task<string> Send(UnityWebRequest request)
        {
            using (request)
            {
                foreach (var header in headers)
                    request.SetRequestHeader(header.Key, header.Value);

                await request.SendWebRequest();

                if (NetworkUtils.IsNetworkError(request))
                {
                    Debug.LogWarning($"{request.method} {request.url} failed, responseCode: {request.responseCode}, error: {request.error}");
                    return null;
                }
                return request.downloadHandler.text;
            }
        }

        private void OnDestroy()
        {
            cts.Cancel();
        }
    }
}
