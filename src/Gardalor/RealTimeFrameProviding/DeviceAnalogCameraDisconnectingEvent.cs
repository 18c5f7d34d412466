using System;
using System.Runtime.InteropServices;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// An analog camera behind the device lost its connection; the camera is named by its channel number on the device.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    [Guid("CF972AD8-C94A-4FF4-8E5C-04718B9349CC")]
    public class DeviceAnalogCameraDisconnectingEvent : RawEvent
    {
        public DeviceAnalogCameraDisconnectingEvent(int channelNum)
        {
            ChannelNum = channelNum;
        }

        public int ChannelNum { get; private set; }
    }
}
