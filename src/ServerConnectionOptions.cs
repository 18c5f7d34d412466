using System;
using Gardalor;
using CommonTools;

/// <summary>
/// Параметры соединения клиента с интеграционной системой
/// </summary>
public class ServerConnectionOptions
{
    /// <summary>
    /// Адрес интеграционной системы
    /// </summary>
    public string Host;

    /// <summary>
    /// Поле информации об авторизации.
    /// </summary>
    private AuthInfo _authInfo;

    /// <summary>
    /// Информация об авторизации клиента.
    /// </summary>
    public AuthInfo Auth
    {
        get { return _authInfo; }
        private set { _authInfo = value; }
    }

    /// <summary>
    /// Новый экземпляр параметров со значениями по умолчанию
    /// </summary>
    public static ServerConnectionOptions Default
    {
        // Each read builds a fresh instance, so callers can change it freely and every call gets
        // its own new InstanceId.
        get { return new ServerConnectionOptions(); }
    }

    /// <summary>
    /// Порт приложения интеграционной системы
    /// </summary>
    public int Port = 8080;

    /// <summary>
    /// Идентификатор клиента
    /// </summary>
    public Guid InstanceId = Guid.NewGuid();

    /// <summary>
    /// Конструктор класса
    /// </summary>
    public ServerConnectionOptions()
    {
        // Auth is set here so that Duplicate can call Auth.Clone on an instance made with default
        // values.
        Auth = new AuthInfo();
    }

    /// <summary>
    /// Конструктор класса, создание экземпляра с информацией об авторизации
    /// </summary>
    /// <param name="host">Адрес хоста</param>
    /// <param name="port">Порт</param>
    /// <param name="userName">Логин для соединения с интеграционной системой</param>
    /// <param name="userPassword">Пароль для соединения с интеграционной системой</param>
    /// <param name="userType">Тип пользователя</param>
    public ServerConnectionOptions(string host, int port, string userName, string userPassword, UserType userType = UserType.Internal)
    {
        Host = host;
        Port = port;
        // This constructor leaves InstanceId at its field initializer, so each instance built this
        // way gets a new random identifier.
        Auth = new AuthInfo() {UserName = userName, Password = userPassword, UserType = userType};
    }

    /// <summary>
    /// Адрес необходимого сервиса интеграционной системы
    /// </summary>
    public string ServerUrl
    {
        // Computed on every read from the current Host and Port, so later changes to either field
        // show up here.
        get { return WebUtils.GetServiceDefaultUrl(Host, Port); }
    }

    /// <summary>
    /// Клонирует объект.
    /// </summary>
    /// <returns>Клонированный объект.</returns>
    public ServerConnectionOptions Duplicate()
    {
        // The parameterless constructor runs first and creates a new InstanceId and AuthInfo; the
        // initializer then overwrites both, so the copy keeps the same client identity and gets
        // its own cloned auth data.
        return new ServerConnectionOptions()
        {
            Port = Port,
            Host = Host,
            Auth = Auth.Clone(),
            InstanceId = InstanceId
        };
    }

    /// <summary>
    /// Только для чтения?
    /// </summary>
    public bool IsReadOnly
    {
        get { return false; }
    }
}
