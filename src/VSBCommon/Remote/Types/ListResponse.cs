/*
 * The answer to a lookup list call, with entries under payload.list.listItems; the firm type list
 * uses FirmTypeResponse instead.
 */
namespace VSBCommon.Remote.Types
{
    [System.Serializable]
    public class ListResponse : AbstractResponse
    {
        public ListPayload payload;

        [System.Serializable]
        public class ListPayload
        {
            public ListContainer list;

            [System.Serializable]
            public class ListContainer
            {
                public ListItem[] listItems;
            }
        }
    }
}
