namespace VSBCommon.Remote.Types
{
    /// <summary>
    /// The answer to a login: the session token and the user it belongs to.
    /// </summary>
    [System.Serializable]
    public class LoginResponse : AbstractResponse
    {
        public LoginPayload payload;

        [System.Serializable]
        public class LoginPayload
        {
            public AuthInfo auth;

            [System.Serializable]
            public class AuthInfo
            {
                public string token;
                public UserResult user;
            }
        }
    }
}
