/// <summary>
/// Shared string names for server operations. Each value is its constant name minus the Operation
/// suffix, except ConfigStorageServerOperation, whose value adds an underscore as
/// ConfigStorage_Server.
/// </summary>
public static class ServerOperationNames
{
    public const string ReservingOperation = "Reserving";
    public const string ApplyConfigsOperation = "ApplyConfigs";
    public const string AutoUpdateOperation = "AutoUpdate";
    public const string ArchiveActionsOperation = "ArchiveActions";
    public const string ArchiveServerSelectsOperation = "ArchiveServerSelects";
    public const string LicenseInstallOperation = "LicenseInstall";
    public const string ServerUpdateOperation = "ServerUpdate";
    public const string ConfigStorageServerOperation = "ConfigStorage_Server";
}
