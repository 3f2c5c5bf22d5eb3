/*
 * Downloads files into per-kind folders under the app's persistent data path, then opens Explorer
 * with the saved file selected, and uploads a PNG screenshot as a form, returning the server's
 * file id. Start sets and creates both folder paths, which the download methods then prepend to
 * the file name. Each download checks that the combined path resolves inside its folder before
 * writing. The upload sets its headers through the base class's SetRequestHeader before calling
 * POST.
 */
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using VSBCommon.Remote.Types;
using Debug = UnityEngine.Debug;

namespace DORRATEC.NetworkService
{
    /// <summary>
    /// MonoBehaviour class for managing interactions with File uploading/downloading.
    /// </summary>
    public class FileService : WebService
    {
        /// <summary>
        /// Set in Start; each path ends with a directory separator, so the download methods can
        /// append a file name with plain concatenation.
        /// </summary>
        private string revitFilesPath;
        private string specSheetsPath;

        private void Start()
        {
            revitFilesPath = Path.Combine(Application.persistentDataPath, "Revit") + Path.DirectorySeparatorChar;
            Utils.EnsureDirectoryExists(revitFilesPath);
            specSheetsPath = Path.Combine(Application.persistentDataPath, "Spec Sheets") + Path.DirectorySeparatorChar;
            Utils.EnsureDirectoryExists(specSheetsPath);
        }

        /// <summary>
        /// Downloads the Revit file at the specified URL and saves it to the user's device.
        /// </summary>
        /// <param name="token"></param>
        /// <param name="fileName"></param>
        /// <param name="url"></param>
        public async void DownloadRevitFileAsync(string token, string fileName, string url)
        {
            using UnityWebRequest request = UnityWebRequest.Get(url);
            // Headers go straight onto this standalone request rather than through the base
            // class's SetRequestHeader.
            request.SetRequestHeader(RequestQueries.HEADER_TOKEN, token);
            request.SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
            await request.SendWebRequest();
            // On a network error the method logs and returns without writing anything; being async
            // void, it gives its caller nothing to await or inspect.
            if (NetworkUtils.IsNetworkError(request))
            {
                Debug.LogError($"Failed downloading revit file: {url} failed, responseCode: {request.responseCode}, error: {request.error}");
                return;
            }
            byte[] results = request.downloadHandler.data;
            var filePath = revitFilesPath + fileName;
            // Keeps a file name such as "../a.rvt" from leaving the folder: ".../Revit/../a.rvt"
            // resolves to ".../a.rvt", which does not start with ".../Revit/", so nothing is
            // written.
            if (!IsInsideFolder(revitFilesPath, filePath))
            {
                Debug.LogError($"Failed saving revit file: {fileName} does not resolve inside {revitFilesPath}");
                return;
            }
            File.WriteAllBytes(filePath, results);
            // Explorer's /select argument is given backslash separators, because the persistent
            // data path may contain forward slashes.
            filePath = filePath.Replace(@"/", @"\");
            // Opens an explorer.exe window and highlights the filename
            await Process.Start("explorer.exe", "/select,\"" + filePath + "\"");
        }

        /// <summary>
        /// Same flow as DownloadRevitFileAsync, but the file is saved under the spec sheets folder.
        /// </summary>
        public async void DownloadSpecSheetAsync(string token, string fileName, string url)
        {
            using UnityWebRequest request = UnityWebRequest.Get(url);
            request.SetRequestHeader(RequestQueries.HEADER_TOKEN, token);
            request.SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
            await request.SendWebRequest();
            if (NetworkUtils.IsNetworkError(request))
            {
                Debug.LogError($"Failed downloading revit file: {url} failed, responseCode: {request.responseCode}, error: {request.error}");
                return;
            }
            byte[] results = request.downloadHandler.data;
            var filePath = specSheetsPath + fileName;
            if (!IsInsideFolder(specSheetsPath, filePath))
            {
                Debug.LogError($"Failed saving spec sheet: {fileName} does not resolve inside {specSheetsPath}");
                return;
            }
            File.WriteAllBytes(filePath, results);
            filePath = filePath.Replace(@"/", @"\");
            // Opens an explorer.exe window and highlights the filename
            await Process.Start("explorer.exe", "/select,\"" + filePath + "\"");
        }

        private static bool IsInsideFolder(string folder, string filePath)
        {
            string baseFull = Path.GetFullPath(folder);
            // The trailing separator stops a sibling folder from matching by prefix; for example
            // "C:\data\Revit2\x" starts with "C:\data\Revit" but not with "C:\data\Revit\".
            if (!baseFull.EndsWith(Path.DirectorySeparatorChar.ToString()) && !baseFull.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
            {
                baseFull += Path.DirectorySeparatorChar;
            }
            string full = Path.GetFullPath(filePath);
            // Comparison is ordinal and ignores case.
            return full.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Async task that posts a 2D screenshot to the server and returns the uploaded file id.
        /// </summary>
        /// <param name="authToken"></param>
        /// <param name="imageName"></param>
        /// <param name="img"></param>
        /// <returns></returns>
        public async Task<string> PostScreenshotAsync(string authToken, string imageName, Texture2D img)
        {
            // Stays empty when POST returns null or an empty string, so the caller then receives
            // an empty id.
            string fileID = string.Empty;
            byte[] body = img.EncodeToPNG();
            // The PNG bytes are encoded first, and the request is only built after the current
            // frame finishes.
            await new WaitForEndOfFrame();

            SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
            SetRequestHeader(RequestQueries.HEADER_TOKEN, authToken);

            WWWForm form = new WWWForm();
            form.AddField("frameCount", Time.frameCount.ToString());
            // The image goes in the form under the field "dorratecScreenshot" with a .png name
            // built from imageName.
            form.AddBinaryData("dorratecScreenshot", body, $"{imageName}.png", "image/png");

            string result = await POST(ApiConfig.API_FILE_UPLOAD, form, body);
            if (!string.IsNullOrEmpty(result))
            {
                FileResponse responseObj = JsonConvert.DeserializeObject<FileResponse>(result, RequestQueries.jsonSerializerSettings);
                // Only the id of the first file entry in the response is used.
                fileID = responseObj.payload.file.files[0].id;
            }

            Debug.Log(result);

            return fileID;
        }
    }
}
