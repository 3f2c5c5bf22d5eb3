using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UILoginRequiredField : MonoBehaviour
{
    public UILoginManager uiLoginManager;
    public Image underline;
    public TMP_Text titleText, errorText;

    public void ShowError()
    {
        // The colours come from the login manager, so it must be assigned in the Inspector.
        underline.color = uiLoginManager.invalidColour;
        titleText.color = uiLoginManager.invalidColour;
        errorText.text = "Required.";
    }

    public void ClearError()
    {
        underline.color = uiLoginManager.neutralColour;
        titleText.color = uiLoginManager.neutralColour;
        errorText.text = "";
    }
}
