using System.Collections.Generic;
using VSBCommon.Remote.Types;
using TMPro;
using UnityEngine;

/// <summary>
/// One row in the masters list. The manager hides the pooled rows and Init shows and fills one.
/// </summary>
public class UIMastersSelection : MonoBehaviour
{
    public TMP_Text mastersTitle;

    public string mastersId;
    public ProjectResult mastersResult;

    public UISpecSelectionManager uiSpecSelectionManager;

    public Transform editOptionsButton;

    public void Init(UISpecSelectionManager uiSpecSelectionManager, ProjectResult masters)
    {
        this.uiSpecSelectionManager = uiSpecSelectionManager;
        mastersResult = masters;
        mastersId = masters.id.ToString();
        mastersTitle.text = masters.name;
        gameObject.SetActive(true);
    }

    public void OnSelected()
    {
        uiSpecSelectionManager.SelectProject(mastersId, mastersTitle.text, new List<SpecId>(mastersResult.specs), true);
    }

    public void OnEditOptionsButton()
    {
        uiSpecSelectionManager.ShowEditMastersOptions(mastersId, editOptionsButton);
    }
}
