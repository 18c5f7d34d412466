using System;
using Gardalor.Config;

namespace Gardalor.IpDevices.Registration
{
    /// <summary>
    /// A stream format that a registered device type delivers (PluginHost.RegisterMediaStreamInfo).
    /// </summary>
    public class MediaStream_RegInfo
    {
        public Guid DeviceTypeGuid { get; set; }

        public VideoStreamFormats StreamFormat { get; set; }
    }
}
