namespace Gardalor.ClientServer.WebSockets
{
	/// <summary>
	/// Message codes sent over the WebSocket. Numbering is implicit, so appending is the only
	/// change that keeps existing client and server values intact.
	/// </summary>
	public enum MessageCode
	{
		/// <summary> Успешный результат, без данных (например, ответ на подключение к видеопотоку). </summary>
		OkWithEmptyBody,

		/// <summary> Успешный результат, с данными в формате JSON (например, ответ на подключение к потоку событий). </summary>
		OkWithJsonBody,

		/// <summary> Ошибка. </summary>
		Error,

		/// <summary> Ошибка доступа. Пользователь не имеет прав доступа согласно конфигурации или отсутствует необходимое расширение. </summary>
		ForbiddenError,

		/// <summary> Видеофрейм. </summary>
		VideoFrame,

		/// <summary> Конец архива. </summary>
		EndOfArchive,

		/// <summary> Аудиофрейм. </summary>
		SoundFrame,

		/// <summary> Запрос от сервера клиенту. </summary>
		RequestFromServer
	}
}
