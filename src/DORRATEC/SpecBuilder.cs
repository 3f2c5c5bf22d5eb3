using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using VSBCommon.Remote.Types;

namespace DORRATEC
{
    /// <summary>
    /// Holds the spec being edited in the room.
    /// </summary>
    public class SpecBuilder : MonoBehaviour
    {
        public static SpecBuilder Instance;

        public SpecResult currentSpec;
        public MaterialsDB materialsDB;
        /// <summary>
        /// The products that need no spec data (offline products), placed by their prefab's name.
        /// </summary>
        public List<GameObject> offlineProductPrefabs = new List<GameObject>();

        // The products' models by product id, kept under an inactive holder as loaded prefabs are.
        private readonly Dictionary<long, GameObject> productModels = new Dictionary<long, GameObject>();
        private Transform productModelHolder;

        private void Awake()
        {
            Instance = this;
        }

        #region Room

        /// <summary>
        /// The spec's saved room config: its room templates, its room and its placed drawings.
        /// </summary>
        public SpecSceneModel sceneModel;

        /// <summary>
        /// Opens the spec chosen (VsbApplication.specId): loads it, its saved room config and its
        /// project's, builds the room, places the drawings saved in it and moves on to the 3D room.
        /// The drawings of the spec opened before leave the room. A spec that cannot be loaded
        /// sends the user back to the spec selection; with none chosen there is nothing to load.
        /// </summary>
        public async void LoadSpec()
        {
            string specId = VsbApplication.Instance.specId;
            if (string.IsNullOrEmpty(specId))
            {
                return;
            }
            SpecSceneManager.Instance.drawingsInScene.ForEach(d => Destroy(d.gameObject));
            SpecSceneManager.Instance.drawingsInScene.Clear();
            currentSpec = await NetworkService.RemoteDataService.Instance.GetSpecAsync(specId);
            if (currentSpec == null)
            {
                Debug.LogError("Spec " + specId + " could not be loaded");
                StateManager.Instance.EnterStateTrigger(VSBState.SpecSelection);
                return;
            }
            // Searches and prices are for the spec's location.
            NetworkService.RequestQueries.Location = currentSpec.address;
            sceneModel = await NetworkService.RemoteDataService.Instance.GetSpecVSBConfigAsync(specId) ?? new SpecSceneModel(specId);
            await ProjectConfigManager.Instance.LoadProjectConfig(currentSpec.projectId);
            RoomManager.Instance.LoadRoomDefinitions(sceneModel, ProjectConfigManager.Instance.projectConfig);
            await LoadProductModelsAsync();
            foreach (SpecSceneModel.DrawingInstanceModel drawingInstance in sceneModel.drawingsInstances ?? new SpecSceneModel.DrawingInstanceModel[0])
            {
                SpecSceneManager.Instance.AddDrawingToSpecScene(drawingInstance.isOfflineDrawing ? BuildOfflineDrawing(drawingInstance.offlineProductName, drawingInstance)
                    : Place(BuildDrawing(drawingInstance.drawingId), drawingInstance));
            }
            StateManager.Instance.EnterStateTrigger(VSBState.RoomEdit3D);
        }

        #endregion

        /// <summary>
        /// Downloads the model of each product of the spec that has assets and no model yet.
        /// </summary>
        public async Task LoadProductModelsAsync()
        {
            foreach (ProductResult product in currentSpec.drawings.SelectMany(d => d.products).ToList())
            {
                if (!productModels.ContainsKey(product.id) && ProductUtils.hasUnityData(product))
                {
                    AddProductModel(product, await UIManager.Instance.remoteDataService.DownloadProductAssetAsync(product.id.ToString(), product.series.ToString(),
                        product.file.unity.windows.assetBundle, product.file.unity.windows.assetBundleVersion));
                }
            }
        }

        /// <summary>
        /// Keeps a product's downloaded model, with its mount heights, for the drawings to copy. A
        /// failed download (null) or a second model of the product is dropped.
        /// </summary>
        public void AddProductModel(ProductResult product, GameObject model)
        {
            if (model == null || productModels.ContainsKey(product.id))
            {
                Destroy(model);
                return;
            }
            if (productModelHolder == null)
            {
                productModelHolder = new GameObject("ProductModels").transform;
                productModelHolder.gameObject.SetActive(false);
                productModelHolder.SetParent(transform, false);
            }
            model.transform.SetParent(productModelHolder, false);
            ProductObject productObject = model.GetComponent<ProductObject>();
            productObject.product = product;
            SetMountHeights(productObject);
            productModels[product.id] = model;
        }

        /// <summary>
        /// The model of the drawing's first product, or null when the drawing is empty or that
        /// product has no model.
        /// </summary>
        public ProductObject GetMainProduct(string drawingId)
        {
            ProductResult first = currentSpec.drawings.FirstOrDefault(d => d.id == drawingId)?.products.FirstOrDefault();
            return first != null && productModels.TryGetValue(first.id, out GameObject model) ? model.GetComponent<ProductObject>() : null;
        }

        /// <summary>
        /// A new instance of the spec's drawing: a copy of each of its products' models (those
        /// that have one) under a root carrying the drawing. The first product is the main one.
        /// </summary>
        public DrawingObject BuildDrawing(string drawingId)
        {
            SpecResult.SpecDrawing drawing = currentSpec.drawings.First(d => d.id == drawingId);
            DrawingObject drawingObject = new GameObject(drawing.name).AddComponent<DrawingObject>();
            drawingObject.drawing = drawing;
            foreach (ProductResult product in drawing.products)
            {
                if (productModels.TryGetValue(product.id, out GameObject model))
                {
                    ProductObject productObject = Instantiate(model, drawingObject.transform).GetComponent<ProductObject>();
                    productObject.hostDrawingObject = drawingObject;
                    if (product == drawing.products[0])
                    {
                        drawingObject.mainProduct = productObject;
                    }
                }
            }
            return drawingObject;
        }

        /// <summary>
        /// A drawing of one offline product, outside the spec's drawings (its id is empty); placed
        /// where the saved instance was when one is given.
        /// </summary>
        public DrawingObject BuildOfflineDrawing(string prefabName, SpecSceneModel.DrawingInstanceModel drawingInstance)
        {
            DrawingObject drawingObject = new GameObject(prefabName).AddComponent<DrawingObject>();
            drawingObject.drawing = new SpecResult.SpecDrawing { id = "", name = prefabName, products = new ProductResult[0] };
            drawingObject.mainProduct = Instantiate(offlineProductPrefabs.Find(p => p.name == prefabName), drawingObject.transform).GetComponent<ProductObject>();
            drawingObject.mainProduct.hostDrawingObject = drawingObject;
            SetMountHeights(drawingObject.mainProduct);
            return drawingInstance != null ? Place(drawingObject, drawingInstance) : drawingObject;
        }

        // Where the saved instance stood, its main product at the saved height.
        private static DrawingObject Place(DrawingObject drawingObject, SpecSceneModel.DrawingInstanceModel drawingInstance)
        {
            drawingObject.transform.position = drawingInstance.drawingPosition;
            drawingObject.transform.eulerAngles = drawingInstance.drawingRotation;
            drawingObject.mainProduct?.SetCurrentOffsetHeight(drawingInstance.mainProductOffsetHeightName);
            return drawingObject;
        }

        // The engine gives the serialized height an instance (Undefined); the product's own
        // heights then start at Standard.
        private static void SetMountHeights(ProductObject productObject)
        {
            productObject.currentOffsetHeight = new OffsetHeight(0f, OffsetHeight.HeightName.None, "");
            productObject.UpdateMountHeights();
        }
    }
}
