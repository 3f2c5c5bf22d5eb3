namespace VSBCommon.Remote.Types
{
    /// <summary>
    /// The contact printed in a spec booklet.
    /// </summary>
    [System.Serializable]
    public class ContactInfo
    {
        public long id;
        public string type;
        public string name;
        public string phone;
        public string email;
        public string fileId;
    }
}
