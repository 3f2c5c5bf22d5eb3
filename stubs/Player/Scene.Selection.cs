// Stand-in for the host's part: the selection screen (specs, projects and masters lists, their
// tabs and edit menus, the new project and new master forms) and the guest's explore screen, as
// the scene lays them out. Their Screens entries are in Scene.cs.
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Player
{
    public sealed partial class Scene
    {
        static void AreaSelection()
        {
            Wire<UISpecSelectionManager>((s, m) =>
            {
                m.maxItemsPerPage = 10;
                // The list toggles share the options group with the tabs; a change of one clears
                // the search, which shows the list of the toggle (or tab) that is on.
                foreach (Toggle toggle in new[] { m.specsToggle, m.projectsToggle, m.mastersToggle })
                {
                    toggle.group = m.optionsToggleGroup;
                    toggle.onValueChanged.AddPersistentListener(m, nameof(m.ClearSearch));
                }
                m.specsToggle.SetIsOnWithoutNotify(true);
                m.mastersTab.toggle.group = m.optionsToggleGroup;
                m.mastersTab.gameObject.SetActive(false);

                s.Row(m.specListItemPrefab, typeof(UISpecSelection));
                s.Row(m.projectListItemPrefab, typeof(UIProjectSelection));
                s.Row(m.mastersListItemPrefab, typeof(UIMastersSelection));
                s.SelectionPrefab(m.projectTabPrefab, typeof(UIProjectSelectionTab));

                m.loadingPanel.SetActive(false);
                m.searchField.onEndEdit.AddPersistentListener(m, nameof(m.StartSearch));
                m.cancelSearchButton.AddComponent<Button>().onClick.AddPersistentListener(m, nameof(m.ClearSearch));
                m.cancelSearchButton.SetActive(false);
                foreach (var (button, step) in new[] { (m.nextPageButton, 1), (m.previousPageButton, -1), (m.nextTenPagesButton, 10), (m.previousTenPagesButton, -10) })
                    button.onClick.AddPersistentListener(m, nameof(m.OnNavigationButton), step);
                GameObject pages = s.Child(m.gameObject, "pageButtons");
                pages.AddComponent<ContentSizeFitter>();
                for (int i = 0; i < 8; i++)
                {
                    GameObject page = s.Child(pages, i.ToString());
                    page.AddComponent<TextMeshProUGUI>();
                    m.pageButtons.Add(page.AddComponent<Button>());
                    m.pageButtons[i].onClick.AddPersistentListener(m, nameof(m.OnPageButton), i);
                }

                // New spec, rename and delete.
                m.newSpecNameField.onValueChanged.AddPersistentListener(m, nameof(m.OnNewSpecNameEdit));
                m.newSpecConfirmButton.onClick.AddPersistentListener(m, nameof(m.OnCreateNewSpecButton));
                m.newSpecConfirmButton.interactable = false;
                m.editSpecNameField.transform.SetParent(m.editSpecNamePanel.transform, false);
                m.editSpecConfirmButton.transform.SetParent(m.editSpecNamePanel.transform, false);
                m.editSpecNameField.onValueChanged.AddPersistentListener(m, nameof(m.OnSpecNameEdit));
                m.editSpecConfirmButton.onClick.AddPersistentListener(m, nameof(m.OnEditNameConfirmButton));
                m.deleteSpecConfirmText.transform.SetParent(m.deleteSpecConfirmPanel.transform, false);
                s.SelectionButton(m.deleteSpecConfirmPanel, "confirm", m, nameof(m.OnDeleteConfirmButton));

                // The forms, each in a panel that a button shows; the edit menus open them on the
                // chosen project or master.
                GameObject projectForm = s.Form(m, "NewProjectPanel", typeof(UINewProjectValidator));
                GameObject mastersForm = s.Form(m, "NewMastersPanel", typeof(UINewMastersValidator));
                s.SelectionButton(m.gameObject, "newProjectButton", m, nameof(m.ShowNoOptions)).onClick.AddPersistentListener(projectForm, "SetActive", true);
                s.SelectionButton(m.gameObject, "newMastersButton", m, nameof(m.ShowNoOptions)).onClick.AddPersistentListener(mastersForm, "SetActive", true);
                s.Menu(m.editSpecOptionsPanel, (m, nameof(m.OnEditNameButton), "rename"), (m, nameof(m.OnDeleteButton), "delete"));
                s.Menu(m.editProjectOptionsPanel, (projectForm, "SetActive", "edit"), (m, nameof(m.OnDeleteButton), "delete"));
                s.Menu(m.editMastersOptionsPannel, (mastersForm, "SetActive", "edit"), (m, nameof(m.OnDeleteButton), "delete"),
                    (m, nameof(m.OnDuplicateMastersButton), "duplicate"), (m, nameof(m.CopyMastersToNewProject), "copyToNewProject"));
                // Copy into an existing project: the menu's field passes the typed project id.
                var copyToProject = s.Child(m.editMastersOptionsPannel.transform.Find("dialog").gameObject, "copyToProjectField").AddComponent<TMP_InputField>();
                copyToProject.onEndEdit.AddPersistentListener(m.editMastersOptionsPannel, "SetActive", false);
                copyToProject.onEndEdit.AddPersistentListener(m, nameof(m.CopyMastersToProject));
                foreach (GameObject panel in new[] { m.editSpecNamePanel, m.deleteSpecConfirmPanel })
                    panel.SetActive(false);
            });
            Wire<UISpecSelectionTab>((s, t) =>
            {
                // The tab's own toggle switches to it.
                UnityEngine.Object.DestroyImmediate(t.toggle.gameObject);
                t.toggle = t.gameObject.AddComponent<Toggle>();
                t.toggle.onValueChanged.AddPersistentListener(t, nameof(t.OnSelected));
                s.SelectionButton(t.gameObject, "closeButton", t, nameof(t.OnCloseButton));
            });
            Wire<UIDatePickerManager>((s, d) =>
            {
                var months = s.Child(d.gameObject, "months").AddComponent<ToggleGroup>();
                months.allowSwitchOff = true;
                for (int i = 1; i <= 12; i++)
                {
                    var month = s.Child(months.gameObject, i.ToString()).AddComponent<Toggle>();
                    month.group = months;
                    d.monthToggles.Add(month);
                }
                d.yearField.onEndEdit.AddPersistentListener(d, nameof(d.OnYearEdit));
            });
            Wire<UIExploreVsb>((s, e) =>
            {
                // The scene's facility buttons; a building class without one gets a copy.
                foreach (string label in new[] { "Office", "Education", "Residential" })
                {
                    var facility = s.Add<UIFacilityType>(s.Child(e.FacilityContentContainer.gameObject, label));
                    facility.Label.text = label;
                    facility.FacilityButton.onClick.AddPersistentListener(facility, nameof(facility.OnFacilityTypeClicked));
                    facility.Selection.SetActive(false);
                }
                var layout = (UILayoutType)s.SelectionPrefab(e.LayoutPrefab, typeof(UILayoutType));
                layout.gameObject.AddComponent<Button>().onClick.AddPersistentListener(layout, nameof(layout.OnLayoutTypeClicked));
                layout.Selection.SetActive(false);
                s.SelectionButton(e.gameObject, "BackButton", e, nameof(e.OnBackButtonClicked));
                e.ContinueBtn.interactable = false;
                foreach (GameObject panel in new[] { e.LoadingPanel, e.NoInternetScreen, e.NoDemoSpecsScreen, e.LayoutLoadingPannel })
                    panel.SetActive(false);
            });
        }

        /// <summary>A child button that calls target.method (with the argument, if one is given).</summary>
        Button SelectionButton(GameObject parent, string name, Object target, string method, object argument = null)
        {
            var button = Child(parent, name).AddComponent<Button>();
            button.onClick.AddPersistentListener(target, method, argument);
            return button;
        }

        /// <summary>
        /// Makes a prefab of a prefab field's object: moved under its owner's inactive "Prefabs"
        /// holder, carrying the class, filled (unless fill is false) after before() has set the
        /// references the generic filling would get wrong.
        /// </summary>
        Component SelectionPrefab(GameObject prefab, Type type, Action<Component> before = null, bool fill = true)
        {
            Transform owner = prefab.transform.parent, holder = owner.Find("Prefabs");
            if (holder == null)
            {
                holder = Child(owner.gameObject, "Prefabs").transform;
                holder.gameObject.SetActive(false);
            }
            prefab.transform.SetParent(holder, false);
            Component component = prefab.AddComponent(type);
            before?.Invoke(component);
            if (fill) Make(component, 1);
            return component;
        }

        /// <summary>A list row prefab: clicking it calls OnSelected, its edit button OnEditOptionsButton.</summary>
        void Row(GameObject prefab, Type type)
        {
            Component row = SelectionPrefab(prefab, type);
            row.gameObject.AddComponent<Button>().onClick.AddPersistentListener(row, "OnSelected");
            var edit = (Transform)type.GetField("editOptionsButton").GetValue(row);
            edit.gameObject.AddComponent<Button>().onClick.AddPersistentListener(row, "OnEditOptionsButton");
        }

        /// <summary>An edit menu: its first child is the dialog (placed at the row), whose buttons
        /// call their handler and close the menu.</summary>
        void Menu(GameObject panel, params (Object target, string method, string name)[] items)
        {
            GameObject dialog = Child(panel, "dialog");
            foreach (var (target, method, name) in items)
            {
                Button button = SelectionButton(dialog, name, panel, "SetActive", false);
                button.onClick.AddPersistentListener(target, method, target is GameObject ? (object)true : null);
            }
            panel.SetActive(false);
        }

        static object Field(object target, string name) => target.GetType().GetField(name).GetValue(target);

        /// <summary>
        /// The new project (or master) form, the same layout for both validators: the required
        /// fields, the location fields with their dropdown items, the date picker, the building
        /// class buttons and type prefab, the collaborator prefabs and the step buttons.
        /// </summary>
        GameObject Form(UISpecSelectionManager manager, string name, Type type)
        {
            bool masters = type == typeof(UINewMastersValidator);
            GameObject panel = Child(manager.gameObject, name);
            panel.SetActive(false);
            var v = (MonoBehaviour)Child(panel, type.Name).AddComponent(type);
            Make(v, 1);
            GameObject form = v.gameObject;
            form.AddComponent<VerticalLayoutGroup>();
            // Step one open, step two closed.
            var (one, two) = ((UINewProjectIndexController)Field(v, "indexControllerStepOne"), (UINewProjectIndexController)Field(v, "indexControllerStepTwo"));
            foreach (GameObject part in new[] { one.collapsePanel, two.collapsePanel, two.expandPanel })
                part.SetActive(false);
            SelectionButton(form, "closeButton", panel, "SetActive", false);

            Type required = masters ? typeof(UINewMastersRequiredField) : typeof(UINewProjectRequiredField);
            string[] fields = masters ? new[] { "newProjectNameField", "countriesField" }
                : new[] { "newProjectNameField", "newProjectBidDateField", "newProjectAreaField", "countriesField", "statesField", "citiesField" };
            foreach (string field in fields)
            {
                var input = (TMP_InputField)Field(v, field);
                Component check = input.gameObject.AddComponent(required);
                Set(check, masters ? "uiNewMastersValidator" : "uiNewProjectValidator", v);
                Make(check, 2);
                input.onEndEdit.AddPersistentListener(check, "CheckIfEmpty");
            }
            var bidDate = (TMP_InputField)Field(v, "newProjectBidDateField");
            bidDate.onValueChanged.AddPersistentListener(v, "CheckDateFormat");
            SelectionButton(form, "bidDateButton", v, "OnBidDatePressed");
            GameObject picker = Child(form, "datePicker");
            ((Component)Field(v, "datePickerManager")).transform.SetParent(picker.transform, false);
            picker.SetActive(false);

            ((TMP_InputField)Field(v, "countriesField")).onValueChanged.AddPersistentListener(v, "SearchCountries");
            ((TMP_InputField)Field(v, "countriesField")).onEndEdit.AddPersistentListener(v, "OnEndEditCountry");
            ((TMP_InputField)Field(v, "statesField")).onValueChanged.AddPersistentListener(v, "SearchStates");
            ((TMP_InputField)Field(v, "statesField")).onEndEdit.AddPersistentListener(v, "OnEndEditState");
            ((TMP_InputField)Field(v, "citiesField")).onEndEdit.AddPersistentListener(v, "OnEndEditCity");
            Type item = masters ? typeof(UIMastersRegistrationListItem) : typeof(UIRegistrationListItem);
            string itemValidator = masters ? "uiNewMastersRegistration" : "uiNewProjectValidator";
            foreach (var (prefab, handler) in new[] { ("countryListItemPrefab", masters ? "SetSelectedCountry" : "SetSelectedProjectCountry"), ("stateListItemPrefab", masters ? "SetSelectedState" : "SetSelectedProjectState") })
            {
                // Only the name and the validator: the registration manager stays unset.
                Component entry = SelectionPrefab((GameObject)Field(v, prefab), item, c =>
                {
                    Set(c, itemValidator, v);
                    Set(c, "listItemName", Child(c.gameObject, "listItemName").AddComponent<TextMeshProUGUI>());
                }, false);
                entry.gameObject.AddComponent<Button>().onClick.AddPersistentListener(entry, handler);
            }

            // One button for each building class the backend lists (it has four), types from a prefab.
            Type classButton = masters ? typeof(UIMastersBuildingClassButton) : typeof(UIBuildingClassButton);
            var classButtons = (System.Collections.IList)Field(v, "buildingClassList");
            for (int i = 0; i < 4; i++)
            {
                Component button = Child(form, "buildingClass" + i).AddComponent(classButton);
                Make(button, 2);
                button.gameObject.AddComponent<Button>().onClick.AddPersistentListener(button, "OnButtonPressed", true);
                classButtons.Add(button);
            }
            Component typeButton = SelectionPrefab((GameObject)Field(v, "buildingTypePrefab"), masters ? typeof(UIMastersBuildingTypeButton) : typeof(UIBuildingTypeButton));
            typeButton.gameObject.AddComponent<Button>().onClick.AddPersistentListener(typeButton, "OnButtonPressed", true);

            // Collaborators: a tab with a permission dropdown (owner, remove) and an email button that removes.
            ((TMP_InputField)Field(v, "collaboratorField")).onEndEdit.AddPersistentListener(v, "AddCollaborator");
            var tabHolder = (Transform)Field(v, "collaboratorTabHolder");
            tabHolder.SetParent(Child(form, "collaboratorsPanel").transform, false);
            tabHolder.parent.gameObject.SetActive(false);
            tabHolder.gameObject.AddComponent<VerticalLayoutGroup>();
            ((Transform)Field(v, "collaboratorEmailButtonHolder")).gameObject.AddComponent<GridLayoutGroup>();
            Type tab = masters ? typeof(UINewMastersCollaboratorTab) : typeof(UINewProjectCollaboratorTab);
            Component collaborator = SelectionPrefab((GameObject)Field(v, "collaboratorTabPrefab"), tab);
            var permission = Child(collaborator.gameObject, "permission").AddComponent<TMP_Dropdown>();
            permission.options.Add(new TMP_Dropdown.OptionData("Owner"));
            permission.options.Add(new TMP_Dropdown.OptionData("Remove"));
            permission.onValueChanged.AddPersistentListener(collaborator, "OnChangePermissions");
            Component email = SelectionPrefab((GameObject)Field(v, "collaboratorEmailButtonPrefab"), tab);
            email.gameObject.AddComponent<Button>().onClick.AddPersistentListener(email, "OnChangePermissions", 1);

            foreach (var (button, handler) in new[] { ("continueStepOne", "OnContinueButtonStepOne"), ("continueStepTwo", "OnContinueButtonStepTwo"), ("finish", "OnFinishButton") })
                SelectionButton(form, button, v, handler);
            ((GameObject)Field(v, "loadingPanel")).SetActive(false);
            return panel;
        }
    }
}
