/// <summary>
/// String constants for module names. Each value equals its field name; for example,
/// ConfigStorage_Server holds "ConfigStorage_Server", so the string can be compared without a
/// literal.
/// </summary>
public static class ModuleNames
{
    public const string Reserving = "Reserving";
    public const string ApplyConfigs = "ApplyConfigs";
    public const string AutoUpdate = "AutoUpdate";
    public const string ArchiveActions = "ArchiveActions";
    public const string ArchiveServerSelects = "ArchiveServerSelects";
    public const string LicenseInstall = "LicenseInstall";
    public const string ServerUpdate = "ServerUpdate";
    public const string ConfigStorage_Server = "ConfigStorage_Server";
}
