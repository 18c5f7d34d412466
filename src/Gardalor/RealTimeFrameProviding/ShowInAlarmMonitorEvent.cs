using System;
using System.Runtime.InteropServices;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// A channel is to be shown in the alarm monitor.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    [Guid("56B31B63-F86C-4123-8054-4EE23374169F")]
    public class ShowInAlarmMonitorEvent : RawEvent
    {
    }
}
