using Gardalor.ClientServer;
using System;
using System.Windows.Forms;

namespace Gardalor.Config
{
	/// <summary>
	/// Статус логического диска.
	/// </summary>
	[Serializable]
	[GardalorSerializable]
	public enum ArchiveDriveStatus
	{
		/// <summary>
		/// Логический диск в норме.
		/// </summary>
		Ok = 0,

		/// <summary>
		/// Файлы с конфигурациями логического диска различаются. Конфигурации записываются в файлы при штатном завершении работы сервера.
		/// </summary>
		DriveConfFilesNotMatch = 1 << 0,//0x0001

		/// <summary>
		/// Логический диск с таким именем существует.
		/// </summary>
		DublicateDriveName = 1 << 1,//0x0002

		/// <summary>
		/// Логический диск с такой идентификацией существует.
		/// </summary>
		DublicateDriveId = 1 << 2,//0x0004

		/// <summary>
		/// Логический диск не существует.
		/// </summary>
		DriveNotExists = 1 << 3,//0x0008

		/// <summary>
		/// Файлы с конфигурациями логического диска не существует. Обычно это соответствует новому диску, издающему логическую метку.
		/// </summary>
		DriveConfFilesNotExists = 1 << 4,//0x0010

		/// <summary>
		/// В файлах с данными логического диска отсутствует доступ на чтение, либо данные сильно повреждены. Обычно встречается при прерывании записи.
		/// </summary>
		DriveConfFilesBlockedOrCorrupted = 1 << 5,//0x0020
	}
}
