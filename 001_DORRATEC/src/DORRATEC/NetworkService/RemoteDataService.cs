using UnityEngine;

namespace DORRATEC.NetworkService
{
    /// <summary>
    /// The program's one door to the web API: it keeps the session and answers the screens through
    /// the service classes.
    /// </summary>
    public class RemoteDataService : MonoBehaviour
    {
        public static RemoteDataService Instance;

        private void Awake()
        {
            Instance = this;
        }
    }
}
