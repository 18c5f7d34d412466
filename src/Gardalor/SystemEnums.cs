using System;

namespace Gardalor
{
	/// <summary>
	/// Состояние системы архивирования.
	/// </summary>
	public enum ArchiveSystemState
	{
		/// <summary>
		/// No explicit values: Stopped is 0 and so is the default, not Undefined.
		/// </summary>
		Stopped,
		Working,
		Undefined
	}

	/// <summary>
	/// Результат авторизации.
	/// </summary>
	public enum AuthStatus
	{
		/// <summary>
		/// Успешно.
		/// </summary>
		Success,
		/// <summary>
		/// Ошибка авторизации.
		/// </summary>
		AuthorizationFailed,
		/// <summary>
		/// Пользователь заблокирован.
		/// </summary>
		UserBlocked,
		/// <summary>
		/// Достигнут предел количества подключений.
		/// </summary>
		LimitConnectionsIsReached,
		/// <summary>
		/// Ошибка авторизации в Active Directory.
		/// </summary>
		AdAuthorizationFailed
	}

	/// <summary>
	/// Режим аутентификации.
	/// </summary>
	public enum AuthenticationMode
	{
		/// <summary>
		/// Default is 0, so an unset mode is non-cloud authentication.
		/// </summary>
		Default,
		Cloud
	}

	/// <summary>
	/// Уровни автообновления.
	/// </summary>
	public enum AutoUpdateLevels
	{
		/// <summary>
		/// The order runs from no update to files plus packages; the level number is part of each
		/// member name.
		/// </summary>
		Level0_NoUpdateNeeded,
		Level1_OnlyFiles,
		Level2_FilesAndPackages
	}

	/// <summary>
	/// Тип автообновления.
	/// </summary>
	public enum AutoUpdateType
	{
		/// <summary>
		/// Server_Update is 0, so an unset type means a server update.
		/// </summary>
		Server_Update,
		Client_update
	}

	/// <summary>
	/// Состояние отложенной операции.
	/// </summary>
	public enum DelayedOperationState
	{
		/// <summary>
		/// Stages in declared order; NotStarted is 0 and so is the default.
		/// </summary>
		NotStarted,
		JustStarted,
		Waiting,
		Running,
		Finished
	}

	/// <summary>
	/// Тип операционной системы.
	/// </summary>
	public enum OSType
	{
		/// <summary>
		/// Unknown is 0, so an unset OS type reads as unknown.
		/// </summary>
		Unknown,
		Windows,
		Linux
	}

	/// <summary>
	/// Типы инициаторов записи.
	/// </summary>
	public enum RecordInitiatorTypes
	{
		/// <summary>
		/// User is 0, so an unset initiator reads as a user.
		/// </summary>
		User,
		ScheduledTask,
		ScenarioAction
	}

	/// <summary>
	/// Типы системных инициаторов.
	/// </summary>
	public enum SystemInitiatorTypes
	{
		/// <summary>
		/// Empty is 0 and serves as the no-initiator value.
		/// </summary>
		Empty,
		Archiving,
		Server
	}

	/// <summary>
	/// Тип пользователя.
	/// </summary>
	[GardalorSerializable]
	public enum UserType
	{
		/// <summary>
		/// Внутренний пользователь.
		/// </summary>
		Internal,

		/// <summary>
		/// Kept so the numeric values of the members that follow do not shift.
		/// </summary>
		[Obsolete( "Оставлено для совместимости со старыми версиями, которые передают пароль в открытом виде" )]
		ActiveDirectory,

		/// <summary>
		/// Kept for the same reason; ActiveDirectoryWithEncryptedPassword depends on this slot to
		/// keep its value.
		/// </summary>
		[Obsolete( "С версии 2.2.42 между клиент-сервером пароль от AD не кодируем в base64, а шифруем" )]
		ActiveDirectoryWithEncodedPassword,

		/// <summary>
		/// Пользователь Active Directory с зашифрованным паролем.
		/// </summary>
		ActiveDirectoryWithEncryptedPassword,

		/// <summary>
		/// Облачный пользователь.
		/// </summary>
		Cloud
	}
}
