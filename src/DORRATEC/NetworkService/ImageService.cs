using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;
using DORRATEC.Download;
using VSBCommon.Remote.Types;

namespace DORRATEC.NetworkService
{
    public class ImageService : WebService
    {
        private Dictionary<string, Texture2D> productImages = new Dictionary<string, Texture2D>();
        private List<string> productImagesIdsToDownload = new List<string>();

        private Dictionary<string, Texture2D> categoryImages = new Dictionary<string, Texture2D>();
        private List<string> categoryImageIdsToDownload = new List<string>();

        private bool skipExtraImages = false;

        #region Product Image

        /// <summary>
        /// GetProductImage is different to "GetProductImageAsync", since it gets the image from image dictionary
        /// It gets null if image isn't in cache.
        /// If it is null, it's because image isn't cached, so you have to use "GetProductImageAsync" which
        /// actively gets images from internet or load from file.
        /// </summary>
        public Texture2D GetProductImage(string productId, Action<string, Texture2D> callback = null)
        {
            if (IsProductImageInMemoryCache(productId))
                return productImages[productId];

            return null;
        }

        public Texture2D GetCategoryImage(string categoryId, Action<string, Texture2D> callback = null)
        {
            if (IsCategoryImageInMemoryCache(categoryId))
                return categoryImages[categoryId];

            return null;
        }

        private async Task<Texture2D> GetProductImageFromCache(string productId, string fileId)
        {
            string cacheFile = "file://" + Path.Combine(AssetPathCommon.GetProductImageCachePath(), fileId + "_" + RequestQueries.IMAGE_ICON_SIZE + ".png");
            UnityWebRequest uwr = UnityWebRequestTexture.GetTexture(cacheFile);

            await uwr.SendWebRequest();

            Texture2D texture = null;
#if UNITY_ANDROID
            string path = AssetPathCommon.GetProductImageCachePath();
            string pngPath = Path.Combine(path, fileId + "_" + RequestQueries.IMAGE_ICON_SIZE + ".png");
            if (File.Exists(pngPath))
            {
                byte[] imgByte = System.IO.File.ReadAllBytes(pngPath);
                texture = new Texture2D(0,0);
                texture.LoadImage(imgByte);
            }
#else
            if (!NetworkUtils.IsNetworkError(uwr))
                texture = DownloadHandlerTexture.GetContent(uwr);
#endif

            if (texture != null)
            {
                return texture;
            }
            else
            {
                Debug.Log("Product " + productId + "'s image was not found in cache");
                uwr.Dispose();
                return null;
            }
        }

        private void SaveProductImageToCache(Texture2D texture, string productId, string fileId)
        {
            string filePath = Path.Combine(AssetPathCommon.GetProductImageCachePath(), fileId + "_" + RequestQueries.IMAGE_ICON_SIZE + ".png");
            AssetPathCommon.EnsureDirectoryExists(AssetPathCommon.GetProductImageCachePath());
            File.WriteAllBytes(filePath, texture.EncodeToPNG());
        }

        private async Task GetProductImageAsync(string accessToken, string productId, string fileId)
        {
            await Task.Yield();

            if (cts.IsCancellationRequested)
                return;

            Texture2D downloadedTexture = null;
            downloadedTexture = await GetProductImageFromCache(productId, fileId);

            if (downloadedTexture != null)
            {
                AddImageToMemoryCache(productId, downloadedTexture);
                return;
            }

            if (cts.IsCancellationRequested)
            {
                return;
            }

            String url = String.Format(ApiConfig.API_IMAGE_RESIZE, fileId, RequestQueries.IMAGE_ICON_SIZE, RequestQueries.IMAGE_ICON_SIZE);
            UnityWebRequest uwr = UnityWebRequestTexture.GetTexture(url);
            uwr.SetRequestHeader(RequestQueries.HEADER_TOKEN, accessToken);
            uwr.SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);

            await uwr.SendWebRequest();

            if (cts.IsCancellationRequested)
            {
                uwr.Dispose();
                return;
            }

            if (NetworkUtils.IsNetworkError(uwr))
            {
                Debug.LogError(String.Format("GetProductImage for productId: {0}, fileId: {1} url: {2} request failed, responseCode: {3}, error: {4}", productId, fileId, url, uwr.responseCode, uwr.error));
            }
            else
            {
                downloadedTexture = DownloadHandlerTexture.GetContent(uwr);
            }

            if (downloadedTexture != null)
            {
                Debug.Log(string.Format("Downloaded texture size for productId {0}: {1}x{2}", productId, downloadedTexture.width, downloadedTexture.height));
                AddImageToMemoryCache(productId, downloadedTexture);
                SaveProductImageToCache(downloadedTexture, productId, fileId);
            }
            else
            {
                Debug.Log("texture downloaded was null");
            }

            uwr.Dispose();
        }

