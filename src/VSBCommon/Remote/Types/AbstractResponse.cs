namespace VSBCommon.Remote.Types
{
    /// <summary>
    /// Base of the API's replies; each reply type adds its own payload.
    /// </summary>
    [System.Serializable]
    public abstract class AbstractResponse
    {
    }
}
