/// <summary>
/// A reference to one palette colour, set in the inspector: the category (a field of
/// ColorPaletteResult, such as "primary") and the colour's name in it (such as "main").
/// </summary>
[System.Serializable]
public class PaletteColor
{
    public string ColorCategory;
    public string ColorName;
}
