/*
 * String constants naming server commands. Each value is its field name without the Command
 * suffix, except ConfigStorageServerCommand, whose value keeps an underscore.
 */
#region

#endregion

public static class ServerCommandNames
{
    public const string ReservingCommand = "Reserving";
    public const string ApplyConfigsCommand = "ApplyConfigs";
    public const string AutoUpdateCommand = "AutoUpdate";
    public const string ArchiveActionsCommand = "ArchiveActions";
    public const string ArchiveServerSelectsCommand = "ArchiveServerSelects";
    public const string LicenseInstallCommand = "LicenseInstall";
    public const string ServerUpdateCommand = "ServerUpdate";
    /// <summary>
    /// Callers must match this exact text, underscore included; renaming the field does not change
    /// the value.
    /// </summary>
    public const string ConfigStorageServerCommand = "ConfigStorage_Server";
}
