/*
 * Contract that fetches an SsdpDevice for a discovered SSDP device within a timeout.
 */
using System;
using Rssdp;
using System.Threading.Tasks;

namespace Gardalor
{
    public interface IUpnpDeviceFetcher
    {
        Task<SsdpDevice> GetAsync(DiscoveredSsdpDevice discoveredSsdpDevice, TimeSpan timeout);
    }
}
