using System;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// The event type stops recording by default.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class EventDisableRecordingByDefault : EventActionByDefault
    {
    }
}
