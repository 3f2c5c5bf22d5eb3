namespace VSBCommon.Remote.Types
{
    /// <summary>
    /// One entry of a lookup list (country, state, city, firm type, building class or type).
    /// </summary>
    [System.Serializable]
    public class ListItem
    {
        public long id;
        public string value;
    }
}
