using Gardalor.ClientServer;
using Microsoft.Win32;

namespace Gardalor.ClientServer
{
	/// <summary>
	/// Приоритет параметра конфигурации клиентов.
	/// </summary>
	public enum ClientsConfigPriority
	{
		/// <summary>
		/// High is pinned to 0, so it is both the default value and the lower number; Low follows
		/// as 1.
		/// </summary>
		High = 0,
		Low
	}
}
