/// <summary>
/// Decides whether the given server connection credentials are authorized, returning the answer as
/// a bool.
/// </summary>
public interface IAuthorizationChecker
{
    bool TryAuthorize(ServerConnection credentials);
}
