/*
 * Runs the material panel for the room surface being edited. At Start it builds a tile button for
 * each entry in materialTiles. It switches between the Tile and Paint tabs, highlights and scrolls
 * to the tile matching currentSurface.assignedMaterial, and shows the product title and info. Tile
 * clicks come back through SelectMaterialTile or SelectPaintTile, which update the text and raise
 * the static OnMaterialTileSelected or OnPaintTileSelected actions. A null assigned material means
 * the surface is painted. selectedMaterialTileIndex is shared state: HighlightMaterialTile writes
 * it two frames after being called, and the scroll code reads it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

using DORRATEC;

public class UITabsMaterialManager : MonoBehaviour
{
    //UI References
    [Space(10)]
    [Header("Panel References")]
    public TextMeshProUGUI panelTitle;
    /// <summary>
    /// productTile shows the product title and productInfo its description; both read "Paint" for a
    /// painted surface.
    /// </summary>
    public TextMeshProUGUI productTile, productInfo;
    public List<UITabMaterialsController> matTabs;

    [Space(10)]
    public PaletteColor TabActive;
    public PaletteColor TabInactive;

    /// <summary>
    /// Must be set before ActivatePanel or ShowHighlightedTile run, since both read its
    /// assignedMaterial directly.
    /// </summary>
    [Space(10)] public RoomSurface currentSurface;
    public Color tabActive => WhiteLabelConfig.GetColor(TabActive);
    public Color tabInactive => WhiteLabelConfig.GetColor(TabInactive);

    //Paint Data
    [Space(10)]
    [Header("Paint Swatch Data")]
    public UIPaintColourPaletteManager paintColourPaletteManager;

    public Transform paintsContainer;
    public GameObject prefabPaintsTile;

    public List<PaintTileObject> paintTiles;

    //Material Data
    [Space(10)]
    [Header("Material Tile Data")]
    public Transform materialsContainer;
    public GameObject prefabMaterialTile;

    /// <summary>
    /// Source list for the material buttons and for the GetMaterialTile lookups.
    /// </summary>
    public List<MaterialTileObject> materialTiles;
    /// <summary>
    /// A single overlay that is moved onto the matching tile, and hidden when no tile matches.
    /// </summary>
    public GameObject materialHighlight;

    public Scrollbar materialsContainerScrollbar;
    /// <summary>
    /// Index into materialTileObjects of the highlighted tile, or -1 when none matches.
    /// </summary>
    private int selectedMaterialTileIndex = 0;

    /// <summary>
    /// Tile instances in the same order as materialTiles, because PopulateContainerWithMaterials
    /// appends them in loop order.
    /// </summary>
    public List<GameObject> materialTileObjects = new List<GameObject>();

    /// <summary>
    /// Static, so listeners can subscribe without a reference to this panel; ?.Invoke makes having
    /// no subscribers harmless.
    /// </summary>
    public static Action<MaterialTileObject> OnMaterialTileSelected;

    public static Action<Color> OnPaintTileSelected;

    /// <summary>
    /// Runs once; another call to PopulateContainerWithMaterials would add duplicate tiles to both
    /// the container and materialTileObjects.
    /// </summary>
    private void Start()
    {
        PopulateContainerWithMaterials();
    }

    /// <summary>
    /// Selects tabs by type. If no tab has that type, all tabs are hidden and panelTitle is left as
    /// it was. If several match, the last one's title wins.
    /// </summary>
    public void ActivatePanel(UITabMaterialsController.TabMatType tabMatType)
    {
        UITabMaterialsController.TabMatInfo activeTab = null;
        foreach (UITabMaterialsController tab in matTabs)
        {
            if (tab.tabMatInfo.tabMatType == tabMatType)
            {                
                activeTab = tab.tabMatInfo;
                tab.tabMatInfo.tabTitle.color = tabActive; //Selected Color                
                tab.tabMatInfo.bottomBar.SetActive(true);
                tab.tabMatInfo.tabPanel.SetActive(true);                 
            }
            else
            {
                tab.tabMatInfo.tabTitle.color = tabInactive;                
                tab.tabMatInfo.bottomBar.SetActive(false);
                tab.tabMatInfo.tabPanel.SetActive(false);                 
            }
        }

        if (activeTab != null) panelTitle.text = activeTab.panelTitle;

        // A surface with no assigned material counts as painted.
        if (currentSurface.assignedMaterial == null)
        {
            paintColourPaletteManager.HighlightPaintTile();
            productTile.text = "Paint";
            productInfo.text = "Paint";
        }
        else
        {
            HighlightMaterialTile(); 
            productTile.text = currentSurface.assignedMaterial.productTitle;                
            productInfo.text = currentSurface.assignedMaterial.productInfo;
        }  
    }

    /// <summary>
    /// Compares by reference, so tabinfo must be the very object held by one of the tabs; otherwise
    /// every tab is hidden, though the title still comes from tabinfo.
    /// </summary>
    public void ActivatePanel(UITabMaterialsController.TabMatInfo tabinfo)
    {
        foreach (UITabMaterialsController tab in matTabs)
        {
            if (tab.tabMatInfo != tabinfo)
            {
                tab.tabMatInfo.tabTitle.color = tabInactive;
                tab.tabMatInfo.bottomBar.SetActive(false);
                tab.tabMatInfo.tabPanel.SetActive(false);                
            }
            else
            {
                tab.tabMatInfo.tabTitle.color = tabActive; //Selected Color
                tab.tabMatInfo.bottomBar.SetActive(true);
                tab.tabMatInfo.tabPanel.SetActive(true);               
            }
        }

        panelTitle.text = tabinfo.panelTitle;

        if (currentSurface.assignedMaterial == null)
        {
            paintColourPaletteManager.HighlightPaintTile();
            productTile.text = "Paint";
            productInfo.text = "Paint";
        }
        else
        {
            HighlightMaterialTile(); 
            productTile.text = currentSurface.assignedMaterial.productTitle;
            productInfo.text = currentSurface.assignedMaterial.productInfo;
        }
    }

    public void HighlightTile()
    {
        paintColourPaletteManager.HighlightPaintTile(); 

        HighlightMaterialTile(); 
    }

    /// <summary>
    /// Callers do not wait for this method: the highlight and selectedMaterialTileIndex change only
    /// after two end-of-frame waits.
    /// </summary>
    async void HighlightMaterialTile()
    {
        await new WaitForEndOfFrame();
        await new WaitForEndOfFrame();
        
        materialHighlight.SetActive(false);

        //Highlight materialTile matching current surface material
        for (int i = 0; i < materialTileObjects.Count; i++)
        {
            // Compares by reference and stops at the first match, so if the same material appears
            // twice in the list, the first tile is highlighted.
            if (currentSurface != null && currentSurface.assignedMaterial == materialTileObjects[i].GetComponent<UITileSelector>().materialTileObject)
            {
                materialHighlight.SetActive(true);
                materialHighlight.transform.position = materialTileObjects[i].transform.position;
                selectedMaterialTileIndex = i; 
                return; 
            }
        }
        // Also reached when currentSurface is null or there are no tiles.
        selectedMaterialTileIndex = -1; 
    }    
    
    /// <summary>
    /// A painted surface opens the Paint tab; otherwise the Tile tab is scrolled to the selected
    /// tile.
    /// </summary>
    public void ShowHighlightedTile()
    {
        if (currentSurface.assignedMaterial == null) ShowHighlightedMaterialTile(UITabMaterialsController.TabMatType.Paint);
        else ShowHighlightedMaterialTile(UITabMaterialsController.TabMatType.Tile); 
    }

    /// <summary>
    /// This waits one frame, fewer than HighlightMaterialTile waits, so it uses whatever index is
    /// stored when it runs.
    /// </summary>
    async void ShowHighlightedMaterialTile(UITabMaterialsController.TabMatType tabMatType)
    {
        await new WaitForEndOfFrame();

        foreach (UITabMaterialsController tab in matTabs)
        {
            if (tab.tabMatInfo.tabMatType == tabMatType)
            {
                tab.tabMatInfo.tabTitle.color = tabActive; //Selected Color
                tab.tabMatInfo.bottomBar.SetActive(true);
                tab.tabMatInfo.tabPanel.SetActive(true);
            }
            else
            {
                tab.tabMatInfo.tabTitle.color = tabInactive;
                tab.tabMatInfo.bottomBar.SetActive(false);
                tab.tabMatInfo.tabPanel.SetActive(false);
            }
        }

        if (tabMatType == UITabMaterialsController.TabMatType.Paint)
        {
            paintColourPaletteManager.ShowHighlightedPaintTile();
        }
        else
        {
            // Integer division groups tiles into rows of three, e.g. index 7 of 10 tiles: row 2 of
            // last row 3, value 1 - 2/3 ≈ 0.33. With one row the divisor is kept at 1, so the value
            // is 1, and an index of -1 gives row 0.
            materialsContainerScrollbar.value = (1f - ((selectedMaterialTileIndex / 3) / (Math.Max(1, (materialTileObjects.Count - 1) / 3) * 1f)));
        }
    }


    #region Build Panel with Tiles
    /// <summary>
    /// Each instance is named from the container's child count after adding, e.g. a container that
    /// already has 2 children names its new tile "PAINT_IMG_Tile_3".
    /// </summary>
    public void PopulateContainerWithPaints()
    {
        foreach (PaintTileObject tile in paintTiles)
        {
            GameObject tileInstance = Instantiate(prefabPaintsTile, paintsContainer);
            tileInstance.name = "PAINT_IMG_Tile_" + paintsContainer.childCount;

            //Set references for button action
            tileInstance.GetComponent<UIPaintSelector>().uiTabsMaterialManager = this;
            tileInstance.GetComponent<UIPaintSelector>().paintTileObject = tile;

            tileInstance.GetComponent<Image>().color = tile.color;
        }
    }
    /// <summary>
    /// Named the same way as paint tiles. The highlight search at the end runs after this loop,
    /// once every instance is in materialTileObjects.
    /// </summary>
    public void PopulateContainerWithMaterials()
    {
        foreach (MaterialTileObject tile in materialTiles)
        {
            GameObject tileInstance = Instantiate(prefabMaterialTile, materialsContainer);
            tileInstance.name = "MATERIAL_IMG_Tile_" + materialsContainer.childCount;
            tileInstance.GetComponent<Image>().sprite = tile.tileIcon;
            tileInstance.GetComponent<UITileSelector>().materialTileObject = tile;
            tileInstance.GetComponent<UITileSelector>().uiTabsMaterialManager = this;
            materialTileObjects.Add(tileInstance);
        }
        HighlightMaterialTile(); 
    }
    #endregion
    #region Displaying Material Tile information
    /// <summary>
    /// The text is updated and listeners are told first. The highlight follows
    /// currentSurface.assignedMaterial, so it moves to this tile only if a listener has assigned it
    /// to the surface by the time the deferred search runs.
    /// </summary>
    public void SelectMaterialTile(MaterialTileObject tileObject)
    {
        DisplayMaterialTileInformation(tileObject);
        OnMaterialTileSelected?.Invoke(tileObject); 

        HighlightMaterialTile(); 
    }

    void DisplayMaterialTileInformation(MaterialTileObject tileObject)
    {
        productTile.text = tileObject.productTitle;
        productInfo.text = tileObject.productInfo;
    }
    #endregion
    #region Displaying Paint Tile information
    /// <summary>
    /// Paint selection changes only the text and raises the event; the material highlight is left
    /// untouched.
    /// </summary>
    public void SelectPaintTile(PaintTileObject tileObject)
    {
        DisplayPaintTileInformation(tileObject);
        OnPaintTileSelected?.Invoke(tileObject.color); 
    }

    /// <summary>
    /// For a colour that has no tile: name becomes the title, and the info line always reads
    /// "Paint".
    /// </summary>
    public void SelectPaintTile(Color colour, string name = "Paint")
    {
        DisplayPaintTileInformation(colour, name);
        OnPaintTileSelected?.Invoke(colour);
    }

    void DisplayPaintTileInformation(PaintTileObject tileObject)
    {
        productTile.text = tileObject.productTitle;
        productInfo.text = tileObject.productInfo;
    }
    void DisplayPaintTileInformation(Color colour, string name = null)
    {
        productTile.text = name;
        productInfo.text = "Paint";
    }

    #endregion
    #region MaterialTile Functions
    // Returns a MaterialTileObject with the specified product title    
    public MaterialTileObject GetMaterialTile(string materialTileTitle)
    {
        // Linear search that returns the first tile whose title matches exactly (ordinal,
        // case-sensitive), or null. Every tile needs a non-null productTitle.
        foreach (MaterialTileObject tile in materialTiles)
        {
            if (tile.productTitle.Equals(materialTileTitle))
            {
                return tile;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the first tile with this ID, or null. UISpaceFloorPlan uses it for floor and ceiling
    /// IDs.
    /// </summary>
    public MaterialTileObject GetMaterialTile(int materialTileId)
    {
        foreach (MaterialTileObject tile in materialTiles)
        {
            if (tile.materialId == materialTileId)
            {
                return tile;
            }
        }
        return null;
    }
    #endregion
    #region PaintTile Functions
    // Returns a PaintTileObject with the specified product title
    public PaintTileObject GetPaintTile(string paintTileTitle)
    {
        // Same exact first-match search over paintTiles, returning null if nothing matches.
        foreach (PaintTileObject tile in paintTiles)
        {
            if (tile.productTitle.Equals(paintTileTitle))
            {
                return tile;
            }
        }
        return null;
    }
    #endregion
}
