namespace VSBCommon.Remote.Types
{
    /// <summary>
    /// What a drawing misses (each entry with the filters that find what fits) and the rules it
    /// fails. An empty missing array means the drawing is complete.
    /// </summary>
    [System.Serializable]
    public class DrawingSpecValidateResponse
    {
        public MissingResponse[] missing;
        public FailedLog[] failed;

        public FailedLog[] GetFailedLog()
        {
            return failed;
        }
    }
}
