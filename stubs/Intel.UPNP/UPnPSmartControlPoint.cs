// Stand-in for Intel.UPNP, the Intel UPnP stack, which no registry serves: a control point that
// finds the devices of one type. It sends M-SEARCH to the SSDP group (239.255.255.250:1900) and
// listens there for ssdp:alive and ssdp:byebye; for each new device it downloads the description
// and the descriptions of its services, then reports the device. A device is removed when it says
// byebye, when its CACHE-CONTROL max-age passes without a new announcement, or on
// ForceDisposeDevice. Written from its caller, Gardalor/Upnp/MacroscopServerDiscovery.cs.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Intel.UPNP
{
    public sealed class UPnPSmartControlPoint
    {
        private const int SsdpPort = 1900;
        private const int ExpiryCheckPeriod = 5000;
        private static readonly IPAddress SsdpGroup = IPAddress.Parse("239.255.255.250");
        private static readonly TimeSpan DescriptionTimeout = TimeSpan.FromSeconds(10);

        private readonly string _searchTarget;
        private readonly ServiceHandler _onAddedService;
        private readonly UdpClient _searchSocket;
        private readonly UdpClient _notifySocket;
        private readonly Timer _expiryTimer;
        // Keyed by the UDN that comes first in the announcements' USN.
        private readonly Dictionary<string, KnownDevice> _devices = new Dictionary<string, KnownDevice>();
        private readonly HashSet<string> _loading = new HashSet<string>();

        public delegate void DeviceHandler(UPnPSmartControlPoint sender, UPnPDevice device);

        public delegate void ServiceHandler(UPnPSmartControlPoint sender, UPnPService service);

        /// <summary>
        /// Starts searching at once for devices of the type given (a device or service URN);
        /// onAddedDevice and onAddedService, when given, hear of each one found.
        /// </summary>
        public UPnPSmartControlPoint(DeviceHandler onAddedDevice, ServiceHandler onAddedService, string deviceOrServiceUrn)
        {
            _searchTarget = deviceOrServiceUrn;
            _onAddedService = onAddedService;
            if (onAddedDevice != null)
                OnAddedDevice += onAddedDevice;

            _searchSocket = new UdpClient(new IPEndPoint(IPAddress.Any, 0));
            _searchSocket.Client.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive, 4);
            Listen(_searchSocket);

            _notifySocket = new UdpClient(AddressFamily.InterNetwork);
            _notifySocket.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            _notifySocket.Client.Bind(new IPEndPoint(IPAddress.Any, SsdpPort));
            foreach (var address in LocalIPv4Addresses())
            {
                try
                {
                    _notifySocket.JoinMulticastGroup(SsdpGroup, address);
                }
                catch (SocketException error)
                {
                    Trace.TraceWarning("SSDP group not joined on {0}: {1}", address, error.Message);
                }
            }
            Listen(_notifySocket);

            _expiryTimer = new Timer(state => RemoveExpiredDevices(), null, ExpiryCheckPeriod, ExpiryCheckPeriod);
            Rescan();
        }

        public event DeviceHandler OnAddedDevice;

        public event DeviceHandler OnRemovedDevice;

        /// <summary>
        /// Searches again; devices already known only have their lifetime renewed.
        /// </summary>
        public void Rescan()
        {
            var search = Encoding.ASCII.GetBytes(
                "M-SEARCH * HTTP/1.1\r\nHOST: 239.255.255.250:1900\r\nMAN: \"ssdp:discover\"\r\nMX: 3\r\nST: " + _searchTarget + "\r\n\r\n");
            _searchSocket.Send(search, search.Length, new IPEndPoint(SsdpGroup, SsdpPort));
        }

        /// <summary>
        /// Forgets the root device given, as if it had said byebye; a later announcement finds it
        /// again.
        /// </summary>
        public void ForceDisposeDevice(UPnPDevice device)
        {
            string key;
            lock (_devices)
                key = _devices.FirstOrDefault(d => d.Value.Root == device).Key;
            if (key != null)
                Remove(key);
        }

        private static IEnumerable<IPAddress> LocalIPv4Addresses()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up && n.SupportsMulticast)
                .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                .Select(a => a.Address)
                .Where(a => a.AddressFamily == AddressFamily.InterNetwork);
        }

        private async void Listen(UdpClient socket)
        {
            while (true)
            {
                UdpReceiveResult received;
                try
                {
                    received = await socket.ReceiveAsync().ConfigureAwait(false);
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                catch (SocketException)
                {
                    continue;
                }

                try
                {
                    OnMessage(Encoding.UTF8.GetString(received.Buffer), received.RemoteEndPoint);
                }
                catch (Exception error)
                {
                    Trace.TraceError("SSDP message handling failed: {0}", error);
                }
            }
        }

        private void OnMessage(string message, IPEndPoint sender)
        {
            var lines = message.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
            var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var line in lines.Skip(1))
            {
                int colon = line.IndexOf(':');
                if (colon > 0)
                    headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
            }

            string type, usn, subtype, location, cacheControl;
            bool isResponse = lines[0].StartsWith("HTTP/", StringComparison.OrdinalIgnoreCase) && lines[0].Contains(" 200");
            bool isNotify = lines[0].StartsWith("NOTIFY ", StringComparison.OrdinalIgnoreCase);
            if (!(isResponse ? headers.TryGetValue("ST", out type) : isNotify && headers.TryGetValue("NT", out type))
                || !string.Equals(type, _searchTarget, StringComparison.OrdinalIgnoreCase)
                || !headers.TryGetValue("USN", out usn))
                return;

            var key = usn.Split(new[] { "::" }, 2, StringSplitOptions.None)[0];
            headers.TryGetValue("NTS", out subtype);
            if (isNotify && string.Equals(subtype, "ssdp:byebye", StringComparison.OrdinalIgnoreCase))
            {
                Remove(key);
                return;
            }

            headers.TryGetValue("CACHE-CONTROL", out cacheControl);
            var maxAge = MaxAge(cacheControl);
            // A device that gives no lifetime is kept until it says byebye.
            var expiresAt = maxAge.HasValue ? DateTime.UtcNow + maxAge.Value : DateTime.MaxValue;
            Uri descriptionUrl;
            if (!headers.TryGetValue("LOCATION", out location) || !Uri.TryCreate(location, UriKind.Absolute, out descriptionUrl))
                return;

            lock (_devices)
            {
                KnownDevice known;
                if (_devices.TryGetValue(key, out known))
                {
                    known.ExpiresAt = expiresAt;
                    return;
                }
                if (!_loading.Add(key))
                    return;
            }

            Task.Run(() => Load(key, descriptionUrl, sender, expiresAt));
        }

        private static TimeSpan? MaxAge(string cacheControl)
        {
            int seconds;
            var maxAge = (cacheControl ?? string.Empty).Split(',').Select(d => d.Split('='))
                .FirstOrDefault(d => d.Length == 2 && d[0].Trim().Equals("max-age", StringComparison.OrdinalIgnoreCase));
            return maxAge != null && int.TryParse(maxAge[1].Trim(), out seconds) ? TimeSpan.FromSeconds(seconds) : (TimeSpan?)null;
        }

        private async Task Load(string key, Uri descriptionUrl, IPEndPoint sender, DateTime expiresAt)
        {
            try
            {
                UPnPDevice root;
                using (var http = new HttpClient { Timeout = DescriptionTimeout })
                {
                    root = UPnPDevice.Parse(await http.GetStringAsync(descriptionUrl).ConfigureAwait(false), descriptionUrl, sender);
                    foreach (var service in root.SelfAndEmbeddedDevices.SelectMany(d => d.Services).Where(s => s.SCPDURL != null))
                        ReadServiceDescription(service, await http.GetStringAsync(service.SCPDURL).ConfigureAwait(false));
                }

                lock (_devices)
                    _devices[key] = new KnownDevice(root, expiresAt);

                foreach (var device in Matching(root))
                {
                    OnAddedDevice?.Invoke(this, device);
                    if (_onAddedService != null)
                    {
                        foreach (var service in device.Services)
                            _onAddedService(this, service);
                    }
                }
            }
            catch (Exception error)
            {
                Trace.TraceWarning("UPnP device at {0} not read: {1}", descriptionUrl, error.Message);
            }
            finally
            {
                lock (_devices)
                    _loading.Remove(key);
            }
        }

        /// <summary>
        /// Reads the actions, with their arguments, and the state variables of a service
        /// description (SCPD).
        /// </summary>
        private static void ReadServiceDescription(UPnPService service, string description)
        {
            var root = XDocument.Parse(description).Root;
            Func<XElement, string, string> field = (e, name) => e.Elements().FirstOrDefault(c => c.Name.LocalName == name)?.Value.Trim();
            Func<XElement, string, IEnumerable<XElement>> list = (e, name) => e.Elements().Where(c => c.Name.LocalName == name).SelectMany(c => c.Elements());

            foreach (var variable in list(root, "serviceStateTable"))
                service.AddStateVariable(new UPnPStateVariable(field(variable, "name"), field(variable, "dataType")));

            foreach (var actionElement in list(root, "actionList"))
            {
                var action = new UPnPAction(field(actionElement, "name"));
                foreach (var argument in list(actionElement, "argumentList"))
                {
                    var name = field(argument, "name");
                    action.AddArgument(name, string.Equals(field(argument, "direction"), "in", StringComparison.OrdinalIgnoreCase),
                        service.GetStateVariableObject(field(argument, "relatedStateVariable") ?? string.Empty));
                    if (argument.Elements().Any(c => c.Name.LocalName == "retval"))
                        action.ReturnArgument = name;
                }
                service.AddAction(action);
            }
        }

        /// <summary>
        /// The devices of the root (itself or embedded) that are of the searched type or offer a
        /// service of it.
        /// </summary>
        private IEnumerable<UPnPDevice> Matching(UPnPDevice root)
        {
            return root.SelfAndEmbeddedDevices.Where(d =>
                string.Equals(d.DeviceURN, _searchTarget, StringComparison.OrdinalIgnoreCase)
                || d.Services.Any(s => string.Equals(s.ServiceURN, _searchTarget, StringComparison.OrdinalIgnoreCase)));
        }

        private void Remove(string key)
        {
            KnownDevice known;
            lock (_devices)
            {
                if (!_devices.TryGetValue(key, out known))
                    return;
                _devices.Remove(key);
            }

            foreach (var device in Matching(known.Root))
                OnRemovedDevice?.Invoke(this, device);
        }

        private void RemoveExpiredDevices()
        {
            List<string> expired;
            lock (_devices)
                expired = _devices.Where(d => d.Value.ExpiresAt < DateTime.UtcNow).Select(d => d.Key).ToList();
            foreach (var key in expired)
                Remove(key);
        }

        private sealed class KnownDevice
        {
            public KnownDevice(UPnPDevice root, DateTime expiresAt)
            {
                Root = root;
                ExpiresAt = expiresAt;
            }

            public UPnPDevice Root { get; }

            public DateTime ExpiresAt { get; set; }
        }
    }
}
