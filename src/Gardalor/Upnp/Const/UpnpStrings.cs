/*
 * String constants for UPnP server advertisement: the friendly name, the parameter namespace, the
 * port and status parameter names, the status values and the service type URN.
 */
namespace Gardalor.Upnp.Const
{
    public static class UpnpStrings
    {
        public const string UpnpServFriendlyName = "MacroscopServer";
        public const string UpnpParamsNamespace = "root";

        public const string UpnpServPort = "ServPort";
        public const string UpnpServStatus = "ServStatus";

        /// <summary>
        /// These are the values reported under the status parameter, and an active server reports
        /// OK.
        /// </summary>
        public const string UpnpServStatusActive = "OK";
        public const string UpnpServStatusLicenceError = "LicenceError";
        public const string UpnpServStatusNotConfigured = "NotConfigured";
        public const string UpnpServStatusIncorrectConfig = "IncorrectConfig";
        public const string ServiceName = "urn:schemas-upnp-org:service:MacroscopServer:1";
    }
}
