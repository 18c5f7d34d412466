/// <summary>
/// Gives the product version as major and minor numbers and as a string.
/// </summary>
public interface IProductVersion
{
    int GetMajorVersion();
    int GetMinorVersion();
    string GetVersionString();
}
