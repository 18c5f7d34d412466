/// <summary>
/// Gives the version both as a string and as a System.Version.
/// </summary>
public interface IVersionProvider
{
    string GetVersionString();
    System.Version GetVersion();
}
