using System;
#if WEB_SOCKET_CLIENT
using System.Collections.Generic;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.ClientServer.WebSockets;
using Gardalor.Util.TaskUtility;

/// <summary>
/// Клиентский веб-сокет, который всегда пытается подключиться к конечной точке
/// и пересоединяется при потере соединения.
/// </summary>
public class ReconnectingWebSocket : IDisposable
{
	private readonly IMcLogger _logger = LogHost.GetLogger2("WebSocketConnection");

	private readonly string _login;
	private readonly string _keyGuid;
	private readonly IReadOnlyDictionary<string, string> _headers;
	private readonly uint _reconnectAttempts;
	// Задержка между попытками соединения с сервером.
	private const int ConnectDelayInMilliseconds = 10000;
	// Размер буфера по умолчанию.
	private const int DefaultWebSocketBufferSize = 4096;

	/// <summary>
	/// Адрес типа ws://serverUrl:serverPort/GardalorWebSocket.
	/// </summary>
	private readonly Uri _webSocketEndpoint;
	/// <summary>
	/// Вебсокет.
	/// </summary>
	private ClientWebSocket _webSocket;
	/// <summary>
	/// Признак того, что ресурсы освобождены.
	/// </summary>
	private bool _isDisposed;
	/// <summary>
	/// Объект содержит токен для отмены подключения.
	/// </summary>
	private CancellationTokenSource _connectCancellationTokenSource;
	/// <summary>
	/// Объект содержит токен для отмены переподключения.
	/// </summary>
	private CancellationTokenSource _listenCancellationTokenSource;

	/// <summary>
	/// Делегат события получения данных.
	/// Вызывается при получении данных и передает полученные данные.
	/// </summary>
	public event Action<byte[]> MessageReceived;
	/// <summary>
	/// Делегат события получения статуса закрытия веб-сокета.
	/// Вызывается при закрытии веб-сокета и передает статус закрытия.
	/// Статус закрытия точно известен только с той стороны, которая его инициировала.
	/// Если разрыв соединения произошел по другим причинам, то статус равен Empty.
	/// </summary>
	public event Action<WebSocketCloseStatusExtension> Closed;

	/// <summary>
	/// Создает клиентский веб-сокет без дополнительных заголовков.
	/// </summary>
	/// <param name="webSocketEndpoint">Конечная точка типа ws://serverUrl:serverPort/GardalorWebSocket.</param>
	/// <param name="login">Логин.</param>
	/// <param name="keyGuid">guid ключа для проверки пароля.</param>
	/// <param name="reconnectAttempts">Количество попыток переподключения. Ноль - без переподключения.</param>
	public ReconnectingWebSocket(string webSocketEndpoint, string login, string keyGuid, uint reconnectAttempts = 10)
		: this(webSocketEndpoint, login, keyGuid, null, reconnectAttempts)
	{
	}

	/// <summary>
	/// Создает клиентский веб-сокет, который всегда пытается подключиться к конечной точке.
	/// </summary>
	/// <param name="webSocketEndpoint">Конечная точка типа ws://serverUrl:serverPort/GardalorWebSocket.</param>
	/// <param name="login">Логин.</param>
	/// <param name="keyGuid">guid ключа для проверки пароля.</param>
	/// <param name="headers">Заголовки.</param>
	/// <param name="reconnectAttempts">Количество попыток переподключения. Ноль - без переподключения.</param>
	public ReconnectingWebSocket(string webSocketEndpoint, string login, string keyGuid, IReadOnlyDictionary<string, string> headers, uint reconnectAttempts = 10)
	{
		_login = login;
		_keyGuid = keyGuid;
		_headers = headers ?? new Dictionary<string, string>();
		_reconnectAttempts = reconnectAttempts;
		_webSocketEndpoint = new Uri(webSocketEndpoint);
	}

