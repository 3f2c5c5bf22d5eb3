/*
 * Gathers the company details for sign-up: name, address and postcode as free text, and company
 * type from a dropdown. Country, state and city form a cascade of lists loaded from
 * uiLoginManager.remoteDataService. Choosing a country, by typing or from its list, clears state
 * and city and loads the states for its id. Choosing a state clears the city and loads its cities.
 * Country and state rows are pooled objects, filtered by prefix search. ConfirmInformation checks
 * every field after a short delay. It then either marks each missing one or passes the values to
 * UILoginManager.SetCompanyInfo and moves the index controller to page two.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using VSBCommon.Remote.Types;
using System.Linq;
using UnityEngine.UI;

public class UIRegistrationManager : MonoBehaviour
{
    public UILoginManager uiLoginManager;
    public UIRegistrationIndexController indexController;


    [Header("Country Info")]
    [Space(10)]
    public TMP_InputField countriesField;
    public Toggle countriesDropdownListToggle;
    public Transform countryItemListTransform;
    public GameObject countryListItemPrefab;
    /// <summary>
    /// The full list from the server; searches filter from this into currentCountriesList.
    /// </summary>
    private List<ListItem> allCountriesList = new List<ListItem>();
    private List<ListItem> currentCountriesList = new List<ListItem>();
    /// <summary>
    /// Pool of row objects; it only grows, and spare rows are hidden, not destroyed.
    /// </summary>
    private List<GameObject> countryItemList = new List<GameObject>();
    /// <summary>
    /// A new ListItem counts as unset in IsUnset only when its id is 0.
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
    /// Cities get no rows; this list is used only to match the typed name in OnEndEditCity.
    /// </summary>
    private List<ListItem> allCitiesList = new List<ListItem>();
    private ListItem selectedCity = new ListItem();

    [Header("Company Info")]
    [Space(10)]
    public TMP_InputField companyNameField;
    public UILoginRequiredField companyNameRequiredField;
    private string companyName;
    [Space(5)]
    public TMP_InputField companyAddressField;
    public UILoginRequiredField companyAddressRequiredField;
    private string companyAddress;
    [Space(5)]
    public TMP_InputField companyPostcodeField;
    public UILoginRequiredField copmanyPostcodeRequiredField;
    private string companyPostcode;
    [Space(5)]
    public TMP_Dropdown companyTypesDropdown;
    /// <summary>
    /// Holds the types in server order; its index is the dropdown index minus one.
    /// </summary>
    List<ListItem> companyTypesList = new List<ListItem>();
    List<string> companyTypeNamesList = new List<string>();
    ListItem companyType = new ListItem();

    [Header("Role Info")]
    [Space(10)]
    public ToggleGroup roleToggleGroup;
    string jobTitle;


    // DROPDOWNS
    public async void GetAllCountries() {
        // Offline, each loader returns at once and keeps its earlier lists.
        ConnectivityChecker.Instance.CheckInternetConnection();
        if (!ConnectivityChecker.Instance.isConnected)
        {
            return;
        }

        // These methods are async void, so callers cannot await them; the lists change later, when
        // the response arrives.
        ListItem[] listOfCountries = await uiLoginManager.remoteDataService.GetCountriesListAsync();
        allCountriesList = new List<ListItem>(listOfCountries.ToList());
        currentCountriesList = new List<ListItem>(allCountriesList);

        CleanCountryList();
        AddCountryList(currentCountriesList);
    }

    public async void GetAllStates() {
        ConnectivityChecker.Instance.CheckInternetConnection();
        if (!ConnectivityChecker.Instance.isConnected)
        {
            return;
        }

        // Uses selectedCountry.id, so selectedCountry must be set first; both callers set it
        // before calling.
        ListItem[] listOfStates = await uiLoginManager.remoteDataService.GetStatesListAsync(selectedCountry.id.ToString());
        allStatesList = new List<ListItem>(listOfStates.ToList());
        currentStatesList = new List<ListItem>(allStatesList);

        CleanStateList();
        AddStateList(currentStatesList);
    }
    public async void GetAllCities() {
        ConnectivityChecker.Instance.CheckInternetConnection();
        if (!ConnectivityChecker.Instance.isConnected)
        {
            return;
        }

        // Keyed by the selected state's id, set by the state handlers before they call this.
        ListItem[] listOfCities = await uiLoginManager.remoteDataService.GetCitiesListAsync(selectedState.id.ToString());
        allCitiesList = new List<ListItem>(listOfCities.ToList());
    }



    /// <summary>
    /// Fills pooled rows by index and creates a row only when the list is longer than the pool.
    /// With a pool of 5 and 8 items, 3 rows are added. With 3 items, rows 0 to 2 are filled and the
    /// rest stay hidden, because CleanCountryList runs first.
    /// </summary>
    private void AddCountryList(List<ListItem> list) {

        for (int i = 0; i < list.Count; i++) {
            if (countryItemList.Count < (i+1)) {
                countryItemList.Add(Instantiate(countryListItemPrefab, countryItemListTransform));
            }
            UIRegistrationListItem item = countryItemList[i].GetComponent<UIRegistrationListItem>();
            item.listItem = list[i];
            item.listItemName.text = list[i].value;
            // Gives each row a link back to this manager.
            item.uiRegistrationManager = this;
            countryItemList[i].SetActive(true);
        }
    }

    /// <summary>
    /// Same pooling as AddCountryList, for state rows.
    /// </summary>
    private void AddStateList(List<ListItem> list) {

        for (int i = 0; i < list.Count; i++) {
            if (stateItemList.Count < (i+1)) {
                stateItemList.Add(Instantiate(stateListItemPrefab, stateItemListTransform));
            }
            UIRegistrationListItem item = stateItemList[i].GetComponent<UIRegistrationListItem>();
            item.listItem = list[i];
            item.listItemName.text = list[i].value;
            item.uiRegistrationManager = this;
            stateItemList[i].SetActive(true);
        }
    }

    /// <summary>
    /// Hides rather than destroys, so AddCountryList can reuse the rows.
    /// </summary>
    private void CleanCountryList() {
        foreach(GameObject listItem in countryItemList) {
            listItem.SetActive(false);
        }
    }

    private void CleanStateList() {
        foreach(GameObject listItem in stateItemList) {
            listItem.SetActive(false);
        }
    }

    public void SearchCountries(string name) {
        // An empty search restores the full list without opening the dropdown.
        if (string.IsNullOrEmpty(name)) {
            currentCountriesList.Clear();
            currentCountriesList = new List<ListItem>(allCountriesList);

            CleanCountryList();
            AddCountryList(currentCountriesList);
        }
        else {
            currentCountriesList.Clear();
            name = name.ToLower();
            // Case-insensitive prefix match: "ca" matches "Canada" but not "Africa".
            currentCountriesList = allCountriesList.FindAll(x => x.value.ToLower().StartsWith(name));
            CleanCountryList();
            AddCountryList(currentCountriesList);
            // Opens the dropdown so the matches can be seen while typing.
            countriesDropdownListToggle.isOn = true;
        }
    }

    public void SearchStates(string name) {
        if (string.IsNullOrEmpty(name)) {
            currentStatesList.Clear();
            currentStatesList = new List<ListItem>(allStatesList);

            CleanStateList();
            AddStateList(currentStatesList);
        }
        else {
            currentStatesList.Clear();
            name = name.ToLower();
            // Same prefix match as SearchCountries, over the loaded states.
            currentStatesList = allStatesList.FindAll(x => x.value.ToLower().StartsWith(name));
            CleanStateList();
            AddStateList(currentStatesList);
            statesDropdownListToggle.isOn = true;
        }
    }

    public void OnEndEditCountry(string name) {
        name = name.ToLower();
        // Needs an exact case-insensitive name match; Find gives null when nothing matches.
        selectedCountry = allCountriesList.Find(x => x.value.ToLower().Equals(name));

        //reset dependencies
        statesField.text = "";
        citiesField.text = "";
        // These are cleared before the branch, so any country edit, even retyping the same name,
        // needs state and city again.
        selectedState = null;
        selectedCity = null;

        if (selectedCountry != null) {
            countriesField.text = selectedCountry.value;
            countriesDropdownListToggle.isOn = false;
            statesField.interactable = true;
            statesDropdownListToggle.interactable = true;

            GetAllStates();
        }

        else {
            selectedCountry = null;
            // With no matching country, state and city input is shut off until one matches.
            statesField.interactable = false;
            statesDropdownListToggle.isOn = false;
            statesDropdownListToggle.interactable = false;
            citiesField.interactable = false;
        }
    }

    public void OnEndEditState(string name) {
        name = name.ToLower();
        // Same exact-name rule as countries.
        selectedState = allStatesList.Find(x => x.value.ToLower().Equals(name));
        citiesField.text = "";
        selectedCity = null;


        if (selectedState != null) {
            statesField.text = selectedState.value;
            statesDropdownListToggle.isOn = false;
            citiesField.interactable = true;

            GetAllCities();
        }

        else {
            // An unmatched state leaves the city locked, and selectedState stays null so the
            // confirm check flags it.
            citiesField.interactable = false;
        }
    }

    public void OnEndEditCity(string name) {
        name = name.ToLower();
        // A city is chosen only by typing an exact name. No match leaves selectedCity null and the
        // typed text in place, so ConfirmInformation flags it.
        selectedCity = allCitiesList.Find(x => x.value.ToLower().Equals(name));

        if (selectedCity != null) {
            citiesField.text = selectedCity.value;
        }
    }

    /// <summary>
    /// A pick from the list is already a valid item, so no name matching is needed; as with a typed
    /// country, the state and city are reset.
    /// </summary>
    public void OnCountryDropdownSelect(ListItem listItem) {
        selectedCountry = listItem;

        //reset dependencies
        statesField.text = "";
        citiesField.text = "";
        selectedState = null;
        selectedCity = null;

        countriesField.text = selectedCountry.value;
        countriesDropdownListToggle.isOn = false;
        statesField.interactable = true;
        statesDropdownListToggle.interactable = true;

        // Fetches states for the picked country's id, as a typed match does.
        GetAllStates();
    }

    /// <summary>
    /// The list-pick form of OnEndEditState: it clears the city, unlocks the city field and loads
    /// the cities.
    /// </summary>
    public void OnStateDropdownSelect(ListItem listItem) {
        selectedState = listItem;
        citiesField.text = "";
        selectedCity = null;

        statesField.text = selectedState.value;
        statesDropdownListToggle.isOn = false;
        citiesField.interactable = true;

        GetAllCities();
    }

    public void OnEndEditCompanyName(string name) {
        // ConfirmInformation reads these stored values, not the fields' current text.
        companyName = name;
    }

    public void OnEndEditCompanyAddress(string address) {
        companyAddress = address;
    }

    public void OnEndEditCompanyPostcode(string postcode) {
        companyPostcode = postcode;
    }

    public async void GetCompanyTypes() {
        ConnectivityChecker.Instance.CheckInternetConnection();
        if (!ConnectivityChecker.Instance.isConnected)
        {
            return;
        }
        // Emptied before the request, so the lists are empty while the call is pending.
        companyTypesList.Clear();
        companyTypeNamesList.Clear();

        ListItem[] listOfTypes = await uiLoginManager.remoteDataService.GetFirmTypeListAsync();
        companyTypesList = listOfTypes.ToList();
        // A blank first option sits at index 0, so dropdown option 2 maps to companyTypesList[1].
        companyTypeNamesList.Add("");
        foreach(ListItem listItem in companyTypesList) {
            companyTypeNamesList.Add(listItem.value);
        }

        companyTypesDropdown.ClearOptions();
        companyTypesDropdown.AddOptions(companyTypeNamesList);
    }

    public void SetCompanyType(int i) {
        // Index 0, the blank option, counts as no type chosen.
        if (i<1) {
            companyTypesDropdown.gameObject.GetComponent<UILoginRequiredField>().ShowError();
            companyType = null;
        }
        else {
            companyType = companyTypesList[i-1];
            AnalyticsManager.instance.recordEvent("Step 2 - Organization type");
            companyTypesDropdown.gameObject.GetComponent<UILoginRequiredField>().ClearError();
        }

    }

    public void ConfirmInformation() {
        StartCoroutine(I_ConfirmInformation());
    }

    /// <summary>
    /// Null, or an item with id 0, both count as missing.
    /// </summary>
    private static bool IsUnset(ListItem item) {
        return item == null || item.id == 0;
    }

    IEnumerator I_ConfirmInformation() {
        // The check runs 0.2 s after the call, so values stored by end-edit events in that time
        // are included.
        yield return new WaitForSeconds(0.2f);
        // All seven values must be set. Otherwise each missing one is flagged, not just the first.
        if (string.IsNullOrEmpty(companyName) || string.IsNullOrEmpty(companyAddress) || string.IsNullOrEmpty(companyPostcode) || IsUnset(companyType) || IsUnset(selectedCountry) || IsUnset(selectedState) || IsUnset(selectedCity)) {

            if (string.IsNullOrEmpty(companyName)) {
                companyNameRequiredField.ShowError();
            }
            if (string.IsNullOrEmpty(companyAddress)) {
                companyAddressRequiredField.ShowError();
            }
            if (string.IsNullOrEmpty(companyPostcode)) {
                copmanyPostcodeRequiredField.ShowError();
            }
            if (IsUnset(companyType)) {
                companyTypesDropdown.gameObject.GetComponent<UILoginRequiredField>().ShowError();
            }
            if (IsUnset(selectedCountry)) {
                // Clears unmatched text so the field shows empty next to its error.
                countriesField.text = "";
                countriesField.gameObject.GetComponent<UILoginRequiredField>().ShowError();
            }
            if (IsUnset(selectedState)) {
                statesField.text = "";
                statesField.gameObject.GetComponent<UILoginRequiredField>().ShowError();
            }
            if (IsUnset(selectedCity)) {
                citiesField.text = "";
                citiesField.gameObject.GetComponent<UILoginRequiredField>().ShowError();
            }
        }

        else {
            // The values reach UILoginManager only when every check passes.
            uiLoginManager.SetCompanyInfo(companyName, companyAddress, companyPostcode, selectedCountry, selectedState, selectedCity, companyType);
            indexController.NextPage();
            AnalyticsManager.instance.recordEvent("Sign Up - Step 3");
        }
    }


    public void SetJobTitle(string title) {
        jobTitle = title;
    }


    public void ClearFields() {
        companyNameField.text = "";
        companyAddressField.text = "";
        companyPostcodeField.text = "";
        countriesField.text = "";
        statesField.text = "";
        citiesField.text = "";
        // The stored values go with the texts, so a cleared form does not pass the checks.
        companyName = companyAddress = companyPostcode = "";
        selectedCountry = selectedState = selectedCity = null;
        // Index 0 is the blank option added by GetCompanyTypes.
        companyTypesDropdown.value = 0;
    }
}
