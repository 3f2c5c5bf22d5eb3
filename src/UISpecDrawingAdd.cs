/*
 * Drives the "add drawing" tab button. NewDrawing disables the button, switches the state machine
 * to InitializeDrawingEditor and asks DrawingEditorManager to create a drawing. If that fails, the
 * button is enabled again and the state returns to RoomEdit3D. If it succeeds, the button stays
 * disabled until StateManager reports leaving the DrawingEditor state, through the callback
 * subscribed in OnEnable. Hovering clears the selected spec tab, and SetThisTab colours the plus
 * sign.
 */
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DORRATEC;
using TMPro;

public class UISpecDrawingAdd : MonoBehaviour, IPointerEnterHandler
{
    public TextMeshProUGUI plusSign;

    public PaletteColor HighlightColor;
    public PaletteColor NonHightlightColor;

    [Space(10)]
    public Transform btnContainer;
    private Color highlightColor => WhiteLabelConfig.GetColor(HighlightColor);
    private Color nonHighlightColor => WhiteLabelConfig.GetColor(NonHightlightColor);

    public Button AddDrawingButton; 

    private void Start()
    {
        plusSign.color = nonHighlightColor;
    }

    private void OnEnable()
    {
        StateManager.Instance.OnStateExitCallback += EnableButton;
    }

    private void OnDisable()
    {
        // StateManager.Instance is checked because it may already be null by the time this
        // component is disabled.
        if (StateManager.Instance != null)
        {
            StateManager.Instance.OnStateExitCallback -= EnableButton;
        }
    }

    protected void EnableButton(VSBState state)
    {
        // Only leaving the drawing editor re-enables the button; exits from other states are
        // ignored.
        if(state == VSBState.DrawingEditor)
        {
            AddDrawingButton.interactable = true; 
        }
    }

    public async void NewDrawing()
    {
        // The button is disabled first, so repeated clicks cannot start a second creation while
        // the first is awaited.
        AddDrawingButton.interactable = false; 

        if (! await CreateNewDrawing())
        {
            AddDrawingButton.interactable = true;
            Debug.LogError("Something went wrong in trying to create a new empty drawing");
            StateManager.Instance.EnterStateTrigger(VSBState.RoomEdit3D); 
        }
    }

    async Task<bool> CreateNewDrawing()
    {        
        StateManager.Instance.EnterStateTrigger(VSBState.InitializeDrawingEditor);
        return await DrawingEditorManager.Instance.CreateDrawing();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        UIManager.Instance.uiMySpecManager.SelectTab(null);
    }

    public void SetThisTab(bool isActive)
    {
        if (isActive == true)
        {
            plusSign.color = highlightColor;
        }
        else
        {
            plusSign.color = nonHighlightColor;
        }
    }
}
