/*
 * Holds one material tab's settings and UI references. A click passes them to
 * UITabsMaterialManager, which shows this tab's panel and hides the others.
 */
using UnityEngine;
using TMPro;

public class UITabMaterialsController : MonoBehaviour
{
    public enum TabMatType { Tile, Paint };

    [System.Serializable]
    public class TabMatInfo
    {        
        public string panelTitle;
        /// <summary>
        /// The manager also finds tabs by this type when it chooses Tile or Paint on its own.
        /// </summary>
        public TabMatType tabMatType;             
        public TextMeshProUGUI tabTitle;        
        public GameObject bottomBar;
        public GameObject tabPanel;
    }
    public TabMatInfo tabMatInfo;
    public UITabsMaterialManager uiTabsManager;

    public void TabClicked()
    {        
        uiTabsManager.ActivatePanel(tabMatInfo);
    }

}
