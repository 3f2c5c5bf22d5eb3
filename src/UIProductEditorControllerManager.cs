/*
 * Keeps the View Drawing row of product editors and add icons in step with the drawing editor and
 * with drawing validation. Init rebuilds one editor per product of the current drawing, AddProduct
 * and RemoveProduct change that set one at a time, and each editor gets this manager so it can
 * report back. While enabled, each validation result clears the add icons and creates one per
 * missing entry.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using VSBCommon.Remote.Types;
using DORRATEC;

public class UIProductEditorControllerManager : MonoBehaviour
{
    /// <summary>
    /// Editors this manager created; Init, AddProduct and RemoveProduct keep it matching the editor
    /// objects in the container.
    /// </summary>
    private List<UIProductEditorController> controllers = new List<UIProductEditorController>();
    /// <summary>
    /// Icons from the latest validation. They share the container with the editors but are tracked
    /// apart, so clearing one list never touches the other.
    /// </summary>
    private List<UIProductEditorAddController> addIcons = new List<UIProductEditorAddController>();

    public GameObject productEditorAddPrefab;
    public GameObject productEditorPrefab;
    public HorizontalLayoutGroup productEditorsContainer;

    private void OnEnable()
    {
        // Pairing this with OnDisable means a disabled manager builds no icons.
        ProductSearch.Instance.OnDrawingValidate += UpdateValidatedControllers;
    }
    private void OnDisable()
    {
        ProductSearch.Instance.OnDrawingValidate -= UpdateValidatedControllers;
    }
    /// <summary>
    /// Populates the View Drawing screen with products contained in the current drawing of the drawing editor
    /// </summary>
    public void Init()
    {
        ProductResult[] products = DrawingEditorManager.Instance.CurrentDrawing.drawing.products;
        Debug.Log($"Populating with {products.Length} products");

        // Old editors are destroyed first, so calling Init twice leaves one editor per product and
        // not duplicates. Add icons are left in place.
        if(controllers != null && controllers.Count > 0)
        {
            for(int i = 0; i < controllers.Count; i++)
            {
                Destroy(controllers[i].gameObject);
            }
            controllers.Clear();
        }

        for(int i = 0; i < products.Length; i++)
        {
            var editorObject = Instantiate(productEditorPrefab, productEditorsContainer.transform);
            var controller = editorObject.GetComponent<UIProductEditorController>();
            controller.SetProduct(products[i], this);
            controllers.Add(controller);
        }
    }
    /// <summary>
    /// Adds an editor for a product to the scene
    /// </summary>
    /// <param name="product"></param>
    public void AddProduct(ProductResult product)
    {
        var editorObject = Instantiate(productEditorPrefab, productEditorsContainer.transform);
        var controller = editorObject.GetComponent<UIProductEditorController>();
        controller.SetProduct(product, this);
        controllers.Add(controller);
    }
    /// <summary>
    /// Destroys a single product from the scene and removes it from the controller list
    /// </summary>
    /// <param name="controller"></param>
    public async void RemoveProduct(UIProductEditorController controller)
    {
        // Taking it out of the list before destroying keeps ClickedAProductEditor from reaching
        // the removed editor.
        controllers.Remove(controller);
        Destroy(controller.gameObject);
    }
    /// <summary>
    /// Hides the options panel of every other editor and leaves the clicked one's panel as it is.
    /// </summary>
    public void ClickedAProductEditor(UIProductEditorController controller)
    {
        for(int i = 0; i < controllers.Count; i++)
        {
            if (controllers[i] != controller)
            {
                controllers[i].productOptions.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Clears all icons for possible products, then generates new ones based off of the validation response
    /// </summary>
    /// <param name="validateResponse"></param>
    public void UpdateValidatedControllers(string drawingID, DrawingSpecValidateResponse validateResponse)
    {
        RemoveAllAddIcons();
        // Old icons are already gone, so a null response, a null missing or failed array, or a
        // guest session ends with no icons. A response with three missing entries yields three
        // icons.
        if (validateResponse == null || validateResponse.missing == null || validateResponse.failed == null || DORRATEC.VsbApplication.IsGuest)
        {
            return;
        }
        else
        {
            for (int i = 0; i < validateResponse.missing.Length; i++)
            {
                var iconObject = Instantiate(productEditorAddPrefab, productEditorsContainer.transform);
                var controller = iconObject.GetComponent<UIProductEditorAddController>();
                controller.Init(validateResponse.missing[i], this);
                addIcons.Add(controller);
            }
        }
    }
    public void RemoveAllAddIcons()
    {
        for (int i = 0; i < addIcons.Count; i++)
        {
            Destroy(addIcons[i].gameObject);
        }
        addIcons.Clear();
    }
}
