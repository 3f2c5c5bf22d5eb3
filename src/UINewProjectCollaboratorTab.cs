/*
 * Shows one collaborator's email in a row and forwards permission changes for that row to the
 * validator, using the row's stored index. Until Init runs, the validator is null and permission
 * changes are ignored.
 */
using TMPro;
using UnityEngine;

public class UINewProjectCollaboratorTab : MonoBehaviour
{
    public TMP_Text emailText;
    int index;
    UINewProjectValidator newProjectValidator;

    public void Init(string email, int index, UINewProjectValidator newProjectValidator)
    {
        emailText.text = email;
        this.index = index;
        this.newProjectValidator = newProjectValidator;
    }

    /// <summary>
    /// The assigned index is also returned to the caller.
    /// </summary>
    public int UpdateIndex(int i) => index = i;
    public void OnChangePermissions(int permission)
    {
        if (newProjectValidator == null)
            return;

        Debug.Log($"Changing permission to {permission}");
        newProjectValidator.ChangeCollaboratorPermission(index, permission);
    }
}
