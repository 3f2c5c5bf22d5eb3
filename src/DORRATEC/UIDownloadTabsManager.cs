/*
 * Controls which download tab looks active and which panel sits on top. While enabled it listens
 * for the colour palette being filled, then activates the tab whose id equals initialTab. It also
 * listens for state changes and shows the current spec's name on entering RoomEdit3D.
 * ActivatePanel restyles every tab: the matching one gets the active colour, a visible bar and its
 * panel raised to the top, and all others get the inactive colour with their bar hidden.
 */
using System.Collections.Generic;
using UnityEngine;
using static DORRATEC.UIDownloadTabController;
using TMPro;

namespace DORRATEC
{
    public class UIDownloadTabsManager : MonoBehaviour
    {
        public TabInfo.TabId initialTab;
        public List<UIDownloadTabController> tabs;
        [Space(10)]
        public PaletteColor TabActive;
        public PaletteColor TabInactive;

        [Space (10)]
        public TMP_Text specNameText;

        /// <summary>
        /// Both colours are read from WhiteLabelConfig on each access, so a changed palette shows
        /// the next time a tab is activated.
        /// </summary>
        public Color tabActive { get => WhiteLabelConfig.GetColor(TabActive); }
        public Color tabInactive { get => WhiteLabelConfig.GetColor(TabInactive); }

        private void OnEnable()
        {
            WhiteLabelConfig.OnColorPalletePopulated += Init;
            StateManager.Instance.OnStateEnterCallback += SetSpec;
        }

        private void OnDisable()
        {
            WhiteLabelConfig.OnColorPalletePopulated -= Init;
            if(StateManager.Instance != null)
            {
                StateManager.Instance.OnStateEnterCallback -= SetSpec;
            }

        }

        protected void SetSpec(VSBState state)
        {
            if (state == VSBState.RoomEdit3D)
            {
                specNameText.text = SpecBuilder.Instance.currentSpec.name;
            }
        }

        void Init()
        {
            foreach (UIDownloadTabController tab in tabs)
            {
                if (tab.tabInfo.tabId == initialTab)
                {
                    ActivatePanel(tab.tabInfo);
                    // Stops at the first tab whose id matches; if none matches, no tab is
                    // activated.
                    return;
                }
            }
        }

        public void ActivatePanel(TabInfo tabinfo)
        {
            foreach (UIDownloadTabController tab in tabs)
            {
                // TabInfo is compared by reference, so a TabInfo not held by one of these tabs
                // leaves every tab inactive.
                if (tab.tabInfo != tabinfo)
                {
                    tab.tabInfo.title.color = tabInactive;
                    tab.tabInfo.barImage.enabled = false;
                    tab.tabInfo.barImage.gameObject.SetActive(false);
                }
                else
                {
                    tab.tabInfo.title.color = tabActive;
                    tab.tabInfo.barImage.enabled = true;
                    tab.tabInfo.barImage.gameObject.SetActive(true);
                    tab.tabInfo.barImage.color = tabActive;
                    tab.tabInfo.tabPanel.transform.SetAsLastSibling();
                }
            }
        }
    }
}
