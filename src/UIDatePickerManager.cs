using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The bid date picker of the project and master forms. The form opens it on the year and month
/// already typed in its bid date field.
/// </summary>
public class UIDatePickerManager : MonoBehaviour
{
    public TMP_InputField yearField;
    // One toggle a month, January first, in one toggle group.
    public List<Toggle> monthToggles;

    public void OnYearEdit(string year)
    {
        yearField.SetTextWithoutNotify(year);
    }

    /// <summary>
    /// month runs from 1 to 12.
    /// </summary>
    public void SetSelectedMonth(int month, bool isOn)
    {
        monthToggles[month - 1].isOn = isOn;
    }
}
