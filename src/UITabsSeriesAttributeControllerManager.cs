/*
 * Switches series-attribute tabs for the given tab. Only its bar is shown, only its button is
 * disabled so it can't be clicked again, and its name takes the tab's own active colour while the
 * others take the palette's inactive colour. Its panel is moved to the front. The three arrays are
 * each matched by reference on their own, so they don't need the same length or order.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UITabsSeriesAttributeControllerManager : MonoBehaviour
{
    public PaletteColor InactiveColor;

    public GameObject[] activeBars;
    public TextMeshProUGUI[] TabNames;
    public Button[] buttons;

    private Color inactiveColor => DORRATEC.WhiteLabelConfig.GetColor(InactiveColor);
    public void ActivatePannel(UiTabsSeriesAttributeController.TabInfo activeTab)
    {
        for (int i = 0; i < activeBars.Length; i++)
        {
            if (activeBars[i] == activeTab.activeBar)
            {
                activeBars[i].SetActive(true);               
            }
            else{
                activeBars[i].SetActive(false);
            }
        }

        for (int i = 0; i < buttons.Length; i++)
        {
            if (buttons[i] == activeTab.btn)
            {
                buttons[i].enabled = false;
            }
            else
            {
                buttons[i].enabled = true;
            }
        }

        for (int i = 0; i < TabNames.Length; i++)
        {
            if (TabNames[i] == activeTab.tabName)
            {
                TabNames[i].color = activeTab.activeColor;
                
            }
            else
            {
                TabNames[i].color = inactiveColor;
            }
        }

        // In Unity UI the last sibling is drawn on top, so this panel covers the others.
        activeTab.tabPannel.SetAsLastSibling();
    }
}
