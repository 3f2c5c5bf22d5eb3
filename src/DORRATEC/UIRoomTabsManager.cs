/*
 * Keeps one room tab highlighted and its panel in front. The colors come from WhiteLabelConfig
 * palette entries, looked up each time they are used. The initial tab is activated only when
 * WhiteLabelConfig raises OnColorPalletePopulated while this component is enabled, so the palette
 * is filled before any color is applied.
 */
using UnityEngine;
using System.Collections.Generic;

namespace DORRATEC {
    public class UIRoomTabsManager : MonoBehaviour {
        public UIRoomTabController.TabInfo.TabId initialTab;
        public List<UIRoomTabController> tabs;

        [Space (10f)]
        public PaletteColor TabActive;
        public PaletteColor TabInactive;

        [Space (10f)]
        public PaletteColor IconActive;
        public PaletteColor IconInactive;

        /// <summary>
        /// Each of these properties looks the color up on every access, so a repopulated palette is
        /// used by the next ActivatePanel.
        /// </summary>
        public Color tabActive
        {
            get
            {
                return WhiteLabelConfig.GetColor(TabActive);
            }
        }
        public Color tabInactive
        {
            get
            {
                return WhiteLabelConfig.GetColor(TabInactive);
            }
        }
        public Color iconActive
        {
            get
            {
                return WhiteLabelConfig.GetColor(IconActive);
            }
        }

        public Color iconInactive
        {
            get
            {
                return WhiteLabelConfig.GetColor(IconInactive);
            }
        }

        private void OnEnable()
        {
            WhiteLabelConfig.OnColorPalletePopulated += Init;
        }

        private void OnDisable()
        {
            WhiteLabelConfig.OnColorPalletePopulated -= Init;
        }

        private void Init()
        {
            foreach (UIRoomTabController tab in tabs) {
                // Only the first tab whose id matches initialTab is activated; if none matches, no
                // tab is highlighted.
                if (tab.tabInfo.tabId == initialTab) {

                    ActivatePanel (tab.tabInfo);
                    break;
                }
            }
        }

        public void ActivatePanel (UIRoomTabController.TabInfo tabinfo) {
            foreach (UIRoomTabController tab in tabs) {
                // TabInfo is compared by reference, not by tabId, so the argument must be the
                // TabInfo object of one of these tabs.
                if (tab.tabInfo != tabinfo) {
                    tab.tabInfo.tabIcon.color = iconInactive;
                    tab.tabInfo.title.color = tabInactive;
                    tab.tabInfo.barImage.enabled = false;
                    tab.tabInfo.barImage.color = tabInactive;
                } else {

                    tab.tabInfo.tabIcon.color = iconActive;
                    tab.tabInfo.title.color = tabActive;
                    tab.tabInfo.barImage.enabled = true;
                    tab.tabInfo.barImage.color = tabActive;
                    // Makes this panel the last child of its parent so the UI draws it above
                    // earlier siblings; the other panels are not deactivated.
                    tab.tabInfo.tabPanel.transform.SetAsLastSibling ();
                }
            }
        }
    }
}
