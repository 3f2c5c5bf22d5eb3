/*
 * Applies palette colors to the Button on the same object. The base ColorOverride calls SetColor
 * when the component is enabled and a palette exists. It calls it again each time the palette is
 * populated while the component stays enabled. There are five slots: normal (from colorRef),
 * disabled, highlighted, pressed and selected. A slot is replaced only when its reference is set
 * and the lookup returns something other than magenta; every other slot keeps its current value.
 */
using UnityEngine;
using UnityEngine.UI;

///<Summary>
/// This scrip is used to dynamically adjust the button color blocks on button selection
/// This script is NOT used for adjusting regular image/text, see ColorOverride for that
///</summary>

[RequireComponent (typeof(Button))]
public class ButtonColorsOverride : ColorOverride
{
    public PaletteColor disabledColorRef;
    public PaletteColor highlightColorRef;
    public PaletteColor pressedColorRef;
    public PaletteColor selectedColorRef;

    private Button btn;

    protected override void SetColor()
    {
        // The button is looked up once and cached, because SetColor can run again each time the
        // palette is populated.
        if(btn == null)
        {
            btn = GetComponent<Button>();
        }
        if (btn == null)
        {
            Debug.LogError("Cannot find a button component on " + gameObject.name);
            return;
        }

        // ColorBlock is a struct, so the edits below change a copy. Nothing reaches the button
        // until the copy is assigned back at the end.
        ColorBlock colors = btn.colors;

        if(colorRef != null)
        {
            Color themeColor = GetColor(colorRef);
            // Magenta means GetColor found no usable entry, and GetColor has already logged it. In
            // that case the slot keeps its existing value. A palette entry that is exactly magenta
            // is treated the same way.
            if (themeColor != missingColor)
            {
                colors.normalColor = themeColor;
            }
         }

        if (disabledColorRef != null)
        {
            Color themeColor = GetColor(disabledColorRef);
            if (themeColor != missingColor)
            {
                colors.disabledColor = themeColor;
            }
        }

        if (highlightColorRef != null)
        {
            Color themeColor = GetColor(highlightColorRef);
            if (themeColor != missingColor)
            {
                colors.highlightedColor = themeColor;
            }
        }

        if (pressedColorRef != null)
        {
            Color themeColor = GetColor(pressedColorRef);
            if (themeColor != missingColor)
            {
                colors.pressedColor = themeColor;
            }
        }

        if (selectedColorRef != null)
        {
            Color themeColor = GetColor(selectedColorRef);
            if (themeColor != missingColor)
            {
                colors.selectedColor = themeColor;
            }
        }

        //apply the values
        btn.colors = colors;
    }

}
