namespace VSBCommon.Remote.Types
{
    /// <summary>
    /// The account of the logged in user, as login and the user call answer it.
    /// </summary>
    [System.Serializable]
    public class UserResult
    {
        public string givenName;
        public string familyName;
        public string email;
        public string imageId;
    }
}
