/*
 * Lists the unicast addresses of network adapters that are up, support multicast and are Ethernet
 * or Wi-Fi. A failure while enumerating is logged, and the addresses gathered so far are returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using Gardalor.Upnp.Interfaces;
using JetBrains.Annotations;

namespace Gardalor.Util
{
    [Obsolete("If you don't need to implement a specific behavior, use the UpnpBaseFacade.DefaultCompositor instance")]
    public sealed class MulticastNetworkInterfacesProvider : IMulticastNetworkInterfacesProvider
    {

        
        
        [Pure]
        public IReadOnlyCollection<IPAddress> GetAvailableUnicastAddresses()
        {
            List<IPAddress> result = new List<IPAddress>();

            try
            {
                foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (adapter.OperationalStatus != OperationalStatus.Up)
                        continue;

                    if (!adapter.SupportsMulticast)
                        continue;

                    if (adapter.NetworkInterfaceType != NetworkInterfaceType.Ethernet
                        && adapter.NetworkInterfaceType != NetworkInterfaceType.Wireless80211)
                        continue;

                    IPInterfaceProperties adapterProperties = adapter.GetIPProperties();

                    // Every unicast address of the adapter is added, IPv4 and IPv6 alike, so one
                    // adapter can contribute several entries.
                    result.AddRange(adapterProperties.UnicastAddresses.Select(unicast => unicast.Address));
                }
            }
            catch (Exception e)
            {
                // Errors are only logged; callers get a possibly partial or empty list, never an
                // exception.
                LogHost.LogException(e, "Error when receiving adapters");
            }

            return result;
        }
    }
}
