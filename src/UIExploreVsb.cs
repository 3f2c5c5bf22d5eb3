/*
 * Drives a two-step picker: the user chooses a facility type, then a layout (spec), before
 * continuing into 3D room editing. Init fetches projects from the remote data service. It then
 * either enables the matching facility buttons or, when the account has no projects, lists every
 * spec directly as a layout. Clicking a facility reaches OnFacilitySelected, which fetches that
 * project's specs and rebuilds the layout list. SelectLayout tracks the one chosen layout and
 * gates the Continue button, which stores the spec id and switches state.
 */
using UnityEngine;
using DORRATEC;
using System.Collections.Generic;
using TMPro;
using VSBCommon.Remote.Types;
using System;
using Debug = UnityEngine.Debug;
using UI = UnityEngine.UI;

public class UIExploreVsb : MonoBehaviour
{
    [Space(20)]
    public GameObject LoadingPanel = default;
    public GameObject NoInternetScreen = default;
    public GameObject NoDemoSpecsScreen = default;
    public UI.Button ContinueBtn;

    [Header("Facility Type")]
    [Space(10)]
    public GameObject FacilityGO = default;
    public Transform FacilityContentContainer = default;
    /// <summary>
    /// Facility buttons currently in use. Init rebuilds it from the container's children, and
    /// PopulateFacilities appends clones for building classes that have no prebuilt button.
    /// </summary>
    public List<UIFacilityType> facilities = new List<UIFacilityType>();
    /// <summary>
    /// Clones made by PopulateFacilities, kept apart so ClearFacilities can remove them from
    /// facilities and destroy them while the prebuilt buttons stay.
    /// </summary>
    List<UIFacilityType> additionalFacilities = new List<UIFacilityType>();
    /// <summary>
    /// Layout entries spawned by PopulateLayouts; ClearLayouts destroys and forgets all of them.
    /// </summary>
    List<UILayoutType> layouts = new List<UILayoutType>();

    [Header("Layout Type")]
    [Space(10)]
    public GameObject LayoutLoadingPannel = default;
    public GameObject SelectFacilityPannel = default;
    public GameObject LayoutPrefab = default;
    /// <summary>
    /// The one highlighted layout, or null; SelectLayout keeps Continue interactable only while
    /// this is set.
    /// </summary>
    UILayoutType selectedLayout;
    [Space(10)]
    public Transform LayoutContentContainer = default;
    public TextMeshProUGUI ChooseLayoutText = default;
    /// <summary>
    /// Filled with the project's first building class, e.g. "Office" gives "Please choose the
    /// layout type of your Office building".
    /// </summary>
    const string ChooseLayoutOfFacilityDialogue = "Please choose the layout type of your {0} building";
    const string ChooseLayoutDialogue = "Please choose a layout type";

    /// <summary>
    /// Passed as the first argument to both the project request and the spec request.
    /// </summary>
    private int maxItemsPerPage = 20;

