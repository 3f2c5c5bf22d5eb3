/*
 * A project row in a selection list: its button handlers send the stored project id, the visible
 * name, the spec list or the edit button to the shared UISpecSelectionManager, which does the
 * rest.
 */
using System.Collections.Generic;
using VSBCommon.Remote.Types;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIProjectSelection : MonoBehaviour
{
    public TMP_Text projectName;
    public TMP_Text detailsText;
    public TMP_Text projectIdText;
    public Image collaboratorImage;

    public Sprite nonCollaboratorSprite;
    public Sprite collaboratorSprite;
    public Sprite viewOnlySprite;

    public string projectId;
    public List<SpecId> specs;

    public UISpecSelectionManager uiSpecSelectionManager;

    public Transform editOptionsButton;

    public void OnSelected()
    {
        // The name comes from the label's current text, and the last argument is false here but
        // true in the tab's call.
        uiSpecSelectionManager.SelectProject(projectId, projectName.text, specs, false, false);
    }

    public void OnEditOptionsButton()
    {
        uiSpecSelectionManager.ShowEditProjectOptions(projectId, editOptionsButton);
    }
}
