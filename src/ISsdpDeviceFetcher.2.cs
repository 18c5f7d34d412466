/*
 * Asynchronously fetches full Rssdp device details for a discovered SSDP device within a timeout.
 */
using Rssdp;
using System;
using System.Threading.Tasks;

public interface ISsdpDeviceFetcher
{
    Task<SsdpDevice> GetAsync(DiscoveredSsdpDevice discoveredSsdpDevice, TimeSpan timeout);
}
