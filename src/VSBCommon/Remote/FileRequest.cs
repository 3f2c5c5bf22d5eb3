/*
 * Moves files to and from a server. Download hands back the GET response stream, and Upload posts
 * one local zip file and returns the id the server assigns to it.
 */
using System;
using System.IO;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using DORRATEC.NetworkService;
using VSBCommon.Remote.Types;

using UnityEngine;

namespace VSBCommon.Remote {
	public class FileRequest : Request {
    public FileRequest(String headerAppId, String appId) {

      this.SetRequestHeader(headerAppId, appId);

    }
    /// <summary>
    /// The stream is returned still open, so the caller reads and disposes it; a null response
    /// gives null.
    /// </summary>
    public Stream Download(string url) {
      Debug.Log("FileRequest.Download url " + url);
      HttpWebResponse response = this.GET(url);
      if(response != null) {
        return response.GetResponseStream();
      }

      return null;
    }

    public String Upload(String uri, String file) {
      // The file goes in the field "vsb" under its bare name, so "out/chair.zip" is sent as
      // "chair.zip", typed application/zip.
      Request.UploadFile upload = new Request.UploadFile("vsb", Path.GetFileName(file), file, "application/zip");
      UploadFile[] uploadFiles = new UploadFile[] { upload };

      HttpWebResponse response = this.POST(uri, uploadFiles, null);
      String responseString = new StreamReader(response.GetResponseStream()).ReadToEnd();
      response.Close();

      Debug.Log("upload response: " + responseString);

      FileResponse fileResponse = JsonUtility.FromJson<FileResponse>(responseString);

      // Only the id of the first file listed in the reply is returned.
      return fileResponse.payload.file.files[0].id;
    }
  }
}
