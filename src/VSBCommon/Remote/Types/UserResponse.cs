/*
 * The answer to the user call: the logged in account sits under payload.user.
 */
namespace VSBCommon.Remote.Types
{
    [System.Serializable]
    public class UserResponse : AbstractResponse
    {
        public UserPayload payload;

        [System.Serializable]
        public class UserPayload
        {
            public UserResult user;
        }
    }
}
