/*
 * Discovers servers on the local network over SSDP and reports them through two events. The
 * constructor gets one device locator per network interface from the factory and hooks their
 * availability events. Run then starts listening on each locator and sends a search for the server
 * service type. Dispose unhooks the handlers, stops listening and empties the list. A newly
 * discovered device has its description fetched and turned into a UpnpServerModel for
 * ServerAvailable, while a device going away raises ServerUnavailable with its USN.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Gardalor.Upnp.Interfaces;
using Autofac;
using Rssdp;
using Rssdp.Infrastructure;

namespace Gardalor.Upnp
{
    public sealed class ServerLocator : IDisposable
    {
        #region Public events
        public event EventHandler<UpnpServerModel> ServerAvailable;
        public event EventHandler<string> ServerUnavailable;
        #endregion

        #region Private constants
        /// <summary>
        /// Upper bound passed to the fetcher when downloading a device's description;
        /// SearchWaitTime is the wait passed with each search request.
        /// </summary>
        private static readonly TimeSpan GetDeviceInfoTimeout = TimeSpan.FromMilliseconds(30000);
        private static readonly TimeSpan SearchWaitTime = TimeSpan.FromMilliseconds(1050);
        #endregion

        #region Private fields
        private readonly List<ISsdpDeviceLocator> _deviceLocators = new List<ISsdpDeviceLocator>();
        private readonly ISsdpDeviceFetcher _deviceInfoGetter;
        private readonly CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
        private bool _disposed;
        /// <summary>
        /// Guards _deviceLocators; after Dispose clears the list under this lock, a later Run finds
        /// no locators and does nothing.
        /// </summary>
        private readonly object _deviceLocatorsSyncObject = new object();
        #endregion

        #region Public methods
        public ServerLocator(ISsdpDeviceLocatorFactory ssdpDeviceLocatorsFactory, ISsdpDeviceFetcher deviceInfoGetter)
        {
            if (ssdpDeviceLocatorsFactory == null)
            {
                throw new ArgumentNullException(nameof(ssdpDeviceLocatorsFactory));
            }

            if (deviceInfoGetter == null)
            {
                throw new ArgumentNullException(nameof(deviceInfoGetter));
            }

            _deviceInfoGetter = deviceInfoGetter;

            // Handlers are attached here, before Run starts listening, so no notification can
            // arrive on a locator without them.
            var deviceLocators = ssdpDeviceLocatorsFactory.CreateLocatorsForEachInterface();

            lock (_deviceLocatorsSyncObject)
            {
                foreach (var deviceLocator in deviceLocators)
                {
                    deviceLocator.DeviceAvailable += OnDeviceAvailable;
                    deviceLocator.DeviceUnavailable += OnDeviceUnavailable;

                    _deviceLocators.Add(deviceLocator);
                }
            }
            
        }

        public void Run()
        {
            lock (_deviceLocatorsSyncObject)
            {
                foreach (var deviceLocator in _deviceLocators)
                {
                    deviceLocator.StartListeningForNotifications();
                    SendMSearchNotification(deviceLocator);
                }
            }
        }

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            // The flag is set before the lock, so a second call returns at once without unhooking
            // or stopping anything twice.
            _disposed = true;

            lock (_deviceLocatorsSyncObject)
            {
                foreach (var deviceLocator in _deviceLocators)
                {
                    deviceLocator.DeviceAvailable -= OnDeviceAvailable;
                    deviceLocator.DeviceUnavailable -= OnDeviceUnavailable;

                    deviceLocator.StopListeningForNotifications();
                }

                _cancellationTokenSource.Cancel();
                _deviceLocators.Clear();
            }
        }
        #endregion

        #region Private methods
        private static void SendMSearchNotification(ISsdpDeviceLocator deviceLocator)
        {
            try
            {
                // Only exceptions raised while starting the search reach this catch, since the
                // returned task is not awaited.
                deviceLocator.SearchAsync("urn:schemas-upnp-org:service:MacroscopServer:1", SearchWaitTime);
            }
            catch (Exception error)
            {
                Logging.Logger.LogInfoException(error, "Error searching servers");
            }
        }


        /// <summary>
        /// Runs as async void, so every exception is caught and logged here; announcements for
        /// devices that are not newly discovered are dropped, so repeats do not raise
        /// ServerAvailable again.
        /// </summary>
        private async void OnDeviceAvailable(object sender, DeviceAvailableEventArgs deviceAvailableEventArgs)
        {
            try
            {
                if (!deviceAvailableEventArgs.IsNewlyDiscovered)
                {
                    return;
                }
                    

                var info = await GetDeviceInfoAsync(deviceAvailableEventArgs.DiscoveredDevice);
                // A null model means the fetcher returned no description, and no event is raised.
                if (info != null)
                {
                    ServerAvailable?.Invoke(this, info);
                }
            }
            catch (Exception error)
            {
                Logging.Logger.LogInfoException(error, "Error when receiving information and generating events");
            }
           
        }

        private async Task<UpnpServerModel> GetDeviceInfoAsync(DiscoveredSsdpDevice discoveredSsdpDevice)
        {
            if (discoveredSsdpDevice == null)
            {
                throw new ArgumentNullException(nameof(discoveredSsdpDevice));
            }

            SsdpDevice deviceInfo = await _deviceInfoGetter.GetAsync(discoveredSsdpDevice, GetDeviceInfoTimeout);
            if (deviceInfo == null)
            {
                return null;
            }

            // ServStatus and ServPort are read from the description's custom properties by exact
            // name; if either is missing, the matching model field stays null.
            var status = deviceInfo.CustomProperties.FirstOrDefault(p => p.Name.Equals("ServStatus"))?.Value;
            var port = deviceInfo.CustomProperties.FirstOrDefault(p => p.Name.Equals("ServPort"))?.Value;

            return new UpnpServerModel
            {
                ServerVersion = deviceInfo.ModelNumber,
                ModelName = deviceInfo.ModelName,
                Location = discoveredSsdpDevice.DescriptionLocation,
                Usn = discoveredSsdpDevice.Usn,
                ServerStatus = status,
                Port = port
            };
        }

        private void OnDeviceUnavailable(object sender, DeviceUnavailableEventArgs deviceUnavailableEventArgs)
        {
            try
            {
                // Only the USN is passed on; it is the same value stored in the Usn field of
                // models raised by ServerAvailable.
                ServerUnavailable?.Invoke(this, deviceUnavailableEventArgs.DiscoveredDevice.Usn);
            }
            catch (Exception error)
            {
                Logging.Logger.LogInfoException(error, "Device Unvailable");
            }


        }
        #endregion
    }
}
