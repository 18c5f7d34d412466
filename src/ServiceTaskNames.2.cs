/// <summary>
/// Gathers string constants that name service tasks. Each value equals its member name except
/// ConfigStorageServer, whose value is ConfigStorage_Server.
/// </summary>
public static class ServiceTaskNames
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
