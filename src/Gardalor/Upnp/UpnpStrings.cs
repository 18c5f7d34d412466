/*
 * Holds UPnP constants for the server: its friendly name, parameter namespace, the port and status
 * keys, and the status values for active, licence error, unconfigured and incorrect configuration.
 */
namespace Gardalor.Upnp
{
	public static class UpnpStrings
	{
		public const string UpnpServFriendlyName = "MacroscopServer";
		public const string UpnpParamsNamespace = "root";
		public const string UpnpServPort = "ServPort";
		public const string UpnpServStatus = "ServStatus";
		public const string UpnpServStatusActive = "OK";
		public const string UpnpServStatusLicenceError = "LicenceError";
		public const string UpnpServStatusNotConfigured = "NotConfigured";
		public const string UpnpServStatusIncorrectConfig = "IncorrectConfig";
	}
}
