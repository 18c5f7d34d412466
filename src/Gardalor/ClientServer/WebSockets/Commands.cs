namespace Gardalor.ClientServer.WebSockets
{
	/// <summary>
	/// WebSocket command codes. Members up to GetStreamsStatistics number implicitly from 0 to 13;
	/// the episode upload and download commands are pinned to 30 and 31, leaving 14 to 29
	/// unassigned.
	/// </summary>
	public enum CommandType
	{
		/// <summary> Авторизация пользователя. </summary>
		Authorize,

		/// <summary> Запуск подключения для получения фреймов. </summary>
		StartMediaStream,

		/// <summary> Отключение получения фреймов. </summary>
		StopMediaStreams,

		/// <summary> KeepAlive сообщение. </summary>
		KeepAlive,

		/// <summary> Отчет о полученных сообщениях фреймов. </summary>
		ReceivedMessagesReport,

		/// <summary> Подписка на события. </summary>
		SubscribeEvents,

		/// <summary> Отписка от событий. </summary>
		UnsubscribeEvents,

		/// <summary> Добавление видеокамеры в ВСАН. </summary>
		CreateVideoAnalyticsServerCamera,

		/// <summary> Выполнение команды плагина из контекстного меню дерева устройств. </summary>
		ExecutePluginCommand,
		/// <summary>
		/// Пробует добавить подключение к потоку
		/// </summary>
		TryAddClientConnection,
		/// <summary>
		/// Закрывает все подключения клиента и освобождает ресурсы
		/// </summary>
		RemoveClientsConnections,
		/// <summary>
		/// Добавляет подключения клиента без проверки превышения лимитов лицензии
		/// </summary>
		ForceAddClientConnections,
		/// <summary> Запуск подключения smart ассистента с возможностью обратной связи"/></summary>
		StartSmartAssistantConnection,
		/// <summary>Запрашивает статистику по потокам клиента на сервере</summary>
		GetStreamsStatistics,
		/// <summary> Запуск загрузки видео на сервер из папки отдельной командой"/></summary>
		ArchiveEpisodeUpload=30,
		/// <summary> Запуск скачивания видео с сервера"/></summary>
		ArchiveEpisodeDownload = 31,
	}
	/// <summary> Статус загруженности соединения. При превышении кол-ва кадров сообщения об этом возвращает клиенту. </summary>
	public enum ConnectionOverloadStatus
	{
		/// <summary> Соединение свободно. </summary>
		Free,

		/// <summary> Соединение переполнено, данные отправляются медленнее, чем они выходят из канала. </summary>
		Overload
	}
}