	/// <summary>
	/// Соединяется с сервером и запускает задачи KeepAlive() и Listen() в фоне.
	/// Меняет состояние объекта.
	/// </summary>
	/// <exception cref="ClientWebSocketUnsupportedException">Версия ОС не поддерживает веб-сокеты.</exception>
	/// <exception cref="Exception">Если возникла неожиданная ошибка.</exception>
	public async Task StartAsync()
	{
		if (OperatingSystemExtensions.IsWindows(Environment.OSVersion) && OperatingSystemExtensions.IsOlderThanWindows8(Environment.OSVersion.Version))
		{
			throw new ClientWebSocketUnsupportedException();
		}

		_webSocket?.Dispose();
		// Новый объект позволяет избежать проблем с повторным использованием предыдущего.
		_webSocket = new ClientWebSocket();
		var tokenHeader = AuthHeaderBuilder.BuildBasicAuthHeader(_login, _keyGuid);
		_webSocket.Options.SetRequestHeader("Authorization", tokenHeader);
		foreach (var header in _headers)
		{
			_webSocket.Options.SetRequestHeader(header.Key, header.Value);
		}

		await _webSocket.ConnectAsync(_webSocketEndpoint, CancellationToken.None);

		_connectCancellationTokenSource?.Cancel();
		_connectCancellationTokenSource?.Dispose();

		_connectCancellationTokenSource = new CancellationTokenSource();

		TaskLauncher.LaunchTask(() => KeepAliveAsync(_connectCancellationTokenSource.Token), "Exception during task execution");
		TaskLauncher.LaunchTask(() => ListenAsync(_connectCancellationTokenSource.Token), "Exception during task execution");
	}

