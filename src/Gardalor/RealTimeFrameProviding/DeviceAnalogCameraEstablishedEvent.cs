using System;
using System.Runtime.InteropServices;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// An analog camera behind the device got its connection back; the camera is named by its channel number on the device.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    [Guid("C815525B-D390-4FDE-A857-E726356258ED")]
    public class DeviceAnalogCameraEstablishedEvent : RawEvent
    {
        public DeviceAnalogCameraEstablishedEvent(int channelNum)
        {
            ChannelNum = channelNum;
        }

        public int ChannelNum { get; private set; }
    }
}
