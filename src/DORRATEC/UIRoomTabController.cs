/*
 * Represents one room tab button. Its serialized TabInfo holds that tab's icon, bar, title and
 * panel, and a click passes this TabInfo to UIRoomTabsManager, which recolors every tab.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace DORRATEC {
    public class UIRoomTabController : MonoBehaviour {

        [System.Serializable]
        public class TabInfo {
            public enum TabId {
                CreateRoom,
                RoomTemplate,
                RoomDecor
            }

            public TabId tabId;
            public Image tabIcon;
            public Image barImage;
            public TextMeshProUGUI title;
            public Transform tabPanel;
        }
        public TabInfo tabInfo;
        public UIRoomTabsManager uiRoomTabsManager;

        public void TabClicked () {
            uiRoomTabsManager.ActivatePanel(tabInfo);
        }
    }
}
