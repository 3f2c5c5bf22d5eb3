// Stand-in for the host's part: the product catalogue as the scene lays it out. The catalogue shows
// in the room editor and the drawing editor: the search bar with its breadcrumbs, the category
// browser, the results (cards, pages, loading screen), the search exception card and the right
// panel (the product's options and features tabs, with the filters behind them); plus the product
// detail card of UIManager.
using System;
using System.Collections.Generic;
using DORRATEC;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static VSBState;

namespace Player
{
    public sealed partial class Scene
    {
        const int CatalogCards = 4;

        static void AreaCatalog()
        {
            Screens.Add(("UIProductCatalogManager", Show.Fade, new[] { RoomEdit3D, RoomEdit2D, DrawingEditor }, null));
            Wire<UIProductCatalogManager>((s, c) =>
            {
                // The cards and the loading screen are in the results panel; the filters share the
                // right panel with the product.
                c.productSearchResultContainer.transform.SetParent(c.SearchResultsController.transform, false);
                c.ProductSearchLoadingController.transform.SetParent(c.SearchResultsController.transform, false);
                c.ProductSearchLoadingController.gameObject.SetActive(false);
                s.CatalogButton(c.ProductSearchLoadingController.gameObject, "CancelButton", c.ProductSearch, nameof(UIProductSearch.ForceEndSearch));
                c.SearchFilterOptions.transform.SetParent(c.productSearchResultDisplay.transform, false);
                GameObject reporter = s.Child(c.gameObject, "SearchExceptionReporter");
                foreach (Component part in new Component[] { c.SearchIconDisplay, c.SearchExceptionReporterTitle, c.SearchExceptionReporterDetails })
                    part.transform.SetParent(reporter.transform, false);
                c.FiltersButton.onClick.AddPersistentListener(c.ProductSearch, nameof(UIProductSearch.ToggleSearchFilterPannel));
                c.FiltersButton.gameObject.SetActive(false);
                for (int i = 0; i < CatalogCards; i++)
                {
                    GameObject card = s.Child(c.productSearchResultContainer, "Card" + i);
                    s.Add<UITooltipController>(card);
                    card.AddComponent<Button>().onClick.AddPersistentListener(s.Add<UISearchResultCard>(card), nameof(UISearchResultCard.OnCardClicked));
                }
                Listen(c.CategoryBrowseManager.gameObject, new[] { RoomEdit3D, RoomEdit2D, DrawingEditor }, c.CategoryBrowseManager, nameof(CategoryBrowseManager.Init), null);
                c.CategoryBrowseManager.transform.SetAsLastSibling();
            });
            Wire<UIProductSearch>((s, p) =>
            {
                p.gameObject.AddComponent<LayoutElement>();
                foreach (string status in new[] { "missingcategory", "nocategory", "nonet", "complete" })
                    p.statusSprites.Add(new UIProductSearch.SpriteStatus { status = status, icon = CatalogSprite(status) });
                p.primarySearchFilter.transform.SetParent(p.searchFiltersLayoutGroup.transform, false);
                var breadcrumb = (UISearchFilter)s.CatalogPrefab(p, "SearchFilter", typeof(UISearchFilter));
                s.CatalogButton(breadcrumb.gameObject, "RemoveButton", breadcrumb, nameof(UISearchFilter.RemoveFilter));
                p.searchFilterPrefab = breadcrumb.gameObject;
                p.inpfSearchBarContents.onEndEdit.AddPersistentListener(p, nameof(UIProductSearch.SearchBarInputChanged));
                p.tmpSearchTypeDropdown.AddOptions(new List<string> { "Product", "Series", "Category" });
                p.tmpSearchTypeDropdown.onValueChanged.AddPersistentListener(p, nameof(UIProductSearch.SearchTypeChanged));
                // Beside the bar: the category browser, and the refresh of the category searched.
                s.CatalogButton(p.gameObject, "CategoriesButton", p, nameof(UIProductSearch.DisplayCategoryBrowser));
                s.CatalogButton(p.gameObject, "RefreshButton", p, nameof(UIProductSearch.RefreshCategorySearch));
            });
            Wire<UISearchResultsController>((s, r) =>
            {
                foreach (var (button, method) in new[] { (r.BtnFirstPage, "FirstPage"), (r.BtnPreviousPage, "PreviousPage"), (r.BtnNextPage, "NextPage"), (r.BtnFinalPage, "FinalPage") })
                    button.onClick.AddPersistentListener(r, method);
            });
            Wire<UIFilterOption>((s, o) =>
            {
                // Each value is a toggle with its label, cloned from the first; the toggle names
                // itself to SetFilter.
                o.firstFilterLabel.transform.SetParent(o.firstFilter.transform, false);
                o.firstFilter.onValueChanged.AddPersistentListener(o, nameof(UIFilterOption.SetFilter), o.firstFilter);
            });
            Wire<UIFilterOptionManager>((s, m) =>
            {
                m.attributeFilter.gameObject.SetActive(false);
                s.CatalogButton(m.gameObject, "ResetButton", m, nameof(UIFilterOptionManager.ResetFiltersToDefault));
            });
            Wire<CategoryBrowseManager>((s, b) =>
            {
                b.categoryTitlePrefab = s.CatalogPrefab(b, "CategoryTitle", typeof(TextMeshProUGUI)).gameObject;
                var button = s.CatalogPrefab(b, "ProductType", typeof(Button));
                s.Child(button.gameObject, "Name").AddComponent<TextMeshProUGUI>();
                s.Child(button.gameObject, "Image").AddComponent<Image>();
                b.productTypeButtonPrefab = button.gameObject;
            });
            Wire<UIRightProductResultDisplay>((s, d) =>
            {
                // The panel shows through its own group; it starts closed.
                UnityEngine.Object.DestroyImmediate(d.canvasGroup.gameObject);
                d.canvasGroup = d.gameObject.AddComponent<CanvasGroup>();
                d.canvasGroup.alpha = 0f;
                d.canvasGroup.interactable = d.canvasGroup.blocksRaycasts = false;
                d.CloseButton.gameObject.AddComponent<Button>().onClick.AddPersistentListener(d, nameof(UIRightProductResultDisplay.CloseWindow));
                var tabs = d.optionsTab.uiTabsSearchResultManager;
                UnityEngine.Object.DestroyImmediate(d.featuresTab.uiTabsSearchResultManager.gameObject);
                d.featuresTab.uiTabsSearchResultManager = tabs;
                var pairs = new[] { (d.optionsTab, "Options", d.productSeriesOptions.transform), (d.featuresTab, "Features", d.productDetailManager.transform) };
                foreach (var (tab, name, panel) in pairs)
                {
                    tab.tabInfo.tabName.text = name;
                    tab.tabInfo.tabPannel = panel;
                    tab.tabInfo.btn.onClick.AddPersistentListener(tab, nameof(UiTabsSeriesAttributeController.TabClicked));
                }
                tabs.activeBars = Array.ConvertAll(pairs, p => p.Item1.tabInfo.activeBar);
                tabs.TabNames = Array.ConvertAll(pairs, p => p.Item1.tabInfo.tabName);
                tabs.buttons = Array.ConvertAll(pairs, p => p.Item1.tabInfo.btn);
                d.optionsPrompt.gameObject.SetActive(false);
                d.warningPnl.SetActive(false);
            });
            Wire<UISearchResultOptionsManager>((s, o) =>
            {
                o.attributeNamePrefab = s.CatalogPrefab(o, "AttributeName", typeof(TextMeshProUGUI)).gameObject;
                o.attributeTogglePrefab = s.CatalogPrefab(o, "AttributeToggle", typeof(UIAttributeToggle)).gameObject;
                o.loadingPanel.SetActive(false);
            });
            Wire<UIProductDetailManager>((s, m) =>
            {
                // The card of UIManager starts hidden; the right panel's features show with it.
                UnityEngine.Object.DestroyImmediate(m.canvasGroup.gameObject);
                m.canvasGroup = m.gameObject.AddComponent<CanvasGroup>();
                if (m.GetComponentInParent<UIManager>(true) != null) m.ShowCard(false);
                foreach (Transform column in new[] { m.containerColumn1, m.containerColumn2 })
                {
                    column.SetParent(m.HLGroup.transform, false);
                    column.gameObject.AddComponent<VerticalLayoutGroup>();
                }
                m.ui_prefab_ProductData = s.CatalogPrefab(m, "ProductData", typeof(UIProductDataController)).gameObject;
                m.fadeImg.Add(s.Child(m.gameObject, "Overlay").AddComponent<Image>());
                m.downloadRevitFileButton.AddComponent<Button>().onClick.AddPersistentListener(m, nameof(UIProductDetailManager.OnDownloadRevitFileButtonPressed));
                m.downloadSpecSheetButton.AddComponent<Button>().onClick.AddPersistentListener(m, nameof(UIProductDetailManager.OnDownloadSpecSheetButtonPressed));
                s.CatalogButton(m.gameObject, "CopyButton", m, nameof(UIProductDetailManager.OnCopyButtonPressed));
            });
            // The drawing editor's product strip shows in the drawing editor only.
            Wire<DrawingEditorManager>((s, m) => m.productEditorsUI.gameObject.SetActive(false));
        }

        /// <summary>A prefab carrying the type under the owner's inactive "Prefabs" holder, filled.</summary>
        Component CatalogPrefab(Component owner, string name, Type type)
        {
            Transform holder = owner.transform.Find("Prefabs") ?? Child(owner.gameObject, "Prefabs").transform;
            holder.gameObject.SetActive(false);
            GameObject prefab = Child(holder.gameObject, name);
            Component component = prefab.GetComponent(type) ?? prefab.AddComponent(type);
            if (type.Assembly == program) Make(component, 1);
            return component;
        }

        /// <summary>A child button that calls target.method.</summary>
        void CatalogButton(GameObject parent, string name, UnityEngine.Object target, string method) =>
            Child(parent, name).AddComponent<Button>().onClick.AddPersistentListener(target, method);

        static Sprite CatalogSprite(string name)
        {
            var sprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }
    }
}
