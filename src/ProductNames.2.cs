/// <summary>
/// Gives process, service and executable base names, most of them formed by appending a role suffix
/// to the product name. For example, ServerProcessName is the product name followed by Server.
/// LogPackUtilName, LicenceKeyName and InstantSupportName have no prefix. All values are static
/// readonly and computed when the type initializes, and FileNames builds executable file names from
/// some of them.
/// </summary>
public static class ProductNames
{
	/// <summary>
	/// The object cast selects the single-argument Format overload.
	/// </summary>
	public static readonly string ServerProcessName = string.Format("{0}Server", (object)"Brirarel");

	/// <summary>
	/// With only {0} in the format string, this yields the product name itself.
	/// </summary>
	public static readonly string ProductBaseName = string.Format("{0}", (object)"Brirarel");

	public static readonly string GuardianServiceName = string.Format("{0}Guardian", (object)"Brirarel");

	public static readonly string GatewayServiceName = string.Format("{0}Gateway", (object)"Brirarel");

	public static readonly string X86InvokeServiceName = string.Format("{0}X86Invoke", (object)"Brirarel");

	public static readonly string Configurator = string.Format("{0}Configurator", (object)"Brirarel");

	public static readonly string LogPackUtilName = "LogPackUtil";

	public static readonly string ArchivePlayerName = string.Format("{0}ArchivePlayer", (object)"Brirarel");

	public static readonly string ClientName = string.Format("{0}Client", (object)"Brirarel");

	public static readonly string MonitoringAgentName = string.Format("{0}MonitoringAgent", (object)"Brirarel");

	public static readonly string StatusInfoName = string.Format("{0}StatusInfo", (object)"Brirarel");

	public static readonly string LicenceKeyName = "LicenceKey";

	public static readonly string PlayerName = string.Format("{0}Player", (object)"Brirarel");

	public static readonly string InstantSupportName = "InstantSupport";

	public static readonly string UpdaterName = string.Format("{0}Updater", (object)"Brirarel");

	public static readonly string DecodingServerName = string.Format("{0}DecodingServer", (object)"Brirarel");

	public static readonly string OrionBridgeName = string.Format("{0}OrionBridge", (object)"Brirarel");

	public static readonly string DemoClientName = string.Format("{0}DemoClient", (object)"Brirarel");
}
