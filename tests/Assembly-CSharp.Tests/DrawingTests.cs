/*
 * Drives the player's scene with scripted command lines passed to Do (mouse, click, type, call,
 * press, wait). It then checks both the scene's objects and the backend store's JSON (Store.Specs,
 * Store.Products, Store.Series, Store.SpecConfigs). Most tests change the store first, then call
 * Open, which logs in and loads spec 21 into the room, so the changes are what the scene loads.
 * Card, Names and Saved read results back from the UI and the store. Wall, Point and InRoom serve
 * the placement tests, which aim the mouse at world points through the main camera. The
 * placement-rules and mount-height tests build their objects directly and never call Open.
 */
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using DORRATEC;
using DORRATEC.NetworkService;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using VSBCommon.Remote.Types;
using Xunit;

namespace AssemblyCSharp.Tests
{
    /// <summary>
    /// The spec's drawings: the My Spec cards, new and edited drawings, products added from the
    /// catalogue, drawings and offline products placed in the room, and the cart, in the player's scene.
    /// </summary>
    public class DrawingTests : SceneTest
    {
        /// <summary>
        /// Cards are named by drawing id (the first test checks this), so "{Cards}31" addresses
        /// drawing 31's card and its buttons.
        /// </summary>
        const string Cards = "UIMySpecManager/drawingsContainer/";
        /// <summary>
        /// Children of the strip are named by product id for product editors and by category id for
        /// add slots (102 for pilasters), so paths address either by id.
        /// </summary>
        const string Strip = "DrawingEditorManager/productEditorsUI/productEditorsContainer/";
        /// <summary>
        /// Used both as a hierarchy path for clicks and, followed by ".Method", as the target of a
        /// call command.
        /// </summary>
        const string Panel = "UIProductCatalogManager/productSearchResultDisplay";
        /// <summary>
        /// Written into series 1004's attributes to give it an option value that the tests expect
        /// no product of the series to carry.
        /// </summary>
        const string Hinge = "{\"key\":\"hinge\",\"name\":\"Hinge\",\"isOption\":true,\"values\":[{\"description\":\"Left\",\"value\":\"Left\"}]}";

        /// <summary>
        /// First throws when no card has that drawing id, so every lookup through Card also asserts
        /// that the card exists.
        /// </summary>
        static UISpecDrawingController Card(string id) => UIManager.Instance.uiMySpecManager.uiSpecDrawingControllers.First(c => c.Drawing.DrawingID == id);

        /// <summary>
        /// GetComponentsInChildren without arguments skips inactive objects and includes the
        /// component itself if it is a T. The names therefore come in hierarchy order and only for
        /// what is shown.
        /// </summary>
        static string[] Names<T>(Component under) where T : Component => under.GetComponentsInChildren<T>().Select(c => c.name).ToArray();

        /// <summary>
        /// Looked up again on each use, so it always reflects what the application has written to
        /// the store. A spec without an id would throw on the long cast.
        /// </summary>
        JsonObject Spec21 => Store.Specs.OfType<JsonObject>().First(s => (long)s["id"] == 21);

        /// <summary>The products of a drawing of spec 21 on the backend.</summary>
        long[] Saved(string drawingId) => ((JsonArray)Spec21["drawings"]).First(d => (string)d["id"] == drawingId)["products"].AsArray().Select(p => (long)p["id"]).ToArray();

        /// <summary>
        /// Products are deep clones of catalogue entries, so later edits to a drawing's products
        /// leave Store.Products untouched. An unknown product id throws in First. The drawing must
        /// be added before Open for the scene to load it.
        /// </summary>
        void AddDrawing(string id, string name, params long[] products) => ((JsonArray)Spec21["drawings"]).Add(new JsonObject
        {
            ["id"] = id, ["name"] = name, ["useAccessibilityStandard"] = false,
            ["products"] = new JsonArray(products.Select(p => Store.Products.First(x => (long)x["id"] == p).DeepClone()).ToArray())
        });

        /// <summary>Logs in and opens spec 21 in the room, as the spec selection does.</summary>
        void Open()
        {
            // Must come first: the login and the state trigger below both go through the scene it
            // prepares.
            Start();
            // Run's result must be 0 before the test goes on, so a failed login stops the test
            // here rather than at a later assertion.
            Assert.Equal(0, Run(() => RemoteDataService.Instance.Login("demo@example.com", "Demo1234!")));
            // Set after the login and before the state trigger, so the room that the trigger
            // builds loads spec 21.
            VsbApplication.Instance.specId = "21";
            // The 0.6 second wait lets the room and My Spec cards finish loading before any test
            // reads them.
            Do("call StateManager.EnterStateTrigger InitializeRoomEdit3D\nwait 0.6");
        }

