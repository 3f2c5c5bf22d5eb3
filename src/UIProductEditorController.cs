/*
 * Fills one strip entry from a product and then loads its picture in the background. A click shows
 * or hides the entry's options and reports the click to the manager. Replacing fetches the
 * product's series and every product of that series, then hands them to the catalogue's right
 * panel along with this entry. SetProduct must run first, since every later call reads Product or
 * manager.
 */
using DORRATEC;
using DORRATEC.NetworkService;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VSBCommon.Remote.Types;

/// <summary>
/// One product of the drawing in the drawing editor's strip. A click opens its options: remove
/// it, or replace it by another product of its series chosen in the catalogue's right panel.
/// </summary>
public class UIProductEditorController : MonoBehaviour
{
    public GameObject productOptions;
    public TextMeshProUGUI productName;
    public Image productImage;
    public Button removeButton;
    public Button replaceButton;

    private UIProductEditorControllerManager manager;

    public ProductResult Product { get; private set; }

    public async void SetProduct(ProductResult product, UIProductEditorControllerManager manager)
    {
        Product = product;
        this.manager = manager;
        name = product.id.ToString();
        productName.text = product.productNumber;
        // Options start hidden, so an entry that is filled again starts closed.
        productOptions.SetActive(false);
        Texture2D image = await UIManager.Instance.remoteDataService.GetProductImageOutsideOfSpecAsync(product);
        // With no image the prefab's sprite stays; otherwise the whole texture becomes a sprite
        // centred on its pivot, at 100 pixels per unit.
        if (image != null)
        {
            productImage.sprite = Sprite.Create(image, new Rect(0, 0, image.width, image.height), new Vector2(0.5f, 0.5f), 100);
        }
    }

    public void OnClicked()
    {
        productOptions.SetActive(!productOptions.activeSelf);
        // The manager hears of every click, whether the options just opened or closed.
        manager.ClickedAProductEditor(this);
    }

    public void OnRemoveButton()
    {
        // This entry goes along with its product, so the editor can drop both the strip entry and
        // the part.
        DrawingEditorManager.Instance.RemoveProductFromDrawing(this, Product, true);
    }

    public async void OnReplaceButton()
    {
        RemoteDataService remote = UIManager.Instance.remoteDataService;
        SeriesResult series = await remote.GetSeriesAsync(Product.series.ToString(), default);
        // The series and its products are fetched one after the other, and both must arrive before
        // the panel opens.
        ProductResult[] products = await remote.SearchProductsAsync(RequestQueries.ProductSearchBySeriesID(Product.series.ToString()), default);
        UIManager.Instance.uiProductCatalogManager.productSearchResultDisplay.DisplayProduct(series, products, null, this);
    }
}
