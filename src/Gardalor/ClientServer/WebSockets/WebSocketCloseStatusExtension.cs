namespace Gardalor.ClientServer.WebSockets
{
	/// <summary>
	/// Дополнение WebSocketCloseStatus с возможностью вернуть пустой статус.
	/// </summary>
	public enum WebSocketCloseStatusExtension
    {
		/// <summary>
		/// Пустое значение.
		/// </summary>
		Empty = -1,
		/// <summary>
		/// Нормальное закрытие веб-сокета.
		/// </summary>
		NormalClosure = 1000,
		/// <summary>
		/// Недопустимый формат данных.
		/// Клиент отправил неожиданное сообщение при типе сообщения, указанном заголовком кадра и полем типа сообщения.
		/// </summary>
		ProtocolError = 1002,
		/// <summary>
		/// У пользователя изменились данные (логин, пароль, пр.). Клиент должен заново открыть соединение.
		/// </summary>
		AuthDataChanged = 1014
	}
}