        public async Task DownloadProductsImagesAsync(string authToken, SpecResult spec)
        {
            if (spec == null)
                return;

            int numNotCachedImages = GetNotCachedProductImagesNum(spec);

            if (numNotCachedImages == 0)
            {
                return;
            }

            List<Task> downloadTasks = new List<Task>();
            productImagesIdsToDownload.Clear();

            foreach (SpecResult.SpecDrawing drawing in spec.drawings)
            {
                foreach (ProductResult product in drawing.products)
                {
                    if (IsProductImageInMemoryCache(product.id.ToString()))
                        continue;

                    if (product.file != null && product.file.images != null && product.file.images.main != null)
                    {
                        if (!productImagesIdsToDownload.Contains(product.file.images.main.fileId))
                            productImagesIdsToDownload.Add(product.file.images.main.fileId);
                        downloadTasks.Add(GetProductImageAsync(authToken, product.id.ToString(), product.file.images.main.fileId));
                    }
                    else
                    {
                        Debug.LogWarning(String.Format("Product image file information for product {0}_[{1}]_{2} is missing", product.categoryName, product.name, product.id));
                    }
                }
            }

            if (cts.IsCancellationRequested)
            {
                return;
            }

            await Task.WhenAll(downloadTasks.ToArray());
        }

        private int GetNotCachedProductImagesNum(SpecResult spec)
        {
            if (spec == null)
                return 0;

            int num = 0;
            foreach (SpecResult.SpecDrawing drawing in spec.drawings)
            {
                foreach (ProductResult product in drawing.products)
                {
                    if (!IsProductImageInMemoryCache(product.id.ToString()))
                        num++;
                }
            }

            return num;
        }

        private bool IsProductImageInMemoryCache(string productId)
        {
            return productImages.ContainsKey(productId) && productImages[productId] != null;
        }

        private void AddImageToMemoryCache(string productId, Texture2D texture)
        {
            if (!productImages.ContainsKey(productId))
                productImages.Add(productId, texture);
        }

        private void AddImageToCategoryMemoryCache(string categoryId, Texture2D texture)
        {
            if (!categoryImages.ContainsKey(categoryId))
                categoryImages.Add(categoryId, texture);
        }

        public async Task<Texture2D> GetProductImageOutsideOfSpec(string authToken, ProductResult product, CancellationToken ct)
        {
            if (skipExtraImages)
                return null;

            string productId = product.id.ToString();

            if (product.file != null && product.file.images != null && product.file.images.main != null)
            {
                await GetProductImageAsync(authToken, productId, product.file.images.main.fileId);
                return GetProductImage(productId);
            }
            else
            {
                Debug.LogWarning(String.Format("Product image file information for product {0}_[{1}]_{2} is missing", product.categoryName, product.name, product.id));

                return null;
            }
        }

        public async Task<Texture2D> GetSeriesImageOutsideOfSpec(string authToken, SeriesResult series, CancellationToken ct)
        {
            if (skipExtraImages)
                return null;

            string seriesId = series.id.ToString();

            if (series.file != null && series.file.images != null && series.file.images.main != null)
            {
                await GetProductImageAsync(authToken, seriesId, series.file.images.main.fileId);
                return GetProductImage(seriesId);
            }
            else if (series.media != null && series.media.images != null && series.media.images.main != null)
            {
                await GetProductImageAsync(authToken, seriesId, series.media.images.main);
                return GetProductImage(seriesId);
            }
            else
            {
                Debug.LogWarning(String.Format("Product image file information for product {0}_[{1}]_{2} is missing", series.categoryName, series.name, series.id));

                return null;
            }
        }
        #endregion

        #region Category Image
        public async Task DownloadCategoryImagesAsync(string authToken, CategoryResult categoryResult)
        {
            if (cts.IsCancellationRequested)
                return;

            if (categoryResult == null || skipExtraImages)
                return;

            var numNotCachedImages = GetNotCachedCategoryImagesNum(categoryResult);

            if (numNotCachedImages == 0)
                return;

            var downloadTasks = new List<Task>();
            categoryImageIdsToDownload.Clear();

            foreach (var productType in categoryResult.productTypes)
            {
                if (IsCategoryImageInMemoryCache(productType.id.ToString()))
                    continue;

                if (productType.png != null)
                {
                    if (!categoryImageIdsToDownload.Contains(productType.png))
                    {
                        categoryImageIdsToDownload.Add(productType.png);
                    }
                    downloadTasks.Add(GetCategoryImageAsync(authToken, productType.id.ToString(), productType.png));
                }
                else
                {
                    Debug.LogWarning("Product image file information for category " + categoryResult.categoryType + "_" + productType.divisionName + "_" + productType.name + " is missing");
                }
            }

            await Task.WhenAll(downloadTasks.ToArray());
        }

        private int GetNotCachedCategoryImagesNum(CategoryResult categoryResult)
        {
            if (categoryResult == null)
                return 0;

            var num = 0;
            foreach (var productType in categoryResult.productTypes)
            {
                if (!IsCategoryImageInMemoryCache(productType.id.ToString()))
                    num++;
            }

            return num;
        }

