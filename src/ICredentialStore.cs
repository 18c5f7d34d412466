/// <summary>
/// Сервис хранения паролей пользователей
/// </summary>
public interface ICredentialStore
{
    /// <summary>
    /// Добавить или обновить новый пароль, обновлять пароли полученные на клиента не будет, только те, которые пришли сразу с сервера
    /// </summary>
    /// <param name="user">Имя пользователя</param>
    /// <param name="password">Пароль пользователя</param>
    void SetCredential(string user, string password);

    /// <summary>
    /// Проверяет, есть ли пароль для этого пользователя
    /// </summary>
    /// <param name="user">Имя пользователя</param>
    bool HasCredential(string user);
}
