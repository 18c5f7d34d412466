/// <summary>
/// Checks whether a user, given by numeric id, has a named permission or role.
/// </summary>
public interface IPermissionChecker
{
    bool HasPermission(int userId, string permission);
    bool HasRole(int userId, string role);
}
