namespace DORRATEC
{
    /// <summary>
    /// What the drawing placer does: nothing, or move one drawing with the cursor until a click
    /// places it. The drawing cards read it as DrawingPlacer.PlacementMode.
    /// </summary>
    public enum PlacementMode
    {
        None,
        Single
    }
}
