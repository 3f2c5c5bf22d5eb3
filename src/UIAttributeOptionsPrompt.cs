using TMPro;
using UnityEngine;

/// <summary>
/// Asks the user to pick the options of the series shown until one product is chosen.
/// </summary>
public class UIAttributeOptionsPrompt : MonoBehaviour
{
    public TextMeshProUGUI seriesDescription;
    public TextMeshProUGUI seriesName;
    public TextMeshProUGUI seriesBrand;

    public void SetSeries(string description, string name, string brand)
    {
        seriesDescription.text = description;
        seriesName.text = name;
        seriesBrand.text = brand;
    }
}