        /// <summary>The room's back wall in 3D (x 0 to 4 at z 3, facing the room): tagged "Wall", with a collider and a mesh.</summary>
        static GameObject Wall()
        {
            // With the centre at (2, 1.375, 3), this size spans x 0 to 4, y 0 to 2.75 and z 2.925
            // to 3.075. The room-facing side is therefore z 2.925, the depth the placement tests
            // point at.
            var size = new Vector3(4f, 2.75f, 0.15f);
            var wall = new GameObject("BackWall") { tag = "Wall" };
            wall.transform.position = new Vector3(2f, 1.375f, 3f);
            wall.AddComponent<BoxCollider>().size = size;
            // The mesh bounds match the collider, so the renderer reports the same extent the
            // raycast hits, and the placement rules can clamp within the wall.
            wall.AddComponent<MeshFilter>().sharedMesh = new Mesh { bounds = new Bounds(Vector3.zero, size) };
            wall.AddComponent<MeshRenderer>();
            return wall;
        }

        /// <summary>Moves the mouse over that point of the room, as the room's camera sees it.</summary>
        void Point(Vector3 world)
        {
            Vector3 screen = Camera.main.WorldToScreenPoint(world);
            // Invariant culture keeps the decimal point a dot on machines that use commas. The
            // zero wait runs one frame, so the placer reacts to the new cursor position before the
            // test reads it.
            Do(string.Format(CultureInfo.InvariantCulture, "mouse {0} {1}\nwait 0", screen.x, screen.y));
        }

        /// <summary>
        /// The tolerance is one millimetre in metres, enough to absorb float error in the
        /// inch-to-metre conversions, such as 36 inches becoming 0.9144.
        /// </summary>
        static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 1e-3f, $"Expected {expected}, got {actual}");

        /// <summary>The drawings (and offline products) in the room, not in the editor.</summary>
        static DrawingObject[] InRoom() => Object.FindObjectsOfType<DrawingObject>().Where(d => d.transform.parent == null).ToArray();

        /// <summary>
        /// Selects the first result card, so the product shown is whatever the search lists first
        /// for that series.
        /// </summary>
        void Search(string series) => Do($"call UIProductCatalogManager/ProductSearch.SearchTypeChanged 1\ntype UIProductCatalogManager/ProductSearch/inpfSearchBarContents {series}\nclick UIProductCatalogManager/SearchResultsController/productSearchResultContainer/Card0");

        [Fact]
        public void MySpecListsTheDrawingsWithProductPagesCategoryImageInstancesAndWarnings()
        {
            // Drawing 40 gets five products, one more than a page holds, and 41 gets none. Both go
            // into the store before Open, so their cards follow 31 and 32.
            AddDrawing("40", "Phenolic Stall", 5005, 5009, 5007, 5008, 5010);
            AddDrawing("41", "Empty");
            Open();

            Assert.Equal("Level 1 Washrooms", UIManager.Instance.uiMySpecManager.specTitle.text);
            Assert.Equal(new[] { "31", "32", "40", "41" }, Names<UISpecDrawingController>(UIManager.Instance.uiMySpecManager.drawingsContainer));
            UISpecDrawingController standard = Card("31"), accessible = Card("32"), phenolic = Card("40"), empty = Card("41");
            Assert.Equal("Standard Stall", standard.drawingTitle.text);
            // The range text reads first to last shown of the total: three products fit on one
            // page.
            Assert.Equal("1 - 3 of 3 Products", standard.productQuantity.text);
            Assert.Equal("x 1", standard.drawingInstanceQuantity.text);
            Assert.Equal(new[] { "S100-SAT-58", "AP10-SAT", "D300-SAT" }, standard.panelContainerProduct.GetComponentsInChildren<UISpecProductController>().Select(r => r.productNumber.text));
            Assert.Equal("Toilet Partitions", standard.panelContainerProduct.GetComponentInChildren<UISpecProductController>().productCategory.text);
            Assert.NotSame(standard.MissingImagePlaceholder, standard.categoryImage.sprite);
            Assert.False(standard.incompleteDrawingImage.activeSelf);
            Assert.True(accessible.incompleteDrawingImage.activeSelf);
            Assert.Equal("Drawing is incomplete:\nA toilet partition needs a pilaster.\nA toilet partition needs a partition door.\nAn accessible compartment needs an ADA compliant grab bar.",
                accessible.incompleteDrawingTooltip.tooltipText);

            // Four products to a page beside the cart button.
            Assert.Equal("1 - 4 of 5 Products", phenolic.productQuantity.text);
            // Pages by four: from "1 - 4 of 5" the arrow moves to the fifth product alone, and the
            // arrow is disabled on the last page.
            Do($"click {Cards}40/FourSlotRightArrow");
            Assert.Equal("5 - 5 of 5 Products", phenolic.productQuantity.text);
            Assert.Equal(new[] { "5010" }, Names<UISpecProductController>(phenolic.panelContainerProduct));
            Assert.False(phenolic.FourSlotRightArrow.interactable);

            // The card checks its products: one without assets (here the first, so no main product), none at all.
            Assert.True(phenolic.missingVSBDataImage.activeSelf && phenolic.missingMainProductImage.activeSelf);
            // With no main product the category image falls back to the placeholder sprite, unlike
            // drawing 31 above.
            Assert.Same(phenolic.MissingImagePlaceholder, phenolic.categoryImage.sprite);
            Assert.True(empty.noProductsImage.activeSelf && empty.missingMainProductImage.activeSelf);
            Assert.False(standard.missingVSBDataImage.activeSelf || standard.noProductsImage.activeSelf);

            // The hovered card offers edit and delete; the add tab takes that from all.
            Do($"mouse 10 10 {Cards}32");
            Assert.True(accessible.editDrawingButton.interactable && accessible.deleteDrawingButton.interactable);
            Assert.False(standard.editDrawingButton.interactable);
            // Hovering the add tab disables the edit buttons on every card, including the one last
            // hovered.
            Do("mouse 10 10 UIMySpecManager/addDrawingTab");
            Assert.False(accessible.editDrawingButton.interactable);
        }

