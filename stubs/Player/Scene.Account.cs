// Stand-in for the host's part: the account screens in the scene. The login window (entrance
// buttons, log in, sign up, forgot password, the company and role pages of the registration), the
// reset-password panel that a reset link opens, the profile, the settings window with its button, the
// guest pop-up and the tutorial card with its anchors.
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static VSBState;

namespace Player
{
    public sealed partial class Scene
    {
        static void AreaAccount()
        {
            Screens.Add(("UILoginManager", Show.Fade, new[] { Login, LoginTab, SignUpTab }, null));
            Screens.Add(("UIResetPassword", Show.Popup, null, null));
            Screens.Add(("UISettingsManager", Show.Always, null, null));
            Wire<UILoginManager>((s, m) =>
            {
                GameObject root = m.gameObject;
                Nest(root, "loginPanel", "usernameUnderline usernameField usernameTitleText usernameErrorText passwordUnderline passwordField passwordTitleText passwordErrorText rememberMeToggle loginErrorText");
                Nest(root, "signUpPanel", "firstNameField lastNameField emailUnderline emailField emailTitleText emailErrorText newPasswordUnderline newPasswordField newPasswordTitleText newPasswordErrorText confirmPasswordUnderline confirmPasswordField confirmPasswordTitleText confirmPasswordErrorText");
                Nest(root, "forgotPasswordPanel", "passwordEmailField passwordEmailUnderline passwordEmailTitleText passwordEmailErrorText");
                Nest(root, "registrationPanel", "registrationErrorText");
                Nest(root, "signUpSuccessfulPanel", "signUpSuccessText");
                Nest(root, "registrationBackgroundPanel", "registrationPanel signUpLoadingPanel signUpSuccessfulPanel");
                Nest(root, "LoggedInPannel", "LoggedInUsernameDisplay");
                Nest(root, "buttonsPanel", "exploreButton quickStartButton mySpaceButton dashboardButton");
                m.uiRegistrationManager.transform.SetParent(m.registrationPanel.transform, false);
                foreach (GameObject panel in new[] { m.signUpPanel, m.forgotPasswordPanel, m.registrationBackgroundPanel, m.signUpSuccessfulPanel, m.signUpLoadingPanel, m.loginLoadingPanel, m.LoggedInPannel, m.resetPasswordBackButton })
                    panel.SetActive(false);

                // The entrance buttons: each selects its highlight, whose list position is the entrance.
                m.exploreButton.onClick.AddPersistentListener(m, nameof(UILoginManager.OnLoginAsGuestButtonPressed));
                foreach (Button entrance in new[] { m.quickStartButton, m.mySpaceButton, m.dashboardButton })
                {
                    GameObject selected = s.Child(entrance.gameObject, "Selected");
                    selected.SetActive(false);
                    m.EntranceButtonSelections.Add(selected);
                    entrance.onClick.AddPersistentListener(m, nameof(UILoginManager.SetLoginEntrance), selected);
                }
                foreach (var (field, handler, clear) in new[] { (m.usernameField, "SetUsername", 0), (m.passwordField, "SetPassword", 1), (m.emailField, "SetEmail", 2),
                    (m.newPasswordField, "SetNewPassword", 3), (m.confirmPasswordField, "SetConfirmPassword", 4), (m.firstNameField, "SetFirstName", -1),
                    (m.lastNameField, "SetLastName", -1), (m.passwordEmailField, "SetPasswordEmail", -1) })
                {
                    field.onEndEdit.AddPersistentListener(m, handler);
                    if (clear >= 0) field.onValueChanged.AddPersistentListener(m, nameof(UILoginManager.ClearErrors), clear);
                }
                s.Required(m.firstNameField);
                s.Required(m.lastNameField);
                s.Required(m.emailField, m.emailUnderline, m.emailTitleText, m.emailErrorText);
                s.Required(m.newPasswordField, m.newPasswordUnderline, m.newPasswordTitleText, m.newPasswordErrorText);
                s.Required(m.confirmPasswordField, m.confirmPasswordUnderline, m.confirmPasswordTitleText, m.confirmPasswordErrorText);
                s.Required(m.passwordEmailField, m.passwordEmailUnderline, m.passwordEmailTitleText, m.passwordEmailErrorText);

                // The window shows the panels of the login manager and opens on the login layout
                // whenever the Login state is entered.
                var window = m.uiQuickStartWindowController;
                foreach (GameObject own in new[] { window.loginPanel, window.signupPanel, window.buttonsPanel }) UnityEngine.Object.Destroy(own);
                window.loginPanel = m.loginPanel;
                window.signupPanel = m.signUpPanel;
                window.buttonsPanel = m.buttonsPanel;
                window.loginExpandButton.AddComponent<Button>().onClick.AddPersistentListener(window, nameof(UIQuickStartWindowController.ShowLogin));
                Listen(root, new[] { Login }, window, nameof(UIQuickStartWindowController.ResetToLogin), null);

                // The reset-password panel hides the login window's buttons and greeting.
                var reset = s.Get<UIResetPassword>();
                reset.loginButtons = m.buttonsPanel;
                reset.expandLoginButton = window.loginExpandButton;
                reset.welcomeText = s.Child(root, "welcomeText");
                reset.whatStartText = s.Child(root, "whatStartText");
            });
            Wire<UIRegistrationManager>((s, r) =>
            {
                s.ListItemPrefab(r.countryListItemPrefab, nameof(UIRegistrationListItem.SetSelectedCountry));
                s.ListItemPrefab(r.stateListItemPrefab, nameof(UIRegistrationListItem.SetSelectedState));
                foreach (var (field, handler) in new[] { (r.countriesField, "OnEndEditCountry"), (r.statesField, "OnEndEditState"), (r.citiesField, "OnEndEditCity"),
                    (r.companyNameField, "OnEndEditCompanyName"), (r.companyAddressField, "OnEndEditCompanyAddress"), (r.companyPostcodeField, "OnEndEditCompanyPostcode") })
                    field.onEndEdit.AddPersistentListener(r, handler);
                foreach (Selectable field in new Selectable[] { r.countriesField, r.statesField, r.citiesField, r.companyTypesDropdown }) s.Required(field);
                r.companyTypesDropdown.onValueChanged.AddPersistentListener(r, nameof(UIRegistrationManager.SetCompanyType));
                r.countriesField.onValueChanged.AddPersistentListener(r, nameof(UIRegistrationManager.SearchCountries));
                r.statesField.onValueChanged.AddPersistentListener(r, nameof(UIRegistrationManager.SearchStates));
                r.countriesDropdownListToggle.onValueChanged.AddPersistentListener(r.countryItemListTransform.gameObject, "SetActive");
                r.statesDropdownListToggle.onValueChanged.AddPersistentListener(r.stateItemListTransform.gameObject, "SetActive");
                r.countryItemListTransform.gameObject.SetActive(false);
                r.stateItemListTransform.gameObject.SetActive(false);
                r.statesField.interactable = r.statesDropdownListToggle.interactable = r.citiesField.interactable = false;

                // The role page: one toggle a job title, in the group that page two clears.
                r.indexController.rolePanel.SetActive(false);
                r.roleToggleGroup.transform.SetParent(r.indexController.rolePanel.transform, false);
                r.roleToggleGroup.allowSwitchOff = true;
                foreach (string title in new[] { "Architect", "Designer", "Contractor", "Owner" })
                {
                    var role = s.Child(r.roleToggleGroup.gameObject, title).AddComponent<Toggle>();
                    role.group = r.roleToggleGroup;
                    role.onValueChanged.AddPersistentListener(r.uiLoginManager, nameof(UILoginManager.SetJobTitle), title);
                }
            });
            Wire<UIResetPassword>((s, p) =>
            {
                p.resetPasswordSuccessfulPanel.SetActive(false);
                p.resetPasswordFailurePanel.SetActive(false);
                Nest(p.gameObject, "resetPasswordPanel", "newPasswordField confirmPasswordField newPasswordErrorText confirmPasswordErrorText newPasswordUnderline confirmPasswordUnderline");
                p.newPasswordField.onValueChanged.AddPersistentListener(p, nameof(UIResetPassword.ClearErrors), 0);
                p.confirmPasswordField.onValueChanged.AddPersistentListener(p, nameof(UIResetPassword.ClearErrors), 1);
            });
            Wire<UIUserSettingsManager>((s, u) =>
            {
                u.userImages = new[] { "buttonImage", "profileImage" }.Select(n => s.Child(u.gameObject, n).AddComponent<RawImage>()).ToArray();
                u.defaultUserImage = new Texture2D(4, 4);
                Nest(u.gameObject, "closeChangePasswordPanel", "currentPasswordField currentPasswordErrorText newPasswordField newPasswordErrorText confirmPasswordField confirmPasswordErrorText");
                u.closeChangePasswordPanel.SetActive(false);
                s.Child(u.gameObject, "ChangePasswordButton").AddComponent<Button>().onClick.AddPersistentListener(u.closeChangePasswordPanel, "SetActive", true);
                u.currentPasswordField.onEndEdit.AddPersistentListener(u, nameof(UIUserSettingsManager.OnCurrentPasswordEdit));
                u.newPasswordField.onEndEdit.AddPersistentListener(u, nameof(UIUserSettingsManager.OnNewPasswordEdit));
                u.confirmPasswordField.onEndEdit.AddPersistentListener(u, nameof(UIUserSettingsManager.OnConfirmPasswordEdit));
            });
            Wire<UIGuestLogin>((s, g) =>
            {
                g.popUp.SetActive(false);
                s.Child(g.popUp, "CloseButton").AddComponent<Button>().onClick.AddPersistentListener(g.popUp, "SetActive", false);
            });
            Wire<UISettingsManager>((s, m) =>
            {
                // The settings window, the manager's parent, which its Start hides once the saved values
                // are applied; the settings button opens it with the version shown, its close button
                // hides it, and so does the first step of a tutorial started from it.
                var window = new GameObject("SettingsWindow", typeof(RectTransform));
                m.transform.SetParent(window.transform, false);
                s.roots[window.name] = window;
                var open = new GameObject("SettingsButton", typeof(RectTransform)).AddComponent<Button>();
                s.roots[open.name] = open.gameObject;
                open.onClick.AddPersistentListener(window, "SetActive", true);
                open.onClick.AddPersistentListener(m, nameof(UISettingsManager.UpdateVersionNumberText));
                s.Child(m.gameObject, "CloseButton").AddComponent<Button>().onClick.AddPersistentListener(window, "SetActive", false);
                s.Child(m.gameObject, "VSBLinkButton").AddComponent<Button>().onClick.AddPersistentListener(m, nameof(UISettingsManager.OnVSBLinkButton));
                var listener = m.gameObject.AddComponent<TutorialAllStepListener>();
                listener.OnStep = new UnityEvent<int>();
                listener.OnStep.AddPersistentListener(window, "SetActive", false);

                s.Pair(m, m.remoteShowToggle, m.remoteHideToggle, nameof(UISettingsManager.OnToggleRemoteControl));
                s.Pair(m, m.metricToggle, m.imperialToggle, nameof(UISettingsManager.OnToggleMetricSystem));
                s.Pair(m, m.englishToggle, m.frenchToggle, nameof(UISettingsManager.OnToggleEnglishLanguage));
                s.Pair(m, m.fullscreenToggle, m.windowedToggle, nameof(UISettingsManager.OnToggleFullscreen));
                m.tutorialShowToggle.SetIsOnWithoutNotify(true);
                m.tutorialShowToggle.onValueChanged.AddPersistentListener(m, nameof(UISettingsManager.OnToggleTutorialOnStartup));
                m.remoteControlPanel.AddComponent<CanvasGroup>();
                m.resolutionList.AddRange(new[] { new Vector2Int(1280, 720), new Vector2Int(1920, 1080), new Vector2Int(2560, 1440) });
                m.recommendedResolutionIndex = 1;
                m.resolutionDropdown.onValueChanged.AddPersistentListener(m, nameof(UISettingsManager.OnSelectScreenResolution));
            });
            Wire<TutorialManager>((s, t) =>
            {
                // The steps and the anchors that place their cards (the tutorial's texts are not in the
                // sources).
                t.steps.AddRange(new[] { ("Pick products from the catalogue.", 0f), ("Arrange the walls of your room.", 120f), ("Download your spec.", -120f) }
                    .Select(step => new TutorialManager.TutorialStep { text = step.Item1, size = new Vector2(320, 140), position = new Vector3(step.Item2, 0, 0) }));
                t.cardText.transform.SetParent(t.card, false);
                s.Child(t.card.gameObject, "NextButton").AddComponent<Button>().onClick.AddPersistentListener(t, nameof(TutorialManager.OnNextButton));
                t.card.gameObject.SetActive(false);
                foreach (var (anchor, steps) in new[] { ("CatalogueAnchor", new[] { 0 }), ("RoomAnchor", new[] { 1, 2 }) })
                    s.Child(t.gameObject, anchor).AddComponent<TutorialCardAnchor>().Steps = steps.ToList();
            });
        }

