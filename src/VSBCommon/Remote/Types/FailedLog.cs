namespace VSBCommon.Remote.Types
{
    /// <summary>
    /// A rule a drawing fails; its description is shown to the user.
    /// </summary>
    [System.Serializable]
    public class FailedLog
    {
        public FailedRule rule;

        [System.Serializable]
        public class FailedRule
        {
            public string description;
        }
    }
}
