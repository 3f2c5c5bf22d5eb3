/*
 * Each download tab keeps its id and UI parts in a TabInfo and, when clicked, passes that TabInfo
 * to the shared UIDownloadTabsManager, which picks the active tab by reference.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace DORRATEC
{
    public class UIDownloadTabController : MonoBehaviour
    {
        public TabInfo tabInfo;
        public UIDownloadTabsManager uiDownloadTabsManager;

        #region UI Helpers
        public void TabClicked()
        {
            uiDownloadTabsManager.ActivatePanel(tabInfo);
        }
        #endregion

        [System.Serializable]
        public class TabInfo
        {
            public enum TabId
            {
                Gallery,
                Brochure,
                SpecificationBooklet,
                Submittal,
                Schedule,
                LongSpec,
                ShortSpec,
                ManufacturerSpecSheet,
                Revit,
                CSI
            }

            public TabId tabId;
            public Image barImage;
            public TextMeshProUGUI title;
            /// <summary>
            /// On activation this panel is moved to the end of its sibling list, which makes it
            /// draw over the other panels.
            /// </summary>
            public Transform tabPanel;
        }
    }
}
