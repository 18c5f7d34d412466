using System;
using System.Runtime.InteropServices;
using Gardalor.IpDevices.PTZ;

namespace Gardalor.RealTimeFrameProviding.NonSaveableEvents.ClientServer
{
    /// <summary>
    /// A camera's absolute PTZ position, sent to the client that asked for it.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    [EventNotUseInScenarios]
    [Guid("07079B04-778C-4A29-A1AB-160E0C9236E4")]
    public class CameraAbsolutePositionPtzEvent : RawEvent
    {
        public CameraAbsolutePositionPtzEvent(PtzPosition position)
        {
            Position = position;
        }

        public PtzPosition Position { get; private set; }
    }
}
