using UnityEngine;

/// <summary>
/// Sits on each paint swatch and passes a click back to the manager with the swatch's paint.
/// </summary>
public class UIPaintSelector : MonoBehaviour
{
    public PaintTileObject paintTileObject;
    public UITabsMaterialManager uiTabsMaterialManager;

    public void SelectedTile()
    {
        uiTabsMaterialManager.SelectPaintTile(paintTileObject);
        // The surface has taken the paint, so the highlights move to it.
        uiTabsMaterialManager.HighlightTile();
    }
}
