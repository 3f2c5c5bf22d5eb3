/*
 * Passes a tab's click to the shared tabs manager, which recolours every tab and brings this tab's
 * panel to the front.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DORRATEC
{
    public class UITabController : MonoBehaviour
    {
        [System.Serializable]
        public class TabInfo
        {
            public enum TabId
            {
                RoomTemplates,
                ProductCatalog,
                MySpec,
                OfflineProducts
            }

            public TabId tabId;
            public Image tabImage;
            public Image iconImage;
            public Transform tabPanel;
        }

        public TabInfo tabInfo;
        public UITabsManager uiTabsManager;


        public void TabClicked()
        {
            // The manager matches by reference, so this tabInfo instance must be the one held by a
            // tab in the manager's list.
            uiTabsManager.ActivatePanel(tabInfo);
        }

    }
}