        [Fact]
        public void NewDrawingIsMadeOnTheBackendAndOpensInTheEditorUnlessTheSpecIsGone()
        {
            Open();
            // Kept so the button's state can be checked in the editor, after returning to the
            // room, and after a failed creation.
            var add = UIManager.Instance.uiMySpecManager.addDrawingTab.AddDrawingButton;
            Do("click UIMySpecManager/addDrawingTab/AddDrawingButton\nwait 0.1");

            Assert.Equal("DrawingEditor", State);
            var created = (JsonObject)((JsonArray)Spec21["drawings"]).Last();
            // With the spec's two drawings already present, the new one is named "Drawing 3".
            Assert.Equal("Drawing 3", (string)created["name"]);
            Assert.Equal((string)created["id"], DrawingEditorManager.Instance.CurrentDrawing.drawing.id);
            Assert.Equal("Drawing 3", Card((string)created["id"]).drawingTitle.text);
            Assert.Empty(Names<UIProductEditorController>(DrawingEditorManager.Instance.productEditorsUI));
            // The add button stays disabled while the editor is open and is enabled again once the
            // room state returns.
            Assert.False(add.interactable);
            Do("call StateManager.EnterStateTrigger RoomEdit3D\nwait 0.1");
            Assert.True(add.interactable);

            // Once spec 21 is gone from the store the creation fails: the state stays in the room
            // and the button is enabled again. The card count stays at three, the two originals
            // plus the one made above.
            Store.Specs.Remove(Spec21);
            Do("click UIMySpecManager/addDrawingTab/AddDrawingButton\nwait 0.1");
            Assert.Equal("RoomEdit3D", State);
            Assert.True(add.interactable);
            Assert.Equal(3, UIManager.Instance.uiMySpecManager.uiSpecDrawingControllers.Count);
        }

        [Fact]
        public void EditedDrawingShowsItsProductsAndASlotPerMissingPartExceptToAGuest()
        {
            Open();
            // The edit button is only interactable on the hovered card, so the card is hovered
            // before it is clicked.
            Do($"mouse 10 10 {Cards}32\nclick {Cards}32/editDrawingButton\nwait 0.1");

            Assert.Equal("DrawingEditor", State);
            var editor = DrawingEditorManager.Instance;
            Assert.Equal(new[] { "5002" }, Names<UIProductEditorController>(editor.productEditorsUI));
            // Drawing 32 holds only 5002, and each part it lacks gets an add slot, in the
            // validator's order.
            Assert.Equal(new[] { "Pilasters", "Partition Doors", "Grab Bars" }, editor.productEditorsUI.GetComponentsInChildren<UIProductEditorAddController>().Select(a => a.categoryName.text));
            // This parenting is what keeps the edited drawing out of InRoom.
            Assert.Same(editor.transform, editor.CurrentDrawing.transform.parent);
            Assert.NotNull(editor.CurrentDrawing.mainProduct);
            // A slot searches the catalogue for what fills its part.
            Do($"click {Strip}102\nwait 0.1");
            Assert.Equal("Aluminium Pilaster AP10", UIManager.Instance.uiProductCatalogManager.productSearchResultContainer.GetComponentInChildren<UISearchResultCard>().txtName.text);

            Do($"call StateManager.EnterStateTrigger RoomEdit3D\nwait 0.1\nmouse 10 10 {Cards}31\nclick {Cards}31/editDrawingButton\nwait 0.1");
            // Drawing 31 is complete, so the strip shows its three products and no add slots.
            Assert.Equal(new[] { "5001", "5007", "5009" }, Names<UIProductEditorController>(editor.productEditorsUI));
            Assert.Empty(editor.productEditorsUI.GetComponentsInChildren<UIProductEditorAddController>());

            // IsGuest is static, so it is cleared right after the scripted steps and before any
            // assertion. A failing check then cannot leave later tests in guest mode.
            VsbApplication.IsGuest = true;
            Do($"call StateManager.EnterStateTrigger RoomEdit3D\nwait 0.1\nmouse 10 10 {Cards}32\nclick {Cards}32/editDrawingButton\nwait 0.1");
            VsbApplication.IsGuest = false;
            // A guest sees the same product editors but no slots for the missing parts.
            Assert.Equal(new[] { "5002" }, Names<UIProductEditorController>(editor.productEditorsUI));
            Assert.Empty(editor.productEditorsUI.GetComponentsInChildren<UIProductEditorAddController>());
        }

