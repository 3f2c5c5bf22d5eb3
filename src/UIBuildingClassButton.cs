using TMPro;
using UnityEngine;

/// <summary>
/// One building class button of the project form, filled from the backend's list by the validator.
/// Pressing it chooses the class, which loads its types, and shows it in the selected colour.
/// </summary>
public class UIBuildingClassButton : MonoBehaviour
{
    public long id;
    public TMP_Text text;
    UINewProjectValidator validator;

    public void SetData(string value, long id, UINewProjectValidator validator)
    {
        text.text = value;
        this.id = id;
        this.validator = validator;
    }

    /// <summary>
    /// The validator unpresses the other buttons with false, which only changes the colour.
    /// </summary>
    public void OnButtonPressed(bool isPressed)
    {
        text.color = isPressed ? validator.selectedColour : validator.neutralColour;
        if (isPressed)
        {
            validator.SetNewProjectBuildingClass(id);
        }
    }
}
