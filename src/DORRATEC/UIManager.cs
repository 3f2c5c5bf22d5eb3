using System.Linq;
using UnityEngine;
using DORRATEC.NetworkService;
using VSBCommon.Remote.Types;

namespace DORRATEC
{
    /// <summary>
    /// The scene's entry to the screens and services that many UI classes share.
    /// </summary>
    public class UIManager : MonoBehaviour
    {
        public static UIManager Instance;

        public RemoteDataService remoteDataService;
        public UIProductCatalogManager uiProductCatalogManager;
        public UIWarningWindow warningPopUp;
        public UIRoomTemplatesManager uIRoomTemplatesManager;
        public UITabsMaterialManager uiTabsMaterialManager;
        /// <summary>
        /// The card that shows one product of the spec, or an offline one, with its features.
        /// </summary>
        public UIProductDetailManager productDetailCard;
        /// <summary>
        /// Off, the category browser and the drawing cards show no category images.
        /// </summary>
        public bool GetCategoryImages = true;
        /// <summary>
        /// The cart's button; while it is hidden the drawing cards offer no cart.
        /// </summary>
        public GameObject ecommerceButton;
        public UIMySpecManager uiMySpecManager;

        private void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// Shows a product of the open spec by its id; hiding, or an id the spec does not hold,
        /// closes the card.
        /// </summary>
        public async void ShowProductDetailCard(bool show, string productId)
        {
            ProductResult product = SpecBuilder.Instance.currentSpec?.drawings?.SelectMany(d => d.products).FirstOrDefault(p => p.id.ToString() == productId);
            if (!show || product == null)
            {
                productDetailCard.ShowCard(false);
                return;
            }
            Texture2D image = await remoteDataService.GetProductImageOutsideOfSpecAsync(product);
            productDetailCard.ShowCard(true);
            productDetailCard.DisplayProductDetail(product.description, image == null ? null : Sprite.Create(image, new Rect(0, 0, image.width, image.height), new Vector2(0.5f, 0.5f), 100),
                product.productNumber, product.brand, product.price, product.ProductAttributesData(), product.file?.media?.revit?.fileId, product.file?.media?.manufacturer_cutsheet?.fileId, ProductUtils.hasUnityData(product));
        }

        /// <summary>
        /// An offline product has no files to download.
        /// </summary>
        public void ShowOfflineProductDetailCard(bool show, ProductResult product, Sprite image)
        {
            productDetailCard.ShowCard(show && product != null);
            if (show && product != null)
                productDetailCard.DisplayProductDetail(product.description, image, product.productNumber, product.brand, product.price, product.ProductAttributesData(), null, null, ProductUtils.hasUnityData(product));
        }
    }
}
