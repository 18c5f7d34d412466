using Gardalor;

public static class ProductNames
{
  /// <summary>
  /// Each name is the shared prefix joined directly to a suffix with no separator, e.g. "Brirarel"
  /// + "Server" gives "BrirarelServer".
  /// </summary>
  public static readonly string ServerProductName = string.Format("{0}{1}", (object) "Brirarel", (object) "Server");
  public static readonly string ProductName = string.Format("{0}", (object) "Brirarel");
  public static readonly string GuardianProductName = string.Format("{0}{1}", (object) "Brirarel", (object) "Guardian");
  public static readonly string GatewayProductName = string.Format("{0}{1}", (object) "Brirarel", (object) "Gateway");
  public static readonly string X86InvokeProductName = string.Format("{0}{1}", (object) "Brirarel", (object) "X86Invoke");
  /// <summary>
  /// nameof yields the member's own name, so this evaluates to "BrirarelConfigurator"; renaming the
  /// field would change the value.
  /// </summary>
  public static readonly string Configurator = string.Format("{0}{1}", (object) "Brirarel", (object) nameof (Configurator));
  /// <summary>
  /// Unlike most entries here, this name and the other plain strings carry no product prefix.
  /// </summary>
  public static readonly string LogPackUtilName = "LogPackUtil";
  public static readonly string ArchivePlayerProductName = string.Format("{0}{1}", (object) "Brirarel", (object) "ArchivePlayer");
  public static readonly string ClientProductName = string.Format("{0}{1}", (object) "Brirarel", (object) "Client");
  public static readonly string StatusInfoProductName = string.Format("{0}{1}", (object) "Brirarel", (object) "StatusInfo");
  public static readonly string LicenceKeyName = "LicenceKey";
  public static readonly string PlayerProductName = string.Format("{0}{1}", (object) "Brirarel", (object) "Player");
  public static readonly string InstantSupportName = "InstantSupport";
  public static readonly string UpdaterProductName = string.Format("{0}{1}", (object) "Brirarel", (object) "Updater");
  public static readonly string DecodingServerProductName = string.Format("{0}{1}", (object) "Brirarel", (object) "DecodingServer");
  public static readonly string OrionBridgeProductName = string.Format("{0}{1}", (object) "Brirarel", (object) "OrionBridge");
}
