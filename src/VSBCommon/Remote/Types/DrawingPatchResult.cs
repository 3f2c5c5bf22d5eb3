namespace VSBCommon.Remote.Types
{
    /// <summary>
    /// The body of a drawing update (SpecResult.SpecDrawing.drawingPatchResult builds it).
    /// </summary>
    [System.Serializable]
    public class DrawingPatchResult
    {
        public int id;
        public string name;
        public CreatorData createdBy;
        public CreatorData doneBy;
        public string modifiedDate;
        public ProductResult[] products;
        public bool useAccessibilityStandard;
    }
}
