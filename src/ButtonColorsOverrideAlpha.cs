/*
 * Applies palette colors to the Button's color block in the same way as ButtonColorsOverride,
 * except that only the RGB of each palette color is used. The alpha of the slot being replaced is
 * kept. For example, a pressed slot at alpha 0.5 given an opaque palette red becomes red at alpha
 * 0.5. Slots with no reference, or whose lookup returns magenta, stay unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

///<Summary>
/// This scrip is used to dynamically adjust the button color blocks on button selection
/// This script is NOT used for adjusting regular image/text, see ColorOverride for that
///</summary>

[RequireComponent(typeof(Button))]
public class ButtonColorsOverrideAlpha : ColorOverride
{
    public PaletteColor disabledColorRef;
    public PaletteColor highlightColorRef;
    public PaletteColor pressedColorRef;
    public PaletteColor selectedColorRef;

    private Button btn;

    protected override void SetColor()
    {
        if (btn == null)
        {
            btn = GetComponent<Button>();
        }
        if (btn == null)
        {
            Debug.LogError("Cannot find a button component on " + gameObject.name);
            return;
        }

        // This is a local copy of the struct, edited slot by slot and written back to the button
        // once at the end.
        ColorBlock colors = btn.colors;

        if (colorRef != null)
        {
            Color themeColor = GetColor(colorRef);
            if (themeColor != missingColor)
            {
                // Alpha is read from btn.colors, the button's current block, rather than from the
                // local copy. Each slot is read before it is written, so both sources give the
                // same alpha here.
                themeColor.a = btn.colors.normalColor.a;
                colors.normalColor = themeColor;
            }
        }

        if (disabledColorRef != null)
        {
            Color themeColor = GetColor(disabledColorRef);
            if (themeColor != missingColor)
            {
                themeColor.a = btn.colors.disabledColor.a;
                colors.disabledColor = themeColor;
            }
        }

        if (highlightColorRef != null)
        {
            Color themeColor = GetColor(highlightColorRef);
            if (themeColor != missingColor)
            {
                themeColor.a = btn.colors.highlightedColor.a;
                colors.highlightedColor = themeColor;
            }
        }

        if (pressedColorRef != null)
        {
            Color themeColor = GetColor(pressedColorRef);
            if (themeColor != missingColor)
            {
                themeColor.a = btn.colors.pressedColor.a;
                colors.pressedColor = themeColor;
            }
        }

        if (selectedColorRef != null)
        {
            Color themeColor = GetColor(selectedColorRef);
            if (themeColor != missingColor)
            {
                themeColor.a = btn.colors.selectedColor.a;
                colors.selectedColor = themeColor;
            }
        }

        //apply the values
        btn.colors = colors;
    }

}
