// Stand-in for the NuGet package Rssdp (SSDP discovery), which no registry here serves: the
// sockets for one local address. The unicast socket sends searches and takes their answers; the
// multicast socket joins the SSDP group (239.255.255.250, or ff02::c for IPv6) on port 1900 to
// hear the notifications of devices. Written from its caller, Gardalor/Upnp/SsdpDeviceLocatorFactory.cs.
using System;
using System.Net;
using System.Net.Sockets;

namespace Rssdp
{
    public sealed class SocketFactory
    {
        private static readonly IPAddress MulticastGroupV4 = IPAddress.Parse("239.255.255.250");
        private static readonly IPAddress MulticastGroupV6 = IPAddress.Parse("ff02::c");

        public SocketFactory(string ipAddress)
        {
            if (ipAddress == null)
                throw new ArgumentNullException(nameof(ipAddress));

            LocalAddress = IPAddress.Parse(ipAddress);
        }

        internal IPAddress LocalAddress { get; }

        internal bool IsIPv6 => LocalAddress.AddressFamily == AddressFamily.InterNetworkV6;

        internal IPAddress MulticastGroup => IsIPv6 ? MulticastGroupV6 : MulticastGroupV4;

        /// <summary>
        /// The HOST header value of a message sent to the group.
        /// </summary>
        internal string MulticastHost => IsIPv6 ? "[FF02::C]:1900" : "239.255.255.250:1900";

        internal UdpClient CreateUnicastSocket(int port)
        {
            var client = new UdpClient(LocalAddress.AddressFamily);
            client.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            client.Client.Bind(new IPEndPoint(LocalAddress, port));
            // Searches sent to the group leave through this address's interface.
            if (IsIPv6)
            {
                client.Client.SetSocketOption(SocketOptionLevel.IPv6, SocketOptionName.MulticastInterface, (int)LocalAddress.ScopeId);
            }
            else
            {
                client.Client.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastInterface, LocalAddress.GetAddressBytes());
                client.Client.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive, 4);
            }
            return client;
        }

        internal UdpClient CreateMulticastSocket(int port)
        {
            var client = new UdpClient(LocalAddress.AddressFamily);
            client.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            client.Client.Bind(new IPEndPoint(IsIPv6 ? IPAddress.IPv6Any : IPAddress.Any, port));
            if (IsIPv6)
                client.JoinMulticastGroup((int)LocalAddress.ScopeId, MulticastGroup);
            else
                client.JoinMulticastGroup(MulticastGroup, LocalAddress);
            return client;
        }
    }
}
