/*
 * Keeps exactly one settings tab highlighted. When the white-label palette is populated, it
 * activates the tab whose id matches initialTab; after that, each tab click passes its TabInfo
 * here. The colours are read from the palette through the two properties on every call, so they
 * always match the current palette.
 */
using System.Collections.Generic;
using UnityEngine;
using DORRATEC;

namespace DORRATEC
{
    public class UISettingsTabManager : MonoBehaviour
    {
        public int initialTab = 0;
        public List<UISettingsTabController> tabs;


        [Space(10)]
        public PaletteColor TabActive;
        public PaletteColor TabInactive;
        public Color tabActive { get { return WhiteLabelConfig.GetColor(TabActive); } }
        public Color tabInactive { get { return WhiteLabelConfig.GetColor(TabInactive); } }

        /// <summary>
        /// Init runs only for palette events raised while this component is enabled.
        /// </summary>
        private void OnEnable(){
            // subscribe to the LoadConfig event
            WhiteLabelConfig.OnColorPalletePopulated += Init;

        }

        private void OnDisable()
        {
            // unsubscribe to the LoadConfig event
            WhiteLabelConfig.OnColorPalletePopulated -= Init;

        }
        private void Init(){

            // Only the first tab with a matching id is activated. If no tab matches, no tab is
            // highlighted.
            foreach(UISettingsTabController tab in tabs){
                if(tab.tabInfo.tabId == initialTab){
                    ActivatePanel(tab.tabInfo);
                    return;
                }
            }

        }
        public void ActivatePanel(UISettingsTabController.TabInfo tabinfo)
        {
            foreach (UISettingsTabController _tab in tabs)
            {
                // TabInfo is compared by reference, so only the tab whose own TabInfo was passed
                // in becomes active.
                if (_tab.tabInfo != tabinfo)
                {
                    _tab.tabInfo.title.color = tabInactive;
                    _tab.tabInfo.iconImage.color = tabInactive;
                    _tab.tabInfo.barImage.gameObject.SetActive(false);
                }
                else
                {
                    _tab.tabInfo.title.color = tabActive;
                    _tab.tabInfo.iconImage.color = tabActive;
                    _tab.tabInfo.barImage.color = tabActive;
                    _tab.tabInfo.barImage.gameObject.SetActive(true);
                    // Moving the panel to the last sibling draws it over the other panels that
                    // share its parent.
                    _tab.tabInfo.tabPanel.transform.SetAsLastSibling();
                }
            }
        }
    }
}
