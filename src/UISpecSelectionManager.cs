/*
 * Drives a paged picker with three list views (specs, projects and masters) plus opened project
 * tabs and a single masters tab. Start builds maxItemsPerPage reusable rows for each list. Each
 * Populate method hides its rows, fetches one page from remoteDataService using currentPage and
 * _nameToSearch, fills rows by position, writes the "first - last of total" text and calls
 * CheckNavigationButtons. Which toggle is on picks the Populate method; when no main toggle is on,
 * a project or masters tab is active and its specs come from projectSpecs or masterSpecs. Edit and
 * delete flows first record exactly one of specToEdit, projectToEdit or mastersToEdit, which the
 * confirm handlers then act on.
 */
using System;
using DORRATEC;
using System.Collections.Generic;
using VSBCommon.Remote.Types;
using System.Linq;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class UISpecSelectionManager : MonoBehaviour {

    public VsbApplication vsbApplication; 

    /// <summary>
    /// True only after SelectProject opened a masters project; opening a regular project sets
    /// masterSpecs back to null.
    /// </summary>
    public bool isMaster => masterSpecs != null;
    
    // options
    public ToggleGroup optionsToggleGroup;
    
    // spec
    [Header("Spec")]
    [Space(20)]
    public Toggle specsToggle;
    public GameObject specListItemPrefab;
    public Transform specListTransform;
    /// <summary>
    /// Rows created once in Start and reused for every page; callers index it by row position, so a
    /// page must not yield more than maxItemsPerPage specs.
    /// </summary>
    private List<UISpecSelection> specList = new List<UISpecSelection>();
    // project
    [Space(20)]
    [Header("Project")]
    public Toggle projectsToggle;
    public GameObject projectTabPrefab;
    public Transform projectTabListTransform;
    public GameObject projectListItemPrefab;
    public Transform projectListTransform;
    /// <summary>
    /// Same fixed pool as specList, filled by SetProjectSelectionInfo.
    /// </summary>
    private List<UIProjectSelection> projectList = new List<UIProjectSelection>();
    /// <summary>
    /// Tabs opened by SelectProject, at most one per project id; looked up by tabSearchId when
    /// reopening, deleting, renaming or closing.
    /// </summary>
    private List<UIProjectSelectionTab> projectTabList = new List<UIProjectSelectionTab>();
    /// <summary>
    /// Spec ids of the open regular project; PopulateSpecsListFromProject pages through this cached
    /// list instead of refetching the project.
    /// </summary>
    private List<SpecId> projectSpecs = new List<SpecId>();
    
    // masters
    [Header("Masters")]
    
    public Toggle mastersToggle;
    public GameObject mastersListItemPrefab;
    public Transform mastersListTransform;
    /// <summary>
    /// Start appends maxItemsPerPage rows here, each holding a back-reference to this manager.
    /// </summary>
    public List<UIMastersSelection> mastersList;
    /// <summary>
    /// One shared tab, reused for whichever masters project is open.
    /// </summary>
    public UIMastersSelectionTab mastersTab;
    /// <summary>
    /// Spec ids of the open masters project, and the same list object given to mastersTab.specs, so
    /// removals here also show in the tab.
    /// </summary>
    public List<SpecId> masterSpecs;

    // loading
    [Space(20)] public GameObject loadingPanel; 

    // search
    [Header("Search")]
    [Space(10)]
    public TMP_InputField searchField;
    public GameObject cancelSearchButton;
    private string _nameToSearch;
    /// <summary>
    /// Any new search text starts over at the first page.
    /// </summary>
    public string nameToSearch { // call PopulateSpecsList after every assignment to this
        get => _nameToSearch;
        set {
            currentPage = 0;
            _nameToSearch = value;
        }
    }
    private string _projectIdToSearch;
    /// <summary>
    /// Empty means no project tab is active; PopulateSpecsListFromProject then does nothing.
    /// </summary>
    public string projectIdToSearch { // call PopulateSpecsListFromProject aftre every assignment to this
        get => _projectIdToSearch;
        set {
            currentPage = 0;
            _projectIdToSearch = value;
        }
    }
    
    // navigation
    [Header("Navigation")]
    [Space(10)]
    public int maxItemsPerPage;
    /// <summary>
    /// Item count reported by the last Populate call; it bounds paging in CheckNavigationButtons
    /// and OnNavigationButton.
    /// </summary>
    private int totalItems;
    /// <summary>
    /// Zero-based; page buttons show currentPage + 1.
    /// </summary>
    private int currentPage;
    public TMP_Text navigationCountText;
    [Space(5)]
    public Button nextPageButton;
    [Space(5)]
    public Button previousPageButton;
    [Space(5)]
    public Button nextTenPagesButton;
    [Space(5)]
    public Button previousTenPagesButton;
    [Space(5)]
    public List<Button> pageButtons;

    // modifying specs
    [Header("Spec Edit")]
    [Space(10)]
    public GameObject editSpecOptionsPanel;

    [Space(5)]
    public TMP_InputField newSpecNameField;
    public Button newSpecConfirmButton;

    [Space(5)]
    public GameObject editSpecNamePanel;
    public TMP_InputField editSpecNameField;
    public Button editSpecConfirmButton;

    [Space(5)]
    public GameObject deleteSpecConfirmPanel;
    public TMP_Text deleteSpecConfirmText;
    
    /// <summary>
    /// At most one of specToEdit, projectToEdit and mastersToEdit is non-empty, because each Show*
    /// method clears the other two.
    /// </summary>
    private string specToEdit;
    
    // modifying projects
    [Header("Project Edit")]
    [Space(10)]
    public GameObject editProjectOptionsPanel;
    public string projectToEdit;
    
    // modifying masters
    [Header("Masters Edit")]
    [Space(10)]
    public GameObject editMastersOptionsPannel;
    public string mastersToEdit;

    /// <summary>
    /// Every list gets the same number of rows, so a single maxItemsPerPage governs paging in all
    /// three views.
    /// </summary>
    private void Start() {
        for (int i = 0; i < maxItemsPerPage; i++) {
            GameObject obj = Instantiate(specListItemPrefab, specListTransform); // specList
            specList.Add(obj.GetComponent<UISpecSelection>());

            obj = Instantiate(projectListItemPrefab, projectListTransform); // projectList
            projectList.Add(obj.GetComponent<UIProjectSelection>());

            obj = Instantiate(mastersListItemPrefab, mastersListTransform); //masterList 
            UIMastersSelection masterSelection = obj.GetComponent<UIMastersSelection>(); 
            // Masters rows get their manager reference here; spec and project rows get theirs each
            // time they are filled.
            masterSelection.uiSpecSelectionManager = this; 
            mastersList.Add(masterSelection);
        }
        // Only the spec rows are hidden here; project and master rows are hidden when their lists
        // first populate.
        CleanSpecList();
    }

    /// <summary>
    /// Guests skip list loading and go straight to a navigation state; everyone else gets the view
    /// of the toggle that is on.
    /// </summary>
    public void Init() {
        if (VsbApplication.IsGuest) {
            StateManager.Instance.EnterStateTrigger(VSBState.ExploreVsbNavigation);
            return;
        }
        
        ClearSearch();
    }
    

    /// <summary>
    /// Opens a spec in the 3D room editor unless the masters tab is active, where only a notice is
    /// shown.
    /// </summary>
    public async void SelectSpec(string specId, string specName) {
        if (mastersTab.toggle.isOn) {
            UIManager.Instance.warningPopUp.gameObject.SetActive(true);
            string reason = "VSB does not currently support editting rooms in masters, but we are working on adding this feature!";
            // The notice text goes through WhiteLabelConfig before it is shown.
            reason = WhiteLabelConfig.SetWhiteLabelName(reason);
            UIManager.Instance.warningPopUp.Init("Coming Soon!", reason);
            return;
        }
        // A spec with no name is renamed to "Untitled" on the server before it opens; the masters
        // flag passed is always false here, since the masters case returned above.
        if (string.IsNullOrEmpty(specName)) {
            await UIManager.Instance.remoteDataService.RenameSpecAsync(specId, "Untitled", mastersTab.toggle.isOn);
        }

        // The spec id must be set before the state trigger so the room-edit state finds it.
        vsbApplication.specId = specId;
        StateManager.Instance.EnterStateTrigger(VSBState.InitializeRoomEdit3D);
        StateManager.Instance.RefreshMissingExitSubs();
    }

    /// <summary>
    /// All Populate methods return silently when offline, leaving the current rows and counts as
    /// they were.
    /// </summary>
    public async void PopulateSpecsList() {
        ConnectivityChecker.Instance.CheckInternetConnection();
        if(!ConnectivityChecker.Instance.isConnected){
            return;
        }
        CleanSpecList();
        loadingPanel.SetActive(true);

        SpecSearchContainer searchResult;
        if (string.IsNullOrEmpty(_nameToSearch)) {
            searchResult = await UIManager.Instance.remoteDataService.GetAllSpecsAsync(maxItemsPerPage, currentPage);
        }
        else {
            searchResult = await UIManager.Instance.remoteDataService.GetSpecsByNameAsync(maxItemsPerPage, currentPage, _nameToSearch);
        }
        // Only the first specs.Length rows are filled; the rest stay hidden from CleanSpecList.
        SpecResult[] specs = searchResult.specs;
        totalItems = searchResult.count;
        loadingPanel.SetActive(false);

        for (int i = 0; i < specs.Length; i++) {
            SpecResult spec = specs[i];
            UISpecSelection specSelection = specList[i];
            SetSpecSelectionInfo(specSelection, spec);
        }
        // Gives the 1-based index of the first item shown, or 0 when the page is empty, so an
        // empty result reads "0 - 0 of 0".
        int firstItemOffset = specs.Length == 0 ? 0 : 1;

        // Example: maxItemsPerPage 10, currentPage 1, 7 specs returned, count 17 gives "11 - 17 of
        // 17".
        navigationCountText.text =
            string.Format("{0} - {1} of {2}", currentPage * maxItemsPerPage + firstItemOffset,
                currentPage * maxItemsPerPage + specs.Length, totalItems);
        CheckNavigationButtons();
    }

    
    
    /// <summary>
    /// Resets the search text and page, shows only the list transform for the active view and
    /// reloads it.
    /// </summary>
    public void ClearSearch() {
        cancelSearchButton.SetActive(false);
        searchField.text = "";
        nameToSearch = "";

        if (projectsToggle.isOn) {
            PopulateProjectsList();
            // The projects branch leaves projectIdToSearch as it is; the specs and masters
            // branches clear it.
            specListTransform.gameObject.SetActive(false);
            mastersListTransform.gameObject.SetActive(false);
            projectListTransform.gameObject.SetActive(true);
        } else if (specsToggle.isOn) {
            projectIdToSearch = "";
            PopulateSpecsList();
            projectListTransform.gameObject.SetActive(false);
            mastersListTransform.gameObject.SetActive(false);
            specListTransform.gameObject.SetActive(true);
        } else if (mastersToggle.isOn) {
            projectIdToSearch = "";
            PopulateMastersList();
            projectListTransform.gameObject.SetActive(false);
            specListTransform.gameObject.SetActive(false);
            mastersListTransform.gameObject.SetActive(true);
        }
        else {
            Debug.Log("Populating specs list from project, master:" + mastersTab.toggle.isOn);
            PopulateSpecsListFromProject();
            projectListTransform.gameObject.SetActive(false);
            specListTransform.gameObject.SetActive(true);
            mastersListTransform.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Setting nameToSearch resets to page 0 before the reload of the active view.
    /// </summary>
    public void StartSearch(string name) {
        cancelSearchButton.SetActive(true);
        nameToSearch = name;
        if (specsToggle.isOn) {
            PopulateSpecsList();
        } else if (projectsToggle.isOn) {
            PopulateProjectsList();
        } else if (mastersToggle.isOn) {
            PopulateMastersList();
        }
        else {
            PopulateSpecsListFromProject();
        }
    }

    /// <summary>
    /// Switching the page-button row's ContentSizeFitter to MinSize and back to PreferredSize one
    /// frame later makes the row resize after buttons were shown or hidden. As async void, it
    /// returns to the caller at the first await.
    /// </summary>
    private async void HackyUIFix() {
        pageButtons[0].transform.parent.GetComponent<ContentSizeFitter>().horizontalFit =
            ContentSizeFitter.FitMode.MinSize;
        await new WaitForEndOfFrame();
        pageButtons[0].transform.parent.GetComponent<ContentSizeFitter>().horizontalFit =
            ContentSizeFitter.FitMode.PreferredSize;
        // we need to wait two frames
        await new WaitForEndOfFrame();
    }

    /// <summary>
    /// Next is enabled while a later page exists. Example: 25 items, 10 per page gives 2.5 - 1 =
    /// 1.5, so pages 0 and 1 allow next and page 2 does not.
    /// </summary>
    public void CheckNavigationButtons() {
        previousPageButton.interactable = currentPage >= 1;
        nextPageButton.interactable = currentPage < totalItems / (float)maxItemsPerPage - 1;
        previousTenPagesButton.interactable = currentPage >= 1;
        nextTenPagesButton.interactable = currentPage < totalItems / (float)maxItemsPerPage - 1;

        // pageShift is the number on the first page button. Up to page 4 the window starts at 1;
        // after that it starts three pages before the current page (currentPage 10 gives 7),
        // unless fewer than five pages follow, when it starts ceil(total / max) - 7 (120 items, 10
        // per page, currentPage 9 gives 5).
        int pageShift = 1;
        if (currentPage > 3) {
            if ((currentPage + 5) * maxItemsPerPage > totalItems) {
                pageShift = Mathf.CeilToInt(totalItems / (float)maxItemsPerPage) - 7;
            }
            else {
                pageShift = currentPage - 3;
            }
        }
        for (var i = 0; i < pageButtons.Count; i++) {
            pageButtons[i].GetComponent<TMP_Text>().text = (i + pageShift).ToString();
            // A button shows only if its page number is at least 1 and that page starts before
            // totalItems. With 25 items and 10 per page, pages 1-3 show and page 4 (item 30) is
            // hidden; a negative pageShift from a short list hides the low buttons.
            pageButtons[i].gameObject.SetActive(i + pageShift - 1 >= 0 && totalItems > (i + pageShift - 1) * maxItemsPerPage);
            // The button for the page being shown is made non-clickable by comparing its label
            // with currentPage + 1.
            pageButtons[i].interactable = int.Parse(pageButtons[i].GetComponent<TMP_Text>().text) != currentPage + 1;
        }

        HackyUIFix();
    }

    /// <summary>
    /// Turns the button's label back into a zero-based page, so labels must have been set by
    /// CheckNavigationButtons.
    /// </summary>
    public void OnPageButton(int index) {
        currentPage = int.Parse(pageButtons[index].GetComponent<TMP_Text>().text) - 1;
        if (specsToggle.isOn) {
            PopulateSpecsList();
        } else if (projectsToggle.isOn) {
            PopulateProjectsList();
        } else if (mastersToggle.isOn) {
            PopulateMastersList();
        }
        else {
            PopulateSpecsListFromProject();
        }
    }

    /// <summary>
    /// Locks every paging control without changing currentPage or totalItems.
    /// </summary>
    public void DisableNavigationButtons() {
        previousPageButton.interactable = false;
        nextPageButton.interactable = false;
        previousTenPagesButton.interactable = false;
        nextTenPagesButton.interactable = false;
        for (int i = 0; i < pageButtons.Count; i++) {
            pageButtons[i].interactable = false;
        }
    }

    /// <summary>
    /// Moves by the given offset, then clamps. Example: 25 items, 10 per page, currentPage 1 + 10 =
    /// 11 exceeds 1.5, so it becomes ceil(2.5) - 1 = 2; any result below 1 becomes 0.
    /// </summary>
    public void OnNavigationButton(int increment) {
        currentPage += increment;
        if (currentPage > totalItems / (float)maxItemsPerPage - 1) {
            currentPage = Mathf.CeilToInt(totalItems / (float)maxItemsPerPage) - 1;
        }
        else if(currentPage < 1){
            currentPage = 0;
        }

        if (specsToggle.isOn) {
            PopulateSpecsList();
        } else if (projectsToggle.isOn) {
            PopulateProjectsList();
        }
        else if (mastersToggle.isOn) {
            PopulateMastersList();
        }
        else {
            PopulateSpecsListFromProject();
        }

    }

    /// <summary>
    /// Shows the row and binds it to this spec; the row keeps the id as a string, which edit and
    /// delete lookups compare against.
    /// </summary>
    private void SetSpecSelectionInfo(UISpecSelection specSelection, SpecResult spec) {
        Debug.Log("setting spec info for spec id " + spec.id);
        specSelection.gameObject.SetActive(true);
        specSelection.uiSpecSelectionManager = this;
        specSelection.specId = spec.id.ToString();
        specSelection.specIdText.text = spec.id.ToString();
        specSelection.specName.text = spec.name;
        string modifiedDateText = "Last Update: ";
        // Server dates are parsed, converted from GMT to local time and formatted; with no date
        // the row shows only the "Last Update: " prefix.
        if (!string.IsNullOrEmpty(spec.modifiedDate)) {
            var modDate = Utils.ConvertGMTTimeToLocal(DateTime.Parse(spec.modifiedDate));
            modifiedDateText = "Last Update: " + modDate.ToString("yyyy/MM/dd HH:mm:ss");
        }
        specSelection.modifiedDate.text = modifiedDateText;
    }

    /// <summary>
    /// Rows are hidden rather than destroyed, so the pool built in Start is reused on every page.
    /// </summary>
    private void CleanSpecList() {
        foreach (var specListItem in specList) {
            specListItem.gameObject.SetActive(false);
        }
    }
    
    private void CleanProjectList() {
        foreach (var projectListItem in projectList) {
            projectListItem.gameObject.SetActive(false);
        }
    }
    
    private void CleanMastersList() {
        foreach (UIMastersSelection masterSelection in mastersList) {
            masterSelection.gameObject.SetActive(false);
        }
    }
    

    /// <summary>
    /// IsNullOrWhiteSpace already covers empty, so the button is enabled only when the name has a
    /// non-whitespace character.
    /// </summary>
    public void OnNewSpecNameEdit(string newSpecName) {
        newSpecConfirmButton.interactable = !string.IsNullOrEmpty(newSpecName) && !string.IsNullOrWhiteSpace(newSpecName);
    }

    /// <summary>
    /// Creates a spec in one of three ways. With the masters tab active, it adds the spec to that
    /// master and refreshes it without opening. Otherwise it creates the spec, links it to the open
    /// project when the spec list is not the active view, and then opens it.
    /// </summary>
    public async void OnCreateNewSpecButton() {
        if (VsbApplication.IsGuest) {
            UIGuestLogin.Instance.InitPopUp();
            return;
        }
        ConnectivityChecker.Instance.CheckInternetConnection();
        if(!ConnectivityChecker.Instance.isConnected){
            return;
        }
        string newSpecName = newSpecNameField.text;
        // The field is cleared before the server calls, so the next create starts empty.
        newSpecNameField.text = "";
        CleanSpecList();
        loadingPanel.SetActive(true);

        if (mastersTab.toggle.isOn) {
            await UIManager.Instance.remoteDataService.AddSpecToMasterAsync(newSpecName, projectIdToSearch);
            // The single-argument SelectProject refetches the project, so the newly added spec id
            // reaches masterSpecs.
            SelectProject(projectIdToSearch);
            return;
        }

        SpecResult newSpec = await UIManager.Instance.remoteDataService.CreateNewSpecAsync(newSpecName);
        if (!specsToggle.isOn) {
            await UIManager.Instance.remoteDataService.LinkSpecToProject(newSpec.id.ToString(), projectIdToSearch);
            SelectProject(projectIdToSearch);
        }
        // SelectSpec is async void and not awaited, so this method finishes while the rename or
        // state change may still run.
        SelectSpec(newSpec.id.ToString(), newSpec.name);
    }
    
    /// <summary>
    /// Moves the panel's first child to the clicked row and records only the spec id, so Delete and
    /// Rename apply to this spec.
    /// </summary>
    public void ShowEditSpecOptions(string specId, Transform t) {
        editSpecOptionsPanel.transform.GetChild(0).position = t.position;
        editSpecOptionsPanel.SetActive(true);
        specToEdit = specId;
        projectToEdit = "";
        mastersToEdit = "";
    }
    
    /// <summary>
    /// Same pattern for a project; clearing specToEdit matters because OnDeleteConfirmButton checks
    /// it first.
    /// </summary>
    public void ShowEditProjectOptions(string projectId, Transform t) {
        editProjectOptionsPanel.transform.GetChild(0).position = t.position;
        editProjectOptionsPanel.SetActive(true);
        projectToEdit = projectId;
        specToEdit = "";
        mastersToEdit = "";
    }
    
    /// <summary>
    /// Same pattern for masters.
    /// </summary>
    public void ShowEditMastersOptions(string mastersId, Transform t) {
        editMastersOptionsPannel.transform.GetChild(0).position = t.position; // position the dialog
        editMastersOptionsPannel.SetActive(true);
        mastersToEdit = mastersId;
        Debug.Log("Set masters to Edit to be ID : " + mastersId);
        specToEdit = "";
        projectToEdit = "";
    }

    /// <summary>
    /// Clears all edit targets so later Delete or Rename presses do nothing.
    /// </summary>
    public void ShowNoOptions() {
        specToEdit = "";
        mastersToEdit = "";
        projectToEdit = "";
    }

    /// <summary>
    /// Checks spec, then project, then masters. The confirm text takes the name from the visible
    /// row, so the item must be on the current page.
    /// </summary>
    public void OnDeleteButton() {
        if (VsbApplication.IsGuest) {
            UIGuestLogin.Instance.InitPopUp(); 
            return;
        }
        Debug.Log("Trying to delete Spec: " + specToEdit + ", project: " + projectToEdit + ", masters: " + mastersToEdit + ".");
        if (!string.IsNullOrEmpty(specToEdit)) {
            editSpecOptionsPanel.SetActive(false);
            deleteSpecConfirmText.text = "Are you sure you want to delete " + specList.Find(x => x.specId.Equals(specToEdit)).specName.text + "?";
            deleteSpecConfirmPanel.SetActive(true);
        }
        else if (!string.IsNullOrEmpty(projectToEdit)) {
            editProjectOptionsPanel.SetActive(false);
            deleteSpecConfirmText.text = "Are you sure you want to delete " + projectList.Find(x => x.projectId.Equals(projectToEdit)).projectName.text + "?";
            deleteSpecConfirmPanel.SetActive(true);
        }
        else if (!string.IsNullOrEmpty(mastersToEdit)) { // delete masters
            editMastersOptionsPannel.SetActive(false);
            deleteSpecConfirmText.text = "Are you sure you want to delete " + mastersList.Find(x => x.mastersId.Equals(mastersToEdit)).mastersTitle.text + "?";
            deleteSpecConfirmPanel.SetActive(true);
        }
    }

    /// <summary>
    /// Deletes whichever target was recorded, closes any tab showing it and reloads the matching
    /// view.
    /// </summary>
    public async void OnDeleteConfirmButton() {
        ConnectivityChecker.Instance.CheckInternetConnection();
        if(!ConnectivityChecker.Instance.isConnected){
            return;
        }
        
        if (string.IsNullOrEmpty(specToEdit)) {
            if (!string.IsNullOrEmpty(projectToEdit)) {
                deleteSpecConfirmPanel.SetActive(false);
                await UIManager.Instance.remoteDataService.DeleteProjectAsync(projectToEdit);
                // Closes the open tab of a deleted project, if any, so it no longer shows stale
                // specs.
                UIProjectSelectionTab tab = projectTabList.Find(x => x.tabSearchId == projectToEdit);
                if (tab != null) {
                    tab.OnCloseButton();
                }
                projectToEdit = "";
                PopulateProjectsList();
            }
            else if (!string.IsNullOrEmpty(mastersToEdit)) {
                deleteSpecConfirmPanel.SetActive(false);
                await UIManager.Instance.remoteDataService.DeleteMastersAsync(mastersToEdit);
                // The masters tab is closed only if it was showing the deleted master.
                if (mastersTab.tabSearchId == mastersToEdit) {
                    mastersTab.OnCloseButton();
                }
                mastersToEdit = "";
                PopulateMastersList();
            }
        } else { // deleting a spec
            deleteSpecConfirmPanel.SetActive(false);
            // Master specs and regular specs are deleted through different server calls, chosen by
            // the masters tab state.
            if (mastersTab.toggle.isOn) {
                await UIManager.Instance.remoteDataService.DeleteMastersSpecAsync(specToEdit);
            }
            else {
                await UIManager.Instance.remoteDataService.DeleteSpecAsync(specToEdit);
            }

            if (specsToggle.isOn) {
                PopulateSpecsList();
            }
            else {
                // Tab views page through the cached id lists, so the deleted id must be removed
                // locally before the reload or it would still be fetched.
                if (mastersTab.toggle.isOn) {
                    masterSpecs.RemoveAll(x => string.Equals(x.id.ToString(), specToEdit));
                } else {
                    projectSpecs.RemoveAll(x => string.Equals(x.id.ToString(), specToEdit));
                }
                PopulateSpecsListFromProject();
            }

            // Cleared after the RemoveAll calls above, which read it synchronously.
            specToEdit = "";
        }
    }

    /// <summary>
    /// Same whitespace rule as OnNewSpecNameEdit.
    /// </summary>
    public void OnSpecNameEdit(string specName) {
        editSpecConfirmButton.interactable = !string.IsNullOrEmpty(specName) && !string.IsNullOrWhiteSpace(specName);
    }
    
    /// <summary>
    /// Prefills the rename field with the name shown in the spec's visible row.
    /// </summary>
    public void OnEditNameButton() {
        if (VsbApplication.IsGuest) {
            UIGuestLogin.Instance.InitPopUp();
            return;
        }
        if (string.IsNullOrEmpty(specToEdit)) {
            return;
        }
        editSpecOptionsPanel.SetActive(false);
        editSpecNameField.text = specList.Find(x => x.specId.Equals(specToEdit)).specName.text;
        editSpecNamePanel.SetActive(true);
    }
    
    public async void OnEditNameConfirmButton() {
        ConnectivityChecker.Instance.CheckInternetConnection();
        if(!ConnectivityChecker.Instance.isConnected){
            return;
        }
        if (string.IsNullOrEmpty(specToEdit)) {
            return;
        }
        editSpecNamePanel.SetActive(false);
        // The masters flag makes the rename target a master's spec when the masters tab is active.
        await UIManager.Instance.remoteDataService.RenameSpecAsync(specToEdit, editSpecNameField.text, mastersTab.toggle.isOn);
        specToEdit = "";
        if (specsToggle.isOn) {
            PopulateSpecsList();
        }
        else {
            PopulateSpecsListFromProject();
        }
    }
    
    
    

    /// <summary>
    /// Same paging flow as PopulateSpecsList, using the project endpoints and rows.
    /// </summary>
    public async void PopulateProjectsList() {
        ConnectivityChecker.Instance.CheckInternetConnection();
        if(!ConnectivityChecker.Instance.isConnected){
            return;
        }
        CleanProjectList();
        loadingPanel.SetActive(true);

        ProjectSearchContainer searchResult;
        if (string.IsNullOrEmpty(_nameToSearch)) {
            searchResult = await UIManager.Instance.remoteDataService.GetAllProjectsAsync(maxItemsPerPage, currentPage);
        }
        else {
            searchResult = await UIManager.Instance.remoteDataService.GetProjectsByNameAsync(maxItemsPerPage, currentPage, _nameToSearch);
        }
        ProjectResult[] projects = searchResult.projects;
        totalItems = searchResult.count;
        loadingPanel.SetActive(false);

        for (int i = 0; i < projects.Length; i++) {
            ProjectResult project = projects[i];
            UIProjectSelection projectSelection = projectList[i];
            SetProjectSelectionInfo(projectSelection, project);
        }
        int firstItemOffset = projects.Length == 0 ? 0 : 1;

        navigationCountText.text =
            string.Format("{0} - {1} of {2}", currentPage * maxItemsPerPage + firstItemOffset,
                currentPage * maxItemsPerPage + projects.Length, totalItems);
        CheckNavigationButtons();
    }


    
    private void SetProjectSelectionInfo(UIProjectSelection projectSelection, ProjectResult project) {
        Debug.Log("setting project info for project id " + project.id);
        projectSelection.gameObject.SetActive(true);
        projectSelection.uiSpecSelectionManager = this;
        projectSelection.projectId = project.id.ToString();
        projectSelection.projectIdText.text = project.id.ToString();
        projectSelection.projectName.text = project.name;
        // The collaborator icon shows only when the project has a collaborators array and
        // isCollaborated is true.
        projectSelection.collaboratorImage.sprite = project.collaborators != null && project.isCollaborated
            ? projectSelection.collaboratorSprite
            : projectSelection.nonCollaboratorSprite;
        // Unlike the spec rows, an empty date leaves nothing after "Last Update: " in the details
        // line.
        string modifiedDateText = "";
        if (!string.IsNullOrEmpty(project.modifiedDate)) {
            var modDate = Utils.ConvertGMTTimeToLocal(DateTime.Parse(project.modifiedDate));
            modifiedDateText = modDate.ToString("yyyy/MM/dd HH:mm:ss");
        }
        // Only the first building class is shown in the details line; a missing province, city or
        // class is left blank.
        string detailsText = String.Format("{0} Specs | {1}, {2}, {3} | {4} | Last Update: {5}",
            project.specs.Length, project.location.city?.value, project.location.province?.value, project.location.country.value, project.building?.buildingClasses?.FirstOrDefault()?.value, modifiedDateText);
        projectSelection.detailsText.text = detailsText;
        // The row keeps its own copy of the spec id list.
        projectSelection.specs = new List<SpecId>(project.specs);
    }
    
    /// <summary>
    /// Fills a tab's id, title and spec list; the list is stored by reference, not copied.
    /// </summary>
    private void SetProjectSelectionInfo(UISpecSelectionTab projectSelectionTab, string projectId, string projectName, List<SpecId> specs) {
        Debug.Log("setting project tab info for project id " + projectId);
        projectSelectionTab.gameObject.SetActive(true);
        projectSelectionTab.uiSpecSelectionManager = this;
        projectSelectionTab.tabSearchId = projectId;
        projectSelectionTab.tabName.text = projectName;
        projectSelectionTab.specs = specs;
    }

    /// <summary>
    /// Waits half a second, then refetches the project (a master through the first project in the
    /// masters response payload) and reopens it through the full overload with the masters tab
    /// state. Offline, it does nothing.
    /// </summary>
    public async void SelectProject(string projectId) {
        Debug.Log("[SelectProject] Called");
        await new WaitForSeconds(0.5f);
        ConnectivityChecker.Instance.CheckInternetConnection();
        if (ConnectivityChecker.Instance.isConnected) {
            Debug.Log("Refreshing project");
            var project = mastersTab.toggle.isOn
                ? (await UIManager.Instance.remoteDataService.GetMastersProjectResponseAsync(projectId)).payload.project
                    .project[0]
                : await UIManager.Instance.remoteDataService.GetProjectAsync(projectId);
            Debug.Log("Refreshed project");
            Debug.Log($"{project.specs.Length} specs in project");
            SelectProject(project.id.ToString(), project.name,
                new List<SpecId>(project.specs), mastersTab.toggle.isOn);
        }
    }

    /// <summary>
    /// Opens a project: records its id (resetting to page 0), caches its spec ids and either shows
    /// a tab or, when fromTab is true because the tab itself was clicked, just reloads.
    /// </summary>
    public void SelectProject(string projectId, string projectName, List<SpecId> specs, bool isMaster, bool fromTab = false) {
        
        projectIdToSearch = projectId;

        if (isMaster) {
            masterSpecs = specs;
        } else {
            projectSpecs = specs;
            // Clearing masterSpecs makes isMaster false for regular projects.
            masterSpecs = null;
        }

        if (!fromTab) {
            if (isMaster) {
                mastersTab.uiSpecSelectionManager = this;
                mastersTab.tabSearchId = projectId;
                mastersTab.tabName.text = projectName;
                mastersTab.specs = specs;
                mastersTab.gameObject.SetActive(true);
                // Selects the masters tab; ClearSearch then loads its specs through the tab
                // branch.
                mastersTab.GetComponent<Toggle>().isOn = true;
                ClearSearch();
            }
            else {
                // One tab per project id: an existing tab is reused instead of creating a
                // duplicate.
                UIProjectSelectionTab tab = projectTabList.Find(x => x.tabSearchId == projectId);
                if (tab == null) {
                    GameObject tabObj = Instantiate(projectTabPrefab, projectTabListTransform);
                    UIProjectSelectionTab projectSelectionTab = tabObj.GetComponent<UIProjectSelectionTab>();
                    Toggle projectToggle = tabObj.GetComponent<Toggle>();
                    SetProjectSelectionInfo(projectSelectionTab, projectId, projectName, specs);
                    projectTabList.Add(projectSelectionTab);
                    // toggle group
                    projectToggle.group = optionsToggleGroup;
                    projectToggle.isOn = true; // this triggers ClearSearch()
                }
                else {
                    // With the projects list showing, only the tab's toggle is switched; otherwise
                    // the tab info is refreshed and the specs reloaded first.
                    if (!projectsToggle.isOn) {
                        SetProjectSelectionInfo(tab, projectId, projectName, specs);
                        ClearSearch();
                    }
                    tab.GetComponent<Toggle>().isOn = true;
                }
            }
        }
        else {
            ClearSearch();
        }
    }





    /// <summary>
    /// Pages through the cached spec ids of the open project or master, fetching each spec one at a
    /// time. It shows them last-stored first. With search text it fetches every spec, filters and
    /// then pages; without it, it fetches only the current page.
    /// </summary>
    public async void PopulateSpecsListFromProject() {
        ConnectivityChecker.Instance.CheckInternetConnection();
        if(!ConnectivityChecker.Instance.isConnected){
            return;
        }
        if (string.IsNullOrEmpty(_projectIdToSearch)) {
            return;
        }
        CleanSpecList();
        loadingPanel.SetActive(true);

        List<SpecResult> specs = new List<SpecResult> ();
        // masterSpecs is read when the masters tab is active; it is non-null then because
        // SelectProject stored it.
        int totalSpecs = mastersTab.toggle.isOn ? masterSpecs.Count : projectSpecs.Count;
        int firstItemOffset = totalSpecs > 0 ? 1 : 0;
        totalItems = totalSpecs;
        int specsOnPage;
        
        if (!string.IsNullOrEmpty(_nameToSearch)) {
            // Fetches all specs in reverse order, so the filtered list keeps the same last-first
            // order as unfiltered paging.
            for (int i = totalSpecs - 1; i > -1; i--) {
                specs.Add(mastersTab.toggle.isOn
                    ? await UIManager.Instance.remoteDataService.GetMastersSpecAsync(masterSpecs[i].id.ToString())
                    : await UIManager.Instance.remoteDataService.GetSpecAsync(projectSpecs[i].id.ToString()));
            }
            Debug.Log("removing specs that don't match " + _nameToSearch);
            // Case-insensitive substring match on the spec name; totalItems and the offset are
            // recomputed from the matches.
            specs.RemoveAll(x => !x.name.ToLower().Contains(_nameToSearch.ToLower()));
            totalItems = specs.Count;
            firstItemOffset = totalItems > 0 ? 1 : 0;

            loadingPanel.SetActive(false);

            // Example: 23 matches, 10 per page, currentPage 2 gives clamp(23 - 20, 0, 10) = 3
            // specs, taken from indexes 20-22.
            specsOnPage = Mathf.Clamp(totalItems - maxItemsPerPage * currentPage, 0, maxItemsPerPage);
            Debug.Log($"{specsOnPage} specs in this page");
            for (int i = 0; i < specsOnPage; i++) {
                SpecResult spec = specs[i + currentPage * maxItemsPerPage];
                UISpecSelection specSelection = specList[i];
                SetSpecSelectionInfo(specSelection, spec);
            }
        }
        else {
            specsOnPage = Mathf.Clamp(totalItems - maxItemsPerPage * currentPage, 0, maxItemsPerPage);
            Debug.Log($"{specsOnPage} specs in this page");

            // Walks the cached list backwards. Example: 25 ids, 10 per page, currentPage 1 gives
            // 10 specs, with i running 24 down to 15 and reading indexes 14 down to 5; page 2 gets
            // 5 specs from indexes 4 down to 0.
            for (int i = totalSpecs - 1; i > totalSpecs - specsOnPage - 1; i--) {
                specs.Add(mastersTab.toggle.isOn
                    ? await UIManager.Instance.remoteDataService.GetMastersSpecAsync(
                        masterSpecs[i - currentPage * maxItemsPerPage].id
                            .ToString())
                    : await UIManager.Instance.remoteDataService.GetSpecAsync(
                        projectSpecs[i - currentPage * maxItemsPerPage].id
                            .ToString()));
            }
            loadingPanel.SetActive(false);
            for (int i = 0; i < specsOnPage; i++) {
                SpecResult spec = specs[i];
                UISpecSelection specSelection = specList[i];
                SetSpecSelectionInfo(specSelection, spec);
            }
        }

        navigationCountText.text =
            string.Format("{0} - {1} of {2}", currentPage * maxItemsPerPage + firstItemOffset,
                currentPage * maxItemsPerPage + specsOnPage, totalItems);
        CheckNavigationButtons();
    }

    /// <summary>
    /// Destroys the project's tab and switches to the projects list, so no tab-based spec list
    /// stays visible.
    /// </summary>
    public void OnCloseProjectButton(string projectId) {
        UIProjectSelectionTab tab = projectTabList.Find(x => x.tabSearchId == projectId);
        projectTabList.Remove(tab);
        Destroy(tab.gameObject);
        projectsToggle.isOn = true; // set isOn to projectsToggle so that it doesn't show any spec or project
    }
    
    /// <summary>
    /// Opens the new project as a regular tab, using the ids the server returned.
    /// </summary>
    public async void OnCreateNewProjectButton(ProjectInfo projectInfo) {
        if (VsbApplication.IsGuest) {
            UIGuestLogin.Instance.InitPopUp();
            return;
        }
        ConnectivityChecker.Instance.CheckInternetConnection();
        if(!ConnectivityChecker.Instance.isConnected){
            return;
        }
        ProjectResult newProject = await UIManager.Instance.remoteDataService.CreateNewProject(projectInfo);
        SelectProject(newProject.id.ToString(), newProject.name, new List<SpecId>(newProject.specs), false);
    }
    
    /// <summary>
    /// Sends the edit for projectToEdit (set by ShowEditProjectOptions), renames any open tab with
    /// the same id and reloads the projects page.
    /// </summary>
    public async void OnEditProjectButton(ProjectResult project) {
        if (VsbApplication.IsGuest) {
            UIGuestLogin.Instance.InitPopUp();
            return;
        }
        ConnectivityChecker.Instance.CheckInternetConnection();
        if(!ConnectivityChecker.Instance.isConnected){
            return;
        }
        await UIManager.Instance.remoteDataService.EditProjectAsync(projectToEdit, project);
        UIProjectSelectionTab tab = projectTabList.Find(x => x.tabSearchId == project.id.ToString());
        if (tab != null) {
            tab.tabName.text = project.name;
            Debug.Log("set tab name to be " + project.name);
        }
        PopulateProjectsList();
    }


    /// <summary>
    /// Same paging flow as the other lists, but each masters row fills itself through its own Init.
    /// </summary>
    public async void PopulateMastersList() {
        ConnectivityChecker.Instance.CheckInternetConnection();
        if(!ConnectivityChecker.Instance.isConnected){
            return;
        }
        CleanMastersList();
        loadingPanel.SetActive(true);

        ProjectSearchContainer searchResult;
        if (string.IsNullOrEmpty(_nameToSearch)) {
            searchResult = await UIManager.Instance.remoteDataService.GetAllMastersProjectsAsync(maxItemsPerPage, currentPage);
        }
        else {
            searchResult = await UIManager.Instance.remoteDataService.GetMastersProjectsAsync(maxItemsPerPage, currentPage, _nameToSearch);
        }
        ProjectResult[] masters = searchResult.projects;
        totalItems = searchResult.count;
        loadingPanel.SetActive(false);

        for (int i = 0; i < masters.Length; i++) {
            mastersList[i].Init(this, masters[i]);
        }
        int firstItemOffset = masters.Length == 0 ? 0 : 1;

        navigationCountText.text =
            string.Format("{0} - {1} of {2}", currentPage * maxItemsPerPage + firstItemOffset,
                currentPage * maxItemsPerPage + masters.Length, totalItems);
        CheckNavigationButtons();
    }

    /// <summary>
    /// Switches to the masters list and hides the single masters tab.
    /// </summary>
    public void OnCloseMastersButton(string mastersId) {
        mastersToggle.isOn = true;
        mastersTab.gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Opens the new master in the masters tab, since isMaster is true.
    /// </summary>
    public async void OnCreateNewMastersButton(ProjectInfo projectInfo) {
        if (VsbApplication.IsGuest) {
            UIGuestLogin.Instance.InitPopUp();
            return;
        }
        ConnectivityChecker.Instance.CheckInternetConnection();
        if(!ConnectivityChecker.Instance.isConnected){
            return;
        }
        loadingPanel.SetActive(true);
        CleanMastersList();
        ProjectResult newMasters = await UIManager.Instance.remoteDataService.CreateNewMasters(projectInfo);
        SelectProject(newMasters.id.ToString(), newMasters.name, new List<SpecId>(newMasters.specs), true);
        loadingPanel.SetActive(false);
    }
    
    /// <summary>
    /// Saves the edit for mastersToEdit and reloads the list. PopulateMastersList runs on its own,
    /// so the tab rename and panel hiding below do not wait for it.
    /// </summary>
    public async void OnEditMastersButton(ProjectResult project) {
        if (VsbApplication.IsGuest) {
            UIGuestLogin.Instance.InitPopUp();
            return;
        }
        ConnectivityChecker.Instance.CheckInternetConnection();
        if(!ConnectivityChecker.Instance.isConnected){
            return;
        }
        loadingPanel.SetActive(true);
        CleanMastersList();
        await UIManager.Instance.remoteDataService.EditMastersAsync(mastersToEdit, project);
        PopulateMastersList();
        if (mastersTab.tabSearchId == project.id.ToString()) {
            mastersTab.tabName.text = project.name;
        }
        loadingPanel.SetActive(false);
    }
    
    /// <summary>
    /// Duplicates the recorded master on the server and opens the copy in the masters tab.
    /// </summary>
    public async void OnDuplicateMastersButton() {
        ConnectivityChecker.Instance.CheckInternetConnection();
        if(!ConnectivityChecker.Instance.isConnected){
            return;
        }
        CleanMastersList();
        loadingPanel.SetActive(true);
        ProjectResult duplicate = await UIManager.Instance.remoteDataService.DuplicateMastersAsync(mastersToEdit);
        SelectProject(duplicate.id.ToString(), duplicate.name, new List<SpecId>(duplicate.specs), true);
        loadingPanel.SetActive(false);
    }
    
    /// <summary>
    /// Builds a ProjectInfo from the master's cached result in the visible masters row, creates a
    /// new project, then copies the master into it. If either step returns null, the masters list
    /// is reloaded and nothing opens; on success the new project opens as a regular tab.
    /// </summary>
    public async void CopyMastersToNewProject() {
        ConnectivityChecker.Instance.CheckInternetConnection();
        if(!ConnectivityChecker.Instance.isConnected){
            return;
        }
        CleanMastersList();
        loadingPanel.SetActive(true);

        ProjectResult masters = mastersList.Find(x => x.mastersId.Equals(mastersToEdit)).mastersResult;
        ProjectInfo projectInfo = new ProjectInfo();
        projectInfo.bidDate = masters.bidDate;
        projectInfo.name = masters.name;
        projectInfo.area = masters.area.ToString();
        // A zero area is sent as "1" instead of "0".
        if (masters.area == 0) {
            projectInfo.area = "1";
            Debug.LogWarning("Area is 0! Not allowed, setting to 1");
        }

        // Each collaborator is recreated from its email and spec permission; a null or empty array
        // is sent as an empty array.
        if (masters.collaborators != null && masters.collaborators.Length != 0) {
            List<CollaboratorInfo> collaborators = new List<CollaboratorInfo>();
            for (int i = 0; i < masters.collaborators.Length; i++) {
                CollaboratorInfo collaborator = new CollaboratorInfo(masters.collaborators[i].email, masters.collaborators[i].specPermission);
                collaborators.Add(collaborator);
            }
            projectInfo.collaborators = collaborators.ToArray();
        }
        else {
            projectInfo.collaborators = new CollaboratorInfo[0];
        }

        // Only the first building class and its first building type are carried over; with no
        // type, buildingTypeId is 0.
        if (masters.building != null && masters.building.buildingClasses != null && masters.building.buildingClasses.Length != 0) {
            projectInfo.buildingClassId = masters.building.buildingClasses[0].id;
            projectInfo.buildingClassValue = masters.building.buildingClasses[0].value;
            if (masters.building.buildingClasses[0].buildingTypes != null && masters.building.buildingClasses[0].buildingTypes.Length != 0) {
                projectInfo.buildingTypeId = masters.building.buildingClasses[0].buildingTypes[0].id;
                projectInfo.buildingTypeValue = masters.building.buildingClasses[0].buildingTypes[0].value;
            }
            else {
                projectInfo.buildingTypeId = 0;
            }
        }
        else {
            // With no building classes, the cached master result itself gets an empty building
            // container and class array.
            if (masters.building == null) {
                masters.building = new BuildingClassContainer();
            }
            masters.building.buildingClasses = new BuildingClassItem[0];
        }

        projectInfo.address = masters.address;
        // Country is copied as it is; province and city are copied only when present.
        projectInfo.countryId = masters.location.country.id;
        projectInfo.countryValue = masters.location.country.value;
        if (masters.location.province != null) {
            projectInfo.provinceId = masters.location.province.id;
            projectInfo.provinceValue = masters.location.province.value;
        }
        if (masters.location.city != null) {
            projectInfo.cityId = masters.location.city.id;
            projectInfo.cityValue = masters.location.city.value;
        }

        ProjectResult newProject = await UIManager.Instance.remoteDataService.CreateNewProject(projectInfo);
        // The copy is skipped when project creation returned null, so both failures reach the same
        // null check.
        ProjectResult copiedProject = newProject == null ? null : await UIManager.Instance.remoteDataService.CopyMasterToProject(mastersToEdit, newProject.id.ToString());
        if (copiedProject == null) {
            Debug.Log("<color=orange>Something went wrong with copying <color=blue>" + mastersToEdit + "</color> to a new project</color>");
            PopulateMastersList();
            loadingPanel.SetActive(false);
            return;
        }
        SelectProject(copiedProject.id.ToString(), copiedProject.name, new List<SpecId>(copiedProject.specs), false);
        loadingPanel.SetActive(false);
    }
    
    /// <summary>
    /// Copies the recorded master into an existing project and opens the result; a null result
    /// reloads the masters list instead.
    /// </summary>
    public async void CopyMastersToProject(string projectId) {
        ConnectivityChecker.Instance.CheckInternetConnection();
        if(!ConnectivityChecker.Instance.isConnected){
            return;
        }
        CleanMastersList();
        loadingPanel.SetActive(true);
        ProjectResult project = await UIManager.Instance.remoteDataService.CopyMasterToProject(mastersToEdit, projectId);
        if (project == null) {
            Debug.Log("<color=orange>Something went wrong with copying <color=blue>" + mastersToEdit + "</color> to <color=blue>" + projectId + "</color></color>");
            PopulateMastersList();
            loadingPanel.SetActive(false);
            return;
        }
        SelectProject(project.id.ToString(), project.name, new List<SpecId>(project.specs), false);
        loadingPanel.SetActive(false);
    }
    
    public async void CopyMastersDrawingsToProject() {
        
    }
}
