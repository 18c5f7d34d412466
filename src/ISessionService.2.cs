using Gardalor;

/// <summary>
/// Интерфейс для операций сервисов создания подключений к видеокамерам.
/// </summary>
public interface ISessionService : IService
{
    /// <summary>
    /// Получить сессию пользователя.
    /// </summary>
    /// <param name="authInfo">Авторизация в системе.</param>
    /// <returns>Сессия пользователя.</returns>
    UserSession GetSession(AuthInfo authInfo);

    /// <summary>
    /// These return the track registry and the archive provider respectively.
    /// </summary>
    ITrackRegistry GetTrackProvider();

    IGroupedIdentity GetArchiveProvider();
}
