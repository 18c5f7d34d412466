using System;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// The event type is not tied to a channel's archive.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class EventWithoutArchiveAttribute : Attribute
    {
    }
}
