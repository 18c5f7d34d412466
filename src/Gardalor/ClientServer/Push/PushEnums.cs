namespace Gardalor.ClientServer.Push
{
	/// <summary>
	/// Состояние соединения.
	/// </summary>
	public enum ConnectionState
	{
		/// <summary>
		/// Инициализация.
		/// </summary>
		Init,

		/// <summary>
		/// Push-режим.
		/// </summary>
		Push
	}

	/// <summary>
	/// Состояние push-агента.
	/// </summary>
	public enum PushAgentState
	{
		/// <summary>
		/// Отключен.
		/// </summary>
		Disconnected,

		/// <summary>
		/// Подключение.
		/// </summary>
		Connect,

		/// <summary>
		/// Ожидание команды.
		/// </summary>
		WaitCommand,

		/// <summary>
		/// Обработка.
		/// </summary>
		Process
	}

	/// <summary>
	/// Команды push-агента.
	/// </summary>
	public enum PushCommand
	{
		/// <summary>
		/// The push agent's command set; values are implicit (Redirect = 0 to Error = 4), so
		/// inserting a member renumbers every later one.
		/// </summary>
		Redirect,
		Auth,
		Settings,
		Connection,
		Error
	}
}
