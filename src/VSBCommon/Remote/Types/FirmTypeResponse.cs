namespace VSBCommon.Remote.Types
{
    /// <summary>
    /// The firm type list, whose entries sit under firmTypes instead of listItems.
    /// </summary>
    [System.Serializable]
    public class FirmTypeResponse : AbstractResponse
    {
        public FirmTypePayload payload;

        [System.Serializable]
        public class FirmTypePayload
        {
            public FirmTypeContainer list;

            [System.Serializable]
            public class FirmTypeContainer
            {
                public ListItem[] firmTypes;
            }
        }
    }
}
