/*
 * The answer to a drawing check: payload.spec holds what the drawing misses and the rules it
 * fails.
 */
namespace VSBCommon.Remote.Types
{
    [System.Serializable]
    public class DrawingValidateResponse : AbstractResponse
    {
        public DrawingValidatePayload payload;

        [System.Serializable]
        public class DrawingValidatePayload
        {
            public DrawingSpecValidateResponse spec;
        }
    }
}