        [Fact]
        public void CatalogueAddsToTheDrawingAndSavesItWarnsOfMissingAssetsAndReplaces()
        {
            Open();
            Do($"mouse 10 10 {Cards}32\nclick {Cards}32/editDrawingButton\nwait 0.1");
            var editor = DrawingEditorManager.Instance;

            Search("AP10");
            // The product is saved to the backend at once: the pilaster joins the saved list, gets
            // an editor and a model, and its category drops out of the add slots.
            Do($"call {Panel}.AddProductToDrawing\nwait 0.1");
            Assert.Equal(new long[] { 5002, 5007 }, Saved("32"));
            Assert.Equal(new[] { "5002", "5007" }, Names<UIProductEditorController>(editor.productEditorsUI));
            Assert.Equal(2, editor.CurrentDrawing.GetComponentsInChildren<ProductObject>().Length);
            Assert.Equal(new[] { "Partition Doors", "Grab Bars" }, editor.productEditorsUI.GetComponentsInChildren<UIProductEditorAddController>().Select(a => a.categoryName.text));
            Assert.Equal("1 - 2 of 2 Products", Card("32").productQuantity.text);

            // A product without assets asks first, then joins the drawing without a model.
            Search("GB1");
            // The first attribute filter narrows the GB1 results, so Card0 then shows product
            // 5013.
            Do($"click {Panel}/SearchFilterOptions/attributeFilter(Clone)/firstFilter\nclick UIProductCatalogManager/SearchResultsController/productSearchResultContainer/Card0");
            Do($"call {Panel}.AddProductToDrawing");
            Assert.True(UIManager.Instance.warningPopUp.gameObject.activeSelf);
            // While the warning is open the store is unchanged; the product is saved only after
            // Continue.
            Assert.Equal(new long[] { 5002, 5007 }, Saved("32"));
            Do("click UIWarningWindow/ContinueButton\nwait 0.1");
            Assert.Equal(new long[] { 5002, 5007, 5013 }, Saved("32"));
            // The product without assets is saved and listed, but the model count stays at two
            // because it has no model to load.
            Assert.Equal(2, editor.CurrentDrawing.GetComponentsInChildren<ProductObject>().Length);

            // Replace: the pilaster's options show its series; the black one takes its place.
            Do($"click {Strip}5007\nclick {Strip}5007/replaceButton\nwait 0.1");
            Do($"click {Panel}/productSeriesOptions/optionsContainer/finish:Black/toggle\ncall {Panel}.AddProductToDrawing\nwait 0.1");
            Assert.Equal(new long[] { 5002, 5013, 5008 }, Saved("32"));
            Assert.Equal(new[] { "5002", "5013", "5008" }, Names<UIProductEditorController>(editor.productEditorsUI));

            // An option value that no product of the series carries matches none: the product
            // shown, the series' first, is added.
            Store.Series.OfType<JsonObject>().First(s => (long)s["id"] == 1004)["attributes"]["hinge"] = JsonNode.Parse(Hinge);
            Search("D300");
            Do($"click {Panel}/productSeriesOptions/optionsContainer/finish:Satin/toggle\ncall {Panel}.AddProductToDrawing\nwait 0.1");
            // The search shows 5009 as the series' first product, and that is what is saved.
            Assert.Equal(new long[] { 5002, 5013, 5008, 5009 }, Saved("32"));
        }

        [Fact]
        public void NewDrawingWithAProductFromTheCatalogue()
        {
            Open();
            Search("D300");
            // CreateNewDrawing makes a drawing with the shown product and opens it in the editor,
            // in one call.
            Do($"call {Panel}.CreateNewDrawing\nwait 0.1");

            Assert.Equal("DrawingEditor", State);
            var created = (JsonObject)((JsonArray)Spec21["drawings"]).Last();
            Assert.Equal(new long[] { 5009 }, created["products"].AsArray().Select(p => (long)p["id"]));
            Assert.Equal("1 - 1 of 1 Products", Card((string)created["id"]).productQuantity.text);
            // 5009 has assets, so it becomes the new drawing's main product.
            Assert.NotNull(DrawingEditorManager.Instance.CurrentDrawing.mainProduct);

            // An option value that no product of the series carries matches none: the drawing
            // gets the series' first product.
            Store.Series.OfType<JsonObject>().First(s => (long)s["id"] == 1004)["attributes"]["hinge"] = JsonNode.Parse(Hinge);
            // The room state is entered again first, so the second creation starts from the room
            // as the first did.
            Do("call StateManager.EnterStateTrigger RoomEdit3D\nwait 0.1");
            Search("D300");
            Do($"call {Panel}.CreateNewDrawing\nwait 0.1");
            var second = (JsonObject)((JsonArray)Spec21["drawings"]).Last();
            // A second, separate drawing is created, and it still holds 5009 although the added
            // option matches no product.
            Assert.NotSame(created, second);
            Assert.Equal(new long[] { 5009 }, second["products"].AsArray().Select(p => (long)p["id"]));
        }

