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
	/// <summary>
	/// The stack size, in bytes, that the program's own threads are started with (AppHelpers.ThreadStackSize); 0 takes the default.
	/// </summary>
	int ThreadStackSize { get; }
}
