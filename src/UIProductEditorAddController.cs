using System.Linq;
using DORRATEC;
using TMPro;
using UnityEngine;
using VSBCommon.Remote.Types;

/// <summary>
/// A slot in the drawing editor's strip for a part the drawing misses, named after the part's
/// category (read from the filters that find it). A click searches the catalogue for what fits.
/// </summary>
public class UIProductEditorAddController : MonoBehaviour
{
    public TextMeshProUGUI categoryName;

    private MissingResponse missing;
    private long categoryId;

    public void Init(MissingResponse missing, UIProductEditorControllerManager manager)
    {
        this.missing = missing;
        categoryId = missing.filters.and.Select(f => (long?)f.SelectToken("category.eq")).FirstOrDefault(id => id != null) ?? -1;
        categoryName.text = UIManager.Instance.uiProductCatalogManager.CategoryBrowseManager.GetCategoryName(categoryId);
        name = categoryId.ToString();
    }

    public void OnClicked()
    {
        UIManager.Instance.uiProductCatalogManager.ProductSearch.ValidateDrawingSearch(DrawingEditorManager.Instance.CurrentDrawing, missing.filters, categoryName.text, categoryId);
    }
}
