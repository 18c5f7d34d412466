using Gardalor.ClientServer;

namespace Gardalor.CloudIntegration
{
	/// <summary>
	/// Статус подключения.
	/// </summary>
	public enum ConnectionStatus
	{
		/// <summary>
		/// Отключено.
		/// </summary>
		Disconnected = 0,

		/// <summary>
		/// Подключено.
		/// </summary>
		Connected = 1,

		/// <summary>
		/// Ошибка аутентификации.
		/// </summary>
		AuthenticationFailed = 2,

		/// <summary>
		/// Ошибка подключения.
		/// </summary>
		ConnectionFailed = 3
	}
}
