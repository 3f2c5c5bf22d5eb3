using UnityEngine;
using DORRATEC;

///<Summary>
/// This scrip is used to dynamically adjust the color of images, text, and borders uing UnityEngine.UI components
/// This script is NOT used to color button color routines, there is a seperate script for that called ButtonColorsOverride
///</summary>
public abstract class ColorOverride : MonoBehaviour
{
    public PaletteColor colorRef;
    /// <summary>
    /// Magenta is the sentinel for "no palette colour". A palette entry that is really magenta is
    /// treated as missing too.
    /// </summary>
    protected Color missingColor = Color.magenta;

    protected abstract void SetColor();

    protected void OnEnable()
    {
        // Applies now if the palette is already loaded, and subscribes either way so a later load
        // or reload repaints.
        if (WhiteLabelConfig.ColorPaletteExists)
        {
            SetColor();
        }
        // The handler is removed in OnDisable, so a disabled object is not repainted and not kept
        // alive by the event.
        WhiteLabelConfig.OnColorPalletePopulated += SetColor;
    }

    protected void OnDisable()
    {
        WhiteLabelConfig.OnColorPalletePopulated -= SetColor;
    }

    protected Color GetColor(PaletteColor paletteColor)
    {
        if (!WhiteLabelConfig.ColorPaletteExists)
        {
            return missingColor;
        }
        //if its not set, abort
        if (paletteColor == null)
        {
            return missingColor;
        }
        Color colorSelected = new Color();
        //find theme color in palette
        colorSelected = WhiteLabelConfig.GetColor(paletteColor);
        // Logs which category, name and object failed, so a bad palette reference can be traced.
        if (colorSelected == missingColor)
        {
            Debug.Log("<color=#FFAA00>Somthing went wrong with getting " + paletteColor.ColorCategory + " " + paletteColor.ColorName + " on " + gameObject.name + "</color>");
            return missingColor;
        }
        return colorSelected;
    }
}
