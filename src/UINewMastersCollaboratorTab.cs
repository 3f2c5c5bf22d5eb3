using TMPro;
using UnityEngine;

public class UINewMastersCollaboratorTab : MonoBehaviour
{
    public TMP_Text emailText;
    int index;
    UINewMastersValidator newMastersValidator;

    public void Init(string email, int index, UINewMastersValidator newMastersValidator)
    {
        emailText.text = email;
        this.index = index;
        this.newMastersValidator = newMastersValidator;
    }

    /// <summary>
    /// The validator renumbers the tabs after one is removed, so the index follows the
    /// collaborator's position.
    /// </summary>
    public int UpdateIndex(int i) => index = i;

    public void OnChangePermissions(int permission)
    {
        if (newMastersValidator == null)
            return;

        newMastersValidator.ChangeCollaboratorPermission(index, permission);
    }
}
