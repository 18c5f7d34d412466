using System;
using Gardalor;
using Gardalor.Archiving.InteractiveSearch;
using Gardalor.Config;
using Gardalor.NewArchive;

/// <summary>
/// Базовый класс для интерактивного поиска
/// </summary>
public class InteractiveSearchProvider
{
    #region Поля

    private string _connectPath;
    private readonly InteractiveSearchParams _searchParams;
    private readonly AuthInfo _usrAuth;
    private readonly SecServer _server;

    #endregion

    #region Конструкторы

    /// <summary>
    /// Конструктор базового класса
    /// </summary>
    /// <param name="searchParams">Параметры поиска</param>
    /// <param name="server">Абстрактный адрес архива</param>
    public InteractiveSearchProvider(InteractiveSearchParams searchParams, SecServer server)
    {
        // The user's credentials are captured once here, so a later change of the current user
        // does not affect this provider.
        _server = server;
        _usrAuth = AuthInfo.GetCurrent();
        _searchParams = searchParams;
    }

    #endregion

    #region Открытые методы

    /// <summary>
    /// Создать соединение интерактивного поиска
    /// </summary>
    /// <param name="dt">Дата</param>
    /// <returns>Объект по интеракивному поиску</returns>
    public ServerConnection CreateSearch(DateTime dt)
    {
        // A provider starts at most one search: once a path has been stored, every later call
        // returns null instead of a second connection.
        if (!string.IsNullOrEmpty(_connectPath))
        {
            return null;
        }

        // The date argument is not used; the request is built only from the server address, the
        // search parameters and the user captured at construction.
        string path = HttpHelper.BuildUrl(_server.Ip, _server.Port);

        if (string.IsNullOrEmpty(path))
        {
            return null;
        }

        var req = CreateRequest(path, _searchParams, _usrAuth, ArchiveTypes.NewArchive);

        // The path is stored only after the request is built, so a failure on an empty address
        // leaves the provider able to try again.
        _connectPath = path;

        return new ServerConnection(req);
    }

    /// <summary>
    /// Создать объект запроса для проигрывания
    /// </summary>
    protected virtual Gardalor.ClientServer.ServerRequest CreateRequest(
        string endpointPath, InteractiveSearchParams searchParams, AuthInfo usrAuth, ArchiveTypes archiveType)
    {
        return new Gardalor.ClientServer.InteractiveSearchRequest(new Gardalor.ClientServer.ServerUrls(endpointPath), searchParams, usrAuth, archiveType);
    }

    #endregion
}
