/*
 * Sets up and closes a message window. The first Init decides whether the title and message go in
 * the centered or left-aligned text slots, based on the warning icon and the image, and blanks the
 * unused slot. It hides the icon and image by making them fully transparent. The second Init calls
 * the first with the icon on and adds a continue callback. Continue runs OnWarningWindowContinue
 * and then the same close path as Cancel, which raises OnWarningWindowClosed and deactivates the
 * window.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIWarningWindow : MonoBehaviour
{
    public TextMeshProUGUI CenterTitle;
    public TextMeshProUGUI LeftAlignedTitle;

    public TextMeshProUGUI CenteredMessage;
    public TextMeshProUGUI LeftAlignedMessage;

    public TextMeshProUGUI ContinueButtonText;
    public Button CancelButton;
    public int CancelButtonOffset;

    public Image WarningIcon;
    public Image MainImage;
    
    /// <summary>
    /// White with zero alpha hides the icon and image while they keep their place in the layout.
    /// </summary>
    private Color inactiveColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);
    private Color imageColor = Color.white;
    private Color warningImageColor = new Color(1.0f, 0.77f, 0.6f);

    public System.Action OnWarningWindowContinue;
    public System.Action OnWarningWindowClosed;

    public void Init(string title, string message, string buttonText = "", bool showWarningIcon = false, Sprite image = null )
    {
        ContinueButtonText.text = buttonText;
        // With no button text, the cancel button moves to x = 0. Otherwise it moves to
        // CancelButtonOffset, keeping its y and z.
        CenterCancelButton(string.IsNullOrEmpty(buttonText));
        // Showing the icon moves the title into the left-aligned slot.
        if (showWarningIcon)
        {
            CenterTitle.text = string.Empty;
            LeftAlignedTitle.text = title;
            WarningIcon.color = warningImageColor;
        }
        else
        {
            CenterTitle.text = title;
            LeftAlignedTitle.text = string.Empty;
            WarningIcon.color = inactiveColor;
        }
        // Showing an image moves the message into the left-aligned slot and makes the image opaque
        // white.
        if (image == null)
        {
            LeftAlignedMessage.text = string.Empty;
            CenteredMessage.text = message;
            MainImage.color = inactiveColor;
        }
        else
        {
            LeftAlignedMessage.text = message;
            CenteredMessage.text = string.Empty;
            MainImage.color = imageColor;
            MainImage.sprite = image;
        }
    }

    /// <summary>
    /// The warning form: allowCancel shows or hides Cancel, and yesLoseDataAction runs on Continue.
    /// </summary>
    public void Init(string title, string warningMsgBody, string continueButtonMsg, bool allowCancel, System.Action yesLoseDataAction)
    {
        // This passes true for showWarningIcon and no image, so the title is left-aligned and the
        // message is centered.
        Init(title, warningMsgBody, continueButtonMsg, true);
        CancelButton.gameObject.SetActive(allowCancel);
        // += adds to any handlers already attached, so handlers from earlier calls also run on the
        // next Continue.
        OnWarningWindowContinue += yesLoseDataAction;
    }

    public void OnContinueButtonClicked()
    {
        OnWarningWindowContinue?.Invoke();
        // Continue ends by taking the cancel path, so OnWarningWindowClosed fires after
        // OnWarningWindowContinue.
        OnCancelButtonClicked();
    }

    public void OnCancelButtonClicked()
    {
        OnWarningWindowClosed?.Invoke();
        gameObject.SetActive(false);
    }

    private void CenterCancelButton(bool centered)
    {
        if (centered)
        {
            CancelButton.transform.localPosition = new Vector3(0, CancelButton.transform.localPosition.y, CancelButton.transform.localPosition.z);
        }
        else
        {
            CancelButton.transform.localPosition = new Vector3(CancelButtonOffset, CancelButton.transform.localPosition.y, CancelButton.transform.localPosition.z);
        }
    }

}
