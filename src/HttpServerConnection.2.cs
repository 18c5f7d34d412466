using Gardalor.ClientServer;
using Gardalor.ClientServer.ClientLib;
using Localization;
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading;

/// <summary>
/// Рабочее соединение, устанавливается на основе конфигурации соединения с сервером. 
/// Автоматически выбирает локальный или внешний URL в зависимости от того, получается ли подключиться по локальному доступу.
/// </summary>
/// <remarks>
/// Использует <see cref="HttpWebRequest"/> для подключения к серверу через HTTP-протокол.
/// </remarks>
public class HttpServerConnection : IDisposable, IPayloadReader
{
    /// <summary>
    /// Локальный адрес сервера из запроса
    /// </summary>
    private readonly string _selectedUrl;

    /// <summary>
    /// HTTP веб-запрос
    /// </summary>
    private HttpWebRequest _httpWebRequest;

    /// <summary>
    /// HTTP веб-ответ. Получается через вызов <see cref="HttpWebRequest.GetResponse"/> запроса <see cref="_httpWebRequest"/>.
    /// </summary>
    private HttpWebResponse _httpWebResponse;

    /// <summary>
    /// Реестр локальных адресов, для которых используется внешний адрес
    /// </summary>
    private readonly IPathRegistry _sharedState;

    /// <summary>
    /// HTTP поток ответа
    /// </summary>
    private FrameReader _networkStream;

    private bool _useExternalConnection;

    private string _accessToken;

    private string _serverId;

    private string _serverMessage;

    /// <summary>
    /// Инициализирует класс и выполняет запрос к серверу
    /// </summary>
    /// <param name="requestIn">Запрос с выбранной конечной точкой, который нужно направить</param>
    /// <param name="sharedState">Реестр локальных адресов</param>
    /// <exception cref="ServerConnectionException">Ошибка соединения</exception>
    public HttpServerConnection(ServerRequest requestIn, IPathRegistry sharedState)
    {
        _sharedState = sharedState;

        try
        {
            try
            {
                _selectedUrl = requestIn.ServerUrls.LocalUrl;

                // A local URL already in the registry skips the local attempt and goes straight to
                // the external address, when there is one. With no registry, every request tries the
                // local address first.
                if (((_sharedState?.IsRegistered(_selectedUrl)) ?? false) && !string.IsNullOrEmpty(requestIn.ServerUrls.ExternalUrl))
                {
                    SetupConnectionUsingExternalAddress(requestIn);
                    return;
                }

                // SetupConnectionSettings also sends the body and reads the reply. A WebException
                // anywhere in that exchange, not only while connecting, leads to the external
                // fallback.
                _httpWebRequest = (HttpWebRequest)WebRequest.Create(requestIn.ServerUrls.LocalUrl);
                SetupConnectionSettings(_httpWebRequest, requestIn);
            }
            catch (WebException)
            {
                // Without an external address there is nothing to fall back to, so the original
                // WebException reaches the caller unchanged.
                if (string.IsNullOrEmpty(requestIn.ServerUrls.ExternalUrl))
                    throw;

                ErrorLogger.GetLogger("LocalUrl_Error").LogDebug($"RequestId = {requestIn.Id}{Environment.NewLine}" +
                    $"Не удалось подключиться по локальному адресу {requestIn.ServerUrls.LocalUrl}," +
                    $" пробуем по внешнему адресу {requestIn.ServerUrls.ExternalUrl}");
                // Any failure of the external attempt is not caught here and goes to the outer
                // handler.
                SetupConnectionUsingExternalAddress(requestIn);
            }
        }
        catch (Exception)
        {
            // Any failure releases whatever was created, including a response, a reader or an
            // event subscription, before rethrowing. The caller never gets a partly built object.
            Dispose();
            throw;
        }
    }

