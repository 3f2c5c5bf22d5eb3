/*
 * Settings panel that loads saved preferences into its controls at startup and writes each change
 * back to PlayerPrefs. Start builds the resolution dropdown from resolutionList, marks the
 * recommended entry, calls CheckPlayerPrefs and then hides its parent. CheckPlayerPrefs only sets
 * toggle and dropdown values. The handlers apply a setting, store it in a static flag or the
 * localization manager, and save it under the keys CheckPlayerPrefs reads. Booleans are stored as
 * 1 or 0.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using TMPro;

public class UISettingsManager : MonoBehaviour
{
    #region General
    public GameObject graphicsTab;

    #region Remote Control
    [Header("Remote Control")]
    public Toggle remoteShowToggle;
    public Toggle remoteHideToggle;

    public GameObject remoteControlPanel;
    /// <summary>
    /// Static so other scripts can read it without a reference, and on by default until the handler
    /// runs.
    /// </summary>
    public static bool isRemoteOn = true;
    #endregion

    #region Units
    [Header("Unit")]
    public Toggle metricToggle;
    public Toggle imperialToggle;

    /// <summary>
    /// Static unit flag read by other scripts, metric by default.
    /// </summary>
    public static bool isMetric = true;
    #endregion

    #region Language
    [Header("Language")]
    public Toggle englishToggle;
    public Toggle frenchToggle;
    #endregion

    #region Tutorial
    [Header("Tutorial")]
    public Toggle tutorialShowToggle;
    public Button startTutorialButton;

    public UITooltipController startTutorialButtonTooltip;

    /// <summary>
    /// Static flag for showing the tutorial at startup, on by default.
    /// </summary>
    public static bool isTutorialStartupOn = true;
    #endregion
    #endregion
    #region Graphics
    #region Display
    [Header("Display Mode")]
    public Toggle fullscreenToggle;
    public Toggle windowedToggle;
    /// <summary>
    /// Read by both resolution handlers as the full-screen argument to Screen.SetResolution.
    /// </summary>
    public static bool isFullscreen = true;
    #endregion

    #region Resolution
    [Header("Resolution")]
    public TMP_Dropdown resolutionDropdown;
    /// <summary>
    /// The dropdown value and the saved RESOLUTION_INDEX are indexes into this list, so the
    /// dropdown options follow its order.
    /// </summary>
    public List<Vector2Int> resolutionList;
    /// <summary>
    /// Index into resolutionList that is labelled Recommended and used when no valid saved index
    /// exists.
    /// </summary>
    public int recommendedResolutionIndex;
    #endregion
    #endregion
    #region Misc
    public TMP_Text versionNumberText;
    #endregion


    private void Start()
    {
        // Options are rebuilt here, so any options set in the editor are replaced.
        resolutionDropdown.ClearOptions();

        List<TMP_Dropdown.OptionData> options = new List<TMP_Dropdown.OptionData>();

        for (int i = 0; i < resolutionList.Count; i++)
        {
            string option = string.Format("{0} x {1}", resolutionList[i].x, resolutionList[i].y);
            if (i == recommendedResolutionIndex)
            {
                option += " (Recommended)";
            }
            TMP_Dropdown.OptionData optionData = new TMP_Dropdown.OptionData(option);
            options.Add(optionData);

        }

        resolutionDropdown.AddOptions(options);

        // Prefs are applied after the options exist, because the saved dropdown value indexes
        // them.
        CheckPlayerPrefs();
        // The parent is hidden rather than this object, so OnEnable runs again each time the
        // parent is shown.
        transform.parent.gameObject.SetActive(false);
    }
    void OnEnable()
    {
        // The tutorial cannot start in the init, login, sign-up, spec selection, settings or VR
        // states, and the tooltip gives the reason.
        bool canStartTutorial =
            !StateManager.Instance.isCurrentState(VSBState.Init) &&
            !StateManager.Instance.isCurrentState(VSBState.Login) &&
            !StateManager.Instance.isCurrentState(VSBState.LoginTab) &&
            !StateManager.Instance.isCurrentState(VSBState.SignUpTab) &&
            !StateManager.Instance.isCurrentState(VSBState.SpecSelectionMain) &&
            !StateManager.Instance.isCurrentState(VSBState.SpecSelection) &&
            !StateManager.Instance.isCurrentState(VSBState.UserSettingsMenu) &&
            !StateManager.Instance.isCurrentState(VSBState.VRView);

        startTutorialButton.interactable = canStartTutorial;

        startTutorialButtonTooltip.tooltipText = canStartTutorial ? "Start Tutorial" : "You must load a spec before you start the tutorial";
    }
    public void UpdateVersionNumberText()
    {
        versionNumberText.text = DORRATEC.NetworkService.ApiConfig.VERSION;
    }

    public void OnToggleRemoteControl(bool enable)
    {
        Debug.Log(enable);
        isRemoteOn = enable;
        remoteControlPanel.SetActive(enable);
        // Alpha is set together with the active state, to 1 when shown and 0 when hidden.
        remoteControlPanel.GetComponent<CanvasGroup>().alpha = enable ? 1 : 0;
        // Stored as 1 or 0, matching the == 1 checks in CheckPlayerPrefs.
        PlayerPrefs.SetInt("REMOTE_ON", System.Convert.ToInt32(enable));
        PlayerPrefs.Save();
    }

    public void OnToggleMetricSystem(bool enable)
    {
        Debug.Log(enable);
        isMetric = enable;
        PlayerPrefs.SetInt("METRIC_ON", System.Convert.ToInt32(enable));
        PlayerPrefs.Save();

        // In the 2D room editor the UI is reset at once so it follows the new unit flag.
        if (StateManager.Instance.isCurrentState(VSBState.RoomEdit2D))
        {
            DORRATEC.UIRoomEditor.instance.ResetUI();
        }
    }
    /// <summary>
    /// Editor context menu entries that switch language without using the toggles.
    /// </summary>
    [ContextMenu("English")]
    public void SetEnglish()
    {
        OnToggleEnglishLanguage(true);
    }
    [ContextMenu("French")]
    public void SetFrench()
    {
        OnToggleEnglishLanguage(false);
    }


    /// <summary>
    /// Changes the language to either English or French
    /// </summary>
    /// <param name="enable">If true, Language set to English, else set to French</param>
    public void OnToggleEnglishLanguage(bool enable)
    {
        string languageSetting;
        if (enable)
        {
            languageSetting = "English";
        }
        else
        {
            languageSetting = "French";
        }

        LocalizationManager.CurrentLanguage = languageSetting;
        print("Changing Language to " + languageSetting);

        // Ten random terms are logged to show translations in the new language.
        for (int i = 0; i < 10; i++)
        {
            PrintRandomTerm();
        }

        print(LocalizationManager.CurrentLanguage);
        PlayerPrefs.SetString("LANGUAGE", languageSetting);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Prints random term for languages
    /// </summary>
    public void PrintRandomTerm()
    {
        List<string> keys = LocalizationManager.GetTermsList();
        // The integer Random.Range excludes its upper bound, so the index lies between 0 and
        // keys.Count - 1.
        int randomIndex = Random.Range(0, keys.Count);
        string translatedText = LocalizationManager.GetTranslation(keys[randomIndex], overrideLanguage: LocalizationManager.CurrentLanguage);
        print("Random Term from List :" + keys[randomIndex] + " [Translation is " + translatedText + "]");
    }

    public void OnToggleTutorialOnStartup(bool enable)
    {
        Debug.Log(enable);
        isTutorialStartupOn = enable;
        PlayerPrefs.SetInt("TUTORIAL_ON", System.Convert.ToInt32(enable));
        PlayerPrefs.Save();
    }

    public void OnToggleFullscreen(bool enable)
    {
        isFullscreen = enable;
        // Switching mode keeps the saved resolution and only changes exclusive full screen or
        // windowed.
        Screen.fullScreenMode = enable ? FullScreenMode.ExclusiveFullScreen : FullScreenMode.Windowed;

        // With no saved index, this returns 0, so resolutionList must not be empty. A saved index
        // beyond the list falls back to the recommended one, as in CheckPlayerPrefs.
        int index = PlayerPrefs.GetInt("RESOLUTION_INDEX");
        if (index >= resolutionList.Count)
        {
            index = recommendedResolutionIndex;
        }

        Screen.SetResolution(resolutionList[index].x, resolutionList[index].y, isFullscreen);

        PlayerPrefs.SetInt("FULLSCREEN_ON", System.Convert.ToInt32(enable));
        PlayerPrefs.Save();
    }

    public void OnSelectScreenResolution(int index)
    {
        // The index comes from the dropdown, whose options follow the order of resolutionList.
        Screen.SetResolution(resolutionList[index].x, resolutionList[index].y, isFullscreen);
        PlayerPrefs.SetInt("RESOLUTION_INDEX", index);
        PlayerPrefs.Save();
    }

    public void OnStartTutorialButton()
    {
        TutorialManager.Instance.StartTutorial();
    }

    public void OnVSBLinkButton()
    {
        // With no configured footer link, a default home page is opened instead.
        if (string.IsNullOrEmpty(DORRATEC.WhiteLabelConfig.FooterHomeLink))
        {
            Application.OpenURL("https://product-home.example/");
        }
        else
        {
            Application.OpenURL(DORRATEC.WhiteLabelConfig.FooterHomeLink);
        }
    }

    /// <summary>
    /// Only keys that exist are applied, so on a first run the remote, unit, tutorial and display
    /// toggles keep their editor values, while language and resolution pick defaults.
    /// </summary>
    void CheckPlayerPrefs()
    {
        if (PlayerPrefs.HasKey("REMOTE_ON"))
        {
            bool isRemoteShow = (PlayerPrefs.GetInt("REMOTE_ON") == 1);
            if (isRemoteShow)
            {
                remoteShowToggle.isOn = true;
            }
            else
            {
                remoteHideToggle.isOn = true;
            }
        }

        if (PlayerPrefs.HasKey("METRIC_ON"))
        {
            // This local hides the static isMetric, which changes only when OnToggleMetricSystem
            // runs.
            bool isMetric = (PlayerPrefs.GetInt("METRIC_ON") == 1);

            if (isMetric)
            {
                metricToggle.isOn = true;
            }
            else
            {
                imperialToggle.isOn = true;
            }
        }

        if (PlayerPrefs.HasKey("LANGUAGE"))
        {
            switch(PlayerPrefs.GetString("LANGUAGE"))
            {
                case "English":
                    englishToggle.isOn = true;
                    break;
                case "French":
                    frenchToggle.isOn = true;
                    break;
            }
        }
        else//since playerprefs for language is not set yet it means this is the first time user is using the app
        {
            // On a first run the system language decides, and any language other than French gives
            // English.
            switch (Application.systemLanguage)
            {
                case SystemLanguage.English: //Default to english language
                    englishToggle.isOn = true;
                    break;
                case SystemLanguage.French:
                    frenchToggle.isOn = true;
                    break;
                default:
                    englishToggle.isOn = true;
                    break;
            }
        }

        if (PlayerPrefs.HasKey("TUTORIAL_ON"))
        {
            bool isTutorialShow = (PlayerPrefs.GetInt("TUTORIAL_ON") == 1);
            if (isTutorialShow)
            {
                tutorialShowToggle.isOn = true;
            }
            else
            {
                tutorialShowToggle.isOn = false;
            }
        }

        if (PlayerPrefs.HasKey("FULLSCREEN_ON"))
        {
            bool isFullscreenOn = (PlayerPrefs.GetInt("FULLSCREEN_ON") == 1);
            if (isFullscreenOn)
            {
                fullscreenToggle.isOn = true;
            }
            else
            {
                windowedToggle.isOn = true;
            }
        }

        if (PlayerPrefs.HasKey("RESOLUTION_INDEX"))
        {
            int index = PlayerPrefs.GetInt("RESOLUTION_INDEX");

            // A saved index past the list, such as 5 with four resolutions, falls back to the
            // recommended one.
            if (index < resolutionList.Count)
            {
                resolutionDropdown.value = index;
            }
            else
            {
                resolutionDropdown.value = recommendedResolutionIndex;
            }

        }
        else
        {
            resolutionDropdown.value = recommendedResolutionIndex;
        }
    }
}
