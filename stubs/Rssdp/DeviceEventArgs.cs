// Stand-in for the NuGet package Rssdp (SSDP discovery), which no registry here serves: the
// arguments of a locator's DeviceAvailable and DeviceUnavailable events. Written from their
// caller, Gardalor/Upnp/ServerLocator.cs.
using System;

namespace Rssdp
{
    public sealed class DeviceAvailableEventArgs : EventArgs
    {
        internal DeviceAvailableEventArgs(DiscoveredSsdpDevice discoveredDevice, bool isNewlyDiscovered)
        {
            DiscoveredDevice = discoveredDevice;
            IsNewlyDiscovered = isNewlyDiscovered;
        }

        public DiscoveredSsdpDevice DiscoveredDevice { get; }

        /// <summary>
        /// False when the device was already known and has only announced itself again.
        /// </summary>
        public bool IsNewlyDiscovered { get; }
    }

    public sealed class DeviceUnavailableEventArgs : EventArgs
    {
        internal DeviceUnavailableEventArgs(DiscoveredSsdpDevice discoveredDevice)
        {
            DiscoveredDevice = discoveredDevice;
        }

        public DiscoveredSsdpDevice DiscoveredDevice { get; }
    }
}
