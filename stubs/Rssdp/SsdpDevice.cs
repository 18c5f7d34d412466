// Stand-in for the NuGet package Rssdp (SSDP discovery), which no registry here serves: a device
// read from a UPnP description document (<root><device>...</device></root>). Leaf elements of the
// device that are not standard UPnP fields are its custom properties. Written from its caller,
// Gardalor/Upnp/ServerLocator.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Rssdp
{
    public class SsdpDevice
    {
        private static readonly HashSet<string> StandardFields = new HashSet<string>
        {
            "deviceType", "friendlyName", "manufacturer", "manufacturerURL", "modelDescription", "modelName",
            "modelNumber", "modelURL", "serialNumber", "UDN", "UPC", "presentationURL"
        };

        private readonly List<SsdpDeviceProperty> _customProperties = new List<SsdpDeviceProperty>();
        private readonly List<SsdpDevice> _devices = new List<SsdpDevice>();

        public string ModelName { get; private set; }

        public string ModelNumber { get; private set; }

        public IEnumerable<SsdpDeviceProperty> CustomProperties => _customProperties;

        internal string Udn { get; private set; }

        internal static SsdpDevice Parse(string description)
        {
            var root = XDocument.Parse(description).Root;
            var deviceElement = root?.Elements().FirstOrDefault(e => e.Name.LocalName == "device");
            if (deviceElement == null)
                throw new FormatException("The description holds no device element");

            return FromElement(deviceElement);
        }

        internal SsdpDevice Find(string udn)
        {
            if (string.Equals(Udn, udn, StringComparison.OrdinalIgnoreCase))
                return this;

            return _devices.Select(d => d.Find(udn)).FirstOrDefault(d => d != null);
        }

        private static SsdpDevice FromElement(XElement deviceElement)
        {
            var device = new SsdpDevice();
            foreach (var field in deviceElement.Elements())
            {
                var name = field.Name.LocalName;
                if (name == "UDN")
                    device.Udn = field.Value.Trim();
                else if (name == "modelName")
                    device.ModelName = field.Value.Trim();
                else if (name == "modelNumber")
                    device.ModelNumber = field.Value.Trim();
                else if (name == "deviceList")
                    device._devices.AddRange(field.Elements().Where(e => e.Name.LocalName == "device").Select(FromElement));
                else if (!field.HasElements && !StandardFields.Contains(name))
                    device._customProperties.Add(new SsdpDeviceProperty(name, field.Value.Trim()));
            }
            return device;
        }
    }

    public sealed class SsdpDeviceProperty
    {
        internal SsdpDeviceProperty(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public string Value { get; }
    }
}
