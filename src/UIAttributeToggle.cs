using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VSBCommon.Remote.Types;

/// <summary>
/// One value of a series option (a finish, a height...) that the user can pick.
/// </summary>
public class UIAttributeToggle : MonoBehaviour
{
    public Toggle toggle;
    public TextMeshProUGUI label;

    public SeriesAttributeData Attribute { get; private set; }
    public SeriesAttributeDataOptions Option { get; private set; }

    public void Init(SeriesAttributeData attribute, SeriesAttributeDataOptions option, bool isOn, UISearchResultOptionsManager manager)
    {
        Attribute = attribute;
        Option = option;
        name = attribute.key + ":" + option.value;
        label.text = option.description;
        toggle.SetIsOnWithoutNotify(isOn);
        toggle.onValueChanged.AddListener(_ => manager.OptionChanged(this));
    }
}
