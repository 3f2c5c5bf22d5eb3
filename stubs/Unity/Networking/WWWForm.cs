// Stand-in for UnityEngine.WWWForm (Unity engine), written for this project's callers: form fields
// and files, encoded as multipart/form-data when a file is added, else as
// application/x-www-form-urlencoded; `data` is the body and `headers` its Content-Type.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        private readonly List<(string name, byte[] content, string fileName, string mimeType)> parts = new List<(string, byte[], string, string)>();
        private readonly string boundary = "----UnityFormBoundary" + Guid.NewGuid().ToString("N");
        private bool hasFiles;

        public void AddField(string fieldName, string value)
        {
            parts.Add((fieldName, Encoding.UTF8.GetBytes(value ?? ""), null, null));
        }

        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());

        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            hasFiles = true;
            parts.Add((fieldName, contents ?? new byte[0], fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));
        }

        public Dictionary<string, string> headers => new Dictionary<string, string>
        {
            ["Content-Type"] = hasFiles ? "multipart/form-data; boundary=" + boundary : "application/x-www-form-urlencoded",
        };

        public byte[] data
        {
            get
            {
                if (!hasFiles)
                {
                    var query = new StringBuilder();
                    foreach (var part in parts)
                    {
                        if (query.Length > 0) query.Append('&');
                        query.Append(WebUtility.UrlEncode(part.name)).Append('=').Append(WebUtility.UrlEncode(Encoding.UTF8.GetString(part.content)));
                    }
                    return Encoding.UTF8.GetBytes(query.ToString());
                }
                var body = new MemoryStream();
                foreach (var part in parts)
                {
                    var head = new StringBuilder();
                    head.Append("--").Append(boundary).Append("\r\n");
                    head.Append("Content-Disposition: form-data; name=\"").Append(part.name).Append('"');
                    if (part.fileName != null) head.Append("; filename=\"").Append(part.fileName).Append('"');
                    head.Append("\r\n");
                    head.Append("Content-Type: ").Append(part.mimeType ?? "text/plain; charset=\"utf-8\"").Append("\r\n\r\n");
                    Write(body, head.ToString());
                    body.Write(part.content, 0, part.content.Length);
                    Write(body, "\r\n");
                }
                Write(body, "--" + boundary + "--\r\n");
                return body.ToArray();
            }
        }

        private static void Write(Stream stream, string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
