/*
 * A project tab built on the spec-tab base that sends close and select to the manager using its
 * search id.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIProjectSelectionTab : UISpecSelectionTab
{
    public override void OnCloseButton()
    {
        uiSpecSelectionManager.OnCloseProjectButton(tabSearchId);
    }

    public override void OnEditOptionsButton()
    {
    }

    public override void OnSelected(bool isOn)
    {
        // Toggles also report being switched off, and only switching on selects.
        if(!isOn)
        {
            return;
        }

        uiSpecSelectionManager.SelectProject(tabSearchId, tabName.text, specs, false, true);
    }
}
