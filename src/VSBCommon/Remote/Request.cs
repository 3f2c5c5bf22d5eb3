using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using DORRATEC.NetworkService;
using UnityEngine;

namespace VSBCommon.Remote {
  /// <summary>
  /// Blocking requests to the web API for the tools and the asset pipeline. Headers set on a
  /// request object go with each of its calls. An error status is answered like any other (the
  /// caller reads StatusCode); null means no answer came at all.
  /// </summary>
  public class Request {
    private readonly Dictionary<string, string> headers = new Dictionary<string, string>();

    /// <summary>
    /// A file sent in a multipart form under the given field name.
    /// </summary>
    public class UploadFile {
      public string field;
      public string fileName;
      public string path;
      public string contentType;

      public UploadFile(string field, string fileName, string path, string contentType) {
        this.field = field;
        this.fileName = fileName;
        this.path = path;
        this.contentType = contentType;
      }
    }

    public void SetRequestHeader(string name, string value) {
      headers[name] = value;
    }

    public void SetToken(string token) {
      SetRequestHeader(RequestQueries.HEADER_TOKEN, token);
    }

    public HttpWebResponse GET(string uri) {
      return Send("GET", uri, null, null);
    }

    public HttpWebResponse POST(string uri, string contentType, string body) {
      return Send("POST", uri, contentType, Encoding.UTF8.GetBytes(body));
    }

    /// <summary>
    /// Sends the files, and the text fields if any, as one multipart form.
    /// </summary>
    public HttpWebResponse POST(string uri, UploadFile[] files, Dictionary<string, string> fields) {
      string boundary = "----VSBFormBoundary" + Guid.NewGuid().ToString("N");
      MemoryStream body = new MemoryStream();
      void Write(string text) {
        byte[] bytes = Encoding.UTF8.GetBytes(text);
        body.Write(bytes, 0, bytes.Length);
      }
      if (fields != null) {
        foreach (KeyValuePair<string, string> field in fields) {
          Write("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + field.Key + "\"\r\n\r\n" + field.Value + "\r\n");
        }
      }
      foreach (UploadFile file in files) {
        Write("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + file.field + "\"; filename=\"" + file.fileName + "\"\r\nContent-Type: " + file.contentType + "\r\n\r\n");
        byte[] content = File.ReadAllBytes(file.path);
        body.Write(content, 0, content.Length);
        Write("\r\n");
      }
      Write("--" + boundary + "--\r\n");
      return Send("POST", uri, "multipart/form-data; boundary=" + boundary, body.ToArray());
    }

    public HttpWebResponse PATCH(string uri, string contentType, string body) {
      return Send("PATCH", uri, contentType, Encoding.UTF8.GetBytes(body));
    }

    /// <summary>
    /// A PATCH with no body: what to change is all in the uri.
    /// </summary>
    public HttpWebResponse PATCH(string uri) {
      return Send("PATCH", uri, null, null);
    }

    private HttpWebResponse Send(string method, string uri, string contentType, byte[] body) {
      try {
        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
        request.Method = method;
        foreach (KeyValuePair<string, string> header in headers) {
          request.Headers[header.Key] = header.Value;
        }
        if (body != null) {
          request.ContentType = contentType;
          using (Stream stream = request.GetRequestStream()) {
            stream.Write(body, 0, body.Length);
          }
        }
        return (HttpWebResponse)request.GetResponse();
      }
      catch (WebException exception) when (exception.Response is HttpWebResponse response) {
        Debug.LogWarning(method + " " + uri + " answered " + (int)response.StatusCode);
        return response;
      }
      catch (Exception exception) {
        Debug.LogWarning(method + " " + uri + " failed: " + exception.Message);
        return null;
      }
    }
  }
}
