/// <summary>
/// Contract with a single yes-or-no authorization check on a server connection.
/// </summary>
public interface IAuthorizer
{
	bool TryAuthorize(ServerConnection credentials);
}
