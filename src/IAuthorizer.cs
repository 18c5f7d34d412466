/// <summary>
/// Authorization is a plain yes or no; no failure reason is returned.
/// </summary>
public interface IAuthorizer
{
    /// <summary>
    /// Попытка авторизации
    /// </summary>
    /// <param name="credentials">Данные пользователя</param>
    /// <returns>true - если авторизацию прошли данные пользователя</returns>
    bool TryAuthorize(ICredentials credentials);
}
