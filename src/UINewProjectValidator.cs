/*
 * Runs a two-step form that creates a project, or edits one when
 * specSelectionManager.projectToEdit is non-empty. Step one collects name, address, bid date, area
 * and a country, state and city chosen from remotely loaded lists. Step two picks a building class
 * and type, then collaborators are added and the finish button hands the result to the spec
 * selection manager. Values are staged in newProject as each step passes its checks, and in edit
 * mode they are copied into the loaded editedProject at the end. The loaders are unawaited async
 * void methods, so each one acts on the selection that is current when its reply arrives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VSBCommon.Remote.Types;

/// <summary>
/// Dropdown rows, building buttons and collaborator tabs are each handed a reference to this
/// component.
/// </summary>
public class UINewProjectValidator : MonoBehaviour
{
    /// <summary>
    /// Its projectToEdit selects the mode: empty creates a project, and anything else is loaded and
    /// edited.
    /// </summary>
    public UISpecSelectionManager specSelectionManager;
    public UINewProjectIndexController indexControllerStepOne;
    public UINewProjectIndexController indexControllerStepTwo;
    public UIDatePickerManager datePickerManager;
    public TMP_Text panelTitle;

    public TMP_InputField newProjectNameField;
    public TMP_InputField newProjectAddressField;
    public TMP_InputField newProjectBidDateField;
    public TMP_InputField newProjectAreaField;
    /// <summary>
    /// Staged project data. Each Set method writes one field, and step one's continue button fills
    /// them all at once after validation. It is sent as is on create and copied into editedProject
    /// on edit.
    /// </summary>
    private ProjectInfo newProject = new ProjectInfo();
    /// <summary>
    /// Length of the bid date text after the previous CheckDateFormat call, used there to tell
    /// typing from deleting.
    /// </summary>
    private int bidDateLength;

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
    /// Full country list from the server. Searches filter from this list, and typed names are
    /// matched against it.
    /// </summary>
    private List<ListItem> allCountriesList = new List<ListItem>();
    /// <summary>
    /// Subset currently shown in the dropdown after a search.
    /// </summary>
    private List<ListItem> currentCountriesList = new List<ListItem>();
    /// <summary>
    /// Pool of dropdown row objects reused by position. Rows are hidden, never destroyed.
    /// </summary>
    private List<GameObject> countryItemList = new List<GameObject>();
    /// <summary>
    /// Null when a typed country matches nothing.
    /// </summary>
    private ListItem selectedCountry = new ListItem();

    [Header("State/Province Info")]
    [Space(10)]
    public TMP_InputField statesField;
    public Toggle statesDropdownListToggle;
    public Transform stateItemListTransform;
    public GameObject stateListItemPrefab;
    /// <summary>
    /// Same roles as the country lists above, for the states of the selected country.
    /// </summary>
    private List<ListItem> allStatesList = new List<ListItem>();
    private List<ListItem> currentStatesList = new List<ListItem>();
    private List<GameObject> stateItemList = new List<GameObject>();
    private ListItem selectedState = new ListItem();

    [Header("City Info")]
    [Space(10)]
    public TMP_InputField citiesField;
    /// <summary>
    /// Cities have no dropdown; this list only backs the exact name match in OnEndEditCity.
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
    /// Fixed set of class buttons assigned in the inspector and filled in order from the server
    /// list.
    /// </summary>
    public List<UIBuildingClassButton> buildingClassList;
    /// <summary>
    /// Type buttons are instantiated for each chosen class and destroyed when the class changes.
    /// </summary>
    private List<UIBuildingTypeButton> buildingTypeList = new List<UIBuildingTypeButton>();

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
    /// These three lists stay index-aligned: tab i, button i and collaborators[i] describe the same
    /// email, and each tab and button holds its index.
    /// </summary>
    private List<UINewProjectCollaboratorTab> collaboratorEmailButtons = new List<UINewProjectCollaboratorTab>();
    private List<UINewProjectCollaboratorTab> collaboratorTabs = new List<UINewProjectCollaboratorTab>();
    private List<CollaboratorInfo> collaborators = new List<CollaboratorInfo>();

    [Header("Colours")]
    public PaletteColor NeutralColor;
    public PaletteColor SelectedColor;
    public PaletteColor InvalidColor;

    /// <summary>
    /// Each colour is resolved from its palette entry on every read rather than stored.
    /// </summary>
    public Color neutralColour
    {
        get { return DORRATEC.WhiteLabelConfig.GetColor(NeutralColor); }
    }

    public Color selectedColour
    {
        get { return DORRATEC.WhiteLabelConfig.GetColor(SelectedColor); }
    }

    public Color invalidColour
    {
        get { return DORRATEC.WhiteLabelConfig.GetColor(InvalidColor); }
    }

    /// <summary>
    /// Server copy of the project being edited. OnFinishButton writes the form values into it and
    /// passes it back.
    /// </summary>
    private ProjectResult editedProject = new ProjectResult();

    async private void OnEnable()
    {
        // In edit mode the loading panel stays up through the country, state and city chain. It is
        // hidden when GetAllCities finishes, or at GetAllStates when the stored province matches
        // no loaded state.
        if (!string.IsNullOrEmpty(specSelectionManager.projectToEdit))
        {
            loadingPanel.SetActive(true);
            panelTitle.text = "Edit Project";
            // Only the first project in the response payload is used.
            ProjectResponse response = await DORRATEC.UIManager.Instance.remoteDataService.GetProjectResponseAsync(specSelectionManager.projectToEdit);
            await new WaitForEndOfFrame();
            editedProject = response.payload.project.project[0];
            newProjectAddressField.text = editedProject.address;
            newProjectAreaField.text = editedProject.area.ToString();
            // Keeps only the first 10 characters, a yyyy-MM-dd date, so "2024-05-01 12:00:00"
            // becomes "2024-05-01"; an empty bid date stays empty.
            newProjectBidDateField.text = editedProject.bidDate.Substring(0, Math.Min(10, editedProject.bidDate.Length));
            newProjectNameField.text = editedProject.name;
        }
        else
        {
            panelTitle.text = "Create New Project";
            loadingPanel.SetActive(false);

        }
        // Runs in both modes. In edit mode it starts only after editedProject is loaded above,
        // which the location chain then reads.
        GetAllCountries();
    }

    private void OnDisable()
    {
        // Emptying the id makes the next enable open in create mode.
        specSelectionManager.projectToEdit = "";
        loadingPanel.SetActive(false);
        ClearFields();
        indexControllerStepOne.ResetToExpand(true);
        indexControllerStepTwo.ResetToCollapse(false);
    }

    /// <summary>
    /// Resets the visible inputs, building selections and collaborators. The chosen location items
    /// and newProject keep their values until they are overwritten.
    /// </summary>
    public void ClearFields()
    {
        newProjectNameField.text = "";
        newProjectAddressField.text = "";
        newProjectBidDateField.text = "";
        newProjectAreaField.text = "";
        countriesField.text = "";
        statesField.text = "";
        citiesField.text = "";
        // Type buttons are unpressed before ClearBuildingTypes destroys them.
        foreach (UIBuildingTypeButton button in buildingTypeList)
        {
            button.OnButtonPressed(false);
        }
        buildingClassErrorText.text = "";
        buildingTypeErrorText.text = "";
        ClearBuildingTypes();
        ClearAllCollaborators();
        // Empty items rather than null, so OnContinueButtonStepTwo can read
        // selectedBuildingClass.value and report it as missing.
        selectedBuildingClass = new ListItem();
        selectedBuildingType = new ListItem();
    }

    #region Step One
    public void SetNewProjectName(string name)
    {
        newProject.name = name;
    }

    public void SetNewProjectAddress(string address)
    {
        newProject.address = address;
    }

    public void CheckDateFormat(string text)
    {
        // Appends a dash after the year and month as the user types. For example "2024" becomes
        // "2024-" and "2024-05" becomes "2024-05-". The LastIndexOf test skips this when the text
        // already ends in a dash, and the length test when the text got shorter, so deleting back
        // past a dash does not add it again.
        if (text.Length == 4 || text.Length == 7)
        {
            if (text.LastIndexOf("-") < text.Length - 1 && text.Length > bidDateLength)
            {
                newProjectBidDateField.text = text + "-";
            }
            // The caret is moved to the end so typing continues after an appended dash.
            newProjectBidDateField.caretPosition = newProjectBidDateField.text.Length;
        }

        // Drops the last character once the text passes 10, so "2024-05-011" becomes "2024-05-01"
        // and the field never holds more than a full date.
        if (text.Length > 10)
        {
            newProjectBidDateField.text = text.Remove(text.Length - 1);
        }
        // Stored after any rewrite above, so the next call compares against what the field really
        // holds.
        bidDateLength = newProjectBidDateField.text.Length;
    }

    public void OnBidDatePressed()
    {
        if (newProjectBidDateField.text.Length >= 7)
        {
            // Needs at least "yyyy-MM": a shorter value opens the picker as it is, and a
            // non-numeric month selects no month.
            var currentYear = newProjectBidDateField.text.Substring(0, 4);
            datePickerManager.OnYearEdit(currentYear);

            if (int.TryParse(newProjectBidDateField.text.Substring(5, 2), out var currentMonth))
                datePickerManager.SetSelectedMonth(currentMonth, true);
        }
        // The picker opens by activating its parent object, whatever the field held.
        datePickerManager.transform.parent.gameObject.SetActive(true);
    }

    /// <summary>
    /// Accepts any 10-character text without checking its digits. The stored value gets the current
    /// UTC time appended, so "2024-05-01" becomes "2024-05-01 14:03:22", while the field keeps only
    /// the date.
    /// </summary>
    public void SetNewProjectBidDate(string bidDate)
    {
        if (bidDate.Length == 10)
        {
            newProject.bidDate = bidDate + " " + DateTime.UtcNow.ToString("HH:mm:ss");
            newProjectBidDateField.text = bidDate;
        }
        else
        {
            newProjectBidDateField.GetComponent<UINewProjectRequiredField>().ShowError();
        }
    }

    public void SetNewProjectArea(string area)
    {
        newProject.area = area;
    }

    /// <summary>
    /// Address is the only optional step-one field. On failure, every failing field shows its own
    /// error, not just the first one.
    /// </summary>
    public void OnContinueButtonStepOne()
    {
        if (string.IsNullOrEmpty(newProjectNameField.text) ||
            newProjectBidDateField.text.Length != 10 ||
            string.IsNullOrEmpty(newProjectAreaField.text) ||
            string.IsNullOrEmpty(countriesField.text) ||
            string.IsNullOrEmpty(statesField.text) ||
            string.IsNullOrEmpty(citiesField.text) ||
            selectedCity == null)
        {
            if (string.IsNullOrEmpty(newProjectNameField.text))
            {
                newProjectNameField.GetComponent<UINewProjectRequiredField>().ShowError();
            }

            if (newProjectBidDateField.text.Length != 10)
            {
                newProjectBidDateField.GetComponent<UINewProjectRequiredField>().ShowError();
            }

            if (string.IsNullOrEmpty(newProjectAreaField.text))
            {
                newProjectAreaField.GetComponent<UINewProjectRequiredField>().ShowError();
            }

            if (string.IsNullOrEmpty(countriesField.text))
            {
                countriesField.GetComponent<UINewProjectRequiredField>().ShowError();
            }

            if (string.IsNullOrEmpty(statesField.text))
            {
                statesField.GetComponent<UINewProjectRequiredField>().ShowError();
            }

            // A typed city that matched no loaded city leaves selectedCity null. Its text is wiped
            // so the error shows on an empty field.
            if (string.IsNullOrEmpty(citiesField.text) || selectedCity == null)
            {
                citiesField.text = "";
                citiesField.GetComponent<UINewProjectRequiredField>().ShowError();
            }
        }
        else
        {
            // Copies are taken only after every required field passes, the bid date as a full
            // yyyy-MM-dd date.
            SetNewProjectName(newProjectNameField.text);
            SetNewProjectAddress(newProjectAddressField.text);
            SetNewProjectBidDate(newProjectBidDateField.text);
            SetNewProjectArea(newProjectAreaField.text);
            newProject.countryId = selectedCountry.id;
            newProject.countryValue = selectedCountry.value;
            newProject.provinceId = selectedState.id;
            newProject.provinceValue = selectedState.value;
            newProject.cityId = selectedCity.id;
            newProject.cityValue = selectedCity.value;
            // Loading the classes starts step two. It is not awaited, so the panels switch before
            // the buttons are filled.
            GetAllBuildingClasses();
            indexControllerStepOne.Collapse(true);
            indexControllerStepTwo.Expand(true);
        }
    }

    /// <summary>
    /// Rebuilds the country dropdown from a fresh server list. In edit mode it then selects the
    /// stored country by name, which continues on to states and cities.
    /// </summary>
    async public void GetAllCountries()
    {
        ListItem[] globalCountryList = await DORRATEC.UIManager.Instance.remoteDataService.GetCountriesListAsync();
        allCountriesList = new List<ListItem>(globalCountryList.ToList());

        currentCountriesList = new List<ListItem>(allCountriesList);
        CleanCountryList();
        AddCountryList(currentCountriesList);
        if (!string.IsNullOrEmpty(specSelectionManager.projectToEdit))
        {
            OnEndEditCountry(editedProject.location.country.value);
        }
    }

    /// <summary>
    /// Needs selectedCountry to be set, and both callers set it before calling. The open country
    /// dropdown is closed first.
    /// </summary>
    async public void GetAllStates()
    {
        countriesDropdownListToggle.isOn = false;
        ListItem[] globalStateList = await DORRATEC.UIManager.Instance.remoteDataService.GetStatesListAsync(selectedCountry.id.ToString());
        allStatesList = new List<ListItem>(globalStateList.ToList());

        currentStatesList = new List<ListItem>(allStatesList);
        CleanStateList();
        AddStateList(currentStatesList);
        if (!string.IsNullOrEmpty(specSelectionManager.projectToEdit))
        {
            OnEndEditState(editedProject.location.province.value);
            // The chain stops here when the stored province matches no loaded state, so the
            // loading panel is hidden at this stage.
            if (selectedState == null) loadingPanel.SetActive(false);
        }
    }

    /// <summary>
    /// Loads the cities for selectedState without building any dropdown. In edit mode the stored
    /// city is matched by name and the loading panel closes.
    /// </summary>
    async public void GetAllCities()
    {
        statesDropdownListToggle.isOn = false;
        ListItem[] globalCityList = await DORRATEC.UIManager.Instance.remoteDataService.GetCitiesListAsync(selectedState.id.ToString());
        allCitiesList = new List<ListItem>(globalCityList.ToList());
        if (!string.IsNullOrEmpty(specSelectionManager.projectToEdit))
        {
            OnEndEditCity(editedProject.location.city.value);
            loadingPanel.SetActive(false);
        }
    }

    /// <summary>
    /// Reuses pooled rows by position and instantiates only when the list outgrows the pool: with 3
    /// pooled rows and 5 items, 2 rows are created. Shorter lists rely on CleanCountryList having
    /// hidden every row first.
    /// </summary>
    private void AddCountryList(List<ListItem> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (countryItemList.Count < i + 1)
            {
                countryItemList.Add(Instantiate(countryListItemPrefab, countryItemListTransform));
            }
            UIRegistrationListItem item = countryItemList[i].GetComponent<UIRegistrationListItem>();
            item.listItem = list[i];
            item.listItemName.text = list[i].value;
            item.uiNewProjectValidator = this;
            countryItemList[i].SetActive(true);
        }
    }

    /// <summary>
    /// Same pooling as AddCountryList, over the state rows.
    /// </summary>
    private void AddStateList(List<ListItem> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (stateItemList.Count < i + 1)
            {
                stateItemList.Add(Instantiate(stateListItemPrefab, stateItemListTransform));
            }
            UIRegistrationListItem item = stateItemList[i].GetComponent<UIRegistrationListItem>();
            item.listItem = list[i];
            item.listItemName.text = list[i].value;
            item.uiNewProjectValidator = this;
            stateItemList[i].SetActive(true);
        }
    }

    /// <summary>
    /// Hides every pooled row. Callers run it before AddCountryList so rows beyond a shorter list
    /// stay hidden.
    /// </summary>
    private void CleanCountryList()
    {
        foreach (GameObject item in countryItemList)
        {
            item.SetActive(false);
        }
    }

    private void CleanStateList()
    {
        foreach (GameObject item in stateItemList)
        {
            item.SetActive(false);
        }
    }

    /// <summary>
    /// Case-insensitive prefix match on the full list, so "ca" matches "Canada" but not "Jamaica".
    /// An empty search restores every country without opening the dropdown; a non-empty one opens
    /// it.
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
            currentCountriesList = allCountriesList.FindAll(x => x.value.ToLower().StartsWith(name));
            CleanCountryList();
            AddCountryList(currentCountriesList);
            countriesDropdownListToggle.isOn = true;
        }
    }

    /// <summary>
    /// Same filtering as SearchCountries, over the states of the selected country.
    /// </summary>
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
    /// Needs an exact match, ignoring case, against the full list, so "canada" selects the item and
    /// the field is rewritten as "Canada". State and city are cleared even when the same country is
    /// entered again. With no match, the state and city controls are disabled and the typed text
    /// stays in the field.
    /// </summary>
    public void OnEndEditCountry(string name)
    {
        name = name.ToLower();
        selectedCountry = allCountriesList.Find(x => x.value.ToLower().Equals(name));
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
        }
    }

    /// <summary>
    /// Same matching as OnEndEditCountry. A match clears the city and loads the cities; a miss
    /// disables the city field and leaves the state text as typed.
    /// </summary>
    public void OnEndEditState(string name)
    {
        name = name.ToLower();
        selectedState = allStatesList.Find(x => x.value.ToLower().Equals(name));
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
            citiesField.interactable = false;
        }
    }

    /// <summary>
    /// With no match, selectedCity is null and the typed text stays until OnContinueButtonStepOne
    /// clears it.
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
    /// Takes the row's item directly, skipping the name match, then resets state and city as a
    /// typed country does.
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
    /// State counterpart of OnCountryDropdownSelect: it takes the row's item, clears the city and
    /// loads the cities.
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

    #region Step Two
    /// <summary>
    /// Fills the fixed class buttons in server order, up to whichever count is smaller: 6 classes
    /// and 4 buttons fill 4 buttons and ignore the rest. Every filled button starts unpressed.
    /// </summary>
    async public void GetAllBuildingClasses()
    {
        ListItem[] buildingClasses = await DORRATEC.UIManager.Instance.remoteDataService.GetBuildingClassListAsync();
        allBuildingClasses = new List<ListItem>(buildingClasses.ToList());

        for (int i = 0; i < Mathf.Min(allBuildingClasses.Count, buildingClassList.Count); i++)
        {
            buildingClassList[i].SetData(allBuildingClasses[i].value, allBuildingClasses[i].id, this);
            buildingClassList[i].OnButtonPressed(false);
            Debug.Log(buildingClassList[i].text.text + " set to false");
        }

        if (!string.IsNullOrEmpty(specSelectionManager.projectToEdit))
        {
            // Assumes the edited project has at least one building class. A class that matches no
            // button leaves every button unpressed.
            var index = buildingClassList.FindIndex(x => x.id == editedProject.building.buildingClasses[0].id);
            if (index >= 0)
            {
                buildingClassList[index].OnButtonPressed(true);
                Debug.Log(buildingClassList[index].text.text + " set to true");
            }
        }
    }

    /// <summary>
    /// The old type buttons are removed before the request, so none from the previous class stay
    /// visible while waiting.
    /// </summary>
    async public void GetAllBuildingTypes(string buildingClassId)
    {
        ClearBuildingTypes();
        ListItem[] buildingTypes = await DORRATEC.UIManager.Instance.remoteDataService.GetBuildingTypeListAsync(buildingClassId);
        // Drops a reply for a class that is no longer selected, for example when class 3 is
        // requested and class 5 is picked before the reply arrives.
        if (selectedBuildingClass?.id.ToString() != buildingClassId) return;
        allBuildingTypes = new List<ListItem>(buildingTypes.ToList());

        foreach (ListItem buildingType in allBuildingTypes)
        {
            GameObject buildingTypeItem = Instantiate(buildingTypePrefab, buildingTypeListTransform);
            UIBuildingTypeButton thisButton = buildingTypeItem.GetComponent<UIBuildingTypeButton>();
            thisButton.SetData(buildingType.value, buildingType.id, this);
            thisButton.OnButtonPressed(false);
            buildingTypeList.Add(thisButton);
        }

        // In edit mode the stored type is preselected only while the stored class is the selected
        // one.
        if (buildingTypeList.Count > 0 && !string.IsNullOrEmpty(specSelectionManager.projectToEdit)
            && editedProject.building.buildingClasses[0].id == selectedBuildingClass.id)
        {
            var index = buildingTypeList.FindIndex(x => x.id == editedProject.building.buildingClasses[0].buildingTypes[0].id);
            buildingTypeList[index].OnButtonPressed(true);
        }
    }

    /// <summary>
    /// Also empties allBuildingTypes, so SetNewProjectBuildingType finds no id from a previous
    /// class.
    /// </summary>
    private void ClearBuildingTypes()
    {
        for (int i = buildingTypeList.Count - 1; i > -1; i--)
        {
            Destroy(buildingTypeList[i].gameObject);
        }
        buildingTypeList.Clear();
        allBuildingTypes.Clear();
    }

    /// <summary>
    /// Works like a radio group: every other class button is unpressed and the clicked one is left
    /// as it is. The type choice is cleared because types are loaded per class, and newProject gets
    /// the class right away, before the types arrive.
    /// </summary>
    public void SetNewProjectBuildingClass(long id)
    {
        selectedBuildingClass = allBuildingClasses.Find(x => x.id == id);
        selectedBuildingType = null;

        foreach (UIBuildingClassButton button in buildingClassList)
        {
            if (button.id != id)
            {
                button.OnButtonPressed(false);
            }
        }

        GetAllBuildingTypes(id.ToString());
        newProject.buildingClassId = selectedBuildingClass.id;
        newProject.buildingClassValue = selectedBuildingClass.value;
    }

    /// <summary>
    /// Same radio handling as the class buttons, over the type buttons.
    /// </summary>
    public void SetNewProjectBuildingType(long id)
    {
        selectedBuildingType = allBuildingTypes.Find(x => x.id == id);

        foreach (UIBuildingTypeButton button in buildingTypeList)
        {
            if (button.id != id)
            {
                button.OnButtonPressed(false);
            }
        }

        newProject.buildingTypeId = selectedBuildingType.id;
        newProject.buildingTypeValue = selectedBuildingType.value;
    }

    /// <summary>
    /// A class is required, and a type is required too unless the class id is 7.
    /// </summary>
    public void OnContinueButtonStepTwo()
    {
        if (string.IsNullOrEmpty(selectedBuildingClass.value))
        {
            buildingClassErrorText.text = "Required";
        }
        else if (string.IsNullOrEmpty(selectedBuildingType?.value) && selectedBuildingClass.id != 7)
        {
            buildingTypeErrorText.text = "Required";
        }
        else
        {
            // Stored collaborators are added here in edit mode. AddCollaborator skips emails
            // already in the list, so pressing continue again adds no duplicates.
            if (!string.IsNullOrEmpty(specSelectionManager.projectToEdit))
            {
                foreach (CollaboratorData data in editedProject.collaborators)
                {
                    AddCollaborator(data.email);
                }
            }

            indexControllerStepTwo.Collapse(true);
        }
    }

    /// <summary>
    /// The input is cleared first. Empty emails and emails already listed (exact, case-sensitive
    /// compare) are ignored. A new one starts with "owner" permission and gets a tab and a button
    /// carrying its index in collaborators.
    /// </summary>
    async public void AddCollaborator(string email)
    {
        collaboratorField.text = "";
        if (!string.IsNullOrEmpty(email) && (collaborators.FindIndex(x => String.Equals(x.email, email)) == -1))
        {
            if (collaborators.Count < 1)
            {
                // The tab area's parent is shown with the first collaborator.
                collaboratorTabHolder.parent.gameObject.SetActive(true);
            }
            CollaboratorInfo collaboratorInfo = new CollaboratorInfo(email, "owner");
            collaborators.Add(collaboratorInfo);

            GameObject collaboratorTab = Instantiate(collaboratorTabPrefab, collaboratorTabHolder);
            UINewProjectCollaboratorTab newTab = collaboratorTab.GetComponent<UINewProjectCollaboratorTab>();
            newTab.Init(email, collaborators.Count - 1, this);
            collaboratorTabs.Add(newTab);

            GameObject collaboratorButton = Instantiate(collaboratorEmailButtonPrefab, collaboratorEmailButtonHolder);
            UINewProjectCollaboratorTab newButton = collaboratorButton.GetComponent<UINewProjectCollaboratorTab>();
            newButton.Init(email, collaborators.Count - 1, this);
            collaboratorEmailButtons.Add(newButton);

            // Each layout setting is switched for one frame and then switched back, which makes
            // the layout group lay its children out again with the new child.
            collaboratorTabHolder.GetComponent<VerticalLayoutGroup>().childForceExpandHeight = true;
            await new WaitForEndOfFrame();
            collaboratorTabHolder.GetComponent<VerticalLayoutGroup>().childForceExpandHeight = false;

            collaboratorEmailButtonHolder.GetComponent<GridLayoutGroup>().constraint = GridLayoutGroup.Constraint.FixedRowCount;
            await new WaitForEndOfFrame();
            collaboratorEmailButtonHolder.GetComponent<GridLayoutGroup>().constraint = GridLayoutGroup.Constraint.Flexible;
        }

    }

    /// <summary>
    /// Permission 0 sets "owner", and any other value removes the collaborator at index. The
    /// remaining tabs and buttons are renumbered so indexes stay aligned: removing index 1 from a,
    /// b, c moves c to index 1.
    /// </summary>
    async public void ChangeCollaboratorPermission(int index, int permission)
    {
        if (permission == 0)
        {
            collaborators[index].specPermission = "owner";
        }
        else
        {
            Destroy(collaboratorTabs[index].gameObject);
            collaboratorTabs.RemoveAt(index);
            for (int i = 0; i < collaboratorTabs.Count; i++)
            {
                collaboratorTabs[i].UpdateIndex(i);
            }

            collaboratorTabHolder.GetComponent<VerticalLayoutGroup>().childForceExpandHeight = true;
            await new WaitForEndOfFrame();
            collaboratorTabHolder.GetComponent<VerticalLayoutGroup>().childForceExpandHeight = false;

            Destroy(collaboratorEmailButtons[index].gameObject);
            collaboratorEmailButtons.RemoveAt(index);
            for (int i = 0; i < collaboratorEmailButtons.Count; i++)
            {
                collaboratorEmailButtons[i].UpdateIndex(i);
            }

            collaboratorEmailButtonHolder.GetComponent<GridLayoutGroup>().constraint = GridLayoutGroup.Constraint.FixedRowCount;
            await new WaitForEndOfFrame();
            collaboratorEmailButtonHolder.GetComponent<GridLayoutGroup>().constraint = GridLayoutGroup.Constraint.Flexible;

            // The data entry is removed only after both frame waits, and the area is hidden once
            // none remain.
            collaborators.RemoveAt(index);
            if (collaborators.Count < 1)
            {
                collaboratorTabHolder.parent.gameObject.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Removes tabs and buttons back to front so RemoveAt does not shift the items still to be
    /// removed. It then hides the area and empties the data list.
    /// </summary>
    async public void ClearAllCollaborators()
    {
        for (int i = collaboratorTabs.Count - 1; i > -1; i--)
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
        collaborators.Clear();
    }

    /// <summary>
    /// Create mode sends newProject as staged; edit mode copies it field by field into
    /// editedProject.
    /// </summary>
    public void OnFinishButton()
    {
        newProject.collaborators = collaborators.ToArray();
        if (!string.IsNullOrEmpty(specSelectionManager.projectToEdit))
        {
            editedProject.name = newProject.name;
            editedProject.location.country.id = newProject.countryId;
            editedProject.location.country.value = newProject.countryValue;
            editedProject.location.province.id = newProject.provinceId;
            editedProject.location.province.value = newProject.provinceValue;
            editedProject.location.city.id = newProject.cityId;
            editedProject.location.city.value = newProject.cityValue;
            editedProject.address = newProject.address;
            editedProject.bidDate = newProject.bidDate;
            // Area must parse as a whole number here.
            editedProject.area = long.Parse(newProject.area);
            if (editedProject.building == null)
            {
                editedProject.building = new BuildingClassContainer();
            }

            // A missing class entry is created so that index 0 can be written.
            if (editedProject.building.buildingClasses == null || editedProject.building.buildingClasses.Length == 0)
            {
                editedProject.building.buildingClasses = new BuildingClassItem[] { new BuildingClassItem() };
            }
            editedProject.building.buildingClasses[0].id = newProject.buildingClassId;
            editedProject.building.buildingClasses[0].value = newProject.buildingClassValue;

            // Collaborators are converted to the CollaboratorData shape the loaded project holds.
            List<CollaboratorData> datas = new List<CollaboratorData>();
            for (int i = 0; i < collaborators.Count; i++)
            {
                CollaboratorData collaborator = new CollaboratorData();
                collaborator.email = collaborators[i].email;
                collaborator.specPermission = collaborators[i].specPermission;
                datas.Add(collaborator);
            }
            editedProject.collaborators = datas.ToArray();

            // Class id 7 writes no type, leaving any stored type entry as it was.
            if (newProject.buildingClassId != 7)
            {
                if (editedProject.building.buildingClasses[0].buildingTypes == null || editedProject.building.buildingClasses[0].buildingTypes.Length == 0)
                {
                    editedProject.building.buildingClasses[0].buildingTypes = new BuildingTypeItem[] { new BuildingTypeItem() };
                }
                editedProject.building.buildingClasses[0].buildingTypes[0].id = newProject.buildingTypeId;
                editedProject.building.buildingClasses[0].buildingTypes[0].value = newProject.buildingTypeValue;
            }

            // Deactivating the parent also runs OnDisable, which clears the form and ends edit
            // mode.
            specSelectionManager.OnEditProjectButton(editedProject);
            indexControllerStepOne.ResetToExpand(true);
            indexControllerStepTwo.ResetToCollapse(false);
            transform.parent.gameObject.SetActive(false);
        }
        else
        {
            specSelectionManager.OnCreateNewProjectButton(newProject);
            // Only creation records an analytics event.
            AnalyticsManager.instance.recordEvent("New Project Created");
            indexControllerStepOne.ResetToExpand(true);
            indexControllerStepTwo.ResetToCollapse(false);
            transform.parent.gameObject.SetActive(false);
        }
    }
    #endregion
}
