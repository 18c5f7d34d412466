// Stand-in for the NuGet package Rssdp (SSDP discovery), which no registry here serves: finds
// devices on one local address by sending M-SEARCH to the SSDP group and by listening for the
// devices' ssdp:alive and ssdp:byebye notifications. A device is available from its first answer
// or notification until it says byebye or its CACHE-CONTROL max-age passes without a new one.
// Written from its callers, Gardalor/Upnp/SsdpDeviceLocatorFactory.cs and ServerLocator.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Rssdp.Infrastructure;

namespace Rssdp
{
    public class SsdpDeviceLocator : Infrastructure.ISsdpDeviceLocator, IDisposable
    {
        private const int ExpiryCheckPeriod = 5000;

        private readonly SsdpCommunicationsServer _communicationsServer;
        private readonly Dictionary<string, DiscoveredSsdpDevice> _devices = new Dictionary<string, DiscoveredSsdpDevice>();
        private Timer _expiryTimer;

        public SsdpDeviceLocator(SsdpCommunicationsServer communicationsServer)
        {
            if (communicationsServer == null)
                throw new ArgumentNullException(nameof(communicationsServer));

            _communicationsServer = communicationsServer;
            _communicationsServer.MessageReceived += OnMessageReceived;
        }

        public event EventHandler<DeviceAvailableEventArgs> DeviceAvailable;

        public event EventHandler<DeviceUnavailableEventArgs> DeviceUnavailable;

        /// <summary>
        /// When set, only devices of this notification (or search) type are reported.
        /// </summary>
        public string NotificationFilter { get; set; }

        public void StartListeningForNotifications()
        {
            _communicationsServer.BeginListeningForBroadcasts();
            lock (_devices)
            {
                if (_expiryTimer == null)
                    _expiryTimer = new Timer(state => RemoveExpiredDevices(), null, ExpiryCheckPeriod, ExpiryCheckPeriod);
            }
        }

        public void StopListeningForNotifications()
        {
            _communicationsServer.StopListeningForBroadcasts();
            lock (_devices)
            {
                _expiryTimer?.Dispose();
                _expiryTimer = null;
            }
        }

        /// <summary>
        /// Sends one M-SEARCH and returns the devices of that type that answered or announced
        /// themselves while it waited.
        /// </summary>
        public async Task<IEnumerable<DiscoveredSsdpDevice>> SearchAsync(string searchTarget, TimeSpan searchWaitTime)
        {
            if (string.IsNullOrEmpty(searchTarget))
                throw new ArgumentNullException(nameof(searchTarget));
            if (searchWaitTime < TimeSpan.Zero)
                throw new ArgumentOutOfRangeException(nameof(searchWaitTime));

            var startedAt = DateTimeOffset.Now;
            // MX is how many seconds a device may wait before it answers: at least 1 and, where the
            // wait allows, a second less than the wait.
            int maxWaitSeconds = Math.Max(1, (int)searchWaitTime.TotalSeconds - 1);
            _communicationsServer.SendMulticast(
                "M-SEARCH * HTTP/1.1\r\n" +
                "HOST: " + _communicationsServer.MulticastHost + "\r\n" +
                "MAN: \"ssdp:discover\"\r\n" +
                "MX: " + maxWaitSeconds + "\r\n" +
                "ST: " + searchTarget + "\r\n\r\n");

            await Task.Delay(searchWaitTime).ConfigureAwait(false);

            lock (_devices)
            {
                return _devices.Values
                    .Where(d => d.AsAt >= startedAt && (searchTarget == "ssdp:all" || string.Equals(d.NotificationType, searchTarget, StringComparison.OrdinalIgnoreCase)))
                    .ToList();
            }
        }

        public void Dispose()
        {
            StopListeningForNotifications();
            _communicationsServer.MessageReceived -= OnMessageReceived;
        }

        private void OnMessageReceived(SsdpMessage message, IPEndPoint sender)
        {
            if (message.IsSearchResponse)
            {
                AddOrUpdate(message["ST"], message);
            }
            else if (message.IsNotify)
            {
                var subtype = message["NTS"];
                if (string.Equals(subtype, "ssdp:alive", StringComparison.OrdinalIgnoreCase))
                    AddOrUpdate(message["NT"], message);
                else if (string.Equals(subtype, "ssdp:byebye", StringComparison.OrdinalIgnoreCase) && PassesFilter(message["NT"]))
                    Remove(message["USN"]);
            }
        }

        private bool PassesFilter(string notificationType)
        {
            return notificationType != null
                   && (string.IsNullOrEmpty(NotificationFilter) || string.Equals(NotificationFilter, notificationType, StringComparison.OrdinalIgnoreCase));
        }

        private void AddOrUpdate(string notificationType, SsdpMessage message)
        {
            Uri location;
            var usn = message["USN"];
            if (!PassesFilter(notificationType) || string.IsNullOrEmpty(usn)
                || !Uri.TryCreate(message["LOCATION"], UriKind.Absolute, out location))
                return;

            var device = new DiscoveredSsdpDevice(usn, notificationType, location, message.MaxAge, DateTimeOffset.Now);
            bool isNewlyDiscovered;
            lock (_devices)
            {
                isNewlyDiscovered = !_devices.ContainsKey(usn);
                _devices[usn] = device;
            }

            DeviceAvailable?.Invoke(this, new DeviceAvailableEventArgs(device, isNewlyDiscovered));
        }

        private void Remove(string usn)
        {
            DiscoveredSsdpDevice device;
            lock (_devices)
            {
                if (usn == null || !_devices.TryGetValue(usn, out device))
                    return;
                _devices.Remove(usn);
            }

            DeviceUnavailable?.Invoke(this, new DeviceUnavailableEventArgs(device));
        }

        private void RemoveExpiredDevices()
        {
            List<DiscoveredSsdpDevice> expired;
            lock (_devices)
            {
                expired = _devices.Values.Where(d => d.IsExpired).ToList();
                foreach (var device in expired)
                    _devices.Remove(device.Usn);
            }

            foreach (var device in expired)
                DeviceUnavailable?.Invoke(this, new DeviceUnavailableEventArgs(device));
        }
    }
}
