/*
 * Connection parameters for a proxied device. Every constructor argument goes unchanged, in the
 * same order, to the ConnectionParameters base. The class adds two settable properties for
 * reserving server URLs and fast reserving. The constructor sets neither, so they keep their
 * defaults, null and false, until assigned.
 */
using System;
using System.Collections.Generic;
using Gardalor.ClientServer;

namespace Gardalor.RealTimeFrameProviding
{
    public class ProxyConnectionParameters : ConnectionParameters
    {
        public ServerUrls ReservingServerUrls { get; set; }

        public bool UseFastReserving { get; set; }

        /// <summary>
        /// Arguments are passed to the base by position, so this parameter list must match the base
        /// constructor exactly, or same-typed flags could be silently swapped.
        /// </summary>
        public ProxyConnectionParameters(Guid id, string ip, int channelNum, Guid devTypeId, bool isMultiChannelServer, bool isNarrow,
            bool isSoundOn, bool isTransmitSoundOn, string login, string password, bool isCamMDEnabled, bool isPTZ, bool isIOProcessingOn, bool isUseHttpProxyServer, Dictionary<int, ExternalNetworkPortInfo> externalNetworkPorts, 
            PanoramicMode panoramicMode, WasherParameters washerParameters, Dictionary<string, string> externalDeviceinformation, 
            bool isMulticast, bool isUnicastSuppressed, string multicastGroup, bool sdVideoCorrectionEnabled, bool sdVideoStabilizationEnabled, bool isIpv6Enabled, bool pushDeviceChannel) : base(id,
            ip, channelNum, devTypeId, isMultiChannelServer, isNarrow, isSoundOn, isTransmitSoundOn,
            login, password, isCamMDEnabled, isPTZ, isIOProcessingOn, isUseHttpProxyServer, externalNetworkPorts, panoramicMode, washerParameters, externalDeviceinformation, isMulticast, isUnicastSuppressed, multicastGroup, sdVideoCorrectionEnabled, sdVideoStabilizationEnabled, isIpv6Enabled, pushDeviceChannel)
        {
        }
    }
}
