/*
 * Keeps the orthographic and perspective view buttons colored to match the room editor's 2D or 3D
 * state, and asks StateManager to switch views. SetOrthoView and SetPerspView only request a
 * switch, and only from the opposite room-edit state. UpdateViewBtnUI repaints the buttons using
 * the 2D flag its caller passes in. SetInitialColors runs when the palette is populated while the
 * component is enabled, and shows perspective as the active view.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIViews : MonoBehaviour
{
    /// <summary>
    /// RGB comes from the palette and alpha from ActiveBgAlpha. For example, a palette color (0.2,
    /// 0.4, 0.8, 1) with alpha 0.3 gives (0.2, 0.4, 0.8, 0.3). All three colors are looked up on
    /// every read.
    /// </summary>
    Color activeBgColor { get { return new Color(DORRATEC.WhiteLabelConfig.GetColor(ActiveBgColor).r, DORRATEC.WhiteLabelConfig.GetColor(ActiveBgColor).g, DORRATEC.WhiteLabelConfig.GetColor(ActiveBgColor).b, ActiveBgAlpha); } }
    Color activeIconColor { get { return DORRATEC.WhiteLabelConfig.GetColor(ActiveIconColor); } }
    Color inactiveIconColor { get { return DORRATEC.WhiteLabelConfig.GetColor(InactiveIconColor); } }
    [Header("Orthographic View")]
    [Space(10)]
    public Image orthoViewBG;
    public Image orthoViewIcon;

    [Header("Perspective View")]
    [Space(10)]
    public Image perspViewBG;
    public Image perspViewIcon;

    [Header("Colors")]
    [Space(10)]
    public PaletteColor ActiveBgColor;
    [Range(0,1)] public float ActiveBgAlpha;
    public PaletteColor ActiveIconColor;
    public PaletteColor InactiveIconColor;

    private void OnEnable()
    {
        DORRATEC.WhiteLabelConfig.OnColorPalletePopulated += SetInitialColors;
    }

    private void OnDisable()
    {
        DORRATEC.WhiteLabelConfig.OnColorPalletePopulated -= SetInitialColors;
    }

    protected void SetInitialColors()
    {
        // Color.clear hides the background of the inactive button.
        orthoViewBG.color = Color.clear;
        orthoViewIcon.color = inactiveIconColor;
        perspViewBG.color = activeBgColor;
        perspViewIcon.color = activeIconColor;
    }
    public void SetOrthoView()
    {
        if(StateManager.Instance.isCurrentState(VSBState.RoomEdit3D))
        {
            StateManager.Instance.EnterStateTrigger(VSBState.RoomEdit2D);
        }
    }
    /// <summary>
    /// When is2d is true, the orthographic button gets the active colors and perspective gets a
    /// clear background with the inactive icon color. When it is false, the two swap.
    /// </summary>
    public void UpdateViewBtnUI(bool is2d)
    {
        if (is2d)
        {
            Debug.Log("Enter 2D");
            orthoViewBG.color = activeBgColor;
            orthoViewIcon.color = activeIconColor;
            perspViewBG.color = Color.clear;
            perspViewIcon.color = inactiveIconColor;
        }
        else
        {
            Debug.Log("Enter 3D");
            orthoViewBG.color = Color.clear;
            orthoViewIcon.color = inactiveIconColor;
            perspViewBG.color = activeBgColor;
            perspViewIcon.color = activeIconColor;
        }
    }
    public void SetPerspView()
    {
        if (StateManager.Instance.isCurrentState(VSBState.RoomEdit2D))
        {
            StateManager.Instance.EnterStateTrigger(VSBState.RoomEdit3D);
        }
    }

    /// <summary>
    /// From RoomEdit2D this requests 3D. From any other state it calls SetOrthoView, which acts
    /// only in RoomEdit3D, so every other state is left unchanged.
    /// </summary>
    public void ToggleViews()
    {
        if(StateManager.Instance.isCurrentState(VSBState.RoomEdit2D))
        {
            SetPerspView();
        }
        else
        {
            SetOrthoView();
        }
    }
}