        [Fact]
        public void RemovedProductLeavesTheSavedDrawingAndADeletedDrawingLeavesTheRoomAndTheBackend()
        {
            Open();
            Do($"mouse 10 10 {Cards}31\nclick {Cards}31/editDrawingButton\nwait 0.1");
            // The product is selected on the strip first; its remove button then deletes it from
            // the saved drawing straight away.
            Do($"click {Strip}5007\nclick {Strip}5007/removeButton\nwait 0.1");
            Assert.Equal(new long[] { 5001, 5009 }, Saved("31"));
            Assert.Equal(new[] { "5001", "5009" }, Names<UIProductEditorController>(DrawingEditorManager.Instance.productEditorsUI));
            // Removing the only pilaster brings back a slot for the pilaster category.
            Assert.Equal(new[] { "Pilasters" }, DrawingEditorManager.Instance.productEditorsUI.GetComponentsInChildren<UIProductEditorAddController>().Select(a => a.categoryName.text));

            Do("call StateManager.EnterStateTrigger RoomEdit3D\nwait 0.1");
            Do($"mouse 10 10 {Cards}31\nclick {Cards}31/deleteDrawingButton");
            Assert.Equal("Delete Drawing \"Standard Stall\"", UIManager.Instance.warningPopUp.CenterTitle.text);
            // Cancel leaves the store's drawings as they were.
            Do("click UIWarningWindow/CancelButton\nwait 0.1");
            Assert.Equal(new[] { "31", "32" }, ((JsonArray)Spec21["drawings"]).Select(d => (string)d["id"]));

            // The card is still hovered from the previous step, so its delete button is clicked
            // again directly.
            Do($"click {Cards}31/deleteDrawingButton\nclick UIWarningWindow/ContinueButton\nwait 0.1");
            Assert.Equal(new[] { "32" }, ((JsonArray)Spec21["drawings"]).Select(d => (string)d["id"]));
            Assert.Equal(new[] { "32" }, SpecSceneManager.Instance.drawingsInScene.Select(d => d.drawing.id));
            // Instance configs are read under Store.Gate, as every access to SpecConfigs in these
            // tests is.
            lock (Store.Gate) Assert.Equal("32", (string)Store.SpecConfigs["21"]["config"]["drawingsInstances"].AsArray().Single()["drawingId"]);
            // Deletion clears the drawing from every record checked: the backend spec, the spec
            // config's instances, the scene list, the room objects, the cards and the built spec.
            Assert.Equal(new[] { "Accessible Stall" }, InRoom().Select(d => d.name));
            Assert.Equal(new[] { "32" }, Names<UISpecDrawingController>(UIManager.Instance.uiMySpecManager.drawingsContainer));
            Assert.Equal(new[] { "32" }, SpecBuilder.Instance.currentSpec.drawings.Select(d => d.id));
        }

        [Fact]
        public void PickedUpDrawingFollowsTheCursorAtItsMountHeightFacingTheWallUntilAClickPlacesIt()
        {
            // 36 inches is 0.9144 m, the height the held drawing is kept at below.
            Spec21["drawings"][0]["products"][0]["file"]["unity"]["mountingOffsets"]["mountHeight"] = "36";
            AddDrawing("40", "Phenolic Stall", 5005);
            // With no saved instances the room starts empty, so the held drawing is the single
            // object InRoom finds.
            lock (Store.Gate) Store.SpecConfigs["21"]["config"]["drawingsInstances"] = new JsonArray();
            Open();
            Wall();

            Do($"call {Cards}31.OnClicked");
            Assert.Equal(PlacementMode.Single, DrawingPlacer.Instance.placementMode);
            // z 2.925 is the wall's room-facing side. The drawing takes the cursor's x and z,
            // drops to the mount height and turns to face the room (-z).
            Point(new Vector3(1f, 1f, 2.925f));
            Transform held = InRoom().Single().transform;
            Near(new Vector3(1f, 0.9144f, 2.925f), held.position);
            Assert.Equal(Vector3.back, held.forward);
            Point(new Vector3(3.9f, 1f, 2.925f));
            // The wall ends at x 4, and the drawing is kept at 3.5 rather than following the
            // cursor to 3.9.
            Assert.Equal(3.5f, held.position.x, 3);
            // Until it is placed the held copy is not counted as an instance.
            Assert.Equal("x 0", Card("31").drawingInstanceQuantity.text);
            Do("press left\nwait 0\nrelease left");
            Assert.Equal(PlacementMode.None, DrawingPlacer.Instance.placementMode);
            Assert.Equal("x 1", Card("31").drawingInstanceQuantity.text);

            // A second one on the first is clamped onto it; a right click drops a third.
            Do($"call {Cards}31.OnClicked");
            // This point is half a metre out from the wall. The copy lands at the first one's x
            // and z, still at the mount height.
            Point(new Vector3(3.2f, 1.4f, 2.425f));
            Do("press left\nwait 0\nrelease left");
            Near(new Vector3(3.5f, 0.9144f, 2.925f), SpecSceneManager.Instance.drawingsInScene[1].transform.position);
            // A right click while holding drawing 32 drops it without placing it: its count stays
            // "x 0" and the room keeps two drawings.
            Do($"call {Cards}32.OnClicked\npress right\nwait 0\nrelease right\nwait 0");
            Assert.Equal(PlacementMode.None, DrawingPlacer.Instance.placementMode);
            Assert.Equal("x 2", Card("31").drawingInstanceQuantity.text);
            Assert.Equal("x 0", Card("32").drawingInstanceQuantity.text);
            Assert.Equal(2, InRoom().Length);

            // Without a main product the drawing is not picked up.
            Do($"call {Cards}40.OnClicked");
            Assert.Equal(PlacementMode.None, DrawingPlacer.Instance.placementMode);
            Assert.Equal("Caution", UIManager.Instance.warningPopUp.CenterTitle.text);
        }

