namespace VSBCommon.Remote.Types
{
    /// <summary>
    /// What the sign up form gathers; the location ids are kept as strings, as the form holds them.
    /// </summary>
    [System.Serializable]
    public class SignUp
    {
        public string firstName;
        public string lastName;
        public string email;
        public string password;
        public string confirmPassword;
        public string companyName;
        public string address;
        public string postalZip;
        public string jobTitle;
        public string countryId;
        public string countryName;
        public string provinceId;
        public string provinceName;
        public string cityId;
        public string cityName;
        public long firmTypeId;
    }
}
