/*
 * Reads the config call's reply, whose white-label settings sit in payload.auth.
 */
namespace VSBCommon.Remote.Types
{
    [System.Serializable]
    public class ConfigResponse : AbstractResponse
    {
        public ConfigPayload payload;

        [System.Serializable]
        public class ConfigPayload
        {
            public ConfigResult auth;
        }
    }
}
