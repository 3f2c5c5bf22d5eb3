using System.IO;
using UnityEngine;

namespace DORRATEC.Download
{
    /// <summary>
    /// Where downloaded assets are cached on the device: folders under the persistent data path.
    /// </summary>
    public static class AssetPathCommon
    {
        public static string GetProductImageCachePath()
        {
            return Path.Combine(Application.persistentDataPath, "Cache", "ProductImages");
        }

        public static string GetCategoryImagesCachePath()
        {
            return Path.Combine(Application.persistentDataPath, "Cache", "CategoryImages");
        }

        public static void EnsureDirectoryExists(string directory)
        {
            Utils.EnsureDirectoryExists(directory);
        }
    }
}