        [Fact]
        public void OfflineProductIsPlacedLikeADrawingAndSavedWithTheRoom()
        {
            Open();
            Wall();
            // Offline tiles start placement much as cards do, without a backend product.
            Do("click OfflineProducts/HandDryer");
            Point(new Vector3(2f, 1f, 2.925f));
            Transform dryer = InRoom().Single(d => d.drawing.name == "Hand Dryer").transform;
            // 1.2192 m is 48 inches, the height the hand dryer is held and placed at.
            Near(new Vector3(2f, 1.2192f, 2.925f), dryer.position);
            Do("press left\nwait 0\nrelease left");
            Assert.Equal(PlacementMode.None, DrawingPlacer.Instance.placementMode);
            Near(new Vector3(2f, 1.2192f, 2.925f), dryer.position);
            // It is saved with the room by its prefab's name, and stands there when the spec is opened again.
            JsonNode saved;
            // Index 2 follows the spec's two saved instances. It is deep-cloned inside the lock so
            // it can be read after the lock is released.
            lock (Store.Gate) saved = Store.SpecConfigs["21"]["config"]["drawingsInstances"][2].DeepClone();
            Assert.Equal((true, "HandDryer"), ((bool)saved["isOfflineDrawing"], (string)saved["offlineProductName"]));
            // Re-entering the initialize state reloads the room from the saved config. The
            // reloaded object is then found by its prefab's name, not by its display name.
            Do("call StateManager.EnterStateTrigger InitializeRoomEdit3D\nwait 0.6");
            Near(new Vector3(2f, 1.2192f, 2.925f), InRoom().Single(d => d.name == "HandDryer").transform.position);

            // While a drawing is being placed the tiles do nothing.
            Do($"call {Cards}31.OnClicked\nclick OfflineProducts/WasteBin");
            Assert.DoesNotContain(InRoom(), d => d.drawing.name == "Waste Bin");
            Do("click OfflineProducts/HandDryer/InfoButton");
            UIProductDetailManager card = UIManager.Instance.productDetailCard;
            // Offline products fill the detail card from the prefab: its name becomes the number
            // and "Offline" the maker.
            Assert.Equal(new[] { "Hand Dryer", "HandDryer", "Offline", "Price :  CAD" }, new[] { card.productTitle.text, card.productNumber.text, card.manufacturerName.text, card.priceForProduct.text });
        }

        [Fact]
        public void CartTakesAndGivesBackDrawingsAndTheCardsShowIt()
        {
            AddDrawing("41", "Empty");
            Open();
            var cart = UIEcommerceManager.Instance;
            UISpecDrawingController standard = Card("31");
            // The cart count and its item titles follow the order in which the cards were added.
            Do($"click {Cards}31/addToCartButton\nclick {Cards}32/addToCartButton");
            Assert.Equal("2", cart.cartCount.text);
            Assert.Equal(new[] { "Standard Stall", "Accessible Stall" }, cart.cartItemsContainer.GetComponentsInChildren<TMP_Text>().Select(t => t.text));
            Assert.True(standard.isOnCart && standard.removeFromCartButton.gameObject.activeSelf);
            Assert.False(standard.addToCartButton.gameObject.activeSelf);

            // The zero wait runs one frame before checking that the card's buttons have swapped
            // back.
            Do($"click {Cards}31/removeFromCartButton\nwait 0");
            Assert.Equal("1", cart.cartCount.text);
            Assert.False(standard.isOnCart || standard.removeFromCartButton.gameObject.activeSelf);
            Assert.True(standard.addToCartButton.gameObject.activeSelf);
            // A drawing without products offers no cart.
            Assert.False(Card("41").addToCartButton.gameObject.activeSelf || Card("41").removeFromCartButton.gameObject.activeSelf);
        }

        [Fact]
        public void ProductRowOpensTheProductsCard()
        {
            Open();
            // Rows under the products container are addressed as drawing id, then product id.
            Do("click UIMySpecManager/productsContainer/31/5007\nwait 0");
            // Alpha 1 means the detail card is shown.
            Assert.Equal(1f, UIManager.Instance.productDetailCard.canvasGroup.alpha);
            Assert.Equal("AP10-SAT", UIManager.Instance.productDetailCard.productNumber.text);
        }

