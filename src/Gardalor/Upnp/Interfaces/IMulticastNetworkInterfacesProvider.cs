/*
 * Provides the unicast IP addresses that are available for multicast network use.
 */
using System.Collections.Generic;
using System.Net;

namespace Gardalor.Upnp.Interfaces
{
    public interface IMulticastNetworkInterfacesProvider
    {
        IReadOnlyCollection<IPAddress> GetAvailableUnicastAddresses();
    }
}
