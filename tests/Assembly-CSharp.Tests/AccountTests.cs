/*
 * Drives the account screens of the loaded scene through script lines passed to Do (type into a
 * field, click an object, call a method by path, wait seconds), then checks texts, which panels
 * are active, the State name and the user records in Store. StartAtLogin comes first in every
 * test, and SignUpPageOne has to come before SignUpPageTwo. The settings flags, guest flag,
 * language, resolution and absolute URL are statics that outlive a test, so Dispose puts them back
 * with FreshStatics. A restart is imitated by EngineLoop.Reset, FreshStatics, a new Scene and
 * EngineLoop.Settle, so any restored setting the tests then check cannot come from the statics.
 */
using System;
using System.IO;
using System.Linq;
using DORRATEC;
using DORRATEC.NetworkService;
using I2.Loc;
using Player;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace AssemblyCSharp.Tests
{
    /// <summary>The account screens (log in, sign up, passwords, profile, settings, tutorial), run in the player's scene.</summary>
    public class AccountTests : SceneTest
    {
        /// <summary>
        /// LoginPanel, SignUp and Settings end with a slash, so child names are appended to them
        /// directly. Registration has no trailing slash, so every use adds "/" itself, as in
        /// "{Registration}/countriesField".
        /// </summary>
        const string LoginPanel = "UILoginManager/loginPanel/", SignUp = "UILoginManager/signUpPanel/",
            Registration = "UILoginManager/registrationBackgroundPanel/registrationPanel/uiRegistrationManager",
            Settings = "SettingsWindow/UISettingsManager/";

        /// <summary>
        /// Found through the test's own Scene on each use, so the restart tests go through the
        /// restarted scene's Find and Do instead of these helpers.
        /// </summary>
        UILoginManager Manager => Scene.Get<UILoginManager>();
        UIRegistrationManager Registrar => Manager.uiRegistrationManager;
        string Text(string path) => Get<TMP_Text>(path).text;
        /// <summary>
        /// Goes straight to the service without the screen and returns its code. The tests treat 0
        /// as accepted and 1 as refused credentials.
        /// </summary>
        int LogIn(string user, string password) => Run(() => RemoteDataService.Instance.Login(user, password));

        /// <summary>
        /// Only the two fields are typed before the login handler runs, so any entrance button or
        /// remember-me toggle clicked earlier still applies.
        /// </summary>
        void LogInThroughTheScreen(string user, string password) =>
            Do($"type {LoginPanel}usernameField {user}\ntype {LoginPanel}passwordField {password}\ncall UILoginManager.OnLoginButtonPressed");

        /// <summary>Sign-up page one, filled and continued, the window first folded to its sign-up height.</summary>
        void SignUpPageOne(string email, string password, string confirm)
        {
            // The names are fixed. Email, password and confirmation vary, so each test can reach
            // one error of page one. The half-second wait after ShowSignUp is the same wait after
            // which the sign-up test finds the window 720 high.
            Do($"call UILoginManager/uiQuickStartWindowController.ShowSignUp\nwait 0.5\ntype {SignUp}firstNameField Sam\ntype {SignUp}lastNameField Lee\n" +
                $"type {SignUp}emailField {email}\ntype {SignUp}newPasswordField {password}\ntype {SignUp}confirmPasswordField {confirm}\ncall UILoginManager.OnSignUpContinueButton");
        }

        /// <summary>Sign-up page two: Canada by its row, then state and city typed, company and firm type 1.</summary>
        void SignUpPageTwo()
        {
            // "ontario" is typed in lower case, yet the page-two test later reads "Ontario", so
            // the typed state ends up spelled as the list has it.
            Do($"type {Registration}/countriesField ca\nclick {Registration}/countryItemListTransform/countryListItemPrefab(Clone)\n" +
                $"type {Registration}/statesField ontario\ntype {Registration}/citiesField Toronto\ntype {Registration}/companyNameField Lee Studio\n" +
                $"type {Registration}/companyAddressField 1 King St\ntype {Registration}/companyPostcodeField M5H 1A1");
            // Set directly rather than by a script line. Index 1 is "Architect" in the options
            // ("", Architect, Contractor, …), and it is stored as firmTypeId 1.
            Registrar.companyTypesDropdown.value = 1;
            // The wait lets the page turn, after which the role panel is the active one.
            Do($"call {Registration}.ConfirmInformation\nwait 0.5");
        }

        /// <summary>The start, then the login screen's fade-in, after which its buttons take clicks.</summary>
        void StartAtLogin()
        {
            Start();
            // The same 0.6 s wait follows each return to the Login state in the entrance test.
            Do("wait 0.6");
        }

        /// <summary>Opens spec 21 of the member in the room, picked in the spec selection.</summary>
        void OpenSpec(Scene scene)
        {
            // The login uses the service directly, so no screen has to be open. Only the spec
            // selection runs in the given scene, which lets the restart test pass its new one.
            LogIn("demo@example.com", "Demo1234!");
            scene.Do("call UISpecSelectionManager.SelectSpec 21 Office\nwait 0.5");
            Assert.Equal("RoomEdit3D", State);
        }

        /// <summary>The statics that settings and logins set, as a fresh start of the program has them.</summary>
        static void FreshStatics()
        {
            (UISettingsManager.isRemoteOn, UISettingsManager.isMetric, UISettingsManager.isTutorialStartupOn, UISettingsManager.isFullscreen, VsbApplication.IsGuest) = (true, true, true, true, false);
            // The tests that click the French toggle leave French behind, and the localization
            // lookups of later tests would then be in French.
            LocalizationManager.CurrentLanguage = "English";
            Screen.SetResolution(1920, 1080, true);
            // Clears the reset link that the reset tests set before their start.
            Application.absoluteURL = "";
        }

        public override void Dispose()
        {
            base.Dispose();
            // Run after the base cleanup on every test, failing or not, so no test starts with the
            // settings, guest flag or link of another.
            FreshStatics();
        }

        [Fact]
        public void MemberLoginChecksTheFieldsRemembersTheUserAndOpensTheChosenEntrance()
        {
            StartAtLogin();
            // With both fields empty, each field gets its own "Required." text.
            Do("call UILoginManager.OnLoginButtonPressed");
            Assert.Equal("Required.", Text(LoginPanel + "usernameErrorText"));
            Assert.Equal("Required.", Text(LoginPanel + "passwordErrorText"));

            // The password lacks its final "!", so the shared credentials error appears and the
            // username's earlier "Required." is cleared.
            LogInThroughTheScreen("demo@example.com", "Demo1234");
            Assert.Equal("You entered an incorrect email, password or both.", Text(LoginPanel + "loginErrorText"));
            Assert.Equal("", Text(LoginPanel + "usernameErrorText"));
            // With argument 0, the field keeps the Password content type, so the typed password
            // stays hidden.
            Do("call UILoginManager.OnShowPasswordToggle 0");
            Assert.Equal(TMP_InputField.ContentType.Password, Manager.passwordField.contentType);

            // Remember-me is clicked before the good login. The username then lands in PlayerPrefs
            // "USERNAME" and the password field is emptied.
            Do($"click {LoginPanel}rememberMeToggle");
            LogInThroughTheScreen("demo@example.com", "Demo1234!");
            // No entrance was chosen, so the login stays in the Login state and shows the
            // logged-in name. The later click on quickStartButton goes straight to QuickStart
            // because the user is already in.
            Assert.Equal("Login", State);
            Assert.Equal("demo@example.com", Text("UILoginManager/LoggedInPannel/LoggedInUsernameDisplay"));
            Assert.Equal("demo@example.com", PlayerPrefs.GetString("USERNAME"));
            Assert.Equal("", Get<TMP_InputField>(LoginPanel + "passwordField").text);
            Assert.False(VsbApplication.IsGuest);

            Do("click UILoginManager/buttonsPanel/quickStartButton");
            Assert.Equal("QuickStart", State);
        }

        [Fact]
        public void EachEntranceOpensItsStateAndAProjectToLoadOpensSpecSelection()
        {
            StartAtLogin();
            foreach (var (button, state) in new[] { ("quickStartButton", "QuickStart"), ("mySpaceButton", "CreateMySpace"), ("dashboardButton", "SpecSelection") })
            {
                // The entrance is clicked before logging in, and it alone decides the state the
                // login opens. The round then returns to Login and waits for the fade-in.
                Do($"click UILoginManager/buttonsPanel/{button}");
                LogInThroughTheScreen("demo@example.com", "Demo1234!");
                Assert.Equal(state, State);
                Do("call StateManager.EnterStateTrigger Login\nwait 0.6");
            }
            Do("click UILoginManager/buttonsPanel/dashboardButton");
            Assert.False(Scene.Find("UILoginManager/buttonsPanel/dashboardButton/Selected").activeSelf);
            // Set before the second user logs in. With a project to load, the dashboard entrance
            // still ends in SpecSelection, and the logged-in panel shows.
            Scene.Get<VsbApplication>().autoLoadProjectId = "11";
            LogInThroughTheScreen("alex@example.com", "Alex1234!");
            Assert.Equal("SpecSelection", State);
            Assert.True(Scene.Find("UILoginManager/LoggedInPannel").activeSelf);
        }

        [Fact]
        public void GuestLoginEntersExploreAsTheGuestAndDoesNothingOffline()
        {
            StartAtLogin();
            // The service address points at the local discard port, so the guest login cannot
            // succeed and the state stays at Login.
            Environment.SetEnvironmentVariable("API_BASE_URL", "http://127.0.0.1:9");
            Do("click UILoginManager/buttonsPanel/exploreButton");
            Assert.Equal("Login", State);

            // The real address comes back before the second try. mySpace is clicked first, so the
            // test can show that the guest entrance clears that button's Selected marker.
            Environment.SetEnvironmentVariable("API_BASE_URL", BaseUrl);
            Do("click UILoginManager/buttonsPanel/mySpaceButton\nclick UILoginManager/buttonsPanel/exploreButton");
            Assert.Equal("ExploreVsbNavigation", State);
            Assert.True(VsbApplication.IsGuest);
            // The guest logs in under the service's guest address, not under any of the demo
            // users.
            Assert.Equal("guest@vendor.example", RemoteDataService.Instance.GetEmail());
            Assert.False(Scene.Find("UILoginManager/buttonsPanel/mySpaceButton/Selected").activeSelf);
            Assert.False(Scene.Find("UILoginManager/loginLoadingPanel").activeSelf);
        }

        [Fact]
        public void SignUpPageOneChecksTheFieldsThenOpensTheCompanyFormWithItsLists()
        {
            StartAtLogin();
            // An empty first name is typed so that its "Required." text appears.
            Do($"call UILoginManager/uiQuickStartWindowController.ShowSignUp\nwait 0.5\ntype {SignUp}firstNameField \"\"");
            var window = (RectTransform)Manager.uiQuickStartWindowController.transform;
            Assert.Equal(720f, window.sizeDelta.y);
            Assert.Equal("Required.", Text(SignUp + "firstNameFieldError"));
            // The height is put back by hand so that the second ShowSignUp must fold the window to
            // 720 again, not just keep it.
            window.sizeDelta = new Vector2(window.sizeDelta.x, Manager.uiQuickStartWindowController.originalHeight);
            Do("call UILoginManager/uiQuickStartWindowController.ShowSignUp\nwait 0.5");
            Assert.Equal(720f, window.sizeDelta.y);

            SignUpPageOne("Demo@example.com", "abcdefgh", "abcdefgh");
            Assert.Equal("Email has already been taken.", Text(SignUp + "emailErrorText"));
            Assert.Equal("Please input minimum of 9 characters with at least 1 letter and number.", Text(SignUp + "newPasswordErrorText"));
            Assert.False(Scene.Find("UILoginManager/registrationBackgroundPanel").activeSelf);

            // "sam@example" has no dotted domain. The next call differs only by the trailing 5 of
            // the confirmation.
            SignUpPageOne("sam@example", "Secret1234", "Secret1234");
            Assert.Equal("Please input valid email address.", Text(SignUp + "emailErrorText"));
            SignUpPageOne("sam@example.com", "Secret1234", "Secret12345");
            Assert.Equal("The password and confirmation password do not match.", Text(SignUp + "confirmPasswordErrorText"));
            // Continued with a taken address whose check has not answered yet: the earlier free one does not count.
            Do($"type {SignUp}confirmPasswordField Secret1234");
            Manager.emailField.SetTextWithoutNotify("demo@example.com");
            Do("call UILoginManager.OnSignUpContinueButton");
            Assert.False(Scene.Find("UILoginManager/registrationBackgroundPanel").activeSelf);
            Assert.Equal("Email has already been taken.", Text(SignUp + "emailErrorText"));

            // The first fully valid page opens registration, with three countries in list order
            // and a blank first company type.
            SignUpPageOne("sam@example.com", "Secret1234", "Secret1234");
            Assert.True(Scene.Find("UILoginManager/registrationBackgroundPanel").activeSelf);
            Assert.Equal(new[] { "Canada", "United States", "Mexico" }, Registrar.countryItemListTransform.GetComponentsInChildren<UIRegistrationListItem>(true).Select(i => i.listItemName.text));
            Assert.Equal(new[] { "", "Architect", "Contractor", "Distributor", "Owner" }, Registrar.companyTypesDropdown.options.Select(o => o.text));
        }

        [Fact]
        public void SignUpPageTwoFindsTheLocationAsTypedMarksWhatIsMissingThenTurnsThePage()
        {
            StartAtLogin();
            SignUpPageOne("sam@example.com", "Secret1234", "Secret1234");
            // An unknown country leaves the states field locked.
            Do($"type {Registration}/countriesField atlantis");
            Assert.False(Registrar.statesField.interactable);
            // Upper-case "UNI" still matches, so case does not matter, and the list toggle is on
            // while the match shows.
            Do($"type {Registration}/countriesField UNI");
            Assert.Equal(new[] { "United States" }, Registrar.countryItemListTransform.GetComponentsInChildren<UIRegistrationListItem>().Select(i => i.listItemName.text));
            Assert.True(Registrar.countriesDropdownListToggle.isOn);

            // Within Canada, "q" leaves only Quebec.
            Do($"type {Registration}/countriesField canada\ntype {Registration}/statesField q");
            Assert.Equal(new[] { "Quebec" }, Registrar.stateItemListTransform.GetComponentsInChildren<UIRegistrationListItem>().Select(i => i.listItemName.text));
            // Another state picked from the list clears the city; another country clears both.
            string row = $"{Registration}/stateItemListTransform/stateListItemPrefab(Clone)";
            // Picks Quebec, types a city, then searches "ont" and picks the single row, Ontario.
            // Montreal is then gone from the city field.
            Do($"click {row}\ntype {Registration}/citiesField Montreal\ncall {Registration}.SearchStates ont\nclick {row}");
            Assert.Equal("Ontario|", Registrar.statesField.text + "|" + Registrar.citiesField.text);
            // Toronto is typed and then lost, because picking United States from the "uni" search
            // empties both state and city.
            Do($"type {Registration}/citiesField Toronto\ncall {Registration}.SearchCountries uni\nclick {Registration}/countryItemListTransform/countryListItemPrefab(Clone)");
            Assert.Equal("United States||", Registrar.countriesField.text + "|" + Registrar.statesField.text + "|" + Registrar.citiesField.text);
            // Only the company name is filled, so the address and the state (emptied just before)
            // get "Required.", the name gets no error, and the company page stays.
            Do($"type {Registration}/companyNameField Lee Studio\ncall {Registration}.ConfirmInformation\nwait 0.3");
            Assert.Equal("Required.", Text(Registration + "/companyAddressRequiredField/errorText"));
            Assert.Equal("Required.", Text(Registration + "/statesFieldError"));
            Assert.Equal("", Text(Registration + "/companyNameRequiredField/errorText"));
            Assert.True(Registrar.indexController.companyInfoPanel.activeSelf);

            // Runs on top of the half-filled form. Country "ca" picks Canada again, and the typed
            // state and city are kept.
            SignUpPageTwo();
            Assert.Equal("Ontario", Registrar.statesField.text);
            Assert.Equal("Toronto", Registrar.citiesField.text);
            Assert.True(Registrar.indexController.rolePanel.activeSelf);
            Assert.False(Registrar.indexController.companyInfoPanel.activeSelf);
            // By offsetMin, the controller's lower left corner sits 420 above its lower anchor
            // once the role page shows.
            Assert.Equal(420f, ((RectTransform)Registrar.indexController.transform).offsetMin.y);
        }

        [Fact]
        public void SignUpCreatesTheUserWhoCanLogInAndASecondTryFails()
        {
            StartAtLogin();
            SignUpPageOne("sam@example.com", "Secret1234", "Secret1234");
            SignUpPageTwo();
            // The Designer role toggle sets the job title that the stored record then holds.
            Do($"click {Registration}/indexController/rolePanel/roleToggleGroup/Designer\ncall UILoginManager.OnSignUpButton");
            Assert.StartsWith("We've sent a confirmation email to sam@example.com.", Text("UILoginManager/registrationBackgroundPanel/signUpSuccessfulPanel/signUpSuccessText"));
            var user = Store.UserByEmail("sam@example.com");
            // Reads jobTitle from the role, companyName and postalZip from page two, firmTypeId 1
            // from dropdown index 1, and the city nested under location.
            Assert.Equal("Designer|Lee Studio|M5H 1A1|1|Toronto", string.Join("|", user["jobTitle"], user["companyName"], user["postalZip"], user["firmTypeId"], user["location"]["city"]["value"]));
            // The form is emptied after success, and the new user can log in with the page-one
            // password.
            Assert.Equal("", Registrar.companyNameField.text);
            Assert.Equal(0, LogIn("sam@example.com", "Secret1234"));

            // A second sign-up from the emptied form is refused, and the registration panel stays
            // open.
            Do("call UILoginManager.OnSignUpButton");
            Assert.Equal("Sign up failed.", Text("UILoginManager/registrationBackgroundPanel/registrationPanel/registrationErrorText"));
            Assert.True(Manager.registrationPanel.activeSelf);
        }

        [Fact]
        public void ForgotPasswordRefusesAnUnknownEmailAndRecordsTheResetOfAKnownOne()
        {
            StartAtLogin();
            string panel = "UILoginManager/forgotPasswordPanel/";
            // An unknown address is refused by the service. The next call fails on format instead,
            // since "alex@example" has no dotted domain.
            Do($"call UILoginManager.OnForgotPasswordButton\ntype {panel}passwordEmailField nobody@example.com\ncall UILoginManager.OnResetPasswordButton");
            Assert.Equal("That email address doesn't exist in our system.", Text(panel + "passwordEmailErrorText"));
            Do($"type {panel}passwordEmailField alex@example\ncall UILoginManager.OnResetPasswordButton");
            Assert.Equal("Please input valid email address.", Text(panel + "passwordEmailErrorText"));

            // A known address gets a resetKey in its Store record. The save effect's button is not
            // interactable right after.
            Do($"type {panel}passwordEmailField alex@example.com\ncall UILoginManager.OnResetPasswordButton");
            Assert.NotNull(Store.UserByEmail("alex@example.com")["resetKey"]);
            Assert.Equal("", Text(panel + "passwordEmailErrorText"));
            Assert.False(Scene.Get<UISaveEffects>().saveImage.GetComponent<Button>().interactable);
            // After 1.1 s the forgot-password panel has closed and the back button shows.
            Do("wait 1.1");
            Assert.False(Manager.forgotPasswordPanel.activeSelf);
            Assert.True(Manager.resetPasswordBackButton.activeSelf);
        }

        [Fact]
        public void AResetLinkOpensTheResetPanelWhoseKeyChangesThePasswordOnceAndOnlyForAStrongOne()
        {
            // The key is put in Store to match the link. The URL is set before StartAtLogin so the
            // start reads it and opens the reset panel instead of the buttons.
            Store.UserByEmail("alex@example.com")["resetKey"] = "alexkey";
            Application.absoluteURL = "dorratec-vsb://reset-password?key=alexkey";
            StartAtLogin();
            string panel = "UIResetPassword/resetPasswordPanel/";
            Assert.True(Scene.Find("UIResetPassword/resetPasswordPanel").activeInHierarchy);
            Assert.False(Manager.buttonsPanel.activeSelf);

            // The first pair breaks the strength rule. The second mismatches by the last digit,
            // and the panel stays open after each.
            foreach (var (password, confirm, error) in new[] { ("weakpass", "weakpass", "newPasswordErrorText"), ("Better1234", "Better123", "confirmPasswordErrorText") })
            {
                Do($"type {panel}newPasswordField {password}\ntype {panel}confirmPasswordField {confirm}\ncall UIResetPassword.OnSaveButton");
                Assert.NotEqual("", Text(panel + error));
                Assert.True(Scene.Find("UIResetPassword/resetPasswordPanel").activeSelf);
            }
            // Only the confirmation is retyped. The new password field still holds Better1234 from
            // the last round, so the two now match.
            Do($"type {panel}confirmPasswordField Better1234\ncall UIResetPassword.OnSaveButton");
            Assert.True(Scene.Find("UIResetPassword/resetPasswordSuccessfulPanel").activeSelf);
            // After the reset the old password gives 1 and the new one gives 0.
            Assert.Equal(1, LogIn("alex@example.com", "Alex1234!"));
            Assert.Equal(0, LogIn("alex@example.com", "Better1234"));

            // The same key a second time leads to the failure panel, so a key works only once.
            Do("call UIResetPassword.OnSaveButton");
            Assert.True(Scene.Find("UIResetPassword/resetPasswordFailurePanel").activeSelf);
            Do("call UIResetPassword.OnLogInButton\nwait 0.5");
            Assert.False(Scene.Find("UIResetPassword").activeSelf);
            Assert.True(Manager.buttonsPanel.activeSelf);
        }

        [Fact]
        public void TryAgainAfterAFailedResetOpensForgotPassword()
        {
            // "wrong" matches no stored key, so the save fails before Try Again is pressed.
            Application.absoluteURL = "dorratec-vsb://reset-password?key=wrong";
            StartAtLogin();
            string panel = "UIResetPassword/resetPasswordPanel/";
            Do($"type {panel}newPasswordField Better1234\ntype {panel}confirmPasswordField Better1234\ncall UIResetPassword.OnSaveButton\ncall UIResetPassword.OnTryAgainButton");
            Assert.True(Manager.forgotPasswordPanel.activeSelf);
            Assert.False(Scene.Find("UIResetPassword").activeSelf);
        }

        [Fact]
        public void ProfileShowsTheUserAndChangesAVerifiedPasswordWhileAGuestGetsThePopUp()
        {
            StartAtLogin();
            LogIn("demo@example.com", "Demo1234!");
            Do("call StateManager.EnterStateTrigger UserSettingsMenu\nwait 0.5\nclick UIUserSettingsManager/ChangePasswordButton");
            var profile = Scene.Get<UIUserSettingsManager>();
            Assert.Equal("Dana Demo|demo@example.com", profile.nameText.text + "|" + profile.emailText.text);
            // Every user picture has a texture other than the default one and a white tint.
            Assert.All(profile.userImages, image => Assert.True(image.texture != profile.defaultUserImage && image.color == Color.white));

            string panel = "UIUserSettingsManager/closeChangePasswordPanel/";
            // With a wrong current password, only that error shows and the panel stays open.
            Do($"type {panel}currentPasswordField Wrong1234\ntype {panel}newPasswordField Fresh5678\ntype {panel}confirmPasswordField Fresh5678\ncall UIUserSettingsManager.OnSaveNewPasswordButton");
            Assert.Equal("Password entered is incorrect", Text(panel + "currentPasswordErrorText"));
            Assert.True(profile.closeChangePasswordPanel.activeSelf);
            // The new password changed after its confirmation no longer matches it.
            Do($"type {panel}newPasswordField Other5678\ntype {panel}currentPasswordField Demo1234!\ncall UIUserSettingsManager.OnSaveNewPasswordButton");
            Assert.Equal("The new password and confirmation password do not match.", Text(panel + "confirmPasswordErrorText"));
            // The stored password is unchanged after the mismatch. The next line types Fresh5678
            // again so that it matches the confirmation.
            Assert.Equal("Demo1234!", Store.UserByEmail("demo@example.com")["password"].ToString());
            Do($"type {panel}newPasswordField Fresh5678");

            // With a correct current password the store holds Fresh5678, the panel closes and the
            // save effect's button is not interactable.
            Do($"type {panel}currentPasswordField Demo1234!\ncall UIUserSettingsManager.OnSaveNewPasswordButton");
            Assert.Equal("Fresh5678", Store.UserByEmail("demo@example.com")["password"].ToString());
            Assert.False(profile.closeChangePasswordPanel.activeSelf);
            Assert.False(Scene.Get<UISaveEffects>().saveImage.GetComponent<Button>().interactable);

            LogIn("guest@vendor.example", "GUEST_PASSWORD");
            // After the guest switch, the profile is opened again through Login and then shows
            // "Guest User". Saving a password as the guest opens the guest pop-up instead.
            Do("call VsbApplication.ToggleGuestLogin true\ncall StateManager.EnterStateTrigger Login\ncall StateManager.EnterStateTrigger UserSettingsMenu\nwait 0.5");
            Assert.Equal("Guest User", profile.buttonNameText.text);
            Do("call UIUserSettingsManager.OnSaveNewPasswordButton");
            Assert.True(Scene.Find("UIGuestLogin/popUp").activeSelf);
            Do("click UIGuestLogin/popUp/CloseButton");
            Assert.False(Scene.Find("UIGuestLogin/popUp").activeSelf);
        }

        [Fact]
        public void SettingsApplyAndStayAcrossARestartOfThePlayer()
        {
            StartAtLogin();
            Assert.False(Scene.Find("SettingsWindow").activeSelf);
            Do("click SettingsButton");
            // The version text equals ApiConfig.VERSION. The tutorial cannot be started from the
            // login screen.
            Assert.Equal(ApiConfig.VERSION, Text(Settings + "versionNumberText"));
            Assert.False(Get<Button>(Settings + "startTutorialButton").interactable);
            // One click per group: remote hidden, imperial, French, tutorial off and windowed. The
            // four flags then read false.
            Do($"click {Settings}remoteHideToggle\nclick {Settings}imperialToggle\nclick {Settings}frenchToggle\nclick {Settings}tutorialShowToggle\nclick {Settings}windowedToggle");
            // Set directly. Index 2 gives a 2560-wide windowed screen, as asserted below.
            Get<TMP_Dropdown>(Settings + "resolutionDropdown").value = 2;
            Assert.Equal((false, false, false, false), (UISettingsManager.isRemoteOn, UISettingsManager.isMetric, UISettingsManager.isTutorialStartupOn, UISettingsManager.isFullscreen));
            // Hiding the remote makes its panel fully transparent rather than inactive.
            Assert.Equal(0f, Scene.Get<UISettingsManager>().remoteControlPanel.GetComponent<CanvasGroup>().alpha);
            Assert.Equal("Unités", LocalizationManager.GetTranslation("Settings/Units"));
            Assert.Equal((2560, FullScreenMode.Windowed), (Screen.width, Screen.fullScreenMode));

            // Console output is captured so that the link button's "[OpenURL] …" line can be read,
            // then put back before the check.
            TextWriter original = Console.Out, console = new StringWriter();
            Console.SetOut(console);
            Do($"click {Settings}VSBLinkButton");
            Console.SetOut(original);
            Assert.Contains("[OpenURL] https://www.example.com", console.ToString());

            // A restart: the statics and the language back to their first values, the saved ones then read again.
            EngineLoop.Reset();
            FreshStatics();
            var restarted = new Scene();
            EngineLoop.Settle();
            // After the restart, hide, imperial and windowed are on, and English and tutorial-show
            // are off, because French and tutorial-off were saved.
            Assert.Equal("[ ] [x] [ ] [x] [ ] [ ] [x]", string.Join(" ", new[] { "remoteShowToggle", "remoteHideToggle", "metricToggle", "imperialToggle", "englishToggle", "tutorialShowToggle", "windowedToggle" }
                .Select(t => restarted.Find(Settings + t).GetComponent<Toggle>().isOn ? "[x]" : "[ ]")));
            Assert.Equal((false, false, "French", 2), (UISettingsManager.isRemoteOn, UISettingsManager.isMetric, LocalizationManager.CurrentLanguage, restarted.Find(Settings + "resolutionDropdown").GetComponent<TMP_Dropdown>().value));

            // An index saved for a longer list of resolutions: full screen takes the recommended one.
            PlayerPrefs.SetInt("RESOLUTION_INDEX", 5);
            // With the saved index 5, full screen gives 1920 wide in ExclusiveFullScreen.
            restarted.Do($"click SettingsButton\nclick {Settings}fullscreenToggle");
            Assert.Equal((1920, FullScreenMode.ExclusiveFullScreen), (Screen.width, Screen.fullScreenMode));
        }

        [Fact]
        public void TutorialStartsFromSettingsInARoomAndWalksItsCardsOverTheAnchors()
        {
            // The startup flag is off, so opening the room shows no card until the tutorial is
            // started from settings.
            UISettingsManager.isTutorialStartupOn = false;
            StartAtLogin();
            OpenSpec(Scene);
            var card = Scene.Get<TutorialManager>().card;
            Assert.False(card.gameObject.activeSelf);

            int steps = 0;
            Do("click SettingsButton");
            var listener = Scene.Find("SettingsWindow/UISettingsManager").GetComponent<TutorialAllStepListener>();
            // The counter is hooked up once settings are open. It counts 1 for the start, and
            // still 1 after the three Next clicks, so those clicks raise no step here.
            listener.OnStep.AddListener(step => steps++);
            Do($"click {Settings}startTutorialButton");
            Assert.False(Scene.Find("SettingsWindow").activeSelf);
            Assert.Equal(1, steps);
            Assert.Equal("CatalogueAnchor", card.parent.name);
            Assert.Equal("Pick products from the catalogue.", Text("TutorialManager/CatalogueAnchor/card/cardText"));

            // The first Next moves the card under RoomAnchor, 320 by 140, at local (120, 0, 0).
            // Two more Next clicks end the tutorial and hide the card.
            Do("click TutorialManager/CatalogueAnchor/card/NextButton");
            Assert.Equal("RoomAnchor", card.parent.name);
            Assert.Equal(new Vector2(320, 140), card.sizeDelta);
            Assert.Equal(new Vector3(120, 0, 0), card.localPosition);
            Do("click TutorialManager/RoomAnchor/card/NextButton\nclick TutorialManager/RoomAnchor/card/NextButton");
            Assert.False(card.gameObject.activeSelf);
            Assert.Equal(1, steps);

            // With the flag on, a restarted player shows the first card as soon as a spec opens,
            // without settings.
            UISettingsManager.isTutorialStartupOn = true;
            EngineLoop.Reset();
            var restarted = new Scene();
            EngineLoop.Settle();
            OpenSpec(restarted);
            Assert.Equal("Pick products from the catalogue.", restarted.Find("TutorialManager/CatalogueAnchor/card/cardText").GetComponent<TMP_Text>().text);
        }

        [Fact]
        public void PasswordsNeedNineCharactersWithALetterAndADigitOnEveryScreen()
        {
            StartAtLogin();
            var reset = Scene.Get<UIResetPassword>();
            var profile = Scene.Get<UIUserSettingsManager>();
            // "abcdefgh1" has 9 characters with a letter and a digit. "1234abcd" has only 8,
            // "123456789" no letter and "abcdefghi" no digit. "Pässwort12" passes with a non-ASCII
            // letter.
            foreach (var (password, ok) in new[] { ("abcdefgh1", true), ("1234abcd", false), ("123456789", false), ("abcdefghi", false), ("Pässwort12", true) })
            {
                // Each screen's errors are cleared first, so a text left by the previous candidate
                // cannot decide the check.
                Manager.ClearErrors(3);
                Manager.SetNewPassword(password);
                reset.ClearErrors(0);
                reset.SetNewPassword(password);
                profile.OnNewPasswordEdit(password);
                Assert.Equal(ok, Manager.newPasswordErrorText.text == "");
                Assert.Equal(ok, reset.newPasswordErrorText.text == "");
                Assert.Equal(ok, profile.newPasswordErrorText.text == "");
            }
        }

        [Fact]
        public void EmailsNeedANameAnAtAndADottedDomain()
        {
            StartAtLogin();
            // A valid address needs a name before "@" and a dot with text on both sides. "a@.co",
            // "a@b." and "a@bco" each break one part of that.
            foreach (var (email, ok) in new[] { ("a@b.co", true), ("first.last@mail.example.com", true), ("@b.co", false), ("a@.co", false), ("a@b.", false), ("a@bco", false) })
            {
                Do($"type {SignUp}emailField {email}\ntype UILoginManager/forgotPasswordPanel/passwordEmailField {email}");
                // Only the format message counts as a failure, since other texts, such as a taken
                // address, may also appear.
                Assert.Equal(ok, Manager.emailErrorText.text != "Please input valid email address.");
                Assert.Equal(ok, Manager.passwordEmailErrorText.text != "Please input valid email address.");
            }
        }
    }
}
