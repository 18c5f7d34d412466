using Gardalor;

/// <summary>
/// Interface для операций сервисов защиты доступа к видео архивам камер.
/// </summary>
public interface IArchiveAccessService : IService
{
    /// <summary>
    /// Получить разрешенные и запрещенные виды доступа к архиву объекта наблюдения.
    /// </summary>
    /// <param name="sessionAccess">Сведения об уровнях доступа сессии.</param>
    /// <param name="originalArchives">Оригинальные разрешенные типы архива.</param>
    /// <returns>Разрешенные и запрещенные типы архивов.</returns>
    IArchiveStreamProvider GetArchiveAccess(TransformInput sessionAccess, IArchiveStreamProvider originalArchives);

    /// <summary>
    /// Получить секретный ключ для выполнения API запросов
    /// </summary>
    SessionToken GetSessionToken(AuthInfo authInfo, string scope);
}
