using System.Linq;
using UnityEngine;

/// <summary>
/// The paint swatches of the finishes panel: builds them and marks the one the current surface
/// is painted with.
/// </summary>
public class UIPaintColourPaletteManager : MonoBehaviour
{
    public UITabsMaterialManager uiTabsMaterialManager;
    public GameObject paintHighlight;

    private void Start()
    {
        uiTabsMaterialManager.PopulateContainerWithPaints();
    }

    /// <summary>
    /// The highlight sits on the swatch of the surface's colour; it hides when the surface has a
    /// material, or a colour no swatch has.
    /// </summary>
    public void HighlightPaintTile()
    {
        DORRATEC.RoomSurface surface = uiTabsMaterialManager.currentSurface;
        UIPaintSelector swatch = surface == null || surface.assignedMaterial != null ? null
            : uiTabsMaterialManager.paintsContainer.GetComponentsInChildren<UIPaintSelector>().FirstOrDefault(p => p.paintTileObject.color == surface.assignedColor);
        paintHighlight.SetActive(swatch != null);
        if (swatch != null)
        {
            paintHighlight.transform.position = swatch.transform.position;
        }
    }

    /// <summary>
    /// The swatches all fit the panel, so showing the highlighted one is highlighting it.
    /// </summary>
    public void ShowHighlightedPaintTile()
    {
        HighlightPaintTile();
    }
}
