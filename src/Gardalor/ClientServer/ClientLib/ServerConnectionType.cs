namespace Gardalor.ClientServer.ClientLib
{
	/// <summary>
	/// Тип подключения к серверу.
	/// </summary>
	internal enum ServerConnectionType
	{
		/// <summary>
		/// Обычное HTTP-подключение.
		/// </summary>
		DefaultHttp,

		/// <summary>
		/// HTTP-подключение через облако.
		/// </summary>
		CloudHttp,

		/// <summary>
		/// Одноранговое подключение через облако.
		/// </summary>
		CloudPeerToPeer
	}
}
