/// <summary>
/// Holds fixed string names for actions such as reserving, applying configs, auto-update, archiving
/// and license install, so every caller uses the same spelling.
/// </summary>
public static class ActionNames
{
    public const string ReservingAction = "Reserving";
    public const string ApplyConfigsAction = "ApplyConfigs";
    public const string AutoUpdateAction = "AutoUpdate";
    public const string ArchiveActionsAction = "ArchiveActions";
    public const string ArchiveServerSelectsAction = "ArchiveServerSelects";
    public const string LicenseInstallAction = "LicenseInstall";
}
