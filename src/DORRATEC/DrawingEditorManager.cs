using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using VSBCommon.Remote.Types;

namespace DORRATEC
{
    /// <summary>
    /// The drawing editor: the drawing being edited, shown on the editor's stage (this object),
    /// its camera and its product strip. Each change of the drawing's products is saved on the
    /// backend; then the spec's cards and what the drawing misses are refreshed. The catalogue
    /// reads the drawing whose accessibility rules narrow its searches.
    /// </summary>
    public class DrawingEditorManager : MonoBehaviour
    {
        public static DrawingEditorManager Instance;

        public DrawingObject CurrentDrawing { get; private set; }
        /// <summary>
        /// Outside the editor, the drawing whose accessibility rules the catalogue applies; null
        /// for none.
        /// </summary>
        [System.NonSerialized] public SpecResult.SpecDrawing AdaDrawing;
        public DrawingEditorCamera drawingEditorCamera;
        public UIProductEditorControllerManager productEditorsUI;

        private void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// Opens the drawing: its models on the stage, its products in the strip, and the
        /// catalogue searching what it misses (which adds a slot to the strip for each part).
        /// </summary>
        public void SetDrawing(SpecResult.SpecDrawing drawing)
        {
            ShowDrawing(drawing.id);
            productEditorsUI.Init();
            StateManager.Instance.EnterStateTrigger(VSBState.DrawingEditor);
            UIManager.Instance.uiProductCatalogManager.ProductSearch.ValidateDrawing(drawing);
        }

        /// <summary>
        /// Creates an empty drawing in the open spec and opens it; false when the backend refuses.
        /// </summary>
        public async Task<bool> CreateDrawing()
        {
            SpecResult.SpecDrawing drawing = await UIManager.Instance.remoteDataService.CreateDrawingAsync(SpecSceneManager.Instance.GetSpecId());
            if (drawing == null)
            {
                return false;
            }
            SpecBuilder.Instance.currentSpec.drawings = SpecBuilder.Instance.currentSpec.drawings.Append(drawing).ToArray();
            SetDrawing(drawing);
            UIManager.Instance.uiMySpecManager.Init();
            return true;
        }

        /// <summary>
        /// Adds the product, with its downloaded model (null for a product without assets), to the
        /// drawing and saves it.
        /// </summary>
        public void AddProductToCurrentDrawing(ProductResult product, GameObject model)
        {
            CurrentDrawing.drawing.products = CurrentDrawing.drawing.products.Append(product).ToArray();
            SpecBuilder.Instance.AddProductModel(product, model);
            productEditorsUI.AddProduct(product);
            ShowDrawing(CurrentDrawing.drawing.id);
            SaveDrawing();
        }

        /// <summary>
        /// Takes the product out of the drawing and the strip. Replacing a product passes
        /// save = false: the product added next saves the drawing.
        /// </summary>
        public void RemoveProductFromDrawing(UIProductEditorController productEditor, ProductResult product, bool save)
        {
            List<ProductResult> products = CurrentDrawing.drawing.products.ToList();
            products.Remove(product);
            CurrentDrawing.drawing.products = products.ToArray();
            productEditorsUI.RemoveProduct(productEditor);
            ShowDrawing(CurrentDrawing.drawing.id);
            if (save)
            {
                SaveDrawing();
            }
        }

        private void ShowDrawing(string drawingId)
        {
            if (CurrentDrawing != null)
            {
                Destroy(CurrentDrawing.gameObject);
            }
            CurrentDrawing = SpecBuilder.Instance.BuildDrawing(drawingId);
            CurrentDrawing.transform.SetParent(transform, false);
        }

        private async void SaveDrawing()
        {
            SpecResult.SpecDrawing drawing = CurrentDrawing.drawing;
            if (await UIManager.Instance.remoteDataService.PatchDrawingAsync(SpecSceneManager.Instance.GetSpecId(), drawing) == null)
            {
                Debug.LogError("Saving drawing " + drawing.id + " failed");
            }
            UIManager.Instance.uiMySpecManager.Init();
            UIManager.Instance.uiProductCatalogManager.ProductSearch.ValidateDrawing(drawing);
        }
    }
}
