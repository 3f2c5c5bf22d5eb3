using System.Collections;
using System.Linq;
using DORRATEC.NetworkService;
using Newtonsoft.Json;
using UnityEngine;
using VSBCommon.Remote;
using VSBCommon.Remote.Types;

namespace DORRATEC
{
    /// <summary>
    /// The application the host starts: it loads the white-label config and its palette, then
    /// leaves Init for Login, where a reset link that started it opens the reset screen. It also
    /// holds the session: guest or member, and the spec to open.
    /// </summary>
    public class VsbApplication : MonoBehaviour
    {
        public static VsbApplication Instance;
        public static bool IsGuest;

        /// <summary>
        /// The site whose white-label config is asked for; an unknown or empty one gets the default
        /// config.
        /// </summary>
        public string whiteLabelUrl;
        public string specId;
        public string autoLoadProjectId;
        public UIResetPassword uiResetPassword;

        private void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// The config call blocks; without an answer the theme is null and every colour comes from
        /// the default palette shipped in Resources.
        /// </summary>
        private void Start()
        {
            ConfigRequest request = new ConfigRequest(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
            ConfigResult config = request.GetConfig(ApiConfig.API_AUTH_CONFIG, RequestQueries.AuthConfigURLRequestBody(whiteLabelUrl));
            ColorPaletteResult defaultPalette = JsonConvert.DeserializeObject<ColorPaletteResult>(Resources.Load<TextAsset>("DefaultPalette").text);

            WhiteLabelConfig.PopulateColorPalette(config, defaultPalette);
            StateManager.Instance.EnterStateTrigger(VSBState.Login);

            // Started from a reset link: its query holds the key, ...?key=<key>.
            string resetKey = Application.absoluteURL.Split('?', '&').FirstOrDefault(part => part.StartsWith("key="))?.Substring(4);
            if (!string.IsNullOrEmpty(resetKey)) StartCoroutine(OpenResetPassword(resetKey));
        }

        /// <summary>
        /// Opens the reset screen once the Login state is entered, so that the login layout it
        /// hides is not shown again over it.
        /// </summary>
        IEnumerator OpenResetPassword(string key)
        {
            yield return new WaitUntil(() => StateManager.Instance.isCurrentState(VSBState.Login));
            uiResetPassword.gameObject.SetActive(true);
            uiResetPassword.resetPasswordPanel.SetActive(true);
            uiResetPassword.StartResetPassword(key);
        }

        public void ToggleGuestLogin(bool isGuest)
        {
            IsGuest = isGuest;
        }

        /// <summary>
        /// Starts the session of the user just logged in, before its first screen is entered.
        /// </summary>
        public void LoadApplication()
        {
            AnalyticsManager.instance.recordEvent(IsGuest ? "Guest session started" : "Member session started");
        }
    }
}
