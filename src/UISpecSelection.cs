/*
 * A spec row whose select and edit-options handlers send its stored id to the shared
 * UISpecSelectionManager.
 */
using VSBCommon.Remote.Types;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UISpecSelection : MonoBehaviour
{
    public TMP_Text specName;
    public TMP_Text modifiedDate;
    public TMP_Text specIdText;

    public string specId;

    public UISpecSelectionManager uiSpecSelectionManager;

    public Transform editOptionsButton;

    public void OnSelected()
    {
        // The name comes from the label's current text, not from a stored field.
        uiSpecSelectionManager.SelectSpec(specId, specName.text);
    }

    public void OnEditOptionsButton()
    {
        uiSpecSelectionManager.ShowEditSpecOptions(specId, editOptionsButton);
    }
}
