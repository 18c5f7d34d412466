/// <summary>
/// Tries to authorize one set of connection settings and reports the outcome as a bool.
/// </summary>
public interface IAuthorizationChecker
{
    bool TryAuthorize(ConnectionSettings credentials);
}
