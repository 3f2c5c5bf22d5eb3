using DORRATEC.NetworkService;

namespace VSBCommon.Remote.Types
{
    /// <summary>
    /// One part a drawing misses, given as the search filters that find products to fill it.
    /// </summary>
    [System.Serializable]
    public class MissingResponse
    {
        public SearchFilters filters;
    }
}
