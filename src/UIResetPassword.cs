/*
 * Runs the set-new-password screen. StartResetPassword stores a key and hides the login page
 * elements. OnSaveButton checks both fields and sends the key and new password to
 * RemoteDataService.ResetPassword, then shows a success or failure panel. The checks share the
 * newPassword field: SetConfirmPassword sets it when the two fields match, and SetNewPassword
 * clears it when the rules fail, so only a password that passes both is sent. Errors show as text
 * and as an underline colour from the white-label palette. The log-in and try-again buttons
 * restore the login elements and hand control back to the quick-start window.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System.Linq;

public class UIResetPassword : MonoBehaviour
{
    public UILoginManager uiLoginManager;

    public GameObject resetPasswordSuccessfulPanel;
    public GameObject resetPasswordFailurePanel;
    public GameObject resetPasswordPanel;
    public GameObject loginButtons;
    public GameObject expandLoginButton;
    public GameObject welcomeText;
    public GameObject whatStartText;
    public TMP_InputField newPasswordField;
    public TMP_InputField confirmPasswordField;
    public TMP_Text newPasswordErrorText;
    public TMP_Text confirmPasswordErrorText;
    public Image newPasswordUnderline;
    public Image confirmPasswordUnderline;

    /// <summary>
    /// Set by StartResetPassword and sent with the new password, so that call must come before
    /// saving.
    /// </summary>
    string hubspotKey;
    string newPassword;
    string errorNewPassConditions = "Please input minimum of 9 characters with at least 1 letter and number.";
    string errorNewPassMisMatch = "The password and confirmation password do not match.";


    [Header("Colours")]
    public PaletteColor NeutralColor;
    public PaletteColor SelectedColor;
    public PaletteColor InvalidColor;

    /// <summary>
    /// Each read looks the colour up again in WhiteLabelConfig.
    /// </summary>
    public Color neutralColour { get {return DORRATEC.WhiteLabelConfig.GetColor(NeutralColor);}}
    public Color selectedColour { get {return DORRATEC.WhiteLabelConfig.GetColor(SelectedColor);}}
    public Color invalidColour { get {return DORRATEC.WhiteLabelConfig.GetColor(InvalidColor);}}

    public void StartResetPassword(string key) {
        hubspotKey = key;
        loginButtons.SetActive(false);
        expandLoginButton.SetActive(false);
        welcomeText.SetActive(false);
        whatStartText.SetActive(false);
    }

    public void SetNewPassword(string newPass) {
        // Needs a digit, a letter and more than 8 characters: "abc123456" (9 characters) passes,
        // "abcdefghi" fails for having no digit.
        if (!newPass.Any(char.IsDigit) || !newPass.Any(char.IsLetter) || newPass.Length <= 8) {
            // Only clears on failure; a valid password leaves the value set by SetConfirmPassword.
            newPassword = "";
            newPasswordErrorText.text = errorNewPassConditions;
            newPasswordUnderline.color = invalidColour;
        }                  
    }

    public void SetConfirmPassword(string confirmPass) {
        // Compares against the field text, not newPassword; on save the rules check runs after this
        // one, so a weak password that matches is still refused.
        if (confirmPass.Equals(newPasswordField.text)) {
            // The value sent is set here; OnSaveButton's rules check then clears a weak one.
            newPassword = confirmPass;
        }
        else {
            newPassword = "";
            confirmPasswordErrorText.text = errorNewPassMisMatch;
            confirmPasswordUnderline.color = invalidColour;
        }                  
    }

    /// <summary>
    /// Field 0 is the new password and 1 the confirmation; each call flips between hidden and plain
    /// text.
    /// </summary>
    public void OnShowPasswordToggle(int field) {
        switch(field) {
            case 0:             
                if (newPasswordField.contentType == TMP_InputField.ContentType.Password) {
                    newPasswordField.contentType = TMP_InputField.ContentType.Standard;
                }
                else {
                    newPasswordField.contentType = TMP_InputField.ContentType.Password;
                }
                // Gives focus back to the field after its content type changes.
                newPasswordField.Select();
                break;
            case 1: 
                if (confirmPasswordField.contentType == TMP_InputField.ContentType.Password) {
                    confirmPasswordField.contentType = TMP_InputField.ContentType.Standard;
                }
                else {
                    confirmPasswordField.contentType = TMP_InputField.ContentType.Password;
                }                
                confirmPasswordField.Select();
                break;
            default: break;
        }
    }

    /// <summary>
    /// Resets the error text and the underline colour of one field; other numbers do nothing.
    /// </summary>
    public void ClearErrors(int field) {
        switch(field) {
            case 0:
                newPasswordErrorText.text = "";
                newPasswordUnderline.color = neutralColour;
                break;
            case 1:
                confirmPasswordErrorText.text = "";
                confirmPasswordUnderline.color = neutralColour;
                break;
            default: break;
        }
    }

    public async void OnSaveButton() {
        // Old errors are cleared first, so only this attempt's failures show.
        ClearErrors(0);
        ClearErrors(1);

        // Order matters: the rules check runs last, so a weak password that matches is not sent.
        SetConfirmPassword(confirmPasswordField.text);
        SetNewPassword(newPasswordField.text);

        // An empty value means a check failed; nothing is sent and the form stays open with its
        // errors.
        if (!string.IsNullOrEmpty(newPassword)) {
            bool success = await DORRATEC.NetworkService.RemoteDataService.Instance.ResetPassword(hubspotKey, newPassword);
            // The form is hidden whatever the result, and just one of the two result panels shows.
            resetPasswordPanel.SetActive(false);
            resetPasswordSuccessfulPanel.SetActive(success);
            resetPasswordFailurePanel.SetActive(!success);
        }
    }

    public void OnLogInButton() {
        // Hides this screen before the window grows back to the login view.
        gameObject.SetActive(false);
        loginButtons.SetActive(true);
        expandLoginButton.SetActive(true);
        welcomeText.SetActive(true);
        whatStartText.SetActive(true);
        uiLoginManager.uiQuickStartWindowController.ShowLogin();
    }

    public void OnTryAgainButton() {
        loginButtons.SetActive(true);
        expandLoginButton.SetActive(true);
        welcomeText.SetActive(true);
        whatStartText.SetActive(true);
        // Returns to the forgot-password flow, growing the window first if needed.
        uiLoginManager.uiQuickStartWindowController.ShowForgotPassword();
        gameObject.SetActive(false);
    }
}
