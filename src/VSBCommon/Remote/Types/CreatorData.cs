namespace VSBCommon.Remote.Types
{
    /// <summary>
    /// Who created, did or modified a record; kept and sent back as it came.
    /// </summary>
    [System.Serializable]
    public class CreatorData
    {
        public long id;
        public string name;
    }
}
