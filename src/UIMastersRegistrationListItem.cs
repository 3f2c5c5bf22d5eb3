using UnityEngine;
using TMPro;
using VSBCommon.Remote.Types;

/// <summary>
/// One entry of the master form's country or state dropdown; the validator fills it.
/// </summary>
public class UIMastersRegistrationListItem : MonoBehaviour
{
    public ListItem listItem;
    public TMP_Text listItemName;

    public UINewMastersValidator uiNewMastersRegistration;

    public void SetSelectedCountry()
    {
        uiNewMastersRegistration.OnCountryDropdownSelect(listItem);
    }

    public void SetSelectedState()
    {
        uiNewMastersRegistration.OnStateDropdownSelect(listItem);
    }
}
