/*
 * When the tab is clicked, its TabInfo is passed to the manager's ActivatePannel.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiTabsSeriesAttributeController : MonoBehaviour
{
    public UITabsSeriesAttributeControllerManager uiTabsSearchResultManager;

    [System.Serializable]
    public class TabInfo
    {
        public Transform tabPannel;
        public GameObject activeBar;

        public TextMeshProUGUI tabName;
        public PaletteColor ActiveColor;
        public Button btn;

        /// <summary>
        /// The color is looked up from the palette on every read.
        /// </summary>
        public Color activeColor { get { return DORRATEC.WhiteLabelConfig.GetColor(ActiveColor); } }
    }

    public TabInfo tabInfo;

    public void TabClicked()
    {
        uiTabsSearchResultManager.ActivatePannel(tabInfo);
    }
}
