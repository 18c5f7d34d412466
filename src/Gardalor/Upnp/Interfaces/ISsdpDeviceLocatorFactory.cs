/*
 * Creates one Rssdp device locator for each network interface for SSDP discovery.
 */
using System.Collections.Generic;
using Rssdp.Infrastructure;

namespace Gardalor.Upnp.Interfaces
{
    public interface ISsdpDeviceLocatorFactory
    {
        IEnumerable<ISsdpDeviceLocator> CreateLocatorsForEachInterface();
    }
}