    public async void Init()
    {
        // Only the loading panel shows while requests run; error screens from an earlier attempt
        // are hidden so a new attempt starts clean.
        LoadingPanel.SetActive(true);
        NoInternetScreen.SetActive(false);
        NoDemoSpecsScreen.SetActive(false);

        var projectContainer = await DORRATEC.UIManager.Instance.remoteDataService.GetAllProjectsAsync(maxItemsPerPage);

        // Setup the list of facilities - the facilities can be used for custom projects,
        // so we have to get the list of custom facilities at the start each time
        facilities = new List<UIFacilityType>(FacilityContentContainer.GetComponentsInChildren<UIFacilityType>());

        // If project container is null repeat the request once
        if (projectContainer == null || projectContainer.projects == null)
        {
            projectContainer = await DORRATEC.UIManager.Instance.remoteDataService.GetAllProjectsAsync(maxItemsPerPage);
            // A second failure counts as no connection: the error screen replaces the loading
            // panel and the method stops before any button is touched.
            if (projectContainer == null || projectContainer.projects == null)
            {
                NoInternetScreen.SetActive(true);
                LoadingPanel.SetActive(false);
                return;
            }
        }

        // If there are no projects (which indicates there are no known facility types),
        // it means a demo people are logging into are not set up
        // Check the spec list to see if there are any layouts. 
        // - If both endpoints are empty, then they can't use the tool so
        //   show the No Specs screen
        // - If they have specs, make the list of those specs. 
        //   That will assume it's going to be a residential situation.
        if (projectContainer.projects.Length == 0)
        {
            Debug.LogWarning("No projects set up on the guest account. Checking for specs...");

            // The second argument is passed as 0; the result decides between the error screen, the
            // no-specs screen and a plain layout list.
            SpecSearchContainer allSpecs = await DORRATEC.UIManager.Instance.remoteDataService.GetAllSpecsAsync(maxItemsPerPage, 0);

            // A null container or spec array is handled like the project failure, and Continue is
            // disabled as well since no layout can be chosen.
            if(allSpecs == null || allSpecs.specs == null)
            {
                NoInternetScreen.SetActive(true);
                LoadingPanel.SetActive(false);
                ContinueBtn.interactable = false;
                return;
            }

            if (allSpecs.specs.Length == 0)
            {
                NoDemoSpecsScreen.SetActive(true);
                LoadingPanel.SetActive(false);
                ContinueBtn.interactable = false;
                return;
            }

            // With no projects there are no facilities to offer, so the facility section is hidden
            // and every spec is listed under the generic prompt.
            FacilityGO.SetActive(false);
            PopulateLayouts(allSpecs.specs, ChooseLayoutDialogue);

            LoadingPanel.SetActive(false);
        }
        else
        {
            PopulateFacilities(projectContainer.projects);
            LoadingPanel.SetActive(false);
        }
    }

    /// <summary>
    /// Enables buttons per project. A project whose first building class equals a prebuilt button's
    /// label, ignoring case, is bound to that button; otherwise a clone of facilities[0] is
    /// appended and labelled from the project. Example: classes "office" and "Warehouse" against
    /// labels "Office" and "Retail" enable Office, leave Retail disabled and add one Warehouse
    /// clone.
    /// </summary>
    void PopulateFacilities(ProjectResult[] projects)
    {
        FacilityGO.SetActive(true);
        ClearFacilities();

        for (int i = 0; i < projects.Length; i++)
        {
            bool matched = false;
            for (int j = 0; j < facilities.Count; j++)
            {
                // Every matching button is bound, so when two projects share a class the later
                // project ends up bound to that button.
                if (projects[i].building.buildingClasses[0].value.ToLower() == facilities[j].Label.text.ToLower())
                {                
                    facilities[j].FacilityButton.interactable = true;
                    facilities[j].Init(projects[i], this, false);
                    matched = true;
                }
            }

            // If there's no facility type button that matches the buildingClass, 
            // create a new one on the end and select it
            if (!matched)
            {
                // Needs at least one prebuilt button to copy; passing true makes UIFacilityType
                // overwrite the copied label with the project's class.
                GameObject newFacility = Instantiate(facilities[0].gameObject, FacilityContentContainer);
                newFacility.SetActive(true);

                UIFacilityType uiFacility = newFacility.GetComponent<UIFacilityType>();
                uiFacility.Init(projects[i], this, true);
                facilities.Add(uiFacility);
                additionalFacilities.Add(uiFacility);
            }
        }
    }

    /// <summary>
    /// Returns the list to the prebuilt buttons, all disabled and unselected, so only buttons bound
    /// again by PopulateFacilities become clickable. Layouts are cleared first because they belong
    /// to the old facility choice.
    /// </summary>
    void ClearFacilities()
    {
        ClearLayouts();

        for (int i = 0; i < facilities.Count; i++)
        {
            facilities[i].FacilityButton.interactable = false;
            facilities[i].SetSelection(false);
        }

        for (int i = 0; i < additionalFacilities.Count; i++)
        {
            facilities.Remove(additionalFacilities[i]);
            Destroy(additionalFacilities[i].gameObject);
        }
        additionalFacilities.Clear();
    }

