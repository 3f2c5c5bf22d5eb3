/*
 * Fills in the user-settings panel and runs the change-password form. Init shows either a guest
 * placeholder or the remote user's name and email, and puts the default avatar in every user
 * image. It then awaits the user's image id and swaps in the downloaded texture. The three edit
 * handlers check their fields and store only values that pass. OnSaveNewPasswordButton reruns any
 * check that has not passed and calls ChangePassword only when all three hold.
 * OnCloseChangePassword clears both the fields and the stored state.
 */
using UnityEngine;
using DORRATEC;
using TMPro;
using UnityEngine.UI;
using System.Linq;

public class UIUserSettingsManager : MonoBehaviour
{
    [Header("User Info")]
    public TMP_Text buttonNameText;
    public TMP_Text nameText;
    public TMP_Text emailText;
    public RawImage[] userImages;
    public Texture defaultUserImage;
    public PaletteColor DefaultUserImageColor;

    [HeaderAttribute("Change Password")]
    public GameObject closeChangePasswordPanel;
    public TMP_InputField currentPasswordField;
    public TMP_Text currentPasswordErrorText;
    public TMP_InputField newPasswordField;
    public TMP_Text newPasswordErrorText;
    public TMP_InputField confirmPasswordField;
    public TMP_Text confirmPasswordErrorText;
    public UISaveEffects saveEffects;

    /// <summary>
    /// The color is looked up from the palette on every read, so it follows whichever palette is
    /// current.
    /// </summary>
    public Color defaultUserImageColor { get { return WhiteLabelConfig.GetColor(DefaultUserImageColor); } }

    /// <summary>
    /// These are set by the edit handlers and cleared by OnCloseChangePassword. currentPassword and
    /// newPassword hold a value only after it has passed its check; otherwise they are empty.
    /// </summary>
    private string currentPassword;
    private bool isCurrentPasswordVerified;
    private string newPassword;
    private bool isConfirmPasswordMatch;

    /// <summary>
    /// Because this is async void, callers cannot await it, and the user photo may replace the
    /// default after Init has returned.
    /// </summary>
    public async void Init()
    {
        if (VsbApplication.IsGuest == true)
        {
            string guestUserName = "Guest User";
            buttonNameText.text = guestUserName;
            nameText.text = guestUserName;
            emailText.text = "";
        }
        else
        {
            string fullname = UIManager.Instance.remoteDataService.GetGivenName() + " " + UIManager.Instance.remoteDataService.GetFamilyName();
            buttonNameText.text = fullname;
            nameText.text = fullname;
            emailText.text = UIManager.Instance.remoteDataService.GetEmail();
        }
        foreach (RawImage userImage in userImages)
        {
            userImage.texture = defaultUserImage;
            userImage.color = defaultUserImageColor;
            // The default avatar is drawn 2.5 units lower. A loaded photo below resets the
            // position to the origin.
            userImage.rectTransform.localPosition = new Vector3(0, -2.5f, 0);
        }
        // If the user info has no image id, the default avatar stays in place.
        string imageId = (await UIManager.Instance.remoteDataService.GetUserInfo()).imageId;
        if (!string.IsNullOrEmpty(imageId))
        {
            Texture2D userImage = await UIManager.Instance.remoteDataService.GetImageOutsideOfCache(imageId);
            foreach (RawImage userImageHolder in userImages)
            {
                userImageHolder.texture = userImage;
                // A white tint shows the photo in its own colors, replacing the palette tint used
                // for the default avatar.
                userImageHolder.color = new Color(1, 1, 1);
                userImageHolder.rectTransform.localPosition = new Vector3(0, 0, 0);
            }
        }
    }

    public async void OnCurrentPasswordEdit(string password)
    {
        if (string.IsNullOrEmpty(password))
        {
            currentPasswordErrorText.text = "Required";
            return;
        }
        // The check is remote and awaited. currentPassword is stored only after the service
        // accepts it.
        isCurrentPasswordVerified = await UIManager.Instance.remoteDataService.VerifyPassword(password);

        if (isCurrentPasswordVerified == true)
        {
            currentPasswordErrorText.text = "";
            currentPassword = password;
        }
        else
        {
            currentPasswordErrorText.text = "Password entered is incorrect";
            currentPassword = "";
        }
    }

