namespace DORRATEC.NetworkService {
    /// <summary>
    /// The data environments the asset pipeline works against; each has its own database schema.
    /// </summary>
    public enum ENVIRONMENT {
        DataQA,
        staging,
        uat
    }
}
