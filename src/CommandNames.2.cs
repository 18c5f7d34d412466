/// <summary>
/// Holds fixed command name strings; being const, each value is copied into calling assemblies at
/// compile time, so changing one means rebuilding the callers that use it.
/// </summary>
public static class CommandNames
{
    public const string ReservingCommand = "Reserving";
    public const string ApplyConfigsCommand = "ApplyConfigs";
    public const string AutoUpdateCommand = "AutoUpdate";
    public const string ArchiveActionsCommand = "ArchiveActions";
    public const string ArchiveServerSelectsCommand = "ArchiveServerSelects";
    public const string LicenseInstallCommand = "LicenseInstall";
    public const string ServerUpdateCommand = "ServerUpdate";
    public const string ConfigStorageServerCommand = "ConfigStorage_Server";
}
