using System;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Marks an event type that the HTTP API hands to its clients.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class EventIsUsedInHttpApiAttribute : Attribute
    {
    }
}
