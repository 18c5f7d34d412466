using System;
using System.ComponentModel;

namespace Gardalor
{
	/// <summary>
	/// Состояние сервера.
	/// </summary>
	public enum ServerProblems
	{
		/// <summary>
		/// Нет проблем.
		/// </summary>
		[Description( "" )]
		NoProblem,
		/// <summary>
		/// Не хватает памяти.
		/// </summary>
		[Description( "Common.MsgOutOfMemory" )]
		OutOfMemory,
		/// <summary>
		/// Нет ключа или не верный ключ.
		/// </summary>
		[Description( "Common.MsgNoKeyOrIncorrectKey" )]
		NoKeyOrIncorrectKey,
		/// <summary>
		/// Неправильный файл лицензии.
		/// </summary>
		[Description( "Common.MsgIncorrectLicenseFile" )]
		IncorrectLicenseFile,
		/// <summary>
		/// x64 не поддерживается.
		/// </summary>
		[Description( "Common.MsgX64NotAvail" )]
		X64_Unsupported,
		/// <summary>
		/// Неправильный тип продукта.
		/// </summary>
		[Description( "Common.MsgIncorrectProductType" )]
		IncorrectProductType,
		/// <summary>
		/// Не обнаружен файл лицензии.
		/// </summary>
		[Description( "Common.MsgNoLicFileFound" )]
		NoLicFileFound,
		/// <summary>
		/// Не обнаружен софтлок.
		/// </summary>
		[Description( "Common.MsgNoSoftKeyFound" )]
		NoSoftKeyFound,
		/// <summary>
		/// Не удалось инициализировать ключ.
		/// </summary>
		[Description( "Common.MsgCouldNotInitKey" )]
		CouldNotInitKey,
		/// <summary>
		/// Несовпадение лицензии и ключа.
		/// </summary>
		[Description( "Common.MsgKeyAndLicenceMismatch" )]
		KeyAndLicenceMismatch,
		/// <summary>
		/// Превышен срок действия ключа.
		/// </summary>
		[Description( "Common.MsgKeyTimeLimitExceded" )]
		KeyTimeLimitExceded,
		/// <summary>
		/// Неправильный тип издания продукта.
		/// </summary>
		[Description( "Common.MsgIncorrectProductEdition" )]
		IncorrectProductEdition,
		/// <summary>
		/// Недостаточное количество лицензий для резервирования под межсерверную передачу кадров.
		/// </summary>
		[Description( "Common.MsgNotEnoughInterserverReservingLicenses" )]
		NotEnoughInterserverReservingLicenses,
		/// <summary>
		/// Порт для работы Smart-ассистента занят другим приложением.
		/// </summary>
		[Description( "Common.MsgPortAlreadyUsed" )]
		PortAlreadyUsed
	}

	/// <summary>
	/// Состояние сервера.
	/// </summary>
	public enum ServerStates
	{
		/// <summary>
		/// Неопределено.
		/// </summary>
		[Description( "" )]
		Undefined,
		/// <summary>
		/// Не правильная конфигурация.
		/// </summary>
		[Description( "Common.MsgIncorrectConfig" )]
		IncorrectConfig,
		/// <summary>
		/// Ошибка лицензии.
		/// </summary>
		[Description( "Common.MsgIncorrectLicense" )]
		LicenceError,
		/// <summary>
		/// Работает.
		/// </summary>
		[Description( "Common.MsgServerActive" )]
		Active,
		/// <summary>
		/// Не настроен.
		/// </summary>
		[Description( "Common.MsgNotConfigured" )]
		NotConfigured,
		/// <summary>
		/// Повреждены файлы архива.
		/// </summary>
		[Description( "Common.MsgArchiveFilesCorrupted" )]
		ArchiveFilesCorrupted,
		/// <summary>
		/// Порт для работы Smart-ассистента занят другим приложением.
		/// </summary>
		[Description( "Common.MsgIncorrectConfig" )]
		PortAlreadyUsed
	}

	/// <summary>
	/// Доступность сервера.
	/// </summary>
	public enum ServerStateAccess
	{
		/// <summary>
		/// Доступен для чтения.
		/// </summary>
		Read,
		/// <summary>
		/// Доступен для записи.
		/// </summary>
		Write,
		/// <summary>
		/// Доступен для чтения и записи.
		/// </summary>
		ReadWrite = Write
	}

	/// <summary>
	/// Проблема некорректной конфигурации.
	/// </summary>
	[Serializable]
	[GardalorSerializable]
	[Flags]
	public enum IncorrectConfigProblem
	{
		/// <summary>
		/// Блокировка перезагрузки.
		/// </summary>
		RebootBlock = 0,
		/// <summary>
		/// Проблема логического диска архива.
		/// </summary>
		ArchiveLogicDriveProblem = 1
	}
}
