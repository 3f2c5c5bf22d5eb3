/*
 * Controls one wall-division row. It has a slider holding the division height as a fraction of the
 * ceiling height, and text fields for the height in meters or in feet and inches. Slider and text
 * edits are passed to UIWallDivisionEditor through OnSliderChanged. SetHeight writes a height back
 * into the fields without raising their change events. Every public entry point and OnEnable also
 * show or hide the imperial panel to match UISettingsManager.isMetric.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DORRATEC;

public class UIWallDivision : MonoBehaviour
{
    public UIWallDivisionEditor wallDivisionEditor;
    public Slider slider;    
    //Input Management
    public GameObject imperialInputPannel;
    public TMP_InputField metersInput;
    public TMP_InputField feetInput;
    public TMP_InputField inchesInput;

    private void OnEnable()
    {
        UpdateInputSystemUsed();
    }
    public void SliderValuechanged()
    {
        wallDivisionEditor.OnSliderChanged(slider);
        UpdateInputSystemUsed();
    }

    /// <summary>
    /// Empty or non-numeric text, read with the current culture's decimal separator, changes
    /// nothing.
    /// </summary>
    public void InputValueChanged()
    {
        float divisionPercentage;

        if(UISettingsManager.isMetric)
        {
            // Meters become a fraction of the ceiling height: 1.2 m under a 2.4 m ceiling gives
            // 0.5.
            if (!float.TryParse(metersInput.text, out float meters)) return;
            divisionPercentage = meters / MeshCreator.instance.ceilingHeight;
        }
        else
        {
            if (!float.TryParse(feetInput.text, out float feet)) return;
            if (!float.TryParse(inchesInput.text, out float inches)) return;
            // Feet and inches are converted to meters first and then divided by the ceiling height
            // in the same way.
            divisionPercentage = Utils.FootAndInchToMetre(feet,inches) / MeshCreator.instance.ceilingHeight;
        }
        // SetValueWithoutNotify skips the slider's change event, so SliderValuechanged does not
        // also run. The editor is told directly on the next line.
        slider.SetValueWithoutNotify(divisionPercentage);
        wallDivisionEditor.OnSliderChanged(slider);
        UpdateInputSystemUsed();
    }

    public void SetHeight(float heightInMeters)
    {
        // Meters are shown to three decimals, so 2.34567 becomes "2.346". ToString drops trailing
        // zeros, so 2.5 shows as "2.5".
        float heightRoundedToThree = Mathf.Round(heightInMeters * 1000.0f) / 1000.0f;
        metersInput.SetTextWithoutNotify(heightRoundedToThree.ToString());
        //for imperial
        int feet = 0;
        int inches = 0;
        // The imperial fields use the unrounded height. The out parameters come back inches first,
        // then feet.
        Utils.MetreToFootAndInch(heightInMeters, out inches, out feet);
        inchesInput.SetTextWithoutNotify(inches.ToString());
        feetInput.SetTextWithoutNotify(feet.ToString());
        UpdateInputSystemUsed();
    }

    public void RemoveDivision()
    {
        wallDivisionEditor.RemoveDivision(this);
        UpdateInputSystemUsed();
    }
    /// <summary>
    /// The panel's active state changes only when it differs from what the current unit system
    /// needs.
    /// </summary>
    private void UpdateInputSystemUsed()
    {
        if(UISettingsManager.isMetric)
        {
            if(imperialInputPannel.activeSelf)
            {
                imperialInputPannel.SetActive(false);
            }
        }
        else
        {
            if(!imperialInputPannel.activeSelf)
            {
                imperialInputPannel.SetActive(true);
            }
        }
    }
}
