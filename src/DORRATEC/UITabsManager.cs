/*
 * Keeps one tab highlighted among a list of tab controllers. The chosen tab and its icon get the
 * active palette colours, and the rest get the inactive ones. The chosen tab's panel moves to the
 * end of its siblings so it draws on top. The initial tab is shown only when the white-label
 * palette reports it is populated while this component is enabled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DORRATEC
{
    public class UITabsManager : MonoBehaviour
    {
        public UITabController.TabInfo.TabId initialTab;
        public List<UITabController> tabs;

        [Space(10)]
        public PaletteColor TabActive;
        public PaletteColor TabInactive;

        [Space(10)]
        public PaletteColor IconActive;
        public PaletteColor IconInactive;

        /// <summary>
        /// These are resolved through the white-label palette on each read. Before the palette
        /// exists they give an all-zero Color.
        /// </summary>
        public Color tabActive => WhiteLabelConfig.GetColor(TabActive);
        public Color tabInactive => WhiteLabelConfig.GetColor(TabInactive);
        public Color iconActive => WhiteLabelConfig.GetColor(IconActive);
        public Color iconInactive => WhiteLabelConfig.GetColor(IconInactive);

        void OnEnable()
        {
            WhiteLabelConfig.OnColorPalletePopulated += Init;
        }

        void OnDisable()
        {
            WhiteLabelConfig.OnColorPalletePopulated -= Init;
        }

        void Init()
        {
            foreach(UITabController tab in tabs)
            {
                if(tab.tabInfo.tabId == initialTab)
                {
                    // Only the first tab whose id matches is activated. If none matches, no tab
                    // changes.
                    ActivatePanel(tab.tabInfo);
                    return;
                }
            }
        }

        public void ActivatePanel(UITabController.TabInfo tabinfo)
        {
            foreach(UITabController tc in tabs)
            {
                // TabInfo is a class, so this compares references. If no tab holds the passed
                // instance, every tab is set inactive.
                if(tc.tabInfo != tabinfo)
                {
                    tc.tabInfo.tabImage.color = tabInactive;
                    tc.tabInfo.iconImage.color = iconInactive;
                }
                else
                {
                    tc.tabInfo.tabImage.color = tabActive;
                    tc.tabInfo.iconImage.color = iconActive;
                    tc.tabInfo.tabPanel.transform.SetAsLastSibling();
                }
            }
        }

    }
}
