using System;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// The event type raises an alarm by default.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class EventGeneratesAlarmByDefault : EventActionByDefault
    {
    }
}