        [Fact]
        public void PlacementRulesKeepTheDrawingOnItsWallOrOnTheProductUnderIt()
        {
            // Built without Open: the engine, drawing and product exist only for this test.
            var engine = new GameObject("Rules").AddComponent<WorldPlacementRulesEngine>();
            var drawing = new GameObject("Drawing").AddComponent<DrawingObject>();
            drawing.drawing = new SpecResult.SpecDrawing { id = "1" };
            var product = new GameObject("Product", typeof(BoxCollider)).AddComponent<ProductObject>();
            // The product box is 0.6 wide, 1 high and 0.2 deep, and the clamps below keep it
            // within the surface hit.
            product.GetComponent<BoxCollider>().size = new Vector3(0.6f, 1f, 0.2f);
            product.transform.SetParent(drawing.transform);
            // 10 inches is 0.254 m, the height every placement below uses.
            product.currentOffsetHeight = new OffsetHeight(10f, OffsetHeight.HeightName.Standard, "10");
            RayHitMetadata Hit(string tag, Vector3 point, Vector3 normal, Bounds element, bool world = true)
            {
                var hit = new GameObject(tag) { tag = tag };
                // The rules read the hit element's renderer bounds, so each fake hit carries the
                // extent of the wall or product it stands for.
                hit.AddComponent<MeshRenderer>().bounds = element;
                return new RayHitMetadata { isWorldHit = world, worldTag = tag, worldElementHit = hit, worldHitInfo = new RaycastHit { point = point, normal = normal }, worldHitPosition = point };
            }

            // Without a main product only the position is taken.
            engine.PlaceDrawingInWorld(drawing, new Vector3(1f, 2f, 3f), Hit("Wall", Vector3.zero, Vector3.right, default));
            // Without a main product the given position is used as is and the hit is ignored.
            Near(new Vector3(1f, 2f, 3f), drawing.transform.position);
            drawing.mainProduct = product;

            // The left wall (z 0 to 3, facing +x): turned to face the room, x at the wall, z inside it.
            var leftWall = new Bounds(new Vector3(0f, 1.375f, 1.5f), new Vector3(0.15f, 2.75f, 3f));
            // The left wall spans z 0 to 3. Turned to face +x, the box's 0.6 width lies along z,
            // so z is kept within 0.3 and 2.7. A hit at 2.95 becomes 2.7, and below a hit at 0.1
            // becomes 0.3.
            engine.PlaceDrawingInWorld(drawing, Vector3.zero, Hit("Wall", new Vector3(0.075f, 1f, 2.95f), Vector3.right, leftWall));
            Near(Vector3.right, drawing.transform.forward);
            Near(new Vector3(0.075f, 0.254f, 2.7f), drawing.transform.position);
            engine.PlaceDrawingInWorld(drawing, Vector3.zero, Hit("Wall", new Vector3(0.075f, 1f, 0.1f), Vector3.right, leftWall));
            Near(new Vector3(0.075f, 0.254f, 0.3f), drawing.transform.position);

            // On a product x and z stay over it; the floor does not clamp; a hit outside the world is ignored.
            engine.PlaceDrawingInWorld(drawing, Vector3.zero, Hit("Product", new Vector3(5f, 1f, -5f), Vector3.up, new Bounds(new Vector3(1f, 0.5f, 1f), Vector3.one)));
            Near(new Vector3(1.4f, 0.254f, 0.8f), drawing.transform.position);
            // A floor hit is not clamped, so x and z follow the hit point.
            engine.PlaceDrawingInWorld(drawing, Vector3.zero, Hit("Floor", new Vector3(5f, 0f, -5f), Vector3.up, default));
            Near(new Vector3(5f, 0.254f, -5f), drawing.transform.position);
            // isWorldHit is false, so the drawing keeps its last position.
            engine.PlaceDrawingInWorld(drawing, Vector3.zero, Hit("Untagged", new Vector3(9f, 0f, 9f), Vector3.up, default, false));
            Near(new Vector3(5f, 0.254f, -5f), drawing.transform.position);
        }