    /// <summary>
    /// Устанавливает соединение с сервером по внешнему адресу
    /// </summary>
    /// <param name="requestIn">Запрос с выбранной конечной точкой, который нужно направить</param>
    /// <exception cref="ServerConnectionException">Ошибка соединения</exception>
    private void SetupConnectionUsingExternalAddress(ServerRequest requestIn)
    {
        //Если внешний адрес пустой - возвращаемся
        if (string.IsNullOrEmpty(requestIn.ServerUrls.ExternalUrl))
            return;

        // The request is created and sent here. If it throws, the local URL below is not
        // registered.
        _httpWebRequest = (HttpWebRequest)WebRequest.Create(requestIn.ServerUrls.ExternalUrl);
        SetupConnectionSettings(_httpWebRequest, requestIn);

        // The local URL is registered only after the external exchange has succeeded. Later
        // connections for it then skip the local attempt.
        _sharedState?.Register(requestIn.ServerUrls.LocalUrl);

        //после настройки соединения по внешнему адресу подписываемся на событие восстановления локального доступа к серверу
        if (!RequestHasAttribute<SpecialRequestAttribute>(requestIn))
            return;

        // Only request types marked with SpecialRequestAttribute subscribe. Their connection is
        // released as soon as the registry reports that the local URL works again.
        if (_sharedState != null)
            _sharedState.ConnectionOnLocalUrlIsWorkingAgain += OnConnectionOnLocalUrlIsWorkingAgain;
    }

    /// <summary>
    /// Состояние соединения
    /// </summary>
    public bool ConnectionIsActive
    {
        get { return _useExternalConnection; }
        set { _useExternalConnection = value; }
    }

    /// <summary>
    /// Токен доступа к серверу
    /// </summary>
    public string AccessToken
    {
        get { return _accessToken; }
        set { _accessToken = value; }
    }

    /// <summary>
    /// Идентификатор сервера
    /// </summary>
    public string ServerId
    {
        get { return _serverId; }
        set { _serverId = value; }
    }

    /// <summary>
    /// Сообщение с сервера
    /// </summary>
    public string ServerMessage
    {
        get { return _serverMessage; }
        set { _serverMessage = value; }
    }

    /// <summary>
    /// Очистка ресурсов
    /// </summary>
    public void Dispose()
    {
        // Unsubscribing comes first so the handler cannot call Release on a connection that is
        // being torn down. Removing a handler that was never added does nothing, so Dispose can be
        // called repeatedly.
        if (_sharedState != null)
            _sharedState.ConnectionOnLocalUrlIsWorkingAgain -= OnConnectionOnLocalUrlIsWorkingAgain;

        // The reader is closed first, then the response, and finally the request is aborted so
        // nothing pending keeps the connection open.
        _networkStream?.Dispose();
        _httpWebResponse?.Close();
        _httpWebResponse?.Dispose();
        _httpWebRequest?.Abort();
    }

    /// <summary>
    /// Получает структурированные данные, которые получили от сервера
    /// </summary>
    /// <returns>Объект, который получили от сервера</returns>
    public object GetPayload()
    {
        return _networkStream.ReadMessage();
    }

    /// <summary>
    /// Считывает бинарные данные из потока
    /// </summary>
    /// <returns>Бинарный набор данных</returns>
    public byte[] GetPayloadBytes()
    {
        return _networkStream.ReadRawBytes();
    }

    /// <summary>
    /// Завершение работы
    /// </summary>
    public void Release()
    {
        Dispose();
    }

