using DORRATEC.NetworkService;
using Newtonsoft.Json;
using UnityEngine;
using VSBCommon.Remote;
using VSBCommon.Remote.Types;

namespace DORRATEC
{
    /// <summary>
    /// The application the host starts: it loads the white-label config and its palette, then
    /// leaves Init for Login. It also holds the session: guest or member, and the spec to open.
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
            ConfigResult config = request.GetConfigAsync(ApiConfig.API_AUTH_CONFIG, RequestQueries.AuthConfigURLRequestBody(whiteLabelUrl));
            ColorPaletteResult defaultPalette = JsonConvert.DeserializeObject<ColorPaletteResult>(Resources.Load<TextAsset>("DefaultPalette").text);

            WhiteLabelConfig.PopulateColorPalette(config, defaultPalette);
            StateManager.Instance.EnterStateTrigger(VSBState.Login);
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
