/// <summary>
/// Read-only details of one user.
/// </summary>
public interface IUserInfo
{
	int UserId { get; }
	string GetDisplayName();
	string LoginName { get; }
	string Email { get; }
	string Phone { get; }
	string Comment { get; }
	int ThreadStackSize { get; }
}
