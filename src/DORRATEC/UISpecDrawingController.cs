/*
 * Drives one drawing card in the spec list. It shows the title, a category image, pages of product
 * slots, warning icons and a live count of the drawing's instances in the scene. Start picks which
 * cart button shows, and that choice decides whether four or five product slots fit on a page.
 * SetImage fetches the category image and then refreshes the page and the warnings. Clicking the
 * card checks the drawing's products and main product before DrawingPlacer picks it up. Deleting
 * removes the drawing from the spec data, the cart, the lists, the scene and the remote service in
 * turn.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using Remote = VSBCommon.Remote;
using DORRATEC;
using System;
using System.Collections.Generic;

namespace DORRATEC
{
    public class UISpecDrawingController : MonoBehaviour, IPointerEnterHandler
    {
        [Header("Images")]
        [Space(10)]
        public Image panelImage;
        public Color normalColor = Color.white;
        public Image categoryImage;
        [Space(10)]
        public Sprite MissingImagePlaceholder;
        public PaletteColor CategoryLineColor;
        private Color categoryLineColor { get { return WhiteLabelConfig.GetColor(CategoryLineColor); } }

        [Space(10)]
        public Image flashImg;
        public PaletteColor FlashColor;
        private Color flashColor { get { return WhiteLabelConfig.GetColor(FlashColor); } }
        /// <summary>
        /// Seconds the flash takes to fade back. The fade coroutine advances t by deltaTime divided
        /// by this value.
        /// </summary>
        [Range(0.1f, 4f)]
        public float fadeDuration;
        /// <summary>
        /// Progress of the flash fade, from 0 to 1.
        /// </summary>
        float t;
        [Header("Buttons")]
        [Space(10)]
        public Button deleteDrawingButton;
        public Button editDrawingButton;
        public Button addToCartButton;
        public Button removeFromCartButton;
        /// <summary>
        /// Set by UpdateCartStatus and read on delete, so that a drawing in the cart is also
        /// removed from it.
        /// </summary>
        public bool isOnCart;
        [Header("Text Fields")]
        [Space(10)]
        public TextMeshProUGUI drawingTitle;
        public TextMeshProUGUI productQuantity;
        public TextMeshProUGUI drawingInstanceQuantity;
        [Header("Warnings")]
        [Space(10)]
        public GameObject missingVSBDataImage;
        public GameObject noProductsImage;
        public GameObject missingMainProductImage;
        public GameObject incompleteDrawingImage;
        public UITooltipController incompleteDrawingTooltip;
        [Header("Objects")]
        [Space(10)]
        public Transform panelContainerProduct;
        public UISpecProductController[] specProductControllers;
        public UIMySpecManager uiSpecDrawingPopulate;

        [Header("Product Pages")]
        [Space(10)]
        public Button LeftArrow;
        public Button FourSlotRightArrow;
        /// <summary>
        /// Points at whichever right arrow SetNumberOfProductsToDisplay made visible. It stays null
        /// until that method has run.
        /// </summary>
        Button RightArrow;
        public Button FiveSlotRightArrow;

        /// <summary>
        /// Page number of the product slots, starting at 1.
        /// </summary>
        int currentPage = 1;
        int productsPerPage = 4;
        SpecDrawing drawing;
        /// <summary>
        /// The setter needs drawingTitle and productQuantity to be assigned. The quantity text
        /// shows the full product range until UpdatePage rewrites it for the current page.
        /// </summary>
        public SpecDrawing Drawing
        {
            get
            {
                return drawing;
            }
            set
            {
                drawing = value;
                drawingTitle.text = value.DrawingTitle;
                productQuantity.text = "1 - " + value.DrawingProductQuantity + " of " + value.DrawingProductQuantity + " Products";
            }
        }

        void OnEnable()
        {
            SpecSceneManager.Instance.OnDrawingInstancesUpdated += OnDrawingInstancesUpdated;
        }

        void OnDisable()
        {
            // The null check lets this run even when the scene manager is already gone, which can
            // happen while objects are being torn down.
            if (SpecSceneManager.Instance != null)
            {
                SpecSceneManager.Instance.OnDrawingInstancesUpdated -= OnDrawingInstancesUpdated;
            }
        }

        /// <summary>
        /// Because this is async void, callers cannot await it, and UpdatePage and UpdateWarnings
        /// run only after the image download finishes. The placeholder with the normal colour is
        /// used in three cases: there is no main product, category images are turned off, or no
        /// image came back.
        /// </summary>
        public async void SetImage()
        {
            ProductObject mainProduct = SpecBuilder.Instance.GetMainProduct(drawing.DrawingID);
            if (mainProduct == null)
            {
                categoryImage.sprite = MissingImagePlaceholder;
                categoryImage.color = normalColor;
            }
            else
            {
                if (!UIManager.Instance.GetCategoryImages)
                {
                    categoryImage.sprite = MissingImagePlaceholder;
                    categoryImage.color = normalColor;
                }
                else
                {
                    //If there's no image in the controller remote data service uses the category for the product
                    Remote.Types.CategoryResult categoryResult = UIManager.Instance.uiProductCatalogManager.CategoryBrowseManager.GetCategoryProductType(mainProduct.product.category);

                    Debug.Log(string.Format("getting image for {0}:{1}", categoryResult.productTypes[0].id, categoryResult.productTypes[0].name));

                    // The images are downloaded first, then the image is looked up by the
                    // product's category as a string key.
                    await UIManager.Instance.remoteDataService.DownloadCategoryImagesAsync(categoryResult);

                    Texture2D image = UIManager.Instance.remoteDataService.GetCategoryImage(mainProduct.product.category.ToString());
                    if (image == null)
                    {
                        categoryImage.sprite = MissingImagePlaceholder;
                        categoryImage.color = normalColor;
                    }
                    else
                    {
                        Rect rect = new Rect(0, 0, image.width, image.height);
                        // The sprite covers the whole texture, pivots at its centre and uses 100
                        // pixels per unit. It is tinted with the palette's category line colour.
                        categoryImage.sprite = Sprite.Create(image, rect, new Vector2(0.5f, 0.5f), 100.0f);
                        categoryImage.color = categoryLineColor;
                    }
                }
            }

            UpdatePage();
            UpdateWarnings();
        }

        void Start()
        {
            uiSpecDrawingPopulate = GetComponentInParent<UIMySpecManager>();

            int productCount = int.Parse(drawing.DrawingProductQuantity);
            // The add button shows only when the ecommerce button is active in the hierarchy and
            // the drawing has at least one product.
            bool isActive = UIManager.Instance.ecommerceButton.activeInHierarchy && productCount > 0;
            addToCartButton.gameObject.SetActive(isActive);
            // UpdateCartStatus may swap the add button for the remove button when the drawing is
            // already in the cart.
            UpdateCartStatus(UIEcommerceManager.Instance.CheckIfDrawingIsInCart(this));

            // This must run after the cart buttons are set, because it reads whether either one is
            // active to choose four or five slots.
            SetNumberOfProductsToDisplay();
        }

        /// <summary>
        /// With a cart button showing, there is room for four product slots and the four-slot right
        /// arrow. Without one, there are five slots and the five-slot arrow.
        /// </summary>
        private void SetNumberOfProductsToDisplay()
        {
            if (addToCartButton.gameObject.activeInHierarchy || removeFromCartButton.gameObject.activeInHierarchy)
            {
                RightArrow = FourSlotRightArrow;
                FiveSlotRightArrow.gameObject.SetActive(false);
                FourSlotRightArrow.gameObject.SetActive(true);
                productsPerPage = 4;
            }
            else
            {
                FiveSlotRightArrow.gameObject.SetActive(true);
                FourSlotRightArrow.gameObject.SetActive(false);
                RightArrow = FiveSlotRightArrow;
                productsPerPage = 5;
            }
        }

        public void SetSelected(bool isSelected)
        {
            editDrawingButton.interactable = isSelected;
            deleteDrawingButton.interactable = isSelected;
        }

        /// <summary>
        /// Finds this drawing in the current spec by id and opens it in the drawing editor. If
        /// SetDrawing throws, the state falls back to RoomEdit3D. Nothing happens when the id is
        /// not found.
        /// </summary>
        public void EditDrawingButton()
        {
            Remote.Types.SpecResult.SpecDrawing[] mySpecDrawings = SpecBuilder.Instance.currentSpec.drawings;
            for (int i = 0; i < mySpecDrawings.Length; i++)
            {
                if (mySpecDrawings[i].id == Drawing.DrawingID)
                {
                    StateManager.Instance.EnterStateTrigger(VSBState.InitializeDrawingEditor);
                    try
                    {
                        DrawingEditorManager.Instance.SetDrawing(mySpecDrawings[i]);
                    }
                    catch
                    {
                        StateManager.Instance.EnterStateTrigger(VSBState.RoomEdit3D);
                    }
                    return;
                }
            }
        }

        public void OnAddToCartButton(bool add)
        {
            if (VsbApplication.IsGuest)
            {
                UIGuestLogin.Instance.InitPopUp();
                return;
            }
            // When add is true, the card is added with its current image sprite and colour.
            // Otherwise the drawing is removed by its id.
            if (add == true)
            {
                UIEcommerceManager.Instance.AddItemToCart(this, categoryImage.sprite, categoryImage.color);

            }
            else
            {
                UIEcommerceManager.Instance.RemoveItemFromCart(drawing.DrawingID);
            }
        }

        public void UpdateCartStatus(bool add)
        {
            // Drawings with no products keep their buttons as they are.
            if (Drawing.specProduct.Count < 1)
            {
                return;
            }

            if (addToCartButton != null)
            {
                // When add is true, the remove button shows and the add button hides.
                addToCartButton.gameObject.SetActive(!add);
                removeFromCartButton.gameObject.SetActive(add);
                isOnCart = add;
            }
        }

        [ContextMenu("Warnings")]
        public async void UpdateWarnings()
        {
            int productCount = int.Parse(drawing.DrawingProductQuantity);
            ProductObject mainProduct = SpecBuilder.Instance.GetMainProduct(drawing.DrawingID);

            //Validate the drawing
            Remote.Types.DrawingSpecValidateResponse validate = await UIManager.Instance.remoteDataService.ValidateDrawing(drawing.DrawingID);

            if (validate != null)
            {
                Remote.Types.FailedLog[] failures = validate.GetFailedLog();
                incompleteDrawingTooltip.tooltipText = "Drawing is incomplete:";

                for (int i = 0; i < failures.Length; i++)
                {
                    // For example, failures described as A and B give the header followed by one
                    // line for A and one for B.
                    incompleteDrawingTooltip.tooltipText += "\n" + failures[i].rule.description;
                }
            }
            else
            {
                incompleteDrawingTooltip.tooltipText = "";
            }

            missingVSBDataImage.SetActive(ProductMissingUnityData());

            noProductsImage.SetActive(productCount < 1);
            missingMainProductImage.SetActive(mainProduct == null);

            incompleteDrawingImage.SetActive(!string.IsNullOrEmpty(incompleteDrawingTooltip.tooltipText));

        }

        /// <summary>
        /// Guests get the login pop-up. Otherwise the pop-up is shown and initialised, then
        /// Continue is wired to RemoveThisDrawing and Closed to detaching both handlers.
        /// </summary>
        public void DeleteDrawingButton()
        {
            if (VsbApplication.IsGuest)
            {
                UIGuestLogin.Instance.InitPopUp();
                return;
            }

            UIManager.Instance.warningPopUp.gameObject.SetActive(true);
            UIManager.Instance.warningPopUp.Init("Delete Drawing \"" + drawing.DrawingTitle + "\"",
                "Are you sure you want to delete drawing \"" + drawing.DrawingTitle + "\"?\nThis action is irreversable.",
                "Delete", false);

            UIManager.Instance.warningPopUp.OnWarningWindowClosed += UnsubScribeFromWarningWindow;
            UIManager.Instance.warningPopUp.OnWarningWindowContinue += RemoveThisDrawing;

        }

        public void UnsubScribeFromWarningWindow()
        {
            UIManager.Instance.warningPopUp.OnWarningWindowClosed -= UnsubScribeFromWarningWindow;
            UIManager.Instance.warningPopUp.OnWarningWindowContinue -= RemoveThisDrawing;
        }

        /// <summary>
        /// The steps run in this order. The spec's drawing array is rebuilt without this id. The
        /// cart entry is removed if isOnCart is set. The card leaves the popup's lists. The rebuilt
        /// array replaces the spec's. The scene instances are removed. The remote delete is
        /// awaited, and only then is the card dropped from UIManager's list and destroyed together
        /// with its product container.
        /// </summary>
        public async void RemoveThisDrawing()
        {
            //Remove the drawing from the spec data.
            List<Remote.Types.SpecResult.SpecDrawing> totalSpecDrawings = new List<Remote.Types.SpecResult.SpecDrawing>();
            totalSpecDrawings.AddRange(SpecBuilder.Instance.currentSpec.drawings);
            for (int i = 0; i < totalSpecDrawings.Count; i++)
            {
                if (totalSpecDrawings[i].id == Drawing.DrawingID)
                {
                    totalSpecDrawings.Remove(totalSpecDrawings[i]);
                }
            }

            // remove from the cart if it was added
            if (isOnCart == true)
            {
                UIEcommerceManager.Instance.RemoveItemFromCart(drawing.DrawingID);
            }

            //Remove the drawings data from the popup.
            uiSpecDrawingPopulate.specUIDrawingData.Remove(drawing);
            uiSpecDrawingPopulate.uiSpecDrawingControllers.Remove(this);

            SpecBuilder.Instance.currentSpec.drawings = totalSpecDrawings.ToArray();

            SpecSceneManager.Instance.RemoveAllDrawingsWithIDFromSpecScene(drawing.DrawingID);

            // Because this await sits inside async void, the card and its product container stay
            // alive until the remote delete completes.
            await UIManager.Instance.remoteDataService.DeleteDrawingAsync(SpecSceneManager.Instance.GetSpecId(), Drawing.DrawingID);

            // Remove from main UIManager list
            UIManager.Instance.uiMySpecManager.uiSpecDrawingControllers.Remove(this);

            Destroy(panelContainerProduct.gameObject);
            Destroy(this.gameObject);
        }

        /// <summary>
        /// Counts the scene drawings whose id matches this one. For example, three placed copies
        /// give the text x 3.
        /// </summary>
        public void OnDrawingInstancesUpdated()
        {
            int instances = 0;

            for (int i = 0; i < SpecSceneManager.Instance.drawingsInScene.Count; i++)
            {
                if (SpecSceneManager.Instance.drawingsInScene[i].drawing.id == drawing.DrawingID)
                {
                    instances++;
                }
            }

            drawingInstanceQuantity.text = string.Format("x {0}", instances);
        }

        /// <summary>
        /// There are four cases. Missing Unity data with no main product shows a caution that has
        /// no continue action. Missing data with a main product lets Continue pick the drawing up.
        /// Complete data without a main product shows a blocking caution. Otherwise the drawing is
        /// picked up at once.
        /// </summary>
        public void OnClicked()
        {
            if (ProductMissingUnityData() == true)
            {
                if (SpecBuilder.Instance.GetMainProduct(drawing.DrawingID) == null)
                {
                    UIManager.Instance.warningPopUp.gameObject.SetActive(true);
                    UIManager.Instance.warningPopUp.Init("Caution", "The current drawing contains no main product or a main product that might not have proper assets associated. We are always updating records to keep up to date.\n\n",
                                                    "");
                }
                else
                {
                    UIManager.Instance.warningPopUp.gameObject.SetActive(true);
                    // These handlers are attached only in this case, and Closed detaches both.
                    UIManager.Instance.warningPopUp.OnWarningWindowContinue += PickUpDrawing;
                    UIManager.Instance.warningPopUp.OnWarningWindowClosed += UnsubscribePickUpDrawing;
                    UIManager.Instance.warningPopUp.Init("Caution", "The current drawing contains product(s) that might not have proper assets associated. We are always updating records to keep up to date.\n\n",
                                        "Continue");
                    Debug.LogWarning("This drawing has products without asset bundles!");
                }
            }
            else
            {
                // if main product is missing, block this drawing from being placed into 3D space
                if (SpecBuilder.Instance.GetMainProduct(drawing.DrawingID) == null)
                {
                    UIManager.Instance.warningPopUp.gameObject.SetActive(true);
                    UIManager.Instance.warningPopUp.Init("Caution", "The current drawing is not yet complete.\n\nPlease finish adding products before placing it in the room. Thank you.", "");
                }
                else
                {
                    PickUpDrawing();
                }
            }
        }

        /// <summary>
        /// Ignored while DrawingPlacer is already placing something, so repeated clicks do not
        /// build extra drawings. The state switches to RoomEdit3D first when needed, then a fresh
        /// drawing object is built and handed to the placer.
        /// </summary>
        public void PickUpDrawing()
        {
            if (DrawingPlacer.Instance.placementMode == DrawingPlacer.PlacementMode.None)
            {
                //Switch to 3D state
                if (!StateManager.Instance.isCurrentState(VSBState.RoomEdit3D))
                {
                    StateManager.Instance.EnterStateTrigger(VSBState.RoomEdit3D);
                }

                DrawingObject newObject = SpecBuilder.Instance.BuildDrawing(drawing.DrawingID);
                
                DrawingPlacer.Instance.PickAndMoveNewDrawing(newObject.gameObject);
            }
        }

        public void UnsubscribePickUpDrawing()
        {
            UIManager.Instance.warningPopUp.OnWarningWindowContinue -= PickUpDrawing;
            UIManager.Instance.warningPopUp.OnWarningWindowClosed -= UnsubscribePickUpDrawing;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // Hovering selects this card through the parent UIMySpecManager found in Start.
            uiSpecDrawingPopulate.SelectTab(this);
        }

        /// <summary>
        /// Scans the current spec's drawings for this id and returns true at the first product that
        /// ProductUtils reports as lacking Unity data. It returns false when the drawing is not
        /// found or every product has data.
        /// </summary>
        private bool ProductMissingUnityData()
        {
            bool hasProductWithNoVsbData = false;

            Remote.Types.SpecResult.SpecDrawing[] drawings = SpecBuilder.Instance.currentSpec.drawings;
            Debug.Log(string.Format("Drawings length: {0}", drawings.Length));
            for (int i = 0; i < drawings.Length; i++)
            {
                if (drawings[i].id == Drawing.DrawingID)
                {
                    Debug.Log("Found the right drawing");
                    for (int j = 0; j < drawings[i].products.Length; j++)
                    {
                        if (ProductUtils.hasUnityData(drawings[i].products[j]) != true)
                        {
                            // A product has been found with No Unity Data
                            Debug.Log("Missing vsb data in a product");
                            hasProductWithNoVsbData = true;
                            break;
                        }
                    }

                    // our work is done
                    break;
                }
            }

            return hasProductWithNoVsbData;
        }

        public void NextPage()
        {
            // The page number is bounded only by UpdatePage disabling the arrows on the first and
            // last pages.
            currentPage++;
            UpdatePage();
        }

        public void PreviousPage()
        {
            currentPage--;
            UpdatePage();
        }

        /// <summary>
        /// The slot controllers are fetched once from the product container, inactive ones
        /// included. Each slot is then shown only when its index falls on the current page.
        /// </summary>
        public void UpdatePage()
        {
            SetNumberOfProductsToDisplay();

            if (specProductControllers == null || specProductControllers.Length == 0)
            {
                specProductControllers = panelContainerProduct.GetComponentsInChildren<UISpecProductController>(true);
            }

            // slotOne is the number of the page's first product, counting from 1. With five per
            // page, page 3 gives 15 - 4 = 11, so indices 10 to 14 are shown.
            int slotOne = ((currentPage * productsPerPage) - (productsPerPage - 1));

            for (int i = 0; i < specProductControllers.Length; i++)
            {
                // offPage is true for slots outside the page; with 4 per page, page 2 shows
                // indices 4 to 7.
                bool offPage = !(i >= (slotOne - 1) && i < ((slotOne + productsPerPage) - 1));
                // SetActive is called only for slots whose state has to change.
                if (specProductControllers[i].gameObject.activeSelf == offPage)
                {
                    specProductControllers[i].gameObject.SetActive(!offPage);
                }
            }

            // For example, with 12 products, five per page and page 3, 12 is not above 15. The
            // right arrow is disabled and the text reads 11 - 12 of 12 Products.
            if (drawing.specProduct.Count > (productsPerPage * currentPage))
            {
                RightArrow.interactable = true;
                productQuantity.text = string.Format("{0} - {1} of {2} Products", slotOne, (currentPage * productsPerPage), drawing.specProduct.Count);
            }
            else
            {
                RightArrow.interactable = false;
                productQuantity.text = string.Format("{0} - {1} of {2} Products", slotOne, drawing.specProduct.Count, drawing.specProduct.Count);
            }

            if (currentPage == 1)
            {
                LeftArrow.interactable = false;
            }
            else
            {
                LeftArrow.interactable = true;
            }
        }

        /// <summary>
        /// Returns null instead of the placeholder so that callers can tell a real category image
        /// from the fallback.
        /// </summary>
        public Sprite GetDrawingImage()
        {
            if (categoryImage.sprite == MissingImagePlaceholder)
            {
                return null;
            }
            else
            {
                return categoryImage.sprite;
            }
        }

        public void FlashCard()
        {
            // Sets the flash colour and restarts the fade from t = 0.
            flashImg.color = flashColor;
            t = 0;
            StartCoroutine(Fadeback());
        }

        private System.Collections.IEnumerator Fadeback()
        {
            // Lerp clamps t at 1, so the colour reaches normalColor exactly and the loop ends.
            // With fadeDuration 0.5 at 60 frames per second, the fade takes about 30 frames.
            while(flashImg.color != normalColor)
            {
                flashImg.color = Color.Lerp(flashColor, normalColor, t);
                yield return new WaitForEndOfFrame();
                t += Time.deltaTime / fadeDuration;
            }
        }
        
    }
}
