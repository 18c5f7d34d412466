using System;
using System.Xml.Serialization;

namespace Gardalor.ClientServer
{
	/// <summary>
	/// Типы репликации содержимого.
	/// </summary>
	[Serializable]
	[GardalorSerializable]
	public enum ReplicationOperationStatus
	{
		/// <summary>
		/// Инициализация.
		/// </summary>
		Initializating,

		/// <summary>
		/// Ожидание по расписанию.
		/// </summary>
		WaitingBySheduler = 2,

		/// <summary>
		/// Ожидание по времени.
		/// </summary>
		WaitingByTime = 3,

		/// <summary>
		/// В процессе.
		/// </summary>
		WorkingNow = 1,

		/// <summary>
		/// Ошибка.
		/// </summary>
		Error = 4,

		/// <summary>
		/// Не все серверы доступны.
		/// </summary>
		NotAllServersAvailable

	}
}
