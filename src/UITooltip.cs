/*
 * A single tooltip shared through the static instance. Awake registers it and deactivates it. Once
 * enabled, it records the mouse position and starts its FadeOut animation when the pointer moves
 * far enough, and OnFadeOut deactivates it when called. While a 2D room-edit screenshot is taken,
 * it moves off-screen and then returns.
 */
using TMPro;
using UnityEngine;

public class UITooltip : MonoBehaviour
{
    public static UITooltip instance;
    /// <summary>
    /// Distance in screen pixels, e.g. moving 15 px keeps the tooltip and moving 25 px hides it.
    /// </summary>
    const float MOUSE_MOVE_TOLERANCE = 20f; 

    [HideInInspector]
    public TMP_Text tooltipText;
    Vector2 prevMousePos;
    Animator anim;
    /// <summary>
    /// Set by Hide and cleared by OnFadeOut, so the fade is started only once per showing.
    /// </summary>
    bool isFadingOut = false;
    public float delayBeforeTooltip = 1f;

    //for screenshot
    Vector3 pos;

    private void Awake()
    {
        instance = this;
        anim = GetComponent<Animator>();
        tooltipText = GetComponentInChildren<TMP_Text>();

        gameObject.SetActive(false);
    }

    private void OnEnable()
    {
        // Each time the tooltip is shown, the distance is measured from the pointer's position at
        // that moment.
        prevMousePos = Input.mousePosition;
        anim.SetBool("FadeOut", false);

        DORRATEC.ScreenShooter.Instance.OnRoomEdit2DScreenshotStart += OnScreenshot2DEditStart;
        DORRATEC.ScreenShooter.Instance.OnRoomEdit2DScreenshotEnd += OnScreenshot2DEditEnd;
    }
    private void OnDisable()
    {
        if(DORRATEC.ScreenShooter.Instance != null)
        {
            DORRATEC.ScreenShooter.Instance.OnRoomEdit2DScreenshotStart -= OnScreenshot2DEditStart;
            DORRATEC.ScreenShooter.Instance.OnRoomEdit2DScreenshotEnd -= OnScreenshot2DEditEnd;
        }       
    }

    private void LateUpdate()
    {
        Vector2 currMousePos = Input.mousePosition;

        // prevMousePos is not updated here, so small moves add up: five 5 px steps in one
        // direction hide the tooltip.
        if((prevMousePos - currMousePos).magnitude > MOUSE_MOVE_TOLERANCE && isFadingOut == false)
        {
            Hide();
        }
    }

    public void OnFadeOut()
    {
        isFadingOut = false;

        gameObject.SetActive(false);
    }

    public void Hide()
    {
        if(isFadingOut == false)
        {
            anim.SetBool("FadeOut", true);
            isFadingOut = true;
        }        
    }

    protected void OnScreenshot2DEditStart()
    {
        pos = transform.position;
        // Moves off-screen rather than disabling, so the tooltip stays active and its old position
        // is restored afterwards; the offset is past the screen's size, whatever the resolution.
        transform.position = new Vector3(Screen.width + 1000f, Screen.height + 1000f, 0);
    }

    protected void OnScreenshot2DEditEnd()
    {
        // Restores the position saved when the screenshot started.
        transform.position = pos; 
    }
}
