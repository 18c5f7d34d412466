/*
 * Fetches full SSDP device details for a discovered device within a timeout.
 */
using System;
using System.Threading.Tasks;
using Rssdp;

public interface ISsdpDeviceLocator
{
    Task<SsdpDevice> GetAsync(DiscoveredSsdpDevice discoveredSsdpDevice, TimeSpan timeout);
}
