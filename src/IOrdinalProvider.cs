public interface IOrdinalProvider
{
    /// <summary>
    /// The schema version of the stored settings (CommonConfig, ServerSettings).
    /// </summary>
    int ActualSchemaVersion { get; }
}
