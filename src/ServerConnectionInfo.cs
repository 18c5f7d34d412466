using Gardalor;
using Gardalor.ClientServer;

/// <summary>
/// Информация о параметрах авторизации и соединения
/// </summary>
public class ServerConnectionInfo
{
    /// <summary>
    /// Both values are stored as given, with no null check.
    /// </summary>
    private readonly ServerUrls _serverUrls;
    private readonly AuthInfo _authInfo;

    /// <summary>
    /// Инициализация экземпляра класса
    /// </summary>
    /// <param name="serverUrls">Параметры сервера, к которому надо подключиться</param>
    /// <param name="authInfo">Параметры авторизации</param>
    public ServerConnectionInfo(ServerUrls serverUrls, AuthInfo authInfo)
    {
        // The references are kept as passed. Later changes to these objects show through the
        // getters.
        _serverUrls = serverUrls;
        _authInfo = authInfo;
    }

    /// <summary>
    /// Параметры сервера, к которому надо подключиться
    /// </summary>
    public ServerUrls ServerUrls => _serverUrls;

    /// <summary>
    /// Параметры авторизации
    /// </summary>
    public AuthInfo AuthInfo => _authInfo;
}