        private bool IsCategoryImageInMemoryCache(string categoryID)
        {
            return categoryImages.ContainsKey(categoryID) && categoryImages[categoryID] != null;
        }

        private async Task GetCategoryImageAsync(string accessToken, string categoryId, string fileId)
        {
            Debug.Log("Getting category for " + fileId);

            await Task.Yield();

            if (cts.IsCancellationRequested)
                return;

            Texture2D downloadedTexture = null;
            downloadedTexture = await GetCategoryImageFromCache(categoryId, fileId);

            if (cts.IsCancellationRequested) { return; }

            if (downloadedTexture != null)
            {
                AddImageToCategoryMemoryCache(categoryId, downloadedTexture);
                return;
            }

            String url = String.Format(ApiConfig.API_CATEGORY_IMAGE, fileId);
            UnityWebRequest uwr = UnityWebRequestTexture.GetTexture(url);
            uwr.SetRequestHeader(RequestQueries.HEADER_TOKEN, accessToken);
            uwr.SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);

            await uwr.SendWebRequest();

            if (cts.IsCancellationRequested)
            {
                uwr.Dispose();
                return;
            }

            if (NetworkUtils.IsNetworkError(uwr))
            {
                Debug.LogError(String.Format("GetProductImage for category: {0}, fileId: {1} url: {2} request failed, responseCode: {3}, error: {4}", categoryId, fileId, url, uwr.responseCode, uwr.error));
            }
            else
            {
                downloadedTexture = DownloadHandlerTexture.GetContent(uwr);
            }

            if (downloadedTexture != null)
            {
                AddImageToCategoryMemoryCache(categoryId, downloadedTexture);
                SaveCategoryImageToCache(downloadedTexture, categoryId, fileId);
            }
            else
            {
                Debug.Log("texture downloaded was null");
            }

            uwr.Dispose();
        }

        private async Task<Texture2D> GetCategoryImageFromCache(string categoryId, string fileId)
        {
            string cacheFile = "file://" + Path.Combine(AssetPathCommon.GetCategoryImagesCachePath(), fileId + "_" + RequestQueries.IMAGE_ICON_SIZE + ".png");
            UnityWebRequest uwr = UnityWebRequestTexture.GetTexture(cacheFile);

            await uwr.SendWebRequest();

            Texture2D texture = null;
#if UNITY_ANDROID
            string path = AssetPathCommon.GetCategoryImagesCachePath();
            string pngPath = Path.Combine(path, fileId + "_" + RequestQueries.IMAGE_ICON_SIZE + ".png");
            if (File.Exists(pngPath))
            {
                byte[] imgByte = System.IO.File.ReadAllBytes(pngPath);
                texture = new Texture2D(0,0);
                texture.LoadImage(imgByte);
            }
#else
            if (!NetworkUtils.IsNetworkError(uwr))
                texture = DownloadHandlerTexture.GetContent(uwr);
#endif

            if (texture != null)
            {
                Debug.Log($"Loaded Category {categoryId}'s image from cache {cacheFile}: {texture.width}x{texture.height}");
                return texture;
            }
            else
            {
                Debug.Log("Category " + categoryId + "'s image was not found in cache");
                uwr.Dispose();
                return null;
            }
        }

        private void SaveCategoryImageToCache(Texture2D texture, string categoryId, string fileId)
        {
            string filePath = Path.Combine(AssetPathCommon.GetCategoryImagesCachePath(), fileId + "_" + RequestQueries.IMAGE_ICON_SIZE + ".png");
            AssetPathCommon.EnsureDirectoryExists(AssetPathCommon.GetCategoryImagesCachePath());
            File.WriteAllBytes(filePath, texture.EncodeToPNG());
        }
        #endregion 

        #region Download to media
        public async Task<Texture2D> DownloadImageOutsideOfCacheAsync(string fileID)
        {
            Texture2D downloadedImage = null;
            string url = $"{ApiConfig.API_IMAGE}/{fileID}";
            UnityWebRequest uwr = UnityWebRequestTexture.GetTexture(url);

            uwr.SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);

            await uwr.SendWebRequest();

            if (cts.IsCancellationRequested)
            {
                uwr.Dispose();
                return null;
            }

            if (NetworkUtils.IsNetworkError(uwr))
            {
                Debug.LogError(String.Format("Get fileId: {0} url: {1} request failed, responseCode: {2}, error: {3}", fileID, url, uwr.responseCode, uwr.error));
            }
            else
            {
                downloadedImage = DownloadHandlerTexture.GetContent(uwr);
            }

            uwr.Dispose();
            return downloadedImage;
        }

        public void DownloadImage(string token, string fileId)
        {
            string url = String.Format(ApiConfig.API_FILE, fileId);
            Application.OpenURL(url + "?download=true" + "&download=true" /* Download to default downloads folder in browser */ + "&X-ATS-TOKEN=" + token + "&X-ATS-APP-ID=" + ApiConfig.APP_ID);
        }
        #endregion
    }
}
