/*
 * Holds the visuals of one settings tab. When the tab is clicked, it passes its TabInfo to
 * UISettingsTabManager, which recolours every tab and brings this tab's panel to the front.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DORRATEC
{
    public class UISettingsTabController : MonoBehaviour
    {
        [System.Serializable]
        public class TabInfo
        {
            public int tabId;
            public Image barImage;
            public Image iconImage;
            public TextMeshProUGUI title;
            public Transform tabPanel;

        }
        public TabInfo tabInfo;
        public UISettingsTabManager uiSettingsTabManager;

        public void TabClicked()
        {
            uiSettingsTabManager.ActivatePanel(tabInfo);
        }
    }
}
