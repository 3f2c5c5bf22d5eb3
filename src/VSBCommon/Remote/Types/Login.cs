namespace VSBCommon.Remote.Types
{
    /// <summary>
    /// The credentials the login form gathers.
    /// </summary>
    [System.Serializable]
    public class Login
    {
        public string username;
        public string password;
    }
}
