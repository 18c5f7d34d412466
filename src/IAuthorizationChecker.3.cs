/// <summary>
/// A single call that reports whether the given credentials are authorized.
/// </summary>
public interface IAuthorizationChecker
{
    bool TryAuthorize(Credentials credentials);
}
