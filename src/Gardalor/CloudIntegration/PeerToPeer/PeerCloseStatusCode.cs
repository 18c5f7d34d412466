using System;

namespace Gardalor.CloudIntegration.PeerToPeer
{
	/// <summary>
	/// Код закрытия подключения.
	/// </summary>
	[Serializable]
	[GardalorSerializable]
	public enum PeerCloseStatusCode
	{
		/// <summary>
		/// Обычное закрытие соединения.
		/// </summary>
		NormalClosure,

		/// <summary>
		/// Данные авторизации поменялись (изменился облачный ID или изменился идентификатор установки облака).
		/// </summary>
		AuthDataChanged
	}
}
