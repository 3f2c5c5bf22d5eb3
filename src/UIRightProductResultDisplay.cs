/*
 * Drives the side panel that shows one search result. DisplayProduct stores a series, its viable
 * products and an optional product to replace. It splits the series attribute data into fixed
 * values and selectable options, and it sets the availability flags. UpdateProductDisplay picks
 * one product from the attribute toggles that are on and sends its image, number, price and file
 * paths to the detail manager. AddProductToDrawing and CreateNewDrawing pick a product the same
 * way and store it in productToAdd, which CompleteAddProductToDrawing reads either at once or
 * after the warning pop-up's continue event. DisplayProduct must run first, because the other
 * methods read the series and products it stores.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Networking;
using VSBCommon.Remote.Types;
using TMPro;
using System.Linq;
using DG.Tweening;
using DORRATEC;
using System;

public class UIRightProductResultDisplay : MonoBehaviour
{
    [Header("Navigation Options")]
    [Space(10)]
    public Transform CloseButton;
    /// <summary>
    /// Whichever of these two navigation groups was last moved to last sibling draws on top of the
    /// other, through SetDrawingEditorNavigation or SetRoomEditorNavigation.
    /// </summary>
    public Transform DrawingEditorNavigationOptions;
    public Transform RoomEditorNavigationOptions;
    /// <summary>
    /// EnableAddToDrawingButton enables and disables both add buttons together, and
    /// ShowSelectProductPrompt sets them to the opposite of the prompt's visibility.
    /// </summary>
    public Button AddToDrawing;
    public Button AddToNewDrawing;

    [Header("Tabs")]
    [Space(10)]
    public UIProductDetailManager productDetailManager;
    public UISearchResultOptionsManager productSeriesOptions;
    /// <summary>
    /// DisplayProduct clicks featuresTab on every call, so each newly shown result opens on that
    /// tab.
    /// </summary>
    public UiTabsSeriesAttributeController optionsTab; 
    public UiTabsSeriesAttributeController featuresTab;
    [Space(10)]

    public CanvasGroup canvasGroup;

    /// <summary>
    /// Used when the product image texture comes back null, and always in the series-only view that
    /// has no products.
    /// </summary>
    public Sprite missingImage;
    public GameObject warningPnl;
    public UIAttributeOptionsPrompt optionsPrompt;

    [Header("Availability")]
    [Space(10)]
    public GameObject canadaFlagPanel;
    public GameObject unitedStatesFlagPanel;

    /// <summary>
    /// Products of the current series as passed to DisplayProduct. With more than one entry the
    /// attribute toggles choose among them, and with none UpdateProductDisplay shows series-level
    /// details only.
    /// </summary>
    private VSBCommon.Remote.Types.ProductResult[] viableProductsInSeries;
    private VSBCommon.Remote.Types.SeriesResult series;
    /// <summary>
    /// Set by DisplayProduct or SetProductToReplace. When it is not null, its product is passed to
    /// the options display, and CompleteAddProductToDrawing removes it from the drawing before
    /// adding the new product.
    /// </summary>
    private UIProductEditorController productToReplace;

    public UIProductEditorController ProductToReplace => productToReplace;

    /// <summary>
    /// Holds the name and first value description of each series attribute flagged isAttribute. It
    /// is rebuilt on every DisplayProduct and passed unchanged to every detail display.
    /// </summary>
    private List<(string type, string value)> consistentSeriesAttributeData = new List<(string type, string value)>();

    /// <summary>
    /// Open RightPanel and fill it up with info.
    /// 
    /// The right panel is specific to looking through product searches
    /// </summary>
    /// <param name="seriesResult"></param>
    /// <param name="products"></param>
    /// <param name="image"></param>
    /// <param name="productToReplace"></param>
    public void DisplayProduct(SeriesResult seriesResult, ProductResult[] products, Sprite image, UIProductEditorController productToReplace = null)
    {
        // Tests this component's own canvas group, but shows and enables the canvas group of the
        // catalog manager's result display and tells the camera the right panel changed. This is
        // the reverse of CloseWindow.
        if (!canvasGroup.interactable)
        {
            UIManager.Instance.uiProductCatalogManager.productSearchResultDisplay.canvasGroup.alpha = 1;
            UIManager.Instance.uiProductCatalogManager.productSearchResultDisplay.canvasGroup.interactable = true;
            UIManager.Instance.uiProductCatalogManager.productSearchResultDisplay.canvasGroup.blocksRaycasts = true;
            DrawingEditorManager.Instance.drawingEditorCamera.RightPannelChanged(false);
        }

        // Moving the filter options to first sibling makes them draw beneath their siblings.
        UIManager.Instance.uiProductCatalogManager.SearchFilterOptions.transform.SetAsFirstSibling();
        featuresTab.TabClicked();
        viableProductsInSeries = products;
        series = seriesResult;
        this.productToReplace = productToReplace;

        // Reset before the null check, so a null series carries no fixed attributes over from the
        // previous series.
        consistentSeriesAttributeData = new List<(string type, string value)>();

        // A null series only turns on the warning panel and returns. The options and availability
        // flags keep whatever they showed before.
        if (series == null)
        {
            warningPnl.SetActive(true);
            return;
        }
        else
        {
            warningPnl.SetActive(false);
        }
        
        List<SeriesAttributeData> attributes = new List<SeriesAttributeData>();
        SeriesAttributeData[] seriesAttributeData = series.SeriesAttributesData();
        foreach (SeriesAttributeData attributeAndValue in seriesAttributeData)
        {

            // Fixed attributes read values[0], so each such entry needs at least one value.
            // Selectable ones are added once, using Contains with the type's equality.
            if (attributeAndValue.isAttribute)
            {
                consistentSeriesAttributeData.Add((attributeAndValue.name, attributeAndValue.values[0].description));
            }
            else
            {
                if (!attributes.Contains(attributeAndValue))
                    attributes.Add(attributeAndValue);
            }
            
        }


        // Passing the product being replaced lets the options display work from it; without one,
        // null is passed.
        if (productToReplace != null)
        {
            productSeriesOptions.DisplayProductOptions(attributes.ToArray(), series, viableProductsInSeries, productToReplace.Product);
        }
        else
        {
            productSeriesOptions.DisplayProductOptions(attributes.ToArray(), series, viableProductsInSeries, null);

        }



        // With no unavailability container both flags show. Otherwise each flag shows only when
        // the container's country list has an entry with the matching id: 6251999 for the Canada
        // panel, 6252001 for the United States panel.
        if (seriesResult.unavailability == null || seriesResult.unavailability.container == null)
        {

            canadaFlagPanel.SetActive(true);
            unitedStatesFlagPanel.SetActive(true);
            return;
        }

        canadaFlagPanel.SetActive(seriesResult.unavailability.container.country.ToList().FindIndex(x => x.id == 6251999) > -1);
        unitedStatesFlagPanel.SetActive(seriesResult.unavailability.container.country.ToList().FindIndex(x => x.id == 6252001) > -1);
    }

    /// <summary>
    /// Changes only the stored product to replace; options already on screen are not refreshed.
    /// </summary>
    public void SetProductToReplace(UIProductEditorController productToReplace = null)
    {
        this.productToReplace = productToReplace;
    }

    /// <summary>
    /// Update product detail based on selected options
    /// </summary>
    public async void UpdateProductDisplay()
    {

        // With no products, the series-level details are shown with a placeholder product number,
        // and there is no product to look up below.
        if (viableProductsInSeries == null || viableProductsInSeries.Length == 0)
        {
            string manufacturerCutSheetPath= "";
                       
            // Media takes precedence. When file.media exists, the cut sheet comes only from its
            // fileId, and the plain file field is ignored even if media has no cut sheet.
            if (series.file != null && series.file.media != null)
            {
                if (series.file.media.manufacturer_cutsheet != null) { manufacturerCutSheetPath = series.file.media.manufacturer_cutsheet.fileId; }
            }
            else if (series.file != null && series.file.manufacturer_cutsheet != null) { manufacturerCutSheetPath = series.file.manufacturer_cutsheet; }


            // Series description, brand and price are shown with no asset bundle path.
            productDetailManager.DisplayProductDetail(series.description, missingImage, "--", series.brand, series.price, consistentSeriesAttributeData, null, manufacturerCutSheetPath, true);
            return;
        }

        // Starts as an empty result; with at least one viable product left, the lookup below
        // always replaces it.
        ProductResult showProduct = new ProductResult();

        // With several products, the toggles that are on decide. If none are on, or the toggles
        // match no product, the first viable product is used. For example, with three products and
        // a selection that matches none, viableProductsInSeries[0] is shown.
        if (viableProductsInSeries.Length > 1)
        {
            UIAttributeToggle[] selectedToggles = productSeriesOptions.GetAttributeTogglesThatAreOn(true);
            if (selectedToggles.Length == 0)
            {
                Debug.LogWarning($"<color=orange>Warning! Found {viableProductsInSeries.Length} viable products but no attribute differences! Check data for duplicates</color>\nDefault adding product <color=yellow>{viableProductsInSeries[0].productNumber}</color>");
                showProduct = viableProductsInSeries[0];
            }
            else
            {
                ProductResult[] products = await productSeriesOptions.GetProductsBasedOnOptionsSelected(selectedToggles);
                if (products.Length != 0) { showProduct = products[0]; }
                else
                { 
                    Debug.LogWarning("No compatible products for the current selection!");
                    showProduct = viableProductsInSeries[0];
                }
            }
        }
        else
        {
            // The array is non-empty here, since an empty array returned above, so it has exactly
            // one product.
            if (viableProductsInSeries.Length !=0)
            {
                showProduct = viableProductsInSeries[0];
            }
           
        }
        Debug.Log($"Updated product to <color=#ED9EEE>{showProduct.id}</color> : <color=yellow>{showProduct.productNumber}</color>");
        // A null texture falls back to missingImage below.
        var tex = await UIManager.Instance.remoteDataService.GetProductImageOutsideOfSpecAsync(showProduct);

        Sprite sprite = null;
        if (tex != null)
        {
            // The sprite covers the whole texture, with its pivot at the centre and 100 pixels per
            // unit.
            var rec = new Rect(0, 0, tex.width, tex.height);
            sprite = Sprite.Create(tex, rec, new Vector2(0.5f, 0.5f), 100);
        }
        else
        {
            sprite = missingImage;
        }

        string manufacturerCutSheetPathUp = "";
        string assetBundlePath = "";


        // Same media-first precedence as above, applied to the cut sheet and to the revit entry,
        // whose id is passed as the asset bundle path.
        if (series.file != null && series.file.media != null)
        {
            if (series.file.media.manufacturer_cutsheet != null) { manufacturerCutSheetPathUp = series.file.media.manufacturer_cutsheet.fileId; }
            if (series.file.media.revit != null) { assetBundlePath = series.file.media.revit.fileId; }
        }
        else if (series.file != null)
        {

            if (series.file.manufacturer_cutsheet != null) { manufacturerCutSheetPathUp = series.file.manufacturer_cutsheet; }
            if (series.file.revit != null) { assetBundlePath = series.file.revit; }
        }

        // The last argument tells the detail manager whether the chosen product has Unity data.
        productDetailManager.DisplayProductDetail(showProduct.description, sprite, showProduct.productNumber, series.brand, showProduct.price, consistentSeriesAttributeData, assetBundlePath, manufacturerCutSheetPathUp ,ProductUtils.hasUnityData(showProduct));


    }

    /// <summary>
    /// Showing the prompt fills it with the series description, name and brand, or with empty
    /// strings when there is no series. Hiding it leaves its text as it is; only the buttons and
    /// visibility change.
    /// </summary>
    public void ShowSelectProductPrompt(bool show)
    {
        if (show)
        {
            if (series != null)
            {
                optionsPrompt.SetSeries(series.description, series.name, series.brand);
            }
            else
            {
                optionsPrompt.SetSeries("", "", "");
            }


        }
        EnableAddToDrawingButton(!show);
        optionsPrompt.gameObject.SetActive(show);
    }

    public async void AddProductToDrawing()
    {
       
        // The local declared below shadows the field, so the field is cleared here and set
        // explicitly once a product is chosen.
        this.productToAdd = null;
        ProductResult productToAdd;

        // Same choice as in UpdateProductDisplay: the first matched product, or the first viable
        // product when no toggles are on or nothing matches.
        if (viableProductsInSeries.Length > 1)
        {
            UIAttributeToggle[] selectedToggles = productSeriesOptions.GetAttributeTogglesThatAreOn(true);
            if (selectedToggles.Length == 0)
            {
                Debug.LogWarning($"<color=orange>Warning! Found {viableProductsInSeries.Length} viable products but no attribute differences! Check data for duplicates</color>\nDefault adding product <color=yellow>{viableProductsInSeries[0].productNumber}</color>");
                productToAdd = viableProductsInSeries[0];
            }
            else
            {
                ProductResult[] products = await productSeriesOptions.GetProductsBasedOnOptionsSelected(selectedToggles);
                // As in the display path, with no match the first viable product is used.
                productToAdd = products.Length != 0 ? products[0] : viableProductsInSeries[0];
            }
        }
        else
        {
            // With one product or fewer the first entry is taken, so the array must not be empty
            // here.
            productToAdd = viableProductsInSeries[0];
        }
        
        this.productToAdd = productToAdd;
        if (ProductUtils.hasUnityData(productToAdd))
        {
            CompleteAddProductToDrawing();
        }
        else
        {
            // Show warning screen
            UIManager.Instance.warningPopUp.gameObject.SetActive(true);
            // Continue runs the add. Closed removes both handlers and clears productToAdd, so a
            // later pop-up does not fire this add again.
            UIManager.Instance.warningPopUp.OnWarningWindowContinue += CompleteAddProductToDrawing;
            UIManager.Instance.warningPopUp.OnWarningWindowClosed += UnsubscribeAddProductToDrawing;
            UIManager.Instance.warningPopUp.Init(title:"Caution", 
                warningMsgBody:"The selected product might not have proper assets associated. We are always updating records to keep up to date.\n\nPlease check back at a later time or report missing asset to support@company.example. Thank you.", 
                continueButtonMsg:"Continue", 
                allowCancel:true, 
                yesLoseDataAction:null);

        }

    }

    /// <summary>
    /// The product chosen by AddProductToDrawing or CreateNewDrawing, which
    /// CompleteAddProductToDrawing adds.
    /// </summary>
    ProductResult productToAdd;
    protected void UnsubscribeAddProductToDrawing()
    {
        UIManager.Instance.warningPopUp.OnWarningWindowContinue -= CompleteAddProductToDrawing;
        UIManager.Instance.warningPopUp.OnWarningWindowClosed -= UnsubscribeAddProductToDrawing;
        productToAdd = null;
    }

    /// <summary>
    /// Removes the product being replaced first, then adds productToAdd. With Unity data the
    /// Windows asset bundle is downloaded and added as the product's object; without it null is
    /// passed. In both cases the options loading panel is hidden.
    /// </summary>
    protected async void CompleteAddProductToDrawing()
    {

        if (productToReplace != null)
        {
            DrawingEditorManager.Instance.RemoveProductFromDrawing(productToReplace, productToReplace.Product, false);
            // Cleared so that a later add does not try to remove the same product again.
            productToReplace = null;

        }

        
        if (ProductUtils.hasUnityData(productToAdd))
        {
            var assetBundlePath ="";
            var assetBundleVersion= "";
            
            // Only the Windows asset bundle path and version are read, and the download is keyed
            // by the product id and series id.
            assetBundlePath = productToAdd.file.unity.windows.assetBundle;
            assetBundleVersion = productToAdd.file.unity.windows.assetBundleVersion;

           
                GameObject go = await UIManager.Instance.remoteDataService.DownloadProductAssetAsync(productToAdd.id.ToString(), productToAdd.series.ToString(),assetBundlePath,assetBundleVersion);

                DrawingEditorManager.Instance.AddProductToCurrentDrawing(productToAdd, go);
            
            
        }
        else
        {
            DrawingEditorManager.Instance.AddProductToCurrentDrawing(productToAdd, null);
        }
        productSeriesOptions.loadingPanel.SetActive(false);




    }

    public async void CreateNewDrawing()
    {
        this.productToAdd = null; 
        ProductResult[] productsToAdd;
        // The selected toggles are used even when none are on; with no match the first viable
        // product is used, as in the display path.
        if (viableProductsInSeries.Length > 1)
        {
            UIAttributeToggle[] selectedToggles = productSeriesOptions.GetAttributeTogglesThatAreOn(true);
            productsToAdd = await productSeriesOptions.GetProductsBasedOnOptionsSelected(selectedToggles);
            // An empty match falls back to the whole viable list, whose first entry is then added.
            if (productsToAdd.Length == 0) { productsToAdd = viableProductsInSeries; }
        }
        else
        {
            productsToAdd = viableProductsInSeries;
        }
        // Both branches need at least one product for index 0.
        this.productToAdd = productsToAdd[0];
        if (ProductUtils.hasUnityData(productsToAdd[0]))
        {
            CompleteCreateNewDrawing();
        }
        else
        {
            // Show warning screen
            UIManager.Instance.warningPopUp.gameObject.SetActive(true);
            UIManager.Instance.warningPopUp.OnWarningWindowContinue += CompleteCreateNewDrawing;
            // Unlike the add path, Closed here only removes both handlers; productToAdd keeps its
            // value.
            UIManager.Instance.warningPopUp.OnWarningWindowClosed += UnsubscribeCompleteNewDrawing;
            string warningMessage = "The selected product might not have proper assets associated. We are always updating records to keep up to date.\n\nPlease check back at a later time or report missing asset to info@company.example. Thank you.";
            UIManager.Instance.warningPopUp.Init(title:"Caution", 
                warningMsgBody:warningMessage, 
                continueButtonMsg:"Continue", 
                allowCancel:true, 
                yesLoseDataAction:null);
        }

    }

    protected void UnsubscribeCompleteNewDrawing()
    {
        UIManager.Instance.warningPopUp.OnWarningWindowContinue -= CompleteCreateNewDrawing;
        UIManager.Instance.warningPopUp.OnWarningWindowClosed -= UnsubscribeCompleteNewDrawing;
    }

    /// <summary>
    /// The state switches to drawing editor initialization before the drawing is created. On
    /// success the stored product goes through CompleteAddProductToDrawing, including any
    /// productToReplace removal; on failure the state returns to RoomEdit3D.
    /// </summary>
    protected async void CompleteCreateNewDrawing()
    {
        StateManager.Instance.EnterStateTrigger(VSBState.InitializeDrawingEditor);
        bool created = await DrawingEditorManager.Instance.CreateDrawing();
        if (created)
        {
            CompleteAddProductToDrawing();

        }
        else
        {
            StateManager.Instance.EnterStateTrigger(VSBState.RoomEdit3D);
        }

    }


    public void SetDrawingEditorNavigation(){
        DrawingEditorNavigationOptions.SetAsLastSibling();
    }

     public void SetRoomEditorNavigation(){

        RoomEditorNavigationOptions.SetAsLastSibling();
    }

    public void EnableAddToDrawingButton(bool isActive)
    {
        AddToDrawing.interactable = isActive;
        AddToNewDrawing.interactable = isActive;

    }

    /// <summary>
    /// Hides the result display's canvas group and stops it taking clicks, then tells the camera
    /// the right panel changed, undoing DisplayProduct's show step.
    /// </summary>
    public void CloseWindow()
    {
        UIManager.Instance.uiProductCatalogManager.productSearchResultDisplay.canvasGroup.alpha = 0;
        UIManager.Instance.uiProductCatalogManager.productSearchResultDisplay.canvasGroup.interactable = false;
        UIManager.Instance.uiProductCatalogManager.productSearchResultDisplay.canvasGroup.blocksRaycasts = false;
        DrawingEditorManager.Instance.drawingEditorCamera.RightPannelChanged(true);
    }
}
