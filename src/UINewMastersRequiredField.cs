using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UINewMastersRequiredField : MonoBehaviour
{
    public UINewMastersValidator uiNewMastersValidator;
    public Image underline;
    public TMP_Text titleText;
    public TMP_Text errorText;

    public void CheckIfEmpty(string text)
    {
        // Null and "" both count as empty; whitespace-only text counts as filled.
        if (string.IsNullOrEmpty(text)) { ShowError(); } else { ClearError(); }
    }

    void OnEnable()
    {
        // Falls back to a scene search only when no validator was assigned in the Inspector.
        if (uiNewMastersValidator == null) { uiNewMastersValidator =  FindObjectOfType<UINewMastersValidator>(); }
    }

    public void ShowError()
    {
        underline.color = uiNewMastersValidator.invalidColour;
        titleText.color = uiNewMastersValidator.invalidColour;
        errorText.text = "Required";
    }

    public void ClearError()
    {
        underline.color = uiNewMastersValidator.neutralColour;
        titleText.color = uiNewMastersValidator.neutralColour;
        errorText.text = "";
    }

    public void OnSelectField()
    {
        ClearError();
        // Set after ClearError, which resets the underline to neutral, so the selected colour wins
        // while the field is being edited.
        underline.color = uiNewMastersValidator.selectedColour;
    }

    public void OnDisable()
    {
        // Resets colours and message so the field shows no stale error when the form is shown
        // again.
        ClearError();
    }
}
