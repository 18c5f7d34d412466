// Stand-in for Intel.UPNP, the Intel UPnP stack, which no registry serves: a device read from a
// UPnP description document (<root><device>...</device></root>), with its services and embedded
// devices. Written from its callers, Gardalor/Upnp/MacroscopServerDiscovery.cs and
// ServerDiscoveryService.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Xml.Linq;

namespace Intel.UPNP
{
    public sealed class UPnPDevice
    {
        private readonly XElement _description;
        private readonly List<UPnPService> _services = new List<UPnPService>();
        private readonly List<UPnPDevice> _embeddedDevices = new List<UPnPDevice>();

        private UPnPDevice(XElement deviceElement, UPnPDevice parentDevice, Uri baseUrl, IPEndPoint remoteEndPoint)
        {
            _description = deviceElement;
            ParentDevice = parentDevice;
            RemoteEndPoint = remoteEndPoint;
            DeviceURN = Field(deviceElement, "deviceType");
            ModelName = Field(deviceElement, "modelName");
            ModelNumber = Field(deviceElement, "modelNumber");
            var udn = Field(deviceElement, "UDN") ?? string.Empty;
            UniqueDeviceName = udn.StartsWith("uuid:", StringComparison.OrdinalIgnoreCase) ? udn.Substring(5) : udn;

            foreach (var child in deviceElement.Elements())
            {
                if (child.Name.LocalName == "serviceList")
                {
                    foreach (var service in child.Elements().Where(e => e.Name.LocalName == "service"))
                    {
                        _services.Add(new UPnPService(this, Field(service, "serviceType"),
                            Resolve(baseUrl, Field(service, "controlURL")),
                            Resolve(baseUrl, Field(service, "SCPDURL")),
                            Resolve(baseUrl, Field(service, "eventSubURL"))));
                    }
                }
                else if (child.Name.LocalName == "deviceList")
                {
                    _embeddedDevices.AddRange(child.Elements().Where(e => e.Name.LocalName == "device")
                        .Select(e => new UPnPDevice(e, this, baseUrl, remoteEndPoint)));
                }
            }
        }

        public UPnPDevice ParentDevice { get; }

        /// <summary>
        /// Where the device's announcement came from.
        /// </summary>
        public IPEndPoint RemoteEndPoint { get; }

        public string ModelName { get; }

        public string ModelNumber { get; }

        /// <summary>
        /// The device's UDN without its "uuid:" prefix.
        /// </summary>
        public string UniqueDeviceName { get; }

        internal string DeviceURN { get; }

        internal IEnumerable<UPnPService> Services => _services;

        /// <summary>
        /// This device and every device embedded in it, at any depth.
        /// </summary>
        internal IEnumerable<UPnPDevice> SelfAndEmbeddedDevices => new[] { this }.Concat(_embeddedDevices.SelectMany(d => d.SelfAndEmbeddedDevices));

        /// <summary>
        /// The services whose type starts with the given URN, so a URN without its version
        /// matches every version.
        /// </summary>
        public UPnPService[] GetServices(string serviceUrn)
        {
            return _services.Where(s => s.ServiceURN != null && s.ServiceURN.StartsWith(serviceUrn, StringComparison.OrdinalIgnoreCase)).ToArray();
        }

        /// <summary>
        /// A field that the device's description adds to the standard ones: the element named
        /// fieldName in this device's element, preferring one in the given XML namespace (its URI
        /// or its prefix). Null when there is none.
        /// </summary>
        public string GetCustomFieldFromDescription(string fieldName, string nameSpace)
        {
            var candidates = _description.Elements().Where(e => e.Name.LocalName == fieldName).ToList();
            var field = candidates.FirstOrDefault(e => e.Name.NamespaceName == nameSpace || e.GetPrefixOfNamespace(e.Name.Namespace) == nameSpace)
                        ?? candidates.FirstOrDefault();
            return field?.Value.Trim();
        }

        internal static UPnPDevice Parse(string description, Uri location, IPEndPoint remoteEndPoint)
        {
            var root = XDocument.Parse(description).Root;
            var deviceElement = root?.Elements().FirstOrDefault(e => e.Name.LocalName == "device");
            if (deviceElement == null)
                throw new FormatException("The description holds no device element");

            // Relative URLs in the description are taken from URLBase when it is given, else from
            // the description's own location.
            var urlBase = Field(root, "URLBase");
            return new UPnPDevice(deviceElement, null, string.IsNullOrEmpty(urlBase) ? location : new Uri(urlBase), remoteEndPoint);
        }

        private static string Field(XElement element, string name)
        {
            return element.Elements().FirstOrDefault(e => e.Name.LocalName == name)?.Value.Trim();
        }

        private static Uri Resolve(Uri baseUrl, string url)
        {
            return string.IsNullOrEmpty(url) ? null : new Uri(baseUrl, url);
        }
    }
}