        [Fact]
        public void MountHeightsAreTheProductsParsableOffsetsInOrderStartingAtStandard()
        {
            var product = new GameObject("Product", typeof(AssetMetadata)).AddComponent<ProductObject>();
            // Only mountHeight and handicapHeight parse as numbers; "low" and the empty string
            // give no height.
            var offsets = new ProductResult.FileUnityMountingOffsets { mountHeight = "36", handicapHeight = "30", childHeight = "low", mountTop = "" };
            product.product = new ProductResult { file = new ProductResult.ProductResultFile { unity = new ProductResult.ProductResultFileUnity { mountingOffsets = offsets } } };
            product.currentOffsetHeight = new OffsetHeight(12f, OffsetHeight.HeightName.Undefined, "");
            // Before UpdateMountHeights the Undefined height reads as 0, whatever value it was
            // built with.
            Assert.Equal(0f, product.GetCurrentOffsetHeightValue());

            product.UpdateMountHeights();
            // The available values come out in ascending order, and the current height becomes the
            // standard one, 36.
            Assert.Equal(new[] { 30f, 36f }, product.GetAvailableOffsetHeightValues());
            Assert.Equal(36f, product.GetCurrentOffsetHeightValue());
            // The child height did not parse, so it cannot be selected; the handicap height can.
            Assert.False(product.SetCurrentOffsetHeight(OffsetHeight.HeightName.Child));
            Assert.True(product.SetCurrentOffsetHeight(OffsetHeight.HeightName.Handicap));
            Assert.Equal(30f, product.GetCurrentOffsetHeightValue());

            // A smart configuration, the only one of its attribute, brings its own offsets: the
            // height selected takes its new value, read with a dot on a machine with decimal commas.
            product.assetMetadata.smartAssets = new AssetMetadata.SmartAssets();
            // The option is the only configuration of the "mount" attribute. Its offsets replace
            // the product's own, so the selected handicap height becomes 28.5.
            product.assetMetadata.smartAssets.configurations.Add(new SeriesConfiguration { isOption = true, attributeKey = "mount", attributesName = "Low", FBX = { new GameObject("Low") },
                selectedMaterial = "", hasMountingOffset = true, selectedOffset = new ProductResult.FileUnityMountingOffsets { mountHeight = "36", handicapHeight = "28.5" } });
            product.SetSmartAssetConfiguration(new[] { new ProductAttributeData { attributeKey = "mount", value = "Low" } });
            CultureInfo culture = CultureInfo.CurrentCulture, commas = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            (commas.NumberFormat.NumberDecimalSeparator, commas.NumberFormat.NumberGroupSeparator) = (",", ".");
            // A culture with comma decimals shows that "28.5" still parses as 28.5. The finally
            // block restores the culture even if the update throws, so other tests keep their own.
            CultureInfo.CurrentCulture = commas;
            try { product.UpdateMountHeights(); }
            finally { CultureInfo.CurrentCulture = culture; }
            Assert.Equal(28.5f, product.GetCurrentOffsetHeightValue());

            // Connected straight to a product, it sits at its lowest height above the floor, wherever the parent stands.
            var parent = new GameObject("Parent").AddComponent<ProductObject>();
            parent.transform.position = new Vector3(2f, 0.5f, 1f);
            Assert.True(product.Connect(parent, null));
            // Connected directly to a parent product, it sits at its lowest height, 28.5 inches,
            // measured from the floor and not from the parent's y of 0.5.
            Assert.Equal(Utils.InchToMetre(28.5f), product.transform.position.y, 4);

            // Without a standard height the product stays unmounted.
            product.product.file.unity.mountingOffsets = new ProductResult.FileUnityMountingOffsets { handicapHeight = "30" };
            // With no mountHeight there is no standard height, so the current height stays 0 after
            // the update.
            product.currentOffsetHeight = new OffsetHeight(0f, OffsetHeight.HeightName.None, "");
            product.UpdateMountHeights();
            Assert.Equal(0f, product.GetCurrentOffsetHeightValue());
        }

        [Fact]
        public void ValidationGivesTheStripASlotPerMissingPartInPlaceOfTheLastOnes()
        {
            Open();
            // The editor is entered without opening a drawing, so only the validation calls below
            // fill the strip.
            Do("call StateManager.EnterStateTrigger DrawingEditor\nwait 0.1");
            var strip = DrawingEditorManager.Instance.productEditorsUI;
            MissingResponse Missing(long category) => new MissingResponse { filters = new SearchFilters { and = new[] { JObject.Parse("{\"category\":{\"eq\":" + category + "}}") } } };
            // Each slot is reported as its object name (the category id) plus its displayed
            // category, showing that both follow the response.
            string[] Slots() => strip.GetComponentsInChildren<UIProductEditorAddController>().Select(a => a.name + " " + a.categoryName.text).ToArray();

            // Two missing categories give two slots, named 102 and 201.
            strip.UpdateValidatedControllers("32", new DrawingSpecValidateResponse { missing = new[] { Missing(102), Missing(201) }, failed = new FailedLog[0] });
            Assert.Equal(new[] { "102 Pilasters", "201 Grab Bars" }, Slots());
            strip.UpdateValidatedControllers("32", new DrawingSpecValidateResponse { missing = new[] { Missing(103) }, failed = new FailedLog[0] });
            // The slots being replaced are destroyed only at the end of the frame, so the strip is
            // read after a zero wait.
            Do("wait 0");
            Assert.Equal(new[] { "103 Partition Doors" }, Slots());
            // With failed left null the strip ends up with no slots, even though one category is
            // listed as missing.
            strip.UpdateValidatedControllers("32", new DrawingSpecValidateResponse { missing = new[] { Missing(103) } });
            Do("wait 0");
            Assert.Empty(Slots());
        }

        [Fact]
        public void InstanceCountIsTheNumberOfPlacedCopiesOfTheCardsDrawing()
        {
            Open();
            // Building drawing 31 again and adding it puts a second copy in the scene; card 31
            // counts it at once.
            SpecSceneManager.Instance.AddDrawingToSpecScene(SpecBuilder.Instance.BuildDrawing("31"));
            Assert.Equal("x 2", Card("31").drawingInstanceQuantity.text);
            Assert.Equal("x 1", Card("32").drawingInstanceQuantity.text);
            // Removing every copy of 31 brings its count to zero. After a frame only drawing 32's
            // copy is left in the room.
            SpecSceneManager.Instance.RemoveAllDrawingsWithIDFromSpecScene("31");
            Do("wait 0");
            Assert.Equal("x 0", Card("31").drawingInstanceQuantity.text);
            Assert.Equal("x 1", Card("32").drawingInstanceQuantity.text);
            Assert.Single(InRoom());
        }
    }
}
