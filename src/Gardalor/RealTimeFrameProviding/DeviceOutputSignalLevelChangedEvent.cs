/*
 * Carries one port id and its boolean value in a serializable raw event. The constructor's id and
 * value parameters map to PortId and PortValue respectively.
 */
using System;
using System.Runtime.InteropServices;

namespace Gardalor.RealTimeFrameProviding
{
    [Serializable]
    [GardalorSerializable]
    [Guid("D600549C-F5D4-43A8-9645-B24348483EA6")]
    public class DeviceOutputSignalLevelChangedEvent : RawEvent
    {
        public int PortId;
        public bool PortValue;

        public DeviceOutputSignalLevelChangedEvent(int id, bool value)
        {
            this.PortId = id;
            this.PortValue = value;
        }
    }
}
