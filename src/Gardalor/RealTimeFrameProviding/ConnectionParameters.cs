using System;
using System.Collections.Generic;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// How to reach a channel's device: its address, channel number on the device, device type
    /// and credentials, and the switches a stream provider reads when it connects.
    /// </summary>
    public class ConnectionParameters
    {
        public ConnectionParameters(Guid id, string ip, int channelNum, Guid devTypeId, bool isMultiChannelServer, bool isNarrow,
            bool isSoundOn, bool isTransmitSoundOn, string login, string password, bool isCamMDEnabled, bool isPTZ, bool isIOProcessingOn, bool isUseHttpProxyServer, Dictionary<int, ExternalNetworkPortInfo> externalNetworkPorts,
            PanoramicMode panoramicMode, WasherParameters washerParameters, Dictionary<string, string> externalDeviceinformation,
            bool isMulticast, bool isUnicastSuppressed, string multicastGroup, bool sdVideoCorrectionEnabled, bool sdVideoStabilizationEnabled, bool isIpv6Enabled, bool pushDeviceChannel)
        {
            Id = id;
            Address = ip;
            ChannelNum = channelNum;
            DevTypeId = devTypeId;
            IsNarrow = isNarrow;
            IsSoundOn = isSoundOn;
            Login = login;
            Password = password;
            IsIpv6Enabled = isIpv6Enabled;
            PushDeviceChannel = pushDeviceChannel;
        }

        /// <summary>
        /// The channel's id.
        /// </summary>
        public Guid Id { get; private set; }

        /// <summary>
        /// The device's address (IP or host name, as configured).
        /// </summary>
        public string Address { get; private set; }

        public int ChannelNum { get; private set; }

        public Guid DevTypeId { get; private set; }

        /// <summary>
        /// The channel is connected over a narrow link and takes the lighter stream.
        /// </summary>
        public bool IsNarrow { get; private set; }

        public bool IsSoundOn { get; private set; }

        public string Login { get; private set; }

        public string Password { get; private set; }

        public bool IsIpv6Enabled { get; private set; }

        /// <summary>
        /// The device connects to the server and pushes its stream, instead of being polled.
        /// </summary>
        public bool PushDeviceChannel { get; private set; }
    }
}
