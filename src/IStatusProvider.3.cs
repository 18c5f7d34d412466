/// <summary>
/// Gives a status report and a name-list provider for version info.
/// </summary>
public interface IStatusProvider

{
    IStatusReport GetStatusReport();
    INameListProvider GetVersionInfo();
}
