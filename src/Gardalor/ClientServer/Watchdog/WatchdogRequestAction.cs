using System;
using System.Xml.Serialization;

namespace Gardalor.ClientServer.Watchdog
{
	/// <summary>
	/// Действия с сервером с помощью watchdog
	/// </summary>
	[Serializable]
	[GardalorSerializable]
	public enum WatchdogRequestAction
	{
		/// <summary>
		/// Получить информацию
		/// </summary>
		GetInfo,

		/// <summary>
		/// Сброс
		/// </summary>
		Reset,

		/// <summary>
		/// Автоподбор
		/// </summary>
		Autosearch
	}
}
