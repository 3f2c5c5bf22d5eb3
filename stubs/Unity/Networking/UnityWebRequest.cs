// Stand-in for UnityEngine.Networking.UnityWebRequest and UnityWebRequestAsyncOperation (Unity
// engine), written for this project's callers: the HTTP call goes through one shared HttpClient
// off the main loop, and its end (status, body, error) is handed to the main loop, where the
// operation returned by SendWebRequest becomes done, so that `await request.SendWebRequest()`
// continues inside the frame loop, as in the engine. file:// addresses read the local file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public sealed class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            webRequest = request;
        }

        public UnityWebRequest webRequest { get; }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError,
            DataProcessingError,
        }

        private static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseCookies = false, AutomaticDecompression = DecompressionMethods.All })
        {
            Timeout = Timeout.InfiniteTimeSpan,
        };

        private readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private UnityWebRequestAsyncOperation operation;
        private CancellationTokenSource cancel;
        private volatile bool disposed;

        public UnityWebRequest()
        {
        }

        public UnityWebRequest(string url) : this(url, "GET")
        {
        }

        /// <summary>A request with no handlers: the body received is not kept unless a download handler is set.</summary>
        public UnityWebRequest(string url, string method) : this(url, method, null, null)
        {
        }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url;
            this.method = method;
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public string url { get; set; }
        public string method { get; set; } = "GET";

        /// <summary>Seconds before the request is abandoned; 0 waits forever.</summary>
        public int timeout { get; set; }

        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }

        /// <summary>The HTTP status; 0 before the end or when no answer came.</summary>
        public long responseCode { get; private set; }

        /// <summary>Null unless the request failed: "HTTP/1.1 404 Not Found", "Cannot resolve destination host", ...</summary>
        public string error { get; private set; }

        public Result result { get; private set; } = Result.InProgress;
        public bool isDone => operation != null && operation.isDone;
        public bool isNetworkError => result == Result.ConnectionError;
        public bool isHttpError => result == Result.ProtocolError;

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET", new DownloadHandlerBuffer(), null);

        /// <summary>As the engine does, the string is URL-escaped and sent as application/x-www-form-urlencoded.</summary>
        public static UnityWebRequest Post(string uri, string postData)
        {
            var body = Encoding.UTF8.GetBytes(WebUtility.UrlEncode(postData ?? "") ?? "");
            return new UnityWebRequest(uri, "POST", new DownloadHandlerBuffer(), new UploadHandlerRaw(body) { contentType = "application/x-www-form-urlencoded" });
        }

        /// <summary>The string is sent as it is (UTF-8) with the given content type.</summary>
        public static UnityWebRequest Post(string uri, string postData, string contentType)
        {
            var body = Encoding.UTF8.GetBytes(postData ?? "");
            return new UnityWebRequest(uri, "POST", new DownloadHandlerBuffer(), new UploadHandlerRaw(body) { contentType = contentType });
        }

        /// <summary>
        /// Unlike the engine, a null form throws here instead of giving a POST with no body. The
        /// form's Content-Type also goes to the upload handler rather than being copied into the
        /// request headers.
        /// </summary>
        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var upload = new UploadHandlerRaw(formData.data) { contentType = formData.headers["Content-Type"] };
            return new UnityWebRequest(uri, "POST", new DownloadHandlerBuffer(), upload);
        }

        public static UnityWebRequest Put(string uri, byte[] bodyData) => new UnityWebRequest(uri, "PUT", new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData));

        public static UnityWebRequest Put(string uri, string bodyData) => Put(uri, Encoding.UTF8.GetBytes(bodyData ?? ""));

        /// <summary>As in the engine, a DELETE request has no download handler.</summary>
        public static UnityWebRequest Delete(string uri) => new UnityWebRequest(uri, "DELETE", null, null);

        /// <summary>
        /// Unlike the engine, this stub does not reject header names it reserves for itself or
        /// names with illegal characters. Any non-empty name is kept and later added to HttpClient
        /// without validation.
        /// </summary>
        public void SetRequestHeader(string name, string value)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("Cannot set a Request Header with a null or empty name");
            if (value == null) throw new ArgumentException("Cannot set a Request header with a null");
            requestHeaders[name] = value;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (disposed) throw new ObjectDisposedException(nameof(UnityWebRequest));
            if (operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; cannot begin a request more than once");
            operation = new UnityWebRequestAsyncOperation(this);
            cancel = new CancellationTokenSource();
            if (timeout > 0) cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
            var call = new Call
            {
                Url = url,
                Method = string.IsNullOrEmpty(method) ? "GET" : method,
                Headers = new Dictionary<string, string>(requestHeaders, StringComparer.OrdinalIgnoreCase),
                Body = uploadHandler?.data,
                ContentType = uploadHandler?.contentType,
                Token = cancel.Token,
            };
            var handler = downloadHandler;
            EngineLoop.BeginWork();
            Task.Run(async () =>
            {
                Outcome outcome;
                try
                {
                    outcome = await Transfer(call).ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    outcome = Failure(e);
                }
                try
                {
                    handler?.Receive(outcome.Body, outcome.Result == Result.Success);
                }
                catch (Exception e)
                {
                    outcome.Result = Result.DataProcessingError;
                    outcome.Error = e.Message;
                }
                EngineLoop.Post(() => Finish(outcome, handler));
            });
            return operation;
        }

        /// <summary>On the main loop: the request's state becomes the outcome, then the operation is done.</summary>
        private void Finish(Outcome outcome, DownloadHandler handler)
        {
            try
            {
                responseCode = outcome.Code;
                result = outcome.Result;
                error = outcome.Error;
                // The engine's texture handler also decodes JPEG. Here a successful response whose
                // body is not a PNG becomes DataProcessingError.
                if (handler != null && !handler.Complete(result == Result.Success))
                {
                    result = Result.DataProcessingError;
                    error = "Failed to decode the received image (only PNG is read)";
                }
                operation.SetDone();
            }
            finally
            {
                EngineLoop.EndWork();
            }
        }

        private sealed class Call
        {
            public string Url;
            public string Method;
            public Dictionary<string, string> Headers;
            public byte[] Body;
            public string ContentType;
            public CancellationToken Token;
        }

        private struct Outcome
        {
            public long Code;
            public Result Result;
            public string Error;
            public byte[] Body;
        }

        private static Outcome Failed(string message) => new Outcome { Result = Result.ConnectionError, Error = message };

        private Outcome Failure(Exception e)
        {
            if (e is OperationCanceledException) return Failed(disposed ? "Request aborted" : "Request timeout");
            if (e is HttpRequestException http)
            {
                return Failed(http.HttpRequestError == HttpRequestError.NameResolutionError ? "Cannot resolve destination host" : "Cannot connect to destination host");
            }
            return Failed(e.Message);
        }

        private static async Task<Outcome> Transfer(Call call)
        {
            if (string.IsNullOrEmpty(call.Url) || !Uri.TryCreate(call.Url, UriKind.Absolute, out Uri uri)) return Failed("Malformed URL");
            if (uri.IsFile) return ReadFile(call.Url, uri);
            if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps) return Failed("Unsupported Protocol");

            using (var request = new HttpRequestMessage(new HttpMethod(call.Method), uri))
            {
                if (call.Body != null)
                {
                    request.Content = new ByteArrayContent(call.Body);
                    string contentType = call.Headers.TryGetValue("Content-Type", out var set) ? set : call.ContentType ?? "application/octet-stream";
                    request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                }
                foreach (var header in call.Headers)
                {
                    if (string.Equals(header.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) continue;
                    if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value) && request.Content != null)
                    {
                        request.Content.Headers.Remove(header.Key);
                        request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                }
                using (var response = await client.SendAsync(request, HttpCompletionOption.ResponseContentRead, call.Token).ConfigureAwait(false))
                {
                    var body = await response.Content.ReadAsByteArrayAsync(call.Token).ConfigureAwait(false);
                    int code = (int)response.StatusCode;
                    var outcome = new Outcome { Code = code, Body = body, Result = Result.Success };
                    if (code >= 400)
                    {
                        outcome.Result = Result.ProtocolError;
                        outcome.Error = "HTTP/" + response.Version.Major + "." + response.Version.Minor + " " + code + " " + response.ReasonPhrase;
                    }
                    return outcome;
                }
            }
        }

        private static Outcome ReadFile(string url, Uri uri)
        {
            string path = uri.LocalPath;
            if (!File.Exists(path) && url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) path = url.Substring("file://".Length);
            if (!File.Exists(path)) return Failed("Cannot connect to destination host");
            return new Outcome { Code = 200, Result = Result.Success, Body = File.ReadAllBytes(path) };
        }

        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            cancel?.Cancel();
            uploadHandler?.Dispose();
            downloadHandler?.Dispose();
        }
    }
}