    /// <summary>
    /// A new password needs at least one digit, at least one letter and more than 8 characters. For
    /// example, "abc12345" (8 characters) is rejected and "abc123456" (9) passes. char.IsLetter and
    /// char.IsDigit accept any Unicode letter or decimal digit.
    /// </summary>
    public void OnNewPasswordEdit(string newPass)
    {
        if (string.IsNullOrEmpty(newPass))
        {
            newPasswordErrorText.text = "Required";
            return;
        }
        //assign against cognito password policy
        if (newPass.Any(char.IsDigit) && newPass.Any(char.IsLetter) && newPass.Length > 8)
        {
            newPassword = newPass;
            newPasswordErrorText.text = "";
        }
        else
        {
            newPassword = "";
            newPasswordErrorText.text = "Please input a minimum of 9 characters with at " +
                "least 1 letter and number.";
        }
        // A confirmation typed earlier is checked again against the new entry.
        if (!string.IsNullOrEmpty(confirmPasswordField.text))
        {
            OnConfirmPasswordEdit(confirmPasswordField.text);
        }
    }

    public void OnConfirmPasswordEdit(string confirmPass)
    {
        if (string.IsNullOrEmpty(confirmPass))
        {
            confirmPasswordErrorText.text = "Required";
            return;
        }
        // This compares against the accepted new password, which is "" when the new entry failed
        // the rules. Editing the new password later runs this check again.
        if (string.Equals(confirmPass, newPassword))
        {
            // Save checks this flag rather than comparing the passwords again.
            isConfirmPasswordMatch = true;
            confirmPasswordErrorText.text = "";
        }
        else
        {
            isConfirmPasswordMatch = false;
            confirmPasswordErrorText.text = "The new password and confirmation password do not match.";
        }
    }

    public async void OnSaveNewPasswordButton()
    {
        // Guests cannot change a password. The guest login popup opens instead, and the form is
        // closed and cleared.
        if (VsbApplication.IsGuest == true)
        {
            UIGuestLogin.Instance.InitPopUp();
            OnCloseChangePassword();
            return;
        }

        // Each failed check reruns its handler so its error text appears. All three run, rather
        // than stopping at the first failure. The current-password rerun is async and not awaited,
        // so its message can arrive after this method returns.
        bool proceedChangePassword = true;
        if (isCurrentPasswordVerified == false)
        {
            OnCurrentPasswordEdit(currentPasswordField.text);
            proceedChangePassword = false;
        }
        // newPassword is empty both when nothing was typed and when the entry failed the rules.
        if (string.IsNullOrEmpty(newPassword))
        {
            OnNewPasswordEdit(newPasswordField.text);
            proceedChangePassword = false;
        }
        if (isConfirmPasswordMatch == false)
        {
            OnConfirmPasswordEdit(confirmPasswordField.text);
            proceedChangePassword = false;
        }

        if (proceedChangePassword == false)
        {
            return;
        }
        // This call is reached only with a verified current password, an accepted new password and
        // a matching confirmation.
        bool passwordChanged = (await UIManager.Instance.remoteDataService.ChangePassword(currentPassword, newPassword));

        if(passwordChanged == true)
        {
            saveEffects.SaveEffect();
        }
        
        // The form closes and clears whether or not the change succeeded; only a success plays the
        // save effect.
        OnCloseChangePassword();
    }

    public void OnCloseChangePassword()
    {
        currentPasswordField.text = "";
        currentPasswordErrorText.text = "";
        newPasswordField.text = "";
        newPasswordErrorText.text = "";
        confirmPasswordField.text = "";
        confirmPasswordErrorText.text = "";

        // Resetting the flags makes every check run again on the next save.
        isCurrentPasswordVerified = false;
        isConfirmPasswordMatch = false;
        currentPassword = "";
        newPassword = "";

        closeChangePasswordPanel.SetActive(false);
    }

    /// <summary>
    /// Values 0, 1 and 2 select the current, new and confirm fields; any other value does nothing.
    /// Each call switches the field between masked and plain text and then selects it again.
    /// </summary>
    public void OnShowPasswordToggle(int field)
    {
        switch (field)
        {
            default:
                break;
            case 0: //current
                currentPasswordField.contentType = (currentPasswordField.contentType == TMP_InputField.ContentType.Password) ? TMP_InputField.ContentType.Standard : TMP_InputField.ContentType.Password;
                currentPasswordField.Select();
                break;
            case 1: //new
                newPasswordField.contentType = (newPasswordField.contentType == TMP_InputField.ContentType.Password) ? TMP_InputField.ContentType.Standard : TMP_InputField.ContentType.Password;
                newPasswordField.Select();
                break;
            case 2: //confirm
                confirmPasswordField.contentType = (confirmPasswordField.contentType == TMP_InputField.ContentType.Password) ? TMP_InputField.ContentType.Standard : TMP_InputField.ContentType.Password;
                confirmPasswordField.Select();
                break;
        }
    }

}
