using System;
using Newtonsoft.Json.Linq;

namespace DORRATEC.NetworkService {
    /// <summary>
    /// Filters the backend hands back (for example what a drawing misses), ready to be sent again:
    /// each item of "and" is one filter object of the search language.
    /// </summary>
    [Serializable]
    public class SearchFilters {
        public JObject[] and;
    }
}
