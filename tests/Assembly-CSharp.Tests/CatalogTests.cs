/*
 * Drives the product catalogue end to end in the loaded scene through xUnit facts, using scripted
 * scene commands ("click", "type", "call", "wait") and the fake API `Store` behind it. Most facts
 * first call `Open`, which logs in and enters the room editor so the catalogue has its categories.
 * After that they search, browse, filter, page, open the product panel, copy or download, and
 * assert on labels, cards and which panel is in front. Some facts edit `Store` data or the static
 * `RequestQueries.Location` before or during a search. `Dispose` clears that location again so the
 * next fact starts without it.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using DORRATEC;
using DORRATEC.NetworkService;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using VSBCommon.Remote.Types;
using Xunit;

namespace AssemblyCSharp.Tests
{
    /// <summary>The product catalogue: searches, categories, filters, pages and the product panel, in the player's scene.</summary>
    public class CatalogTests : SceneTest
    {
        /// <summary>
        /// Scene paths are built from these prefixes. `Options` ends with a slash so that a child
        /// name such as "finish:Brushed/toggle" can be appended straight after it.
        /// </summary>
        const string Bar = "UIProductCatalogManager/ProductSearch/inpfSearchBarContents";
        const string Panel = "UIProductCatalogManager/productSearchResultDisplay";
        const string Options = Panel + "/productSeriesOptions/optionsContainer/";
        const string Detail = Panel + "/productDetailManager";
        const string Pages = "UIProductCatalogManager/SearchResultsController/";
        const string Card0 = Pages + "productSearchResultContainer/Card0";
        /// <summary>
        /// Each country record pairs an id with its display name. The queries send the id, and the
        /// price currency follows whichever record is current.
        /// </summary>
        static readonly LocationData Canada = new LocationData { country = new LocationData.LocationInfo { id = 6251999, value = "Canada" } };
        static readonly LocationData UnitedStates = new LocationData { country = new LocationData.LocationInfo { id = 6252001, value = "United States" } };

        /// <summary>
        /// This is read through the UI manager on every use, so it always gives the catalogue of
        /// the scene that is loaded at the time.
        /// </summary>
        static UIProductCatalogManager Catalog => UIManager.Instance.uiProductCatalogManager;

        /// <summary>Logs in and opens the room editor, where the catalogue shows and loads its categories.</summary>
        void Open()
        {
            // `Open` must be the first call in a fact that needs the catalogue, because the login
            // and the state change both depend on the scene that `Start` brings up.
            Start();
            // `Run` waits for the login task to finish, and the test requires a result of 0 before
            // it enters the editor.
            Assert.Equal(0, Run(() => RemoteDataService.Instance.Login("demo@example.com", "Demo1234!")));
            // The 0.6 second wait gives the catalogue time to load its categories before the first
            // assertion.
            Do("call StateManager.EnterStateTrigger RoomEdit3D\nwait 0.6");
        }

        /// <summary>
        /// The first command selects the search type and the second types into the bar. In these
        /// facts, 0 searches products by number, 1 searches series by name and 2 searches
        /// categories.
        /// </summary>
        void Search(int type, string text) => Do($"call UIProductCatalogManager/ProductSearch.SearchTypeChanged {type}\ntype {Bar} {text}");

        /// <summary>
        /// Reads a text label first and falls back to the input field at that path when no label is
        /// there.
        /// </summary>
        string Text(string path) => Scene.Find(path).GetComponent<TMP_Text>()?.text ?? Get<TMP_InputField>(path).text;

        /// <summary>
        /// Returns card names in hierarchy order. Only active cards count, so a fact sees just the
        /// current page.
        /// </summary>
        static string[] Cards() => Catalog.productSearchResultContainer.GetComponentsInChildren<UISearchResultCard>().Select(c => c.txtName.text).ToArray();

        /// <summary>
        /// Returns every active label under the component, in hierarchy order. A filter group
        /// therefore reads as its heading followed by its values.
        /// </summary>
        static string[] Labels(Component under) => under.GetComponentsInChildren<TMP_Text>().Select(t => t.text).ToArray();

        /// <summary>
        /// Returns the name of the parent's last child. In Unity UI the last sibling draws on top,
        /// so that child is the panel in front.
        /// </summary>
        static string Front(Component panel) => panel.transform.parent.GetChild(panel.transform.parent.childCount - 1).name;

        /// <summary>The value toggle of the first filter group with that heading.</summary>
        static Toggle Filter(string group, string value) => Catalog.SearchFilterOptions.GetComponentsInChildren<UIFilterOption>().First(o => o.FilterTypeDisplay.text == group)
            .GetComponentsInChildren<Toggle>().First(t => t.GetComponentInChildren<TMP_Text>().text == value);

        /// <summary>
        /// `Location` is static. Without this reset, a country set by one fact would be sent with
        /// the queries of the next.
        /// </summary>
        public override void Dispose()
        {
            RequestQueries.Location = null;
            base.Dispose();
        }

        /// <summary>Clicks the toggle; it answers only while the filters panel is open.</summary>
        void Flip(Toggle toggle)
        {
            // This calls the toggle's pointer handler directly instead of going through the scene
            // "click" command. The toggle then acts only if it is interactable, which is why it
            // has no effect while the filters panel is closed.
            toggle.OnPointerClick(new PointerEventData(EventSystem.current));
            // The zero wait lets the scene process the toggle and the refined search before the
            // next assertion runs.
            Do("wait 0");
        }

        /// <summary>
        /// Covers a name search with results, one with no match, one that hits a network error, and
        /// a blank search.
        /// </summary>
        [Fact]
        public void TextSearchShowsTheLoadingScreenThenCardsCountFiltersAndBreadcrumbsOrTheEmptyOrFailureCard()
        {
            Open();
            string loading = null;
            // This runs when a search is queued and captures the loading screen's state and
            // message at that moment, before the results replace it.
            ProductSearch.Instance.OnNewSearchQued += (value, type, filters) =>
                loading = Catalog.ProductSearchLoadingController.gameObject.activeSelf + " " + Text(Pages + "ProductSearchLoadingController/TMPlog");

            Search(1, "a");
            Assert.Equal("True Searching for series that contain \"a\"\nWe thank you for your patience", loading);
            Assert.False(Catalog.ProductSearchLoadingController.gameObject.activeSelf);
            // Six series match but only four cards show, because a page holds four results.
            Assert.Equal(new[] { "Stainless Partition S100", "Aluminium Pilaster AP10", "Partition Door D300", "Grab Bar GB36" }, Cards());
            Assert.All(Catalog.productSearchResultContainer.GetComponentsInChildren<UISearchResultCard>(), c => Assert.Equal(256, c.ProductImage.sprite.texture.width));
            // The count shows the full total of 6, not the 4 cards on the page.
            Assert.Equal("6 Products Available", Catalog.ProductSearch.tmpSearchCount.text);
            // The breadcrumbs show the typed text together with the visuals filter that every
            // search starts with.
            Assert.Equal(new[] { "Series Name \uF054 a", "Has Visuals \uF054 Show only options with visuals" }, Labels(Catalog.ProductSearch.searchFiltersLayoutGroup));
            Assert.Equal(new[] { "Manufacturer", "Dorratec", "Aquafix" }, Labels(Catalog.SearchFilterOptions.brandFilter));
            Assert.True(Catalog.FiltersButton.gameObject.activeSelf);

            Search(1, "zzz");
            // With no match, the exception reporter moves in front of the results.
            Assert.Equal("SearchExceptionReporter", Front(Catalog.SearchResultsController));
            Assert.Equal("We can't seem to find any Series that match your search for \"zzz\"", Catalog.SearchExceptionReporterDetails.text);
            Assert.Equal("missingcategory", Catalog.SearchIconDisplay.sprite.name);
            Assert.Equal("No Products Available", Catalog.ProductSearch.tmpSearchCount.text);

            // Pointing the API at an endpoint that gives a network error makes this search fail.
            // The real base address is put back straight after the search.
            Environment.SetEnvironmentVariable("API_BASE_URL", "http://127.0.0.1:9");
            Search(0, "S100");
            Environment.SetEnvironmentVariable("API_BASE_URL", BaseUrl);
            Assert.StartsWith("There was a network error searching for \"S100\"", Catalog.SearchExceptionReporterDetails.text);
            Assert.Equal("nonet", Catalog.SearchIconDisplay.sprite.name);

            // Resetting `loading` first means a null result afterwards shows that a blank search
            // was never queued.
            loading = null;
            Search(0, "   ");
            Assert.Null(loading);
        }

        [Fact]
        public void CategoryBrowseSearchesTheCategorysSeriesAndLoadsItsFilters()
        {
            // Two product types with one image: each shows it.
            Store.Categories["productCategories"][0]["productTypes"][1]["png"] = "img-cat-101";
            // The store edit above has to happen before `Open`, because categories load during
            // `Open`.
            Open();
            Assert.Equal("CategoryBrowseManager", Front(Catalog.CategoryBrowseManager));
            Assert.NotNull(Scene.Find("UIProductCatalogManager/CategoryBrowseManager/categoryContainer/Pilasters").GetComponentInChildren<Image>().sprite);
            // The category name contains a space, so the path is quoted for the click command.
            Do("click \"UIProductCatalogManager/CategoryBrowseManager/categoryContainer/Toilet Partitions\"");

            // Only one series shows because the visuals filter is on by default.
            Assert.Equal(new[] { "Stainless Partition S100" }, Cards());
            Assert.Equal("Product Category \uF054 Toilet Partitions", Catalog.ProductSearch.primarySearchFilter.filter.text);
            Assert.Equal("1 Products Available", Catalog.ProductSearch.tmpSearchCount.text);
            var groups = Catalog.SearchFilterOptions.GetComponentsInChildren<UIFilterOption>().Select(o => o.FilterTypeDisplay.text).ToArray();
            // The filter groups are loaded for the clicked category. Their order is the order in
            // which they appear here.
            Assert.Equal(new[] { "Has Visuals", "Manufacturer", "Material", "Finish" }, groups);
            Assert.Equal(new[] { "Finish", "Satin", "Brushed", "Grey", "White" }, Labels(Filter("Finish", "Satin").GetComponentInParent<UIFilterOption>()));

            // Typed, a name can match several categories: the first one is searched, with its
            // filters.
            Search(2, "partition");
            // "partition" matches more than one category, and the first match becomes the searched
            // category.
            Assert.Equal("Toilet Partitions", Catalog.ProductSearch.LastSearchedCategory);
            // The count of four groups shows that the first category's filters were loaded again.
            Assert.Equal(4, Catalog.SearchFilterOptions.GetComponentsInChildren<UIFilterOption>().Length);
            Search(2, "grab");
            Assert.Equal(new[] { "Grab Bar GB36" }, Cards());

            // When no category matches, the reporter uses category wording and its own icon.
            Search(2, "chairs");
            Assert.Equal("We can't seem to find any categories that match your search for \"chairs\"", Catalog.SearchExceptionReporterDetails.text);
            Assert.Equal("nocategory", Catalog.SearchIconDisplay.sprite.name);

            // The Categories button brings browsing back to the front. It also clears the count
            // and hides the filters button.
            Do("click UIProductCatalogManager/ProductSearch/CategoriesButton");
            Assert.Equal("CategoryBrowseManager", Front(Catalog.CategoryBrowseManager));
            Assert.Equal("", Catalog.ProductSearch.tmpSearchCount.text);
            Assert.False(Catalog.FiltersButton.gameObject.activeSelf);
        }

        /// <summary>
        /// Covers two kinds of filter. Toggling one that refines the query runs a new search, while
        /// the manufacturer filter only trims the results already shown.
        /// </summary>
        [Fact]
        public void FiltersRefineTheSearchWhileBrandsFilterTheResultsHere()
        {
            Open();
            Do("click \"UIProductCatalogManager/CategoryBrowseManager/categoryContainer/Toilet Partitions\"");
            // This runs while the filters panel is still closed, so the toggle does nothing and
            // the single card remains.
            Flip(Filter("Has Visuals", "Show only options with visuals"));
            Assert.Single(Cards());

            // Clicking the filters button opens the panel, which makes the toggles respond.
            Do("click UIProductCatalogManager/FiltersButton");
            Assert.Equal(1f, Catalog.productSearchResultDisplay.canvasGroup.alpha);
            Assert.Equal("SearchFilterOptions", Front(Catalog.SearchFilterOptions));
            // Turning visuals off widens the search to both series, and its breadcrumb goes away.
            Flip(Filter("Has Visuals", "Show only options with visuals"));
            Assert.Equal(new[] { "Stainless Partition S100", "Phenolic Partition P200" }, Cards());
            Assert.Equal(new[] { "Product Category \uF054 Toilet Partitions" }, Labels(Catalog.ProductSearch.searchFiltersLayoutGroup));

            // A Finish value goes into the query and is listed as the second breadcrumb.
            Flip(Filter("Finish", "Grey"));
            Assert.Equal(new[] { "Phenolic Partition P200" }, Cards());
            Assert.Equal("Finish \uF054 Grey", Labels(Catalog.ProductSearch.searchFiltersLayoutGroup)[1]);
            // Toggling Grey a second time removes that filter again.
            Flip(Filter("Finish", "Grey"));

            // The manufacturer filter trims the current results locally, so the count reads 1 of 2
            // instead of giving a new total.
            Flip(Filter("Manufacturer", "Northline"));
            Assert.Equal(new[] { "Phenolic Partition P200" }, Cards());
            Assert.Equal("Showing 1/2 Products Available", Catalog.ProductSearch.tmpSearchCount.text);
            Assert.True(Filter("Manufacturer", "Northline").isOn);

            // The breadcrumb's remove button drops its filter.
            Do("click UIProductCatalogManager/ProductSearch/searchFiltersLayoutGroup/SearchFilter(Clone)/RemoveButton");
            // Removing the breadcrumb restores both cards and also clears the matching toggle.
            Assert.Equal(2, Cards().Length);
            Assert.False(Filter("Manufacturer", "Northline").isOn);

            // Reset goes back to the default visuals-only search, which shows one card.
            Do($"click {Panel}/SearchFilterOptions/ResetButton");
            Assert.Equal(new[] { "Stainless Partition S100" }, Cards());
            Assert.True(Filter("Has Visuals", "Show only options with visuals").isOn);

            // A second click on the filters button closes the panel.
            Do("click UIProductCatalogManager/FiltersButton");
            Assert.Equal(0f, Catalog.productSearchResultDisplay.canvasGroup.alpha);
        }

        /// <summary>
        /// Six results at four per page give two pages, labelled "1-4 of 6" and "5-6 of 6".
        /// </summary>
        [Fact]
        public void PagesStepThroughTheResultsWithinTheirBounds()
        {
            Open();
            Search(1, "a");
            Assert.Equal("1-4 of 6", Text(Pages + "pageDisplay"));
            // On the first page the previous button is disabled.
            Assert.False(Get<Button>(Pages + "BtnPreviousPage").interactable);

            Do($"click {Pages}BtnNextPage");
            Assert.Equal("5-6 of 6", Text(Pages + "pageDisplay"));
            Assert.Equal(new[] { "Wall Lavatory L40", "Sensor Faucet F9" }, Cards());
            // On the last page the next button is disabled.
            Assert.False(Get<Button>(Pages + "BtnNextPage").interactable);
            // The next button is clicked while disabled, so it does nothing. The previous button
            // then returns to page one.
            Do($"click {Pages}BtnNextPage\nclick {Pages}BtnPreviousPage");
            Assert.Equal("1-4 of 6", Text(Pages + "pageDisplay"));
            Do($"click {Pages}BtnFinalPage");
            Assert.Equal("5-6 of 6", Text(Pages + "pageDisplay"));
            Do($"click {Pages}BtnFirstPage");
            Assert.Equal(4, Cards().Length);

            // Past the last page the first one shows.
            Do("call UIProductCatalogManager/SearchResultsController.PopulateContainers 2");
            // Calling `PopulateContainers` directly skips the button bounds, so this tests how the
            // controller handles an out-of-range page number.
            Assert.Equal("1-4 of 6", Text(Pages + "pageDisplay"));
        }

        [Fact]
        public void CardOpensTheProductWithItsOptionsPriceFeaturesAndCountries()
        {
            // Gives the first series an attribute for the second features column, removes product
            // 5003 from the store and selects Canada so prices show in CAD.
            var s100 = Store.Series.OfType<JsonObject>().First(s => (long)s["id"] == 1001);
            s100["attributes"]["warranty"] = JsonNode.Parse("{\"key\":\"warranty\",\"name\":\"Warranty\",\"isAttribute\":true,\"values\":[{\"description\":\"10 years\",\"value\":\"10\"}]}");
            Store.Products.Remove(Store.Products.First(p => (long)p["id"] == 5003));
            RequestQueries.Location = Canada;
            Open();
            Search(1, "a");
            Do($"click {Card0}");

            // Opening a card shows the panel. Add to drawing stays disabled, and the options
            // prompt stays visible, until every option has a value.
            Assert.Equal(1f, Catalog.productSearchResultDisplay.canvasGroup.alpha);
            Assert.True(Catalog.productSearchResultDisplay.optionsPrompt.gameObject.activeSelf);
            Assert.False(Catalog.productSearchResultDisplay.AddToDrawing.interactable);
            // The features tab is selected when the panel opens.
            Assert.True(Scene.Find(Panel + "/featuresTab/activeBar").activeSelf);
            // Each option group lists its heading followed by its values.
            Assert.Equal(new[] { "Finish", "Satin", "Brushed", "Height (in)", "58", "72" }, Labels(Catalog.productSearchResultDisplay.productSeriesOptions));
            // The first product in option order is shown at first, in this case Satin with 58.
            Assert.Equal("S100-SAT-58", Text(Detail + "/productNumber"));
            Assert.Equal("Price : 1550.00 CAD", Text(Detail + "/priceForProduct"));
            // Attributes are split across two columns: Material goes in the first and the added
            // Warranty in the second.
            Assert.Equal(new[] { "Material", "Stainless Steel" }, Labels(Scene.Find(Detail + "/HLGroup/containerColumn1").transform));
            Assert.Equal(new[] { "Warranty", "10 years" }, Labels(Scene.Find(Detail + "/HLGroup/containerColumn2").transform));
            // Neither flag panel shows for this series.
            Assert.False(Catalog.productSearchResultDisplay.canadaFlagPanel.activeSelf || Catalog.productSearchResultDisplay.unitedStatesFlagPanel.activeSelf);

            // Brushed comes in 72 only: the match greys 58 out and shows that product.
            Do($"click {Options}finish:Brushed/toggle");
            // Once Brushed is chosen, no product is left for 58, so that toggle becomes
            // non-interactable.
            Assert.False(Get<Toggle>(Options + "height:58/toggle").interactable);
            Assert.Equal("S100-BRU-72", Text(Detail + "/productNumber"));
            Assert.Equal("Price : 1595.00 CAD", Text(Detail + "/priceForProduct"));
            // Choosing the height completes the options. This hides the prompt and enables Add to
            // drawing.
            Do($"click {Options}height:72/toggle");
            Assert.False(Catalog.productSearchResultDisplay.optionsPrompt.gameObject.activeSelf);
            Assert.True(Catalog.productSearchResultDisplay.AddToDrawing.interactable);

            // The country is changed with the panel still open. The next option click reprices the
            // product in USD.
            RequestQueries.Location = UnitedStates;
            Do($"click {Options}finish:Satin/toggle");
            Assert.Equal("S100-SAT-72", Text(Detail + "/productNumber"));
            Assert.Equal("Price : 1215.00 USD", Text(Detail + "/priceForProduct"));

            // Switching tabs moves the active bar to the options tab and brings the options in
            // front.
            Do($"click {Panel}/optionsTab/btn");
            Assert.True(Scene.Find(Panel + "/optionsTab/activeBar").activeSelf);
            Assert.False(Scene.Find(Panel + "/featuresTab/activeBar").activeSelf);
            Assert.Equal("productSeriesOptions", Front(Catalog.productSearchResultDisplay.productSeriesOptions));
            Do($"click {Panel}/CloseButton");
            Assert.Equal(0f, Catalog.productSearchResultDisplay.canvasGroup.alpha);

            // Listed as unavailable in the United States: only that flag shows.
            RequestQueries.Location = Canada;
            // Canada stays selected, so only the United States flag shows for this series. With a
            // single product, no option prompt appears either.
            Search(1, "towel");
            Do($"click {Card0}");
            Assert.False(Catalog.productSearchResultDisplay.canadaFlagPanel.activeSelf);
            Assert.True(Catalog.productSearchResultDisplay.unitedStatesFlagPanel.activeSelf);
            Assert.False(Catalog.productSearchResultDisplay.optionsPrompt.gameObject.activeSelf);

            // A series none of whose products is sold here shows its own details.
            foreach (var product in Store.Products.OfType<JsonObject>().Where(p => (long)p["series"] == 1008))
                product["unavailability"] = JsonNode.Parse("{\"default\":{\"country\":[{\"id\":6251999}]}}");
            // Every product in series 1008 is now marked unavailable in Canada. The panel falls
            // back to the series: it shows the series title and price, with "--" in place of a
            // product number.
            Search(1, "L40");
            Do($"click {Card0}");
            Assert.Equal("Wall Lavatory L40", Text(Detail + "/productTitle"));
            Assert.Equal("--", Text(Detail + "/productNumber"));
            Assert.Equal("Price : 400.00 CAD", Text(Detail + "/priceForProduct"));
        }

        /// <summary>
        /// Covers two cases: a copy taken after the series fetch failed, and a copy with a product
        /// shown.
        /// </summary>
        [Fact]
        public void CopyPutsTheProductsDetailsOnTheClipboard()
        {
            RequestQueries.Location = Canada;
            Open();
            // No product shown yet (its series could not be fetched): the copy holds no features.
            Search(0, "S100");
            // The card is opened while the API endpoint gives a network error, so its series is
            // never fetched.
            Environment.SetEnvironmentVariable("API_BASE_URL", "http://127.0.0.1:9");
            Do($"click {Card0}");
            Environment.SetEnvironmentVariable("API_BASE_URL", BaseUrl);
            // The copy still works without a shown product and throws nothing.
            Assert.Equal("", Exceptions($"click {Detail}/CopyButton"));
            // The copied text still ends with the features heading, with nothing listed under it.
            Assert.EndsWith("\n\nFeatures\n\n", GUIUtility.systemCopyBuffer);

            Search(1, "S100");
            Do($"click {Card0}\nclick {Detail}/CopyButton");
            // The copied text lists the title with its chosen options, the product number, the
            // manufacturer and the price, followed by the features heading. Each feature name and
            // value comes after it, with a blank line after each feature.
            Assert.Equal("Stainless Partition S100 Satin, 58\nS100-SAT-58\nDorratec\nPrice : 1550.00 CAD\n\nFeatures\n\nMaterial\nStainless Steel\n\n", GUIUtility.systemCopyBuffer);
        }

        [Fact]
        public void DownloadsSaveTheRevitFileAndSpecSheetUnderTheDataFolder()
        {
            Open();
            Search(1, "S100");
            // The short wait lets both downloads finish writing before the files are read.
            string exceptions = Exceptions($"click {Card0}\nclick {Detail}/downloadRevitFileButton\nclick {Detail}/downloadSpecSheetButton\nwait 0.1");
            // Each file is named after the product number and saved in its own subfolder of
            // `DataFolder`.
            Assert.NotEmpty(File.ReadAllBytes(Path.Combine(DataFolder, "Revit", "S100-SAT-58.rfa")));
            Assert.NotEmpty(File.ReadAllBytes(Path.Combine(DataFolder, "Spec Sheets", "S100-SAT-58.pdf")));
            // Then explorer.exe shows each file.
            Assert.Equal("", exceptions);

            // A file the API does not have leaves nothing behind.
            Store.Files.Remove(Store.Files.First(f => (string)f["id"] == "rvt-s1003"));
            Search(1, "AP10");
            Do($"click {Card0}\nclick {Detail}/downloadRevitFileButton\nwait 0.1");
            // A download that fails leaves no empty file behind.
            Assert.False(File.Exists(Path.Combine(DataFolder, "Revit", "AP10-SAT.rfa")));
        }

        [Fact]
        public void OfflineProductShowsOnTheDetailCardWithItsPictureAndFeatures()
        {
            Open();
            // Fetches a real product by its number, so the offline prefab holds the same data the
            // API gives.
            ProductResult product = Run(() => RemoteDataService.Instance.SearchProductsAsync(RequestQueries.ProductSearchByProductNumber("S100-SAT-58"), default))[0];
            // The prefab carries the product data and the picture that an offline tile shows.
            var prefab = new GameObject("OfflineS100");
            prefab.AddComponent<ProductObject>().product = product;
            Sprite picture = Sprite.Create(new Texture2D(8, 8), new Rect(0, 0, 8, 8), new Vector2(0.5f, 0.5f));
            prefab.AddComponent<UIOfflineProductImage>().OfflineImage = picture;
            var tile = new GameObject("Tile").AddComponent<UIProductDataController>();
            tile.linkedPrefab = prefab;

            // Selecting an offline tile fills the shared detail card straight from the prefab,
            // with no search involved.
            tile.OfflineProductSelected();
            Do("wait 0");
            UIProductDetailManager card = UIManager.Instance.productDetailCard;
            Assert.Equal(1f, card.canvasGroup.alpha);
            Assert.Equal("Stainless Partition S100 Satin, 58", card.productTitle.text);
            Assert.Same(picture, card.imgIcon.sprite);
            // The detail card splits features differently from the catalogue panel: material and
            // height go in the first column and finish in the second.
            Assert.Equal(new[] { "Material", "Stainless Steel", "Height (in)", "58" }, Labels(card.containerColumn1));
            Assert.Equal(new[] { "Finish", "Satin" }, Labels(card.containerColumn2));
            // The download button is hidden for an offline product.
            Assert.False(card.downloadRevitFileButton.activeSelf);

            // A prefab without product data closes the card.
            tile.linkedPrefab = new GameObject("Empty");
            // A prefab with no product component closes the card instead.
            tile.OfflineProductSelected();
            Assert.Equal(0f, card.canvasGroup.alpha);
        }

        [Fact]
        public void CancelEndsTheSearchRunningAndDropsItsAnswer()
        {
            Open();
            // The search type is set by command, but the text is passed in directly, with no wait
            // after it, so the search is still running when the next check runs.
            Do("call UIProductCatalogManager/ProductSearch.SearchTypeChanged 1");
            Catalog.ProductSearch.SearchBarInputChanged("a");
            Assert.True(Catalog.ProductSearchLoadingController.gameObject.activeSelf);

            // The 0.2 second wait lets a late answer arrive. The assertions below then show that
            // the answer was dropped.
            Do($"click {Pages}ProductSearchLoadingController/CancelButton\nwait 0.2");
            Assert.False(Catalog.ProductSearchLoadingController.gameObject.activeSelf);
            Assert.Empty(Cards());
            // Because the answer was dropped, no series result is stored.
            Assert.Null(Catalog.SearchResultsController.LastSeriesSearchResult);
            // Cancelling goes back to category browsing and clears the count.
            Assert.Equal("CategoryBrowseManager", Front(Catalog.CategoryBrowseManager));
            Assert.Equal("", Catalog.ProductSearch.tmpSearchCount.text);
        }

        [Fact]
        public void DrawingSearchFindsWhatTheDrawingMissesOrReportsItComplete()
        {
            Open();
            // The spec id is set on the application, then spec "21" is fetched so its drawings can
            // be validated.
            VsbApplication.Instance.specId = "21";
            SpecResult spec = Run(() => RemoteDataService.Instance.GetSpecAsync("21"));
            DrawingSpecValidateResponse validation = null;
            // This records the validation response so that its missing items can be counted.
            ProductSearch.Instance.OnDrawingValidate += (drawingId, response) => validation = response;

            // Drawing 32 is missing three items. Its search opens the Pilasters category with
            // filters taken from the validation.
            Catalog.ProductSearch.ValidateDrawing(spec.drawings.First(d => d.id == "32"));
            Do("wait 0");
            Assert.Equal(3, validation.missing.Length);
            Assert.Equal("Pilasters", Catalog.ProductSearch.LastSearchedCategory);
            Assert.Equal(new[] { "Aluminium Pilaster AP10" }, Cards());
            // The Finish group lists only the values that the validation filters allow.
            Assert.Equal(new[] { "Finish", "Satin", "Black" }, Labels(Filter("Finish", "Satin").GetComponentInParent<UIFilterOption>()));
            Do("click UIProductCatalogManager/FiltersButton");
            // Adding Black keeps the same series and appends its breadcrumb last.
            Flip(Filter("Finish", "Black"));
            Assert.Equal(new[] { "Aluminium Pilaster AP10" }, Cards());
            Assert.Equal("Finish \uF054 Black", Labels(Catalog.ProductSearch.searchFiltersLayoutGroup).Last());

            // Drawing 31 is missing nothing, so the reporter shows it as complete.
            Catalog.ProductSearch.ValidateDrawing(spec.drawings.First(d => d.id == "31"));
            Do("wait 0");
            Assert.Equal("Drawing 31 is Complete!", Catalog.SearchExceptionReporterTitle.text);
            Assert.Equal("complete", Catalog.SearchIconDisplay.sprite.name);
        }

        [Fact]
        public void QueriesCarryTheVsbLimitTheChosenValuesTheCategoryAndTheLocation()
        {
            RequestQueries.Location = UnitedStates;
            // Extracts just the filters part of a query as compact JSON, so the checks ignore the
            // rest of the query.
            static string Filters(string query) => JsonNode.Parse(query)["filters"].ToJsonString();
            const string Vsb = "{\"vsbMediaType\":{\"like\":\"windows\"}}";
            const string Gb = "{\"or\":[{\"productNumber\":{\"like\":\"gb\"}},{\"description\":{\"like\":\"gb\"}}]}";
            var vsbData = new CategoryFilterResult { value = "vsbData" };
            // Two values chosen in the same filter group should become a single "or" clause.
            var finishes = new CategoryFilterResult { value = "finish", values = new[] { new AttributeFilterResult { value = "Grey" }, new AttributeFilterResult { value = "Satin" } } };

            // The vsbData filter limits to visuals, the values chosen in one filter make an "or",
            // the category comes last and the location goes with the query.
            JsonNode category = JsonNode.Parse(RequestQueries.SeriesSearchByCategoryIDs("101", new() { vsbData, finishes }));
            // The clauses are in order: the visuals limit, then the "or" over the chosen values,
            // then the category, whose id is sent as a number.
            Assert.Equal("{\"and\":[" + Vsb + ",{\"or\":[{\"attributes.finish.values.value\":{\"eq\":\"Grey\"}},{\"attributes.finish.values.value\":{\"eq\":\"Satin\"}}]},{\"category\":{\"eq\":101}}]}",
                category["filters"].ToJsonString());
            // The current country's id travels with the query.
            Assert.Equal(6252001, (long)category["location"]["country"]["id"]);
            // A number goes as it is written: a long code keeps its digits, a decimal its point
            // under a comma-decimal culture.
            var code = new CategoryFilterResult { value = "code", values = new[] { new AttributeFilterResult { value = "123456789012" } } };
            var width = new CategoryFilterResult { value = "width", values = new[] { new AttributeFilterResult { value = "12.5" } } };
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            // A comma-decimal culture is set while the queries are built and restored before the
            // assertions, so only the query building runs under it.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            string coded = RequestQueries.SeriesSearchByCategoryIDs("101", new() { code });
            string wide = RequestQueries.CombineValidateFiltersWithCategoryFilters(new SearchFilters { and = new[] { Newtonsoft.Json.Linq.JObject.Parse("{\"category\":{\"eq\":102}}") } }, new() { width });
            System.Globalization.CultureInfo.CurrentCulture = culture;
            Assert.Equal("{\"and\":[{\"attributes.code.values.value\":{\"eq\":123456789012}},{\"category\":{\"eq\":101}}]}", Filters(coded));
            // Here the existing validation clause comes first and the chosen value is appended
            // after it, which is the reverse of the category-search order.
            Assert.Equal("{\"and\":[{\"category\":{\"eq\":102}},{\"attributes.width.values.value\":{\"eq\":12.5}}]}", Filters(wide));
            // Passing true adds the visuals limit in front of the number-or-description match.
            // Passing false sends the match alone.
            Assert.Equal("{\"and\":[" + Vsb + "," + Gb + "]}", Filters(RequestQueries.ProductSearchByNumber("gb", true)));
            Assert.Equal(Gb, Filters(RequestQueries.ProductSearchByNumber("gb", false)));
            // The fallback the search screen sends when a drawing gives no filters goes as it is.
            Assert.Equal("{\"and\":[{\"category\":{\"eq\":-1}}]}", Filters(RequestQueries.ProductSearchByADAFilters("{ \"and\":[{\"category\":{\"eq\":-1}}]}")));
        }

        [Fact]
        public void ProductsGroupBySeriesAndTheCountShownIsTheSeriesCount()
        {
            Open();
            // This local helper builds products that carry just an id and a series number.
            ProductResult P(long id, long series) => new ProductResult { id = id, series = series };
            // The groups are keyed by series number as text, in order of first appearance. Each
            // group keeps its products in input order, so series 7 holds products 1 and 3.
            var groups = RemoteDataService.Instance.OrganizeProductsBySeriesNumber(new[] { P(1, 7), P(2, 8), P(3, 7) });
            Assert.Equal(new[] { "7", "8" }, groups.Keys);
            Assert.Equal(new long[] { 1, 3 }, groups["7"].Select(p => p.id));
            // A null input gives a null result rather than an empty map.
            Assert.Null(RemoteDataService.Instance.OrganizeProductsBySeriesNumber(null));

            Search(0, "partition");
            // A product-number search groups the products it finds by series. The last result
            // keeps all four products of series 1001.
            Assert.Equal(new[] { "1001", "1004" }, Catalog.SearchResultsController.LastProductSearchResult.Keys);
            Assert.Equal(4, Catalog.SearchResultsController.LastProductSearchResult["1001"].Length);
            // Each card stands for one series and shows the title of the first product in it.
            Assert.Equal(new[] { "Stainless Partition S100 Satin, 58", "Partition Door D300 Satin" }, Cards());
            // The count is the number of series (two), not the number of products.
            Assert.Equal("2 Products Available", Catalog.ProductSearch.tmpSearchCount.text);
        }

        [Fact]
        public void FiltersGroupByTypeAndAreAddedOnceAndOnlyToASearch()
        {
            Open();
            UISearchResultsController results = Catalog.SearchResultsController;
            UISearchFilter.FilterData F(string type, string value) => new UISearchFilter.FilterData { filterTypeValue = type, selectedFilterValue = value };

            // Types are grouped case-insensitively: "Brand" joins "brand" and keeps the first
            // spelling. Groups follow the order of first appearance.
            var groups = results.SortFiltersIntoOrGroups(new() { F("brand", "A"), F("Brand", "B"), F("vsbData", "X"), F("brand", "C") });
            Assert.Equal(new[] { "brand:A,B,C", "vsbData:X" }, groups.Select(g => g.value + ":" + string.Join(",", g.values.Select(v => v.value))));

            // Without a search there is nothing to refine.
            results.AddFilter(F("brand", "Dorratec"));
            // A filter added before any search is not kept.
            Assert.Empty(results.SortFiltersIntoOrGroups());

            Search(1, "a");
            // Adding the same filter twice keeps one copy. Removing a value that was never added
            // changes nothing.
            results.AddFilter(F("brand", "Dorratec"));
            results.AddFilter(F("brand", "Dorratec"));
            results.RemoveFilter(F("brand", "Aquafix"));
            Do("wait 0");
            // The default visuals filter comes first, and the manufacturer filter follows it.
            Assert.Equal(new[] { "vsbData:Show Vsb Data", "brand:Dorratec" }, results.SortFiltersIntoOrGroups().Select(g => g.value + ":" + string.Join(",", g.values.Select(v => v.value))));
            Assert.Equal("Showing 4/6 Products Available", Catalog.ProductSearch.tmpSearchCount.text);
        }

        [Fact]
        public void RefreshButtonSearchesTheCategoryAgain()
        {
            Open();
            Do("click \"UIProductCatalogManager/CategoryBrowseManager/categoryContainer/Toilet Partitions\"");
            // The store is edited after the category was searched. The refreshed cards can only
            // show the new name if the search is fetched again.
            Store.Series.OfType<JsonObject>().First(s => (long)s["id"] == 1001)["description"] = "Stainless Partition S110";
            Do("click UIProductCatalogManager/ProductSearch/RefreshButton");
            Assert.Equal(new[] { "Stainless Partition S110" }, Cards());
        }
    }
}
