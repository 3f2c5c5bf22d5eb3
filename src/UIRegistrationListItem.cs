/*
 * A dropdown entry used by two forms: each handler passes its ListItem to either the registration
 * manager or the new-project validator, as a country or a state.
 */
using UnityEngine;
using TMPro;
using VSBCommon.Remote.Types;

public class UIRegistrationListItem : MonoBehaviour
{
    public ListItem listItem;
    public TMP_Text listItemName;

    public UIRegistrationManager uiRegistrationManager;
    public UINewProjectValidator uiNewProjectValidator;

    public void SetSelectedCountry()
    {
        uiRegistrationManager.OnCountryDropdownSelect(listItem);
    }

    public void SetSelectedState()
    {
        uiRegistrationManager.OnStateDropdownSelect(listItem);
    }

    /// <summary>
    /// Only the validator is used here, so entries wired for the project form need just that
    /// reference set.
    /// </summary>
    public void SetSelectedProjectCountry()
    {
        uiNewProjectValidator.OnCountryDropdownSelect(listItem);
    }

    public void SetSelectedProjectState()
    {
        uiNewProjectValidator.OnStateDropdownSelect(listItem);
    }
}