	/// <summary>
	/// Безопасно закрывает веб-сокет и отменяет задачи ожидания и проверки соединения.
	/// </summary>
	public async Task CloseAsync()
	{
		_connectCancellationTokenSource?.Cancel();
		_connectCancellationTokenSource?.Dispose();
		_connectCancellationTokenSource = null;

		if(_webSocket.State == WebSocketState.Open)
			await _webSocket.CloseAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None);
	}

	/// <summary>
	/// ОТправляет данные на сервер вебсокета.
	/// </summary>
	/// <param name="data">Строка, которую надо отправить на сервер.</param>
	public async Task SendTextAsync(string data)
	{
		try
		{
			var buffer = Encoding.UTF8.GetBytes(data);
			var dataToSend = new ArraySegment<byte>(buffer);
			await _webSocket.SendAsync(dataToSend, WebSocketMessageType.Text, true,
				_connectCancellationTokenSource.Token);
		}
		catch (TaskCanceledException) {
			// Метод отходит в небытие.
		}
	}

	/// <summary>
	/// ОТправляет данные на сервер вебсокета.
	/// </summary>
	/// <param name="data">Данные, которые надо отправить на сервер.</param>
	public async Task SendBytesAsync(byte[] data)
	{
		try
		{
			const int chunkSize = 30000;
			int offset = 0;
			while (offset < data.Length)
			{
				const int bufferSize = chunkSize;
				var count = bufferSize;
				var last = false;
				if (offset + count >= data.Length)
				{
					count = data.Length - offset;
					last = true;
				}

				var dataToSend = new ArraySegment<byte>(data, offset, count);
				await _webSocket.SendAsync(dataToSend, WebSocketMessageType.Binary, last,
					_connectCancellationTokenSource.Token);
				offset += chunkSize;
			}
		}
		catch (TaskCanceledException)
		{
			// Метод отходит в небытие.
		}
	}

	/// <summary>
	/// Освобождает ресурсы, которые используются вебсокетом.
	/// </summary>
	public void Dispose()
	{
		if (_isDisposed) return;

		_connectCancellationTokenSource?.Cancel();
		_connectCancellationTokenSource?.Dispose();
		_connectCancellationTokenSource = null;
		_listenCancellationTokenSource?.Cancel();
		_listenCancellationTokenSource?.Dispose();
		_webSocket?.Dispose();
		
		_isDisposed = true;
	}

	/// <summary>
	/// Принимает сообщения от сервера и передает их подписчикам.
	/// </summary>
	private async Task ListenAsync(CancellationToken cancellationToken)
	{
		// Размер буфера - степень двойки.
		var receiveBuffer = new ArraySegment<byte>(new byte[DefaultWebSocketBufferSize]);
		while (!cancellationToken.IsCancellationRequested)
		{
			using (var ms = new MemoryStream())
			{
				WebSocketReceiveResult receiveResult;
				do
				{
					receiveResult = await _webSocket.ReceiveAsync(receiveBuffer, cancellationToken);
					await ms.WriteAsync(receiveBuffer.Array, receiveBuffer.Offset, receiveResult.Count, cancellationToken);
				} while (!receiveResult.EndOfMessage);

				// Обработать закрытие вебсокета.
				if (receiveResult.MessageType == WebSocketMessageType.Close)
					break;

				ms.Seek(0, SeekOrigin.Begin);
				var receivedMessage = ms.ToArray();
				MessageReceived?.Invoke(receivedMessage);
			}
		}
	}

	/// <summary>
	/// Задача опрашивает состояние сокета.
	/// Если подключение отсутствует, то мы пытаемся установить его повторно.
	/// </summary>
	private async Task KeepAliveAsync(CancellationToken cancellationToken)
	{
		while (!cancellationToken.IsCancellationRequested)
		{
			await Task.Delay(ConnectDelayInMilliseconds, cancellationToken);

			if (_webSocket.State == WebSocketState.Open)
				continue;

			var closeStatus = GetClosureReason(_webSocket);
			var isFatalError = closeStatus == WebSocketCloseStatusExtension.AuthDataChanged
			                   || closeStatus == WebSocketCloseStatusExtension.ProtocolError;

			_logger.LogError($"Websocket to {_webSocketEndpoint} closed with status description {_webSocket.CloseStatusDescription}.");

			if (isFatalError)
			{
				// Несоответствие логина и пароля между пользователем и конкретным соединением и прочее.
				// Отменяет процесс пересоединения.
				_connectCancellationTokenSource.Cancel();
				Closed?.Invoke(closeStatus);
			}
			else
			{
				_listenCancellationTokenSource?.Cancel();
				_listenCancellationTokenSource?.Dispose();
				_listenCancellationTokenSource = new CancellationTokenSource();
				var isReconnected = await ReconnectAsync(_listenCancellationTokenSource.Token);
				// Если не удалось подсоединиться.
				if (!isReconnected)
				{
					Closed?.Invoke(closeStatus);
				}
			}

			break;
		}
	}

	private WebSocketCloseStatusExtension GetClosureReason(WebSocket webSocket)
	{
		return webSocket.CloseStatus == null ? WebSocketCloseStatusExtension.Empty : (WebSocketCloseStatusExtension)webSocket.CloseStatus;
	}

	/// <summary>
	/// Пробует подключиться к серверу в течение определенного количества попыток.
	/// Возвращает состояние успешного подключения или неподключения к серверу.
	/// </summary>
	private async Task<bool> ReconnectAsync(CancellationToken cancellationToken)
	{
		if (_reconnectAttempts == 0) return false;

		var currentAttempt = 0;
		var shouldTryToReconnect = true;
		while (shouldTryToReconnect && !cancellationToken.IsCancellationRequested && currentAttempt < _reconnectAttempts)
		{
			try
			{
				await StartAsync();
				return true;
			}
			catch (Exception e)
			{
				LogHost.LogException(e, "Error occured while reconnecting to websocket client. Repeat");
			}

			await Task.Delay(ConnectDelayInMilliseconds, cancellationToken);

			currentAttempt++;
		}

		return false;
	}
}
#endif
