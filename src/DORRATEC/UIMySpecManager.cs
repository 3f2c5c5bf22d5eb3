using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using VSBCommon.Remote.Types;

namespace DORRATEC
{
    /// <summary>
    /// The "My Spec" panel: one card per drawing of the open spec, each with its products listed
    /// in a container of their own.
    /// </summary>
    public class UIMySpecManager : MonoBehaviour
    {
        public TMP_Text specTitle;
        public List<SpecDrawing> specUIDrawingData = new List<SpecDrawing>();
        public List<UISpecDrawingController> uiSpecDrawingControllers = new List<UISpecDrawingController>();

        public Transform drawingsContainer;
        public Transform productsContainer;
        public GameObject specDrawingPrefab;
        public GameObject specProductPrefab;
        public UISpecDrawingAdd addDrawingTab;

        /// <summary>
        /// Lists the open spec's drawings once their products' models and images are loaded.
        /// Entering the room starts it, and so does every saved change of a drawing.
        /// </summary>
        public async void Init()
        {
            SpecResult spec = SpecBuilder.Instance.currentSpec;
            if (spec == null)
            {
                return;
            }
            await SpecBuilder.Instance.LoadProductModelsAsync();
            Dictionary<long, Texture2D> images = new Dictionary<long, Texture2D>();
            foreach (ProductResult product in spec.drawings.SelectMany(d => d.products))
            {
                if (!images.ContainsKey(product.id))
                {
                    images[product.id] = await UIManager.Instance.remoteDataService.GetProductImageOutsideOfSpecAsync(product);
                }
            }

            // Filled in one go after the awaits, so two refreshes in a row cannot mix their lists.
            specTitle.text = spec.name;
            specUIDrawingData.Clear();
            for (int i = 0; i < spec.drawings.Length; i++)
            {
                ProductResult[] products = spec.drawings[i].products;
                SetDrawingData(spec.drawings[i].id, spec.drawings[i].name, products.Length.ToString());
                foreach (ProductResult product in products)
                {
                    SetProductData(i, product.id.ToString(), images[product.id], product.name, product.productNumber, product.categoryName);
                }
            }
            GenerateAllUIElements();
        }

        public void SetDrawingData(string drawingId, string drawingTitle, string drawingProductQuantity)
        {
            specUIDrawingData.Add(new SpecDrawing { DrawingID = drawingId, DrawingTitle = drawingTitle, DrawingProductQuantity = drawingProductQuantity });
        }

        public void SetProductData(int drawingIndex, string productId, Texture2D productImage, string productName, string productNumber, string productCategory)
        {
            specUIDrawingData[drawingIndex].specProduct.Add(new SpecDrawing.SpecProduct
            {
                productID = productId,
                productImage = productImage,
                productName = productName,
                productNumber = productNumber,
                productCategory = productCategory
            });
        }

        /// <summary>
        /// Replaces the cards with one per drawing of the data, named after the drawing's id.
        /// </summary>
        public void GenerateAllUIElements()
        {
            foreach (UISpecDrawingController card in uiSpecDrawingControllers)
            {
                Destroy(card.panelContainerProduct.gameObject);
                Destroy(card.gameObject);
            }
            uiSpecDrawingControllers.Clear();

            foreach (SpecDrawing drawing in specUIDrawingData)
            {
                UISpecProductsContainer products = new GameObject(drawing.DrawingID, typeof(RectTransform)).AddComponent<UISpecProductsContainer>();
                products.drawingID = drawing.DrawingID;
                products.transform.SetParent(productsContainer, false);
                foreach (SpecDrawing.SpecProduct product in drawing.specProduct)
                {
                    UISpecProductController row = Instantiate(specProductPrefab, products.transform).GetComponent<UISpecProductController>();
                    row.name = product.productID;
                    row.productId = product.productID;
                    row.productName.text = product.productName;
                    row.productNumber.text = product.productNumber;
                    row.productCategory.text = product.productCategory;
                    if (product.productImage != null)
                    {
                        row.imageIcon.sprite = Sprite.Create(product.productImage, new Rect(0, 0, product.productImage.width, product.productImage.height), new Vector2(0.5f, 0.5f), 100.0f);
                    }
                }

                UISpecDrawingController card = Instantiate(specDrawingPrefab, drawingsContainer).GetComponent<UISpecDrawingController>();
                card.name = drawing.DrawingID;
                card.panelContainerProduct = products.transform;
                card.Drawing = drawing;
                card.OnDrawingInstancesUpdated();
                card.SetImage();
                uiSpecDrawingControllers.Add(card);
            }
        }

        /// <summary>
        /// The hovered card enables its edit and delete buttons and the others disable theirs;
        /// null is the add-drawing tab.
        /// </summary>
        public void SelectTab(UISpecDrawingController tab)
        {
            foreach (UISpecDrawingController card in uiSpecDrawingControllers)
            {
                card.SetSelected(card == tab);
            }
            addDrawingTab.SetThisTab(tab == null);
        }
    }
}
