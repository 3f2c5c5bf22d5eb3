using UnityEngine;

/// <summary>
/// A finish the user can pick for a wall, floor or ceiling: its tile in the materials tab and the
/// text shown for it.
/// </summary>
public class MaterialTileObject : ScriptableObject
{
    public int materialId;
    public string productTitle;
    [TextArea]
    public string productInfo;
    public Color color;
    public Sprite tileIcon;
}