    /// <summary>
    /// Настраивает подключение, сериализует HTTP запрос, который будет отправлен на сервер
    /// </summary>
    private void SetupConnectionSettings(HttpWebRequest httpWebRequest, ServerRequest request)
    {
        #region Установка заголовков и таймаутов

        // Zero or a negative value means no explicit timeout was given.
        var timeout = request.TimeoutMs;

        // Chunked transfer is off, so the body is sent with a fixed length.
        httpWebRequest.SendChunked = false;
        httpWebRequest.Method = "POST";
        httpWebRequest.UserAgent = "Gardalor/1.0";
        httpWebRequest.Headers.Add("RequestId", request.Id.ToString());
        if (AppEnvironment.IsOperatorMode)
        {
            httpWebRequest.Headers.Add("ClientType", ClientType.Desktop.ToString());
        }
        httpWebRequest.Headers.Add(NetworkHelper.ProtocolVersionHeader, "1.12");
        httpWebRequest.Headers.Add(NetworkHelper.VersionHeader, "3.5.34");
        httpWebRequest.Headers.Add(NetworkHelper.ProductTypeHeader, ProductTypeAccessor.ProductType.Name);
        var monitorId = ConnectionContext.DefaultServerId;
        if (monitorId != Guid.Empty)
        {
            httpWebRequest.Headers.Add("MonitorId", monitorId.ToString());
        }
        var computerId = ConnectionContext.DefaultChannelId;
        if (computerId != Guid.Empty)
        {
            httpWebRequest.Headers.Add("ComputerId", computerId.ToString());
        }

        // The system proxy is bypassed, and requests go directly to the server URL.
        httpWebRequest.Proxy = null;
        httpWebRequest.ServicePoint.UseNagleAlgorithm = false;

        if (timeout > 0)
        {
            httpWebRequest.ReadWriteTimeout = timeout;
            httpWebRequest.Timeout = timeout;
        }
        else
        {
            // Default of 60000 ms (one minute) for both connecting and each read or write.
            httpWebRequest.ReadWriteTimeout = 60000;
            httpWebRequest.Timeout = 60000;
        }

        #endregion

        #region Писать запрос в поток

        // The writer and the reader share one serializer and one transform instance, so the reply
        // is decoded with the same state used to encode the request.
        var cachedStreamData = new FrameSerializer();
        var remoteStreamNegotiator = new IdentityByteTransform();

        // Disposing the writer closes the request stream. This must happen before GetResponse,
        // which sends the completed request.
        using (var httpWebRequestStream = new FrameWriter(
            httpWebRequest.GetRequestStream(),
            cachedStreamData,
            remoteStreamNegotiator))
            httpWebRequestStream.WriteMessage(request);

        #endregion

        //Получили ответ от сервера
        _httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();

        #region Считываем заголовки с ответом

        // Both headers must be present and non-empty. Otherwise the server-related values in
        // ConnectionContext are cleared rather than left from an earlier server.
        if (_httpWebResponse.Headers != null &&
            !string.IsNullOrEmpty(_httpWebResponse.Headers[NetworkHelper.ProtocolVersionHeader]) &&
            !string.IsNullOrEmpty(_httpWebResponse.Headers[NetworkHelper.VersionHeader]))
        {
            ConnectionContext.ClientLogin = _httpWebResponse.Headers[NetworkHelper.VersionHeader];
            ConnectionContext.ClientCertificateHash = _httpWebResponse.Headers[NetworkHelper.ProtocolVersionHeader];
            ConnectionContext.SessionTokenValue = _httpWebResponse.Headers[NetworkHelper.ProductTypeHeader];
            ConnectionContext.ServerVersion = ConnectionContext.ClientLogin;
            ConnectionContext.SessionToken = ConnectionContext.ClientCertificateHash;
            ConnectionContext.UserLogin = ConnectionContext.SessionTokenValue;
        }
        else
        {
            //Если заголовков нет - свойства обнуляются
            ConnectionContext.ServerVersion = null;
            ConnectionContext.SessionToken = null;
            ConnectionContext.UserLogin = null;
        }
        #endregion

        var responseStream = _httpWebResponse.GetResponseStream();
        _networkStream = new FrameReader(responseStream, cachedStreamData, remoteStreamNegotiator);

        var response = _networkStream.ReadMessage();
        // Any reply other than ServerResponseOk ends the setup with an exception. This uses the
        // server's own exception when it sent one, and a generic connection error otherwise.
        if (!(response is ServerResponseOk))
        {
            Exception exception = null;

            var error = response as ServerResponseError;
            if (error != null)
                exception = error.Exception;

            if (exception == null)
                exception = new ServerConnectionException(Strings.ClientLib.UnknownErrorWhileReadingData);

            throw exception;
        }
    }

    /// <summary>
    /// Проверяет наличие атрибута у определенного типа <see cref="ServerRequest"/>
    /// </summary>
    /// <param name="request">Запрос, у которого проверяем атрибут</param>
    /// <returns><value>true</value> если атрибут есть, иначе <value>false</value></returns>
    private bool RequestHasAttribute<TAttr>(ServerRequest request) where TAttr : Attribute
    {
        // The attribute is looked up on the runtime type of the request, not on ServerRequest
        // itself.
        return request.GetType().GetCustomAttribute<TAttr>() != null;
    }

    /// <summary>
    /// Обработчик события восстановления работоспособности сервера по локальному URL
    /// </summary>
    /// <param name="serverUrl">Адрес сервера</param>
    private void OnConnectionOnLocalUrlIsWorkingAgain(string serverUrl)
    {
        // The event is raised for every recovered local URL. Only the URL this connection started
        // from releases it.
        if (_selectedUrl != serverUrl)
            return;

        Release();
    }
}
