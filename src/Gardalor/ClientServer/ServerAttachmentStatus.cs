using System;
using System.Security;

namespace Gardalor.ClientServer
{
	/// <summary>
	/// Статус подключения к серверу.
	/// </summary>
	[Serializable]
	[GardalorSerializable]
	public enum ServerAttachmentStatus
	{
		/// <summary>
		/// Подключен.
		/// </summary> 
		Attached = 1,
		/// <summary>
		/// Отключен.
		/// </summary>
		Detached = 0
	}
}