    /// <summary>
    /// Highlights only the clicked facility, then fetches the project's specs one after another,
    /// awaiting each in turn, and lists them as layouts. The layout loading panel covers the list
    /// until the last fetch finishes.
    /// </summary>
    public async void OnFacilitySelected(UIFacilityType selectedFacility, ProjectResult project)
    {
        LayoutLoadingPannel.SetActive(true);

        for (int i = 0; i < facilities.Count; i++)
        {
            facilities[i].SetSelection(facilities[i] == selectedFacility);
        }

        List<SpecResult> specs = new List<SpecResult>();

        // Go get the full spec out of the database.
        for (int i = 0; i < project.specs.Length; i++)
        {
            var spec = await DORRATEC.UIManager.Instance.remoteDataService.GetSpecAsync(project.specs[i].id.ToString());
            specs.Add(spec);
        }
        
        PopulateLayouts(specs.ToArray(), string.Format(ChooseLayoutOfFacilityDialogue, project.building.buildingClasses[0].value));
        LayoutLoadingPannel.SetActive(false);
    }

    /// <summary>
    /// Builds one prefab instance per spec in array order, after destroying the previous entries.
    /// Continue is disabled until a layout from the new list is picked.
    /// </summary>
    void PopulateLayouts(SpecResult[] specs, string label)
    {
        ClearLayouts();
        ContinueBtn.interactable = false;

        ChooseLayoutText.text = label;

        for (int i = 0; i < specs.Length; i++)
        {
            GameObject newLayout = Instantiate(LayoutPrefab, LayoutContentContainer);
            newLayout.SetActive(true);

            UILayoutType uiLayout = newLayout.GetComponent<UILayoutType>();
            uiLayout.Init(specs[i], this);
            layouts.Add(uiLayout);            
        }
    }

    void ClearLayouts()
    {
        for (int i = 0; i < layouts.Count; i++)
        {
            Destroy(layouts[i].gameObject);
        }
        layouts.Clear();
    }

    /// <summary>
    /// Keeps at most one layout selected. Clicking the selected layout again unselects it and
    /// disables Continue; clicking another one moves the highlight to it and enables Continue.
    /// </summary>
    public void SelectLayout(UILayoutType selectLayout)
    {
        if(selectedLayout != null)
        {
            if (selectLayout == selectedLayout)
            {
                selectedLayout.SetSelection(false);
                ContinueBtn.interactable = false;
                selectedLayout = null;
                return;
            }
            else
            {
                selectedLayout.SetSelection(false);
            }
        }

        selectedLayout = selectLayout;
        selectedLayout.SetSelection(true);
        ContinueBtn.interactable = true;
    }

    public void OnContinueButtonClicked()
    {
        // selectedLayout is read without a null check, so this relies on Continue being
        // interactable only while a layout is selected.
        VsbApplication.Instance.specId = selectedLayout.Spec.id.ToString();
        StateManager.Instance.EnterStateTrigger(VSBState.InitializeRoomEdit3D);

        StateManager.Instance.RefreshMissingExitSubs();

        // Strictly for training and metric purposes. Do not remove.
        AnalyticsManager.instance.startTimer = true;

        // Passing the already selected layout takes SelectLayout's unselect branch, so the screen
        // is left with nothing selected and Continue disabled.
        SelectLayout(selectedLayout);
    }

    /// <summary>
    /// Drops all layouts and added facilities and disables the prebuilt buttons before returning to
    /// login.
    /// </summary>
    public void OnBackButtonClicked()
    {
        ClearLayouts();
        ClearFacilities();
        StateManager.Instance.EnterStateTrigger(VSBState.Login);
    }
}
