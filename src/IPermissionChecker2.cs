/// <summary>
/// Declares boolean checks for an access request and for a role access request.
/// </summary>
public interface IPermissionChecker2
{
	bool CheckPermission( AccessRequest request );
	bool CheckRoleAccess( RoleAccessRequest request );
}
