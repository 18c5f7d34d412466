using System;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// The event type is written to the doorphone log by default.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class EventAddToDoorphoneLogByDefault : EventActionByDefault
    {
    }
}
