// Stand-in for the upload and download handlers of UnityEngine.Networking (Unity engine), written
// for this project's callers: UploadHandler / UploadHandlerRaw hold the body to send,
// DownloadHandler / DownloadHandlerBuffer / DownloadHandlerTexture keep what was received, and
// UnityWebRequestTexture.GetTexture makes a request that decodes a PNG.
using System;
using System.Text;

namespace UnityEngine.Networking
{
    public class UploadHandler : IDisposable
    {
        internal byte[] payload;

        public byte[] data => payload;

        /// <summary>Sent as Content-Type unless the request sets that header itself.</summary>
        public string contentType { get; set; }

        public void Dispose()
        {
        }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            payload = data;
        }
    }

    public class DownloadHandler : IDisposable
    {
        private byte[] received;

        public bool isDone { get; private set; }

        /// <summary>The body received (also for an HTTP error status); null before the request ends.</summary>
        public byte[] data => received;

        /// <summary>The body as UTF-8 text; null before the request ends.</summary>
        public string text => received == null ? null : new UTF8Encoding(false).GetString(received).TrimStart('\uFEFF');

        /// <summary>Called off the main loop when the body has arrived: decoding that may run there.</summary>
        internal virtual void Receive(byte[] body, bool success)
        {
            received = body;
        }

        /// <summary>Called on the main loop when the request ends; false when the body could not be processed.</summary>
        internal virtual bool Complete(bool success)
        {
            isDone = true;
            return true;
        }

        public void Dispose()
        {
        }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        private bool decoded;
        private int decodedWidth, decodedHeight;
        private Color32[] decodedPixels;
        private Texture2D result;

        public DownloadHandlerTexture()
        {
        }

        public DownloadHandlerTexture(bool readable)
        {
        }

        /// <summary>The PNG received as a texture; null when the request failed or the body is not a PNG.</summary>
        public Texture2D texture => result;

        internal override void Receive(byte[] body, bool success)
        {
            base.Receive(body, success);
            decoded = success && Png.TryDecode(body, out decodedWidth, out decodedHeight, out decodedPixels);
        }

        internal override bool Complete(bool success)
        {
            base.Complete(success);
            if (!success) return true;
            if (!decoded) return false;
            result = new Texture2D(decodedWidth, decodedHeight, decodedPixels);
            decodedPixels = null;
            return true;
        }

        public static Texture2D GetContent(UnityWebRequest www)
        {
            if (www == null) throw new ArgumentNullException(nameof(www));
            if (!(www.downloadHandler is DownloadHandlerTexture handler))
            {
                throw new InvalidOperationException("The request's download handler is not a DownloadHandlerTexture.");
            }
            return handler.texture;
        }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri)
        {
            return new UnityWebRequest(uri, "GET", new DownloadHandlerTexture(), null);
        }
    }
}
