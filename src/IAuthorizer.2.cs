/// <summary>
/// Try-style check of AuthCredentials that reports its outcome as a bool.
/// </summary>
public interface IAuthorizer
{
    bool TryAuthorize(AuthCredentials credentials);
}
