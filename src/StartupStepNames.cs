/// <summary>
/// Startup step keys; the values are compared as plain strings, so changing one breaks any stored
/// or remote match on the old text.
/// </summary>
public static class StartupStepNames
{
    public const string Reserving = "Reserving";
    public const string ApplyConfigs = "ApplyConfigs";
    public const string AutoUpdate = "AutoUpdate";
    public const string ArchiveActions = "ArchiveActions";
    public const string ArchiveServerSelects = "ArchiveServerSelects";
    public const string LicenseInstall = "LicenseInstall";
    public const string ServerUpdate = "ServerUpdate";
    /// <summary>
    /// Unlike the other keys, this value contains an underscore and differs from the constant's
    /// name.
    /// </summary>
    public const string ConfigStorageServer = "ConfigStorage_Server";
}
