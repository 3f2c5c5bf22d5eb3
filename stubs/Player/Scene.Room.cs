// Stand-in for the host's part: the room as the scene lays it out. The room's builder (walls, floor
// and ceiling made from the spec's room), its camera, the 2D editor (its camera looking down, the
// corner handles, the wall and decor options, the height divisions window), the decor that can be
// placed and its buttons, the 2D / 3D buttons, the room templates, the finishes panel (tiles and
// paints) and the Create My Space floor plans.
using DORRATEC;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static VSBState;

namespace Player
{
    public sealed partial class Scene
    {
        static void AreaRoom()
        {
            Screens.Add(("SpecBuilder", Show.Always, null, new[] { (InitializeRoomEdit3D, "LoadSpec") }));
            Screens.Add(("UIRoomEditor", Show.Active, new[] { RoomEdit2D }, new[] { (RoomEdit2D, "Init") }));
            Screens.Add(("WallDecorPlacer", Show.Always, null, null));
            Screens.Add(("UIViews", Show.Fade, new[] { RoomEdit3D, RoomEdit2D }, null));
            Screens.Add(("UIRoomTemplatesManager", Show.Fade, new[] { RoomEdit3D, RoomEdit2D }, null));
            Screens.Add(("UITabsMaterialManager", Show.Popup, null, null));
            Screens.Add(("UICreateMySpace", Show.Fade, new[] { CreateMySpace }, new[] { (CreateMySpace, "Init") }));
            Wire<MeshCreator>((s, m) =>
            {
                m.surfaceMaterial = RoomMaterial("Surface");
                Listen(m.gameObject, new[] { RoomEdit3D }, m, nameof(MeshCreator.BackWallColliders), false);
            });
            // The room's camera, set in the middle of the room, looks at the far wall and down.
            Wire<RoomManager>((s, m) =>
            {
                m.mainCamera.tag = "MainCamera";
                m.mainCamera.transform.rotation = Quaternion.Euler(20, 0, 0);
            });
            Wire<UIRoomEditor>((s, e) =>
            {
                e.roomEditorCamera.orthographic = true;
                e.roomEditorCamera.transform.rotation = Quaternion.Euler(90, 0, 0);
                UnityEngine.Object.DestroyImmediate(e.deleteWallDecorOption.wallDecor);
                e.deleteWallDecorOption.selectedMaterial = RoomMaterial("Selected decor");
                e.wallOptions.selectedWallMaterial = RoomMaterial("Selected wall");
                s.RoomButton(e.deleteWallDecorOption.gameObject, "Delete", e.deleteWallDecorOption, nameof(UIDeleteWallDecor.RemoveWallDecor));
                s.RoomButton(e.deletePointOption.gameObject, "Delete", e.deletePointOption, nameof(UIDeletePoint.RemoveWallPoint));
                s.RoomButton(e.wallOptions.gameObject, "AddPoint", e.wallOptions, nameof(UIWallEditorFloating.CreatePoint));
                s.RoomButton(e.wallOptions.gameObject, "Divisions", e.wallOptions, nameof(UIWallEditorFloating.OpenWallDivisionEditor), true);
                // The handles: a corner point, the wall's handle and a wall's length.
                e.wallPointPrefab = RoomPrefab(e.wallPointPrefab, typeof(Image), typeof(UIFollowPoint));
                e.wallDragPrefab = RoomPrefab(e.wallDragPrefab, typeof(Image), typeof(WallDrag));
                e.wallScalePrefab = RoomPrefab(e.wallScalePrefab, typeof(TextMeshProUGUI));
                foreach (UIFollowPoint point in new[] { e.wallPointPrefab.GetComponent<UIFollowPoint>(), e.wallDragPrefab.GetComponent<WallDrag>() })
                {
                    point.rt = point.GetComponent<RectTransform>();
                    point.img = point.GetComponent<Image>();
                }
                // The divisions window: the slider of a division (its template) and the add slider
                // in the sliders' list, the preview 275 high (100 a metre for a 2.75 m ceiling).
                UIWallDivisionEditor d = e.wallOptions.wallDivisionEditor;
                d.gameObject.SetActive(false);
                d.DiagramDivisionLine.DiagramImage.sizeDelta = new Vector2(100, 275);
                d.DiagramDivisionLine.gameObject.SetActive(false);
                d.WallDivisionSlider.transform.SetParent(d.SlidersContainer.transform, false);
                d.AddSliderIcon.transform.SetParent(d.SlidersContainer.transform, false);
                d.AddSliderIcon.onValueChanged.AddPersistentListener(d, nameof(UIWallDivisionEditor.AddDivision));
                UIWallDivision division = d.WallDivisionSlider.gameObject.AddComponent<UIWallDivision>();
                division.slider = d.WallDivisionSlider;
                division.wallDivisionEditor = d;
                s.Make(division, 2);
                division.feetInput.transform.SetParent(division.imperialInputPannel.transform, false);
                division.inchesInput.transform.SetParent(division.imperialInputPannel.transform, false);
                d.WallDivisionSlider.onValueChanged.AddPersistentListener(division, nameof(UIWallDivision.SliderValuechanged));
                foreach (TMP_InputField input in new[] { division.metersInput, division.feetInput, division.inchesInput })
                    input.onEndEdit.AddPersistentListener(division, nameof(UIWallDivision.InputValueChanged));
                s.RoomButton(division.gameObject, "Remove", division, nameof(UIWallDivision.RemoveDivision));
                d.WallDivisionSlider.gameObject.SetActive(false);
                s.RoomButton(d.gameObject, "Save", d, nameof(UIWallDivisionEditor.SaveAndCloseWindow));
                s.RoomButton(d.gameObject, "Close", d, nameof(UIWallDivisionEditor.CloseWindow));
            });
            Wire<WallDecorPlacer>((s, p) =>
            {
                // The decor (its frame takes the clicks, deeper than the wall) and a button for each.
                p.cursorGrab = new Texture2D(32, 32);
                GameObject holder = s.Child(p.gameObject, "Prefabs");
                holder.SetActive(false);
                foreach (var (name, width, bottom, height) in new[] { ("Door", 0.9f, 0f, 2.1f), ("Window", 1.2f, 0.9f, 1.2f) })
                {
                    GameObject decor = new GameObject(name);
                    decor.transform.SetParent(holder.transform, false);
                    GameObject frame = new GameObject("Frame");
                    frame.tag = "WallDecor";
                    frame.transform.SetParent(decor.transform, false);
                    BoxCollider box = frame.AddComponent<BoxCollider>();
                    box.size = new Vector3(width, height, 0.3f);
                    box.center = new Vector3(0, bottom + height / 2, 0);
                    frame.AddComponent<MeshRenderer>().sharedMaterial = RoomMaterial(name);
                    s.Get<MeshCreator>().wallDecorPrefabs.Add(decor);
                    s.RoomButton(p.gameObject, name, p, nameof(WallDecorPlacer.StartHoldingWallDecorMode), decor);
                }
            });
            Wire<UIViews>((s, v) =>
            {
                v.ActiveBgAlpha = 0.2f;
                Listen(v.gameObject, new[] { RoomEdit2D }, v, nameof(UIViews.UpdateViewBtnUI), true);
                Listen(v.gameObject, new[] { RoomEdit3D }, v, nameof(UIViews.UpdateViewBtnUI), false);
            });
            Wire<UIRoomTemplatesManager>((s, m) =>
            {
                GameObject card = RoomPrefab(m.roomTemplateUIPrefab, typeof(Button));
                card.name = "RoomTemplate";
                UIRoomTemplate template = s.Add<UIRoomTemplate>(card);
                card.GetComponent<Button>().onClick.AddPersistentListener(template, nameof(UIRoomTemplate.RoomTemplateSelected));
                template.deleteButton.AddComponent<Button>().onClick.AddPersistentListener(template, nameof(UIRoomTemplate.OnDeleteButton));
                template.deleteButton.SetActive(false);
                s.RoomButton(card, "Edit", template, nameof(UIRoomTemplate.EditRoom));
                s.RoomButton(m.gameObject, "NewRoom", m, nameof(UIRoomTemplatesManager.OnCreateNewRoomButton));
            });
            Wire<UITabsMaterialManager>((s, m) =>
            {
                // Shown for the surface clicked in the room, so there is none yet.
                UnityEngine.Object.DestroyImmediate(m.currentSurface.gameObject);
                m.materialHighlight.SetActive(false);
                m.paintColourPaletteManager.paintHighlight.SetActive(false);
                foreach (var (name, color) in new[] { ("Porcelain White", "#F2F2EE"), ("Slate Grey", "#5A6068"), ("Terrazzo", "#C9C1B6"), ("Oak Plank", "#A0743F"), ("Black Hexagon", "#1E1E1E") })
                {
                    var tile = ScriptableObject.CreateInstance<MaterialTileObject>();
                    (tile.name, tile.materialId, tile.productTitle, tile.productInfo, tile.tileIcon) = (name, m.materialTiles.Count, name, name + " tile", Blank(name));
                    ColorUtility.TryParseHtmlString(color, out tile.color);
                    m.materialTiles.Add(tile);
                }
                foreach (var (name, color) in new[] { ("Cloud White", "#F7F7F2"), ("Sage", "#9CAF88"), ("Harbour Blue", "#3E6E8E"), ("Clay", "#B86B4B") })
                {
                    var paint = ScriptableObject.CreateInstance<PaintTileObject>();
                    (paint.name, paint.productTitle, paint.productInfo) = (name, name, name + " paint");
                    ColorUtility.TryParseHtmlString(color, out paint.color);
                    m.paintTiles.Add(paint);
                }
                m.prefabMaterialTile = RoomPrefab(m.prefabMaterialTile, typeof(Image), typeof(Button), typeof(UITileSelector));
                m.prefabMaterialTile.GetComponent<Button>().onClick.AddPersistentListener(m.prefabMaterialTile.GetComponent<UITileSelector>(), nameof(UITileSelector.SelectedTile));
                m.prefabPaintsTile = RoomPrefab(m.prefabPaintsTile, typeof(Image), typeof(Button), typeof(UIPaintSelector));
                m.prefabPaintsTile.GetComponent<Button>().onClick.AddPersistentListener(m.prefabPaintsTile.GetComponent<UIPaintSelector>(), nameof(UIPaintSelector.SelectedTile));
                // The Tiles and Paint tabs, each with its panel holding its tiles.
                GameObject panels = s.Child(m.gameObject, "Panels");
                foreach (var (type, title, tiles) in new[] { (UITabMaterialsController.TabMatType.Tile, "Tiles", m.materialsContainer), (UITabMaterialsController.TabMatType.Paint, "Paint", m.paintsContainer) })
                {
                    GameObject tab = s.Child(m.gameObject, title);
                    var controller = tab.AddComponent<UITabMaterialsController>();
                    controller.uiTabsManager = m;
                    controller.tabMatInfo = new UITabMaterialsController.TabMatInfo { panelTitle = title, tabMatType = type, tabTitle = s.Child(tab, "Title").AddComponent<TextMeshProUGUI>(), bottomBar = s.Child(tab, "BottomBar"), tabPanel = s.Child(panels, title) };
                    controller.tabMatInfo.tabTitle.text = title;
                    tiles.SetParent(controller.tabMatInfo.tabPanel.transform, false);
                    tab.AddComponent<Button>().onClick.AddPersistentListener(controller, nameof(UITabMaterialsController.TabClicked));
                    m.matTabs.Add(controller);
                }
            });
            Wire<UICreateMySpace>((s, c) =>
            {
                GameObject floorPlan = RoomPrefab(c.floorPlanPrefab, typeof(Button));
                UISpaceFloorPlan plan = s.Add<UISpaceFloorPlan>(floorPlan);
                floorPlan.GetComponent<Button>().onClick.AddPersistentListener(plan, nameof(UISpaceFloorPlan.OnClick));
                plan.Selection.SetActive(false);
            });
        }

        /// <summary>The object filled for a prefab field, moved under its owner's inactive "Prefabs" holder, with the components.</summary>
        static GameObject RoomPrefab(GameObject prefab, params System.Type[] components)
        {
            Transform owner = prefab.transform.parent, holder = owner.Find("Prefabs");
            if (holder == null)
            {
                holder = new GameObject("Prefabs", typeof(RectTransform)).transform;
                holder.SetParent(owner, false);
                holder.gameObject.SetActive(false);
            }
            prefab.transform.SetParent(holder, false);
            foreach (System.Type type in components) prefab.AddComponent(type);
            return prefab;
        }

        /// <summary>A child button that calls target.method (with the argument, if one is given).</summary>
        void RoomButton(GameObject parent, string name, UnityEngine.Object target, string method, object argument = null) =>
            Child(parent, name).AddComponent<Button>().onClick.AddPersistentListener(target, method, argument);

        static Material RoomMaterial(string name) => new Material(Shader.Find("Standard")) { name = name };
    }
}
