/*
 * Forwards a file-system sync request to a JavaScript function linked into WebGL builds; other
 * platforms skip it.
 */
using System.Runtime.InteropServices;
using UnityEngine;

public class VSBWebGL
{
    [DllImport("__Internal", EntryPoint = "SyncWebGLFileSystemJS")]
    private static extern void SyncWebGLFileSystemJS();

    /// <summary>
    /// Persist IndexedDB  call after Save.
    /// </summary>
    public static void SyncWebGLFileSystem()
    {
        // The "__Internal" import is only linked in WebGL builds, so this check keeps other
        // platforms from calling it.
        if (Application.platform == RuntimePlatform.WebGLPlayer)
            SyncWebGLFileSystemJS();
    }
}
