using System;
using System.Runtime.InteropServices;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Reports a new level on a device input port (an alarm input): the port id and whether it is now on.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    [Guid("4907BE63-A166-4717-AC7A-A03477AC239F")]
    public class DeviceInputSignalLevelChangedEvent : RawEvent
    {
        public int PortId;
        public bool PortValue;

        public DeviceInputSignalLevelChangedEvent(int id, bool value)
        {
            this.PortId = id;
            this.PortValue = value;
        }
    }
}
