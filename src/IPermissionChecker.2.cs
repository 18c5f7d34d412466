/// <summary>
/// Two permission checks, each taking an integer id and a source string.
/// </summary>
public interface IPermissionChecker
{
    bool HasPermission(int id, string src);
    bool IsPermitted(int id, string src);
}
