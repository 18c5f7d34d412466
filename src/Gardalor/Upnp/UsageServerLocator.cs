/*
 * Discovers UPnP servers and reports each one once as found and once as disconnected, converted to
 * ServerItem. Create wires up the concrete provider, locator factory and device fetcher. Run
 * starts the underlying ServerLocator and a background loop that probes every known server every
 * five seconds. The locator's events and the monitoring loop share one concurrent dictionary keyed
 * by USN; adds go through TryAdd and removals through TryRemove, so each entry raises one event.
 * Dispose detaches the handlers, cancels the loop and disposes the locator.
 */
namespace Gardalor.Upnp
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using Interfaces;
    using Util;

    /// <summary>
    /// Предоставляет методы для обнаружения сервера UPnP
    /// </summary>
    public sealed class UsageServerLocator : IDisposable
    {
        /// <summary>
        /// Delay between monitoring passes, in milliseconds.
        /// </summary>
        private const int DeviceMonitoringTimeout = 5000;
        private readonly ServerLocator _serverLocator;
        /// <summary>
        /// String forms of this machine's unicast addresses, captured once in the constructor. They
        /// are used to recognise servers running locally. Addresses that appear later are not
        /// picked up.
        /// </summary>
        private readonly List<string> _localAddresses;
        /// <summary>
        /// Set by the first Run and never cleared, so an instance can run only once.
        /// </summary>
        private bool _isAlreadyRunnig;
        /// <summary>
        /// Replaced in Run. Its token drives the monitoring loop, and Dispose cancels whichever
        /// source is current.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
        /// <summary>
        /// Known servers keyed by USN. Written from locator event handlers and from the monitoring
        /// task.
        /// </summary>
        private readonly ConcurrentDictionary<string, UpnpServerModel> _servers = new ConcurrentDictionary<string, UpnpServerModel>();

        private UsageServerLocator(
            IMulticastNetworkInterfacesProvider multicastNetworkInterfacesProvider,
            ISsdpDeviceLocatorFactory ssdpDeviceLocatorFactory,
            ISsdpDeviceFetcher deviceInfoGetter)
        {
            if (multicastNetworkInterfacesProvider == null)
                throw new ArgumentNullException(nameof(multicastNetworkInterfacesProvider));
            if (ssdpDeviceLocatorFactory == null)
                throw new ArgumentNullException(nameof(ssdpDeviceLocatorFactory));
            if (deviceInfoGetter == null)
                throw new ArgumentNullException(nameof(deviceInfoGetter));

            var unicastAddressesCollection = multicastNetworkInterfacesProvider.GetAvailableUnicastAddresses();
            _localAddresses = unicastAddressesCollection.Select(a => a.ToString()).ToList();

            // The locator's events feed the dictionary: availability adds an entry and
            // unavailability removes one.
            _serverLocator = new ServerLocator(ssdpDeviceLocatorFactory, deviceInfoGetter);
            _serverLocator.ServerAvailable += OnServerAvailable;
            _serverLocator.ServerUnavailable += OnServerUnavailable;
        }

        /// <summary>
        /// Возникает когда найден сервер
        /// </summary>
        public event Action<ServerItem> ServerFound;

        /// <summary>
        /// Возникает когда соединение с сервером потеряно
        /// </summary>
        public event Action<ServerItem> ServerDisconnected;

        /// <summary>
        /// Создает экземпляр класса <see cref="UsageServerLocator"/>
        /// </summary>
        /// <returns>Экземпляр класса <see cref="UsageServerLocator"/></returns>
        public static UsageServerLocator Create()
        {
            var multicastNetworkInterfacesProvider = new MulticastNetworkInterfacesProvider();
            var ssdpDeviceLocatorFactory = new SsdpDeviceLocatorFactory(multicastNetworkInterfacesProvider);
            var deviceInfoGetter = new DeviceInfoGetter();

            return new UsageServerLocator(multicastNetworkInterfacesProvider, ssdpDeviceLocatorFactory, deviceInfoGetter);
        }

        /// <summary>
        /// Запускает поиск
        /// </summary>
        public void Run()
        {
            if (_isAlreadyRunnig)
                throw new InvalidOperationException("Already running");

            _isAlreadyRunnig = true;
            // Cancels the source created at field initialisation and replaces it, so the
            // monitoring loop receives an uncancelled token.
            _cancellationTokenSource.Cancel();
            _cancellationTokenSource = new CancellationTokenSource();

            _serverLocator.Run();
            RunDeviceMonitoring();
        }

        /// <summary>
        /// Освобождает ресурсы
        /// </summary>
        public void Dispose()
        {
            // Handlers are detached before disposal, so events the locator raises afterwards no
            // longer reach this instance.
            _serverLocator.ServerAvailable -= OnServerAvailable;
            _serverLocator.ServerUnavailable -= OnServerUnavailable;

            _cancellationTokenSource.Cancel();
            _serverLocator.Dispose();
        }

        private void RunDeviceMonitoring()
        {
            // The token is passed both as the task's state and as its cancellation token; the
            // lambda casts the state back to CancellationToken.
            Task.Factory.StartNew(
                async stateObject =>
                    {
                        try
                        {
                            var token = (CancellationToken)(stateObject);

                            while (!token.IsCancellationRequested)
                            {
                                // ConcurrentDictionary.Values returns a snapshot. Entries removed
                                // during the pass do not disturb the iteration.
                                var devices = _servers.Values;
                                foreach (var ssdpDevice in devices)
                                {
                                    try
                                    {
                                        // A failed probe goes through the same removal path as the
                                        // locator's unavailable event. An exception for one device
                                        // is logged, and the pass continues with the next.
                                        if (!await ServerAvailabilityChecker.IsServerAvailableAsync(ssdpDevice.Location.AbsoluteUri))
                                            RaiseServerHasBeenDisconnectedIfNeccessary(ssdpDevice.Usn);
                                    }
                                    catch (Exception exception)
                                    {
                                        Logging.Logger.LogInfoException(exception, "Error checking device availability");
                                    }
                                }

                                // After cancellation this delay throws. The outer catch logs it,
                                // and the loop ends.
                                await Task.Delay(DeviceMonitoringTimeout, token);
                            }
                        }
                        catch (Exception exception)
                        {
                            Logging.Logger.LogInfoException(exception, "Global error when checking the availability of devices");
                        }
                    },
                _cancellationTokenSource.Token,
                TaskCreationOptions.LongRunning);
        }

        // ReSharper disable once UnusedParameter.Local
        private void OnServerAvailable(object sender, UpnpServerModel upnpServerModel)
        {
            // The ContainsKey check is a fast path. If two notifications for the same USN race,
            // only one TryAdd succeeds, so ServerFound fires once.
            if (_servers.ContainsKey(upnpServerModel.Usn))
                return;

            if (!_servers.TryAdd(upnpServerModel.Usn, upnpServerModel))
                return;

            var uiModel = ConvertToUiModel(upnpServerModel);
            ServerFound?.Invoke(uiModel);
        }

        // ReSharper disable once UnusedParameter.Local
        private void OnServerUnavailable(object sender, string discoveredDeviceUsn)
        {
            RaiseServerHasBeenDisconnectedIfNeccessary(discoveredDeviceUsn);
        }

        private void RaiseServerHasBeenDisconnectedIfNeccessary(string usn)
        {
            // Called both from the locator event and from the monitoring loop. TryRemove lets only
            // one caller raise ServerDisconnected for a given entry.
            if (!_servers.ContainsKey(usn))
                return;

            UpnpServerModel upnpServerModel;
            if (!_servers.TryRemove(usn, out upnpServerModel))
                return;

            var uiModel = ConvertToUiModel(upnpServerModel);
            ServerDisconnected?.Invoke(uiModel);
        }

        private ServerItem ConvertToUiModel(UpnpServerModel upnpServerModel)
        {
            // int.Parse throws if Port is not numeric text, and that exception surfaces in the
            // handler that raised the event.
            return new ServerItem(
                ConvertUrlToIpAddress(upnpServerModel),
                int.Parse(upnpServerModel.Port),
                upnpServerModel.ServerVersion,
                upnpServerModel.ModelName);
        }

        private string ConvertUrlToIpAddress(UpnpServerModel upnpServerModel)
        {
            string serverAddress;

            // Strips the brackets from an IPv6 literal host, so "[fe80::1]" becomes "fe80::1".
            var hostWithoutUrlCommas = upnpServerModel.Location.Host.Replace("[", string.Empty).Replace("]", string.Empty);

            // A host counts as local when it equals a local address or a local address starts with
            // host plus "%". For example, local "fe80::1%3" matches host "fe80::1", and such
            // servers are reported as 127.0.0.1.
            if (_localAddresses.Any(a => string.Equals(a, hostWithoutUrlCommas, StringComparison.OrdinalIgnoreCase)
                                         || a.StartsWith(hostWithoutUrlCommas + "%", StringComparison.OrdinalIgnoreCase)))
                serverAddress = "127.0.0.1";
            else
            {
                System.Net.IPAddress ipAddress;
                // A host that does not parse as an IP address, such as a DNS name, is also
                // reported as 127.0.0.1.
                if (!System.Net.IPAddress.TryParse(upnpServerModel.Location.Host, out ipAddress))
                    serverAddress = "127.0.0.1";
                else
                {
                    // IPv6 addresses are bracketed so the "address:port" endpoint string stays
                    // unambiguous, as in "[fe80::1]:8080".
                    serverAddress = ipAddress.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6
                        ? $"[{ipAddress}]"
                        : ipAddress.ToString();
                }
            }

            return serverAddress;
        }
    }
}
