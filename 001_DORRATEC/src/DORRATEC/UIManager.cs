using UnityEngine;
using DORRATEC.NetworkService;

namespace DORRATEC
{
    /// <summary>
    /// The scene's entry to the screens and services that many UI classes share.
    /// </summary>
    public class UIManager : MonoBehaviour
    {
        public static UIManager Instance;

        public RemoteDataService remoteDataService;
        public UIProductCatalogManager uiProductCatalogManager;
        public UIWarningWindow warningPopUp;

        private void Awake()
        {
            Instance = this;
        }
    }
}
