/// <summary>
/// Holds eight string constants that name services, so code can refer to these constants instead of
/// repeating the literal names.
/// </summary>
public static class ServiceNames
{
    public const string Reserving = "Reserving";
    public const string ApplyConfigs = "ApplyConfigs";
    public const string AutoUpdate = "AutoUpdate";
    public const string ArchiveActions = "ArchiveActions";
    public const string ArchiveServerSelects = "ArchiveServerSelects";
    public const string LicenseInstall = "LicenseInstall";
    public const string ServerUpdate = "ServerUpdate";
    public const string ConfigStorageServer = "ConfigStorage_Server";
}
