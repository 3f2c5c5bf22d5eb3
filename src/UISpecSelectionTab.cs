using System.Collections.Generic;
using VSBCommon.Remote.Types;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A tab of the selection screen showing the specs of one project or master. The manager fills the
/// id, name and spec ids; the tab's toggle sits in the options toggle group with the list toggles.
/// </summary>
public abstract class UISpecSelectionTab : MonoBehaviour
{
    public UISpecSelectionManager uiSpecSelectionManager;
    public string tabSearchId;
    public TMP_Text tabName;
    public List<SpecId> specs;
    public Toggle toggle;

    public abstract void OnCloseButton();

    public virtual void OnEditOptionsButton()
    {
    }

    /// <summary>
    /// Wired to the toggle, which also fires when the tab turns off.
    /// </summary>
    public abstract void OnSelected(bool isOn);
}
