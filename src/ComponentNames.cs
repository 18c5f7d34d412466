/// <summary>
/// Most names are ProductName plus a suffix, e.g. "BrirarelServer", and are built once when the
/// type is first used. LogPackUtilName, LicenceKeyName and InstantSupportName have no prefix.
/// BaseComponentName equals ProductName. Changing ProductName renames every prefixed component, so
/// files, services or settings already stored under the old names may no longer match.
/// </summary>
public static class ComponentNames
{
    public static readonly string ServerComponentName =
        string.Format("{0}Server", AppEnvironment.ProductName);

    public static readonly string BaseComponentName =
        string.Format("{0}", AppEnvironment.ProductName);

    public static readonly string GuardianComponentName =
        string.Format("{0}Guardian", AppEnvironment.ProductName);

    public static readonly string GatewayComponentName =
        string.Format("{0}Gateway", AppEnvironment.ProductName);

    public static readonly string X86InvokeComponentName =
        string.Format("{0}X86Invoke", AppEnvironment.ProductName);

    public static readonly string Configurator =
        string.Format("{0}Configurator", AppEnvironment.ProductName);

    public static readonly string LogPackUtilName = "LogPackUtil";

    public static readonly string ArchivePlayerComponentName =
        string.Format("{0}ArchivePlayer", AppEnvironment.ProductName);

    public static readonly string ClientComponentName =
        string.Format("{0}Client", AppEnvironment.ProductName);

    public static readonly string MonitoringAgentComponentName =
        string.Format("{0}MonitoringAgent", AppEnvironment.ProductName);

    public static readonly string StatusInfoComponentName =
        string.Format("{0}StatusInfo", AppEnvironment.ProductName);

    public static readonly string LicenceKeyName = "LicenceKey";

    public static readonly string PlayerComponentName =
        string.Format("{0}Player", AppEnvironment.ProductName);

    public static readonly string InstantSupportName = "InstantSupport";

    public static readonly string UpdaterComponentName =
        string.Format("{0}Updater", AppEnvironment.ProductName);

    public static readonly string DecodingServerComponentName =
        string.Format("{0}DecodingServer", AppEnvironment.ProductName);

    public static readonly string OrionBridgeComponentName =
        string.Format("{0}OrionBridge", AppEnvironment.ProductName);

    public static readonly string DemoClientComponentName =
        string.Format("{0}DemoClient", AppEnvironment.ProductName);
}