        /// <summary>Moves the named children of a root under its child parent.</summary>
        static void Nest(GameObject root, string parent, string children)
        {
            Transform holder = root.transform.Find(parent);
            foreach (string name in children.Split(' ')) root.transform.Find(name).SetParent(holder, false);
        }

        /// <summary>Makes a list row prefab of the object, under the Prefabs holder: a UIRegistrationListItem with its name text, clicked through handler.</summary>
        void ListItemPrefab(GameObject prefab, string handler)
        {
            Transform owner = prefab.transform.parent, prefabs = owner.Find("Prefabs") ?? Child(owner.gameObject, "Prefabs").transform;
            prefabs.gameObject.SetActive(false);
            prefab.transform.SetParent(prefabs, false);
            var item = prefab.AddComponent<UIRegistrationListItem>();
            item.listItemName = Child(prefab, "listItemName").AddComponent<TextMeshProUGUI>();
            prefab.AddComponent<Button>().onClick.AddPersistentListener(item, handler);
        }

        /// <summary>Marks a field as required, with the given underline and texts or new ones beside it.</summary>
        void Required(Selectable field, Image underline = null, TMP_Text title = null, TMP_Text error = null)
        {
            var required = field.gameObject.AddComponent<UILoginRequiredField>();
            GameObject beside = field.transform.parent.gameObject;
            required.underline = underline ?? Child(beside, field.name + "Underline").AddComponent<Image>();
            required.titleText = title ?? Child(beside, field.name + "Title").AddComponent<TextMeshProUGUI>();
            required.errorText = error ?? Child(beside, field.name + "Error").AddComponent<TextMeshProUGUI>();
            Make(required, 1);
            (field as TMP_InputField)?.onValueChanged.AddPersistentListener(required, nameof(UILoginRequiredField.ClearError));
        }

        /// <summary>Two toggles in a group of their own, the first on; it reports its value to the handler.</summary>
        void Pair(Component owner, Toggle on, Toggle off, string handler)
        {
            var group = Child(owner.gameObject, on.name + "Group").AddComponent<ToggleGroup>();
            on.group = off.group = group;
            on.SetIsOnWithoutNotify(true);
            on.onValueChanged.AddPersistentListener(owner, handler);
        }
    }
}
