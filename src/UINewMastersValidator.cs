/*
 * Runs a two-step form that creates or edits a master. Step one collects a name, a country and an
 * optional state and city; step two collects a building class and type, and a final section
 * collects collaborator emails. Answers build up in newProject. When
 * specSelectionManager.mastersToEdit holds a value, OnEnable loads that master into editedMaster,
 * and the country, state and city loaders call each other to re-select its stored location, hiding
 * the loading panel where that chain stops. OnFinishButton passes newProject or the updated
 * editedMaster to specSelectionManager and hides the parent panel, whose OnDisable resets the
 * form.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Newtonsoft.Json;
using DORRATEC;
using VSBCommon.Remote.Types;

public class UINewMastersValidator : MonoBehaviour
{
    /// <summary>
    /// Collects the answers from both steps. Create mode sends it as is; edit mode copies its
    /// fields into editedMaster.
    /// </summary>
    private ProjectInfo newProject = new ProjectInfo();
    /// <summary>
    /// Length of the bid date text after the last CheckDateFormat call, so the next call can tell
    /// typing from deleting.
    /// </summary>
    private int bidDateLength;
    public UISpecSelectionManager specSelectionManager;
    public UINewProjectIndexController indexControllerStepOne;
    public UINewProjectIndexController indexControllerStepTwo;

    public UIDatePickerManager datePickerManager;
    
    public TMP_Text panelTitle;
    public TMP_InputField newProjectNameField;
    public TMP_InputField newProjectAddressField;
    public TMP_InputField newProjectBidDateField;
    public TMP_InputField newProjectAreaField;

    public GameObject basicDetailsPanel;
    public GameObject buildingDetailsPanel;
    public GameObject loadingPanel;

    [Header("Country Info")]
    [Space(10)]
    public TMP_InputField countriesField;
    public Toggle countriesDropdownListToggle;
    public Transform countryItemListTransform;
    public GameObject countryListItemPrefab;
    /// <summary>
    /// allCountriesList holds the full server list. currentCountriesList is the filtered subset
    /// shown. countryItemList is a pool of row objects that is reused and only ever grows.
    /// </summary>
    private List<ListItem> allCountriesList = new List<ListItem>();
    private List<ListItem> currentCountriesList = new List<ListItem>();
    private List<GameObject> countryItemList = new List<GameObject>();
    /// <summary>
    /// Set to null when typed text matches no country, and again whenever state or city reset it.
    /// Step one checks for null before continuing.
    /// </summary>
    private ListItem selectedCountry = new ListItem();

    [Header("State/Province Info")]
    [Space(10)]
    public TMP_InputField statesField;
    public Toggle statesDropdownListToggle;
    public Transform stateItemListTransform;
    public GameObject stateListItemPrefab;
    private List<ListItem> allStatesList = new List<ListItem>();
    private List<ListItem> currentStatesList = new List<ListItem>();
    private List<GameObject> stateItemList = new List<GameObject>();
    private ListItem selectedState = new ListItem();

    [Header("City Info")]
    [Space(10)]
    public TMP_InputField citiesField;
    /// <summary>
    /// Cities have no dropdown of their own. The list is used only to match typed text in
    /// OnEndEditCity.
    /// </summary>
    private List<ListItem> allCitiesList = new List<ListItem>();
    private ListItem selectedCity = new ListItem();



    [Header("Building Info")]
    [Space(10)]
    public TMP_Text buildingClassErrorText;
    public TMP_Text buildingTypeErrorText;
    public GameObject buildingTypePrefab;
    public Transform buildingTypeListTransform;
    public Scrollbar buildingInfoScrollbar;
    /// <summary>
    /// Preset class buttons assigned in the scene. Server classes are paired with them by position
    /// in GetAllBuildingClasses.
    /// </summary>
    public List<UIMastersBuildingClassButton> buildingClassList;
    /// <summary>
    /// Type buttons are created fresh for each class and destroyed by ClearBuildingTypes, unlike
    /// the class buttons.
    /// </summary>
    private List<UIMastersBuildingTypeButton> buildingTypeList = new List<UIMastersBuildingTypeButton>(); 
    private List<ListItem> allBuildingClasses = new List<ListItem>();
    private List<ListItem> allBuildingTypes = new List<ListItem>();
    private ListItem selectedBuildingClass = new ListItem();
    private ListItem selectedBuildingType = new ListItem();    
    
    [Header("Collaborator Info")]
    public TMP_InputField collaboratorField;
    public GameObject collaboratorEmailButtonPrefab;
    public GameObject collaboratorTabPrefab;
    public Transform collaboratorEmailButtonHolder;
    public Transform collaboratorTabHolder;
    /// <summary>
    /// Tabs and email buttons are added and removed together with collaborators, so all three lists
    /// share indexes. Each tab and button stores its own position through Init and UpdateIndex.
    /// </summary>
    private List<UINewMastersCollaboratorTab> collaboratorEmailButtons = new List<UINewMastersCollaboratorTab>();
    private List<UINewMastersCollaboratorTab> collaboratorTabs = new List<UINewMastersCollaboratorTab>();
    private List<CollaboratorInfo> collaborators = new List<CollaboratorInfo>();

    /// <summary>
    /// Filled only in edit mode, from the first project in the loaded response. OnFinishButton
    /// writes the edited values back into it.
    /// </summary>
    private ProjectResult editedMaster = new ProjectResult();
    
    [Header("Colours")]
    public PaletteColor NeutralColor;
    public PaletteColor SelectedColor;
    public PaletteColor InvalidColor;

    /// <summary>
    /// Each read looks up the palette entry again, so these colours follow whatever
    /// WhiteLabelConfig returns at that moment.
    /// </summary>
    public Color neutralColour => DORRATEC.WhiteLabelConfig.GetColor(NeutralColor);
    public Color selectedColour => DORRATEC.WhiteLabelConfig.GetColor(SelectedColor);
    public Color invalidColour => DORRATEC.WhiteLabelConfig.GetColor(InvalidColor);
    
    #region step one
    /// <summary>
    /// In edit mode, the master is awaited before GetAllCountries starts. This ensures editedMaster
    /// is filled when the country loader reads its stored country. The loading panel stays visible
    /// until the location chain finishes.
    /// </summary>
    async void OnEnable()
    {
        if (!string.IsNullOrEmpty(specSelectionManager.mastersToEdit))
        {
            loadingPanel.SetActive(true);
            panelTitle.text = "Edit Master";
            ProjectResponse res = await UIManager.Instance.remoteDataService.GetMastersProjectResponseAsync(specSelectionManager.mastersToEdit);
            await new WaitForEndOfFrame();
            // Only the first project in the payload is used.
            editedMaster = res.payload.project.project[0];
            newProjectNameField.text = editedMaster.name;
        }
        else
        {
            panelTitle.text = "Create New Master";
            loadingPanel.SetActive(false);
        }
        GetAllCountries();
    }

    /// <summary>
    /// Clearing mastersToEdit makes the next OnEnable open in create mode unless the caller sets it
    /// again.
    /// </summary>
    void OnDisable()
    {
        specSelectionManager.mastersToEdit = "";
        loadingPanel.SetActive(false);
        ClearFields();
        indexControllerStepOne.ResetToExpand();
        indexControllerStepTwo.ResetToCollapse(false);
    }

    public void ClearFields()
    {
        newProjectNameField.text = "";
        countriesField.text = "";
        statesField.text = "";
        citiesField.text = "";
        foreach (UIMastersBuildingTypeButton button in buildingTypeList)
        {
            button.OnButtonPressed(false);
        }
        buildingClassErrorText.text = "";
        buildingTypeErrorText.text = "";
        ClearBuildingTypes();
        ClearAllCollaborators();
    }

    public void SetNewMastersName(string name)
    {
        newProject.name = name;
    }

    public void CheckDateFormat(string text)
    {
        // Lengths 4 and 7 are where a dash follows the year and the month in yyyy-mm-dd. For
        // example, typing a fourth digit turns "1234" into "1234-", and reaching "1234-56" adds
        // the second dash.
        if (text.Length == 4 || text.Length == 7)
        {
            // The dash is added only when the text does not already end in one, so a trailing dash
            // is never doubled, and only when the text got longer, so deleting back past a dash
            // does not add it again.
            if (text.LastIndexOf("-") < text.Length - 1 && text.Length > bidDateLength)
            {
                newProjectBidDateField.text = text + "-";
            }

            // Moves the caret past any added dash so typing continues after it.
            newProjectBidDateField.caretPosition = newProjectBidDateField.text.Length;
        }
        
        // Caps the text at ten characters by dropping the last one, e.g. "1234-56-789" becomes
        // "1234-56-78".
        if (text.Length > 10)
        {
            newProjectBidDateField.text = text.Remove(text.Length-1);
        }
        // Recorded after any change above. For example, deleting from "1234-" (5) to "1234" (4)
        // finds 4 not greater than 5, so no dash is put back.
        bidDateLength = newProjectBidDateField.text.Length;
    }

    public void OnBidDatePressed()
    {
        // The picker takes the year and month only from text of at least seven characters in the
        // yyyy-mm form. Shorter text opens it as it is, and a non-numeric month selects no month.
        if (newProjectBidDateField.text.Length >= 7)
        {
            string year = newProjectBidDateField.text.Substring(0, 4);
            datePickerManager.OnYearEdit(year);

            if (int.TryParse(newProjectBidDateField.text.Substring(5, 2), out int month))
                datePickerManager.SetSelectedMonth(month, true);
        }
        
        // Shows the picker by activating its parent object, whether or not a year and month were
        // read.
        datePickerManager.transform.parent.gameObject.SetActive(true);
    }

    //go to step 2
    public void OnContinueButtonStepOne()
    {
        //Check that the required fields are filled out
        if (string.IsNullOrEmpty(newProjectNameField.text) || string.IsNullOrEmpty(countriesField.text) || selectedCountry == null)
        {
            if (string.IsNullOrEmpty(newProjectNameField.text))
            {
                newProjectNameField.GetComponent<UINewMastersRequiredField>().ShowError();
            }
            if (string.IsNullOrEmpty(countriesField.text) || selectedCountry == null)
            {
                countriesField.GetComponent<UINewMastersRequiredField>().ShowError();
            }
            return;
        }
        
        //Now we pass validation
        SetNewMastersName(newProjectNameField.text);
        newProject.countryId = selectedCountry.id;
        newProject.countryValue = selectedCountry.value;
        // A missing state or city is stored as id 0 and a null value. OnFinishButton treats id 0
        // as absent.
        if (selectedState != null)
        {
            newProject.provinceId = selectedState.id;
            newProject.provinceValue = selectedState.value;
            Debug.Log($"set state to be {selectedState.value}");
        }
        else
        {
            newProject.provinceId = 0;
            newProject.provinceValue = null;
        }
        
        if (selectedCity != null)
        {
            newProject.cityId = selectedCity.id;
            newProject.cityValue = selectedCity.value;
            Debug.Log($"set city to be {selectedCity.value}");
        }
        else
        {
            newProject.cityId = 0;
            newProject.cityValue = null;
        }
        // Building classes are reloaded every time step one is confirmed, which also resets the
        // class and type chosen in newProject.
        GetAllBuildingClasses();
        indexControllerStepOne.Collapse();
        indexControllerStepTwo.Expand();
    }

    public async void GetAllCountries()
    {
        ListItem[] countries = await UIManager.Instance.remoteDataService.GetCountriesListAsync();
        // The shown subset starts as a copy of the full list, so filtering never alters
        // allCountriesList.
        allCountriesList = new List<ListItem>(countries.ToList());
        currentCountriesList = new List<ListItem>(allCountriesList);
        CleanCountryList();
        AddCountryList(currentCountriesList);

        if (!string.IsNullOrEmpty(specSelectionManager.mastersToEdit))
        {
            // Starts the edit-mode location chain. This call selects the stored country, which
            // loads states, which selects the stored province, which loads cities. The panel is
            // hidden at whichever step finds nothing more to select.
            OnEndEditCountry(editedMaster.location.country.value);
        }
        else
        {
            loadingPanel.SetActive(false);
        }
    }

    public async void GetAllStates()
    {
        countriesDropdownListToggle.isOn = false;
        // The country id is turned into a string because the service takes string ids.
        ListItem[] states = await UIManager.Instance.remoteDataService.GetStatesListAsync(selectedCountry.id+"");
        allStatesList = new List<ListItem>(states.ToList());
        currentStatesList = new List<ListItem>(allStatesList);
        CleanStateList();
        AddStateList(currentStatesList);
        
        // Without a stored province, the chain ends here in edit mode and the loading panel is
        // hidden.
        if (!string.IsNullOrEmpty(specSelectionManager.mastersToEdit) && editedMaster.location.province != null)
        {
            OnEndEditState(editedMaster.location.province?.value);
        }
        else
        {
            loadingPanel.SetActive(false);
        }
    }

    public async void GetAllCities()
    {
        statesDropdownListToggle.isOn = false;
        ListItem[] cities = await UIManager.Instance.remoteDataService.GetCitiesListAsync(selectedState.id+"");
        allCitiesList = new List<ListItem>(cities.ToList());

        if (!string.IsNullOrEmpty(specSelectionManager.mastersToEdit) && editedMaster.location.city != null)
        {
            OnEndEditCity(editedMaster.location.city?.value);
        }
        
        // Cities end the chain, so the loading panel is hidden here whether or not a city was
        // re-selected.
        loadingPanel.SetActive(false);
    }

    /// <summary>
    /// Fills pooled rows in order and creates a new row only when the list is longer than the pool.
    /// For example, a pool of 10 and a list of 3 refills and shows rows 0 to 2. The caller must
    /// hide the pool first so rows 3 to 9 stay hidden.
    /// </summary>
    void AddCountryList(List<ListItem> list)
    {
        for ( int i= 0; i < list.Count; i++)
        {
            if (countryItemList.Count < i + 1)
            {
                countryItemList.Add(Instantiate(countryListItemPrefab, countryItemListTransform));
            }
            
            UIMastersRegistrationListItem item = countryItemList[i].GetComponent<UIMastersRegistrationListItem>();
            item.listItem = list[i];
            item.listItemName.text = list[i].value;
            // Gives the row a reference back to this validator, for the row's own use.
            item.uiNewMastersRegistration = this;
            countryItemList[i].SetActive(true);
        }
    }
    
    void AddStateList(List<ListItem> list)
    {
        for ( int i= 0; i < list.Count; i++)
        {
            if (stateItemList.Count < i + 1)
            {
                stateItemList.Add(Instantiate(stateListItemPrefab, stateItemListTransform));
            }
            
            UIMastersRegistrationListItem item = stateItemList[i].GetComponent<UIMastersRegistrationListItem>();
            item.listItem = list[i];
            item.listItemName.text = list[i].value;
            item.uiNewMastersRegistration = this;
            stateItemList[i].SetActive(true);
        }
    }

    void CleanCountryList()
    {
        foreach(GameObject item in countryItemList)
        {
            item.SetActive(false);
        }

    }
    
    void CleanStateList()
    {
        foreach(GameObject item in stateItemList)
        {
            item.SetActive(false);
        }
    }

    /// <summary>
    /// Matching is a case-insensitive prefix test, so "ge" matches any name starting with "Ge".
    /// Empty text restores the full list without opening the dropdown; any other text opens it.
    /// </summary>
    public void SearchCountries(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            currentCountriesList.Clear();
            currentCountriesList = new List<ListItem>(allCountriesList);
            CleanCountryList();
            AddCountryList(currentCountriesList);
        }
        else
        {
            currentCountriesList.Clear();
            name = name.ToLower();
            // The filter result is a new list, so the cleared list above is replaced rather than
            // refilled.
            currentCountriesList = allCountriesList.FindAll(x => x.value.ToLower().StartsWith(name));
            CleanCountryList();
            AddCountryList(currentCountriesList);
            countriesDropdownListToggle.isOn = true;
        }
    }
    
    public void SearchStates(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            currentStatesList.Clear();
            currentStatesList = new List<ListItem>(allStatesList);
            CleanStateList();
            AddStateList(currentStatesList);
        }
        else
        {
            currentStatesList.Clear();
            name = name.ToLower();
            currentStatesList = allStatesList.FindAll(x => x.value.ToLower().StartsWith(name));
            CleanStateList();
            AddStateList(currentStatesList);
            statesDropdownListToggle.isOn = true;
        }
    }
    
    /// <summary>
    /// Needs an exact, case-insensitive name match, so partial text selects nothing. State and city
    /// are cleared on every call, even when the same country is entered again.
    /// </summary>
    public void OnEndEditCountry(string name)
    {
        name = name.ToLower();
        selectedCountry = allCountriesList.Find(x => x.value.ToLower().Equals(name));
        
        //Reset fields
        statesField.text = "";
        citiesField.text = "";
        selectedState = null;
        selectedCity = null;
        
        if (selectedCountry != null)
        {
            countriesField.text = selectedCountry.value;
            countriesDropdownListToggle.isOn = false;
            
            statesField.interactable = true;
            statesDropdownListToggle.interactable = true;
            GetAllStates();
        }
        else
        {
            selectedCountry = null;
            statesField.interactable = false;
            statesDropdownListToggle.isOn = false;
            statesDropdownListToggle.interactable = false;
            citiesField.interactable = false;
            
            loadingPanel.SetActive(false);
        }
    }
    
    /// <summary>
    /// Works like OnEndEditCountry one level down. It clears the city, and on a match it unlocks
    /// the city input and loads cities; otherwise it locks the input and ends the loading chain.
    /// </summary>
    public void OnEndEditState(string name)
    {
        name = name.ToLower();
        selectedState = allStatesList.Find(x => x.value.ToLower().Equals(name));

        //Reset fields
        citiesField.text = "";
        selectedCity = null;
        
        if (selectedState != null)
        {
            statesField.text = selectedState.value;
            statesDropdownListToggle.isOn = false;

            citiesField.interactable = true;
            GetAllCities();
        }
        else
        {
            loadingPanel.SetActive(false);
            citiesField.interactable = false;
        }
    }
    
    /// <summary>
    /// A failed match leaves selectedCity null and the typed text unchanged. Step one then saves no
    /// city.
    /// </summary>
    public void OnEndEditCity(string name)
    {
        name = name.ToLower();
        selectedCity = allCitiesList.Find(x => x.value.ToLower().Equals(name));

        if (selectedCity != null)
        {
            citiesField.text = selectedCity.value;
        }
    }

    /// <summary>
    /// Choosing from the dropdown skips name matching. Like OnEndEditCountry, it resets the state
    /// and city fields and selections.
    /// </summary>
    public void OnCountryDropdownSelect(ListItem listItem)
    {
        selectedCountry = listItem;
        statesField.text = "";
        citiesField.text = "";
        selectedState = null;
        selectedCity = null;
        countriesField.text = selectedCountry.value;
        countriesDropdownListToggle.isOn = false;
        statesField.interactable = true;
        statesDropdownListToggle.interactable = true;
        GetAllStates();
    }
    
    /// <summary>
    /// Like OnCountryDropdownSelect, it takes the row's item directly, resets the city, and loads
    /// cities for the chosen state.
    /// </summary>
    public void OnStateDropdownSelect(ListItem listItem)
    {
        selectedState = listItem;
        citiesField.text = "";
        selectedCity = null;
        statesField.text = selectedState.value;
        statesDropdownListToggle.isOn = false;
        citiesField.interactable = true;
        GetAllCities();
    }
    #endregion

    #region step two
    /// <summary>
    /// The class in newProject is reset before the request, so a class chosen in an earlier pass is
    /// not kept unless it is picked again.
    /// </summary>
    public async void GetAllBuildingClasses()
    {
        newProject.buildingClassId = 0;
        newProject.buildingClassValue = null;
        ListItem[] buildingClasses = await UIManager.Instance.remoteDataService.GetBuildingClassListAsync();
        allBuildingClasses = new List<ListItem>(buildingClasses.ToList());
        
        // Pairs buttons and server classes by position, up to the shorter count. For example, 5
        // buttons and 7 classes set buttons 0 to 4, and classes 5 and 6 get no button. Every
        // paired button starts unpressed.
        for (int i = 0; i < Mathf.Min(allBuildingClasses.Count, buildingClassList.Count); i++)
        {
            buildingClassList[i].SetData(allBuildingClasses[i].value, allBuildingClasses[i].id, this);
            buildingClassList[i].OnButtonPressed(false);
            Debug.Log($"{buildingClassList[i].text.text} set to false");
        }
        
        if (!string.IsNullOrEmpty(specSelectionManager.mastersToEdit))
        {
            if (!(editedMaster.building == null) && editedMaster.building.buildingClasses != null && editedMaster.building.buildingClasses.Length > 0)
            {
                // In edit mode, only the first stored class is matched, by id, against the button
                // ids just assigned. No button is pressed when none matches.
                int match = buildingClassList.FindIndex(x => x.id  == editedMaster.building.buildingClasses[0].id);
                if (match >= 0)
                {
                    buildingClassList[match].OnButtonPressed(true);
                    Debug.Log($"{buildingClassList[match].text.text} set to true");
                }
            }
        }
    }


    /// <summary>
    /// Old type buttons and the chosen type are cleared before the await, so the list is empty
    /// while the request is pending.
    /// </summary>
    public async void GetAllBuildingTypes(string buildingClassId)
    {
        ClearBuildingTypes();
        newProject.buildingTypeId = 0;
        newProject.buildingTypeValue = null;
        ListItem[] buildingTypes = await UIManager.Instance.remoteDataService.GetBuildingTypeListAsync(buildingClassId);
        // If another class was picked while this request was pending, the id no longer matches and
        // the stale result is dropped. With no selected class, the left side is an empty string,
        // which also drops it.
        if (selectedBuildingClass?.id + "" != buildingClassId) return;
        allBuildingTypes = new List<ListItem>(buildingTypes.ToList());

        foreach (ListItem buildingType in allBuildingTypes)
        {
            UIMastersBuildingTypeButton buildingTypeButton = Instantiate(buildingTypePrefab, buildingTypeListTransform).GetComponent<UIMastersBuildingTypeButton>();
            buildingTypeButton.SetData(buildingType.value, buildingType.id, this);
            buildingTypeButton.OnButtonPressed(false);
            buildingTypeList.Add(buildingTypeButton);
        }

        // The stored type is pressed only in edit mode, and only when the stored first class is
        // the class now selected. Picking a different class shows its types with none pressed.
        if (buildingTypeList.Count > 0)
        {
            if (!string.IsNullOrEmpty(specSelectionManager.mastersToEdit))
            {
                if (!(editedMaster.building == null) && editedMaster.building.buildingClasses.Length > 0)
                {
                    if (!(editedMaster.building.buildingClasses[0].buildingTypes == null) && editedMaster.building.buildingClasses[0].buildingTypes.Length > 0)
                    {
                        
                        if (editedMaster.building.buildingClasses[0].id == selectedBuildingClass.id)
                        {
                            int match = buildingTypeList.FindIndex(x => x.id == editedMaster.building.buildingClasses[0].buildingTypes[0].id);

                            if (match < buildingTypeList.Count && match >= 0)
                            {
                                buildingTypeList[match].OnButtonPressed(true);
                            }
                        }
                    }
                }
            }
        }
    }
    
    private void ClearBuildingTypes()
    {
        // Runs from the end of the list so removal indexes stay valid. The objects are destroyed
        // and both the buttons and their source list are emptied.
        for (int i = buildingTypeList.Count - 1; i > -1; i--)
        {
            Destroy(buildingTypeList[i].gameObject);
        }
        buildingTypeList.Clear();
        allBuildingTypes.Clear();
        
    }
    
    /// <summary>
    /// An id missing from the loaded classes unpresses every class button and clears the class and
    /// its types. A found id unpresses the other buttons, leaving the pressed one alone.
    /// </summary>
    public void SetNewMastersBuildingClass(long id)
    {
        selectedBuildingClass = allBuildingClasses.Find(x => x.id == id);
        
        if (selectedBuildingClass == null)
        {
            foreach (var buildingClass in buildingClassList)
            {
                buildingClass.OnButtonPressed(false);
            }

            newProject.buildingClassId = 0;
            newProject.buildingClassValue = null;
            ClearBuildingTypes();
            return;
        }
        else
        {
            selectedBuildingType = null;
            foreach (var buildingClass in buildingClassList)
            {
                if (buildingClass.id != id)
                {
                    buildingClass.OnButtonPressed(false);
                }
            }
        }
        // GetAllBuildingTypes runs at once up to its first await, clearing the old types before
        // the class is written to newProject just below.
        GetAllBuildingTypes(id + "");
        newProject.buildingClassId = selectedBuildingClass.id;
        newProject.buildingClassValue = selectedBuildingClass.value;

    }
    
    /// <summary>
    /// Same pattern as SetNewMastersBuildingClass, one level down. An unknown id unpresses all type
    /// buttons and clears the type; a known id unpresses the others and stores the type.
    /// </summary>
    public void SetNewMastersBuildingType(long id)
    {
        selectedBuildingType = allBuildingTypes.Find(x => x.id == id);

        if (selectedBuildingType == null)
        {
            foreach (var buildingType in buildingTypeList)
            {
                buildingType.OnButtonPressed(false);
            }
            
            newProject.buildingTypeId = 0;
            newProject.buildingTypeValue = null;
            return;
        }
        else
        {
            foreach (var buildingType in buildingTypeList)
            {
                if (buildingType.id != id)
                {
                    buildingType.OnButtonPressed(false);
                }
            }
        }

        newProject.buildingTypeId = selectedBuildingType.id;
        newProject.buildingTypeValue = selectedBuildingType.value;

    }
    
    public void OnContinueButtonStepTwo()
    {
        //Set all the collaborators
        if (!string.IsNullOrEmpty(specSelectionManager.mastersToEdit))
        {
            
            // Re-adds each stored collaborator. AddCollaborator skips emails already listed, so
            // pressing continue again does not add duplicates.
            foreach (var collaborator in editedMaster.collaborators)
            {
                AddCollaborator(collaborator.email);
            }
        }
        
        //Go to last page
        indexControllerStepTwo.Collapse();

    }

    /// <summary>
    /// The input is cleared even when the email is rejected. An empty email or one already in the
    /// list by exact, case-sensitive match adds nothing.
    /// </summary>
    public async void AddCollaborator(string email)
    {
        collaboratorField.text = "";
        if (!string.IsNullOrEmpty(email))
        {
            if (collaborators.FindIndex(x => string.Equals(x.email, email)) == -1)
            {
                // The first collaborator shows the holder's parent panel.
                // ChangeCollaboratorPermission and ClearAllCollaborators hide it again.
                if (collaborators.Count < 1)
                {
                    collaboratorTabHolder.parent.gameObject.SetActive(true);
                }
                
                // Every collaborator added here starts with the "owner" permission.
                CollaboratorInfo newUser = new CollaboratorInfo(email, "owner");
                collaborators.Add(newUser);
                
                UINewMastersCollaboratorTab tab = Instantiate(collaboratorTabPrefab, collaboratorTabHolder).GetComponent<UINewMastersCollaboratorTab>();
                // Tab and email button both get the collaborator's list position as their index.
                tab.Init(email, collaborators.Count-1, this);
                collaboratorTabs.Add(tab);
                
                UINewMastersCollaboratorTab button = Instantiate(collaboratorEmailButtonPrefab, collaboratorEmailButtonHolder).GetComponent<UINewMastersCollaboratorTab>();
                button.Init(email, collaborators.Count-1, this);
                collaboratorEmailButtons.Add(button);

                // Flips the layout settings for one frame and back, which makes each group lay out
                // its changed children again.
                collaboratorTabHolder.GetComponent<VerticalLayoutGroup>().childForceExpandHeight = true;
                await new WaitForEndOfFrame();

                collaboratorTabHolder.GetComponent<VerticalLayoutGroup>().childForceExpandHeight = false;
                collaboratorEmailButtonHolder.GetComponent<GridLayoutGroup>().constraint = GridLayoutGroup.Constraint.FixedRowCount;
                
                await new WaitForEndOfFrame();
                collaboratorEmailButtonHolder.GetComponent<GridLayoutGroup>().constraint = GridLayoutGroup.Constraint.Flexible;
                
            }
        }
    }

    /// <summary>
    /// Permission 0 sets the collaborator to "owner". Any other value removes that collaborator,
    /// its tab and its email button, then renumbers the remaining tabs and buttons so their indexes
    /// match list positions again.
    /// </summary>
    public async void ChangeCollaboratorPermission(int index, int permission)
    {
        if (permission == 0)
        {
            collaborators[index].specPermission = "owner";
        }
        else
        {
            Destroy(collaboratorTabs[index].gameObject);
            collaboratorTabs.RemoveAt(index);
            
            for (var i = 0; i < collaboratorTabs.Count; i++)
            {
                collaboratorTabs[i].UpdateIndex(i);
            }
            
            collaboratorTabHolder.GetComponent<VerticalLayoutGroup>().childForceExpandHeight = true;
            await new WaitForEndOfFrame();

            collaboratorTabHolder.GetComponent<VerticalLayoutGroup>().childForceExpandHeight = false;
            
            
            Destroy(collaboratorEmailButtons[index].gameObject);
            collaboratorEmailButtons.RemoveAt(index);
            for (var i = 0; i < collaboratorEmailButtons.Count; i++)
            {
                collaboratorEmailButtons[i].UpdateIndex(i);
            }
            
            collaboratorEmailButtonHolder.GetComponent<GridLayoutGroup>().constraint = GridLayoutGroup.Constraint.FixedRowCount;
            await new WaitForEndOfFrame();
            collaboratorEmailButtonHolder.GetComponent<GridLayoutGroup>().constraint = GridLayoutGroup.Constraint.Flexible;

            // The collaborator entry is removed last, after both frame waits, so it stays in the
            // list until the layouts are refreshed.
            collaborators.RemoveAt(index);
            
            if (collaborators.Count < 1)
            {
                collaboratorTabHolder.parent.gameObject.SetActive(false);
            }

        }
    }
    
    public async void ClearAllCollaborators()
    {
        // Walks from the end using the tab count and removes the matching email button at each
        // index. This relies on the tab and button lists having the same length.
        for (int i = collaboratorTabs.Count-1; i > -1; i--)
        {
            Destroy(collaboratorEmailButtons[i].gameObject);
            collaboratorEmailButtons.RemoveAt(i);
            
            Destroy(collaboratorTabs[i].gameObject);
            collaboratorTabs.RemoveAt(i);
            
        }

        collaboratorTabHolder.GetComponent<VerticalLayoutGroup>().childForceExpandHeight = true;
        await new WaitForEndOfFrame();

        collaboratorTabHolder.GetComponent<VerticalLayoutGroup>().childForceExpandHeight = false;


        collaboratorEmailButtonHolder.GetComponent<GridLayoutGroup>().constraint = GridLayoutGroup.Constraint.FixedRowCount;
        await new WaitForEndOfFrame();
        collaboratorEmailButtonHolder.GetComponent<GridLayoutGroup>().constraint = GridLayoutGroup.Constraint.Flexible;
        collaboratorTabHolder.parent.gameObject.SetActive(false);
        // The data list is cleared only after the layout refresh and after the panel is hidden.
        collaborators.Clear();

    }
    #endregion

    public void OnFinishButton()
    {
        // Collaborators are copied into newProject in both modes. Edit mode then builds its own
        // collaborator array below.
        newProject.collaborators = collaborators.ToArray();
        if (!string.IsNullOrEmpty(specSelectionManager.mastersToEdit))
        {
            editedMaster.name = newProject.name;
            editedMaster.location.country.id = newProject.countryId;
            editedMaster.location.country.value = newProject.countryValue;
            
            // An id of 0 means no province was chosen, so the stored province is removed rather
            // than kept.
            if (newProject.provinceId > 0)
            {
                editedMaster.location.province = new LocationItem();
                editedMaster.location.province.id = newProject.provinceId;
                editedMaster.location.province.value = newProject.provinceValue;
            }
            else
            {
                editedMaster.location.province = null;
            }
            
            if (newProject.cityId > 0)
            {
                editedMaster.location.city = new LocationItem();
                editedMaster.location.city.id = newProject.cityId;
                editedMaster.location.city.value = newProject.cityValue;
            }
            else
            {
                editedMaster.location.city = null;
            }

            if (editedMaster.building == null)
            {
                editedMaster.building = new BuildingClassContainer();
            }
            
            // The stored classes are replaced by a single item holding the chosen class, or by an
            // empty array when none was chosen.
            if (newProject.buildingClassId > 0)
            {
                editedMaster.building.buildingClasses = new BuildingClassItem[]
                {
                    new BuildingClassItem()
                };
                editedMaster.building.buildingClasses[0].id = newProject.buildingClassId;
                editedMaster.building.buildingClasses[0].value = newProject.buildingClassValue;

                // A type is written only when one was chosen and the class id is not 7. Otherwise
                // the new class item gets no types assigned here.
                if (newProject.buildingClassId != 7 && newProject.buildingTypeId > 0)
                {
                    editedMaster.building.buildingClasses[0].buildingTypes = new BuildingTypeItem[]
                    {
                        new BuildingTypeItem()
                    };  
                    editedMaster.building.buildingClasses[0].buildingTypes[0].id = newProject.buildingTypeId;
                    editedMaster.building.buildingClasses[0].buildingTypes[0].value =
                        newProject.buildingTypeValue;
                }
            }
            else
            {
                editedMaster.building.buildingClasses = new BuildingClassItem[]
                {
                };                
            }
            
            // Rebuilds the collaborator array from the current list, copying each email and
            // permission.
            editedMaster.collaborators = new CollaboratorData[0];
            List<CollaboratorData> collaboratorData = new List<CollaboratorData>();
            for (int i = 0; i < collaborators.Count; i++)
            {
                CollaboratorData collaborator = new CollaboratorData();
                collaborator.email = collaborators[i].email;
                collaborator.specPermission = collaborators[i].specPermission;
                collaboratorData.Add(collaborator);
            }
            editedMaster.collaborators = collaboratorData.ToArray();
            // After handing off the edited master, the steps are reset. Hiding the parent panel
            // disables this component, so OnDisable clears the form.
            specSelectionManager.OnEditMastersButton(editedMaster);
            indexControllerStepOne.ResetToExpand();
            indexControllerStepTwo.ResetToCollapse(false);
            transform.parent.gameObject.SetActive(false);
        }
        else
        {
            // Create mode logs the project as JSON, then hands newProject over.
            Debug.Log($"Masters is \n{JsonConvert.SerializeObject(newProject)}");
            specSelectionManager.OnCreateNewMastersButton(newProject);
            indexControllerStepOne.ResetToExpand();
            indexControllerStepTwo.ResetToCollapse(false);
            transform.parent.gameObject.SetActive(false);
        }
    }
}
