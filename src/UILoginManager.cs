/*
 * Drives the login, sign-up and forgot-password screens: Inspector-wired input fields feed setter
 * methods that validate each value, colour its underline and title text, and store it in the login
 * or signUp objects. Button handlers then check connectivity through ConnectivityChecker, call
 * remoteDataService, and switch panels or start the application through vsbApplication and
 * StateManager. An entrance picked from EntranceButtonSelections is held in selectedEntrance, and
 * its list index decides which state EnterVSB enters after login. Several handlers are async void,
 * so each returns to its caller at its first await and finishes later when the remote answer
 * arrives.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using System.Linq;
using UnityEngine.UI;
using DORRATEC.NetworkService;
using VSBCommon.Remote.Types;

/// <summary>
/// Handlers dereference the public references below without null checks, so each reference a
/// handler uses has to be assigned in the Inspector.
/// </summary>
public class UILoginManager : MonoBehaviour
{
    #region Variables

    /// <summary>
    /// Login answers with an int code that the handlers read as 0 for success, 1 for rejected
    /// credentials (shown to the user) and 2 for a failure that is only logged.
    /// </summary>
    public RemoteDataService remoteDataService;
    public DORRATEC.VsbApplication vsbApplication;
    private const string USERNAME = "";

    public UIRegistrationManager uiRegistrationManager;
    public UIQuickStartWindowController uiQuickStartWindowController;
    [Space(20)]
    public GameObject loginAndSignUpBackgroundPanel;
    public GameObject registrationBackgroundPanel;
    public GameObject registrationPanel;
    public GameObject signUpSuccessfulPanel;
    public GameObject loginLoadingPanel;
    public GameObject signUpLoadingPanel;

    #region Entrance Button Selections

    [Header("Entrance Button Selections")]
    [Space(10)]
    public List<GameObject> EntranceButtonSelections;
    /// <summary>
    /// The entrance object currently shown as selected, or null. SetLoginEntrance hides the
    /// previous one before showing a new one, so at most one entrance is active through that path.
    /// </summary>
    GameObject selectedEntrance;
    /// <summary>
    /// Set true only when a login succeeds with no entrance selected. While it is true, picking an
    /// entrance starts the application at once. SetLoginUI clears it.
    /// </summary>
    bool isLoggedIn;

    #endregion

    /// <summary>
    /// Holds the credentials only between the setters and the remote call. OnLoginButtonPressed
    /// blanks both values after every attempt that reaches that call.
    /// </summary>
    Login login = new Login();
    /// <summary>
    /// Filled step by step by the sign-up setters, SetCompanyInfo and SetJobTitle, then sent whole
    /// by OnSignUpButton. Nothing here resets it after a sign-up.
    /// </summary>
    SignUp signUp = new SignUp();

    public string ErrorInvalidEmail => errorInvalidEmail;
    public string ErrorEmailExists => errorEmailExists;
    public string ErrorNewPassConditions => errorNewPassConditions;
    public string ErrorNewPassMisMatch => errorNewPassMisMatch;

    /// <summary>
    /// Fixed account that OnLoginAsGuestButtonPressed signs in with in place of the fields'
    /// contents.
    /// </summary>
    private string guestUsername = "guest@vendor.example";
    private string guestPassword = "GUEST_PASSWORD";

    [Header("Error Notifications")]
    [Space(10)]
    public TMP_Text loginErrorText;
    public TMP_Text registrationErrorText;

    private string errorWrongEmailOrPass = "You entered an incorrect email, password or both.";
    private string errorNoEmailOrPass = "Required.";
    private string errorInvalidEmail = "Please input valid email address.";
    private string errorEmailExists = "Email has already been taken.";
    private string errorNewPassConditions = "Please input minimum of 9 characters with at least 1 letter and number.";
    private string errorNewPassMisMatch = "The password and confirmation password do not match.";
    private string errorSignUp = "Sign up failed.";
    private string errorEmailDoesntExist = "That email address doesn't exist in our system.";

    private string loginTitle = "Login";
    private string loginDescription = "Build a project, configure products, & download specification, schedule & revit files in under a minute.";
    private string forgotPasswordTitle = "Lost your password?";
    private string forgotPasswordDescription = "Please enter your email address. You will receive a link to create a new password via email.";

    #region Tabs

    [Header("Tabs Info")]
    [Space(10)]
    public GameObject loginPanel;
    [Space(5)]
    public GameObject buttonsPanel;
    public UnityEngine.UI.Button exploreButton;
    public UnityEngine.UI.Button quickStartButton;
    public UnityEngine.UI.Button mySpaceButton;
    public UnityEngine.UI.Button dashboardButton;

    public GameObject signUpPanel;
    [Space(5)]
    public GameObject forgotPasswordPanel;

    #endregion

    #region Login Input Fields

    [Header("Login Input Info")]
    [Space(10)]
    public Image usernameUnderline;
    public TMP_InputField usernameField;
    public TMP_Text usernameTitleText;
    public TMP_Text usernameErrorText;
    [Space(5)]
    public Image passwordUnderline;
    public TMP_InputField passwordField;
    public TMP_Text passwordTitleText;
    public TMP_Text passwordErrorText;
    bool isPasswordVisible = false;
    [Space(5)]
    public Toggle rememberMeToggle;

    #endregion

    #region Sign Up Input Fields

    [Header("Sign Up Input Info")]
    [Space(10)]
    public TMP_InputField firstNameField;
    [Space(5)]
    public TMP_InputField lastNameField;
    [Space(5)]
    public Image emailUnderline;
    public TMP_InputField emailField;
    public TMP_Text emailTitleText;
    public TMP_Text emailErrorText;
    [Space(5)]
    public Image newPasswordUnderline;
    public TMP_InputField newPasswordField;
    public TMP_Text newPasswordTitleText;
    public TMP_Text newPasswordErrorText;
    [Space(5)]
    public Image confirmPasswordUnderline;
    public TMP_InputField confirmPasswordField;
    public TMP_Text confirmPasswordTitleText;
    public TMP_Text confirmPasswordErrorText;

    #endregion

    public bool isSignupOnStart = false;

    #region Logged In Pannel

    [Header("Logged In Pannel")]
    [Space(10)]
    public GameObject LoggedInPannel;
    public TMPro.TextMeshProUGUI LoggedInUsernameDisplay;

    #endregion

    #region Sign Up Successful Info

    [Header("Sign Up Successful Info")]
    [Space(10)]
    public TMP_Text signUpSuccessText;

    #endregion

    #region Forgot Password Input Fields

    [Header("Forgot Password Input Info")]
    [Space(10)]
    public TMP_InputField passwordEmailField;
    public Image passwordEmailUnderline;
    public TMP_Text passwordEmailTitleText;
    public TMP_Text passwordEmailErrorText;
    public GameObject resetPasswordBackButton;
    [Space(5)]
    public UISaveEffects saveEffects;
    string forgotPasswordEmail;

    #endregion

    #region Colours

    [Header("Colours")]
    public PaletteColor NeutralColor;
    public PaletteColor SelectedColor;
    public PaletteColor InvalidColor;
    /// <summary>
    /// Each read resolves the palette entry through WhiteLabelConfig again, so a colour change
    /// takes effect on the next assignment.
    /// </summary>
    public Color neutralColour => DORRATEC.WhiteLabelConfig.GetColor(NeutralColor);
    public Color selectedColour => DORRATEC.WhiteLabelConfig.GetColor(SelectedColor);
    public Color invalidColour => DORRATEC.WhiteLabelConfig.GetColor(InvalidColor);

    #endregion

    #endregion

    #region Login

    /// <summary>
    /// Resets the screen to the login/buttons layout. With resetEntranceOption false the login
    /// panel stays hidden and the selected entrance is kept. The remembered username is restored
    /// only into an empty field.
    /// </summary>
    public void SetLoginUI(bool resetEntranceOption = true)
    {
        ClearAllErrors();
        loginPanel.SetActive(resetEntranceOption);
        buttonsPanel.SetActive(true);
        signUpPanel.SetActive(false);
        registrationBackgroundPanel.SetActive(false);
        isLoggedIn = false;

        if (resetEntranceOption && selectedEntrance != null)
        {
            selectedEntrance.SetActive(false);
            selectedEntrance = null;
        }

        CheckForRememberMe();
        ShowLoggedInSuccessfully(false);
    }

    /// <summary>
    /// An empty input blanks login.username and marks the field with the "Required." text and
    /// invalid colours. OnLoginButtonPressed then stops before any remote call.
    /// </summary>
    public void SetUsername(string user)
    {
        if(string.IsNullOrEmpty(user))
        {
            login.username = "";
            usernameErrorText.text = errorNoEmailOrPass;
            usernameUnderline.color = invalidColour;
            usernameTitleText.color = invalidColour;
            return;
        }
        else
        login.username = user;
    }

    /// <summary>
    /// Unlike SetUsername, the value is stored even when empty. The empty check in
    /// OnLoginButtonPressed is what stops the attempt.
    /// </summary>
    public void SetPassword(string pass)
    {
        if (string.IsNullOrEmpty(pass))
        {
            passwordErrorText.text = errorNoEmailOrPass;
            passwordUnderline.color = invalidColour;
            passwordTitleText.color = invalidColour;
        }

        login.password = pass;
    }

    /// <summary>
    /// Must run while login.username still holds the typed name. OnLoginButtonPressed calls it
    /// before it blanks the login object.
    /// </summary>
    public void SaveUsername()
    {
        if (rememberMeToggle.isOn)
        {
            PlayerPrefs.SetString("USERNAME", login.username);
            PlayerPrefs.Save();
        }
        else
        {
            if (PlayerPrefs.HasKey("USERNAME"))
            {
                PlayerPrefs.DeleteKey("USERNAME");
            }
        }
    }

    /// <summary>
    /// Returns early when the field already has text, so a name the user typed is never overwritten
    /// by the stored one.
    /// </summary>
    public void CheckForRememberMe()
    {
        if (!string.IsNullOrEmpty(usernameField.text))
            return;

        if (PlayerPrefs.HasKey("USERNAME"))
        {
            usernameField.text = PlayerPrefs.GetString("USERNAME");
            rememberMeToggle.isOn = true;
        }
    }

    /// <summary>
    /// Swaps the login form and the loading panel, so exactly one of them is active after each
    /// call.
    /// </summary>
    public void LoginLoading(bool enable)
    {
        loginPanel.SetActive(!enable);
        loginLoadingPanel.SetActive(enable);
    }

    void ClearLoginFields()
    {
        usernameField.text = "";
        passwordField.text = "";
    }

    /// <summary>
    /// If the user is already logged in, the matching list index starts the application first.
    /// After that, three cases follow: with nothing selected, the selection is shown and the login
    /// window opened; choosing the selected entrance again hides it; otherwise the old one is
    /// hidden and the new one shown.
    /// </summary>
    public void SetLoginEntrance(GameObject selection)
    {
        if(isLoggedIn)
        {
            for(int i = 0; i < EntranceButtonSelections.Count; i++)
            {
                if(EntranceButtonSelections[i] == selection)
                {
                    vsbApplication.ToggleGuestLogin(false);
                    EnterVSB(i);
                }
            }
        }

        if (selectedEntrance == null)
        {
            selection.SetActive(true);
            selectedEntrance = selection;
            uiQuickStartWindowController.ShowLogin();
            return;
        }

        if(selection == selectedEntrance)
        {
            selection.SetActive(false);
            selectedEntrance = null;
            return;
        }

        selectedEntrance.gameObject.SetActive(false);
        selection.SetActive(true);
        selectedEntrance = selection;
    }

    /// <summary>
    /// Stops silently when offline or when either field is empty. The empty-field errors were
    /// already drawn by the setters.
    /// </summary>
    public async void OnLoginButtonPressed()
    {
        ConnectivityChecker.Instance.CheckInternetConnection();

        if (!ConnectivityChecker.Instance.isConnected)
            return;

        ClearAllErrors();
        SetUsername(usernameField.text);
        SetPassword(passwordField.text);

        if (string.IsNullOrEmpty(login.username) || string.IsNullOrEmpty(login.password))
            return;

        LoginLoading(true);

        // The remote call happens here; execution returns to the Unity caller until it completes.
        int loginResult = await remoteDataService.Login(login.username, login.password);

        switch (loginResult)
        {
            case 0:
                SaveUsername();
                vsbApplication.ToggleGuestLogin(false);
                LoginLoading(false);
                ClearLoginFields();

                // With no entrance chosen, the user stays on the start screen with the logged-in
                // panel. The exception is a set autoLoadProjectId, which jumps straight to
                // entrance 2.
                if (selectedEntrance == null)
                {
                    if(!string.IsNullOrEmpty(vsbApplication.autoLoadProjectId))
                    {
                        EnterVSB(2);
                    }

                    // Must run before the blanking below, because it copies login.username into
                    // the display.
                    ShowLoggedInSuccessfully(true);
                    isLoggedIn = true;
                    break;
                }

                // Uses the selected object's index in EntranceButtonSelections. For example, the
                // second object gives index 1, so EnterVSB enters CreateMySpace. An object missing
                // from the list enters nothing.
                for (int i = 0; i < EntranceButtonSelections.Count; i++)
                {
                    if (EntranceButtonSelections[i] == selectedEntrance)
                    {
                        EnterVSB(i);
                    }
                }
                break;
            case 1:
                ShowLoginError(true);
                LoginLoading(false);
                break;
            case 2:
                Debug.LogError("Login Failed");
                LoginLoading(false);
                break;
        }

        // Blanking here clears the credentials after every result, including codes that no case
        // matches.
        login.username = "";
        login.password = "";
    }

    /// <summary>
    /// Maps an entrance index to a start state: 0 goes to QuickStart, 1 to CreateMySpace, and 2 or
    /// any other value to SpecSelection. Each path calls LoadApplication before the state trigger.
    /// </summary>
    void EnterVSB(int entrance)
    {
        switch (entrance)
        {
            case 0:
                vsbApplication.LoadApplication();
                StateManager.Instance.EnterStateTrigger(VSBState.QuickStart);
                break;
            case 1:
                vsbApplication.LoadApplication();
                StateManager.Instance.EnterStateTrigger(VSBState.CreateMySpace);
                break;
            case 2:
                Debug.Log("Trying to load project");
                vsbApplication.LoadApplication();
                StateManager.Instance.EnterStateTrigger(VSBState.SpecSelection);
                break;
            default:
                vsbApplication.LoadApplication();
                StateManager.Instance.EnterStateTrigger(VSBState.SpecSelection);
                break;
        }
    }

    /// <summary>
    /// Signs in with the fixed guest account and, on success, always enters ExploreVsbNavigation,
    /// whatever entrance was selected.
    /// </summary>
    public async void OnLoginAsGuestButtonPressed()
    {
        ConnectivityChecker.Instance.CheckInternetConnection();

        if (!ConnectivityChecker.Instance.isConnected)
            return;

        // Passing the selected entrance back to SetLoginEntrance takes its "same selection"
        // branch, which hides it and clears selectedEntrance. This assumes isLoggedIn is false.
        if (selectedEntrance != null)
            SetLoginEntrance(selectedEntrance);

        uiQuickStartWindowController.ShowLogin();

        // Waits for the login panel to be active in the hierarchy before continuing. This means
        // the error clearing and the panel swap in LoginLoading act on the open login window.
        await new WaitUntil(() => loginPanel.activeInHierarchy);

        ClearAllErrors();
        LoginLoading(true);

        switch (await remoteDataService.Login(guestUsername, guestPassword))
        {
            case 0:
                Debug.Log("Successful Login");
                // Guest mode is switched on before LoadApplication, so the application loads
                // knowing it is a guest session.
                vsbApplication.ToggleGuestLogin(true);
                vsbApplication.LoadApplication();

                Debug.Log("Entering Explore VSB");
                AnalyticsManager.instance.recordEvent("Guest Login");
                StateManager.Instance.EnterStateTrigger(VSBState.ExploreVsbNavigation);
                LoginLoading(false);
                break;
            case 1:
                Debug.Log("Login Error");
                ShowLoginError(true);
                LoginLoading(false);
                break;
            case 2:
                Debug.LogError("Login Failed");
                LoginLoading(false);
                break;
        }
    }

    /// <summary>
    /// Passing false empties the text rather than hiding the label.
    /// </summary>
    public void ShowLoginError(bool enable)
    {
        loginErrorText.text = enable ? errorWrongEmailOrPass : "";
    }

    /// <summary>
    /// Hiding leaves the last shown name in the label, while showing always refreshes it.
    /// </summary>
    public void ShowLoggedInSuccessfully(bool show)
    {
        LoggedInPannel.SetActive(show);

        if(show)
        {
            LoggedInUsernameDisplay.text = login.username;
        }
    }

    #endregion

    /// <summary>
    /// Resets all five indexed fields and the two name fields. The forgot-password error text and
    /// colours are left as they are.
    /// </summary>
    public void ClearAllErrors()
    {
        loginErrorText.text = "";
        ClearErrors(0);
        ClearErrors(1);
        ClearErrors(2);
        ClearErrors(3);
        ClearErrors(4);

        firstNameField.GetComponent<UILoginRequiredField>().ClearError();
        lastNameField.GetComponent<UILoginRequiredField>().ClearError();
    }

    /// <summary>
    /// Field indices are 0 for username, 1 for password, 2 for email, 3 for new password and 4 for
    /// confirm password. Any other value does nothing.
    /// </summary>
    public void ClearErrors(int field)
    {
        switch(field)
        {
            case 0:
                usernameErrorText.text = "";
                usernameUnderline.color = neutralColour;
                usernameTitleText.color = neutralColour;
                break;
            case 1:
                passwordErrorText.text = "";
                passwordUnderline.color = neutralColour;
                passwordTitleText.color = neutralColour;
                break;
            case 2:
                emailErrorText.text = "";
                emailUnderline.color = neutralColour;
                emailTitleText.color = neutralColour;
                break;
            case 3:
                newPasswordErrorText.text = "";
                newPasswordUnderline.color = neutralColour;
                newPasswordTitleText.color = neutralColour;
                break;
            case 4:
                confirmPasswordErrorText.text = "";
                confirmPasswordUnderline.color = neutralColour;
                confirmPasswordTitleText.color = neutralColour;
                break;
        }
    }

    /// <summary>
    /// Highlights only the login username (0) or password (1) underline. A field already showing
    /// the invalid colour keeps it until ClearErrors resets it.
    /// </summary>
    public void SelectField(int field)
    {
        switch (field)
        {
            case 0:
                if(usernameUnderline.color != invalidColour)
                usernameUnderline.color = selectedColour;
                break;
            case 1:
                if(passwordUnderline.color != invalidColour)
                passwordUnderline.color = selectedColour;
                break;
        }

    }

    /// <summary>
    /// 0 login password, 1 new password, 2 confirm password. Each flips between Password and
    /// Standard, and ForceLabelUpdate redraws the text at once.
    /// </summary>
    public void OnShowPasswordToggle(int field)
    {
        switch (field)
        {
            case 0:
                passwordField.contentType = passwordField.contentType == TMP_InputField.ContentType.Password ? TMP_InputField.ContentType.Standard : TMP_InputField.ContentType.Password;
                passwordField.ForceLabelUpdate();
                break;
            case 1:
                newPasswordField.contentType = newPasswordField.contentType == TMP_InputField.ContentType.Password ? TMP_InputField.ContentType.Standard : TMP_InputField.ContentType.Password;
                newPasswordField.ForceLabelUpdate();
                break;
            case 2:
                confirmPasswordField.contentType = confirmPasswordField.contentType == TMP_InputField.ContentType.Password ? TMP_InputField.ContentType.Standard : TMP_InputField.ContentType.Password;
                confirmPasswordField.ForceLabelUpdate();
                break;
        }
    }

    #region SignUp

    #region UI

    /// <summary>
    /// Hides the login form, the entrance buttons and the registration step, and shows the sign-up
    /// form on its background.
    /// </summary>
    public void SetSignUpUI()
    {
        loginPanel.SetActive(false);
        buttonsPanel.SetActive(false);
        registrationBackgroundPanel.SetActive(false);
        loginAndSignUpBackgroundPanel.SetActive(true);
        signUpPanel.SetActive(true);
    }

    /// <summary>
    /// Async void: the format result is applied before the first await, but the remote existence
    /// check writes signUp.email later.
    /// </summary>
    public async void SetEmail(string email)
    {
        // Another address counts as unchecked until the remote check below answers for it.
        if (email != signUp.email)
            signUp.email = "";

        if(string.IsNullOrEmpty(email))
        {
            emailField.gameObject.GetComponent<UILoginRequiredField>().ShowError();
            return;
        }

        AnalyticsManager.instance.recordEvent("Step 1 - Email");

        //Check for email format
        if (email.IndexOf("@") <= 0 ||
           email.LastIndexOf(".") <= (email.IndexOf("@")+1) ||
           email.LastIndexOf(".") >= email.Length-1)
        {
            signUp.email = "";
            emailErrorText.text = errorInvalidEmail;
            emailUnderline.color = invalidColour;
            return;
        }

        ConnectivityChecker.Instance.CheckInternetConnection();

        if (!ConnectivityChecker.Instance.isConnected)
            return;

        // The address is kept only when DoesEmailExist returns true. A false result blanks it and
        // shows errorEmailExists.
        if (await remoteDataService.DoesEmailExist(email))
        {
            signUp.email = email;
        }
        else
        {
            signUp.email = "";
            emailErrorText.text = errorEmailExists;
            emailUnderline.color = invalidColour;
        }
    }

    /// <summary>
    /// Requires at least one digit, one letter (char.IsLetter, so any Unicode letter counts) and
    /// more than 8 characters. For example, "abcdefgh1" (9 characters) passes, and "abcdefghi"
    /// fails because it has no digit.
    /// </summary>
    public void SetNewPassword(string newPass)
    {
        if (string.IsNullOrEmpty(newPass))
        {
            newPasswordField.gameObject.GetComponent<UILoginRequiredField>().ShowError();
            signUp.password = "";
            return;
        }

        //Check for password letter and number
        if (newPass.Any(char.IsDigit) && newPass.Any(char.IsLetter) && newPass.Length > 8)
        {
            signUp.password = newPass;

            AnalyticsManager.instance.recordEvent("Step 1 - Password 1");
        }
        else
        {
            signUp.password = "";
            newPasswordErrorText.text = errorNewPassConditions;
            newPasswordUnderline.color = invalidColour;
        }
    }

    /// <summary>
    /// Compares against signUp.password, so SetNewPassword must run first. If the new password was
    /// rejected it is stored as "", and no non-empty confirmation can match it.
    /// </summary>
    public void SetConfirmPassword(string confirmPass)
    {
        if (string.IsNullOrEmpty(confirmPass))
        {
            confirmPasswordField.gameObject.GetComponent<UILoginRequiredField>().ShowError();
            signUp.confirmPassword = "";
            return;
        }

        //Check if confirmed password match the new password
        if (confirmPass.Equals(signUp.password))
        {
            signUp.confirmPassword = confirmPass;
            AnalyticsManager.instance.recordEvent("Step 1 - Password 1");
        }
        else
        {
            signUp.confirmPassword = "";
            confirmPasswordErrorText.text = errorNewPassMisMatch;
            confirmPasswordUnderline.color = invalidColour;
        }
    }

    /// <summary>
    /// An empty name is reported through the field's UILoginRequiredField rather than through a
    /// title or underline colour.
    /// </summary>
    public void SetFirstName(string firstName)
    {
        if(string.IsNullOrEmpty(firstName))
        {
            firstNameField.gameObject.GetComponent<UILoginRequiredField>().ShowError();
            signUp.firstName = "";
            return;
        }

        AnalyticsManager.instance.recordEvent("Step 1 - First Name");

        signUp.firstName = firstName;
    }

    public void SetLastName(string lastName)
    {
        if (string.IsNullOrEmpty(lastName))
        {
            lastNameField.gameObject.GetComponent<UILoginRequiredField>().ShowError();
            signUp.lastName = "";
            return;
        }

        AnalyticsManager.instance.recordEvent("Step 1 - Last Name");
        signUp.lastName = lastName;
    }

    /// <summary>
    /// Only the input widgets are emptied. The values already copied into signUp stay, and
    /// OnSignUpButton still reads signUp.email afterwards.
    /// </summary>
    void ClearSignUpFields()
    {
        //Clear all sign up fields
        firstNameField.text = "";
        lastNameField.text = "";
        emailField.text = "";
        newPasswordField.text = "";
        confirmPasswordField.text = "";
    }

    #endregion

    #region Back and OK Buttons

    public void OnSignUpContinueButton()
    {
        AnalyticsManager.instance.recordEvent("Sign Up - Step 2");

        // These setters write signUp from the fields, and blank it for empty or invalid input, so
        // nothing left over from an earlier attempt satisfies the check below.
        SetFirstName(firstNameField.text);
        SetLastName(lastNameField.text);
        // SetEmail is async and not awaited, so it runs only up to its remote check. signUp.email
        // keeps a result only for the same address, so another one is refused until checked.
        SetEmail(emailField.text);
        SetNewPassword(newPasswordField.text);
        SetConfirmPassword(confirmPasswordField.text);

        if (string.IsNullOrEmpty(signUp.firstName)
        || string.IsNullOrEmpty(signUp.lastName)
        || string.IsNullOrEmpty(signUp.email)
        || string.IsNullOrEmpty(signUp.password)
        || string.IsNullOrEmpty(signUp.confirmPassword))
            return;

        // Reached only when all five values survived validation. It moves to the registration step
        // and asks uiRegistrationManager to load the country and company-type lists.
        registrationBackgroundPanel.SetActive(true);
        loginAndSignUpBackgroundPanel.SetActive(false);
        uiRegistrationManager.GetAllCountries();
        uiRegistrationManager.GetCompanyTypes();
    }

    /// <summary>
    /// The country, state and city ids are stored as strings next to their display values, while
    /// the type id is stored as it is.
    /// </summary>
    public void SetCompanyInfo(string companyName, string address, string postcode, ListItem country, ListItem state, ListItem city, ListItem type)
    {
        signUp.companyName = companyName;
        signUp.address = address;
        signUp.postalZip = postcode;
        signUp.countryId = country.id.ToString();
        signUp.countryName = country.value;
        signUp.provinceId = state.id.ToString();
        signUp.provinceName = state.value;
        signUp.cityId = city.id.ToString();
        signUp.cityName = city.value;
        signUp.firmTypeId = type.id;
    }

    public void SetJobTitle(string title)
    {
        signUp.jobTitle = title;
    }

    /// <summary>
    /// Sends the accumulated signUp in one request, with the registration panel replaced by a
    /// loading panel while it waits.
    /// </summary>
    public async void OnSignUpButton()
    {
        ConnectivityChecker.Instance.CheckInternetConnection();

        if (!ConnectivityChecker.Instance.isConnected)
            return;

        registrationPanel.SetActive(false);
        signUpLoadingPanel.SetActive(true);

        var signUpSucceed = await remoteDataService.TrySignUp(signUp);

        // Both the registration and sign-up fields are cleared whatever the result, so after a
        // failure the user re-enters them on the restored registration panel.
        signUpLoadingPanel.SetActive(false);
        uiRegistrationManager.ClearFields();
        ClearSignUpFields();

        if (signUpSucceed)
        {
            signUpSuccessfulPanel.SetActive(true);
            // Reads signUp.email, which clearing the input fields above does not touch.
            signUpSuccessText.text = "We've sent a confirmation email to " + signUp.email + ". Make sure you click the link in the email to confirm your account and complete your sign up.";
        }
        else
        {
            registrationPanel.SetActive(true);
            registrationErrorText.text = errorSignUp;
        }
    }

    public void OnTermsAndConditionsButton()
    {
        Application.OpenURL(TERMS_CONDITIONS_URL);
    }
    #endregion

    private const string TERMS_CONDITIONS_URL = "https://www.vendor.example/terms-conditions/";

    #endregion

    #region Forgot Password

    /// <summary>
    /// Only opens the panel; the email is validated when it is entered or when reset is pressed.
    /// </summary>
    public void OnForgotPasswordButton()
    {
        forgotPasswordPanel.SetActive(true);
    }

    /// <summary>
    /// Uses the same format check as SetEmail, then the remote check. forgotPasswordEmail is stored
    /// only when DoesEmailExist returns false, and a true result shows errorEmailDoesntExist.
    /// </summary>
    public async void SetPasswordEmail(string email)
    {
        if (string.IsNullOrEmpty(email))
        {
            passwordEmailField.gameObject.GetComponent<UILoginRequiredField>().ShowError();
            return;
        }

        //Check for email format
        if(email.IndexOf("@") <= 0 || email.LastIndexOf(".") <= (email.IndexOf("@")+1) || email.LastIndexOf(".") >= email.Length-1)
        {
            forgotPasswordEmail = "";
            passwordEmailErrorText.text = errorInvalidEmail;
            passwordEmailTitleText.color = invalidColour;
            passwordEmailUnderline.color = invalidColour;
            return;
        }

        ConnectivityChecker.Instance.CheckInternetConnection();

        if (!ConnectivityChecker.Instance.isConnected)
            return;

        if(!await remoteDataService.DoesEmailExist(email))
        {
            forgotPasswordEmail = email;
            return;
        }

        forgotPasswordEmail = "";
        passwordEmailErrorText.text = errorEmailDoesntExist;
        passwordEmailTitleText.color = invalidColour;
        passwordEmailUnderline.color = invalidColour;
    }

    /// <summary>
    /// Re-validates the field text directly instead of relying on forgotPasswordEmail from
    /// SetPasswordEmail. This way a reset is never sent for a value that was not checked at this
    /// moment.
    /// </summary>
    public async void OnResetPasswordButton()
    {
        ConnectivityChecker.Instance.CheckInternetConnection();

        if (!ConnectivityChecker.Instance.isConnected)
            return;

        var user = passwordEmailField.text;
        ClearAllErrors();

        if(string.IsNullOrEmpty(user))
        {
            passwordEmailField.gameObject.GetComponent<UILoginRequiredField>().ShowError();
            return;
        }

        if (user.IndexOf("@") <= 0 || user.LastIndexOf(".") <= (user.IndexOf("@") + 1) || user.LastIndexOf(".") >= user.Length - 1)
        {
            forgotPasswordEmail = "";
            passwordEmailErrorText.text = errorInvalidEmail;
            passwordEmailTitleText.color = invalidColour;
            passwordEmailUnderline.color = invalidColour;
            return;
        }

        ConnectivityChecker.Instance.CheckInternetConnection();

        if (!ConnectivityChecker.Instance.isConnected)
            return;

        // Follows the same existence rule as SetPasswordEmail: the request is sent only when
        // DoesEmailExist returns false.
        if (!await remoteDataService.DoesEmailExist(user))
        {
            forgotPasswordEmail = user;
            var success = await remoteDataService.TryForgotPassword(forgotPasswordEmail);

            if (success)
            {
                saveEffects.SaveEffect(); // Create saved toast window
            }

            // The one-second pause runs whether or not the request succeeded, leaving time for the
            // toast before the panel closes and the back button appears.
            await new WaitForSeconds(1);

            // Go to reset password screen
            forgotPasswordPanel.SetActive(false);
            resetPasswordBackButton.SetActive(true);
            return;
        }

        forgotPasswordEmail = "";
        passwordEmailErrorText.text = errorEmailDoesntExist;
        passwordEmailTitleText.color = invalidColour;
        passwordEmailUnderline.color = invalidColour;
    }

    bool IsLoginPanelActive() 
    { 
        return loginPanel.activeInHierarchy; 
    }

    #endregion
}
