// Stand-in for the NuGet package Rssdp (SSDP discovery), which no registry here serves: what a
// device locator offers. Written from its callers, Gardalor/Upnp/ServerLocator.cs and
// Gardalor/Upnp/Interfaces/ISsdpDeviceLocatorFactory.cs.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Rssdp.Infrastructure
{
    public interface ISsdpDeviceLocator
    {
        event EventHandler<DeviceAvailableEventArgs> DeviceAvailable;

        event EventHandler<DeviceUnavailableEventArgs> DeviceUnavailable;

        void StartListeningForNotifications();

        void StopListeningForNotifications();

        Task<IEnumerable<DiscoveredSsdpDevice>> SearchAsync(string searchTarget, TimeSpan searchWaitTime);
    }
}
