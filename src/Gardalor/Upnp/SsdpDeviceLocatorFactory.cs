/*
 * Builds one SSDP device locator for each available unicast address. All locators share a single
 * UDP port, picked once when the factory is constructed, and each passes on only notifications for
 * one service type. If no free port is found, construction fails.
 */
namespace Gardalor.Upnp
{
    using System;
    using System.Collections.Generic;

    using Interfaces;

    using Rssdp;
    using Rssdp.Infrastructure;

    /// <summary>
    /// Предоставляет новый экземпляр <see cref="SsdpDeviceLocator"/> для каждого интерфейса
    /// </summary>
    public sealed class SsdpDeviceLocatorFactory : ISsdpDeviceLocatorFactory
    {
        private readonly IMulticastNetworkInterfacesProvider _networkInterfacesProvider;
        private readonly int _udpPort;

        /// <summary>
        /// Создает экземпляр объекта <see cref="SsdpDeviceLocatorFactory"/>.
        /// </summary>
        /// <param name="networkInterfacesProvider">Поставщик сетевых интерфейсов</param>
        public SsdpDeviceLocatorFactory(IMulticastNetworkInterfacesProvider networkInterfacesProvider)
        {
            if (networkInterfacesProvider == null)
                throw new ArgumentNullException(nameof(networkInterfacesProvider));

            _networkInterfacesProvider = networkInterfacesProvider;
            // The port is searched once. Every locator later created by this factory binds that
            // same port number on its own address. If the search fails, the constructor logs the
            // failure and throws InvalidOperationException.
            if (!UdpPortFinder.TryFindFreePort(out var port))
            {
                Logging.Logger.LogInfo("No port for creating locators");
                throw new InvalidOperationException("No port for creating locators");
            }

            _udpPort = port;
        }

        /// <see cref="ISsdpDeviceLocatorFactory"/>
        public IEnumerable<ISsdpDeviceLocator> CreateLocatorsForEachInterface()
        {
            // Because the method uses yield, addresses are read only when enumeration starts. Each
            // enumeration queries them again and creates new locators.
            var unicastAddressesCollection = _networkInterfacesProvider.GetAvailableUnicastAddresses();
            foreach (var unicastAddress in unicastAddressesCollection)
            {
                yield return new SsdpDeviceLocator(new SsdpCommunicationsServer(new Rssdp.SocketFactory(unicastAddress.ToString()), _udpPort))
                                 {
                                     // Notifications for any other service type are filtered out
                                     // by the locator.
                                     NotificationFilter = "urn:schemas-upnp-org:service:MacroscopServer:1"
                                 };
            }
        }
    }
}
