using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VSBCommon.Remote.Types;

namespace DORRATEC
{
    /// <summary>
    /// The category browser: one button per product type of the catalogue, grouped under its
    /// category, that searches that product type. It also turns category names into ids and back.
    /// </summary>
    public class CategoryBrowseManager : MonoBehaviour
    {
        public Transform categoryContainer;
        /// <summary>
        /// A heading for each category: a text.
        /// </summary>
        public GameObject categoryTitlePrefab;
        /// <summary>
        /// A button for each product type, with a text and an image.
        /// </summary>
        public GameObject productTypeButtonPrefab;

        private CategoryResult[] categories;

        /// <summary>
        /// Loads the categories once, after login; a failed load is tried again on the next call.
        /// </summary>
        public async void Init()
        {
            if (categories != null) return;
            categories = await UIManager.Instance.remoteDataService.GetCategoriesAsync();
            if (categories == null) return;

            foreach (CategoryResult category in categories)
            {
                Instantiate(categoryTitlePrefab, categoryContainer).GetComponentInChildren<TextMeshProUGUI>().text = category.categoryType;
                List<Image> images = new List<Image>();
                foreach (CategoryResult.ProductType productType in category.productTypes)
                {
                    GameObject button = Instantiate(productTypeButtonPrefab, categoryContainer);
                    button.name = productType.name;
                    button.GetComponentInChildren<TextMeshProUGUI>().text = productType.name;
                    button.GetComponent<Button>().onClick.AddListener(() => UIManager.Instance.uiProductCatalogManager.ProductSearch.SearchCategory(productType.id, productType.name));
                    images.Add(button.GetComponentInChildren<Image>());
                }
                if (!UIManager.Instance.GetCategoryImages) continue;

                await UIManager.Instance.remoteDataService.DownloadCategoryImagesAsync(category);
                for (int i = 0; i < images.Count; i++)
                {
                    Texture2D image = UIManager.Instance.remoteDataService.GetCategoryImage(category.productTypes[i].id.ToString());
                    if (image != null)
                        images[i].sprite = Sprite.Create(image, new Rect(0, 0, image.width, image.height), new Vector2(0.5f, 0.5f), 100);
                }
            }
        }

        /// <summary>
        /// The ids of the product types whose name contains the text, ignoring case; empty when
        /// none does.
        /// </summary>
        public long[] GetCategoryID(string categoryName)
        {
            return ProductTypes().Where(t => t.name.IndexOf(categoryName, System.StringComparison.OrdinalIgnoreCase) >= 0).Select(t => t.id).ToArray();
        }

        /// <summary>
        /// Null for an unknown id.
        /// </summary>
        public string GetCategoryName(long categoryId)
        {
            return ProductTypes().FirstOrDefault(t => t.id == categoryId)?.name;
        }

        /// <summary>
        /// The category of the product type with only that product type in it, or null.
        /// </summary>
        public CategoryResult GetCategoryProductType(long categoryId)
        {
            CategoryResult category = categories?.FirstOrDefault(c => c.productTypes.Any(t => t.id == categoryId));
            if (category == null) return null;
            return new CategoryResult { categoryType = category.categoryType, divisionNumber = category.divisionNumber, subtier2_division_numbers = category.subtier2_division_numbers, productTypes = category.productTypes.Where(t => t.id == categoryId).ToArray() };
        }

        private IEnumerable<CategoryResult.ProductType> ProductTypes()
        {
            return (categories ?? new CategoryResult[0]).SelectMany(c => c.productTypes);
        }
    }
}
