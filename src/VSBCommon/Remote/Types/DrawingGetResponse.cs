namespace VSBCommon.Remote.Types
{
    /// <summary>
    /// The answer to a drawing get, create or patch: the drawing as the only entry of its array.
    /// </summary>
    [System.Serializable]
    public class DrawingGetResponse : AbstractResponse
    {
        public DrawingPayload payload;

        [System.Serializable]
        public class DrawingPayload
        {
            public DrawingContainer spec;

            [System.Serializable]
            public class DrawingContainer
            {
                public SpecResult.SpecDrawing[] drawing;
            }
        }
    }
}
