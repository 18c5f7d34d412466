using System;

/// <summary>
/// Each name is built once at type initialisation from AppEnvironment.ProductName, e.g. "Macroscop"
/// + "Server" gives "MacroscopServer". Names carry no ".exe" extension, so callers must add it when
/// matching file names.
/// </summary>
public static class ProductNames
{
	/// <summary>
	/// MacroscopServer.exe
	/// </summary>
	public static readonly string ServerName = String.Format("{0}Server", AppEnvironment.ProductName);

	/// <summary>
	/// Macroscop.exe
	/// </summary>
	public static readonly string ProductBaseName = String.Format("{0}", AppEnvironment.ProductName);

	/// <summary>
	/// MacroscopGuardian.exe
	/// </summary>
	public static readonly string GuardianName = String.Format("{0}Guardian", AppEnvironment.ProductName);

	/// <summary>
	/// MacroscopGateway.exe
	/// </summary>
	public static readonly string GatewayName = String.Format("{0}Gateway", AppEnvironment.ProductName);

	/// <summary>
	/// Оболочка для ptz демонов.
	/// </summary>
	public static readonly string X86InvokeName = String.Format("{0}X86Invoke", AppEnvironment.ProductName);

	/// <summary>
	/// MacroscopConfigurator.exe
	/// </summary>
	public static readonly string Configurator = String.Format("{0}Configurator", AppEnvironment.ProductName);
	
	/// <summary>
	/// LogPackUtil.exe
	/// </summary>
	public static readonly string LogPackUtilName = "LogPackUtil";

	/// <summary>
	/// MacroscopArchivePlayer.exe
	/// </summary>
	public static readonly string ArchivePlayer = String.Format("{0}ArchivePlayer", AppEnvironment.ProductName);

	/// <summary>
	/// MacroscopClient.exe
	/// </summary>
	public static readonly string Client = String.Format("{0}Client", AppEnvironment.ProductName);

	/// <summary>
	/// MacroscopMonitoringAgent.exe
	/// </summary>
	public static readonly string MonitoringAgentName = String.Format("{0}MonitoringAgent", AppEnvironment.ProductName);

	/// <summary>
	/// MacroscopStatusInfo.exe
	/// </summary>
	public static readonly string StatusInfoName = String.Format("{0}StatusInfo", AppEnvironment.ProductName);

	/// <summary>
	/// Ключ для лицензии как таковой.
	/// </summary>
	public static readonly string LicenceKeyName = "LicenceKey";

	/// <summary>
	/// Проигрыватель архивов.
	/// </summary>
	public static readonly string PlayerName = String.Format("{0}Player", AppEnvironment.ProductName);

	/// <summary>
	/// Быстрая поддержка.
	/// Запуск утилиты через корень ПО.
	/// </summary>
	public static readonly string InstantSupportName = "InstantSupport";

	/// <summary>
	/// Имя Updater'а.
	/// </summary>
	public static readonly string UpdaterName = String.Format("{0}Updater", AppEnvironment.ProductName);
	
	/// <summary>
	/// Имя DecodingServer'а.
	/// </summary>
	public static readonly string DecodingServerName = String.Format("{0}DecodingServer", AppEnvironment.ProductName);

	/// <summary>
	/// Имя OrionBridge'а.
	/// </summary>
	public static readonly string OrionBridgeName = String.Format("{0}OrionBridge", AppEnvironment.ProductName);

	/// <summary>
	/// Имя MacroscopDemoClient'а.
	/// </summary>
	public static readonly string DemoClient = String.Format("{0}DemoClient", AppEnvironment.ProductName);
}
