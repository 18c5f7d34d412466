using System;
using System.Runtime.InteropServices;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// A user accepted an alarm.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    [Guid("CE11435C-D39D-46E0-AE56-7D19E207D5A1")]
    public class AcceptedAlarmEvent : RawEvent
    {
    }
}
