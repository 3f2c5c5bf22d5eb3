/*
 * Switches a button's sprite and its tooltip text between a VR version and a flat-screen version,
 * based on whether VRInputManager reports a headset. The check runs once in Start. It runs again
 * whenever InputDevices reports a newly connected device while the component is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.XR;
using UnityEngine.XR.Interaction.Toolkit;

public class UIVRButtonImageController : MonoBehaviour
{
    public VRInputManager vrInputManager;
    bool vrEnabled;
    public Sprite vrButtonSprite;
    public Sprite fpvButtonSprite;
    Image buttonImage;

    public UITooltipController tooltipController;
    [Space(10)]
    [TextArea(2, 5)]
    public string vrTooltipText;

    [Space(10)]
    [TextArea(2, 5)]
    public string fpvTooltipText;

    private void Awake()
    {
        // The Image is cached in Awake, before Start or any connect event uses it.
        buttonImage = GetComponent<Image>();
    }

    private void OnEnable()
    {
        InputDevices.deviceConnected += SetImage;
    }

    private void OnDisable()
    {
        InputDevices.deviceConnected -= SetImage;
    }

    private void Start()
    {
        SetImage();
    }

    public void SetImage()
    {
        vrEnabled = vrInputManager.CheckHeadsetStatus();
        if (vrEnabled)
        {
            buttonImage.sprite = vrButtonSprite;
			// The new text goes into the tooltip controller, so the tooltip uses it the next time
			// it is shown.
			tooltipController.tooltipText = vrTooltipText;
        }
        else
        {
            buttonImage.sprite = fpvButtonSprite;
			tooltipController.tooltipText = fpvTooltipText;
        }
    }

    /// <summary>
    /// This overload matches the deviceConnected signature. The device passed in is ignored, and
    /// the headset status is queried again.
    /// </summary>
    private void SetImage(InputDevice inputDevice)
    {
        vrEnabled = vrInputManager.CheckHeadsetStatus();
        if (vrEnabled)
        {
            buttonImage.sprite = vrButtonSprite;
			tooltipController.tooltipText = vrTooltipText;
        }
        else
        {
            buttonImage.sprite = fpvButtonSprite;
			tooltipController.tooltipText = fpvTooltipText;
        }
    }
}
