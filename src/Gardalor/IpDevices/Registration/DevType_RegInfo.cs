using System;
using System.Collections.Generic;
using Gardalor.IpDevices.OutputSoundCodecs;
using Gardalor.IpDevices.Util;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.IpDevices.Registration
{
    /// <summary>
    /// A device type that a device plugin registers with PluginHost.RegisterDevType: its ids, brand
    /// and model, what it can do, and the camera service it builds for a channel.
    /// </summary>
    public abstract class DevType_RegInfo
    {
        public Guid DeviceTypeGuid { get; set; }

        /// <summary>
        /// Other ids the same device type answers to (null if none).
        /// </summary>
        public Guid[] DeviceAlternativeGuids { get; set; }

        public string DevTypeBrandName { get; set; }

        public string DevTypeModelName { get; set; }

        public List<Resolution> AvailableResolutions { get; set; }

        public PanoramicMode[] PanoramicModes { get; set; }

        public DevType_Capabilities Capabilities { get; set; }

        /// <summary>
        /// The sound codec the device takes for talk-back (null if it takes none).
        /// </summary>
        public OutputSoundCodec SupportedOutputSoundCodec { get; set; }

        public virtual OutputSoundCodec GetOutputSoundCodec(ConnectionParameters connectionParameters)
        {
            return SupportedOutputSoundCodec;
        }

        public abstract ICameraServiceProvider GetCameraService(ConnectionParameters connectionParameters, SubStreamParameters[] subStreamParameters);
    }
}
