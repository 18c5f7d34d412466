using System;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// The event type stays on the server that raised it and is not handed to other servers.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class EventLocalOnly : Attribute
    {
    }
}
