/// <summary>
/// Contract that decides from connection credentials whether a server connection is authorized.
/// </summary>
public interface IAuthorizer
{
	bool TryAuthorize(ServerConnection credentials);
}
