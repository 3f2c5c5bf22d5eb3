/*
 * Backs one facility-type button. Init binds it to a project and to the explore screen, a click
 * hands both back through OnFacilitySelected, and SetSelection toggles its highlight object.
 */
using TMPro;

using UnityEngine;
using UnityEngine.UI;

using VSBCommon.Remote.Types;

public class UIFacilityType : MonoBehaviour
{
    public Image Icon = default;
    public TextMeshProUGUI Label = default;
    public GameObject Selection = default;
    public Button FacilityButton = default;

    UIExploreVsb exploreVSBManager = default;
    ProjectResult project = default;

    bool isAdditional;
   
   
    public void Init(ProjectResult project, UIExploreVsb exploreVSBManager, bool isAdd)
    {
        this.project = project;
        this.exploreVSBManager = exploreVSBManager;
        isAdditional = isAdd;

        // Only added buttons take their label from the project; prebuilt buttons were matched by
        // the label they already had.
        if(isAdd)
        {
            Label.text = project.building?.buildingClasses[0]?.value;
        }
    }

    public void OnFacilityTypeClicked()
    {
        exploreVSBManager.OnFacilitySelected(this, project);
    }

    public void SetSelection(bool show)
    {
        Selection.SetActive(show);
    }
}
