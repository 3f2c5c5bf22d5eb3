namespace VSBCommon.Remote.Types
{
    /// <summary>
    /// The white-label config the backend serves for a site (payload.auth of the config call).
    /// </summary>
    [System.Serializable]
    public class ConfigResult : WhiteLabel
    {
    }
}
