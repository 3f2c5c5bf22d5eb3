/*
 * Marks a required field as invalid or neutral by recolouring its underline and title and setting
 * the error text, using colours held by the shared validator. Null or empty text shows "Required".
 * Selecting the field clears the error and highlights the underline, and disabling the field
 * resets it.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UINewProjectRequiredField : MonoBehaviour
{
    public UINewProjectValidator uiNewProjectValidator;
    public Image underline;
    public TMP_Text titleText, errorText;

    public void CheckIfEmpty(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            ShowError();
            return;
        }
        ClearError();        
    }

    public void ShowError()
    {
        underline.color = uiNewProjectValidator.invalidColour;
        titleText.color = uiNewProjectValidator.invalidColour;
        errorText.text = "Required";
    }

    public void ClearError()
    {
        underline.color = uiNewProjectValidator.neutralColour;
        titleText.color = uiNewProjectValidator.neutralColour;
        errorText.text = "";
    }

    public void OnSelectField()
    {
        // The error is cleared first, so the selected colour then overrides the neutral underline
        // while the title stays neutral.
        ClearError();
        underline.color = uiNewProjectValidator.selectedColour;
    }

    public void OnDisable()
    {
        ClearError();
    }
}
