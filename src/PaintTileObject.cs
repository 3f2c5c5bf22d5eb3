using UnityEngine;

/// <summary>
/// A paint the user can pick for a wall, floor or ceiling: its colour swatch and the text shown
/// for it.
/// </summary>
public class PaintTileObject : ScriptableObject
{
    public Color color;
    public string productTitle;
    [TextArea]
    public string productInfo;
}
