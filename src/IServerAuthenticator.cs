/// <summary>
/// Интерфейс аутентификации на сервере
/// Можно реализовать с разных источников аутентификации
/// </summary>
public interface IServerAuthenticator {
    /// <summary>
    /// Returns false instead of throwing when authorization fails.
    /// </summary>
    bool TryAuthorize(ServerConnection credentials);
}
