/*
 * Shows one search result card, either for a series or for a group of products under a series key.
 * Each PopulateCard cancels the previous token and creates a new one before loading an image, so
 * loads and click lookups use the token of the current content. A click fetches whichever of
 * series or products the card lacks and passes both, with the card's sprite, to the right-side
 * display.
 */
using UnityEngine;
using UnityEngine.UI;
using VSBCommon.Remote.Types;
using DG.Tweening;
using TMPro;
using System;
using System.Threading;
using UnityEngine.Networking;
using DORRATEC;

public class UISearchResultCard : MonoBehaviour
{
    [Header("Images")]
    public Image ProductImage;
    public Sprite PlaceholderImage;
    [Header("Text")]
    public TextMeshProUGUI txtName;
    public TextMeshProUGUI txtProductsCount;
    [Header("Overlays")]
    public GameObject SelectionIndicator;
    public GameObject loadingIcon;

    private string seriesID;
    private SeriesResult series;
    private ProductResult[] products;
    private Sprite sprite;
    /// <summary>
    /// Replaced on every PopulateCard, after the old token is cancelled.
    /// </summary>
    CancellationTokenSource cts = new CancellationTokenSource();

    private UITooltipController tooltipController;

    public void Init()
    {
        gameObject.SetActive(false);
        SelectionIndicator.SetActive(false);

        tooltipController = GetComponent<UITooltipController>();
    }

    /// <summary>
    /// A card that is shown again keeps its loading icon until a new image load finishes.
    /// </summary>
    private void OnDisable()
    {
        ProductImage.sprite = null;
        loadingIcon.SetActive(true);
    }

    public void PopulateCard(string seriesKey, ProductResult[] products)
    {
        cts.Cancel();
        cts = new CancellationTokenSource();
        //splitting by product here kind of defeats the purpose now since there will be an additional product search per product by series...
        series = null;
        seriesID = seriesKey;
        this.products = products;

        //Products cannot be filtered to only one attribute, this will just return the products matching all the search criterea
        txtName.text = this.products[0].description;
        tooltipController.tooltipText = this.products[0].description;
        SetProductImage();
    }

    public void PopulateCard(SeriesResult series)
    {
        cts.Cancel();
        cts = new CancellationTokenSource();
        // A series card clears products and a product card clears series, so a click fetches the
        // missing half by the series id.
        products = null;
        seriesID = series.id.ToString();
        this.series = series;
        txtName.text = series.description;
        tooltipController.tooltipText = series.description;
        SetSeriesImage();
        
    }

    public void SetImageToPlaceholder()
    {
        // Only clears the sprite; PlaceholderImage is assigned only when a load returns no
        // texture.
        ProductImage.sprite = null;
    }

    private async void SetProductImage()
    {
        var tex = await UIManager.Instance.remoteDataService.GetProductImageOutsideOfSpecAsync(products[0], cts.Token);

        if (tex != null)
        {
            var rec = new Rect(0, 0, tex.width, tex.height);
            sprite = Sprite.Create(tex, rec, new Vector2(0.5f, 0.5f), 100);
        }
        else
        {
            sprite = PlaceholderImage;
        }

        ProductImage.sprite = sprite;
        loadingIcon.SetActive(false);
    }

    private async void SetSeriesImage()
    {
        var tex = await UIManager.Instance.remoteDataService.GetSeriesImageOutsideOfSpecAsync(series, cts.Token);
        if (tex != null)
        {
            var rec = new Rect(0, 0, tex.width, tex.height);
            sprite = Sprite.Create(tex, rec, new Vector2(0.5f, 0.5f), 100);
        }
        else
        {
            sprite = PlaceholderImage;
        }
        ProductImage.sprite = sprite;
        loadingIcon.SetActive(false);
    }

    public async void OnCardClicked()
    {
        // The loading panel and the select prompt are shown before the fetches, and the panel is
        // hidden afterwards. The prompt stays up.
        UIManager.Instance.uiProductCatalogManager.productSearchResultDisplay.productSeriesOptions.loadingPanel.SetActive(true);
        UIManager.Instance.uiProductCatalogManager.productSearchResultDisplay.ShowSelectProductPrompt(true);
        UIManager.Instance.uiProductCatalogManager.SearchResultsController.UpdateSelectedCard(seriesID);
        
        if (series == null)
        {
            series = await UIManager.Instance.remoteDataService.GetSeriesAsync(seriesID, cts.Token);
        }
        
        if (products == null)
        {
            products = await UIManager.Instance.remoteDataService.SearchProductsAsync(DORRATEC.NetworkService.RequestQueries.ProductSearchBySeriesID(seriesID), cts.Token);
        }
        
        // The sprite passed on is whatever the last image load set, and it is null if no load has
        // finished yet.
        UIManager.Instance.uiProductCatalogManager.productSearchResultDisplay.DisplayProduct(series, products, sprite);
         UIManager.Instance.uiProductCatalogManager.productSearchResultDisplay.productSeriesOptions.loadingPanel.SetActive(false);
    }

    public void SetSelected(string selectedSeries)
    {
        // The indicator shows only on the card whose series id matches the selected one.
        SelectionIndicator.SetActive(seriesID == selectedSeries);
    }
}
