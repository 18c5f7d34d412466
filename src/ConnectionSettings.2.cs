using Gardalor;
using Gardalor.ClientServer;

/// <summary>
/// Информация о том, где зарегистрирован вызывающий
/// </summary>
public class ConnectionSettings
{
    /// <summary>
    /// Список серверов для вызова из этого процесса
    ///
    /// <para>
    /// Обязательное поле для вызыва.
    /// </para>
    /// </summary>
    private readonly ServerUrls _urls;

    /// <summary>
    /// Информация о процессе, который делает вызов, необходима для распределения нагрузки
    ///
    /// <para>
    /// Это свойство можно оставить пустым, но тогда сервер не сможет понять, от какого процесса происходит запрос,
    /// в случае переполнения зарезервированных потоков, сервер может закрыть сокеты
    /// </para>
    /// </summary>
    private readonly AuthInfo _callerInfo;

    /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="urls">Список серверов</param>
    /// <param name="callerInfo">Информация о вызывающем процессе</param>
    public ConnectionSettings(ServerUrls urls, AuthInfo callerInfo)
    {
        // Stored without a null check, so a null urls surfaces only when Urls is used for a call.
        _urls = urls;
        // May be null; the settings still build, and the doc comments describe the server-side
        // effect of leaving it empty.
        _callerInfo = callerInfo;
    }

    /// <summary>
    /// Список серверов для вызова из этого процесса
    ///
    /// <para>
    /// Обязательное поле для вызыва.
    /// </para>
    /// </summary>
    public ServerUrls Urls => _urls;

    /// <summary>
    /// Информация о процессе, который делает вызов, необходима для распределения нагрузки
    ///
    /// <para>
    /// Это свойство можно оставить пустым, но тогда сервер не сможет понять, от какого процесса происходит запрос,
    /// в случае переполнения зарезервированных потоков, сервер может закрыть сокеты
    /// </para>
    /// </summary>
    public AuthInfo CallerInfo => _callerInfo;
}
