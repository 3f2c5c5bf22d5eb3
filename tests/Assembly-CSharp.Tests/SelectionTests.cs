/*
 * Drives the spec selection screen and the guest's explore screen end to end in the player's
 * scene. Each test edits the in-memory backend store (Store.Specs, Store.Projects, Store.Lists),
 * starts the scene and, except the guest test, logs in and enters SpecSelection through Enter. It
 * then steers the UI with scripted Do commands (click, type, call, wait) and direct pointer
 * clicks, and checks both the visible rows and the store records. The `entered` list shares state
 * across helpers: the state manager's enter callback fills it, and Opened reads it and clears it.
 * Tests that seed the store do so before Enter, so the first listing already shows the change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using Backend;
using DORRATEC;
using DORRATEC.NetworkService;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace AssemblyCSharp.Tests
{
    /// <summary>The selection screen (specs, projects, masters, their forms) and the guest's explore screen, run in the player's scene.</summary>
    public class SelectionTests : SceneTest
    {
        /// <summary>
        /// Resolved from the scene on every access, so each read sees the live manager of the
        /// current test's scene.
        /// </summary>
        UISpecSelectionManager M => Scene.Get<UISpecSelectionManager>();

        /// <summary>
        /// Filled by StateManager.OnStateEnterCallback once Enter or the guest test subscribes;
        /// Opened checks it for the room-edit state and then empties it.
        /// </summary>
        readonly List<VSBState> entered = new List<VSBState>();

        /// <summary>
        /// The page size must be set before Start so the first listing already pages by it;
        /// Enter(perPage: 3) with seven specs gives "1 - 3 of 7".
        /// </summary>
        void Enter(int perPage = 10)
        {
            M.maxItemsPerPage = perPage;
            // The callback is attached only after Start, so state entries made while the scene
            // starts are not recorded.
            Start();
            StateManager.Instance.OnStateEnterCallback += entered.Add;
            // Run returns the login's result code; anything but 0 fails the test here, before the
            // selection state is entered.
            Assert.Equal(0, Run(() => RemoteDataService.Instance.Login("demo@example.com", "Demo1234!")));
            // The 0.6 second wait gives the asynchronous list requests time to finish before any
            // assertion reads the rows.
            Do("call StateManager.EnterStateTrigger SpecSelection\nwait 0.6");
        }

        /// <summary>
        /// Raises OnPointerClick on every pointer-click handler of the component's game object
        /// directly, without raycasting. This lets the tests press rows, tabs and list items that
        /// the scripted "click" path cannot reach by name.
        /// </summary>
        void Click(Component c)
        {
            foreach (IPointerClickHandler h in c.GetComponents<IPointerClickHandler>()) h.OnPointerClick(new PointerEventData(EventSystem.current));
            // Clicks often start asynchronous store calls, so the same 0.6 second wait as Enter
            // follows each one.
            Do("wait 0.6");
        }

        /// <summary>The spec was opened in the room editor (which takes it from there).</summary>
        void Opened(string specId)
        {
            // VsbApplication.specId holds the id as a string, so callers pass the store's numeric
            // id converted with ToString.
            Assert.Equal(specId, VsbApplication.Instance.specId);
            Assert.Contains(VSBState.InitializeRoomEdit3D, entered);
            // Clearing means a later Opened call can only pass on a new InitializeRoomEdit3D
            // entry, not on one left from an earlier open.
            entered.Clear();
        }

        /// <summary>
        /// GetComponentsInChildren without includeInactive skips inactive objects, so only rows
        /// actually shown are returned, in hierarchy order, which is display order.
        /// </summary>
        static T[] Shown<T>(Transform list) where T : Component => list.GetComponentsInChildren<T>();
        /// <summary>
        /// Spec names in the order the list shows them, which in these tests is newest created
        /// first.
        /// </summary>
        string[] Specs => Shown<UISpecSelection>(M.specListTransform).Select(r => r.specName.text).ToArray();
        /// <summary>
        /// The navigation label, formatted "first - last of total", e.g. "4 - 6 of 7" for page two
        /// at three per page.
        /// </summary>
        string Count => M.navigationCountText.text;
        static JsonObject Find(JsonArray records, long id) => global::Backend.Store.Find(records, id);
        /// <summary>
        /// LastOrDefault makes a newer record win over an older one with the same name. After a
        /// master is first duplicated and then copied to a new project, both records are named
        /// "Standard Washroom Masters (copy)", and this returns the project. Returns null when no
        /// record has the name.
        /// </summary>
        JsonObject Record(JsonArray records, string name) => records.OfType<JsonObject>().LastOrDefault(r => J.Str(r["name"]) == name);

        /// <summary>
        /// Adds n specs owned by user 1, outside any project and not masters. Their createdDate day
        /// is i + 1 written as two digits, so string order equals date order and "Extra n-1" is the
        /// newest.
        /// </summary>
        void AddSpecs(int n)
        {
            for (int i = 0; i < n; i++)
                Store.Specs.Add(new JsonObject { ["id"] = Store.NewId(), ["ownerId"] = 1, ["name"] = "Extra " + i, ["projectId"] = 0, ["isMaster"] = false,
                    ["drawings"] = new JsonArray(), ["createdDate"] = $"2023-01-{i + 1:00}T00:00:00.000Z", ["modifiedDate"] = "2023-01-01T00:00:00.000Z" });
        }

        /// <summary>A country and a state whose names begin with another's, the state with a city.</summary>
        void AddPrefixedNames()
        {
            ((JsonArray)Store.Lists["countries"]).Add(new JsonObject { ["id"] = 5854968, ["value"] = "United States Minor Outlying Islands" });
            ((JsonArray)Store.Lists["states"]["3996063"]).Add(new JsonObject { ["id"] = 3523272, ["value"] = "Mexico" });
            // The cities list is keyed by the state's id as a string, so this city belongs to the
            // state added on the line above.
            Store.Lists["cities"]["3523272"] = new JsonArray(new JsonObject { ["id"] = 3515302, ["value"] = "Toluca" });
        }

        /// <summary>
        /// Guest mode is a static flag that the guest test turns on, so it is reset before the next
        /// test's scene starts.
        /// </summary>
        public override void Dispose()
        {
            VsbApplication.IsGuest = false;
            // The forms' async OnDisable needs their children, which the teardown destroys first:
            // close them on the engine's context, whose routines the teardown then drops.
            var context = SynchronizationContext.Current;
            _ = EngineLoop.MainContext;
            Scene.Find("UISpecSelectionManager/NewProjectPanel").SetActive(false);
            Scene.Find("UISpecSelectionManager/NewMastersPanel").SetActive(false);
            // Puts back the context captured before switching, so the base teardown runs under the
            // test's own context.
            SynchronizationContext.SetSynchronizationContext(context);
            base.Dispose();
        }

        /// <summary>
        /// Seeds three extra specs and blanks the school's province and building classes. Together
        /// with four seeded user-1 specs this gives seven, so three per page makes pages 1, 2 and
        /// 3.
        /// </summary>
        [Fact]
        public void SpecsProjectsAndMastersListPageAndSearch()
        {
            AddSpecs(3);
            var school = Find(Store.Projects, 12);
            // A null province must still render, as the empty slot in "Toronto, , Canada" checked
            // for the second project.
            school["location"]["province"] = null;
            // With no building classes, the class slot in the details text is left empty.
            school["building"]["buildingClasses"] = new JsonArray();
            Enter(perPage: 3);
            Assert.Equal("1 - 3 of 7", Count);
            Assert.Equal(new[] { "1", "2", "3" }, M.pageButtons.Where(b => b.gameObject.activeSelf).Select(b => b.GetComponent<TMP_Text>().text));
            // The current page's own button is disabled, as is Previous on page one.
            Assert.False(M.pageButtons[0].interactable);
            Assert.False(M.previousPageButton.interactable);
            var seen = Specs.ToList();

            // pageButtons/1 is the second button, labelled "2", which shows items 4 to 6.
            Do("click UISpecSelectionManager/pageButtons/1");
            Assert.Equal("4 - 6 of 7", Count);
            seen.AddRange(Specs);
            // Only three pages exist, so jumping ten pages ahead lands on the last page rather
            // than past it, and Next is then disabled.
            Do("click UISpecSelectionManager/nextTenPagesButton");
            Assert.Equal("7 - 7 of 7", Count);
            Assert.False(M.nextPageButton.interactable);
            seen.AddRange(Specs);
            // offset = page × limit: the three pages hold every spec once, newest first.
            Assert.Equal(Store.Specs.OfType<JsonObject>().Where(s => J.Long(s["ownerId"]) == 1 && !J.Bool(s["isMaster"]))
                .OrderByDescending(s => J.Str(s["createdDate"])).Select(s => J.Str(s["name"])), seen);
            // Jumping ten back from page three stops at page one.
            Do("click UISpecSelectionManager/previousTenPagesButton");
            Assert.Equal("1 - 3 of 7", Count);

            // The search ignores case ("washrooms" matches "Washrooms"). The names are sorted here
            // because the list order is by creation date.
            Do("type UISpecSelectionManager/searchField washrooms");
            Assert.Equal(new[] { "Level 1 Washrooms", "Level 2 Washrooms" }, Specs.OrderBy(n => n));
            Assert.True(M.cancelSearchButton.activeSelf);
            Do("type UISpecSelectionManager/searchField zzz");
            // A search with no match shows zero counts and hides every page button.
            Assert.Equal("0 - 0 of 0", Count);
            Assert.Empty(Specs);
            Assert.DoesNotContain(M.pageButtons, b => b.gameObject.activeSelf);
            // Cancelling the search restores the full, unfiltered first page.
            Do("click UISpecSelectionManager/cancelSearchButton");
            Assert.Equal("1 - 3 of 7", Count);

            // Switching tabs hides the spec list and shows the project list in its place.
            Do("click UISpecSelectionManager/projectsToggle");
            Assert.False(M.specListTransform.gameObject.activeSelf);
            var projects = Shown<UIProjectSelection>(M.projectListTransform);
            Assert.Equal(new[] { "Harbour Office Tower", "Riverside School" }, projects.Select(p => p.projectName.text));
            // Project details read "spec count Specs | city, province, country | building class
            // |"; Harbour holds two specs.
            Assert.StartsWith("2 Specs | Toronto, Ontario, Canada | Office |", projects[0].detailsText.text);
            Assert.StartsWith("1 Specs | Toronto, , Canada |  |", projects[1].detailsText.text);
            // The search box also filters projects while the projects tab is shown.
            Do("type UISpecSelectionManager/searchField river");
            Assert.Equal("Riverside School", Shown<UIProjectSelection>(M.projectListTransform).Single().projectName.text);
            Do("click UISpecSelectionManager/mastersToggle");
            // The masters list keeps its own count, here one master.
            Assert.Equal("Standard Washroom Masters", Shown<UIMastersSelection>(M.mastersListTransform).Single().mastersTitle.text);
            Assert.Equal("1 - 1 of 1", Count);
        }

        /// <summary>
        /// 21 extra plus four seeded specs make 25, so at two per page there are 13 pages. Eight
        /// page buttons are shown, and the current one is marked with * because it is disabled.
        /// </summary>
        [Fact]
        public void PageButtonsFollowTheCurrentPageUpToTheLastPartialPage()
        {
            AddSpecs(21);
            Enter(perPage: 2);
            string Labels() => string.Join(" ", M.pageButtons.Where(b => b.gameObject.activeSelf).Select(b => b.GetComponent<TMP_Text>().text + (b.interactable ? "" : "*")));
            Assert.Equal("1* 2 3 4 5 6 7 8", Labels());
            // OnNavigationButton moves by a page offset: +5 from page 1 is page 6, and the window
            // shifts to 2 through 9 with page 6 inside it.
            Do("call UISpecSelectionManager.OnNavigationButton 5");
            Assert.Equal("2 3 4 5 6* 7 8 9", Labels());
            // +10 from page 6 would be page 16, which is clamped to the last page, 13. That page
            // holds only item 25, and the window ends at 13: "6 … 13*".
            Do("call UISpecSelectionManager.OnNavigationButton 10");
            Assert.Equal("25 - 25 of 25", Count);
            Assert.Equal("6 7 8 9 10 11 12 13*", Labels());
            // -7 from page 13 is page 6, then -1 is page 5, which holds items 9 and 10.
            Do("call UISpecSelectionManager.OnNavigationButton -7\ncall UISpecSelectionManager.OnNavigationButton -1");
            Assert.Equal("9 - 10 of 25", Count);
        }

        [Fact]
        public void ProjectAndMastersTabsListTheirSpecsAndClose()
        {
            // Clicking a project row opens a tab for it, selects that tab and lists the project's
            // specs newest first.
            Enter();
            Do("click UISpecSelectionManager/projectsToggle");
            var rows = Shown<UIProjectSelection>(M.projectListTransform);
            Click(rows[0]);
            var harbour = Shown<UIProjectSelectionTab>(M.projectTabListTransform).Single();
            Assert.Equal("Harbour Office Tower", harbour.tabName.text);
            Assert.True(harbour.toggle.isOn);
            Assert.Equal(new[] { "Level 2 Washrooms", "Level 1 Washrooms" }, Specs);
            Assert.Equal("1 - 2 of 2", Count);
            // Within an open project tab the search only filters that project's specs.
            Do("type UISpecSelectionManager/searchField level 2");
            Assert.Equal(new[] { "Level 2 Washrooms" }, Specs);
            Do("type UISpecSelectionManager/searchField basement");
            Assert.Equal("0 - 0 of 0", Count);

            // Reopening Harbour after opening the school does not add a second Harbour tab, so two
            // tabs remain and the school's is at index 1.
            Do("click UISpecSelectionManager/projectsToggle");
            Click(rows[1]);
            Do("click UISpecSelectionManager/projectsToggle");
            Click(rows[0]);
            Assert.Equal(2, Shown<UIProjectSelectionTab>(M.projectTabListTransform).Length);
            var school = Shown<UIProjectSelectionTab>(M.projectTabListTransform)[1];
            Click(school);
            Assert.Equal(new[] { "Gym Change Room" }, Specs);
            Click(harbour);
            Assert.Equal(2, Specs.Length);
            // Closing the selected tab removes only that tab and returns to the projects list with
            // the projects toggle on.
            Click(harbour.transform.Find("closeButton"));
            Assert.Equal(new[] { "Riverside School" }, Shown<UIProjectSelectionTab>(M.projectTabListTransform).Select(t => t.tabName.text));
            Assert.True(M.projectsToggle.isOn);
            Assert.True(M.projectListTransform.gameObject.activeSelf);

            Do("click UISpecSelectionManager/mastersToggle");
            // Opening a master shows the single masters tab, selected and titled with the master's
            // name, listing its specs.
            Click(Shown<UIMastersSelection>(M.mastersListTransform)[0]);
            Assert.True(M.mastersTab.gameObject.activeSelf && M.mastersTab.toggle.isOn);
            Assert.Equal("Standard Washroom Masters", M.mastersTab.tabName.text);
            Assert.Equal(new[] { "Typical Stall" }, Specs);
            // Closing the masters tab hides it and goes back to the masters list.
            Do("click UISpecSelectionManager/mastersTab/closeButton");
            Assert.False(M.mastersTab.gameObject.activeSelf);
            Assert.True(M.mastersToggle.isOn);
        }

        [Fact]
        public void OpeningASpecNamesAnUntitledOneAndEntersTheRoomButMastersSpecsAreComingSoon()
        {
            // An empty name is given to spec 28 so that opening it can be seen to rename it.
            Find(Store.Specs, 28)["name"] = "";
            Enter();
            Do("click UISpecSelectionManager/mastersToggle");
            Click(Shown<UIMastersSelection>(M.mastersListTransform)[0]);
            // Clicking a spec inside a master does not open it. A "Coming Soon!" warning appears
            // and the state stays at SpecSelection.
            Click(Shown<UISpecSelection>(M.specListTransform).Single());
            Assert.True(UIManager.Instance.warningPopUp.gameObject.activeSelf);
            Assert.Equal("Coming Soon!", UIManager.Instance.warningPopUp.CenterTitle.text);
            Assert.Equal("SpecSelection", State);

            Do("click UIWarningWindow/CancelButton\nclick UISpecSelectionManager/specsToggle");
            Click(Shown<UISpecSelection>(M.specListTransform).Single(r => r.specId == "28"));
            // Opening a spec whose name is empty saves "Untitled" to the store before entering the
            // room editor.
            Assert.Equal("Untitled", J.Str(Find(Store.Specs, 28)["name"]));
            Opened("28");
        }

        [Fact]
        public void SpecsAreCreatedRenamedAndDeletedAndDeletingAProjectOrMasterClosesItsTab()
        {
            Enter();
            // A name made only of spaces leaves the confirm button disabled.
            Do("type UISpecSelectionManager/newSpecNameField \"   \"");
            Assert.False(M.newSpecConfirmButton.interactable);
            Do("type UISpecSelectionManager/newSpecNameField Lobby\nclick UISpecSelectionManager/newSpecConfirmButton");
            var lobby = Record(Store.Specs, "Lobby");
            // A spec created with no project tab open gets projectId 0 and opens straight in the
            // room editor.
            Assert.Equal(0, J.Long(lobby["projectId"]));
            Opened(J.Long(lobby["id"]).ToString());

            Do("call StateManager.EnterStateTrigger SpecSelection\nwait 0.6\nclick UISpecSelectionManager/projectsToggle");
            // Index 1 in the project list is Riverside School (id 12), whose tab is the only one
            // open.
            Click(Shown<UIProjectSelection>(M.projectListTransform)[1]);
            Do("type UISpecSelectionManager/newSpecNameField Gym 2\nclick UISpecSelectionManager/newSpecConfirmButton\nwait 0.6");
            Assert.Equal(12, J.Long(Record(Store.Specs, "Gym 2")["projectId"]));
            // The open project tab's own spec list grows with the new spec to two entries.
            Assert.Equal(2, Shown<UIProjectSelectionTab>(M.projectTabListTransform)[0].specs.Count);

            Do("call StateManager.EnterStateTrigger SpecSelection\nwait 0.6\nclick UISpecSelectionManager/mastersToggle");
            Click(Shown<UIMastersSelection>(M.mastersListTransform)[0]);
            Do("type UISpecSelectionManager/newSpecNameField Stall B\nclick UISpecSelectionManager/newSpecConfirmButton\nwait 0.6");
            // A spec created inside a master tab is stored as a master spec. The screen stays in
            // SpecSelection and lists it first, as newest.
            Assert.True(J.Bool(Record(Store.Specs, "Stall B")["isMaster"]));
            Assert.Equal("SpecSelection", State);
            Assert.Equal(new[] { "Stall B", "Typical Stall" }, Specs);

            // Rename and delete through a row's edit menu.
            var row = Shown<UISpecSelection>(M.specListTransform)[0];
            Click(row.editOptionsButton);
            Do("click UISpecSelectionManager/editSpecOptionsPanel/dialog/rename");
            // The rename field opens pre-filled with the row's current name.
            Assert.Equal("Stall B", M.editSpecNameField.text);
            Do("type UISpecSelectionManager/editSpecNamePanel/editSpecNameField Stall C\nclick UISpecSelectionManager/editSpecNamePanel/editSpecConfirmButton");
            Assert.Equal("Stall C", Specs[0]);
            Click(row.editOptionsButton);
            Do("click UISpecSelectionManager/editSpecOptionsPanel/dialog/delete");
            // The delete prompt names the spec being deleted.
            Assert.Equal("Are you sure you want to delete Stall C?", M.deleteSpecConfirmText.text);
            Do("click UISpecSelectionManager/deleteSpecConfirmPanel/confirm");
            // The confirmed delete removes the record from the store and the row from the tab's
            // list.
            Assert.Null(Record(Store.Specs, "Stall C"));
            Assert.Equal(new[] { "Typical Stall" }, Specs);

            Do("click UISpecSelectionManager/mastersToggle");
            Click(Shown<UIMastersSelection>(M.mastersListTransform)[0].editOptionsButton);
            Do("click UISpecSelectionManager/editMastersOptionsPannel/dialog/delete\nclick UISpecSelectionManager/deleteSpecConfirmPanel/confirm");
            // Deleting master 15 removes its record, closes its open masters tab and empties the
            // masters list.
            Assert.Null(Find(Store.Projects, 15));
            Assert.False(M.mastersTab.gameObject.activeSelf);
            Assert.Empty(Shown<UIMastersSelection>(M.mastersListTransform));

            Do("click UISpecSelectionManager/projectsToggle");
            Click(Shown<UIProjectSelection>(M.projectListTransform)[1].editOptionsButton);
            Do("click UISpecSelectionManager/editProjectOptionsPanel/dialog/delete\nclick UISpecSelectionManager/deleteSpecConfirmPanel/confirm");
            // Deleting the open project (Riverside, id 12) also closes its tab.
            Assert.Null(Find(Store.Projects, 12));
            Assert.Empty(Shown<UIProjectSelectionTab>(M.projectTabListTransform));
            Assert.Equal(new[] { "Harbour Office Tower" }, Shown<UIProjectSelection>(M.projectListTransform).Select(p => p.projectName.text));
        }

        [Fact]
        public void NewProjectFormChecksItsFieldsThenCreatesTheProjectAndEditsIt()
        {
            // The added country and state make prefix cases: "United States" against the longer
            // Minor Outlying Islands name, and a state named "Mexico" with its own city.
            AddPrefixedNames();
            Enter();
            const string form = "UISpecSelectionManager/NewProjectPanel/UINewProjectValidator";
            Do("click UISpecSelectionManager/newProjectButton");
            var v = Get<UINewProjectValidator>(form);
            Assert.Equal("Create New Project", v.panelTitle.text);
            // Countries appear in list order, the added one last, so the prefix entry comes after
            // "United States".
            Assert.Equal(new[] { "Canada", "United States", "Mexico", "United States Minor Outlying Islands" }, Shown<UIRegistrationListItem>(v.countryItemListTransform).Select(i => i.listItemName.text));

            // An empty step one marks all six required fields and keeps step two closed.
            Do($"click {form}/continueStepOne");
            foreach (var f in new[] { v.newProjectNameField, v.newProjectBidDateField, v.newProjectAreaField, v.countriesField, v.statesField, v.citiesField })
                Assert.Equal("Required", f.GetComponent<UINewProjectRequiredField>().errorText.text);
            Assert.False(v.indexControllerStepTwo.expandPanel.activeSelf);

            // Another country or state picked from the dropdown clears the fields below it.
            Do($"type {form}/countriesField united states\ntype {form}/statesField california\ntype {form}/citiesField los angeles");
            // Typing "united states" leaves two matches; picking index 1, the longer name, clears
            // the typed state and city.
            Click(Shown<UIRegistrationListItem>(v.countryItemListTransform)[1]);
            Assert.Equal("|", v.statesField.text + "|" + v.citiesField.text);
            Do($"type {form}/countriesField mexico\ntype {form}/statesField mexico\ntype {form}/citiesField toluca");
            // Picking the first listed state under "mexico" replaces the typed state with that
            // entry and clears the city typed for the other one.
            Click(Shown<UIRegistrationListItem>(v.stateItemListTransform)[0]);
            Assert.Equal("Mexico City|", v.statesField.text + "|" + v.citiesField.text);

            // A typed name clears its own "Required", but a country only typed ("Can") and not
            // picked keeps the state field disabled.
            Do($"type {form}/newProjectNameField Tower B\ntype {form}/newProjectBidDateField 2026-03-15\ntype {form}/newProjectAreaField 500\ntype {form}/countriesField Can");
            Assert.Equal("", v.newProjectNameField.GetComponent<UINewProjectRequiredField>().errorText.text);
            Assert.False(v.statesField.interactable);
            // Picking the single match for "Can" enables the state field and loads that country's
            // three states in order.
            Click(Shown<UIRegistrationListItem>(v.countryItemListTransform).Single());
            Assert.Equal(new[] { "Ontario", "Quebec", "British Columbia" }, Shown<UIRegistrationListItem>(v.stateItemListTransform).Select(i => i.listItemName.text));
            // The typed city "TORONTO" ends up written as the listed "Toronto".
            Do($"type {form}/statesField ontario\ntype {form}/citiesField TORONTO\nclick {form}/bidDateButton");
            Assert.Equal("Toronto", v.citiesField.text);
            Assert.True(v.datePickerManager.gameObject.activeInHierarchy);
            // The picker opens on the typed date's year and month; monthToggles is zero-based, so
            // index 2 is the third month.
            Assert.Equal("2026", v.datePickerManager.yearField.text);
            Assert.True(v.datePickerManager.monthToggles[2].isOn);
            // A partial bid date opens the picker but does not pass step one.
            Assert.Equal("", Exceptions($"type {form}/newProjectBidDateField 2026-0\nclick {form}/bidDateButton\ntype {form}/newProjectBidDateField 2026-1-\nclick {form}/bidDateButton\nclick {form}/continueStepOne\nwait 0.5"));
            Assert.Equal("Required", v.newProjectBidDateField.GetComponent<UINewProjectRequiredField>().errorText.text);
            Assert.False(v.indexControllerStepTwo.expandPanel.activeSelf);
            Do($"type {form}/newProjectBidDateField 2026-03-15");

            Do($"click {form}/continueStepOne\nwait 0.5");
            // Step two lists four building classes in this order.
            Assert.Equal(new[] { "Office", "Education", "Healthcare", "Residential" }, v.buildingClassList.Select(b => b.text.text));
            // Continuing without a class, and then without a building type, each shows its own
            // "Required".
            Do($"click {form}/continueStepTwo");
            Assert.Equal("Required", v.buildingClassErrorText.text);
            Do($"click {form}/buildingClass1");
            Do($"click {form}/continueStepTwo");
            Assert.Equal("Required", v.buildingTypeErrorText.text);
            Click(Shown<UIBuildingTypeButton>(v.buildingTypeListTransform).Single(b => b.text.text == "University"));
            Do($"click {form}/continueStepTwo");
            // A repeated email adds no second tab, so three entries give two collaborators.
            foreach (string email in new[] { "a@example.com", "b@example.com", "a@example.com" })
                Do($"type {form}/collaboratorField {email}");
            Assert.Equal(2, Shown<UINewProjectCollaboratorTab>(v.collaboratorTabHolder).Length);
            // Clicking the second collaborator's button removes it, which is why the saved project
            // has one collaborator.
            Click(Shown<UINewProjectCollaboratorTab>(v.collaboratorEmailButtonHolder)[1]);
            Do($"click {form}/finish\nwait 0.6");

            var project = Record(Store.Projects, "Tower B");
            Assert.Equal(500, J.Long(project["area"]));
            // The bid date is stored with a time part after a space, so only the date prefix is
            // checked.
            Assert.StartsWith("2026-03-15 ", J.Str(project["bidDate"]));
            Assert.Equal("Toronto Ontario Canada", string.Join(" ", new[] { "city", "province", "country" }.Select(p => J.Str(project["location"][p]["value"]))));
            Assert.Equal("University", J.Str(project["building"]["buildingClasses"][0]["buildingTypes"][0]["value"]));
            Assert.Equal("a@example.com", J.Str(((JsonArray)project["collaborators"]).Single()["email"]));
            // Finishing hides the form and opens and selects a tab for the new project.
            Assert.False(v.gameObject.activeInHierarchy);
            Assert.Equal("Tower B", Shown<UIProjectSelectionTab>(M.projectTabListTransform).Single(t => t.toggle.isOn).tabName.text);

            // The form opened again starts with no building class chosen.
            Do($"click UISpecSelectionManager/newProjectButton\ntype {form}/newProjectNameField Tower D\ntype {form}/newProjectBidDateField 2026-03-15\ntype {form}/newProjectAreaField 5");
            Do($"type {form}/countriesField canada\ntype {form}/statesField ontario\ntype {form}/citiesField toronto\nclick {form}/continueStepOne\nwait 0.5\nclick {form}/continueStepTwo");
            Assert.Equal("Required", v.buildingClassErrorText.text);
            Do($"click {form}/closeButton");

            Do("click UISpecSelectionManager/projectsToggle");
            Click(Shown<UIProjectSelection>(M.projectListTransform).Single(p => p.projectName.text == "Tower B").editOptionsButton);
            Do("click UISpecSelectionManager/editProjectOptionsPanel/dialog/edit");
            // Edit mode reuses the same validator, retitled and pre-filled from the record.
            Assert.Equal("Edit Project", v.panelTitle.text);
            Assert.Equal("Toronto", v.citiesField.text);
            Do($"type {form}/newProjectNameField Tower C\nclick {form}/continueStepOne\nwait 0.5\nclick {form}/continueStepTwo\nclick {form}/finish\nwait 0.6");
            // Passing step two in edit without touching it keeps the saved building type; only the
            // name changes, and the open tab is renamed to match.
            Assert.Equal("University", J.Str(project["building"]["buildingClasses"][0]["buildingTypes"][0]["value"]));
            Assert.Equal("Tower C", J.Str(project["name"]));
            Assert.Equal("Tower C", Shown<UIProjectSelectionTab>(M.projectTabListTransform).Single().tabName.text);
        }

        [Fact]
        public void NewMastersFormNeedsOnlyANameAndACountryThenCreatesAndEditsTheMaster()
        {
            AddPrefixedNames();
            Enter();
            const string form = "UISpecSelectionManager/NewMastersPanel/UINewMastersValidator";
            Do("click UISpecSelectionManager/newMastersButton");
            var v = Get<UINewMastersValidator>(form);
            Assert.Equal("Create New Master", v.panelTitle.text);
            // A partial bid date opens the picker; a country or state picked from the dropdown clears the fields below it.
            Assert.Equal("", Exceptions($"type {form}/newProjectBidDateField 2026\nclick {form}/bidDateButton\ntype {form}/newProjectBidDateField 2026-1-\nclick {form}/bidDateButton"));
            Assert.True(v.datePickerManager.gameObject.activeInHierarchy);
            // A typed country that matches no list entry is "Required" even though the name
            // passes, so step two stays closed.
            Do($"click {form}/continueStepOne\ntype {form}/newProjectNameField Stall Set\ntype {form}/countriesField Atlantis\nclick {form}/continueStepOne");
            Assert.Equal("", v.newProjectNameField.GetComponent<UINewMastersRequiredField>().errorText.text);
            Assert.Equal("Required", v.countriesField.GetComponent<UINewMastersRequiredField>().errorText.text);
            Assert.False(v.indexControllerStepTwo.expandPanel.activeSelf);

            Do($"type {form}/countriesField united states\ntype {form}/statesField california\ntype {form}/citiesField los angeles");
            Click(Shown<UIMastersRegistrationListItem>(v.countryItemListTransform)[1]);
            Assert.Equal("|", v.statesField.text + "|" + v.citiesField.text);
            Do($"type {form}/countriesField mexico\ntype {form}/statesField mexico\ntype {form}/citiesField toluca");
            Click(Shown<UIMastersRegistrationListItem>(v.stateItemListTransform)[0]);
            Assert.Equal("Mexico City|", v.statesField.text + "|" + v.citiesField.text);

            Do($"type {form}/countriesField Mex");
            Click(Shown<UIMastersRegistrationListItem>(v.countryItemListTransform).Single());
            // State and city are optional for a master. Only the country is picked, and step two
            // is passed with no class chosen.
            Do($"click {form}/continueStepOne\nwait 0.5\nclick {form}/continueStepTwo\nclick {form}/finish\nwait 0.6");
            var masters = Record(Store.Projects, "Stall Set");
            Assert.True(J.Bool(masters["isMaster"]));
            Assert.Equal("Mexico", J.Str(masters["location"]["country"]["value"]));
            // With no state picked, the stored province is null.
            Assert.Null(masters["location"]["province"]);
            Assert.Equal("Stall Set", M.mastersTab.tabName.text);
            // After finishing, the form is back on step one for its next opening, and the masters
            // tab shows the new master.
            Assert.True(v.indexControllerStepOne.expandPanel.activeSelf);

            Do("click UISpecSelectionManager/mastersToggle");
            Click(Shown<UIMastersSelection>(M.mastersListTransform).Single(r => r.mastersTitle.text == "Stall Set").editOptionsButton);
            Do("click UISpecSelectionManager/editMastersOptionsPannel/dialog/edit");
            Assert.Equal("Edit Master", v.panelTitle.text);
            Assert.Equal("Mexico", v.countriesField.text);
            // In edit, choosing class 0 and its first type saves "Office Tower" and renames the
            // masters tab.
            Do($"type {form}/newProjectNameField Stall Kit\nclick {form}/continueStepOne\nwait 0.5\nclick {form}/buildingClass0\nwait 0.5");
            Click(Shown<UIMastersBuildingTypeButton>(v.buildingTypeListTransform)[0]);
            Do($"click {form}/continueStepTwo\nclick {form}/finish\nwait 0.6");
            Assert.Equal("Stall Kit", J.Str(masters["name"]));
            Assert.Equal("Office Tower", J.Str(masters["building"]["buildingClasses"][0]["buildingTypes"][0]["value"]));
            Assert.Equal("Stall Kit", M.mastersTab.tabName.text);
        }

        [Fact]
        public void MastersAreDuplicatedAndCopiedToNewAndExistingProjects()
        {
            // The master holds no bid date or province, and a building class that matches no button.
            var master = Find(Store.Projects, 15);
            // These three edits make the master lack a bid date and a province, and give its class
            // an id that matches no class button, so copying and editing must cope with all three.
            master["bidDate"] = "";
            master["location"]["province"] = null;
            master["building"]["buildingClasses"][0]["id"] = 0;
            Enter();
            // Opens the masters list and the edit menu of the master with the given id, 15 unless
            // another is passed.
            void Options(string id = "15")
            {
                Do("click UISpecSelectionManager/mastersToggle");
                Click(Shown<UIMastersSelection>(M.mastersListTransform).Single(r => r.mastersId == id).editOptionsButton);
            }
            Options();
            // Duplicating creates a master named with " (copy)" and points the masters tab at the
            // copy's id, which lists the copied spec.
            Do("click UISpecSelectionManager/editMastersOptionsPannel/dialog/duplicate\nwait 0.6");
            var copy = Record(Store.Projects, "Standard Washroom Masters (copy)");
            Assert.True(J.Bool(copy["isMaster"]));
            Assert.Equal(J.Long(copy["id"]).ToString(), M.mastersTab.tabSearchId);
            Assert.Equal(new[] { "Typical Stall" }, Specs);

            Options();
            Do("click UISpecSelectionManager/editMastersOptionsPannel/dialog/copyToNewProject\nwait 0.6");
            // Copying to a new project creates a non-master project with the master's name. It
            // keeps the building type even though the class id matched nothing, and opens that
            // project's tab.
            var project = Store.Projects.OfType<JsonObject>().Single(p => J.Str(p["name"]) == "Standard Washroom Masters" && !J.Bool(p["isMaster"]));
            Assert.Equal("Office Tower", J.Str(project["building"]["buildingClasses"][0]["buildingTypes"][0]["value"]));
            Assert.Equal("Standard Washroom Masters", Shown<UIProjectSelectionTab>(M.projectTabListTransform).Single(t => t.toggle.isOn).tabName.text);
            Assert.Equal(new[] { "Typical Stall" }, Specs);

            const string copyTo = "type UISpecSelectionManager/editMastersOptionsPannel/dialog/copyToProjectField ";
            Options();
            // A project id that does not exist leaves the masters toggle on and opens no further
            // project tab.
            Do(copyTo + "999");
            Assert.True(M.mastersToggle.isOn);
            Assert.Single(Shown<UIProjectSelectionTab>(M.projectTabListTransform));
            Options();
            Do(copyTo + "12");
            Assert.Equal("Riverside School", Shown<UIProjectSelectionTab>(M.projectTabListTransform).Single(t => t.toggle.isOn).tabName.text);
            // Copying into project 12 adds the master's spec there and opens Riverside's tab,
            // listing the copy first as newest.
            Assert.Equal(new[] { "Typical Stall", "Gym Change Room" }, Specs);

            // The project copied from the master, without a bid date, opens in the edit form.
            Do("click UISpecSelectionManager/projectsToggle");
            Click(Shown<UIProjectSelection>(M.projectListTransform).Single(p => p.projectName.text == "Standard Washroom Masters").editOptionsButton);
            Do("click UISpecSelectionManager/editProjectOptionsPanel/dialog/edit\nwait 0.6");
            const string f = "UISpecSelectionManager/NewProjectPanel/UINewProjectValidator";
            var form = Get<UINewProjectValidator>(f);
            // The copied project has no bid date, so the edit form shows it empty and still
            // finishes loading.
            Assert.Equal("Standard Washroom Masters|", form.newProjectNameField.text + "|" + form.newProjectBidDateField.text);
            Assert.False(form.loadingPanel.activeSelf);
            // The null province leaves the state field empty while the country is filled in.
            Assert.Equal("Canada|", form.countriesField.text + "|" + form.statesField.text);

            // Step two opens with no class pressed, and the state and city picked then are saved.
            Assert.Equal("", Exceptions($"type {f}/newProjectBidDateField 2027-01-15\ntype {f}/statesField ontario\ntype {f}/citiesField Ottawa\nclick {f}/continueStepOne\nwait 0.5"));
            Do($"click {f}/buildingClass0\nwait 0.5");
            Click(Shown<UIBuildingTypeButton>(form.buildingTypeListTransform)[0]);
            Do($"click {f}/continueStepTwo\nclick {f}/finish\nwait 0.6");
            Assert.Equal("Ottawa Ontario Canada", string.Join(" ", new[] { "city", "province", "country" }.Select(p => J.Str(project["location"][p]["value"]))));

            // A master without building data is copied to a new project; a copy that fails hides the loading panel.
            copy["building"] = null;
            Options(J.Long(copy["id"]).ToString());
            Do("click UISpecSelectionManager/editMastersOptionsPannel/dialog/copyToNewProject\nwait 0.6");
            Assert.False(J.Bool(Record(Store.Projects, "Standard Washroom Masters (copy)")["isMaster"]));
            Options();
            // Removing the master from the store makes its copy fail; the loading panel must still
            // be hidden afterwards.
            Store.Projects.Remove(master);
            Do("click UISpecSelectionManager/editMastersOptionsPannel/dialog/copyToNewProject\nwait 0.6");
            Assert.False(M.loadingPanel.activeSelf);
        }

        [Fact]
        public void GuestExploresFacilitiesAndLayoutsOrSeesWhyItCannot()
        {
            // The guest test starts the scene itself, without Enter, because it logs in as a guest
            // instead of with credentials.
            Start();
            StateManager.Instance.OnStateEnterCallback += entered.Add;
            var e = Scene.Get<UIExploreVsb>();
            Do("call UILoginManager.OnLoginAsGuestButtonPressed\nwait 0.6");
            Assert.Equal("ExploreVsbNavigation", State);
            var facilities = Shown<UIFacilityType>(e.FacilityContentContainer);
            Assert.Equal("Office Education Residential Healthcare", string.Join(" ", facilities.Select(f => f.Label.text)));
            // Facilities with no guest layouts are disabled; only the first and fourth can be
            // pressed.
            Assert.Equal(new[] { true, false, false, true }, facilities.Select(f => f.FacilityButton.interactable));

            Click(facilities[3].FacilityButton);
            Assert.True(facilities[3].Selection.activeSelf);
            Assert.Equal("Please choose the layout type of your Healthcare building", e.ChooseLayoutText.text);
            var layout = Shown<UILayoutType>(e.LayoutContentContainer).Single();
            Assert.Equal("Clinic Washroom", layout.Label.text);
            // Each click toggles the layout's selection, so after two clicks nothing is selected
            // and Continue is disabled; a third click selects it again.
            Click(layout);
            Click(layout);
            Assert.False(e.ContinueBtn.interactable);
            Click(layout);
            Do("click UIExploreVsb/ContinueBtn");
            // Continue opens the selected layout's spec, id 25, in the room editor.
            Opened("25");

            // A guest reaching the selection state is sent back to explore.
            Do("call StateManager.EnterStateTrigger SpecSelection\nwait 0.6\nclick UIExploreVsb/BackButton");
            Assert.Equal("Login", State);
            Assert.Equal(3, Shown<UIFacilityType>(e.FacilityContentContainer).Length);

            // With the guest's projects removed, the facility step is hidden and every layout is
            // offered under the generic prompt.
            Store.Projects.OfType<JsonObject>().Where(p => J.Long(p["ownerId"]) == 2).ToList().ForEach(p => Store.Projects.Remove(p));
            Do("call StateManager.EnterStateTrigger ExploreVsbNavigation\nwait 0.6");
            Assert.False(e.FacilityGO.activeSelf);
            Assert.Equal("Please choose a layout type", e.ChooseLayoutText.text);
            Assert.Equal(2, Shown<UILayoutType>(e.LayoutContentContainer).Length);

            // With the guest's specs also removed, the no-demo-specs screen shows and Continue
            // stays disabled.
            Store.Specs.OfType<JsonObject>().Where(p => J.Long(p["ownerId"]) == 2).ToList().ForEach(p => Store.Specs.Remove(p));
            Do("call StateManager.EnterStateTrigger Login\ncall StateManager.EnterStateTrigger ExploreVsbNavigation\nwait 0.6");
            Assert.True(e.NoDemoSpecsScreen.activeSelf);
            Assert.False(e.ContinueBtn.interactable);

            // With the API base URL changed, the explore request fails, so the no-internet screen
            // shows and the loading panel is hidden.
            Environment.SetEnvironmentVariable("API_BASE_URL", "http://127.0.0.1:9");
            Do("call StateManager.EnterStateTrigger Login\ncall StateManager.EnterStateTrigger ExploreVsbNavigation\nwait 0.6");
            Assert.True(e.NoInternetScreen.activeSelf);
            Assert.False(e.LoadingPanel.activeSelf);
        }
    }
}
