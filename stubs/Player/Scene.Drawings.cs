// Stand-in for the host's part: the spec's drawings as the scene lays them out: the "My Spec" panel
// (a card per drawing with its product rows, and the add-drawing tab), the drawing editor's product
// strip, the cart and the offline products (their tiles and prefabs).
using System.Linq;
using DORRATEC;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VSBCommon.Remote.Types;
using static VSBState;

namespace Player
{
    public sealed partial class Scene
    {
        static void AreaDrawings()
        {
            Screens.Add(("UIMySpecManager", Show.Fade, new[] { RoomEdit3D, RoomEdit2D }, new[] { (RoomEdit3D, "Init") }));
            Wire<UIMySpecManager>((s, m) =>
            {
                m.specDrawingPrefab = s.CatalogPrefab(m, "SpecDrawing", typeof(UISpecDrawingController)).gameObject;
                m.specProductPrefab = s.CatalogPrefab(m, "SpecProduct", typeof(UISpecProductController)).gameObject;
                m.addDrawingTab.AddDrawingButton.onClick.AddPersistentListener(m.addDrawingTab, nameof(UISpecDrawingAdd.NewDrawing));
                s.OfflineProducts();
            });
            Wire<UISpecDrawingController>((s, c) =>
            {
                c.MissingImagePlaceholder = Blank("MissingImage");
                c.fadeDuration = 0.5f;
                c.gameObject.AddComponent<Button>().onClick.AddPersistentListener(c, nameof(c.OnClicked));
                c.editDrawingButton.onClick.AddPersistentListener(c, nameof(c.EditDrawingButton));
                c.deleteDrawingButton.onClick.AddPersistentListener(c, nameof(c.DeleteDrawingButton));
                c.addToCartButton.onClick.AddPersistentListener(c, nameof(c.OnAddToCartButton), true);
                c.removeFromCartButton.onClick.AddPersistentListener(c, nameof(c.OnAddToCartButton), false);
                c.removeFromCartButton.gameObject.SetActive(false);
                c.LeftArrow.onClick.AddPersistentListener(c, nameof(c.PreviousPage));
                foreach (Button arrow in new[] { c.FourSlotRightArrow, c.FiveSlotRightArrow })
                    arrow.onClick.AddPersistentListener(c, nameof(c.NextPage));
            });
            Wire<UISpecProductController>((s, r) => r.gameObject.AddComponent<Button>().onClick.AddPersistentListener(r, nameof(r.SpecProductSelected)));
            Wire<UIProductEditorControllerManager>((s, m) =>
            {
                var product = s.CatalogPrefab(m, "ProductEditor", typeof(UIProductEditorController));
                product.gameObject.AddComponent<Button>().onClick.AddPersistentListener(product, nameof(UIProductEditorController.OnClicked));
                m.productEditorPrefab = product.gameObject;
                var add = s.CatalogPrefab(m, "ProductEditorAdd", typeof(UIProductEditorAddController));
                add.gameObject.AddComponent<Button>().onClick.AddPersistentListener(add, nameof(UIProductEditorAddController.OnClicked));
                m.productEditorAddPrefab = add.gameObject;
                // The strip shows from the editor's loading on, so it hears the first validation.
                VSBState[] editor = { InitializeDrawingEditor, DrawingEditor };
                Listen(m.gameObject, editor, m.gameObject, "SetActive", true);
                Listen(m.gameObject, ((VSBState[])System.Enum.GetValues(typeof(VSBState))).Except(editor).ToArray(), m.gameObject, "SetActive", false);
                // The strip's owner, the drawing editor, is the stage of the drawing: away from the room.
                m.transform.parent.position = new Vector3(0f, -100f, 0f);
            });
            Wire<UIEcommerceManager>((s, e) =>
            {
                var item = s.CatalogPrefab(e, "CartItem", typeof(Image));
                s.Child(item.gameObject, "Title").AddComponent<TextMeshProUGUI>();
                e.cartItemPrefab = item.gameObject;
            });
        }

        /// <summary>
        /// The offline products: prefabs (a model with its product data and picture) that SpecBuilder
        /// places by name, and a tile for each under the root "OfflineProducts", whose click places
        /// it and whose info button shows its card.
        /// </summary>
        void OfflineProducts()
        {
            GameObject tiles = new GameObject("OfflineProducts", typeof(RectTransform));
            roots[tiles.name] = tiles;
            GameObject holder = Child(Get<SpecBuilder>().gameObject, "OfflinePrefabs");
            holder.SetActive(false);
            foreach (var (name, display, mountHeight) in new[] { ("HandDryer", "Hand Dryer", "48"), ("WasteBin", "Waste Bin", null) })
            {
                GameObject prefab = new GameObject(name);
                prefab.tag = "Product";
                prefab.AddComponent<MeshFilter>().sharedMesh = new Mesh { bounds = new Bounds(new Vector3(0f, 0.25f, 0f), new Vector3(0.3f, 0.5f, 0.3f)) };
                prefab.AddComponent<MeshRenderer>();
                prefab.AddComponent<UIOfflineProductImage>().OfflineImage = Blank(name);
                var unity = new ProductResult.ProductResultFileUnity { mountingOffsets = new ProductResult.FileUnityMountingOffsets { mountHeight = mountHeight } };
                var product = prefab.AddComponent<ProductObject>();
                product.product = new ProductResult { name = display, description = display, productNumber = name, brand = "Offline", file = new ProductResult.ProductResultFile { unity = unity } };
                // As a loaded prefab holds it: the nested [Serializable] objects are there, their strings empty.
                Fill(product.product, prefab, 1);
                product.GeneratePrimitiveCollider();
                prefab.transform.SetParent(holder.transform, false);
                Get<SpecBuilder>().offlineProductPrefabs.Add(prefab);

                GameObject tile = Child(tiles, name);
                var data = Add<UIProductDataController>(tile);
                data.linkedPrefab = prefab;
                data.linkedPrefabName = name;
                data.linkedPrefabDisplayName = display;
                data.headerText.text = display;
                tile.AddComponent<Button>().onClick.AddPersistentListener(tile.AddComponent<UIOfflineProductsContainer>(), nameof(UIOfflineProductsContainer.SelectedDrawingProductsContainer));
                Child(tile, "InfoButton").AddComponent<Button>().onClick.AddPersistentListener(data, nameof(UIProductDataController.OfflineProductSelected));
            }
        }
    }
}
