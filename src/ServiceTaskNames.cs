/// <summary>
/// Service task names, each value spelled the same as its field. Being const, the values are copied
/// into calling assemblies at compile time, so changing one requires those assemblies to be
/// rebuilt.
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
    public const string ConfigStorage_Server = "ConfigStorage_Server";
}
