using System;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// The event type starts recording by default.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class EventEnableRecordingByDefault : EventActionByDefault
    {
    }
}
