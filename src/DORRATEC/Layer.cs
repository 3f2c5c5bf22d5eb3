namespace DORRATEC
{
    /// <summary>
    /// The scene's layers by index: Default, and TransferMesh, the layer of a surface that is
    /// hidden.
    /// </summary>
    public enum Layer
    {
        Default = 0,
        TransferMesh = 9
    }
}
