/*
 * Static helpers that classify scene objects by their Unity tag and check whether a product or
 * series record points to a Windows asset bundle.
 */
using UnityEngine;
using VSBCommon.Remote.Types;

namespace DORRATEC
{
    public static class ProductUtils
    {
        public static bool IsFloorObject(GameObject go)
        {
            return go.CompareTag("Floor");
        }

        public static bool IsCeilingObject(GameObject go)
        {
            return go.CompareTag("Ceiling");
        }

        public static bool IsWallObject(GameObject go)
        {
            return go.CompareTag("Wall");
        }

        public static bool IsProductObject(GameObject go)
        {
            return go.CompareTag("Product");
        }

        public static bool IsDrawingObject(GameObject go)
        {
            return go.CompareTag("Drawing");
        }

        public static bool IsRoomWallElement(GameObject go)
        {
            // True for any of the three room surface tags; products and drawings are not room
            // elements.
            return (go.CompareTag("Wall") || go.CompareTag("Floor") || go.CompareTag("Ceiling"));
        }

        /// <summary>
        /// True only when file, file.unity and its windows entry all exist and both the asset
        /// bundle name and its version are non-empty; a missing piece at any level gives false.
        /// </summary>
        public static bool hasUnityData(ProductResult product)
        {
            bool hasData = (product.file != null && product.file.unity != null);
            if (hasData)
            {
                hasData = (product.file.unity.windows != null
                    && !string.IsNullOrEmpty(product.file.unity.windows.assetBundle)
                    && !string.IsNullOrEmpty(product.file.unity.windows.assetBundleVersion));
            }
            return hasData;
        }

        /// <summary>
        /// Same check as the product overload, applied to a series record's file data.
        /// </summary>
        public static bool hasUnityData(SeriesResult series)
        {
            bool hasData = (series.file != null && series.file.unity != null);
            if (hasData)
            {
                hasData = (series.file.unity.windows != null
                    && !string.IsNullOrEmpty(series.file.unity.windows.assetBundle)
                    && !string.IsNullOrEmpty(series.file.unity.windows.assetBundleVersion));
            }
            return hasData;
        }
    }
}
